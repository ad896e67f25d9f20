using System.IO;
using Bytescout.PDFExtractor;
using Newtonsoft.Json.Linq;
using Xunit;

namespace PdfSdks.Tests
{
    /// <summary>
    /// Table detection (008 TableDetector2) on a PDF written by TablePdf.
    /// </summary>
    public class TableDetectorTests
    {
        [Fact]
        public void FindsTableBoundsAndColumnsBelowATitle()
        {
            byte[] pdf = TablePdf.Make(new[]
            {
                new[] { "Title" },
                new[] { "Item", "Qty", "Price" },
                new[] { "Apples", "3", "1.50" },
                new[] { "Pears", "12", "7.25" },
            });
            using (TableDetector2 detector = new TableDetector2())
            {
                detector.LoadDocumentFromStream(new MemoryStream(pdf));
                DetectedTableList tables = detector.FindTables(0);

                Assert.Single(tables);
                DetectedTable table = tables[0];
                // Rows 2..4 (baselines 726..678 from the bottom), columns at x 40, 190, 340.
                Assert.InRange(table.X, 38, 42);
                Assert.InRange(table.Y, 792 - 726 - 14, 792 - 726 - 6);
                Assert.InRange(table.Y + table.Height, 792 - 678 - 2, 792 - 678 + 6);
                Assert.Equal(2, table.Columns.Length);
                Assert.InRange(table.Columns[0], 80, 190);
                Assert.InRange(table.Columns[1], 200, 340);

                JObject json = JObject.Parse(detector.FindTablesJSON(0));
                Assert.Single((JArray)json["tables"]);
            }
        }
    }
}
