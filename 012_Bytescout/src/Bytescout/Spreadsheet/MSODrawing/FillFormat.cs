/*
 * Holds the fill settings of a drawing shape: fill kind, back and fore colours, gradient style and
 * variant, tint, angle, degree, visibility and transparency. Colours, visibility and transparency
 * are set directly, while OneColorGradient, TwoColorGradient and Solid set several fields in one
 * call so that the derived values (fillKind, gradientAngle, gradientVariant, gradientTint) match
 * the chosen style. GradientColorType, GradientStyle, GradientDegree and GradientVariant have no
 * setters and change only through the two gradient methods. Any field that the last call leaves
 * alone keeps its earlier value.
 */
using System.Drawing;

namespace Bytescout.Spreadsheet.MSODrawing
{
    public class FillFormat : IFillFormat
    {
        /// <summary>
        /// Keeps the enum's default value until Solid, a gradient method or the internal FillKind
        /// setter assigns it.
        /// </summary>
        private ColorIndex fillKind;
        /// <summary>
        /// Only the DiagonalDown, DiagonalUp and Vertical styles assign this field. Horizontal,
        /// FromCenter and FromCorner leave the angle from an earlier call or from the GradientAngle
        /// setter.
        /// </summary>
        private double gradientAngle;
        private double gradientDegree;
        private double transparency;
        private int gradientVariant;
        /// <summary>
        /// False by default, so a new fill is hidden until Visible is set to true.
        /// </summary>
        private bool visible;
        private Color backColor = SystemColors.WindowText;
        private Color foreColor = SystemColors.Window;
        private GradientColorType gradientColorType = GradientColorType.TwoColors;
        private GradientStyle gradientStyle = GradientStyle.Horizontal;
        /// <summary>
        /// Starts at 100. TwoColorGradient replaces it only when the clamped variant is 3 or 4.
        /// </summary>
        private int gradientTint = 100;

        public System.Drawing.Color BackColor
        {
            get
            {
                return backColor;
            }
            set
            {
                backColor = value;
                return;
            }
        }

        public System.Drawing.Color ForeColor
        {
            get
            {
                return foreColor;
            }
            set
            {
                foreColor = value;
                return;
            }
        }

        internal ColorIndex FillKind
        {
            get
            {
                return fillKind;
            }
            set
            {
                fillKind = value;
                return;
            }
        }

        public GradientColorType GradientColorType
        {
            get
            {
                return gradientColorType;
            }
        }

        public double GradientDegree
        {
            get
            {
                return gradientDegree;
            }
        }

        public GradientStyle GradientStyle
        {
            get
            {
                return gradientStyle;
            }
        }

        public int GradientVariant
        {
            get
            {
                return gradientVariant;
            }
        }

        internal double GradientAngle
        {
            get
            {
                return gradientAngle;
            }
            set
            {
                gradientAngle = value;
                return;
            }
        }

        internal int GradientTint
        {
            get
            {
                return gradientTint;
            }
            set
            {
                gradientTint = value;
                return;
            }
        }

        public double Transparency
        {
            get
            {
                return transparency;
            }
            // Clamps into the range 0 to 1: 1.7 is stored as 1, -0.2 as 0, and 0.4 as given.
            set
            {
                if (value > 1)
                {
                    transparency = 1;
                    return;
                }
                if (value < 0)
                {
                    transparency = 0;
                    return;
                }
                transparency = value;
                return;
            }
        }

        public bool Visible
        {
            get
            {
                return visible;
            }
            set
            {
                visible = value;
                return;
            }
        }

        /// <summary>
        /// Switches to a one-colour gradient. It maps the style to a fill kind and, for some
        /// styles, an angle, then clamps Variant and stores Degree without any check.
        /// </summary>
        public void OneColorGradient(GradientStyle GradientStyle, int Variant, double Degree)
        {
            gradientColorType = GradientColorType.OneColor;
            gradientStyle = GradientStyle;
            // FromCenter and FromCorner choose their own shade kinds and keep the angle. The two
            // diagonal styles and Vertical use ShadeScale with fixed angles of -45, -135 and -90.
            switch (GradientStyle)
            {
                case GradientStyle.FromCenter:
                    fillKind = ColorIndex.ShadeShape;
                    break;
                case GradientStyle.FromCorner:
                    fillKind = ColorIndex.ShadeCenter;
                    break;
                case GradientStyle.DiagonalDown:
                    fillKind = ColorIndex.ShadeScale;
                    gradientAngle = -45;
                    break;
                case GradientStyle.DiagonalUp:
                    fillKind = ColorIndex.ShadeScale;
                    gradientAngle = -135;
                    break;
                case GradientStyle.Vertical:
                    fillKind = ColorIndex.ShadeScale;
                    gradientAngle = -90;
                    break;
                // Horizontal and every other style fall here: ShadeScale, with gradientAngle left
                // unchanged.
                default:
                    fillKind = ColorIndex.ShadeScale;
                    break;
            }
            // Clamps the variant. Values of 1 or less become 1, FromCenter allows only 2 beyond
            // that, and other styles cap at 4. For example, Variant 7 with DiagonalUp gives 4,
            // Variant 3 with FromCenter gives 2, and Variant 3 with Vertical stays 3.
            if (Variant <= 1)
            {
                gradientVariant = 1;
            }
            else if (GradientStyle == GradientStyle.FromCenter)
            {
                gradientVariant = 2;
            }
            else if (Variant >= 4)
            {
                gradientVariant = 4;
            }
            else
            {
                gradientVariant = Variant;
            }
            gradientDegree = Degree;
        }

        /// <summary>
        /// Applies the same style mapping and variant clamp as OneColorGradient but marks the
        /// gradient as two-colour, leaves gradientDegree untouched and derives the tint from the
        /// variant.
        /// </summary>
        public void TwoColorGradient(GradientStyle GradientStyle, int Variant)
        {
            gradientColorType = GradientColorType.TwoColors;
            gradientStyle = GradientStyle;
            switch (GradientStyle)
            {
                case GradientStyle.FromCenter:
                    fillKind = ColorIndex.ShadeShape;
                    break;
                case GradientStyle.FromCorner:
                    fillKind = ColorIndex.ShadeCenter;
                    break;
                case GradientStyle.DiagonalDown:
                    fillKind = ColorIndex.ShadeScale;
                    gradientAngle = -45;
                    break;
                case GradientStyle.DiagonalUp:
                    fillKind = ColorIndex.ShadeScale;
                    gradientAngle = -135;
                    break;
                case GradientStyle.Vertical:
                    fillKind = ColorIndex.ShadeScale;
                    gradientAngle = -90;
                    break;
                default:
                    fillKind = ColorIndex.ShadeScale;
                    break;
            }
            if (Variant <= 1)
            {
                gradientVariant = 1;
            }
            else if (GradientStyle == GradientStyle.FromCenter)
            {
                gradientVariant = 2;
            }
            else if (Variant >= 4)
            {
                gradientVariant = 4;
            }
            else
            {
                gradientVariant = Variant;
            }
            // Variant 3 sets tint -50 and variant 4 sets +50. Variants 1 and 2 keep whatever tint
            // was there before, which is 100 on a new instance.
            switch (gradientVariant)
            {
                case 3:
                    gradientTint = -50;
                    break;
                case 4:
                    gradientTint = 50;
                    break;
            }
        }

        /// <summary>
        /// Changes only the fill kind. The gradient colour type, style, variant and angle stay as
        /// they were.
        /// </summary>
        public void Solid()
        {
            fillKind = ColorIndex.Solid;
        }
    }
}
