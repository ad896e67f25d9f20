/// <summary>
/// Stand-in accessor for a hidden string of the library. The text stays hidden: the member
/// holds a placeholder made from its name.
/// </summary>
internal static class ShapeDefaultNames
{
	internal const string WorksheetShapeDefaultNamePicture = "#WorksheetShapeDefaultNamePicture";
}
