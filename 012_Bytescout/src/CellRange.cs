/// <summary>
/// Characters of A1 range text.
/// </summary>
internal static class CellRange
{
	/// <summary>Separator of the two corners of a range.</summary>
	internal const char CB = ':';
}
