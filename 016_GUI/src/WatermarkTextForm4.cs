/*
 * A Windows Forms dialog that edits a TextAnnotation in place and copies each change into a Config
 * as it happens. The constructor fills the controls from the annotation first and only then
 * subscribes the change handlers, so loading writes nothing back. Each handler follows the same
 * path: control value into the annotation, then the annotation's value into the config. Three
 * pairs of controls show one value twice: the transparency spinner and slider, the placement
 * picker and combo, and the X/Y text boxes and the margins editor. Each pair is kept in step
 * either by an equality guard or by detaching handlers during the write.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

using Bytescout.Watermarking;
using Bytescout.Watermarking.GUI;
using Bytescout.Watermarking.Presets;

/// <summary>
/// The form keeps no copy of the original values. Edits go straight into the caller's annotation
/// and config. AcceptButton and CancelButton are the same OK button, so Enter and Escape both close
/// with DialogResult.OK.
/// </summary>
internal class WatermarkTextForm4: Form
{
	#region Fields
	/// <summary>
	/// This is the caller's annotation object, changed live by every handler below.
	/// </summary>
	private readonly TextAnnotation _watermark;
	/// <summary>
	/// The config receives each value after the annotation does, always read back from the
	/// annotation rather than from the control.
	/// </summary>
	private readonly Config _config;
	private IContainer components;
	private TextBox _textBox;
	private CheckBox checkBoxAntialiasing;
	private Label label1;
	private FontControl fontControl;
	private Label labelFontColor;
	private ColorControl foreColorControl;
	private TabControl tab_Control;
	private TabPage tabPageFont;
	private TabPage tabPagePolygon;
	private TabPage tabPagePosition;
	private ColorControl colorControl_Background;
	private Label label11;
	private Label label10;
	private NumericUpDown num_Radius;
	private GroupBox groupBox2;
	private Label label18;
	private Label label17;
	private Label label16;
	private Label label15;
	private GroupBox groupBoxBackground;
	private NumericUpDown numericUpDownBackgroundTransparency;
	private Panel panelBottom;
	private Button btnCreateTemplate;
	private Button buttonOK;
	private NumericUpDown num_Right;
	private NumericUpDown num_Bottom;
	private NumericUpDown num_Top;
	private NumericUpDown num_Left;
	private Label label32;
	private Label label30;
	private TrackBar trackBarBackgroundTransparency;
	private Button btnMacroEditor;
	private Label label_Alignment;
	private ComboBox combo_Alignment;
	private GroupBox groupBox1;
	/// <summary>
	/// Shows and edits the absolute position. Its WatermarkPosition is kept in step with
	/// _absoluteXTextBox and _absoluteYTextBox.
	/// </summary>
	private MarginsEditor _newTabsTextAnnotationControl;
	private TextBox _absoluteYTextBox;
	private Label labelVPX;
	private TextBox _absoluteXTextBox;
	private Label labelHPX;
	private Label label6;
	private ComboBox _absoluteUnits;
	private CheckBox _useAbsolutePositioning;
	private GroupBox _posGroupBox;
	private ComboBox _placementComboBox;
	/// <summary>
	/// A graphical placement picker mirrored by _placementComboBox; the two share one
	/// WatermarkPlacement value.
	/// </summary>
	private PlacementControl _newTabsTextAnnotationControl1;
	private GroupBox _padGroupBox;
	private Label label2;
	private ComboBox _marginUnits;
	private NumericUpDown num_Left1;
	private NumericUpDown num_Right1;
	private NumericUpDown num_Bottom1;
	private NumericUpDown num_Top1;
	private Label label12;
	private Label label14;
	private Label label13;
	private Label label19;
	#endregion

	#region Methods

	/// <summary>
	/// Both references are stored before InitializeComponent runs. The combo items must be added
	/// before the SelectedIndex assignments below, because ComboBox throws
	/// ArgumentOutOfRangeException for an index at or beyond its item count.
	/// </summary>
	public WatermarkTextForm4(TextAnnotation watermark, Config config)
	{
		_watermark = watermark;
		_config = config;

		InitializeComponent();

		// This runs after InitializeComponent because the controls must exist before their
		// captions can be translated.
		Startup.Translator.LocalizeForm(this);

		// Item order must match the TextAlignment numeric values, since the index is cast to and
		// from the enum. For example, index 1 maps to Centered.
		combo_Alignment.Items.Add(Startup.Translator.GetString("Left", "Left"));
		combo_Alignment.Items.Add(Startup.Translator.GetString("Centered", "Centered"));
		combo_Alignment.Items.Add(Startup.Translator.GetString("Right", "Right"));
		// Nine items in enum order, so (int)WatermarkPlacement is the list index.
		_placementComboBox.Items.Add(Startup.Translator.GetString("Top Left", "Top Left"));
		_placementComboBox.Items.Add(Startup.Translator.GetString("Top Center", "Top Center"));
		_placementComboBox.Items.Add(Startup.Translator.GetString("Top Right", "Top Right"));
		_placementComboBox.Items.Add(Startup.Translator.GetString("Middle Left", "Middle Left"));
		_placementComboBox.Items.Add(Startup.Translator.GetString("Middle Center", "Middle Center"));
		_placementComboBox.Items.Add(Startup.Translator.GetString("Middle Right", "Middle Right"));
		_placementComboBox.Items.Add(Startup.Translator.GetString("Bottom Left", "Bottom Left"));
		_placementComboBox.Items.Add(Startup.Translator.GetString("Bottom Center", "Bottom Center"));
		_placementComboBox.Items.Add(Startup.Translator.GetString("Bottom Right", "Bottom Right"));
		// Both unit combos use the same order, and their indices are cast to WatermarkMarginUnits
		// and AbsoluteCoordinateUnits.
		_marginUnits.Items.Add(Startup.Translator.GetString("Inches", "Inches"));
		_marginUnits.Items.Add(Startup.Translator.GetString("Centimeters", "Centimeters"));
		_absoluteUnits.Items.Add(Startup.Translator.GetString("Inches", "Inches"));
		_absoluteUnits.Items.Add(Startup.Translator.GetString("Centimeters", "Centimeters"));

		this._textBox.Text = watermark.Text;
		fontControl.Font = watermark.Font;
		foreColorControl.ForeColor = watermark.TextColor;
		checkBoxAntialiasing.Checked = watermark.AntialiasedText;
		combo_Alignment.SelectedIndex = (int)watermark.Alignment;
		colorControl_Background.ForeColor = watermark.BackgroundColor;
		// NumericUpDown.Value throws outside Minimum..Maximum. The radius, padding and
		// transparency spinners keep the default 0 to 100 range, while the margin spinners allow
		// -10000 to 10000.
		num_Radius.Value = (decimal)watermark.Radius;
		numericUpDownBackgroundTransparency.Value = (decimal)watermark.BackgroundTransparency;
		trackBarBackgroundTransparency.Value = watermark.BackgroundTransparency;
		num_Left.Value = (decimal)watermark.Padding.Left;
		num_Top.Value = (decimal)watermark.Padding.Top;
		num_Right.Value = (decimal)watermark.Padding.Right;
		num_Bottom.Value = (decimal)watermark.Padding.Bottom;
		_newTabsTextAnnotationControl1.Placement = watermark.Placement;
		_placementComboBox.SelectedIndex = (int)watermark.Placement;
		_marginUnits.SelectedIndex = (int)watermark.Margins.Units;
		num_Left1.Value = (decimal)watermark.Margins.Left;
		num_Top1.Value = (decimal)watermark.Margins.Top;
		num_Right1.Value = (decimal)watermark.Margins.Right;
		num_Bottom1.Value = (decimal)watermark.Margins.Bottom;
		// The placement and margin groups are disabled while absolute positioning is on, and the
		// absolute fields are enabled. _useAbsolutePositioning_CheckedChanged applies the same
		// split later.
		_posGroupBox.Enabled = !watermark.UseAbsolutePositioning;
		_padGroupBox.Enabled = !watermark.UseAbsolutePositioning;
		_useAbsolutePositioning.Checked = watermark.UseAbsolutePositioning;
		_absoluteUnits.SelectedIndex = (int)watermark.AbsoluteCoordinateUnits;
		_absoluteUnits.Enabled = watermark.UseAbsolutePositioning;
		// The initial text is truncated to an int, so 1.75 shows as "1". Because TextChanged is
		// not yet subscribed, this does not overwrite the annotation's value. Later writes use the
		// full invariant-culture value.
		_absoluteXTextBox.Text = ((int)watermark.AbsoluteX).ToString();
		_absoluteXTextBox.Enabled = watermark.UseAbsolutePositioning;
		_absoluteYTextBox.Text = ((int)watermark.AbsoluteY).ToString();
		_absoluteYTextBox.Enabled = watermark.UseAbsolutePositioning;
		labelHPX.Enabled = watermark.UseAbsolutePositioning;
		labelVPX.Enabled = watermark.UseAbsolutePositioning;
		label6.Enabled = watermark.UseAbsolutePositioning;
		_newTabsTextAnnotationControl.Units = watermark.AbsoluteCoordinateUnits;
		// The editor receives the untruncated float coordinates.
		_newTabsTextAnnotationControl.WatermarkPosition = new PointF(watermark.AbsoluteX, watermark.AbsoluteY);
		_newTabsTextAnnotationControl.Enabled = watermark.UseAbsolutePositioning;


		// Subscribing only here keeps the loading assignments above from firing handlers that
		// would write back into the config.
		_textBox.TextChanged += _textBox_TextChanged;
		fontControl.FontChanged += fontControl_FontChanged;
		foreColorControl.ForeColorChanged += foreColorControl_ValueChanged;
		combo_Alignment.SelectedIndexChanged += combo_Alignment_SelectedIndexChanged;
		checkBoxAntialiasing.CheckedChanged += checkBoxAntialiasing_CheckedChanged;
		colorControl_Background.ForeColorChanged += colorControl_Background_ForeColorChanged;
		num_Radius.ValueChanged += num_Radius_ValueChanged;
		numericUpDownBackgroundTransparency.ValueChanged += numericUpDownBackgroundTransparency_ValueChanged;
		trackBarBackgroundTransparency.ValueChanged += trackBarBackgroundTransparency_ValueChanged;
		num_Left.ValueChanged += num_Left_ValueChanged;
		num_Top.ValueChanged += num_Top_ValueChanged;
		num_Right.ValueChanged += num_Right_ValueChanged;
		num_Bottom.ValueChanged += num_Bottom_ValueChanged;
		_newTabsTextAnnotationControl1.PlacementChanged += _newTabsTextAnnotationControl1_PlacementChanged;
		_placementComboBox.SelectedIndexChanged += _placementComboBox_SelectedIndexChanged;
		_marginUnits.SelectedIndexChanged += marginUnits_SelectedIndexChanged;
		num_Left1.ValueChanged += num_Left1_ValueChanged;
		num_Top1.ValueChanged += num_Top1_ValueChanged;
		num_Right1.ValueChanged += num_Right1_ValueChanged;
		num_Bottom1.ValueChanged += num_Bottom1_ValueChanged;
		_useAbsolutePositioning.CheckedChanged += _useAbsolutePositioning_CheckedChanged;
		_absoluteUnits.SelectedIndexChanged += _absoluteUnits_SelectedIndexChanged;
		_absoluteXTextBox.TextChanged += _absoluteXTextBox_TextChanged; ;
		_absoluteYTextBox.TextChanged += _absoluteYTextBox_TextChanged; ;
		_newTabsTextAnnotationControl.PositionChanged += _newTabsTextAnnotationControl_PositionChanged;
	}

	private void _textBox_TextChanged(object sender, EventArgs e)
	{
		_watermark.Text = _textBox.Text;
		_config.WatermarkText = _watermark.Text;
	}

	private void fontControl_FontChanged(object sender, EventArgs e)
	{
		_watermark.Font = fontControl.Font;
		_config.Font = _watermark.Font;
	}

	private void foreColorControl_ValueChanged(object sender, EventArgs e)
	{
		_watermark.TextColor = foreColorControl.ForeColor;
		_config.TextColor = _watermark.TextColor;
	}

	private void checkBoxAntialiasing_CheckedChanged(object sender, EventArgs e)
	{
		_watermark.AntialiasedText = checkBoxAntialiasing.Checked;
		_config.Antialiasing = _watermark.AntialiasedText;
	}

	private void combo_Alignment_SelectedIndexChanged(object sender, EventArgs e)
	{
		_watermark.Alignment = (TextAlignment)combo_Alignment.SelectedIndex;
		_config.TextAlignment = _watermark.Alignment;
	}

	private void colorControl_Background_ForeColorChanged(object sender, EventArgs e)
	{
		_watermark.BackgroundColor = colorControl_Background.ForeColor;
		_config.BackgroundColor = _watermark.BackgroundColor;
	}

	private void num_Radius_ValueChanged(object sender, EventArgs e)
	{
		// The decimal is truncated to int. With the default of zero decimal places the spinner
		// holds only whole numbers anyway.
		_watermark.Radius = (int)num_Radius.Value;
		_config.Roundness = _watermark.Radius;
	}

	private void numericUpDownBackgroundTransparency_ValueChanged(object sender, EventArgs e)
	{
		// The guard ends the spinner-to-slider loop. For example, typing 40 sets the annotation
		// and the slider to 40; the slider's handler then finds 40 equal to 40 and does nothing.
		if(_watermark.BackgroundTransparency != (int)numericUpDownBackgroundTransparency.Value)
		{
			_watermark.BackgroundTransparency = (int)numericUpDownBackgroundTransparency.Value;
			trackBarBackgroundTransparency.Value = _watermark.BackgroundTransparency;
			_config.BackgroundTransparency = _watermark.BackgroundTransparency;
		}
	}

	/// <summary>
	/// This mirrors the spinner handler. Its guard likewise stops the spinner's echo from running
	/// the body a second time.
	/// </summary>
	private void trackBarBackgroundTransparency_ValueChanged(object sender, EventArgs e)
	{
		if(_watermark.BackgroundTransparency != trackBarBackgroundTransparency.Value)
		{
			_watermark.BackgroundTransparency = trackBarBackgroundTransparency.Value;
			numericUpDownBackgroundTransparency.Value = _watermark.BackgroundTransparency;
			_config.BackgroundTransparency = _watermark.BackgroundTransparency;
		}
	}

	private void num_Left_ValueChanged(object sender, EventArgs e)
	{
		_watermark.Padding.Left = (int)num_Left.Value;
		_config.LeftPadding = _watermark.Padding.Left;
	}

	private void num_Top_ValueChanged(object sender, EventArgs e)
	{
		_watermark.Padding.Top = (int)num_Top.Value;
		_config.TopPadding = _watermark.Padding.Top;
	}

	private void num_Right_ValueChanged(object sender, EventArgs e)
	{
		_watermark.Padding.Right = (int)num_Right.Value;
		_config.RightPadding = _watermark.Padding.Right;
	}

	private void num_Bottom_ValueChanged(object sender, EventArgs e)
	{
		_watermark.Padding.Bottom = (int)num_Bottom.Value;
		_config.BottomPadding = _watermark.Padding.Bottom;
	}

	private void _newTabsTextAnnotationControl1_PlacementChanged(object sender, EventArgs e)
	{
		// Same guard pattern: setting the combo fires its handler, which sees the placement
		// already matches and skips.
		if(_watermark.Placement != _newTabsTextAnnotationControl1.Placement)
		{
			_watermark.Placement = _newTabsTextAnnotationControl1.Placement;
			_placementComboBox.SelectedIndex = (int)_watermark.Placement;
			_config.Placement = _watermark.Placement;
		}
	}

	private void _placementComboBox_SelectedIndexChanged(object sender, EventArgs e)
	{
		if((Int32)_watermark.Placement != _placementComboBox.SelectedIndex)
		{
			_watermark.Placement = (WatermarkPlacement)_placementComboBox.SelectedIndex;
			_newTabsTextAnnotationControl1.Placement = _watermark.Placement;
			_config.Placement = _watermark.Placement;
		}
	}

	private void marginUnits_SelectedIndexChanged(object sender, EventArgs e)
	{
		// Only the unit changes here. The margin numbers are not converted, so a left margin of 1
		// stays 1 in the new unit.
		if((Int32)_watermark.Margins.Units != _marginUnits.SelectedIndex)
		{
			_watermark.Margins.Units = (WatermarkMarginUnits)_marginUnits.SelectedIndex;
			_config.MarginUnits = _watermark.Margins.Units;
		}
	}

	private void num_Left1_ValueChanged(object sender, EventArgs e)
	{
		_watermark.Margins.Left = (int)num_Left1.Value;
		_config.LeftMargin = _watermark.Margins.Left;
	}

	private void num_Top1_ValueChanged(object sender, EventArgs e)
	{
		_watermark.Margins.Top = (int)num_Top1.Value;
		_config.TopMargin = _watermark.Margins.Top;
	}

	private void num_Right1_ValueChanged(object sender, EventArgs e)
	{
		_watermark.Margins.Right = (int)num_Right1.Value;
		_config.RightMargin = _watermark.Margins.Right;
	}

	private void num_Bottom1_ValueChanged(object sender, EventArgs e)
	{
		_watermark.Margins.Bottom = (int)num_Bottom1.Value;
		_config.BottomMargin = _watermark.Margins.Bottom;
	}

	/// <summary>
	/// Switches which positioning controls are usable. Placement and margins apply only without
	/// absolute positioning; the X/Y fields, units and editor apply only with it.
	/// </summary>
	private void _useAbsolutePositioning_CheckedChanged(object sender, EventArgs e)
	{
		_watermark.UseAbsolutePositioning = _useAbsolutePositioning.Checked;
		_config.UseAbsolutePositioning = _watermark.UseAbsolutePositioning;

		_posGroupBox.Enabled = !_watermark.UseAbsolutePositioning;
		_padGroupBox.Enabled = !_watermark.UseAbsolutePositioning;
		_absoluteUnits.Enabled = _watermark.UseAbsolutePositioning;
		_absoluteXTextBox.Enabled = _watermark.UseAbsolutePositioning;
		_absoluteYTextBox.Enabled = _watermark.UseAbsolutePositioning;
		labelHPX.Enabled = _watermark.UseAbsolutePositioning;
		labelVPX.Enabled = _watermark.UseAbsolutePositioning;
		label6.Enabled = _watermark.UseAbsolutePositioning;
		_newTabsTextAnnotationControl.Enabled = _watermark.UseAbsolutePositioning;
	}

	/// <summary>
	/// The editor's Units is set first, then its WatermarkPosition is read back and copied to the
	/// annotation, the config and both text boxes.
	/// </summary>
	private void _absoluteUnits_SelectedIndexChanged(object sender, EventArgs e)
	{
		_watermark.AbsoluteCoordinateUnits = (AbsoluteCoordinateUnits)_absoluteUnits.SelectedIndex;
		_config.AbsoluteCoordinateUnits = _watermark.AbsoluteCoordinateUnits;
		_newTabsTextAnnotationControl.Units = _watermark.AbsoluteCoordinateUnits;

		// Detaching stops the text writes below from re-parsing the boxes and pushing the position
		// back into the editor mid-update.
		_absoluteXTextBox.TextChanged-=_absoluteXTextBox_TextChanged;
		_absoluteYTextBox.TextChanged-=_absoluteYTextBox_TextChanged;
		_watermark.AbsoluteX = _newTabsTextAnnotationControl.WatermarkPosition.X;
		_config.AbsoluteX = _watermark.AbsoluteX;
		_absoluteXTextBox.Text = _watermark.AbsoluteX.ToString(NumberFormatInfo.InvariantInfo);
		_watermark.AbsoluteY = _newTabsTextAnnotationControl.WatermarkPosition.Y;
		_config.AbsoluteY = _watermark.AbsoluteY;
		_absoluteYTextBox.Text = _watermark.AbsoluteY.ToString(NumberFormatInfo.InvariantInfo);
		// These must re-attach exactly what was detached above, or the boxes stop updating the
		// annotation.
		_absoluteXTextBox.TextChanged+=_absoluteXTextBox_TextChanged;
		_absoluteYTextBox.TextChanged+=_absoluteYTextBox_TextChanged;
	}

	private void _absoluteXTextBox_TextChanged(object sender, EventArgs e)
	{
		Single x;

		// The invariant culture is tried first so "1.5" parses everywhere. The current culture is
		// the fallback, which accepts for example "1,5" where comma is the decimal separator. If
		// both fail, the annotation keeps its previous X.
		if(Single.TryParse(_absoluteXTextBox.Text, NumberStyles.Float, NumberFormatInfo.InvariantInfo, out x) || Single.TryParse(_absoluteXTextBox.Text, out x))
		{
			_watermark.AbsoluteX = x;
			_config.AbsoluteX = _watermark.AbsoluteX;
		}

		// This runs even when parsing failed, so the editor shows the last valid position.
		_newTabsTextAnnotationControl.WatermarkPosition = new PointF(_watermark.AbsoluteX, _watermark.AbsoluteY);
	}

	private void _absoluteYTextBox_TextChanged(object sender, EventArgs e)
	{
		Single y;

		if(Single.TryParse(_absoluteYTextBox.Text, NumberStyles.Float, NumberFormatInfo.InvariantInfo, out y) || Single.TryParse(_absoluteYTextBox.Text, out y))
		{
			_watermark.AbsoluteY = y;
			_config.AbsoluteY = _watermark.AbsoluteY;
		}

		_newTabsTextAnnotationControl.WatermarkPosition = new PointF(_watermark.AbsoluteX, _watermark.AbsoluteY);
	}

	/// <summary>
	/// The editor drives both text boxes. Their handlers are detached so that setting the text does
	/// not parse it back and reassign the editor's position.
	/// </summary>
	private void _newTabsTextAnnotationControl_PositionChanged(object sender, EventArgs e)
	{
		_absoluteXTextBox.TextChanged-=_absoluteXTextBox_TextChanged;
		_absoluteYTextBox.TextChanged-=_absoluteYTextBox_TextChanged;
		_watermark.AbsoluteX = _newTabsTextAnnotationControl.WatermarkPosition.X;
		_config.AbsoluteX = _watermark.AbsoluteX;
		_absoluteXTextBox.Text = _watermark.AbsoluteX.ToString(NumberFormatInfo.InvariantInfo);
		_watermark.AbsoluteY = _newTabsTextAnnotationControl.WatermarkPosition.Y;
		_config.AbsoluteY = _watermark.AbsoluteY;
		_absoluteYTextBox.Text = _watermark.AbsoluteY.ToString(NumberFormatInfo.InvariantInfo);
		_absoluteXTextBox.TextChanged+=_absoluteXTextBox_TextChanged;
		_absoluteYTextBox.TextChanged+=_absoluteYTextBox_TextChanged;
	}

	/// <summary>
	/// Opens a modal TextEditor seeded with the current text. On OK, the result is written into
	/// _textBox, whose TextChanged handler then updates the annotation and the config. The using
	/// block disposes the dialog either way.
	/// </summary>
	private void btnMacroEditor_Click(object sender, EventArgs e)
	{
		using(TextEditor form = new TextEditor(_watermark))
		{
			form.EditedText = this._textBox.Text;

			if(form.ShowDialog() == DialogResult.OK)
			{
				_textBox.Text = form.EditedText;
			}
		}
	}

	/// <summary>
	/// The inserted text depends on the menu item's Tag: a Macro gives its QuotedName, a string
	/// pair gives its Value, and no Tag gives the item's Text. Any other Tag, or a sender that is
	/// not a ToolStripMenuItem, inserts nothing.
	/// </summary>
	private void miMenuItem_Click(object sender, EventArgs e)
	{
		String insertedString = null;

		if(sender is ToolStripMenuItem)
		{
			if(((ToolStripMenuItem)sender).Tag != null)
			{
				if(((ToolStripMenuItem)sender).Tag is Macro)
				{
					insertedString = ((Macro)((ToolStripMenuItem)sender).Tag).QuotedName;
				}
				else if(((ToolStripMenuItem)sender).Tag is KeyValuePair<String, String>)
				{
					insertedString = ((KeyValuePair<String, String>)((ToolStripMenuItem)sender).Tag).Value;
				}
			}
			else
			{
				insertedString = ((ToolStripMenuItem)sender).Text;
			}

			if(!String.IsNullOrEmpty(insertedString))
			{
				// Replacing the selection fires TextChanged, so the insertion reaches the
				// annotation and config through the usual handler.
				_textBox.SelectedText = insertedString;

				// The caret position after insertion is saved so it can be restored after Focus,
				// which may change the selection.
				Int32 selectionStart = _textBox.SelectionStart;
				Int32 selectionLength = _textBox.SelectionLength;

				_textBox.Focus();

				_textBox.SelectionStart = selectionStart;
				_textBox.SelectionLength = selectionLength;
			}
		}
	}

	/// <summary>
	/// This handler is attached to the template button. Nothing happens when no PreviewHandler is
	/// registered.
	/// </summary>
	private void buttonOK_Click(object sender, EventArgs e)
	{
		if(Startup.PreviewHandler != null)
		{
			Startup.PreviewHandler(this, EventArgs.Empty);
		}
	}

	/// <summary>
	/// Double-clicking the text box opens the same macro editor as the button.
	/// </summary>
	private void _textBox_DoubleClick(object sender, EventArgs e)
	{
		btnMacroEditor_Click(this, EventArgs.Empty);
	}

	/// <summary>
	/// Index 2 is tabPagePosition, the third page added to tab_Control.
	/// </summary>
	public void ShowPositionTab()
	{
		tab_Control.SelectedIndex = 2;
	}

	/// <summary>
	/// The components container is disposed if present. The base call then disposes the form and
	/// its child controls.
	/// </summary>
	protected override void Dispose(bool disposing)
	{
		if(disposing)
		{
			if(components != null)
			{
				components.Dispose();
			}
		}
		base.Dispose(disposing);
	}

	/// <summary>
	/// Builds the layout. The only handlers wired here are the text box double-click, the macro
	/// button and the template button. The template button calls buttonOK_Click, while the OK
	/// button closes the dialog through its DialogResult.
	/// </summary>
	private void InitializeComponent()
	{
		System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WatermarkTextForm4));
		this._textBox = new System.Windows.Forms.TextBox();
		this.checkBoxAntialiasing = new System.Windows.Forms.CheckBox();
		this.label1 = new System.Windows.Forms.Label();
		this.labelFontColor = new System.Windows.Forms.Label();
		this.tab_Control = new System.Windows.Forms.TabControl();
		this.tabPageFont = new System.Windows.Forms.TabPage();
		this.label_Alignment = new System.Windows.Forms.Label();
		this.combo_Alignment = new System.Windows.Forms.ComboBox();
		this.btnMacroEditor = new System.Windows.Forms.Button();
		this.foreColorControl = new Bytescout.Watermarking.GUI.ColorControl();
		this.fontControl = new Bytescout.Watermarking.GUI.FontControl();
		this.tabPagePolygon = new System.Windows.Forms.TabPage();
		this.groupBoxBackground = new System.Windows.Forms.GroupBox();
		this.label18 = new System.Windows.Forms.Label();
		this.label17 = new System.Windows.Forms.Label();
		this.trackBarBackgroundTransparency = new System.Windows.Forms.TrackBar();
		this.numericUpDownBackgroundTransparency = new System.Windows.Forms.NumericUpDown();
		this.groupBox2 = new System.Windows.Forms.GroupBox();
		this.num_Right = new System.Windows.Forms.NumericUpDown();
		this.num_Bottom = new System.Windows.Forms.NumericUpDown();
		this.num_Top = new System.Windows.Forms.NumericUpDown();
		this.num_Left = new System.Windows.Forms.NumericUpDown();
		this.label16 = new System.Windows.Forms.Label();
		this.label15 = new System.Windows.Forms.Label();
		this.label30 = new System.Windows.Forms.Label();
		this.label32 = new System.Windows.Forms.Label();
		this.label11 = new System.Windows.Forms.Label();
		this.label10 = new System.Windows.Forms.Label();
		this.num_Radius = new System.Windows.Forms.NumericUpDown();
		this.colorControl_Background = new Bytescout.Watermarking.GUI.ColorControl();
		this.tabPagePosition = new System.Windows.Forms.TabPage();
		this.groupBox1 = new System.Windows.Forms.GroupBox();
		this._newTabsTextAnnotationControl = new Bytescout.Watermarking.GUI.MarginsEditor();
		this._absoluteYTextBox = new System.Windows.Forms.TextBox();
		this.labelVPX = new System.Windows.Forms.Label();
		this._absoluteXTextBox = new System.Windows.Forms.TextBox();
		this.labelHPX = new System.Windows.Forms.Label();
		this.label6 = new System.Windows.Forms.Label();
		this._absoluteUnits = new System.Windows.Forms.ComboBox();
		this._useAbsolutePositioning = new System.Windows.Forms.CheckBox();
		this._posGroupBox = new System.Windows.Forms.GroupBox();
		this._placementComboBox = new System.Windows.Forms.ComboBox();
		this._newTabsTextAnnotationControl1 = new Bytescout.Watermarking.GUI.PlacementControl();
		this._padGroupBox = new System.Windows.Forms.GroupBox();
		this.label2 = new System.Windows.Forms.Label();
		this._marginUnits = new System.Windows.Forms.ComboBox();
		this.num_Right1 = new System.Windows.Forms.NumericUpDown();
		this.num_Bottom1 = new System.Windows.Forms.NumericUpDown();
		this.num_Top1 = new System.Windows.Forms.NumericUpDown();
		this.num_Left1 = new System.Windows.Forms.NumericUpDown();
		this.label12 = new System.Windows.Forms.Label();
		this.label14 = new System.Windows.Forms.Label();
		this.label13 = new System.Windows.Forms.Label();
		this.label19 = new System.Windows.Forms.Label();
		this.panelBottom = new System.Windows.Forms.Panel();
		this.btnCreateTemplate = new System.Windows.Forms.Button();
		this.buttonOK = new System.Windows.Forms.Button();
		this.tab_Control.SuspendLayout();
		this.tabPageFont.SuspendLayout();
		this.tabPagePolygon.SuspendLayout();
		this.groupBoxBackground.SuspendLayout();
		((System.ComponentModel.ISupportInitialize)(this.trackBarBackgroundTransparency)).BeginInit();
		((System.ComponentModel.ISupportInitialize)(this.numericUpDownBackgroundTransparency)).BeginInit();
		this.groupBox2.SuspendLayout();
		((System.ComponentModel.ISupportInitialize)(this.num_Right)).BeginInit();
		((System.ComponentModel.ISupportInitialize)(this.num_Bottom)).BeginInit();
		((System.ComponentModel.ISupportInitialize)(this.num_Top)).BeginInit();
		((System.ComponentModel.ISupportInitialize)(this.num_Left)).BeginInit();
		((System.ComponentModel.ISupportInitialize)(this.num_Radius)).BeginInit();
		this.tabPagePosition.SuspendLayout();
		this.groupBox1.SuspendLayout();
		this._posGroupBox.SuspendLayout();
		this._padGroupBox.SuspendLayout();
		((System.ComponentModel.ISupportInitialize)(this.num_Right1)).BeginInit();
		((System.ComponentModel.ISupportInitialize)(this.num_Bottom1)).BeginInit();
		((System.ComponentModel.ISupportInitialize)(this.num_Top1)).BeginInit();
		((System.ComponentModel.ISupportInitialize)(this.num_Left1)).BeginInit();
		this.panelBottom.SuspendLayout();
		this.SuspendLayout();
		// 
		// _textBox
		// 
		this._textBox.AcceptsReturn = true;
		this._textBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
        | System.Windows.Forms.AnchorStyles.Right)));
		this._textBox.Location = new System.Drawing.Point(100, 10);
		this._textBox.Margin = new System.Windows.Forms.Padding(3, 10, 6, 3);
		this._textBox.Multiline = true;
		this._textBox.Name = "_textBox";
		this._textBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
		this._textBox.Size = new System.Drawing.Size(258, 52);
		this._textBox.TabIndex = 0;
		this._textBox.DoubleClick += new System.EventHandler(_textBox_DoubleClick);
		// 
		// checkBoxAntialiasing
		// 
		this.checkBoxAntialiasing.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
		this.checkBoxAntialiasing.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
		this.checkBoxAntialiasing.Location = new System.Drawing.Point(194, 101);
		this.checkBoxAntialiasing.Name = "checkBoxAntialiasing";
		this.checkBoxAntialiasing.Size = new System.Drawing.Size(164, 17);
		this.checkBoxAntialiasing.TabIndex = 3;
		this.checkBoxAntialiasing.Text = "Antialiased text";
		this.checkBoxAntialiasing.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
		this.checkBoxAntialiasing.UseVisualStyleBackColor = true;
		// 
		// label1
		// 
		this.label1.Location = new System.Drawing.Point(3, 68);
		this.label1.Name = "label1";
		this.label1.Size = new System.Drawing.Size(91, 23);
		this.label1.TabIndex = 28;
		this.label1.Text = "Text Annotation:";
		this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
		// 
		// labelFontColor
		// 
		this.labelFontColor.Location = new System.Drawing.Point(3, 97);
		this.labelFontColor.Name = "labelFontColor";
		this.labelFontColor.Size = new System.Drawing.Size(91, 23);
		this.labelFontColor.TabIndex = 33;
		this.labelFontColor.Text = "Font Color:";
		this.labelFontColor.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
		// 
		// tab_Control
		// 
		this.tab_Control.Controls.Add(this.tabPageFont);
		this.tab_Control.Controls.Add(this.tabPagePolygon);
		this.tab_Control.Controls.Add(this.tabPagePosition);
		this.tab_Control.Dock = System.Windows.Forms.DockStyle.Fill;
		this.tab_Control.Location = new System.Drawing.Point(6, 6);
		this.tab_Control.Name = "tab_Control";
		this.tab_Control.SelectedIndex = 0;
		this.tab_Control.Size = new System.Drawing.Size(372, 340);
		this.tab_Control.TabIndex = 0;
		// 
		// tabPageFont
		// 
		this.tabPageFont.BackColor = System.Drawing.SystemColors.Control;
		this.tabPageFont.Controls.Add(this.label_Alignment);
		this.tabPageFont.Controls.Add(this.combo_Alignment);
		this.tabPageFont.Controls.Add(this.btnMacroEditor);
		this.tabPageFont.Controls.Add(this.labelFontColor);
		this.tabPageFont.Controls.Add(this.foreColorControl);
		this.tabPageFont.Controls.Add(this._textBox);
		this.tabPageFont.Controls.Add(this.fontControl);
		this.tabPageFont.Controls.Add(this.checkBoxAntialiasing);
		this.tabPageFont.Controls.Add(this.label1);
		this.tabPageFont.Location = new System.Drawing.Point(4, 22);
		this.tabPageFont.Name = "tabPageFont";
		this.tabPageFont.Size = new System.Drawing.Size(364, 314);
		this.tabPageFont.TabIndex = 0;
		this.tabPageFont.Text = "Font";
		// 
		// label_Alignment
		// 
		this.label_Alignment.Location = new System.Drawing.Point(3, 124);
		this.label_Alignment.Name = "label_Alignment";
		this.label_Alignment.Size = new System.Drawing.Size(91, 23);
		this.label_Alignment.TabIndex = 39;
		this.label_Alignment.Text = "Alignment:";
		this.label_Alignment.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
		// 
		// combo_Alignment
		// 
		this.combo_Alignment.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
		this.combo_Alignment.FormattingEnabled = true;
		this.combo_Alignment.Location = new System.Drawing.Point(100, 126);
		this.combo_Alignment.Name = "combo_Alignment";
		this.combo_Alignment.Size = new System.Drawing.Size(156, 21);
		this.combo_Alignment.TabIndex = 4;
		// 
		// btnMacroEditor
		// 
		this.btnMacroEditor.Location = new System.Drawing.Point(3, 10);
		this.btnMacroEditor.Name = "btnMacroEditor";
		this.btnMacroEditor.Size = new System.Drawing.Size(91, 23);
		this.btnMacroEditor.TabIndex = 34;
		this.btnMacroEditor.Text = "Macro Editor";
		this.btnMacroEditor.UseVisualStyleBackColor = true;
		this.btnMacroEditor.Click += new System.EventHandler(this.btnMacroEditor_Click);
		// 
		// foreColorControl
		// 
		this.foreColorControl.BorderStyle = Bytescout.Watermarking.GUI.CustomBorderStyle.Flat;
		this.foreColorControl.ForeColor = System.Drawing.Color.White;
		this.foreColorControl.Location = new System.Drawing.Point(100, 97);
		this.foreColorControl.Name = "foreColorControl";
		this.foreColorControl.Size = new System.Drawing.Size(23, 23);
		this.foreColorControl.TabIndex = 2;
		this.foreColorControl.Text = "colorControl1";
		// 
		// fontControl
		// 
		this.fontControl.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
        | System.Windows.Forms.AnchorStyles.Right)));
		this.fontControl.BackColor = System.Drawing.Color.White;
		this.fontControl.BorderStyle = Bytescout.Watermarking.GUI.CustomBorderStyle.Flat;
		this.fontControl.Location = new System.Drawing.Point(100, 68);
		this.fontControl.Margin = new System.Windows.Forms.Padding(3, 3, 6, 3);
		this.fontControl.Name = "fontControl";
		this.fontControl.Size = new System.Drawing.Size(258, 23);
		this.fontControl.TabIndex = 1;
		// 
		// tabPagePolygon
		// 
		this.tabPagePolygon.BackColor = System.Drawing.SystemColors.Control;
		this.tabPagePolygon.Controls.Add(this.groupBoxBackground);
		this.tabPagePolygon.Controls.Add(this.groupBox2);
		this.tabPagePolygon.Controls.Add(this.label11);
		this.tabPagePolygon.Controls.Add(this.label10);
		this.tabPagePolygon.Controls.Add(this.num_Radius);
		this.tabPagePolygon.Controls.Add(this.colorControl_Background);
		this.tabPagePolygon.Location = new System.Drawing.Point(4, 22);
		this.tabPagePolygon.Name = "tabPagePolygon";
		this.tabPagePolygon.Padding = new System.Windows.Forms.Padding(3);
		this.tabPagePolygon.Size = new System.Drawing.Size(364, 314);
		this.tabPagePolygon.TabIndex = 1;
		this.tabPagePolygon.Text = "Polygon";
		// 
		// groupBoxBackground
		// 
		this.groupBoxBackground.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
        | System.Windows.Forms.AnchorStyles.Right)));
		this.groupBoxBackground.Controls.Add(this.label18);
		this.groupBoxBackground.Controls.Add(this.label17);
		this.groupBoxBackground.Controls.Add(this.trackBarBackgroundTransparency);
		this.groupBoxBackground.Controls.Add(this.numericUpDownBackgroundTransparency);
		this.groupBoxBackground.Location = new System.Drawing.Point(6, 62);
		this.groupBoxBackground.Name = "groupBoxBackground";
		this.groupBoxBackground.Size = new System.Drawing.Size(352, 71);
		this.groupBoxBackground.TabIndex = 36;
		this.groupBoxBackground.TabStop = false;
		this.groupBoxBackground.Text = "Background";
		// 
		// label18
		// 
		this.label18.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
		this.label18.Location = new System.Drawing.Point(248, 46);
		this.label18.Name = "label18";
		this.label18.Size = new System.Drawing.Size(93, 13);
		this.label18.TabIndex = 42;
		this.label18.Text = "100%";
		this.label18.TextAlign = System.Drawing.ContentAlignment.TopRight;
		// 
		// label17
		// 
		this.label17.Location = new System.Drawing.Point(67, 46);
		this.label17.Name = "label17";
		this.label17.Size = new System.Drawing.Size(116, 13);
		this.label17.TabIndex = 41;
		this.label17.Text = "Transparency:";
		// 
		// trackBarBackgroundTransparency
		// 
		this.trackBarBackgroundTransparency.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
        | System.Windows.Forms.AnchorStyles.Right)));
		this.trackBarBackgroundTransparency.AutoSize = false;
		this.trackBarBackgroundTransparency.Location = new System.Drawing.Point(61, 19);
		this.trackBarBackgroundTransparency.Maximum = 100;
		this.trackBarBackgroundTransparency.Name = "trackBarBackgroundTransparency";
		this.trackBarBackgroundTransparency.Size = new System.Drawing.Size(285, 24);
		this.trackBarBackgroundTransparency.TabIndex = 40;
		this.trackBarBackgroundTransparency.TickFrequency = 5;
		this.trackBarBackgroundTransparency.TickStyle = System.Windows.Forms.TickStyle.None;
		// 
		// numericUpDownBackgroundTransparency
		// 
		this.numericUpDownBackgroundTransparency.Location = new System.Drawing.Point(8, 22);
		this.numericUpDownBackgroundTransparency.Name = "numericUpDownBackgroundTransparency";
		this.numericUpDownBackgroundTransparency.Size = new System.Drawing.Size(47, 20);
		this.numericUpDownBackgroundTransparency.TabIndex = 0;
		// 
		// groupBox2
		// 
		this.groupBox2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
        | System.Windows.Forms.AnchorStyles.Right)));
		this.groupBox2.Controls.Add(this.num_Right);
		this.groupBox2.Controls.Add(this.num_Bottom);
		this.groupBox2.Controls.Add(this.num_Top);
		this.groupBox2.Controls.Add(this.num_Left);
		this.groupBox2.Controls.Add(this.label16);
		this.groupBox2.Controls.Add(this.label15);
		this.groupBox2.Controls.Add(this.label30);
		this.groupBox2.Controls.Add(this.label32);
		this.groupBox2.Location = new System.Drawing.Point(6, 139);
		this.groupBox2.Name = "groupBox2";
		this.groupBox2.Size = new System.Drawing.Size(352, 110);
		this.groupBox2.TabIndex = 35;
		this.groupBox2.TabStop = false;
		this.groupBox2.Text = "Padding";
		// 
		// num_Right
		// 
		this.num_Right.Location = new System.Drawing.Point(195, 54);
		this.num_Right.Name = "num_Right";
		this.num_Right.Size = new System.Drawing.Size(50, 20);
		this.num_Right.TabIndex = 2;
		// 
		// num_Bottom
		// 
		this.num_Bottom.Location = new System.Drawing.Point(139, 63);
		this.num_Bottom.Name = "num_Bottom";
		this.num_Bottom.Size = new System.Drawing.Size(50, 20);
		this.num_Bottom.TabIndex = 3;
		// 
		// num_Top
		// 
		this.num_Top.Location = new System.Drawing.Point(139, 37);
		this.num_Top.Name = "num_Top";
		this.num_Top.Size = new System.Drawing.Size(50, 20);
		this.num_Top.TabIndex = 1;
		// 
		// num_Left
		// 
		this.num_Left.Location = new System.Drawing.Point(83, 54);
		this.num_Left.Name = "num_Left";
		this.num_Left.Size = new System.Drawing.Size(50, 20);
		this.num_Left.TabIndex = 0;
		// 
		// label16
		// 
		this.label16.Location = new System.Drawing.Point(127, 86);
		this.label16.Name = "label16";
		this.label16.Size = new System.Drawing.Size(73, 20);
		this.label16.TabIndex = 39;
		this.label16.Text = "Bottom";
		this.label16.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
		// 
		// label15
		// 
		this.label15.Location = new System.Drawing.Point(251, 52);
		this.label15.Name = "label15";
		this.label15.Size = new System.Drawing.Size(90, 20);
		this.label15.TabIndex = 38;
		this.label15.Text = "Right";
		this.label15.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
		// 
		// label30
		// 
		this.label30.Location = new System.Drawing.Point(8, 52);
		this.label30.Name = "label30";
		this.label30.Size = new System.Drawing.Size(69, 20);
		this.label30.TabIndex = 36;
		this.label30.Text = "Left";
		this.label30.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
		// 
		// label32
		// 
		this.label32.Location = new System.Drawing.Point(127, 14);
		this.label32.Name = "label32";
		this.label32.Size = new System.Drawing.Size(73, 20);
		this.label32.TabIndex = 37;
		this.label32.Text = "Top";
		this.label32.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
		// 
		// label11
		// 
		this.label11.Location = new System.Drawing.Point(3, 38);
		this.label11.Name = "label11";
		this.label11.Size = new System.Drawing.Size(91, 20);
		this.label11.TabIndex = 26;
		this.label11.Text = "Radius:";
		// 
		// label10
		// 
		this.label10.Location = new System.Drawing.Point(3, 6);
		this.label10.Name = "label10";
		this.label10.Size = new System.Drawing.Size(91, 23);
		this.label10.TabIndex = 31;
		this.label10.Text = "Font Color:";
		this.label10.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
		// 
		// num_Radius
		// 
		this.num_Radius.Location = new System.Drawing.Point(100, 36);
		this.num_Radius.Name = "num_Radius";
		this.num_Radius.Size = new System.Drawing.Size(47, 20);
		this.num_Radius.TabIndex = 1;
		// 
		// colorControl_Background
		// 
		this.colorControl_Background.BorderStyle = Bytescout.Watermarking.GUI.CustomBorderStyle.Flat;
		this.colorControl_Background.ForeColor = System.Drawing.Color.Black;
		this.colorControl_Background.Location = new System.Drawing.Point(100, 6);
		this.colorControl_Background.Name = "colorControl_Background";
		this.colorControl_Background.Size = new System.Drawing.Size(23, 23);
		this.colorControl_Background.TabIndex = 0;
		this.colorControl_Background.Text = "colorControl1";
		// 
		// tabPagePosition
		// 
		this.tabPagePosition.BackColor = System.Drawing.SystemColors.Control;
		this.tabPagePosition.Controls.Add(this.groupBox1);
		this.tabPagePosition.Controls.Add(this._posGroupBox);
		this.tabPagePosition.Controls.Add(this._padGroupBox);
		this.tabPagePosition.Location = new System.Drawing.Point(4, 22);
		this.tabPagePosition.Name = "tabPagePosition";
		this.tabPagePosition.Padding = new System.Windows.Forms.Padding(3);
		this.tabPagePosition.Size = new System.Drawing.Size(364, 314);
		this.tabPagePosition.TabIndex = 2;
		this.tabPagePosition.Text = "Position";
		// 
		// groupBox1
		// 
		this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
        | System.Windows.Forms.AnchorStyles.Left) 
        | System.Windows.Forms.AnchorStyles.Right)));
		this.groupBox1.Controls.Add(this._newTabsTextAnnotationControl);
		this.groupBox1.Controls.Add(this._absoluteYTextBox);
		this.groupBox1.Controls.Add(this.labelVPX);
		this.groupBox1.Controls.Add(this._absoluteXTextBox);
		this.groupBox1.Controls.Add(this.labelHPX);
		this.groupBox1.Controls.Add(this.label6);
		this.groupBox1.Controls.Add(this._absoluteUnits);
		this.groupBox1.Controls.Add(this._useAbsolutePositioning);
		this.groupBox1.Location = new System.Drawing.Point(6, 195);
		this.groupBox1.Name = "groupBox1";
		this.groupBox1.Size = new System.Drawing.Size(352, 113);
		this.groupBox1.TabIndex = 8;
		this.groupBox1.TabStop = false;
		// 
		// _newTabsTextAnnotationControl
		// 
		this._newTabsTextAnnotationControl.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
		this._newTabsTextAnnotationControl.Location = new System.Drawing.Point(172, 19);
		this._newTabsTextAnnotationControl.MaximumSize = new System.Drawing.Size(101, 76);
		this._newTabsTextAnnotationControl.MinimumSize = new System.Drawing.Size(101, 76);
		this._newTabsTextAnnotationControl.Name = "_newTabsTextAnnotationControl";
		this._newTabsTextAnnotationControl.Size = new System.Drawing.Size(101, 76);
		this._newTabsTextAnnotationControl.TabIndex = 16;
		this._newTabsTextAnnotationControl.Units = Bytescout.Watermarking.AbsoluteCoordinateUnits.Inches;
		this._newTabsTextAnnotationControl.WatermarkPosition = ((System.Drawing.PointF)(resources.GetObject("_newTabsTextAnnotationControl.WatermarkPosition")));
		// 
		// _absoluteYTextBox
		// 
		this._absoluteYTextBox.Location = new System.Drawing.Point(70, 49);
		this._absoluteYTextBox.Name = "_absoluteYTextBox";
		this._absoluteYTextBox.Size = new System.Drawing.Size(42, 20);
		this._absoluteYTextBox.TabIndex = 2;
		// 
		// labelVPX
		// 
		this.labelVPX.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
		this.labelVPX.Location = new System.Drawing.Point(6, 52);
		this.labelVPX.Name = "labelVPX";
		this.labelVPX.Size = new System.Drawing.Size(58, 13);
		this.labelVPX.TabIndex = 15;
		this.labelVPX.Text = "Y:";
		// 
		// _absoluteXTextBox
		// 
		this._absoluteXTextBox.Location = new System.Drawing.Point(70, 23);
		this._absoluteXTextBox.Name = "_absoluteXTextBox";
		this._absoluteXTextBox.Size = new System.Drawing.Size(42, 20);
		this._absoluteXTextBox.TabIndex = 1;
		// 
		// labelHPX
		// 
		this.labelHPX.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
		this.labelHPX.Location = new System.Drawing.Point(6, 26);
		this.labelHPX.Name = "labelHPX";
		this.labelHPX.Size = new System.Drawing.Size(58, 13);
		this.labelHPX.TabIndex = 13;
		this.labelHPX.Text = "X:";
		// 
		// label6
		// 
		this.label6.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
		this.label6.Location = new System.Drawing.Point(6, 77);
		this.label6.Name = "label6";
		this.label6.Size = new System.Drawing.Size(58, 13);
		this.label6.TabIndex = 12;
		this.label6.Text = "Units:";
		// 
		// _absoluteUnits
		// 
		this._absoluteUnits.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
		this._absoluteUnits.FormattingEnabled = true;
		this._absoluteUnits.Location = new System.Drawing.Point(70, 74);
		this._absoluteUnits.Name = "_absoluteUnits";
		this._absoluteUnits.Size = new System.Drawing.Size(90, 21);
		this._absoluteUnits.TabIndex = 3;
		// 
		// _useAbsolutePositioning
		// 
		this._useAbsolutePositioning.AutoSize = true;
		this._useAbsolutePositioning.BackColor = System.Drawing.SystemColors.Control;
		this._useAbsolutePositioning.Location = new System.Drawing.Point(6, 0);
		this._useAbsolutePositioning.Name = "_useAbsolutePositioning";
		this._useAbsolutePositioning.Size = new System.Drawing.Size(114, 17);
		this._useAbsolutePositioning.TabIndex = 0;
		this._useAbsolutePositioning.Text = "Absolute position";
		this._useAbsolutePositioning.UseVisualStyleBackColor = false;
		// 
		// _posGroupBox
		// 
		this._posGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
        | System.Windows.Forms.AnchorStyles.Right)));
		this._posGroupBox.Controls.Add(this._placementComboBox);
		this._posGroupBox.Controls.Add(this._newTabsTextAnnotationControl1);
		this._posGroupBox.Location = new System.Drawing.Point(6, 6);
		this._posGroupBox.Name = "_posGroupBox";
		this._posGroupBox.Size = new System.Drawing.Size(352, 73);
		this._posGroupBox.TabIndex = 6;
		this._posGroupBox.TabStop = false;
		this._posGroupBox.Text = "Position";
		// 
		// _placementComboBox
		// 
		this._placementComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
		this._placementComboBox.FormattingEnabled = true;
		this._placementComboBox.Location = new System.Drawing.Point(70, 32);
		this._placementComboBox.Name = "_placementComboBox";
		this._placementComboBox.Size = new System.Drawing.Size(168, 21);
		this._placementComboBox.TabIndex = 8;
		// 
		// _newTabsTextAnnotationControl1
		// 
		this._newTabsTextAnnotationControl1.Location = new System.Drawing.Point(9, 19);
		this._newTabsTextAnnotationControl1.Name = "_newTabsTextAnnotationControl1";
		this._newTabsTextAnnotationControl1.Size = new System.Drawing.Size(45, 45);
		this._newTabsTextAnnotationControl1.TabIndex = 7;
		// 
		// _padGroupBox
		// 
		this._padGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
        | System.Windows.Forms.AnchorStyles.Right)));
		this._padGroupBox.Controls.Add(this.label2);
		this._padGroupBox.Controls.Add(this._marginUnits);
		this._padGroupBox.Controls.Add(this.num_Right1);
		this._padGroupBox.Controls.Add(this.num_Bottom1);
		this._padGroupBox.Controls.Add(this.num_Top1);
		this._padGroupBox.Controls.Add(this.num_Left1);
		this._padGroupBox.Controls.Add(this.label12);
		this._padGroupBox.Controls.Add(this.label14);
		this._padGroupBox.Controls.Add(this.label13);
		this._padGroupBox.Controls.Add(this.label19);
		this._padGroupBox.Location = new System.Drawing.Point(6, 85);
		this._padGroupBox.Name = "_padGroupBox";
		this._padGroupBox.Size = new System.Drawing.Size(352, 104);
		this._padGroupBox.TabIndex = 7;
		this._padGroupBox.TabStop = false;
		this._padGroupBox.Text = "Margins";
		// 
		// label2
		// 
		this.label2.Location = new System.Drawing.Point(6, 22);
		this.label2.Name = "label2";
		this.label2.Size = new System.Drawing.Size(58, 13);
		this.label2.TabIndex = 53;
		this.label2.Text = "Units:";
		this.label2.TextAlign = System.Drawing.ContentAlignment.TopRight;
		// 
		// _marginUnits
		// 
		this._marginUnits.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
		this._marginUnits.FormattingEnabled = true;
		this._marginUnits.Location = new System.Drawing.Point(70, 19);
		this._marginUnits.Name = "_marginUnits";
		this._marginUnits.Size = new System.Drawing.Size(168, 21);
		this._marginUnits.TabIndex = 0;
		// 
		// num_Right1
		// 
		this.num_Right1.Location = new System.Drawing.Point(70, 72);
		this.num_Right1.Maximum = new decimal(new int[] {
        10000,
        0,
        0,
        0});
		this.num_Right1.Minimum = new decimal(new int[] {
        10000,
        0,
        0,
        -2147483648});
		this.num_Right1.Name = "num_Right1";
		this.num_Right1.Size = new System.Drawing.Size(53, 20);
		this.num_Right1.TabIndex = 3;
		// 
		// num_Bottom1
		// 
		this.num_Bottom1.Location = new System.Drawing.Point(185, 72);
		this.num_Bottom1.Maximum = new decimal(new int[] {
        10000,
        0,
        0,
        0});
		this.num_Bottom1.Minimum = new decimal(new int[] {
        10000,
        0,
        0,
        -2147483648});
		this.num_Bottom1.Name = "num_Bottom1";
		this.num_Bottom1.Size = new System.Drawing.Size(53, 20);
		this.num_Bottom1.TabIndex = 4;
		// 
		// num_Top1
		// 
		this.num_Top1.Location = new System.Drawing.Point(185, 46);
		this.num_Top1.Maximum = new decimal(new int[] {
        10000,
        0,
        0,
        0});
		this.num_Top1.Minimum = new decimal(new int[] {
        10000,
        0,
        0,
        -2147483648});
		this.num_Top1.Name = "num_Top1";
		this.num_Top1.Size = new System.Drawing.Size(53, 20);
		this.num_Top1.TabIndex = 2;
		// 
		// num_Left1
		// 
		this.num_Left1.Location = new System.Drawing.Point(70, 46);
		this.num_Left1.Maximum = new decimal(new int[] {
        10000,
        0,
        0,
        0});
		this.num_Left1.Minimum = new decimal(new int[] {
        10000,
        0,
        0,
        -2147483648});
		this.num_Left1.Name = "num_Left1";
		this.num_Left1.Size = new System.Drawing.Size(53, 20);
		this.num_Left1.TabIndex = 1;
		// 
		// label12
		// 
		this.label12.Location = new System.Drawing.Point(129, 74);
		this.label12.Name = "label12";
		this.label12.Size = new System.Drawing.Size(50, 13);
		this.label12.TabIndex = 47;
		this.label12.Text = "Bottom:";
		this.label12.TextAlign = System.Drawing.ContentAlignment.TopRight;
		// 
		// label14
		// 
		this.label14.Location = new System.Drawing.Point(6, 74);
		this.label14.Name = "label14";
		this.label14.Size = new System.Drawing.Size(58, 13);
		this.label14.TabIndex = 46;
		this.label14.Text = "Right:";
		this.label14.TextAlign = System.Drawing.ContentAlignment.TopRight;
		// 
		// label13
		// 
		this.label13.Location = new System.Drawing.Point(6, 48);
		this.label13.Name = "label13";
		this.label13.Size = new System.Drawing.Size(58, 13);
		this.label13.TabIndex = 44;
		this.label13.Text = "Left:";
		this.label13.TextAlign = System.Drawing.ContentAlignment.TopRight;
		// 
		// label19
		// 
		this.label19.Location = new System.Drawing.Point(129, 48);
		this.label19.Name = "label19";
		this.label19.Size = new System.Drawing.Size(50, 13);
		this.label19.TabIndex = 45;
		this.label19.Text = "Top:";
		this.label19.TextAlign = System.Drawing.ContentAlignment.TopRight;
		// 
		// panelBottom
		// 
		this.panelBottom.Controls.Add(this.btnCreateTemplate);
		this.panelBottom.Controls.Add(this.buttonOK);
		this.panelBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
		this.panelBottom.Location = new System.Drawing.Point(6, 346);
		this.panelBottom.Name = "panelBottom";
		this.panelBottom.Size = new System.Drawing.Size(372, 35);
		this.panelBottom.TabIndex = 1;
		// 
		// btnCreateTemplate
		// 
		this.btnCreateTemplate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
		this.btnCreateTemplate.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
		this.btnCreateTemplate.Image = global::Bytescout.Watermarking.GUI.Properties.Resources.dcf;
		this.btnCreateTemplate.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
		this.btnCreateTemplate.Location = new System.Drawing.Point(3, 9);
		this.btnCreateTemplate.Name = "btnCreateTemplate";
		this.btnCreateTemplate.Size = new System.Drawing.Size(190, 23);
		this.btnCreateTemplate.TabIndex = 0;
		this.btnCreateTemplate.Text = "Create template from";
		this.btnCreateTemplate.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
		this.btnCreateTemplate.UseVisualStyleBackColor = true;
		this.btnCreateTemplate.Click += new System.EventHandler(this.buttonOK_Click);
		// 
		// buttonOK
		// 
		this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
		this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
		this.buttonOK.Location = new System.Drawing.Point(297, 9);
		this.buttonOK.Name = "buttonOK";
		this.buttonOK.Size = new System.Drawing.Size(75, 23);
		this.buttonOK.TabIndex = 1;
		this.buttonOK.Text = "OK";
		this.buttonOK.UseVisualStyleBackColor = true;
		// 
		// WatermarkEditor
		// 
		this.AcceptButton = this.buttonOK;
		this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		this.CancelButton = this.buttonOK;
		this.ClientSize = new System.Drawing.Size(384, 387);
		this.Controls.Add(this.tab_Control);
		this.Controls.Add(this.panelBottom);
		this.MaximizeBox = false;
		this.MinimizeBox = false;
		this.Name = "WatermarkEditor";
		this.Padding = new System.Windows.Forms.Padding(6);
		this.ShowIcon = false;
		this.ShowInTaskbar = false;
		this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
		this.Text = "Text Annotation Editor";
		this.tab_Control.ResumeLayout(false);
		this.tabPageFont.ResumeLayout(false);
		this.tabPageFont.PerformLayout();
		this.tabPagePolygon.ResumeLayout(false);
		this.groupBoxBackground.ResumeLayout(false);
		((System.ComponentModel.ISupportInitialize)(this.trackBarBackgroundTransparency)).EndInit();
		((System.ComponentModel.ISupportInitialize)(this.numericUpDownBackgroundTransparency)).EndInit();
		this.groupBox2.ResumeLayout(false);
		((System.ComponentModel.ISupportInitialize)(this.num_Right)).EndInit();
		((System.ComponentModel.ISupportInitialize)(this.num_Bottom)).EndInit();
		((System.ComponentModel.ISupportInitialize)(this.num_Top)).EndInit();
		((System.ComponentModel.ISupportInitialize)(this.num_Left)).EndInit();
		((System.ComponentModel.ISupportInitialize)(this.num_Radius)).EndInit();
		this.tabPagePosition.ResumeLayout(false);
		this.groupBox1.ResumeLayout(false);
		this.groupBox1.PerformLayout();
		this._posGroupBox.ResumeLayout(false);
		this._padGroupBox.ResumeLayout(false);
		((System.ComponentModel.ISupportInitialize)(this.num_Right1)).EndInit();
		((System.ComponentModel.ISupportInitialize)(this.num_Bottom1)).EndInit();
		((System.ComponentModel.ISupportInitialize)(this.num_Top1)).EndInit();
		((System.ComponentModel.ISupportInitialize)(this.num_Left1)).EndInit();
		this.panelBottom.ResumeLayout(false);
		this.ResumeLayout(false);

	}
	#endregion
}
