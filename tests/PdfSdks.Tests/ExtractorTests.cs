using System;
using System.IO;
using System.Text;
using Bytescout.PDFExtractor;
using Bytescout.Spreadsheet;
using Xunit;

namespace PdfSdks.Tests
{
    /// <summary>
    /// Jobs of the extractor core on PDFs written by TablePdf: text (whole, page, area),
    /// search, CSV and XLSX, and the error paths of loading.
    /// </summary>
    public class ExtractorTests
    {
        private static readonly string[][] Invoice =
        {
            new[] { "Item", "Qty", "Price" },
            new[] { "Apples", "3", "1,250.50" },
            new[] { "Pears", "12", "7.25" },
        };

        private static readonly string[][] Second =
        {
            new[] { "Second", "page", "text" },
        };

        private static MemoryStream InvoicePdf()
        {
            return new MemoryStream(TablePdf.Make(Invoice, Second));
        }

        [Fact]
        public void ExtractsTextOfWholeDocumentPageAndArea()
        {
            using (TextExtractor extractor = new TextExtractor())
            {
                extractor.LoadDocumentFromStream(InvoicePdf());
                Assert.Equal(2, extractor.GetPageCount());
                Assert.Equal(612, extractor.GetPageRect_Width(0));

                string all = extractor.GetText();
                Assert.Contains("Apples", all);
                Assert.Contains("Second", all);
                Assert.True(all.IndexOf("Apples") < all.IndexOf("Second"));

                string page = extractor.GetTextFromPage(1);
                Assert.Contains("Second", page);
                Assert.DoesNotContain("Apples", page);

                // The caller's stream stays open after a page's text is saved to it.
                MemoryStream saved = new MemoryStream();
                extractor.SavePageTextToStream(1, saved);
                saved.Position = 0;
                Assert.Contains("Second", new StreamReader(saved).ReadToEnd());

                // The first column only: x 30..130 from the left, the whole height.
                extractor.SetExtractionArea(30, 0, 100, 792);
                string area = extractor.GetTextFromPage(0);
                Assert.Contains("Apples", area);
                Assert.DoesNotContain("Price", area);
                extractor.ResetExtractionArea();
                Assert.Contains("Price", extractor.GetTextFromPage(0));
            }
        }

        [Fact]
        public void FindsTextAndItsBounds()
        {
            using (TextExtractor extractor = new TextExtractor())
            {
                extractor.LoadDocumentFromStream(InvoicePdf());
                Assert.True(extractor.Find(0, "Pears", false));
                Assert.Equal("Pears", extractor.FoundText.Text);
                // Set at x 40, baseline 750 - 48 from the bottom of a 792 pt page.
                Assert.InRange(extractor.FoundText.Left, 38, 42);
                Assert.InRange(extractor.FoundText.Top, 792 - 702 - 14, 792 - 702 - 8);
                Assert.False(extractor.FindNext());
                Assert.False(extractor.Find(1, "Pears", false));
            }
        }

        [Fact]
        public void WritesCsvGridWithDemoNotice()
        {
            // A made-up key is not accepted: the output stays in demo mode.
            using (CSVExtractor extractor = new CSVExtractor("Tester", "0000-0000-0000-0000-0000-0000"))
            {
                extractor.LoadDocumentFromStream(InvoicePdf());
                string[] lines = extractor.GetCSVFromPage(0).Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                // Unregistered: the first row is the demo notice.
                Assert.Contains("PDF Extractor SDK", lines[0]);
                Assert.Equal("Item,Qty,Price", lines[1]);
                Assert.Equal("Apples,3,\"1,250.50\"", lines[2]);
                Assert.Equal("Pears,12,7.25", lines[3]);
            }
        }

        [Fact]
        public void BuildsWorkbookWithASheetPerPageOrOneSheet()
        {
            using (XLSExtractor extractor = new XLSExtractor())
            {
                extractor.LoadDocumentFromStream(InvoicePdf());
                using (Spreadsheet document = extractor.MakeWorkbook())
                {
                    Worksheet first = document.Workbook.Worksheets.ByName("Page 1");
                    Assert.Contains("PDF Extractor SDK", (string)first.Cell(0, 0).Value);
                    Assert.Equal("Apples", first.Cell(2, 0).Value);
                    Assert.Equal(1250.5, first.Cell(2, 2).Value);
                    Assert.Equal("Second", document.Workbook.Worksheets.ByName("Page 2").Cell(1, 0).Value);
                }

                extractor.PageToWorksheet = false;
                using (Spreadsheet document = extractor.MakeWorkbook())
                {
                    Worksheet sheet = document.Workbook.Worksheets.ByName("Sheet1");
                    Assert.Null(document.Workbook.Worksheets.ByName("Page 2"));
                    Assert.Equal("Pears", sheet.Cell(3, 0).Value);
                    Assert.Equal("Second", sheet.Cell(4, 0).Value);
                }

                // XLS is written through the spreadsheet library (its output has hidden stream
                // names, see README); the file is made.
                string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xls");
                extractor.SaveToXLSFile(file);
                Assert.True(new FileInfo(file).Length > 0);
                File.Delete(file);
            }
        }

        [Fact]
        public void DetectsNumbersOnlyWhenAsked()
        {
            XLSExtractor extractor = new XLSExtractor();
            Assert.Equal(1250.5, extractor.CellValue("1,250.50"));
            Assert.Equal(-3e2, extractor.CellValue("-3e2"));
            Assert.Equal("12 pcs", extractor.CellValue("12 pcs"));
            Assert.Equal("", extractor.CellValue(""));
            extractor.AutoDetectNumbers = false;
            Assert.Equal("7.25", extractor.CellValue("7.25"));
        }

        [Fact]
        public void RecommendsOcrOnlyForPagesWithoutText()
        {
            using (TextExtractor extractor = new TextExtractor())
            {
                extractor.LoadDocumentFromStream(InvoicePdf());
                Assert.False(extractor.IsOCRRecommendedForPage(0));
            }
        }

        [Fact]
        public void ExtractsTextOfAPageKeptInAnObjectStream()
        {
            // PDF 1.5: the page dictionary (object 5) is compressed into object stream 6, listed by
            // the cross-reference stream 7, and holds a folder name that ends with a backslash.
            string content = "BT /F1 12 Tf 1 0 0 1 40 750 Tm (Apples) Tj ET";
            string page = "5 0 <</Type/Page/Parent 2 0 R/Dir(C:\\\\)/MediaBox[0 0 612 792]/Resources<</Font<</F1 3 0 R>>>>/Contents 4 0 R>>";
            string[] objects =
            {
                "<</Type/Catalog/Pages 2 0 R>>", "<</Type/Pages/Kids[5 0 R]/Count 1>>", "<</Type/Font/Subtype/Type1/BaseFont/Helvetica>>",
                "<</Length " + content.Length + ">>stream\n" + content + "\nendstream", null,
                "<</Type/ObjStm/N 1/First 4/Length " + page.Length + ">>stream\n" + page + "\nendstream",
            };
            MemoryStream pdf = new MemoryStream();
            MemoryStream xref = new MemoryStream();
            xref.Write(new byte[] { 0, 0, 0, 0, 0, 255, 255 }, 0, 7);
            Action<string> write = text => pdf.Write(Encoding.ASCII.GetBytes(text), 0, text.Length);
            Action<int, long> entry = (type, value) => xref.Write(new[] { (byte)type, (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value, (byte)0, (byte)0 }, 0, 7);
            write("%PDF-1.5\n");
            for (int i = 0; i < objects.Length; i++)
            {
                entry(objects[i] == null ? 2 : 1, objects[i] == null ? 6 : pdf.Length);
                if (objects[i] != null)
                    write((i + 1) + " 0 obj\n" + objects[i] + "\nendobj\n");
            }
            long start = pdf.Length;
            entry(1, start);
            write("7 0 obj\n<</Type/XRef/Size 8/W[1 4 2]/Root 1 0 R/Length " + xref.Length + ">>stream\n");
            pdf.Write(xref.ToArray(), 0, (int)xref.Length);
            write("\nendstream\nendobj\nstartxref\n" + start + "\n%%EOF\n");

            using (TextExtractor extractor = new TextExtractor())
            {
                extractor.LoadDocumentFromStream(new MemoryStream(pdf.ToArray()));
                Assert.Contains("Apples", extractor.GetText());
            }
        }

        [Fact]
        public void LoadingReportsPasswordAndDamage()
        {
            byte[] encrypted = File.ReadAllBytes(Path.Combine("Data", "encrypted.pdf"));
            using (TextExtractor extractor = new TextExtractor())
            {
                Assert.Throws<PDFExtractorInvalidPasswordException>(() => extractor.LoadDocumentFromStream(new MemoryStream(encrypted)));

                extractor.Password = "wrong";
                extractor.PasswordRequired += (s, e) => extractor.Password = "secret";
                extractor.LoadDocumentFromStream(new MemoryStream(encrypted));
                Assert.True(extractor.IsEncrypted());
                Assert.Contains("Invoice 2024", extractor.GetText());

                Assert.Throws<PDFExtractorDamagedDocumentException>(() => extractor.LoadDocumentFromStream(new MemoryStream(Encoding.ASCII.GetBytes("%PDF-1.4\nnot really a pdf"))));
                Assert.Throws<PDFExtractorException>(() => extractor.GetText());
            }
        }
    }
}
