using System;
using System.Windows.Forms;
using Bytescout.Watermarking.GUI;
using Bytescout.Watermarking.Presets;

/// <summary>
/// Dialog of the diagonal tiled text preset: the tiled text settings plus the text rotation.
/// </summary>
internal class TiledTextDialog : TextWatermarkDialog2
{
	public TiledTextDialog(TiledTextDiagonal watermark, Config config)
		: base(watermark, config)
	{
		ComboBox rotationComboBox = new ComboBox();
		rotationComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
		// index 0 is clockwise, 1 counterclockwise
		rotationComboBox.Items.AddRange(new object[] { Constants.Clockwise, Constants.Counterclockwise });
		rotationComboBox.SelectedIndex = watermark.TextRotation == TextRotation.Clockwise ? 0 : 1;
		rotationComboBox.SelectedIndexChanged += delegate
		{
			watermark.TextRotation = rotationComboBox.SelectedIndex == 0 ? TextRotation.Clockwise : TextRotation.Counterclockwise;
			config.VerticalTextRotation = watermark.TextRotation;
		};
		AddRow(Startup.Translator.GetString("Rotation", "Rotation"), rotationComboBox);
	}
}
