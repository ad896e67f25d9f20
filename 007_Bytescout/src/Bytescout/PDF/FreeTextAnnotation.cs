using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace Bytescout.PDF
{
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public partial class FreeTextAnnotation : MarkupAnnotation
	{
		private Font font;

		private DeviceColor fontColor;

		private AnnotationBorderStyle borderStyle;

		private AnnotationBorderEffect borderEffect;

		#region Public Properties

		/// <summary>
		/// Gets the annotation type represented by this object.
		/// </summary>
		public override AnnotationType Type
		{
			get
			{
				return AnnotationType.FreeText;
			}
		}

		/// <summary>
		/// Gets or sets the X coordinate of this annotation's top left corner.
		/// </summary>
		public float Left
		{
			get
			{
				return ((Annotation)this).Left;
			}
			set
			{
				base.Left = value;
			}
		}

		/// <summary>
		/// Gets or sets the Y coordinate of this annotation's top left
		/// corner in the default user space.
		/// </summary>
		public float Top
		{
			get
			{
				return base.Top;
			}
			set
			{
				base.Top = value;
			}
		}

		/// <summary>
		/// Gets or sets the width of the annotation.
		/// </summary>
		public float Width
		{
			get
			{
				return base.Width;
			}
			set
			{
				base.Width = value;
				this.RefreshAppearance();
			}
		}

		/// <summary>
		/// Gets or sets the height of the annotation.
		/// </summary>
		public float Height
		{
			get
			{
				return base.Height;
			}
			set
			{
				base.Height = value;
				this.RefreshAppearance();
			}
		}

		/// <summary>
		/// Gets or sets the annotation's font.
		/// </summary>
		public Font Font
		{
			get
			{
				return font;
			}
			set
			{
				if (value == null)
				{
					throw new NullReferenceException();
				}
				if (font != null)
				{
					font.SizeChanged -= OnFontChanged;
				}
				font = value;
				UpdateAppearanceString();
				font.Backend.RegisterText(Contents);
				font.SizeChanged += OnFontChanged;
				this.RefreshAppearance();
			}
		}

		/// <summary>
		/// Gets or sets the annotation's font color.
		/// </summary>
		public DeviceColor FontColor
		{
			get
			{
				return fontColor;
			}
			set
			{
				if (value == null)
				{
					throw new NullReferenceException();
				}
				fontColor = value;
				UpdateAppearanceString();
				this.RefreshAppearance();
			}
		}

		/// <summary>
		/// Gets or sets the annotation's text align.
		/// </summary>
		public TextAlign TextAlign
		{
			get
			{
				PdfNumber number = dictionary[StringLookup.agku("", 59880)] as PdfNumber;
				if (number == null)
				{
					return TextAlign.Left;
				}
				return PdfEnumMapper.PdfNumberToTextAlign(number);
			}
			set
			{
				dictionary.Set(StringLookup.agku("", 57398), new PdfNumber((int)value));
				this.RefreshAppearance();
			}
		}

		/// <summary>
		/// Gets the border style properties of the annotation.
		/// </summary>                  
		public AnnotationBorderStyle BorderStyle
		{
			get
			{
				if (borderStyle == null)
				{
					if (dictionary[StringLookup.agku("", 61527)] is PdfDictionary2 styleDictionary)
					{
						borderStyle = new AnnotationBorderStyle(styleDictionary);
					}
					else
					{
						borderStyle = new AnnotationBorderStyle();
						dictionary.Set(StringLookup.agku("", 61527), borderStyle.GetStore());
					}
					borderStyle.Changed += OnBorderStyleChanged;
				}
				return borderStyle;
			}
		}

		/// <summary>
		/// Gets the border effect properties of the annotation.
		/// </summary>
		public AnnotationBorderEffect BorderEffect
		{
			get
			{
				if (borderEffect == null)
				{
					if (dictionary[StringLookup.agku("", 59822)] is PdfDictionary2 effectDictionary)
					{
						borderEffect = new AnnotationBorderEffect(effectDictionary);
					}
					else
					{
						borderEffect = new AnnotationBorderEffect();
						dictionary.Set(StringLookup.agku("", 59822), borderEffect.GetStore());
					}
					borderEffect.Changed += OnBorderEffectChanged;
				}
				return borderEffect;
			}
		}

		/// <summary>
		/// Gets or sets the annotation's inner rectangle defining the location of the
		/// text within the annotation rectangle.
		/// </summary>
		[ComVisible(false)]
		public RectangleF InnerRectangle
		{
			get
			{
				PdfArray array = dictionary[StringLookup.agku("", 61717)] as PdfArray;
				if (array != null)
				{
					try
					{
						float left = (float)((PdfNumber)array[0]).GetValue();
						float top = (float)((PdfNumber)array[1]).GetValue();
						float right = (float)((PdfNumber)array[2]).GetValue();
						float bottom = (float)((PdfNumber)array[3]).GetValue();
						return new RectangleF(left, top, Width - right - left, Height - bottom - top);
					}
					catch
					{
					}
				}
				return new RectangleF(0f, 0f, Width, Height);
			}
			set
			{
				PdfArray array = new PdfArray();
				array.Add(new PdfNumber(value.Left));
				array.Add(new PdfNumber(value.Top));
				array.Add(new PdfNumber(Width - (value.Left + value.Width)));
				array.Add(new PdfNumber(Height - value.Bottom));
				dictionary.Set(StringLookup.agku("", 62154), array);
				this.RefreshAppearance();
			}
		}

		#endregion

		#region Initialization

		/// <summary>
		/// Initializes a new instance of the FreeTextAnnotation class that has the
		/// specified bounding rectangle.
		/// </summary>
		/// <param name="left">
		/// The annotation's left coordinate in the default user space.
		/// </param>
		/// <param name="top">
		/// The annotation's top coordinate in the default user space.
		/// </param>
		/// <param name="width">
		/// The width of the annotation in the default user space. 
		/// </param>
		/// <param name="height">
		/// The height of the annotation in the default user space. 
		/// </param>
		public FreeTextAnnotation(float left, float top, float width, float height)
			: base(left, top, width, height, null)
		{
			dictionary.Set(StringLookup.agku("", 62108), new PdfName2(StringLookup.agku("", 58765)));
			font = new Font(StandardFonts.Helvetica, 12f);
			font.SizeChanged += OnFontChanged;
			fontColor = new ColorRGB(0, 0, 0);
		}

		/// <summary>
		/// Initializes a new instance of the FreeTextAnnotation class that has the
		/// specified bounding rectangle.
		/// </summary>
		/// <param name="boundingBox">
		/// The rectangle defining this annotation's bounds in the default user space.
		/// </param>
		public FreeTextAnnotation(RectangleF boundingBox)
			: this(boundingBox.Left, boundingBox.Top, boundingBox.Width, boundingBox.Height)
		{
		}

		internal FreeTextAnnotation(PdfDictionary2 itemDictionary, IDocumentAccessor document)
			: this(itemDictionary, document, true)
		{
		}

		internal FreeTextAnnotation(PdfDictionary2 itemDictionary, IDocumentAccessor document, bool parseAppearance)
			: base(itemDictionary, document)
		{
			if (parseAppearance)
			{
				ParseAppearanceString();
			}
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Creates a new annotation instance for the specified page that is a copy of this annotation.
		/// </summary>
		/// <param name="page">
		/// Page instance where the annotation will be copied to.
		/// </param>
		/// <returns>	
		/// New annotation instance for the specified page that is a copy of this annotation.
		/// </returns>
		internal override Annotation CloneForPage(IDocumentAccessor document, Page page)
		{
			if (linkedPage == null)
			{
				this.SetDocument(document);
				SetPage(page, autoUpdateAnnotationAppearance: true);
				return this;
			}
			PdfDictionary2 copy = DictionaryCloner.Clone(dictionary);
			AnnotationDictionaryWriter.CopyEntries(dictionary, copy);
			string[] array = new string[8]
			{
				StringLookup.agku("", 57938),
				StringLookup.agku("", 62744),
				StringLookup.agku("", 62596),
				StringLookup.agku("", 59766),
				StringLookup.agku("", 63467),
				StringLookup.agku("", 58928),
				StringLookup.agku("", 57535),
				StringLookup.agku("", 58010)
			};
			foreach (string text in array)
			{
				IChainNode node = dictionary[text];
				if (node != null)
				{
					copy.Set(text, node.Clone());
				}
			}
			if (dictionary[StringLookup.agku("", 61453)] is PdfArray points)
			{
				copy.Set(StringLookup.agku("", 61453), PathLayout.LayoutPoints(points, linkedPage?.PageBox ?? default(RectangleF), page.PageBox, linkedPage == null));
			}
			if (dictionary[StringLookup.agku("", 63674)] is PdfDictionary2 styleDictionary)
			{
				copy.Set(StringLookup.agku("", 63674), AnnotationBorderStyle.CloneKeys(styleDictionary));
			}
			FreeTextAnnotation freeTextAnnotation = new FreeTextAnnotation(copy, document, parseAppearance: false);
			freeTextAnnotation.SetPage(linkedPage, autoUpdateAnnotationAppearance: false);
			freeTextAnnotation.SetPage(page, autoUpdateAnnotationAppearance: true);
			freeTextAnnotation.font = font;
			freeTextAnnotation.font.SizeChanged += freeTextAnnotation.OnFontChanged;
			freeTextAnnotation.fontColor = fontColor;
			freeTextAnnotation.UpdateAppearanceString();
			return freeTextAnnotation;
		}

		internal override void SetDocument(IDocumentAccessor document)
		{
			pageTree = document;
			UpdateAppearanceString();
		}

		internal override void RefreshAppearance()
		{
			dictionary.Remove(StringLookup.agku("", 59756));
		}

		#endregion

		#region Non-public methods

		private void UpdateAppearanceString()
		{
			if (pageTree == null)
			{
				return;
			}
			if (font != null && fontColor != null)
			{
				string fontName = pageTree.RegisterFont(font);
				string appearance = StringLookup.agku("", 57922) + fontName + StringLookup.agku("", 61676) + TextHelper.FormatDecimal(font.Size) + StringLookup.agku("", 63678) + fontColor;
				switch (fontColor.Colorspace.N)
				{
				case 1:
					appearance += StringLookup.agku("", 58372);
					break;
				case 3:
					appearance += StringLookup.agku("", 58902);
					break;
				case 4:
					appearance += StringLookup.agku("", 58401);
					break;
				}
				dictionary.Set(StringLookup.agku("", 60901), new PdfString(Encoding.ASCII.GetBytes(appearance), forced: false));
			}
		}

		private void OnFontChanged(object sender)
		{
			UpdateAppearanceString();
			RefreshAppearance();
		}

		private void ParseAppearanceString()
		{
			if (pageTree == null)
			{
				return;
			}
			byte[] array = null;
			if (dictionary[StringLookup.agku("", 63428)] is PdfString appearance)
			{
				array = appearance.GetBytes();
			}
			else
			{
				PdfString formAppearance = pageTree.GetForm();
				if (formAppearance != null)
				{
					array = formAppearance.GetBytes();
				}
			}
			if (array == null)
			{
				fontColor = new ColorRGB(0, 0, 0);
				font = new Font(StandardFonts.Helvetica, 12f);
				font.SizeChanged += OnFontChanged;
				return;
			}
			PdfContentParser parser = new PdfContentParser(new MemoryStream(array));
			System.Collections.Generic.List<IStreamedObject> list = new System.Collections.Generic.List<IStreamedObject>();
			IStreamedObject item;
			while ((item = parser.ReadContent()) != null)
			{
				list.Add(item);
			}
			ParseFont(list);
			ParseColor(list);
		}

		private void ParseFont(System.Collections.Generic.List<IStreamedObject> items)
		{
			for (int i = items.Count - 1; i >= 0; i--)
			{
				if (items[i] is LabelWeightSegment segment)
				{
					PdfDictionary2 fontDictionary = pageTree.FindPage(segment.Label.Substring(1));
					float size = segment.Weight;
					font = ((fontDictionary != null) ? new Font(FontBackend.FromDictionary(fontDictionary)) : new Font(StandardFonts.Helvetica, 12f));
					font.Size = size;
					break;
				}
			}
			if (font == null)
			{
				font = new Font(StandardFonts.Helvetica, 12f);
			}
			font.SizeChanged += OnFontChanged;
		}

		private void OnBorderStyleChanged(object sender)
		{
			RefreshAppearance();
		}

		private void OnBorderEffectChanged(object sender)
		{
			RefreshAppearance();
		}

		#endregion
	}
}
