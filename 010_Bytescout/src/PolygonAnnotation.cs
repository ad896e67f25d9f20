/*
 * Polygon annotation with the same placement logic as the polyline one, plus a lazily loaded
 * DocumentState stored under its own dictionary entry. Changes to the vertices, the appearance or
 * that state all end in ResetCache, which removes one fixed entry.
 */
using System;
using System.Drawing;

internal class PolygonAnnotation : MarkupAnnotation {
	private DocumentState polygon;
	public override Bytescout.PDF.AnnotationType Type {
		get {
			return Bytescout.PDF.AnnotationType.Polygon;
		}
	}
	public DocumentState Polygon {
		get {
			if (polygon == null) {
				LoadPolygon();
			}
			return polygon;
		}
	}
	public PolygonAnnotation(Polyline points) : base(points, (PdfDocument2)null) => dictionary.Set(StringDecryptor.DecryptString("", 57724), new PdfName(StringDecryptor.DecryptString("", 58237)));
	internal PolygonAnnotation(PdfDictionary dictionary, PdfDocument2 document) : base(dictionary, document) {
	}
	internal override Annotation Rebuild(PdfDocument2 document, PdfPage page) {
		// An annotation not yet on a page is moved in place: its points are saved, the document
		// and page are set, and the points are re-added under the new Frame.
		if (linkedPage == null) {
			PointF[] points = Vertices.ToArray();
			SetPage(document);
			SetPage(page, true);
			Vertices.ClearPoints();
			Vertices.Frame = page;
			Vertices.AddPoints(points);
			return this;
		}
		// Otherwise a new PolygonAnnotation is built from a cloned dictionary, with the common and
		// markup entries copied and the rectangle laid out for the target page.
		var dictionary = DictionaryCloner.Clone(this.dictionary);
		AnnotationCopier.CopyCommonEntries(this.dictionary, dictionary);
		MarkupAnnotation.CopyMarkupEntries(this.dictionary, dictionary, linkedPage, page);
		var copy = new PolygonAnnotation(dictionary, document);
		copy.SetPage(linkedPage, false);
		copy.SetPage(page, true);
		return copy;
	}
	internal override void SetPage(PdfDocument2 document) {
		asoq = document;
	}
	internal override void ResetCache() {
		dictionary.Remove(StringDecryptor.DecryptString("", 59610));
	}
	private void LoadPolygon() {
		// When the entry is missing, a new DocumentState is created and its store written into the
		// dictionary before the handler is attached.
		var dictionary = this.dictionary[StringDecryptor.DecryptString("", 62684)] as PdfDictionary;
		if (dictionary == null) {
			polygon = new DocumentState();
			this.dictionary.Set(StringDecryptor.DecryptString("", 62684), polygon.GetStore());
		} else {
			polygon = new DocumentState(dictionary);
		}
		polygon.Changed += new ActionChangedHandler(OnPolygonChanged);
	}
	private void OnPolygonChanged(object sender) {
		ResetCache();
	}
}
