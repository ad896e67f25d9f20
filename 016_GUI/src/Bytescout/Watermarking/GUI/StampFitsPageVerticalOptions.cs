/*
 * A WinForms options panel edits a vertical stamp watermark and copies each edit into a Config
 * object. Settings flow from cfg into the watermark in LoadSettings, then from the watermark into
 * the controls in InitForm, and LoadImage draws a tinted preview of the stamp. The event handlers
 * push control changes back into both the watermark and cfg. Each time the panel gets a parent it
 * reloads everything, and when it loses its parent it saves cfg, but only if cfg.Subsection is
 * set.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using Bytescout.Watermarking.Presets;

namespace Bytescout.Watermarking.GUI
{
	public class StampFitsPageVerticalOptions : UserControl
	{
		private readonly StampFitsPageVertical watermark;
		private readonly Config cfg;
		/// <summary>
		/// Localized prefix cached by InitForm and reused by UpdateTransparency, so the label reads
		/// like "Transparency, %: 40".
		/// </summary>
		private string transparencyText;

		private IContainer components;
		private Label _label100;
		private Label _label0;
		private Button _buttonMore;
		private Label _labelTransparency;
		private TrackBar _trackBarTransparency;
		private PictureBox _pictureBoxPreviewCorrectAspectRatio;
		private ComboBox _comboBoxRotation;
		private Label _labelRotation;
		private ColorComboBox _comboBoxColor;
		private StampComboBox _comboBoxImagesEx;
		private Button _buttonOpen;
		private Label _labelImage;
		private Label _labelColor;
		private GroupBox _groupBoxStamp;
		private BorderPanel _borderPanelPreview;
		private OpenFileDialog openFileDialog1;

		public StampFitsPageVerticalOptions(StampFitsPageVertical watermark, Config cfg)
		{
			this.watermark = watermark;
			this.cfg = cfg;

			InitializeComponent();
			Startup.Localizer2.LocalizeForm(this);

			// The order of these two items matters, because InitForm and the rotation handler cast
			// the selected index directly to and from WatermarkRotation.
			_comboBoxRotation.Items.Add(Startup.Localizer2.GetString("Rotate CW (clockwise direction)", "Rotate CW (clockwise direction)"));
			_comboBoxRotation.Items.Add(Startup.Localizer2.GetString("Rotate CCW (counterclockwise direction)", "Rotate CCW (counterclockwise direction)"));

			LoadSettings();
		}

		protected override void OnParentChanged(EventArgs e)
		{
			if (Parent != null)
			{
				// Reloading on every attach picks up any values written to cfg while the panel was
				// detached, before the controls and preview are rebuilt.
				LoadSettings();
				InitForm();
				LoadImage();
			}
			else if (cfg.Subsection)
			{
				cfg.Save();
			}
			base.OnParentChanged(e);
		}

		private void LoadSettings()
		{
			try
			{
				// If the watermark throws on this path, the error is ignored and the previous
				// image is kept, while the remaining settings below are still applied.
				watermark.ImageFile = cfg.StampImage;
			}
			catch
			{}
			watermark.Transparency = cfg.Transparency;
			watermark.Margins = new WatermarkMargins(cfg.LeftMargin, cfg.TopMargin, cfg.RightMargin, cfg.BottomMargin, cfg.MarginUnits);
			watermark.ColorizeRed = cfg.ColorizeRed;
			watermark.ColorizeGreen = cfg.ColorizeGreen;
			watermark.ColorizeBlue = cfg.ColorizeBlue;

			watermark.RotationDirection = cfg.VerticalRotationDirection;
		}

		private void InitForm()
		{
			// Handlers are detached while the controls are filled from the watermark, so setting
			// values does not write back to cfg. It also prevents a Color.Empty selection from
			// opening the options dialog.
			_trackBarTransparency.ValueChanged -= new EventHandler(UpdateTransparency);
			_comboBoxImagesEx.SelectedIndexChanged -= new EventHandler(ImagesEx_SelectedIndexChanged);
			_comboBoxColor.SelectedIndexChanged -= new EventHandler(ColorCombo_SelectedIndexChanged);
			_comboBoxRotation.SelectedIndexChanged -= new EventHandler(_comboBoxRotation_SelectedIndexChanged);

			_comboBoxImagesEx.Text = watermark.ImageFile;
			transparencyText = Startup.Localizer2.GetString("Transparency", "Transparency");
			_labelTransparency.Text = string.Format("{0}, %: {1}", transparencyText, watermark.Transparency);
			_trackBarTransparency.Value = watermark.Transparency;
			_comboBoxRotation.SelectedIndex = (int)watermark.RotationDirection;
			Color col = System.Drawing.Color.FromArgb(watermark.ColorizeRed, watermark.ColorizeGreen, watermark.ColorizeBlue);
			Color SelColor = System.Drawing.Color.Empty;
			// Colors are matched on RGB only, ignoring alpha. If no item matches, Color.Empty
			// stays selected.
			foreach (System.Drawing.Color color in _comboBoxColor.Items)
				if (color.R == col.R && color.G == col.G && color.B == col.B)
				{
					SelColor = color;
					break;
				}
			_comboBoxColor.SelectedItem = SelColor;

			_trackBarTransparency.ValueChanged += new EventHandler(UpdateTransparency);
			_comboBoxImagesEx.SelectedIndexChanged += new EventHandler(ImagesEx_SelectedIndexChanged);
			_comboBoxColor.SelectedIndexChanged += new EventHandler(ColorCombo_SelectedIndexChanged);
			_comboBoxRotation.SelectedIndexChanged += new EventHandler(_comboBoxRotation_SelectedIndexChanged);
		}

		private void UpdateTransparency(object sender, EventArgs e)
		{
			// The guard skips redundant writes when the value already equals the watermark's.
			if (watermark.Transparency != _trackBarTransparency.Value)
			{
				watermark.Transparency = _trackBarTransparency.Value;
				cfg.Transparency = watermark.Transparency;

				_labelTransparency.Text = string.Format("{0}, %: {1}", transparencyText, watermark.Transparency);
			}
		}

		private void _comboBoxRotation_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (watermark.RotationDirection != (WatermarkRotation)_comboBoxRotation.SelectedIndex)
			{
				watermark.RotationDirection = (WatermarkRotation)_comboBoxRotation.SelectedIndex;
				cfg.VerticalRotationDirection = watermark.RotationDirection;
			}
		}

		private void OnButtonMoreClick(object sender, EventArgs e)
		{
			using (StampSettingsForm optionsForm = new StampSettingsForm(watermark, cfg))
			{
				if (optionsForm.ShowDialog() == DialogResult.OK)
				{
					// OK means the dialog may have changed the watermark and cfg, so the controls
					// and preview are rebuilt. Cancel leaves them untouched.
					InitForm();
					LoadImage();
				}
			}
		}

		private void OnButtonOpenClick(object sender, EventArgs e)
		{
			openFileDialog1.InitialDirectory = cfg.LastUsedFolder3;
			if (openFileDialog1.ShowDialog() == DialogResult.OK)
			{
				cfg.LastUsedFolder3 = Path.GetDirectoryName(openFileDialog1.FileName);
				watermark.ImageFile = openFileDialog1.FileName;
				_comboBoxImagesEx.Text = watermark.ImageFile;

				cfg.StampImage = watermark.ImageFile;

				LoadImage();
			}
		}

		private void ImagesEx_SelectedIndexChanged(object sender, EventArgs e)
		{
			// The selected item's name is used as the image path, then stored in cfg and
			// previewed.
			watermark.ImageFile = ((StampComboBoxItem)_comboBoxImagesEx.SelectedItem).name;
			cfg.StampImage = watermark.ImageFile;

			LoadImage();
		}

		private void LoadImage()
		{
			try
			{
				if (watermark.Image != null)
				{
					int w;
                    // The longer side fills the preview box and the shorter side is scaled with
                    // integer division. For a 75x75 box, a 200x100 image gives w=75,
                    // h=75*100/200=37, and a 100x200 image gives w=37, h=75.
                    if (watermark.Image.Width >= watermark.Image.Height)
                        w = _pictureBoxPreviewCorrectAspectRatio.Width;
                    else
                        w = _pictureBoxPreviewCorrectAspectRatio.Width * watermark.Image.Width / watermark.Image.Height;

					int h = watermark.Image.Width < watermark.Image.Height ? 
						_pictureBoxPreviewCorrectAspectRatio.Height : 
						_pictureBoxPreviewCorrectAspectRatio.Height * watermark.Image.Height / watermark.Image.Width;
					Image image = new Bitmap(w, h);
					Graphics gr = Graphics.FromImage(image);
					gr.InterpolationMode = InterpolationMode.HighQualityBicubic;
					gr.PixelOffsetMode = PixelOffsetMode.HighQuality;

					System.Drawing.Imaging.ImageAttributes imageAttributes = new System.Drawing.Imaging.ImageAttributes();
					// The fifth row is the translation row, so each color channel gets the
					// colorize value divided by 255 added to it. For example, ColorizeRed 255 adds
					// 1.0 to red and ColorizeRed 0 adds nothing, while alpha is unchanged.
					float[][] colorMatrixElements = {
													   new float[] {1, 0, 0, 0, 0},
													   new float[] {0, 1, 0, 0, 0},
													   new float[] {0, 0, 1, 0, 0},
													   new float[] {0, 0, 0, 1, 0},
													   new float[] {(float)watermark.ColorizeRed / 255, (float)watermark.ColorizeGreen / 255, (float)watermark.ColorizeBlue / 255, 0, 0, 1}};

					System.Drawing.Imaging.ColorMatrix colorMatrix = new System.Drawing.Imaging.ColorMatrix(colorMatrixElements);

					imageAttributes.SetColorMatrix(colorMatrix, System.Drawing.Imaging.ColorMatrixFlag.Default, System.Drawing.Imaging.ColorAdjustType.Bitmap);

					gr.DrawImage(watermark.Image, new Rectangle(0, 0, w, h), 0, 0, watermark.Image.Width, watermark.Image.Height, GraphicsUnit.Pixel, imageAttributes);
					gr.Dispose();

					// CenterImage shows the already scaled bitmap at its own size in the middle of
					// the box.
					_pictureBoxPreviewCorrectAspectRatio.SizeMode = PictureBoxSizeMode.CenterImage;
					_pictureBoxPreviewCorrectAspectRatio.Image = image;
				}

			}
			catch (System.Exception ex)
			{
				// Any failure while scaling or drawing is reported and the preview is cleared.
				MessageBox.Show(ex.Message, "Program Error");
				_pictureBoxPreviewCorrectAspectRatio.Image = null;
			}

		}

		private void ColorCombo_SelectedIndexChanged(object sender, EventArgs e)
		{
			System.Drawing.Color color = (System.Drawing.Color)_comboBoxColor.SelectedItem;
			// Selecting the Color.Empty entry opens the More options dialog instead of changing
			// the tint.
			if (color != System.Drawing.Color.Empty)
			{
				watermark.ColorizeRed = color.R;
				watermark.ColorizeGreen = color.G;
				watermark.ColorizeBlue = color.B;

				cfg.ColorizeRed = watermark.ColorizeRed;
				cfg.ColorizeBlue = watermark.ColorizeBlue;
				cfg.ColorizeGreen = watermark.ColorizeGreen;
			}
			else
				OnButtonMoreClick(this, EventArgs.Empty);

			// The preview is redrawn in both branches.
			LoadImage();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds the designer layout. The trackbar uses the default Minimum of 0 with a Maximum of
		/// 100, matching the percent label. Only the button Click handlers are wired here; the
		/// value-change handlers are attached in InitForm.
		/// </summary>
		private void InitializeComponent()
		{
			_label100 = new Label();
			_label0 = new Label();
			_buttonMore = new Button();
			_labelTransparency = new Label();
			_trackBarTransparency = new TrackBar();
			_pictureBoxPreviewCorrectAspectRatio = new PictureBox();
			_comboBoxRotation = new ComboBox();
			_labelRotation = new Label();
			_comboBoxColor = new ColorComboBox();
			_comboBoxImagesEx = new StampComboBox();
			_buttonOpen = new Button();
			_labelImage = new Label();
			_labelColor = new Label();
			_groupBoxStamp = new GroupBox();
			_borderPanelPreview = new BorderPanel();
			openFileDialog1 = new OpenFileDialog();
			((ISupportInitialize)_trackBarTransparency).BeginInit();
			((ISupportInitialize)_pictureBoxPreviewCorrectAspectRatio).BeginInit();
			_groupBoxStamp.SuspendLayout();
			_borderPanelPreview.SuspendLayout();
			SuspendLayout();
			// 
			// _label100
			// 
			_label100.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			_label100.Location = new Point(234, 158);
			_label100.Name = "_label100";
			_label100.Size = new Size(60, 13);
			_label100.TabIndex = 63;
			_label100.Text = "100%";
			// 
			// _label0
			// 
			_label0.Location = new Point(6, 158);
			_label0.Name = "_label0";
			_label0.Size = new Size(48, 13);
			_label0.TabIndex = 62;
			_label0.Text = "0%";
			_label0.TextAlign = ContentAlignment.TopRight;
			// 
			// _buttonMore
			// 
			_buttonMore.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			_buttonMore.Location = new Point(161, 229);
			_buttonMore.Name = "_buttonMore";
			_buttonMore.Size = new Size(146, 23);
			_buttonMore.TabIndex = 4;
			_buttonMore.Text = "More options...";
			_buttonMore.UseVisualStyleBackColor = true;
			_buttonMore.Click += new EventHandler(OnButtonMoreClick);
			// 
			// _labelTransparency
			// 
			_labelTransparency.Location = new Point(6, 135);
			_labelTransparency.Name = "_labelTransparency";
			_labelTransparency.Size = new Size(288, 13);
			_labelTransparency.TabIndex = 61;
			_labelTransparency.Text = "Transparency";
			// 
			// _trackBarTransparency
			// 
			_trackBarTransparency.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			_trackBarTransparency.AutoSize = false;
			_trackBarTransparency.Location = new Point(77, 154);
			_trackBarTransparency.Maximum = 100;
			_trackBarTransparency.Name = "_trackBarTransparency";
			_trackBarTransparency.Size = new Size(151, 24);
			_trackBarTransparency.TabIndex = 60;
			_trackBarTransparency.TickFrequency = 5;
			_trackBarTransparency.TickStyle = TickStyle.None;
			// 
			// _pictureBoxPreviewCorrectAspectRatio
			// 
			_pictureBoxPreviewCorrectAspectRatio.BackColor = Color.White;
			_pictureBoxPreviewCorrectAspectRatio.Dock = DockStyle.Fill;
			_pictureBoxPreviewCorrectAspectRatio.Location = new Point(2, 2);
			_pictureBoxPreviewCorrectAspectRatio.Name = "_pictureBoxPreviewCorrectAspectRatio";
			_pictureBoxPreviewCorrectAspectRatio.Size = new Size(75, 75);
			_pictureBoxPreviewCorrectAspectRatio.TabIndex = 46;
			_pictureBoxPreviewCorrectAspectRatio.TabStop = false;
			// 
			// _comboBoxRotation
			// 
			_comboBoxRotation.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			_comboBoxRotation.DropDownStyle = ComboBoxStyle.DropDownList;
			_comboBoxRotation.FormattingEnabled = true;
			_comboBoxRotation.Location = new Point(85, 188);
			_comboBoxRotation.Name = "_comboBoxRotation";
			_comboBoxRotation.Size = new Size(209, 21);
			_comboBoxRotation.TabIndex = 4;
			// 
			// _labelRotation
			// 
			_labelRotation.Location = new Point(6, 191);
			_labelRotation.Name = "_labelRotation";
			_labelRotation.Size = new Size(73, 13);
			_labelRotation.TabIndex = 59;
			_labelRotation.Text = "Rotation:";
			// 
			// _comboBoxColor
			// 
			_comboBoxColor.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			_comboBoxColor.DrawMode = DrawMode.OwnerDrawFixed;
			_comboBoxColor.DropDownHeight = 300;
			_comboBoxColor.DropDownStyle = ComboBoxStyle.DropDownList;
			_comboBoxColor.IntegralHeight = false;
			_comboBoxColor.Location = new Point(171, 62);
			_comboBoxColor.Name = "_comboBoxColor";
			_comboBoxColor.Size = new Size(123, 21);
			_comboBoxColor.TabIndex = 2;
			// 
			// _comboBoxImagesEx
			// 
			_comboBoxImagesEx.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			_comboBoxImagesEx.DrawMode = DrawMode.OwnerDrawVariable;
			_comboBoxImagesEx.DropDownHeight = 300;
			_comboBoxImagesEx.IntegralHeight = false;
			_comboBoxImagesEx.Location = new Point(85, 19);
			_comboBoxImagesEx.Name = "_comboBoxImagesEx";
			_comboBoxImagesEx.Size = new Size(179, 21);
			_comboBoxImagesEx.TabIndex = 0;
			// 
			// _buttonOpen
			// 
			_buttonOpen.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			_buttonOpen.Location = new Point(270, 17);
			_buttonOpen.Name = "_buttonOpen";
			_buttonOpen.Size = new Size(24, 23);
			_buttonOpen.TabIndex = 1;
			_buttonOpen.Text = "...";
			_buttonOpen.UseVisualStyleBackColor = true;
			_buttonOpen.Click += new EventHandler(OnButtonOpenClick);
			// 
			// _labelImage
			// 
			_labelImage.Location = new Point(6, 22);
			_labelImage.Name = "_labelImage";
			_labelImage.Size = new Size(81, 13);
			_labelImage.TabIndex = 44;
			_labelImage.Text = "Stamp image:";
			// 
			// _labelColor
			// 
			_labelColor.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			_labelColor.Location = new Point(171, 46);
			_labelColor.Name = "_labelColor";
			_labelColor.Size = new Size(123, 13);
			_labelColor.TabIndex = 54;
			_labelColor.Text = "Colorize:";
			// 
			// _groupBoxStamp
			// 
			_groupBoxStamp.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			_groupBoxStamp.Controls.Add(_label100);
			_groupBoxStamp.Controls.Add(_label0);
			_groupBoxStamp.Controls.Add(_labelTransparency);
			_groupBoxStamp.Controls.Add(_trackBarTransparency);
			_groupBoxStamp.Controls.Add(_comboBoxRotation);
			_groupBoxStamp.Controls.Add(_labelRotation);
			_groupBoxStamp.Controls.Add(_comboBoxColor);
			_groupBoxStamp.Controls.Add(_labelColor);
			_groupBoxStamp.Controls.Add(_borderPanelPreview);
			_groupBoxStamp.Controls.Add(_comboBoxImagesEx);
			_groupBoxStamp.Controls.Add(_buttonOpen);
			_groupBoxStamp.Controls.Add(_labelImage);
			_groupBoxStamp.Location = new Point(3, 3);
			_groupBoxStamp.Name = "_groupBoxStamp";
			_groupBoxStamp.Size = new Size(304, 219);
			_groupBoxStamp.TabIndex = 3;
			_groupBoxStamp.TabStop = false;
			_groupBoxStamp.Text = "Stamp";
			// 
			// _borderPanelPreview
			// 
			_borderPanelPreview.Controls.Add(_pictureBoxPreviewCorrectAspectRatio);
			_borderPanelPreview.LineStyle = BorderPanel.BorderLineStyle.Inset;
			_borderPanelPreview.Location = new Point(85, 46);
			_borderPanelPreview.Name = "_borderPanelPreview";
			_borderPanelPreview.Padding = new Padding(2, 2, 3, 3);
			_borderPanelPreview.Size = new Size(80, 80);
			_borderPanelPreview.TabIndex = 53;
			// 
			// openFileDialog1
			// 
			openFileDialog1.Filter = "Image files|*.bmp;*.gif;*.jpg;*.jpeg;*.png;*.tif;*.tiff|All files|*.*";
			openFileDialog1.SupportMultiDottedExtensions = true;
			openFileDialog1.Title = "Select stamp image";
			// 
			// StampFitsPageVerticalOptions
			// 
			AutoScaleDimensions = new SizeF(6f, 13f);
			AutoScaleMode = AutoScaleMode.Font;
			Controls.Add(_buttonMore);
			Controls.Add(_groupBoxStamp);
			Name = "StampFitsPageVerticalOptions";
			Size = new Size(310, 255);
			((ISupportInitialize)_trackBarTransparency).EndInit();
			((ISupportInitialize)_pictureBoxPreviewCorrectAspectRatio).EndInit();
			_groupBoxStamp.ResumeLayout(false);
			_borderPanelPreview.ResumeLayout(false);
			ResumeLayout(false);
		}
	}
}
