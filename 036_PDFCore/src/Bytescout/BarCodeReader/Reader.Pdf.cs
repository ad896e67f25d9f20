using System.Collections.Generic;
using System.Drawing;
using Bytescout.PDFRenderer;

namespace Bytescout.BarCodeReader
{
    // PDF input through the PDF renderer library.
    public partial class Reader
    {
        // AutoDetect renders every page at PDFRenderingResolution (text objects as PDFRenderText says).
        // EmbeddedImagesOnly needs the extraction of embedded images, which is not built: pages stay null.
        partial void LoadPdfPages(string fileName, ref List<Bitmap> pages)
        {
            if (PDFReadingMode != PDFReadingMode.AutoDetect)
                return;
            using (RasterRenderer renderer = new RasterRenderer())
            {
                renderer.LoadDocumentFromFile(fileName);
                RenderingOptions options = new RenderingOptions { RenderTextObjects = PDFRenderText };
                pages = new List<Bitmap>();
                for (int i = 0; i < renderer.GetPageCount(); i++)
                {
                    using (Image page = renderer.GetImage(i, PDFRenderingResolution, options))
                        pages.Add(ImageFilters.ToArgb(page));
                }
            }
        }
    }
}
