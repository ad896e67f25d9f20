using Bytescout.Watermarking.Presets;

namespace Bytescout.Watermarking.GUI
{
	/// <summary>
	/// Options pane of the vertical text fits page preset: the embossed variant's pane with plain text.
	/// </summary>
	public class TextFitsPageVerticalOptions : TextFitsPageVerticalEmbossedOptions
	{
		private readonly TextFitsPageVertical _plainWatermark;

		public TextFitsPageVerticalOptions(TextFitsPageVertical watermark, Config cfg)
			: base(watermark, cfg)
		{
			_plainWatermark = watermark;
			watermark.EmbossedText = false;
		}

		protected override void OnParentChanged(System.EventArgs e)
		{
			// the base pane reloads the preset with embossed text here
			base.OnParentChanged(e);
			_plainWatermark.EmbossedText = false;
		}
	}
}
