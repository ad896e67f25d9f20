/// <summary>
/// Stand-in for the library's hidden-string accessor (its decoding table is not part of the
/// sources). It decodes nothing: it returns the encrypted text it is given unchanged, and for an
/// empty text a placeholder made from the id, so that names stay distinct. PDF key and operator
/// names therefore come out as these placeholders and the output is not a valid PDF.
/// </summary>
internal static class StringLookup
{
	internal static string Get(string text, int id)
	{
		return string.IsNullOrEmpty(text) ? "_" + id : text;
	}

	internal static string GetString(string text, int id)
	{
		return Get(text, id);
	}

	internal static string agku(string text, int id)
	{
		return Get(text, id);
	}
}
