/*
 * Models the point data of line-style PDF annotations. A Polyline keeps its points as flat x,y
 * number pairs in a PdfArray. A PolylineCollection keeps one such array per polyline inside an
 * outer PdfArray, beside a parallel list of Polyline wrappers. LineAnnotation reads and writes its
 * two endpoints and its other entries directly in its annotation dictionary, so edits land in the
 * document objects themselves. Polylines raise Changed on edits and the collection re-raises that
 * for any member, while LineAnnotation calls ResetAppearance after each of its setters.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using Bytescout.PDF;

/// <summary>
/// Keeps the outer coordinates array and the polylines list in step, so index i in one matches
/// index i in the other.
/// </summary>
internal class PolylineCollection
{
	public Polyline this[int index]
	{
		get
		{
			return this.polylines[index];
		}
	}

	public int Count
	{
		get
		{
			// Count is read from the outer array, not the list; that is valid only because every
			// add and remove below updates both together.
			return this.coordinates.atya;
		}
	}

	internal PdfArray Coordinates
	{
		get
		{
			return this.coordinates;
		}
	}

	/// <summary>
	/// Page passed to each polyline created here, so their points are converted to and from
	/// page-relative coordinates.
	/// </summary>
	internal PdfPage Frame
	{
		get
		{
			return this.page;
		}
		set
		{
			this.page = value;
		}
	}

	internal event PolylinesChangedHandler Changed;

	public PolylineCollection()
	{
		this.coordinates = new PdfArray();
		this.polylines = new List<Polyline>();
	}

	public PolylineCollection(IEnumerable<Polyline> items)
	{
		if (items == null)
		{
			throw new ArgumentNullException();
		}
		this.coordinates = new PdfArray();
		this.polylines = new List<Polyline>();
		// Unlike AddPolyline, this shares each item's own Coordinates array and subscribes to the
		// item itself rather than a copy; Frame stays null.
		using (IEnumerator<Polyline> enumerator = items.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				this.coordinates.Add(enumerator.Current.Coordinates);
				this.polylines.Add(enumerator.Current);
				enumerator.Current.Changed += this.OnPolylineChanged;
			}
		}
	}

	internal PolylineCollection(PdfArray array, PdfPage page)
	{
		this.coordinates = array;
		this.page = page;
		this.polylines = new List<Polyline>();
		for (int i = 0; i < this.coordinates.atya; i++)
		{
			// An entry that is not an array gets a new empty PdfArray that is not put back into
			// the outer array, so edits to that polyline do not reach the document.
			this.polylines.Add(new Polyline(((array[i] as PdfArray) ?? new PdfArray()), page));
			this.polylines[i].Changed += this.OnPolylineChanged;
		}
	}

	public void AddPolyline(Polyline polyline)
	{
		if (polyline == null)
		{
			throw new ArgumentNullException();
		}
		// Frame is set before the points are added, so each point is converted into page space on
		// its way in. The caller's polyline is left untouched, and later edits to it are not seen
		// by this collection.
		Polyline copy = new Polyline
		{
			Frame = this.page
		};
		copy.AddPoints(polyline.ToArray());
		copy.Changed += this.OnPolylineChanged;
		this.coordinates.Add(copy.Coordinates);
		this.polylines.Add(copy);
		if (this.Changed != null)
		{
			this.Changed(this);
		}
	}

	public void RemovePolylineAt(int index)
	{
		if (index < 0 || index >= this.coordinates.atya)
		{
			throw new IndexOutOfRangeException();
		}
		this.polylines[index].Changed -= this.OnPolylineChanged;
		this.coordinates.amtk(index);
		this.polylines.RemoveAt(index);
		if (this.Changed != null)
		{
			this.Changed(this);
		}
	}

	public void RemoveAllPolylines()
	{
		// Count is captured first because each removal shrinks it; removing index 0 repeatedly
		// empties the collection and raises Changed once per polyline.
		int count = this.Count;
		for (int i = 0; i < count; i++)
		{
			this.RemovePolylineAt(0);
		}
	}

	/// <summary>
	/// Forwards any member's change as a change of the whole collection, with the collection as
	/// sender.
	/// </summary>
	private void OnPolylineChanged(object sender)
	{
		if (this.Changed != null)
		{
			this.Changed(this);
		}
	}

	private readonly PdfArray coordinates;

	private readonly List<Polyline> polylines;

	private PdfPage page;
}

/// <summary>
/// Wraps a PdfArray of alternating numbers, so point i is stored at slots 2i (x) and 2i+1 (y); an
/// odd trailing number is ignored by PointCount.
/// </summary>
internal class Polyline
{
	public PointF this[int index]
	{
		get
		{
			if (index < 0 || index >= this.coordinates.atya / 2)
			{
				throw new IndexOutOfRangeException();
			}
			PdfNumber x = this.coordinates[index * 2] as PdfNumber;
			PdfNumber y = this.coordinates[index * 2 + 1] as PdfNumber;
			// Missing or non-numeric entries read as 0 instead of failing.
			if (x == null)
			{
				x = new PdfNumber(0.0);
			}
			if (y == null)
			{
				y = new PdfNumber(0.0);
			}
			float num = (float)x.GetValue();
			float num2 = (float)y.GetValue();
			// With a page attached, stored values are turned page-relative. If Bounds.Left is 0
			// and Bounds.Bottom is 792, a stored (100, 700) reads as (100, 92).
			if (this.page != null)
			{
				num -= this.page.Bounds.Left;
				num2 = this.page.Bounds.Bottom - num2;
			}
			return new PointF(num, num2);
		}
		set
		{
			if (index < 0 || index >= this.coordinates.atya / 2)
			{
				throw new IndexOutOfRangeException();
			}
			// Inverse of the getter's conversion: with the same bounds, writing (100, 92) stores
			// (100, 700). Without a page, the values are stored as given.
			if (this.page != null)
			{
				value.X += this.page.Bounds.Left;
				value.Y = this.page.Bounds.Bottom - value.Y;
			}
			this.coordinates.amtk(index * 2);
			this.coordinates.amtk(index * 2);
			this.coordinates.amtl(index * 2, new PdfNumber((double)value.Y));
			this.coordinates.amtl(index * 2, new PdfNumber((double)value.X));
			if (this.Changed != null)
			{
				this.Changed(this);
			}
		}
	}

	public int PointCount
	{
		get
		{
			return this.coordinates.atya / 2;
		}
	}

	internal PdfArray Coordinates
	{
		get
		{
			return this.coordinates;
		}
	}

	internal PdfPage Frame
	{
		get
		{
			return this.page;
		}
		set
		{
			this.page = value;
		}
	}

	internal event PointsChangedHandler Changed;

	public Polyline()
	{
		this.coordinates = new PdfArray();
	}

	public Polyline(IEnumerable<PointF> points)
	{
		if (points == null)
		{
			throw new ArgumentNullException();
		}
		this.coordinates = new PdfArray();
		using (IEnumerator<PointF> enumerator = points.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				PointF pointF = enumerator.Current;
				this.coordinates.Add(new PdfNumber((double)pointF.X));
				this.coordinates.Add(new PdfNumber((double)pointF.Y));
			}
		}
	}

	internal Polyline(PdfArray array, PdfPage page)
	{
		this.coordinates = array;
		this.page = page;
	}

	/// <summary>
	/// Appends two placeholder zeros and then writes through the indexer, so the new point gets the
	/// page conversion and raises Changed.
	/// </summary>
	public void AddPointXY(float x, float y)
	{
		this.coordinates.Add(new PdfNumber(0.0));
		this.coordinates.Add(new PdfNumber(0.0));
		this[this.PointCount - 1] = new PointF(x, y);
	}

	[ComVisible(false)]
	public void AddPoint(PointF point)
	{
		this.coordinates.Add(new PdfNumber(0.0));
		this.coordinates.Add(new PdfNumber(0.0));
		this[this.PointCount - 1] = point;
	}

	[ComVisible(false)]
	public void AddPoints(IEnumerable<PointF> points)
	{
		if (points == null)
		{
			throw new ArgumentNullException();
		}
		// Each point goes through AddPoint, so Changed fires once per point, not once per call.
		using (IEnumerator<PointF> enumerator = points.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				PointF point = enumerator.Current;
				this.AddPoint(point);
			}
		}
	}

	public void RemovePoint(int index)
	{
		if (index < 0 || index >= this.coordinates.atya / 2)
		{
			throw new IndexOutOfRangeException();
		}
		this.coordinates.amtk(index * 2);
		this.coordinates.amtk(index * 2);
		if (this.Changed != null)
		{
			this.Changed(this);
		}
	}

	public void InsertPoint(int index, PointF point)
	{
		// The index must name an existing point, so this cannot append at the end and always
		// throws on an empty polyline. AddPoint is the way to append.
		if (index < 0 || index >= this.coordinates.atya / 2)
		{
			throw new IndexOutOfRangeException();
		}
		this.coordinates.amtl(index * 2, new PdfNumber(0.0));
		this.coordinates.amtl(index * 2, new PdfNumber(0.0));
		this[index] = point;
	}

	public void ClearPoints()
	{
		this.coordinates.amtm();
		if (this.Changed != null)
		{
			this.Changed(this);
		}
	}

	public PointF[] ToArray()
	{
		// Built through the indexer, so the returned points are page-relative when a page is
		// attached. That is what lets AddPolyline and CloneForPage round-trip points through
		// AddPoints.
		PointF[] array = new PointF[this.PointCount];
		for (int i = 0; i < array.Length; i++)
		{
			array[i] = this[i];
		}
		return array;
	}

	private readonly PdfArray coordinates;

	private PdfPage page;
}

/// <summary>
/// A line annotation whose two endpoints live in a four-number array in the dictionary. The
/// Polyline wrapper, line endings and border state are created lazily on first use and cached in
/// the fields below.
/// </summary>
internal class LineAnnotation : AnnotationBase
{
	public override AnnotationType Type
	{
		get
		{
			return AnnotationType.Line;
		}
	}

	public PointF StartPoint
	{
		get
		{
			if (this.points == null)
			{
				this.LoadPoints();
			}
			return this.points[0];
		}
		set
		{
			if (this.points == null)
			{
				this.LoadPoints();
			}
			// After RemovePoint(0) one point remains, so InsertPoint(0, ...) is still within range
			// and puts the new start point back in front of the end point.
			this.points.RemovePoint(0);
			this.points.InsertPoint(0, value);
			this.ResetAppearance();
		}
	}

	public PointF EndPoint
	{
		get
		{
			if (this.points == null)
			{
				this.LoadPoints();
			}
			return this.points[1];
		}
		set
		{
			if (this.points == null)
			{
				this.LoadPoints();
			}
			// AddPoint is used here because after the removal only index 0 exists, and
			// InsertPoint(1, ...) would throw.
			this.points.RemovePoint(1);
			this.points.AddPoint(value);
			this.ResetAppearance();
		}
	}

	public Brush2 Color
	{
		get
		{
			if (this.dictionary[StringDecryptor.DecryptString("", 60639)] == null)
			{
				return null;
			}
			return PdfEnumMapper.ArrayToPdfColor(this.dictionary[StringDecryptor.DecryptString("", 60639)] as PdfArray);
		}
		set
		{
			if (value != null)
			{
				this.dictionary.Set(StringDecryptor.DecryptString("", 59076), PdfEnumMapper.PdfColorToArray(value));
				this.ResetAppearance();
				return;
			}
			this.dictionary.Remove(StringDecryptor.DecryptString("", 59076));
			this.ResetAppearance();
		}
	}

	public FormFieldState Border
	{
		get
		{
			// Created once. When the dictionary has no suitable entry, a fresh state is stored in
			// it so later changes persist, and any Modified event resets the appearance.
			if (this.border == null)
			{
				PdfObject entry = this.dictionary[StringDecryptor.DecryptString("", 63739)];
				PdfDictionary dictionary = entry as PdfDictionary;
				if (dictionary == null)
				{
					this.border = new FormFieldState();
					this.dictionary.Set(StringDecryptor.DecryptString("", 63739), this.border.GetStore());
				}
				else
				{
					this.border = new FormFieldState(dictionary);
				}
				this.border.Modified += this.OnBorderChanged;
			}
			return this.border;
		}
	}

	public LineEndingStyle StartStyle
	{
		get
		{
			return this.LineStyle.StartLineEnding;
		}
		set
		{
			this.LineStyle.StartLineEnding = value;
			this.ResetAppearance();
		}
	}

	public LineEndingStyle EndStyle
	{
		get
		{
			return this.LineStyle.EndLineEnding;
		}
		set
		{
			this.LineStyle.EndLineEnding = value;
			this.ResetAppearance();
		}
	}

	public bool ShowCaption
	{
		get
		{
			PdfBoolean flag = this.dictionary[StringDecryptor.DecryptString("", 61440)] as PdfBoolean;
			if (flag == null)
			{
				return false;
			}
			// A missing or non-boolean entry reads as false.
			return flag.amtq();
		}
		set
		{
			this.dictionary.Set(StringDecryptor.DecryptString("", 62652), new PdfBoolean(value));
			this.ResetAppearance();
		}
	}

	public LineCaptionType CaptionPosition
	{
		get
		{
			PdfName name = this.dictionary[StringDecryptor.DecryptString("", 58985)] as PdfName;
			if (name == null)
			{
				return LineCaptionType.Inline;
			}
			// A missing or non-name entry reads as Inline.
			return this.ParseCaptionType(name.amve());
		}
		set
		{
			this.dictionary.Set(StringDecryptor.DecryptString("", 61073), new PdfName(value.ToString()));
			this.ResetAppearance();
		}
	}

	public PointF CaptionOffset
	{
		get
		{
			PdfArray array = this.dictionary[StringDecryptor.DecryptString("", 63304)] as PdfArray;
			if (array == null)
			{
				return new PointF(0f, 0f);
			}
			// A malformed offset is rewritten in place to [0 0] before returning the origin, so
			// reading this property can change the dictionary.
			if (array.atya != 2)
			{
				array.amtm();
				array.Add(new PdfNumber(0.0));
				array.Add(new PdfNumber(0.0));
				return new PointF(0f, 0f);
			}
			PdfNumber x = array[0] as PdfNumber;
			PdfNumber y = array[1] as PdfNumber;
			if (x == null || y == null)
			{
				array.amtm();
				array.Add(new PdfNumber(0.0));
				array.Add(new PdfNumber(0.0));
				return new PointF(0f, 0f);
			}
			return new PointF((float)x.GetValue(), (float)y.GetValue());
		}
		set
		{
			PdfArray array = new PdfArray();
			array.Add(new PdfNumber((double)value.X));
			array.Add(new PdfNumber((double)value.Y));
			this.dictionary.Set(StringDecryptor.DecryptString("", 57677), array);
			this.ResetAppearance();
		}
	}

	public float LeaderLength
	{
		get
		{
			PdfNumber number = this.dictionary[StringDecryptor.DecryptString("", 63332)] as PdfNumber;
			if (number == null)
			{
				return 0f;
			}
			return (float)number.GetValue();
		}
		set
		{
			this.dictionary.Set(StringDecryptor.DecryptString("", 61374), new PdfNumber((double)value));
			this.ResetAppearance();
		}
	}

	public float LeaderOffset
	{
		get
		{
			PdfNumber number = this.dictionary[StringDecryptor.DecryptString("", 61078)] as PdfNumber;
			if (number == null)
			{
				return 0f;
			}
			return (float)number.GetValue();
		}
		set
		{
			// Negative values are rejected with ArgumentException; LeaderLength below has no such
			// check.
			if (value < 0f)
			{
				throw new ArgumentException();
			}
			this.dictionary.Set(StringDecryptor.DecryptString("", 61452), new PdfNumber((double)value));
			this.ResetAppearance();
		}
	}

	public float LeaderExtension
	{
		get
		{
			PdfNumber number = this.dictionary[StringDecryptor.DecryptString("", 60630)] as PdfNumber;
			if (number == null)
			{
				return 0f;
			}
			return (float)number.GetValue();
		}
		set
		{
			if (value < 0f)
			{
				throw new ArgumentException();
			}
			this.dictionary.Set(StringDecryptor.DecryptString("", 62368), new PdfNumber((double)value));
			this.ResetAppearance();
		}
	}

	internal LineEndings LineStyle
	{
		get
		{
			// Cached after the first read. When the entry is missing, the new LineEndings' Entries
			// array is stored in the dictionary, so edits made through StartStyle and EndStyle
			// write straight into it.
			if (this.lineEndings == null)
			{
				PdfArray entries = this.dictionary[StringDecryptor.DecryptString("", 61038)] as PdfArray;
				if (entries == null)
				{
					this.lineEndings = new LineEndings();
					this.dictionary.Set(StringDecryptor.DecryptString("", 61038), this.lineEndings.Entries);
				}
				else
				{
					this.lineEndings = new LineEndings(entries);
				}
			}
			return this.lineEndings;
		}
	}

	/// <summary>
	/// The polyline has no Frame here, so the endpoints are stored exactly as passed, with no page
	/// conversion. Its coordinates array is put in the dictionary and shared, and the stroke colour
	/// defaults to black.
	/// </summary>
	public LineAnnotation(float x1, float y1, float x2, float y2) : base(null)
	{
		this.dictionary.Set(StringDecryptor.DecryptString("", 59597), new PdfName(StringDecryptor.DecryptString("", 62653)));
		this.points = new Polyline();
		this.points.AddPoint(new PointF(x1, y1));
		this.points.AddPoint(new PointF(x2, y2));
		this.dictionary.Set(StringDecryptor.DecryptString("", 61372), this.points.Coordinates);
		this.StrokeColor = new RgbColor(0, 0, 0);
	}

	public LineAnnotation(PointF start, PointF end) : this(start.X, start.Y, end.X, end.Y)
	{
	}

	internal LineAnnotation(PdfDictionary dictionary, PdfDocument2 document) : base(dictionary, document)
	{
	}

	internal override Annotation CloneForPage(PdfDocument2 document, PdfPage page)
	{
		// An annotation not yet on any page is moved rather than cloned. Its points are read out
		// first, then cleared and re-added after Frame is set, so they are stored in the new
		// page's coordinate space.
		if (this.linkedPage == null)
		{
			if (this.points == null)
			{
				this.LoadPoints();
			}
			PointF[] array = this.points.ToArray();
			this.SetDocument(document);
			this.SetPage(page, true);
			this.points.ClearPoints();
			this.points.Frame = page;
			this.points.AddPoints(array);
			return this;
		}
		// Otherwise a new dictionary is built. Common entries and the listed keys are copied one
		// by one, while the point, border and item entries are rebuilt by their own helpers below.
		PdfDictionary dictionary = DictionaryCloner.Clone(this.dictionary);
		AnnotationCopier.CopyCommonEntries(this.dictionary, dictionary);
		string[] keys = new string[]
		{
			StringDecryptor.DecryptString("", 61739),
			StringDecryptor.DecryptString("", 63677),
			StringDecryptor.DecryptString("", 57524),
			StringDecryptor.DecryptString("", 60595),
			StringDecryptor.DecryptString("", 62919),
			StringDecryptor.DecryptString("", 59615),
			StringDecryptor.DecryptString("", 58808),
			StringDecryptor.DecryptString("", 61389),
			StringDecryptor.DecryptString("", 58077)
		};
		for (int i = 0; i < keys.Length; i++)
		{
			PdfObject entry = this.dictionary[keys[i]];
			if (entry != null)
			{
				dictionary.Set(keys[i], entry.__nfb997c4b738466221b33d922());
			}
		}
		// Points are laid out again from the source page bounds into the target page bounds, so
		// the line keeps its position relative to the page.
		PdfArray array2 = this.dictionary[StringDecryptor.DecryptString("", 59201)] as PdfArray;
		if (array2 != null)
		{
			RectangleF bounds;
			if (this.linkedPage == null)
			{
				bounds = default(RectangleF);
			}
			else
			{
				bounds = this.linkedPage.Bounds;
			}
			dictionary.Set(StringDecryptor.DecryptString("", 59201), AnnotationSerializer.LayoutPoints(array2, bounds, page.Bounds, this.linkedPage == null));
		}
		PdfDictionary borderDictionary = this.dictionary[StringDecryptor.DecryptString("", 58745)] as PdfDictionary;
		if (borderDictionary != null)
		{
			dictionary.Set(StringDecryptor.DecryptString("", 58745), FormFieldState.CopyEntries(borderDictionary));
		}
		PdfDictionary itemsDictionary = this.dictionary[StringDecryptor.DecryptString("", 58479)] as PdfDictionary;
		if (itemsDictionary != null)
		{
			dictionary.Set(StringDecryptor.DecryptString("", 58479), ItemCollectionReader.ExtractItems(itemsDictionary));
		}
		// The clone starts with no cached points, line endings or border; they load lazily from
		// the new dictionary.
		LineAnnotation clone = new LineAnnotation(dictionary, document);
		clone.SetPage(page, true);
		return clone;
	}

	internal override void SetDocument(PdfDocument2 document)
	{
		this.asoq = document;
	}

	/// <summary>
	/// Drops one dictionary entry. Each property setter calls this after its change, and so do
	/// border changes.
	/// </summary>
	internal override void ResetAppearance()
	{
		this.dictionary.Remove(StringDecryptor.DecryptString("", 62744));
	}

	/// <summary>
	/// Only two values are recognised; null or anything else falls back to Inline.
	/// </summary>
	private LineCaptionType ParseCaptionType(string value)
	{
		string text;
		if ((text = value) != null)
		{
			if (text == StringDecryptor.DecryptString("", 62714))
			{
				return LineCaptionType.Inline;
			}
			if (text == StringDecryptor.DecryptString("", 63480))
			{
				return LineCaptionType.Top;
			}
		}
		return LineCaptionType.Inline;
	}

	private void LoadPoints()
	{
		this.points = new Polyline();
		PdfArray array = this.dictionary[StringDecryptor.DecryptString("", 60148)] as PdfArray;
		// When the entry is missing, two origin points are used but not stored, so they do not
		// persist until a setter writes.
		if (array == null)
		{
			this.points.AddPoint(new PointF(0f, 0f));
			this.points.AddPoint(new PointF(0f, 0f));
			return;
		}
		// An array without exactly four numbers is replaced in the dictionary by two origin
		// points.
		if (array.atya != 4)
		{
			this.points.AddPoint(new PointF(0f, 0f));
			this.points.AddPoint(new PointF(0f, 0f));
			this.dictionary.Set(StringDecryptor.DecryptString("", 60148), this.points.Coordinates);
			return;
		}
		// A well-formed array is wrapped in place with linkedPage, so endpoint reads and writes go
		// through the page conversion. The fallback polylines above have no Frame.
		this.points = new Polyline(array, this.linkedPage);
	}

	private void OnBorderChanged(object sender)
	{
		this.ResetAppearance();
	}

	private LineEndings lineEndings;

	private FormFieldState border;

	private Polyline points;
}
