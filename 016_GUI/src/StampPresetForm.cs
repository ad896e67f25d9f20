/*
 * Edits a StampFitsPage preset through a two-tab dialog: one tab for the image, colour tint and
 * transparency, one for margins. The constructor copies the preset's values into the controls and
 * only then attaches the change handlers. Each handler writes the control value into the preset
 * first and then copies the preset's value into the shared Config, so the two stay equal. Image
 * and tint changes also rebuild the scaled, tinted preview through UpdatePreview. Transparency and
 * margin changes do not.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Text;
using System.IO;
using Bytescout.Watermarking.GUI.Properties;
using Bytescout.Watermarking.Presets;

internal class StampPresetForm : System.Windows.Forms.Form
{
	/// <summary>
	/// Preset edited in place. Handlers write to it as soon as a control changes, not when the
	/// dialog closes.
	/// </summary>
	private readonly Bytescout.Watermarking.Presets.StampFitsPage m_stamp;

	private readonly Bytescout.Watermarking.GUI.Config m_config;

	private System.ComponentModel.IContainer components;

	private System.Windows.Forms.TabControl m_tabControl;

	private System.Windows.Forms.TabPage m_tabPageStamping;

	private System.Windows.Forms.TabPage m_tabPageMargins;

	private System.Windows.Forms.Panel m_panelButtons;

	private System.Windows.Forms.Button m_buttonClose;

	private System.Windows.Forms.Button m_buttonOpen;

	private System.Windows.Forms.Label m_labelImage;

	private System.Windows.Forms.OpenFileDialog m_openFileDialog;

	private System.Windows.Forms.Button m_buttonHelp;

	/// <summary>
	/// Hosts the preview. Its 2,2,3,3 padding inside 80 by 80 leaves the docked picture box 75 by
	/// 75, the size UpdatePreview scales to.
	/// </summary>
	private BorderPanel m_panelPositionGrid;

	private System.Windows.Forms.PictureBox m_pictureBoxPreview;

	private System.Windows.Forms.Label m_labelColorizeBlue;

	private System.Windows.Forms.Label m_labelColorizeGreen;

	private System.Windows.Forms.Label m_labelColorizeRed;

	private System.Windows.Forms.TrackBar m_trackBarColorizeBlue;

	private System.Windows.Forms.TrackBar m_trackBarColorizeGreen;

	private System.Windows.Forms.TrackBar m_trackBarColorizeRed;

	private Bytescout.Watermarking.GUI.StampComboBox m_comboBoxImage;

	private System.Windows.Forms.GroupBox m_groupBoxOpacity;

	private System.Windows.Forms.Label m_labelTransparencyMax;

	private System.Windows.Forms.Label m_labelTransparencyMin;

	private System.Windows.Forms.TrackBar m_trackBarTransparency;

	private System.Windows.Forms.NumericUpDown m_numBoxTransparency;

	private System.Windows.Forms.GroupBox m_groupBoxMargin;

	private System.Windows.Forms.Label m_labelUnits;

	private System.Windows.Forms.ComboBox m_comboUnits;

	private System.Windows.Forms.NumericUpDown m_numericRight;

	private System.Windows.Forms.NumericUpDown m_numericBottom;

	private System.Windows.Forms.NumericUpDown m_numericTop;

	private System.Windows.Forms.NumericUpDown m_numericLeft;

	private System.Windows.Forms.Label m_labelRight;

	private System.Windows.Forms.Label m_labelLeft;

	private System.Windows.Forms.Label m_labelTop;

	private System.Windows.Forms.Label m_labelBottom;

	public StampPresetForm(StampFitsPage stampFitsPage, Bytescout.Watermarking.GUI.Config config)
	{
		this.m_stamp = stampFitsPage;
		this.m_config = config;
		this.InitializeComponent();
		Startup.Translator.LocalizeForm(this);
		// Items are added in this order because SelectedIndex is cast straight to
		// WatermarkMarginUnits: index 0 is enum value 0 and index 1 is value 1.
		this.m_comboUnits.Items.Add(Startup.Translator.GetString("#5-_nMZRljU86Vk0qY_Hx2Q", "#5-_nMZRljU86Vk0qY_Hx2Q"));
		this.m_comboUnits.Items.Add(Startup.Translator.GetString("#-vz2cLBtkHvkOU0zomO_dA", "#-vz2cLBtkHvkOU0zomO_dA"));
		this.m_comboBoxImage.Text = this.m_stamp.ImageFile;
		// Both controls take 0..100, so a Transparency outside that range throws
		// ArgumentOutOfRangeException here. The tint sliders below take 0..255.
		this.m_numBoxTransparency.Value = this.m_stamp.Transparency;
		this.m_trackBarTransparency.Value = this.m_stamp.Transparency;
		this.m_comboUnits.SelectedIndex = (int)this.m_stamp.Margins.Units;
		this.m_numericLeft.Value = this.m_stamp.Margins.Left;
		this.m_numericTop.Value = this.m_stamp.Margins.Top;
		this.m_numericRight.Value = this.m_stamp.Margins.Right;
		this.m_numericBottom.Value = this.m_stamp.Margins.Bottom;
		this.m_trackBarColorizeRed.Value = this.m_stamp.ColorizeRed;
		this.m_trackBarColorizeGreen.Value = this.m_stamp.ColorizeGreen;
		this.m_trackBarColorizeBlue.Value = this.m_stamp.ColorizeBlue;
		// Handlers are attached only after loading, so the assignments above neither fire them nor
		// rewrite Config with unchanged values.
		this.m_comboBoxImage.SelectedIndexChanged += new System.EventHandler(this.ComboBoxImage_SelectedIndexChanged);
		this.m_numBoxTransparency.ValueChanged += new System.EventHandler(this.NumBoxTransparency_ValueChanged);
		this.m_trackBarTransparency.ValueChanged += new System.EventHandler(this.TrackBarTransparency_ValueChanged);
		this.m_comboUnits.SelectedIndexChanged += new System.EventHandler(this.ComboUnits_SelectedIndexChanged);
		this.m_numericLeft.ValueChanged += new System.EventHandler(this.NumericLeft_ValueChanged);
		this.m_numericTop.ValueChanged += new System.EventHandler(this.NumericTop_ValueChanged);
		this.m_numericRight.ValueChanged += new System.EventHandler(this.NumericRight_ValueChanged);
		this.m_numericBottom.ValueChanged += new System.EventHandler(this.NumericBottom_ValueChanged);
		this.m_trackBarColorizeRed.ValueChanged += new System.EventHandler(this.TrackBarColorizeRed_ValueChanged);
		this.m_trackBarColorizeGreen.ValueChanged += new System.EventHandler(this.TrackBarColorizeGreen_ValueChanged);
		this.m_trackBarColorizeBlue.ValueChanged += new System.EventHandler(this.TrackBarColorizeBlue_ValueChanged);
		this.UpdatePreview();
	}

	private void ComboBoxImage_SelectedIndexChanged(object sender, System.EventArgs e)
	{
		// The selected item's name becomes the preset's ImageFile and is saved as
		// Config.StampImage.
		string name = ((Bytescout.Watermarking.GUI.StampComboBoxItem)this.m_comboBoxImage.SelectedItem).name;
		this.m_stamp.ImageFile = name;
		this.m_config.StampImage = this.m_stamp.ImageFile;
		this.UpdatePreview();
	}

	private void NumBoxTransparency_ValueChanged(object sender, System.EventArgs e)
	{
		// The inequality check stops a loop between the two transparency controls. For example,
		// typing 40 stores 40 and moves the slider to 40. The slider's handler then sees 40 == 40
		// and returns.
		int current = this.m_stamp.Transparency;
		int value = (int)this.m_numBoxTransparency.Value;
		if (current != value)
		{
			this.m_stamp.Transparency = (int)this.m_numBoxTransparency.Value;
			this.m_trackBarTransparency.Value = this.m_stamp.Transparency;
			this.m_config.Transparency = this.m_stamp.Transparency;
		}
	}

	private void TrackBarTransparency_ValueChanged(object sender, System.EventArgs e)
	{
		// Mirror of NumBoxTransparency_ValueChanged. The same guard stops the box update from
		// bouncing back here.
		int current = this.m_stamp.Transparency;
		int value = this.m_trackBarTransparency.Value;
		if (current != value)
		{
			this.m_stamp.Transparency = this.m_trackBarTransparency.Value;
			this.m_numBoxTransparency.Value = this.m_stamp.Transparency;
			this.m_config.Transparency = this.m_stamp.Transparency;
		}
	}

	private void ComboUnits_SelectedIndexChanged(object sender, System.EventArgs e)
	{
		Bytescout.Watermarking.WatermarkMarginUnits current = this.m_stamp.Margins.Units;
		int value = this.m_comboUnits.SelectedIndex;
		// Relies on the combo's item order matching the enum values, as set up in the constructor.
		if ((int)current != value)
		{
			this.m_stamp.Margins.Units = (Bytescout.Watermarking.WatermarkMarginUnits)this.m_comboUnits.SelectedIndex;
			this.m_config.MarginUnits = this.m_stamp.Margins.Units;
		}
	}

	private void NumericLeft_ValueChanged(object sender, System.EventArgs e)
	{
		// These boxes accept -10000 to 10000 from the designer. There is no change guard, so every
		// step is written straight to the preset and the config. Top, right and bottom follow the
		// same pattern.
		this.m_stamp.Margins.Left = (int)this.m_numericLeft.Value;
		this.m_config.LeftMargin = this.m_stamp.Margins.Left;
	}

	private void NumericTop_ValueChanged(object sender, System.EventArgs e)
	{
		this.m_stamp.Margins.Top = (int)this.m_numericTop.Value;
		this.m_config.TopMargin = this.m_stamp.Margins.Top;
	}

	private void NumericRight_ValueChanged(object sender, System.EventArgs e)
	{
		this.m_stamp.Margins.Right = (int)this.m_numericRight.Value;
		this.m_config.RightMargin = this.m_stamp.Margins.Right;
	}

	private void NumericBottom_ValueChanged(object sender, System.EventArgs e)
	{
		this.m_stamp.Margins.Bottom = (int)this.m_numericBottom.Value;
		this.m_config.BottomMargin = this.m_stamp.Margins.Bottom;
	}

	private void TrackBarColorizeRed_ValueChanged(object sender, System.EventArgs e)
	{
		// The slider value (0..255) is the red offset UpdatePreview adds. The preview redraws on
		// every step.
		this.m_stamp.ColorizeRed = this.m_trackBarColorizeRed.Value;
		this.m_config.ColorizeRed = this.m_stamp.ColorizeRed;
		this.UpdatePreview();
	}

	private void TrackBarColorizeGreen_ValueChanged(object sender, System.EventArgs e)
	{
		this.m_stamp.ColorizeGreen = this.m_trackBarColorizeGreen.Value;
		this.m_config.ColorizeGreen = this.m_stamp.ColorizeGreen;
		this.UpdatePreview();
	}

	private void TrackBarColorizeBlue_ValueChanged(object sender, System.EventArgs e)
	{
		this.m_stamp.ColorizeBlue = this.m_trackBarColorizeBlue.Value;
		this.m_config.ColorizeBlue = this.m_stamp.ColorizeBlue;
		this.UpdatePreview();
	}

	private void ButtonOpen_Click(object sender, System.EventArgs e)
	{
		System.Windows.Forms.DialogResult dialogResult = this.m_openFileDialog.ShowDialog();
		// On cancel nothing changes. On OK the folder is remembered in LastUsedFolder3, and the
		// full path becomes ImageFile and the combo's text.
		if (dialogResult == System.Windows.Forms.DialogResult.OK)
		{
			this.m_config.LastUsedFolder3 = System.IO.Path.GetDirectoryName(this.m_openFileDialog.FileName);
			this.m_stamp.ImageFile = this.m_openFileDialog.FileName;
			this.m_comboBoxImage.Text = this.m_stamp.ImageFile;
			this.m_config.StampImage = this.m_stamp.ImageFile;
			this.UpdatePreview();
		}
	}

	private void UpdatePreview()
	{
		try
		{
			System.Drawing.Image image = this.m_stamp.Image;
			// A null image leaves the current preview as it is.
			if (image != null)
			{
				int width = this.m_stamp.Image.Width;
				int height = this.m_stamp.Image.Height;
				int previewHeight;
				int previewWidth;
				// Fits the image into the box while keeping its aspect ratio. The longer side
				// fills the box and the shorter one shrinks, using integer division. With a 75 by
				// 75 box, a 200 by 100 image gives 75 by 37 (75*100/200). A 100 by 300 image gives
				// 25 by 75. A square image takes both else branches and gives 75 by 75.
				if (width < height)
				{
					previewWidth = this.m_pictureBoxPreview.Width * this.m_stamp.Image.Width / this.m_stamp.Image.Height;
				}
				else
				{
					previewWidth = this.m_pictureBoxPreview.Width;
				}
				if (this.m_stamp.Image.Width < this.m_stamp.Image.Height)
				{
					previewHeight = this.m_pictureBoxPreview.Height;
				}
				else
				{
					previewHeight = this.m_pictureBoxPreview.Height * this.m_stamp.Image.Height / this.m_stamp.Image.Width;
				}
				System.Drawing.Image preview = new System.Drawing.Bitmap(previewWidth, previewHeight);
				System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(preview);
				graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
				graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
				System.Drawing.Imaging.ImageAttributes imageAttributes = new System.Drawing.Imaging.ImageAttributes();
				// The fifth row of a GDI+ colour matrix is the translation row, so each colour
				// channel gets ColorizeX/255 added. With ColorizeRed at 128, every pixel's red
				// rises by about half of full scale, clamped at full. Alpha passes through
				// unchanged.
				float[][] matrix = new float[][]
				{
					new float[]
					{
						1f,
						0f,
						0f,
						0f,
						0f
					},
					new float[]
					{
						0f,
						1f,
						0f,
						0f,
						0f
					},
					new float[]
					{
						0f,
						0f,
						1f,
						0f,
						0f
					},
					new float[]
					{
						0f,
						0f,
						0f,
						1f,
						0f
					},
					new float[]
					{
						(float)this.m_stamp.ColorizeRed / 255f,
						(float)this.m_stamp.ColorizeGreen / 255f,
						(float)this.m_stamp.ColorizeBlue / 255f,
						0f,
						0f,
						1f
					}
				};
				System.Drawing.Imaging.ColorMatrix newColorMatrix = new System.Drawing.Imaging.ColorMatrix(matrix);
				imageAttributes.SetColorMatrix(newColorMatrix, System.Drawing.Imaging.ColorMatrixFlag.Default, System.Drawing.Imaging.ColorAdjustType.Bitmap);
				graphics.DrawImage(this.m_stamp.Image, new System.Drawing.Rectangle(0, 0, previewWidth, previewHeight), 0, 0, this.m_stamp.Image.Width, this.m_stamp.Image.Height, System.Drawing.GraphicsUnit.Pixel, imageAttributes);
				graphics.Dispose();
				// CenterImage centres the smaller bitmap. For example, a 75 by 37 preview gets
				// equal bands above and below.
				this.m_pictureBoxPreview.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
				this.m_pictureBoxPreview.Image = preview;
			}
		}
		catch (System.Exception ex)
		{
			// Any failure while loading or drawing shows the message with an empty caption and
			// blanks the preview.
			System.Windows.Forms.MessageBox.Show(ex.Message, "");
			this.m_pictureBoxPreview.Image = null;
		}
	}

	private void ButtonHelp_Click(object sender, System.EventArgs e)
	{
		// Invokes the shared Startup.PreviewHandler with this form as sender, and does nothing if
		// no handler is set.
		if (Startup.PreviewHandler != null)
		{
			Startup.PreviewHandler(this, System.EventArgs.Empty);
		}
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			if (this.components != null)
			{
				this.components.Dispose();
			}
		}
		base.Dispose(disposing);
	}

	/// <summary>
	/// Builds both tabs and the button bar. LocalizeForm runs over these key texts after this
	/// method returns. The Close button carries DialogResult OK and is both AcceptButton and
	/// CancelButton, so Enter and Esc both close the dialog with OK.
	/// </summary>
	private void InitializeComponent()
	{
		this.m_tabControl = new System.Windows.Forms.TabControl();
		this.m_tabPageStamping = new System.Windows.Forms.TabPage();
		this.m_groupBoxOpacity = new System.Windows.Forms.GroupBox();
		this.m_labelTransparencyMax = new System.Windows.Forms.Label();
		this.m_labelTransparencyMin = new System.Windows.Forms.Label();
		this.m_trackBarTransparency = new System.Windows.Forms.TrackBar();
		this.m_numBoxTransparency = new System.Windows.Forms.NumericUpDown();
		this.m_comboBoxImage = new Bytescout.Watermarking.GUI.StampComboBox();
		this.m_labelColorizeBlue = new System.Windows.Forms.Label();
		this.m_labelColorizeGreen = new System.Windows.Forms.Label();
		this.m_labelColorizeRed = new System.Windows.Forms.Label();
		this.m_trackBarColorizeBlue = new System.Windows.Forms.TrackBar();
		this.m_trackBarColorizeGreen = new System.Windows.Forms.TrackBar();
		this.m_panelPositionGrid = new BorderPanel();
		this.m_pictureBoxPreview = new System.Windows.Forms.PictureBox();
		this.m_buttonOpen = new System.Windows.Forms.Button();
		this.m_labelImage = new System.Windows.Forms.Label();
		this.m_trackBarColorizeRed = new System.Windows.Forms.TrackBar();
		this.m_tabPageMargins = new System.Windows.Forms.TabPage();
		this.m_groupBoxMargin = new System.Windows.Forms.GroupBox();
		this.m_labelUnits = new System.Windows.Forms.Label();
		this.m_comboUnits = new System.Windows.Forms.ComboBox();
		this.m_numericRight = new System.Windows.Forms.NumericUpDown();
		this.m_numericBottom = new System.Windows.Forms.NumericUpDown();
		this.m_numericTop = new System.Windows.Forms.NumericUpDown();
		this.m_numericLeft = new System.Windows.Forms.NumericUpDown();
		this.m_labelRight = new System.Windows.Forms.Label();
		this.m_labelLeft = new System.Windows.Forms.Label();
		this.m_labelTop = new System.Windows.Forms.Label();
		this.m_labelBottom = new System.Windows.Forms.Label();
		this.m_panelButtons = new System.Windows.Forms.Panel();
		this.m_buttonHelp = new System.Windows.Forms.Button();
		this.m_buttonClose = new System.Windows.Forms.Button();
		this.m_openFileDialog = new System.Windows.Forms.OpenFileDialog();
		this.m_tabControl.SuspendLayout();
		this.m_tabPageStamping.SuspendLayout();
		this.m_groupBoxOpacity.SuspendLayout();
		((System.ComponentModel.ISupportInitialize)this.m_trackBarTransparency).BeginInit();
		((System.ComponentModel.ISupportInitialize)this.m_numBoxTransparency).BeginInit();
		((System.ComponentModel.ISupportInitialize)this.m_trackBarColorizeBlue).BeginInit();
		((System.ComponentModel.ISupportInitialize)this.m_trackBarColorizeGreen).BeginInit();
		this.m_panelPositionGrid.SuspendLayout();
		((System.ComponentModel.ISupportInitialize)this.m_pictureBoxPreview).BeginInit();
		((System.ComponentModel.ISupportInitialize)this.m_trackBarColorizeRed).BeginInit();
		this.m_tabPageMargins.SuspendLayout();
		this.m_groupBoxMargin.SuspendLayout();
		((System.ComponentModel.ISupportInitialize)this.m_numericRight).BeginInit();
		((System.ComponentModel.ISupportInitialize)this.m_numericBottom).BeginInit();
		((System.ComponentModel.ISupportInitialize)this.m_numericTop).BeginInit();
		((System.ComponentModel.ISupportInitialize)this.m_numericLeft).BeginInit();
		this.m_panelButtons.SuspendLayout();
		base.SuspendLayout();
		this.m_tabControl.Controls.Add(this.m_tabPageStamping);
		this.m_tabControl.Controls.Add(this.m_tabPageMargins);
		this.m_tabControl.Dock = System.Windows.Forms.DockStyle.Fill;
		this.m_tabControl.Location = new System.Drawing.Point(6, 6);
		this.m_tabControl.Name = "m_tabControl";
		this.m_tabControl.SelectedIndex = 0;
		this.m_tabControl.Size = new System.Drawing.Size(372, 226);
		this.m_tabControl.TabIndex = 0;
		this.m_tabPageStamping.BackColor = System.Drawing.SystemColors.Control;
		this.m_tabPageStamping.Controls.Add(this.m_groupBoxOpacity);
		this.m_tabPageStamping.Controls.Add(this.m_comboBoxImage);
		this.m_tabPageStamping.Controls.Add(this.m_labelColorizeBlue);
		this.m_tabPageStamping.Controls.Add(this.m_labelColorizeGreen);
		this.m_tabPageStamping.Controls.Add(this.m_labelColorizeRed);
		this.m_tabPageStamping.Controls.Add(this.m_trackBarColorizeBlue);
		this.m_tabPageStamping.Controls.Add(this.m_trackBarColorizeGreen);
		this.m_tabPageStamping.Controls.Add(this.m_panelPositionGrid);
		this.m_tabPageStamping.Controls.Add(this.m_buttonOpen);
		this.m_tabPageStamping.Controls.Add(this.m_labelImage);
		this.m_tabPageStamping.Controls.Add(this.m_trackBarColorizeRed);
		this.m_tabPageStamping.Location = new System.Drawing.Point(4, 22);
		this.m_tabPageStamping.Name = "tabPageStamping";
		this.m_tabPageStamping.Size = new System.Drawing.Size(364, 200);
		this.m_tabPageStamping.TabIndex = 0;
		this.m_tabPageStamping.Text = "#hN1aF8uTOE2MNRCqM8cPIg";
		this.m_groupBoxOpacity.Anchor = (System.Windows.Forms.AnchorStyles.Right | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Top);
		this.m_groupBoxOpacity.Controls.Add(this.m_labelTransparencyMax);
		this.m_groupBoxOpacity.Controls.Add(this.m_labelTransparencyMin);
		this.m_groupBoxOpacity.Controls.Add(this.m_trackBarTransparency);
		this.m_groupBoxOpacity.Controls.Add(this.m_numBoxTransparency);
		this.m_groupBoxOpacity.Location = new System.Drawing.Point(3, 124);
		this.m_groupBoxOpacity.Name = "m_groupBoxOpacity";
		this.m_groupBoxOpacity.Size = new System.Drawing.Size(356, 70);
		this.m_groupBoxOpacity.TabIndex = 64;
		this.m_groupBoxOpacity.TabStop = false;
		this.m_groupBoxOpacity.Text = "#p6GPC9bTo07YQg0jGfdw7Q";
		this.m_labelTransparencyMax.Anchor = (System.Windows.Forms.AnchorStyles.Right | System.Windows.Forms.AnchorStyles.Top);
		this.m_labelTransparencyMax.Location = new System.Drawing.Point(250, 46);
		this.m_labelTransparencyMax.Name = "m_labelTransparencyMax";
		this.m_labelTransparencyMax.Size = new System.Drawing.Size(93, 13);
		this.m_labelTransparencyMax.TabIndex = 45;
		this.m_labelTransparencyMax.Text = "#X9oOx055j02brbm3UthK0w";
		this.m_labelTransparencyMax.TextAlign = System.Drawing.ContentAlignment.TopRight;
		this.m_labelTransparencyMin.Location = new System.Drawing.Point(69, 46);
		this.m_labelTransparencyMin.Name = "m_labelTransparencyMin";
		this.m_labelTransparencyMin.Size = new System.Drawing.Size(116, 13);
		this.m_labelTransparencyMin.TabIndex = 44;
		this.m_labelTransparencyMin.Text = "#jMr2d3Mv2kCy9ZL1y6vRIw";
		this.m_trackBarTransparency.Anchor = (System.Windows.Forms.AnchorStyles.Right | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Top);
		this.m_trackBarTransparency.AutoSize = false;
		this.m_trackBarTransparency.Location = new System.Drawing.Point(63, 19);
		this.m_trackBarTransparency.Maximum = 100;
		this.m_trackBarTransparency.Name = "m_trackBarTransparency";
		this.m_trackBarTransparency.Size = new System.Drawing.Size(285, 24);
		this.m_trackBarTransparency.TabIndex = 43;
		this.m_trackBarTransparency.TickFrequency = 5;
		this.m_trackBarTransparency.TickStyle = System.Windows.Forms.TickStyle.None;
		this.m_numBoxTransparency.Location = new System.Drawing.Point(10, 21);
		this.m_numBoxTransparency.Name = "m_numBoxTransparency";
		this.m_numBoxTransparency.Size = new System.Drawing.Size(47, 20);
		this.m_numBoxTransparency.TabIndex = 0;
		this.m_comboBoxImage.Anchor = (System.Windows.Forms.AnchorStyles.Right | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Top);
		this.m_comboBoxImage.DropDownHeight = 300;
		this.m_comboBoxImage.FormattingEnabled = true;
		this.m_comboBoxImage.IntegralHeight = false;
		this.m_comboBoxImage.Location = new System.Drawing.Point(100, 12);
		this.m_comboBoxImage.Name = "m_comboBoxImage";
		this.m_comboBoxImage.Size = new System.Drawing.Size(229, 21);
		this.m_comboBoxImage.TabIndex = 0;
		this.m_labelColorizeBlue.Location = new System.Drawing.Point(186, 92);
		this.m_labelColorizeBlue.Name = "m_labelColorizeBlue";
		this.m_labelColorizeBlue.Size = new System.Drawing.Size(17, 24);
		this.m_labelColorizeBlue.TabIndex = 62;
		this.m_labelColorizeBlue.Text = "#5Ravkhk_2kOfE9-E0Dt3HQ";
		this.m_labelColorizeBlue.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
		this.m_labelColorizeGreen.Location = new System.Drawing.Point(186, 63);
		this.m_labelColorizeGreen.Name = "m_labelColorizeGreen";
		this.m_labelColorizeGreen.Size = new System.Drawing.Size(17, 24);
		this.m_labelColorizeGreen.TabIndex = 61;
		this.m_labelColorizeGreen.Text = "#TqU-waP28UOfzakFLBH5PQ";
		this.m_labelColorizeGreen.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
		this.m_labelColorizeRed.Location = new System.Drawing.Point(186, 36);
		this.m_labelColorizeRed.Name = "m_labelColorizeRed";
		this.m_labelColorizeRed.Size = new System.Drawing.Size(17, 24);
		this.m_labelColorizeRed.TabIndex = 60;
		this.m_labelColorizeRed.Text = "#pMlE81vzCUCrGKBwaluAoA";
		this.m_labelColorizeRed.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
		this.m_trackBarColorizeBlue.Anchor = (System.Windows.Forms.AnchorStyles.Right | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Top);
		this.m_trackBarColorizeBlue.AutoSize = false;
		this.m_trackBarColorizeBlue.Location = new System.Drawing.Point(201, 94);
		this.m_trackBarColorizeBlue.Maximum = 255;
		this.m_trackBarColorizeBlue.Name = "m_trackBarColorizeBlue";
		this.m_trackBarColorizeBlue.Size = new System.Drawing.Size(158, 24);
		this.m_trackBarColorizeBlue.TabIndex = 4;
		this.m_trackBarColorizeBlue.TickStyle = System.Windows.Forms.TickStyle.None;
		this.m_trackBarColorizeGreen.Anchor = (System.Windows.Forms.AnchorStyles.Right | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Top);
		this.m_trackBarColorizeGreen.AutoSize = false;
		this.m_trackBarColorizeGreen.Location = new System.Drawing.Point(201, 65);
		this.m_trackBarColorizeGreen.Maximum = 255;
		this.m_trackBarColorizeGreen.Name = "m_trackBarColorizeGreen";
		this.m_trackBarColorizeGreen.Size = new System.Drawing.Size(158, 24);
		this.m_trackBarColorizeGreen.TabIndex = 3;
		this.m_trackBarColorizeGreen.TickStyle = System.Windows.Forms.TickStyle.None;
		this.m_panelPositionGrid.Controls.Add(this.m_pictureBoxPreview);
		this.m_panelPositionGrid.LineStyle = BorderPanel.BorderLineStyle.Thin;
		this.m_panelPositionGrid.Location = new System.Drawing.Point(100, 38);
		this.m_panelPositionGrid.Name = "m_panelPositionGrid";
		this.m_panelPositionGrid.Padding = new System.Windows.Forms.Padding(2, 2, 3, 3);
		this.m_panelPositionGrid.Size = new System.Drawing.Size(80, 80);
		this.m_panelPositionGrid.TabIndex = 56;
		this.m_pictureBoxPreview.BackColor = System.Drawing.Color.White;
		this.m_pictureBoxPreview.Dock = System.Windows.Forms.DockStyle.Fill;
		this.m_pictureBoxPreview.Location = new System.Drawing.Point(2, 2);
		this.m_pictureBoxPreview.Name = "m_pictureBoxPreview";
		this.m_pictureBoxPreview.Size = new System.Drawing.Size(75, 75);
		this.m_pictureBoxPreview.TabIndex = 46;
		this.m_pictureBoxPreview.TabStop = false;
		this.m_buttonOpen.Anchor = (System.Windows.Forms.AnchorStyles.Right | System.Windows.Forms.AnchorStyles.Top);
		this.m_buttonOpen.Location = new System.Drawing.Point(335, 10);
		this.m_buttonOpen.Name = "m_buttonOpen";
		this.m_buttonOpen.Size = new System.Drawing.Size(24, 23);
		this.m_buttonOpen.TabIndex = 1;
		this.m_buttonOpen.Text = "...";
		this.m_buttonOpen.UseVisualStyleBackColor = true;
		this.m_buttonOpen.Click += new System.EventHandler(this.ButtonOpen_Click);
		this.m_labelImage.Location = new System.Drawing.Point(3, 15);
		this.m_labelImage.Name = "m_labelImage";
		this.m_labelImage.Size = new System.Drawing.Size(91, 13);
		this.m_labelImage.TabIndex = 48;
		this.m_labelImage.Text = "#hN1aF8uTOE2MNRCqM8cPIg";
		this.m_trackBarColorizeRed.Anchor = (System.Windows.Forms.AnchorStyles.Right | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Top);
		this.m_trackBarColorizeRed.AutoSize = false;
		this.m_trackBarColorizeRed.Location = new System.Drawing.Point(201, 38);
		this.m_trackBarColorizeRed.Maximum = 255;
		this.m_trackBarColorizeRed.Name = "m_trackBarColorizeRed";
		this.m_trackBarColorizeRed.Size = new System.Drawing.Size(158, 24);
		this.m_trackBarColorizeRed.TabIndex = 2;
		this.m_trackBarColorizeRed.TickStyle = System.Windows.Forms.TickStyle.None;
		this.m_tabPageMargins.Controls.Add(this.m_groupBoxMargin);
		this.m_tabPageMargins.Location = new System.Drawing.Point(4, 22);
		this.m_tabPageMargins.Name = "m_tabPageMargins";
		this.m_tabPageMargins.Padding = new System.Windows.Forms.Padding(3);
		this.m_tabPageMargins.Size = new System.Drawing.Size(364, 200);
		this.m_tabPageMargins.TabIndex = 2;
		this.m_tabPageMargins.Text = "#8q_R8QjOuUqsf3P0veKAug";
		this.m_tabPageMargins.UseVisualStyleBackColor = true;
		this.m_groupBoxMargin.Anchor = (System.Windows.Forms.AnchorStyles.Right | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Top);
		this.m_groupBoxMargin.Controls.Add(this.m_labelUnits);
		this.m_groupBoxMargin.Controls.Add(this.m_comboUnits);
		this.m_groupBoxMargin.Controls.Add(this.m_numericRight);
		this.m_groupBoxMargin.Controls.Add(this.m_numericBottom);
		this.m_groupBoxMargin.Controls.Add(this.m_numericTop);
		this.m_groupBoxMargin.Controls.Add(this.m_numericLeft);
		this.m_groupBoxMargin.Controls.Add(this.m_labelRight);
		this.m_groupBoxMargin.Controls.Add(this.m_labelLeft);
		this.m_groupBoxMargin.Controls.Add(this.m_labelTop);
		this.m_groupBoxMargin.Controls.Add(this.m_labelBottom);
		this.m_groupBoxMargin.Location = new System.Drawing.Point(6, 6);
		this.m_groupBoxMargin.Name = "m_groupBoxMargin";
		this.m_groupBoxMargin.Size = new System.Drawing.Size(352, 104);
		this.m_groupBoxMargin.TabIndex = 5;
		this.m_groupBoxMargin.TabStop = false;
		this.m_groupBoxMargin.Text = "#WaELdtQuK0OdS4z6Ql-nbw";
		this.m_labelUnits.Location = new System.Drawing.Point(6, 22);
		this.m_labelUnits.Name = "m_labelUnits";
		this.m_labelUnits.Size = new System.Drawing.Size(58, 13);
		this.m_labelUnits.TabIndex = 63;
		this.m_labelUnits.Text = "#_94KQg-QOEa9fsujBHQzWw";
		this.m_labelUnits.TextAlign = System.Drawing.ContentAlignment.TopRight;
		this.m_comboUnits.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
		this.m_comboUnits.FormattingEnabled = true;
		this.m_comboUnits.Location = new System.Drawing.Point(70, 19);
		this.m_comboUnits.Name = "m_comboUnits";
		this.m_comboUnits.Size = new System.Drawing.Size(168, 21);
		this.m_comboUnits.TabIndex = 54;
		this.m_numericRight.Location = new System.Drawing.Point(70, 72);
		this.m_numericRight.Maximum = new decimal(new int[]
		{
			10000,
			0,
			0,
			0
		});
		this.m_numericRight.Minimum = new decimal(new int[]
		{
			10000,
			0,
			0,
			-2147483648
		});
		this.m_numericRight.Name = "m_numericRight";
		this.m_numericRight.Size = new System.Drawing.Size(53, 20);
		this.m_numericRight.TabIndex = 57;
		this.m_numericBottom.Location = new System.Drawing.Point(185, 72);
		this.m_numericBottom.Maximum = new decimal(new int[]
		{
			10000,
			0,
			0,
			0
		});
		this.m_numericBottom.Minimum = new decimal(new int[]
		{
			10000,
			0,
			0,
			-2147483648
		});
		this.m_numericBottom.Name = "m_numericBottom";
		this.m_numericBottom.Size = new System.Drawing.Size(53, 20);
		this.m_numericBottom.TabIndex = 58;
		this.m_numericTop.Location = new System.Drawing.Point(185, 46);
		this.m_numericTop.Maximum = new decimal(new int[]
		{
			10000,
			0,
			0,
			0
		});
		this.m_numericTop.Minimum = new decimal(new int[]
		{
			10000,
			0,
			0,
			-2147483648
		});
		this.m_numericTop.Name = "m_numericTop";
		this.m_numericTop.Size = new System.Drawing.Size(53, 20);
		this.m_numericTop.TabIndex = 56;
		this.m_numericLeft.Location = new System.Drawing.Point(70, 46);
		this.m_numericLeft.Maximum = new decimal(new int[]
		{
			10000,
			0,
			0,
			0
		});
		this.m_numericLeft.Minimum = new decimal(new int[]
		{
			10000,
			0,
			0,
			-2147483648
		});
		this.m_numericLeft.Name = "m_numericLeft";
		this.m_numericLeft.Size = new System.Drawing.Size(53, 20);
		this.m_numericLeft.TabIndex = 55;
		this.m_labelRight.Location = new System.Drawing.Point(129, 74);
		this.m_labelRight.Name = "m_labelRight";
		this.m_labelRight.Size = new System.Drawing.Size(50, 13);
		this.m_labelRight.TabIndex = 62;
		this.m_labelRight.Text = "#Cl9AtveV602wGbT-buQL_g";
		this.m_labelRight.TextAlign = System.Drawing.ContentAlignment.TopRight;
		this.m_labelLeft.Location = new System.Drawing.Point(6, 74);
		this.m_labelLeft.Name = "m_labelLeft";
		this.m_labelLeft.Size = new System.Drawing.Size(58, 13);
		this.m_labelLeft.TabIndex = 61;
		this.m_labelLeft.Text = "#OzSdwn8Jy0qRbM9YDnPerg";
		this.m_labelLeft.TextAlign = System.Drawing.ContentAlignment.TopRight;
		this.m_labelTop.Location = new System.Drawing.Point(6, 48);
		this.m_labelTop.Name = "m_labelTop";
		this.m_labelTop.Size = new System.Drawing.Size(58, 13);
		this.m_labelTop.TabIndex = 59;
		this.m_labelTop.Text = "#uF6vmngoM0eevQY65uxCDA";
		this.m_labelTop.TextAlign = System.Drawing.ContentAlignment.TopRight;
		this.m_labelBottom.Location = new System.Drawing.Point(129, 48);
		this.m_labelBottom.Name = "m_labelBottom";
		this.m_labelBottom.Size = new System.Drawing.Size(50, 13);
		this.m_labelBottom.TabIndex = 60;
		this.m_labelBottom.Text = "#dcwDb9AcxU-NsoDiAnxjwA";
		this.m_labelBottom.TextAlign = System.Drawing.ContentAlignment.TopRight;
		this.m_panelButtons.Controls.Add(this.m_buttonHelp);
		this.m_panelButtons.Controls.Add(this.m_buttonClose);
		this.m_panelButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
		this.m_panelButtons.Location = new System.Drawing.Point(6, 232);
		this.m_panelButtons.Name = "m_panelButtons";
		this.m_panelButtons.Size = new System.Drawing.Size(372, 35);
		this.m_panelButtons.TabIndex = 29;
		this.m_buttonHelp.Anchor = (System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Bottom);
		this.m_buttonHelp.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
		this.m_buttonHelp.Image = global::Bytescout.Watermarking.GUI.Properties.Resources.img_16x16_help;
		this.m_buttonHelp.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
		this.m_buttonHelp.Location = new System.Drawing.Point(3, 9);
		this.m_buttonHelp.Name = "m_buttonHelp";
		this.m_buttonHelp.Size = new System.Drawing.Size(190, 23);
		this.m_buttonHelp.TabIndex = 3;
		this.m_buttonHelp.Text = "#s2QcmRKIWU6fHSwFaBHKdQ";
		this.m_buttonHelp.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
		this.m_buttonHelp.UseVisualStyleBackColor = true;
		this.m_buttonHelp.Click += new System.EventHandler(this.ButtonHelp_Click);
		this.m_buttonClose.Anchor = (System.Windows.Forms.AnchorStyles.Right | System.Windows.Forms.AnchorStyles.Bottom);
		this.m_buttonClose.DialogResult = System.Windows.Forms.DialogResult.OK;
		this.m_buttonClose.Location = new System.Drawing.Point(297, 9);
		this.m_buttonClose.Name = "m_buttonClose";
		this.m_buttonClose.Size = new System.Drawing.Size(75, 23);
		this.m_buttonClose.TabIndex = 0;
		this.m_buttonClose.Text = "#-dcEb265uk2Z1Lgqc8SrZhQ";
		this.m_buttonClose.UseVisualStyleBackColor = true;
		this.m_openFileDialog.Filter = "#khS1W_6xaUCvDGv7q3Or2w";
		this.m_openFileDialog.SupportMultiDottedExtensions = true;
		this.m_openFileDialog.Title = "#0_-3Ozp-9kqAJaGJ5FGkvA";
		base.AcceptButton = this.m_buttonClose;
		base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
		base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		base.CancelButton = this.m_buttonClose;
		base.ClientSize = new System.Drawing.Size(384, 273);
		base.Controls.Add(this.m_tabControl);
		base.Controls.Add(this.m_panelButtons);
		base.MaximizeBox = false;
		base.MinimizeBox = false;
		base.Name = "RubberStampEditForm";
		base.Padding = new System.Windows.Forms.Padding(6);
		base.ShowIcon = false;
		base.ShowInTaskbar = false;
		base.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
		this.Text = "#vaHg3Q1BJUmxU_OXr9pCQQ";
		this.m_tabControl.ResumeLayout(false);
		this.m_tabPageStamping.ResumeLayout(false);
		this.m_groupBoxOpacity.ResumeLayout(false);
		((System.ComponentModel.ISupportInitialize)this.m_trackBarTransparency).EndInit();
		((System.ComponentModel.ISupportInitialize)this.m_numBoxTransparency).EndInit();
		((System.ComponentModel.ISupportInitialize)this.m_trackBarColorizeBlue).EndInit();
		((System.ComponentModel.ISupportInitialize)this.m_trackBarColorizeGreen).EndInit();
		this.m_panelPositionGrid.ResumeLayout(false);
		((System.ComponentModel.ISupportInitialize)this.m_pictureBoxPreview).EndInit();
		((System.ComponentModel.ISupportInitialize)this.m_trackBarColorizeRed).EndInit();
		this.m_tabPageMargins.ResumeLayout(false);
		this.m_groupBoxMargin.ResumeLayout(false);
		((System.ComponentModel.ISupportInitialize)this.m_numericRight).EndInit();
		((System.ComponentModel.ISupportInitialize)this.m_numericBottom).EndInit();
		((System.ComponentModel.ISupportInitialize)this.m_numericTop).EndInit();
		((System.ComponentModel.ISupportInitialize)this.m_numericLeft).EndInit();
		this.m_panelButtons.ResumeLayout(false);
		base.ResumeLayout(false);
	}
}
