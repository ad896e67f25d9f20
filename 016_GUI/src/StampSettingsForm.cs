/*
 * A dialog edits one vertical stamp's image, transparency, red/green/blue colorize offsets,
 * rotation direction and margins. The constructor fills and localizes the dropdowns and copies the
 * stamp's current values into the controls. Only then does it attach the change handlers, so that
 * loading does not write anything back. Each handler writes its control's value into the shared
 * stamp object and copies the result into the shared Config. Image and colorize changes also
 * rebuild the preview bitmap through updateImage.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;

using Bytescout.Watermarking;
using Bytescout.Watermarking.GUI;
using Bytescout.Watermarking.Presets;

internal class StampSettingsForm : System.Windows.Forms.Form
{
	/// <summary>
	/// The stamp is edited in place. Its values are read into the controls once, and every handler
	/// writes straight back into it.
	/// </summary>
	readonly StampFitsPageVertical stamp;
	/// <summary>
	/// Receives a copy of each value as soon as it is written to the stamp, plus the last folder
	/// used in the open dialog.
	/// </summary>
	readonly Config config;
    private System.ComponentModel.IContainer components;
	private System.Windows.Forms.NumericUpDown txtRight;
	private System.Windows.Forms.NumericUpDown txtBottom;
	private System.Windows.Forms.TabPage tabPageMargins;
	private System.Windows.Forms.GroupBox grpInnerMargins;
	private System.Windows.Forms.Label txtMarginUnitDescription;
	private System.Windows.Forms.GroupBox grpTransparency;
	private System.Windows.Forms.Label label5;
	private System.Windows.Forms.ComboBox cmbImageRotation;
	private System.Windows.Forms.Label label27;
	private StampComboBox cmbImage;
	private System.Windows.Forms.Label label6;
	private System.Windows.Forms.Label label7;
	private System.Windows.Forms.TrackBar trkTransparency;
	private System.Windows.Forms.NumericUpDown numTransparency;
	private System.Windows.Forms.TrackBar trkColorizeBlue;
	private BorderPanel previewBox;
	private System.Windows.Forms.PictureBox picPreview;
	private System.Windows.Forms.Button cmdOpen;
	private System.Windows.Forms.Label label28;
	private System.Windows.Forms.TrackBar trkColorizeRed;
	private System.Windows.Forms.TabPage tabPageGeneral;
	private System.Windows.Forms.Label label2;
	private System.Windows.Forms.Label label3;
	private System.Windows.Forms.Label label1;
	private System.Windows.Forms.ComboBox cmbMarginUnits;
	private System.Windows.Forms.NumericUpDown txtTop;
	private System.Windows.Forms.NumericUpDown txtLeft;
	private System.Windows.Forms.Label label4;
	private System.Windows.Forms.Label label8;
	private System.Windows.Forms.OpenFileDialog openFileDialog;
	private System.Windows.Forms.Label label10;
	private System.Windows.Forms.TrackBar trkColorizeGreen;
	private System.Windows.Forms.Button cmdOk;
	private System.Windows.Forms.Button cmdWizard;
	private System.Windows.Forms.Panel panel2;
	private System.Windows.Forms.TabControl tabControl;

	public StampSettingsForm(StampFitsPageVertical stamp, Config config)
	{
		this.stamp = stamp;
		this.config = config;

		//
		// Required for Windows Form Designer support
		//
		InitializeComponent();

		// Item order matters: the selected index is cast directly to WatermarkRotation, so the
		// first item must match enum value 0 and the second enum value 1.
		cmbImageRotation.Items.Add(Startup.Translator.GetString("Clockwise", "Clockwise"));
		cmbImageRotation.Items.Add(Startup.Translator.GetString("Counterclockwise", "Counterclockwise"));

		// The same index-to-enum rule applies here: "%" must sit at WatermarkMarginUnits value 0
		// and "pt" at value 1.
		cmbMarginUnits.Items.Add(Startup.Translator.GetString("%", "%"));
		cmbMarginUnits.Items.Add(Startup.Translator.GetString("pt", "pt"));

		Startup.Translator.LocalizeForm(this);

		cmbImage.Text = stamp.ImageFile;
		// Both transparency controls accept only 0–100, so a stamp transparency outside that range
		// makes these setters throw. The colorize sliders likewise accept only 0–255, and the
		// margin boxes only -10000 to 10000.
		numTransparency.Value = stamp.Transparency;
		trkTransparency.Value = stamp.Transparency;
		this.trkColorizeRed.Value = stamp.ColorizeRed;
		this.trkColorizeGreen.Value = stamp.ColorizeGreen;
		this.trkColorizeBlue.Value = stamp.ColorizeBlue;
		this.txtLeft.Value = stamp.Margins.Left;
		this.txtTop.Value = stamp.Margins.Top;
		this.txtRight.Value = stamp.Margins.Right;
		this.txtBottom.Value = stamp.Margins.Bottom;
		// The enum's integer value becomes the list index, so a Units value with no matching item
		// would throw here.
		this.cmbMarginUnits.SelectedIndex = (int)stamp.Margins.Units;
		cmbImageRotation.SelectedIndex = (int)stamp.RotationDirection;

		// Handlers are attached only after every control holds its initial value, so the loading
		// above neither rewrites the stamp and config nor redraws the preview.
		this.cmbImage.SelectedIndexChanged += new EventHandler(cmbImage_SelectedIndexChanged);
		 
		this.numTransparency.ValueChanged += new EventHandler(numTransparency_ValueChanged);
		this.trkTransparency.ValueChanged += new EventHandler(trkTransparency_ValueChanged);
		this.trkColorizeRed.ValueChanged += new EventHandler(trkColorizeRed_ValueChanged);
		this.trkColorizeGreen.ValueChanged += new EventHandler(trkColorizeGreen_ValueChanged);
		this.trkColorizeBlue.ValueChanged += new EventHandler(trkColorizeBlue_ValueChanged);

		this.cmbMarginUnits.SelectedIndexChanged += new EventHandler(cmbMarginUnits_SelectedIndexChanged);

		this.txtLeft.ValueChanged += new EventHandler(txtLeft_ValueChanged);
		this.txtTop.ValueChanged += new EventHandler(txtTop_ValueChanged);
		this.txtRight.ValueChanged += new EventHandler(txtRight_ValueChanged);
		this.txtBottom.ValueChanged += new EventHandler(txtBottom_ValueChanged);

		this.cmbImageRotation.SelectedIndexChanged += new EventHandler(cmbImageRotation_SelectedIndexChanged);

		updateImage();
	}

	private void cmbImage_SelectedIndexChanged(object sender, EventArgs e)
	{
		// The chosen item's name becomes the stamp's image file, and the preview is rebuilt from
		// it.
		string text = ((StampComboBoxItem)this.cmbImage.SelectedItem).name;
		stamp.ImageFile = text;
		this.config.StampImage = stamp.ImageFile;

		this.updateImage();
	}

	private void numTransparency_ValueChanged(object sender, EventArgs e)
	{
		int oldTransparency = stamp.Transparency;
		int newTransparency = (int)numTransparency.Value;

		// This guard stops an endless loop between the two linked controls. For example, with the
		// stamp at 30, typing 40 sets the stamp and the slider to 40. The slider's handler then
		// sees 40 == 40 and does nothing.
		if(oldTransparency != newTransparency)
		{
			stamp.Transparency = (int) numTransparency.Value;
			trkTransparency.Value = stamp.Transparency;
			this.config.Transparency = stamp.Transparency;
		}
	}

	private void trkTransparency_ValueChanged(object sender, EventArgs e)
	{
		int oldTransparency = stamp.Transparency;
		int newTransparency = trkTransparency.Value;

		// This is the mirror of the numeric box's guard; moving the slider updates the box, whose
		// handler then finds no change.
		if(oldTransparency != newTransparency)
		{
			stamp.Transparency = trkTransparency.Value;
			numTransparency.Value = stamp.Transparency;
			this.config.Transparency = stamp.Transparency;
		}
	}


	private void trkColorizeRed_ValueChanged(object sender, EventArgs e)
	{
		// Colorize values are written without a change check, and the preview is redrawn on every
		// slider step. Transparency changes do not redraw the preview.
		stamp.ColorizeRed = trkColorizeRed.Value;
		this.config.ColorizeRed = stamp.ColorizeRed;
	    updateImage();
	}


	private void trkColorizeGreen_ValueChanged(object sender, EventArgs e)
	{
		stamp.ColorizeGreen = trkColorizeGreen.Value;
		this.config.ColorizeGreen = stamp.ColorizeGreen;
	    updateImage();
	}

	private void trkColorizeBlue_ValueChanged(object sender, EventArgs e)
	{
		stamp.ColorizeBlue = trkColorizeBlue.Value;
		this.config.ColorizeBlue = stamp.ColorizeBlue;
	    updateImage();
	}

	private void cmbImageRotation_SelectedIndexChanged(object sender, EventArgs e)
	{
        WatermarkRotation oldRotation = this.stamp.RotationDirection;
        WatermarkRotation newRotation = (WatermarkRotation) cmbImageRotation.SelectedIndex;

		// Reselecting the current direction leaves the stamp and config untouched.
		if(oldRotation != newRotation)
		{
			this.stamp.RotationDirection = (WatermarkRotation) cmbImageRotation.SelectedIndex;
			this.config.VerticalRotationDirection = this.stamp.RotationDirection;
		}
	}

	private void cmbMarginUnits_SelectedIndexChanged(object sender, EventArgs e)
	{
		WatermarkMarginUnits oldUnits = stamp.Margins.Units;
		WatermarkMarginUnits newUnits = (WatermarkMarginUnits) cmbMarginUnits.SelectedIndex;

		if(oldUnits != newUnits)
		{
			stamp.Margins.Units = (WatermarkMarginUnits) cmbMarginUnits.SelectedIndex;
			this.config.MarginUnits = stamp.Margins.Units;
		}
	}

	private void txtLeft_ValueChanged(object sender, EventArgs e)
	{
		// The decimal is truncated to int. Margin boxes have no change guard, so every value step
		// is written to both objects.
		this.stamp.Margins.Left = (int)txtLeft.Value;
		this.config.LeftMargin = stamp.Margins.Left;
	}

	private void txtTop_ValueChanged(object sender, EventArgs e)
	{
		this.stamp.Margins.Top = (int)txtTop.Value;
		this.config.TopMargin = stamp.Margins.Top;
	}

	private void txtRight_ValueChanged(object sender, EventArgs e)
	{
		this.stamp.Margins.Right = (int)txtRight.Value;
		this.config.RightMargin = stamp.Margins.Right;
	}

	private void txtBottom_ValueChanged(object sender, EventArgs e)
	{
		this.stamp.Margins.Bottom = (int)txtBottom.Value;
		this.config.BottomMargin = stamp.Margins.Bottom;
	}

	private void OpenFileButton_Click(object sender, EventArgs e)
	{
        // The dialog opens in the folder remembered in config. After OK, that folder is replaced
        // with the directory of the chosen file.
        openFileDialog.InitialDirectory = this.config.LastUsedFolder3;

		if(openFileDialog.ShowDialog() == DialogResult.OK)
		{
			this.config.LastUsedFolder3 = Path.GetDirectoryName(openFileDialog.FileName);

			this.stamp.ImageFile = openFileDialog.FileName;
			this.cmbImage.Text = stamp.ImageFile;
			this.config.StampImage = stamp.ImageFile;

			updateImage();
		}
	}

	/// <summary>
	/// This redraws the preview of the image with the current colorize settings.
	/// </summary>
	void updateImage()
	{

		try
		{
			// With no image, the preview keeps whatever it showed before.
			if (this.stamp.Image != null)
			{
				System.Drawing.Image bmp;
				int newWidth;
				// The longer side of the image fills the preview and the shorter side is scaled by
				// integer division. With a 75×75 preview, a 200×100 image gives 75×37 and a
				// 100×200 image gives 37×75.
				if (this.stamp.Image.Width >= this.stamp.Image.Height)
					newWidth = this.picPreview.Width;
				else
					newWidth = (this.picPreview.Width * this.stamp.Image.Width / this.stamp.Image.Height);
				int newHeight = this.stamp.Image.Width < this.stamp.Image.Height ? this.picPreview.Height : (this.picPreview.Height * this.stamp.Image.Height / this.stamp.Image.Width);
				bmp = new System.Drawing.Bitmap(newWidth, newHeight);
				System.Drawing.Graphics gfx = System.Drawing.Graphics.FromImage(bmp);
				gfx.InterpolationMode = InterpolationMode.HighQualityBicubic;
				gfx.PixelOffsetMode = PixelOffsetMode.HighQuality;

				ImageAttributes ia = new ImageAttributes();
				// The 4×4 block is identity, so RGBA pass through unchanged. The last row adds
				// each colorize value divided by 255 to its channel; for example, red 128 adds
				// about 0.502 to every pixel's red component.
				System.Drawing.Imaging.ColorMatrix cm =
					new ColorMatrix(new float[][]{
													 new float[]{1, 0, 0, 0, 0},
													 new float[]{0, 1, 0, 0, 0},
													 new float[]{0, 0, 1, 0, 0},
													 new float[]{0, 0, 0, 1, 0},
													 new float[]{this.stamp.ColorizeRed/255.0f, this.stamp.ColorizeGreen/255.0f, this.stamp.ColorizeBlue/255.0f, 0, 0, 1} //4-th row parameters
												 });
                ia.SetColorMatrix(cm, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);

				// The whole source image is drawn into the scaled rectangle with the color matrix
				// applied.
				gfx.DrawImage(this.stamp.Image, new System.Drawing.Rectangle(0, 0, newWidth, newHeight), 0, 0, this.stamp.Image.Width, this.stamp.Image.Height, System.Drawing.GraphicsUnit.Pixel, ia);
				gfx.Dispose();

				// CenterImage places the fitted bitmap, which may be narrower or shorter than the
				// box, in the middle of the preview.
				this.picPreview.SizeMode = PictureBoxSizeMode.CenterImage;
				this.picPreview.Image = bmp;
			}
		}
		catch(Exception ex)
		{
			// Any failure clears the preview after showing the message. For example, a 1000×5
			// image scales to a height of 75*5/1000 = 0, and a zero-height Bitmap throws.
			MessageBox.Show(ex.Message, "Invalid stamp image");

			this.picPreview.Image = null;
		}
	}

	private void cmdWizard_Click(object sender, EventArgs e)
	{
		// The preview is shown by whoever set PreviewHandler. With no handler set, the button does
		// nothing.
		if(Startup.PreviewHandler != null)
			Startup.PreviewHandler(this, EventArgs.Empty);
	}

	/// <summary>
	/// Clean up any resources being used.
	/// </summary>
	protected override void Dispose( bool disposing )
	{
		// Owned components are released only on an explicit dispose; the base form's cleanup runs
		// in both cases.
		if( disposing )
		{
			if(components != null)
			{
				components.Dispose();
			}
		}
		base.Dispose( disposing );
	}


	#region Windows Form Designer generated code
	/// <summary>
	/// Required method for Designer support - do not modify
	/// the contents of this method with the code editor.
	/// </summary>
	private void InitializeComponent()
	{
        this.label27 = new System.Windows.Forms.Label();
        this.txtRight = new System.Windows.Forms.NumericUpDown();
        this.txtBottom = new System.Windows.Forms.NumericUpDown();
        this.label1 = new System.Windows.Forms.Label();
        this.tabControl = new System.Windows.Forms.TabControl();
        this.tabPageGeneral = new System.Windows.Forms.TabPage();
        this.grpTransparency = new System.Windows.Forms.GroupBox();
        this.label5 = new System.Windows.Forms.Label();
        this.txtMarginUnitDescription = new System.Windows.Forms.Label();
        this.trkTransparency = new System.Windows.Forms.TrackBar();
        this.numTransparency = new System.Windows.Forms.NumericUpDown();
        this.cmbImageRotation = new System.Windows.Forms.ComboBox();
        this.label10 = new System.Windows.Forms.Label();
        this.cmbImage = new StampComboBox();
        this.label6 = new System.Windows.Forms.Label();
        this.label7 = new System.Windows.Forms.Label();
        this.trkColorizeBlue = new System.Windows.Forms.TrackBar();
        this.trkColorizeGreen = new System.Windows.Forms.TrackBar();
        this.previewBox = new BorderPanel();
        this.picPreview = new System.Windows.Forms.PictureBox();
        this.cmdOpen = new System.Windows.Forms.Button();
        this.label28 = new System.Windows.Forms.Label();
        this.trkColorizeRed = new System.Windows.Forms.TrackBar();
        this.tabPageMargins = new System.Windows.Forms.TabPage();
        this.grpInnerMargins = new System.Windows.Forms.GroupBox();
        this.label3 = new System.Windows.Forms.Label();
        this.cmbMarginUnits = new System.Windows.Forms.ComboBox();
        this.txtTop = new System.Windows.Forms.NumericUpDown();
        this.txtLeft = new System.Windows.Forms.NumericUpDown();
        this.label4 = new System.Windows.Forms.Label();
        this.label8 = new System.Windows.Forms.Label();
        this.label2 = new System.Windows.Forms.Label();
        this.cmdWizard = new System.Windows.Forms.Button();
        this.cmdOk = new System.Windows.Forms.Button();
        this.panel2 = new System.Windows.Forms.Panel();
        this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
        ((System.ComponentModel.ISupportInitialize)(this.txtRight)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.txtBottom)).BeginInit();
        this.tabControl.SuspendLayout();
        this.tabPageGeneral.SuspendLayout();
        this.grpTransparency.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.trkTransparency)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.numTransparency)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.trkColorizeBlue)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.trkColorizeGreen)).BeginInit();
        this.previewBox.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.picPreview)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.trkColorizeRed)).BeginInit();
        this.tabPageMargins.SuspendLayout();
        this.grpInnerMargins.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.txtTop)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.txtLeft)).BeginInit();
        this.panel2.SuspendLayout();
        this.SuspendLayout();
        // 
        // label27
        // 
        this.label27.Location = new System.Drawing.Point(186, 92);
        this.label27.Name = "label27";
        this.label27.Size = new System.Drawing.Size(17, 24);
        this.label27.TabIndex = 62;
        this.label27.Text = "Blue";
        this.label27.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        // 
        // txtRight
        // 
        this.txtRight.Location = new System.Drawing.Point(70, 72);
        this.txtRight.Maximum = 10000;
        this.txtRight.Minimum = -10000;
        this.txtRight.Name = "txtRight";
        this.txtRight.Size = new System.Drawing.Size(53, 20);
        this.txtRight.TabIndex = 57;
        // 
        // txtBottom
        // 
        this.txtBottom.Location = new System.Drawing.Point(185, 72);
        this.txtBottom.Maximum = 10000;
        this.txtBottom.Minimum = -10000;
        this.txtBottom.Name = "txtBottom";
        this.txtBottom.Size = new System.Drawing.Size(53, 20);
        this.txtBottom.TabIndex = 58;
        // 
        // label1
        // 
        this.label1.Location = new System.Drawing.Point(129, 74);
        this.label1.Name = "label1";
        this.label1.Size = new System.Drawing.Size(50, 13);
        this.label1.TabIndex = 62;
        this.label1.Text = "Bottom:";
        this.label1.TextAlign = System.Drawing.ContentAlignment.TopRight;
        // 
        // tabControl
        // 
        this.tabControl.Controls.Add(this.tabPageGeneral);
        this.tabControl.Controls.Add(this.tabPageMargins);
        this.tabControl.Dock = System.Windows.Forms.DockStyle.Fill;
        this.tabControl.Location = new System.Drawing.Point(6, 6);
        this.tabControl.Name = "tabControl";
        this.tabControl.SelectedIndex = 0;
        this.tabControl.Size = new System.Drawing.Size(372, 264);
        this.tabControl.TabIndex = 30;
        // 
        // tabPageGeneral
        // 
        this.tabPageGeneral.BackColor = System.Drawing.SystemColors.Control;
        this.tabPageGeneral.Controls.Add(this.grpTransparency);
        this.tabPageGeneral.Controls.Add(this.cmbImageRotation);
        this.tabPageGeneral.Controls.Add(this.label10);
        this.tabPageGeneral.Controls.Add(this.cmbImage);
        this.tabPageGeneral.Controls.Add(this.label27);
        this.tabPageGeneral.Controls.Add(this.label6);
        this.tabPageGeneral.Controls.Add(this.label7);
        this.tabPageGeneral.Controls.Add(this.trkColorizeBlue);
        this.tabPageGeneral.Controls.Add(this.trkColorizeGreen);
        this.tabPageGeneral.Controls.Add(this.previewBox);
        this.tabPageGeneral.Controls.Add(this.cmdOpen);
        this.tabPageGeneral.Controls.Add(this.label28);
        this.tabPageGeneral.Controls.Add(this.trkColorizeRed);
        this.tabPageGeneral.Location = new System.Drawing.Point(4, 22);
        this.tabPageGeneral.Name = "tabPageGeneral";
        this.tabPageGeneral.Size = new System.Drawing.Size(364, 238);
        this.tabPageGeneral.TabIndex = 0;
        this.tabPageGeneral.Text = "Image";
        // 
        // grpTransparency
        // 
        this.grpTransparency.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
        | System.Windows.Forms.AnchorStyles.Right));
        this.grpTransparency.Controls.Add(this.label5);
        this.grpTransparency.Controls.Add(this.txtMarginUnitDescription);
        this.grpTransparency.Controls.Add(this.trkTransparency);
        this.grpTransparency.Controls.Add(this.numTransparency);
        this.grpTransparency.Location = new System.Drawing.Point(3, 163);
        this.grpTransparency.Name = "grpTransparency";
        this.grpTransparency.Size = new System.Drawing.Size(356, 70);
        this.grpTransparency.TabIndex = 65;
        this.grpTransparency.TabStop = false;
        this.grpTransparency.Text = "Transparency";
        // 
        // label5
        // 
        this.label5.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
        this.label5.Location = new System.Drawing.Point(250, 46);
        this.label5.Name = "label5";
        this.label5.Size = new System.Drawing.Size(93, 13);
        this.label5.TabIndex = 45;
        this.label5.Text = "Max";
        this.label5.TextAlign = System.Drawing.ContentAlignment.TopRight;
        // 
        // txtMarginUnitDescription
        // 
        this.txtMarginUnitDescription.Location = new System.Drawing.Point(69, 46);
        this.txtMarginUnitDescription.Name = "txtMarginUnitDescription";
        this.txtMarginUnitDescription.Size = new System.Drawing.Size(116, 13);
        this.txtMarginUnitDescription.TabIndex = 44;
        this.txtMarginUnitDescription.Text = "Margins are specified by percent of page.";
        // 
        // trkTransparency
        // 
        this.trkTransparency.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
        | System.Windows.Forms.AnchorStyles.Right));
        this.trkTransparency.AutoSize = false;
        this.trkTransparency.Location = new System.Drawing.Point(63, 19);
        this.trkTransparency.Maximum = 100;
        this.trkTransparency.Name = "trkTransparency";
        this.trkTransparency.Size = new System.Drawing.Size(285, 24);
        this.trkTransparency.TabIndex = 43;
        this.trkTransparency.TickFrequency = 5;
        this.trkTransparency.TickStyle = System.Windows.Forms.TickStyle.None;
        // 
        // numTransparency
        // 
        this.numTransparency.Location = new System.Drawing.Point(10, 21);
        this.numTransparency.Name = "numTransparency";
        this.numTransparency.Size = new System.Drawing.Size(47, 20);
        this.numTransparency.TabIndex = 0;
        // 
        // cmbImageRotation
        // 
        this.cmbImageRotation.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
        | System.Windows.Forms.AnchorStyles.Right));
        this.cmbImageRotation.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.cmbImageRotation.FormattingEnabled = true;
        this.cmbImageRotation.Location = new System.Drawing.Point(100, 133);
        this.cmbImageRotation.Name = "cmbImageRotation";
        this.cmbImageRotation.Size = new System.Drawing.Size(259, 21);
        this.cmbImageRotation.TabIndex = 5;
        // 
        // label10
        // 
        this.label10.Location = new System.Drawing.Point(3, 136);
        this.label10.Name = "label10";
        this.label10.Size = new System.Drawing.Size(91, 13);
        this.label10.TabIndex = 64;
        this.label10.Text = "Rotation:";
        // 
        // cmbImage
        // 
        this.cmbImage.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
        | System.Windows.Forms.AnchorStyles.Right));
        this.cmbImage.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
        this.cmbImage.DropDownHeight = 300;
        this.cmbImage.FormattingEnabled = true;
        this.cmbImage.IntegralHeight = false;
        this.cmbImage.Location = new System.Drawing.Point(100, 12);
        this.cmbImage.Name = "cmbImage";
        this.cmbImage.Size = new System.Drawing.Size(229, 21);
        this.cmbImage.TabIndex = 0;
        // 
        // label6
        // 
        this.label6.Location = new System.Drawing.Point(186, 63);
        this.label6.Name = "label6";
        this.label6.Size = new System.Drawing.Size(17, 24);
        this.label6.TabIndex = 61;
        this.label6.Text = "Green";
        this.label6.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        // 
        // label7
        // 
        this.label7.Location = new System.Drawing.Point(186, 36);
        this.label7.Name = "label7";
        this.label7.Size = new System.Drawing.Size(17, 24);
        this.label7.TabIndex = 60;
        this.label7.Text = "Red";
        this.label7.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        // 
        // trkColorizeBlue
        // 
        this.trkColorizeBlue.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
        | System.Windows.Forms.AnchorStyles.Right));
        this.trkColorizeBlue.AutoSize = false;
        this.trkColorizeBlue.Location = new System.Drawing.Point(201, 94);
        this.trkColorizeBlue.Maximum = 255;
        this.trkColorizeBlue.Name = "trkColorizeBlue";
        this.trkColorizeBlue.Size = new System.Drawing.Size(158, 24);
        this.trkColorizeBlue.TabIndex = 4;
        this.trkColorizeBlue.TickStyle = System.Windows.Forms.TickStyle.None;
        // 
        // trkColorizeGreen
        // 
        this.trkColorizeGreen.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
        | System.Windows.Forms.AnchorStyles.Right));
        this.trkColorizeGreen.AutoSize = false;
        this.trkColorizeGreen.Location = new System.Drawing.Point(201, 65);
        this.trkColorizeGreen.Maximum = 255;
        this.trkColorizeGreen.Name = "trkColorizeGreen";
        this.trkColorizeGreen.Size = new System.Drawing.Size(158, 24);
        this.trkColorizeGreen.TabIndex = 3;
        this.trkColorizeGreen.TickStyle = System.Windows.Forms.TickStyle.None;
        // 
        // previewBox
        // 
        this.previewBox.Controls.Add(this.picPreview);
        this.previewBox.LineStyle = BorderPanel.BorderLineStyle.nodistortion;
        this.previewBox.Location = new System.Drawing.Point(100, 39);
        this.previewBox.Name = "previewBox";
        this.previewBox.Padding = new System.Windows.Forms.Padding(2, 2, 3, 3);
        this.previewBox.Size = new System.Drawing.Size(80, 80);
        this.previewBox.TabIndex = 56;
        // 
        // picPreview
        // 
        this.picPreview.BackColor = System.Drawing.Color.White;
        this.picPreview.Dock = System.Windows.Forms.DockStyle.Fill;
        this.picPreview.Location = new System.Drawing.Point(2, 2);
        this.picPreview.Name = "picPreview";
        this.picPreview.Size = new System.Drawing.Size(75, 75);
        this.picPreview.TabIndex = 46;
        this.picPreview.TabStop = false;
        // 
        // cmdOpen
        // 
        this.cmdOpen.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
        this.cmdOpen.Location = new System.Drawing.Point(335, 10);
        this.cmdOpen.Name = "cmdOpen";
        this.cmdOpen.Size = new System.Drawing.Size(24, 23);
        this.cmdOpen.TabIndex = 1;
        this.cmdOpen.Text = "...";
        this.cmdOpen.UseVisualStyleBackColor = true;
        this.cmdOpen.Click += new System.EventHandler(this.OpenFileButton_Click);
        // 
        // label28
        // 
        this.label28.Location = new System.Drawing.Point(3, 15);
        this.label28.Name = "label28";
        this.label28.Size = new System.Drawing.Size(91, 13);
        this.label28.TabIndex = 48;
        this.label28.Text = "Image";
        // 
        // trkColorizeRed
        // 
        this.trkColorizeRed.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
        | System.Windows.Forms.AnchorStyles.Right));
        this.trkColorizeRed.AutoSize = false;
        this.trkColorizeRed.Location = new System.Drawing.Point(201, 38);
        this.trkColorizeRed.Maximum = 255;
        this.trkColorizeRed.Name = "trkColorizeRed";
        this.trkColorizeRed.Size = new System.Drawing.Size(158, 24);
        this.trkColorizeRed.TabIndex = 2;
        this.trkColorizeRed.TickStyle = System.Windows.Forms.TickStyle.None;
        // 
        // tabPageMargins
        // 
        this.tabPageMargins.Controls.Add(this.grpInnerMargins);
        this.tabPageMargins.Location = new System.Drawing.Point(4, 22);
        this.tabPageMargins.Name = "tabPageMargins";
        this.tabPageMargins.Padding = new System.Windows.Forms.Padding(3);
        this.tabPageMargins.Size = new System.Drawing.Size(364, 238);
        this.tabPageMargins.TabIndex = 2;
        this.tabPageMargins.Text = "Margins";
        this.tabPageMargins.UseVisualStyleBackColor = true;
        // 
        // grpInnerMargins
        // 
        this.grpInnerMargins.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
        | System.Windows.Forms.AnchorStyles.Right));
        this.grpInnerMargins.Controls.Add(this.label3);
        this.grpInnerMargins.Controls.Add(this.cmbMarginUnits);
        this.grpInnerMargins.Controls.Add(this.txtRight);
        this.grpInnerMargins.Controls.Add(this.txtBottom);
        this.grpInnerMargins.Controls.Add(this.txtTop);
        this.grpInnerMargins.Controls.Add(this.txtLeft);
        this.grpInnerMargins.Controls.Add(this.label1);
        this.grpInnerMargins.Controls.Add(this.label4);
        this.grpInnerMargins.Controls.Add(this.label8);
        this.grpInnerMargins.Controls.Add(this.label2);
        this.grpInnerMargins.Location = new System.Drawing.Point(6, 3);
        this.grpInnerMargins.Name = "grpInnerMargins";
        this.grpInnerMargins.Size = new System.Drawing.Size(352, 104);
        this.grpInnerMargins.TabIndex = 5;
        this.grpInnerMargins.TabStop = false;
        this.grpInnerMargins.Text = "Placement";
        // 
        // label3
        // 
        this.label3.Location = new System.Drawing.Point(6, 22);
        this.label3.Name = "label3";
        this.label3.Size = new System.Drawing.Size(58, 13);
        this.label3.TabIndex = 63;
        this.label3.Text = "Units:";
        this.label3.TextAlign = System.Drawing.ContentAlignment.TopRight;
        // 
        // cmbMarginUnits
        // 
        this.cmbMarginUnits.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.cmbMarginUnits.FormattingEnabled = true;
        this.cmbMarginUnits.Location = new System.Drawing.Point(70, 19);
        this.cmbMarginUnits.Name = "cmbMarginUnits";
        this.cmbMarginUnits.Size = new System.Drawing.Size(168, 21);
        this.cmbMarginUnits.TabIndex = 54;
        // 
        // txtTop
        // 
        this.txtTop.Location = new System.Drawing.Point(185, 46);
        this.txtTop.Maximum = 10000;
        this.txtTop.Minimum = -10000;
        this.txtTop.Name = "txtTop";
        this.txtTop.Size = new System.Drawing.Size(53, 20);
        this.txtTop.TabIndex = 56;
        // 
        // txtLeft
        // 
        this.txtLeft.Location = new System.Drawing.Point(70, 46);
        this.txtLeft.Maximum = 10000;
        this.txtLeft.Minimum = -10000;
        this.txtLeft.Name = "txtLeft";
        this.txtLeft.Size = new System.Drawing.Size(53, 20);
        this.txtLeft.TabIndex = 55;
        // 
        // label4
        // 
        this.label4.Location = new System.Drawing.Point(6, 74);
        this.label4.Name = "label4";
        this.label4.Size = new System.Drawing.Size(58, 13);
        this.label4.TabIndex = 61;
        this.label4.Text = "Right:";
        this.label4.TextAlign = System.Drawing.ContentAlignment.TopRight;
        // 
        // label8
        // 
        this.label8.Location = new System.Drawing.Point(6, 48);
        this.label8.Name = "label8";
        this.label8.Size = new System.Drawing.Size(58, 13);
        this.label8.TabIndex = 59;
        this.label8.Text = "Left:";
        this.label8.TextAlign = System.Drawing.ContentAlignment.TopRight;
        // 
        // label2
        // 
        this.label2.Location = new System.Drawing.Point(129, 48);
        this.label2.Name = "label2";
        this.label2.Size = new System.Drawing.Size(50, 13);
        this.label2.TabIndex = 60;
        this.label2.Text = "Top:";
        this.label2.TextAlign = System.Drawing.ContentAlignment.TopRight;
        // 
        // cmdWizard
        // 
        this.cmdWizard.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
        this.cmdWizard.Font = new System.Drawing.Font("Tahoma", 8.25f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.cmdWizard.Image = (System.Drawing.Image)Bytescout.Watermarking.GUI.Properties.Resources.wizard;
        this.cmdWizard.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
        this.cmdWizard.Location = new System.Drawing.Point(3, 9);
        this.cmdWizard.Name = "cmdWizard";
        this.cmdWizard.Size = new System.Drawing.Size(190, 23);
        this.cmdWizard.TabIndex = 3;
        this.cmdWizard.Text = "Setup Wizard";
        this.cmdWizard.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
        this.cmdWizard.UseVisualStyleBackColor = true;
        this.cmdWizard.Click += new System.EventHandler(this.cmdWizard_Click);
        // 
        // cmdOk
        // 
        this.cmdOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
        this.cmdOk.DialogResult = System.Windows.Forms.DialogResult.OK;
        this.cmdOk.Location = new System.Drawing.Point(297, 9);
        this.cmdOk.Name = "cmdOk";
        this.cmdOk.Size = new System.Drawing.Size(75, 23);
        this.cmdOk.TabIndex = 0;
        this.cmdOk.Text = "OK";
        this.cmdOk.UseVisualStyleBackColor = true;
        // 
        // panel2
        // 
        this.panel2.Controls.Add(this.cmdWizard);
        this.panel2.Controls.Add(this.cmdOk);
        this.panel2.Dock = System.Windows.Forms.DockStyle.Bottom;
        this.panel2.Location = new System.Drawing.Point(6, 270);
        this.panel2.Name = "panel2";
        this.panel2.Size = new System.Drawing.Size(372, 35);
        this.panel2.TabIndex = 31;
        // 
        // openFileDialog
        // 
        this.openFileDialog.Filter = "All Files (*.*)|*.*";
        this.openFileDialog.SupportMultiDottedExtensions = true;
        this.openFileDialog.Title = "Open";
        // 
        // StampSettingsForm
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.ClientSize = new System.Drawing.Size(384, 311);
        this.Controls.Add(this.tabControl);
        this.Controls.Add(this.panel2);
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "StampEdit";
        this.Padding = new System.Windows.Forms.Padding(6);
        this.ShowIcon = false;
        this.ShowInTaskbar = false;
        this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
        this.Text = "Stamp Editor";
        ((System.ComponentModel.ISupportInitialize)(this.txtRight)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.txtBottom)).EndInit();
        this.tabControl.ResumeLayout(false);
        this.tabPageGeneral.ResumeLayout(false);
        this.grpTransparency.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.trkTransparency)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.numTransparency)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.trkColorizeBlue)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.trkColorizeGreen)).EndInit();
        this.previewBox.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.picPreview)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.trkColorizeRed)).EndInit();
        this.tabPageMargins.ResumeLayout(false);
        this.grpInnerMargins.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.txtTop)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.txtLeft)).EndInit();
        this.panel2.ResumeLayout(false);
        this.ResumeLayout(false);

	}
	#endregion
}
