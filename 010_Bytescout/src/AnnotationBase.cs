/*
 * Exposes an annotation's common dictionary entries as typed properties, converting between PDF
 * strings, numbers and color arrays and the .NET types callers use. Each property reads and writes
 * the inherited dictionary directly. Colors go through PdfEnumMapper and dates through
 * TextHelpers. Several setters call ResetCache after writing; subclasses override it to drop a
 * derived entry, so later changes are not hidden behind stale data. The popup wrapper is the only
 * value cached in a field.
 */
using System;
using System.Text;

internal abstract class AnnotationBase : Annotation {
	/// <summary>
	/// Cached wrapper for the popup dictionary, built on the first read of Popup and then reused
	/// without checking the dictionary again.
	/// </summary>
	private ReferenceTarget popup;
	public Brush2 StrokeColor {
		get {
			// A missing entry yields null rather than a default color, so callers can tell an
			// unset color from black.
			if (dictionary[StringDecryptor.DecryptString("", 61980)] == null) {
				return null;
			}
			return PdfEnumMapper.ArrayToPdfColor(dictionary[StringDecryptor.DecryptString("", 61980)] as PdfArray);
		}
		set {
			// Null removes the entry instead of storing an empty array, and ResetCache runs in
			// both branches.
			if (value == null) {
				dictionary.Remove(StringDecryptor.DecryptString("", 59022));
			} else {
				dictionary.Set(StringDecryptor.DecryptString("", 59022), PdfEnumMapper.PdfColorToArray(value));
			}
			ResetCache();
		}
	}
	public string Contents {
		get {
			var text = dictionary[StringDecryptor.DecryptString("", 62468)] as PdfString;
			if (text != null) {
				return text.DecodeText();
			}
			// Returns an empty string, not null, when the entry is absent or is not a PDF string.
			return "";
		}
		set {
			// Both null and empty remove the entry, so an empty contents string is never written.
			if (string.IsNullOrEmpty(value)) {
				dictionary.Remove(StringDecryptor.DecryptString("", 62409));
			} else {
				dictionary.Set(StringDecryptor.DecryptString("", 62409), new PdfString(value, false));
			}
			ResetCache();
		}
	}
	public DateTime ModifiedDate {
		get {
			var text = dictionary[StringDecryptor.DecryptString("", 58691)] as PdfString;
			// An absent date reads as today's date rather than DateTime.MinValue.
			if (text == null) {
				return DateTime.Today;
			}
			return TextHelpers.TryParseDate(text.DecodeText());
		}
		set {
			// Stored as the ASCII bytes of the ISO 8601 text, and this setter does not call
			// ResetCache.
			string date = TextHelpers.FormatIso8601(value);
			dictionary.Set(StringDecryptor.DecryptString("", 62802), new PdfString(Encoding.ASCII.GetBytes(date), false));
		}
	}
	public string Name {
		get {
			var text = dictionary[StringDecryptor.DecryptString("", 62934)] as PdfString;
			if (text == null) {
				return "";
			}
			return text.DecodeText();
		}
		set {
			// Unlike Contents, Subject and Author, a null name is stored as an empty string rather
			// than removed.
			if (value == null) {
				value = "";
			}
			dictionary.Set(StringDecryptor.DecryptString("", 62202), new PdfString(value, false));
		}
	}
	public string Subject {
		get {
			var text = dictionary[StringDecryptor.DecryptString("", 58703)] as PdfString;
			if (text != null) {
				return text.DecodeText();
			}
			return "";
		}
		set {
			if (string.IsNullOrEmpty(value)) {
				dictionary.Remove(StringDecryptor.DecryptString("", 60325));
				return;
			}
			dictionary.Set(StringDecryptor.DecryptString("", 60325), new PdfString(value, false));
		}
	}
	public float Opacity {
		get {
			var number = dictionary[StringDecryptor.DecryptString("", 63048)] as PdfNumber;
			if (number != null) {
				// The stored number is a fraction from 0 to 1 scaled to a percentage, so 0.25
				// reads as 25. An absent entry means fully opaque, 100.
				return (float)(number.GetValue() * 100d);
			}
			return 100f;
		}
		set {
			// Accepts 0 to 100 inclusive. For example, 40 is stored as 0.4, while 120 throws
			// InvalidOpacityException before anything is written.
			if (value < 0f || value > 100f) {
				throw new InvalidOpacityException();
			}
			dictionary.Set(StringDecryptor.DecryptString("", 59615), new PdfNumber(value / 100f));
			ResetCache();
		}
	}
	public DateTime CreationDate {
		get {
			var text = dictionary[StringDecryptor.DecryptString("", 59797)] as PdfString;
			if (text == null) {
				return DateTime.Today;
			}
			return TextHelpers.TryParseDate(text.DecodeText());
		}
		set {
			string date = TextHelpers.FormatIso8601(value);
			dictionary.Set(StringDecryptor.DecryptString("", 60946), new PdfString(Encoding.ASCII.GetBytes(date), false));
		}
	}
	public string Author {
		get {
			var text = dictionary[StringDecryptor.DecryptString("", 63614)] as PdfString;
			if (text != null) {
				return text.DecodeText();
			}
			return "";
		}
		set {
			if (string.IsNullOrEmpty(value)) {
				dictionary.Remove(StringDecryptor.DecryptString("", 57780));
				return;
			}
			dictionary.Set(StringDecryptor.DecryptString("", 57780), new PdfString(value, false));
		}
	}
	internal ReferenceTarget Popup {
		get {
			// Once built, the wrapper is returned even if the dictionary entry changes later.
			if (popup != null) {
				return popup;
			}
			var dictionary = this.dictionary[StringDecryptor.DecryptString("", 60477)] as PdfDictionary;
			if (dictionary != null) {
				// Wraps the existing dictionary with the owning document and ties it to the
				// current page. A missing entry leaves popup null, so the next read checks again.
				popup = new ReferenceTarget(dictionary, asoq);
				popup.SetPage(linkedPage, false);
			}
			return popup;
		}
	}
	internal DisplayMode Visibility {
		get {
			return PdfEnumMapper.BuildStreamFilter(dictionary[StringDecryptor.DecryptString("", 57674)] as PdfString, dictionary[StringDecryptor.DecryptString("", 60685)] as PdfString);
		}
		set {
			// Writes the mode through StreamFilterToData, then sets a companion entry to one of
			// two fixed strings.
			PdfString data = PdfEnumMapper.StreamFilterToData(value);
			dictionary.Set(StringDecryptor.DecryptString("", 58200), data);
			// Visible and Hidden share one companion value, and every other mode gets the other.
			if (value == DisplayMode.Visible || value == DisplayMode.Hidden) {
				dictionary.Set(StringDecryptor.DecryptString("", 61487), new PdfString(Encoding.ASCII.GetBytes(StringDecryptor.DecryptString("", 58147)), false));
				return;
			}
			dictionary.Set(StringDecryptor.DecryptString("", 61487), new PdfString(Encoding.ASCII.GetBytes(StringDecryptor.DecryptString("", 57611)), false));
		}
	}
	/// <summary>
	/// The three constructors forward to Annotation to make a new empty annotation, one placed at a
	/// rectangle, or one wrapping an existing dictionary.
	/// </summary>
	internal AnnotationBase(PdfDocument2 document) : base(document) {
	}
	internal AnnotationBase(float left, float top, float width, float height, PdfDocument2 document) : base(left, top, width, height, document) {
	}
	internal AnnotationBase(PdfDictionary dictionary, PdfDocument2 document) : base(dictionary, document) {
	}
}
