using System.IO;
using Bytescout.PDFExtractor;
using Newtonsoft.Json.Linq;
using Xunit;

namespace PdfSdks.Tests
{
    /// <summary>
    /// JSON output (008 JSONExtractor) over the extractor core, on a PDF written by TablePdf.
    /// </summary>
    public class JsonTests
    {
        [Fact]
        public void WritesRowsAndCellsAsJson()
        {
            byte[] pdf = TablePdf.Make(new[] { new[] { "Item", "Qty" }, new[] { "Apples", "3" } });
            using (JSONExtractor extractor = new JSONExtractor())
            {
                extractor.LoadDocumentFromStream(new MemoryStream(pdf));

                // Legacy structure: the page's XML tree as JSON.
                JObject legacy = JObject.Parse(extractor.GetJSONData());
                Assert.Equal("1", (string)legacy["document"]["@page_count"]);
                Assert.Contains("Apples", legacy.ToString());

                // Fixed structure: rows of columns, each text with its box, and the demo notice.
                extractor.OutputStructure = OutputStructure.LegacyFixed;
                JObject page = (JObject)JObject.Parse(extractor.GetJSONData(0))["document"]["pages"][0];
                JArray rows = (JArray)page["row"];
                Assert.Equal(2, rows.Count);
                JObject apples = (JObject)rows[1]["column"][0]["text"];
                // Unregistered, about one text in ten is replaced by the demo notice (the code's rule).
                AssertTextOrNotice("Apples", (string)apples["text"]);
                Assert.InRange(double.Parse((string)apples["x"], System.Globalization.CultureInfo.InvariantCulture), 38, 42);
                Assert.False(string.IsNullOrEmpty((string)page["info"]));

                extractor.OutputStructure = OutputStructure.OnlyText;
                AssertTextOrNotice("Qty", (string)JObject.Parse(extractor.GetJSONData())["document"]["pages"][0]["row"][0]["column"][1]["text"]);
            }
        }

        private static void AssertTextOrNotice(string expected, string actual)
        {
            Assert.True(actual == expected || actual.Contains("PDF Extractor SDK"), actual);
        }
    }
}
