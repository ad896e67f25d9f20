/// <summary>
/// Stand-in accessor for the library's hidden package part and element names. The texts themselves stay hidden: each
/// member returns a placeholder made from its name ("#Name").
/// </summary>
internal static class Resources
{
	internal const string AttrCount = "#AttrCount";
	internal const string AttrUniqueCount = "#AttrUniqueCount";
	internal const string ChartRelationElementFormat = "#ChartRelationElementFormat";
	internal const string DrawingNameFormat = "#DrawingNameFormat";
	internal const string ElAbsoluteAnchor = "#ElAbsoluteAnchor";
	internal const string ElAutoUpdateExternalBooks = "#ElAutoUpdateExternalBooks";
	internal const string ElExternalBook = "#ElExternalBook";
	internal const string ElExternalLinkWb = "#ElExternalLinkWb";
	internal const string ElOleLink = "#ElOleLink";
	internal const string ElOneCellAnchor = "#ElOneCellAnchor";
	internal const string ElSi = "#ElSi";
	internal const string ElSstMain = "#ElSstMain";
	internal const string ElTwoCellAnchor = "#ElTwoCellAnchor";
	internal const string ElWsDr = "#ElWsDr";
	internal const string ExtLinkNameFormat = "#ExtLinkNameFormat";
	internal const string ExtLinkPartNameIsMissingInPackage = "#ExtLinkPartNameIsMissingInPackage";
	internal const string MediaMediaFileNameFormat = "#MediaMediaFileNameFormat";
	internal const string PartsSharedStringFilePath = "#PartsSharedStringFilePath";
	internal const string PictureRelationElementFormat = "#PictureRelationElementFormat";
	internal const string RelSharedStringsNamespaceUri = "#RelSharedStringsNamespaceUri";
}
