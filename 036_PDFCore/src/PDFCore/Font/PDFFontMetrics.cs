/*
 * Holds glyph widths keyed by glyph name and a map from character code to glyph name, and measures
 * a glyph either by name or by raw code bytes, falling back to PDFGlyphs when a code is not
 * registered.
 */
using System.Collections;
using PDFCore.Utils;

namespace PDFCore.Font
{
	internal class PDFFontMetrics
	{
		/// <summary>
		/// Negative codes step down to the first free key, so repeated -1 entries get -1, -2 and so
		/// on; a duplicate non-negative code or glyph name makes Hashtable.Add throw.
		/// </summary>
		public void Add(int width, int intval, string glyph)
		{
			if (intval < 0)
			{
				for (; glyphbyint.Contains(intval); intval--)
				{
				}
			}
	
			glyphbyint.Add(intval, glyph);
			widthbyglyph.Add(glyph, width);
		}
		
		private Hashtable glyphbyint = new Hashtable();
		private Hashtable widthbyglyph = new Hashtable();
		public Hashtable kpx = new Hashtable();

		public float Width(string glyph)
		{
			if (widthbyglyph[glyph] == null)
			{
				return -1;
			}

			return (int)widthbyglyph[glyph];
		}

		public float getAvgWidth()
		{
			float sum = 0;
			foreach (DictionaryEntry e in widthbyglyph)
			{
				sum += (int)e.Value;
			}

			// An empty table gives 0f/0f, which is NaN.
			return sum / this.widthbyglyph.Count;
		}

		public float Width(byte[] ba)
		{
			byte[] bac = new byte[4];
			// Reverse, copy into a zeroed four-byte buffer, reverse back: on a little-endian host
			// this reads a big-endian code, {0x00, 0x41} giving 65, and leaves ba unchanged; more
			// than four bytes makes Array.Copy throw.
			System.Array.Reverse(ba);
			System.Array.Copy(ba, 0, bac, 0, ba.Length);
			System.Array.Reverse(ba);
			int i = System.BitConverter.ToInt32(bac, 0);
			if (glyphbyint[i] != null && widthbyglyph[glyphbyint[i]] != null)
			{
				return (int)widthbyglyph[(string)glyphbyint[i]];
			}

			string glyph = PDFGlyphs.bytesToGlyph(ba);
			if (glyph == null)
			{
				return -1;
			}

			// The first character is dropped and the rest split on '/'; "/x/y" tries "/x", then
			// "/y".
			glyph = glyph.Substring(1);
			string[] gglyphs = glyph.Split('/');
			foreach (string ggl in gglyphs)
			{
				if (Width("/" + ggl) != -1)
				{
					return Width("/" + ggl);
				}
			}

			return -1;
		}
	}
}
