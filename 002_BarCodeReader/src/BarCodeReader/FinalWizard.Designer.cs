using System;
using System.Windows.Forms;

namespace BarCodeReader {
    public class FinalWizard : System.Windows.Forms.Form {
        private System.ComponentModel.IContainer components;
        private BorderPanel panel1;
        private System.Windows.Forms.Button btnPrev;
        private System.Windows.Forms.Button btnNext;
        private System.Windows.Forms.Button btnCancel;
        void InitializeComponent() {
            this.panel1 = new BorderPanel(); this.btnPrev = new System.Windows.Forms.Button(); this.btnNext = new System.Windows.Forms.Button(); this.btnCancel = new System.Windows.Forms.Button(); this.panel1.SuspendLayout(); this.SuspendLayout(); this.panel1.Controls.Add(this.btnPrev); this.panel1.Controls.Add(this.btnNext); this.panel1.Controls.Add(this.btnCancel); this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom; this.panel1.FrameStyle = BorderPanel.FrameStyleKind.Etched; this.panel1.Location = new System.Drawing.Point(0, 403); this.panel1.Name = StringTable.agf(19768); this.panel1.FrameSide = BorderPanel.FrameSideKind.Top; this.panel1.Size = new System.Drawing.Size(614, 47); this.panel1.TabIndex = 2; this.btnPrev.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)); this.btnPrev.Enabled = false; this.btnPrev.Location = new System.Drawing.Point(353, 12); this.btnPrev.Name = StringTable.agf(19758); this.btnPrev.Size = new System.Drawing.Size(75, 23); this.btnPrev.TabIndex = 4; this.btnPrev.Text = StringTable.agf(19734); this.btnPrev.UseVisualStyleBackColor = true; this.btnPrev.Click += new System.EventHandler(this.btnPrev_Click); this.btnNext.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)); this.btnNext.Location = new System.Drawing.Point(434, 12); this.btnNext.Name = StringTable.agf(19728); this.btnNext.Size = new System.Drawing.Size(75, 23); this.btnNext.TabIndex = 3; this.btnNext.Text = StringTable.agf(19736); this.btnNext.UseVisualStyleBackColor = true; this.btnNext.Click += new System.EventHandler(this.btnNext_Click); this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)); this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel; this.btnCancel.Location = new System.Drawing.Point(527, 12); this.btnCancel.Name = StringTable.agf(19714); this.btnCancel.Size = new System.Drawing.Size(75, 23); this.btnCancel.TabIndex = 5; this.btnCancel.Text = StringTable.agf(19720); this.btnCancel.UseVisualStyleBackColor = true; this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click); this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F); this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font; this.CancelButton = this.btnCancel; this.ClientSize = new System.Drawing.Size(614, 450); this.Controls.Add(this.panel1); this.MinimizeBox = false; this.Name = StringTable.agf(19825); this.ShowIcon = false; this.ShowInTaskbar = false; this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent; this.Text = StringTable.agf(19813); this.panel1.ResumeLayout(false); this.ResumeLayout(false);
        }
        private UserControl currentPage;
        private UserControl previousPage;
        public PageFoundBarcodes PageFoundBarcodes;
        public PageBarcodeOrientations PageBarcodeOrientations;
        public PagePreprocessing PagePreprocessing;
        public FinalWizard(MainForm mainForm, Bytescout.BarCodeReader.Reader reader, Bytescout.BarCodeReader.FoundBarcode[] foundBarcodes, Bytescout.BarCodeReader.LastDecodingTime lastDecodingTime) {
            InitializeComponent();
            this.PageFoundBarcodes = new PageFoundBarcodes(mainForm, reader, foundBarcodes, lastDecodingTime);
            this.PageFoundBarcodes.Dock = System.Windows.Forms.DockStyle.Fill;
            this.PageBarcodeOrientations = new PageBarcodeOrientations(reader);
            this.PageBarcodeOrientations.Dock = System.Windows.Forms.DockStyle.Fill;
            this.PagePreprocessing = new PagePreprocessing(mainForm, reader);
            this.PagePreprocessing.Dock = System.Windows.Forms.DockStyle.Fill;
            this.SetPage(this.PageFoundBarcodes);
            Application.Idle += Application_Idle;
        }
        void Application_Idle(object sender, EventArgs e) { this.btnPrev.Enabled = (this.previousPage != null); this.btnNext.Enabled = (this.currentPage != (this.PagePreprocessing)); }
        private void SetPage(UserControl userControl) {
            if (this.previousPage != this.currentPage) this.previousPage = this.currentPage; this.currentPage = userControl; if (userControl == this.PageFoundBarcodes) this.previousPage = null; this.PageFoundBarcodes.Visible = (userControl is PageFoundBarcodes); this.PageBarcodeOrientations.Visible = (userControl is PageBarcodeOrientations); this.PagePreprocessing.Visible = (userControl is PagePreprocessing); if (!this.Controls.Contains(userControl)) this.Controls.Add(userControl); userControl.BringToFront();
        }
        private void btnCancel_Click(object sender, System.EventArgs e) { this.Close(); }
        private void btnNext_Click(object sender, System.EventArgs e) {
            if (this.currentPage == (this.PageFoundBarcodes)) { SetPage(this.PageBarcodeOrientations); return; }
            if (this.currentPage == (this.PageBarcodeOrientations)) { SetPage(this.PagePreprocessing); return; }
        }
        private void btnPrev_Click(object sender, EventArgs e) { if (this.currentPage == (this.PagePreprocessing)) { SetPage(this.PageBarcodeOrientations); return; } if (this.currentPage == (this.PageBarcodeOrientations)) { SetPage(this.PageFoundBarcodes); return; } }
        public void RepeatDecoding() { this.DialogResult = DialogResult.OK; this.Close(); }
        protected override void Dispose(bool disposing) {
            if (disposing) {
                Application.Idle -= Application_Idle;
                if (components != null) {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
    }
}
