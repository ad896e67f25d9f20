/*
 * Models an editable text-box form field whose settings live in its PDF dictionary and whose look
 * is redrawn into appearance streams. Most properties read a value from the field's own dictionary
 * or, if it is absent there, follow a link key from dictionary to dictionary until one holds it,
 * and setters write back and then call RefreshAppearance. Drawing always goes through an
 * AppearanceBuilder sized by GetBoxWidth and GetBoxHeight: background, then border, then text in
 * single-line, comb or multiline layout. Font and text colour are parsed from an encoded
 * appearance string when a field is loaded, and written back by UpdateDefaultAppearance once a
 * Document is set. The font's Changed event re-renders the box, and setting Text2 can also
 * re-render other edit boxes that share the same QualifiedName.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Bytescout.PDF;

namespace Bytescout.PDF
{
	internal partial class EditBoxAnnotation : ConnectorShape
	{
		/// <summary>
		/// Font used for every text layout; whichever instance is held here has FontChanged
		/// subscribed, so edits to the font re-render this box.
		/// </summary>
		private Font2 textFont;
		/// <summary>
		/// Brush used to fill the drawn text (wrapped in a TintedColor by the DrawText helpers) and
		/// written into the default appearance string; BackgroundColor2 exposes it.
		/// </summary>
		private Brush2 textColor;
		public override AnnotationType Type => AnnotationType.EditBox;

		/// <summary>
		/// Stored in flag bit 13; setting it re-renders because DrawText tests Multiline before any
		/// other layout.
		/// </summary>
		public bool Multiline
		{
			get
			{
				return IsFlagSet(13);
			}
			set
			{
				SetFlag(13, value);
				RefreshAppearance();
			}
		}

		public bool Password
		{
			get
			{
				return IsFlagSet(14);
			}
			set
			{
				SetFlag(14, value);
				RefreshAppearance();
			}
		}

		/// <summary>
		/// Changes only flag bit 21 and does not redraw, because no drawing code reads it.
		/// </summary>
		public bool FileSelect
		{
			get
			{
				return IsFlagSet(21);
			}
			set
			{
				SetFlag(21, value);
			}
		}

		/// <summary>
		/// Inverted flag: a set bit 23 means false, so a field without the bit reports true.
		/// </summary>
		public bool Spellcheck
		{
			get
			{
				return !IsFlagSet(23);
			}
			set
			{
				SetFlag(23, !value);
			}
		}

		/// <summary>
		/// Inverted like Spellcheck, using bit 24.
		/// </summary>
		public bool Scrollable
		{
			get
			{
				return !IsFlagSet(24);
			}
			set
			{
				SetFlag(24, !value);
			}
		}

		/// <summary>
		/// Bit 25 is honoured only together with a set MaxLength and no Password or Multiline;
		/// DrawText checks the same conditions before using the comb layout.
		/// </summary>
		public bool Comb
		{
			get
			{
				return IsFlagSet(25);
			}
			set
			{
				// If the conditions fail, the assignment is silently ignored and the flag keeps
				// its old state.
				if (MaxLength != -1 && !Password && !Multiline)
				{
					SetFlag(25, value);
					RefreshAppearance();
				}
			}
		}

		public bool RichText
		{
			get
			{
				return IsFlagSet(26);
			}
			set
			{
				SetFlag(26, value);
			}
		}

		/// <summary>
		/// Returns -1 when no length is stored anywhere along the dictionary chain; comb drawing
		/// and PrepareText treat -1 as "no limit".
		/// </summary>
		public int MaxLength
		{
			get
			{
				PdfNumber number = Dictionary[StringDecryptor.DecryptString("", 59593)] as PdfNumber;
				// Looks in this dictionary first, then walks the link key until it reaches a
				// dictionary that holds the value or has no further link.
				if (number == null && Dictionary[StringDecryptor.DecryptString("", 60428)] != null)
				{
					PdfDictionary dictionary = Dictionary[StringDecryptor.DecryptString("", 60428)] as PdfDictionary;
					while (dictionary[StringDecryptor.DecryptString("", 59593)] == null && dictionary[StringDecryptor.DecryptString("", 60428)] != null)
					{
						dictionary = (dictionary[StringDecryptor.DecryptString("", 60428)] as PdfDictionary);
					}
					number = (dictionary[StringDecryptor.DecryptString("", 59593)] as PdfNumber);
				}
				if (number == null)
				{
					return -1;
				}
				return (int)number.GetValue();
			}
			set
			{
				// -1 is the only allowed negative value, and it means "remove the limit".
				if (value < -1)
				{
					throw new ArgumentOutOfRangeException();
				}
				PdfNumber number = Dictionary[StringDecryptor.DecryptString("", 60299)] as PdfNumber;
				if (number == null && Dictionary[StringDecryptor.DecryptString("", 58058)] != null)
				{
					PdfDictionary dictionary = Dictionary[StringDecryptor.DecryptString("", 58058)] as PdfDictionary;
					while (dictionary[StringDecryptor.DecryptString("", 60299)] == null && dictionary[StringDecryptor.DecryptString("", 58058)] != null)
					{
						dictionary = (dictionary[StringDecryptor.DecryptString("", 58058)] as PdfDictionary);
					}
					// When the value is absent everywhere, the walk ends at the last dictionary in
					// the chain, so the value is written or removed there and not in this field's
					// own dictionary.
					if (value == -1)
					{
						dictionary.RemoveItem(StringDecryptor.DecryptString("", 60299));
					}
					else
					{
						dictionary.AddItem(StringDecryptor.DecryptString("", 60299), new PdfNumber(value));
					}
				}
				else if (value == -1)
				{
					Dictionary.RemoveItem(StringDecryptor.DecryptString("", 60299));
				}
				else
				{
					Dictionary.AddItem(StringDecryptor.DecryptString("", 60299), new PdfNumber(value));
				}
				RefreshAppearance();
			}
		}

		/// <summary>
		/// Setting a font detaches the old font's Changed handler so that later edits to it no
		/// longer redraw this box, and the handler is attached to the new font only after the
		/// redraw.
		/// </summary>
		public Font2 Font
		{
			get
			{
				return textFont;
			}
			set
			{
				// Null is rejected with NullReferenceException instead of ArgumentNullException.
				if (value == null)
				{
					throw new NullReferenceException();
				}
				if (textFont != null)
				{
					textFont.Changed -= new FontChangedHandler(FontChanged);
				}
				textFont = value;
				UpdateDefaultAppearance();
				RefreshAppearance();
				textFont.Changed += new FontChangedHandler(FontChanged);
			}
		}

		/// <summary>
		/// Gets or sets the text fill brush kept in textColor, not a background; BackgroundColor is
		/// what DrawBackground paints.
		/// </summary>
		public Brush2 BackgroundColor2
		{
			get
			{
				return textColor;
			}
			set
			{
				if (value == null)
				{
					throw new NullReferenceException();
				}
				textColor = value;
				UpdateDefaultAppearance();
				RefreshAppearance();
			}
		}

		/// <summary>
		/// Both accessors use the same chain walk as MaxLength; the getter passes a possibly null
		/// number to PdfEnumMapper, which decides the default alignment.
		/// </summary>
		public TextAlignment Alignment
		{
			get
			{
				PdfNumber number = Dictionary[StringDecryptor.DecryptString("", 63087)] as PdfNumber;
				if (number == null && Dictionary[StringDecryptor.DecryptString("", 57847)] != null)
				{
					PdfDictionary dictionary = Dictionary[StringDecryptor.DecryptString("", 57847)] as PdfDictionary;
					while (dictionary[StringDecryptor.DecryptString("", 63087)] == null && dictionary[StringDecryptor.DecryptString("", 57847)] != null)
					{
						dictionary = (dictionary[StringDecryptor.DecryptString("", 57847)] as PdfDictionary);
					}
					return PdfEnumMapper.NumberToScaleMode(dictionary[StringDecryptor.DecryptString("", 63087)] as PdfNumber);
				}
				return PdfEnumMapper.NumberToScaleMode(Dictionary[StringDecryptor.DecryptString("", 63087)] as PdfNumber);
			}
			// When no dictionary in the chain holds the value, the setter writes it into the last
			// dictionary reached.
			set
			{
				PdfNumber number = Dictionary[StringDecryptor.DecryptString("", 59315)] as PdfNumber;
				if (number == null && Dictionary[StringDecryptor.DecryptString("", 59493)] != null)
				{
					PdfDictionary dictionary = Dictionary[StringDecryptor.DecryptString("", 59493)] as PdfDictionary;
					while (dictionary[StringDecryptor.DecryptString("", 59315)] == null && dictionary[StringDecryptor.DecryptString("", 59493)] != null)
					{
						dictionary = (dictionary[StringDecryptor.DecryptString("", 59493)] as PdfDictionary);
					}
					dictionary.AddItem(StringDecryptor.DecryptString("", 59315), PdfEnumMapper.ScaleModeToNumber(value));
				}
				else
				{
					Dictionary.AddItem(StringDecryptor.DecryptString("", 59315), PdfEnumMapper.ScaleModeToNumber(value));
				}
				RefreshAppearance();
			}
		}

		/// <summary>
		/// Resolves the stored value through the same link chain as MaxLength and decodes it with
		/// PdfString.DecodeText.
		/// </summary>
		private string GetText()
		{
			PdfString value = Dictionary[StringDecryptor.DecryptString("", 57600)] as PdfString;
			if (value == null && Dictionary[StringDecryptor.DecryptString("", 63588)] != null)
			{
				PdfDictionary dictionary = Dictionary[StringDecryptor.DecryptString("", 63588)] as PdfDictionary;
				while (dictionary[StringDecryptor.DecryptString("", 57600)] == null && dictionary[StringDecryptor.DecryptString("", 63588)] != null)
				{
					dictionary = (dictionary[StringDecryptor.DecryptString("", 63588)] as PdfDictionary);
				}
				value = (dictionary[StringDecryptor.DecryptString("", 57600)] as PdfString);
			}
			// A missing value reads as an empty string, so DrawText draws nothing for it.
			if (value == null)
			{
				return "";
			}
			return value.DecodeText();
		}

		/// <summary>
		/// Null is stored as an empty string; the setter picks one of three paths depending on
		/// whether the value changed and how this dictionary is linked to others.
		/// </summary>
		public string Text2
		{
			get
			{
				return GetText();
			}
			set
			{
				if (value == null)
				{
					value = "";
				}
				// An unchanged value writes nothing, but still rebuilds the appearance text when
				// this dictionary lacks its own stored value entry.
				if (value == GetText())
				{
					if (Dictionary[StringDecryptor.DecryptString("", 62502)] == null)
					{
						SetAppearanceText(value);
					}
					return;
				}
				// Path for a field linked to other dictionaries, taken when this dictionary lacks
				// one of the two keys checked here: the value is stored on an ancestor instead of
				// on this dictionary.
				if (Dictionary[StringDecryptor.DecryptString("", 58902)] != null && (Dictionary[StringDecryptor.DecryptString("", 63239)] == null || Dictionary[StringDecryptor.DecryptString("", 58528)] == null))
				{
					SetAppearanceText(value);
					bool shareFont = false;
					// Font sharing is asked of the document only when one is attached; otherwise
					// sibling boxes keep their own fonts.
					if (Document != null)
					{
						DocumentContext context = Document as DocumentContext;
						shareFont = context.IsFontSyncEnabled();
					}
					// Climbs the link chain to the first dictionary holding the marker key, or to
					// the chain's end.
					PdfDictionary parent = Dictionary[StringDecryptor.DecryptString("", 58902)] as PdfDictionary;
					while (parent[StringDecryptor.DecryptString("", 63239)] == null && parent[StringDecryptor.DecryptString("", 58902)] != null)
					{
						parent = (parent[StringDecryptor.DecryptString("", 58902)] as PdfDictionary);
					}
					parent.AddItem(StringDecryptor.DecryptString("", 62502), new PdfString(value, false));
					// If that dictionary has the extra key and the document is a DocumentContext,
					// every page is scanned so that all other edit boxes with the same
					// QualifiedName show the new text.
					if (parent[StringDecryptor.DecryptString("", 58926)] != null && Document is DocumentContext)
					{
						DocumentContext documentContext = Document as DocumentContext;
						for (int i = 0; i < documentContext.PageCount; i++)
						{
							PdfPage page = documentContext.GetPage(i);
							for (int j = 0; j < page.Annotations.Count; j++)
							{
								if (page.Annotations[j] is EditBoxAnnotation)
								{
									EditBoxAnnotation editBox = (EditBoxAnnotation)page.Annotations[j];
									// Skips this instance, since its appearance was already
									// rebuilt, and matches siblings only by QualifiedName.
									if (editBox != this && ((ConnectorShape)editBox).QualifiedName == base.QualifiedName)
									{
										if (shareFont)
										{
											editBox.Font = Font;
										}
										editBox.SetAppearanceText(value);
									}
								}
							}
						}
					}
					return;
				}
				// Path for an unlinked field: the value goes into two entries of this dictionary
				// after the appearance is rebuilt.
				SetAppearanceText(value);
				Dictionary.AddItem(StringDecryptor.DecryptString("", 62502), new PdfString(value, false));
				Dictionary.AddItem(StringDecryptor.DecryptString("", 60645), new PdfString(value, false));
			}
		}

		/// <summary>
		/// The rotation is kept in ColorSettings.Border; it drives GetBoxWidth, GetBoxHeight and
		/// GetRotationMatrix, so changing it redraws.
		/// </summary>
		public ShapeType Rotation
		{
			get
			{
				return ColorSettings.Border;
			}
			set
			{
				ColorSettings.Border = value;
				RefreshAppearance();
			}
		}

		/// <summary>
		/// The base is given no document, so UpdateDefaultAppearance does nothing here; the default
		/// appearance string is written later when SetPage assigns Document.
		/// </summary>
		public EditBoxAnnotation(float x, float y, float width, float height, string text)
			: base(x, y, width, height, text, (PdfDocument2)null)
		{
			// Adds a name-typed entry that marks the dictionary's kind before anything is drawn.
			Dictionary.AddItem(StringDecryptor.DecryptString("", 57999), new PdfName(StringDecryptor.DecryptString("", 60626)));
			textFont = new Font2(StandardFonts.Helvetica, 12f);
			textFont.Changed += new FontChangedHandler(FontChanged);
			textColor = new RgbColor(0, 0, 0);
			BorderColor = new RgbColor(0, 0, 0);
			RefreshAppearance();
		}

		/// <summary>
		/// Passes rect.Left and rect.Top as the x and y position.
		/// </summary>
		public EditBoxAnnotation(RectangleF rect, string text)
			: this(rect.Left, rect.Top, rect.Width, rect.Height, text)
		{
		}

		internal EditBoxAnnotation(PdfDictionary dictionary, PdfDocument2 page)
			: this(dictionary, page, true)
		{
		}

		/// <summary>
		/// Passing false skips LoadDefaultAppearance and leaves textFont and textColor null, so the
		/// caller must set them before drawing; Clone does this.
		/// </summary>
		internal EditBoxAnnotation(PdfDictionary dictionary, PdfDocument2 page, bool initViewIfNotExist)
			: base(dictionary, page)
		{
			if (!initViewIfNotExist)
			{
				return;
			}
			LoadDefaultAppearance();
		}

		/// <summary>
		/// A box not yet on a page is attached and returned itself, with no copy made; otherwise a
		/// new box is built from a deep copy of the dictionary.
		/// </summary>
		internal override Annotation Clone(PdfDocument2 page, PdfPage copyFrom)
		{
			if (Page == null)
			{
				AttachPage(copyFrom, true);
				SetPage(page);
				return this;
			}
			PdfDictionary dictionary = DictionaryCloner.Clone(Dictionary);
			ConnectorShape.CopyPropertiesTo(Dictionary, dictionary);
			// These three entries are cloned one by one and added to the copied dictionary after
			// the deep clone and CopyPropertiesTo.
			string[] keys = new string[]
			{
				StringDecryptor.DecryptString("", 57803),
				StringDecryptor.DecryptString("", 57889),
				StringDecryptor.DecryptString("", 63382)
			};
			for (int i = 0; i < keys.Length; i++)
			{
				PdfObject item = Dictionary[keys[i]];
				if (item != null)
				{
					dictionary.AddItem(keys[i], item.Clone());
				}
			}
			// Built with initViewIfNotExist false so that no appearance string is parsed; font and
			// colour are taken from this box instead.
			EditBoxAnnotation clone = new EditBoxAnnotation(dictionary, page, false);
			clone.AttachPage(Page, false);
			clone.AttachPage(copyFrom, true);
			// The clone receives the same Font2 instance, and both boxes subscribe to it, so a
			// later change to that font redraws the original and the copy.
			clone.textFont = textFont;
			clone.textFont.Changed += new FontChangedHandler(clone.FontChanged);
			clone.textColor = textColor;
			clone.UpdateDefaultAppearance();
			ConnectorShape.CopyFrom(this, clone);
			return clone;
		}

		/// <summary>
		/// Assigns the document first, because UpdateDefaultAppearance needs it to get a font
		/// resource name; then every appearance and anchor object present is moved to the same
		/// owner.
		/// </summary>
		internal override void SetPage(PdfDocument2 page)
		{
			Document = page;
			UpdateDefaultAppearance();
			if (NormalAppearance != null)
			{
				NormalAppearance.SetOwner(page);
			}
			if (HoverAppearance != null)
			{
				HoverAppearance.SetOwner(page);
			}
			if (PressedAppearance != null)
			{
				PressedAppearance.SetOwner(page);
			}
			if (DisabledAppearance != null)
			{
				DisabledAppearance.SetOwner(page);
			}
			if (ActiveAppearance != null)
			{
				ActiveAppearance.SetOwner(page);
			}
			if (FocusAppearance != null)
			{
				FocusAppearance.SetOwner(page);
			}
			if (CheckedAppearance != null)
			{
				CheckedAppearance.SetOwner(page);
			}
			if (UncheckedAppearance != null)
			{
				UncheckedAppearance.SetOwner(page);
			}
			if (IndeterminateAppearance != null)
			{
				IndeterminateAppearance.SetOwner(page);
			}
			if (PressedCheckAppearance != null)
			{
				PressedCheckAppearance.SetOwner(page);
			}
			if (LeftAnchor != null)
			{
				LeftAnchor.SetOwner(page);
			}
			if (TopAnchor != null)
			{
				TopAnchor.SetOwner(page);
			}
			if (RightAnchor != null)
			{
				RightAnchor.SetOwner(page);
			}
			if (BottomAnchor != null)
			{
				BottomAnchor.SetOwner(page);
			}
			if (AppearanceStream != null)
			{
				AppearanceStream.SetOwner(page);
			}
		}

		/// <summary>
		/// Builds a fresh appearance dictionary holding one stream and replaces the whole entry, so
		/// any other appearance states kept there are dropped; the text comes from Text2.
		/// </summary>
		internal override void RefreshAppearance()
		{
			PdfDictionary dictionary = new PdfDictionary();
			AppearanceBuilder builder = new AppearanceBuilder(GetBoxWidth(), GetBoxHeight(), GetRotationMatrix());
			DrawBackground(builder);
			DrawBorder(builder);
			DrawText(builder);
			dictionary.AddItem(StringDecryptor.DecryptString("", 61609), builder.ToStream());
			Dictionary.AddItem(StringDecryptor.DecryptString("", 57980), dictionary);
		}

		/// <summary>
		/// Rewrites the text with TextHelpers.ReformatDate when TopAnchor's text begins with one of
		/// the recognised prefixes, then stores the stream drawn from the result in the appearance
		/// dictionary.
		/// </summary>
		private void SetAppearanceText(string contents)
		{
			if (TopAnchor != null)
			{
				string text = TopAnchor.Text;
				if (!string.IsNullOrEmpty(text))
				{
					// First prefix form: an integer between two delimiters selects one of four
					// format strings.
					if (text.StartsWith(StringDecryptor.DecryptString("", 59889)))
					{
						int start = text.IndexOf(StringDecryptor.DecryptString("", 60526));
						int end = text.LastIndexOf(StringDecryptor.DecryptString("", 57485));
						// Example: start delimiter at index 3 and end delimiter at index 6 give
						// first 4 and a two-character substring; first < end requires at least one
						// character between the delimiters.
						int first = start + 1;
						if (start > -1 && end > -1 && first < end)
						{
							string s = text.Substring(first, end - first);
							int index = -1;
							if (int.TryParse(s, out index))
							{
								string[] prefixUnicodeMaps = new string[]
								{
									StringDecryptor.DecryptString("", 59678),
									StringDecryptor.DecryptString("", 62152),
									StringDecryptor.DecryptString("", 62478),
									StringDecryptor.DecryptString("", 63116)
								};
								// Index 0 and out-of-range indexes are skipped, so the text stays
								// as given.
								if (index > 0 && index < prefixUnicodeMaps.Length)
								{
									contents = TextHelpers.ReformatDate(contents, prefixUnicodeMaps[index]);
								}
							}
						}
					}
					else if (text.StartsWith(StringDecryptor.DecryptString("", 60662)) || text.StartsWith(StringDecryptor.DecryptString("", 59706)))
					{
						// The format lies between the first and last occurrence of a single
						// delimiter.
						int start = text.IndexOf(StringDecryptor.DecryptString("", 57436));
						int end = text.LastIndexOf(StringDecryptor.DecryptString("", 57436));
						int first = start + 1;
						if (start > -1 && end > -1 && first < end)
						{
							string format = text.Substring(first, end - first);
							// These four replacements swap two substrings through two intermediate
							// strings: the first becomes the third, then the second becomes the
							// fourth, and each is turned back in the other order; any intermediate
							// already in the format is converted too.
							format = format.Replace(StringDecryptor.DecryptString("", 62046), StringDecryptor.DecryptString("", 62591));
							format = format.Replace(StringDecryptor.DecryptString("", 57748), StringDecryptor.DecryptString("", 58829));
							format = format.Replace(StringDecryptor.DecryptString("", 62591), StringDecryptor.DecryptString("", 57748));
							format = format.Replace(StringDecryptor.DecryptString("", 58829), StringDecryptor.DecryptString("", 62046));
							contents = TextHelpers.ReformatDate(contents, format);
						}
					}
					else if (text.StartsWith(StringDecryptor.DecryptString("", 62870)))
					{
						// Same integer extraction as the first form, selecting from fourteen
						// formats; index 0 again has no effect.
						int start = text.IndexOf(StringDecryptor.DecryptString("", 60526));
						int end = text.LastIndexOf(StringDecryptor.DecryptString("", 57485));
						int first = start + 1;
						if (start > -1 && end > -1 && first < end)
						{
							string s = text.Substring(first, end - first);
							int index = -1;
							if (int.TryParse(s, out index))
							{
								string[] prefixEncodingMaps = new string[]
								{
									StringDecryptor.DecryptString("", 59513),
									StringDecryptor.DecryptString("", 57442),
									StringDecryptor.DecryptString("", 59455),
									StringDecryptor.DecryptString("", 57613),
									StringDecryptor.DecryptString("", 57642),
									StringDecryptor.DecryptString("", 61716),
									StringDecryptor.DecryptString("", 57573),
									StringDecryptor.DecryptString("", 61710),
									StringDecryptor.DecryptString("", 60131),
									StringDecryptor.DecryptString("", 60977),
									StringDecryptor.DecryptString("", 60032),
									StringDecryptor.DecryptString("", 61606),
									StringDecryptor.DecryptString("", 57614),
									StringDecryptor.DecryptString("", 58523)
								};
								if (index > 0 && index < prefixEncodingMaps.Length)
								{
									contents = TextHelpers.ReformatDate(contents, prefixEncodingMaps[index]);
								}
							}
						}
					}
				}
			}
			// An existing appearance dictionary is updated in place, so its other entries survive;
			// otherwise a new one is created and attached.
			PdfDictionary appearance = (PdfDictionary)Dictionary[StringDecryptor.DecryptString("", 61245)];
			PdfStream stream;
			if (appearance != null)
			{
				stream = CreateAppearanceStream(contents);
				appearance.AddItem(StringDecryptor.DecryptString("", 62008), stream);
				return;
			}
			appearance = new PdfDictionary();
			stream = CreateAppearanceStream(contents);
			appearance.AddItem(StringDecryptor.DecryptString("", 62008), stream);
			Dictionary.AddItem(StringDecryptor.DecryptString("", 61245), appearance);
		}

		/// <summary>
		/// Same drawing sequence as RefreshAppearance, but with explicit contents and the builder's
		/// FormManager.HideAnnotations set before anything is drawn.
		/// </summary>
		private PdfStream CreateAppearanceStream(string contents)
		{
			AppearanceBuilder paintBBoxContext = new AppearanceBuilder(GetBoxWidth(), GetBoxHeight(), GetRotationMatrix());
			AcroFormManager attributes = paintBBoxContext.FormManager;
			attributes.HideAnnotations = true;
			DrawBackground(paintBBoxContext);
			DrawBorder(paintBBoxContext);
			DrawText(paintBBoxContext, contents);
			return paintBBoxContext.ToStream();
		}

		/// <summary>
		/// Fills the whole box, in rotated box dimensions, only when a background colour exists.
		/// </summary>
		private void DrawBackground(AppearanceBuilder paintBBoxContext)
		{
			if (BackgroundColor != null)
			{
				PaintBase brush = new TintedColor((ColorSpace)BackgroundColor);
				paintBBoxContext.FillRectangle(brush, new RectangleF(0f, 0f, GetBoxWidth(), GetBoxHeight()));
			}
		}

		/// <summary>
		/// Nothing is drawn without a border colour or with a width of zero or less; NaN also fails
		/// the comparison.
		/// </summary>
		private void DrawBorder(AppearanceBuilder paintBBoxContext)
		{
			if (BorderColor == null || !(Border.Width > 0f))
			{
				return;
			}
			PaintBase2 strokePen = new ColoredPaint((ColorSpace)BorderColor)
			{
				LineWidth = Border.Width
			};
			// Underline draws only a bottom line, placed half a stroke in from the edge so the
			// full width stays inside the box.
			if (Border.Style == BorderStyle2.underline)
			{
				paintBBoxContext.DrawLine(strokePen, 0f, GetBoxHeight() - strokePen.LineWidth / 2f, GetBoxWidth(), GetBoxHeight() - strokePen.LineWidth / 2f);
				return;
			}
			// The rectangle is inset by half the stroke: a 100 by 20 box with width 2 gives (1, 1,
			// 98, 18), so the stroke ends exactly at the box edges.
			RectangleF rect = new RectangleF(strokePen.LineWidth / 2f, strokePen.LineWidth / 2f, GetBoxWidth() - strokePen.LineWidth, GetBoxHeight() - strokePen.LineWidth);
			if (Border.Style == BorderStyle2.dashed)
			{
				strokePen.PaintColor = Border.DashPattern;
			}
			paintBBoxContext.DrawRectangle(strokePen, rect);
			// Inset adds two mid-grey (128) lines inside the stroked rectangle, on top of the
			// shared bevel fill below.
			if (Border.Style == BorderStyle2.inset)
			{
				PaintBase2 strokePen2 = new ColoredPaint((ColorSpace)new RgbColor(128, 128, 128))
				{
					LineWidth = Border.Width
				};
				paintBBoxContext.DrawLine(strokePen2, strokePen2.LineWidth, 1.5f * strokePen2.LineWidth, Width - strokePen2.LineWidth, 1.5f * strokePen2.LineWidth);
				paintBBoxContext.DrawLine(strokePen2, 1.5f * strokePen2.LineWidth, 1.5f * strokePen2.LineWidth, 1.5f * strokePen2.LineWidth, GetBoxHeight() - strokePen2.LineWidth);
			}
			// Both inset and beveled fill a light-grey (192) path that runs between one and two
			// stroke widths from the edges.
			if (Border.Style == BorderStyle2.inset || Border.Style == BorderStyle2.beveled)
			{
				float lineWidth = Border.Width;
				PathBuilder path = new PathBuilder();
				path.MoveTo(lineWidth, GetBoxHeight() - lineWidth);
				path.LineTo(2f * lineWidth, GetBoxHeight() - 2f * lineWidth);
				path.LineTo(Width - 2f * lineWidth, GetBoxHeight() - 2f * lineWidth);
				path.LineTo(GetBoxWidth() - 2f * lineWidth, 2f * lineWidth);
				path.LineTo(GetBoxWidth() - lineWidth, lineWidth);
				path.LineTo(GetBoxWidth() - lineWidth, GetBoxHeight() - lineWidth);
				path.ClosePath();
				PaintBase brush = new TintedColor((ColorSpace)new RgbColor(192, 192, 192));
				paintBBoxContext.FillPath(brush, path);
			}
		}

		/// <summary>
		/// Does nothing until a document can supply a font resource name; builds an ASCII string of
		/// font name, invariant-formatted size and colour, plus a suffix chosen by the colour's
		/// component count.
		/// </summary>
		private void UpdateDefaultAppearance()
		{
			if (Document == null)
			{
				return;
			}
			if (textFont != null && textColor != null)
			{
				string fontName = Document.GetFontResourceName(textFont);
				string contentsText = StringDecryptor.DecryptString("", 58124) + fontName + StringDecryptor.DecryptString("", 58779) + TextHelpers.FormatInvariant(textFont.Size) + StringDecryptor.DecryptString("", 61501) + textColor?.ToString();
				// Colour spaces with a component count other than 1, 3 or 4 get no suffix.
				switch (textColor.Colorspace.N)
				{
				case 1:
					contentsText += StringDecryptor.DecryptString("", 60285);
					break;
				case 3:
					contentsText += StringDecryptor.DecryptString("", 58239);
					break;
				case 4:
					contentsText += StringDecryptor.DecryptString("", 59270);
					break;
				}
				// Encoding.ASCII turns any non-ASCII character, such as in a font name, into '?'.
				Dictionary.AddItem(StringDecryptor.DecryptString("", 60450), new PdfString(Encoding.ASCII.GetBytes(contentsText), false));
			}
		}

		/// <summary>
		/// Bits are 1-based, and subtraction binds tighter than the shift: bit 13 shifts Flags
		/// right by 12 and tests the lowest remaining bit.
		/// </summary>
		private bool IsFlagSet(byte bit)
		{
			return (Flags >> bit - 1) % 2u != 0u;
		}

		/// <summary>
		/// Bit 13 uses mask 1 &lt;&lt; 12 = 4096; clearing XORs that mask with uint.MaxValue to get
		/// its complement and ANDs it in.
		/// </summary>
		private void SetFlag(byte bit, bool state)
		{
			if (state)
			{
				Flags |= 1u << bit - 1;
			}
			else
			{
				Flags &= uint.MaxValue ^ (1u << bit - 1);
			}
		}

		private void DrawText(AppearanceBuilder paintBBoxContext)
		{
			DrawText(paintBBoxContext, Text2);
		}

		/// <summary>
		/// Null or empty contents draw nothing, and no marked-content section is opened for them.
		/// </summary>
		private void DrawText(AppearanceBuilder paintBBoxContext, string contents)
		{
			if (string.IsNullOrEmpty(contents))
			{
				return;
			}
			paintBBoxContext.BeginMarkedContent();
			// Moves the origin up by the box height before any layout runs, so the text helpers
			// start from the top edge of the box.
			paintBBoxContext.Transform(1f, 0f, 0f, 1f, 0f, GetBoxHeight());
			string text = PrepareText(contents);
			// Multiline wins over comb, and comb needs a set MaxLength and no password; everything
			// else uses the single-line layout.
			if (Multiline)
			{
				DrawMultilineText(text, paintBBoxContext);
			}
			else if (MaxLength != -1 && !Password && !Multiline && Comb)
			{
				DrawCombText(text, paintBBoxContext);
			}
			else
			{
				DrawSingleLineText(text, paintBBoxContext);
			}
			paintBBoxContext.EndMarkedContent();
		}

		/// <summary>
		/// Truncates before masking: MaxLength 4 and "secret" give "secr" and then "****".
		/// </summary>
		private string PrepareText(string text)
		{
			if (MaxLength != -1 && text.Length > MaxLength)
			{
				text = text.Substring(0, MaxLength);
			}
			if (Password)
			{
				return new string('*', text.Length);
			}
			return text;
		}

		/// <summary>
		/// Splits the box into MaxLength equal cells and draws MaxLength - 1 separators: width 100
		/// and MaxLength 5 give lines at 20, 40, 60 and 80.
		/// </summary>
		private void DrawCombLines(AppearanceBuilder paintBBoxContext)
		{
			if (BorderColor == null)
			{
				return;
			}
			float cellWidth = GetBoxWidth() / MaxLength;
			PaintBase2 strokePen = new ColoredPaint((ColorSpace)BorderColor);
			if (BorderStyle == BorderStyle2.dashed)
			{
				strokePen.PaintColor = new NonNegativeVector(new float[]
				{
					3f
				});
			}
			float x = 0f;
			for (int i = 1; i < MaxLength; i++)
			{
				x += cellWidth;
				paintBBoxContext.DrawLine(strokePen, x, 0f, x, Height);
			}
		}

		/// <summary>
		/// Each character is drawn centred in its own cell; the cell dividers appear only for
		/// dashed or solid borders.
		/// </summary>
		private void DrawCombText(string text, AppearanceBuilder paintBBoxContext)
		{
			if (BorderStyle == BorderStyle2.dashed || BorderStyle == BorderStyle2.solid)
			{
				DrawCombLines(paintBBoxContext);
			}
			float x = 0f;
			float y = 0f;
			float height = GetBoxHeight();
			float cellWidth = GetBoxWidth() / MaxLength;
			if (Alignment == TextAlignment.right)
			{
				x = (MaxLength - text.Length) * cellWidth;
			}
			else if (Alignment == TextAlignment.center)
			{
				// Integer division happens before the multiply: MaxLength 5 and 2 characters give
				// (5 - 2) / 2 = 1, so x is one cell width, not 1.5.
				x = (MaxLength - text.Length) / 2 * cellWidth;
			}
			Settings AlignText = new Settings
			{
				Direction = HorizontalAlignment.center,
				Fill = VerticalAlignment.center
			};
			PaintBase brush = new TintedColor((ColorSpace)BackgroundColor2);
			Font2 font = Font.Size == 0f ? FitFontToSingleLine(text) : Font;
			// On the first character the font's engine has no glyph for, the font is rebuilt by
			// engine name with the same settings, and checking stops.
			for (int i = 0; i < text.Length; i++)
			{
				if (!font.Engine.HasGlyph(text[i]))
				{
					Font2 newFont = new Font2(font.Engine.Name, font.Size, font.Bold, font.Italic, font.Embedded, font.Subset);
					font = newFont;
					break;
				}
			}
			for (int j = 0; j < text.Length; j++)
			{
				paintBBoxContext.DrawStringInRect(new string(text[j], 1), font, brush, new RectangleF(x, y, cellWidth, height), AlignText);
				x += cellWidth;
			}
		}

		/// <summary>
		/// Used when Font.Size is zero; starts from the inner height divided by 1.42 and shrinks in
		/// 0.5 steps until the text fits (int)Width.
		/// </summary>
		private Font2 FitFontToSingleLine(string text)
		{
			int maxWidth = (int)Width;
			float step = 0.5f;
			float height = Height - BorderWidth * 2;
			Font2 font = new Font2(Font.Engine)
			{
				Size = height / 1.42f,
				Bold = Font.Bold,
				Italic = Font.Italic,
				Embedded = Font.Embedded,
				Subset = Font.Subset
			};
			// The size floor is not exact: Height 20 with BorderWidth 1 starts at about 12.68, and
			// text that never fits stops after 17 steps at about 4.18.
			while (font.MeasureString(text) > maxWidth && font.Size > 4f + step)
			{
				font.Size -= step;
			}
			return font;
		}

		/// <summary>
		/// Starts at 12 and shrinks in 0.1 steps while the wrapped line count exceeds floor(Height
		/// / lineHeight / 1.7); for example Height 60 and line height 14 allow 2 lines.
		/// </summary>
		private Font2 FitFontToMultiline(string text)
		{
			Font2 font = new Font2(Font.Name, 12f, Font.Bold, Font.Italic, Font.Embedded, Font.Subset);
			float step = 0.1f;
			while (CountLines(text, font) > Math.Floor(Height / font.GetLineHeight() / 1.7) && font.Size > 1f + step)
			{
				font.Size -= step;
			}
			return font;
		}

		/// <summary>
		/// Estimates wrapped lines for a width of (int)Width: empty text counts as one line, and
		/// each piece from the regex split is counted on its own.
		/// </summary>
		private int CountLines(string text, Font2 font)
		{
			if (text.Length == 0)
			{
				return 1;
			}
			int count = 0;
			int maxWidth = (int)Width;
			// Pieces are counted recursively, so each empty piece between consecutive separators
			// adds one line.
			string[] lines = Regex.Split(text, StringDecryptor.DecryptString("", 62643));
			if (lines.Length > 1)
			{
				for (int i = 0; i < lines.Length; i++)
				{
					count += CountLines(lines[i], font);
				}
				return count;
			}
			// Greedy word wrap: from each start word it tries all remaining words, drops the last
			// one until the line fits or one word is left, then counts one line.
			string[] words = text.Split(' ');
			if (words.Length > 1)
			{
				int start = 0;
				while (start < words.Length)
				{
					int end = words.Length;
					while (end > 0)
					{
						StringBuilder line = new StringBuilder();
						for (int k = start; k < end; k++)
						{
							line.Append(words[k]);
							if (k < end - 1)
							{
								line.Append(' ');
							}
						}
						// A single word wider than the box still takes its own line, which keeps
						// the loop from stalling.
						if (font.MeasureString(line.ToString()) > maxWidth && end - start > 1)
						{
							end--;
						}
						else
						{
							break;
						}
					}
					start = end;
					count++;
				}
				return count;
			}
			// Text without spaces wraps by character; width is measured before a character is
			// appended, so a line can exceed maxWidth by its last character.
			int index = 0;
			while (index < text.Length)
			{
				StringBuilder line = new StringBuilder();
				while (font.MeasureString(line.ToString()) < maxWidth && index < text.Length)
				{
					line.Append(text[index]);
					index++;
				}
				count++;
			}
			return count;
		}

		/// <summary>
		/// Pads by twice the border width, doubled again for beveled or inset borders: width 1
		/// gives 2, or 4 with a bevel.
		/// </summary>
		private void DrawSingleLineText(string text, AppearanceBuilder paintBBoxContext)
		{
			float margin = Border.Width * 2f;
			if (Border.Style == BorderStyle2.beveled || Border.Style == BorderStyle2.inset)
			{
				margin *= 2f;
			}
			Font2 font = Font.Size == 0f ? FitFontToSingleLine(text) : Font;
			for (int i = 0; i < text.Length; i++)
			{
				if (!font.Engine.HasGlyph(text[i]))
				{
					Font2 font2 = new Font2(font.Engine.Name, font.Size, font.Bold, font.Italic, font.Embedded, font.Subset);
					font = font2;
					break;
				}
			}
			Settings AlignText = new Settings
			{
				Fill = VerticalAlignment.center
			};
			// Top of a line that is centred vertically in the box.
			float y = GetBoxHeight() / 2f - font.GetLineHeight() / 2f;
			if (Alignment == TextAlignment.left)
			{
				AlignText.Direction = HorizontalAlignment.left;
				paintBBoxContext.DrawString(text, font, new TintedColor((ColorSpace)BackgroundColor2), margin, y, AlignText);
				return;
			}
			if (Alignment == TextAlignment.center)
			{
				// Centring needs the text to fit within the box width minus four margins plus one:
				// a 100-wide box with margin 2 allows 93; wider text falls back to left placement.
				if (font.MeasureString(text) <= GetBoxWidth() - 4f * margin + 1f)
				{
					AlignText.Direction = HorizontalAlignment.center;
					paintBBoxContext.DrawStringInRect(text, font, new TintedColor((ColorSpace)BackgroundColor2), new RectangleF(0f, 0f, GetBoxWidth(), GetBoxHeight()), AlignText);
				}
				else
				{
					AlignText.Direction = HorizontalAlignment.left;
					paintBBoxContext.DrawString(text, font, new TintedColor((ColorSpace)BackgroundColor2), margin, y, AlignText);
				}
				return;
			}
			// Alignment values other than left, center and right draw nothing.
			if (Alignment != TextAlignment.right)
			{
				return;
			}
			if (font.MeasureString(text) <= GetBoxWidth() - 4f * margin + 1f)
			{
				AlignText.Direction = HorizontalAlignment.right;
				paintBBoxContext.DrawStringInRect(text, font, new TintedColor((ColorSpace)BackgroundColor2), new RectangleF(margin, 0f, GetBoxWidth() - 2f * margin, GetBoxHeight()), AlignText);
				return;
			}
			AlignText.Direction = HorizontalAlignment.left;
			paintBBoxContext.DrawString(text, font, new TintedColor((ColorSpace)BackgroundColor2), margin, y, AlignText);
		}

		/// <summary>
		/// Lays the text out from the top of a box inset by the margin on all four sides; Alignment
		/// values other than the three checked leave Settings' default direction.
		/// </summary>
		private void DrawMultilineText(string text, AppearanceBuilder paintBBoxContext)
		{
			float margin = Border.Width * 2f;
			if (Border.Style == BorderStyle2.beveled || Border.Style == BorderStyle2.inset)
			{
				margin *= 2f;
			}
			Font2 font = Font.Size == 0f ? FitFontToMultiline(text) : Font;
			for (int i = 0; i < text.Length; i++)
			{
				if (!font.Engine.HasGlyph(text[i]))
				{
					Font2 font2 = new Font2(font.Engine.Name, font.Size, font.Bold, font.Italic, font.Embedded, font.Subset);
					font = font2;
					break;
				}
			}
			Settings AlignText = new Settings
			{
				Fill = VerticalAlignment.top
			};
			if (Alignment == TextAlignment.center)
			{
				AlignText.Direction = HorizontalAlignment.center;
			}
			else if (Alignment == TextAlignment.left)
			{
				AlignText.Direction = HorizontalAlignment.left;
			}
			else if (Alignment == TextAlignment.right)
			{
				AlignText.Direction = HorizontalAlignment.right;
			}
			paintBBoxContext.DrawStringInRect(text, font, new TintedColor((ColorSpace)BackgroundColor2), new RectangleF(margin, margin, GetBoxWidth() - 2f * margin, GetBoxHeight() - 2f * margin), AlignText);
		}

		/// <summary>
		/// Without a document, textFont and textColor stay as they are, which after the dictionary
		/// constructor means null.
		/// </summary>
		private void LoadDefaultAppearance()
		{
			if (Document == null)
			{
				return;
			}
			byte[] array = null;
			// The field's own appearance string wins, then the nearest one found along the link
			// chain, then the document-wide default.
			PdfString fieldAppearance = Dictionary[StringDecryptor.DecryptString("", 61935)] as PdfString;
			if (fieldAppearance == null && Dictionary[StringDecryptor.DecryptString("", 60698)] != null)
			{
				PdfDictionary kidDictionary = Dictionary[StringDecryptor.DecryptString("", 60698)] as PdfDictionary;
				while (kidDictionary[StringDecryptor.DecryptString("", 61935)] == null && kidDictionary[StringDecryptor.DecryptString("", 60698)] != null)
				{
					kidDictionary = (kidDictionary[StringDecryptor.DecryptString("", 60698)] as PdfDictionary);
				}
				fieldAppearance = (kidDictionary[StringDecryptor.DecryptString("", 61935)] as PdfString);
			}
			if (fieldAppearance != null)
			{
				array = fieldAppearance.GetBytes();
			}
			else
			{
				PdfString defaultAppearance = Document.GetDefaultAppearance();
				if (defaultAppearance != null)
				{
					array = defaultAppearance.GetBytes();
				}
			}
			// With no appearance string anywhere, falls back to black 12-point Helvetica.
			if (array == null)
			{
				textColor = new RgbColor(0, 0, 0);
				textFont = new Font2(StandardFonts.Helvetica, 12f);
				textFont.Changed += new FontChangedHandler(FontChanged);
				return;
			}
			// The whole string is parsed into operations first, because ParseFont scans them from
			// the end.
			ContentParser parser = new ContentParser(new MemoryStream(array));
			List<ContentOperation> list = new List<ContentOperation>();
			ContentOperation operation;
			while ((operation = parser.ReadNext()) != null)
			{
				list.Add(operation);
			}
			ParseFont(list);
			ParseColor(list);
		}

		/// <summary>
		/// Scans from the last operation back, so the final font operation wins; an unknown font
		/// resource becomes Helvetica but keeps the parsed size.
		/// </summary>
		private void ParseFont(List<ContentOperation> appearanceContent)
		{
			for (int num = appearanceContent.Count - 1; num >= 0; num--)
			{
				if (appearanceContent[num] is FontOperation)
				{
					PdfDictionary fontDictionary = Document.GetFontDictionary(((FontOperation)appearanceContent[num]).FontName);
					float size = ((FontOperation)appearanceContent[num]).FontSize;
					if (fontDictionary != null)
					{
						textFont = new Font2(FontEngine.Create(fontDictionary));
					}
					else
					{
						textFont = new Font2(StandardFonts.Helvetica, 12f);
					}
					textFont.Size = size;
					break;
				}
			}
			// With no font operation and no earlier font, 12-point Helvetica is used so that
			// drawing always has a font.
			if (textFont == null)
			{
				textFont = new Font2(StandardFonts.Helvetica, 12f);
			}
			textFont.Changed += new FontChangedHandler(FontChanged);
		}

		/// <summary>
		/// For 90 and 270 degree rotation, width and height are swapped so drawing happens in the
		/// rotated box.
		/// </summary>
		private float GetBoxHeight()
		{
			if (Rotation == ShapeType.rotate90 || Rotation == ShapeType.rotate270)
			{
				return Width;
			}
			return Height;
		}

		private float GetBoxWidth()
		{
			if (Rotation == ShapeType.rotate90 || Rotation == ShapeType.rotate270)
			{
				return Height;
			}
			return Width;
		}

		/// <summary>
		/// Returns six matrix components: 180 degrees negates both axes without translation, 90 and
		/// 270 swap the axes and shift by Width, and every other value gives the identity.
		/// </summary>
		private float[] GetRotationMatrix()
		{
			if (Rotation == ShapeType.rotate180)
			{
				return new float[]
				{
					-1f,
					0f,
					0f,
					-1f,
					0f,
					0f
				};
			}
			if (Rotation == ShapeType.rotate90)
			{
				return new float[]
				{
					0f,
					1f,
					-1f,
					0f,
					Width,
					0f
				};
			}
			if (Rotation == ShapeType.rotate270)
			{
				return new float[]
				{
					0f,
					-1f,
					1f,
					0f,
					Width,
					0f
				};
			}
			return new float[]
			{
				1f,
				0f,
				0f,
				1f,
				0f,
				0f
			};
		}

		/// <summary>
		/// Redraws before rewriting the default appearance string, so a font change updates the
		/// stream and the stored font name and size.
		/// </summary>
		private void FontChanged(object sender)
		{
			RefreshAppearance();
			UpdateDefaultAppearance();
		}
	}
}
