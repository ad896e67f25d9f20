/*
 * A modal WinForms dialog edits a TextFitsPageDiagonal preset: text, font, diagonal direction and
 * four page margins. The constructor copies the preset's values into the controls and only then
 * attaches change handlers. From then on, each handler writes the new value to the preset and
 * mirrors it into the shared Config, so edits apply at once rather than on OK. Text can be typed
 * directly or edited in a TextEditor dialog, opened by the button or by double-clicking the text
 * box.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Bytescout.Watermarking;
using Bytescout.Watermarking.GUI;
using Bytescout.Watermarking.GUI.Properties;
using Bytescout.Watermarking.Presets;

internal class DiagonalWatermarkDialog : Form
{
	/// <summary>
	/// Mutated in place by every handler and passed to TextEditor, so the caller's preset object
	/// holds the edits.
	/// </summary>
	private readonly TextFitsPageDiagonal _preset;

	private readonly Config _config;

	private System.ComponentModel.IContainer _components;

	private System.Windows.Forms.TextBox _watermarkText;

	private System.Windows.Forms.Label _fontLabel;

	private Bytescout.Watermarking.GUI.FontControl _fontControl;

	private System.Windows.Forms.TabControl _tabControl;

	private System.Windows.Forms.TabPage _textTabPage;

	private System.Windows.Forms.TabPage _marginsTabPage;

	private System.Windows.Forms.Panel _bottomPanel;

	private System.Windows.Forms.Button _okButton;

	private System.Windows.Forms.Button _editTextButton;

	private System.Windows.Forms.Button _helpButton;

	private System.Windows.Forms.ComboBox _orientation;

	private System.Windows.Forms.Label _orientationLabel;

	private System.Windows.Forms.GroupBox _marginsGroup;

	private System.Windows.Forms.Label _marginUnitsLabel;

	private System.Windows.Forms.ComboBox _marginUnits;

	private System.Windows.Forms.NumericUpDown _right;

	private System.Windows.Forms.NumericUpDown _bottom;

	private System.Windows.Forms.NumericUpDown _top;

	private System.Windows.Forms.NumericUpDown _left;

	private System.Windows.Forms.Label _rightLabel;

	private System.Windows.Forms.Label _bottomLabel;

	private System.Windows.Forms.Label _leftLabel;

	private System.Windows.Forms.Label _topLabel;

	public DiagonalWatermarkDialog(TextFitsPageDiagonal preset, Config config)
	{
		_preset = preset;
		_config = config;
		// Controls exist only after InitializeComponent, and LocalizeForm must follow it to
		// replace the "$..." placeholder texts.
		InitializeComponent();
		Startup.Translator.LocalizeForm(this);
		// Each item's index is cast straight to DiagonalOrientation, so the add order must match
		// that enum's numeric values.
		_orientation.Items.Add(Startup.Translator.GetString("Diagonal - /", "Diagonal - /"));
		_orientation.Items.Add(Startup.Translator.GetString("Diagonal - \\", "Diagonal - \\"));
		// Same index-to-enum rule as the orientation list, here for WatermarkMarginUnits.
		_marginUnits.Items.Add(Startup.Translator.GetString("Percent", "Percent"));
		_marginUnits.Items.Add(Startup.Translator.GetString("Inches", "Inches"));
		_watermarkText.Text = preset.Text;
		_fontControl.Font = preset.Font;
		_orientation.SelectedIndex = (int)preset.Orientation;
		_marginUnits.SelectedIndex = (int)preset.Margins.Units;
		// NumericUpDown throws ArgumentOutOfRangeException for values outside its bounds of -10000
		// to 10000 set in InitializeComponent.
		_left.Value = (decimal)preset.Margins.Left;
		_top.Value = (decimal)preset.Margins.Top;
		_right.Value = (decimal)preset.Margins.Right;
		_bottom.Value = (decimal)preset.Margins.Bottom;
		// Handlers are attached after the initial values are loaded, so filling the controls does
		// not write back into the preset or config.
		_watermarkText.TextChanged += OnTextChanged;
		_fontControl.FontChanged += OnFontChanged;
		_orientation.SelectedIndexChanged += OnOrientationChanged;
		_marginUnits.SelectedIndexChanged += OnMarginUnitsChanged;
		_left.ValueChanged += OnLeftChanged;
		_top.ValueChanged += OnTopChanged;
		_right.ValueChanged += OnRightChanged;
		_bottom.ValueChanged += OnBottomChanged;
	}

	private void OnTextChanged(object o, EventArgs e)
	{
		_preset.Text = _watermarkText.Text;
		_config.WatermarkText = _preset.Text;
	}

	private void OnFontChanged(object o, EventArgs e)
	{
		_preset.Font = _fontControl.Font;
		_config.Font = _preset.Font;
	}

	private void OnOrientationChanged(object o, EventArgs e)
	{
		// Writes happen only when the selection differs from the preset's current value, so
		// reselecting the same entry leaves both untouched.
		if ((int)_preset.Orientation != _orientation.SelectedIndex)
		{
			_preset.Orientation = (DiagonalOrientation)_orientation.SelectedIndex;
			_config.TextFitsPageDiagonalOrientation = _preset.Orientation;
		}
	}

	private void OnMarginUnitsChanged(object o, EventArgs e)
	{
		if ((int)_preset.Margins.Units != _marginUnits.SelectedIndex)
		{
			_preset.Margins.Units = (WatermarkMarginUnits)_marginUnits.SelectedIndex;
			_config.MarginUnits = _preset.Margins.Units;
		}
	}

	private void OnLeftChanged(object o, EventArgs e)
	{
		// The decimal is truncated toward zero by the int cast, so 2.7 becomes 2 and -2.7 becomes
		// -2.
		_preset.Margins.Left = (int)_left.Value;
		_config.LeftMargin = _preset.Margins.Left;
	}

	private void OnTopChanged(object o, EventArgs e)
	{
		_preset.Margins.Top = (int)_top.Value;
		_config.TopMargin = _preset.Margins.Top;
	}

	private void OnRightChanged(object o, EventArgs e)
	{
		_preset.Margins.Right = (int)_right.Value;
		_config.RightMargin = _preset.Margins.Right;
	}

	private void OnBottomChanged(object o, EventArgs e)
	{
		_preset.Margins.Bottom = (int)_bottom.Value;
		_config.BottomMargin = _preset.Margins.Bottom;
	}

	private void EditText(object o, EventArgs e)
	{
		// TextEditor receives the same preset. An accepted result goes into the text box, which
		// raises OnTextChanged and updates the preset and config through that path.
		using (TextEditor textEditor = new TextEditor(_preset))
		{
			textEditor.EditedText = _watermarkText.Text;
			if (textEditor.ShowDialog() == DialogResult.OK)
			{
				_watermarkText.Text = textEditor.EditedText;
			}
		}
	}

	private void InsertMacro(object o, EventArgs e)
	{
		// Chooses the inserted text from the menu item: its Text when Tag is null, a Macro's
		// QuotedName, or a string pair's Value. Any other sender or tag inserts nothing.
		string value = null;
		ToolStripMenuItem item = o as ToolStripMenuItem;
		if (item != null)
		{
			if (item.Tag == null)
			{
				value = item.Text;
			}
			else if (item.Tag is Macro)
			{
				value = ((Macro)item.Tag).QuotedName;
			}
			else if (item.Tag is System.Collections.Generic.KeyValuePair<string, string>)
			{
				value = ((System.Collections.Generic.KeyValuePair<string, string>)item.Tag).Value;
			}
		}
		if (!string.IsNullOrEmpty(value))
		{
			_watermarkText.SelectedText = value;
			// Replacing SelectedText leaves the caret after the inserted text. The caret is saved
			// here and restored after Focus so it stays in that spot.
			int selectionStart = _watermarkText.SelectionStart;
			int selectionLength = _watermarkText.SelectionLength;
			_watermarkText.Focus();
			_watermarkText.SelectionStart = selectionStart;
			_watermarkText.SelectionLength = selectionLength;
		}
	}

	private void OnHelpClick(object o, EventArgs e)
	{
		// Help only raises Startup.PreviewHandler when one is set; otherwise the click does nothing.
		if (Startup.PreviewHandler != null)
		{
			Startup.PreviewHandler(this, EventArgs.Empty);
		}
	}

	private void OnTextDoubleClick(object o, EventArgs e)
	{
		// Double-clicking the text runs the same editor path as the edit button.
		EditText(this, EventArgs.Empty);
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing && _components != null)
		{
			_components.Dispose();
		}
		base.Dispose(disposing);
	}

	/// <summary>
	/// Builds two tabs, Text and Margins, plus a bottom bar. The OK button serves as both
	/// AcceptButton and CancelButton, so Enter and Esc both close with DialogResult.OK.
	/// </summary>
	private void InitializeComponent()
	{
		_watermarkText = new System.Windows.Forms.TextBox();
		_fontLabel = new System.Windows.Forms.Label();
		_tabControl = new System.Windows.Forms.TabControl();
		_textTabPage = new System.Windows.Forms.TabPage();
		_orientation = new System.Windows.Forms.ComboBox();
		_orientationLabel = new System.Windows.Forms.Label();
		_editTextButton = new System.Windows.Forms.Button();
		_fontControl = new Bytescout.Watermarking.GUI.FontControl();
		_marginsTabPage = new System.Windows.Forms.TabPage();
		_marginsGroup = new System.Windows.Forms.GroupBox();
		_marginUnitsLabel = new System.Windows.Forms.Label();
		_marginUnits = new System.Windows.Forms.ComboBox();
		_right = new System.Windows.Forms.NumericUpDown();
		_bottom = new System.Windows.Forms.NumericUpDown();
		_top = new System.Windows.Forms.NumericUpDown();
		_left = new System.Windows.Forms.NumericUpDown();
		_rightLabel = new System.Windows.Forms.Label();
		_bottomLabel = new System.Windows.Forms.Label();
		_leftLabel = new System.Windows.Forms.Label();
		_topLabel = new System.Windows.Forms.Label();
		_bottomPanel = new System.Windows.Forms.Panel();
		_helpButton = new System.Windows.Forms.Button();
		_okButton = new System.Windows.Forms.Button();
		_tabControl.SuspendLayout();
		_textTabPage.SuspendLayout();
		_marginsTabPage.SuspendLayout();
		_marginsGroup.SuspendLayout();
		((System.ComponentModel.ISupportInitialize)_right).BeginInit();
		((System.ComponentModel.ISupportInitialize)_bottom).BeginInit();
		((System.ComponentModel.ISupportInitialize)_top).BeginInit();
		((System.ComponentModel.ISupportInitialize)_left).BeginInit();
		_bottomPanel.SuspendLayout();
		this.SuspendLayout();
		_watermarkText.AcceptsReturn = true;
		_watermarkText.Anchor = (AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top);
		_watermarkText.Location = new System.Drawing.Point(100, 10);
		_watermarkText.Margin = new System.Windows.Forms.Padding(3, 10, 6, 3);
		_watermarkText.Multiline = true;
		_watermarkText.Name = "_watermarkText";
		_watermarkText.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
		_watermarkText.Size = new System.Drawing.Size(258, 52);
		_watermarkText.TabIndex = 1;
		_watermarkText.DoubleClick += this.OnTextDoubleClick;
		_fontLabel.Location = new System.Drawing.Point(3, 78);
		_fontLabel.Name = "_font";
		_fontLabel.Size = new System.Drawing.Size(91, 13);
		_fontLabel.TabIndex = 28;
		_fontLabel.Text = "$TextEditor_Font";
		_fontLabel.TextAlign = ContentAlignment.MiddleLeft;
		_tabControl.Controls.Add(_textTabPage);
		_tabControl.Controls.Add(_marginsTabPage);
		_tabControl.Dock = DockStyle.Fill;
		_tabControl.Location = new System.Drawing.Point(6, 6);
		_tabControl.Name = "_tabControl";
		_tabControl.SelectedIndex = 0;
		_tabControl.Size = new System.Drawing.Size(372, 211);
		_tabControl.TabIndex = 0;
		_textTabPage.BackColor = System.Drawing.SystemColors.Control;
		_textTabPage.Controls.Add(_orientation);
		_textTabPage.Controls.Add(_orientationLabel);
		_textTabPage.Controls.Add(_editTextButton);
		_textTabPage.Controls.Add(_watermarkText);
		_textTabPage.Controls.Add(_fontControl);
		_textTabPage.Controls.Add(_fontLabel);
		_textTabPage.Location = new System.Drawing.Point(4, 22);
		_textTabPage.Name = "_textPropertiesTabPage";
		_textTabPage.Size = new System.Drawing.Size(364, 185);
		_textTabPage.TabIndex = 0;
		_textTabPage.Text = "$TextEditor_Text";
		_orientation.Anchor = (AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top);
		_orientation.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
		_orientation.FormattingEnabled = true;
		_orientation.Location = new System.Drawing.Point(100, 107);
		_orientation.Name = "_orientation";
		_orientation.Size = new System.Drawing.Size(258, 21);
		_orientation.TabIndex = 6;
		_orientationLabel.Location = new System.Drawing.Point(3, 110);
		_orientationLabel.Name = "_orientationLabel";
		_orientationLabel.Size = new System.Drawing.Size(91, 13);
		_orientationLabel.TabIndex = 57;
		_orientationLabel.Text = "$Diagonal_Orientation";
		_editTextButton.Location = new System.Drawing.Point(3, 10);
		_editTextButton.Name = "_editWatermarkTextButton";
		_editTextButton.Size = new System.Drawing.Size(91, 23);
		_editTextButton.TabIndex = 0;
		_editTextButton.Text = "$TextEditor_Text";
		_editTextButton.UseVisualStyleBackColor = true;
		_editTextButton.Click += this.EditText;
		_fontControl.Anchor = (AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top);
		_fontControl.BackColor = System.Drawing.Color.White;
		_fontControl.BorderStyle = Bytescout.Watermarking.GUI.CustomBorderStyle.Flat;
		_fontControl.Cursor = Cursors.Hand;
		_fontControl.IgnoreFontSize = true;
		_fontControl.Location = new System.Drawing.Point(100, 73);
		_fontControl.Margin = new System.Windows.Forms.Padding(3, 3, 6, 3);
		_fontControl.Name = "_baselineOriginX";
		_fontControl.Size = new System.Drawing.Size(258, 23);
		_fontControl.TabIndex = 2;
		_marginsTabPage.BackColor = System.Drawing.SystemColors.Control;
		_marginsTabPage.Controls.Add(_marginsGroup);
		_marginsTabPage.Location = new System.Drawing.Point(4, 22);
		_marginsTabPage.Name = "_marginsTabPage";
		_marginsTabPage.Padding = new System.Windows.Forms.Padding(3);
		_marginsTabPage.Size = new System.Drawing.Size(364, 185);
		_marginsTabPage.TabIndex = 2;
		_marginsTabPage.Text = "$Watermark_Margins";
		_marginsGroup.Anchor = (AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top);
		_marginsGroup.Controls.Add(_marginUnitsLabel);
		_marginsGroup.Controls.Add(_marginUnits);
		_marginsGroup.Controls.Add(_right);
		_marginsGroup.Controls.Add(_bottom);
		_marginsGroup.Controls.Add(_top);
		_marginsGroup.Controls.Add(_left);
		_marginsGroup.Controls.Add(_rightLabel);
		_marginsGroup.Controls.Add(_bottomLabel);
		_marginsGroup.Controls.Add(_leftLabel);
		_marginsGroup.Controls.Add(_topLabel);
		_marginsGroup.Location = new System.Drawing.Point(6, 6);
		_marginsGroup.Name = "_pageMargins";
		_marginsGroup.Size = new System.Drawing.Size(352, 104);
		_marginsGroup.TabIndex = 7;
		_marginsGroup.TabStop = false;
		_marginsGroup.Text = "$Margins";
		_marginUnitsLabel.Location = new System.Drawing.Point(6, 22);
		_marginUnitsLabel.Name = "_marginUnitsLabel";
		_marginUnitsLabel.Size = new System.Drawing.Size(58, 13);
		_marginUnitsLabel.TabIndex = 53;
		_marginUnitsLabel.Text = "$Margins_Units";
		_marginUnitsLabel.TextAlign = ContentAlignment.TopRight;
		_marginUnits.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
		_marginUnits.FormattingEnabled = true;
		_marginUnits.Location = new System.Drawing.Point(70, 19);
		_marginUnits.Name = "_marginType";
		_marginUnits.Size = new System.Drawing.Size(168, 21);
		_marginUnits.TabIndex = 0;
		_right.Location = new System.Drawing.Point(70, 72);
		_right.Maximum = new decimal(new int[4] { 10000, 0, 0, 0 });
		_right.Minimum = new decimal(new int[4] { 10000, 0, 0, -2147483648 });
		_right.Name = "_right";
		_right.Size = new System.Drawing.Size(53, 20);
		_right.TabIndex = 3;
		_bottom.Location = new System.Drawing.Point(185, 72);
		_bottom.Maximum = new decimal(new int[4] { 10000, 0, 0, 0 });
		_bottom.Minimum = new decimal(new int[4] { 10000, 0, 0, -2147483648 });
		_bottom.Name = "_bottom";
		_bottom.Size = new System.Drawing.Size(53, 20);
		_bottom.TabIndex = 4;
		_top.Location = new System.Drawing.Point(185, 46);
		_top.Maximum = new decimal(new int[4] { 10000, 0, 0, 0 });
		_top.Minimum = new decimal(new int[4] { 10000, 0, 0, -2147483648 });
		_top.Name = "_top";
		_top.Size = new System.Drawing.Size(53, 20);
		_top.TabIndex = 2;
		_left.Location = new System.Drawing.Point(70, 46);
		_left.Maximum = new decimal(new int[4] { 10000, 0, 0, 0 });
		_left.Minimum = new decimal(new int[4] { 10000, 0, 0, -2147483648 });
		_left.Name = "_left";
		_left.Size = new System.Drawing.Size(53, 20);
		_left.TabIndex = 1;
		_rightLabel.Location = new System.Drawing.Point(129, 74);
		_rightLabel.Name = "_rightLabel";
		_rightLabel.Size = new System.Drawing.Size(50, 13);
		_rightLabel.TabIndex = 47;
		_rightLabel.Text = "$Margins_Right";
		_rightLabel.TextAlign = ContentAlignment.TopRight;
		_bottomLabel.Location = new System.Drawing.Point(6, 74);
		_bottomLabel.Name = "_bottomLabel";
		_bottomLabel.Size = new System.Drawing.Size(58, 13);
		_bottomLabel.TabIndex = 46;
		_bottomLabel.Text = "$Margins_Bottom";
		_bottomLabel.TextAlign = ContentAlignment.TopRight;
		_leftLabel.Location = new System.Drawing.Point(6, 48);
		_leftLabel.Name = "_leftLabel";
		_leftLabel.Size = new System.Drawing.Size(58, 13);
		_leftLabel.TabIndex = 44;
		_leftLabel.Text = "$Margins_Left";
		_leftLabel.TextAlign = ContentAlignment.TopRight;
		_topLabel.Location = new System.Drawing.Point(129, 48);
		_topLabel.Name = "_topLabel";
		_topLabel.Size = new System.Drawing.Size(50, 13);
		_topLabel.TabIndex = 45;
		_topLabel.Text = "$Margins_Top";
		_topLabel.TextAlign = ContentAlignment.TopRight;
		_bottomPanel.Controls.Add(_helpButton);
		_bottomPanel.Controls.Add(_okButton);
		_bottomPanel.Dock = DockStyle.Bottom;
		_bottomPanel.Location = new System.Drawing.Point(6, 217);
		_bottomPanel.Name = "_bottomPanel";
		_bottomPanel.Size = new System.Drawing.Size(372, 35);
		_bottomPanel.TabIndex = 1;
		_helpButton.Anchor = (AnchorStyles.Left | AnchorStyles.Bottom);
		_helpButton.Font = new System.Drawing.Font("Tahoma", 8.25f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, (byte)204);
		_helpButton.Image = (System.Drawing.Image)Resources.dcf;
		_helpButton.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
		_helpButton.Location = new System.Drawing.Point(3, 9);
		_helpButton.Name = "_helpBtn";
		_helpButton.Size = new System.Drawing.Size(190, 23);
		_helpButton.TabIndex = 0;
		_helpButton.Text = "$TextEditor_Help";
		_helpButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
		_helpButton.UseVisualStyleBackColor = true;
		_helpButton.Click += this.OnHelpClick;
		_okButton.Anchor = (AnchorStyles.Right | AnchorStyles.Bottom);
		_okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
		_okButton.Location = new System.Drawing.Point(297, 9);
		_okButton.Name = "_okBtn";
		_okButton.Size = new System.Drawing.Size(75, 23);
		_okButton.TabIndex = 1;
		_okButton.Text = "$TextEditor_Ok";
		_okButton.UseVisualStyleBackColor = true;
		this.AcceptButton = _okButton;
		this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		this.CancelButton = _okButton;
		this.ClientSize = new System.Drawing.Size(384, 258);
		this.Controls.Add(_tabControl);
		this.Controls.Add(_bottomPanel);
		this.MaximizeBox = false;
		this.MinimizeBox = false;
		this.Name = "TextFitsPageDiagonalControl";
		this.Padding = new System.Windows.Forms.Padding(6);
		this.ShowIcon = false;
		this.ShowInTaskbar = false;
		this.StartPosition = FormStartPosition.CenterParent;
		this.Text = "$Watermark_TextFitsPageDiagonal";
		_tabControl.ResumeLayout(false);
		_textTabPage.ResumeLayout(false);
		_textTabPage.PerformLayout();
		_marginsTabPage.ResumeLayout(false);
		_marginsGroup.ResumeLayout(false);
		((System.ComponentModel.ISupportInitialize)_right).EndInit();
		((System.ComponentModel.ISupportInitialize)_bottom).EndInit();
		((System.ComponentModel.ISupportInitialize)_top).EndInit();
		((System.ComponentModel.ISupportInitialize)_left).EndInit();
		_bottomPanel.ResumeLayout(false);
		this.ResumeLayout(false);
	}
}
