using System.Drawing;

internal static unsafe partial class BitmapFilters
{
    #region conv
    /// <summary>
    /// Applies the 3x3 matrix m (rows top to bottom) with the given divisor and bias in place.
    /// </summary>
    public static bool conv(ref Bitmap bitmap, int[,] m, int divisor, int bias)
    {
        ConvolutionKernel TM = new ConvolutionKernel();
        TM.TopLeft = m[0, 0];
        TM.TopCenter = m[0, 1];
        TM.TopRight = m[0, 2];
        TM.MiddleLeft = m[1, 0];
        TM.MiddleCenter = m[1, 1];
        TM.MiddleRight = m[1, 2];
        TM.BottomLeft = m[2, 0];
        TM.BottomCenter = m[2, 1];
        TM.BottomRight = m[2, 2];
        TM.Divisor = divisor;
        TM.Bias = bias;

        return BitmapFilters.ApplyKernel(bitmap, TM);
    }
    #endregion
}
