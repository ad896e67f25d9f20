namespace Bytescout.Watermarking.GUI
{
	partial class LogoImageOptions
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.btnImageInWizard = new System.Windows.Forms.Button();
			this.gbImage = new System.Windows.Forms.GroupBox();
			this.lblImageHelp = new System.Windows.Forms.Label();
			this.lblTransparency = new System.Windows.Forms.Label();
			this.labelMax = new System.Windows.Forms.Label();
			this.labelTransparency = new System.Windows.Forms.TrackBar();
			this.chkTransparentColor = new System.Windows.Forms.CheckBox();
			this.clrTransparentColor = new Bytescout.Watermarking.GUI.ColorControl();
			this.labelTransparentColor = new System.Windows.Forms.Label();
			this.tbImageFile = new System.Windows.Forms.TextBox();
			this.borderedImageBox1 = new global::BorderPanel();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.btnBrowseImage = new System.Windows.Forms.Button();
			this.lblImageFile = new System.Windows.Forms.Label();
			this.gbPlacement = new System.Windows.Forms.GroupBox();
			this.chkAbsolute = new System.Windows.Forms.CheckBox();
			this.btnPositionAdvanced = new System.Windows.Forms.Button();
			this.placementControl1 = new Bytescout.Watermarking.GUI.PlacementControl();
			this.cbPlacement = new System.Windows.Forms.ComboBox();
			this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
			this.gbImage.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.labelTransparency)).BeginInit();
			this.borderedImageBox1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.gbPlacement.SuspendLayout();
			this.SuspendLayout();
			// 
			// btnImageInWizard
			// 
			this.btnImageInWizard.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnImageInWizard.Location = new System.Drawing.Point(161, 288);
			this.btnImageInWizard.Name = "btnImageInWizard";
			this.btnImageInWizard.Size = new System.Drawing.Size(146, 23);
			this.btnImageInWizard.TabIndex = 2;
			this.btnImageInWizard.Text = "Open full-size in wizard...";
			this.btnImageInWizard.UseVisualStyleBackColor = true;
			this.btnImageInWizard.Click += new System.EventHandler(this.btnImageInWizard_Click);
			// 
			// gbImage
			// 
			this.gbImage.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.gbImage.Controls.Add(this.lblImageHelp);
			this.gbImage.Controls.Add(this.lblTransparency);
			this.gbImage.Controls.Add(this.labelMax);
			this.gbImage.Controls.Add(this.labelTransparency);
			this.gbImage.Controls.Add(this.chkTransparentColor);
			this.gbImage.Controls.Add(this.clrTransparentColor);
			this.gbImage.Controls.Add(this.labelTransparentColor);
			this.gbImage.Controls.Add(this.tbImageFile);
			this.gbImage.Controls.Add(this.borderedImageBox1);
			this.gbImage.Controls.Add(this.btnBrowseImage);
			this.gbImage.Controls.Add(this.lblImageFile);
			this.gbImage.Location = new System.Drawing.Point(3, 3);
			this.gbImage.Name = "gbImage";
			this.gbImage.Size = new System.Drawing.Size(304, 191);
			this.gbImage.TabIndex = 0;
			this.gbImage.TabStop = false;
			this.gbImage.Text = "Image";
			// 
			// lblImageHelp
			// 
			this.lblImageHelp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.lblImageHelp.Location = new System.Drawing.Point(234, 161);
			this.lblImageHelp.Name = "lblImageHelp";
			this.lblImageHelp.Size = new System.Drawing.Size(60, 13);
			this.lblImageHelp.TabIndex = 50;
			this.lblImageHelp.Text = "More...";
			// 
			// lblTransparency
			// 
			this.lblTransparency.Location = new System.Drawing.Point(6, 161);
			this.lblTransparency.Name = "lblTransparency";
			this.lblTransparency.Size = new System.Drawing.Size(48, 13);
			this.lblTransparency.TabIndex = 49;
			this.lblTransparency.Text = "50";
			this.lblTransparency.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// labelMax
			// 
			this.labelMax.Location = new System.Drawing.Point(6, 138);
			this.labelMax.Name = "labelMax";
			this.labelMax.Size = new System.Drawing.Size(288, 13);
			this.labelMax.TabIndex = 48;
			this.labelMax.Text = "Transparency";
			// 
			// labelTransparency
			// 
			this.labelTransparency.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.labelTransparency.AutoSize = false;
			this.labelTransparency.Location = new System.Drawing.Point(77, 157);
			this.labelTransparency.Maximum = 100;
			this.labelTransparency.Name = "labelTransparency";
			this.labelTransparency.Size = new System.Drawing.Size(151, 24);
			this.labelTransparency.TabIndex = 47;
			this.labelTransparency.TickFrequency = 5;
			this.labelTransparency.TickStyle = System.Windows.Forms.TickStyle.None;
			// 
			// chkTransparentColor
			// 
			this.chkTransparentColor.Appearance = System.Windows.Forms.Appearance.Button;
			this.chkTransparentColor.AutoCheck = false;
			this.chkTransparentColor.Image = ((System.Drawing.Image)(global::Bytescout.Watermarking.GUI.Properties.Resources.ColorPicker));
			this.chkTransparentColor.Location = new System.Drawing.Point(170, 75);
			this.chkTransparentColor.Name = "chkTransparentColor";
			this.chkTransparentColor.Size = new System.Drawing.Size(26, 26);
			this.chkTransparentColor.TabIndex = 4;
			this.chkTransparentColor.UseVisualStyleBackColor = true;
			this.chkTransparentColor.Click += new System.EventHandler(this.btnPickTranspColor_Click);
			// 
			// clrTransparentColor
			// 
			this.clrTransparentColor.BackgroundImage = ((System.Drawing.Image)(global::Bytescout.Watermarking.GUI.Properties.Resources.TransparentBackground));
			this.clrTransparentColor.BorderStyle = Bytescout.Watermarking.GUI.CustomBorderStyle.Flat;
			this.clrTransparentColor.ForeColor = System.Drawing.Color.Transparent;
			this.clrTransparentColor.Location = new System.Drawing.Point(171, 46);
			this.clrTransparentColor.Name = "clrTransparentColor";
			this.clrTransparentColor.Size = new System.Drawing.Size(23, 23);
			this.clrTransparentColor.TabIndex = 3;
			this.clrTransparentColor.Text = "colorControl1";
			// 
			// labelTransparentColor
			// 
			this.labelTransparentColor.Location = new System.Drawing.Point(200, 46);
			this.labelTransparentColor.Name = "labelTransparentColor";
			this.labelTransparentColor.Size = new System.Drawing.Size(94, 35);
			this.labelTransparentColor.TabIndex = 46;
			this.labelTransparentColor.Text = "Make selected color transparent";
			// 
			// tbImageFile
			// 
			this.tbImageFile.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.tbImageFile.Location = new System.Drawing.Point(85, 19);
			this.tbImageFile.Name = "tbImageFile";
			this.tbImageFile.Size = new System.Drawing.Size(179, 20);
			this.tbImageFile.TabIndex = 0;
			// 
			// borderedImageBox1
			// 
			this.borderedImageBox1.LineStyle = global::BorderPanel.BorderLineStyle.Double;
			this.borderedImageBox1.Controls.Add(this.pictureBox1);
			this.borderedImageBox1.Location = new System.Drawing.Point(85, 46);
			this.borderedImageBox1.Name = "borderedImageBox1";
			this.borderedImageBox1.Padding = new System.Windows.Forms.Padding(2, 2, 3, 3);
			this.borderedImageBox1.Size = new System.Drawing.Size(80, 80);
			this.borderedImageBox1.TabIndex = 2;
			// 
			// pictureBox1
			// 
			this.pictureBox1.BackColor = System.Drawing.Color.White;
			this.pictureBox1.BackgroundImage = ((System.Drawing.Image)(global::Bytescout.Watermarking.GUI.Properties.Resources.TransparentBackground));
			this.pictureBox1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pictureBox1.Location = new System.Drawing.Point(2, 2);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(75, 75);
			this.pictureBox1.TabIndex = 46;
			this.pictureBox1.TabStop = false;
			this.pictureBox1.MouseClick += new System.Windows.Forms.MouseEventHandler(this.pictureBox1_MouseClick);
			// 
			// btnBrowseImage
			// 
			this.btnBrowseImage.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnBrowseImage.Location = new System.Drawing.Point(270, 17);
			this.btnBrowseImage.Name = "btnBrowseImage";
			this.btnBrowseImage.Size = new System.Drawing.Size(24, 23);
			this.btnBrowseImage.TabIndex = 1;
			this.btnBrowseImage.Text = "...";
			this.btnBrowseImage.UseVisualStyleBackColor = true;
			this.btnBrowseImage.Click += new System.EventHandler(this.btnBrowseImage_Click);
			// 
			// lblImageFile
			// 
			this.lblImageFile.Location = new System.Drawing.Point(6, 22);
			this.lblImageFile.Name = "lblImageFile";
			this.lblImageFile.Size = new System.Drawing.Size(82, 13);
			this.lblImageFile.TabIndex = 44;
			this.lblImageFile.Text = "Image file";
			// 
			// gbPlacement
			// 
			this.gbPlacement.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.gbPlacement.Controls.Add(this.chkAbsolute);
			this.gbPlacement.Controls.Add(this.btnPositionAdvanced);
			this.gbPlacement.Controls.Add(this.placementControl1);
			this.gbPlacement.Controls.Add(this.cbPlacement);
			this.gbPlacement.Location = new System.Drawing.Point(3, 200);
			this.gbPlacement.Name = "gbPlacement";
			this.gbPlacement.Size = new System.Drawing.Size(304, 77);
			this.gbPlacement.TabIndex = 1;
			this.gbPlacement.TabStop = false;
			this.gbPlacement.Text = "Placement";
			// 
			// chkAbsolute
			// 
			this.chkAbsolute.Location = new System.Drawing.Point(60, 47);
			this.chkAbsolute.Name = "chkAbsolute";
			this.chkAbsolute.Size = new System.Drawing.Size(92, 17);
			this.chkAbsolute.TabIndex = 2;
			this.chkAbsolute.Text = "Absolute";
			this.chkAbsolute.UseVisualStyleBackColor = true;
			// 
			// btnPositionAdvanced
			// 
			this.btnPositionAdvanced.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.btnPositionAdvanced.Location = new System.Drawing.Point(158, 43);
			this.btnPositionAdvanced.Name = "btnPositionAdvanced";
			this.btnPositionAdvanced.Size = new System.Drawing.Size(136, 23);
			this.btnPositionAdvanced.TabIndex = 3;
			this.btnPositionAdvanced.Text = "Advanced margins...";
			this.btnPositionAdvanced.UseVisualStyleBackColor = true;
			this.btnPositionAdvanced.Click += new System.EventHandler(this.btnPositionAdvanced_Click);
			// 
			// placementControl1
			// 
			this.placementControl1.Location = new System.Drawing.Point(9, 19);
			this.placementControl1.Name = "placementControl1";
			this.placementControl1.Size = new System.Drawing.Size(45, 45);
			this.placementControl1.TabIndex = 0;
			// 
			// cbPlacement
			// 
			this.cbPlacement.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.cbPlacement.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbPlacement.FormattingEnabled = true;
			this.cbPlacement.Location = new System.Drawing.Point(60, 19);
			this.cbPlacement.Name = "cbPlacement";
			this.cbPlacement.Size = new System.Drawing.Size(234, 21);
			this.cbPlacement.TabIndex = 1;
			// 
			// openFileDialog1
			// 
			this.openFileDialog1.Filter = "Bitmap Image (*.bmp)|*.bmp|GIF Image (*.gif)|*.gif|TIFF Image (*.tif, *.tiff)|*" +
    ".tif;*.tiff|JPEG Image (*.jpg, *.jpeg)|*.jpg;*.jpeg|PNG Image (*.png)|*.png";
			this.openFileDialog1.SupportMultiDottedExtensions = true;
			this.openFileDialog1.Title = "Open Image";
			// 
			// LogoImageOptions
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.gbPlacement);
			this.Controls.Add(this.gbImage);
			this.Controls.Add(this.btnImageInWizard);
			this.Name = "LogoImageOptions";
			this.Size = new System.Drawing.Size(310, 314);
			this.gbImage.ResumeLayout(false);
			this.gbImage.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.labelTransparency)).EndInit();
			this.borderedImageBox1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.gbPlacement.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		#endregion

		private System.Windows.Forms.Button btnImageInWizard;
		private System.Windows.Forms.GroupBox gbImage;
		private System.Windows.Forms.GroupBox gbPlacement;
		private System.Windows.Forms.ComboBox cbPlacement;
		private PlacementControl placementControl1;
		private System.Windows.Forms.Label lblImageFile;
		private System.Windows.Forms.Button btnBrowseImage;
		private System.Windows.Forms.OpenFileDialog openFileDialog1;
		private global::BorderPanel borderedImageBox1;
		private System.Windows.Forms.PictureBox pictureBox1;

		private System.Windows.Forms.TextBox tbImageFile;
		private System.Windows.Forms.CheckBox chkAbsolute;
		private System.Windows.Forms.Button btnPositionAdvanced;
		private ColorControl clrTransparentColor;
		private System.Windows.Forms.Label labelTransparentColor;
		private System.Windows.Forms.CheckBox chkTransparentColor;
		private System.Windows.Forms.TrackBar labelTransparency;
		private System.Windows.Forms.Label labelMax;
		private System.Windows.Forms.Label lblImageHelp;
		private System.Windows.Forms.Label lblTransparency;
	}
}
