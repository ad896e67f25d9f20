/*
 * Models a caret annotation as a wrapper over a PDF annotation dictionary. Position and size live
 * in inherited fields, while the border style and an inner rectangle are read from and written to
 * dictionary entries. The Width, Height, Bounds and Border setters call RemoveAppearance after
 * changing state, which drops one dictionary entry; the X and Y setters do not. CloneWithPage
 * reuses this instance for a target page when it has no page yet, and otherwise builds an
 * independent copy from a cloned dictionary.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using Bytescout.PDF;

internal class CaretAnnotation : AnnotationBase
{
	public override AnnotationType Type
	{
		get { return AnnotationType.Caret; }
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

	/// <summary>
	/// Reads a four-number array as left, top, right and bottom insets from the annotation's width
	/// and height. A missing entry, a short array or a non-number element is caught, and the full
	/// rectangle (0, 0, Width, Height) is returned instead.
	/// </summary>
	[ComVisible(false)]
	public RectangleF Bounds
	{
		get
		{
			var margins = this.dictionary[StringDecryptor.DecryptString("", 62029)] as PdfArray;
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

			return new RectangleF(0f, 0f, this.Width, this.Height);
		}

		set
		{
			// The setter stores insets rather than the rectangle itself. With Width 100, Height 50
			// and a value of (10, 5, 60, 30), the array becomes 10, 5, 100 - 70 = 30 and 50 - 35 =
			// 15. The getter's arithmetic on those insets gives width 60 and height 30 again.
			var margins = new PdfArray();
			margins.Add(new PdfNumber(value.Left));
			margins.Add(new PdfNumber(value.Top));
			margins.Add(new PdfNumber(this.Width - (value.Left + value.Width)));
			margins.Add(new PdfNumber(this.Height - value.Bottom));
			this.dictionary.Set(StringDecryptor.DecryptString("", 57775), margins);
			this.RemoveAppearance();
		}
	}

	public BorderStyle Border
	{
		get { return PdfEnumMapper.NameToOnOffState(this.dictionary[StringDecryptor.DecryptString("", 59205)] as PdfName); }
		set
		{
			this.dictionary.Set(StringDecryptor.DecryptString("", 61645), PdfEnumMapper.OnOffStateToName(value));
			this.RemoveAppearance();
		}
	}

	/// <summary>
	/// Writes a fixed name entry into the new dictionary and sets a blue stroke color (RGB 0, 0,
	/// 255).
	/// </summary>
	public CaretAnnotation(float x, float y, float width, float height)
		: base(x, y, width, height, null)
	{
		this.dictionary.Set(StringDecryptor.DecryptString("", 59002), new PdfName(StringDecryptor.DecryptString("", 61360)));
		this.StrokeColor = new RgbColor(0, 0, 255);
	}

	public CaretAnnotation(RectangleF bounds)
		: this(bounds.Left, bounds.Top, bounds.Width, bounds.Height)
	{
	}

	internal CaretAnnotation(PdfDictionary dictionary, PdfDocument2 document)
		: base(dictionary, document)
	{
	}

	/// <summary>
	/// An annotation that has no page yet is not copied. It is bound to the document and the page,
	/// and the same instance is returned.
	/// </summary>
	internal override Annotation CloneWithPage(PdfDocument2 document, PdfPage page)
	{
		if (this.linkedPage == null)
		{
			this.SetParent(document);
			this.SetPage(page, true);
			return this;
		}

		// Otherwise the copy starts from a cloned dictionary. The two listed entries are then
		// replaced with their own Clone results when present, and absent keys are left as the
		// cloner produced them.
		var dictionary = DictionaryCloner.Clone(this.dictionary);
		AnnotationCopier.CopyCommonEntries(this.dictionary, dictionary);
		var keys = new[] {StringDecryptor.DecryptString("", 59943), StringDecryptor.DecryptString("", 61567)};
		for (var i = 0; i < keys.Length; i++)
		{
			var entry = this.dictionary[keys[i]];
			if (entry != null)
				dictionary.Set(keys[i], entry.Clone());
		}

		var copy = new CaretAnnotation(dictionary, document);
		// The copy is first given the source's page with the flag false, then the target page with
		// the flag true, in that order.
		copy.SetPage(this.linkedPage, false);
		copy.SetPage(page, true);
		return copy;
	}

	internal override void SetParent(PdfDocument2 document)
	{
		this.asoq = document;
	}

	/// <summary>
	/// Removing this entry is how the setters in this class react to a change; nothing is rebuilt
	/// here.
	/// </summary>
	internal override void RemoveAppearance()
	{
		this.dictionary.Remove(StringDecryptor.DecryptString("", 57631));
	}
}
