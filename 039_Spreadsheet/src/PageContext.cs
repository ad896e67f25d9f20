/*
 * Converts between a small HTML-like rich-text markup (tags b, i, s, u, sub, sup and font with
 * color, size, type and bg attributes) and spreadsheet font runs. EncodeText and ApplyRunFormats
 * are instance methods that share one font table. EncodeText turns markup into run records whose
 * font indexes come from that table, and ApplyRunFormats turns plain text plus run offsets and
 * table indexes back into markup. ParseMarkup and RemoveTags are static and need no table: the
 * first splits markup into parallel lists of texts and fonts, and the second keeps only the text.
 * All three parsers walk the string one character at a time through the same three-state machine.
 */
using System.Drawing;
using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.Constants;

internal class PageContext
{
	/// <summary>
	/// Text means reading run characters, OpenTag means inside a tag collecting tokens, and
	/// CloseTag means just after '&gt;', where either another tag starts or the next run's first
	/// character appears.
	/// </summary>
	private enum ParseState
	{
		Text,
		OpenTag,
		CloseTag
	};

	/// <summary>
	/// Font table shared by EncodeText, through AddFormat, and by ApplyRunFormats, which looks
	/// fonts up by the indexes stored in runs.
	/// </summary>
	private SpreadsheetFontTable _FontIndex;

	public PageContext(SpreadsheetFontTable sfCollection)
	{
		_FontIndex = sfCollection;
	}

	/// <summary>
	/// Emits one 4-byte record per run that begins right after a tag: a ushort offset into the
	/// tag-free text, then a ushort font index, each in BitConverter's machine byte order. Text
	/// before the first tag gets no record. Opening tags push their format on cffStack, and any tag
	/// starting with '/' pops it, so a closing tag restores the enclosing format whatever its name.
	/// Example: "ab&lt;b&gt;cd" yields one record, offset 2 with the bold format's index.
	/// </summary>
	public byte[] EncodeText(string str, SpreadsheetFont defaultFont)
	{
		ByteList ssRet = new ByteList();

		ParseState psState = ParseState.Text;

		SpreadsheetFont cfFormat = new SpreadsheetFont(defaultFont);
		FontStack cffStack = new FontStack();

		// The bottom entry is the default format, which a closing tag restores when the stack pops
		// back to one entry.
		cffStack.Push(new SpreadsheetFont(cfFormat));

		// Only sText's length is used, to give each run's start offset; the returned bytes carry
		// no characters.
		string sText = "";
		bool isInsideQuotes = false; // To support text in "double quotes" like: <b font-size="12">
		// Tokens of the tag being read: entry 0 is the tag name (with a leading '/' for closing
		// tags), and later entries are attributes split on unquoted spaces.
		StringList found_it = new StringList();

		for (int iChIndex = 0; iChIndex < str.Length; iChIndex++)
		{
			char ch = str[iChIndex];
			// State machine, where Markup and Text are states, NOT Tags
			switch (psState)
			{
				case ParseState.Text:
					if (ch == '<')
					{
						psState = ParseState.OpenTag;
						found_it.Clear();
					}
					else
						sText += str.Substring(iChIndex, 1);

					break;

				case ParseState.OpenTag:

					if (ch == '>')
					{
						psState = ParseState.CloseTag;

						// Tag names match case-insensitively; attribute names and values keep
						// their case.
						found_it[0] = found_it[0].ToLower();

						switch (found_it[0])
						{
							case "b": // Bold
								cfFormat = new SpreadsheetFont(cfFormat, cfFormat.Font.Style | FontStyle.Bold);
								break;

							case "i": // Italic
								cfFormat = new SpreadsheetFont(cfFormat, cfFormat.Font.Style | FontStyle.Italic);
								break;

							case "s": // Strikeout
								cfFormat = new SpreadsheetFont(cfFormat, cfFormat.Font.Style | FontStyle.Strikeout);
								break;

							case "u":
								// <u 1> gives double underline; any other u tag gives single.
								if (found_it.Count > 1 && found_it[1] == "1") // Double underline
									cfFormat = new SpreadsheetFont(cfFormat, FontUnderlineStyle.Double);
								else
									cfFormat = new SpreadsheetFont(cfFormat, FontUnderlineStyle.Single);

								break;

							case "sub": // Subscript
								cfFormat = new SpreadsheetFont(cfFormat, FontEscapementType.Subscript);
								break;

							case "sup": // Superscript
								cfFormat = new SpreadsheetFont(cfFormat, FontEscapementType.Superscript);
								break;

							// <font color="00FF22" size="12" type="Arial">
							case "font":
								// A font tag builds a new format from only the current name and
								// height, then applies its attributes to that.
								cfFormat = new SpreadsheetFont(cfFormat.FontName, cfFormat.Height);

								if (found_it.Count > 1)
								{
									// Split by = and : marks both
									for (int iMarkIt = 1; iMarkIt < found_it.Count; iMarkIt++)
									{
										// Each attribute token is split on '=' or ':', so size=12
										// and size:12 both give a name and a value.
										var par = SpreadsheetUtils.SplitNonEmpty(found_it[iMarkIt], new char[] { '=', ':' }, true);

										switch (par[0])
										{
											case "color":
												if (par.Length > 1)
												{
													Color cColor;

													// An rgb(...) value loses its "rgb(" prefix and last
													// character, and each comma-separated part is read
													// as a hexadecimal byte, so rgb(FF,80,00) gives
													// 255,128,0 and a part of 10 means 16.
													if ((par[1].Length > 4) && (par[1].Substring(0, 4) == "rgb("))
													{
														string[] colors = par[1].Substring(4, par[1].Length - 5).Split(new char[] { ',' });

														int iRed = System.Byte.Parse(colors[0], System.Globalization.NumberStyles.HexNumber);
														int iGreen = System.Byte.Parse(colors[1], System.Globalization.NumberStyles.HexNumber);
														int iBlue = System.Byte.Parse(colors[2], System.Globalization.NumberStyles.HexNumber);

														cColor = Color.FromArgb(iRed, iGreen, iBlue);
													}
													else
														cColor = SpreadsheetUtils.HtmlToColor(par[1]);

													cfFormat = new SpreadsheetFont(cfFormat, cColor);
												}
												break;

											case "type":
												if (par.Length > 1)
													cfFormat = new SpreadsheetFont(cfFormat, par[1]);
												break;

											case "size":
												if (par.Length > 1)
												{
													string strSize;

													if (par[1].Length >= 2 && par[1].Substring(par[1].Length - 2, 2) == "pt")
														strSize = par[1].Substring(0, par[1].Length - 2);
													else
														strSize = par[1];

													cfFormat = new SpreadsheetFont(cfFormat, (float)System.Convert.ToDouble(strSize));
												}
												break;

											// bg takes a decimal value that must fit in a byte, 0
											// to 255.
											case "bg":
												if (par.Length > 1)
													cfFormat = new SpreadsheetFont(cfFormat, System.Convert.ToByte(par[1]));
												break;
										}
									}
								}
								break;
						}

						// Closing a block restores the enclosing format, otherwise a block starts
						if (found_it[0][0] == '/')
						{
							cffStack.Pop();
							cfFormat = new SpreadsheetFont(cffStack.Peek(), cffStack.Peek().Font.Style);
						}
						else
							cffStack.Push(new SpreadsheetFont(cfFormat, cfFormat.Font.Style));

						break; // end of tag processing, as ">" met
					}

					// We didn't reach > yet:
					if (str[iChIndex] == '"')
						isInsideQuotes = !isInsideQuotes;
					else if ((str[iChIndex] == ' ') && !isInsideQuotes)
						found_it.Add("");
					else
					{
						if (found_it.Count == 0)
							found_it.Add("");

						found_it[found_it.Count - 1] += str.Substring(iChIndex, 1);
					}

					break;

				case ParseState.CloseTag:

					// Adjacent tags such as <b><i> go straight into the next tag, so their
					// combined format lands in one record when text resumes.
					if (ch == '<')
					{
						psState = ParseState.OpenTag;
						found_it.Clear();
					}
					else
					{
						byte[] paData = new byte[2];

						// The offset is taken before the run's first character is appended, so it
						// points at that character.
						System.BitConverter.GetBytes((ushort)sText.Length).CopyTo(paData, 0);
						ssRet.AddRange(paData);

						System.BitConverter.GetBytes(AddFormat(cfFormat)).CopyTo(paData, 0);
						ssRet.AddRange(paData);

						psState = ParseState.Text;
						sText += str.Substring(iChIndex, 1);
					}
					break;
			} // Case: symbol by symbol parsing
		}

		return ssRet.ToArray();
	}

	/// <summary>
	/// Fills fmlTexts and sfcFonts as parallel lists whose entry n is a run's text and its format.
	/// A run's font is added at its first character after a tag, and its text when the next '&lt;'
	/// or the end of input is reached. Unlike EncodeText, closing tags clear only their own flag
	/// and use no stack. Example: "a&lt;font size=20&gt;b&lt;/font&gt;c" gives texts a, b and c,
	/// with the default font, a size 20 font, then a font built from the default one.
	/// </summary>
	public static void ParseMarkup(string rtStrIn, SpreadsheetFont defaultFont,
		out StringList fmlTexts, out SpreadsheetFontTable sfcFonts)
	{
		fmlTexts = new StringList();
		sfcFonts = new SpreadsheetFontTable();

		ParseState psState = ParseState.Text;
		SpreadsheetFont cfCurrFontFormat = new SpreadsheetFont(defaultFont);
		string sCurrText = "";
		bool isInsideQuotes = false; // To support text in "double quotes" like: <b font-size="12">
		StringList fml = new StringList();

		//  First, extract the left-most clear text, if any:
		int iFirstStartTag = 0;

		while (iFirstStartTag < rtStrIn.Length && rtStrIn[iFirstStartTag] != '<')
			iFirstStartTag++;

		// Leading plain text becomes the first run with the default font; when the input starts
		// with '<', the format instead starts from a parameterless SpreadsheetFont.
		if (iFirstStartTag > 0)
		{
			sfcFonts.Add(new SpreadsheetFont(cfCurrFontFormat));
			fmlTexts.Add(rtStrIn.Substring(0, iFirstStartTag));
		}
		else
		{
			cfCurrFontFormat = new SpreadsheetFont();
		}

		psState = ParseState.OpenTag;
		// The scan resumes past the first '<' in OpenTag state. With no '<' at all the index
		// passes the end, the loop is skipped, and one run holds the whole string. An empty input
		// gives two empty lists.
		iFirstStartTag++;  // skipping '<'

		// In loop we'll go through the whole string till its end
		while (iFirstStartTag < rtStrIn.Length)
		{
			switch (psState)
			{
				case ParseState.Text:
					if (rtStrIn[iFirstStartTag] == '<')
					{
						psState = ParseState.OpenTag;
						fml.Clear();

						// By now we need to move curr text to our collections
						fmlTexts.Add(sCurrText);
						sCurrText = "";
					}
					else
						sCurrText += rtStrIn.Substring(iFirstStartTag, 1);

					break;

				case ParseState.OpenTag:
					if (rtStrIn[iFirstStartTag] == '>')
					{
						psState = ParseState.CloseTag;

						fml[0] = fml[0].ToLower();

						// Enumerating known tags, in their closing or opening form, and making corresponding changes to format
						switch (fml[0])
						{
							case "b": // Bold
								cfCurrFontFormat = new SpreadsheetFont(cfCurrFontFormat, cfCurrFontFormat.Font.Style | FontStyle.Bold);
								break;

							case "/b":
								cfCurrFontFormat = new SpreadsheetFont(cfCurrFontFormat, cfCurrFontFormat.Font.Style & ~FontStyle.Bold);
								break;

							case "i": // Italic
								cfCurrFontFormat = new SpreadsheetFont(cfCurrFontFormat, cfCurrFontFormat.Font.Style | FontStyle.Italic);
								break;

							case "/i": // Italic end
								cfCurrFontFormat = new SpreadsheetFont(cfCurrFontFormat, cfCurrFontFormat.Font.Style & ~FontStyle.Italic);
								break;

							case "s":  // Strikeout
								cfCurrFontFormat = new SpreadsheetFont(cfCurrFontFormat, cfCurrFontFormat.Font.Style | FontStyle.Strikeout);
								break;

							case "/s":   // Strikeout end
								cfCurrFontFormat = new SpreadsheetFont(cfCurrFontFormat, cfCurrFontFormat.Font.Style & ~FontStyle.Strikeout);
								break;

							case "u":
								if (fml.Count > 1 && fml[1] == "1") // Double underline
									cfCurrFontFormat = new SpreadsheetFont(cfCurrFontFormat, FontUnderlineStyle.Double);
								else
									cfCurrFontFormat = new SpreadsheetFont(cfCurrFontFormat, FontUnderlineStyle.Single);
								break;

							case "/u":
								cfCurrFontFormat = new SpreadsheetFont(cfCurrFontFormat, FontUnderlineStyle.None);
								break;

							case "sub": // Subscript
								cfCurrFontFormat = new SpreadsheetFont(cfCurrFontFormat, FontEscapementType.Subscript);
								break;

							case "sup": // Superscript
								cfCurrFontFormat = new SpreadsheetFont(cfCurrFontFormat, FontEscapementType.Superscript);
								break;

							case "/sub":
							case "/sup":
								cfCurrFontFormat = new SpreadsheetFont(cfCurrFontFormat, FontEscapementType.None);
								break;

							case "/font":
								// /font restores the font of the run before the last one recorded,
								// keeping the current style, escapement and underline; with fewer
								// than two fonts recorded it falls back to defaultFont.
								if (sfcFonts.FontCount > 1)
									cfCurrFontFormat = new SpreadsheetFont(sfcFonts[sfcFonts.FontCount - 2],
																		cfCurrFontFormat.Style, cfCurrFontFormat.Escapement,
																		cfCurrFontFormat.Underline);
								else
									cfCurrFontFormat = new SpreadsheetFont(defaultFont,
																		cfCurrFontFormat.Style, cfCurrFontFormat.Escapement,
																		cfCurrFontFormat.Underline);
								break;

							// <font color="00FF22" size="12" type="Arial">
							case "font":
								// Attributes apply on top of the current format here, while
								// EncodeText rebuilds the format first.
								if (fml.Count > 1)
								{
									// Split by = and : marks both
									for (int iMarkIt = 1; iMarkIt < fml.Count; iMarkIt++)
									{
										var par = SpreadsheetUtils.SplitNonEmpty(fml[iMarkIt], new char[] { '=', ':' }, true);

										switch (par[0])
										{
											case "color":
												if (par.Length > 1)
												{
													Color cColor;

													if ((par[1].Length > 4) && (par[1].Substring(0, 4) == "rgb("))
													{
														string[] colors = par[1].Substring(4, par[1].Length - 5).Split(new char[] { ',' });

														int iRed = System.Byte.Parse(colors[0], System.Globalization.NumberStyles.HexNumber);
														int iGreen = System.Byte.Parse(colors[1], System.Globalization.NumberStyles.HexNumber);
														int iBlue = System.Byte.Parse(colors[2], System.Globalization.NumberStyles.HexNumber);

														cColor = Color.FromArgb(iRed, iGreen, iBlue);
													}
													else
														cColor = SpreadsheetUtils.HtmlToColor(par[1]);

													cfCurrFontFormat = new SpreadsheetFont(cfCurrFontFormat, cColor);
												}
												break;

											case "type":
												if (par.Length > 1)
													cfCurrFontFormat = new SpreadsheetFont(cfCurrFontFormat, par[1]);
												break;

											case "size":
												if (par.Length > 1)
												{
													string strSize;

													if (par[1].Length >= 2 && par[1].Substring(par[1].Length - 2, 2) == "pt")
														strSize = par[1].Substring(0, par[1].Length - 2);
													else
														strSize = par[1];

													cfCurrFontFormat = new SpreadsheetFont(cfCurrFontFormat, (float) System.Convert.ToDouble(strSize));
												}
												break;

											case "bg":
												if (par.Length > 1)
													cfCurrFontFormat = new SpreadsheetFont(cfCurrFontFormat, System.Convert.ToByte(par[1]));
												break;
										}
									}
								}

								break;
						}
					}
					else
					{
						if (rtStrIn[iFirstStartTag] == '"')
							isInsideQuotes = !isInsideQuotes;
						else if ((rtStrIn[iFirstStartTag] == ' ') && !isInsideQuotes)
							fml.Add(""); // Parameter holder
						else
						{
							if (fml.Count == 0)
								fml.Add(""); // Tag holder

							fml[fml.Count - 1] += rtStrIn.Substring(iFirstStartTag, 1);
						}
					}
					break;

				case ParseState.CloseTag:

					if (rtStrIn[iFirstStartTag] == '<')
					{
						psState = ParseState.OpenTag;
						fml.Clear();
					}
					else
					{
						// The format is added at a run's first character, so several adjacent tags
						// contribute one combined entry.
						sfcFonts.Add(cfCurrFontFormat);

						psState = ParseState.Text;
						sCurrText += rtStrIn.Substring(iFirstStartTag, 1);
					}
					break;
					// End of letters analysis
			}

			iFirstStartTag++;
		}

		if (sCurrText != "")
			fmlTexts.Add(sCurrText);

		// Pads sfcFonts with the current format when texts outnumber fonts, keeping both lists the
		// same length.
		if (sfcFonts.FontCount < fmlTexts.Count)
			sfcFonts.Add(cfCurrFontFormat);
	}

	/// <summary>
	/// Rebuilds markup from plain text and runs, where each pair's First is a start offset into str
	/// and Second an index into the font table. Each run's text reaches the next run's offset, or
	/// the end for the last run, so offsets must ascend and stay within str. Text before the first
	/// run is wrapped in defaultFont's tags. With no runs the result is an empty string. Example:
	/// "abcd" with runs at 0 and 2 gives default tags around an empty prefix, then ab and cd each
	/// in their own font's tags.
	/// </summary>
	public string ApplyRunFormats(string str, IndexPair[] fonts, SpreadsheetFont defaultFont)
	{
		string ret = "";
		// Font, closeFont
		StringList pa;

		if (fonts.Length != 0)
		{
			// The text before the first run gets the default font
			pa = AddFontTag(defaultFont);
			ret = pa[0];

			ret += str.Substring(0, (int) fonts[0].First);

			ret += pa[1];
		}

		for (int i = 0; i < fonts.Length; i++)
		{
			pa = AddFontTag(_FontIndex[fonts[i].Second]);
			ret += pa[0];

			// Append text according rich-text mark
			if (i == fonts.Length - 1)
				ret += str.Substring((int) fonts[i].First);
			else
				ret += str.Substring((int) fonts[i].First,
					fonts[i + 1].First - fonts[i].First);

			// Append formatting tags
			ret += pa[1];
		}

		return ret;
	}

	/// <summary>
	/// Maps a format to the ushort index the shared table returns for it, which EncodeText writes
	/// into each record.
	/// </summary>
	private ushort AddFormat(SpreadsheetFont cfIn)
	{
		return _FontIndex.GetFontIndex(cfIn);
	}

	/// <summary>
	/// Returns a two-entry list: the opening markup and its matching closing markup. Each style tag
	/// is appended after the font tag and its closing form is put in front of sEnd, so closings
	/// come in reverse order: bold plus italic gives &lt;font ...&gt;&lt;b&gt;&lt;i&gt; and
	/// &lt;/i&gt;&lt;/b&gt;&lt;/font&gt;.
	/// </summary>
	private StringList AddFontTag(SpreadsheetFont cfIn)
	{
		string sBegin = "<font" +
		" size=\"" + cfIn.Font.Size.ToString() + "\"" + // Font Size
		" color=\"" + SpreadsheetUtils.ColorToHtml( cfIn.FontColor ) + "\"" + // Font Color
		" type=\"" + cfIn.Font.Name + "\""; // Font Type

		sBegin += ">";

		string
			sEnd = "</font>";

		if ((cfIn.Font.Style & FontStyle.Bold) == FontStyle.Bold)
		{
			sBegin += "<b>";
			sEnd = "</b>" + sEnd;
		}

		if ((cfIn.Font.Style & FontStyle.Italic) == FontStyle.Italic)
		{
			sBegin += "<i>";
			sEnd = "</i>" + sEnd;
		}

		if ((cfIn.Font.Style & FontStyle.Strikeout) == FontStyle.Strikeout)
		{
			sBegin += "<s>";
			sEnd = "</s>" + sEnd;
		}

		if (cfIn.Underline != FontUnderlineStyle.None)
		{
			switch (cfIn.Underline)
			{
				// Double and double-accounting underline are both written as <u=2>.
				case FontUnderlineStyle.Double:
				case FontUnderlineStyle.DoubleAccounting:

					sBegin += "<u=2>";
					break;

				default:
					sBegin += "<u>";
					break;
			}

			sEnd = "</u>" + sEnd;
		}

		if (cfIn.Escapement != FontEscapementType.None)
		{
			if (cfIn.Escapement == FontEscapementType.Subscript)
			{
				sBegin += "<sub-script>";
				sEnd = "</sub-script>" + sEnd;
			}

			if (cfIn.Escapement == FontEscapementType.Superscript)
			{
				sBegin += "<sup-script>";
				sEnd = "</sup-script>" + sEnd;
			}
		}

		StringList ret = new StringList();
		ret.Add(sBegin);
		ret.Add(sEnd);
		return ret;
	}

	/// <summary>
	/// Drops every character from '&lt;' through the next '&gt;' and keeps the rest; an unclosed
	/// '&lt;' drops the remainder of the string. CloseTag acts like Text here and only notes that a
	/// '&gt;' was just seen. Example: "a&lt;b&gt;c&lt;/b&gt;d" gives "acd".
	/// </summary>
	public static string RemoveTags(string rtStrIn)
	{
		ParseState psState = ParseState.Text;

		string sText = "";

		for (int i = 0; i < rtStrIn.Length; i++)
		{
			switch (psState)
			{
				case ParseState.Text:
					if (rtStrIn[i] == '<')
						psState = ParseState.OpenTag;
					else
						sText += rtStrIn.Substring(i, 1);
					break;

				case ParseState.OpenTag:
					if (rtStrIn[i] == '>')
						psState = ParseState.CloseTag;
					break;

				case ParseState.CloseTag:
					if (rtStrIn[i] == '<')
						psState = ParseState.OpenTag;
					else
					{
						psState = ParseState.Text;
						sText += rtStrIn.Substring(i, 1);
					}
					break;
			}
		}

		// end of extracting letters
		return sText;
	}
}
