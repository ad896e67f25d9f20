/// <summary>
/// Holds the MIME content type strings for the parts of an Open XML spreadsheet package, so other
/// code can write or compare them without repeating literals. Every member is a public const
/// string. Because they are constants, their values are copied into each caller when it is
/// compiled, so a changed value only takes effect in code that is rebuilt. The groups cover
/// spreadsheet parts, package-level signature and property parts, DrawingML chart and diagram
/// parts, theme parts, and a few image and non-XML payload types.
/// </summary>
internal class ContentTypes
{
	/// <summary>
	/// The two ActiveX constants differ only by the +xml suffix: the first names the XML control
	/// part, the second the payload type without that suffix.
	/// </summary>
	public const string ActiveXmlContentType = "application/vnd.ms-office.activeX+xml";

	public const string ActiveXContentType = "application/vnd.ms-office.activeX";

	/// <summary>
	/// These are exact strings, so an equality check against a package entry needs the same case
	/// and the same +xml suffix.
	/// </summary>
	public const string CalcChainContentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.calcChain+xml";

	public const string ChartsheetContentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.chartsheet+xml";

	public const string CommentsContentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.comments+xml";

	public const string ConnectionsContentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.connections+xml";

	public const string DialogsheetContentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.dialogsheet+xml";

	public const string DrawingContentType = "application/vnd.openxmlformats-officedocument.drawing+xml";

	public const string ExternalLinkContentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.externalLink+xml";

	public const string SheetMetadataContentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheetMetadata+xml";

	public const string PivotTableContentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.pivotTable+xml";

	public const string PivotCacheDefinitionContentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.pivotCacheDefinition+xml";

	public const string PivotCacheRecordsContentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.pivotCacheRecords+xml";

	public const string QueryTableContentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.queryTable+xml";

	public const string SharedStringsContentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sharedStrings+xml";

	public const string RevisionHeadersContentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.revisionHeaders+xml";

	public const string RevisionLogContentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.revisionLog+xml";

	public const string UserNamesContentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.userNames+xml";

	public const string TableSingleCellsContentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.tableSingleCells+xml";

	public const string StylesContentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.styles+xml";

	public const string TableContentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.table+xml";

	public const string VolatileDependenciesContentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.volatileDependencies+xml";

	/// <summary>
	/// The workbook, template and macro-enabled workbook types are alternative content types for
	/// the main workbook part.
	/// </summary>
	public const string WorkbookContentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet.main+xml";

	public const string TemplateContentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.template.main+xml";

	public const string WorksheetContentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.worksheet+xml";

	/// <summary>
	/// Uses the ms-excel prefix instead of openxmlformats, unlike the plain workbook type above.
	/// </summary>
	public const string MacroEnabledWorkbookContentType = "application/vnd.ms-excel.sheet.macroEnabled.main+xml";

	/// <summary>
	/// The signature origin type has no +xml suffix, while the signature part type that follows
	/// does.
	/// </summary>
	public const string DigitalSignatureOriginContentType = "application/vnd.openxmlformats-package.digital-signature-origin";

	public const string DigitalSignatureContentType = "application/vnd.openxmlformats-package.digital-signature-xmlsignature+xml";

	/// <summary>
	/// Core properties sit under the package prefix; extended properties sit under officedocument.
	/// </summary>
	public const string CorePropertiesContentType = "application/vnd.openxmlformats-package.core-properties+xml";

	public const string ExtendedPropertiesContentType = "application/vnd.openxmlformats-officedocument.extended-properties+xml";

	/// <summary>
	/// The DrawingML constants cover charts, chart shapes and four diagram parts: colors, data,
	/// layout and style.
	/// </summary>
	public const string ChartContentType = "application/vnd.openxmlformats-officedocument.drawingml.chart+xml";

	public const string ChartShapesContentType = "application/vnd.openxmlformats-officedocument.drawingml.chartshapes+xml";

	public const string DiagramColorsContentType = "application/vnd.openxmlformats-officedocument.drawingml.diagramColors+xml";

	public const string DiagramDataContentType = "application/vnd.openxmlformats-officedocument.drawingml.diagramData+xml";

	public const string DiagramLayoutContentType = "application/vnd.openxmlformats-officedocument.drawingml.diagramLayout+xml";

	public const string DiagramStyleContentType = "application/vnd.openxmlformats-officedocument.drawingml.diagramStyle+xml";

	public const string ThemeContentType = "application/vnd.openxmlformats-officedocument.theme+xml";

	public const string ThemeOverrideContentType = "application/vnd.openxmlformats-officedocument.themeOverride+xml";

	/// <summary>
	/// Carries the presentationml prefix even though it sits among the spreadsheet types.
	/// </summary>
	public const string TableStylesContentType = "application/vnd.openxmlformats-officedocument.presentationml.tableStyles+xml";

	/// <summary>
	/// Relationship parts use the package prefix; application/xml is a generic type with no Open
	/// XML prefix at all.
	/// </summary>
	public const string RelationshipsContentType = "application/vnd.openxmlformats-package.relationships+xml";

	public const string XmlContentType = "application/xml";

	/// <summary>
	/// Like the printer settings and VBA project types below, this one has no +xml suffix.
	/// </summary>
	public const string VmlDrawingContentType = "application/vnd.openxmlformats-officedocument.vmlDrawing";

	/// <summary>
	/// The image constants are plain MIME types outside the Open XML namespaces.
	/// </summary>
	public const string PngContentType = "image/png";

	public const string JpegContentType = "image/jpeg";

	public const string EmfContentType = "image/x-emf";

	public const string PrinterSettingsContentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.printerSettings";

	public const string VbaProjectContentType = "application/vnd.ms-office.vbaProject";
}
