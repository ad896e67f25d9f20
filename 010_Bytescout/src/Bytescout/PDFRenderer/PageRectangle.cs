using System;
using System.Drawing;
using PDFCore.Converter;

namespace Bytescout.PDFRenderer
{
	/// <summary>
	/// Page size lookup used by <see cref="BaseRenderer.GetPageRectangle(int, bool)"/>.
	/// </summary>
	internal static class PageRectangle
	{
		/// <summary>
		/// Size in points of the page as it renders: the crop box, or the whole page when the crop box
		/// is ignored or absent.
		/// </summary>
		internal static RectangleF GetScaledPageRect(this PDFConverterBase page, bool ignoreCropBox)
		{
			if (ignoreCropBox)
			{
				page.UseCropBox = false;
				page.PageResetExtractionArea();
			}
			if (page.IsExtractingWholePage())
			{
				return new RectangleF(0, 0, (float) page.Width, (float) page.Height);
			}
			return new RectangleF(0, 0, (float) Math.Abs(page.extractionx1 - page.extractionx0), (float) Math.Abs(page.extractiony1 - page.extractiony0));
		}
	}
}
