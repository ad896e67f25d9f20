using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using Bytescout.PDFRenderer;
using PDFCore;
using PDFCore.Imaging;
using PDFCore.Rendering;

namespace Bytescout.BarCodeReader
{
    // PDF input through the PDF renderer library and its engine (PDFCore).
    public partial class Reader
    {
        // AutoDetect renders every page at PDFRenderingResolution (text objects as PDFRenderText says).
        // EmbeddedImagesOnly decodes the images each page draws, as PDFCore does for rendering; pageIndexes gets their pages.
        partial void LoadPdfPages(string fileName, ref List<Bitmap> pages, List<int> pageIndexes)
        {
            if (PDFReadingMode == PDFReadingMode.EmbeddedImagesOnly)
            {
                using (PDFDocument doc = new PDFDocument(new MemoryStream(File.ReadAllBytes(fileName))))
                {
                    pages = new List<Bitmap>();
                    for (int i = 0; i < doc.Pages.Count; i++)
                    {
                        PDFDictionary dict = doc.Pages[i].Dictionary;
                        PDFDocument source = doc;
                        // Forms are parsed into their objects (not rasterized), so the images they draw are found too.
                        PDFContentStreamParser parser = new PDFContentStreamParser("", false, 0, 0, 0, 0, 0, 0, 0, 0, 1.0, 1.0, 0) { rasterizeforms = false };
                        foreach (PDFRenderingSnapshot s in parser.Parse(ref dict, ref source, false, false, null))
                        {
                            if (!s.IsImage || s.IsVector)
                                continue;
                            Bitmap image = null;
                            try
                            {
                                image = PDFImageDecoder.ImageDecode(s.IsImageInline ? s.inlineimage : doc.getObjectFromID(s.ImageID), doc);
                            }
                            catch (Exception)
                            {
                                // an image PDFCore can't decode is skipped, as its converters skip it
                            }
                            if (image == null)
                                continue;
                            pages.Add(ImageFilters.ToArgb(image));
                            pageIndexes.Add(i);
                            image.Dispose();
                        }
                    }
                }
                return;
            }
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
