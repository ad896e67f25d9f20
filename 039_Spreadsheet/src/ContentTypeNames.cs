internal class ContentTypeNames
{
    public const string ActiveXXmlType = "application/vnd.ms-office.activeX+xml";
    /// <summary>
    /// Defines content-type for active x.
    /// </summary>
    public const string ActiveXType = "application/vnd.ms-office.activeX";
    /// <summary>
    /// Defines content-type for calc chain.
    /// </summary>
    public const string CalcChainType = "application/vnd.openxmlformats-officedocument.spreadsheetml.calcChain+xml";
    /// <summary>
    /// Defines content-type for chart sheets.
    /// </summary>
    public const string ChartsheetType = "application/vnd.openxmlformats-officedocument.spreadsheetml.chartsheet+xml";
    /// <summary>
    /// Defines content-type for comments.
    /// </summary>
    public const string CommentsType = "application/vnd.openxmlformats-officedocument.spreadsheetml.comments+xml";
    /// <summary>
    /// Defines content-type for connections.
    /// </summary>
    public const string ConnectionsType = "application/vnd.openxmlformats-officedocument.spreadsheetml.connections+xml";
    /// <summary>
    /// Defines content-type for dialog sheets.
    /// </summary>
    public const string DialogsheetType = "application/vnd.openxmlformats-officedocument.spreadsheetml.dialogsheet+xml";
    /// <summary>
    /// Defines content-type for drawings.
    /// </summary>
    public const string DrawingType = "application/vnd.openxmlformats-officedocument.drawing+xml";
    /// <summary>
    /// Defines content-type for external links.
    /// </summary>
    public const string ExternalLinkType = "application/vnd.openxmlformats-officedocument.spreadsheetml.externalLink+xml";
    /// <summary>
    /// Defines content-type for cell metadata.
    /// </summary>
    public const string SheetMetadataType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheetMetadata+xml";
    /// <summary>
    /// Defines content-type for pivot table definition.
    /// </summary>
    public const string PivotTableType = "application/vnd.openxmlformats-officedocument.spreadsheetml.pivotTable+xml";
    /// <summary>
    /// Defines content-type for pivot cache definition.
    /// </summary>
    public const string PivotCacheDefinitionType = "application/vnd.openxmlformats-officedocument.spreadsheetml.pivotCacheDefinition+xml";
    /// <summary>
    /// Defines content-type for pivot cache record.
    /// </summary>
    public const string PivotCacheRecordsType = "application/vnd.openxmlformats-officedocument.spreadsheetml.pivotCacheRecords+xml";
    /// <summary>
    /// Defines content-type for query tables.
    /// </summary>
    public const string QueryTableType = "application/vnd.openxmlformats-officedocument.spreadsheetml.queryTable+xml";
    /// <summary>
    /// Defines content-type for shared strings.
    /// </summary>
    public const string SharedStringsType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sharedStrings+xml";
    /// <summary>
    /// Defines content-type for shared workbook.
    /// </summary>
    public const string RevisionHeadersType = "application/vnd.openxmlformats-officedocument.spreadsheetml.revisionHeaders+xml";
    /// <summary>
    /// Defines content-type for shared workbook logs.
    /// </summary>
    public const string RevisionLogType = "application/vnd.openxmlformats-officedocument.spreadsheetml.revisionLog+xml";
    /// <summary>
    /// Defines content-type for user names.
    /// </summary>
    public const string UserNamesType = "application/vnd.openxmlformats-officedocument.spreadsheetml.userNames+xml";
    /// <summary>
    /// Defines content-type for XML tables.
    /// </summary>
    public const string TableSingleCellsType = "application/vnd.openxmlformats-officedocument.spreadsheetml.tableSingleCells+xml";
    /// <summary>
    /// Defines content-type for styles.
    /// </summary>
    public const string StylesType = "application/vnd.openxmlformats-officedocument.spreadsheetml.styles+xml";
    /// <summary>
    /// Defines content-type for tables.
    /// </summary>
    public const string TableType = "application/vnd.openxmlformats-officedocument.spreadsheetml.table+xml";
    /// <summary>
    /// Defines content-type for volatile dependencies.
    /// </summary>
    public const string VolatileDependenciesType = "application/vnd.openxmlformats-officedocument.spreadsheetml.volatileDependencies+xml";
    /// <summary>
    /// Defines content-type for the main part of a workbook.
    /// </summary>
    public const string SheetMainType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet.main+xml";
    /// <summary>
    /// Defines content-type for the main part of a template.
    /// </summary>
    public const string TemplateMainType = "application/vnd.openxmlformats-officedocument.spreadsheetml.template.main+xml";
    /// <summary>
    /// Defines content-type for worksheets.
    /// </summary>
    public const string WorksheetType = "application/vnd.openxmlformats-officedocument.spreadsheetml.worksheet+xml";
    /// <summary>
    /// Defines content-type for macro-enabled workbook (Macro-Enabled Workbook).
    /// </summary>
    public const string MacroEnabledMainType = "application/vnd.ms-excel.sheet.macroEnabled.main+xml";
    /// <summary>
    /// Defines content type for ActiveX controls.
    /// </summary>
    public const string ControlPropertiesType = "application/vnd.ms-excel.controlproperties+xml";
    /// <summary>
    /// Defines content-type for a root part.
    /// </summary>
    public const string DigitalSignatureOriginType = "application/vnd.openxmlformats-package.digital-signature-origin";
    /// <summary>
    /// Defines content-type for a signature part.
    /// </summary>
    public const string DigitalSignatureType = "application/vnd.openxmlformats-package.digital-signature-xmlsignature+xml";
    /// <summary>
    /// Defines core properties content type.
    /// </summary>
    public const string CorePropertiesType = "application/vnd.openxmlformats-package.core-properties+xml";
    /// <summary>
    /// Defines content-type for an application's extended property part.
    /// </summary>
    public const string ExtendedPropertiesType = "application/vnd.openxmlformats-officedocument.extended-properties+xml";
    /// <summary>
    /// Defines content-type for a chart.
    /// </summary>
    public const string ChartType = "application/vnd.openxmlformats-officedocument.drawingml.chart+xml";
    /// <summary>
    /// Defines content-type for a chart shape overlay.
    /// </summary>
    public const string ChartShapesType = "application/vnd.openxmlformats-officedocument.drawingml.chartshapes+xml";
    /// <summary>
    /// Defines content-type for a diagram style part of Diagram Colors type.
    /// </summary>
    public const string DiagramColorsType = "application/vnd.openxmlformats-officedocument.drawingml.diagramColors+xml";
    /// <summary>
    /// Defines content-type for a diagram data part by in the DrawingML framework.
    /// </summary>
    public const string DiagramDataType = "application/vnd.openxmlformats-officedocument.drawingml.diagramData+xml";
    /// <summary>
    /// Defines content-type for a diagram layout.
    /// </summary>
    public const string DiagramLayoutType = "application/vnd.openxmlformats-officedocument.drawingml.diagramLayout+xml";
    /// <summary>
    /// Defines content-type for a diagram style part of Diagram Style type.
    /// </summary>
    public const string DiagramStyleType = "application/vnd.openxmlformats-officedocument.drawingml.diagramStyle+xml";
    /// <summary>
    /// Defines content-type for a theme part.
    /// </summary>
    public const string ThemeType = "application/vnd.openxmlformats-officedocument.theme+xml";
    /// <summary>
    /// Defines content-type for a theme override part.
    /// </summary>
    public const string ThemeOverrideType = "application/vnd.openxmlformats-officedocument.themeOverride+xml";
    /// <summary>
    /// Defines content-type for a table style part.
    /// </summary>
    public const string TableStylesType = "application/vnd.openxmlformats-officedocument.presentationml.tableStyles+xml";
    /// <summary>
    /// Defines content-type for a relationship part.
    /// </summary>
    public const string RelationshipsType = "application/vnd.openxmlformats-package.relationships+xml";
    /// <summary>
    /// Defines content-type for a xml part.
    /// </summary>
    public const string XmlType = "application/xml";
    /// <summary>
    /// Defines content-type for a VMLDrawing.
    /// </summary>
    public const string VmlDrawingType = "application/vnd.openxmlformats-officedocument.vmlDrawing";
    /// <summary>
    /// Defines content-type for a png image.
    /// </summary>
    public const string PngType = "image/png";
    /// <summary>
    /// Defines content-type for a jpg image.
    /// </summary>
    public const string JpegType = "image/jpeg";
    /// <summary>
    /// Defines content-type for a emf image.
    /// </summary>
    public const string EmfType = "image/x-emf";
    /// <summary>
    /// Defines content-type for a printer settings.
    /// </summary>
    public const string PrinterSettingsType = "application/vnd.openxmlformats-officedocument.spreadsheetml.printerSettings";
    /// <summary>
    /// Defines content-type for a VBA project.
    /// </summary>
    public const string VbaProjectType = "application/vnd.ms-office.vbaProject";
}
