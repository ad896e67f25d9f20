namespace Bytescout.Watermarking.Presets
{
	/// <summary>
	/// Simple text watermark
	/// </summary>
	public class SimpleText : TextWatermark
	{
		private int Angle
		{
			get { return base.Angle; }
			set { base.Angle = value; }
		}

		/// <summary>
		/// Creates a new instance of the SimpleText class.
		/// </summary>
		public SimpleText()
			: base("")
		{
			this.Transparency = 25;
			this.Angle = 0;
		}

		/// <summary>
		/// Creates a new instance of the SimpleText class.
		/// </summary>
		/// <param name="text">Text to use for watermark.</param>
		public SimpleText(string text)
			: base(text)
		{
			this.Transparency = 25;
			this.Angle = 0;
		}

		/// <summary>
		/// Checks whether the specific SimpleText instance is valid and can be applied to the image file.
		/// </summary>
		/// <param name="errorInfo">Text description of validation error.</param>
		/// <returns>True, if the watermark is valid, otherwise - false.</returns>
		public override bool IsValid(out string errorInfo)
		{
			errorInfo = null;

			// checking watermark parameters
			if (string.IsNullOrEmpty(Text))
			{
				errorInfo = "Text property is not set.";
				return false;
			}

			return true;
		}
	}
}
