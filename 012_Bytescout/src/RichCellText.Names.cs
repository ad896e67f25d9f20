/// <summary>
/// Stand-in accessors for the hidden XML element and attribute names of RichCellText. The names stay
/// hidden: each constant is a placeholder made from its name.
/// </summary>
internal partial class RichCellText
{
	internal const string XmlPreserveValueValue = "#XmlPreserveValueValue";
	internal const string XmlRichTextRunElementValue = "#XmlRichTextRunElementValue";
	internal const string XmlSerializationPreserveValue = "#XmlSerializationPreserveValue";
	internal const string XmlSharedStringItemElementValue = "#XmlSharedStringItemElementValue";
	internal const string XmlStringItemTElementValue = "#XmlStringItemTElementValue";
}
