using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using Bytescout.PDFExtractor;
using Bytescout.PDFExtractor.OCRExtension;
using Xunit;

namespace PdfSdks.Tests
{
    /// <summary>
    /// OCR through 009's ImageOCR_T4 over the Tesseract stand-in (Debian's tesseract-ocr and
    /// tesseract-ocr-eng/-osd data), and the OCR step of SearchablePDFMaker on a scanned PDF.
    /// </summary>
    public class OcrTests
    {
        internal const string TessData = "/usr/share/tesseract-ocr/5/tessdata";

        /// <summary>
        /// A white 150 dpi page with two lines of large black words.
        /// </summary>
        internal static Bitmap Scan()
        {
            Bitmap bitmap = new Bitmap(1240, 600);
            bitmap.SetResolution(150, 150);
            using (Graphics g = Graphics.FromImage(bitmap))
            using (Font font = new Font(FontFamily.GenericSansSerif, 40, GraphicsUnit.Pixel))
            {
                g.Clear(Color.White);
                g.DrawString("Invoice Number 4711", font, Brushes.Black, 100, 100);
                g.DrawString("Apples delivered today", font, Brushes.Black, 100, 300);
            }
            return bitmap;
        }

        [Fact]
        public void RecognizesWordsWithTheirBoxes()
        {
            using (Bitmap bitmap = Scan())
            using (ImageOCR_T4 ocr = new ImageOCR_T4(TessData, false))
            {
                OCRData[] words = ocr.RecognizeText(bitmap, "eng");
                OCRData invoice = words.First(w => w.Text.Trim() == "Invoice");
                Assert.InRange(invoice.Bounds.X, 95, 110);
                Assert.InRange(invoice.Bounds.Y, 100, 125);
                Assert.InRange(invoice.Bounds.Width, 90, 200);
                Assert.Contains(words, w => w.Text.Trim() == "4711");
                Assert.Contains(words, w => w.Text.Trim() == "delivered" && w.Bounds.Y > 290);
            }
        }

        [Fact]
        public void DetectsAPageTurnedRight()
        {
            using (Bitmap bitmap = Scan())
            using (ImageOCR_T4 ocr = new ImageOCR_T4(TessData, false))
            {
                bitmap.RotateFlip(RotateFlipType.Rotate90FlipNone);
                Orientation orientation;
                float confidence;
                ocr.DetectOrientation(bitmap, TessData, "eng", out orientation, out confidence);
                Assert.Equal(Orientation.West, orientation);
            }
        }

        [Fact]
        public void RecognizesTheWordsOfAScannedPdfPageInPoints()
        {
            byte[] pdf;
            using (Bitmap bitmap = Scan())
                pdf = TablePdf.MakeScanned(bitmap, 150);
            using (SearchablePDFMaker maker = new SearchablePDFMaker())
            {
                maker.LoadDocumentFromStream(new MemoryStream(pdf));
                Assert.True(maker.IsOCRRecommendedForPage(0));
                maker.OCRLanguageDataFolder = TessData;
                maker.OCRResolution = 150;
                List<OCRData> words = maker.RecognizePage(0);
                OCRData invoice = words.First(w => w.Text == "Invoice");
                // 100 px at 150 dpi = 48 pt from the left and top.
                Assert.InRange(invoice.Bounds.X, 44, 54);
                Assert.InRange(invoice.Bounds.Y, 46, 62);
                Assert.Contains(words, w => w.Text == "delivered");

                maker.OCRLanguage = "xyz";
                Assert.Throws<PDFExtractorException>(() => maker.RecognizePage(0));
            }
        }

        [Fact]
        public void MakesAScannedPdfSearchable()
        {
            byte[] pdf;
            using (Bitmap bitmap = Scan())
                pdf = TablePdf.MakeScanned(bitmap, 150);
            MemoryStream output = new MemoryStream();
            using (SearchablePDFMaker maker = new SearchablePDFMaker())
            {
                maker.LoadDocumentFromStream(new MemoryStream(pdf));
                maker.OCRLanguageDataFolder = TessData;
                maker.MakePDFSearchable(output);
            }
            using (TextExtractor extractor = new TextExtractor())
            {
                extractor.LoadDocumentFromStream(new MemoryStream(output.ToArray()));
                string text = extractor.GetText();
                Assert.Contains("Invoice Number 4711", text);
                Assert.Contains("Apples delivered today", text);
                Assert.Contains("PDF Extractor SDK", text);
                Assert.True(text.IndexOf("4711") < text.IndexOf("delivered"));
                Assert.True(extractor.Find(0, "delivered", false));
                // Drawn at 300 px from the top at 150 dpi: 144 pt.
                Assert.InRange(extractor.FoundText.Top, 138, 156);
            }
        }
    }
}
