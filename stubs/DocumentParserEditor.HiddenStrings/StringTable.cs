// Stand-in for the template editor's hidden-string accessors (their decoder and data are not in the sources).
// StringTable.GetString returns a placeholder made from the id ("#" + id); LanguageCatalog lists no OCR language and
// shows a language code as it is. Nothing is decoded: cultures, OCR modes and labels show as placeholders.
using System.Collections.Generic;

internal static class StringTable
{
	internal static string GetString(int id)
	{
		return "#" + id;
	}
}

internal static class LanguageCatalog
{
	internal static List<string> GetOcrLanguages()
	{
		return new List<string>();
	}

	internal static string GetLanguageName(string code)
	{
		return code;
	}
}
