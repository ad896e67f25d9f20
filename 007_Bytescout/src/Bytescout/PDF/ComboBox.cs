using System.Runtime.InteropServices;

namespace Bytescout.PDF
{
	/// <summary>
	/// A combo box field: a choice field showing one value, optionally editable.
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class ComboBox : ChoiceField
	{
		public override AnnotationType Type => AnnotationType.ComboBox;

		public ComboBox(float left, float top, float width, float height, string name)
			: base(left, top, width, height, name, null)
		{
			Combo = true;
			BorderColor = new ColorRGB(0, 0, 0);
		}

		public ComboBox(System.Drawing.RectangleF boundingBox, string name)
			: this(boundingBox.Left, boundingBox.Top, boundingBox.Width, boundingBox.Height, name)
		{
		}

		internal ComboBox(PdfDictionary2 dictionary, IDocumentAccessor document) : base(dictionary, document)
		{
		}

		/// <summary>
		/// Gets or sets whether the user may type a value that is not in the list.
		/// </summary>
		public bool Editable
		{
			get { return (FieldFlags & (1u << 18)) != 0; }
			set { FieldFlags = value ? FieldFlags | (1u << 18) : FieldFlags & ~(1u << 18); }
		}

		/// <summary>
		/// Gets or sets the shown value.
		/// </summary>
		public string Text
		{
			get
			{
				PdfString value = dictionary[c_V] as PdfString;
				return value == null ? "" : value.GetText();
			}
			set
			{
				dictionary.Set(c_V, new PdfString(value ?? ""));
				if (Font != null)
					Font.Backend.RegisterText(value ?? "");
				RefreshAppearance();
			}
		}

		/// <summary>
		/// Gets the alternate (export) form of the shown item, or the text when it is not an item.
		/// </summary>
		public string SelectedAltItem
		{
			get
			{
				int index = System.Array.IndexOf(Items.ToArray(), Text);
				return index < 0 ? Text : Items.ToAltArray()[index];
			}
		}

		internal override Annotation CloneForPage(IDocumentAccessor document, Page page)
		{
			if (linkedPage == null)
			{
				SetPage(page, true);
				SetDocument(document);
				return this;
			}
			PdfDictionary2 copy = DictionaryCloner.Clone(dictionary);
			Field.CopyFieldEntries(dictionary, copy);
			ChoiceField.CopyDictionaryEntries(dictionary, copy);
			ComboBox comboBox = new ComboBox(copy, document);
			comboBox.SetPage(linkedPage, false);
			comboBox.SetPage(page, true);
			comboBox.SetFontAndColor(Font, FontColor);
			Field.CopyFieldActions(this, comboBox);
			return comboBox;
		}

		internal override void SetDocument(IDocumentAccessor document)
		{
			pageTree = document;
			if (Font != null && FontColor != null)
				SetFontAndColor(Font, FontColor);
		}

		internal override void RefreshAppearance()
		{
			if (Width <= 0f || Height <= 0f)
				return;
			GraphicsTemplate template = new GraphicsTemplate(Width, Height, new float[] { 1, 0, 0, 1, 0, 0 });
			DrawBackground(template);
			DrawBorder(template);
			if (Font != null && Text.Length != 0)
			{
				StringFormat format = new StringFormat();
				format.VerticalAlign = VerticalAlign.Center;
				float padding = BorderWidth * 2;
				template.DrawString(Text, Font, new SolidBrush(FontColor ?? new ColorRGB(0, 0, 0)), new System.Drawing.RectangleF(padding, 0f, Width - 2 * padding, Height), format);
			}
			PdfDictionary2 appearance = new PdfDictionary2();
			appearance.Set("N", template.GetContent());
			dictionary.Set("AP", appearance);
		}
	}
}
