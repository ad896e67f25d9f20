/*
 * Holds the settings for a text watermark. The constructor sets defaults: 16-point Helvetica at
 * 0,0, no rotation, a black brush at opacity 50, no pen and Custom location. Clone copies every
 * setting onto a new instance.
 */
using System;

namespace Bytescout.PDF
{
	public class TextWatermark : Watermark
	{
		public TextWatermark(string text)
		{
			// The field is set directly, so a null argument stays null here, while the Text setter
			// would turn it into an empty string.
			this.text = text;
		    this.Font = new Font(StandardFonts.Helvetica, 16);
			this.Left = 0;
			this.Top = 0;
			this.Angle = 0;
			this.Brush = new SolidBrush(new ColorRGB(0, 0, 0)) { Opacity = 50 };
			this.Pen = null;

		    WatermarkLocation = TextWatermarkLocation.Custom;
		}

		private string text;
		public string Text
		{
			get { return text; }
			set { text = value ?? ""; }
		}

		private Font font;
		public Font Font
		{
			get { return font; }
			set 
			{ 
				// Font cannot be null; the setter throws ArgumentNullException instead of storing
				// it.
				if (value == null)
					throw new ArgumentNullException();

				font = value; 
			}
		}

        private float left;
        public float Left
        {
            get { return left; }
            set { left = value; }
        }

        private float top;
        public float Top
        {
            get { return top; }
            set { top = value; }
        }

        private float angle;
        public float Angle
        {
            get { return angle; }
            set { angle = value; }
        }

        private Brush brush;
        public Brush Brush
        {
            get { return brush; }
            set { brush = value; }
        }

        private Pen pen;
        public Pen Pen
        {
            get { return pen; }
            set { pen = value; }
        }

        private TextWatermarkLocation watermarkLocation;
        public TextWatermarkLocation WatermarkLocation
        {
            get { return watermarkLocation; }
            set { watermarkLocation = value; }
        }

		public override object Clone()
		{
            // The clone shares the same Font, Brush and Pen objects as the original, so changing
            // one of those objects affects both watermarks.
            var w = new TextWatermark(text);

            w.Left = Left;
            w.Top = Top;
            w.Angle = Angle;
            w.Font = Font;
            w.Brush = Brush;
		    w.Pen = Pen;
		    w.WatermarkLocation = WatermarkLocation;

		    return w;
		}
	}
}
