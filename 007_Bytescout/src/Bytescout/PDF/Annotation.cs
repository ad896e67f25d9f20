using System.Drawing;
using System.Runtime.InteropServices;

namespace Bytescout.PDF
{
	/// <summary>
	/// Base class of annotations and form fields. An annotation is a dictionary on a page; its
	/// position is given from the top left corner of the page (the dictionary keeps the PDF
	/// rectangle, counted from the bottom). An annotation made before it is added to a page keeps
	/// its position and writes the rectangle when the page is set.
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public abstract class Annotation
	{
		internal PdfDictionary2 dictionary;

		internal IDocumentAccessor pageTree;

		internal Page linkedPage;

		private RectangleF bounds;

		internal Annotation(PdfDictionary2 dictionary, IDocumentAccessor document)
		{
			this.dictionary = dictionary;
			pageTree = document;
		}

		internal Annotation(float left, float top, float width, float height, IDocumentAccessor document)
		{
			dictionary = new PdfDictionary2();
			dictionary.Set("Type", new PdfName2("Annot"));
			pageTree = document;
			bounds = new RectangleF(left, top, width, height);
		}

		/// <summary>
		/// Gets the type of the annotation.
		/// </summary>
		public abstract AnnotationType Type { get; }

		/// <summary>
		/// Gets or sets the left position on the page.
		/// </summary>
		public float Left
		{
			get { return Bounds.Left; }
			set { RectangleF r = Bounds; r.X = value; Bounds = r; }
		}

		/// <summary>
		/// Gets or sets the top position on the page.
		/// </summary>
		public float Top
		{
			get { return Bounds.Top; }
			set { RectangleF r = Bounds; r.Y = value; Bounds = r; }
		}

		/// <summary>
		/// Gets or sets the width of the annotation.
		/// </summary>
		public float Width
		{
			get { return Bounds.Width; }
			set { RectangleF r = Bounds; r.Width = value; Bounds = r; }
		}

		/// <summary>
		/// Gets or sets the height of the annotation.
		/// </summary>
		public float Height
		{
			get { return Bounds.Height; }
			set { RectangleF r = Bounds; r.Height = value; Bounds = r; }
		}

		/// <summary>
		/// Gets or sets the colour of the annotation (its border, title bar or icon).
		/// </summary>
		public DeviceColor Color
		{
			get
			{
				PdfArray array = dictionary["C"] as PdfArray;
				return array == null ? null : PdfEnumMapper.PdfArrayToDeviceColor(array);
			}
			set
			{
				if (value == null)
					dictionary.Remove("C");
				else
					dictionary.Set("C", PdfEnumMapper.DeviceColorToPdfArray(value));
				RefreshAppearance();
			}
		}

		/// <summary>
		/// Gets or sets the text of the annotation.
		/// </summary>
		public string Contents
		{
			get
			{
				PdfString text = dictionary["Contents"] as PdfString;
				return text == null ? "" : text.ToString();
			}
			set
			{
				if (value == null)
					dictionary.Remove("Contents");
				else
					dictionary.Set("Contents", new PdfString(value));
			}
		}

		internal PdfDictionary2 BaseDictionary => dictionary;

		private RectangleF Bounds
		{
			get
			{
				PdfArray rect = dictionary["Rect"] as PdfArray;
				if (rect == null || rect.Count < 4 || linkedPage == null)
					return bounds;
				float x1 = (float)(rect[0] as PdfNumber).GetValue();
				float y1 = (float)(rect[1] as PdfNumber).GetValue();
				float x2 = (float)(rect[2] as PdfNumber).GetValue();
				float y2 = (float)(rect[3] as PdfNumber).GetValue();
				float pageTop = linkedPage.PageBox.Bottom;
				return new RectangleF(System.Math.Min(x1, x2), pageTop - System.Math.Max(y1, y2), System.Math.Abs(x2 - x1), System.Math.Abs(y2 - y1));
			}
			set
			{
				bounds = value;
				WriteRectangle();
				RefreshAppearance();
			}
		}

		/// <summary>
		/// Links the annotation to its page: the rectangle is written in the page's coordinates.
		/// </summary>
		internal void SetPage(Page page, bool autoUpdateAnnotationAppearance)
		{
			if (linkedPage != null && page != linkedPage && dictionary["Rect"] != null)
				bounds = Bounds;
			linkedPage = page;
			if (page == null)
				return;
			dictionary.Set("P", page.GetPageDictionary());
			WriteRectangle();
			if (autoUpdateAnnotationAppearance)
				RefreshAppearance();
		}

		private void WriteRectangle()
		{
			if (linkedPage == null)
				return;
			float pageTop = linkedPage.PageBox.Bottom;
			PdfArray rect = new PdfArray();
			rect.Add(new PdfNumber(bounds.Left));
			rect.Add(new PdfNumber(pageTop - bounds.Bottom));
			rect.Add(new PdfNumber(bounds.Right));
			rect.Add(new PdfNumber(pageTop - bounds.Top));
			dictionary.Set("Rect", rect);
		}

		internal abstract Annotation CloneForPage(IDocumentAccessor document, Page page);

		internal abstract void SetDocument(IDocumentAccessor document);

		internal abstract void RefreshAppearance();
	}
}
