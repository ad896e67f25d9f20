/*
 * Shows and edits the output folder, output image format and JPEG quality, and keeps two shared
 * objects in step: Startup.AppConfig, which holds the stored settings, and Startup.OutputSettings.
 * The constructor localizes the control and calls UpdateControls. UpdateControls copies each value
 * from AppConfig into OutputSettings and into the widgets. After that, every event handler writes
 * the user's choice to both objects together, so they stay equal while the control is in use.
 * UpdateControls can be called again to reload the widgets from AppConfig.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Bytescout.Watermarking;
using Bytescout.Watermarking.GUI;

namespace Bytescout.Watermarking.GUI
{
    /// <summary>
    /// Hides this control from the designer toolbox.
    /// </summary>
    [System.ComponentModel.ToolboxItem(false)]
    public class PageOutputOptions : UserControl
    {
        private System.ComponentModel.IContainer components;

        private Panel panelCaption1;
        private Label lblCaption1;

        private GroupBox groupBoxOutputFormat;
        private RadioButton rbSameAsInput;
        private GroupBox grpSaveTo;
        private Button buttonShowJpegOptions;
        private Button buttonOutputFolder;
        public TextBox tbOutputFolder;
        private FolderBrowserDialog folderBrowser;
        private RadioButton rbChooseFormat;
        private ComboBox cmbImageFormats;

        public PageOutputOptions()
        {
            InitializeComponent();

            Startup.Translator.LocalizeForm(this);
            UpdateControls();
        }

        public void UpdateControls()
        {
            // Handlers are detached while the widgets are filled, because each assignment below
            // would fire them and write half-loaded state back. For example, setting
            // rbSameAsInput.Checked would run ImageFormat_CheckedChanged before the combo index is
            // set. Removing a handler that is not attached, as on the first call from the
            // constructor, does nothing.
            tbOutputFolder.TextChanged -= new EventHandler(tbOutputFolder_TextChanged);
            rbSameAsInput.CheckedChanged -= new EventHandler(ImageFormat_CheckedChanged);
            rbChooseFormat.CheckedChanged -= new EventHandler(ImageFormat_CheckedChanged);
            cmbImageFormats.SelectedIndexChanged -= new EventHandler(ImageFormat_CheckedChanged);

            string dir = Startup.AppConfig.OutputDirectory;
            // An empty stored folder falls back to "Output" under My Pictures. The fallback is
            // written into AppConfig so that later loads see it.
            if (string.IsNullOrEmpty(dir))
            {
                dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyPictures), "Output");
                Startup.AppConfig.OutputDirectory = dir;
            }
            Startup.OutputSettings.OutputDirectory = dir;

            tbOutputFolder.Text = dir;

            OutputFormats outFmt = Startup.AppConfig.OutputFormat;
            if (outFmt == OutputFormats.SameAsInput)
            {
                rbSameAsInput.Checked = true;
                rbChooseFormat.Checked = false;
                cmbImageFormats.SelectedIndex =  0;
                cmbImageFormats.Enabled = false;              
            }
            else
            {
                rbSameAsInput.Checked = false;
                rbChooseFormat.Checked = true;
                // The combo index is the enum value minus one, which assumes SameAsInput is 0 and
                // the other formats follow in the combo's order: jpeg, png, tiff, bmp, gif.
                cmbImageFormats.SelectedIndex = (int)outFmt - 1;
                cmbImageFormats.Enabled = true;
            }
            Startup.OutputSettings.ImageFormat = outFmt;
            Startup.OutputSettings.Quality = Startup.AppConfig.JpegQuality;

            // Destination has no widget here, so it is only copied across.
            Startup.OutputSettings.Destination = Startup.AppConfig.Destination;

            tbOutputFolder.TextChanged += new EventHandler(tbOutputFolder_TextChanged);
            rbSameAsInput.CheckedChanged += new EventHandler(ImageFormat_CheckedChanged);
            rbChooseFormat.CheckedChanged += new EventHandler(ImageFormat_CheckedChanged);
            cmbImageFormats.SelectedIndexChanged += new EventHandler(ImageFormat_CheckedChanged);
        }

        /// <summary>
        /// Runs on every keystroke and stores the text unchecked, so a half-typed path is saved as
        /// it stands. An empty path is replaced by the default folder the next time UpdateControls
        /// runs.
        /// </summary>
        private void tbOutputFolder_TextChanged(object sender, EventArgs e)
        {
            Startup.AppConfig.OutputDirectory = tbOutputFolder.Text;
            Startup.OutputSettings.OutputDirectory = tbOutputFolder.Text;
        }

        private void OutputFolder_Click(object sender, EventArgs e)
        {
            // The dialog opens on the current folder, and Cancel changes nothing.
            folderBrowser.SelectedPath = tbOutputFolder.Text;
            if ( folderBrowser.ShowDialog() == DialogResult.OK)
            {
                Startup.AppConfig.OutputDirectory = folderBrowser.SelectedPath;
                Startup.OutputSettings.OutputDirectory = folderBrowser.SelectedPath;
                // Setting the text also fires tbOutputFolder_TextChanged, which writes the same
                // path to both objects a second time.
                tbOutputFolder.Text = folderBrowser.SelectedPath;
            }
        }

        /// <summary>
        /// Shared by both radio buttons and the combo box. It recomputes the format from the
        /// current widget state on each call, so one click that raises several events still ends
        /// with the right value. If neither radio button is checked, the format stays SameAsInput.
        /// </summary>
        private void ImageFormat_CheckedChanged(object sender, EventArgs e)
        {
            OutputFormats format = OutputFormats.SameAsInput;
            if (rbSameAsInput.Checked)
                cmbImageFormats.Enabled = false;
            else if (rbChooseFormat.Checked)
            {
                // Inverse of the load mapping: combo index 0 (jpeg) becomes enum value 1.
                format = (OutputFormats)(cmbImageFormats.SelectedIndex + 1);
                cmbImageFormats.Enabled = true;
            }
            Startup.OutputSettings.ImageFormat = format;
            Startup.AppConfig.OutputFormat = format;
        }

        /// <summary>
        /// The dialog starts from the quality in OutputSettings. Only OK stores the new value, and
        /// the using block disposes the dialog either way.
        /// </summary>
        private void ShowJpegOptions(object sender, EventArgs e)
        {
            using (JpegOptions jpegOptions = new JpegOptions())
            {
                jpegOptions.Quality = Startup.OutputSettings.Quality;           
                if (jpegOptions.ShowDialog() == DialogResult.OK)
                {
                    Startup.AppConfig.JpegQuality = jpegOptions.Quality;
                    Startup.OutputSettings.Quality = jpegOptions.Quality;
                }
            }
        }

        #region Component Designer generated code

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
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
        #endregion

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.panelCaption1 = new System.Windows.Forms.Panel();
            this.lblCaption1 = new System.Windows.Forms.Label();
            this.groupBoxOutputFormat = new System.Windows.Forms.GroupBox();
            this.rbChooseFormat = new System.Windows.Forms.RadioButton();
            this.cmbImageFormats = new System.Windows.Forms.ComboBox();
            this.buttonShowJpegOptions = new System.Windows.Forms.Button();
            this.rbSameAsInput = new System.Windows.Forms.RadioButton();
            this.grpSaveTo = new System.Windows.Forms.GroupBox();
            this.buttonOutputFolder = new System.Windows.Forms.Button();
            this.tbOutputFolder = new System.Windows.Forms.TextBox();
            this.folderBrowser = new System.Windows.Forms.FolderBrowserDialog();
            this.panelCaption1.SuspendLayout();
            this.groupBoxOutputFormat.SuspendLayout();
            this.grpSaveTo.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelCaption1
            // 
            this.panelCaption1.BackColor = System.Drawing.Color.White;
            this.panelCaption1.Controls.Add(this.lblCaption1);
            this.panelCaption1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelCaption1.Location = new System.Drawing.Point(0, 0);
            this.panelCaption1.Name = "panelCaption1";
            this.panelCaption1.Size = new System.Drawing.Size(604, 29);
            this.panelCaption1.TabIndex = 2;
            // 
            // lblCaption1
            // 
            this.lblCaption1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblCaption1.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblCaption1.Location = new System.Drawing.Point(0, 0);
            this.lblCaption1.Name = "lblCaption1";
            this.lblCaption1.Padding = new System.Windows.Forms.Padding(10, 0, 0, 0);
            this.lblCaption1.Size = new System.Drawing.Size(604, 29);
            this.lblCaption1.TabIndex = 0;
            this.lblCaption1.Text = "Output Options";
            this.lblCaption1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // groupBoxOutputFormat
            // 
            this.groupBoxOutputFormat.Controls.Add(this.rbChooseFormat);
            this.groupBoxOutputFormat.Controls.Add(this.cmbImageFormats);
            this.groupBoxOutputFormat.Controls.Add(this.buttonShowJpegOptions);
            this.groupBoxOutputFormat.Controls.Add(this.rbSameAsInput);
            this.groupBoxOutputFormat.Location = new System.Drawing.Point(6, 38);
            this.groupBoxOutputFormat.Margin = new System.Windows.Forms.Padding(6);
            this.groupBoxOutputFormat.Name = "groupBoxOutputFormat";
            this.groupBoxOutputFormat.Size = new System.Drawing.Size(191, 101);
            this.groupBoxOutputFormat.TabIndex = 0;
            this.groupBoxOutputFormat.TabStop = false;
            this.groupBoxOutputFormat.Text = "Format";
            // 
            // rbChooseFormat
            // 
            this.rbChooseFormat.AutoSize = true;
            this.rbChooseFormat.Location = new System.Drawing.Point(6, 45);
            this.rbChooseFormat.Name = "rbChooseFormat";
            this.rbChooseFormat.Size = new System.Drawing.Size(14, 13);
            this.rbChooseFormat.TabIndex = 1;
            this.rbChooseFormat.TabStop = true;
            this.rbChooseFormat.UseVisualStyleBackColor = true;
            // 
            // cmbImageFormats
            // 
            this.cmbImageFormats.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cmbImageFormats.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbImageFormats.FormattingEnabled = true;
            this.cmbImageFormats.Items.AddRange(new object[] {
            "jpeg",
            "png",
            "tiff",
            "bmp",
            "gif"});
            this.cmbImageFormats.Location = new System.Drawing.Point(26, 42);
            this.cmbImageFormats.Name = "cmbImageFormats";
            this.cmbImageFormats.Size = new System.Drawing.Size(159, 21);
            this.cmbImageFormats.TabIndex = 2;
            // 
            // buttonShowJpegOptions
            // 
            this.buttonShowJpegOptions.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonShowJpegOptions.Location = new System.Drawing.Point(6, 69);
            this.buttonShowJpegOptions.Name = "buttonShowJpegOptions";
            this.buttonShowJpegOptions.Size = new System.Drawing.Size(179, 23);
            this.buttonShowJpegOptions.TabIndex = 3;
            this.buttonShowJpegOptions.Text = "Options...";
            this.buttonShowJpegOptions.UseVisualStyleBackColor = true;
            this.buttonShowJpegOptions.Click += new System.EventHandler(this.ShowJpegOptions);
            // 
            // rbSameAsInput
            // 
            this.rbSameAsInput.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.rbSameAsInput.Checked = true;
            this.rbSameAsInput.Location = new System.Drawing.Point(6, 19);
            this.rbSameAsInput.Name = "rbSameAsInput";
            this.rbSameAsInput.Size = new System.Drawing.Size(179, 17);
            this.rbSameAsInput.TabIndex = 0;
            this.rbSameAsInput.TabStop = true;
            this.rbSameAsInput.Text = "Choose format";
            this.rbSameAsInput.UseVisualStyleBackColor = true;
            // 
            // grpSaveTo
            // 
            this.grpSaveTo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.grpSaveTo.Controls.Add(this.buttonOutputFolder);
            this.grpSaveTo.Controls.Add(this.tbOutputFolder);
            this.grpSaveTo.Location = new System.Drawing.Point(209, 38);
            this.grpSaveTo.Margin = new System.Windows.Forms.Padding(6);
            this.grpSaveTo.Name = "grpSaveTo";
            this.grpSaveTo.Size = new System.Drawing.Size(389, 101);
            this.grpSaveTo.TabIndex = 1;
            this.grpSaveTo.TabStop = false;
            this.grpSaveTo.Text = "Path";
            // 
            // buttonOutputFolder
            // 
            this.buttonOutputFolder.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonOutputFolder.Location = new System.Drawing.Point(359, 19);
            this.buttonOutputFolder.Name = "buttonOutputFolder";
            this.buttonOutputFolder.Size = new System.Drawing.Size(24, 23);
            this.buttonOutputFolder.TabIndex = 2;
            this.buttonOutputFolder.Text = "...";
            this.buttonOutputFolder.UseVisualStyleBackColor = true;
            this.buttonOutputFolder.Click += new System.EventHandler(this.OutputFolder_Click);
            // 
            // tbOutputFolder
            // 
            this.tbOutputFolder.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tbOutputFolder.Location = new System.Drawing.Point(6, 21);
            this.tbOutputFolder.Name = "tbOutputFolder";
            this.tbOutputFolder.Size = new System.Drawing.Size(347, 20);
            this.tbOutputFolder.TabIndex = 1;
            // 
            // folderBrowser
            // 
            this.folderBrowser.Description = "Select folder for storing processed images";
            // 
            // PageOutputOptions
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.grpSaveTo);
            this.Controls.Add(this.groupBoxOutputFormat);
            this.Controls.Add(this.panelCaption1);
            this.Name = "PageOutputOptions";
            this.Padding = new System.Windows.Forms.Padding(0, 0, 0, 4);
            this.Size = new System.Drawing.Size(604, 400);
            this.panelCaption1.ResumeLayout(false);
            this.groupBoxOutputFormat.ResumeLayout(false);
            this.groupBoxOutputFormat.PerformLayout();
            this.grpSaveTo.ResumeLayout(false);
            this.grpSaveTo.PerformLayout();
            this.ResumeLayout(false);

        }
    }
}
