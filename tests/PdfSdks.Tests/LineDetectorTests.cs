using System.Drawing;
using System.IO;
using Bytescout.PDFExtractor;
using Xunit;

namespace PdfSdks.Tests
{
    /// <summary>
    /// Line detection (008 LineDetector) on a page rendered by PDFCore.
    /// </summary>
    public class LineDetectorTests
    {
        [Fact]
        public void FindsHorizontalAndVerticalLinesInPoints()
        {
            byte[] pdf;
            using (Bitmap page = new Bitmap(612, 792))
            using (Graphics g = Graphics.FromImage(page))
            using (Pen pen = new Pen(Color.Black, 2))
            {
                g.Clear(Color.White);
                g.DrawLine(pen, 50, 100, 550, 100);
                g.DrawLine(pen, 300, 200, 300, 600);
                g.DrawString("Short text is no line", new Font(FontFamily.GenericSansSerif, 14), Brushes.Black, 60, 650);
                pdf = TablePdf.MakeScanned(page, 72);
            }
            using (LineDetector detector = new LineDetector())
            {
                detector.LoadDocumentFromStream(new MemoryStream(pdf));

                FoundLinesCollection all = detector.FindLines(0, LineOrientationsToFind.HorizontalAndVertical);
                Assert.Equal(2, all.Count);
                FoundLine h = all[0];
                Assert.Equal(LineOrientation.Horizontal, h.LineOrientation);
                Assert.InRange(h.From.X, 48, 53);
                Assert.InRange(h.To.X, 547, 552);
                Assert.InRange(h.From.Y, 98, 102);
                Assert.InRange(h.Width, 1, 4);
                FoundLine v = all[1];
                Assert.Equal(LineOrientation.Vertical, v.LineOrientation);
                Assert.InRange(v.From.X, 298, 302);
                Assert.InRange(v.From.Y, 198, 203);
                Assert.InRange(v.To.Y, 597, 602);

                FoundLinesCollection vertical = detector.FindLines(0, LineOrientationsToFind.OnlyVertical);
                Assert.Equal(1, vertical.Count);
                Assert.Equal(LineOrientation.Vertical, vertical[0].LineOrientation);
            }
        }
    }
}
