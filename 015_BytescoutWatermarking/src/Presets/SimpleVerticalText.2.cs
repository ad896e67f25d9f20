using System.ComponentModel;

namespace Bytescout.Watermarking.Presets
{
	/// <summary>
	/// Describes text rotation options.
	/// </summary>
	public enum TextRotation
	{
		/// <summary>
		/// Clockwise rotation of text.
		/// </summary>
		Clockwise,

		/// <summary>
		/// Counterclockwise rotation of text.
		/// </summary>
		Counterclockwise,
	}

	/// <summary>
	/// Managed watermark configuration that allows to draw vertical semitransparent text.
	/// </summary>
	public class SimpleVerticalText: TextWatermark
	{
		/// <summary>
		/// The base Angle is hidden so rotation is chosen only through TextRotation, which writes
		/// the base angle.
		/// </summary>
		new private int Angle 
		{
			get
			{
				return base.Angle;
			}
			set
			{
				base.Angle = value;
			}
		}

		private TextRotation _textRotation = TextRotation.Counterclockwise;

		/// <summary>
		/// The text rotation.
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

				// Clockwise maps to 90 degrees. Any other value maps to -90.
				if (_textRotation == TextRotation.Clockwise)
					base.Angle = 90;
				else
					base.Angle = -90;
			}
		}


		/// <summary>
		/// Initializes a new instance of SimpleVerticalText.
		/// </summary>
		public SimpleVerticalText(): base("")
		{
			Transparency = 25;
			// The TextRotation setter is not run here, so -90 is written directly to match the
			// Counterclockwise field default. Both must change together.
			base.Angle = -90;
		}

		/// <summary>
		/// Initializes a new instance of SimpleVerticalText.
		/// </summary>
		/// <param name="text">The text of watermark.</param>
		public SimpleVerticalText(string text): base(text)
		{
			Transparency = 25;
			base.Angle = -90;
		}

		/// <summary>
		/// Checks if all required parameters were set correctly.
		/// </summary>
		/// <param name="errorInfo">Output parameter which should receive an information message if this method detects some problem.
		/// If nothing wrong is detected, this output parameter should not be set (left as null).</param>
		/// <returns>Returns True if watermark is valid and can be added to images, otherwise - False.</returns>
		public override bool IsValid(out string errorInfo)
		{
			errorInfo = null;
			// Only the text is required by this preset.
			if (string.IsNullOrEmpty(this.Text))
			{
				errorInfo = "Please enter the watermark text.";
				return false;
			}

			return true;

		}
	}
}
