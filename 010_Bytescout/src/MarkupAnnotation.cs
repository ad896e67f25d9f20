/*
 * Adds vertex lists, fill color and appearance state to annotations drawn from a series of points.
 * Vertices and Appearance are created lazily: each looks for its dictionary entry and wraps it if
 * present, or creates and stores a new one, then subscribes to its change event. Both handlers
 * call ResetCache, so editing the points or the appearance clears whatever the subclass derives
 * from them. The static CopyMarkupEntries carries these entries into another dictionary when an
 * annotation is rebuilt for a different page.
 */
using System;
using System.Drawing;

internal abstract class MarkupAnnotation : AnnotationBase {
	private Polyline vertices;
	private FormFieldState appearance;
	public FormFieldState Appearance {
		get {
			if (appearance == null) {
				LoadAppearance();
			}
			return appearance;
		}
	}
	public Polyline Vertices {
		get {
			if (vertices == null) {
				// When the entry is missing, an empty array is stored first, so the Polyline wraps
				// an array that already sits in the dictionary.
				var array = dictionary[StringDecryptor.DecryptString("", 62149)] as PdfArray;
				if (array == null) {
					array = new PdfArray();
					dictionary.Set(StringDecryptor.DecryptString("", 62149), array);
				}
				vertices = new Polyline(array, linkedPage);
				vertices.Changed += new PointsChangedHandler(OnVerticesChanged);
			}
			return vertices;
		}
	}
	public Brush2 FillColor {
		get {
			if (dictionary[StringDecryptor.DecryptString("", 60199)] == null) {
				return null;
			}
			return PdfEnumMapper.ArrayToPdfColor(dictionary[StringDecryptor.DecryptString("", 60199)] as PdfArray);
		}
		set {
			if (value == null) {
				dictionary.Remove(StringDecryptor.DecryptString("", 63165));
			} else {
				dictionary.Set(StringDecryptor.DecryptString("", 63165), PdfEnumMapper.PdfColorToArray(value));
			}
			ResetCache();
		}
	}
	/// <summary>
	/// Passes null as the document to the base, and a null point list throws ArgumentNullException.
	/// </summary>
	internal MarkupAnnotation(Polyline points, PdfDocument2 document) : base((PdfDocument2)null) {
		if (points == null) {
			throw new ArgumentNullException(StringDecryptor.DecryptString("", 61496));
		}
		// A polyline already bound to a Frame is copied point by point into a fresh one. An
		// unbound polyline is used as given, so the caller's later edits to it also fire
		// ResetCache.
		if (points.Frame != null) {
			vertices = new Polyline();
			vertices.AddPoints(points.ToArray());
		} else {
			vertices = points;
		}
		vertices.Changed += new PointsChangedHandler(OnVerticesChanged);
		dictionary.Set(StringDecryptor.DecryptString("", 62274), vertices.Coordinates);
		// New markup annotations start with a black stroke.
		base.StrokeColor = new RgbColor(0, 0, 0);
	}
	internal MarkupAnnotation(PdfDictionary dictionary, PdfDocument2 document) : base(dictionary, document) {
	}
	internal static void CopyMarkupEntries(PdfDictionary source, PdfDictionary target, PdfPage sourcePage, PdfPage targetPage) {
		string[] keys = new string[] {
			StringDecryptor.DecryptString("", 57706),
			StringDecryptor.DecryptString("", 63299),
			StringDecryptor.DecryptString("", 57840),
			StringDecryptor.DecryptString("", 58061)
		};
		for (int i = 0; i < keys.Length; i++) {
			PdfObject value = source[keys[i]];
			if (value != null) {
				target.Set(keys[i], value.Clone());
			}
		}
		// Appearance entries are rebuilt through FormFieldState.CopyEntries rather than cloned.
		var appearanceEntries = source[StringDecryptor.DecryptString("", 58844)] as PdfDictionary;
		if (appearanceEntries != null) {
			target.Set(StringDecryptor.DecryptString("", 58844), FormFieldState.CopyEntries(appearanceEntries));
		}
		var rectangle = source[StringDecryptor.DecryptString("", 62641)] as PdfArray;
		if (rectangle != null) {
			// With no source page, empty default bounds are passed and the last flag is true.
			// targetPage is dereferenced in every case, so it must not be null.
			RectangleF sourceBounds = sourcePage != null ? sourcePage.Bounds : default(RectangleF);
			target.Set(StringDecryptor.DecryptString("", 62641), AnnotationSerializer.LayoutPoints(rectangle, sourceBounds, targetPage.Bounds, sourcePage == null));
		}
		var items = source[StringDecryptor.DecryptString("", 62954)] as PdfDictionary;
		if (items != null) {
			target.Set(StringDecryptor.DecryptString("", 62954), ItemCollectionReader.ExtractItems(items));
		}
	}
	private void LoadAppearance() {
		var dictionary = this.dictionary[StringDecryptor.DecryptString("", 62008)] as PdfDictionary;
		if (dictionary == null) {
			appearance = new FormFieldState();
			this.dictionary.Set(StringDecryptor.DecryptString("", 62008), appearance.GetStore());
		} else {
			appearance = new FormFieldState(dictionary);
		}
		// Subscribing here means every appearance change, whether to a loaded or a newly created
		// state, clears the cache.
		appearance.Modified += new BorderChangedHandler(OnAppearanceModified);
	}
	private void OnAppearanceModified(object sender) {
		ResetCache();
	}
	private void OnVerticesChanged(object sender) {
		ResetCache();
	}
}
