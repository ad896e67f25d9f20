// Stand-in for the invoice parser's hidden-string accessors (their decoder and key are not in the sources).
// Each call returns the encrypted text it is given, unchanged; where only an id is given (empty text), a
// placeholder made from the id ("#" + id). Nothing is decoded: default languages, file masks, the CSV quote,
// parsing regexes, macro patterns, date formats and messages show as placeholders.
internal static class StringDecoder
{
	internal static string DecodeString(string text, int id)
	{
		return string.IsNullOrEmpty(text) ? "#" + id : text;
	}
}

internal static class EmbeddedStringDecoder
{
	internal static string DecodeString(string text, int id)
	{
		return StringDecoder.DecodeString(text, id);
	}
}
