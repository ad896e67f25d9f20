/*
 * Holds a 2D affine transform in double precision and composes translations, rotations and
 * scalings onto it, either in front of the existing transform (Prepend, the default) or after it
 * (Append). Each operation builds a six-element operand and replaces the stored array with the
 * product from matrix_multiply, so successive calls chain through that one field. TransformPoints
 * applies the result to points in place, and GetMatrixF hands a float copy to System.Drawing.
 */
using System;

namespace PDFCore.Core
{
    using System.Drawing.Drawing2D;


    internal sealed class MatrixD
    {
        /// <summary>
        /// Layout is [m11, m12, m21, m22, dx, dy] for row vectors: x' = x*m11 + y*m21 + dx and y' =
        /// x*m12 + y*m22 + dy, with an implicit third column of 0, 0, 1.
        /// </summary>
        private double[] matrix;

        #region Constructor/Destructor
        public MatrixD()
        {
            matrix = new double[] { 1, 0, 0, 1, 0, 0 };
        }

        public MatrixD(double m11, double m12, double m21, double m22, double dx, double dy)
        {
            matrix = new double[] { m11, m12, m21, m22, dx, dy };
        }

        /// <summary>
        /// Returns left × right as 3×3 matrices with third column 0, 0, 1, so a point is mapped by
        /// left first, then right. Index i selects row i / 2 and column i % 2, and only the last
        /// row (i &gt;= 4) adds right's offsets. Example: left = scale [2,0,0,3,0,0], right =
        /// translate [1,0,0,1,10,20] gives [2,0,0,3,10,20], sending (1,1) to (12,23).
        /// </summary>
        private static double[] matrix_multiply(double[] left, double[] right)
        {
            double[] matrix = new double[6];

            for (int i = 0; i < 6; i++)
            {
                int mod2 = i % 2;

                matrix[i] = left[i - mod2] * right[mod2] +
                    left[i - mod2 + 1] * right[mod2 + 2] +
                    (i >= 4 ? right[mod2 + 4] : 0);
            }

            return matrix;
        }

        #endregion

        public void Reset()
        {
            matrix[0] = 1.0f;
            matrix[1] = 0.0f;
            matrix[2] = 0.0f;
            matrix[3] = 1.0f;
            matrix[4] = 0.0f;
            matrix[5] = 0.0f;
        }

        public void Rotate(double angle)
        {
            Rotate(angle, MatrixOrder.Prepend);
        }

        /// <summary>
        /// The angle goes through PDFUtils.Deg2Rad before Math.Cos and Math.Sin. The operand [cos,
        /// sin, -sin, cos] maps (1,0) to (cos, sin).
        /// </summary>
        public void Rotate(double angle, MatrixOrder order)
        {

            double rotation_radians = PDFCore.Utils.PDFUtils.Deg2Rad(angle);
            double cosine = Math.Cos(rotation_radians);
            double sine = Math.Sin(rotation_radians);

            double[] rotation_matrix = new double[6];

            rotation_matrix[0] = cosine;
            rotation_matrix[1] = sine;
            rotation_matrix[2] = -sine;
            rotation_matrix[3] = cosine;
            rotation_matrix[4] = 0;
            rotation_matrix[5] = 0;

            if (order == MatrixOrder.Append)
                matrix = matrix_multiply(matrix, rotation_matrix);
            else
                matrix = matrix_multiply(rotation_matrix, matrix);
        }

        public void RotateAt(double angle, PointD point)
        {
            RotateAt(angle, point, MatrixOrder.Prepend);
        }

        /// <summary>
        /// With Prepend each call goes in front, so the move by -point written last is applied
        /// first, then the rotation, then the move back. With Append the steps apply in the order
        /// written. Either way the added part leaves point itself fixed.
        /// </summary>
        public void RotateAt(double angle, PointD point, MatrixOrder order)
        {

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
            double[] translation_matrix = new double[] { 1, 0, 0, 1, offsetX, offsetY };

            if (order == MatrixOrder.Append)
                matrix = matrix_multiply(matrix, translation_matrix);
            else
                matrix = matrix_multiply(translation_matrix, matrix);
        }

        /// <summary>
        /// Results are written back into the caller's array. The source X and Y are saved first
        /// because X is overwritten before Y is computed from it.
        /// </summary>
        public void TransformPoints(PointD[] pts)
        {
            if (pts == null)
                throw new ArgumentNullException("pts");

            int count = pts.Length;

            for (int i = 0; i < count; i++)
            {
                double srcx = pts[i].X;
                double srcy = pts[i].Y;
                pts[i].X = (srcx * matrix[0] + srcy * matrix[2] + matrix[4]);
                pts[i].Y = (srcx * matrix[1] + srcy * matrix[3] + matrix[5]);
            }
        }

        public void Scale(double scaleX, double scaleY)
        {
            Scale(scaleX, scaleY, MatrixOrder.Prepend);
        }
        
        public void Scale(double scaleX, double scaleY, MatrixOrder order)
        {

            double[] scaling_matrix = new double[6];

            scaling_matrix[0] = scaleX;
            scaling_matrix[1] = 0;
            scaling_matrix[2] = 0;
            scaling_matrix[3] = scaleY;
            scaling_matrix[4] = 0;
            scaling_matrix[5] = 0;

            if (order == MatrixOrder.Append)
                matrix = matrix_multiply(matrix, scaling_matrix);
            else
                matrix = matrix_multiply(scaling_matrix, matrix);
        }

        /// <summary>
        /// Every element is narrowed to float, so precision beyond float is lost in the returned
        /// System.Drawing matrix.
        /// </summary>
        public Matrix GetMatrixF()
        {
            return new Matrix((float)matrix[0], (float)matrix[1], (float)matrix[2], (float)matrix[3], (float)matrix[4], (float)matrix[5]);
        }
    }
}
