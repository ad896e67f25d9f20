/// <summary>
/// Stand-in accessors for the hidden XML element and attribute names of SheetViewsXml. The names stay
/// hidden: each constant is a placeholder made from its name.
/// </summary>
internal partial class SheetViewsXml
{
	internal const string XmlSheetViewElementValue = "#XmlSheetViewElementValue";
	internal const string XmlSheetViewsElementValue = "#XmlSheetViewsElementValue";
}
