using System.Drawing;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Bytescout.PDFExtractor;
using Xunit;

namespace PdfSdks.Tests
{
    /// <summary>
    /// Removing text, images and vectors from pages (008 Remover and Remover2).
    /// </summary>
    public class RemoverTests
    {
        private static readonly byte[] Invoice = TablePdf.Make(
            new[] { new[] { "Name", "Alice" }, new[] { "Total", "120.00" } },
            new[] { new[] { "Total", "7" } });

        [Fact]
        public void RemovesTextInAreaThenFoundText()
        {
            using (Remover remover = new Remover())
            {
                remover.LoadDocumentFromStream(new MemoryStream(Invoice));
                MemoryStream area = new MemoryStream(), found = new MemoryStream();
                Assert.True(remover.RemoveText(0, new RectangleF(180, 20, 100, 30), area));
                Assert.True(remover.RemoveText(0, "Total", false, found));
                Assert.Equal(new[] { "Name Total 120.00", "Total 7" }, PageTexts(area.ToArray()));
                Assert.Equal(new[] { "Name Alice 120.00", "Total 7" }, PageTexts(found.ToArray()));
            }
        }

        [Fact]
        public void RemovesSearchResultsAndRefusesAnEmptyList()
        {
            using (Remover2 remover = new Remover2())
            using (TextExtractor extractor = new TextExtractor())
            {
                remover.LoadDocumentFromStream(new MemoryStream(Invoice));
                Assert.Throws<PDFExtractorException>(() => remover.PerformRemoval(new MemoryStream()));
                extractor.LoadDocumentFromStream(new MemoryStream(Invoice));
                Assert.True(extractor.Find(1, "7", false));
                remover.AddTextToRemove(extractor.FoundText);
                MemoryStream output = new MemoryStream();
                remover.PerformRemoval(output);
                Assert.Equal(new[] { "Name Alice Total 120.00", "Total" }, PageTexts(output.ToArray()));
            }
        }

        [Fact]
        public void Remover2RemovesTextInArea()
        {
            using (Remover2 remover = new Remover2())
            {
                remover.LoadDocumentFromStream(new MemoryStream(Invoice));
                Assert.True(remover.AddTextToRemove(0, new[] { new RectangleF(180, 20, 100, 30) }));
                MemoryStream output = new MemoryStream();
                remover.PerformRemoval(output);
                Assert.Equal(new[] { "Name Total 120.00", "Total 7" }, PageTexts(output.ToArray()));
            }
        }

        [Fact]
        public void MasksRemovedTextWithRectangle()
        {
            using (Remover2 remover = new Remover2 { MaskRemovedText = true, MaskColor = Color.Red })
            {
                remover.LoadDocumentFromStream(new MemoryStream(Invoice));
                Assert.True(remover.AddTextToRemove(0, new[] { "Alice", "120.00" }, true));
                MemoryStream output = new MemoryStream();
                remover.PerformRemoval(output);
                Assert.Equal(new[] { "Name Total", "Total 7" }, PageTexts(output.ToArray()));
                using (Bitmap page = Render(output.ToArray()))
                {
                    Color c = page.GetPixel((int)(205 * 150 / 72f), (int)(38 * 150 / 72f));
                    Assert.True(c.R > 200 && c.G < 60 && c.B < 60, c.ToString());
                }
            }
        }

        [Fact]
        public void RasterizesPagesWithRemovedText()
        {
            using (Remover2 remover = new Remover2 { MakePDFUnsearchable = true, RenderingResolution = 100 })
            {
                remover.LoadDocumentFromStream(new MemoryStream(Invoice));
                Assert.True(remover.AddTextToRemove(0, "Alice", true));
                MemoryStream output = new MemoryStream();
                remover.PerformRemoval(output);
                Assert.Equal(new[] { "", "Total 7" }, PageTexts(output.ToArray()));
                using (Bitmap page = Render(output.ToArray()))
                {
                    Assert.True(IsDark(page, 50, 40, 30));
                    Assert.False(IsDark(page, 200, 40, 30));
                }
            }
        }

        [Fact]
        public void RemovesImagesAndVectors()
        {
            byte[] pdf = DrawingPdf();
            using (Remover2 remover = new Remover2())
            {
                remover.LoadDocumentFromStream(new MemoryStream(pdf));
                remover.AddImageToRemove(0, 100, 150);
                remover.AddVectorsToRemove(0, 300, 100, 200, 100);
                MemoryStream output = new MemoryStream();
                remover.PerformRemoval(output);
                using (Bitmap before = Render(pdf))
                using (Bitmap after = Render(output.ToArray()))
                {
                    Assert.True(IsDark(before, 100, 150) && IsDark(before, 400, 150) && IsDark(before, 100, 400));
                    Assert.False(IsDark(after, 100, 150));
                    Assert.False(IsDark(after, 400, 150));
                    Assert.True(IsDark(after, 100, 400));
                }
            }
        }

        [Fact]
        public void RemoverWritesPageWithoutImageOrVectors()
        {
            byte[] pdf = DrawingPdf();
            using (Remover remover = new Remover())
            {
                remover.LoadDocumentFromStream(new MemoryStream(pdf));
                MemoryStream withoutImage = new MemoryStream(), withoutVectors = new MemoryStream();
                remover.RemoveImage(0, new PointF(100, 150), withoutImage);
                remover.RemoveVectors(0, new RectangleF(0, 300, 600, 200), withoutVectors);
                using (Bitmap page = Render(withoutImage.ToArray()))
                    Assert.Equal(new[] { false, true, true }, new[] { IsDark(page, 100, 150), IsDark(page, 400, 150), IsDark(page, 100, 400) });
                using (Bitmap page = Render(withoutVectors.ToArray()))
                    Assert.Equal(new[] { true, true, false }, new[] { IsDark(page, 100, 150), IsDark(page, 400, 150), IsDark(page, 100, 400) });
            }
        }

        private static bool IsDark(Bitmap page, float x, float y)
        {
            Color c = page.GetPixel((int)(x * 150 / 72f), (int)(y * 150 / 72f));
            return c.R + c.G + c.B < 200;
        }

        /// <summary>
        /// Whether any pixel of the row of text from x to x + width (points) at y is dark.
        /// </summary>
        private static bool IsDark(Bitmap page, float x, float y, float width)
        {
            for (float at = x; at < x + width; at += 0.5f)
                if (IsDark(page, at, y))
                    return true;
            return false;
        }

        /// <summary>
        /// A page with a black image at (50,100)-(150,200), a filled rectangle at (350,100)-(450,200)
        /// and another at (50,350)-(150,450), in points from the top-left corner.
        /// </summary>
        private static byte[] DrawingPdf()
        {
            string content = "q 100 0 0 100 50 592 cm /Im1 Do Q 0 g 350 592 100 100 re f 50 342 100 100 re f";
            string[] objects =
            {
                "<</Type/Catalog/Pages 2 0 R>>",
                "<</Type/Pages/Kids[3 0 R]/Count 1>>",
                "<</Type/Page/Parent 2 0 R/MediaBox[0 0 612 792]/Resources<</XObject<</Im1 5 0 R>>>>/Contents 4 0 R>>",
                "<</Length " + content.Length + ">>stream\n" + content + "\nendstream",
                "<</Type/XObject/Subtype/Image/Width 2/Height 2/ColorSpace/DeviceGray/BitsPerComponent 8/Length 4>>stream\n\0\0\0\0\nendstream"
            };
            StringBuilder output = new StringBuilder("%PDF-1.4\n");
            StringBuilder xref = new StringBuilder("xref\n0 6\n0000000000 65535 f \n");
            for (int i = 0; i < objects.Length; i++)
            {
                xref.Append(output.Length.ToString("D10")).Append(" 00000 n \n");
                output.Append(i + 1).Append(" 0 obj\n").Append(objects[i]).Append("\nendobj\n");
            }
            int start = output.Length;
            output.Append(xref).Append("trailer\n<</Size 6/Root 1 0 R>>\nstartxref\n").Append(start).Append("\n%%EOF\n");
            return Encoding.GetEncoding(28591).GetBytes(output.ToString());
        }

        private static Bitmap Render(byte[] pdf)
        {
            using (TextExtractor extractor = new TextExtractor())
            {
                extractor.LoadDocumentFromStream(new MemoryStream(pdf));
                using (PageImage page = PageImage.create(0, extractor.RenderedPages, Geometry.ImageType.png))
                    return (Bitmap)UnsearchablePDFMaker.RenderPageImage(page, 150, false);
            }
        }

        private static string[] PageTexts(byte[] pdf)
        {
            using (TextExtractor extractor = new TextExtractor())
            {
                extractor.LoadDocumentFromStream(new MemoryStream(pdf));
                string[] texts = new string[extractor.GetPageCount()];
                for (int i = 0; i < texts.Length; i++)
                    texts[i] = Regex.Replace(extractor.GetTextFromPage(i).Trim(), @"\s+", " ");
                return texts;
            }
        }
    }
}
