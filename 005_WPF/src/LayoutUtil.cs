using System.Drawing;
using Bytescout.BarCode;

/// <summary>
/// Screen resolution and placement of the barcode inside the control.
/// </summary>
internal static class LayoutUtil
{
    public static void getDpi(out double dpiX, out double dpiY)
    {
        using (Graphics graphics = Graphics.FromHwnd(System.IntPtr.Zero))
        {
            dpiX = graphics.DpiX;
            dpiY = graphics.DpiY;
        }
    }

    public static void GetAlignedPositions(Size size, int areaWidth, int areaHeight, out int left, out int top, BarcodeHorizontalAlignment horizontalAlignment, BarcodeVerticalAlignment verticalAlignment)
    {
        BarcodePlacement.ComputePosition(size, areaWidth, areaHeight, out left, out top, horizontalAlignment, verticalAlignment);
    }
}
