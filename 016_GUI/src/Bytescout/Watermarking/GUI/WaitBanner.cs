/*
 * A small "please wait" banner: a raised BorderPanel fills the form and holds a centered label,
 * with the wait cursor set for the whole form. The constructor clears TopLevel after localizing,
 * so the banner is shown as a child control inside another control rather than as its own window.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Bytescout.Watermarking.GUI
{
	/// <summary>
	/// WaitBanner is a form that displays a "Wait" simple banner.
	/// </summary>
	public class WaitBanner : Form
	{
        private System.ComponentModel.IContainer components;
        private BorderPanel borderPanel;
        private Label labelWait;

        public WaitBanner()
        {
            this.InitializeComponent();

            Startup.Localizer2.LocalizeForm(this);

            // Must come after InitializeComponent and localization. Without it, the form would
            // stay a top-level window.
            this.TopLevel = false;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.borderPanel = new BorderPanel();
            this.labelWait = new Label();
            this.borderPanel.SuspendLayout();
            this.SuspendLayout();
            this.borderPanel.Controls.Add(this.labelWait);
            this.borderPanel.Dock = DockStyle.Fill;
            this.borderPanel.LineStyle = BorderPanel.BorderLineStyle.Raised;
            this.borderPanel.Location = new Point(3, 3);
            this.borderPanel.Name = StringTable.cyb(37348);
            this.borderPanel.Padding = new Padding(3);
            this.borderPanel.Size = new Size(227, 32);
            this.borderPanel.TabIndex = 0;
            this.labelWait.Dock = DockStyle.Fill;
            this.labelWait.Location = new Point(3, 3);
            this.labelWait.Name = StringTable.cyb(37357);
            this.labelWait.Size = new Size(221, 26);
            this.labelWait.TabIndex = 0;
            this.labelWait.Text = StringTable.cyb(37269);
            this.labelWait.TextAlign = ContentAlignment.MiddleCenter;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(233, 38);
            this.ControlBox = false;
            this.Controls.Add(this.borderPanel);
            this.Cursor = Cursors.WaitCursor;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Name = StringTable.cyb(37254);
            this.Padding = new Padding(3);
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.borderPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }
	}
}
