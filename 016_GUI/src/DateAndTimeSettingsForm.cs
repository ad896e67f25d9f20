/*
 * Edits a date-and-time watermark and a Config object in place, with no copy kept for undo. The
 * constructor fills every control from the watermark and only then subscribes the change handlers,
 * so filling the controls does not write anything back. Each handler stores the control's value on
 * the watermark first and then copies that stored value into the Config. Three pairs of controls
 * mirror each other: the transparency spin box and track bar, the placement picker and combo box,
 * and the X/Y text boxes and the position editor. Equality guards or temporarily detached handlers
 * stop each pair from looping. The Close button is both the accept and the cancel button and
 * returns OK, so every edit is already live when the form closes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Bytescout.Watermarking;
using Bytescout.Watermarking.GUI;
using Bytescout.Watermarking.Presets;


internal class DateAndTimeSettingsForm : Form
{
	/// <summary>
	/// The watermark being edited; every handler writes here first, and later handlers read their
	/// mirrored values back from it.
	/// </summary>
	private readonly DateAndTime currentWatermark;
	/// <summary>
	/// Receives a copy of each value after it is stored on the watermark, so both objects stay in
	/// step for every handled control.
	/// </summary>
	private readonly Config currentConfig;
	

	private IContainer components;

	private CheckBox chkAntialiasing;

	private Label label1;

	private FontControl fontControl;

	private Label label9;

	private ColorControl cpTextColor;

	private TabControl tabControl1;

	private TabPage tabPage_Text;

	private TabPage tabPage_Background;

	private TabPage tabPage_Placement;

	private ColorControl cpBackgroundColor;

	private Label label5;

	private Label lblRoundingRadius;

	private NumericUpDown nDateRadius;

	private GroupBox gbxPadding;

	private Label lblRightPadding;

	private Label lblBottomPadding;

	private Label lblTopPadding;

	private Label lblLeftPadding;

	private GroupBox gbxMargins;

	private GroupBox gbxTransparency;

	/// <summary>
	/// Spin box kept equal to nTransparency; both show the watermark's BackgroundTransparency.
	/// </summary>
	private NumericUpDown nDateTransparency;

	private Panel pnlButtons;

	private Button btnClose;

	private NumericUpDown nDateRightPadding;

	private NumericUpDown nDateBottomPadding;

	private NumericUpDown nDateTopPadding;

	private NumericUpDown nDateLeftPadding;

	private GroupBox gbxQuickPlacement;

	private PlacementControl placementControl1;

	private NumericUpDown nDateRightMargin;

	private NumericUpDown nDateBottomMargin;

	private NumericUpDown nDateTopMargin;

	private NumericUpDown nDateLeftMargin;

	private Label lblLeftMargin;

	private Label lblRightMargin;

	private Label lblTopMargin;

	private Label lblBottomMargin;

	private ComboBox cmbPlacement;

	private Label lblTransparent;

	private Label lblOpaque;

	/// <summary>
	/// Track bar with a range of 0 to 100 that mirrors nDateTransparency; a change in either one
	/// updates the other.
	/// </summary>
	private TrackBar nTransparency;

	private Button btnHelp;

	private Label label2;

	private ComboBox cmbTextAlign;

	/// <summary>
	/// The selected index is cast straight to DateAndTimeFormat, so item order must follow that
	/// enum's order.
	/// </summary>
	private ComboBox cmbDateUnits;

	private Label lblDateUnits;

	private GroupBox gbxAbsolutePosition;

	private CheckBox chkUseAbsolutePosition;

	/// <summary>
	/// Graphical view of the absolute X/Y position, kept in sync with txtAbsoluteX and txtAbsoluteY
	/// in both directions.
	/// </summary>
	private MarginsEditor absolutePositionEditor;

	private Label lblY;

	private ComboBox cmbCoordinateUnits;

	private TextBox txtAbsoluteY;

	private Label lblX;

	private TextBox txtAbsoluteX;

	private Label lblMarginUnits;

	private Label lblPositionUnits;

	private ComboBox cmbDateMarginUnits;



	public DateAndTimeSettingsForm(DateAndTime currentText, Config currentConfig)
	{
		this.currentWatermark = currentText;
		this.currentConfig = currentConfig;
		
		// Creates every control; localization, item filling and value loading below all need the
		// controls to exist first.
		InitializeComponent();

        Startup.Translator.LocalizeForm(this);


        // Added in this order because SelectedIndex is cast to and from DateAndTimeFormat; index 0
        // must be the first enum value, and so on.
        cmbDateUnits.Items.Add(Startup.Translator.GetString("ShortDate", Constants.ShortDate));
        cmbDateUnits.Items.Add(Startup.Translator.GetString("ShortDateWithTime", Constants.ShortDateWithTime));
        cmbDateUnits.Items.Add(Startup.Translator.GetString("LongDate", Constants.LongDate));
        cmbDateUnits.Items.Add(Startup.Translator.GetString("LongDateWithTime", Constants.LongDateWithTime));


        // Order must match TextAlignment, because cmbTextAlign.SelectedIndex is cast directly to
        // that enum.
        cmbTextAlign.Items.Add(Startup.Translator.GetString("Left", "Left"));
        cmbTextAlign.Items.Add(Startup.Translator.GetString("Center", "Center"));
        cmbTextAlign.Items.Add(Startup.Translator.GetString("Right", "Right"));


        // Nine entries whose positions equal WatermarkPlacement values; both the constructor and
        // the placement handlers cast between them.
        cmbPlacement.Items.Add(Startup.Translator.GetString("place-top-left", "Top left"));
		cmbPlacement.Items.Add(Startup.Translator.GetString("place-top", "Top"));
		cmbPlacement.Items.Add(Startup.Translator.GetString("place-top-right", "Top right"));
		cmbPlacement.Items.Add(Startup.Translator.GetString("place-left", "Left"));
		cmbPlacement.Items.Add(Startup.Translator.GetString("place-center", "Center"));
		cmbPlacement.Items.Add(Startup.Translator.GetString("place-right", "Right"));
		cmbPlacement.Items.Add(Startup.Translator.GetString("place-bottom-left", "Bottom left"));
		cmbPlacement.Items.Add(Startup.Translator.GetString("place-bottom", "Bottom"));
		cmbPlacement.Items.Add(Startup.Translator.GetString("place-bottom-right", "Bottom right"));


        // Index 0 is px and index 1 is %; the margin and coordinate unit combos cast these indexes
        // to their unit enums.
        cmbDateMarginUnits.Items.Add(Startup.Translator.GetString("px", "px"));
        cmbDateMarginUnits.Items.Add(Startup.Translator.GetString("%", "%"));
        cmbCoordinateUnits.Items.Add(Startup.Translator.GetString("px", "px"));
        cmbCoordinateUnits.Items.Add(Startup.Translator.GetString("%", "%"));


        // A stored enum value with no matching item would make SelectedIndex throw
        // ArgumentOutOfRangeException, because ComboBox rejects indexes outside its items.
        cmbDateUnits.SelectedIndex = (int) currentText.Format;
		fontControl.Font = currentText.Font;
		cpTextColor.ForeColor = currentText.TextColor;
		chkAntialiasing.Checked = currentText.AntialiasedText;
		cmbTextAlign.SelectedIndex = (int) currentText.Alignment;

        cpBackgroundColor.ForeColor = currentText.BackgroundColor;
		// These spin boxes keep the default NumericUpDown range of 0 to 100, so a stored value
		// outside it throws on assignment.
		nDateRadius.Value = currentText.Radius;
		nDateTransparency.Value = currentText.BackgroundTransparency;
        // Both transparency controls start from the same value, so the equality guards in their
        // handlers see them in agreement.
        nTransparency.Value = currentText.BackgroundTransparency;

        nDateLeftPadding.Value = currentText.Padding.Left;
		nDateTopPadding.Value = currentText.Padding.Top;
		nDateRightPadding.Value = currentText.Padding.Right;
		nDateBottomPadding.Value = currentText.Padding.Bottom;

        placementControl1.Placement = currentText.Placement;
		cmbPlacement.SelectedIndex = (int) currentText.Placement;

        cmbDateMarginUnits.SelectedIndex = (int) currentText.Margins.Units;
		// The margin spin boxes accept -10000 to 10000, as set in InitializeComponent.
		nDateLeftMargin.Value = currentText.Margins.Left;
		nDateTopMargin.Value = currentText.Margins.Top;
		nDateRightMargin.Value = currentText.Margins.Right;
		nDateBottomMargin.Value = currentText.Margins.Bottom;

        // Absolute positioning and the quick placement plus margins settings exclude each other;
        // chkAbsolutePosition_CheckedChanged applies the same enable rule later.
        gbxQuickPlacement.Enabled = !currentText.UseAbsolutePositioning;
		gbxMargins.Enabled = !currentText.UseAbsolutePositioning;
		chkUseAbsolutePosition.Checked = currentText.UseAbsolutePositioning;
		cmbCoordinateUnits.SelectedIndex = (int) currentText.AbsoluteCoordinateUnits;
		cmbCoordinateUnits.Enabled = currentText.UseAbsolutePositioning;
		// The cast truncates toward zero, so 12.7 shows as 12, while the handlers below round with
		// "0.", so 12.7 shows as 13.
		txtAbsoluteX.Text = ((int) currentText.AbsoluteX).ToString();
		txtAbsoluteX.Enabled  = currentText.UseAbsolutePositioning;
		txtAbsoluteY.Text = ((int) currentText.AbsoluteY).ToString();
		txtAbsoluteY.Enabled  = currentText.UseAbsolutePositioning;
		lblX.Enabled  = currentText.UseAbsolutePositioning;
		lblY.Enabled  = currentText.UseAbsolutePositioning;
		lblPositionUnits.Enabled  = currentText.UseAbsolutePositioning;

		absolutePositionEditor.Units = currentText.AbsoluteCoordinateUnits;
		// The editor receives the unrounded float coordinates, not the truncated text.
		absolutePositionEditor.WatermarkPosition = new PointF(currentText.AbsoluteX, currentText.AbsoluteY);
		absolutePositionEditor.Enabled = currentText.UseAbsolutePositioning;

        
        // Handlers are attached only after all values are loaded, so loading does not push
        // anything into the watermark or the Config.
        cmbDateUnits.SelectedIndexChanged += cmbDateFormat_SelectedIndexChanged;
        fontControl.FontChanged += new EventHandler( nDateFont_FontChanged);
        cpTextColor.ForeColorChanged += new EventHandler(cpDateTextColor_ForeColorChanged);
        chkAntialiasing.CheckedChanged += new EventHandler(chkDateAntialiasing_CheckedChanged);
        cmbTextAlign.SelectedIndexChanged += new EventHandler(cmbDateTextAlign_SelectedIndexChanged);
        cpBackgroundColor.ForeColorChanged += new EventHandler(cpDateBackgroundColor_ForeColorChanged);
        nDateRadius.ValueChanged += new EventHandler(nDateRadius_ValueChanged);
        nDateTransparency.ValueChanged += new EventHandler(nDateTransparency_ValueChanged);
        nTransparency.ValueChanged += new EventHandler(nTransparency_ValueChanged);
        nDateLeftPadding.ValueChanged += new EventHandler(nDateLeftPadding_ValueChanged);
        nDateTopPadding.ValueChanged += new EventHandler(nDateTopPadding_ValueChanged);
        nDateRightPadding.ValueChanged += new EventHandler(nDateRightPadding_ValueChanged);
        nDateBottomPadding.ValueChanged += new EventHandler(nDateBottomPadding_ValueChanged);
        placementControl1.PlacementChanged += new EventHandler(placementControl1_PlacementChanged);
        cmbPlacement.SelectedIndexChanged += new EventHandler(cmbDatePlacement_SelectedIndexChanged);
        cmbDateMarginUnits.SelectedIndexChanged += new EventHandler(cmbDateMarginUnits_SelectedIndexChanged);
        nDateLeftMargin.ValueChanged += new EventHandler(nDateLeftMargin_ValueChanged);
        nDateTopMargin.ValueChanged += new EventHandler(nDateTopMargin_ValueChanged);
        nDateRightMargin.ValueChanged += new EventHandler(nDateRightMargin_ValueChanged);
        nDateBottomMargin.ValueChanged += new EventHandler(nDateBottomMargin_ValueChanged);
        chkUseAbsolutePosition.CheckedChanged += new EventHandler(chkAbsolutePosition_CheckedChanged);
        cmbCoordinateUnits.SelectedIndexChanged += new EventHandler(cmbCoordinateUnits_SelectedIndexChanged);
        txtAbsoluteX.TextChanged += new EventHandler(txtAbsoluteX_TextChanged);
        txtAbsoluteY.TextChanged += new EventHandler(txtAbsoluteY_TextChanged);
        absolutePositionEditor.PositionChanged += new EventHandler(absolutePositionEditor_PositionChanged);
        
    }


	private void cmbDateFormat_SelectedIndexChanged(object sender, EventArgs e)
	{
		// The index maps straight to the enum; with the items added above, index 2 is the third
		// DateAndTimeFormat value.
		currentWatermark.Format = (DateAndTimeFormat) cmbDateUnits.SelectedIndex;
		currentConfig.DateAndTimeFormat = currentWatermark.Format;
	}



	private void nDateFont_FontChanged(object sender, EventArgs e)
	{
		currentWatermark.Font = fontControl.Font;
		currentConfig.Font = currentWatermark.Font;
	}



	private void cpDateTextColor_ForeColorChanged(object sender, EventArgs e)
	{
		currentWatermark.TextColor = cpTextColor.ForeColor;
		currentConfig.TextColor = currentWatermark.TextColor;
	}



	private void chkDateAntialiasing_CheckedChanged(object sender, EventArgs e)
	{
		currentWatermark.AntialiasedText = chkAntialiasing.Checked;
		currentConfig.Antialiasing = currentWatermark.AntialiasedText;
	}



	private void cmbDateTextAlign_SelectedIndexChanged(object sender, EventArgs e)
	{
		currentWatermark.Alignment = (TextAlignment) cmbTextAlign.SelectedIndex;
		currentConfig.TextAlignment = currentWatermark.Alignment;
	}



	private void cpDateBackgroundColor_ForeColorChanged(object sender, EventArgs e)
	{
		currentWatermark.BackgroundColor = cpBackgroundColor.ForeColor;
		currentConfig.BackgroundColor = currentWatermark.BackgroundColor;
	}



	private void nDateRadius_ValueChanged(object sender, EventArgs e)
	{
		// The spin box holds a decimal, so the cast drops any fraction; with default settings the
		// value is already whole.
		currentWatermark.Radius = (int) nDateRadius.Value;
		currentConfig.Roundness = currentWatermark.Radius;
	}



	/// <summary>
	/// The guard ends the mirror loop. When the track bar is moved to 40,
	/// nTransparency_ValueChanged stores 40 and sets this spin box to 40. That fires this handler,
	/// which finds 40 equal to 40 and does nothing more.
	/// </summary>
	private void nDateTransparency_ValueChanged(object sender, EventArgs e)
	{
		if (currentWatermark.BackgroundTransparency != (int) nDateTransparency.Value)
		{
			currentWatermark.BackgroundTransparency = (int) nDateTransparency.Value;
			// Keeps the track bar in step; its own handler then hits its equality guard and
			// returns.
			nTransparency.Value = currentWatermark.BackgroundTransparency;
			currentConfig.BackgroundTransparency = currentWatermark.BackgroundTransparency;
		}
	}



	private void nTransparency_ValueChanged(object sender, EventArgs e)
	{
		// Same loop guard as nDateTransparency_ValueChanged, seen from the track bar side.
		if (currentWatermark.BackgroundTransparency != nTransparency.Value)
		{
			currentWatermark.BackgroundTransparency = nTransparency.Value;
			// Setting the spin box re-enters nDateTransparency_ValueChanged, which finds the value
			// already stored and stops.
			nDateTransparency.Value = currentWatermark.BackgroundTransparency;
			currentConfig.BackgroundTransparency = currentWatermark.BackgroundTransparency;
		}
	}



	private void nDateLeftPadding_ValueChanged(object sender, EventArgs e)
	{
		// Padding is modified through the watermark's Padding member and then copied field by
		// field into the Config.
		currentWatermark.Padding.Left = (int) nDateLeftPadding.Value;
		currentConfig.LeftPadding = currentWatermark.Padding.Left;
	}



	private void nDateTopPadding_ValueChanged(object sender, EventArgs e)
	{
		currentWatermark.Padding.Top = (int) nDateTopPadding.Value;
		currentConfig.TopPadding = currentWatermark.Padding.Top;
	}



	private void nDateRightPadding_ValueChanged(object sender, EventArgs e)
	{
		currentWatermark.Padding.Right = (int) nDateRightPadding.Value;
		currentConfig.RightPadding = currentWatermark.Padding.Right;
	}



	private void nDateBottomPadding_ValueChanged(object sender, EventArgs e)
	{
		currentWatermark.Padding.Bottom = (int) nDateBottomPadding.Value;
		currentConfig.BottomPadding = currentWatermark.Padding.Bottom;
	}



	private void placementControl1_PlacementChanged(object sender, EventArgs e)
	{
		// Skips the update when the value is unchanged, so the echo from setting cmbPlacement
		// below does not repeat the work.
		if (currentWatermark.Placement != placementControl1.Placement)
		{
			currentWatermark.Placement = placementControl1.Placement;
			// Setting the combo index fires cmbDatePlacement_SelectedIndexChanged, whose guard
			// finds the placement already stored.
			cmbPlacement.SelectedIndex = (int) currentWatermark.Placement;
			currentConfig.Placement = currentWatermark.Placement;
		}
	}



	private void cmbDatePlacement_SelectedIndexChanged(object sender, EventArgs e)
	{
		// Compares as integers because the combo index and the WatermarkPlacement value share the
		// same numbering.
		if ((int) currentWatermark.Placement != cmbPlacement.SelectedIndex)
		{
			currentWatermark.Placement = (WatermarkPlacement) cmbPlacement.SelectedIndex;
            // Updates the picker; its PlacementChanged handler, if raised, meets its own equality
            // guard.
            placementControl1.Placement = currentWatermark.Placement;
			currentConfig.Placement = currentWatermark.Placement;
		}
	}



	private void cmbDateMarginUnits_SelectedIndexChanged(object sender, EventArgs e)
	{
		// Margin units have no mirror control; the guard only skips writes that would change
		// nothing.
		if ((int) currentWatermark.Margins.Units != cmbDateMarginUnits.SelectedIndex)
		{
			currentWatermark.Margins.Units = (WatermarkMarginUnits) cmbDateMarginUnits.SelectedIndex;
			currentConfig.MarginUnits = currentWatermark.Margins.Units;
		}
	}



	private void nDateLeftMargin_ValueChanged(object sender, EventArgs e)
	{
		// Margins are stored as whole numbers; the spin box decimal is cast to int.
		currentWatermark.Margins.Left = (int) nDateLeftMargin.Value;
		currentConfig.LeftMargin = currentWatermark.Margins.Left;
	}



	private void nDateTopMargin_ValueChanged(object sender, EventArgs e)
	{
		currentWatermark.Margins.Top = (int) nDateTopMargin.Value;
		currentConfig.TopMargin = currentWatermark.Margins.Top;
	}



	private void nDateRightMargin_ValueChanged(object sender, EventArgs e)
	{
		currentWatermark.Margins.Right = (int) nDateRightMargin.Value;
		currentConfig.RightMargin = currentWatermark.Margins.Right;
	}



	private void nDateBottomMargin_ValueChanged(object sender, EventArgs e)
	{
		currentWatermark.Margins.Bottom = (int) nDateBottomMargin.Value;
		currentConfig.BottomMargin = currentWatermark.Margins.Bottom;
	}



	/// <summary>
	/// Stores the flag and then applies the same enable rule as the constructor: quick placement
	/// and margins off when absolute positioning is on, and the coordinate controls on.
	/// </summary>
	private void chkAbsolutePosition_CheckedChanged(object sender, EventArgs e)
	{
		currentWatermark.UseAbsolutePositioning = chkUseAbsolutePosition.Checked;
		currentConfig.UseAbsolutePositioning = currentWatermark.UseAbsolutePositioning;

		gbxQuickPlacement.Enabled = !currentWatermark.UseAbsolutePositioning;
		gbxMargins.Enabled = !currentWatermark.UseAbsolutePositioning;

		cmbCoordinateUnits.Enabled = currentWatermark.UseAbsolutePositioning;
		txtAbsoluteX.Enabled = currentWatermark.UseAbsolutePositioning;
		txtAbsoluteY.Enabled = currentWatermark.UseAbsolutePositioning;
		lblX.Enabled = currentWatermark.UseAbsolutePositioning;
		lblY.Enabled = currentWatermark.UseAbsolutePositioning;
		lblPositionUnits.Enabled = currentWatermark.UseAbsolutePositioning;
		absolutePositionEditor.Enabled = currentWatermark.UseAbsolutePositioning;
	}



	/// <summary>
	/// Sets the editor's units first and then reads the position back from it, so whatever
	/// coordinates the editor reports in the new units become the stored X and Y.
	/// </summary>
	private void cmbCoordinateUnits_SelectedIndexChanged(object sender, EventArgs e)
	{
		currentWatermark.AbsoluteCoordinateUnits = (AbsoluteCoordinateUnits) cmbCoordinateUnits.SelectedIndex;
		currentConfig.AbsoluteCoordinateUnits = currentWatermark.AbsoluteCoordinateUnits;

		absolutePositionEditor.Units = currentWatermark.AbsoluteCoordinateUnits;

		// Detached so that writing the rounded text below is not parsed back, which would replace
		// the float position with the rounded value and push it into the editor again.
		txtAbsoluteX.TextChanged -= txtAbsoluteX_TextChanged;
		txtAbsoluteY.TextChanged -= txtAbsoluteY_TextChanged;

		currentWatermark.AbsoluteX = absolutePositionEditor.WatermarkPosition.X;
		currentConfig.AbsoluteX = currentWatermark.AbsoluteX;
		// The "0." format rounds to a whole number with no decimal point, so 12.7 shows as 13.
		txtAbsoluteX.Text = currentWatermark.AbsoluteX.ToString("0.");

		currentWatermark.AbsoluteY = absolutePositionEditor.WatermarkPosition.Y;
		currentConfig.AbsoluteY = currentWatermark.AbsoluteY;
		txtAbsoluteY.Text = currentWatermark.AbsoluteY.ToString("0.");

		// Reattached only after both text boxes are updated, restoring typing-driven updates.
		txtAbsoluteX.TextChanged += txtAbsoluteX_TextChanged;
		txtAbsoluteY.TextChanged += txtAbsoluteY_TextChanged;
	}



	private void txtAbsoluteX_TextChanged(object sender, EventArgs e)
	{
		float val;

		// float.TryParse uses the current culture. On failure, for example with empty text or
		// "abc", the watermark and Config keep the previous X.
		if(float.TryParse(txtAbsoluteX.Text, out val))
		{
			currentWatermark.AbsoluteX = val;
			currentConfig.AbsoluteX = currentWatermark.AbsoluteX;
		}

        // Runs even when parsing fails, so the editor always shows the stored position rather than
        // the bad text.
        absolutePositionEditor.WatermarkPosition = new PointF(currentWatermark.AbsoluteX, currentWatermark.AbsoluteY);
	}



	private void txtAbsoluteY_TextChanged(object sender, EventArgs e)
	{
		float val;

		// Same parse rule as for X: text that fails to parse leaves the stored Y unchanged.
		if(float.TryParse(txtAbsoluteY.Text, out val))
		{
			currentWatermark.AbsoluteY = val;
			currentConfig.AbsoluteY = currentWatermark.AbsoluteY;
		}

		// Rebuilds the point from both stored coordinates, because PointF is a value type and is
		// replaced as a whole.
		absolutePositionEditor.WatermarkPosition = new PointF(currentWatermark.AbsoluteX, currentWatermark.AbsoluteY);
	}



	/// <summary>
	/// Handles moves made in the editor. Both coordinates are copied to the watermark and the
	/// Config, then shown as rounded text.
	/// </summary>
	private void absolutePositionEditor_PositionChanged(object sender, EventArgs e)
	{
		// Without detaching, setting the text would reparse it. A position of 12.7 would become 13
		// and be fed back into the editor.
		txtAbsoluteX.TextChanged -= txtAbsoluteX_TextChanged;
		txtAbsoluteY.TextChanged -= txtAbsoluteY_TextChanged;

		currentWatermark.AbsoluteX = absolutePositionEditor.WatermarkPosition.X;
		currentConfig.AbsoluteX = currentWatermark.AbsoluteX;
		txtAbsoluteX.Text = currentWatermark.AbsoluteX.ToString("0.");

		currentWatermark.AbsoluteY = absolutePositionEditor.WatermarkPosition.Y;
		currentConfig.AbsoluteY = currentWatermark.AbsoluteY;
		txtAbsoluteY.Text = currentWatermark.AbsoluteY.ToString("0.");

		txtAbsoluteX.TextChanged += txtAbsoluteX_TextChanged;
		txtAbsoluteY.TextChanged += txtAbsoluteY_TextChanged;
	}



	/// <summary>
	/// This only raises Startup.PreviewHandler when a handler is subscribed. With no subscriber the
	/// click does nothing.
	/// </summary>
	private void btnHelp_Click(object sender, EventArgs e)
	{
		if(Startup.PreviewHandler != null)
			Startup.PreviewHandler(this, EventArgs.Empty);
	}



    public void ShowPositionTab()
    {
        // Index 2 is tabPage_Placement, the third page added to tabControl1.
        tabControl1.SelectedIndex = 2;
    }



    /// <summary>
    /// Disposes the designer component container when disposing is true, then lets the base Form
    /// release the controls.
    /// </summary>
    protected override void Dispose(bool disposing)
	{
		if (disposing && (components != null))
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}



	/// <summary>
	/// Builds and lays out all controls. The margin spin boxes get a range of -10000 to 10000.
	/// btnClose is set as both the accept and the cancel button with DialogResult OK, so Enter and
	/// Esc both close the form with OK. btnHelp is the only control whose handler is wired here;
	/// the rest are wired in the constructor.
	/// </summary>
	private void InitializeComponent()
	{
		System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DateAndTimeSettingsForm));
		this.chkAntialiasing = new System.Windows.Forms.CheckBox();
		this.label9 = new System.Windows.Forms.Label();
		this.label1 = new System.Windows.Forms.Label();
		this.tabControl1 = new System.Windows.Forms.TabControl();
		this.tabPage_Text = new System.Windows.Forms.TabPage();
		this.cmbDateUnits = new System.Windows.Forms.ComboBox();
		this.lblDateUnits = new System.Windows.Forms.Label();
		this.label2 = new System.Windows.Forms.Label();
		this.cmbTextAlign = new System.Windows.Forms.ComboBox();
		this.cpTextColor = new Bytescout.Watermarking.GUI.ColorControl();
		this.fontControl = new Bytescout.Watermarking.GUI.FontControl();
		this.tabPage_Background = new System.Windows.Forms.TabPage();
		this.gbxTransparency = new System.Windows.Forms.GroupBox();
		this.lblTransparent = new System.Windows.Forms.Label();
		this.lblOpaque = new System.Windows.Forms.Label();
		this.nTransparency = new System.Windows.Forms.TrackBar();
		this.nDateTransparency = new System.Windows.Forms.NumericUpDown();
		this.gbxPadding = new System.Windows.Forms.GroupBox();
		this.nDateRightPadding = new System.Windows.Forms.NumericUpDown();
		this.nDateBottomPadding = new System.Windows.Forms.NumericUpDown();
		this.nDateTopPadding = new System.Windows.Forms.NumericUpDown();
		this.nDateLeftPadding = new System.Windows.Forms.NumericUpDown();
		this.lblBottomPadding = new System.Windows.Forms.Label();
		this.lblRightPadding = new System.Windows.Forms.Label();
		this.lblLeftPadding = new System.Windows.Forms.Label();
		this.lblTopPadding = new System.Windows.Forms.Label();
		this.lblRoundingRadius = new System.Windows.Forms.Label();
		this.label5 = new System.Windows.Forms.Label();
		this.nDateRadius = new System.Windows.Forms.NumericUpDown();
		this.cpBackgroundColor = new Bytescout.Watermarking.GUI.ColorControl();
		this.tabPage_Placement = new System.Windows.Forms.TabPage();
		this.gbxAbsolutePosition = new System.Windows.Forms.GroupBox();
		this.absolutePositionEditor = new Bytescout.Watermarking.GUI.MarginsEditor();
		this.txtAbsoluteY = new System.Windows.Forms.TextBox();
		this.lblY = new System.Windows.Forms.Label();
		this.txtAbsoluteX = new System.Windows.Forms.TextBox();
		this.lblX = new System.Windows.Forms.Label();
		this.lblPositionUnits = new System.Windows.Forms.Label();
		this.cmbCoordinateUnits = new System.Windows.Forms.ComboBox();
		this.chkUseAbsolutePosition = new System.Windows.Forms.CheckBox();
		this.gbxQuickPlacement = new System.Windows.Forms.GroupBox();
		this.cmbPlacement = new System.Windows.Forms.ComboBox();
		this.placementControl1 = new Bytescout.Watermarking.GUI.PlacementControl();
		this.gbxMargins = new System.Windows.Forms.GroupBox();
		this.lblMarginUnits = new System.Windows.Forms.Label();
		this.cmbDateMarginUnits = new System.Windows.Forms.ComboBox();
		this.nDateRightMargin = new System.Windows.Forms.NumericUpDown();
		this.nDateBottomMargin = new System.Windows.Forms.NumericUpDown();
		this.nDateTopMargin = new System.Windows.Forms.NumericUpDown();
		this.nDateLeftMargin = new System.Windows.Forms.NumericUpDown();
		this.lblBottomMargin = new System.Windows.Forms.Label();
		this.lblRightMargin = new System.Windows.Forms.Label();
		this.lblLeftMargin = new System.Windows.Forms.Label();
		this.lblTopMargin = new System.Windows.Forms.Label();
		this.pnlButtons = new System.Windows.Forms.Panel();
		this.btnHelp = new System.Windows.Forms.Button();
		this.btnClose = new System.Windows.Forms.Button();

        this.tabControl1.SuspendLayout();
		this.tabPage_Text.SuspendLayout();
		this.tabPage_Background.SuspendLayout();
		this.gbxTransparency.SuspendLayout();
		((System.ComponentModel.ISupportInitialize)(this.nTransparency)).BeginInit();
		((System.ComponentModel.ISupportInitialize)(this.nDateTransparency)).BeginInit();
		this.gbxPadding.SuspendLayout();
		((System.ComponentModel.ISupportInitialize)(this.nDateRightPadding)).BeginInit();
		((System.ComponentModel.ISupportInitialize)(this.nDateBottomPadding)).BeginInit();
		((System.ComponentModel.ISupportInitialize)(this.nDateTopPadding)).BeginInit();
		((System.ComponentModel.ISupportInitialize)(this.nDateLeftPadding)).BeginInit();
		((System.ComponentModel.ISupportInitialize)(this.nDateRadius)).BeginInit();
		this.tabPage_Placement.SuspendLayout();
		this.gbxAbsolutePosition.SuspendLayout();
		this.gbxQuickPlacement.SuspendLayout();
		this.gbxMargins.SuspendLayout();
		((System.ComponentModel.ISupportInitialize)(this.nDateRightMargin)).BeginInit();
		((System.ComponentModel.ISupportInitialize)(this.nDateBottomMargin)).BeginInit();
		((System.ComponentModel.ISupportInitialize)(this.nDateTopMargin)).BeginInit();
		((System.ComponentModel.ISupportInitialize)(this.nDateLeftMargin)).BeginInit();
		this.pnlButtons.SuspendLayout();
		this.SuspendLayout();
		//
		// chkAntialiasing
		//
		this.chkAntialiasing.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
		this.chkAntialiasing.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
		this.chkAntialiasing.Location = new System.Drawing.Point(190, 72);
		this.chkAntialiasing.Name = "chkAntialiasing";
		this.chkAntialiasing.Size = new System.Drawing.Size(168, 17);
		this.chkAntialiasing.TabIndex = 3;
		this.chkAntialiasing.Text = "Antialiased text";
		this.chkAntialiasing.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
		this.chkAntialiasing.UseVisualStyleBackColor = true;
		//
		// label9
		//
		this.label9.Location = new System.Drawing.Point(6, 39);
		this.label9.Name = "label9";
		this.label9.Size = new System.Drawing.Size(88, 23);
		this.label9.TabIndex = 28;
		this.label9.Text = "Font";
		this.label9.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
		//
		// label1
		//
		this.label1.Location = new System.Drawing.Point(6, 68);
		this.label1.Name = "label1";
		this.label1.Size = new System.Drawing.Size(88, 23);
		this.label1.TabIndex = 33;
		this.label1.Text = "Text color";
		this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
		//
		// tabControl1
		//
		this.tabControl1.Controls.Add(this.tabPage_Text);
		this.tabControl1.Controls.Add(this.tabPage_Background);
		this.tabControl1.Controls.Add(this.tabPage_Placement);
		this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
		this.tabControl1.Location = new System.Drawing.Point(6, 6);
		this.tabControl1.Name = "tabControl1";
		this.tabControl1.SelectedIndex = 0;
		this.tabControl1.Size = new System.Drawing.Size(372, 340);
		this.tabControl1.TabIndex = 0;
		//
		// tabPage_Text
		//
		this.tabPage_Text.BackColor = System.Drawing.SystemColors.Control;
		this.tabPage_Text.Controls.Add(this.cmbDateUnits);
		this.tabPage_Text.Controls.Add(this.lblDateUnits);
		this.tabPage_Text.Controls.Add(this.label2);
		this.tabPage_Text.Controls.Add(this.cmbTextAlign);
		this.tabPage_Text.Controls.Add(this.label1);
		this.tabPage_Text.Controls.Add(this.cpTextColor);
		this.tabPage_Text.Controls.Add(this.fontControl);
		this.tabPage_Text.Controls.Add(this.chkAntialiasing);
		this.tabPage_Text.Controls.Add(this.label9);
		this.tabPage_Text.Location = new System.Drawing.Point(4, 22);
		this.tabPage_Text.Name = "tabPage_Text";
		this.tabPage_Text.Size = new System.Drawing.Size(364, 314);
		this.tabPage_Text.TabIndex = 0;
		this.tabPage_Text.Text = "Text";
		//
		// cmbDateUnits
		//
		this.cmbDateUnits.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
		this.cmbDateUnits.FormattingEnabled = true;
		this.cmbDateUnits.Location = new System.Drawing.Point(100, 12);
		this.cmbDateUnits.Name = "cmbDateUnits";
		this.cmbDateUnits.Size = new System.Drawing.Size(156, 21);
		this.cmbDateUnits.TabIndex = 0;
		//
		// lblDateUnits
		//
		this.lblDateUnits.Location = new System.Drawing.Point(6, 10);
		this.lblDateUnits.Name = "lblDateUnits";
		this.lblDateUnits.Size = new System.Drawing.Size(88, 23);
		this.lblDateUnits.TabIndex = 41;
		this.lblDateUnits.Text = "Date format";
		this.lblDateUnits.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
		//
		// label2
		//
		this.label2.Location = new System.Drawing.Point(3, 95);
		this.label2.Name = "label2";
		this.label2.Size = new System.Drawing.Size(91, 23);
		this.label2.TabIndex = 39;
		this.label2.Text = "Text alignment";
		this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
		//
		// cmbTextAlign
		//
		this.cmbTextAlign.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
		this.cmbTextAlign.FormattingEnabled = true;
		this.cmbTextAlign.Location = new System.Drawing.Point(100, 97);
		this.cmbTextAlign.Name = "cmbTextAlign";
		this.cmbTextAlign.Size = new System.Drawing.Size(156, 21);
		this.cmbTextAlign.TabIndex = 4;
		//
		// cpTextColor
		//
		this.cpTextColor.BorderStyle = Bytescout.Watermarking.GUI.CustomBorderStyle.Flat;
		this.cpTextColor.ForeColor = System.Drawing.Color.White;
		this.cpTextColor.Location = new System.Drawing.Point(100, 68);
		this.cpTextColor.Name = "cpTextColor";
		this.cpTextColor.Size = new System.Drawing.Size(23, 23);
		this.cpTextColor.TabIndex = 2;
		this.cpTextColor.Text = "...";
		//
		// fontControl
		//
		this.fontControl.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
		this.fontControl.BackColor = System.Drawing.Color.White;
		this.fontControl.BorderStyle = Bytescout.Watermarking.GUI.CustomBorderStyle.Flat;
		this.fontControl.Location = new System.Drawing.Point(100, 39);
		this.fontControl.Margin = new System.Windows.Forms.Padding(3, 3, 6, 3);
		this.fontControl.Name = "fontControl";
		this.fontControl.Size = new System.Drawing.Size(258, 23);
		this.fontControl.TabIndex = 1;
		//
		// tabPage_Background
		//
		this.tabPage_Background.BackColor = System.Drawing.SystemColors.Control;
		this.tabPage_Background.Controls.Add(this.gbxTransparency);
		this.tabPage_Background.Controls.Add(this.gbxPadding);
		this.tabPage_Background.Controls.Add(this.lblRoundingRadius);
		this.tabPage_Background.Controls.Add(this.label5);
		this.tabPage_Background.Controls.Add(this.nDateRadius);
		this.tabPage_Background.Controls.Add(this.cpBackgroundColor);
		this.tabPage_Background.Location = new System.Drawing.Point(4, 22);
		this.tabPage_Background.Name = "tabPage_Background";
		this.tabPage_Background.Padding = new System.Windows.Forms.Padding(3);
		this.tabPage_Background.Size = new System.Drawing.Size(364, 314);
		this.tabPage_Background.TabIndex = 1;
		this.tabPage_Background.Text = "Background";
		//
		// gbxTransparency
		//
		this.gbxTransparency.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
		this.gbxTransparency.Controls.Add(this.lblTransparent);
		this.gbxTransparency.Controls.Add(this.lblOpaque);
		this.gbxTransparency.Controls.Add(this.nTransparency);
		this.gbxTransparency.Controls.Add(this.nDateTransparency);
		this.gbxTransparency.Location = new System.Drawing.Point(6, 62);
		this.gbxTransparency.Name = "gbxTransparency";
		this.gbxTransparency.Size = new System.Drawing.Size(352, 71);
		this.gbxTransparency.TabIndex = 36;
		this.gbxTransparency.TabStop = false;
		this.gbxTransparency.Text = "Transparency";
		//
		// lblTransparent
		//
		this.lblTransparent.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
		this.lblTransparent.Location = new System.Drawing.Point(248, 46);
		this.lblTransparent.Name = "lblTransparent";
		this.lblTransparent.Size = new System.Drawing.Size(93, 13);
		this.lblTransparent.TabIndex = 42;
		this.lblTransparent.Text = "Transparent";
		this.lblTransparent.TextAlign = System.Drawing.ContentAlignment.TopRight;
		//
		// lblOpaque
		//
		this.lblOpaque.Location = new System.Drawing.Point(67, 46);
		this.lblOpaque.Name = "lblOpaque";
		this.lblOpaque.Size = new System.Drawing.Size(116, 13);
		this.lblOpaque.TabIndex = 41;
		this.lblOpaque.Text = "Opaque";
		//
		// nTransparency
		//
		this.nTransparency.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
		this.nTransparency.AutoSize = false;
		this.nTransparency.Location = new System.Drawing.Point(61, 19);
		this.nTransparency.Maximum = 100;
		this.nTransparency.Name = "nTransparency";
		this.nTransparency.Size = new System.Drawing.Size(285, 24);
		this.nTransparency.TabIndex = 40;
		this.nTransparency.TickFrequency = 5;
		this.nTransparency.TickStyle = System.Windows.Forms.TickStyle.None;
		//
		// nDateTransparency
		//
		this.nDateTransparency.Location = new System.Drawing.Point(8, 22);
		this.nDateTransparency.Name = "nDateTransparency";
		this.nDateTransparency.Size = new System.Drawing.Size(47, 20);
		this.nDateTransparency.TabIndex = 0;
		//
		// gbxPadding
		//
		this.gbxPadding.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
		this.gbxPadding.Controls.Add(this.nDateRightPadding);
		this.gbxPadding.Controls.Add(this.nDateBottomPadding);
		this.gbxPadding.Controls.Add(this.nDateTopPadding);
		this.gbxPadding.Controls.Add(this.nDateLeftPadding);
		this.gbxPadding.Controls.Add(this.lblBottomPadding);
		this.gbxPadding.Controls.Add(this.lblRightPadding);
		this.gbxPadding.Controls.Add(this.lblLeftPadding);
		this.gbxPadding.Controls.Add(this.lblTopPadding);
		this.gbxPadding.Location = new System.Drawing.Point(6, 139);
		this.gbxPadding.Name = "gbxPadding";
		this.gbxPadding.Size = new System.Drawing.Size(352, 110);
		this.gbxPadding.TabIndex = 35;
		this.gbxPadding.TabStop = false;
		this.gbxPadding.Text = "Background padding";
		//
		// nDateRightPadding
		//
		this.nDateRightPadding.Location = new System.Drawing.Point(159, 52);
		this.nDateRightPadding.Name = "nDateRightPadding";
		this.nDateRightPadding.Size = new System.Drawing.Size(36, 20);
		this.nDateRightPadding.TabIndex = 2;
		//
		// nDateBottomPadding
		//
		this.nDateBottomPadding.Location = new System.Drawing.Point(117, 62);
		this.nDateBottomPadding.Name = "nDateBottomPadding";
		this.nDateBottomPadding.Size = new System.Drawing.Size(36, 20);
		this.nDateBottomPadding.TabIndex = 3;
		//
		// nDateTopPadding
		//
		this.nDateTopPadding.Location = new System.Drawing.Point(117, 36);
		this.nDateTopPadding.Name = "nDateTopPadding";
		this.nDateTopPadding.Size = new System.Drawing.Size(36, 20);
		this.nDateTopPadding.TabIndex = 1;
		//
		// nDateLeftPadding
		//
		this.nDateLeftPadding.Location = new System.Drawing.Point(74, 52);
		this.nDateLeftPadding.Name = "nDateLeftPadding";
		this.nDateLeftPadding.Size = new System.Drawing.Size(36, 20);
		this.nDateLeftPadding.TabIndex = 0;
		//
		// lblBottomPadding
		//
		this.lblBottomPadding.Location = new System.Drawing.Point(105, 85);
		this.lblBottomPadding.Name = "lblBottomPadding";
		this.lblBottomPadding.Size = new System.Drawing.Size(60, 20);
		this.lblBottomPadding.TabIndex = 39;
		this.lblBottomPadding.Text = "Bottom";
		this.lblBottomPadding.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
		//
		// lblRightPadding
		//
		this.lblRightPadding.Location = new System.Drawing.Point(201, 50);
		this.lblRightPadding.Name = "lblRightPadding";
		this.lblRightPadding.Size = new System.Drawing.Size(60, 20);
		this.lblRightPadding.TabIndex = 38;
		this.lblRightPadding.Text = "Right";
		this.lblRightPadding.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
		//
		// lblLeftPadding
		//
		this.lblLeftPadding.Location = new System.Drawing.Point(8, 50);
		this.lblLeftPadding.Name = "lblLeftPadding";
		this.lblLeftPadding.Size = new System.Drawing.Size(60, 20);
		this.lblLeftPadding.TabIndex = 36;
		this.lblLeftPadding.Text = "Left";
		this.lblLeftPadding.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
		//
		// lblTopPadding
		//
		this.lblTopPadding.Location = new System.Drawing.Point(104, 13);
		this.lblTopPadding.Name = "lblTopPadding";
		this.lblTopPadding.Size = new System.Drawing.Size(60, 20);
		this.lblTopPadding.TabIndex = 37;
		this.lblTopPadding.Text = "Top";
		this.lblTopPadding.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
		//
		// lblRoundingRadius
		//
		this.lblRoundingRadius.Location = new System.Drawing.Point(6, 38);
		this.lblRoundingRadius.Name = "lblRoundingRadius";
		this.lblRoundingRadius.Size = new System.Drawing.Size(88, 20);
		this.lblRoundingRadius.TabIndex = 26;
		this.lblRoundingRadius.Text = "Rounding radius";
		//
		// label5
		//
		this.label5.Location = new System.Drawing.Point(6, 6);
		this.label5.Name = "label5";
		this.label5.Size = new System.Drawing.Size(88, 23);
		this.label5.TabIndex = 31;
		this.label5.Text = "Background";
		this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
		//
		// nDateRadius
		//
		this.nDateRadius.Location = new System.Drawing.Point(100, 36);
		this.nDateRadius.Name = "nDateRadius";
		this.nDateRadius.Size = new System.Drawing.Size(47, 20);
		this.nDateRadius.TabIndex = 1;
		//
		// cpBackgroundColor
		//
		this.cpBackgroundColor.BorderStyle = Bytescout.Watermarking.GUI.CustomBorderStyle.Flat;
		this.cpBackgroundColor.ForeColor = System.Drawing.Color.Black;
		this.cpBackgroundColor.Location = new System.Drawing.Point(100, 6);
		this.cpBackgroundColor.Name = "cpBackgroundColor";
		this.cpBackgroundColor.Size = new System.Drawing.Size(23, 23);
		this.cpBackgroundColor.TabIndex = 0;
		this.cpBackgroundColor.Text = "...";
		//
		// tabPage_Placement
		//
		this.tabPage_Placement.BackColor = System.Drawing.SystemColors.Control;
		this.tabPage_Placement.Controls.Add(this.gbxAbsolutePosition);
		this.tabPage_Placement.Controls.Add(this.gbxQuickPlacement);
		this.tabPage_Placement.Controls.Add(this.gbxMargins);
		this.tabPage_Placement.Location = new System.Drawing.Point(4, 22);
		this.tabPage_Placement.Name = "tabPage_Placement";
		this.tabPage_Placement.Padding = new System.Windows.Forms.Padding(3);
		this.tabPage_Placement.Size = new System.Drawing.Size(364, 314);
		this.tabPage_Placement.TabIndex = 2;
		this.tabPage_Placement.Text = "Placement";
		//
		// gbxAbsolutePosition
		//
		this.gbxAbsolutePosition.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
		this.gbxAbsolutePosition.Controls.Add(this.absolutePositionEditor);
		this.gbxAbsolutePosition.Controls.Add(this.txtAbsoluteY);
		this.gbxAbsolutePosition.Controls.Add(this.lblY);
		this.gbxAbsolutePosition.Controls.Add(this.txtAbsoluteX);
		this.gbxAbsolutePosition.Controls.Add(this.lblX);
		this.gbxAbsolutePosition.Controls.Add(this.lblPositionUnits);
		this.gbxAbsolutePosition.Controls.Add(this.cmbCoordinateUnits);
		this.gbxAbsolutePosition.Controls.Add(this.chkUseAbsolutePosition);
		this.gbxAbsolutePosition.Location = new System.Drawing.Point(6, 195);
		this.gbxAbsolutePosition.Name = "gbxAbsolutePosition";
		this.gbxAbsolutePosition.Size = new System.Drawing.Size(352, 113);
		this.gbxAbsolutePosition.TabIndex = 2;
		this.gbxAbsolutePosition.TabStop = false;
		//
		// absolutePositionEditor
		//
		this.absolutePositionEditor.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
		this.absolutePositionEditor.Location = new System.Drawing.Point(172, 19);
		this.absolutePositionEditor.MaximumSize = new System.Drawing.Size(101, 76);
		this.absolutePositionEditor.MinimumSize = new System.Drawing.Size(101, 76);
		this.absolutePositionEditor.Name = "absolutePositionEditor";
		this.absolutePositionEditor.Size = new System.Drawing.Size(101, 76);
		this.absolutePositionEditor.TabIndex = 16;
		this.absolutePositionEditor.Units = Bytescout.Watermarking.AbsoluteCoordinateUnits.Pixels;
		this.absolutePositionEditor.WatermarkPosition = ((System.Drawing.PointF)(resources.GetObject("absolutePositionEditor.WatermarkPosition")));
		//
		// txtAbsoluteY
		//
		this.txtAbsoluteY.Location = new System.Drawing.Point(70, 49);
		this.txtAbsoluteY.Name = "txtAbsoluteY";
		this.txtAbsoluteY.Size = new System.Drawing.Size(42, 20);
		this.txtAbsoluteY.TabIndex = 2;
		//
		// lblY
		//
		this.lblY.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
		this.lblY.Location = new System.Drawing.Point(6, 52);
		this.lblY.Name = "lblY";
		this.lblY.Size = new System.Drawing.Size(58, 13);
		this.lblY.TabIndex = 15;
		this.lblY.Text = "Y";
		//
		// txtAbsoluteX
		//
		this.txtAbsoluteX.Location = new System.Drawing.Point(70, 23);
		this.txtAbsoluteX.Name = "txtAbsoluteX";
		this.txtAbsoluteX.Size = new System.Drawing.Size(42, 20);
		this.txtAbsoluteX.TabIndex = 1;
		//
		// lblX
		//
		this.lblX.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
		this.lblX.Location = new System.Drawing.Point(6, 26);
		this.lblX.Name = "lblX";
		this.lblX.Size = new System.Drawing.Size(58, 13);
		this.lblX.TabIndex = 13;
		this.lblX.Text = "X";
		//
		// lblPositionUnits
		//
		this.lblPositionUnits.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
		this.lblPositionUnits.Location = new System.Drawing.Point(6, 77);
		this.lblPositionUnits.Name = "lblPositionUnits";
		this.lblPositionUnits.Size = new System.Drawing.Size(58, 13);
		this.lblPositionUnits.TabIndex = 12;
		this.lblPositionUnits.Text = "Coordinate units";
		//
		// cmbCoordinateUnits
		//
		this.cmbCoordinateUnits.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
		this.cmbCoordinateUnits.FormattingEnabled = true;
		this.cmbCoordinateUnits.Location = new System.Drawing.Point(70, 74);
		this.cmbCoordinateUnits.Name = "cmbCoordinateUnits";
		this.cmbCoordinateUnits.Size = new System.Drawing.Size(90, 21);
		this.cmbCoordinateUnits.TabIndex = 3;
		//
		// chkUseAbsolutePosition
		//
		this.chkUseAbsolutePosition.AutoSize = true;
		this.chkUseAbsolutePosition.BackColor = System.Drawing.SystemColors.Control;
		this.chkUseAbsolutePosition.Location = new System.Drawing.Point(6, 0);
		this.chkUseAbsolutePosition.Name = "chkUseAbsolutePosition";
		this.chkUseAbsolutePosition.Size = new System.Drawing.Size(114, 17);
		this.chkUseAbsolutePosition.TabIndex = 0;
		this.chkUseAbsolutePosition.Text = "Absolute position";
		this.chkUseAbsolutePosition.UseVisualStyleBackColor = false;
		//
		// gbxQuickPlacement
		//
		this.gbxQuickPlacement.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
		this.gbxQuickPlacement.Controls.Add(this.cmbPlacement);
		this.gbxQuickPlacement.Controls.Add(this.placementControl1);
		this.gbxQuickPlacement.Location = new System.Drawing.Point(6, 6);
		this.gbxQuickPlacement.Name = "gbxQuickPlacement";
		this.gbxQuickPlacement.Size = new System.Drawing.Size(352, 73);
		this.gbxQuickPlacement.TabIndex = 0;
		this.gbxQuickPlacement.TabStop = false;
		this.gbxQuickPlacement.Text = "Quick placement";
		//
		// cmbPlacement
		//
		this.cmbPlacement.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
		this.cmbPlacement.FormattingEnabled = true;
		this.cmbPlacement.Location = new System.Drawing.Point(70, 32);
		this.cmbPlacement.Name = "cmbPlacement";
		this.cmbPlacement.Size = new System.Drawing.Size(168, 21);
		this.cmbPlacement.TabIndex = 8;
		//
		// placementControl1
		//
		this.placementControl1.Location = new System.Drawing.Point(9, 19);
		this.placementControl1.Name = "placementControl1";
		this.placementControl1.Size = new System.Drawing.Size(45, 45);
		this.placementControl1.TabIndex = 7;
		//
		// gbxMargins
		//
		this.gbxMargins.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
		this.gbxMargins.Controls.Add(this.lblMarginUnits);
		this.gbxMargins.Controls.Add(this.cmbDateMarginUnits);
		this.gbxMargins.Controls.Add(this.nDateRightMargin);
		this.gbxMargins.Controls.Add(this.nDateBottomMargin);
		this.gbxMargins.Controls.Add(this.nDateTopMargin);
		this.gbxMargins.Controls.Add(this.nDateLeftMargin);
		this.gbxMargins.Controls.Add(this.lblBottomMargin);
		this.gbxMargins.Controls.Add(this.lblRightMargin);
		this.gbxMargins.Controls.Add(this.lblLeftMargin);
		this.gbxMargins.Controls.Add(this.lblTopMargin);
		this.gbxMargins.Location = new System.Drawing.Point(6, 85);
		this.gbxMargins.Name = "gbxMargins";
		this.gbxMargins.Size = new System.Drawing.Size(352, 104);
		this.gbxMargins.TabIndex = 1;
		this.gbxMargins.TabStop = false;
		this.gbxMargins.Text = "Margins";
		//
		// lblMarginUnits
		//
		this.lblMarginUnits.Location = new System.Drawing.Point(6, 22);
		this.lblMarginUnits.Name = "lblMarginUnits";
		this.lblMarginUnits.Size = new System.Drawing.Size(58, 13);
		this.lblMarginUnits.TabIndex = 53;
		this.lblMarginUnits.Text = "Margin units";
		this.lblMarginUnits.TextAlign = System.Drawing.ContentAlignment.TopRight;
		//
		// cmbDateMarginUnits
		//
		this.cmbDateMarginUnits.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
		this.cmbDateMarginUnits.FormattingEnabled = true;
		this.cmbDateMarginUnits.Location = new System.Drawing.Point(70, 19);
		this.cmbDateMarginUnits.Name = "cmbDateMarginUnits";
		this.cmbDateMarginUnits.Size = new System.Drawing.Size(168, 21);
		this.cmbDateMarginUnits.TabIndex = 0;
		//
		// nDateRightMargin
		//
		this.nDateRightMargin.Location = new System.Drawing.Point(70, 72);
		this.nDateRightMargin.Maximum = new decimal(new int[] { 10000, 0, 0, 0 });
		this.nDateRightMargin.Minimum = new decimal(new int[] { 10000, 0, 0, -2147483648 });
		this.nDateRightMargin.Name = "nDateRightMargin";
		this.nDateRightMargin.Size = new System.Drawing.Size(53, 20);
		this.nDateRightMargin.TabIndex = 3;
		//
		// nDateBottomMargin
		//
		this.nDateBottomMargin.Location = new System.Drawing.Point(185, 72);
		this.nDateBottomMargin.Maximum = new decimal(new int[] { 10000, 0, 0, 0 });
		this.nDateBottomMargin.Minimum = new decimal(new int[] { 10000, 0, 0, -2147483648 });
		this.nDateBottomMargin.Name = "nDateBottomMargin";
		this.nDateBottomMargin.Size = new System.Drawing.Size(53, 20);
		this.nDateBottomMargin.TabIndex = 4;
		//
		// nDateTopMargin
		//
		this.nDateTopMargin.Location = new System.Drawing.Point(185, 46);
		this.nDateTopMargin.Maximum = new decimal(new int[] { 10000, 0, 0, 0 });
		this.nDateTopMargin.Minimum = new decimal(new int[] { 10000, 0, 0, -2147483648 });
		this.nDateTopMargin.Name = "nDateTopMargin";
		this.nDateTopMargin.Size = new System.Drawing.Size(53, 20);
		this.nDateTopMargin.TabIndex = 2;
		//
		// nDateLeftMargin
		//
		this.nDateLeftMargin.Location = new System.Drawing.Point(70, 46);
		this.nDateLeftMargin.Maximum = new decimal(new int[] { 10000, 0, 0, 0 });
		this.nDateLeftMargin.Minimum = new decimal(new int[] { 10000, 0, 0, -2147483648 });
		this.nDateLeftMargin.Name = "nDateLeftMargin";
		this.nDateLeftMargin.Size = new System.Drawing.Size(53, 20);
		this.nDateLeftMargin.TabIndex = 1;
		//
		// lblBottomMargin
		//
		this.lblBottomMargin.Location = new System.Drawing.Point(129, 74);
		this.lblBottomMargin.Name = "lblBottomMargin";
		this.lblBottomMargin.Size = new System.Drawing.Size(50, 13);
		this.lblBottomMargin.TabIndex = 47;
		this.lblBottomMargin.Text = "Bottom";
		this.lblBottomMargin.TextAlign = System.Drawing.ContentAlignment.TopRight;
		//
		// lblRightMargin
		//
		this.lblRightMargin.Location = new System.Drawing.Point(6, 74);
		this.lblRightMargin.Name = "lblRightMargin";
		this.lblRightMargin.Size = new System.Drawing.Size(58, 13);
		this.lblRightMargin.TabIndex = 46;
		this.lblRightMargin.Text = "Right";
		this.lblRightMargin.TextAlign = System.Drawing.ContentAlignment.TopRight;
		//
		// lblLeftMargin
		//
		this.lblLeftMargin.Location = new System.Drawing.Point(6, 48);
		this.lblLeftMargin.Name = "lblLeftMargin";
		this.lblLeftMargin.Size = new System.Drawing.Size(58, 13);
		this.lblLeftMargin.TabIndex = 44;
		this.lblLeftMargin.Text = "Left";
		this.lblLeftMargin.TextAlign = System.Drawing.ContentAlignment.TopRight;
		//
		// lblTopMargin
		//
		this.lblTopMargin.Location = new System.Drawing.Point(129, 48);
		this.lblTopMargin.Name = "lblTopMargin";
		this.lblTopMargin.Size = new System.Drawing.Size(50, 13);
		this.lblTopMargin.TabIndex = 45;
		this.lblTopMargin.Text = "Top";
		this.lblTopMargin.TextAlign = System.Drawing.ContentAlignment.TopRight;
		//
		// pnlButtons
		//
		this.pnlButtons.Controls.Add(this.btnHelp);
		this.pnlButtons.Controls.Add(this.btnClose);
		this.pnlButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
		this.pnlButtons.Location = new System.Drawing.Point(6, 346);
		this.pnlButtons.Name = "pnlButtons";
		this.pnlButtons.Size = new System.Drawing.Size(372, 35);
		this.pnlButtons.TabIndex = 1;
		//
		// btnHelp
		//
		this.btnHelp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
		this.btnHelp.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
		this.btnHelp.Image = global::Bytescout.Watermarking.GUI.Properties.Resources.dcf;
		this.btnHelp.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
		this.btnHelp.Location = new System.Drawing.Point(3, 9);
		this.btnHelp.Name = "btnHelp";
		this.btnHelp.Size = new System.Drawing.Size(190, 23);
		this.btnHelp.TabIndex = 0;
		this.btnHelp.Text = "How to improve image quality";
		this.btnHelp.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
		this.btnHelp.UseVisualStyleBackColor = true;
		this.btnHelp.Click += new System.EventHandler(this.btnHelp_Click);
		//
		// btnClose
		//
		this.btnClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
		this.btnClose.DialogResult = System.Windows.Forms.DialogResult.OK;
		this.btnClose.Location = new System.Drawing.Point(297, 9);
		this.btnClose.Name = "btnClose";
		this.btnClose.Size = new System.Drawing.Size(75, 23);
		this.btnClose.TabIndex = 1;
		this.btnClose.Text = "Close";
		this.btnClose.UseVisualStyleBackColor = true;
        //
        // DateAndTimeSettingsForm
        //
        this.AcceptButton = this.btnClose;
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		this.CancelButton = this.btnClose;
		this.ClientSize = new System.Drawing.Size(384, 387);
		this.Controls.Add(this.tabControl1);
		this.Controls.Add(this.pnlButtons);
		this.MaximizeBox = false;
		this.MinimizeBox = false;
		this.Name = "DateAndTimeSettingsForm";
		this.Padding = new System.Windows.Forms.Padding(6);
		this.ShowIcon = false;
		this.ShowInTaskbar = false;
		this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
		this.Text = "Date and time watermark";
		this.tabControl1.ResumeLayout(false);
		this.tabPage_Text.ResumeLayout(false);
		this.tabPage_Background.ResumeLayout(false);
		this.gbxTransparency.ResumeLayout(false);
		((System.ComponentModel.ISupportInitialize)(this.nTransparency)).EndInit();
		((System.ComponentModel.ISupportInitialize)(this.nDateTransparency)).EndInit();
		this.gbxPadding.ResumeLayout(false);
		((System.ComponentModel.ISupportInitialize)(this.nDateRightPadding)).EndInit();
		((System.ComponentModel.ISupportInitialize)(this.nDateBottomPadding)).EndInit();
		((System.ComponentModel.ISupportInitialize)(this.nDateTopPadding)).EndInit();
		((System.ComponentModel.ISupportInitialize)(this.nDateLeftPadding)).EndInit();
		((System.ComponentModel.ISupportInitialize)(this.nDateRadius)).EndInit();
		this.tabPage_Placement.ResumeLayout(false);
		this.gbxAbsolutePosition.ResumeLayout(false);
		this.gbxAbsolutePosition.PerformLayout();
		this.gbxQuickPlacement.ResumeLayout(false);
		this.gbxMargins.ResumeLayout(false);
		((System.ComponentModel.ISupportInitialize)(this.nDateRightMargin)).EndInit();
		((System.ComponentModel.ISupportInitialize)(this.nDateBottomMargin)).EndInit();
		((System.ComponentModel.ISupportInitialize)(this.nDateTopMargin)).EndInit();
		((System.ComponentModel.ISupportInitialize)(this.nDateLeftMargin)).EndInit();
		this.pnlButtons.ResumeLayout(false);
		this.ResumeLayout(false);
	}
}
