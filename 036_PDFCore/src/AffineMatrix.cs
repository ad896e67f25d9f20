/*
 * Holds a 2D affine transform as a 3x3 row-vector matrix and derives from it the scale, rotation,
 * flip and offset values that the renderer compares. Points map as [x y 1] times the matrix, and
 * operator * composes transforms so that in a*b, a is applied first. HScale, VScale and
 * RotationAngle each work on a newCopy, orthogonalising the two linear rows Gram-Schmidt style, so
 * reading them never changes the instance. Equality uses those derived values within a 1E-05
 * tolerance, not the raw cells. PageRotate and GetMatrix build new matrices from page sizes or
 * point pairs.
 */
using System;
using System.Drawing.Drawing2D;
using PDFCore.Core;
using PDFCore.Utils;

namespace PDFCore.Rendering
{
/// <summary>
/// A 3x3 matrix in row-vector form, stored row-major. Rows 0 and 1 hold the linear part and row 2
/// holds the translation (X, Y).
/// </summary>
internal class PDFMatrix
{
  private const int Size = 3;
  /// <summary>
  /// A jagged array whose cells start at zero, which is why the default constructor has to set the
  /// diagonal to get the identity.
  /// </summary>
  private readonly double[][] values = new double[][] { new double[Size], new double[Size], new double[Size] };

  public PDFMatrix()
  {
    this[0, 0] = 1.0;
    this[1, 1] = 1.0;
    this[2, 2] = 1.0;
  }

  /// <summary>
  /// An absolute tolerance, so 1.000001 and 1.0 count as equal at any magnitude.
  /// </summary>
  public static bool NearlyEqual(double a, double b)
  {
    return Math.Abs(a - b) < 1E-05;
  }

  public static bool operator ==(PDFMatrix a, PDFMatrix b)
  {
    // This reference check also makes two nulls equal; a single null then fails the null tests
    // before EqualsMatrix runs.
    if ((object) a == (object) b)
      return true;
    return (object) a != null && (object) b != null && a.EqualsMatrix(b);
  }

  public static bool operator !=(PDFMatrix a, PDFMatrix b)
  {
    return !(a == b);
  }

  protected bool EqualsMatrix(PDFMatrix other)
  {
    if ((object) this == (object) other)
      return true;
    if ((object) other == null)
      return false;
    // Derived values are compared, not the nine cells. A matrix whose row 0 is zero makes
    // RotationAngle NaN, and NaN fails NearlyEqual, so such a matrix only equals itself by
    // reference.
    return PDFMatrix.NearlyEqual(this.X, other.X)
      && PDFMatrix.NearlyEqual(this.Y, other.Y)
      && PDFMatrix.NearlyEqual(this.RotationAngle, other.RotationAngle)
      && PDFMatrix.NearlyEqual(this.HScale, other.HScale)
      && PDFMatrix.NearlyEqual(this.VScale, other.VScale)
      && this.FlipX == other.FlipX
      && this.FlipY == other.FlipY;
  }

  public override bool Equals(object obj)
  {
    if (obj == null)
      return false;
    // The exact GetType comparison keeps a subclass instance from equalling a base instance.
    return (object) this == obj || !(obj.GetType() != this.GetType()) && this.EqualsMatrix((PDFMatrix) obj);
  }

  public override int GetHashCode()
  {
    if (this.values != null)
      return this.values.GetHashCode();
    return 0;
  }

  public Matrix ToLinearGdiMatrix()
  {
    // The GDI+ Matrix(m11, m12, m21, m22, dx, dy) order matches this row layout. The offsets are
    // zeroed, so only the linear part remains.
    return new Matrix((float) this[0, 0], (float) this[0, 1], (float) this[1, 0], (float) this[1, 1], 0.0f, 0.0f);
  }

  public Matrix toDotNetMatrix()
  {
    return new Matrix((float) this[0, 0], (float) this[0, 1], (float) this[1, 0], (float) this[1, 1], (float) this[2, 0], (float) this[2, 1]);
  }

  public double X
  {
    get
    {
      return this[2, 0];
    }
    set
    {
      this[2, 0] = value;
    }
  }

  public double Y
  {
    get
    {
      return this[2, 1];
    }
    set
    {
      this[2, 1] = value;
    }
  }

  public double XDifference(PDFMatrix other)
  {
    // With [0,1] at zero this is just the X gap. Otherwise it is the straight-line distance
    // between the two offsets. For X/Y of 10,5 against 7,1 that gives 3 or sqrt(9+16)=5.
    double d = this[2, 0] - other[2, 0];
    // Rounding to ten decimals lets floating residue near zero count as an unrotated row.
    if (Math.Round(this[0, 1], 10) != 0.0)
      d = Math.Sqrt(Math.Pow(d, 2.0) + Math.Pow(this[2, 1] - other[2, 1], 2.0));
    return d;
  }

  public double YDifference(PDFMatrix other)
  {
    double d = this[2, 1] - other[2, 1];
    if (Math.Round(this[1, 0], 10) != 0.0)
      d = Math.Sqrt(Math.Pow(d, 2.0) + Math.Pow(this[2, 0] - other[2, 0], 2.0));
    return d;
  }

  public double HScale
  {
    get
    {
      PDFMatrix matrix = this.newCopy();
      // The length of row 0: a row of [3,4] gives 5.
      return Math.Sqrt(matrix[0, 0] * matrix[0, 0] + matrix[0, 1] * matrix[0, 1]);
    }
  }

  public double VScale
  {
    get
    {
      PDFMatrix matrix = this.newCopy();
      // VScale is the part of row 1 perpendicular to row 0. For row 0 [2,0] and row 1 [1,3], the
      // unit row is [1,0], the projection is 1, and the remainder [0,3] gives 3.
      double row0Length = Math.Sqrt(matrix[0, 0] * matrix[0, 0] + matrix[0, 1] * matrix[0, 1]);
      if (row0Length == 0.0)
        return 0.0;
      matrix[0, 0] = matrix[0, 0] / row0Length;
      matrix[0, 1] = matrix[0, 1] / row0Length;
      double projection = matrix[0, 0] * matrix[1, 0] + matrix[0, 1] * matrix[1, 1];
      matrix[1, 0] = matrix[1, 0] - matrix[0, 0] * projection;
      matrix[1, 1] = matrix[1, 1] - matrix[0, 1] * projection;
      return Math.Sqrt(matrix[1, 1] * matrix[1, 1] + matrix[1, 0] * matrix[1, 0]);
    }
  }

  public int RotationAnglei
  {
    get
    {
      // Math.Round defaults to round-half-to-even, so 0.5 gives 0 and 1.5 gives 2.
      return (int) Math.Round(this.RotationAngle, 0);
    }
  }

  public double RotationAngle
  {
    get
    {
      PDFMatrix matrix = this.newCopy();
      // RotationAngle does not guard against a zero row, so a degenerate matrix gives NaN.
      double row0Length = Math.Sqrt(matrix[0, 0] * matrix[0, 0] + matrix[0, 1] * matrix[0, 1]);
      matrix[0, 0] = matrix[0, 0] / row0Length;
      matrix[0, 1] = matrix[0, 1] / row0Length;
      double projection = matrix[0, 0] * matrix[1, 0] + matrix[0, 1] * matrix[1, 1];
      matrix[1, 0] = matrix[1, 0] - matrix[0, 0] * projection;
      matrix[1, 1] = matrix[1, 1] - matrix[0, 1] * projection;
      double row1Length = Math.Sqrt(matrix[1, 1] * matrix[1, 1] + matrix[1, 0] * matrix[1, 0]);
      matrix[1, 0] = matrix[1, 0] / row1Length;
      matrix[1, 1] = matrix[1, 1] / row1Length;
      // For a 2x2, negating both rows keeps the determinant's sign. The step below therefore turns
      // a negative-determinant result by 180 degrees rather than removing the reflection.
      double determinant = matrix[0, 0] * matrix[1, 1] - matrix[0, 1] * matrix[1, 0];
      if (determinant < 0.0)
      {
        matrix[0, 0] = matrix[0, 0] * -1.0;
        matrix[0, 1] = matrix[0, 1] * -1.0;
        matrix[1, 0] = matrix[1, 0] * -1.0;
        matrix[1, 1] = matrix[1, 1] * -1.0;
      }
      // The constant is degrees per radian.
      double angle = 57.295779513082323 * Math.Atan2(matrix[1, 0], matrix[0, 0]);
      // Results end in (-270, 90]. For m00 = m11 = -1, atan2(0,-1) gives 180, which becomes -180.
      while (angle > 90.0)
        angle -= 360.0;
      return angle;
    }
  }

  public double this[int row, int col]
  {
    get
    {
      return this.values[row][col];
    }
    set
    {
      this.values[row][col] = value;
    }
  }

  /// <summary>
  /// One row of the matrix, for callers that index it as m[row][col].
  /// </summary>
  public double[] this[int row]
  {
    get
    {
      // Returns the live row array, so writes through m[row][col] change this matrix.
      return this.values[row];
    }
  }

  public PointD CoordinateTransformation(PointD point)
  {
    // For a pure translation X=5, the point (1,2) maps to (6,2).
    return new PointD()
    {
      X = point.X * this[0, 0] + point.Y * this[1, 0] + this[2, 0],
      Y = point.X * this[0, 1] + point.Y * this[1, 1] + this[2, 1]
    };
  }

  public static PDFMatrix operator *(PDFMatrix a, PDFMatrix b)
  {
    // Each cell is row i of a dotted with column j of b, across all nine cells including the third
    // column.
    PDFMatrix matrix = new PDFMatrix();
    matrix[0, 0] = a[0, 0] * b[0, 0] + a[0, 1] * b[1, 0] + a[0, 2] * b[2, 0];
    matrix[0, 1] = a[0, 0] * b[0, 1] + a[0, 1] * b[1, 1] + a[0, 2] * b[2, 1];
    matrix[0, 2] = a[0, 0] * b[0, 2] + a[0, 1] * b[1, 2] + a[0, 2] * b[2, 2];
    matrix[1, 0] = a[1, 0] * b[0, 0] + a[1, 1] * b[1, 0] + a[1, 2] * b[2, 0];
    matrix[1, 1] = a[1, 0] * b[0, 1] + a[1, 1] * b[1, 1] + a[1, 2] * b[2, 1];
    matrix[1, 2] = a[1, 0] * b[0, 2] + a[1, 1] * b[1, 2] + a[1, 2] * b[2, 2];
    matrix[2, 0] = a[2, 0] * b[0, 0] + a[2, 1] * b[1, 0] + a[2, 2] * b[2, 0];
    matrix[2, 1] = a[2, 0] * b[0, 1] + a[2, 1] * b[1, 1] + a[2, 2] * b[2, 1];
    matrix[2, 2] = a[2, 0] * b[0, 2] + a[2, 1] * b[1, 2] + a[2, 2] * b[2, 2];
    return matrix;
  }

  public PDFMatrix(string[] parts)
    : this()
  {
    // Any count other than six leaves the identity. The order a b c d e f fills [0,0], [0,1],
    // [1,0], [1,1], then the offsets [2,0], [2,1].
    if (parts.Length != 6)
      return;
    this[0, 0] = PDFUtils.FloatParse(parts[0]);
    this[0, 1] = PDFUtils.FloatParse(parts[1]);
    this[1, 0] = PDFUtils.FloatParse(parts[2]);
    this[1, 1] = PDFUtils.FloatParse(parts[3]);
    this[2, 0] = PDFUtils.FloatParse(parts[4]);
    this[2, 1] = PDFUtils.FloatParse(parts[5]);
  }

  /// <summary>
  /// Every cell, including [2,2], is set to a, so PDFMatrix(0.0) starts from all zeros.
  /// </summary>
  public PDFMatrix(double a)
    : this()
  {
    this[0, 0] = a;
    this[0, 1] = a;
    this[0, 2] = a;
    this[1, 0] = a;
    this[1, 1] = a;
    this[1, 2] = a;
    this[2, 0] = a;
    this[2, 1] = a;
    this[2, 2] = a;
  }

  public PDFMatrix newCopy()
  {
    // Makes a separate instance so that the derived getters and updateMatrix can change cells
    // without touching this one.
    PDFMatrix matrix = new PDFMatrix();
    matrix[0, 0] = this[0, 0];
    matrix[0, 1] = this[0, 1];
    matrix[0, 2] = this[0, 2];
    matrix[1, 0] = this[1, 0];
    matrix[1, 1] = this[1, 1];
    matrix[1, 2] = this[1, 2];
    matrix[2, 0] = this[2, 0];
    matrix[2, 1] = this[2, 1];
    matrix[2, 2] = this[2, 2];
    return matrix;
  }

  public PDFMatrix updateMatrix(double a, double b)
  {
    PDFMatrix result = this.newCopy();
    // The step (a,b) is mapped through the linear part before it is added to the offset. With m00
    // = m11 = 2 and X=10, updateMatrix(3,1) gives X=16 and Y=2.
    result[2, 0] = result[2, 0] + (a * result[0, 0] + b * result[1, 0]);
    result[2, 1] = result[2, 1] + (b * result[1, 1] + a * result[0, 1]);
    return result;
  }

  public PDFMatrix updateMatrix(double a)
  {
    // Moves only along the direction of row 0.
    return this.updateMatrix(a, 0.0);
  }

  public bool FlipX
  {
    get
    {
      // Each pattern is an exact sign test, so near-zero but nonzero shear components fall
      // through. For example, [1,0;0,-1] is true and the identity is false.
      if (this[1, 1] < 0.0 && this[1, 0] == 0.0 && this[0, 1] == 0.0 && this[0, 0] > 0.0)
        return true;
      if (this[0, 0] < 0.0 && this[0, 1] > 0.0 && this[1, 0] < 0.0 && this[1, 1] > 0.0)
        return true;
      if (this[0, 0] > 0.0 && this[0, 1] < 0.0 && this[1, 0] < 0.0)
        return this[1, 1] < 0.0;
      return false;
    }
  }

  public bool FlipY
  {
    get
    {
      // This is the same pattern as FlipX's second test, so that matrix reports both flips.
      if (this[0, 0] < 0.0 && this[0, 1] > 0.0 && this[1, 0] < 0.0)
        return this[1, 1] > 0.0;
      return false;
    }
  }

  public PDFMatrix PageRotate(double width, double height, int degrees)
  {
    // A zero angle returns this same instance, not a copy, so later edits by the caller reach the
    // original.
    if (degrees == 0)
      return this;
    double angle = degrees * 3.14159265358979 / 180.0;
    // The bounding size after rotation: 90 degrees turns 600x800 into 800x600.
    double newWidth = height * Math.Abs(Math.Sin(angle)) + width * Math.Abs(Math.Cos(angle));
    double newHeight = width * Math.Abs(Math.Sin(angle)) + height * Math.Abs(Math.Cos(angle));
    PDFMatrix rotation = new PDFMatrix(0.0);
    rotation[0, 0] = Math.Cos(angle);
    rotation[0, 1] = -1.0 * Math.Sin(angle);
    rotation[1, 0] = Math.Sin(angle);
    rotation[1, 1] = Math.Cos(angle);
    PDFMatrix matrix = this.newCopy();
    // The offset is measured from the page centre so that it can be rotated about that centre.
    double offsetX = matrix.X - width / 2.0;
    double offsetY = matrix.Y - height / 2.0;
    if (offsetX != 0.0 || offsetY != 0.0)
    {
      double distance = Math.Sqrt(offsetX * offsetX + offsetY * offsetY);
      // Atan alone loses the quadrant. The ternary handles the axes (0 or ±pi/2), and the +180
      // below fixes negative offsetX.
      double angleRadians = offsetY == 0.0 ? 0.0 : ((offsetX != 0.0 || offsetY <= 0.0) ? ((offsetX != 0.0 || offsetY >= 0.0) ? Math.Atan(offsetY / offsetX) : -1.57079632679489) : 1.57079632679489);
      double degree1 = PDFUtils.Rad2Deg(angleRadians);
      if (offsetX < 0.0)
        degree1 += 180.0;
      // The polar angle is reduced by degrees. For 90 degrees, an offset of (100,0) becomes about
      // (0,-100).
      double degree2 = degree1 - degrees;
      double radian = PDFUtils.Deg2Rad(degree2);
      offsetX = distance * Math.Cos(radian);
      offsetY = distance * Math.Sin(radian);
    }
    // Re-centres on the rotated page. With a 600x800 page, 90 degrees and an offset of (100,0),
    // the result is (400,200).
    offsetX += newWidth / 2.0;
    offsetY += newHeight / 2.0;
    // The translation is overwritten next, so only the linear part of the product is kept.
    matrix = matrix * rotation;
    matrix[2, 0] = offsetX;
    matrix[2, 1] = offsetY;
    return matrix;
  }

  /// <summary>
  /// Maps p to (p - sourceStart) * s + targetStart, where s is the target-to-source span ratio per
  /// axis. Source (0,0)-(10,20) onto target (5,5)-(25,45) gives s=2, and (10,20) maps to (25,45).
  /// </summary>
  public static PDFMatrix GetMatrix(PointD sourceStart, PointD sourceEnd, PointD targetStart, PointD targetEnd)
  {
    PDFMatrix matrix1 = new PDFMatrix();
    matrix1[2, 0] = targetStart.X - sourceStart.X;
    matrix1[2, 1] = targetStart.Y - sourceStart.Y;
    PDFMatrix matrix2 = new PDFMatrix();
    matrix2[2, 0] = -targetStart.X;
    matrix2[2, 1] = -targetStart.Y;
    PDFMatrix matrix3 = new PDFMatrix();
    // Ratios that differ only past the seventh decimal give the same scale. A zero source or
    // target span divides by zero and gives an infinite or NaN scale.
    matrix3[0, 0] = 1.0 / Math.Round((sourceEnd.X - sourceStart.X) / (targetEnd.X - targetStart.X), 7);
    matrix3[1, 1] = 1.0 / Math.Round((sourceEnd.Y - sourceStart.Y) / (targetEnd.Y - targetStart.Y), 7);
    PDFMatrix matrix4 = new PDFMatrix();
    matrix4[2, 0] = targetStart.X;
    matrix4[2, 1] = targetStart.Y;
    return matrix1 * matrix2 * matrix3 * matrix4;
  }

  public override string ToString()
  {
    // Shows only the translation, not the linear part.
    return string.Format("X={0}; Y={1}", this.X, this.Y);
  }
}
}
