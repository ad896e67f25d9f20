using System.ComponentModel;

namespace Bytescout.Watermarking.Presets
{
	/// <summary>
	///	Represents a watermark that creates a tiled text pattern that is rotated vertically.
	///	This watermark is a particular case of TextWatermark class and uses its properties as well.
	/// </summary>
	public class TiledTextVertical : TiledText
	{
		/// <summary>
		/// Gets or sets the direction to which text is rotated.
		/// </summary>
		[DefaultValue(TextRotation.Counterclockwise)]
		public TextRotation TextRotation
		{
			get
			{
				return _textRotation;
			}
			set
			{
				_textRotation = value;

				if (_textRotation == TextRotation.Clockwise)
					Angle = 90;
				else
					Angle = -90;
			}
		}

		private TextRotation _textRotation = TextRotation.Counterclockwise;

		/// <summary>
		/// Initializes an instance of Tiled Text Preset class.
		/// </summary>
		public TiledTextVertical()
		{
			Angle = -90;
		}

		/// <summary>
		/// Initializes an instance of Tiled Text Preset class.
		/// </summary>
		/// <param name="text">Watermark text.</param>
		public TiledTextVertical(string text)
			: base(text)
		{
			Angle = -90;
		}
	}
}
