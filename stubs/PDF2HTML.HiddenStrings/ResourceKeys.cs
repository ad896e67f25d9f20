// Stand-in for the hidden-string accessor of the PDF-to-HTML library (its decoder and key are not in the sources).
// Each call returns the encrypted text it is given, unchanged; where only an id is given (empty text), a placeholder
// made from the id ("#" + id). Nothing is decoded, so messages and profile keys show as placeholders.
internal static class ResourceKeys
{
	internal static string GetString(string text, int id)
	{
		return string.IsNullOrEmpty(text) ? "#" + id : text;
	}
}

// Stand-in for the library's one-shot usage report (LicenseChecker.CountUsage): there is no report service here;
// the call only traces the text it is given.
internal static class btq
{
	internal static void aayh(string text)
	{
		System.Diagnostics.Trace.WriteLine(text);
	}
}
