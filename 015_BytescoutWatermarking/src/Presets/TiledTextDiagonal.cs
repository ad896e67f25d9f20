namespace Bytescout.Watermarking.Presets
{
	/// <summary>
	///	Represents a watermark that adds a text that is tiled across the whole page and is rotated diagonally.
	///	This watermark is a particular case of TextWatermark class. It uses TextWatermark's properties and API for watermark configuration.
	/// </summary>
	public class TiledTextDiagonal : TiledText
	{
		/// <summary>
		/// Gets or sets the direction to which text is rotated.
		/// </summary>
		[System.ComponentModel.DefaultValue(TextRotation.Counterclockwise)]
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
					Angle = 45;
				else
					Angle = -45;
			}
		}

		private TextRotation _textRotation = TextRotation.Counterclockwise;

		/// <summary>
		/// Initializes an instance of Tiled Text Preset class.
		/// </summary>
		public TiledTextDiagonal()
			: base("")
		{
			Angle = -45;
		}

		/// <summary>
		/// Initializes an instance of Tiled Text Preset class.
		/// </summary>
		/// <param name="text">Watermark text.</param>
		public TiledTextDiagonal(string text)
			: base(text)
		{
			Angle = -45;
		}
	}
}
