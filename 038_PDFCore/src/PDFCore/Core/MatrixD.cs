/*
 * Holds a 2D affine transform as six doubles [m11 m12 m21 m22 dx dy] and builds it up by
 * multiplying in rotation, translation and scaling matrices. It then applies the transform to
 * points or hands it to GDI+. Points are row vectors, so (x, y) maps to (x*m11 + y*m21 + dx, x*m12
 * + y*m22 + dy). Each transform call replaces the array with a new product: Prepend puts the new
 * operation before the existing ones when points are mapped, and Append puts it after. The
 * overloads without an order use Prepend, so with them the last call made is the first one applied
 * to a point.
 */
#region

using System;
using System.Drawing.Drawing2D;

using PDFCore.Utils;

#endregion

namespace PDFCore.Core
{
    internal sealed class MatrixD
    {
        #region Variables

        /// <summary>
        /// Layout is m11, m12, m21, m22, dx, dy, and every method indexes it by these positions;
        /// transform calls reassign it to a new array, while Reset overwrites it in place.
        /// </summary>
        double[] matrix;

        #endregion

        #region Constructor

        public MatrixD()
        {
            matrix = new double[6] {1, 0, 0, 1, 0, 0}; // [1 0 0 1 0 0] is the 'Identity'matrix
        }

        public MatrixD(double m11, double m12, double m21, double m22, double dx, double dy)
        {
            matrix = new double[6];
            matrix[0] = m11;
            matrix[1] = m12;
            matrix[2] = m21;
            matrix[3] = m22;
            matrix[4] = dx;
            matrix[5] = dy;
        }

        #endregion

        #region Private Function

        /// <summary>
        /// Returns left × right as 3×3 affine matrices whose third column is fixed at (0, 0, 1).
        /// Even i is a first-column entry and odd i a second-column entry; indices 4 and 5 are the
        /// translation row, which also adds the right matrix's offsets. For example, left =
        /// translate(10, 5) and right = scale(2, 2) give [2 0 0 2 20 10]: the offset is scaled
        /// because left is applied first.
        /// </summary>
        static private double[] matrix_multiply(double[] left, double[] right)
        {
            double[] newmatrix = new double[6];
            for (int i = 0; i < 6; i++)
            {
                int row = i % 2;
                newmatrix[i] = left[i - row] * right[row] + left[i - row + 1] * right[row + 2] + (i >= 4 ? right[row + 4] : 0);
            }
            return newmatrix;
        }

        #endregion

        #region Public Functions

        public void Reset()
        {
            matrix[0] = 1;
            matrix[1] = 0;
            matrix[2] = 0;
            matrix[3] = 1;
            matrix[4] = 0;
            matrix[5] = 0;
        }

        public void Rotate(double angle)
        {
            Rotate(angle, MatrixOrder.Prepend);
        }

        public void Rotate(double angle, MatrixOrder order)
        {
            // The angle is given in degrees and converted to radians for Cos and Sin.
            angle = PDFUtils.Deg2Rad(angle);
            double cos = Math.Cos(angle);
            double sin = Math.Sin(angle);

            // Rotation in the row-vector convention: at 90 degrees (1, 0) maps to (0, 1), though
            // cos comes out as a tiny nonzero number rather than exactly 0, so results carry small
            // rounding errors.
            double[] matrixRotate = new double[6] { cos, sin, -sin, cos, 0, 0 };

            // Append multiplies the current matrix first, so the rotation acts after the existing
            // transform; Prepend makes it act before.
            if (order == MatrixOrder.Append)
                matrix = matrix_multiply(matrix, matrixRotate);
            else
                matrix = matrix_multiply(matrixRotate, matrix);
        }

        public void RotateAt(double angle, PointD point)
        {
            RotateAt(angle, point, MatrixOrder.Prepend);
        }

        public void RotateAt(double angle, PointD point, MatrixOrder order)
        {
            // With Prepend each call goes in front of the previous one, so the steps are issued in
            // reverse. Points are shifted by -point, rotated about the origin, shifted back, and
            // only then pass through the existing transform. With Append the same sequence is
            // issued forward after the existing transform. Either way the given point is the fixed
            // centre of the rotation.
            if (order == MatrixOrder.Prepend)
            {
                Translate(point.X, point.Y, order);
                Rotate(angle, order);
                Translate(-point.X, -point.Y, order);
            }
            else
            {
                Translate(-point.X, -point.Y, order);
                Rotate(angle, order);
                Translate(point.X, point.Y, order);
            }
        }

        public void Translate(double offsetX, double offsetY)
        {
            Translate(offsetX, offsetY, MatrixOrder.Prepend);
        }

        public void Translate(double offsetX, double offsetY, MatrixOrder order)
        {
            double[] matrixTranslate = new double[6]{1, 0, 0, 1, offsetX, offsetY};

            if (order == MatrixOrder.Append)
                matrix = matrix_multiply(matrix, matrixTranslate);
            else
                matrix = matrix_multiply(matrixTranslate, matrix);
        }
        
        /// <summary>
        /// Overwrites X and Y of each element of the given array with its transformed position, and
        /// an empty array is left unchanged. Both coordinates are read before either is written,
        /// since the new Y still needs the old X.
        /// </summary>
        public void TransformPoints(PointD[] pts)
        {
            if (pts == null)
            {
                throw new ArgumentNullException("pts");
            }
            int i = pts.Length;
            double x, y;
            for (int j = 0; j < i; j++)
            {
                x = pts[j].X;
                y = pts[j].Y;
                pts[j].X = x * matrix[0] + y * matrix[2] + matrix[4];
                pts[j].Y = x * matrix[1] + y * matrix[3] + matrix[5];
            }
        }

        public void Scale(double scaleX, double scaleY)
        {
            Scale(scaleX, scaleY, MatrixOrder.Prepend);
        }

        public void Scale(double scaleX, double scaleY, MatrixOrder order)
        {
            double[] matrixScale = new double[6] { scaleX, 0, 0, scaleY, 0, 0 };

            if (order == MatrixOrder.Append)
                matrix = matrix_multiply(matrix, matrixScale);
            else
                matrix = matrix_multiply(matrixScale, matrix);
        }

        /// <summary>
        /// Narrows every entry to float for System.Drawing's Matrix, so precision beyond single
        /// precision is lost.
        /// </summary>
        public Matrix GetMatrixF()
        {
            return new Matrix((float)matrix[0], (float)matrix[1], (float)matrix[2], (float)matrix[3], (float)matrix[4], (float)matrix[5]);
        }
        #endregion
    }
}
