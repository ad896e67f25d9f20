/*
 * A WinForms options panel edits one diagonal, page-fitting stamp watermark and writes each change
 * made through its own controls into a shared Config. Values flow config → watermark in
 * LoadFromConfig, then watermark → controls in UpdateControls, while the change handlers flow back
 * controls → watermark → config. UpdatePreview draws a scaled, tinted thumbnail of the watermark
 * image. Attaching the panel to a parent reloads everything, and detaching it saves the config
 * when it is a subsection.
 */
namespace Bytescout.Watermarking.GUI
{
	using Bytescout.Watermarking;
	using Bytescout.Watermarking.Presets;
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.Drawing.Imaging;
	using System.IO;
	using System.Windows.Forms;

	public class StampFitsPageDiagonalOptions : UserControl
	{
		/// <summary>
		/// Watermark object being edited; every handler writes to it before copying the value into
		/// config.
		/// </summary>
		private readonly StampFitsPageDiagonal watermark;
		private readonly Config config;
		/// <summary>
		/// Localized transparency caption with its percentage removed, built in UpdateControls and
		/// reused by the trackbar handler.
		/// </summary>
		private string transparencyCaption;
		private IContainer components;
		private Button button1;
		private GroupBox groupBox1;
		private Label label1;
		private Button button4;
		private OpenFileDialog openFileDialog1;
		private StampComboBox comboBoxStampImage;
		private PictureBox pictureBox1;
		private BorderPanel stdPictureBox1;
		private ColorComboBox comboBox3;
		private Label label7;
		private ComboBox comboBox1;
		private Label label2;
		private Label label11;
		private Label label8;
		private Label label10;
		private TrackBar trackBar1;

		public StampFitsPageDiagonalOptions(StampFitsPageDiagonal watermark, Config cfg)
		{
			this.watermark = watermark;
			this.config = cfg;
			this.InitializeComponent();
			Startup.Localizer2.LocalizeForm(this);
			// Item order matters: handlers cast SelectedIndex straight to DiagonalOrientation, so
			// index 0 and 1 must match the enum values.
			this.comboBox1.Items.Add(Startup.Localizer2.GetString("c_UIStampDiagonalRtL", "Right to left: / "));
			this.comboBox1.Items.Add(Startup.Localizer2.GetString("c_UIStampDiagonalLtR", "Left to right: \\ "));
			// Only the watermark is filled here; controls and preview are filled once the panel
			// gets a parent.
			this.LoadFromConfig();
		}

		/// <summary>
		/// Reparenting reloads from config each time the panel is shown, so edits made elsewhere to
		/// the same config appear here.
		/// </summary>
		protected override void OnParentChanged(EventArgs e)
		{
			Control parent = base.Parent;
			if (parent != null)
			{
				this.LoadFromConfig();
				this.UpdateControls();
				this.UpdatePreview();
			}
			else if (this.config.Subsection)
			{
				this.config.Save();
			}
			base.OnParentChanged(e);
		}

		private void LoadFromConfig()
		{
			// Any exception from assigning the image file is swallowed so the remaining settings
			// still load.
			try
			{
				this.watermark.ImageFile = this.config.StampImage;
			}
			catch
			{
			}
			this.watermark.Transparency = this.config.Transparency;
			this.watermark.Margins = new WatermarkMargins(this.config.LeftMargin, this.config.TopMargin, this.config.RightMargin, this.config.BottomMargin, this.config.MarginUnits);
			this.watermark.ColorizeRed = this.config.ColorizeRed;
			this.watermark.ColorizeGreen = this.config.ColorizeGreen;
			this.watermark.ColorizeBlue = this.config.ColorizeBlue;
			this.watermark.Orientation = this.config.StampFitsPageDiagonalOrientation;
		}

		private void UpdateControls()
		{
			// Handlers are detached while controls are set programmatically; otherwise selecting
			// Color.Empty in comboBox3 would open the colour dialog, and other setters would write
			// back to config.
			this.trackBar1.ValueChanged -= new EventHandler(this.trackBar1_ValueChanged);
			this.comboBoxStampImage.SelectedIndexChanged -= new EventHandler(this.comboBoxStampImage_SelectedIndexChanged);
			this.comboBox3.SelectedIndexChanged -= new EventHandler(this.comboBox3_SelectedIndexChanged);
			this.comboBox1.SelectedIndexChanged -= new EventHandler(this.comboBox1_SelectedIndexChanged);
			this.comboBoxStampImage.Text = this.watermark.ImageFile;
			// The caption "Transparency:  50%" becomes "Transparency:", so label2 reads e.g.
			// "Transparency: (50)%" as "Transparency: (50%)".
			this.transparencyCaption = Startup.Localizer2.GetString("Transparency:  50%", "Transparency:  50%").Replace("50%", string.Empty).TrimEnd();
			this.label2.Text = string.Format("{0} ({1}%)", this.transparencyCaption, this.watermark.Transparency);
			this.trackBar1.Value = this.watermark.Transparency;
			this.comboBox1.SelectedIndex = (int)this.watermark.Orientation;
			// Matching compares only R, G and B, ignoring alpha; if no listed colour matches,
			// Color.Empty is selected.
			Color left = Color.FromArgb(this.watermark.ColorizeRed, this.watermark.ColorizeGreen, this.watermark.ColorizeBlue);
			Color empty = Color.Empty;
			foreach (Color color3 in this.comboBox3.Items)
			{
				if ((color3.R == left.R) && ((color3.G == left.G) && (color3.B == left.B)))
				{
					empty = color3;
					break;
				}
			}
			this.comboBox3.SelectedItem = empty;
			this.trackBar1.ValueChanged += new EventHandler(this.trackBar1_ValueChanged);
			this.comboBoxStampImage.SelectedIndexChanged += new EventHandler(this.comboBoxStampImage_SelectedIndexChanged);
			this.comboBox3.SelectedIndexChanged += new EventHandler(this.comboBox3_SelectedIndexChanged);
			this.comboBox1.SelectedIndexChanged += new EventHandler(this.comboBox1_SelectedIndexChanged);
		}

		private void trackBar1_ValueChanged(object sender, EventArgs e)
		{
			// Writing only on a real change avoids redundant config updates; the preview is not
			// redrawn for transparency.
			if (this.watermark.Transparency != this.trackBar1.Value)
			{
				this.watermark.Transparency = this.trackBar1.Value;
				this.config.Transparency = this.watermark.Transparency;
				this.label2.Text = string.Format("{0} ({1}%)", this.transparencyCaption, this.watermark.Transparency);
			}
		}

		private void comboBox1_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (this.watermark.Orientation != ((DiagonalOrientation)this.comboBox1.SelectedIndex))
			{
				this.watermark.Orientation = (DiagonalOrientation)this.comboBox1.SelectedIndex;
				this.config.StampFitsPageDiagonalOrientation = this.watermark.Orientation;
			}
		}

		private void button1_Click(object sender, EventArgs e)
		{
			// The dialog edits the same watermark and config objects, so after OK the controls and
			// preview are simply refreshed from the watermark.
			using (StampSettingsForm2 optionsForm = new StampSettingsForm2(this.watermark, this.config))
			{
				if (optionsForm.ShowDialog() == DialogResult.OK)
				{
					this.UpdateControls();
					this.UpdatePreview();
				}
			}
		}

		private void button4_Click(object sender, EventArgs e)
		{
			this.openFileDialog1.InitialDirectory = this.config.LastUsedFolder3;
			if (this.openFileDialog1.ShowDialog() == DialogResult.OK)
			{
				// The chosen folder is remembered so the next browse starts there.
				this.config.LastUsedFolder3 = Path.GetDirectoryName(this.openFileDialog1.FileName);
				this.watermark.ImageFile = this.openFileDialog1.FileName;
				this.comboBoxStampImage.Text = this.watermark.ImageFile;
				this.config.StampImage = this.watermark.ImageFile;
				this.UpdatePreview();
			}
		}

		private void comboBoxStampImage_SelectedIndexChanged(object sender, EventArgs e)
		{
			// The selected item's name is used as the image file path.
			this.watermark.ImageFile = ((StampComboBoxItem)this.comboBoxStampImage.SelectedItem).name;
			this.config.StampImage = this.watermark.ImageFile;
			this.UpdatePreview();
		}

		/// <summary>
		/// Scales the image to fit the picture box keeping aspect ratio. With a 75×75 box, a
		/// 200×100 image gives 75×37 and a 100×200 image gives 37×75, using integer division.
		/// </summary>
		private void UpdatePreview()
		{
			try
			{
				if (this.watermark.Image != null)
				{
					int scaleWidth;
					if (this.watermark.Image.Width < this.watermark.Image.Height)
					{
						scaleWidth = (this.pictureBox1.Width * this.watermark.Image.Width) / this.watermark.Image.Height;
					}
					else
					{
						scaleWidth = this.pictureBox1.Width;
					}
					int scaleHeight = (this.watermark.Image.Width < this.watermark.Image.Height) ? this.pictureBox1.Height : ((this.pictureBox1.Height * this.watermark.Image.Height) / this.watermark.Image.Width);
					Bitmap image = new Bitmap(scaleWidth, scaleHeight);
					Graphics graphics = Graphics.FromImage(image);
					graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
					graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
					ImageAttributes imageAttrs = new ImageAttributes();
					// Identity matrix plus a translation row adding ColorizeRed/255,
					// ColorizeGreen/255 and ColorizeBlue/255 to each pixel; colorize (128,0,0)
					// raises red by about 0.5 and leaves green and blue unchanged.
					ColorMatrix newColorMatrix = new ColorMatrix(new float[][] { new float[] { 1f, 0f, 0f, 0f, 0f }, new float[] { 0f, 1f, 0f, 0f, 0f }, new float[] { 0f, 0f, 1f, 0f, 0f }, new float[] { 0f, 0f, 0f, 1f, 0f }, new float[] { ((float)this.watermark.ColorizeRed) / 255f, ((float)this.watermark.ColorizeGreen) / 255f, ((float)this.watermark.ColorizeBlue) / 255f, 0f, 0f, 1f } });
					imageAttrs.SetColorMatrix(newColorMatrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
					graphics.DrawImage(this.watermark.Image, new Rectangle(0, 0, scaleWidth, scaleHeight), 0, 0, this.watermark.Image.Width, this.watermark.Image.Height, GraphicsUnit.Pixel, imageAttrs);
					graphics.Dispose();
					this.pictureBox1.SizeMode = PictureBoxSizeMode.CenterImage;
					this.pictureBox1.Image = image;
				}
			}
			catch (Exception exception)
			{
				MessageBox.Show(exception.Message, "Error loading stamp image");
				this.pictureBox1.Image = null;
			}
		}

		private void comboBox3_SelectedIndexChanged(object sender, EventArgs e)
		{
			// The Color.Empty entry opens the colour dialog instead of applying a colour; the
			// preview is redrawn either way.
			Color color = (Color)this.comboBox3.SelectedItem;
			if (!(color != Color.Empty))
			{
				this.button1_Click(this, EventArgs.Empty);
			}
			else
			{
				this.watermark.ColorizeRed = color.R;
				this.watermark.ColorizeGreen = color.G;
				this.watermark.ColorizeBlue = color.B;
				this.config.ColorizeRed = this.watermark.ColorizeRed;
				this.config.ColorizeGreen = this.watermark.ColorizeGreen;
				this.config.ColorizeBlue = this.watermark.ColorizeBlue;
			}
			this.UpdatePreview();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (this.components != null))
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Designer layout: trackBar1 spans 0 to 100 to match the percentage shown in label2, and
		/// pictureBox1 fills the 80×80 bordered panel minus its 2/2/3/3 padding, giving the 75×75
		/// preview area.
		/// </summary>
		private void InitializeComponent()
		{
			this.button1 = new Button();
			this.groupBox1 = new GroupBox();
			this.label10 = new Label();
			this.label11 = new Label();
			this.label2 = new Label();
			this.trackBar1 = new TrackBar();
			this.comboBox1 = new ComboBox();
			this.label8 = new Label();
			this.label7 = new Label();
			this.button4 = new Button();
			this.label1 = new Label();
			this.openFileDialog1 = new OpenFileDialog();
			this.comboBox3 = new ColorComboBox();
			this.stdPictureBox1 = new BorderPanel();
			this.pictureBox1 = new PictureBox();
			this.comboBoxStampImage = new StampComboBox();
			this.groupBox1.SuspendLayout();
			((ISupportInitialize)this.trackBar1).BeginInit();
			this.stdPictureBox1.SuspendLayout();
			((ISupportInitialize)this.pictureBox1).BeginInit();
			base.SuspendLayout();
			this.button1.Anchor = AnchorStyles.Right | AnchorStyles.Bottom;
			this.button1.Location = new Point(0xa1, 0xe5);
			this.button1.Name = "button1";
			this.button1.Size = new Size(0x92, 0x17);
			this.button1.TabIndex = 2;
			this.button1.Text = "Select color";
			this.button1.UseVisualStyleBackColor = true;
			this.button1.Click += new EventHandler(this.button1_Click);
			this.groupBox1.Anchor = AnchorStyles.Top | AnchorStyles.Right | AnchorStyles.Left;
			this.groupBox1.Controls.Add(this.label10);
			this.groupBox1.Controls.Add(this.label11);
			this.groupBox1.Controls.Add(this.label2);
			this.groupBox1.Controls.Add(this.trackBar1);
			this.groupBox1.Controls.Add(this.comboBox1);
			this.groupBox1.Controls.Add(this.label8);
			this.groupBox1.Controls.Add(this.comboBox3);
			this.groupBox1.Controls.Add(this.label7);
			this.groupBox1.Controls.Add(this.stdPictureBox1);
			this.groupBox1.Controls.Add(this.comboBoxStampImage);
			this.groupBox1.Controls.Add(this.button4);
			this.groupBox1.Controls.Add(this.label1);
			this.groupBox1.Location = new Point(3, 3);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new Size(0x130, 0xdb);
			this.groupBox1.TabIndex = 0;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Parameters";
			this.label10.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.label10.Location = new Point(0xea, 0x9e);
			this.label10.Name = "label10";
			this.label10.Size = new Size(60, 13);
			this.label10.TabIndex = 0x3f;
			this.label10.Text = "100%";
			this.label11.Location = new Point(6, 0x9e);
			this.label11.Name = "label11";
			this.label11.Size = new Size(0x30, 13);
			this.label11.TabIndex = 0x3e;
			this.label11.Text = "Off";
			this.label11.TextAlign = ContentAlignment.TopRight;
			this.label2.Location = new Point(6, 0x87);
			this.label2.Name = "label2";
			this.label2.Size = new Size(0x120, 13);
			this.label2.TabIndex = 0x3d;
			this.label2.Text = "Transparency:  50%";
			this.trackBar1.Anchor = AnchorStyles.Top | AnchorStyles.Right | AnchorStyles.Left;
			this.trackBar1.AutoSize = false;
			this.trackBar1.Location = new Point(0x4d, 0x9a);
			this.trackBar1.Maximum = 100;
			this.trackBar1.Name = "trackBar1";
			this.trackBar1.Size = new Size(0x97, 0x18);
			this.trackBar1.TabIndex = 60;
			this.trackBar1.TickFrequency = 5;
			this.trackBar1.TickStyle = TickStyle.None;
			this.comboBox1.Anchor = AnchorStyles.Top | AnchorStyles.Right | AnchorStyles.Left;
			this.comboBox1.DropDownStyle = ComboBoxStyle.DropDownList;
			this.comboBox1.FormattingEnabled = true;
			this.comboBox1.Location = new Point(0x55, 0xbc);
			this.comboBox1.Name = "comboBox1";
			this.comboBox1.Size = new Size(0xd1, 0x15);
			this.comboBox1.TabIndex = 4;
			this.label8.Location = new Point(6, 0xbf);
			this.label8.Name = "label8";
			this.label8.Size = new Size(0x49, 13);
			this.label8.TabIndex = 0x3b;
			this.label8.Text = "Orientation:";
			this.label7.Anchor = AnchorStyles.Top | AnchorStyles.Right | AnchorStyles.Left;
			this.label7.Location = new Point(0xab, 0x2e);
			this.label7.Name = "label7";
			this.label7.Size = new Size(0x7b, 13);
			this.label7.TabIndex = 0x36;
			this.label7.Text = "Colorization color:";
			this.button4.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.button4.Location = new Point(270, 0x11);
			this.button4.Name = "button4";
			this.button4.Size = new Size(0x18, 0x17);
			this.button4.TabIndex = 1;
			this.button4.Text = "...";
			this.button4.UseVisualStyleBackColor = true;
			this.button4.Click += new EventHandler(this.button4_Click);
			this.label1.Location = new Point(6, 0x16);
			this.label1.Name = "label1";
			this.label1.Size = new Size(0x51, 13);
			this.label1.TabIndex = 0x2c;
			this.label1.Text = "Stamp image:";
			this.openFileDialog1.Filter = "Image files (*.jpg,*.png,*.gif,*.bmp,*.tif)|*.jpg;*.png;*.gif;*.bmp;*.tif;*.tiff|All files (*.*)|*.*";
			this.openFileDialog1.SupportMultiDottedExtensions = true;
			this.openFileDialog1.Title = "Select image file";
			this.comboBox3.Anchor = AnchorStyles.Top | AnchorStyles.Right | AnchorStyles.Left;
			this.comboBox3.DrawMode = DrawMode.OwnerDrawFixed;
			this.comboBox3.DropDownHeight = 300;
			this.comboBox3.DropDownStyle = ComboBoxStyle.DropDownList;
			this.comboBox3.IntegralHeight = false;
			this.comboBox3.Location = new Point(0xab, 0x3e);
			this.comboBox3.Name = "comboBox3";
			this.comboBox3.Size = new Size(0x7b, 0x15);
			this.comboBox3.TabIndex = 2;
			this.stdPictureBox1.Controls.Add(this.pictureBox1);
			this.stdPictureBox1.LineStyle = BorderPanel.BorderLineStyle.BorderChess;
			this.stdPictureBox1.Location = new Point(0x55, 0x2e);
			this.stdPictureBox1.Name = "stdPictureBox1";
			this.stdPictureBox1.Padding = new Padding(2, 2, 3, 3);
			this.stdPictureBox1.Size = new Size(80, 80);
			this.stdPictureBox1.TabIndex = 0x35;
			this.pictureBox1.BackColor = Color.White;
			this.pictureBox1.Dock = DockStyle.Fill;
			this.pictureBox1.Location = new Point(2, 2);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new Size(0x4b, 0x4b);
			this.pictureBox1.TabIndex = 0x2e;
			this.pictureBox1.TabStop = false;
			this.comboBoxStampImage.Anchor = AnchorStyles.Top | AnchorStyles.Right | AnchorStyles.Left;
			this.comboBoxStampImage.DrawMode = DrawMode.OwnerDrawVariable;
			this.comboBoxStampImage.DropDownHeight = 300;
			this.comboBoxStampImage.IntegralHeight = false;
			this.comboBoxStampImage.Location = new Point(0x55, 0x13);
			this.comboBoxStampImage.Name = "comboBoxStampImage";
			this.comboBoxStampImage.Size = new Size(0xb3, 0x15);
			this.comboBoxStampImage.TabIndex = 0;
			base.AutoScaleDimensions = new SizeF(6f, 13f);
			base.AutoScaleMode = AutoScaleMode.Font;
			base.Controls.Add(this.groupBox1);
			base.Controls.Add(this.button1);
			base.Name = "StampFitsPageDiagonalOptions";
			base.Size = new Size(310, 0xff);
			this.groupBox1.ResumeLayout(false);
			((ISupportInitialize)this.trackBar1).EndInit();
			this.stdPictureBox1.ResumeLayout(false);
			((ISupportInitialize)this.pictureBox1).EndInit();
			this.ResumeLayout(false);
		}
	}
}
