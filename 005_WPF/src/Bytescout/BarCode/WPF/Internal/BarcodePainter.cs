/*
 * Renders a BarcodeCore into a GDI+ bitmap of the requested size and converts that bitmap into a
 * WPF BitmapSource. In fit mode the barcode is scaled to the area and drawn at the origin.
 * Otherwise it keeps its minimal size and is placed by the container's alignments on a beige
 * background.
 */
using System;
using System.Drawing;
using System.Windows.Media.Imaging;

namespace Bytescout.BarCode.WPF.Internal
{
    internal static class BarcodePainter
    {
        /// <summary>
        /// Returns null when PaintToImage yields no image. The GDI image is disposed once
        /// converted, so only the BitmapSource outlives the call.
        /// </summary>
        public static BitmapSource PaintBarcode(BarcodeCore barcode, BarcodeContainerCore container, bool fitToContainer, int width, int height)
        {
            var image = PaintToImage(barcode, container, fitToContainer, width, height);
            BitmapSource result = null;

            if (image != null)
            {
                result = image.ToBitmapSource();
                image.Dispose();
                image = null;
            }
            
            return result;
        }

        private static Image PaintToImage(BarcodeCore barcodeCore, BarcodeContainerCore container, bool fitToContainer, int width, int height)
        {
            // A zero width or height means nothing can be drawn, so no bitmap is created.
            if (width == 0 || height == 0)
            {
                return null;
            }

            Image image = new Bitmap(width, height);

            double cDpiX = 96;
            double cDpiY = 96;

            Utils.GetDPI(out cDpiX, out cDpiY);

            // Any exception while sizing or drawing is swallowed, and the bitmap is returned with
            // whatever was drawn before the failure.
            try
            {
                barcodeCore.RevertToNormalSize();
                
                using (var graphics = Graphics.FromImage(image))
                {
                    if (fitToContainer)
                    {
                        // Попытка сделать автомасштабирование к контейнеру
                        Size size = new Size( width, height );
                        int barcodeMinimalWidth = (int)barcodeCore.GetMinimalWidth(UnitOfMeasure.Pixel);
                        int barcodeMinimalHeight = (int)barcodeCore.GetMinimalHeight(UnitOfMeasure.Pixel);

                        // For example, with PreserveMinReadableSize on, a 50-pixel request against
                        // a 120-pixel minimal width fits to 120, so the barcode can extend past
                        // the 50-pixel bitmap.
                        if (width <= 0 ||
                            (barcodeCore.PreserveMinReadableSize && width < barcodeMinimalWidth))
                            size.Width = barcodeMinimalWidth;

                        if (height <= 0 ||
                            (barcodeCore.PreserveMinReadableSize && height < barcodeMinimalHeight))
                            size.Height = barcodeMinimalHeight;
  
                        barcodeCore.FitInto(size);

                        barcodeCore.Draw(graphics, new Point(0, 0));
                    }
                    else
                    {
                        Size size = barcodeCore.GetMinimalSize();
                        int x = 0;
                        int y = 0;

                        // Computes the top-left x and y from the minimal size, the bitmap size and
                        // the container's two alignments.
                        Utils.CalculateDrawPosition(size, width, height, out x, out y, container.HorizontalAlignment, container.VerticalAlignment);

                        
                        // Only non-fit mode paints the whole bitmap beige before drawing the
                        // barcode.
                        using (Brush brush = new SolidBrush(Color.Beige))
                        {
                            graphics.FillRectangle(brush, 0, 0, width, height);    
                        }
                        

                        barcodeCore.Draw(graphics, new Point(x, y));
                    }
                    

                    
                }
            }
            catch (Exception)
            { }

            return image;
        }
    }
}
