/*
 * Plain mutable pair of double coordinates.
 */
namespace PDFCore.Core
{
    internal struct PointD
    {
        private double x;
        private double y;

        public PointD(double x, double y)
        {
            this.x = x;
            this.y = y;
        }

        public double X
        {
            get { return x; }
            set { x = value; }
        }

        public double Y
        {
            get { return y; }
            set { y = value; }
        }

        public System.Drawing.PointF GetPointF()
        {
            // Narrowing each coordinate to float can lose precision for large or finely fractional
            // values.
            return new System.Drawing.PointF((float)x, (float)y);
        }
    }
}
