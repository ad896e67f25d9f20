using System.Drawing;
using System.Windows.Forms;

namespace PDF2XLAutoconverter
{
    /// <summary>
    /// Progress window of the converter: the current step, its status and, at the end, the
    /// output file.
    /// </summary>
    public class StatusForm : Form
    {
        private readonly Label stepLabel = new Label { Dock = DockStyle.Top, Height = 28, Font = new Font(SystemFonts.DefaultFont, FontStyle.Bold) };
        private readonly Label statusLabel = new Label { Dock = DockStyle.Top, Height = 40 };
        private readonly Label outFileLabel = new Label { Dock = DockStyle.Top, Height = 24 };

        public StatusForm()
        {
            Text = "PDF2XL Autoconverter";
            ClientSize = new Size(520, 110);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;
            Padding = new Padding(8);
            Controls.Add(outFileLabel);
            Controls.Add(statusLabel);
            Controls.Add(stepLabel);
        }

        public void SetStep(string step)
        {
            stepLabel.Text = step;
        }

        public void SetStatus(string status)
        {
            statusLabel.Text = status;
        }

        public void SetOutFile(string fileName)
        {
            outFileLabel.Text = fileName;
        }
    }
}
