/*
 * Polyline annotation that fixes its type, exposes start and end line endings through a lazily
 * created LineEndings wrapper, and places itself on a page. Rebuild moves an unplaced annotation
 * onto the page directly. When the annotation already belongs to a page, it returns a new copy
 * built from a cloned dictionary instead.
 */
using System;
using System.Drawing;

internal class PolyLineAnnotation : MarkupAnnotation {
	private LineEndings lineEndings;
	public override Bytescout.PDF.AnnotationType Type {
		get {
			return Bytescout.PDF.AnnotationType.PolyLine;
		}
	}
	public Bytescout.PDF.LineEndingStyle StartLineEnding {
		get {
			return LineEndings.StartLineEnding;
		}
		set {
			LineEndings.StartLineEnding = value;
			// The wrapper's setters reset nothing themselves, so the cache is cleared here after
			// the array changes.
			ResetCache();
		}
	}
	public Bytescout.PDF.LineEndingStyle EndLineEnding {
		get {
			return LineEndings.EndLineEnding;
		}
		set {
			LineEndings.EndLineEnding = value;
			ResetCache();
		}
	}
	internal LineEndings LineEndings {
		get {
			if (lineEndings == null) {
				var array = dictionary[StringDecryptor.DecryptString("", 57994)] as PdfArray;
				if (array != null) {
					lineEndings = new LineEndings(array);
				} else {
					// An absent entry gets a None/None wrapper, whose array is then stored in the
					// dictionary.
					lineEndings = new LineEndings();
					dictionary.Set(StringDecryptor.DecryptString("", 57994), lineEndings.Entries);
				}
			}
			return lineEndings;
		}
	}
	public PolyLineAnnotation(Polyline points) : base(points, (PdfDocument2)null) => dictionary.Set(StringDecryptor.DecryptString("", 61697), new PdfName(StringDecryptor.DecryptString("", 60185)));
	internal PolyLineAnnotation(PdfDictionary dictionary, PdfDocument2 document) : base(dictionary, document) {
	}
	internal override Annotation Rebuild(PdfDocument2 document, PdfPage page) {
		if (linkedPage == null) {
			// Points are captured before ClearPoints, because clearing first would lose them. They
			// are re-added after Frame is set, so the same points end up in a polyline framed by
			// the new page.
			PointF[] points = base.Vertices.ToArray();
			SetPage(document);
			SetPage(page, true);
			base.Vertices.ClearPoints();
			base.Vertices.Frame = page;
			base.Vertices.AddPoints(points);
			return this;
		}
		var dictionary = DictionaryCloner.Clone(this.dictionary);
		AnnotationCopier.CopyCommonEntries(this.dictionary, dictionary);
		MarkupAnnotation.CopyMarkupEntries(this.dictionary, dictionary, linkedPage, page);
		var copy = new PolyLineAnnotation(dictionary, document);
		// The copy first takes the old page without the flag, then the target page with it,
		// matching the unplaced path's SetPage(page, true).
		copy.SetPage(linkedPage, false);
		copy.SetPage(page, true);
		return copy;
	}
	internal override void SetPage(PdfDocument2 document) {
		asoq = document;
	}
	internal override void ResetCache() {
		dictionary.Remove(StringDecryptor.DecryptString("", 59360));
	}
}
