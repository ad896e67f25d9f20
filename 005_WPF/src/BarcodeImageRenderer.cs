/*
 * Renders a BarcodeWrapper into a WPF BitmapSource of a given pixel size. GetImage draws onto a
 * new GDI+ bitmap in one of two ways: fitted to the whole area in stretch mode, or at minimal
 * size, placed by the BarcodeContainer alignments on a beige fill. RenderBitmapSource then
 * converts that bitmap through ToBitmapSource and disposes the GDI+ original.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using Bytescout.BarCode;

internal static class BarcodeImageRenderer
{
    public static BitmapSource RenderBitmapSource(BarcodeWrapper bc, BarcodeContainer brc, bool stretch, int width, int height)
    {
        Image image = GetImage(bc, brc, stretch, width, height);

        BitmapSource bitmapSource = null;
        if (image != null)
        {
            bitmapSource = image.ToBitmapSource();
            // ToBitmapSource converts from its own Bitmap copy, so the GDI+ image can be released
            // here. When GetImage returns null, this step is skipped and null is returned.
            image.Dispose();
            image = null;
        }
        
        return bitmapSource;
    }

    private static Image GetImage(BarcodeWrapper bc, BarcodeContainer brc, bool stretch, int width, int height)
    {
        Image image = null;
        if (width == 0 || height == 0)
            return null;

        image = new System.Drawing.Bitmap(width, height);
        double xdpi = 96, ydpi = 96;
        LayoutUtil.getDpi(out xdpi, out ydpi);
        
        try
        {
            // Runs at the start of every render, before either branch measures or fits the
            // barcode.
            bc.RevertToNormalSize();

            using (Graphics g = Graphics.FromImage(image))
            {
                if (stretch)
                {
                    Size desiredSize = new Size(width, height);
                    int minWidth = (int)bc.GetMinimalWidth(UnitOfMeasure.Pixel);
                    int minHeight = (int)bc.GetMinimalHeight(UnitOfMeasure.Pixel);
                    // Example: a target width of 100, a minimal width of 150.7 truncated to 150,
                    // and PreserveMinReadableSize set give a desired width of 150. The barcode is
                    // fitted to 150, and the part past 100 pixels falls outside the bitmap.
                    if (width <= 0 || (bc.PreserveMinReadableSize && width < minWidth))
                        desiredSize.Width = minWidth;
                    if (height <= 0 || (bc.PreserveMinReadableSize && height < minHeight))
                        desiredSize.Height = minHeight;
                    bc.FitInto(desiredSize);

                    bc.Draw(g, new Point(0, 0));
                }
                else
                {

                    Size minDesiredSize = bc.GetMinimalSize();
                    int left = 0, top = 0;

                    LayoutUtil.GetAlignedPositions(minDesiredSize, width, height, out left, out top, brc.HorizontalAlignment, brc.VerticalAlignment);

                    using (Brush backBrush = new SolidBrush(System.Drawing.Color.Beige))
                    {
                        // Only this branch paints the background. In stretch mode, pixels the
                        // barcode does not cover keep the new bitmap's initial value.
                        g.FillRectangle(backBrush, 0, 0, width, height);
                    }

                    bc.Draw(g, new Point(left, top));
                }
            }
            
        } catch (Exception ex)
        { 
        }
        // Also reached after an exception in sizing or drawing, and then returns whatever was
        // drawn before it.
        return image;
    }
}
