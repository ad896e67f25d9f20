/*
 * Edits a stamp watermark live in a settings dialog and copies each change into the shared config.
 * The constructor fills the controls from the watermark and only then attaches the change
 * handlers, so filling them writes nothing back. Each handler sets a watermark property, copies it
 * into config and updates any partner control. Partner controls are kept in step by an equality
 * check or by detaching the partner's handler for a moment, which stops endless update loops.
 * UpdatePreview redraws a tinted thumbnail whenever the stamp image or the colour sliders change.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using Bytescout.Watermarking.GUI;
using Bytescout.Watermarking.GUI.Properties;
using Bytescout.Watermarking.Presets;
using Bytescout.Watermarking;
using System.IO;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

/// <summary>
/// Every edit is written at once to the watermark passed in. Closing the dialog has nothing left to
/// commit or undo.
/// </summary>
class StampSettingsForm3 : Form
{
	/// <summary>
	/// This is the caller's instance, not a copy, so the caller sees every change as soon as it is
	/// made.
	/// </summary>
	readonly Stamp watermark;
	/// <summary>
	/// Each handler copies a value here after first writing it to the watermark. Config therefore
	/// gets the value the watermark property holds, not the raw control text.
	/// </summary>
	readonly Config config;

	public StampSettingsForm3(Stamp watermark, Config config)
	{
		this.watermark = watermark;
		this.config = config;
		// This must run first, because every line below reads or writes controls that it creates.
		InitializeComponent();

		//reconfirm localization for controls that was not localized in designer mode
		Startup.Translator.LocalizeForm(this);

		// The items are added in WatermarkPlacement order, because the selected index is cast to
		// and from that enum here and in both placement handlers. Reordering them would select the
		// wrong placement.
		placementCombobox.Items.Add(Startup.Translator.GetString("TopLeftWatermarkPlacement", WatermarkPlacement.TopLeft.ToString()));
		placementCombobox.Items.Add(Startup.Translator.GetString("TopCenterWatermarkPlacement", WatermarkPlacement.TopCenter.ToString()));
		placementCombobox.Items.Add(Startup.Translator.GetString("TopRightWatermarkPlacement", WatermarkPlacement.TopRight.ToString()));
		placementCombobox.Items.Add(Startup.Translator.GetString("MiddleLeftWatermarkPlacement", WatermarkPlacement.MiddleLeft.ToString()));
		placementCombobox.Items.Add(Startup.Translator.GetString("MiddleCenterWatermarkPlacement", WatermarkPlacement.MiddleCenter.ToString()));
		placementCombobox.Items.Add(Startup.Translator.GetString("MiddleRightWatermarkPlacement", WatermarkPlacement.MiddleRight.ToString()));
		placementCombobox.Items.Add(Startup.Translator.GetString("BottomLeftWatermarkPlacement", WatermarkPlacement.BottomLeft.ToString()));
		placementCombobox.Items.Add(Startup.Translator.GetString("BottomCenterWatermarkPlacement", WatermarkPlacement.BottomCenter.ToString()));
		placementCombobox.Items.Add(Startup.Translator.GetString("BottomRightWatermarkPlacement", WatermarkPlacement.BottomRight.ToString()));

		// Millimetres must stay at index 0 and points at index 1, because the index is cast to
		// WatermarkMarginUnits both ways.
		marginUnitsCombobox.Items.Add(Startup.Translator.GetString("MillimetersMeasureUnit", "MillimetersMeasureUnit"));
		marginUnitsCombobox.Items.Add(Startup.Translator.GetString("PointsMeasureUnit", "PointsMeasureUnit"));

		// The same order rule applies to AbsoluteCoordinateUnits, which is cast from this index in
		// absoluteUnitsCombobox_SelectedIndexChanged.
		absoluteUnitsCombobox.Items.Add(Startup.Translator.GetString("MillimetersMeasureUnit", "MillimetersMeasureUnit"));
		absoluteUnitsCombobox.Items.Add(Startup.Translator.GetString("PointsMeasureUnit", "PointsMeasureUnit"));

		// stamp
		stampComboBox.Text = watermark.ImageFile;
		angleCombobox.Text = watermark.Angle.ToString();
		// Scale is stored as a fraction but shown as a whole percent. For example, 0.75 shows as
		// "75", and 0.755 is truncated to "75".
		scaleCombobox.Text = ((int) (watermark.Scale*100)).ToString();

		// Both transparency controls are filled while no handlers are attached. The track bar's
		// range is 0 to 100.
		nupTransparency.Value = watermark.Transparency;
		trackBarTransparency.Value = watermark.Transparency;

		// placement
		placementControl.Placement = watermark.Placement;
		placementCombobox.SelectedIndex = (int)watermark.Placement;

		marginUnitsCombobox.SelectedIndex = (int) watermark.Margins.Units;
		marginLeftValue.Value = watermark.Margins.Left;
		marginTopValue.Value = watermark.Margins.Top;
		marginRightValue.Value = watermark.Margins.Right;
		marginBottomValue.Value = watermark.Margins.Bottom;
		trackBarR.Value = watermark.ColorizeRed;
		trackBarG.Value = watermark.ColorizeGreen;
		trackBarB.Value = watermark.ColorizeBlue;

		// This enable rule must match checkBox1_CheckedChanged. Absolute positioning disables the
		// placement and margin groups and enables the X/Y, units and editor controls.
		groupBox6.Enabled = !watermark.UseAbsolutePositioning;
		groupBox3.Enabled = !watermark.UseAbsolutePositioning;
		checkBox1.Checked = watermark.UseAbsolutePositioning;

		absoluteUnitsCombobox.SelectedIndex = (int)watermark.AbsoluteCoordinateUnits;
		absoluteUnitsCombobox.Enabled = watermark.UseAbsolutePositioning;

		// The coordinates are truncated for the first display, so 12.7 shows as "12". Later
		// updates use two decimals instead.
		textBoxX.Text = ((int)watermark.AbsoluteX).ToString();
		textBoxX.Enabled = watermark.UseAbsolutePositioning;

		textBoxY.Text = ((int)watermark.AbsoluteY).ToString();
		textBoxY.Enabled = watermark.UseAbsolutePositioning;

		labelXUnits.Enabled = watermark.UseAbsolutePositioning;
		labelYUnits.Enabled = watermark.UseAbsolutePositioning;
		labelMeasureUnits.Enabled = watermark.UseAbsolutePositioning;

		marginsEditor1.Units = watermark.AbsoluteCoordinateUnits;
		marginsEditor1.WatermarkPosition = new PointF(watermark.AbsoluteX, watermark.AbsoluteY);
		marginsEditor1.Enabled = watermark.UseAbsolutePositioning;

		// Subscriptions come after all the values above are set. Moving one earlier would make
		// initial filling write back to the watermark and config.
		stampComboBox.SelectedIndexChanged += OnStampChanged;
		angleCombobox.TextChanged += angleCombobox_TextChanged;
		scaleCombobox.TextChanged += scaleCombobox_TextChanged;
		nupTransparency.ValueChanged += nupTransparency_ValueChanged;
		trackBarTransparency.ValueChanged += trackBarTransparency_ValueChanged;
		placementControl.PlacementChanged += placementControl_PlacementChanged;
		placementCombobox.SelectedIndexChanged += placementCombobox_SelectedIndexChanged;
		marginUnitsCombobox.SelectedIndexChanged += marginUnitsCombobox_SelectedIndexChanged;
		marginLeftValue.ValueChanged += marginLeftValue_ValueChanged;
		marginTopValue.ValueChanged += marginTopValue_ValueChanged;
		marginRightValue.ValueChanged += marginRightValue_ValueChanged;
		marginBottomValue.ValueChanged += marginBottomValue_ValueChanged;
		trackBarR.ValueChanged += trackBarR_ValueChanged;
		trackBarG.ValueChanged += trackBarG_ValueChanged;
		trackBarB.ValueChanged += trackBarB_ValueChanged;
		checkBox1.CheckedChanged += checkBox1_CheckedChanged;
		absoluteUnitsCombobox.SelectedIndexChanged += absoluteUnitsCombobox_SelectedIndexChanged;
		textBoxX.TextChanged += textBoxX_TextChanged;
		textBoxY.TextChanged += textBoxY_TextChanged;
		marginsEditor1.PositionChanged += marginsEditor1_PositionChanged;

		UpdatePreview();
	}

	void OnStampChanged(object sender, EventArgs e)
	{
		// The combo box items are StampComboBoxItem objects, and their name becomes the image
		// file.
		watermark.ImageFile = ((StampComboBoxItem)stampComboBox.SelectedItem).name;
		config.StampImage = watermark.ImageFile;
		UpdatePreview();
	}

	void angleCombobox_TextChanged(object sender, EventArgs e)
	{
		// If parsing fails, the angle becomes 0. That covers empty text or text with a unit,
		// because the empty catch swallows the exception.
		int value = 0;
		try
		{
			value = int.Parse(angleCombobox.Text);
		}
		catch {}

		// Angle and scale do not redraw the preview, because UpdatePreview draws only the image
		// and its colour tint.
		watermark.Angle = value;
		config.ImageRotation = watermark.Angle;
	}

	void scaleCombobox_TextChanged(object sender, EventArgs e)
	{
		// Unparsable text falls back to a scale of 1. Because int.Parse is used, "150" gives 1.5,
		// but "12.5" fails and gives 1.
		float value = 1;
		try
		{
			value = int.Parse(scaleCombobox.Text)/100f;
		}
		catch {}

		watermark.Scale = value;
		config.ImageScale = watermark.Scale;
	}

	void nupTransparency_ValueChanged(object sender, EventArgs e)
	{
		int newValue = (int) nupTransparency.Value;

		int oldValue = watermark.Transparency;
		// This guard ends the echo between the paired controls. Example: the up-down goes to 40,
		// the watermark becomes 40, the track bar is set to 40, and its handler sees 40 == 40 and
		// stops.
		if (oldValue != newValue)
		{
			watermark.Transparency = (int) nupTransparency.Value;
			trackBarTransparency.Value = watermark.Transparency;
			
			config.Transparency = watermark.Transparency;
		}
	}

	void trackBarTransparency_ValueChanged(object sender, EventArgs e)
	{
		int oldValue = watermark.Transparency;
		int newValue = trackBarTransparency.Value;
		// This is the same guard seen from the track bar side. Setting nupTransparency here fires
		// its handler, which then finds the watermark already equal.
		if (oldValue != newValue)
		{
			watermark.Transparency = trackBarTransparency.Value;
			nupTransparency.Value = watermark.Transparency;
			
			config.Transparency = watermark.Transparency;

		}
	}

	void placementControl_PlacementChanged(object sender, EventArgs e)
	{
		WatermarkPlacement oldValue = watermark.Placement;
		WatermarkPlacement newValue = placementControl.Placement;
		// The grid and the combo box update each other through this check. Without it, setting the
		// combo index would fire its handler again.
		if (oldValue != newValue)
		{
			watermark.Placement = placementControl.Placement;
			placementCombobox.SelectedIndex = (int)watermark.Placement;

			config.Placement = watermark.Placement;
		}
	}

	void placementCombobox_SelectedIndexChanged(object sender, EventArgs e)
	{
		WatermarkPlacement oldValue = watermark.Placement;
		int newIndex = placementCombobox.SelectedIndex;
		if ((int)oldValue != newIndex)
		{
			watermark.Placement = (WatermarkPlacement) placementCombobox.SelectedIndex;
			placementControl.Placement = watermark.Placement;
			
			config.Placement = watermark.Placement;
		}
	}

	void marginUnitsCombobox_SelectedIndexChanged(object sender, EventArgs e)
	{
		WatermarkMarginUnits oldValue = watermark.Margins.Units;
		int newIndex = marginUnitsCombobox.SelectedIndex;
		// Only the unit changes here. The four margin numbers keep the values already entered.
		if ((int)oldValue != newIndex)
		{
			watermark.Margins.Units = (WatermarkMarginUnits) marginUnitsCombobox.SelectedIndex;
			config.MarginUnits = watermark.Margins.Units;
		}
	}

	void marginLeftValue_ValueChanged(object sender, EventArgs e)
	{
		// The value is cast from decimal to int. The designer limits each margin box to -10000
		// through 10000.
		watermark.Margins.Left = (int) marginLeftValue.Value;
		config.LeftMargin = watermark.Margins.Left;
	}

	void marginTopValue_ValueChanged(object sender, EventArgs e)
	{
		watermark.Margins.Top = (int) marginTopValue.Value;
		config.TopMargin = watermark.Margins.Top;
	}

	void marginRightValue_ValueChanged(object sender, EventArgs e)
	{
		watermark.Margins.Right = (int) marginRightValue.Value;
		config.RightMargin = watermark.Margins.Right;
	}

	void marginBottomValue_ValueChanged(object sender, EventArgs e)
	{
		watermark.Margins.Bottom = (int) marginBottomValue.Value;
		config.BottomMargin = watermark.Margins.Bottom;
	}

	void trackBarR_ValueChanged(object sender, EventArgs e)
	{
		// Each colour slider runs from 0 to 255 and redraws the preview, so dragging one gives
		// live feedback.
		watermark.ColorizeRed = trackBarR.Value;
		config.ColorizeRed = watermark.ColorizeRed;
		UpdatePreview();
	}

	void trackBarG_ValueChanged(object sender, EventArgs e)
	{
		watermark.ColorizeGreen = trackBarG.Value;
		config.ColorizeGreen = watermark.ColorizeGreen;
		UpdatePreview();
	}

	void trackBarB_ValueChanged(object sender, EventArgs e)
	{
		watermark.ColorizeBlue = trackBarB.Value;
		config.ColorizeBlue = watermark.ColorizeBlue;
		UpdatePreview();
	}

	void checkBox1_CheckedChanged(object sender, EventArgs e)
	{
		// The enable states below swap between the two positioning modes. Placement and margins
		// turn off when absolute coordinates are on.
		watermark.UseAbsolutePositioning = checkBox1.Checked;
		config.UseAbsolutePositioning = watermark.UseAbsolutePositioning;

		groupBox6.Enabled = !watermark.UseAbsolutePositioning;
		groupBox3.Enabled = !watermark.UseAbsolutePositioning;
		absoluteUnitsCombobox.Enabled = watermark.UseAbsolutePositioning;
		textBoxX.Enabled = watermark.UseAbsolutePositioning;
		textBoxY.Enabled = watermark.UseAbsolutePositioning;
		labelXUnits.Enabled = watermark.UseAbsolutePositioning;
		labelYUnits.Enabled = watermark.UseAbsolutePositioning;
		labelMeasureUnits.Enabled = watermark.UseAbsolutePositioning;
		marginsEditor1.Enabled = watermark.UseAbsolutePositioning;
	}

	void absoluteUnitsCombobox_SelectedIndexChanged(object sender, EventArgs e)
	{
		// The editor gets the new units before its position is read back. The X/Y boxes then show
		// whatever position the editor reports under those units.
		watermark.AbsoluteCoordinateUnits = (AbsoluteCoordinateUnits)absoluteUnitsCombobox.SelectedIndex;
		config.AbsoluteCoordinateUnits = watermark.AbsoluteCoordinateUnits;
		marginsEditor1.Units = watermark.AbsoluteCoordinateUnits;

		// The text handlers are detached so that writing the boxes below does not re-parse them
		// and push the rounded text back into the editor.
		textBoxX.TextChanged -= textBoxX_TextChanged;
		textBoxY.TextChanged -= textBoxY_TextChanged;

		watermark.AbsoluteX = marginsEditor1.WatermarkPosition.X;
		config.AbsoluteX = watermark.AbsoluteX;
		// The ".##" format keeps at most two decimals and drops a leading zero. For example,
		// 12.346 shows as "12.35" and 0.25 shows as ".25".
		textBoxX.Text = watermark.AbsoluteX.ToString(".##");
		watermark.AbsoluteY = marginsEditor1.WatermarkPosition.Y;
		config.AbsoluteY = watermark.AbsoluteY;
		textBoxY.Text = watermark.AbsoluteY.ToString(".##");

		textBoxX.TextChanged += textBoxX_TextChanged;
		textBoxY.TextChanged += textBoxY_TextChanged;
	}

	void textBoxX_TextChanged(object sender, EventArgs e)
	{
		float value;
		// When TryParse fails it outputs 0, so an empty or invalid box moves that coordinate to 0.
		// Parsing uses the current culture's decimal separator.
		float.TryParse(textBoxX.Text, out value);
		watermark.AbsoluteX = value;
		config.AbsoluteX = watermark.AbsoluteX;

		marginsEditor1.WatermarkPosition = new PointF(watermark.AbsoluteX, watermark.AbsoluteY);
	}

	void textBoxY_TextChanged(object sender, EventArgs e)
	{
		float value;
		float.TryParse(textBoxY.Text, out value);
		watermark.AbsoluteY = value;
		config.AbsoluteY = watermark.AbsoluteY;

		marginsEditor1.WatermarkPosition = new PointF(watermark.AbsoluteX, watermark.AbsoluteY);
	}

	void marginsEditor1_PositionChanged(object sender, EventArgs e)
	{
		// The text handlers are unsubscribed so that filling the boxes below does not feed the
		// values back into marginsEditor1 through textBoxX_TextChanged.
		textBoxX.TextChanged -= textBoxX_TextChanged;
		textBoxY.TextChanged -= textBoxY_TextChanged;

		watermark.AbsoluteX = marginsEditor1.WatermarkPosition.X;
		config.AbsoluteX = watermark.AbsoluteX;
		textBoxX.Text = watermark.AbsoluteX.ToString(".##");
		watermark.AbsoluteY = marginsEditor1.WatermarkPosition.Y;
		config.AbsoluteY = watermark.AbsoluteY;
		textBoxY.Text = watermark.AbsoluteY.ToString(".##");

		textBoxX.TextChanged += textBoxX_TextChanged;
		textBoxY.TextChanged += textBoxY_TextChanged;
	}

	void button1_Click(object sender, EventArgs e)
	{
		// Cancelling the dialog changes nothing. On OK, the folder is remembered, and the file
		// path is set as the combo box text rather than as a selected item.
		var result = openFileDialog.ShowDialog();
		if (result == DialogResult.OK)
		{
			config.LastUsedFolder3 = Path.GetDirectoryName(openFileDialog.FileName);
			watermark.ImageFile = openFileDialog.FileName;
			stampComboBox.Text = watermark.ImageFile;
			config.StampImage = watermark.ImageFile;

			UpdatePreview();
		}
	}

	void UpdatePreview()
	{
		try
		{
			// With no image loaded, nothing is redrawn and the previous preview stays.
			if (watermark.Image != null)
			{
				int w = 0;
				int h = 0;

				// The image is fitted by its longer side, using integer arithmetic. In a 75x75
				// box, a 50x100 image gives w = 75*50/100 = 37 and h = 75, and a 200x100 image
				// gives w = 75 and h = 37.
				if (watermark.Image.Width < watermark.Image.Height)
				{
					h = pictureBox1.Height;
					w = pictureBox1.Width*watermark.Image.Width/watermark.Image.Height;
				}
				else
				{
					w = pictureBox1.Width;
					h = pictureBox1.Height*watermark.Image.Height/watermark.Image.Width;
				}

				Image bitmap = new Bitmap(w, h);
				Graphics g = Graphics.FromImage(bitmap);
				g.InterpolationMode = InterpolationMode.HighQualityBicubic;
				g.PixelOffsetMode = PixelOffsetMode.HighQuality;

				ImageAttributes a = new ImageAttributes();
				// The first four rows form an identity matrix, so colours and alpha are kept. The
				// fifth row adds each slider value divided by 255 to its channel. A red slider at
				// 255 adds 1.0 and saturates red, while 128 adds about 0.5.
				ColorMatrix m = new ColorMatrix(new[]
												{
													new float[] {1, 0, 0, 0, 0},
													new float[] {0, 1, 0, 0, 0},
													new float[] {0, 0, 1, 0, 0},
													new float[] {0, 0, 0, 1, 0},
													new[]
													{
														watermark.ColorizeRed / 255f,
														watermark.ColorizeGreen / 255f,
														watermark.ColorizeBlue / 255f,
														0,
														0,
														1f
													}
												});
				a.SetColorMatrix(m, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
				g.DrawImage(watermark.Image, new Rectangle(0, 0, w, h), 0, 0, watermark.Image.Width, watermark.Image.Height, GraphicsUnit.Pixel, a);
				// Only the Graphics object is released here. The bitmap stays alive as the picture
				// box's image.
				g.Dispose();

				pictureBox1.SizeMode = PictureBoxSizeMode.CenterImage;
				pictureBox1.Image = bitmap;
			}
		}
		catch(Exception ex)
		{
			// Any drawing or image-loading error is shown in a message box and leaves the preview
			// empty.
			MessageBox.Show(ex.Message, StringTable.cyb(38963));
			pictureBox1.Image = null;
		}
	}

	/// <summary>
	/// The preview is left to the handler registered on Startup; with none
	/// registered the button does nothing.
	/// </summary>
	void applyToAllWatermarksButton_Click(object sender, EventArgs e)
	{
		if (Startup.PreviewHandler != null)
			Startup.PreviewHandler(this, EventArgs.Empty);
	}

	public void ShowPositionTab()
	{
		// Index 1 is tabPage2, the placement and margins page, because it is the second page added
		// to tabControl1.
		tabControl1.SelectedIndex = 1;
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing && (components != null))
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	/// <summary>
	/// This builds the layout. Note that okButton is both AcceptButton and CancelButton, so Enter
	/// and Esc both close the dialog with DialogResult.OK.
	/// </summary>
	private void InitializeComponent()
	{
		ComponentResourceManager resources = new ComponentResourceManager(typeof(StampSettingsForm3));
		this.tabControl1 = new TabControl();
		this.tabPage1 = new TabPage();
		this.groupBoxTransparency = new GroupBox();
		this.labelTransparencyMax = new Label();
		this.labelTransparencyMin = new Label();
		this.trackBarTransparency = new TrackBar();
		this.nupTransparency = new NumericUpDown();
		this.stampComboBox = new StampComboBox();
		this.labelB = new Label();
		this.labelG = new Label();
		this.labelR = new Label();
		this.trackBarB = new TrackBar();
		this.trackBarG = new TrackBar();
		this.borderPanel1 = new BorderPanel();
		this.pictureBox1 = new PictureBox();
		this.scaleCombobox = new ComboBox();
		this.angleCombobox = new ComboBox();
		this.labelScale = new Label();
		this.labelPercent = new Label();
		this.labelDegrees = new Label();
		this.labelAngle = new Label();
		this.button1 = new Button();
		this.labelStamp = new Label();
		this.trackBarR = new TrackBar();
		this.tabPage2 = new TabPage();
		this.groupBox6 = new GroupBox();
		this.labelMarginUnits = new Label();
		this.marginUnitsCombobox = new ComboBox();
		this.marginRightValue = new NumericUpDown();
		this.marginBottomValue = new NumericUpDown();
		this.marginTopValue = new NumericUpDown();
		this.marginLeftValue = new NumericUpDown();
		this.labelBottom = new Label();
		this.labelRight = new Label();
		this.labelLeft = new Label();
		this.labelTop = new Label();
		this.absolutePositionGroupBox = new GroupBox();
		this.textBoxY = new TextBox();
		this.labelYUnits = new Label();
		this.textBoxX = new TextBox();
		this.labelXUnits = new Label();
		this.labelMeasureUnits = new Label();
		this.absoluteUnitsCombobox = new ComboBox();
		this.marginsEditor1 = new MarginsEditor();
		this.checkBox1 = new CheckBox();
		this.groupBox3 = new GroupBox();
		this.placementControl = new PlacementControl();
		this.placementCombobox = new ComboBox();
		this.panel1 = new Panel();
		this.applyToAllWatermarksButton = new Button();
		this.okButton = new Button();
		this.openFileDialog = new OpenFileDialog();
		this.tabControl1.SuspendLayout();
		this.tabPage1.SuspendLayout();
		this.groupBoxTransparency.SuspendLayout();
		((ISupportInitialize)(this.trackBarTransparency)).BeginInit();
		((ISupportInitialize)(this.nupTransparency)).BeginInit();
		((ISupportInitialize)(this.trackBarB)).BeginInit();
		((ISupportInitialize)(this.trackBarG)).BeginInit();
		this.borderPanel1.SuspendLayout();
		((ISupportInitialize)(this.pictureBox1)).BeginInit();
		((ISupportInitialize)(this.trackBarR)).BeginInit();
		this.tabPage2.SuspendLayout();
		this.groupBox6.SuspendLayout();
		((ISupportInitialize)(this.marginRightValue)).BeginInit();
		((ISupportInitialize)(this.marginBottomValue)).BeginInit();
		((ISupportInitialize)(this.marginTopValue)).BeginInit();
		((ISupportInitialize)(this.marginLeftValue)).BeginInit();
		this.absolutePositionGroupBox.SuspendLayout();
		this.groupBox3.SuspendLayout();
		this.panel1.SuspendLayout();
		this.SuspendLayout();
		// 
		// tabControl1
		// 
		this.tabControl1.Controls.Add(this.tabPage1);
		this.tabControl1.Controls.Add(this.tabPage2);
		this.tabControl1.Dock = DockStyle.Fill;
		this.tabControl1.Location = new Point(6, 6);
		this.tabControl1.Name = StringTable.cyb(38229);
		this.tabControl1.SelectedIndex = 0;
		this.tabControl1.Size = new Size(372, 340);
		this.tabControl1.TabIndex = 0;
		// 
		// tabPage1
		// 
		this.tabPage1.BackColor = SystemColors.Control;
		this.tabPage1.Controls.Add(this.groupBoxTransparency);
		this.tabPage1.Controls.Add(this.stampComboBox);
		this.tabPage1.Controls.Add(this.labelB);
		this.tabPage1.Controls.Add(this.labelG);
		this.tabPage1.Controls.Add(this.labelR);
		this.tabPage1.Controls.Add(this.trackBarB);
		this.tabPage1.Controls.Add(this.trackBarG);
		this.tabPage1.Controls.Add(this.borderPanel1);
		this.tabPage1.Controls.Add(this.scaleCombobox);
		this.tabPage1.Controls.Add(this.angleCombobox);
		this.tabPage1.Controls.Add(this.labelScale);
		this.tabPage1.Controls.Add(this.labelPercent);
		this.tabPage1.Controls.Add(this.labelDegrees);
		this.tabPage1.Controls.Add(this.labelAngle);
		this.tabPage1.Controls.Add(this.button1);
		this.tabPage1.Controls.Add(this.labelStamp);
		this.tabPage1.Controls.Add(this.trackBarR);
		this.tabPage1.Location = new Point(4, 22);
		this.tabPage1.Name = StringTable.cyb(33792);
		this.tabPage1.Size = new Size(364, 314);
		this.tabPage1.TabIndex = 0;
		this.tabPage1.Text = StringTable.cyb(33846);
		// 
		// groupBoxTransparency
		// 
		this.groupBoxTransparency.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
		this.groupBoxTransparency.Controls.Add(this.labelTransparencyMax);
		this.groupBoxTransparency.Controls.Add(this.labelTransparencyMin);
		this.groupBoxTransparency.Controls.Add(this.trackBarTransparency);
		this.groupBoxTransparency.Controls.Add(this.nupTransparency);
		this.groupBoxTransparency.Location = new Point(3, 184);
		this.groupBoxTransparency.Name = StringTable.cyb(33840);
		this.groupBoxTransparency.Size = new Size(356, 70);
		this.groupBoxTransparency.TabIndex = 63;
		this.groupBoxTransparency.TabStop = false;
		this.groupBoxTransparency.Text = StringTable.cyb(39587);
		// 
		// labelTransparencyMax
		// 
		this.labelTransparencyMax.Anchor = AnchorStyles.Top | AnchorStyles.Right;
		this.labelTransparencyMax.Location = new Point(250, 46);
		this.labelTransparencyMax.Name = StringTable.cyb(33824);
		this.labelTransparencyMax.Size = new Size(93, 13);
		this.labelTransparencyMax.TabIndex = 45;
		this.labelTransparencyMax.Text = StringTable.cyb(33832);
		this.labelTransparencyMax.TextAlign = ContentAlignment.TopRight;
		// 
		// labelTransparencyMin
		// 
		this.labelTransparencyMin.Location = new Point(69, 46);
		this.labelTransparencyMin.Name = StringTable.cyb(34003);
		this.labelTransparencyMin.Size = new Size(116, 13);
		this.labelTransparencyMin.TabIndex = 44;
		this.labelTransparencyMin.Text = StringTable.cyb(34011);
		// 
		// trackBarTransparency
		// 
		this.trackBarTransparency.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
		this.trackBarTransparency.AutoSize = false;
		this.trackBarTransparency.Location = new Point(63, 19);
		this.trackBarTransparency.Maximum = 100;
		this.trackBarTransparency.Name = StringTable.cyb(33990);
		this.trackBarTransparency.Size = new Size(285, 24);
		this.trackBarTransparency.TabIndex = 43;
		this.trackBarTransparency.TickFrequency = 5;
		this.trackBarTransparency.TickStyle = TickStyle.None;
		// 
		// nupTransparency
		// 
		this.nupTransparency.Location = new Point(10, 21);
		this.nupTransparency.Name = StringTable.cyb(34037);
		this.nupTransparency.Size = new Size(47, 20);
		this.nupTransparency.TabIndex = 0;
		// 
		// stampComboBox
		// 
		this.stampComboBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
		this.stampComboBox.DrawMode = DrawMode.OwnerDrawVariable;
		this.stampComboBox.DropDownHeight = 300;
		this.stampComboBox.FormattingEnabled = true;
		this.stampComboBox.IntegralHeight = false;
		this.stampComboBox.Location = new Point(100, 12);
		this.stampComboBox.Name = StringTable.cyb(34021);
		this.stampComboBox.Size = new Size(229, 21);
		this.stampComboBox.TabIndex = 0;
		// 
		// labelB
		// 
		this.labelB.Location = new Point(186, 92);
		this.labelB.Name = StringTable.cyb(33818);
		this.labelB.Size = new Size(17, 24);
		this.labelB.TabIndex = 62;
		this.labelB.Text = StringTable.cyb(33794);
		this.labelB.TextAlign = ContentAlignment.MiddleLeft;
		// 
		// labelG
		// 
		this.labelG.Location = new Point(186, 63);
		this.labelG.Name = StringTable.cyb(34024);
		this.labelG.Size = new Size(17, 24);
		this.labelG.TabIndex = 61;
		this.labelG.Text = StringTable.cyb(33936);
		this.labelG.TextAlign = ContentAlignment.MiddleLeft;
		// 
		// labelR
		// 
		this.labelR.Location = new Point(186, 36);
		this.labelR.Name = StringTable.cyb(33950);
		this.labelR.Size = new Size(17, 24);
		this.labelR.TabIndex = 60;
		this.labelR.Text = StringTable.cyb(33926);
		this.labelR.TextAlign = ContentAlignment.MiddleLeft;
		// 
		// trackBarB
		// 
		this.trackBarB.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
		this.trackBarB.AutoSize = false;
		this.trackBarB.Location = new Point(201, 94);
		this.trackBarB.Maximum = 255;
		this.trackBarB.Name = StringTable.cyb(33924);
		this.trackBarB.Size = new Size(158, 24);
		this.trackBarB.TabIndex = 4;
		this.trackBarB.TickStyle = TickStyle.None;
		// 
		// trackBarG
		// 
		this.trackBarG.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
		this.trackBarG.AutoSize = false;
		this.trackBarG.Location = new Point(201, 65);
		this.trackBarG.Maximum = 255;
		this.trackBarG.Name = StringTable.cyb(33931);
		this.trackBarG.Size = new Size(158, 24);
		this.trackBarG.TabIndex = 3;
		this.trackBarG.TickStyle = TickStyle.None;
		// 
		// borderPanel1
		// 
		this.borderPanel1.Controls.Add(this.pictureBox1);
		this.borderPanel1.LineStyle = BorderPanel.BorderLineStyle.Sunken;
		this.borderPanel1.Location = new Point(100, 38);
		this.borderPanel1.Name = StringTable.cyb(35819);
		this.borderPanel1.Padding = new Padding(2, 2, 3, 3);
		this.borderPanel1.Size = new Size(80, 80);
		this.borderPanel1.TabIndex = 56;
		// 
		// pictureBox1
		// 
		this.pictureBox1.BackColor = Color.White;
		this.pictureBox1.Dock = DockStyle.Fill;
		this.pictureBox1.Location = new Point(2, 2);
		this.pictureBox1.Name = StringTable.cyb(35739);
		this.pictureBox1.Size = new Size(75, 75);
		this.pictureBox1.TabIndex = 46;
		this.pictureBox1.TabStop = false;
		// 
		// scaleCombobox
		// 
		this.scaleCombobox.FormattingEnabled = true;
		this.scaleCombobox.Items.AddRange(new object[] {
			StringTable.cyb(34477),
			StringTable.cyb(34474),
			StringTable.cyb(34647),
			StringTable.cyb(34644),
			StringTable.cyb(34640),
			StringTable.cyb(34652),
			StringTable.cyb(34648),
			StringTable.cyb(34628)});
		this.scaleCombobox.Location = new Point(100, 154);
		this.scaleCombobox.Name = StringTable.cyb(34624);
		this.scaleCombobox.Size = new Size(48, 21);
		this.scaleCombobox.TabIndex = 6;
		// 
		// angleCombobox
		// 
		this.angleCombobox.FormattingEnabled = true;
		this.angleCombobox.Items.AddRange(new object[] {
			StringTable.cyb(34679),
			StringTable.cyb(34674),
			StringTable.cyb(34685),
			StringTable.cyb(34681),
			StringTable.cyb(34661),
			StringTable.cyb(34659),
			StringTable.cyb(34656),
			StringTable.cyb(34669),
			StringTable.cyb(34665)});
		this.angleCombobox.Location = new Point(100, 127);
		this.angleCombobox.Name = StringTable.cyb(34581);
		this.angleCombobox.Size = new Size(48, 21);
		this.angleCombobox.TabIndex = 5;
		// 
		// labelScale
		// 
		this.labelScale.Location = new Point(3, 157);
		this.labelScale.Name = StringTable.cyb(34588);
		this.labelScale.Size = new Size(91, 13);
		this.labelScale.TabIndex = 55;
		this.labelScale.Text = StringTable.cyb(34563);
		// 
		// labelPercent
		// 
		this.labelPercent.Location = new Point(154, 157);
		this.labelPercent.Name = StringTable.cyb(34573);
		this.labelPercent.Size = new Size(15, 13);
		this.labelPercent.TabIndex = 54;
		this.labelPercent.Text = StringTable.cyb(33708);
		// 
		// labelDegrees
		// 
		this.labelDegrees.Location = new Point(154, 130);
		this.labelDegrees.Name = StringTable.cyb(34613);
		this.labelDegrees.Size = new Size(101, 13);
		this.labelDegrees.TabIndex = 52;
		this.labelDegrees.Text = StringTable.cyb(34618);
		// 
		// labelAngle
		// 
		this.labelAngle.Location = new Point(3, 130);
		this.labelAngle.Name = StringTable.cyb(34598);
		this.labelAngle.Size = new Size(91, 13);
		this.labelAngle.TabIndex = 50;
		this.labelAngle.Text = StringTable.cyb(34604);
		// 
		// button1
		// 
		this.button1.Anchor = AnchorStyles.Top | AnchorStyles.Right;
		this.button1.Location = new Point(335, 10);
		this.button1.Name = StringTable.cyb(35606);
		this.button1.Size = new Size(24, 23);
		this.button1.TabIndex = 1;
		this.button1.Text = StringTable.cyb(34958);
		this.button1.UseVisualStyleBackColor = true;
		this.button1.Click += new EventHandler(this.button1_Click);
		// 
		// labelStamp
		// 
		this.labelStamp.Location = new Point(3, 15);
		this.labelStamp.Name = StringTable.cyb(33969);
		this.labelStamp.Size = new Size(91, 13);
		this.labelStamp.TabIndex = 48;
		this.labelStamp.Text = StringTable.cyb(33846);
		// 
		// trackBarR
		// 
		this.trackBarR.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
		this.trackBarR.AutoSize = false;
		this.trackBarR.Location = new Point(201, 38);
		this.trackBarR.Maximum = 255;
		this.trackBarR.Name = StringTable.cyb(33976);
		this.trackBarR.Size = new Size(158, 24);
		this.trackBarR.TabIndex = 2;
		this.trackBarR.TickStyle = TickStyle.None;
		// 
		// tabPage2
		// 
		this.tabPage2.BackColor = SystemColors.Control;
		this.tabPage2.Controls.Add(this.groupBox6);
		this.tabPage2.Controls.Add(this.absolutePositionGroupBox);
		this.tabPage2.Controls.Add(this.groupBox3);
		this.tabPage2.Location = new Point(4, 22);
		this.tabPage2.Name = StringTable.cyb(38174);
		this.tabPage2.Padding = new Padding(3);
		this.tabPage2.Size = new Size(364, 314);
		this.tabPage2.TabIndex = 2;
		this.tabPage2.Text = StringTable.cyb(38145);
		// 
		// groupBox6
		// 
		this.groupBox6.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
		this.groupBox6.Controls.Add(this.labelMarginUnits);
		this.groupBox6.Controls.Add(this.marginUnitsCombobox);
		this.groupBox6.Controls.Add(this.marginRightValue);
		this.groupBox6.Controls.Add(this.marginBottomValue);
		this.groupBox6.Controls.Add(this.marginTopValue);
		this.groupBox6.Controls.Add(this.marginLeftValue);
		this.groupBox6.Controls.Add(this.labelBottom);
		this.groupBox6.Controls.Add(this.labelRight);
		this.groupBox6.Controls.Add(this.labelLeft);
		this.groupBox6.Controls.Add(this.labelTop);
		this.groupBox6.Location = new Point(6, 85);
		this.groupBox6.Name = StringTable.cyb(38152);
		this.groupBox6.Size = new Size(352, 104);
		this.groupBox6.TabIndex = 4;
		this.groupBox6.TabStop = false;
		this.groupBox6.Text = StringTable.cyb(38205);
		// 
		// labelMarginUnits
		// 
		this.labelMarginUnits.Location = new Point(6, 22);
		this.labelMarginUnits.Name = StringTable.cyb(38181);
		this.labelMarginUnits.Size = new Size(58, 13);
		this.labelMarginUnits.TabIndex = 63;
		this.labelMarginUnits.Text = StringTable.cyb(38188);
		this.labelMarginUnits.TextAlign = ContentAlignment.TopRight;
		// 
		// marginUnitsCombobox
		// 
		this.marginUnitsCombobox.DropDownStyle = ComboBoxStyle.DropDownList;
		this.marginUnitsCombobox.FormattingEnabled = true;
		this.marginUnitsCombobox.Location = new Point(70, 19);
		this.marginUnitsCombobox.Name = StringTable.cyb(38358);
		this.marginUnitsCombobox.Size = new Size(168, 21);
		this.marginUnitsCombobox.TabIndex = 54;
		// 
		// marginRightValue
		// 
		this.marginRightValue.Location = new Point(70, 72);
		this.marginRightValue.Maximum = new decimal(new int[] { 10000, 0, 0, 0 });
		this.marginRightValue.Minimum = new decimal(new int[] { 10000, 0, 0, int.MinValue });
		this.marginRightValue.Name = StringTable.cyb(38343);
		this.marginRightValue.Size = new Size(53, 20);
		this.marginRightValue.TabIndex = 57;
		// 
		// marginBottomValue
		// 
		this.marginBottomValue.Location = new Point(185, 72);
		this.marginBottomValue.Maximum = new decimal(new int[] { 10000, 0, 0, 0 });
		this.marginBottomValue.Minimum = new decimal(new int[] { 10000, 0, 0, int.MinValue });
		this.marginBottomValue.Name = StringTable.cyb(38344);
		this.marginBottomValue.Size = new Size(53, 20);
		this.marginBottomValue.TabIndex = 58;
		// 
		// marginTopValue
		// 
		this.marginTopValue.Location = new Point(185, 46);
		this.marginTopValue.Maximum = new decimal(new int[] { 10000, 0, 0, 0 });
		this.marginTopValue.Minimum = new decimal(new int[] { 10000, 0, 0, int.MinValue });
		this.marginTopValue.Name = StringTable.cyb(38392);
		this.marginTopValue.Size = new Size(53, 20);
		this.marginTopValue.TabIndex = 56;
		// 
		// marginLeftValue
		// 
		this.marginLeftValue.Location = new Point(70, 46);
		this.marginLeftValue.Maximum = new decimal(new int[] { 10000, 0, 0, 0 });
		this.marginLeftValue.Minimum = new decimal(new int[] { 10000, 0, 0, int.MinValue });
		this.marginLeftValue.Name = StringTable.cyb(38379);
		this.marginLeftValue.Size = new Size(53, 20);
		this.marginLeftValue.TabIndex = 55;
		// 
		// labelBottom
		// 
		this.labelBottom.Location = new Point(129, 74);
		this.labelBottom.Name = StringTable.cyb(38301);
		this.labelBottom.Size = new Size(50, 13);
		this.labelBottom.TabIndex = 62;
		this.labelBottom.Text = StringTable.cyb(38275);
		this.labelBottom.TextAlign = ContentAlignment.TopRight;
		// 
		// labelRight
		// 
		this.labelRight.Location = new Point(6, 74);
		this.labelRight.Name = StringTable.cyb(38284);
		this.labelRight.Size = new Size(58, 13);
		this.labelRight.TabIndex = 61;
		this.labelRight.Text = StringTable.cyb(38323);
		this.labelRight.TextAlign = ContentAlignment.TopRight;
		// 
		// labelLeft
		// 
		this.labelLeft.Location = new Point(6, 48);
		this.labelLeft.Name = StringTable.cyb(38333);
		this.labelLeft.Size = new Size(58, 13);
		this.labelLeft.TabIndex = 59;
		this.labelLeft.Text = StringTable.cyb(38309);
		this.labelLeft.TextAlign = ContentAlignment.TopRight;
		// 
		// labelTop
		// 
		this.labelTop.Location = new Point(129, 48);
		this.labelTop.Name = StringTable.cyb(38304);
		this.labelTop.Size = new Size(50, 13);
		this.labelTop.TabIndex = 60;
		this.labelTop.Text = StringTable.cyb(38313);
		this.labelTop.TextAlign = ContentAlignment.TopRight;
		// 
		// absolutePositionGroupBox
		// 
		this.absolutePositionGroupBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
		this.absolutePositionGroupBox.Controls.Add(this.textBoxY);
		this.absolutePositionGroupBox.Controls.Add(this.labelYUnits);
		this.absolutePositionGroupBox.Controls.Add(this.textBoxX);
		this.absolutePositionGroupBox.Controls.Add(this.labelXUnits);
		this.absolutePositionGroupBox.Controls.Add(this.labelMeasureUnits);
		this.absolutePositionGroupBox.Controls.Add(this.absoluteUnitsCombobox);
		this.absolutePositionGroupBox.Controls.Add(this.marginsEditor1);
		this.absolutePositionGroupBox.Controls.Add(this.checkBox1);
		this.absolutePositionGroupBox.Location = new Point(6, 195);
		this.absolutePositionGroupBox.Name = StringTable.cyb(34773);
		this.absolutePositionGroupBox.Size = new Size(352, 113);
		this.absolutePositionGroupBox.TabIndex = 5;
		this.absolutePositionGroupBox.TabStop = false;
		// 
		// textBoxY
		// 
		this.textBoxY.Location = new Point(70, 49);
		this.textBoxY.Name = StringTable.cyb(34754);
		this.textBoxY.Size = new Size(42, 20);
		this.textBoxY.TabIndex = 19;
		// 
		// labelYUnits
		// 
		this.labelYUnits.Location = new Point(6, 52);
		this.labelYUnits.Name = StringTable.cyb(34766);
		this.labelYUnits.Size = new Size(58, 13);
		this.labelYUnits.TabIndex = 23;
		this.labelYUnits.Text = StringTable.cyb(34761);
		// 
		// textBoxX
		// 
		this.textBoxX.Location = new Point(70, 23);
		this.textBoxX.Name = StringTable.cyb(34801);
		this.textBoxX.Size = new Size(42, 20);
		this.textBoxX.TabIndex = 18;
		// 
		// labelXUnits
		// 
		this.labelXUnits.Location = new Point(6, 26);
		this.labelXUnits.Name = StringTable.cyb(34813);
		this.labelXUnits.Size = new Size(58, 13);
		this.labelXUnits.TabIndex = 22;
		this.labelXUnits.Text = StringTable.cyb(34808);
		// 
		// labelMeasureUnits
		// 
		this.labelMeasureUnits.Location = new Point(6, 77);
		this.labelMeasureUnits.Name = StringTable.cyb(34799);
		this.labelMeasureUnits.Size = new Size(58, 13);
		this.labelMeasureUnits.TabIndex = 21;
		this.labelMeasureUnits.Text = StringTable.cyb(38188);
		// 
		// absoluteUnitsCombobox
		// 
		this.absoluteUnitsCombobox.DropDownStyle = ComboBoxStyle.DropDownList;
		this.absoluteUnitsCombobox.FormattingEnabled = true;
		this.absoluteUnitsCombobox.Location = new Point(70, 74);
		this.absoluteUnitsCombobox.Name = StringTable.cyb(34709);
		this.absoluteUnitsCombobox.Size = new Size(90, 21);
		this.absoluteUnitsCombobox.TabIndex = 20;
		// 
		// marginsEditor1
		// 
		this.marginsEditor1.BorderStyle = BorderStyle.FixedSingle;
		this.marginsEditor1.Location = new Point(172, 19);
		this.marginsEditor1.MaximumSize = new Size(101, 76);
		this.marginsEditor1.MinimumSize = new Size(101, 76);
		this.marginsEditor1.Name = StringTable.cyb(34716);
		this.marginsEditor1.Size = new Size(101, 76);
		this.marginsEditor1.TabIndex = 17;
		this.marginsEditor1.Units = AbsoluteCoordinateUnits.Millimeters;
		this.marginsEditor1.WatermarkPosition = ((PointF)(resources.GetObject(StringTable.cyb(34702))));
		// 
		// checkBox1
		// 
		this.checkBox1.AutoSize = true;
		this.checkBox1.BackColor = SystemColors.Control;
		this.checkBox1.Location = new Point(6, 0);
		this.checkBox1.Name = StringTable.cyb(34734);
		this.checkBox1.Size = new Size(114, 17);
		this.checkBox1.TabIndex = 0;
		this.checkBox1.Text = StringTable.cyb(47197);
		this.checkBox1.UseVisualStyleBackColor = false;
		// 
		// groupBox3
		// 
		this.groupBox3.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
		this.groupBox3.Controls.Add(this.placementControl);
		this.groupBox3.Controls.Add(this.placementCombobox);
		this.groupBox3.Location = new Point(6, 6);
		this.groupBox3.Name = StringTable.cyb(47180);
		this.groupBox3.Size = new Size(352, 73);
		this.groupBox3.TabIndex = 3;
		this.groupBox3.TabStop = false;
		this.groupBox3.Text = StringTable.cyb(39434);
		// 
		// placementControl
		// 
		this.placementControl.Location = new Point(9, 19);
		this.placementControl.Name = StringTable.cyb(47231);
		this.placementControl.Size = new Size(45, 45);
		this.placementControl.TabIndex = 0;
		// 
		// placementCombobox
		// 
		this.placementCombobox.DropDownStyle = ComboBoxStyle.DropDownList;
		this.placementCombobox.FormattingEnabled = true;
		this.placementCombobox.Location = new Point(70, 32);
		this.placementCombobox.Name = StringTable.cyb(47202);
		this.placementCombobox.Size = new Size(168, 21);
		this.placementCombobox.TabIndex = 1;
		// 
		// panel1
		// 
		this.panel1.Controls.Add(this.applyToAllWatermarksButton);
		this.panel1.Controls.Add(this.okButton);
		this.panel1.Dock = DockStyle.Bottom;
		this.panel1.Location = new Point(6, 346);
		this.panel1.Name = StringTable.cyb(38485);
		this.panel1.Size = new Size(372, 35);
		this.panel1.TabIndex = 1;
		// 
		// applyToAllWatermarksButton
		// 
		this.applyToAllWatermarksButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
		this.applyToAllWatermarksButton.Font = new Font(StringTable.cyb(39161), 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
		this.applyToAllWatermarksButton.Image = Resources.dcf;
		this.applyToAllWatermarksButton.ImageAlign = ContentAlignment.MiddleRight;
		this.applyToAllWatermarksButton.Location = new Point(3, 9);
		this.applyToAllWatermarksButton.Name = StringTable.cyb(38490);
		this.applyToAllWatermarksButton.Size = new Size(190, 23);
		this.applyToAllWatermarksButton.TabIndex = 0;
		this.applyToAllWatermarksButton.Text = StringTable.cyb(38479);
		this.applyToAllWatermarksButton.TextImageRelation = TextImageRelation.ImageBeforeText;
		this.applyToAllWatermarksButton.UseVisualStyleBackColor = true;
		this.applyToAllWatermarksButton.Click += new EventHandler(this.applyToAllWatermarksButton_Click);
		// 
		// okButton
		// 
		this.okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
		this.okButton.DialogResult = DialogResult.OK;
		this.okButton.Location = new Point(297, 9);
		this.okButton.Name = StringTable.cyb(38523);
		this.okButton.Size = new Size(75, 23);
		this.okButton.TabIndex = 1;
		this.okButton.Text = StringTable.cyb(39169);
		this.okButton.UseVisualStyleBackColor = true;
		// 
		// openFileDialog
		// 
		this.openFileDialog.Filter = StringTable.cyb(35522);
		this.openFileDialog.SupportMultiDottedExtensions = true;
		this.openFileDialog.Title = StringTable.cyb(35501);
		// 
		// StampSettingsForm3
		// 
		this.AcceptButton = this.okButton;
		this.AutoScaleDimensions = new SizeF(6F, 13F);
		this.AutoScaleMode = AutoScaleMode.Font;
		this.CancelButton = this.okButton;
		this.ClientSize = new Size(384, 387);
		this.Controls.Add(this.tabControl1);
		this.Controls.Add(this.panel1);
		this.MaximizeBox = false;
		this.MinimizeBox = false;
		this.Name = StringTable.cyb(47125);
		this.Padding = new Padding(6);
		this.ShowIcon = false;
		this.ShowInTaskbar = false;
		this.StartPosition = FormStartPosition.CenterParent;
		this.Text = StringTable.cyb(47109);
		this.tabControl1.ResumeLayout(false);
		this.tabPage1.ResumeLayout(false);
		this.groupBoxTransparency.ResumeLayout(false);
		((ISupportInitialize)(this.trackBarTransparency)).EndInit();
		((ISupportInitialize)(this.nupTransparency)).EndInit();
		((ISupportInitialize)(this.trackBarB)).EndInit();
		((ISupportInitialize)(this.trackBarG)).EndInit();
		this.borderPanel1.ResumeLayout(false);
		((ISupportInitialize)(this.pictureBox1)).EndInit();
		((ISupportInitialize)(this.trackBarR)).EndInit();
		this.tabPage2.ResumeLayout(false);
		this.groupBox6.ResumeLayout(false);
		((ISupportInitialize)(this.marginRightValue)).EndInit();
		((ISupportInitialize)(this.marginBottomValue)).EndInit();
		((ISupportInitialize)(this.marginTopValue)).EndInit();
		((ISupportInitialize)(this.marginLeftValue)).EndInit();
		this.absolutePositionGroupBox.ResumeLayout(false);
		this.absolutePositionGroupBox.PerformLayout();
		this.groupBox3.ResumeLayout(false);
		this.panel1.ResumeLayout(false);
		this.ResumeLayout(false);
	}

	/// <summary>
	/// This stays null unless components are added, which is why Dispose checks it before
	/// disposing.
	/// </summary>
	private IContainer components = null;
	private TabControl tabControl1;
	private TabPage tabPage1;
	private TabPage tabPage2;
	private Panel panel1;
	private Button okButton;
	private Button button1;
	private Label labelStamp;
	private Label labelAngle;
	private Label labelDegrees;
	private Label labelScale;
	private Label labelPercent;
	private OpenFileDialog openFileDialog;
	private ComboBox scaleCombobox;
	private ComboBox angleCombobox;
	private Button applyToAllWatermarksButton;
	private BorderPanel borderPanel1;
	private PictureBox pictureBox1;
	private Label labelB;
	private Label labelG;
	private Label labelR;
	private TrackBar trackBarB;
	private TrackBar trackBarG;
	private TrackBar trackBarR;
	private StampComboBox stampComboBox;
	private GroupBox groupBoxTransparency;
	private Label labelTransparencyMax;
	private Label labelTransparencyMin;
	private TrackBar trackBarTransparency;
	private NumericUpDown nupTransparency;
	private GroupBox groupBox6;
	private Label labelMarginUnits;
	private ComboBox marginUnitsCombobox;
	private NumericUpDown marginRightValue;
	private NumericUpDown marginBottomValue;
	private NumericUpDown marginTopValue;
	private NumericUpDown marginLeftValue;
	private Label labelBottom;
	private Label labelRight;
	private Label labelLeft;
	private Label labelTop;
	private GroupBox absolutePositionGroupBox;
	private TextBox textBoxY;
	private Label labelYUnits;
	private TextBox textBoxX;
	private Label labelXUnits;
	private Label labelMeasureUnits;
	private ComboBox absoluteUnitsCombobox;
	private MarginsEditor marginsEditor1;
	private CheckBox checkBox1;
	private GroupBox groupBox3;
	private PlacementControl placementControl;
	private ComboBox placementCombobox;
}
