using System;
using System.Drawing;
using System.Windows.Forms;
using Bytescout.Watermarking;
using Bytescout.Watermarking.GUI;
using Bytescout.Watermarking.Presets;

/// <summary>
/// Advanced settings of the diagonal stamp preset, as StampSettingsForm is for the vertical one,
/// with the diagonal orientation in place of the rotation direction. Edits go to the stamp and
/// the config at once; the dialog closes with OK.
/// </summary>
internal class StampSettingsForm2 : Form
{
	public StampSettingsForm2(StampFitsPageDiagonal stamp, Config config)
	{
		Text = Startup.Translator.GetString("StampSettings", "Stamp");
		FormBorderStyle = FormBorderStyle.FixedDialog;
		StartPosition = FormStartPosition.CenterParent;
		MinimizeBox = MaximizeBox = ShowInTaskbar = false;
		ClientSize = new Size(420, 330);

		TableLayoutPanel table = new TableLayoutPanel();
		table.Dock = DockStyle.Fill;
		table.Padding = new Padding(8);
		table.ColumnCount = 2;
		table.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 130));
		table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));

		StampComboBox cmbImage = new StampComboBox();
		cmbImage.DropDownStyle = ComboBoxStyle.DropDownList;
		NumericUpDown numTransparency = new NumericUpDown();
		TrackBar[] colorize = { new TrackBar(), new TrackBar(), new TrackBar() };
		foreach (TrackBar t in colorize)
		{
			t.Maximum = 255;
			t.TickFrequency = 32;
		}
		ComboBox cmbOrientation = new ComboBox();
		cmbOrientation.DropDownStyle = ComboBoxStyle.DropDownList;
		// items follow DiagonalOrientation
		cmbOrientation.Items.AddRange(new object[] { Constants.FromBottomLeftToTopRight, Constants.FromTopLeftToBottomRight });
		NumericUpDown[] margins = { new NumericUpDown(), new NumericUpDown(), new NumericUpDown(), new NumericUpDown() };

		Control[] controls = { cmbImage, numTransparency, colorize[0], colorize[1], colorize[2], cmbOrientation, margins[0], margins[1], margins[2], margins[3] };
		string[] labels = { "Image", Constants.Transparency, "Red", "Green", "Blue", "Orientation", Constants.Left + ", %", Constants.Top + ", %", Constants.Right + ", %", Constants.Bottom + ", %" };
		for (int i = 0; i < controls.Length; i++)
		{
			Label l = new Label();
			l.Text = Startup.Translator.GetString(labels[i], labels[i]);
			l.AutoSize = true;
			l.Anchor = AnchorStyles.Left;
			controls[i].Anchor = AnchorStyles.Left | AnchorStyles.Right;
			table.RowCount++;
			table.Controls.Add(l, 0, i);
			table.Controls.Add(controls[i], 1, i);
		}

		Button okButton = new Button();
		okButton.Text = "OK";
		okButton.DialogResult = DialogResult.OK;
		AcceptButton = okButton;
		FlowLayoutPanel buttons = new FlowLayoutPanel();
		buttons.Dock = DockStyle.Bottom;
		buttons.Height = 36;
		buttons.FlowDirection = FlowDirection.RightToLeft;
		buttons.Controls.Add(okButton);
		Controls.Add(table);
		Controls.Add(buttons);

		foreach (StampComboBoxItem item in cmbImage.Items)
			if (item.name == stamp.ImageFile)
				cmbImage.SelectedItem = item;
		numTransparency.Value = stamp.Transparency;
		colorize[0].Value = stamp.ColorizeRed;
		colorize[1].Value = stamp.ColorizeGreen;
		colorize[2].Value = stamp.ColorizeBlue;
		cmbOrientation.SelectedIndex = (int)stamp.Orientation;
		margins[0].Value = stamp.Margins.Left;
		margins[1].Value = stamp.Margins.Top;
		margins[2].Value = stamp.Margins.Right;
		margins[3].Value = stamp.Margins.Bottom;

		cmbImage.SelectedIndexChanged += delegate
		{
			stamp.ImageFile = ((StampComboBoxItem)cmbImage.SelectedItem).name;
			config.StampImage = stamp.ImageFile;
		};
		numTransparency.ValueChanged += delegate { stamp.Transparency = (int)numTransparency.Value; config.Transparency = stamp.Transparency; };
		colorize[0].ValueChanged += delegate { stamp.ColorizeRed = colorize[0].Value; config.ColorizeRed = stamp.ColorizeRed; };
		colorize[1].ValueChanged += delegate { stamp.ColorizeGreen = colorize[1].Value; config.ColorizeGreen = stamp.ColorizeGreen; };
		colorize[2].ValueChanged += delegate { stamp.ColorizeBlue = colorize[2].Value; config.ColorizeBlue = stamp.ColorizeBlue; };
		cmbOrientation.SelectedIndexChanged += delegate
		{
			stamp.Orientation = (DiagonalOrientation)cmbOrientation.SelectedIndex;
			config.StampFitsPageDiagonalOrientation = stamp.Orientation;
		};
		EventHandler marginChanged = delegate
		{
			stamp.Margins.Left = (int)margins[0].Value;
			stamp.Margins.Top = (int)margins[1].Value;
			stamp.Margins.Right = (int)margins[2].Value;
			stamp.Margins.Bottom = (int)margins[3].Value;
			stamp.Margins.Units = WatermarkMarginUnits.Percents;
			config.LeftMargin = stamp.Margins.Left;
			config.TopMargin = stamp.Margins.Top;
			config.RightMargin = stamp.Margins.Right;
			config.BottomMargin = stamp.Margins.Bottom;
			config.MarginUnits = stamp.Margins.Units;
		};
		foreach (NumericUpDown m in margins)
			m.ValueChanged += marginChanged;

		Startup.Translator.LocalizeForm(this);
	}
}
