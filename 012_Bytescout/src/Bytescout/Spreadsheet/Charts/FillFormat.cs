using System;
using System.Drawing;
using Bytescout.Spreadsheet.Constants;

namespace Bytescout.Spreadsheet.Charts
{
    /// <summary>
    /// User can specify
    /// Back ground color
    /// Fore ground color
    /// Pattern
    /// <seealso cref="PatternStyle"/>
    /// </summary>
	public class FillFormat
	{

        /// <summary>
        /// Gets or sets the color of the back.
        /// </summary>
        /// <value>The color of the back.</value>
        public ColorFormat BackColor
        {
            get { return backColor; }
            set { backColor = value; }
        }

        /// <summary>
        /// Gets or sets the color of the fore.
        /// </summary>
        /// <value>The color of the fore.</value>
        public ColorFormat ForeColor
        {
            get { return foreColor; }
            set { foreColor = value; }
        }

        /// <summary>
        /// Gets or sets the pattern.
        /// </summary>
        /// <value>The pattern.</value>
        public PatternStyle Pattern
        {
            get { return pattern; }
            set { pattern = value; }
        }

        /// <summary>
        /// Serves as a hash function for a particular type.
        /// </summary>
        /// <returns>
        /// A hash code for the current <see cref="T:System.Object"/>.
        /// </returns>
        public override int GetHashCode()
        {
            return backColor.Color.GetHashCode() ^
                foreColor.Color.GetHashCode() ^ pattern.GetHashCode();
        }

        /// <summary>
        /// Implements the operator ==.
        /// </summary>
        /// <param name="left">The left.</param>
        /// <param name="right">The right.</param>
        /// <returns>The result of the operator.</returns>
        public static bool operator ==(FillFormat left, FillFormat right)
        {
            if(left == (object)null && right == (object)null)
                return true;
            if (left == (object)null)
                return false;
            if (right == (object)null)
                return false;
            if (Object.ReferenceEquals(left, right))
                return true;
            if (left.backColor.Color != right.backColor.Color)
                return false;
            if (left.foreColor.Color != right.foreColor.Color)
                return false;
            if (left.pattern != right.pattern)
                return false;
            return true;
        }

        /// <summary>
        /// Implements the operator !=.
        /// </summary>
        /// <param name="left">The left.</param>
        /// <param name="right">The right.</param>
        /// <returns>The result of the operator.</returns>
        public static bool operator !=(FillFormat left, FillFormat right)
        {
            return !(left == right);
        }

        /// <summary>
        /// Determines whether the specified <see cref="T:System.Object"/> is equal to the current <see cref="T:System.Object"/>.
        /// </summary>
        /// <param name="obj">The <see cref="T:System.Object"/> to compare with the current <see cref="T:System.Object"/>.</param>
        /// <returns>
        /// true if the specified <see cref="T:System.Object"/> is equal to the current <see cref="T:System.Object"/>; otherwise, false.
        /// </returns>
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            FillFormat fill = obj as FillFormat;
            if(fill == null)
                return false;
            return this == fill;
        }

        ColorFormat backColor = new ColorFormat(
            SystemColors.WindowText, -4105);
        ColorFormat foreColor = new ColorFormat(
            SystemColors.Window, -4105);
        PatternStyle pattern = PatternStyle.Solid;
        
	}
}
