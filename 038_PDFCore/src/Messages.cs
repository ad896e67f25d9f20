/// <summary>
/// Host of the viewer's hidden strings. Their decoder is not part of the build: each accessor
/// returns the text it is given, unchanged.
/// </summary>
internal static class Messages
{
	public static string GetString(string text, int id)
	{
		return text;
	}

	public static string Get(string text, int id)
	{
		return text;
	}
}
