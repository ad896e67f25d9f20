using System;
using System.Collections;

using PDFCore.Utils;

namespace PDFCore.Font
{
	/// <summary>
	/// A glyph is a character identifier for the PDF Adobe Symbol and Zapf fonts.
	/// This class has information concerning these fonts.
	/// </summary>
	internal static partial class PDFGlyphs
	{
		private static Hashtable glyphtable;
		private static GlyphLookuptable lookuptable;

		/// <summary>
		/// return the byte string given a glyph string
		/// </summary>
		public static byte[] glyphToBytes(string glyph) 
		{
			// Keys are stored with a leading slash, so "alpha" and "/alpha" find the same entry.
			if(!PDFUtils.StartsWith(glyph, '/')) 
			{
				glyph = "/" + glyph;
			}
			// Hashtable returns null for a name it does not hold, so unknown glyphs yield null
			// rather than throwing.
			return (byte[]) glyphtable[glyph];
		}

		/// <summary>
		/// return the glyph string given the byte string
		/// </summary>
		public static string bytesToGlyph(byte[] ba) 
		{
			if(ba.Length == 1) 
			{
				// kind of a hack.  The lookuptable expects two byte strings.  The glyphns (for
				// PDF Adobe Symbol and Zapf does only uses a single byte to encode their character.
				// therefore, create a new byte array two bytes long, prepend a 0 to the input and
				// then call lookuptable
				byte[] newbytearray = new byte[2];
				// Index 0 stays zero, so a code such as 0x41 is looked up as 0x00 0x41.
				newbytearray[1] = ba[0];
				return lookuptable[newbytearray];
			} 
			else 
			{
				return lookuptable[ba];
			}
		}

		/// <summary>
		/// This class is a dictionary that takes byte strings as it's index.
		/// It leverages off the HashableByteArray class.
		/// </summary>
		private class GlyphLookuptable : Hashtable
		{
			public GlyphLookuptable() : base() {}

			/// <summary>
			/// Keys must be byte arrays; any other type fails the cast.
			/// </summary>
			public override void Add(object key, object value)
			{
				base.Add(new HashableByteArray((byte[]) key), value);
			}

			public override void Remove(object key)
			{
				base.Remove(new HashableByteArray((byte[]) key));
			}

			public string this[byte[] b]
			{
				// Each access wraps the raw array so the table hashes and compares by content; a
				// fresh array with the same bytes finds the same entry.
				get { return (string) base[new HashableByteArray(b)]; }
				set { base[new HashableByteArray(b)] = value; }
			}

			public override bool Contains(object key)
			{
				return base.Contains(new HashableByteArray((byte[]) key));
			}

		}
	}
}
