/// <summary>
/// Collects as constants the namespace URIs of an Open XML spreadsheet package: content types,
/// package and document relationships, SpreadsheetML, DrawingML, spreadsheet drawing and the 2009
/// SpreadsheetML extension. SpreadsheetNamespace, SpreadsheetNamespaceAlias and
/// SpreadsheetNamespaceLegacy hold the same URI, so a comparison against any of them matches the
/// same namespace.
/// </summary>
internal class OpenXmlNamespaces {
	// Fields
	public const string ContentTypesNamespace = "http://schemas.openxmlformats.org/package/2006/content-types";
	public const string PackageRelationshipsNamespace = "http://schemas.openxmlformats.org/package/2006/relationships";
	public const string OfficeDocumentRelationshipsNamespace = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
	public const string SpreadsheetNamespace = "http://schemas.openxmlformats.org/spreadsheetml/2006/main";
	public const string SpreadsheetNamespaceAlias = "http://schemas.openxmlformats.org/spreadsheetml/2006/main";
	public const string SpreadsheetNamespaceLegacy = "http://schemas.openxmlformats.org/spreadsheetml/2006/main";
	public const string DrawingMlNamespace = "http://schemas.openxmlformats.org/drawingml/2006/main";
	public const string SpreadsheetDrawingNamespace = "http://schemas.openxmlformats.org/drawingml/2006/spreadsheetDrawing";
	public const string SpreadsheetMl2009Namespace = "http://schemas.microsoft.com/office/spreadsheetml/2009/9/main";
}
