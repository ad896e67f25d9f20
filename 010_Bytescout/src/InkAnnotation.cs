/*
 * Models an ink annotation whose strokes are kept as a PolylineCollection bound to a coordinate
 * array in the annotation dictionary. Strokes and Border are built lazily from dictionary entries,
 * and empty entries are inserted when absent. Both report changes by dropping the appearance
 * entry. The public constructor either adopts the caller's collection or copies its points when it
 * already has a frame. CloneWithPage rebinds the strokes to a target page when there is no page
 * yet; otherwise it builds a copy whose stroke paths are laid out from the source page's bounds to
 * the target page's.
 */
using System;
using System.Drawing;
using Bytescout.PDF;

internal class InkAnnotation : AnnotationBase
{
	private FormFieldState border;
	private PolylineCollection strokes;

	public override AnnotationType Type
	{
		get { return AnnotationType.Ink; }
	}

	/// <summary>
	/// The collection is created with linkedPage as it is at first access, so reading Strokes
	/// before a page is set binds it with no page; CloneWithPage then sets the frame explicitly.
	/// </summary>
	public PolylineCollection Strokes
	{
		get
		{
			if (this.strokes == null)
			{
				var coordinates = this.dictionary[StringDecryptor.DecryptString("", 59909)] as PdfArray;
				if (coordinates == null)
				{
					coordinates = new PdfArray();
					this.dictionary.Set(StringDecryptor.DecryptString("", 59909), coordinates);
				}

				this.strokes = new PolylineCollection(coordinates, this.linkedPage);
				this.strokes.Changed += this.OnStrokesChanged;
			}

			return this.strokes;
		}
	}

	public FormFieldState Border
	{
		get
		{
			if (this.border == null)
				this.LoadBorder();

			return this.border;
		}
	}

	/// <summary>
	/// Null throws ArgumentNullException. A collection that already has a frame is not adopted;
	/// each polyline's points are copied into a fresh collection. Otherwise the caller's own
	/// collection is kept, so the caller's later edits raise Changed on this annotation.
	/// </summary>
	public InkAnnotation(PolylineCollection strokes)
		: base(null)
	{
		if (strokes == null)
			throw new ArgumentNullException();
		if (strokes.Frame != null)
		{
			this.strokes = new PolylineCollection();
			for (var i = 0; i < strokes.Count; i++)
				this.strokes.AddPolyline(new Polyline(strokes[i].ToArray()));
		}
		else
			this.strokes = strokes;
		this.strokes.Changed += this.OnStrokesChanged;
		this.dictionary.Set(StringDecryptor.DecryptString("", 58171), new PdfName(StringDecryptor.DecryptString("", 62069)));
		this.dictionary.Set(StringDecryptor.DecryptString("", 62523), this.strokes.Coordinates);
		this.border = new FormFieldState();
		this.dictionary.Set(StringDecryptor.DecryptString("", 61581), this.border.GetStore());
		this.StrokeColor = new RgbColor(0, 0, 0);
	}

	internal InkAnnotation(PdfDictionary dictionary, PdfDocument2 document)
		: base(dictionary, document)
	{
	}

	internal override Annotation CloneWithPage(PdfDocument2 document, PdfPage page)
	{
		// Strokes is read before the page is set, so the existing collection is reused. Each
		// polyline is then emptied, given the page as its frame and refilled. The order clear, set
		// frame, add keeps the points from being re-added until the page frame is assigned.
		if (this.linkedPage == null)
		{
			var currentStrokes = this.Strokes;
			this.SetParent(document);
			this.SetPage(page, true);
			for (var i = 0; i < currentStrokes.Count; i++)
			{
				var points = currentStrokes[i].ToArray();
				currentStrokes[i].ClearPoints();
				currentStrokes[i].Frame = page;
				currentStrokes[i].AddPoints(points);
			}

			currentStrokes.Frame = page;
			return this;
		}

		var dictionary = DictionaryCloner.Clone(this.dictionary);
		AnnotationCopier.CopyCommonEntries(this.dictionary, dictionary);
		var borderDictionary = this.dictionary[StringDecryptor.DecryptString("", 60157)] as PdfDictionary;
		if (borderDictionary != null)
			dictionary.Set(StringDecryptor.DecryptString("", 60157), FormFieldState.CopyEntries(borderDictionary));
		// Each path in the list is laid out from the source page's bounds to the target page's
		// bounds. Elements that are not arrays are left out of the copied list.
		var inkList = this.dictionary[StringDecryptor.DecryptString("", 61948)] as PdfArray;
		if (inkList != null)
		{
			var copiedList = new PdfArray();
			for (var i = 0; i < inkList.atya; i++)
			{
				var path = inkList[i] as PdfArray;
				if (path != null)
					copiedList.Add(AnnotationSerializer.LayoutPoints(path, this.linkedPage == null ? RectangleF.Empty : this.linkedPage.Bounds, page.Bounds, this.linkedPage == null));
			}

			dictionary.Set(StringDecryptor.DecryptString("", 61948), copiedList);
		}

		var copy = new InkAnnotation(dictionary, document);
		copy.SetPage(this.linkedPage, false);
		copy.SetPage(page, true);
		return copy;
	}

	internal override void SetParent(PdfDocument2 document)
	{
		this.asoq = document;
	}

	internal override void RemoveAppearance()
	{
		this.dictionary.Remove(StringDecryptor.DecryptString("", 60417));
	}

	/// <summary>
	/// Wraps an existing entry, or creates and stores an empty one. It then wires Modified so that
	/// a border change drops the appearance entry.
	/// </summary>
	private void LoadBorder()
	{
		var dictionary = this.dictionary[StringDecryptor.DecryptString("", 63704)] as PdfDictionary;
		if (dictionary != null)
			this.border = new FormFieldState(dictionary);
		else
		{
			this.border = new FormFieldState();
			this.dictionary.Set(StringDecryptor.DecryptString("", 63704), this.border.GetStore());
		}

		this.border.Modified += this.OnBorderChanged;
	}

	private void OnBorderChanged(object sender)
	{
		this.RemoveAppearance();
	}

	private void OnStrokesChanged(object sender)
	{
		this.RemoveAppearance();
	}
}
