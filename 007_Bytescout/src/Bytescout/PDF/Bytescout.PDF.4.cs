/*
 * Models PDF text-markup annotations (squiggly, strike-out, underline), a note-style text
 * annotation and a movie object, each as a wrapper whose state lives in a PDF dictionary. Public
 * constructors build fresh dictionaries, while internal ones wrap a dictionary already read from a
 * document. For the markup types, TextMarkupAnnotation keeps a lazily built geometry object in
 * step with a points array in the dictionary. Every geometry setter calls RefreshAppearance, which
 * each subclass implements by removing one dictionary entry. CloneForPage either copies the
 * dictionary into a new instance when the annotation is already on a page, or binds the instance
 * itself to the target page.
 */
using System.Runtime.InteropServices;

namespace Bytescout.PDF
{
	/// <summary>
	/// Squiggly markup annotation; geometry comes from TextMarkupAnnotation, and this class adds
	/// its type entry, cloning and refresh rule.
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class SquigglyAnnotation : TextMarkupAnnotation
	{
		public override AnnotationType Type
		{
			get
			{
				return AnnotationType.Squiggly;
			}
		}
		/// <summary>
		/// The base constructor first writes the quad points and the red color; this then adds one
		/// name entry. The shorter overloads pass angle 0 or unpack a RectangleF, so every public
		/// construction runs through here.
		/// </summary>
		public SquigglyAnnotation(float left, float top, float width, float height, float angle) : base(new AnnotationGeometry(left, top, width, height, angle), null)
		{
			this.dictionary.Set(StringLookup.Get("", 58946), new PdfName2(StringLookup.Get("", 59205)));
		}
		public SquigglyAnnotation(float left, float top, float width, float height) : this(left, top, width, height, 0f)
		{
		}
		public SquigglyAnnotation(System.Drawing.RectangleF boundingBox, float angle) : this(boundingBox.Left, boundingBox.Top, boundingBox.Width, boundingBox.Height, angle)
		{
		}
		public SquigglyAnnotation(System.Drawing.RectangleF boundingBox) : this(boundingBox.Left, boundingBox.Top, boundingBox.Width, boundingBox.Height, 0f)
		{
		}
		/// <summary>
		/// Wraps an existing dictionary unchanged; geometry is built on the first access of Bounds.
		/// </summary>
		internal SquigglyAnnotation(PdfDictionary2 source, IDocumentAccessor document) : base(source, document)
		{
		}
		/// <summary>
		/// Linked case: copies the dictionary, lays any popup points out from the old page box into
		/// the new one, and returns a separate instance, leaving this one on its page. Unlinked
		/// case: this instance itself is attached to the page and returned.
		/// </summary>
		internal override Annotation CloneForPage(IDocumentAccessor document, Page page)
		{
			if (this.linkedPage != null)
			{
				PdfDictionary2 copy = DictionaryCloner.Clone(this.dictionary);
				AnnotationDictionaryWriter.CopyEntries(this.dictionary, copy);
				TextMarkupAnnotation.CopyPopup(this.dictionary, copy, this.linkedPage, page);
				SquigglyAnnotation result = new SquigglyAnnotation(copy, document);
				result.SetPage(page, true);
				return result;
			}
			this.SetDocument(document);
			this.SetPage(page, true);
			// The five values are read from the current cached geometry before it is discarded;
			// read after the null assignment, they would come from geometry rebuilt from the
			// dictionary points against the new page.
			float left = this.Left;
			float top = this.Top;
			float width = this.Width;
			float height = this.Height;
			float angle = this.RotationAngle;
			// Clearing the cache makes the next Bounds access rebuild it from the dictionary's
			// points array using the page just set. The writes below go to Bounds directly rather
			// than through Left, Top and so on, so RefreshAppearance is not called here.
			this.Bounds = null;
			this.Bounds.Left = left;
			this.Bounds.Top = top;
			this.Bounds.Width = width;
			this.Bounds.Height = height;
			this.Bounds.Angle = angle;
			return this;
		}
		internal override void SetDocument(IDocumentAccessor document)
		{
			this.pageTree = document;
		}
		/// <summary>
		/// Removes a single dictionary entry; every geometry setter in TextMarkupAnnotation calls
		/// this after Bounds changes.
		/// </summary>
		internal override void RefreshAppearance()
		{
			this.dictionary.Remove(StringLookup.Get("", 62048));
		}
	}
}
namespace Bytescout.PDF
{
	/// <summary>
	/// Strike-out variant; same structure as SquigglyAnnotation, differing only in the type it
	/// reports and the keys it writes and removes.
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class StrikeOutAnnotation : TextMarkupAnnotation
	{
		public override AnnotationType Type
		{
			get
			{
				return AnnotationType.StrikeOut;
			}
		}
		public StrikeOutAnnotation(float left, float top, float width, float height, float angle) : base(new AnnotationGeometry(left, top, width, height, angle), null)
		{
			this.dictionary.Set(StringLookup.Get("", 61551), new PdfName2(StringLookup.Get("", 61203)));
		}
		public StrikeOutAnnotation(float left, float top, float width, float height) : this(left, top, width, height, 0f)
		{
		}
		public StrikeOutAnnotation(System.Drawing.RectangleF boundingBox, float angle) : this(boundingBox.Left, boundingBox.Top, boundingBox.Width, boundingBox.Height, angle)
		{
		}
		public StrikeOutAnnotation(System.Drawing.RectangleF boundingBox) : this(boundingBox.Left, boundingBox.Top, boundingBox.Width, boundingBox.Height, 0f)
		{
		}
		internal StrikeOutAnnotation(PdfDictionary2 source, IDocumentAccessor document) : base(source, document)
		{
		}
		internal override Annotation CloneForPage(IDocumentAccessor document, Page page)
		{
			if (this.linkedPage != null)
			{
				PdfDictionary2 copy = DictionaryCloner.Clone(this.dictionary);
				AnnotationDictionaryWriter.CopyEntries(this.dictionary, copy);
				TextMarkupAnnotation.CopyPopup(this.dictionary, copy, this.linkedPage, page);
				StrikeOutAnnotation result = new StrikeOutAnnotation(copy, document);
				result.SetPage(page, true);
				return result;
			}
			this.SetDocument(document);
			this.SetPage(page, true);
			float left = this.Left;
			float top = this.Top;
			float width = this.Width;
			float height = this.Height;
			float angle = this.RotationAngle;
			this.Bounds = null;
			this.Bounds.Left = left;
			this.Bounds.Top = top;
			this.Bounds.Width = width;
			this.Bounds.Height = height;
			this.Bounds.Angle = angle;
			return this;
		}
		internal override void SetDocument(IDocumentAccessor document)
		{
			this.pageTree = document;
		}
		internal override void RefreshAppearance()
		{
			this.dictionary.Remove(StringLookup.Get("", 57969));
		}
	}
}
namespace Bytescout.PDF
{
	/// <summary>
	/// Shared base for quadrilateral markup annotations; holds the geometry cache and the
	/// constructor that seeds the points array and color.
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public abstract class TextMarkupAnnotation : MarkupAnnotation
	{
		/// <summary>
		/// Cached geometry; null means rebuild from the dictionary on next access, which
		/// CloneForPage relies on.
		/// </summary>
		private AnnotationGeometry bounds;
		/// <summary>
		/// Each of the five setters changes the cached geometry and then calls RefreshAppearance,
		/// so setting all five properties in turn triggers five refreshes.
		/// </summary>
		public float Left
		{
			get
			{
				return this.Bounds.Left;
			}
			set
			{
				this.Bounds.Left = value;
				this.RefreshAppearance();
			}
		}
		public float Top
		{
			get
			{
				return this.Bounds.Top;
			}
			set
			{
				this.Bounds.Top = value;
				this.RefreshAppearance();
			}
		}
		public float Width
		{
			get
			{
				return this.Bounds.Width;
			}
			set
			{
				this.Bounds.Width = value;
				this.RefreshAppearance();
			}
		}
		public float Height
		{
			get
			{
				return this.Bounds.Height;
			}
			set
			{
				this.Bounds.Height = value;
				this.RefreshAppearance();
			}
		}
		public float RotationAngle
		{
			get
			{
				return this.Bounds.Angle;
			}
			set
			{
				this.Bounds.Angle = value;
				this.RefreshAppearance();
			}
		}
		/// <summary>
		/// When the dictionary holds a points array, geometry is derived from it relative to
		/// linkedPage. Otherwise an unrotated 1 by 1 box at 0,0 is created and its quad points are
		/// written back, so a wrapped dictionary lacking the array gains one on first read.
		/// Example: a loaded annotation without the array reports Left 0, Top 0, Width 1, Height 1.
		/// </summary>
		internal AnnotationGeometry Bounds
		{
			get
			{
				if (this.bounds == null)
				{
					if (this.dictionary[StringLookup.Get("", 61115)] is PdfArray points)
					{
						this.bounds = new AnnotationGeometry(points, this.linkedPage);
					}
					else
					{
						this.bounds = new AnnotationGeometry(0f, 0f, 1f, 1f, 0f);
						this.dictionary.Set(StringLookup.Get("", 61115), this.bounds.QuadPoints);
					}
				}
				return this.bounds;
			}
			set
			{
				this.bounds = value;
			}
		}
		/// <summary>
		/// Copies the points array under one key from source to target, laid out from the source
		/// page box into the target page box. With no source page an empty RectangleF is passed as
		/// the source box and the final flag is true. Nothing is written when the source lacks the
		/// array; targetPage's PageBox is read, so it must not be null.
		/// </summary>
		internal static void CopyPopup(PdfDictionary2 source, PdfDictionary2 target, Page sourcePage, Page targetPage)
		{
			if (source[StringLookup.Get("", 58246)] is PdfArray points)
			{
				target.Set(StringLookup.Get("", 58246), PathLayout.LayoutPoints(points, (sourcePage != null) ? sourcePage.PageBox : new System.Drawing.RectangleF(), targetPage.PageBox, sourcePage == null));
			}
		}
		/// <summary>
		/// A null geometry falls back to the same 1 by 1 default that Bounds uses. The quad points
		/// are stored at once and the color set to red (255, 0, 0); subclasses then add their type
		/// entry.
		/// </summary>
		internal TextMarkupAnnotation(AnnotationGeometry geometry, IDocumentAccessor document) : base(null)
		{
			while (true)
			{
				if (geometry == null)
				{
					this.bounds = new AnnotationGeometry(0f, 0f, 1f, 1f, 0f);
				}
				else
				{
					this.bounds = geometry;
				}
				this.dictionary.Set(StringLookup.Get("", 59462), this.bounds.QuadPoints);
				this.Color = new ColorRGB(255, 0, 0);
				break;
			}
		}
		internal TextMarkupAnnotation(PdfDictionary2 source, IDocumentAccessor document) : base(source, document)
		{
		}
	}
}
namespace Bytescout.PDF
{
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class UnderlineAnnotation : TextMarkupAnnotation
	{
		public UnderlineAnnotation(float left, float top, float width, float height, float angle) : base(new AnnotationGeometry(left, top, width, height, angle), null)
		{
			this.dictionary.Set(StringLookup.Get("", 62899), new PdfName2(StringLookup.Get("", 63652)));
		}
		public UnderlineAnnotation(float left, float top, float width, float height) : this(left, top, width, height, 0f)
		{
		}
		public UnderlineAnnotation(System.Drawing.RectangleF boundingBox, float angle) : this(boundingBox.Left, boundingBox.Top, boundingBox.Width, boundingBox.Height, angle)
		{
		}
		public UnderlineAnnotation(System.Drawing.RectangleF boundingBox) : this(boundingBox.Left, boundingBox.Top, boundingBox.Width, boundingBox.Height, 0f)
		{
		}
		internal UnderlineAnnotation(PdfDictionary2 source, IDocumentAccessor document) : base(source, document)
		{
		}
		public override AnnotationType Type
		{
			get
			{
				return AnnotationType.Underline;
			}
		}
		/// <summary>
		/// Same two paths as the other markup clones; the unlinked branch returns this same
		/// instance, so callers holding it see the page change.
		/// </summary>
		internal override Annotation CloneForPage(IDocumentAccessor document, Page page)
		{
			if (this.linkedPage != null)
			{
				PdfDictionary2 copy = DictionaryCloner.Clone(this.dictionary);
				AnnotationDictionaryWriter.CopyEntries(this.dictionary, copy);
				TextMarkupAnnotation.CopyPopup(this.dictionary, copy, this.linkedPage, page);
				UnderlineAnnotation result = new UnderlineAnnotation(copy, document);
				result.SetPage(page, true);
				return result;
			}
			this.SetDocument(document);
			this.SetPage(page, true);
			float left = this.Left;
			float top = this.Top;
			float width = this.Width;
			float height = this.Height;
			float angle = this.RotationAngle;
			this.Bounds = null;
			this.Bounds.Left = left;
			this.Bounds.Top = top;
			this.Bounds.Width = width;
			this.Bounds.Height = height;
			this.Bounds.Angle = angle;
			return this;
		}
		internal override void SetDocument(IDocumentAccessor document)
		{
			this.pageTree = document;
		}
		internal override void RefreshAppearance()
		{
			this.dictionary.Remove(StringLookup.Get("", 61394));
		}
	}
}
namespace Bytescout.PDF
{
	/// <summary>
	/// Note-style annotation placed at a point; position lives in the MarkupAnnotation base and
	/// there is no quad-point geometry.
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class TextAnnotation : MarkupAnnotation
	{
		public override AnnotationType Type
		{
			get
			{
				return AnnotationType.Text;
			}
		}
		/// <summary>
		/// Left and Top re-expose the base members unchanged; setting them makes no
		/// RefreshAppearance call.
		/// </summary>
		public float Left
		{
			get
			{
				return base.Left;
			}
			set
			{
				base.Left = value;
			}
		}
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
		/// Returns false when the entry is absent or not a boolean.
		/// </summary>
		public bool Open
		{
			get
			{
				if (!(this.dictionary[StringLookup.Get("", 63153)] is PdfBoolean flag))
				{
					return false;
				}
				return flag.GetValue();
			}
			set
			{
				this.dictionary.Set(StringLookup.Get("", 59277), new PdfBoolean(value));
			}
		}
		/// <summary>
		/// The getter passes null to the mapper when the entry is missing or not a name; the setter
		/// stores the mapped name and then calls RefreshAppearance.
		/// </summary>
		public TextAnnotationIcon Icon
		{
			get
			{
				return PdfEnumMapper.PdfNameToTextAnnotationIcon(this.dictionary[StringLookup.Get("", 62690)] as PdfName2);
			}
			set
			{
				this.dictionary.Set(StringLookup.Get("", 63399), PdfEnumMapper.TextAnnotationIconToPdfName(value));
				this.RefreshAppearance();
			}
		}
		/// <summary>
		/// The base receives a fixed 1 by 1 size at the given point; a name entry is then added and
		/// the color set to yellow (255, 255, 0).
		/// </summary>
		public TextAnnotation(float left, float top) : base(left, top, 1f, 1f, null)
		{
			this.dictionary.Set(StringLookup.Get("", 59225), new PdfName2(StringLookup.Get("", 63467)));
			this.Color = new ColorRGB(255, 255, 0);
		}
		public TextAnnotation(System.Drawing.PointF location) : this(location.X, location.Y)
		{
		}
		internal TextAnnotation(PdfDictionary2 source, IDocumentAccessor document) : base(source, document)
		{
		}
		/// <summary>
		/// Besides the common copy, one further entry is cloned explicitly when present. The copy
		/// is attached to the original page with false, then to the target with true. Unlike the
		/// markup classes, the unlinked branch leaves geometry alone.
		/// </summary>
		internal override Annotation CloneForPage(IDocumentAccessor document, Page page)
		{
			if (this.linkedPage != null)
			{
				PdfDictionary2 copy = DictionaryCloner.Clone(this.dictionary);
				AnnotationDictionaryWriter.CopyEntries(this.dictionary, copy);
				IChainNode entry = this.dictionary[StringLookup.Get("", 57440)];
				if (entry != null) copy.Set(StringLookup.Get("", 57440), entry.Clone());
				TextAnnotation result = new TextAnnotation(copy, document);
				result.SetPage(this.linkedPage, false);
				result.SetPage(page, true);
				return result;
			}
			this.SetDocument(document);
			this.SetPage(page, true);
			return this;
		}
		internal override void SetDocument(IDocumentAccessor document)
		{
			this.pageTree = document;
		}
		internal override void RefreshAppearance()
		{
			this.dictionary.Remove(StringLookup.Get("", 60064));
		}
	}
}
namespace Bytescout.PDF
{
	/// <summary>
	/// Wraps a movie dictionary; the file dictionary comes from the public constructor or is loaded
	/// lazily from the wrapped dictionary.
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class Movie
	{
		private readonly PdfDictionary2 movieDictionary;
		/// <summary>
		/// Null for instances wrapped from a source dictionary until FilePath first needs it.
		/// </summary>
		private PdfDictionary fileDictionary;
		/// <summary>
		/// Returns an empty string when no file dictionary can be found, and in that case retries
		/// the lookup on every call.
		/// </summary>
		public string FilePath
		{
			get
			{
				if (this.fileDictionary == null)
				{
					this.LoadFileDictionary();
				}
				if (this.fileDictionary == null)
				{
					return "";
				}
				return this.fileDictionary.Title;
			}
		}
		public RotationAngle Rotation
		{
			get
			{
				return PdfEnumMapper.PdfNumberToRotationAngle(this.movieDictionary[StringLookup.Get("", 60998)] as PdfNumber);
			}
			set
			{
				this.movieDictionary.Set(StringLookup.Get("", 59312), PdfEnumMapper.RotationAngleToPdfNumber(value));
			}
		}
		/// <summary>
		/// Null when the entry is missing or not a stream; each read creates a new Image. The
		/// setter dereferences value, so null is not accepted.
		/// </summary>
		public Image Poster
		{
			get
			{
				if (!(this.movieDictionary[StringLookup.Get("", 60891)] is PdfStream stream))
				{
					return null;
				}
				return new Image(stream);
			}
			set
			{
				this.movieDictionary.Set(StringLookup.Get("", 58029), value.GetPdfObject());
			}
		}
		/// <summary>
		/// A missing array gives 1; a two-element array gives its first item, or 1 if that item is
		/// not a number; any other length is replaced by a new [1, 1] array and 1 is returned.
		/// Example: [2, 3] yields 2.
		/// </summary>
		internal float ScaleX
		{
			get
			{
				if (!(this.movieDictionary[StringLookup.Get("", 58888)] is PdfArray scale))
				{
					return 1f;
				}
				if (scale.Count == 2)
				{
					if (!(scale[0] is PdfNumber number))
					{
						return 1f;
					}
					return (float)number.GetValue();
				}
				PdfArray created = new PdfArray();
				this.movieDictionary.Set(StringLookup.Get("", 58888), created);
				created.Add(new PdfNumber(1d));
				created.Add(new PdfNumber(1d));
				return 1f;
			}
			// With no array, one is created as [value, 1] and index 0 is then replaced, leaving
			// [value, 1]. An existing [2, 3] with value 5 becomes [5, 3].
			set
			{
				if (!(this.movieDictionary[StringLookup.Get("", 63370)] is PdfArray scale))
				{
					scale = new PdfArray();
					this.movieDictionary.Set(StringLookup.Get("", 63370), scale);
					scale.Add(new PdfNumber(value));
					scale.Add(new PdfNumber(1d));
				}
				scale.RemoveAt(0);
				scale.Insert(0, new PdfNumber(value));
			}
		}
		/// <summary>
		/// Same rules as ScaleX but reading the second item, so [2, 3] yields 3.
		/// </summary>
		internal float ScaleY
		{
			get
			{
				if (!(this.movieDictionary[StringLookup.Get("", 58834)] is PdfArray scale))
				{
					return 1f;
				}
				if (scale.Count == 2)
				{
					if (!(scale[1] is PdfNumber number))
					{
						return 1f;
					}
					return (float)number.GetValue();
				}
				scale = new PdfArray();
				this.movieDictionary.Set(StringLookup.Get("", 58834), scale);
				scale.Add(new PdfNumber(1d));
				scale.Add(new PdfNumber(1d));
				return 1f;
			}
			// The second item is removed and the new value appended, so [2, 3] with value 5
			// becomes [2, 5]; a freshly created array ends as [1, value].
			set
			{
				if (!(this.movieDictionary[StringLookup.Get("", 59793)] is PdfArray scale))
				{
					scale = new PdfArray();
					this.movieDictionary.Set(StringLookup.Get("", 59793), scale);
					scale.Add(new PdfNumber(1d));
					scale.Add(new PdfNumber(value));
				}
				scale.RemoveAt(1);
				scale.Add(new PdfNumber(value));
			}
		}
		/// <summary>
		/// A null path becomes an empty string. The file dictionary is built from the path and
		/// nested in a new movie dictionary, then a boolean entry is set to true.
		/// </summary>
		public Movie(string filePath)
		{
			while (true)
			{
				if (filePath == null)
				{
					filePath = "";
				}
				this.fileDictionary = new NamedDictionary(filePath);
				this.movieDictionary = new PdfDictionary2();
				this.movieDictionary.Set(StringLookup.Get("", 58648), this.fileDictionary.GetDictionary());
				break;
			}
			this.movieDictionary.Set(StringLookup.Get("", 60249), new PdfBoolean(true));
		}
		/// <summary>
		/// Keeps the given dictionary as is; fileDictionary stays null until FilePath loads it.
		/// </summary>
		internal Movie(PdfDictionary2 source)
		{
			this.movieDictionary = source;
		}
		internal PdfDictionary2 GetDictionary()
		{
			return this.movieDictionary;
		}
		/// <summary>
		/// Leaves fileDictionary null when the entry is missing or not a dictionary.
		/// </summary>
		private void LoadFileDictionary()
		{
			if (!(this.movieDictionary[StringLookup.Get("", 62105)] is PdfDictionary2 file))
			{
				return;
			}
			this.fileDictionary = new PdfDictionary(file);
		}
	}
}
