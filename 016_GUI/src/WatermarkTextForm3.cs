/*
 * Edits a SimpleText watermark in place while the dialog is open. The constructor copies every
 * setting into the controls and only then attaches the change handlers. Each handler writes the
 * new value into the SimpleText and then copies it into the shared Config, so there is no separate
 * commit step. The Done button is both the Accept and the Cancel button and returns OK, so closing
 * it by Done or Esc keeps whatever was already written. Paired controls stay in step through
 * equality guards or by briefly detaching handlers: the opacity box and slider, the placement
 * picker and combo, and the X/Y boxes and the margins editor. The absolute-position checkbox
 * switches between the preset/margins groups and the coordinate controls.
 */
#region Usings

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Bytescout.Watermarking;
using Bytescout.Watermarking.GUI;
using Bytescout.Watermarking.GUI.Properties;
using Bytescout.Watermarking.Presets;
using Configuration = Bytescout.Watermarking.GUI.Config;

#endregion

internal partial class WatermarkTextForm3 : Form
{
	/// <summary>
	/// The settings object that every handler writes into directly; the caller sees changes
	/// immediately, not only when the dialog closes.
	/// </summary>
	readonly SimpleText _source;
	/// <summary>
	/// Receives a copy of each value right after it is written to _source, so both hold the same
	/// values.
	/// </summary>
	readonly Configuration _config;

	public WatermarkTextForm3(SimpleText settings, Configuration config)
	{
		_source = settings;
		_config = config;

		// Designer controls must exist before the translator and the item lists below can touch
		// them.
		InitializeComponent();

		Startup.Translator.LocalizeForm(this);

		// Combo items are selected by casting enum values to indexes, so the order of the Add
		// calls must match the enum's numeric order (Left=0, Center=1, Right=2 here).
		txtAlignment.Items.Add(Startup.Translator.GetString("txtAlignment.Left", "txtAlignment.Left"));
		txtAlignment.Items.Add(Startup.Translator.GetString("txtAlignment.Center", "txtAlignment.Center"));
		txtAlignment.Items.Add(Startup.Translator.GetString("txtAlignment.Right", "txtAlignment.Right"));

		// Nine items in row-major order, so SelectedIndex and (int)WatermarkPlacement refer to the
		// same position.
		cmbWatermarkLocation.Items.Add(Startup.Translator.GetString("cmbWatermarkLocation.TopLeft", "cmbWatermarkLocation.TopLeft"));
		cmbWatermarkLocation.Items.Add(Startup.Translator.GetString("cmbWatermarkLocation.TopCenter", "cmbWatermarkLocation.TopCenter"));
		cmbWatermarkLocation.Items.Add(Startup.Translator.GetString("cmbWatermarkLocation.TopRight", "cmbWatermarkLocation.TopRight"));
		cmbWatermarkLocation.Items.Add(Startup.Translator.GetString("cmbWatermarkLocation.MiddleLeft", "cmbWatermarkLocation.MiddleLeft"));
		cmbWatermarkLocation.Items.Add(Startup.Translator.GetString("cmbWatermarkLocation.MiddleCenter", "cmbWatermarkLocation.MiddleCenter"));
		cmbWatermarkLocation.Items.Add(Startup.Translator.GetString("cmbWatermarkLocation.MiddleRight", "cmbWatermarkLocation.MiddleRight"));
		cmbWatermarkLocation.Items.Add(Startup.Translator.GetString("cmbWatermarkLocation.BottomLeft", "cmbWatermarkLocation.BottomLeft"));
		cmbWatermarkLocation.Items.Add(Startup.Translator.GetString("cmbWatermarkLocation.BottomCenter", "cmbWatermarkLocation.BottomCenter"));
		cmbWatermarkLocation.Items.Add(Startup.Translator.GetString("cmbWatermarkLocation.BottomRight", "cmbWatermarkLocation.BottomRight"));

		cmbMarginsUnits.Items.Add(Startup.Translator.GetString("cmbMarginsUnits.Pixels", "cmbMarginsUnits.Pixels"));
		cmbMarginsUnits.Items.Add(Startup.Translator.GetString("cmbMarginsUnits.Points", "cmbMarginsUnits.Points"));

		cmbAbsoluteCoordinateUnits.Items.Add(Startup.Translator.GetString("cmbMarginsUnits.Pixels", "cmbMarginsUnits.Pixels"));
		cmbAbsoluteCoordinateUnits.Items.Add(Startup.Translator.GetString("cmbMarginsUnits.Points", "cmbMarginsUnits.Points"));

		// Controls are filled before any handler is attached, so these assignments do not write
		// anything back to _source or _config.
		txtWatermarkText.Text = settings.Text;
		emulatedControl1.Font = settings.Font;
		cmbTextColor.ForeColor = settings.TextColor;
		chkSmoothing.Checked = settings.AntialiasedText;
		txtAlignment.SelectedIndex = (int)settings.Alignment;
		// Both transparency controls range 0..100: the slider's Maximum is set in the designer and
		// NumericUpDown's default Maximum is 100, so an out-of-range setting would throw here.
		numTransparency.Value = settings.Transparency;
		trkTransparency.Value = settings.Transparency;
		placementControl1.Placement = settings.Placement;
		cmbWatermarkLocation.SelectedIndex = (int)settings.Placement;
		cmbMarginsUnits.SelectedIndex = (int)settings.Margins.Units;
		numWLeft.Value = settings.Margins.Left;
		numWTop.Value = settings.Margins.Top;
		numWRight.Value = settings.Margins.Right;
		numWBottom.Value = settings.Margins.Bottom;
		groupBox1.Enabled = !settings.UseAbsolutePositioning;
		groupBox2.Enabled = !settings.UseAbsolutePositioning;
		cmbUseAbsolutePosition.Checked = settings.UseAbsolutePositioning;
		cmbAbsoluteCoordinateUnits.SelectedIndex = (int)settings.AbsoluteCoordinateUnits;
		cmbAbsoluteCoordinateUnits.Enabled = settings.UseAbsolutePositioning;
		// The cast truncates for the initial display only: AbsoluteX 12.7 shows "12", and _source
		// keeps 12.7 until the user edits, because txtX's handler is not attached yet.
		txtX.Text = ((int)settings.AbsoluteX).ToString();
		txtX.Enabled = settings.UseAbsolutePositioning;
		txtY.Text = ((int)settings.AbsoluteY).ToString();
		txtY.Enabled = settings.UseAbsolutePositioning;
		txtXLabel.Enabled = settings.UseAbsolutePositioning;
		txtYLabel.Enabled = settings.UseAbsolutePositioning;
		labelLocationMargins.Enabled = settings.UseAbsolutePositioning;
		marginsEditor1.Units = settings.AbsoluteCoordinateUnits;
		marginsEditor1.WatermarkPosition = new PointF(settings.AbsoluteX, settings.AbsoluteY);
		marginsEditor1.Enabled = settings.UseAbsolutePositioning;

		// Subscriptions come last so that the initial values above do not trigger writes.
		txtWatermarkText.TextChanged += txtWatermarkText_TextChanged;

		emulatedControl1.FontChanged += Font_Changed;

		cmbTextColor.ForeColorChanged += TextColor_Changed;
		chkSmoothing.CheckedChanged += chkAntialiasingChanged_CheckedChanged;
		txtAlignment.SelectedIndexChanged += Alignment_SelectedIndexChanged;
		numTransparency.ValueChanged += numTransparency_ValueChanged;
		trkTransparency.ValueChanged += trkTransparency_ValueChanged;
		placementControl1.PlacementChanged += placementControl1_PlacementChanged;
		cmbWatermarkLocation.SelectedIndexChanged += cmbWatermarkLocation_SelectedIndexChanged;
		cmbMarginsUnits.SelectedIndexChanged += cmbMarginsUnits_SelectedIndexChanged;
		numWLeft.ValueChanged += numWLeft_ValueChanged;
		numWTop.ValueChanged += numWTop_ValueChanged;
		numWRight.ValueChanged += numWRight_ValueChanged;
		numWBottom.ValueChanged += numWBottom_ValueChanged;
		cmbUseAbsolutePosition.CheckedChanged += cmbUseAbsolutePosition_CheckedChanged;
		cmbAbsoluteCoordinateUnits.SelectedIndexChanged += cmbAbsoluteCoordinateUnits_SelectedIndexChanged;
		txtX.TextChanged += txtX_TextChanged;
		txtY.TextChanged += txtY_TextChanged;
		marginsEditor1.PositionChanged += marginsEditor1_PositionChanged;
	}

	void txtWatermarkText_TextChanged(object sender, EventArgs e)
	{
		_source.Text = txtWatermarkText.Text;
		this._config.WatermarkText = _source.Text;
	}

	void Font_Changed(object sender, EventArgs e)
	{
		_source.Font = emulatedControl1.Font;
		this._config.Font = _source.Font;
	}

	void TextColor_Changed(object sender, EventArgs e)
	{
		_source.TextColor = cmbTextColor.ForeColor;
		this._config.TextColor = _source.TextColor;
	}

	void chkAntialiasingChanged_CheckedChanged(object sender, EventArgs e)
	{
		_source.AntialiasedText = chkSmoothing.Checked;
		this._config.Antialiasing = _source.AntialiasedText;
	}

	void Alignment_SelectedIndexChanged(object sender, EventArgs e)
	{
		// Relies on the alignment items being in enum order; for example, index 2 becomes
		// TextAlignment value 2.
		_source.Alignment = (TextAlignment)txtAlignment.SelectedIndex;
		this._config.TextAlignment = _source.Alignment;
	}

	void numTransparency_ValueChanged(object sender, EventArgs e)
	{
		// The guard ends the echo between the two controls. For example, when the slider moves to
		// 40 while Transparency is 30, the slider handler stores 40 and sets this box to 40. This
		// handler then sees 40 == 40 and does nothing.
		if (_source.Transparency != (int)numTransparency.Value)
		{
			_source.Transparency = (int)numTransparency.Value;
			trkTransparency.Value = _source.Transparency;
			this._config.Transparency = _source.Transparency;
		}
	}

	void trkTransparency_ValueChanged(object sender, EventArgs e)
	{
		// Mirror of the box handler; setting numTransparency.Value re-enters the box handler,
		// which stops at its own guard.
		if (_source.Transparency != trkTransparency.Value)
		{
			_source.Transparency = trkTransparency.Value;
			numTransparency.Value = _source.Transparency;
			this._config.Transparency = _source.Transparency;
		}
	}

	void placementControl1_PlacementChanged(object sender, EventArgs e)
	{
		// Same guard pattern as transparency: the picker updates the combo, and the combo handler
		// sees an equal placement and stops.
		if (_source.Placement != placementControl1.Placement)
		{
			_source.Placement = placementControl1.Placement;
			cmbWatermarkLocation.SelectedIndex = (int)_source.Placement;
			_config.Placement = _source.Placement;
		}
	}

	void cmbWatermarkLocation_SelectedIndexChanged(object sender, EventArgs e)
	{
		if (_source.Placement != (WatermarkPlacement)cmbWatermarkLocation.SelectedIndex)
		{
			_source.Placement = (WatermarkPlacement)cmbWatermarkLocation.SelectedIndex;
			placementControl1.Placement = _source.Placement;
			_config.Placement = _source.Placement;
		}
	}

	void cmbMarginsUnits_SelectedIndexChanged(object sender, EventArgs e)
	{
		if (_source.Margins.Units != (WatermarkMarginUnits)cmbMarginsUnits.SelectedIndex)
		{
			_source.Margins.Units = (WatermarkMarginUnits)cmbMarginsUnits.SelectedIndex;
			_config.MarginUnits = _source.Margins.Units;
		}
	}

	void numWLeft_ValueChanged(object sender, EventArgs e)
	{
		// NumericUpDown keeps values within -10000..10000, as set in the designer, and has no
		// decimal places, so the int cast loses nothing.
		_source.Margins.Left = (int)numWLeft.Value;
		_config.LeftMargin = _source.Margins.Left;
	}

	void numWTop_ValueChanged(object sender, EventArgs e)
	{
		_source.Margins.Top = (int)numWTop.Value;
		_config.TopMargin = _source.Margins.Top;
	}

	void numWRight_ValueChanged(object sender, EventArgs e)
	{
		_source.Margins.Right = (int)numWRight.Value;
		_config.RightMargin = _source.Margins.Right;
	}

	void numWBottom_ValueChanged(object sender, EventArgs e)
	{
		_source.Margins.Bottom = (int)numWBottom.Value;
		_config.BottomMargin = _source.Margins.Bottom;
	}
	void cmbUseAbsolutePosition_CheckedChanged(object sender, EventArgs e)
	{
		// Keeps the two modes mutually exclusive in the UI: preset and margins groups are on only
		// when absolute positioning is off. This control list must match the one in the
		// constructor.
		_source.UseAbsolutePositioning = cmbUseAbsolutePosition.Checked;
		_config.UseAbsolutePositioning = _source.UseAbsolutePositioning;

		groupBox1.Enabled = !_source.UseAbsolutePositioning;
		groupBox2.Enabled = !_source.UseAbsolutePositioning;
		cmbAbsoluteCoordinateUnits.Enabled = _source.UseAbsolutePositioning;
		txtX.Enabled = _source.UseAbsolutePositioning;
		txtY.Enabled = _source.UseAbsolutePositioning;
		txtXLabel.Enabled = _source.UseAbsolutePositioning;
		txtYLabel.Enabled = _source.UseAbsolutePositioning;
		labelLocationMargins.Enabled = _source.UseAbsolutePositioning;
		marginsEditor1.Enabled = _source.UseAbsolutePositioning;
	}

	void cmbAbsoluteCoordinateUnits_SelectedIndexChanged(object sender, EventArgs e)
	{
		// The editor's Units are changed first so that the position read back from it below is in
		// the new units.
		_source.AbsoluteCoordinateUnits = (AbsoluteCoordinateUnits)cmbAbsoluteCoordinateUnits.SelectedIndex;
		_config.AbsoluteCoordinateUnits = _source.AbsoluteCoordinateUnits;
		marginsEditor1.Units = _source.AbsoluteCoordinateUnits;

		// Detached so that writing the formatted text does not re-parse it and push a rounded
		// value back into the editor while both coordinates are being refreshed.
		txtX.TextChanged -= txtX_TextChanged;
		txtY.TextChanged -= txtY_TextChanged;

		_source.AbsoluteX = marginsEditor1.WatermarkPosition.X;
		_config.AbsoluteX = _source.AbsoluteX;
		txtX.Text = _source.AbsoluteX.ToString("0.000");

		_source.AbsoluteY = marginsEditor1.WatermarkPosition.Y;
		_config.AbsoluteY = _source.AbsoluteY;
		txtY.Text = _source.AbsoluteY.ToString("0.000");

		txtX.TextChanged += txtX_TextChanged;
		txtY.TextChanged += txtY_TextChanged;
	}

	void txtX_TextChanged(object sender, EventArgs e)
	{
		float x;

		// On a parse failure TryParse sets x to 0, so an empty or non-numeric box moves the
		// watermark to X=0. Parsing uses the current culture, the same one ToString("0.000")
		// formats with.
		float.TryParse(txtX.Text, out x);
		_source.AbsoluteX = x;
		_config.AbsoluteX = _source.AbsoluteX;

		// Sends both coordinates to the editor, using the stored Y unchanged.
		marginsEditor1.WatermarkPosition = new PointF(_source.AbsoluteX, _source.AbsoluteY);

	}

	void txtY_TextChanged(object sender, EventArgs e)
	{
		float y;

		float.TryParse(txtY.Text, out y);
		_source.AbsoluteY = y;
		_config.AbsoluteY = _source.AbsoluteY;

		marginsEditor1.WatermarkPosition = new PointF(_source.AbsoluteX, _source.AbsoluteY);
	}

	void marginsEditor1_PositionChanged(object sender, EventArgs e)
	{
		// Without detaching, setting txtX.Text would run txtX_TextChanged, which writes a position
		// made of the new X and the old Y into the editor before the editor's Y is read below.
		txtX.TextChanged -= txtX_TextChanged;
		txtY.TextChanged -= txtY_TextChanged;

		_source.AbsoluteX = marginsEditor1.WatermarkPosition.X;
		_config.AbsoluteX = _source.AbsoluteX;
		// Formatted to three decimals, so 5.25 shows as "5.250" (decimal separator per current
		// culture).
		txtX.Text = _source.AbsoluteX.ToString("0.000");

		_source.AbsoluteY = marginsEditor1.WatermarkPosition.Y;
		_config.AbsoluteY = _source.AbsoluteY;
		txtY.Text = _source.AbsoluteY.ToString("0.000");

		txtX.TextChanged += txtX_TextChanged;
		txtY.TextChanged += txtY_TextChanged;
	}


    private void btnEditText_Click(object sender, EventArgs e)
    {
        // The editor starts from the text currently in the box, not from _source.Text.
        using (var form = new TextEditor(_source)
        {
            EditedText = txtWatermarkText.Text
        })
        {
            // Only OK copies the result back, and assigning Text fires
            // txtWatermarkText_TextChanged, which stores it in _source and _config.
            if (form.ShowDialog() == DialogResult.OK)
                txtWatermarkText.Text = form.EditedText;
        }
    }


    private void mnuMacros_Click(object sender, EventArgs e)
    {
        string text = null;

        // The inserted text is chosen by the item's Tag: a Macro gives its QuotedName, a string
        // pair gives its Value, and no Tag uses the item's own Text. Any other Tag type or an
        // empty result inserts nothing.
        var item = sender as ToolStripMenuItem;
        if (item != null)
        {
            if (item.Tag != null)
            {
                if (item.Tag is Macro)
                    text = ((Macro)item.Tag).QuotedName;
                else
                    if (item.Tag is KeyValuePair<string, String>)
                    text = ((KeyValuePair<string, String>)item.Tag).Value;
            }
            else
                text = item.Text;

            if (!string.IsNullOrEmpty(text))
            {
                // Assigning SelectedText replaces the current selection with the text and leaves
                // the caret after it. The selection is saved and restored around Focus so it ends
                // up where the insertion left it.
                txtWatermarkText.SelectedText = text;
                int pos = txtWatermarkText.SelectionStart;
                int len = txtWatermarkText.SelectionLength;
                txtWatermarkText.Focus();
                txtWatermarkText.SelectionStart = pos;
                txtWatermarkText.SelectionLength = len;
            }
        }
    }

    /// <summary>
    /// Passes this form as the sender to the shared handler.
    /// </summary>
    private void mnuHelp_Click(object sender, EventArgs e)
    {
        // This does nothing when no PreviewHandler is set.
        if (Startup.PreviewHandler != null)
            Startup.PreviewHandler(this, EventArgs.Empty);
    }

    /// <summary>
    /// Wired in the designer to a double-click on the watermark text box, so a double-click opens
    /// the same editor as the Edit text button.
    /// </summary>
    private void InternalHelpRequest(object sender, EventArgs e)
    {
        btnEditText_Click(this, EventArgs.Empty);
    }

    public void ShowPositionTab()
    {
        // Index 1 is the Position page, the second page added to tabControl1.
        tabControl1.SelectedIndex = 1;
    }
}
