using System.IO;
using Bytescout.PDFExtractor;
using Xunit;

namespace PdfSdks.Tests
{
    /// <summary>
    /// Splitting by the pages where a text is found (008 DocumentSplitter2 over the splitter).
    /// </summary>
    public class SplitterTests
    {
        [Fact]
        public void SplitsBeforeEachPageWithTheText()
        {
            byte[] pdf = TablePdf.Make(
                new[] { new[] { "Invoice", "1" } }, new[] { new[] { "details" } },
                new[] { new[] { "Invoice", "2" } }, new[] { new[] { "more" } }, new[] { new[] { "end" } });
            using (DocumentSplitter2 splitter = new DocumentSplitter2())
            {
                byte[][] parts = splitter.Split(new MemoryStream(pdf), "Invoice", true, false, false);
                Assert.Equal(2, parts.Length);
                Assert.Equal(new[] { "Invoice 1", "details" }, PageTexts(parts[0]));
                Assert.Equal(new[] { "Invoice 2", "more", "end" }, PageTexts(parts[1]));
                Assert.Null(splitter.Split(new MemoryStream(pdf), "Receipt", true, false, false));
            }
        }

        [Fact]
        public void MakesRangesAroundTheFoundPages()
        {
            Assert.Equal("1 2-4 5-", DocumentSplitter2.MakeRanges(new[] { 2, 5 }, 7, false));
            Assert.Equal("1 3-4 6-", DocumentSplitter2.MakeRanges(new[] { 2, 5 }, 7, true));
            Assert.Equal("1-", DocumentSplitter2.MakeRanges(new[] { 1 }, 3, false));
            Assert.Equal("1-2", DocumentSplitter2.MakeRanges(new[] { 3 }, 3, true));
        }

        private static string[] PageTexts(byte[] pdf)
        {
            using (TextExtractor extractor = new TextExtractor())
            {
                extractor.LoadDocumentFromStream(new MemoryStream(pdf));
                string[] texts = new string[extractor.GetPageCount()];
                for (int i = 0; i < texts.Length; i++)
                    texts[i] = System.Text.RegularExpressions.Regex.Replace(extractor.GetTextFromPage(i).Trim(), @"\s+", " ");
                return texts;
            }
        }
    }
}
