/// <summary>
/// Stand-in accessor for the control's hidden strings: it returns the encrypted text it is
/// given, unchanged (the watermark and its font name are hidden, hence empty).
/// </summary>
internal static class ResourceDecoder
{
	internal static string DecodeText(string text, int key)
	{
		return text;
	}
}
