using Bytescout.Watermarking.Presets;

namespace Bytescout.Watermarking.GUI
{
	/// <summary>
	/// Options pane of the embossed text fits page preset: the plain preset's pane with embossed text.
	/// </summary>
	public class TextFitsPageEmbossedOptions : TextFitsPageOptions
	{
		public TextFitsPageEmbossedOptions(TextFitsPage watermark, Config cfg)
			: base(watermark, cfg)
		{
			watermark.EmbossedText = true;
		}
	}
}
