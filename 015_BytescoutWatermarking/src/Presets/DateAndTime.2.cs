/*
 * Draws the current date, optionally with the time, onto an image by handing the work to one
 * TextAnnotation that this preset owns. Every layout and style property reads and writes that
 * annotation directly, so a setting takes effect at the next ApplyWatermark call and no copy is
 * kept here. ApplyWatermark turns Format into placeholder text, writes it into the annotation and
 * lets the annotation draw. This class passes the placeholders on as they are and does not expand
 * them itself. IsValid accepts any state.
 */
using System.Drawing;

namespace Bytescout.Watermarking.Presets
{
    public class DateAndTime : WatermarkBase
    {
        /// <summary>
        /// Created once per preset and reused on every ApplyWatermark call, so its Text is
        /// overwritten each time.
        /// </summary>
        private readonly TextAnnotation _annotation = new TextAnnotation();
        private DateAndTimeFormat _format;

        /// <summary>
        /// Read only when ApplyWatermark runs, so changing it between calls changes only the next
        /// drawing.
        /// </summary>
        public DateAndTimeFormat Format
        {
            get { return _format; }
            set { _format = value; }
        }

        public WatermarkPlacement Placement
        {
            get { return _annotation.Placement; }
            set { _annotation.Placement = value; }
        }

        public WatermarkMargins Margins
        {
            get { return _annotation.Margins; }
            set { _annotation.Margins = value; }
        }

        public WatermarkFont Font
        {
            get { return _annotation.Font; }
            set { _annotation.Font = value; }
        }

        public Color TextColor
        {
            get { return _annotation.TextColor; }
            set { _annotation.TextColor = value; }
        }

        public TextAlignment Alignment
        {
            get { return _annotation.Alignment; }
            set { _annotation.Alignment = value; }
        }

        public Color BackgroundColor
        {
            get { return _annotation.BackgroundColor; }
            set { _annotation.BackgroundColor = value; }
        }

        public int BackgroundTransparency
        {
            get { return _annotation.BackgroundTransparency; }
            set { _annotation.BackgroundTransparency = value; }
        }

        public bool AntialiasedText
        {
            get { return _annotation.AntialiasedText; }
            set { _annotation.AntialiasedText = value; }
        }

        public WatermarkPadding Padding
        {
            get { return _annotation.Padding; }
            set { _annotation.Padding = value; }
        }

        public int Radius
        {
            get { return _annotation.Radius; }
            set { _annotation.Radius = value; }
        }

        public bool UseAbsolutePositioning
        {
            get { return _annotation.UseAbsolutePositioning; }
            set { _annotation.UseAbsolutePositioning = value; }
        }

        public AbsoluteCoordinateUnits AbsoluteCoordinateUnits
        {
            get { return _annotation.AbsoluteCoordinateUnits; }
            set { _annotation.AbsoluteCoordinateUnits = value; }
        }

        public float AbsoluteX
        {
            get { return _annotation.AbsoluteX; }
            set { _annotation.AbsoluteX = value; }
        }

        public float AbsoluteY
        {
            get { return _annotation.AbsoluteY; }
            set { _annotation.AbsoluteY = value; }
        }

        /// <summary>
        /// Defaults to ShortDate, so a preset built this way draws only the short date placeholder.
        /// </summary>
        public DateAndTime()
        {
            _format = DateAndTimeFormat.ShortDate;
        }

        public DateAndTime(DateAndTimeFormat format)
        {
            _format = format;
        }

        public override void ApplyWatermark(ref Bitmap canvasImage, InputImageFile inputImageFile)
        {
            // With no canvas supplied, it draws straight onto the input file's own image cast to
            // Bitmap, and hands that same object back through the ref parameter.
            if (canvasImage == null) canvasImage = (Bitmap)inputImageFile.Image;
            // Maps each listed format to placeholder text; a value not listed here leaves Text
            // unchanged from before.
            switch (Format)
            {
                case DateAndTimeFormat.ShortDate:
                    _annotation.Text = "{{DATE_SHORT}}";
                    break;
                case DateAndTimeFormat.ShortDateWithTime:
                    _annotation.Text = "{{DATE_SHORT}} {{TIME}}";
                    break;
                case DateAndTimeFormat.LongDate:
                    _annotation.Text = "{{DATE_LONG}}";
                    break;
                case DateAndTimeFormat.LongDateWithTime:
                    _annotation.Text = "{{DATE_LONG}} {{TIME}}";
                    break;
            }

            // The annotation does the drawing itself, including placement, margins, colors and
            // background.
            _annotation.ApplyWatermark(ref canvasImage, inputImageFile);
        }

        /// <summary>
        /// No checks are made; any state passes and the error text is null.
        /// </summary>
        public override bool IsValid(out string errorInfo)
        {
            errorInfo = null;
            return true;
        }

        /// <summary>
        /// Color.FromArgb throws ArgumentException when any component is outside 0 to 255; an alpha
        /// of 0 gives fully transparent text.
        /// </summary>
        public void SetTextColor(int a, int r, int g, int b)
        {
            _annotation.TextColor = Color.FromArgb(a, r, g, b);
        }

        /// <summary>
        /// The same 0 to 255 range applies to each component; a low alpha lets the image show
        /// through behind the text.
        /// </summary>
        public void SetBackgroundColor(int a, int r, int g, int b)
        {
            _annotation.BackgroundColor = Color.FromArgb(a, r, g, b);
        }
    }
}
