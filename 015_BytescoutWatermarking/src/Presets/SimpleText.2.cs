/*
 * Sets up a TextWatermark with Transparency 25 and Angle 0, and makes Angle private through this
 * type so callers of it cannot set it. Empty text is reported as invalid.
 */
using System.Drawing.Text;

namespace Bytescout.Watermarking.Presets
{
	/// <summary>
	/// Simple text watermark example implementation.
	/// </summary>
	public class SimpleText : TextWatermark
	{
		private new int Angle
		{
			get { return base.Angle;}
			set { base.Angle = value; }
		}

		public SimpleText()
			: base("")
		{
			Transparency = 25;
			Angle = 0;
		}

		public SimpleText(string text)
			: base(text)
		{
			Transparency = 25;
			Angle = 0;
		}

		// Implementation of validation test
		public override bool IsValid(out string errorInfo)
		{
			errorInfo = null;
			if (string.IsNullOrEmpty(Text))
			{
				errorInfo = "Please enter the watermark text.";
				return false;
			}

			return true;
		}
	}
}
