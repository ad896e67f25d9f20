using System.Collections.Generic;
using System.Drawing;
using PDFCore;

namespace Bytescout.PDFExtractor
{
	public partial class TextExtractor
	{
		/// <summary>The extractor whose loaded document the removers write.</summary>
		internal BaseExtractor master { get { return this; } }

		internal BaseExtractor RawDocument { get { return this; } }

		/// <summary>The loaded document as pages to render.</summary>
		internal Document RenderedPages { get { return _sourceDocument; } }

		/// <summary>The licence state and usage counters.</summary>
		internal DocumentFinisher ProgressInfo { get { return licenseManager; } }

		/// <summary>The pages with the images they draw.</summary>
		internal PageImageLayouts pages { get { return new PageImageLayouts(this); } }

		/// <summary>
		/// The vector paths of the page that meet the extraction area (all of them when no area is set).
		/// </summary>
		internal PageGraphics FindPage(int pageIndex)
		{
			CheckDocumentLoaded();
			PageGraphics graphics = new PageGraphics();
			GraphicsGroup group = new GraphicsGroup();
			foreach (CellPlacement operation in PageContentScanner.Scan(Document, pageIndex))
				if (operation.Kind == 'V' && (ExtractionArea == RectangleF.Empty || ExtractionArea.IntersectsWith(operation.Bounds)))
					group.Items.Add(operation);
			graphics.Groups.Add(group);
			return graphics;
		}

		internal PageGraphics GetPageGraphicsInArea(int pageIndex)
		{
			return FindPage(pageIndex);
		}

		/// <summary>
		/// The last image drawn under the point (page points from the top-left corner); an empty placement when there is none.
		/// </summary>
		internal CellPlacement GetImageAtPoint(int pageIndex, PointF point)
		{
			CheckDocumentLoaded();
			CellPlacement found = new CellPlacement();
			foreach (CellPlacement operation in PageContentScanner.Scan(Document, pageIndex))
				if (operation.Kind == 'I' && operation.Bounds.Contains(point))
					found = operation;
			return found;
		}

		/// <summary>
		/// The images drawn wholly inside the rectangle (page points from the top-left corner).
		/// </summary>
		internal List<CellPlacement> GetImagesInArea(int pageIndex, RectangleF rectangle)
		{
			CheckDocumentLoaded();
			List<CellPlacement> found = new List<CellPlacement>();
			foreach (CellPlacement operation in PageContentScanner.Scan(Document, pageIndex))
				if (operation.Kind == 'I' && rectangle.Contains(operation.Bounds))
					found.Add(operation);
			return found;
		}
	}

	/// <summary>
	/// The page layouts the remover reads images from, by page index.
	/// </summary>
	internal class PageImageLayouts
	{
		private readonly TextExtractor extractor;

		internal PageImageLayouts(TextExtractor extractor)
		{
			this.extractor = extractor;
		}

		internal GraphLayout this[int pageIndex]
		{
			get
			{
				extractor.CheckDocumentLoaded();
				PDFDocument doc = extractor.Document;
				RectangleF box = PageContentScanner.PageBox(doc, doc.Pages[pageIndex].Dictionary);
				GraphLayout layout = new GraphLayout { PageHeight = box.Height, MinGap = box.Left, MaxGap = box.Top };
				foreach (CellPlacement operation in PageContentScanner.Scan(doc, pageIndex))
					if (operation.Kind == 'I')
						layout.PageImages.Add(new Grid(operation));
				return layout;
			}
		}
	}

	internal partial class SearchResultElement
	{
		private PDFDocument sourceDocument;
		private List<CellPlacement> placements;
		private string searchableText;

		/// <summary>The page the element was found on.</summary>
		internal int MatchedPageIndex;

		/// <summary>
		/// Records the document and page the element was found on (the remover reads the page's content from them).
		/// </summary>
		internal void SetSource(PDFDocument document, int pageIndex)
		{
			sourceDocument = document;
			MatchedPageIndex = pageIndex;
			placements = null;
			placements = Placements;
		}

		/// <summary>
		/// The text-showing operations of the page that the element's bounds meet.
		/// </summary>
		internal List<CellPlacement> Placements
		{
			get
			{
				if (placements == null)
				{
					placements = new List<CellPlacement>();
					if (sourceDocument != null)
						foreach (CellPlacement operation in PageContentScanner.Scan(sourceDocument, MatchedPageIndex))
							if (operation.Kind == 'T' && operation.Bounds.IntersectsWith(RectangleF.Inflate(Bounds, -0.5f, -0.5f)))
								placements.Add(operation);
				}
				return placements;
			}
		}

		internal List<CellPlacement> Characters { get { return Placements; } }

		/// <summary>The element's text, with the parts already in a removal list blanked.</summary>
		internal string SearchableText
		{
			get { return searchableText ?? (searchableText = Text); }
			set { searchableText = value; }
		}

		/// <summary>
		/// Text to draw again where the removed operations stood: none, the operations that the element meets are removed whole.
		/// </summary>
		internal string MatchedText { get { return null; } }

		internal double MatchedFontSize { get { return FontSize; } }
	}

	internal partial class DocumentFinisher
	{
		internal long ExtraUnits;
		internal long ProgressMaximum;
		internal long ProgressValue;

		internal bool IsDemo { get { return isDemoRestrictionsEnabled; } }

		/// <summary>Output of a demo run is not stamped as licensed.</summary>
		internal bool EscapePDFExtract { get { return isDemoRestrictionsEnabled; } }

		internal void SetMomentalConversionNeeds(long pages)
		{
			SetRemainingPagesCounter(pages);
		}

		internal void SetMomentalExtraNeeds(long units)
		{
			ExtraUnits += units;
		}

		internal void SetProgressMaximum(long maximum)
		{
			ProgressMaximum = maximum;
		}

		internal void SetProgressValue(long value)
		{
			ProgressValue = value;
		}

		internal static void Complete(PdfDocument document)
		{
			addAttributesToPdf(document);
		}

		internal static void DeployLicense(PdfDocument document)
		{
			addAttributesToPdf(document);
		}
	}
}

internal partial class GraphLayout
{
	internal readonly List<Grid> PageImages = new List<Grid>();
	internal double PageHeight;
	internal double MinGap, MaxGap;

	/// <summary>
	/// The images the page draws.
	/// </summary>
	internal List<Grid> GetImages(bool external, bool inline, bool masks, object filter)
	{
		return PageImages;
	}
}

internal partial class Grid
{
	/// <summary>An image drawn on the page, by the operation that draws it.</summary>
	internal Grid(Bytescout.PDFExtractor.CellPlacement image) : this((PDFCore.Rendering.PDFRenderingSnapshotGroup)null)
	{
		IsExternal = true;
		Name = image.Name;
		Frame = image.Frame;
		References = new List<Bytescout.PDFExtractor.CellPlacement> { image };
	}

	internal bool IsExternal;
	internal string Name;
	internal RectangleF Frame;
	internal List<Bytescout.PDFExtractor.CellPlacement> References;
}
