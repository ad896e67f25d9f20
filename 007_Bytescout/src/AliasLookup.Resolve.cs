/*
 * Looks up aliasTable in both directions: a file name's text after its last dot maps to a value,
 * with DefaultContentType as the fallback, and a value maps back to every key that holds it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal static partial class AliasLookup
{

	public static IEnumerable<string> GetKeysByValue(string chr)
	{
		if (chr == null)
			throw new ArgumentNullException(StringLookup.agku("wVHfaV/jZNUKI\0k", 57635));
		// Values are compared ignoring case, and the query is lazy, so aliasTable is read only
		// when the result is enumerated.
		return Enumerable.Select<KeyValuePair<string, string>, string>(Enumerable.Where<KeyValuePair<string, string>>(aliasTable, p => string.Equals(p.Value, chr, StringComparison.OrdinalIgnoreCase)), p => p.Key);
	}

	public static bool TryGetLastSegmentAlias(string fileName, out string winstance)
	{
		if (fileName != null)
		{
			int length = fileName.LastIndexOf('.');
			// For "a.b.txt" the key is "txt"; a name with no dot, or one ending in a dot such as
			// "file.", gives false and a null alias.
			if (length != -1 && fileName.Length > (length + 1))
				return aliasTable.TryGetValue(fileName.Substring(length + 1), out winstance);
		}
		winstance = null;
		return false;
	}

	public static string ResolveAlias(string fileName)
	{
		if (fileName == null)
			throw new ArgumentNullException(StringLookup.agku("\0§¥§®£°½ ­ ¤¡¨¬Þ ¤¬ï¨£ì¡áï­ë±¬±¢¨ì§§©¬¡«©", 58582));
		string str;
		// Never returns null unless aliasTable or DefaultContentType holds null.
		return TryGetLastSegmentAlias(fileName, out str) ? str : DefaultContentType;
	}
}
