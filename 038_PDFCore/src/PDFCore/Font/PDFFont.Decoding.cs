/*
 * Builds a font object from a PDF font dictionary and converts single-byte character codes into
 * UTF-16BE text bytes, with reverse lookups for encoding and character matching. The constructor
 * reads, in order, the code limits, the ToUnicode CMap, the FontDescriptor and its CharSet,
 * Widths, FontMatrix, CharProcs, CIDToGIDMap and the Encoding with its Differences, then calls
 * setType and getFontFlags once everything is filled. Decode(byte) tries the Differences table,
 * then a named base encoding, then base-14 and font-type defaults, and finally feeds the byte to
 * the CMap. Decode(byte[]) and Encode(string) concatenate per-byte results. A lazily created
 * Hashtable holds a custom code-to-glyph-index map.
 */
using System;
using System.Collections;
using PDFCore.Rendering;
using PDFCore.Utils;
using System.IO;
using System.Text;

namespace PDFCore.Font
{
    internal partial class PDFFont : PDFObject
    {
        /// <summary>
		/// PDFFont constructor
		/// </summary>
		/// <param name="o">Font object</param>
		/// <param name="doc">Container document</param>
		/// <param name="unknown">Char or string for placing in undecoded text</param>
		public PDFFont(PDFObject o, PDFDocument doc, string unknown) : base(o.Offset, o.Id, o.Dictionary, o.Data)
		{
			// Reused later to hold the object number of a referenced FontDescriptor.
			int id; /// helper vars

            this.doc = doc; /// container

            // An empty unknownchar makes the fallback paths in Decode return the raw code byte
            // with the FontDecode flag set, instead of a substitute character.
            unknownchar = unknown;
            /// set font limits
            if (o.Dictionary["/FirstChar"] != null)
			{
				// firstchar is the base key for CharSet names, so the first CharSet name is stored
				// under FirstChar.
				firstchar = PDFUtils.IntParseFast(o.Dictionary["/FirstChar"]);
			}

			if (o.Dictionary["/LastChar"] != null)
			{
				lastchar = PDFUtils.IntParseFast(o.Dictionary["/LastChar"]);
			}

			#region ToUnicode decoding

			// The value is expected as an indirect reference such as "12 0 R"; only its first
			// token, the object number, is used, and a value whose first token is not an integer
			// is skipped.
			if (o.Dictionary["/ToUnicode"] != null)
			{
				string tu;
				tu = o.Dictionary["/ToUnicode"];
				int tuid = 0;
                
                if (PDFUtils.TryIntParseFast(tu.Split(' ')[0], ref tuid))
				{
					PDFObject tuobj = doc.getObjectFromID(tuid);
					// The decoded CMap stream is read as ASCII, so any byte above 127 becomes '?'
					// before PDFCmap parses it.
					string cmapstr = System.Text.Encoding.ASCII.GetString(PDFObjectDecoder.ByteDecoder(tuobj, doc));
					tounicode = new PDFCmap(cmapstr);
				}
			}

			#endregion
			#region FontDescriptor

			if (o.Dictionary["/FontDescriptor"] != null)
			{
				string fd;
				fd = o.Dictionary["/FontDescriptor"];

				/// description is dictionary?
				if (!PDFUtils.StartsWith(fd, '<'))
				{
					id = PDFUtils.IntParseFast(fd.Split(' ')[0]);
                    
                    // A negative offset means the object has no direct file position, so the
                    // object streams are searched by object number and the first one holding it
                    // wins; if none does, fontdescriptor is not assigned here.
                    int offset = doc.getOffsetFromID(id);
					if (offset < 0)
					{
						/// so, desciption is compressed in object stream
						foreach (PDFObjectStm objstm in doc.objstmobjects)
						{
							if (objstm.Contains(id.ToString()))
							{
								string fontd = objstm[id.ToString()];
								fontdescriptor = new PDFDictionary(fontd);
								break;
							}
						}
					}
					else
					{
						// The shared document stream must be positioned at the object before
						// ReadObjectHeader reads it, so this seek also moves the stream for any
						// later reader.
						doc.docstream.Seek(offset, SeekOrigin.Begin);
						fd = doc.ReadObjectHeader(out id, out fontdescriptor);

					}
				}
				else
				{
					fontdescriptor = new PDFDictionary(fd);
				}

                // CharSet is a string of glyph names such as "(/A/B/C)", or a hex string that
                // decodes to one.
                if (fontdescriptor != null && fontdescriptor["/CharSet"] != null)
				{
					string charsetstring = fontdescriptor["/CharSet"];

					/// The CharSets are supposed to be writting using PDFDocEncoding, but some producers still use Unicode, like OpenOffice
					if (PDFUtils.StartsWith(charsetstring, '<'))
					{
						// Drops the angle brackets and lowercases the hex so the byte-order-mark
						// prefixes below can be compared in lowercase.
						string innerstring = charsetstring.Substring(1, charsetstring.Length - 2).ToLower();
						// With a UTF-16BE mark, every four hex digits form one code unit; for
						// example "<FEFF002F0041>" leaves "002f0041", which decodes to "/A".
						if (PDFUtils.StartsWith(innerstring, "feff"))
						{
							/// ignore FEFF
							innerstring = innerstring.Substring(4);
							
							/// decode Unicode string
							charsetstring = "";
							for (int i = 0; i < innerstring.Length; i += 4)
							{
								byte[] ba = new byte[2];
								ba[0] = Convert.ToByte(innerstring.Substring(i, 2), 16);
								ba[1] = Convert.ToByte(innerstring.Substring(i + 2, 2), 16);
								charsetstring += System.Text.Encoding.BigEndianUnicode.GetString(ba);
							}
						}
						else if (PDFUtils.StartsWith(innerstring, "fffe"))
						{
							// A UTF-16LE or UTF-8 byte-order mark raises an exception, which
							// leaves the constructor.
							throw new Exception("unicoded charstring bytes");
						}
						else if (PDFUtils.StartsWith(innerstring, "efbbbf"))
						{
							throw new Exception("unicoded charstring bytes");
						}
						else
						{
							charsetstring = "";
							// Without a mark, each pair of hex digits is one byte taken as one
							// character, so "2f41" becomes "/A".
							for (int i = 0; i < innerstring.Length; i += 2)
							{
								charsetstring += Convert.ToChar(Convert.ToByte(innerstring.Substring(i, 2), 16));
							}
						}
					}
					if (PDFUtils.StartsWith(charsetstring, '('))
						charsetstring = charsetstring.Substring(1, charsetstring.Length - 2);
					// A literal CharSet value is wrapped in parentheses, and all spaces are removed so
					// that the names split cleanly on '/'.
					charsetstring = charsetstring.Replace(" ", ""); /// leading whitespace
					// Dropping the first '/' keeps the split from producing an empty first name:
					// "/A/B/C" gives ["A","B","C"], stored under firstchar, firstchar+1 and
					// firstchar+2.
					charsetstring = charsetstring.Substring(1); /// remove leading '/'
					
					string[] charset_arr = charsetstring.Split('/');
					for (int i = 0; i < charset_arr.Length; i++)
					{
						charset.Add(i + firstchar, charset_arr[i]);
					}
				}
			}
			#endregion

			#region FontEncoding, PDFEncoding, WinEncoding, MacRomanEncoding, StandartEncoding, MacExprtEncoding, FontMatrix, CharProcs, Widths, etc...
            
            /// Widths

            #region Widths
            if (o.Dictionary["/Widths"] != null)
			{
				string widthsstring;
				widthsstring = o.Dictionary["/Widths"];
				// A value without '[' is a reference whose object text is expanded to get the
				// actual array.
				if (!PDFUtils.StartsWith(widthsstring, '['))
				{
					int wid;
					
                    string wv = widthsstring;
					wid = PDFUtils.IntParseFast(wv.Split(' ')[0]);

					/// if Widths entry not resolved, try once again
					widthsstring = doc.ExpandObject(wid).Trim();
				}

				// Strips the brackets; the remaining numbers, separated by spaces or newlines, are
				// appended to widths in array order.
				widthsstring = widthsstring.Substring(1, widthsstring.Length - 2).Trim();
				string[] widthsstring_arr = widthsstring.Split(new char[] { ' ', '\n' }, StringSplitOptions.RemoveEmptyEntries);

				foreach (string ws in widthsstring_arr)
				{
					widths.Add(PDFUtils.FloatParse(ws));
				}
			}
            #endregion

            ///FontMatrix
            #region FontMatrix
            string sfontmatrix = null;
            // The font dictionary's FontMatrix takes precedence, and the descriptor's is used only
            // when the font has none.
            if (o.Dictionary["/FontMatrix"] != null)
            {
                sfontmatrix = o.Dictionary["/FontMatrix"];
            }
            else
            {
                if (fontdescriptor != null)
                {
                    if (fontdescriptor["/FontMatrix"] != null)
                    {
                        sfontmatrix = fontdescriptor["/FontMatrix"];
                    }
                }
            }
            // Without a FontMatrix, glyph space is scaled by 0.001, so a glyph width of 500
            // becomes 0.5 text-space units.
            fontmatrix = new PDFMatrix();
            if (sfontmatrix == null)
            {
                /// standard fontmatrix
                fontmatrix[0][0] = 0.001f;
                fontmatrix[1][1] = 0.001f;
            }
            else
            {
                // The six numbers a b c d e f fill rows [0], [1] and [2] in pairs, so "[0.001 0 0
                // 0.001 0 0]" gives the same matrix as the default.
                sfontmatrix = sfontmatrix.Substring(1, sfontmatrix.Length - 2).Trim();
                string[] sfontmatrix_arr = sfontmatrix.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

                fontmatrix[0][0] = PDFUtils.FloatParse(sfontmatrix_arr[0]);
                fontmatrix[0][1] = PDFUtils.FloatParse(sfontmatrix_arr[1]);
                fontmatrix[1][0] = PDFUtils.FloatParse(sfontmatrix_arr[2]);
                fontmatrix[1][1] = PDFUtils.FloatParse(sfontmatrix_arr[3]);
                fontmatrix[2][0] = PDFUtils.FloatParse(sfontmatrix_arr[4]);
                fontmatrix[2][1] = PDFUtils.FloatParse(sfontmatrix_arr[5]);
            }
            #endregion

            /// CharProcs
            #region CharProcs
            if (o.Dictionary["/CharProcs"] != null)
			{
				// CharProcs may be inline or referenced; only entries whose values are indirect
				// references are kept, as glyph name to object number.
				PDFDictionary charpd = null;
				string scharp = o.Dictionary["/CharProcs"];
				int ischarp = -1;

				if (PDFUtils.isPDFObject(scharp, out ischarp))
				{
					charpd = doc.getDictionaryFromID(ischarp);
				}
				else
				{
					charpd =  new PDFDictionary(scharp);
				}
				foreach (DictionaryEntry de in charpd)
				{
					if (PDFUtils.isPDFObject((string)de.Value, out ischarp))
					{
						charprocs.Add((string)de.Key, (int)ischarp);
					}
				}
			}
            #endregion

            /// ToUnicode CMap
            #region ToUnicode
            if (o.Dictionary["/ToUnicode"] != null)
			{
				// A second pass over ToUnicode keeps the raw decoded CMap bytes in toUnicode,
				// separately from the parsed tounicode map built above.
				string tou;
				tou = o.Dictionary["/ToUnicode"];
				int touid = 0;
				string vs = tou;
                
                if (PDFUtils.TryIntParseFast(vs.Split(' ')[0], ref touid))
				{
					PDFObject un = doc.getObjectFromID(touid);
					toUnicode = PDFObjectDecoder.ByteDecoder(un, doc);
				}
			}
            #endregion
				
            /// CIDToGLIDMap
            #region CIDToGLIDMap
            if (o.Dictionary["/CIDToGIDMap"] != null)
			{

				string cidtgid;
				cidtgid = o.Dictionary["/CIDToGIDMap"];

				// Only a referenced map stream is loaded; a name value such as /Identity leaves
				// CIDToGLIDObj unset. Non-empty stream data is replaced by its decoded bytes.
				if (PDFUtils.EndsWith(cidtgid, " R"))
				{
					CIDToGLIDObj = doc.getObjectFromID(PDFUtils.IntParseFast(cidtgid.Split(' ')[0]));
					if (CIDToGLIDObj.Data != null && CIDToGLIDObj.Data.Length > 0)
					{
						CIDToGLIDObj.Data = PDFObjectDecoder.ByteDecoder(CIDToGLIDObj, doc);
					}
				}
			}
            #endregion

            /// Encoding
            /// Differences
            #region Encoding + Differences
            if (o.Dictionary["/Encoding"] != null)
			{
				string enc;
				enc = o.Dictionary["/Encoding"];

				/// Encoding is in-place dictionary object?
				if (PDFUtils.StartsWith(enc, '<'))
				{
					// When Encoding is a plain name such as /WinAnsiEncoding, neither branch runs
					// and encoding stays unset; Decode then compares the font's /Encoding string
					// directly.
					encoding = new PDFDictionary(enc);
				}

				/// otherwise it is referencing to another object
				else if (PDFUtils.EndsWith(enc, " R"))
				{
					encodingObj = doc.getObjectFromID(PDFUtils.IntParseFast(enc.Split(' ')[0]));
					encoding = encodingObj.Dictionary;
				}


                #region Differences
                if (encoding != null && encoding["/Differences"] != null)
				{
					string diff;
					diff = encoding["/Differences"];
					if (PDFUtils.StartsWith(diff, '['))
					{
						// Differences holds integer codes, each followed by the glyph names for
						// consecutive codes starting there.
						diff = diff.Substring(1, diff.Length - 2).Trim();
					}

					/// split differences string with '/'
					diff = diff.Replace("\r", " ").Replace("\n", " ");
					// Inserting a space before each '/' separates names written without spaces, so
					// "24/a/b 40/c" splits into "24","/a","/b","40","/c".
					diff = diff.Replace("/", " /");
					string[] diff_arr = diff.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
					// An integer token resets ci; each name is stored at ci, which then advances,
					// so the example maps 24 to /a, 25 to /b and 40 to /c.
					int ci = 0; /// character index
					foreach (string s in diff_arr)
					{
						if (!PDFUtils.TryIntParseFast(s, ref ci)) /// character
						{
							/// char decodings resolution
							if (ci >= 0 && ci <= byte.MaxValue)
							{
								// Names stay with their leading '/'. Codes outside 0..255 are not
								// stored but still advance ci.
								differences[ci] = mapGlyph(s);
								differencesnames[ci] = s;
							}
							ci++;
						}
					}
				}
                #endregion
            }
            #endregion

			/// most descriptive parser for us?
			setType();
			// Runs only after every dictionary entry above has been read into fields.
			fontflags = getFontFlags();

			#endregion

        }

        /// <summary>
        /// Add custom CID char.
        /// Don't change o.Data, because this CID char encoding maps CID char to glyph ID.
        /// </summary>
        /// <param name="c"></param>
        public void AddToCustomCIDtoGLIDMap(char c, uint index)
        {
            // Both the character and the index are truncated to a byte, and Hashtable.Add throws
            // if the same code is added twice.
            CheckCustomCIDtoGLIDMap();
            CustomCIDtoGLIDMap.Add((byte)c, (byte)index);
            LastUsedIndexInCustomCIDtoGLIDMap = (byte)index;
        }

        public byte GetLastUsedIndexInCustomCIDtoGLIDMap()
        {
            return LastUsedIndexInCustomCIDtoGLIDMap;
        }

        public void SetLastUsedIndexInCustomCIDtoGLIDMap(byte value)
        {
            LastUsedIndexInCustomCIDtoGLIDMap = value;
        }

        /// <summary>
        /// Returns 0 for a code that is absent, so a missing code looks the same as a code mapped
        /// to index 0.
        /// </summary>
        public byte FindCharInCustomCIDtoGLIDMap(char c)
        {
            CheckCustomCIDtoGLIDMap();
            var obj = CustomCIDtoGLIDMap[(byte)c];
            return (obj != null ? (byte)obj : (byte)0);
        }

        /// <summary>
        /// Creates the map on first use; the add and find methods call this so neither needs a
        /// separate setup step.
        /// </summary>
        public void CheckCustomCIDtoGLIDMap()
        {
            if (CustomCIDtoGLIDMap == null)
                CustomCIDtoGLIDMap = new Hashtable();
        }

        /// <summary>
		/// Converts the input string to list of internal code points
		/// </summary>
		/// <param name="input">Input string</param>
		/// <returns>array of code points</returns>
		internal FontDecode Encode(string input)
		{
			// ASCII conversion replaces every non-ASCII character with '?', so only codes 0..127
			// can survive.
			byte[] string_bytes = System.Text.Encoding.ASCII.GetBytes(input);
			
			// Without a CMap the bytes pass through unchanged and the count equals the byte count.
			if (tounicode == null)
				return new FontDecode(string_bytes, string_bytes.Length);

			FontDecode fd = new FontDecode(null, 0);

			foreach (byte b in string_bytes)
			{

				FontDecode tfd;
				tfd = Encode(b);
				if(tfd != null)
				{
					// The first non-empty piece is adopted as is; each later piece is appended by
					// allocating a new array that holds both.
					if (fd.Bytes == null || fd.Charcount == 0)
					{
						fd.Bytes = tfd.Bytes;
						fd.Charcount = tfd.Charcount;
					}
					else
					{
						fd.Charcount += tfd.Charcount;
						byte[] ba = new byte[fd.Bytes.Length + tfd.Bytes.Length];
						System.Array.Copy(fd.Bytes, 0, ba, 0, fd.Bytes.Length);
						System.Array.Copy(tfd.Bytes, 0, ba, fd.Bytes.Length, tfd.Bytes.Length);
						fd.Bytes = ba;
					}
				}
			}
			return fd;
        }


        /// <summary>
		/// Decodes bytestring to charstring
		/// </summary>
		/// <param name="ba">Bytestring to decode</param>
		/// <returns>Decodes byte array</returns>
		private FontDecode Decode(byte[] ba)
		{
			
			// Applies Decode(byte) to every byte and joins the non-null results in order, adding
			// their character counts.
			FontDecode fd = new FontDecode(null, 0);

			foreach (byte b in ba)
			{
				FontDecode tfd;
				tfd = Decode(b);
				if(tfd != null)
				{
					if (fd.Bytes == null || fd.Charcount == 0)
					{
						fd.Bytes = tfd.Bytes;
						fd.Charcount = tfd.Charcount;
					}
					else
					{
						fd.Charcount += tfd.Charcount;
						byte[] ba_new = new byte[fd.Bytes.Length + tfd.Bytes.Length];
						System.Array.Copy(fd.Bytes, 0, ba_new, 0, fd.Bytes.Length);
						System.Array.Copy(tfd.Bytes, 0, ba_new, fd.Bytes.Length, tfd.Bytes.Length);
						fd.Bytes = ba_new;
					}
				}
			}

			return fd;
		}

        /// <summary>
        /// Accepts a two-byte value for /uniXXXX names or up to three bytes for /uXXXXXX names,
        /// folding the bytes big-endian into a code point; "/uni0041" gives 0x0041 and passes,
        /// while 0xD800..0xDFFF is rejected.
        /// </summary>
        private static bool unicodeRangeCheck(byte[] ba, bool _3byte)
        {
            /// range check
            if (_3byte && ba.Length > 3)
                return false;
            if (!_3byte && ba.Length > 2)
                return false;
            if (ba.Length < 2)
                return false;
            int cp = 0;
            foreach (byte c in ba)
                cp = (cp << 8) | c;
            if (cp > 0xD7FF && cp < 0xE000)
            return false;
            if (_3byte && cp > 0x10FFFF)
                return false;

            return true;
        }
        /// <summary>
        /// Accepts only the digits 0-9 and uppercase A-F, so a lowercase name such as "/uni00e9"
        /// fails here and takes a later branch.
        /// </summary>
        private static bool validHex(string s)
        {
            string hexchar = "0123456789ABCDEF";
            foreach (var c in s)
            {
                if (hexchar.IndexOf(c) < 0)
                    return false;
            }

            return true;
        }
        /// <summary>
		/// Decodes a single byte
		/// </summary>
		/// <param name="b">byte to decode</param>
		/// <returns>decode fontbytes and charcount</returns>
		public FontDecode Decode(byte b)
		{
            byte[] ret;
			int i = System.Convert.ToInt32(b);
			
// The Differences entry for this code wins over every base encoding; it holds either the name
// string or precomputed bytes from mapGlyph.
if (differences[ i ] != null )
{
			/// resolve differences
			if ((differences[i]).GetType() == typeof(string))
			{
                /// tounicode mapped in the cmap
                if (tounicode != null && !m_Base14Fonts.isBase14Font(Dictionary["/BaseFont"]))
				{
					ret = tounicode.getOrNull(b);
					if (ret != null)
					{
                        return new FontDecode(ret, ret.Length / 2);
					}
				}
				string str;
				str = (string) (differences[i]);

				// uni?
				byte[] buniint;
				// "/uni00E9" gives the bytes 00 E9 and one character. If the range check fails,
				// the remaining name branches are skipped and the code falls through to the plain
				// byte result below.
				if (PDFUtils.StartsWith(str, "/uni") && validHex(str.Substring(4)))
				{
                    buniint = PDFUtils.HexToBytes(str.Substring(4));
					if (unicodeRangeCheck(buniint, false))
						return new FontDecode(buniint, 1);
				}
				// u?
                else if (PDFUtils.StartsWith(str, "/u") && validHex(str.Substring(2)))
				{
					buniint = PDFUtils.HexToBytes(str.Substring(2));
					if (unicodeRangeCheck(buniint, true))
						return new FontDecode(buniint, 1);
				}
				// unicoded by symbol
				else if (str.Length == 2)
				{
					// A one-letter name such as "/A" decodes to that letter itself.
					byte[] bsin = System.Text.Encoding.BigEndianUnicode.GetBytes(str.Substring(1));
					return new FontDecode(bsin, 1);
				}
				/// match symbol<->unicode
				else if (m_Base14Fonts.isBase14Font(Dictionary["/BaseFont"]))
				{
                    // Base-14 fonts look the name up in the glyph table; failing that, they use
                    // unknownchar or the flagged raw byte.
                    byte[] ba = PDFGlyphs.glyphToBytes(str);
					if (ba != null)
					{
						return new FontDecode(ba, ba.Length / 2);
					}
					if (unknownchar.Length == 0)
					{
						return new FontDecode(new byte[2]{0x00,b}, 1, true);
					}
					ba = System.Text.Encoding.BigEndianUnicode.GetBytes(unknownchar);
					return new FontDecode(ba, ba.Length /2);
                }
				// Any other name yields the code byte as the character U+00xx.
				return new FontDecode(new byte[2]{0x00,b}, 1);
			}

			/// glyph mapped to bytes
			else
			{
				ret = (byte[])differences[i];
                return new FontDecode(ret, ret.Length / 2);
			}
}
			// A base encoding applies when it is either the font's /Encoding name or the
			// /BaseEncoding of its Encoding dictionary; the tables are checked in this fixed
			// order.
			if (Dictionary["/Encoding"] == "/WinAnsiEncoding" 
				|| (encoding != null && encoding["/BaseEncoding"] == "/WinAnsiEncoding"))
			{
				byte[] wa = (byte[])winencoding[i];
				if (wa != null)
					ret = wa;
				else
					if (i > 32)
						ret = (byte[])winencoding[149];
					else
                    {
                        if (unknownchar.Length == 0)
                        {
                            // This flagged fallback returns a single raw byte with count 1, unlike
                            // the two-byte results elsewhere.
                            return new FontDecode(new byte[1]{b}, 1, true);
                        }
                        ret = System.Text.Encoding.BigEndianUnicode.GetBytes(unknownchar.ToString());
                    }
				return new FontDecode(ret, ret.Length / 2);
			}
            else if(Dictionary["/Encoding"] == "/PDFDocEncoding"
			    || (encoding != null && encoding["/BaseEncoding"] == "/PDFDocEncoding"))
			{
				byte[] pdfda = (byte[])pdfencoding[i];
				if (pdfda != null)
					ret = pdfda;
				else
                {
                    if (unknownchar.Length == 0)
                    {
                        return new FontDecode(new byte[1]{b}, 1, true);
                    }
                    ret = System.Text.Encoding.BigEndianUnicode.GetBytes(unknownchar.ToString());
                }
				return new FontDecode(ret, ret.Length / 2);
			}
			else if(Dictionary["/Encoding"] == "/MacRomanEncoding"
				|| (encoding != null && encoding["/BaseEncoding"] == "/MacRomanEncoding"))
			{
				byte[] macda = (byte[])macromanencoding[i];
				if (macda != null)
					ret = macda;
				else
                {
                    if (unknownchar.Length == 0)
                    {
                        return new FontDecode(new byte[1]{b}, 1, true);
                    }
                    ret = System.Text.Encoding.BigEndianUnicode.GetBytes(unknownchar.ToString());
                }
				return new FontDecode(ret, ret.Length / 2);
			}
            else if(Dictionary["/Encoding"] == "/MacExpertEncoding"
				|| (encoding != null && encoding["/BaseEncoding"] == "/MacExpertEncoding"))
			{
				byte[] macexpda = (byte[])macexpertencoding[i];
				if (macexpda != null)
					ret = macexpda;
				else
                {
                    if (unknownchar.Length == 0)
                    {
                        return new FontDecode(new byte[1]{b}, 1, true);
                    }
                    ret = System.Text.Encoding.BigEndianUnicode.GetBytes(unknownchar.ToString());
                }
				return new FontDecode(ret, ret.Length / 2);
			}
            else if(Dictionary["/Encoding"] == "/StandardEncoding"
				|| (encoding != null && encoding["/BaseEncoding"] == "/StandardEncoding"))
			{
				byte[] stda = (byte[])stdencoding[i];
				if (stda != null)
					ret = stda;
				else
                {
                    if (unknownchar.Length == 0)
                    {
                        return new FontDecode(new byte[1]{b}, 1, true);
                    }
                    ret = System.Text.Encoding.BigEndianUnicode.GetBytes(unknownchar.ToString());
                }
				return new FontDecode(ret, ret.Length / 2);
			}
			else if(Dictionary["/Encoding"] == null && m_Base14Fonts.isBase14Font(Dictionary["/BaseFont"]))
				return new FontDecode(new byte[2]{0x00,b}, 1);
			
            
            if (tounicode == null)
			{
				// Without a CMap, base-14, Type1, Type1C and TrueType fonts fall back to the
				// PDFDocEncoding table; other font types get unknownchar.
				if (m_Base14Fonts.isBase14Font(Dictionary["/BaseFont"])
					|| this.Type == FontType.Type1
					|| this.Type == FontType.Type1C
					|| this.Type == FontType.TrueType)
				{
					byte[] bsin = (byte[])pdfencoding[i];
					if (bsin != null)
						ret = bsin;
					else
                    {
                        if (unknownchar.Length == 0)
                        {
                            return new FontDecode(new byte[1]{b}, 1, true);
                        }
                        ret = System.Text.Encoding.BigEndianUnicode.GetBytes(unknownchar);
                    }
					return new FontDecode(ret, ret.Length / 2);
				}
				else
				{
					if (unknownchar.Length == 0)
					{
                        return new FontDecode(new byte[1]{b}, 1, true);
					}
					// Counted as one character whatever the length of unknownchar.
					return new FontDecode(System.Text.Encoding.BigEndianUnicode.GetBytes(unknownchar.ToString()), 1);
				}
			}
			FontDecode fd;
            
			// A null from feed is passed on, and Decode(byte[]) skips it; a result with no
			// characters is replaced by unknownchar or the flagged raw byte.
			fd = tounicode.feed(b); 
			if (fd == null)
				return fd;
            if (fd.Charcount == 0)
			{
				if (unknownchar.Length == 0)
				{
					return new FontDecode(new byte[1]{b}, 1, true);
				}
				return new FontDecode(System.Text.Encoding.BigEndianUnicode.GetBytes(unknownchar.ToString()), 1);
			}
			return fd;
		}


        /// <summary>
		/// Encodes single byte b to to byte array
		/// </summary>
		/// <param name="b">byte to encode</param>
		/// <returns>encodes byte array</returns>
		internal FontDecode Encode(byte b)
		{
			int i = System.Convert.ToInt32(b);
			byte[] ret;
			if (tounicode != null)
			{
				// Reverse CMap lookup; a byte with no mapping is returned unchanged. The count
				// here is the byte count, not half of it as in Decode.
				ret = tounicode.getValueByKeyOrNull(b);
				if (ret == null)
					ret = new byte[]{b};
				if (ret != null)
					return new FontDecode(ret, ret.Length);
			}
            return new FontDecode(new byte[1] { b }, 1);
        }



		/// <summary>
		/// Stores bytes when the glyph table knows the name, otherwise the name itself, which
		/// Decode tells apart by type.
		/// </summary>
		private object mapGlyph(string s)
		{
			// first we try map single glyph 
			byte[] glyphbytes = PDFGlyphs.glyphToBytes(s);
			if (glyphbytes != null)
				return glyphbytes;
			return s;
		}
		
        /// <summary>
		/// Character resolution through standard or Mac Roman encoding
		/// </summary>
		/// <param name="c"></param>
		/// <returns></returns>
		public char stdUnencode(char c)
		{
			// Tries StandardEncoding first, then MacRoman, and returns the first UTF-16 unit of
			// the match, or c unchanged.
			int i = System.Convert.ToInt32(c);
			byte[] stda = (byte[])stdencoding[i];
			if (stda != null)
			{
				return System.Text.Encoding.BigEndianUnicode.GetString(stda)[0];
			}
			byte[] macda = (byte[])macromanencoding[i];
			if (macda != null)
			{
				return System.Text.Encoding.BigEndianUnicode.GetString(macda)[0];
			}
			return c;
		}

		/// <summary>
		/// for word search
		/// </summary>
		/// <param name="c"></param>
		/// <returns></returns>
		public char unEncode(char c)
		{
			int i = System.Convert.ToInt32(c);
			char ret = c;
            
            // A Type0 font passes the lookup to its descendant font.
            if (this.Type == FontType.Type0)
            {
                return DescendantFont.unEncode(c);
            }


            // Same order of base encodings as in Decode, but a code missing from the table keeps
            // the input character instead of a substitute.
            if (Dictionary["/Encoding"] == "/WinAnsiEncoding"
				|| (encoding != null && encoding["/BaseEncoding"] == "/WinAnsiEncoding"))
			{
				byte[] wa = (byte[])winencoding[i];
				if (wa != null)
					ret = System.Text.Encoding.BigEndianUnicode.GetString(wa)[0];
			}
			else if (Dictionary["/Encoding"] == "/PDFDocEncoding"
				|| (encoding != null && encoding["/BaseEncoding"] == "/PDFDocEncoding"))
			{
				byte[] pdfda = (byte[])pdfencoding[i];
				if (pdfda != null)
					ret = System.Text.Encoding.BigEndianUnicode.GetString(pdfda)[0];
			}
			else if (Dictionary["/Encoding"] == "/MacRomanEncoding"
				|| (encoding != null && encoding["/BaseEncoding"] == "/MacRomanEncoding"))
			{
				byte[] macda = (byte[])macromanencoding[i];
				if (macda != null)
					ret = System.Text.Encoding.BigEndianUnicode.GetString(macda)[0];
			}
			else if (Dictionary["/Encoding"] == "/MacExpertEncoding"
				|| (encoding != null && encoding["/BaseEncoding"] == "/MacExpertEncoding"))
			{
				byte[] macexpda = (byte[])macexpertencoding[i];
				if (macexpda != null)
					ret = System.Text.Encoding.BigEndianUnicode.GetString(macexpda)[0];
			}
			else if (Dictionary["/Encoding"] == "/StandardEncoding"
				|| (encoding != null && encoding["/BaseEncoding"] == "/StandardEncoding"))
			{
				byte[] stda = (byte[])stdencoding[i];
				if (stda != null)
					ret = System.Text.Encoding.BigEndianUnicode.GetString(stda)[0];
			}
			else if (this.isBase14Font && Dictionary["/Encoding"] == null 
				&& this.BaseFontName.ToLower().IndexOf("zapfdingbats") < 0 
				&& this.BaseFontName.ToLower().IndexOf("symbol")<0)
			{
				byte[] stda = (byte[])stdencoding[i];
				if (stda != null)
					ret = System.Text.Encoding.BigEndianUnicode.GetString(stda)[0];
			}

			return ret;
		}
    }
}
