/// <summary>
/// Stand-in for the accessor of hidden PDF key names: like StringLookup it returns the given
/// text unchanged, or a placeholder made from the id when the text is empty.
/// </summary>
internal static class PdfKeyNames
{
	internal static string Get(string text, int id)
	{
		return StringLookup.Get(text, id);
	}
}
