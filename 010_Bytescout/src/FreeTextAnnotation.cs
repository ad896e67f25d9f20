/*
 * Models a free text annotation whose text style is kept twice. Font2 and Brush2 objects live in
 * fields, and a default-appearance string in the dictionary is rebuilt from them by
 * UpdateDefaultAppearance. That string can only be built once a document is attached, because the
 * font's resource name comes from the document, so SetParent rebuilds it. When the annotation is
 * loaded from an existing dictionary, LoadDefaultAppearance parses that string, or the document's,
 * back into font and color. Border and Action are created lazily, and changes to font, color,
 * size, bounds, border or action end in RemoveAppearance.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using Bytescout.PDF;

internal partial class FreeTextAnnotation : AnnotationBase
{
	/// <summary>
	/// Every assignment of this field in the class also subscribes OnFontChanged to the new font's
	/// Changed event.
	/// </summary>
	private Font2 font;
	private Brush2 textColor;
	private FormFieldState border;
	private DocumentState action;

	public override AnnotationType Type
	{
		get { return AnnotationType.FreeText; }
	}

	public float X
	{
		get { return this.left; }
		set { this.left = value; }
	}

	public float Y
	{
		get { return this.top; }
		set { this.top = value; }
	}

	public float Width
	{
		get { return this.width; }

		set
		{
			this.width = value;
			this.RemoveAppearance();
		}
	}

	public float Height
	{
		get { return this.height; }

		set
		{
			this.height = value;
			this.RemoveAppearance();
		}
	}

	public Font2 TextFont
	{
		get { return this.font; }

		// A null value throws NullReferenceException. The handler is detached from the old font
		// first, so edits to a font no longer in use do not touch this annotation. The new font is
		// then written into the default-appearance string, has SelectFont called with the current
		// Contents, and is subscribed.
		set
		{
			if (value == null)
				throw new NullReferenceException();
			if (this.font != null)
				this.font.Changed -= this.OnFontChanged;
			this.font = value;
			this.UpdateDefaultAppearance();
			this.font.Engine.SelectFont(this.Contents);
			this.font.Changed += this.OnFontChanged;
			this.RemoveAppearance();
		}
	}

	public Brush2 TextColor
	{
		get { return this.textColor; }

		// Null throws. The new color is written into the default-appearance string at once; unlike
		// the font, it gets no change subscription.
		set
		{
			if (value == null)
				throw new NullReferenceException();
			this.textColor = value;
			this.UpdateDefaultAppearance();
			this.RemoveAppearance();
		}
	}

	public TextAlignment Justification
	{
		// A missing or non-number entry means left alignment.
		get
		{
			var number = this.dictionary[StringDecryptor.DecryptString("", 63116)] as PdfNumber;
			return number == null ? TextAlignment.Left : PdfEnumMapper.NumberToScaleMode(number);
		}

		set
		{
			this.dictionary.Set(StringDecryptor.DecryptString("", 61165), new PdfNumber((int) value));
			this.RemoveAppearance();
		}
	}

	public FormFieldState Border
	{
		// On first access, when the dictionary has no such entry, a new empty one is created and
		// inserted. Merely reading Border therefore adds the entry to the annotation. Later
		// Modified events drop the appearance entry.
		get
		{
			if (this.border == null)
			{
				var dictionary = this.dictionary[StringDecryptor.DecryptString("", 61934)] as PdfDictionary;
				if (dictionary == null)
				{
					this.border = new FormFieldState();
					this.dictionary.Set(StringDecryptor.DecryptString("", 61934), this.border.GetStore());
				}
				else
					this.border = new FormFieldState(dictionary);
				this.border.Modified += this.OnBorderChanged;
			}

			return this.border;
		}
	}

	public DocumentState Action
	{
		// Follows the same lazy pattern as Border, with Changed rather than Modified wired to drop
		// the appearance entry.
		get
		{
			if (this.action == null)
			{
				var dictionary = this.dictionary[StringDecryptor.DecryptString("", 63711)] as PdfDictionary;
				if (dictionary == null)
				{
					this.action = new DocumentState();
					this.dictionary.Set(StringDecryptor.DecryptString("", 63711), this.action.GetStore());
				}
				else
					this.action = new DocumentState(dictionary);
				this.action.Changed += this.OnActionChanged;
			}

			return this.action;
		}
	}

	/// <summary>
	/// Uses the same inset encoding as the caret annotation: four numbers read as left, top, right
	/// and bottom insets. The full (0, 0, Width, Height) rectangle is returned when the array is
	/// missing or malformed.
	/// </summary>
	[ComVisible(false)]
	public RectangleF Bounds
	{
		get
		{
			var margins = this.dictionary[StringDecryptor.DecryptString("", 61810)] as PdfArray;
			if (margins != null)
			{
				try
				{
					var left = (float) ((PdfNumber) margins[0]).GetValue();
					var top = (float) ((PdfNumber) margins[1]).GetValue();
					var right = (float) ((PdfNumber) margins[2]).GetValue();
					var bottom = (float) ((PdfNumber) margins[3]).GetValue();
					return new RectangleF(left, top, this.Width - right - left, this.Height - bottom - top);
				}
				catch
				{
				}
			}

			return new RectangleF(0, 0, this.Width, this.Height);
		}

		set
		{
			// With Width 200, Height 80 and value (20, 10, 150, 50), the stored insets are 20, 10,
			// 200 - 170 = 30 and 80 - 60 = 20.
			var margins = new PdfArray();
			margins.Add(new PdfNumber(value.Left));
			margins.Add(new PdfNumber(value.Top));
			margins.Add(new PdfNumber(this.Width - (value.Left + value.Width)));
			margins.Add(new PdfNumber(this.Height - value.Bottom));
			this.dictionary.Set(StringDecryptor.DecryptString("", 62021), margins);
			this.RemoveAppearance();
		}
	}

	/// <summary>
	/// New annotations default to 12-point Helvetica and black text. No default-appearance string
	/// is written here, because UpdateDefaultAppearance only writes one once a document is set.
	/// </summary>
	public FreeTextAnnotation(float x, float y, float width, float height)
		: base(x, y, width, height, null)
	{
		this.dictionary.Set(StringDecryptor.DecryptString("", 60010), new PdfName(StringDecryptor.DecryptString("", 57890)));
		this.font = new Font2(StandardFonts.Helvetica, 12);
		this.font.Changed += this.OnFontChanged;
		this.textColor = new RgbColor(0, 0, 0);
	}

	public FreeTextAnnotation(RectangleF bounds)
		: this(bounds.Left, bounds.Top, bounds.Width, bounds.Height)
	{
	}

	internal FreeTextAnnotation(PdfDictionary dictionary, PdfDocument2 document)
		: this(dictionary, document, true)
	{
	}

	/// <summary>
	/// Passing false for parseAppearance skips parsing when the caller sets font and color itself,
	/// as CloneWithPage does.
	/// </summary>
	internal FreeTextAnnotation(PdfDictionary dictionary, PdfDocument2 document, bool parseAppearance)
		: base(dictionary, document)
	{
		if (parseAppearance)
			this.LoadDefaultAppearance();
	}

	internal override Annotation CloneWithPage(PdfDocument2 document, PdfPage page)
	{
		if (this.linkedPage == null)
		{
			this.SetParent(document);
			this.SetPage(page, true);
			return this;
		}

		// Eight entries are cloned onto the copy when present. The array and the border dictionary
		// are then rebuilt rather than cloned. The array's points are laid out from the source
		// page's bounds to the target page's bounds. The border dictionary is replaced by the
		// FormFieldState.CopyEntries output, which overrides the clone made in the loop for the
		// same key.
		var dictionary = DictionaryCloner.Clone(this.dictionary);
		AnnotationCopier.CopyCommonEntries(this.dictionary, dictionary);
		var keys = new[]
		{
			StringDecryptor.DecryptString("", 62052), StringDecryptor.DecryptString("", 61022),
			StringDecryptor.DecryptString("", 57971), StringDecryptor.DecryptString("", 59001),
			StringDecryptor.DecryptString("", 61650), StringDecryptor.DecryptString("", 57797),
			StringDecryptor.DecryptString("", 60393), StringDecryptor.DecryptString("", 59037)
		};
		for (var i = 0; i < keys.Length; i++)
		{
			var entry = this.dictionary[keys[i]];
			if (entry != null)
				dictionary.Set(keys[i], entry.Clone());
		}

		var margins = this.dictionary[StringDecryptor.DecryptString("", 62944)] as PdfArray;
		if (margins != null)
			dictionary.Set(StringDecryptor.DecryptString("", 62944), AnnotationSerializer.LayoutPoints(margins, this.linkedPage == null ? RectangleF.Empty : this.linkedPage.Bounds, page.Bounds, this.linkedPage == null));
		var borderDictionary = this.dictionary[StringDecryptor.DecryptString("", 59037)] as PdfDictionary;
		if (borderDictionary != null)
			dictionary.Set(StringDecryptor.DecryptString("", 59037), FormFieldState.CopyEntries(borderDictionary));
		// Parsing is skipped because the font and color objects are taken over from the source
		// just below.
		var copy = new FreeTextAnnotation(dictionary, document, false);
		copy.SetPage(this.linkedPage, false);
		copy.SetPage(page, true);
		// The copy shares the same Font2 and Brush2 instances and subscribes its own handler, so a
		// later change to that font rebuilds the strings of both annotations.
		copy.font = this.font;
		copy.font.Changed += copy.OnFontChanged;
		copy.textColor = this.textColor;
		copy.UpdateDefaultAppearance();
		return copy;
	}

	internal override void SetParent(PdfDocument2 document)
	{
		// The document must be stored before the rebuild, since UpdateDefaultAppearance does
		// nothing without one.
		this.asoq = document;
		this.UpdateDefaultAppearance();
	}

	internal override void RemoveAppearance()
	{
		this.dictionary.Remove(StringDecryptor.DecryptString("", 63159));
	}

	/// <summary>
	/// Joins fixed pieces with the document's resource name for the font, the font size and the
	/// color's text form. It then appends one of three suffixes chosen by the color space's
	/// component count: 1, 3 or 4. Any other count gets no suffix. The result is stored as an
	/// ASCII-encoded PdfString. Without a document, or with a null font or color, the dictionary is
	/// left unchanged.
	/// </summary>
	private void UpdateDefaultAppearance()
	{
		if (this.asoq != null)
		{
			if (this.font != null && this.textColor != null)
			{
				var fontName = this.asoq.__nf2b35751846aa063daf2fcd1(this.font);
				var appearance = StringDecryptor.DecryptString("", 57822) + fontName + StringDecryptor.DecryptString("", 57747) + TextHelpers.FormatInvariant(this.font.Size) + StringDecryptor.DecryptString("", 63459) + this.textColor;
				switch (this.textColor.Colorspace.N)
				{
					case 1:
						appearance += StringDecryptor.DecryptString("", 59910);
						break;
					case 3:
						appearance += StringDecryptor.DecryptString("", 58409);
						break;
					case 4:
						appearance += StringDecryptor.DecryptString("", 61689);
						break;
				}

				this.dictionary.Set(StringDecryptor.DecryptString("", 59448), new PdfString(Encoding.ASCII.GetBytes(appearance), false));
			}
		}
	}

	/// <summary>
	/// Runs for each change raised by the current font. The string is rebuilt to pick up the new
	/// size or face, and the appearance entry is dropped.
	/// </summary>
	private void OnFontChanged(object sender)
	{
		this.UpdateDefaultAppearance();
		this.RemoveAppearance();
	}

	/// <summary>
	/// Looks for the annotation's own default-appearance string first and falls back to one
	/// provided by the document. If neither exists, font and color get the constructor defaults.
	/// Otherwise the string is tokenized into a list of operations that ParseFont and afvy each
	/// receive. Nothing happens when no document is attached.
	/// </summary>
	private void LoadDefaultAppearance()
	{
		if (this.asoq != null)
		{
			var appearance = this.dictionary[StringDecryptor.DecryptString("", 59498)] as PdfString;
			byte[] data = null;
			if (appearance != null)
				data = appearance.GetBytes();
			else
			{
				var documentAppearance = this.asoq.__n1967ced6db53cd0a084b7262();
				if (documentAppearance != null) data = documentAppearance.GetBytes();
			}

			if (data == null)
			{
				this.textColor = new RgbColor(0, 0, 0);
				this.font = new Font2(StandardFonts.Helvetica, 12);
				this.font.Changed += this.OnFontChanged;
			}
			else
			{
				var parser = new ContentParser(new MemoryStream(data));
				var operations = new List<ContentOperation>();
				ContentOperation operation;
				while ((operation = parser.ahjk()) != null) operations.Add(operation);
				this.ParseFont(operations);
				this.afvy(operations);
			}
		}
	}

	/// <summary>
	/// Scans backwards, so when several font operations appear, the last one wins. For a string
	/// selecting F1 at 10 and then F2 at 14, F2 at 14 is taken. The first character of the operand
	/// is dropped before the document looks up the resource. An unknown resource falls back to
	/// Helvetica but still receives the parsed size.
	/// </summary>
	private void ParseFont(List<ContentOperation> operations)
	{
		for (var i = operations.Count - 1; i >= 0; i--)
		{
			if (operations[i] is FontOperation)
			{
				string resourceName = ((FontOperation) operations[i]).atcu.Substring(1);
				var fontDictionary = this.asoq.__n42825cb2f8ce69d3fd913986(resourceName);
				var size = ((FontOperation) operations[i]).atcv;
				this.font = fontDictionary == null ? new Font2(StandardFonts.Helvetica, 12) : new Font2(FontEngine.Create(fontDictionary));
				this.font.Size = size;
				break;
			}
		}

		// This is reached with no font operation found; a font already in the field is kept. The
		// handler is subscribed once, after the choice is made.
		if (this.font == null)
			this.font = new Font2(StandardFonts.Helvetica, 12);
		this.font.Changed += this.OnFontChanged;
	}

	private void OnBorderChanged(object sender)
	{
		this.RemoveAppearance();
	}

	private void OnActionChanged(object sender)
	{
		this.RemoveAppearance();
	}
}
