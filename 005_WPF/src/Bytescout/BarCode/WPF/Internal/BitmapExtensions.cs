/*
 * Converts GDI+ images into WPF BitmapSource objects, either through a GDI bitmap handle or by
 * encoding to PNG in memory and decoding the result. Failures caught here yield null instead of an
 * exception.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

namespace Bytescout.BarCode.WPF.Internal
{
    internal static class BitmapExtensions
    {
        /// <summary>
        /// Copies any Image into a new Bitmap so the handle-based overload can be used. The copy is
        /// always disposed, and any exception during conversion returns null.
        /// </summary>
        internal static BitmapSource ToBitmapSource(this Image source)
        {
            Bitmap bitmap = new Bitmap(source);
            BitmapSource target = null;
            try
            {
                target = bitmap.ToBitmapSource();
            }
            catch (Exception)
            {

            }
            finally
            {
                bitmap.Dispose();
                bitmap = null;
            }

            return target;
        }

        internal static BitmapSource ToBitmapSource(this Bitmap source)
        {
            BitmapSource bitSrc = null;

            // GetHbitmap creates a GDI object that GDI+ does not free; the finally block deletes
            // it even when creation of the BitmapSource fails.
            var hBitmap = source.GetHbitmap();

            try
            {
                bitSrc = Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, new Int32Rect(0, 0, source.Width, source.Height), BitmapSizeOptions.FromWidthAndHeight( source.Width, source.Height ));
            }
            catch (Win32Exception)
            {
                bitSrc = null;
            }
            finally
            {
                NativeMethods.DeleteObject(hBitmap);
            }

            return bitSrc;
        }

        /// <summary>
        /// Alternative route that needs no GDI handle. Seek is needed because Save leaves the
        /// stream at its end, and OnLoad reads all pixels before the using block disposes the
        /// stream. Single() throws unless there is exactly one frame, and that exception returns
        /// null.
        /// </summary>
        internal static BitmapSource CreateBitmapSourceFromBitmap(this Image image)
        {
            using (var memoryStream = new MemoryStream())
            {
                try
                {
                    image.Save(memoryStream, ImageFormat.Png);

                    memoryStream.Seek(0, SeekOrigin.Begin);

                    var writeableBitmap = new WriteableBitmap(
                        BitmapDecoder.Create(memoryStream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad).Frames.Single());
                    // Freezing makes the bitmap read-only, so it can be used from threads other
                    // than the one that created it.
                    writeableBitmap.Freeze();

                    return writeableBitmap;
                }
                catch (Exception) 
                {
                    return null;
                }
            }
        }
    }
}
