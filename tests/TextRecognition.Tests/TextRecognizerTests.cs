using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using ByteScout.TextRecognition;
using Newtonsoft.Json.Linq;
using Xunit;

namespace TextRecognition.Tests
{
    public class TextRecognizerTests
    {
        const string TessData = "/usr/share/tesseract-ocr/5/tessdata";
        const string TrialObjectText = "If you need OCR functions";

        static readonly string[] Lines =
        {
            "QUICK BROWN FOX JUMPS OVER",
            "LAZY DOGS WHILE SEVEN WIZARDS",
            "HAPPILY BOX THIRTY NEW JUGS",
            "GARDEN TABLE WINDOW PAPER RIVER",
            "MONDAY ORANGE PLANET SILVER CANDLE",
        };

        static Bitmap DrawPage(params string[] lines)
        {
            var bitmap = new Bitmap(1100, 120 + 80 * lines.Length, PixelFormat.Format32bppArgb);
            bitmap.SetResolution(150, 150);
            using (var g = Graphics.FromImage(bitmap))
            using (var font = new Font("DejaVu Sans", 40, FontStyle.Regular, GraphicsUnit.Pixel))
            {
                g.Clear(Color.White);
                for (int i = 0; i < lines.Length; i++)
                    g.DrawString(lines[i], font, Brushes.Black, 60, 60 + 80 * i);
            }
            return bitmap;
        }

        static TextRecognizer NewRecognizer()
        {
            return new TextRecognizer { OCRLanguageDataFolder = TessData };
        }

        static string[] Words(params string[] lines)
        {
            return string.Join(" ", lines).Split(' ');
        }

        static List<OCRObject> Objects(TextRecognizer recognizer, OCRObjectType type)
        {
            return recognizer.GetOCRObjects(0, type).GetGenericList().ToList();
        }

        static List<string> RealTexts(IEnumerable<OCRObject> objects)
        {
            return objects.Select(o => o.Text).Where(t => !t.StartsWith(TrialObjectText)).ToList();
        }

        [Fact]
        public void GetTextOfPngFileHasTheWordsAndTheTrialNotice()
        {
            string file = Path.Combine(Path.GetTempPath(), "tr-words.png");
            using (var page = DrawPage(Lines))
                page.Save(file, ImageFormat.Png);

            using (var recognizer = NewRecognizer())
            {
                recognizer.LoadDocument(file);
                string text = recognizer.GetText();
                var words = Words(Lines);
                Assert.True(words.Count(w => text.Contains(w)) >= words.Length / 3, text);
                Assert.Contains("Trial version is limited to 180 days", text);
                Assert.Equal("trial", recognizer.LicenseInfo.LicenseType);
            }
        }

        [Fact]
        public void PlainTextOptionsGiveOneLinePerRowAndSaveText()
        {
            using (var page = DrawPage(Lines[0], Lines[1]))
            using (var recognizer = NewRecognizer())
            {
                recognizer.LoadDocument(page);
                recognizer.KeepTextFormatting = false;
                var output = new MemoryStream();
                recognizer.SaveText(output, 0, -1, Encoding.UTF8);
                string text = Encoding.UTF8.GetString(output.ToArray()).TrimStart('\uFEFF');
                var rows = text.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                // the text rows (without the layout's leading spaces), then the trial notice
                Assert.True(rows.Length >= 2, text);
                Assert.False(text.StartsWith(" "), text);
                Assert.StartsWith("Text Recognition SDK", rows.Last());
            }
        }

        [Fact]
        public void DocumentLoadsFromBytesStreamImageHandleAndScreenshot()
        {
            using (var page = DrawPage(Lines[0]))
            using (var recognizer = NewRecognizer())
            {
                var png = new MemoryStream();
                page.Save(png, ImageFormat.Png);

                recognizer.LoadDocument(png.ToArray());
                Assert.Equal(page.Size, recognizer.GetPageSize(0));

                png.Position = 0;
                recognizer.LoadDocument((Stream)png);
                Assert.Equal(1, recognizer.GetPageCount());
                Assert.True(recognizer.IsDocumentLoaded);

                recognizer.LoadDocument((Image)page);
                Assert.Equal(page.Width, recognizer.GetPageWidth());

                recognizer.LoadDocument(page.GetHbitmap().ToInt64());
                Assert.Equal(page.Height, recognizer.GetPageHeight());

                var screenshot = new ScreenshotMaker();
                screenshot.SetScreenshotArea(0, 0, 320, 200);
                recognizer.LoadDocument(screenshot);
                Assert.Equal(new Size(320, 200), recognizer.GetPageSize());

                recognizer.Clear();
                Assert.False(recognizer.IsDocumentLoaded);
                Assert.Throws<TextRecognizerException>(() => recognizer.GetText());
                Assert.Throws<TextRecognizerException>(() => recognizer.LoadDocument(new byte[] { 1, 2, 3, 4, 5 }));
            }
        }

        [Fact]
        public void OCRObjectsByLevelHaveBoxesConfidenceAndReadingOrder()
        {
            using (var page = DrawPage(Lines[0], Lines[1]))
            using (var recognizer = NewRecognizer())
            {
                recognizer.LoadDocument(page);
                var words = Objects(recognizer, OCRObjectType.Word);
                var lines = Objects(recognizer, OCRObjectType.Line);
                var symbols = Objects(recognizer, OCRObjectType.Symbol);
                var blocks = Objects(recognizer, OCRObjectType.Block);

                Assert.Equal(10, words.Count);
                Assert.Equal(2, lines.Count);
                Assert.True(symbols.Count > 40);
                Assert.Single(blocks);
                Assert.All(words, w => Assert.Equal(OCRObjectType.Word, w.ObjectType));
                Assert.All(words, w => Assert.True(w.Width > 0 && w.Height > 0 && w.X >= 0 && w.Y >= 50 && w.Y + w.Height < page.Height));
                Assert.All(words, w => Assert.InRange(w.Confidence, 1f, 100f));
                Assert.All(words.Where(w => !w.Text.StartsWith(TrialObjectText)), w => Assert.True(w.Color.R < 100, w.Color.ToString()));

                var found = words.FirstOrDefault(w => w.Text == "FOX");
                var other = words.FirstOrDefault(w => w.Text == "QUICK");
                if (found != null && other != null)
                    Assert.True(other.X < found.X && Math.Abs(other.Y - found.Y) < 15);
                Assert.True(lines[0].Y < lines[1].Y);
            }
        }

        [Fact]
        public void OCRObjectsAsJSONAndXMLCarryTheObjects()
        {
            using (var page = DrawPage(Lines[0]))
            using (var recognizer = NewRecognizer())
            {
                recognizer.LoadDocument(page);
                var json = JArray.Parse(recognizer.GetOCRObjectsAsJSON(0, OCRObjectType.Word));
                Assert.Equal(5, json.Count);
                Assert.All(json, o => Assert.True((int)o["Width"] > 0 && o["Text"] != null && o["Confidence"] != null));

                var xml = XDocument.Parse(recognizer.GetOCRObjectsAsXML(0, OCRObjectType.Word));
                Assert.Equal("OCRObject", xml.Root.Name.LocalName);
                var objects = xml.Root.Elements("Objects").ToList();
                Assert.Equal(5, objects.Count);
                Assert.All(objects, o => Assert.NotNull(o.Element("X")));
            }
        }

        [Fact]
        public void RecognitionAreaLimitsTheObjectsToIt()
        {
            using (var page = DrawPage(Lines[0], Lines[1], Lines[2]))
            using (var recognizer = NewRecognizer())
            {
                recognizer.LoadDocument(page);
                recognizer.RecognitionAreas.Add(0, 130, page.Width, 80);
                var texts = RealTexts(Objects(recognizer, OCRObjectType.Word));
                Assert.NotEmpty(texts);
                Assert.All(texts, t => Assert.Contains(t, Words(Lines[1])));
            }
        }

        [Fact]
        public void CorrectionsReplaceTextPlainAndByRegex()
        {
            using (var page = DrawPage("HELLO WORLD 2024", "HELLO AGAIN 2025"))
            using (var recognizer = NewRecognizer())
            {
                recognizer.LoadDocument(page);
                recognizer.Corrections.Add("Trial version", "TRIAL-EDITION");
                recognizer.Corrections.Add(@"ver\. [0-9.]+", "ver. X", true);
                string text = recognizer.GetText();
                Assert.Contains("TRIAL-EDITION", text);
                Assert.Contains("SDK, ver. X TRIAL-EDITION is limited", text);
            }
        }

        [Fact]
        public void WhiteAndBlackListsLimitTheCharacters()
        {
            using (var page = DrawPage("HELLO 12345", "WORLD 67890", "AGAIN 24680"))
            using (var recognizer = NewRecognizer())
            {
                recognizer.LoadDocument(page);
                recognizer.WhiteList = "0123456789";
                var digits = RealTexts(Objects(recognizer, OCRObjectType.Word));
                Assert.NotEmpty(digits);
                Assert.All(digits, t => Assert.Matches("^[0-9]+$", t));

                recognizer.WhiteList = null;
                recognizer.BlackList = "O";
                var texts = RealTexts(Objects(recognizer, OCRObjectType.Word));
                Assert.NotEmpty(texts);
                Assert.All(texts, t => Assert.DoesNotContain("O", t));
            }
        }

        [Fact]
        public void AutoDetectPageRotationTurnsThePageUpright()
        {
            using (var page = DrawPage(Lines))
            using (var recognizer = NewRecognizer())
            {
                page.RotateFlip(RotateFlipType.Rotate90FlipNone);
                recognizer.LoadDocument(page);
                var words = Words(Lines);

                // the engine reads the turned lines, in boxes standing upright
                var turned = Objects(recognizer, OCRObjectType.Word).Where(o => o.Text.Length >= 5 && words.Contains(o.Text)).ToList();
                Assert.NotEmpty(turned);
                Assert.All(turned, o => Assert.True(o.Height > o.Width));

                recognizer.AutoDetectPageRotation = true;
                var upright = Objects(recognizer, OCRObjectType.Word).Where(o => o.Text.Length >= 5 && words.Contains(o.Text)).ToList();
                Assert.True(upright.Count >= turned.Count / 2);
                Assert.All(upright, o => Assert.True(o.Width > o.Height));
            }
        }

        static int DarkRowAt(Bitmap bitmap, int x)
        {
            for (int y = 0; y < bitmap.Height; y++)
                if (bitmap.GetPixel(x, y).R < 100)
                    return y;
            return -1;
        }

        [Fact]
        public void PreprocessedBitmapAppliesTheFilters()
        {
            using (var page = new Bitmap(1000, 600, PixelFormat.Format32bppArgb))
            using (var recognizer = NewRecognizer())
            {
                using (var g = Graphics.FromImage(page))
                {
                    g.Clear(Color.White);
                    g.FillRectangle(Brushes.Black, 50, 100, 900, 8);       // horizontal rule
                    g.TranslateTransform(500, 400);
                    g.RotateTransform(3);                                  // skewed bar
                    g.FillRectangle(Brushes.Black, -400, -4, 800, 8);
                }
                recognizer.LoadDocument(page);

                recognizer.ImagePreprocessingFilters.AddHorizontalLinesRemover();
                recognizer.ImagePreprocessingFilters.AddDeskew();
                using (var bitmap = recognizer.GetPreprocessedPageBitmap(0))
                {
                    Assert.True(bitmap.GetPixel(500, 104).R > 200, "horizontal rule removed");
                    // the skewed bar is straightened (and then taken for a rule, so only its top stays)
                    Assert.True(Math.Abs(DarkRowAt(bitmap, 200) - DarkRowAt(bitmap, 800)) < 8);
                }

                recognizer.ImagePreprocessingFilters.Clear();
                recognizer.ImagePreprocessingFilters.AddInvert();
                recognizer.ImagePreprocessingFilters.AddScale(0.5);
                using (var bitmap = recognizer.GetPreprocessedPageBitmap(0))
                {
                    Assert.Equal(new Size(500, 300), bitmap.Size);
                    Assert.True(bitmap.GetPixel(5, 5).R < 50, "inverted");
                }

                Assert.Throws<ArgumentException>(() => recognizer.ImagePreprocessingFilters.AddScale(0));
            }
        }

        static byte[] OnePagePdf(Bitmap page)
        {
            var jpeg = new MemoryStream();
            page.Save(jpeg, ImageFormat.Jpeg);
            byte[] image = jpeg.ToArray();
            int w = page.Width * 72 / 150, h = page.Height * 72 / 150;
            string content = $"q {w} 0 0 {h} 0 0 cm /Im0 Do Q";

            var pdf = new MemoryStream();
            var offsets = new List<long>();
            void Write(string s) { var b = Encoding.ASCII.GetBytes(s); pdf.Write(b, 0, b.Length); }
            Write("%PDF-1.4\n");
            offsets.Add(pdf.Position); Write("1 0 obj\n<</Type/Catalog/Pages 2 0 R>>\nendobj\n");
            offsets.Add(pdf.Position); Write("2 0 obj\n<</Type/Pages/Kids[3 0 R]/Count 1>>\nendobj\n");
            offsets.Add(pdf.Position); Write($"3 0 obj\n<</Type/Page/Parent 2 0 R/MediaBox[0 0 {w} {h}]/Resources<</XObject<</Im0 4 0 R>>>>/Contents 5 0 R>>\nendobj\n");
            offsets.Add(pdf.Position); Write($"4 0 obj\n<</Type/XObject/Subtype/Image/Width {page.Width}/Height {page.Height}/ColorSpace/DeviceRGB/BitsPerComponent 8/Filter/DCTDecode/Length {image.Length}>>\nstream\n");
            pdf.Write(image, 0, image.Length); Write("\nendstream\nendobj\n");
            offsets.Add(pdf.Position); Write($"5 0 obj\n<</Length {content.Length}>>\nstream\n{content}\nendstream\nendobj\n");
            long xref = pdf.Position;
            Write("xref\n0 6\n0000000000 65535 f \n");
            foreach (long o in offsets) Write(o.ToString("D10") + " 00000 n \n");
            Write($"trailer\n<</Size 6/Root 1 0 R>>\nstartxref\n{xref}\n%%EOF\n");
            return pdf.ToArray();
        }

        [Fact]
        public void OnePagePdfIsRenderedAndRead()
        {
            string file = Path.Combine(Path.GetTempPath(), "tr-page.pdf");
            using (var page = DrawPage(Lines))
                File.WriteAllBytes(file, OnePagePdf(page));

            using (var recognizer = NewRecognizer())
            {
                recognizer.LoadDocument(file);
                Assert.Equal(1, recognizer.GetPageCount());
                var texts = RealTexts(Objects(recognizer, OCRObjectType.Word));
                var words = Words(Lines);
                Assert.True(texts.Count(words.Contains) >= words.Length / 2, string.Join(" ", texts));
            }
        }
    }
}
