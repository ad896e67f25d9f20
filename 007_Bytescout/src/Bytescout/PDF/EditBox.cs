using System.Runtime.InteropServices;

namespace Bytescout.PDF
{
	/// <summary>
	/// A text field: one or more lines of text that the user can edit.
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class EditBox : Field
	{
		private Font font;

		private DeviceColor fontColor;

		public override AnnotationType Type => AnnotationType.EditBox;

		public EditBox(float left, float top, float width, float height, string name)
			: base(left, top, width, height, name, null)
		{
			dictionary.Set("FT", new PdfName2("Tx"));
			font = new Font(StandardFonts.Helvetica, 12f);
			fontColor = new ColorRGB(0, 0, 0);
			BorderColor = new ColorRGB(0, 0, 0);
		}

		public EditBox(System.Drawing.RectangleF boundingBox, string name)
			: this(boundingBox.Left, boundingBox.Top, boundingBox.Width, boundingBox.Height, name)
		{
		}

		internal EditBox(PdfDictionary2 dictionary, IDocumentAccessor document) : base(dictionary, document)
		{
			font = new Font(StandardFonts.Helvetica, 12f);
			fontColor = new ColorRGB(0, 0, 0);
		}

		/// <summary>
		/// Gets or sets the text of the field.
		/// </summary>
		public string Text
		{
			get
			{
				PdfString value = dictionary["V"] as PdfString;
				return value == null ? "" : value.GetText();
			}
			set
			{
				dictionary.Set("V", new PdfString(value ?? ""));
				RefreshAppearance();
			}
		}

		public Font Font
		{
			get { return font; }
			set
			{
				if (value == null)
					throw new System.NullReferenceException();
				font = value;
				RefreshAppearance();
			}
		}

		public DeviceColor FontColor
		{
			get { return fontColor; }
			set { fontColor = value; RefreshAppearance(); }
		}

		/// <summary>
		/// Gets or sets the maximum length of the text (0: no limit).
		/// </summary>
		public int MaxLength
		{
			get
			{
				PdfNumber length = dictionary["MaxLen"] as PdfNumber;
				return length == null ? 0 : (int)length.GetValue();
			}
			set
			{
				if (value <= 0)
					dictionary.Remove("MaxLen");
				else
					dictionary.Set("MaxLen", new PdfNumber(value));
			}
		}

		public bool Multiline
		{
			get { return (FieldFlags & (1u << 12)) != 0; }
			set { FieldFlags = value ? FieldFlags | (1u << 12) : FieldFlags & ~(1u << 12); RefreshAppearance(); }
		}

		public bool Password
		{
			get { return (FieldFlags & (1u << 13)) != 0; }
			set { FieldFlags = value ? FieldFlags | (1u << 13) : FieldFlags & ~(1u << 13); RefreshAppearance(); }
		}

		internal override Annotation CloneForPage(IDocumentAccessor document, Page page)
		{
			if (linkedPage == null)
			{
				SetDocument(document);
				SetPage(page, true);
				return this;
			}
			PdfDictionary2 copy = DictionaryCloner.Clone(dictionary);
			Field.CopyFieldEntries(dictionary, copy);
			EditBox editBox = new EditBox(copy, document);
			editBox.font = font;
			editBox.fontColor = fontColor;
			editBox.SetPage(linkedPage, false);
			editBox.SetPage(page, true);
			Field.CopyFieldActions(this, editBox);
			return editBox;
		}

		internal override void SetDocument(IDocumentAccessor document)
		{
			pageTree = document;
			if (document != null && font != null)
			{
				string fontName = document.RegisterFont(font);
				string color = fontColor == null ? "" : " " + fontColor.ToString() + (fontColor.Colorspace.N == 1 ? " g" : fontColor.Colorspace.N == 4 ? " k" : " rg");
				dictionary.Set("DA", new PdfString("/" + fontName + " " + TextHelper.FormatDecimal(font.Size) + " Tf" + color));
			}
		}

		internal override void RefreshAppearance()
		{
			if (Width <= 0f || Height <= 0f)
				return;
			GraphicsTemplate template = new GraphicsTemplate(Width, Height, new float[] { 1, 0, 0, 1, 0, 0 });
			DrawBackground(template);
			DrawBorder(template);
			string text = Text;
			if (Password)
				text = new string('*', text.Length);
			if (font != null && text.Length != 0)
			{
				StringFormat format = new StringFormat();
				if (!Multiline)
					format.VerticalAlign = VerticalAlign.Center;
				float padding = BorderWidth * 2;
				template.DrawString(text, font, new SolidBrush(fontColor ?? new ColorRGB(0, 0, 0)), new System.Drawing.RectangleF(padding, 0f, Width - 2 * padding, Height), format);
			}
			PdfDictionary2 appearance = new PdfDictionary2();
			appearance.Set("N", template.GetContent());
			dictionary.Set("AP", appearance);
		}
	}
}
