/// <summary>
/// Stand-in accessors for the hidden XML element and attribute names of SheetViewXml2. The names stay
/// hidden: each constant is a placeholder made from its name.
/// </summary>
internal partial class SheetViewXml2
{
	internal const string XmlPageBreakPreviewValue = "#XmlPageBreakPreviewValue";
	internal const string XmlPageLayoutValue = "#XmlPageLayoutValue";
	internal const string XmlPaneElementValue = "#XmlPaneElementValue";
	internal const string XmlProtectedStructureAttributeValue = "#XmlProtectedStructureAttributeValue";
	internal const string XmlRightToLeftAttributeValue = "#XmlRightToLeftAttributeValue";
	internal const string XmlSelectedAttributeValue = "#XmlSelectedAttributeValue";
	internal const string XmlSelectionElementValue = "#XmlSelectionElementValue";
	internal const string XmlShowFormulasAttributeValue = "#XmlShowFormulasAttributeValue";
	internal const string XmlShowGridLinesAttributeValue = "#XmlShowGridLinesAttributeValue";
	internal const string XmlShowOutlineSymbolsAttributeValue = "#XmlShowOutlineSymbolsAttributeValue";
	internal const string XmlShowRowColumnHeadersAttributeValue = "#XmlShowRowColumnHeadersAttributeValue";
	internal const string XmlShowZerosAttributeValue = "#XmlShowZerosAttributeValue";
	internal const string XmlTrue = "#XmlTrue";
	internal const string XmlViewElementValue = "#XmlViewElementValue";
	internal const string XmlWorkbookViewAttributeValue = "#XmlWorkbookViewAttributeValue";
	internal const string XmlWorkbookViewValue = "#XmlWorkbookViewValue";
	internal const string XmlZoomScaleAttributeValue = "#XmlZoomScaleAttributeValue";
	internal const string XmlZoomScaleNormalAttributeValue = "#XmlZoomScaleNormalAttributeValue";
	internal const string XmlSheetViewElementValue = "#XmlSheetViewElementValue";
}
