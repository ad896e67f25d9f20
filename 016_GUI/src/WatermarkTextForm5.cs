using Bytescout.Watermarking.GUI;
using Bytescout.Watermarking.Presets;

/// <summary>
/// Advanced settings of the Text Fits Page preset (its pane's Margins button): the text form of
/// that preset.
/// </summary>
internal class WatermarkTextForm5 : WatermarkTextForm
{
	public WatermarkTextForm5(TextFitsPage page, Config config)
		: base(page, config)
	{
	}
}
