using System.Collections.Generic;
using System.IO;

/// <summary>
/// Glyph names and the characters they stand for, read from the Adobe glyph list that ships as a
/// resource (lines "name HEX"); names of the form uniXXXX and uXXXX are read directly.
/// </summary>
internal static class CharCodes
{
	private static Dictionary<string, char> charByName;

	private static Dictionary<char, string> nameByChar;

	internal static char GetChar(string glyphName)
	{
		Load();
		if (glyphName == null)
			return '\0';
		if (glyphName.StartsWith("/"))
			glyphName = glyphName.Substring(1);
		char c;
		if (charByName.TryGetValue(glyphName, out c))
			return c;
		string hex = glyphName.StartsWith("uni") ? glyphName.Substring(3) : glyphName.StartsWith("u") ? glyphName.Substring(1) : null;
		int code;
		if (hex != null && hex.Length >= 4 && int.TryParse(hex.Substring(0, 4), System.Globalization.NumberStyles.HexNumber, null, out code))
			return (char)code;
		return '\0';
	}

	internal static string GetGlyphName(char c)
	{
		Load();
		string name;
		return nameByChar.TryGetValue(c, out name) ? name : "uni" + ((int)c).ToString("X4");
	}

	private static void Load()
	{
		if (charByName != null)
			return;
		Dictionary<string, char> names = new Dictionary<string, char>();
		Dictionary<char, string> chars = new Dictionary<char, string>();
		Stream stream = typeof(CharCodes).Assembly.GetManifestResourceStream("Bytescout.PDF.glyphlist.txt");
		if (stream != null)
		{
			using (StreamReader reader = new StreamReader(stream))
			{
				string line;
				while ((line = reader.ReadLine()) != null)
				{
					string[] parts = line.Split(' ');
					int code;
					if (parts.Length < 2 || !int.TryParse(parts[1], System.Globalization.NumberStyles.HexNumber, null, out code))
						continue;
					names[parts[0]] = (char)code;
					if (!chars.ContainsKey((char)code))
						chars[(char)code] = parts[0];
				}
			}
		}
		nameByChar = chars;
		charByName = names;
	}
}
