/*
 * Holds a chart border's color, palette index, line style and weight, and compares borders by
 * value. Color and ColorIndex are kept in step: setting either one recomputes the other through
 * XLSPallette. Equality and hashing use color, line style and weight, but not the index.
 */
namespace Bytescout.Spreadsheet.Charts
{
    public class Border
    {
        /// <summary>
        /// These defaults pair the -4105 index with SystemColors.WindowText, which is the same pair
        /// the ColorIndex setter stores for that index.
        /// </summary>
        private System.Drawing.Color color = System.Drawing.SystemColors.WindowText;
        private short colorIndex = -4105;
        private Bytescout.Spreadsheet.Constants.BorderLineStyle lineStyle = Bytescout.Spreadsheet.Constants.BorderLineStyle.Continuous;
        private Bytescout.Spreadsheet.Constants.BorderWeight weight = Bytescout.Spreadsheet.Constants.BorderWeight.Hairline;

        /// <summary>
        /// This writes the field directly rather than through the LineStyle setter, so that
        /// setter's check does not run here.
        /// </summary>
        public Border(Bytescout.Spreadsheet.Constants.BorderLineStyle style)
        {
            this.lineStyle = style;
        }

        /// <summary>
        /// Keeps every field default.
        /// </summary>
        internal Border()
        {
        }

        public System.Drawing.Color Color
        {
            get
            {
                return this.color;
            }
            set
            {
                this.color = value;
                // The index is derived from the color, so it holds whatever the palette lookup
                // returns for that color.
                this.colorIndex = Bytescout.Spreadsheet.Constants.XLSPallette.agpv(value);
            }
        }

        public short ColorIndex
        {
            get
            {
                return this.colorIndex;
            }
            set
            {
                // -4105 is kept as is and resets the color to the WindowText default.
                if (value == -4105)
                {
                    this.colorIndex = value;
                    this.color = System.Drawing.SystemColors.WindowText;
                    return;
                }
                // 58 is stored as 57, so reading ColorIndex after setting 58 gives 57.
                if (value == 58)
                {
                    this.colorIndex = 57;
                    this.color = Bytescout.Spreadsheet.Constants.XLSPallette.cwd(57);
                    return;
                }
                // Any other index above 60 throws, while lower values, including 59 and 60, go
                // straight to the palette lookup.
                if (value > 60)
                {
                    throw new Bytescout.Spreadsheet.Charts.SpreadsheetChartException(string.Format(Bytescout.Spreadsheet.ErrorMessages.InvalidPropertyValue, value.ToString(), Bytescout.Spreadsheet.ResourceLookup.GetString(47)));
                }
                this.colorIndex = value;
                this.color = Bytescout.Spreadsheet.Constants.XLSPallette.cwd(value);
            }
        }

        public Bytescout.Spreadsheet.Constants.BorderLineStyle LineStyle
        {
            get
            {
                return this.lineStyle;
            }
            set
            {
                // Double and SlantDashDot throw, and every other style is stored.
                if (value == Bytescout.Spreadsheet.Constants.BorderLineStyle.Double || value == Bytescout.Spreadsheet.Constants.BorderLineStyle.SlantDashDot)
                {
                    throw new Bytescout.Spreadsheet.Charts.SpreadsheetChartException(string.Format(Bytescout.Spreadsheet.ErrorMessages.InvalidPropertyValue, value.ToString(), Bytescout.Spreadsheet.ResourceLookup.GetString(65)));
                }
                this.lineStyle = value;
            }
        }

        public Bytescout.Spreadsheet.Constants.BorderWeight Weight
        {
            get
            {
                return this.weight;
            }
            set
            {
                this.weight = value;
            }
        }

        /// <summary>
        /// Combines the same three fields that == compares, so equal borders hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            return this.color.GetHashCode() ^ this.lineStyle.GetHashCode() ^ this.weight.GetHashCode();
        }

        public static bool operator ==(Border left, Border right)
        {
            // Exactly one null gives false; after that, the next check passes only when both are
            // null, which counts as equal.
            if (object.ReferenceEquals(left, null) ^ object.ReferenceEquals(right, null))
            {
                return false;
            }
            if (object.ReferenceEquals(left, null) || object.ReferenceEquals(right, null))
            {
                return true;
            }
            if (object.ReferenceEquals(left, right))
            {
                return true;
            }
            // Two borders that differ only in colorIndex compare equal.
            if (left.color == right.color && left.lineStyle == right.lineStyle && left.weight == right.weight)
            {
                return true;
            }
            return false;
        }

        public static bool operator !=(Border left, Border right)
        {
            return !(left == right);
        }

        /// <summary>
        /// Null or a non-Border object gives false; otherwise this defers to ==.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!object.ReferenceEquals(obj, null))
            {
                Border border = obj as Border;
                if (!object.ReferenceEquals(border, null))
                {
                    return this == border;
                }
            }
            return false;
        }
    }
}
