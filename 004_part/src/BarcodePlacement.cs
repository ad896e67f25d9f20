/*
 * Works out the top-left offset that places a barcode of a given size inside an area, applying
 * horizontal and vertical alignment independently.
 */
using System.Drawing;
using Bytescout.BarCode;

internal class BarcodePlacement
{
    public static void ComputePosition(Size size, int areaWidth, int areaHeight, out int left, out int top, BarcodeHorizontalAlignment horizontalAlignment, BarcodeVerticalAlignment verticalAlignment)
    {
        left = 0;
        top = 0;

        // When the barcode is as wide as the area or wider, left stays 0 whatever the alignment.
        if (size.Width < areaWidth)
        {
            switch (horizontalAlignment)
            {
                case BarcodeHorizontalAlignment.Center:
                    // Example: an area 100 wide and a barcode 61 wide give 39 / 2 = 19, so the
                    // spare pixel falls on the right.
                    left = (areaWidth - size.Width) / 2;
                    break;

                case BarcodeHorizontalAlignment.Right:
                    left = areaWidth - size.Width;
                    break;
            }
        }

        // When the barcode is as tall as the area or taller, top stays 0.
        if (size.Height >= areaHeight) return;

        switch (verticalAlignment)
        {
            case BarcodeVerticalAlignment.Center:
                top = (areaHeight - size.Height) / 2;
                break;

            case BarcodeVerticalAlignment.Bottom:
                top = areaHeight - size.Height;
                break;
        }
    }
}
