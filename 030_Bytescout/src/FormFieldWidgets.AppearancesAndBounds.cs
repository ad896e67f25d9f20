/*
 * Turns a page's annotation dictionaries into plain text and into AnnotationEntry records, and
 * keeps the page geometry: rotated size, crop-box bounds and a clip rectangle. Combo box widgets,
 * markup, link and stamp annotations are read from AnnotationDicts. Their /AP appearance streams
 * are decoded and interpreted by AppearanceBuilder and ContentStreamParser, and BuildText turns
 * the resulting content items into text. Nested form groups and soft-mask groups come back through
 * the BuildFormElements callback, which creates one further instance per group and asks it for
 * widgets. Clip values are set by SetPosition, SetBox or ApplyRotation and compared by
 * IsWithinBounds against OffsetX, OffsetY and the rotated size.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;

/// <summary>
/// Represents a page of the PDF document and extracts the text of its form fields and annotations.
/// </summary>
internal partial class FormFieldWidgets : IDisposable
{
	/// <summary>
	/// Extracts the text from widget annotations.
	/// </summary>
	/// <returns>Text of the combo box fields</returns>
	protected virtual string BuildFormFieldText()
	{
		// Among widget annotations only choice fields (/FT /Ch) add text: a bracketed header,
		// value, option list and appearance text, each depending on the Include flags.
		StringBuilder result = new StringBuilder();
		PdfDictionary[] array = AnnotationDicts;
		foreach (PdfDictionary annotation in array)
		{
			if (annotation.IsOfType("/Widget"))
			{
				if (annotation["/FT"] != null && annotation["/FT"] == "/Ch")
				{
					List<string> list = new List<string>();
					if (annotation["/Opt"] != null)
					{
						// /Opt holds either an inline array or an indirect reference. A reference
						// such as "12 0 R" is replaced by the formatted text of object 12, taken
						// from the first token, and then scanned like an inline array.
						string text = annotation["/Opt"];
						if (!PdfUtil.StartsWithChar(text, '['))
						{
							text = Document.FormatReference(PdfUtil.ParseInt(text.Split(new char[]
							{
								' ',
								'\n'
							})[0]));
						}
						// flag is true while inside a literal string. Characters outside
						// parentheses are ignored, and each closing parenthesis ends one option,
						// so "[(Red)(Blue)]" yields "Red" and "Blue".
						bool flag = false;
						StringBuilder stringBuilder = new StringBuilder();
						for (int j = 0; j < text.Length; j++)
						{
							char c = text[j];
							if (!flag && c == '(')
							{
								flag = true;
								continue;
							}
							if (!flag)
							{
								continue;
							}
							if (c == ')')
							{
								list.Add(stringBuilder.ToString());
								stringBuilder.Length = 0;
								flag = false;
							}
							else if (c == '\\')
							{
								// A backslash and the character after it are copied together, so
								// an escaped ")" does not end the option; the pair stays as
								// written in the rewrapped string.
								stringBuilder.Append(c);
								if (j + 1 < text.Length)
								{
									stringBuilder.Append(text[j + 1]);
									j++;
								}
							}
							else
							{
								stringBuilder.Append(c);
							}
						}
					}
					string[] options = new string[list.Count];
					for (int k = 0; k < list.Count; k++)
					{
						// Each option is wrapped in parentheses again so DecodeText receives it in
						// literal-string form.
						options[k] = Document.DecodeText("(" + list[k] + ")");
					}
					if (IncludeFieldValues || IncludeFieldNames || IncludeFieldAppearance)
					{
						result.Append("[ComboBox");
					}
					if (IncludeFieldNames && annotation["/T"] != null)
					{
						result.Append(" ");
						result.Append(Document.DecodeText(annotation["/T"]));
					}
					result.Append("]");
					if (IncludeFieldValues && annotation["/V"] != null)
					{
						result.Append(" ");
						result.Append(Document.DecodeText(annotation["/V"]));
					}
					// /I is used only when there is no /V; it holds option indices and is resolved
					// like /Opt when indirect. The outer brackets are cut off, and each index in
					// range appends its decoded option, so "[0 2]" with options A, B, C appends "
					// A C". Out-of-range indices are skipped.
					if (IncludeFieldValues && annotation["/V"] == null && annotation["/I"] != null)
					{
						string text2 = annotation["/I"];
						if (!PdfUtil.StartsWithChar(text2, '['))
						{
							text2 = Document.FormatReference(PdfUtil.ParseInt(text2.Split(new char[]
							{
								' ',
								'\n'
							})[0]));
						}
						text2 = text2.Substring(1, text2.Length - 2).Trim();
						string[] indices = text2.Split(new char[]
						{
							' '
						}, StringSplitOptions.RemoveEmptyEntries);
						foreach (string text3 in indices)
						{
							int index = PdfUtil.ParseInt(text3);
							if (index >= 0 && index < options.Length)
							{
								result.Append(" ");
								result.Append(options[index]);
							}
						}
					}
					// When names are enabled, every decoded option is listed on its own line after
					// the header.
					if (IncludeFieldNames)
					{
						foreach (string value in options)
						{
							result.AppendLine();
							result.Append(value);
						}
					}
					if (IncludeFieldAppearance && annotation["/AP"] != null)
					{
						result.AppendLine();
						result.Append(ReadAppearance(annotation["/AP"]));
					}
				}
			}
			// Runs after every annotation, widget or not, so text from successive combo boxes
			// never shares a line.
			if (result.Length > 0 && !PdfUtil.EndsWithNewLine(result))
			{
				result.AppendLine();
			}
		}
		return result.ToString();
	}

	/// <summary>
	/// Converts FDF references to text.
	/// </summary>
	/// <param name="appearance">Appearance dictionary</param>
	/// <returns>Text from annotation or appearance stream</returns>
	protected string ReadAppearance(string appearance)
	{
		// An empty skip list keeps every appearance state.
		return ReadAppearanceByState(appearance, "");
	}

	/// <summary>
	/// Converts FDF references to text.
	/// </summary>
	/// <param name="appearance">Appearance dictionary</param>
	/// <param name="skippedStates">Keys of the appearance states to skip</param>
	/// <returns>Text from annotation or appearance stream</returns>
	protected string ReadAppearanceByState(string appearance, string skippedStates)
	{
		// A null or empty /AP value yields empty text without touching the document.
		if (string.IsNullOrEmpty(appearance))
		{
			return "";
		}
		// Uppercasing makes the state-name test in ReadAppearanceStreams case-insensitive, since
		// that method also uppercases each key.
		skippedStates = skippedStates.ToUpper();
		StringBuilder stringBuilder = new StringBuilder();
		PdfDictionary states = Document.ResolveDictionary(appearance);
		// Each entry of the appearance dictionary, such as /N, /R or /D, is rendered in dictionary
		// order and its text appended.
		foreach (DictionaryEntry item in states)
		{
			string text = states[(string)item.Key];
			List<List<ContentItem>> list = ReadAppearanceStreams(text, skippedStates);
			bool flag = false;
			foreach (List<ContentItem> items in list)
			{
				// Walking backwards lets RemoveAt drop items without shifting the ones still to be
				// checked. Items of kind "8" drawn with the standard /ZaDb font are dropped so
				// they add nothing to the text.
				for (int num = items.Count - 1; num >= 0; num--)
				{
					ContentItem contentItem = items[num];
					if (contentItem.Kind == "8" && contentItem.Font.IsStandard && contentItem.Font.Name == "/ZaDb")
					{
						items.RemoveAt(num);
					}
				}
				string text2 = BuildText(items);
				stringBuilder.Append(text2);
				// Reading stops at the first /N stream that yields text, or at the first /D stream
				// whatever it yields, so later states are not appended. Otherwise each state's
				// text ends on a new line.
				if ((text2.Length > 0 && (string)item.Key == "/N") || (string)item.Key == "/D")
				{
					flag = true;
					break;
				}
			}
			if (flag)
			{
				break;
			}
			if (stringBuilder.Length > 0 && !PdfUtil.EndsWithNewLine(stringBuilder))
			{
				stringBuilder.AppendLine();
			}
		}
		return stringBuilder.ToString();
	}

	/// <summary>
	/// Converts FDF reference to the operations list.
	/// </summary>
	/// <param name="reference">Reference</param>
	/// <param name="skippedStates">Keys of the appearance states to skip</param>
	/// <returns>Operations list</returns>
	protected List<ContentItem> FindAppearanceElements(string reference, string skippedStates)
	{
		// Only the /N entry is read, and only the first interpreted stream is returned. Null comes
		// back when the reference does not resolve, when it has no /N, or when no stream decodes.
		PdfDictionary appearance = Document.ResolveDictionary(reference);
		if (appearance == null || appearance["/N"] == null)
		{
			return null;
		}
		skippedStates = skippedStates.ToUpper();
		string text = appearance["/N"];
		List<List<ContentItem>> list = ReadAppearanceStreams(text, skippedStates);
		if (list != null && list.Count > 0)
		{
			return list[0];
		}
		return null;
	}

	/// <summary>
	/// Converts FDF reference to the list of operations lists.
	/// </summary>
	/// <param name="reference">Reference</param>
	/// <param name="skippedStates">Keys of the appearance states to skip</param>
	/// <returns>Operation lists</returns>
	private List<List<ContentItem>> ReadAppearanceStreams(string reference, string skippedStates)
	{
		// The resolved dictionary is either a form XObject itself (marked /Form or carrying
		// /BBox), giving one item list, or a dictionary of named states whose values reference
		// forms, giving one list per kept state form.
		List<List<ContentItem>> list = new List<List<ContentItem>>();
		PdfDictionary form = Document.ResolveDictionary(reference);
		if (form.IsOfType("/Form") || form["/BBox"] != null)
		{
			AppearanceBuilder builder = new AppearanceBuilder(DocumentName, IncludeAll, Rotation, Width, Height2, RotatedHeight, OffsetX, MarginRight, OffsetY, Height, ScaleX, ScaleY, TextOptions, false);
			// Fonts come from the form's own resources; when LoadFonts returns null, the
			// page-level DefaultResources are used instead. Colour space names below use the same
			// fallback.
			Dictionary<string, FontInfo> dictionary = AppearanceBuilder.LoadFonts(form, ref Document, DocumentName);
			if (dictionary == null)
			{
				dictionary = AppearanceBuilder.LoadFonts(DefaultResources, ref Document, DocumentName);
			}
			ContentStreamParser parser = new ContentStreamParser(ref Document, DocumentName, dictionary, Rotation, Width, Height2, RotatedHeight, TextOptions, OffsetX, MarginRight, OffsetY, Height, ScaleX, ScaleY, true);
			if (form["/Resources"] != null)
			{
				string text = form["/Resources"];
				PdfDictionary resources = null;
				int id = 0;
				// A value of exactly three space-separated tokens whose first is an integer, such
				// as "7 0 R", is read as an indirect resources dictionary. Anything else is parsed
				// as an inline dictionary.
				if (text.Split(new char[1]
				{
					' '
				}, StringSplitOptions.None).Length == 3 && PdfUtil.TryParseInt(text.Split(new char[2]
				{
					' ',
					'\n'
				})[0], ref id))
				{
					resources = Document.GetDictionary(id);
				}
				else
				{
					resources = new PdfDictionary(form["/Resources"]);
				}
				// Named graphics states, patterns and shadings are handed to the parser so the
				// stream's operators can look them up by name.
				if (resources["/ExtGState"] != null)
				{
					parser.ExtGStatesByName = PdfUtil.ParseResourceMap(resources["/ExtGState"], ref Document);
				}
				if (resources["/Pattern"] != null)
				{
					parser.PatternsByName = PdfUtil.ParseResourceMap(resources["/Pattern"], ref Document);
				}
				if (resources["/Shading"] != null)
				{
					parser.ShadingsByName = PdfUtil.ParseResourceMap(resources["/Shading"], ref Document);
				}
			}
			List<PdfObject> list2 = new List<PdfObject>();
			List<PdfObject> list3 = new List<PdfObject>();
			List<string> list4 = AppearanceBuilder.GetColorSpaceNames(form, Document);
			if (list4 == null)
			{
				list4 = AppearanceBuilder.GetColorSpaceNames(DefaultResources, Document);
			}
			// The form's XObjects are collected into two lists that InterpretContent receives by
			// reference.
			AppearanceBuilder.CollectXObjects(ref form, ref Document, out list3, out list2);
			// The stream is fetched by the object number in the reference's first token and passed
			// through its filters; when ApplyFilters returns null, the list stays empty. Nested
			// groups met while interpreting are built through BuildFormElements.
			PdfObject stream = Document.GetObject(PdfUtil.ParseInt(reference.Split(new char[2]
			{
				' ',
				'\n'
			})[0]));
			byte[] array = StreamFilters.ApplyFilters(stream, Document);
			if (array != null)
			{
				MemoryStream memoryStream = new MemoryStream(array);
				List<ContentItem> list5 = builder.InterpretContent(ref memoryStream, ref dictionary, ref parser, ref list2, ref list3, ref list4, ref Document, true, false, new AppearanceBuilder.GroupCallback(BuildFormElements), null);
				list.Add(list5);
			}
			return list;
		}
		foreach (DictionaryEntry item in form)
		{
			// IndexOf looks for the uppercased key inside the skip string, so with skippedStates
			// "/OFF" a key "/Off" is skipped. An empty skip string skips nothing.
			if (skippedStates.IndexOf(item.Key.ToString().ToUpper()) <= -1)
			{
				string text2 = form[(string)item.Key];
				// Each state value is read as an indirect reference by its first token. Entries
				// whose object is not a /Form are ignored.
				PdfDictionary stateForm = Document.GetDictionary(PdfUtil.ParseInt(text2.Split(new char[2]
				{
					' ',
					'\n'
				})[0]));
				if (stateForm.IsOfType("/Form"))
				{
					// Each state form gets its own builder, fonts, parser and colour spaces, built
					// as in the single-form branch except that no resource maps are installed on
					// the parser.
					AppearanceBuilder stateBuilder = new AppearanceBuilder(DocumentName, IncludeAll, Rotation, Width, Height2, RotatedHeight, OffsetX, MarginRight, OffsetY, Height, ScaleX, ScaleY, TextOptions, false);
					Dictionary<string, FontInfo> dictionary2 = AppearanceBuilder.LoadFonts(stateForm, ref Document, DocumentName);
					if (dictionary2 == null)
					{
						dictionary2 = AppearanceBuilder.LoadFonts(DefaultResources, ref Document, DocumentName);
					}
					ContentStreamParser stateParser = new ContentStreamParser(ref Document, DocumentName, dictionary2, Rotation, Width, Height2, RotatedHeight, TextOptions, OffsetX, MarginRight, OffsetY, Height, ScaleX, ScaleY, true);
					List<PdfObject> list6 = new List<PdfObject>();
					List<PdfObject> list7 = new List<PdfObject>();
					List<string> list8 = AppearanceBuilder.GetColorSpaceNames(stateForm, Document);
					if (list8 == null)
					{
						list8 = AppearanceBuilder.GetColorSpaceNames(DefaultResources, Document);
					}
					AppearanceBuilder.CollectXObjects(ref stateForm, ref Document, out list7, out list6);
					PdfObject stateStream = Document.GetObject(PdfUtil.ParseInt(text2.Split(new char[2]
					{
						' ',
						'\n'
					})[0]));
					byte[] array2 = StreamFilters.ApplyFilters(stateStream, Document);
					if (array2 != null)
					{
						MemoryStream memoryStream2 = new MemoryStream(array2);
						List<ContentItem> list9 = stateBuilder.InterpretContent(ref memoryStream2, ref dictionary2, ref stateParser, ref list6, ref list7, ref list8, ref Document, true, false, new AppearanceBuilder.GroupCallback(BuildFormElements), null);
						list.Add(list9);
					}
				}
			}
		}
		return list;
	}

	/// <summary>
	/// Converts rich text markup to plain text.
	/// </summary>
	/// <param name="richText">Rich text or reference to it</param>
	/// <returns>Plain text</returns>
	private string ConvertRichText(string richText)
	{
		StringBuilder stringBuilder = new StringBuilder();
		bool flag = false;
		string[] array = richText.Split(new char[1]
		{
			' '
		}, StringSplitOptions.None);
		// A three-token value ending in "R" is an indirect reference, and its object text replaces
		// the value.
		if (array.Length == 3 && array[2] == "R")
		{
			richText = Document.FormatReference(PdfUtil.ParseInt(array[0]));
		}
		// A literal string is decoded and its CR and LF characters removed, so line breaks come
		// only from paragraph tags.
		if (PdfUtil.StartsWithChar(richText, '('))
		{
			richText = Document.DecodeText(richText).Replace("\r", "").Replace("\n", "").Trim();
		}
		// After normalizing, spaces next to angle brackets are removed so tag names compare
		// without padding: "< /p >" becomes "</p>".
		richText = PdfUtil.NormalizeMarkup(richText);
		richText = richText.Replace("< ", "<").Replace(" >", ">").Replace("> <", "><").Replace(" <", "<")
			.Replace("> ", ">");
		string text = "";
		for (int i = 0; i < richText.Length; i++)
		{
			// Characters between "<" and ">" collect into the tag name and are dropped, while
			// everything else is copied. For "<p>Hi</p><p>Yo</p>" the result is "Hi", a newline,
			// "Yo", a newline.
			if (!flag && richText[i] == '<')
			{
				text = "";
				flag = true;
				continue;
			}
			if (flag)
			{
				if (richText[i] == '>')
				{
					flag = false;
					// Only closing paragraph tags add a line break, and only when the text does
					// not already end with one.
					if (text == "/p" || text == "/ p" || text == "p /")
					{
						if (!PdfUtil.EndsWithNewLine(stringBuilder))
						{
							stringBuilder.AppendLine();
						}
					}
					continue;
				}
				text += richText[i];
			}
			else
			{
				stringBuilder.Append(richText[i]);
			}
		}
		return stringBuilder.ToString();
	}

	/// <summary>
	/// Extracts the text from explicit and implicit annotations.
	/// </summary>
	/// <returns>Text of the annotations</returns>
	protected virtual string BuildAnnotationText()
	{
		StringBuilder result = new StringBuilder();
		// Returns empty text when annotations are hidden, whatever the other flags.
		if (!ShowAnnotations)
		{
			return "";
		}
		PdfDictionary[] array = AnnotationDicts;
		foreach (PdfDictionary annotation in array)
		{
			// True for the listed markup subtypes and for /StrikeOut: the negated chain turns
			// false as soon as one subtype matches.
			bool isMarkup = (!annotation.IsOfType("/Text") && !annotation.IsOfType("/Line") && !annotation.IsOfType("/Square") && !annotation.IsOfType("/Circle") && !annotation.IsOfType("/Polygon") && !annotation.IsOfType("/PolyLine") && !annotation.IsOfType("/Highlight") && !annotation.IsOfType("/Underline") && !annotation.IsOfType("/Squiggly")) == false || annotation.IsOfType("/StrikeOut");
			if (isMarkup)
			{
				if (IncludeTitles || IncludeAppearance)
				{
					result.Append("[Annotation]");
				}
				if (annotation["/T"] != null && IncludeTitles)
				{
					result.Append(" ");
					result.Append(Document.DecodeText(annotation["/T"]));
				}
				// /Contents takes priority; rich text from /RC is converted only when there is no
				// /Contents.
				if (annotation["/Contents"] != null)
				{
					result.AppendLine();
					result.Append(Document.DecodeText(annotation["/Contents"]));
				}
				else if (annotation["/RC"] != null)
				{
					result.AppendLine();
					result.Append(ConvertRichText(annotation["/RC"]));
				}
				if (annotation["/AP"] != null && IncludeAppearance)
				{
					result.AppendLine();
					result.Append(ReadAppearance(annotation["/AP"]));
				}
			}
			else if (annotation.IsOfType("/Link") && annotation["/Dest"] == null)
			{
				// Only links without /Dest reach here. The /A action is parsed inline when it
				// starts with "<<"; otherwise it is fetched by the object number in its first
				// token. Its /URI is printed under a [Link] header.
				if (annotation["/A"] != null && IncludeLinkUris)
				{
					string text = annotation["/A"];
					PdfDictionary action = null;
					action = ((!PdfUtil.StartsWithText(text, "<<")) ? Document.GetDictionary(PdfUtil.ParseInt(text.Split(new char[2]
					{
						' ',
						'\n'
					})[0])) : new PdfDictionary(text));
					if (action["/URI"] != null)
					{
						result.Append("[Link]");
						if (IncludeLinkTitles && annotation["/T"] != null)
						{
							result.Append(" ");
							result.Append(Document.DecodeText(annotation["/T"]));
						}
						result.AppendLine();
						result.Append(Document.DecodeText(action["/URI"]));
					}
				}
				// Link appearance text is added even when no URI was found.
				if (annotation["/AP"] != null && IncludeLinkAppearance)
				{
					result.AppendLine();
					result.Append(ReadAppearance(annotation["/AP"]));
				}
			}
			else if (annotation.IsOfType("/Stamp"))
			{
				if (IncludeTitles || IncludeAppearance)
				{
					result.Append("[Stamp]");
				}
				if (annotation["/T"] != null && IncludeTitles)
				{
					result.Append(" ");
					result.Append(Document.DecodeText(annotation["/T"]));
				}
				if (annotation["/Contents"] != null)
				{
					result.AppendLine();
					result.Append(Document.DecodeText(annotation["/Contents"]));
				}
				else if (annotation["/Name"] != null)
				{
					// Without /Contents, the stamp name is shown as words. The leading slash is
					// removed and a space is inserted before each later uppercase letter, so
					// "/NotApproved" prints "Not Approved".
					string text2 = annotation["/Name"];
					text2 = text2.Substring(1);
					result.AppendLine();
					result.Append(text2[0]);
					for (int j = 1; j < text2.Length; j++)
					{
						if (char.IsUpper(text2[j]))
						{
							result.Append(" ");
						}
						result.Append(text2[j]);
					}
				}
				if (annotation["/AP"] != null && IncludeAppearance)
				{
					result.AppendLine();
					result.Append(ReadAppearance(annotation["/AP"]));
				}
			}
			if (result.Length > 0 && !PdfUtil.EndsWithNewLine(result))
			{
				result.AppendLine();
			}
		}
		return result.ToString();
	}

	/// <summary>
	/// Extracts the text of the form fields and annotations on the page.
	/// </summary>
	/// <returns>Text on the page in plain text format</returns>
	protected virtual string BuildPageText()
	{
		// Documents in the Auto state produce no page text; otherwise combo box text comes before
		// annotation text.
		if (Document.documentType == DocumentState.Auto)
		{
			return "";
		}
		return BuildFormFieldText() + BuildAnnotationText();
	}

	/// <summary>
	/// Lists the annotations on the page
	/// </summary>
	/// <returns>Annotations</returns>
	public AnnotationEntry[] ReadAnnotations()
	{
		List<AnnotationEntry> list = new List<AnnotationEntry>();
		// A page without annotations gives an empty array rather than null.
		if (AnnotationDicts == null)
		{
			return list.ToArray();
		}
		PdfDictionary[] array = AnnotationDicts;
		foreach (PdfDictionary annotation in array)
		{
			// Subtypes outside the listed set are kept only when they are links with an /A action;
			// all others are skipped by the continue.
			if (!annotation.IsOfType("/Text") && !annotation.IsOfType("/Line") && !annotation.IsOfType("/Square") && !annotation.IsOfType("/Circle") && !annotation.IsOfType("/Polygon") && !annotation.IsOfType("/PolyLine") && !annotation.IsOfType("/Highlight") && !annotation.IsOfType("/Underline") && !annotation.IsOfType("/Squiggly") && !annotation.IsOfType("/StrikeOut") && !annotation.IsOfType("/Stamp") && !annotation.IsOfType("/RichMedia"))
			{
				if (annotation.IsOfType("/Link") && annotation["/A"] != null)
				{
					AnnotationEntry item = default(AnnotationEntry);
					item.Type = "Link";
					if (annotation["/NM"] != null)
					{
						item.Name = Document.DecodeText(annotation["/NM"]);
					}
					string text = annotation["/A"];
					PdfDictionary action = null;
					action = ((!PdfUtil.StartsWithText(text, "<<")) ? Document.GetDictionary(PdfUtil.ParseInt(text.Split(new char[2]
					{
						' ',
						'\n'
					})[0])) : new PdfDictionary(text));
					if (annotation["/T"] != null)
					{
						item.Title = Document.DecodeText(annotation["/T"]);
					}
					if (action["/URI"] != null)
					{
						item.Contents = Document.DecodeText(action["/URI"]);
					}
					// When the action has no URI, the link's appearance text becomes its contents.
					if (string.IsNullOrEmpty(item.Contents) && annotation["/AP"] != null)
					{
						item.Contents = ReadAppearance(annotation["/AP"]);
					}
					if (annotation["/Rect"] != null)
					{
						string text2 = annotation["/Rect"];
						// A /Rect containing "R" holds references, which are resolved before
						// parsing. The four numbers ParseBox returns are passed in order as the
						// rectangle's x, y, width and height arguments.
						if (PdfUtil.ContainsChar(text2, 'R'))
						{
							text2 = Document.ResolveReferences(text2);
						}
						double[] array2 = ParseBox(text2);
						item.Bounds = new RectangleF((float)array2[0], (float)array2[1], (float)array2[2], (float)array2[3]);
					}
					list.Add(item);
				}
				continue;
			}
			AnnotationEntry item2 = default(AnnotationEntry);
			// The type is /Subtype, or /S when that is absent, without its leading slash:
			// "/Highlight" gives "Highlight".
			item2.Type = annotation["/Subtype"];
			if (item2.Type == null)
			{
				item2.Type = annotation["/S"];
			}
			if (item2.Type != null)
			{
				item2.Type = item2.Type.Substring(1);
			}
			if (annotation["/NM"] != null)
			{
				item2.Name = Document.DecodeText(annotation["/NM"]);
			}
			if (annotation["/T"] != null)
			{
				item2.Title = Document.DecodeText(annotation["/T"]);
			}
			// Contents come from /Contents, else from converted /RC rich text, and from appearance
			// text when both give nothing.
			if (annotation["/Contents"] != null)
			{
				item2.Contents = Document.DecodeText(annotation["/Contents"]);
			}
			else if (annotation["/RC"] != null)
			{
				item2.Contents = ConvertRichText(annotation["/RC"]);
			}
			if (string.IsNullOrEmpty(item2.Contents) && annotation["/AP"] != null)
			{
				item2.Contents = ReadAppearance(annotation["/AP"]);
			}
			if (annotation["/Rect"] != null)
			{
				double[] array3 = ParseBox(annotation["/Rect"]);
				item2.Bounds = new RectangleF((float)array3[0], (float)array3[1], (float)array3[2], (float)array3[3]);
			}
			list.Add(item2);
		}
		return list.ToArray();
	}

	/// <summary>
	/// CropBox rendering (for rendered files and images)
	/// </summary>
	public bool IsVisible
	{
		get
		{
			return VisibleFlag;
		}
		set
		{
			VisibleFlag = value;
		}
	}

	/// <summary>
	/// Width of the page in points
	/// </summary>
	public double Width => MarginRight - OffsetX;

	/// <summary>
	/// Height of the page in points
	/// </summary>
	public double Height2 => Height - OffsetY;

	/// <summary>
	/// Returns the page bounds, taken from the crop box when it is used.
	/// </summary>
	internal RectangleF GetBounds(bool ignoreCropBox = false)
	{
		// When the crop box is in use and hur holds four numbers [x1, y1, x2, y2], bounds start at
		// (x1, y1) with size x2-x1 by y2-y1. Otherwise the origin is OffsetX, OffsetY and the size
		// is the rotated size; ignoreCropBox forces this second case.
		if (!ignoreCropBox && UseCropBox && hur != null && hur.Length == 4)
		{
			return new RectangleF((float)hur[0], (float)hur[1], (float)(hur[2] - hur[0]), (float)(hur[3] - hur[1]));
		}
		return new RectangleF((float)OffsetX, (float)OffsetY, (float)RotatedWidth, (float)RotatedHeight);
	}

	/// <summary>
	/// Width of the page in points (points are rounded and rotated)
	/// </summary>
	public double RotatedWidth
	{
		get
		{
			// huw is a cache: a value below double.Epsilon means not yet computed, so a zero width
			// is recomputed on every read.
			if (huw < double.Epsilon)
			{
				double num = MarginRight - OffsetX;
				if (IsTransformed)
				{
					double f = (double)Rotation * Math.PI / 180.0;
					double g = Height - OffsetY;
					// The rotated bounding width is h·|sin| + w·|cos|, so a 612 by 792 page at 90
					// degrees gives 792·1 + 612·0 = 792. Rounding to six places removes residue
					// such as cos 90° being about 6e-17.
					num = g * Math.Abs(Math.Sin(f)) + num * Math.Abs(Math.Cos(f));
					num = Math.Round(num, 6);
				}
				huw = num;
			}
			return huw;
		}
		protected set
		{
			huw = value;
		}
	}

	/// <summary>
	/// Height of the page in points (points are rounded and rotated)
	/// </summary>
	public double RotatedHeight
	{
		get
		{
			// Uses the same cache rule and formula with width and height swapped; at 90 degrees a
			// 612 by 792 page reports 612.
			if (hux < double.Epsilon)
			{
				double num = Height - OffsetY;
				if (IsTransformed)
				{
					double f = (double)Rotation * Math.PI / 180.0;
					double g = MarginRight - OffsetX;
					num = g * Math.Abs(Math.Sin(f)) + num * Math.Abs(Math.Cos(f));
					num = Math.Round(num, 6);
				}
				hux = num;
			}
			return hux;
		}
		protected set
		{
			hux = value;
		}
	}

	/// <summary>
	/// Calculates coordinates of the target box (drawing area).
	/// </summary>
	/// <param name="left">Left offset (points)</param>
	/// <param name="top">Top offset (points)</param>
	/// <param name="width">Width (points)</param>
	/// <param name="height">Height (points)</param>
	public void SetPosition(double left, double top, double width, double height)
	{
		// Converts offsets measured from the top into bottom-up page coordinates. With the crop
		// box [x1, y1, x2, y2], its top edge y2 is the reference; when y2 is negative, the offsets
		// are added instead of subtracted.
		if (UseCropBox && hur != null && hur.Length == 4)
		{
			ClipLeft = left + hur[0];
			ClipRight = left + width + hur[0];
			if (hur[3] < 0.0)
			{
				ClipBottom = hur[3] + top + height;
				ClipTop = hur[3] + top;
			}
			else
			{
				ClipBottom = hur[3] - top - height;
				ClipTop = hur[3] - top;
			}
		}
		else
		{
			ClipLeft = left + OffsetX;
			ClipRight = left + width + OffsetX;
			if (Rotation == 180)
			{
				ClipBottom = top;
				ClipTop = top + height;
			}
			else
			{
				// Example: RotatedHeight 792, OffsetY 0, top 100 and height 50 give ClipBottom 642
				// and ClipTop 692. At 180 degrees, top is used directly as the bottom edge.
				ClipBottom = RotatedHeight - top - height + OffsetY;
				ClipTop = RotatedHeight - top + OffsetY;
			}
		}
	}

	/// <summary>
	/// Calculates coordinates of the target box (drawing area) with using the specified coordinates.
	/// </summary>
	/// <param name="left">X-1</param>
	/// <param name="bottom">Y-1</param>
	/// <param name="right">X-2</param>
	/// <param name="top">Y-2</param>
	internal void SetBox(double left, double bottom, double right, double top)
	{
		// Coordinates are relative to the crop box's lower-left corner when the crop box is in
		// use, and absolute otherwise.
		if (UseCropBox && hur != null && hur.Length == 4)
		{
			ClipLeft = left + hur[0];
			ClipBottom = bottom + hur[1];
			ClipRight = right + hur[0];
			ClipTop = top + hur[1];
		}
		else
		{
			ClipLeft = left;
			ClipBottom = bottom;
			ClipRight = right;
			ClipTop = top;
		}
	}

	/// <summary>
	/// Adjusts zero to the corner.
	/// </summary>
	public void ApplyRotation()
	{
		// Resets the clip to the whole rotated page, then narrows it to the crop box unless the
		// document is in the Auto state.
		ClipLeft = OffsetX;
		ClipBottom = OffsetY;
		ClipRight = OffsetX + RotatedWidth;
		ClipTop = RotatedHeight + OffsetY;
		if (UseCropBox && Document.documentType != DocumentState.Auto)
		{
			ApplyCropBox();
		}
	}

	public bool IsWithinBounds()
	{
		// True when the clip matches the page within 0.00005 points on each side, or encloses it.
		// With OffsetX 0 and RotatedWidth 612, a ClipRight of 600 gives false.
		if (Math.Abs(ClipLeft - OffsetX) < 0.00005 && Math.Abs(ClipRight - (OffsetX + RotatedWidth)) < 0.00005 && Math.Abs(ClipBottom - OffsetY) < 0.00005 && Math.Abs(ClipTop - (OffsetY + RotatedHeight)) < 0.00005)
		{
			return true;
		}
		return !(ClipLeft > OffsetX) && !(ClipRight < OffsetX + RotatedWidth) && !(ClipBottom > OffsetY) && !(ClipTop < OffsetY + RotatedHeight);
	}

	/// <summary>
	/// Rotation angle of the page, degrees
	/// </summary>
	public virtual int Rotation
	{
		get
		{
			// The rotation reads as 0 until a value has been set; the stored angle is rounded to
			// whole degrees on read.
			if (RotationSet)
			{
				return (int)Math.Round(htt, 0);
			}
			return 0;
		}
		set
		{
			htt = value;
			// The angle is brought into 0 to 360 inclusive: 450 becomes 90, -90 becomes 270, and
			// 360 stays 360.
			while (htt > 360.0)
			{
				htt -= 360.0;
			}
			while (htt < 0.0)
			{
				htt += 360.0;
			}
			if (!RotationSet)
			{
				RotationSet = true;
			}
		}
	}

	/// <summary>
	/// The page view port name / identifier
	/// </summary>
	protected string Prefix
	{
		get
		{
			return DocumentName;
		}
		set
		{
			DocumentName = value;
		}
	}

	/// <summary>
	/// The page index
	/// </summary>
	public int PageNumber => PageIndex;

	/// <summary>
	/// Returns indirect object corresponding the page
	/// </summary>
	public PdfDictionary PageObject
	{
		get
		{
			return DefaultResources;
		}
	}

	/// <summary>
	/// Regenerates the page content and returns the parsed items.
	/// </summary>
	/// <param name="includeGraphics">Content contains graphics</param>
	/// <param name="includeText">Content contains text</param>
	/// <param name="includeAnnotations">Content contains annotations</param>
	public List<ContentItem> ParseElements(bool includeGraphics, bool includeText, bool includeAnnotations)
	{
		// hot is true only while Regenerate runs; the items are then read from HeaderItems.
		hot = true;
		Regenerate(includeGraphics, includeText, includeAnnotations);
		hot = false;
		return HeaderItems;
	}

	/// <summary>
	/// Operators assigned to the page
	/// </summary>
	internal List<ContentItem> ExtraElements
	{
		get
		{
			return hvb;
		}
		set
		{
			hvb = value;
		}
	}

	/// <summary>
	/// Creates an instance for the given object index, scales and box; BuildFormElements uses it
	/// for each group and soft-mask group.
	/// </summary>
	public static FormFieldWidgets Create(int index, ref PdfDocument2 document, double scaleX, double scaleY, double[] box)
	{
		return new FormFieldWidgets(index, document, scaleX, scaleY, box);
	}

	/// <summary>
	/// Builds the content items of a form group and of its soft mask.
	/// </summary>
	internal virtual ContentItem[] BuildFormElements(AppearanceBuilder builder, PdfDictionary form, int objectId, ref PdfDocument2 document, ContentStreamParser parser)
	{
		// The group's /BBox may be a reference, so it is resolved before its numbers are parsed.
		// The same box serves the group and any soft-mask group.
		string text = document.ResolveReference(form["/BBox"]);
		double[] box = PdfUtil.ParseNumbers(text);
		List<ContentItem> list = new List<ContentItem>();
		FormFieldWidgets group = Create(objectId, ref document, ScaleX, ScaleY, box);
		// The group's widgets are read with this instance's hvd, hve and hvf values and with the
		// caller's parser.
		List<ContentItem> list2 = group.GetWidgets(hvd, hve, hvf, parser);
		if (list2 != null)
		{
			list.AddRange(list2.ToArray());
		}
		// A soft mask other than /None, compared case-insensitively, is read from a reference or
		// an inline dictionary. Its /G group, when given by reference, is rendered as another
		// instance.
		if (parser.GraphicsState.SoftMask != null && parser.GraphicsState.SoftMask.ToLower() != "/none")
		{
			int id = 0;
			PdfDictionary mask = null;
			if (PdfUtil.TryParseReference(parser.GraphicsState.SoftMask, out id))
			{
				mask = document.GetDictionary(id);
			}
			else
			{
				mask = new PdfDictionary(parser.GraphicsState.SoftMask);
			}
			if (PdfUtil.TryParseReference(mask["/G"], out id))
			{
				group = Create(id, ref document, ScaleX, ScaleY, box);
				// Min and max keep the bounds ordered when the box lists its corners in reverse,
				// and ApplyRotation then sets the clip to them. This group is read without a
				// parser.
				group.OffsetX = Math.Min(box[0], box[2]);
				group.MarginRight = Math.Max(box[0], box[2]);
				group.OffsetY = Math.Min(box[1], box[3]);
				group.Height = Math.Max(box[1], box[3]);
				group.ApplyRotation();
				list2 = group.GetWidgets(hvd, hve, hvf, null);
				if (list2 != null)
				{
					list.AddRange(list2.ToArray());
				}
			}
		}
		group.Dispose();
		return list.ToArray();
	}
}
