using System;
using System.Drawing.Drawing2D;

#region PdfMatrix
// A small 3x3 transformation matrix
// using doubles for precision
// it only support affine transformations
internal sealed class TransformMatrix
{
	/// <summary>
	/// Six entries {a, b, c, d, e, f}, read as x' = a*x + c*y + e and y' = b*x + d*y + f; the fixed
	/// last row (0, 0, 1) is not stored.
	/// </summary>
	private double[] m;
	
	public TransformMatrix() : this(1.0, 0.0, 0.0, 1.0, 0.0, 0.0)
	{
	}

	public TransformMatrix( double a, double b, double c, double d, double e, double f )
	{
		m = new double[6] { a,b, c,d, e,f };
	}

	// multiply two matrixes
	//[a,  c,  e]   [a b e]
	//[b,  d,  f] * [c d f]
	//[0,  0,  1]   [0 0 1]
	private static double[] MultMatrix(double[] a, double[] b)
	{
		double[] d = new double[6] ;
		for (int i = 0; i<6;i++)
		{
			// Computes a*b for row vectors, so a point goes through a first and then through b.
			// Entries 4 and 5 also add b's translation.
			d[i] = a[i-i%2]*b[i%2] + a[i-i%2 + 1]*b[i%2+2] + (i < 4?0.0:b[i%2+4]);
		}
		return d;
	}

	public void Reset()
	{
		m[0] = 1.0f;
		m[1] = 0.0f;
		m[2] = 0.0f;

		m[3] = 1.0f;
		m[4] = 0.0f;
		m[5] = 0.0f;
	}

	// angle in degree
	public void Rotate(double angle)
	{
		Rotate(angle, MatrixOrder.Prepend);
	}

	// rotate using a specific MatrixOrder
    // angle is in degree
	public void Rotate (double angle, MatrixOrder order)
	{
        double radAngle = PdfValueParser.Rad(angle);
        double cosArg = Math.Cos(radAngle);
        double sinArg = Math.Sin(radAngle);
        
        double[] rotMtx = new double[] {
                                          cosArg, sinArg,
                                          - sinArg, cosArg,
                                          0, 0
                                      };
		// Append applies the rotation after the existing transform. For example, Translate(10, 0)
		// followed by an appended 90-degree rotation maps (0, 0) to (10, 0) and then to (0, 10).
		if (order == MatrixOrder.Append)
			m = MultMatrix(m, rotMtx);
		else
			m = MultMatrix(rotMtx, m);
	}
    
    // rotate using a specific point
    public void RotateAround (double angle, PointD point) {
        RotateAround(angle, point, MatrixOrder.Prepend);
    }
    
    public void RotateAround (double angle, PointD point, MatrixOrder order) {
        
        // Prepended steps act on points before the earlier steps, so the calls come in reverse
        // order. Both branches move the point to the origin, rotate, then move it back. A
        // 90-degree turn around (1, 1) maps (2, 1) to (1, 2).
        if(order == MatrixOrder.Prepend) {
            double x = point.X;
            double y = point.Y;
            
            Translate( x,  y,  order);
            Rotate(angle, order);
            Translate(-point.X, -point.Y, order);
        } else {
            Translate( -point.X, -point.Y, order);
            Rotate(angle, order);
            Translate(point.X, point.Y, order);
        }
    }

	// transalte the matrix to the new location
	public void Translate(double x, double y)
	{
		Translate(x, y, MatrixOrder.Prepend);
	}

	// translate using a specific MatrixOrder
	public void Translate(double x, double y, MatrixOrder order) 
	{
		double[] m2 = new double[] {1.0, 0.0,
										0.0, 1.0,
										x, y};
		if (order == MatrixOrder.Append)
			m = MultMatrix(m, m2);
		else
			m = MultMatrix(m2, m);

	}

	// Scale a the matrix, using |sx, 0, 0| and |0,  sy, 0|
	public void Scale(double sx, double sy)
	{
		Scale(sx,sy, MatrixOrder.Prepend);
	}

	// Scale the matrix using a specific matrix order
	public void Scale(double sx, double sy, MatrixOrder order) 
	{
		double[] m2 = new double[]  {sx, 0.0,
										0.0, sy,
										0.0, 0.0};
		if (order == MatrixOrder.Append)
			m = MultMatrix(m, m2);
		else
			m = MultMatrix(m2,m);

	}

	public void TransformPoints(PointD[] pts)
	{
		if (pts == null) 
			throw new ArgumentNullException("pts");
		int ptSize = pts.Length;
		for(int i = 0; i < ptSize;i++)
		{
			double x = pts[i].X;
			double y = pts[i].Y;
			//multiply each points by the matrix
			pts[i].X = x * m[0] + y *m[2] + m[4];
			pts[i].Y = x * m[1] + y *m[3]+ m[5];
		}
	}

	/// <summary>
	/// Each entry is narrowed to float, so the result has less precision than this matrix.
	/// </summary>
	public Matrix ToMatrix()
	{
		return new Matrix(
			(float) m[0],
			(float) m[1],
			(float) m[2],
			(float) m[3],
			(float) m[4],
			(float) m[5]
			);
	}
}
#endregion
