/*
 * Converts between glyph names and byte codes using two static tables: glyphtable, keyed by
 * slash-prefixed names, and lookuptable, keyed by byte arrays wrapped in HashableByteArray.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using PDFCore.Utils;

namespace PDFCore.Font
{
	internal static partial class PDFGlyphs
	{
		private static Hashtable glyphtable;
        private static GlyphLookuptable lookuptable;

		public static byte[] glyphToBytes(string glyph)
		{
			if (!PDFUtils.StartsWith(glyph, '/'))
			{
				// Table keys carry the leading slash, so "A" is looked up as "/A".
				glyph = '/' + glyph;
            }

			// A name missing from the table returns null here, not an exception.
			return (byte[])glyphtable[glyph];
		}

		public static string bytesToGlyph(byte[] ba)
		{
            if (ba.Length == 1)
            {
                // A one-byte code is widened to two bytes with a zero high byte, so {0x41} is
                // looked up as {0x00, 0x41}.
                return lookuptable[new byte[] { 0x00, ba[0] }];
            }

            return lookuptable[ba];
		}

        /// <summary>
        /// Add, Remove, Contains and the indexer each wrap the raw byte[] key in HashableByteArray
        /// before calling the base Hashtable, so all four use the same key form.
        /// </summary>
        private class GlyphLookuptable : Hashtable
        {
            public GlyphLookuptable() : base() { }
            public override void Add(object key, object value)
            {
                base.Add(new HashableByteArray((byte[])key), value);
            }

            public override void Remove(object key)
            {
                base.Remove(new HashableByteArray((byte[])key));
            } 
            
            public string this[byte[] b]
            {
                get
                {
                    return (string)base[new HashableByteArray(b)];
                }
                set
                {
                    base[new HashableByteArray(b)] = value;
                }
            }

            public override bool Contains(object key)
            {
                return base.Contains(new HashableByteArray((byte[])key));
            }
        }
	}
}
