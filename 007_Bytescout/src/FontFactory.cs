using System.Diagnostics;
using System.IO;
using Bytescout.PDF;

/// <summary>
/// Creates font backends: the standard fonts from their names and metrics, TrueType and OpenType
/// fonts from files, streams or installed system fonts (found with fc-match). No font is
/// registered by name, so a name lookup finds none.
/// </summary>
internal static class FontFactory
{
	private static readonly string[] standardNames =
	{
		"Times-Roman", "Times-Bold", "Times-Italic", "Times-BoldItalic",
		"Helvetica", "Helvetica-Bold", "Helvetica-Oblique", "Helvetica-BoldOblique",
		"Courier", "Courier-Bold", "Courier-Oblique", "Courier-BoldOblique",
		"Symbol", "ZapfDingbats"
	};

	/// <summary>
	/// A font registered under the name; none is.
	/// </summary>
	internal static FontBackend FindFont(string fontName)
	{
		return null;
	}

	/// <summary>
	/// An installed font of that family and style, embedded from its file.
	/// </summary>
	internal static FontBackend CreateSystemFont(string fontName, bool bold, bool italic)
	{
		string style = bold ? (italic ? "Bold Italic" : "Bold") : (italic ? "Italic" : "Regular");
		string path = FindSystemFont(fontName + ":style=" + style);
		if (string.IsNullOrEmpty(path) || !File.Exists(path))
			throw new PDFUnableLoadFontException();
		return LoadFromFile(path);
	}

	/// <summary>
	/// One of the fourteen standard fonts (not embedded).
	/// </summary>
	internal static FontBackend CreateStandardFont(StandardFonts standardFont, bool underline, bool strikeout)
	{
		PdfDictionary2 dictionary = new PdfDictionary2();
		dictionary.Set("Type", new PdfName2("Font"));
		dictionary.Set("Subtype", new PdfName2("Type1"));
		dictionary.Set("BaseFont", new PdfName2(standardNames[(int)standardFont]));
		if (standardFont != StandardFonts.Symbol && standardFont != StandardFonts.ZapfDingbats)
			dictionary.Set("Encoding", new PdfName2("WinAnsiEncoding"));
		return new SimpleFont(dictionary);
	}

	internal static FontBackend LoadFromFile(string fileName)
	{
		return LoadFromStream(new MemoryStream(File.ReadAllBytes(fileName)));
	}

	internal static FontBackend LoadFromStream(Stream stream)
	{
		MemoryStream memory = new MemoryStream();
		stream.CopyTo(memory);
		byte[] data = memory.ToArray();
		if (FontTableReader.IsValidTrueTypeHeader(data) || FontTableReader.IsOpenTypeHeader(data))
			return new EmbeddedFont(data, false, false, 0);
		return new EmbeddedFont2(data);
	}

	private static string FindSystemFont(string pattern)
	{
		try
		{
			ProcessStartInfo info = new ProcessStartInfo("fc-match", "-f \"%{file}\" \"" + pattern + "\"");
			info.UseShellExecute = false;
			info.RedirectStandardOutput = true;
			using (Process process = Process.Start(info))
			{
				string output = process.StandardOutput.ReadToEnd();
				process.WaitForExit();
				return output.Trim();
			}
		}
		catch (System.ComponentModel.Win32Exception)
		{
			return null;
		}
	}
}
