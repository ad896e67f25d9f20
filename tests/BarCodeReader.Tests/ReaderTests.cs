using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Bytescout.BarCodeReader;
using Xunit;
using BarcodeFormat = ZXing.BarcodeFormat;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BarCodeReader.Tests
{
    public class ReaderTests
    {
        private const string Mark = "**UNREGISTERED**";

        private static Reader NewReader()
        {
            Reader reader = new Reader();
            reader.BarcodeTypesToFind.SetAll();
            return reader;
        }

        [Fact]
        public void Decode_ImageWithSeveralTypes_FindsEachValueAndType()
        {
            string file = TestImages.Save(TestImages.SeveralTypes(), "several.png");
            using (Reader reader = NewReader())
            {
                FoundBarcode[] found = reader.Decode(file);

                string[] got = found.Select(f => f.Type + "=" + f.Value).OrderBy(s => s).ToArray();
                Assert.Equal(new[]
                {
                    "Code128=CODE128-42" + Mark, "DataMatrix=DM text" + Mark, "EAN13=5901234123457" + Mark,
                    "PDF417=PDF417 data" + Mark, "QRCode=Hello QR" + Mark
                }, got);
                Assert.All(found, f => Assert.Equal(file, f.File));
                Assert.Same(found, reader.FoundBarcodes);
                Assert.True(reader.LastDecodingTime.ElapsedTotal > TimeSpan.Zero);
            }
        }

        [Fact]
        public void TypeSelection_OnlySelectedTypesAreReported_AndPairsUseTheSelectedName()
        {
            using (Bitmap page = TestImages.SeveralTypes())
            using (Reader reader = new Reader())
            {
                reader.BarcodeTypesToFind.QRCode = true;
                reader.BarcodeTypesToFind.GTIN13 = true;
                FoundBarcode[] found = reader.Decode(page);

                Assert.Equal(new[] { SymbologyType.GTIN13, SymbologyType.QRCode }, found.Select(f => f.Type).OrderBy(t => t.ToString()).ToArray());
            }
        }

        [Fact]
        public void Orientation_VerticalBarcodeNeedsOtherOrientations_AndNoOrientationFindsNothing()
        {
            using (Bitmap barcode = TestImages.Rotated90(TestImages.Barcode(BarcodeFormat.CODE_128, "VERTICAL", 400, 150)))
            using (Reader reader = NewReader())
            {
                Assert.Empty(reader.Decode(barcode));

                reader.Orientation = OrientationType.AllOrientations;
                FoundBarcode found = Assert.Single(reader.Decode(barcode));
                Assert.Equal("VERTICAL" + Mark, found.Value);
                // Its position on the image as given, not on a turned copy: a column down the 150 x 400 image.
                Assert.True(found.Rect.Height > 200 && found.Rect.Width < 10 && found.Rect.Right <= 150, found.Rect.ToString());

                reader.Orientation = 0;
                Assert.Empty(reader.Decode(barcode));
            }
        }

        [Fact]
        public void Decode_NoTypeSelected_Throws()
        {
            using (Bitmap page = TestImages.SeveralTypes())
            using (Reader reader = new Reader())
            {
                Assert.Throws<BarcodeException>(() => reader.Decode(page));
            }
        }

        [Fact]
        public void Decode_UnreadableOrEmptyInput()
        {
            string notAnImage = Path.Combine(Path.GetTempPath(), "bcr-tests-not-an-image.png");
            File.WriteAllText(notAnImage, "no image here");
            using (Bitmap blank = TestImages.Filled(200, 100, Color.White, Rectangle.Empty, Color.Black))
            using (Reader reader = NewReader())
            {
                Assert.Throws<BarcodeException>(() => reader.Decode(notAnImage));
                Assert.Empty(reader.Decode(blank));
            }
        }

        [Fact]
        public void Limits_MinimalDataLengthAndMaxBarcodesPerPage()
        {
            using (Bitmap page = TestImages.SeveralTypes())
            using (Reader reader = NewReader())
            {
                reader.MinimalDataLength = 10;
                Assert.Equal(new[] { "5901234123457", "CODE128-42", "PDF417 data" },
                    reader.Decode(page).Select(f => f.Value.Replace(Mark, "")).OrderBy(v => v, StringComparer.Ordinal));

                reader.MinimalDataLength = 0;
                reader.MaxNumberOfBarcodesPerPage = 2;
                Assert.Equal(2, reader.Decode(page).Length);
            }
        }

        [Fact]
        public void Decode_MultiFrameTiff_ReportsOnePagePerFrame()
        {
            string file = Path.Combine(Path.GetTempPath(), "bcr-tests-two-pages.tif");
            TestImages.SaveTiff(file, TestImages.Barcode(BarcodeFormat.QR_CODE, "page one", 200, 200),
                TestImages.Barcode(BarcodeFormat.QR_CODE, "page two", 200, 200));
            using (Reader reader = NewReader())
            {
                Assert.Equal(new[] { "0:page one" + Mark, "1:page two" + Mark }, reader.Decode(file).Select(f => f.Page + ":" + f.Value));
            }
        }

        [Fact]
        public void Decode_PdfDocument_RendersEachPage_OrReadsTheImagesItHolds()
        {
            string file = Path.Combine(Path.GetTempPath(), "bcr-tests-two-pages.pdf");
            // Away from the page centre, where the renderer draws its trial mark.
            TestImages.SavePdf(file, TestImages.OnPage(TestImages.Barcode(BarcodeFormat.QR_CODE, "pdf one", 200, 200)),
                TestImages.OnPage(TestImages.Barcode(BarcodeFormat.CODE_128, "PDF-TWO", 300, 120)));
            using (Reader reader = NewReader())
            {
                Assert.Equal(new[] { "0:pdf one" + Mark, "1:PDF-TWO" + Mark }, reader.Decode(file).Select(f => f.Page + ":" + f.Value));

                // The same from the images the pages hold.
                reader.PDFReadingMode = PDFReadingMode.EmbeddedImagesOnly;
                Assert.Equal(new[] { "0:pdf one" + Mark, "1:PDF-TWO" + Mark }, reader.Decode(file).Select(f => f.Page + ":" + f.Value));
            }
        }

        [Fact]
        public void Licence_ConfigFileWithUnknownKey_StaysUnregistered()
        {
            string licence = Path.Combine(Path.GetDirectoryName(typeof(Reader).Assembly.Location), "ByteScout BarCode Reader SDK.license");
            File.WriteAllLines(licence, new[] { "RegistrationName=demo@example.com", "RegistrationKey=0000-0000-0000-0000-0000" });
            try
            {
                using (Bitmap qr = TestImages.Barcode(BarcodeFormat.QR_CODE, "licence", 200, 200))
                using (Reader fromFile = NewReader())
                using (Reader fromKey = new Reader("demo@example.com", "1234-5678-9ABC-DEF0-1234"))
                {
                    fromKey.BarcodeTypesToFind.QRCode = true;
                    Assert.Equal("licence" + Mark, Assert.Single(fromFile.Decode(qr)).Value);
                    Assert.Equal("licence" + Mark, Assert.Single(fromKey.Decode(qr)).Value);
                }
            }
            finally
            {
                File.Delete(licence);
            }
        }

        private static Reader DecodedQrReader()
        {
            Reader reader = NewReader();
            using (Bitmap qr = TestImages.Barcode(BarcodeFormat.QR_CODE, "a \"quoted\", value", 200, 200))
                reader.Decode(qr);
            return reader;
        }

        [Fact]
        public void Export_Txt()
        {
            string file = Path.Combine(Path.GetTempPath(), "bcr-tests-export.txt");
            using (Reader reader = DecodedQrReader())
            {
                reader.ExportFoundBarcodesToTXT(file);
                string[] fields = Assert.Single(File.ReadAllLines(file)).Split('\t');
                Assert.Equal(new[] { "QRCode", "a \"quoted\", value" + Mark, "1", "1" }, fields.Take(4));
                Assert.Matches(@"^\[\d+,\d+\] \[\d+,\d+\]$", fields[4]);
            }
        }

        [Fact]
        public void Export_Csv()
        {
            string file = Path.Combine(Path.GetTempPath(), "bcr-tests-export.csv");
            using (Reader reader = DecodedQrReader())
            {
                reader.ExportFoundBarcodesToCSV(file);
                string[] lines = File.ReadAllLines(file);
                Assert.Equal(2, lines.Length);
                Assert.Equal("\"Type\",\"Value\",\"Confidence\",\"Page\",\"Rect\"", lines[0]);
                Assert.StartsWith("\"QRCode\",\"a \"\"quoted\"\", value" + Mark + "\",\"1\",\"1\",\"[", lines[1]);
            }
        }

        [Fact]
        public void Export_Xml()
        {
            string file = Path.Combine(Path.GetTempPath(), "bcr-tests-export.xml");
            using (Reader reader = DecodedQrReader())
            {
                reader.ExportFoundBarcodesToXML(file);
                XElement barcode = Assert.Single(XDocument.Load(file).Root.Elements("Barcode"));
                Assert.Equal("QRCode", (string)barcode.Element("Type"));
                Assert.Equal("a \"quoted\", value" + Mark, (string)barcode.Element("Value"));
                Assert.Equal("1", (string)barcode.Element("Page"));
            }
        }
    }
}
