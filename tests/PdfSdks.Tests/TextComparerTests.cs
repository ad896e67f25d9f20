using System.IO;
using Bytescout.PDFExtractor;
using Xunit;

namespace PdfSdks.Tests
{
    /// <summary>
    /// Text compare (008 TextComparer): the class requires a registration, so an unregistered caller
    /// (no key is accepted) is refused before any document is read.
    /// </summary>
    public class TextComparerTests
    {
        [Fact]
        public void RefusesUnregisteredCallers()
        {
            byte[] first = TablePdf.Make(new[] { new[] { "Apples", "3" } });
            byte[] second = TablePdf.Make(new[] { new[] { "Pears", "3" } });
            TextComparer comparer = new TextComparer("name", "made-up key");

            PDFExtractorException refused = Assert.Throws<PDFExtractorException>(() => comparer.Compare(new MemoryStream(first), new MemoryStream(second)));
            Assert.Contains("registration keys", refused.Message);
            Assert.Equal(0, comparer.LinesChangedCount);
        }
    }
}
