using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace PDFCore.Font
{
	internal static partial class PDFGlyphs
	{
		/// <summary>
		/// Fills the glyph name tables from the embedded glyph list ("name XXXX" lines, the
		/// UTF-16 code in hex): name to big-endian UTF-16 bytes, and bytes back to the first name.
		/// </summary>
		static PDFGlyphs()
		{
			glyphtable = new Hashtable();
			lookuptable = new GlyphLookuptable();
			using (Stream s = Assembly.GetExecutingAssembly().GetManifestResourceStream("PDFCore.glyphlist.txt"))
			using (StreamReader reader = new StreamReader(s))
			{
				string line;
				while ((line = reader.ReadLine()) != null)
				{
					int space = line.IndexOf(' ');
					if (space < 0)
						continue;
					int code = int.Parse(line.Substring(space + 1), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
					byte[] bytes = new byte[] { (byte)(code >> 8), (byte)code };
					glyphtable["/" + line.Substring(0, space)] = bytes;
					if (!lookuptable.Contains(bytes))
						lookuptable.Add(bytes, "/" + line.Substring(0, space));
				}
			}
		}
	}
}
