using System;

namespace Bytescout.Spreadsheet.Charts
{
    /// <summary>
    /// Description of Layout.
    /// </summary>
    public class Layout
    {
        public Layout()
        {

        }

        /// <summary>
        /// gets or sets a value indicating whether Layout.Auto property is enabled
        /// </summary>
        public bool Auto
        {
            get { return true; }
            set { throw new NotSupportedException(); }
        }

        /// <summary>
        /// Gets or sets the height in points.
        /// </summary>
        /// <value>The height in points.</value>
        public double Height
        {
            get
            {
                return height;
            }
            set
            {
                height = value;
            }
        }

        /// <summary>
        /// Gets or sets the left indent in points.
        /// </summary>
        /// <value>The left indent in points.</value>
        public double Left
        {
            get
            {
                return left;
            }
            set
            {
                left = value;
            }
        }

        /// <summary>
        /// Gets or sets the top indent in points.
        /// </summary>
        /// <value>The top indent in points.</value>
        public double Top
        {
            get
            {
                return top;
            }
            set
            {
                top = value;
            }
        }

        /// <summary>
        /// Gets or sets the width in points.
        /// </summary>
        /// <value>The width in points.</value>
        public double Width
        {
            get
            {
                return width;
            }
            set
            {
                width = value;
            }
        }

        double height;

        double left;

        double top;

        double width;
    }
}
