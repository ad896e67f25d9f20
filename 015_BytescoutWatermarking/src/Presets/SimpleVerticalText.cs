/*
 * Draws text turned a quarter turn by restricting the base text watermark's rotation to 90 or -90
 * degrees, chosen through TextRotation.
 */
using System.ComponentModel;

namespace Bytescout.Watermarking.Presets
{
    public class SimpleVerticalText : TextWatermark
    {
        #pragma warning disable 0109
        /// <summary>
        /// Redeclared private so callers of this type cannot set an arbitrary angle.
        /// </summary>
        private new int Angle { get {return base.Angle; } set { base.Angle = value; } }
        #pragma warning restore 0109

        private TextRotation textRotation = TextRotation.Counterclockwise;

        [DefaultValue(TextRotation.Counterclockwise)]
        public TextRotation TextRotation
        {
            set
            {
                this.textRotation = value;

                // Clockwise maps to 90 degrees; every other value maps to -90.
                if (this.textRotation == TextRotation.Clockwise)
                    this.Angle = 90;
                else
                    this.Angle = -90;
            }
            get { return this.textRotation; }
        }

        public SimpleVerticalText() : base("")
        {
            this.Transparency = 25;
            // -90 matches the Counterclockwise default of textRotation.
            this.Angle = -90;
        }

        public SimpleVerticalText(string text) : base(text)
        {
            this.Transparency = 25;
            this.Angle = -90;
        }

        public override bool IsValid(out string errorInfo)
        {
            errorInfo = null;

            // Only the text is checked.
            if (string.IsNullOrEmpty(this.Text))
            {
                errorInfo = "Text cannot be empty.";
				return false;
            }

            return true;
        }
    }
}
