/// <summary>
/// Host of the extractor library's hidden strings. Their decoder is not part of this source:
/// each accessor returns the text it is given, or a placeholder made from the id when the text
/// is empty.
/// </summary>
internal static class Messages
{
	public static string beri(string text, long id)
	{
		return GetString(text, id);
	}

	public static string GetString(string text, long id)
	{
		return string.IsNullOrEmpty(text) || text == "\0" ? "#" + id : text;
	}
}
