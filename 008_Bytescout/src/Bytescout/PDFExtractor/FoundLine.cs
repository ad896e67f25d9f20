/*
 * Holds one detected line's two endpoints, orientation and width. Callers outside the assembly can
 * only read these values, while code inside the assembly sets them through internal setters.
 */
using System.Drawing;
using System.Runtime.InteropServices;

namespace Bytescout.PDFExtractor
{
    ///<summary>
    /// Represents a line found on the image.
    ///</summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class FoundLine : IFoundLine
    {
        /// <summary>
        /// Both endpoints stay PointF.Empty, which is (0,0), until an internal setter assigns them.
        /// </summary>
        PointF m_from = PointF.Empty;
        PointF m_to = PointF.Empty;
        LineOrientation m_orientation;
        float m_width;

        public LineOrientation LineOrientation
        {
            get { return m_orientation; }
            internal set { m_orientation = value; }
        }
        public PointF From
        {
            get { return m_from; }
            internal set { m_from = value; }
        }
        public PointF To
        {
            get { return m_to; }
            internal set { m_to = value; }
        }
        public float Width
        {
            get { return m_width; }
            internal set { m_width = value; }
        }
        public override string ToString()
        {
            // Orientation is left out of the text; the format arguments are from X, from Y, to X,
            // to Y and width, at indices 0 to 4.
            return string.Format(Properties.Resources.FoundLineFormat,
                m_from.X,
                m_from.Y,
                m_to.X,
                m_to.Y,
                m_width);
        }
    }
}
