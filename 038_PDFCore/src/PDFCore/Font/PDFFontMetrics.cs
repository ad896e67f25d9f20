/*
 * Holds one font's widths in two hash tables, one mapping code to glyph name and one mapping glyph
 * name to width, both filled by Add. The Width overloads read them back by name or by byte code,
 * and an unknown code falls back to glyph names from PDFGlyphs. A result of -1 means no width was
 * found.
 */
using System;
using System.Collections;
using System.Xml.Serialization;
using System.Diagnostics;
using AS = System.Diagnostics.Debug;
using PDFCore.Utils;

namespace PDFCore.Font {
    class PDFFontMetrics
    {
        private Hashtable glyphbyint = new Hashtable();
		private Hashtable widthbyglyph = new Hashtable();
		public Hashtable kpx = new Hashtable();

		
		/// <summary>
		/// A negative code steps down to the first free key, so repeated -1 codes become -1, -2 and
		/// so on. A repeated positive code or glyph name makes Hashtable.Add throw.
		/// </summary>
		public void Add(int width, int intval, string glyph) {

            if (intval < 0) {
                while (glyphbyint.Contains(intval)) {
                    intval--;
                }
            }
            glyphbyint.Add(intval, glyph);
            widthbyglyph.Add(glyph, width);
		}

		public float Width(string glyph) {
			if (widthbyglyph[glyph] == null) {
				return -1;
			}
			else {
				return (int)widthbyglyph[glyph];

			}

		}
        public float getAvgWidth()
        {
            float sum = 0;
            foreach (DictionaryEntry de in widthbyglyph)
            {
                sum += (int)de.Value;
            }
            // An empty table gives 0/0, which is NaN.
            return sum/widthbyglyph.Count;
        }
		public float Width(byte[] ba) {

            byte[] tmp = new Byte[4];

            // ba is reversed, copied into the low bytes of tmp and then restored, so it is read
            // most significant byte first. On little-endian hardware {0x00, 0x41} gives 65. More
            // than four bytes throws.
            Array.Reverse(ba);

            Array.Copy(ba, 0, tmp, 0, ba.Length);
            Array.Reverse(ba);

			int cd = BitConverter.ToInt32(tmp, 0);

            if (glyphbyint[cd] != null && widthbyglyph[(String)glyphbyint[cd]] != null)
            {
				return (int)widthbyglyph[(String)glyphbyint[cd]];
			}


			// если шрифта нет в метрике, попробуем подобрать его по шаблонам.

			string glyph = PDFGlyphs.bytesToGlyph(ba);
			if (glyph == null)
				return -1;

			glyph = glyph.Substring(1);



			String[] gl = glyph.Split('/');
			foreach (string g in gl) {		
                if (Width("/"+g) != -1) 
                    return Width("/" + g);
			}

			return -1;
		}

	}
}
