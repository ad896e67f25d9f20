using System;
using System.Globalization;
using PDFCore.Core;
using PDFCore.Utils;

namespace PDFCore.Rendering
{
    /// <summary>
    /// A PDF transformation matrix [a b c d e f], kept as rows m[0] = {a, b, 0}, m[1] = {c, d, 0},
    /// m[2] = {e, f, 1}; points are row vectors, so p' = p * M and A * B applies A first.
    /// </summary>
    internal class PDFMatrix
    {
        private double[][] m;

        public PDFMatrix()
        {
            m = new double[][] { new double[] { 1, 0, 0 }, new double[] { 0, 1, 0 }, new double[] { 0, 0, 1 } };
        }

        public PDFMatrix(double a, double b, double c, double d, double e, double f)
            : this()
        {
            m[0][0] = a; m[0][1] = b;
            m[1][0] = c; m[1][1] = d;
            m[2][0] = e; m[2][1] = f;
        }

        /// <summary>
        /// From the six numbers of a /Matrix array; identity when there are fewer.
        /// </summary>
        public PDFMatrix(string[] values)
            : this()
        {
            if (values != null && values.Length >= 6)
            {
                m[0][0] = PDFUtils.FloatParse(values[0]); m[0][1] = PDFUtils.FloatParse(values[1]);
                m[1][0] = PDFUtils.FloatParse(values[2]); m[1][1] = PDFUtils.FloatParse(values[3]);
                m[2][0] = PDFUtils.FloatParse(values[4]); m[2][1] = PDFUtils.FloatParse(values[5]);
            }
        }

        public double[] this[int row]
        {
            get { return m[row]; }
        }

        public double this[int row, int column]
        {
            get { return m[row][column]; }
            set { m[row][column] = value; }
        }

        public double X
        {
            get { return m[2][0]; }
            set { m[2][0] = value; }
        }

        public double Y
        {
            get { return m[2][1]; }
            set { m[2][1] = value; }
        }

        public double HScale
        {
            get { return Math.Sqrt(m[0][0] * m[0][0] + m[0][1] * m[0][1]); }
        }

        public double VScale
        {
            get { return Math.Sqrt(m[1][0] * m[1][0] + m[1][1] * m[1][1]); }
        }

        /// <summary>
        /// Rotation of the x axis in degrees (-180..180].
        /// </summary>
        public double RotationAngle
        {
            get { return Math.Atan2(m[0][1], m[0][0]) * 180.0 / Math.PI; }
        }

        public int RotationAnglei
        {
            get { return (int)Math.Round(RotationAngle); }
        }

        private double Determinant
        {
            get { return m[0][0] * m[1][1] - m[0][1] * m[1][0]; }
        }

        public bool FlipX
        {
            get { return Determinant < 0 && m[0][0] < 0; }
        }

        public bool FlipY
        {
            get { return Determinant < 0 && m[1][1] < 0; }
        }

        public static PDFMatrix operator *(PDFMatrix a, PDFMatrix b)
        {
            PDFMatrix r = new PDFMatrix();
            for (int i = 0; i < 3; i++)
                for (int j = 0; j < 3; j++)
                    r.m[i][j] = a.m[i][0] * b.m[0][j] + a.m[i][1] * b.m[1][j] + a.m[i][2] * b.m[2][j];
            return r;
        }

        public PDFMatrix newCopy()
        {
            return new PDFMatrix(m[0][0], m[0][1], m[1][0], m[1][1], m[2][0], m[2][1]);
        }

        /// <summary>
        /// A copy moved by tx along its own x axis (the text advance).
        /// </summary>
        public PDFMatrix updateMatrix(double tx)
        {
            PDFMatrix r = newCopy();
            r.m[2][0] += tx * m[0][0];
            r.m[2][1] += tx * m[0][1];
            return r;
        }

        /// <summary>
        /// A copy moved by (tx, ty) in its own coordinates.
        /// </summary>
        public PDFMatrix updateMatrix(double tx, double ty)
        {
            PDFMatrix r = newCopy();
            r.m[2][0] += tx * m[0][0] + ty * m[1][0];
            r.m[2][1] += tx * m[0][1] + ty * m[1][1];
            return r;
        }

        public PointD CoordinateTransformation(PointD p)
        {
            return new PointD(p.X * m[0][0] + p.Y * m[1][0] + m[2][0], p.X * m[0][1] + p.Y * m[1][1] + m[2][1]);
        }

        /// <summary>
        /// Distance from other to this origin, measured along this matrix's x axis.
        /// </summary>
        public double XDifference(PDFMatrix other)
        {
            double angle = PDFUtils.Deg2Rad(RotationAngle);
            return (X - other.X) * Math.Cos(angle) + (Y - other.Y) * Math.Sin(angle);
        }

        /// <summary>
        /// Distance from other to this origin, measured along this matrix's y axis.
        /// </summary>
        public double YDifference(PDFMatrix other)
        {
            double angle = PDFUtils.Deg2Rad(RotationAngle);
            return (Y - other.Y) * Math.Cos(angle) - (X - other.X) * Math.Sin(angle);
        }

        /// <summary>
        /// This matrix followed by the page /Rotate (clockwise, 0/90/180/270) of a page of the
        /// given size.
        /// </summary>
        public PDFMatrix PageRotate(double width, double height, int angle)
        {
            switch (((angle % 360) + 360) % 360)
            {
                case 90: return this * new PDFMatrix(0, -1, 1, 0, 0, width);
                case 180: return this * new PDFMatrix(-1, 0, 0, -1, width, height);
                case 270: return this * new PDFMatrix(0, 1, -1, 0, height, 0);
                default: return newCopy();
            }
        }

        /// <summary>
        /// The scale and translation mapping the box (from1, from2) onto the box (to1, to2).
        /// </summary>
        public static PDFMatrix GetMatrix(PointD from1, PointD from2, PointD to1, PointD to2)
        {
            double sx = from2.X - from1.X == 0 ? 1 : (to2.X - to1.X) / (from2.X - from1.X);
            double sy = from2.Y - from1.Y == 0 ? 1 : (to2.Y - to1.Y) / (from2.Y - from1.Y);
            return new PDFMatrix(sx, 0, 0, sy, to1.X - sx * from1.X, to1.Y - sy * from1.Y);
        }

        public System.Drawing.Drawing2D.Matrix toDotNetMatrix()
        {
            return new System.Drawing.Drawing2D.Matrix((float)m[0][0], (float)m[0][1], (float)m[1][0], (float)m[1][1], (float)m[2][0], (float)m[2][1]);
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0} {1} {2} {3} {4} {5}", m[0][0], m[0][1], m[1][0], m[1][1], m[2][0], m[2][1]);
        }
    }
}
