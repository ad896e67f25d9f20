using System.Drawing;
using System.Windows.Forms;

namespace BarCodeReader
{
    /// <summary>
    /// Shows the preprocessed image and its black-and-white (threshold) version side by side.
    /// The images belong to the caller, which disposes them after the viewer closes.
    /// </summary>
    public class FullScreenViewer : Form
    {
        private readonly PictureBox pbPreprocessed;
        private readonly PictureBox pbThreshold;

        public FullScreenViewer()
        {
            pbPreprocessed = new PictureBox { Dock = DockStyle.Fill, SizeMode = PictureBoxSizeMode.Zoom, BackColor = Color.White };
            pbThreshold = new PictureBox { Dock = DockStyle.Fill, SizeMode = PictureBoxSizeMode.Zoom, BackColor = Color.White };
            TableLayoutPanel table = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, RowCount = 1 };
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50));
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50));
            table.Controls.Add(pbPreprocessed, 0, 0);
            table.Controls.Add(pbThreshold, 1, 0);
            Controls.Add(table);
            Text = "Preprocessed image / threshold image";
            WindowState = FormWindowState.Maximized;
            KeyPreview = true;
            KeyDown += (s, e) => { if (e.KeyCode == Keys.Escape) Close(); };
            ShowInTaskbar = false;
        }

        public Image PreprocessedImage
        {
            get { return pbPreprocessed.Image; }
            set { pbPreprocessed.Image = value; }
        }

        public Image ThresholdImage
        {
            get { return pbThreshold.Image; }
            set { pbThreshold.Image = value; }
        }

        protected override void Dispose(bool disposing)
        {
            // Detach the caller's images so disposing the picture boxes leaves them alone.
            pbPreprocessed.Image = null;
            pbThreshold.Image = null;
            base.Dispose(disposing);
        }
    }
}
