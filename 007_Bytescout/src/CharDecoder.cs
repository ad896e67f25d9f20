using System.Text;

/// <summary>
/// The encoding of a simple font: byte codes to characters and back. The base encoding is the
/// Windows code page 1252 (WinAnsiEncoding); a Differences array in the font's encoding
/// dictionary replaces the codes it names with the glyphs it lists.
/// </summary>
internal class CharDecoder
{
	private readonly char[] chars = new char[256];

	internal CharDecoder(IChainNode encoding)
	{
		Encoding baseEncoding = Encoding.GetEncoding(1252);
		for (int i = 0; i < 256; i++)
			chars[i] = i < 32 ? '\0' : baseEncoding.GetChars(new byte[] { (byte)i })[0];
		PdfDictionary2 dictionary = encoding as PdfDictionary2;
		PdfArray differences = dictionary == null ? null : dictionary["Differences"] as PdfArray;
		if (differences == null)
			return;
		int code = 0;
		for (int i = 0; i < differences.Count; i++)
		{
			PdfNumber number = differences[i] as PdfNumber;
			if (number != null)
			{
				code = (int)number.GetValue();
				continue;
			}
			PdfName2 name = differences[i] as PdfName2;
			if (name != null && code >= 0 && code < 256)
				chars[code++] = CharCodes.GetChar(name.GetValue());
		}
	}

	internal char Decode(int code)
	{
		return code >= 0 && code < 256 ? chars[code] : '\0';
	}

	internal ushort Encode(char c)
	{
		for (int i = 0; i < 256; i++)
		{
			if (chars[i] == c)
				return (ushort)i;
		}
		return 0;
	}
}
