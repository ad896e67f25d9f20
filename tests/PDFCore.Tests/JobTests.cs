using System;
using System.Drawing;
using System.IO;
using PDFCore.Converter;
using PDFCore.Utils;
using Xunit;

namespace PDFCore.Tests
{
    /// <summary>
    /// One test a job, through the converters the engine's callers use, on PDFs made by
    /// Ghostscript (Data/) or written by TestPdf.
    /// </summary>
    public class JobTests
    {
        private static PDFDocument OpenData(string name, string password = "")
        {
            return new PDFDocument(new MemoryStream(File.ReadAllBytes(Path.Combine("Data", name))), password);
        }

        [Fact]
        public void ExtractsTextOfAPdfMadeElsewhere()
        {
            PDFDocument doc = OpenData("ghostscript.pdf");
            Assert.Equal(2, doc.Pages.Count);
            string[] lines = PDFTextConverter.getTextPage(doc.Pages[0].Id, doc).Parse().Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal("Invoice 2024", lines[0].Trim());
            Assert.Equal("Total amount: 42.50 EUR", lines[1].Trim());
            Assert.Contains("Second page text", PDFTextConverter.getTextPage(doc.Pages[1].Id, doc).Parse());

            // an extraction area (from the top left, in points) keeps only the text inside it
            PDFTextConverter area = PDFTextConverter.getTextPage(doc.Pages[0].Id, doc);
            area.PageSetExtractionArea(10, 70, 280, 30);
            Assert.Equal("Total amount: 42.50 EUR", area.Parse().Trim());
        }

        [Fact]
        public void RendersPageWithTextAndShapes()
        {
            PDFDocument doc = OpenData("ghostscript.pdf");
            byte[] png = PDFImageConverter.getImagePage(doc.Pages[0].Id, doc, PDFUtils.ImageType.png).Parse();
            using (Bitmap bmp = new Bitmap(new MemoryStream(png)))
            {
                // The page is 300 x 200 pt; the text sits at y 140 (from the bottom), the blue
                // rectangle at x 200..260, y 20..60.
                double sx = bmp.Width / 300.0, sy = bmp.Height / 200.0;
                Assert.True(CountDark(bmp, (int)(20 * sx), (int)(40 * sy), (int)(130 * sx), (int)(60 * sy)) > 100);
                Assert.Equal(0, CountDark(bmp, (int)(20 * sx), (int)(160 * sy), (int)(180 * sx), (int)(195 * sy)));
                Color blue = bmp.GetPixel((int)(230 * sx), (int)(160 * sy));
                Assert.True(blue.B > 200 && blue.R < 50 && blue.G < 50);
            }
        }

        [Fact]
        public void RendersAnAreaOfThePage()
        {
            PDFDocument doc = TestPdf.Open(TestPdf.WithPages(false, "0 0 1 rg 150 20 100 60 re f").Build());
            PDFImageConverter converter = PDFImageConverter.getImagePage(doc.Pages[0].Id, doc, PDFUtils.ImageType.png);
            // 120 x 80 pt from (140, 110) from the top left: the blue rectangle with a white margin
            converter.PageSetExtractionArea(140, 110, 120, 80);
            using (Bitmap bmp = new Bitmap(new MemoryStream(converter.Parse())))
            {
                Color centre = bmp.GetPixel(bmp.Width / 2, bmp.Height / 2), corner = bmp.GetPixel(1, 1);
                Assert.True(centre.B > 200 && centre.R < 50 && centre.A == 255);
                Assert.True(corner.R > 200 && corner.G > 200 && corner.A == 255);
            }
        }

        [Fact]
        public void DrawsTheDashSetByAGraphicsState()
        {
            TestPdf pdf = TestPdf.WithPages(false, "/G1 gs 6 w 0 100 m 300 100 l S");
            pdf.SetPageResources(0, "<</ExtGState<</G1<</D[[20 20] 0]>>>>>>");
            PDFDocument doc = TestPdf.Open(pdf.Build());
            using (Bitmap bmp = new Bitmap(new MemoryStream(PDFImageConverter.getImagePage(doc.Pages[0].Id, doc, PDFUtils.ImageType.png).Parse())))
            {
                // a dash from x 0 to 20, a gap from 20 to 40
                double sx = bmp.Width / 300.0;
                int y = bmp.Height / 2;
                Assert.True(CountDark(bmp, (int)(5 * sx), y - 1, (int)(15 * sx), y + 1) > 0);
                Assert.Equal(0, CountDark(bmp, (int)(25 * sx), y - 1, (int)(35 * sx), y + 1));
            }
        }

        [Fact]
        public void RendersShadingColours()
        {
            // axial red to blue through a sampled function with 16-bit big-endian samples;
            // radial from a red circle of radius 90 to a blue point at its centre
            string[] shadings = {
                "<</ShadingType 2/ColorSpace/DeviceRGB/Coords[0 0 300 0]/Function 6 0 R>>",
                "<</ShadingType 3/ColorSpace/DeviceRGB/Coords[150 100 90 150 100 0]/Function<</FunctionType 2/Domain[0 1]/C0[1 0 0]/C1[0 0 1]/N 1>>/Extend[true true]>>" };
            foreach (string shading in shadings)
            {
                TestPdf pdf = TestPdf.WithPages(false, "/Pattern cs /P0 scn 0 0 300 200 re f");
                pdf.AddStream("<</FunctionType 0/Domain[0 1]/Range[0 1 0 1 0 1]/Size[2]/BitsPerSample 16>>", new byte[] { 0xFF, 0, 0, 0x10, 0, 0x10, 0, 0x10, 0, 0x10, 0xFF, 0 });
                pdf.SetPageResources(0, "<</Font<</F1 3 0 R>>/Pattern<</P0 " + pdf.Add("<</Type/Pattern/PatternType 2/Shading " + shading + ">>") + " 0 R>>>>");
                PDFDocument doc = TestPdf.Open(pdf.Build());
                using (Bitmap bmp = new Bitmap(new MemoryStream(PDFImageConverter.getImagePage(doc.Pages[0].Id, doc, PDFUtils.ImageType.png).Parse())))
                {
                    Color left = bmp.GetPixel(bmp.Width / 60, bmp.Height / 2), centre = bmp.GetPixel(bmp.Width / 2, bmp.Height / 2);
                    Assert.True(left.R > 200 && left.B < 50, shading);
                    Assert.True(centre.B > 200 && centre.R < 50 || shading.Contains("ShadingType 2"), shading);
                }
            }
        }

        [Fact]
        public void RendersShadingWithOneBitSamples()
        {
            // samples 1 0 0 (red) and 0 0 1 (blue) packed from the high bit: 1000 0100
            TestPdf pdf = TestPdf.WithPages(false, "/Pattern cs /P0 scn 0 0 300 200 re f");
            pdf.AddStream("<</FunctionType 0/Domain[0 1]/Range[0 1 0 1 0 1]/Size[2]/BitsPerSample 1>>", new byte[] { 0x84 });
            pdf.SetPageResources(0, "<</Pattern<</P0 " + pdf.Add("<</Type/Pattern/PatternType 2/Shading<</ShadingType 2/ColorSpace/DeviceRGB/Coords[0 0 300 0]/Function 6 0 R>>>>") + " 0 R>>>>");
            PDFDocument doc = TestPdf.Open(pdf.Build());
            using (Bitmap bmp = new Bitmap(new MemoryStream(PDFImageConverter.getImagePage(doc.Pages[0].Id, doc, PDFUtils.ImageType.png).Parse())))
            {
                Color left = bmp.GetPixel(bmp.Width / 60, bmp.Height / 2), right = bmp.GetPixel(bmp.Width - bmp.Width / 60, bmp.Height / 2);
                Assert.True(left.R > 200 && left.B < 50 && right.B > 200 && right.R < 50, left + " " + right);
            }
        }

        [Fact]
        public void RendersTilingPatternOverPageContent()
        {
            // 10 x 10 cells 20 pt apart that draw nothing: the red under the pattern shows
            // everywhere, also with the BBox given top first
            foreach (string bbox in new[] { "[0 0 10 10]", "[0 10 10 0]" })
            {
                TestPdf pdf = TestPdf.WithPages(false, "1 0 0 rg 0 0 300 200 re f /Pattern cs /P0 scn 0 0 300 200 re f");
                pdf.SetPageResources(0, "<</Pattern<</P0 " + pdf.AddStream("<</Type/Pattern/PatternType 1/PaintType 1/TilingType 1/BBox" + bbox + "/XStep 20/YStep 20/Resources<<>>>>", TestPdf.Latin("n")) + " 0 R>>>>");
                PDFDocument doc = TestPdf.Open(pdf.Build());
                byte[] png = PDFImageConverter.getImagePage(doc.Pages[0].Id, doc, PDFUtils.ImageType.png).Parse();
                Assert.NotNull(png);
                using (Bitmap bmp = new Bitmap(new MemoryStream(png)))
                    for (int y = 0; y < bmp.Height; y += 4)
                        for (int x = 0; x < bmp.Width; x += 4)
                            Assert.True(bmp.GetPixel(x, y).R > 200 && bmp.GetPixel(x, y).G < 60, bbox + " " + x + "," + y);
            }
        }

        private static int CountDark(Bitmap bmp, int x0, int y0, int x1, int y1)
        {
            int n = 0;
            for (int y = y0; y < y1; y++)
                for (int x = x0; x < x1; x++)
                {
                    Color c = bmp.GetPixel(x, y);
                    if (c.A > 128 && c.R < 100 && c.G < 100 && c.B < 100)
                        n++;
                }
            return n;
        }

        [Fact]
        public void ConvertsPageToHtml()
        {
            PDFDocument doc = OpenData("ghostscript.pdf");
            Assert.Contains("Invoice 2024", PDFHTMLConverter.getHTMLPage(doc.Pages[0].Id, doc, PDFUtils.ImageType.png).Parse());
            PDFCSSConverter css = PDFCSSConverter.getCSSPage(doc.Pages[0].Id, doc, PDFUtils.ImageType.png);
            Assert.Contains("Total amount: 42.50 EUR", css.Parse());
            // a converter kept between calls gives the page again
            Assert.Contains("Total amount: 42.50 EUR", css.Parse());
            Assert.Contains("Total amount: 42.50 EUR", css.Parse());
            Assert.Contains("Invoice 2024", PDFWordHTMLConverter.getWordHTMLPage(doc.Pages[0].Id, doc, PDFUtils.ImageType.png).Parse());
        }

        [Fact]
        public void PlacesStampAppearanceInItsRectangle()
        {
            TestPdf pdf = TestPdf.WithPages(false, "BT /F1 12 Tf 20 20 Td (Body) Tj ET");
            int appearance = pdf.AddStream("<</Type/XObject/Subtype/Form/BBox[0 0 100 40]/Resources<</Font<</F1 3 0 R>>>>>>", TestPdf.Latin("BT /F1 12 Tf 5 10 Td (Stamped) Tj ET"));
            pdf.SetPageResources(0, "<</Font<</F1 3 0 R>>>>/Annots[" + pdf.Add("<</Type/Annot/Subtype/Stamp/Rect[150 120 250 160]/AP<</N " + appearance + " 0 R>>>>") + " 0 R]");
            PDFDocument doc = TestPdf.Open(pdf.Build());
            // the stamp's text sits at y 130, above the body text at y 20
            string text = PDFTextConverter.getTextPage(doc.Pages[0].Id, doc).Parse();
            Assert.True(text.LastIndexOf("Stamped") < text.IndexOf("Body"), text);
        }

        [Fact]
        public void SearchFindsTextWithItsBounds()
        {
            PDFDocument doc = OpenData("ghostscript.pdf");
            PDFTextConverter converter = PDFTextConverter.getTextPage(doc.Pages[0].Id, doc);
            SearchResult found = converter.FindNew("Total", true, false);
            Assert.NotNull(found);
            Assert.Equal("Total", found.FoundText);
            // "Total" is set in 12 pt Helvetica at x 20, baseline 110.
            Assert.InRange(found.Left, 18, 22);
            Assert.InRange(found.Right, 45, 55);
            Assert.InRange(found.Bottom, 100, 125);
            Assert.Null(converter.FindNext(true));
            Assert.Null(converter.FindNew("missing", true, false));
            // after the grouping is reset (the extraction area changed) the search text is built again
            converter.PageSetExtractionArea(0, 0, 300, 60);
            converter.ResetGroupedObjects();
            Assert.Null(converter.FindNew("Total", true, false));
            converter.PageResetExtractionArea();
            converter.ResetGroupedObjects();
            Assert.NotNull(converter.FindNew("Total", true, false));
        }

        [Fact]
        public void OpensEncryptedDocumentWithUserOrOwnerPassword()
        {
            foreach (string password in new[] { "secret", "owner" })
            {
                PDFDocument doc = OpenData("encrypted.pdf", password);
                Assert.Contains("Invoice 2024", PDFTextConverter.getTextPage(doc.Pages[0].Id, doc).Parse());
                PDFDictionary info = doc.getDictionaryFromString(doc.Trailer["/Info"]);
                Assert.Contains("Ghostscript", doc.StringReader(info["/Producer"]));
                Assert.True(doc.CanCopy);
            }
            Assert.Throws<InvalidPasswordException>(() => OpenData("encrypted.pdf", "wrong"));
            Assert.Throws<InvalidPasswordException>(() => OpenData("encrypted.pdf"));
        }

        [Fact]
        public void OptimizerReplacesUnusedImagesAndOutputReopens()
        {
            TestPdf pdf = TestPdf.WithPages(false, "q 10 0 0 10 50 50 cm /Im1 Do Q BT /F1 12 Tf 20 20 Td (Kept text) Tj ET");
            int used = pdf.AddStream("<</Type/XObject/Subtype/Image/Width 2/Height 1/ColorSpace/DeviceGray/BitsPerComponent 8>>", new byte[] { 0, 255 });
            pdf.AddStream("<</Type/XObject/Subtype/Image/Width 2/Height 1/ColorSpace/DeviceGray/BitsPerComponent 8>>", new byte[] { 9, 9 });
            pdf.SetPageResources(0, "<</Font<</F1 3 0 R>>/XObject<</Im1 " + used + " 0 R>>>>");
            PDFDocument doc = TestPdf.Open(pdf.Build());
            Assert.Equal(2, doc.PDFImageObjects.Count);

            PDFOptimizer optimizer = new PDFOptimizer(doc);
            optimizer.Optimize();
            MemoryStream output = new MemoryStream();
            optimizer.SaveOptimizedDocumentToStream(output);

            // The unused image is replaced by a small dummy image; the used one stays.
            PDFDocument optimized = new PDFDocument(new MemoryStream(output.ToArray()));
            Assert.Equal(2, optimized.findWidth(optimized.getObjectFromID(used).Dictionary));
            Assert.Equal(5, optimized.findWidth(optimized.getObjectFromID(used + 1).Dictionary));
            Assert.Contains("Kept text", PDFTextConverter.getTextPage(optimized.Pages[0].Id, optimized).Parse());
        }
    }
}
