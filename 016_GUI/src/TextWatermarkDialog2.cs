using System;
using System.Drawing;
using System.Windows.Forms;
using Bytescout.Watermarking;
using Bytescout.Watermarking.GUI;
using Bytescout.Watermarking.Presets;

/// <summary>
/// Dialog that edits a tiled text watermark in place, as TextWatermarkDialog does for the
/// vertical one: every change goes to the watermark and from it to the config.
/// </summary>
internal class TextWatermarkDialog2 : Form
{
	protected readonly TiledText watermark;
	protected readonly Config config;
	protected readonly TableLayoutPanel table;
	private readonly TextBox textBox;
	private readonly FontControl fontControl;
	private readonly ColorControl colorControl;
	private readonly CheckBox antialiasingCheckBox;
	private readonly ComboBox alignmentComboBox;
	private readonly NumericUpDown transparencyNumericUpDown;
	private readonly TrackBar fillRateTrackBar;

	public TextWatermarkDialog2(TiledText watermark, Config config)
	{
		this.watermark = watermark;
		this.config = config;

		Text = Startup.Translator.GetString("TiledTextSettings", "Tiled Text");
		FormBorderStyle = FormBorderStyle.FixedDialog;
		StartPosition = FormStartPosition.CenterParent;
		MinimizeBox = MaximizeBox = ShowInTaskbar = false;
		ClientSize = new Size(420, 320);

		table = new TableLayoutPanel();
		table.Dock = DockStyle.Fill;
		table.Padding = new Padding(8);
		table.ColumnCount = 2;
		table.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 130));
		table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));

		textBox = new TextBox();
		textBox.Multiline = true;
		textBox.Height = 50;
		fontControl = new FontControl();
		fontControl.BorderStyle = CustomBorderStyle.Flat;
		fontControl.Height = 24;
		colorControl = new ColorControl();
		colorControl.BorderStyle = CustomBorderStyle.Flat;
		colorControl.Height = 24;
		antialiasingCheckBox = new CheckBox();
		alignmentComboBox = new ComboBox();
		alignmentComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
		alignmentComboBox.Items.AddRange(new object[] { Constants.Left, Constants.Center, Constants.Right });
		transparencyNumericUpDown = new NumericUpDown();
		fillRateTrackBar = new TrackBar();
		fillRateTrackBar.Maximum = 100;
		fillRateTrackBar.TickFrequency = 10;

		AddRow(Constants.Text, textBox);
		AddRow(Startup.Translator.GetString("Font", "Font"), fontControl);
		AddRow(Startup.Translator.GetString("Color", "Color"), colorControl);
		AddRow(Startup.Translator.GetString("Antialiasing", "Antialiasing"), antialiasingCheckBox);
		AddRow(Startup.Translator.GetString("Alignment", "Alignment"), alignmentComboBox);
		AddRow(Constants.Transparency, transparencyNumericUpDown);
		AddRow(Startup.Translator.GetString("FillRate", "Fill rate"), fillRateTrackBar);

		Button closeButton = new Button();
		closeButton.Text = "OK";
		closeButton.DialogResult = DialogResult.OK;
		AcceptButton = closeButton;
		CancelButton = closeButton;
		FlowLayoutPanel buttons = new FlowLayoutPanel();
		buttons.Dock = DockStyle.Bottom;
		buttons.Height = 36;
		buttons.FlowDirection = FlowDirection.RightToLeft;
		buttons.Controls.Add(closeButton);
		Controls.Add(table);
		Controls.Add(buttons);

		textBox.Text = watermark.Text;
		fontControl.Font = watermark.Font;
		colorControl.ForeColor = watermark.TextColor;
		antialiasingCheckBox.Checked = watermark.AntialiasedText;
		alignmentComboBox.SelectedIndex = (int)watermark.Alignment;
		transparencyNumericUpDown.Value = watermark.Transparency;
		fillRateTrackBar.Value = watermark.FillRate;

		textBox.TextChanged += delegate { watermark.Text = textBox.Text; config.WatermarkText = watermark.Text; };
		fontControl.FontChanged += delegate { watermark.Font = fontControl.Font; config.Font = watermark.Font; };
		colorControl.ForeColorChanged += delegate { watermark.TextColor = colorControl.ForeColor; config.TextColor = watermark.TextColor; };
		antialiasingCheckBox.CheckedChanged += delegate { watermark.AntialiasedText = antialiasingCheckBox.Checked; config.Antialiasing = watermark.AntialiasedText; };
		alignmentComboBox.SelectedIndexChanged += delegate { watermark.Alignment = (TextAlignment)alignmentComboBox.SelectedIndex; config.TextAlignment = watermark.Alignment; };
		transparencyNumericUpDown.ValueChanged += delegate { watermark.Transparency = (int)transparencyNumericUpDown.Value; config.TextFitsPageTransparency = watermark.Transparency; };
		fillRateTrackBar.ValueChanged += delegate { watermark.FillRate = fillRateTrackBar.Value; config.FillRate = watermark.FillRate; };

		Startup.Translator.LocalizeForm(this);
	}

	protected void AddRow(string label, Control control)
	{
		Label l = new Label();
		l.Text = label;
		l.AutoSize = true;
		l.Anchor = AnchorStyles.Left;
		control.Anchor = AnchorStyles.Left | AnchorStyles.Right;
		table.RowCount++;
		table.Controls.Add(l, 0, table.RowCount - 1);
		table.Controls.Add(control, 1, table.RowCount - 1);
	}
}
