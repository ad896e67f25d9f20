using Bytescout.Watermarking.GUI;
using Bytescout.Watermarking.Presets;

/// <summary>
/// Advanced settings of the diagonal Text Fits Page preset (its pane's Advanced button): the
/// diagonal watermark dialog.
/// </summary>
internal class TextWatermarkForm2 : DiagonalWatermarkDialog
{
	public TextWatermarkForm2(TextFitsPageDiagonal preset, Config config)
		: base(preset, config)
	{
	}
}
