using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Bytescout.PDFViewer;
using Xunit;

namespace PDFViewer.Tests
{
    /// <summary>
    /// The jobs of the viewer window, driven through the control's own methods on a shown form
    /// (run under Xvfb). The PDFs are written by TestPdf: 400 x 300 pt pages.
    /// </summary>
    public class ViewerJobTests : IDisposable
    {
        private readonly Form form;
        private readonly PDFViewerControl viewer;
        private readonly string file;

        public ViewerJobTests()
        {
            file = TestPdf.Write(Path.Combine(Path.GetTempPath(), "viewer-" + Guid.NewGuid().ToString("N") + ".pdf"),
                "BT /F1 24 Tf 40 230 Td (Invoice 2024) Tj ET BT /F1 12 Tf 40 180 Td (Total amount: 42.50 EUR) Tj ET",
                "BT /F1 12 Tf 40 150 Td (Second page text) Tj ET",
                "BT /F1 12 Tf 40 150 Td (Third page) Tj ET");
            form = new Form { Width = 900, Height = 700 };
            viewer = new PDFViewerControl { Dock = DockStyle.Fill };
            form.Controls.Add(viewer);
            form.Show();
            viewer.InputFile = file;
            Application.DoEvents();
        }

        public void Dispose()
        {
            form.Dispose();
            File.Delete(file);
        }

        private Bitmap Page => (Bitmap)viewer.Canvas.PageImage;

        private static int CountDark(Bitmap bmp, Rectangle area)
        {
            int n = 0;
            for (int y = Math.Max(0, area.Top); y < Math.Min(bmp.Height, area.Bottom); y++)
                for (int x = Math.Max(0, area.Left); x < Math.Min(bmp.Width, area.Right); x++)
                {
                    Color c = bmp.GetPixel(x, y);
                    if (c.R < 100 && c.G < 100 && c.B < 100)
                        n++;
                }
            return n;
        }

        [Fact]
        public void ShowsPagesAndTurnsThem()
        {
            Assert.Equal(3, viewer.PageCount);
            // 100% is 96 dpi: 400 x 300 pt are 533 x 400 pixels.
            Assert.Equal(new Size(533, 400), Page.Size);
            // "Invoice 2024" stands 53..70 pt from the top, nothing below 200 pt.
            Assert.True(CountDark(Page, new Rectangle(53, 70, 150, 25)) > 100);
            Assert.Equal(0, CountDark(Page, new Rectangle(0, 270, 533, 130)));

            viewer.NextPage();
            Assert.Equal(1, viewer.CurrentPageIndex);
            Assert.Equal(0, CountDark(Page, new Rectangle(53, 70, 150, 25)));
            Assert.True(CountDark(Page, new Rectangle(53, 185, 150, 20)) > 30);
            viewer.LastPage();
            Assert.Equal(2, viewer.CurrentPageIndex);
            viewer.NextPage();
            Assert.Equal(2, viewer.CurrentPageIndex);
            viewer.PrevPage();
            Assert.Equal(1, viewer.CurrentPageIndex);
            viewer.FirstPage();
            Assert.Equal(0, viewer.CurrentPageIndex);
            Assert.True(CountDark(Page, new Rectangle(53, 70, 150, 25)) > 100);
        }

        [Fact]
        public void ZoomsInOutAndFits()
        {
            viewer.ZoomIn();
            Assert.Equal(110, viewer.Scale);
            Assert.Equal(587, Page.Width);
            viewer.ZoomOut();
            viewer.ZoomOut();
            Assert.Equal(90, viewer.Scale);
            Assert.Equal(480, Page.Width);

            viewer.FitWidth();
            Assert.InRange(Page.Width, viewer.ClientSize.Width - 30, viewer.ClientSize.Width);
            viewer.FitPage();
            Assert.True(Page.Width <= viewer.ClientSize.Width && Page.Height <= viewer.ClientSize.Height);
        }

        [Fact]
        public void RotatesThePage()
        {
            viewer.RotateRight();
            Assert.Equal(RotateFlipType.Rotate90FlipNone, viewer.Rotation);
            Assert.Equal(new Size(400, 533), Page.Size);
            Assert.True(CountDark(Page, new Rectangle(0, 0, 400, 533)) > 100);
            viewer.RotateLeft();
            viewer.RotateLeft();
            Assert.Equal(RotateFlipType.Rotate270FlipNone, viewer.Rotation);
            Assert.Equal(new Size(400, 533), Page.Size);
        }

        [Fact]
        public void FindsTextAndSelectsIt()
        {
            Assert.True(viewer.Find("Total", TextSearchFeedbackType.None));
            Assert.Equal(0, viewer.CurrentPageIndex);
            RectangleF found = Assert.Single(viewer.SelectionInPoints);
            // "Total" in 12 pt at x 40, baseline 120 pt from the top.
            Assert.InRange(found.Left, 38, 42);
            Assert.InRange(found.Right, 65, 75);
            Assert.InRange(found.Top, 105, 115);
            Assert.InRange(found.Bottom, 115, 125);

            // Not on the current page: the search moves on to the page that holds it.
            Assert.True(viewer.Find("Third", TextSearchFeedbackType.None));
            Assert.Equal(2, viewer.CurrentPageIndex);
            Assert.False(viewer.Find("missing", TextSearchFeedbackType.None));
        }

        [Fact]
        public void FindsTextAndAttachmentsInAPasswordProtectedDocument()
        {
            // No attachments worker: started inside a test its completion would go to xunit's context.
            viewer.DisplayAttachments = false;
            viewer.PasswordRequired += (s, e) => viewer.DocumentPassword = "secret";
            // Made with qpdf: Ghostscript's invoice page, one attached file, AES-128, user password "secret".
            viewer.InputFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "attached-encrypted.pdf");
            Assert.True(viewer.Find("Invoice", TextSearchFeedbackType.None));
            Assert.Single(viewer.attachmentReader.GetAttachments());
        }

        [Fact]
        public void MouseSelectionAtAZoomGivesDocumentPointsAndItsText()
        {
            viewer.Scale = 200;
            viewer.MouseMode = MouseMode.Selection;
            PageCanvasDrag(new Point(30, 100), new Point(330, 130));

            RectangleF selected = Assert.Single(viewer.SelectionInPoints);
            // Within a pixel at 192 dpi (0.375 pt).
            Assert.InRange(selected.X, 29.6, 30.4);
            Assert.InRange(selected.Y, 99.6, 100.4);
            Assert.InRange(selected.Width, 299.6, 300.4);
            Assert.InRange(selected.Height, 29.6, 30.4);
            // The selected area holds the line "Total amount: 42.50 EUR" (baseline 120 pt from the top).
            Assert.Contains("Total amount", viewer.GetSelectedText());
        }

        /// <summary>
        /// Drags the mouse on the canvas between two points given in document points.
        /// </summary>
        private void PageCanvasDrag(PointF fromPoints, PointF toPoints)
        {
            Point from = viewer.TranslatePointFromPointsToPixels(fromPoints);
            Point to = viewer.TranslatePointFromPointsToPixels(toPoints);
            Invoke("OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, from.X, from.Y, 0));
            Invoke("OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, to.X, to.Y, 0));
            Invoke("OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, to.X, to.Y, 0));
        }

        private void Invoke(string method, MouseEventArgs e)
        {
            typeof(Control).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(viewer.Canvas, new object[] { e });
        }

        [Fact]
        public void NightModeShowsTheInvertedPage()
        {
            viewer.NightMode = true;
            Color paper = Page.GetPixel(5, 5);
            Assert.True(paper.R < 20 && paper.G < 20 && paper.B < 20);
            Assert.True(CountDark(Page, new Rectangle(53, 70, 150, 25)) > 2000);
            viewer.NightMode = false;
            Assert.Equal(Color.FromArgb(255, 255, 255, 255), Page.GetPixel(5, 5));
        }
    }
}
