using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

/// <summary>
/// Added ability to convert the System.Drawing.Image to WPF BitmapSource
/// </summary>
internal static class ImageExtensions
{
    internal static BitmapSource ToBitmapSource(this Image image)
    {
        Bitmap bitmap = new Bitmap(image);

        BitmapSource bitmapSource = null;
        try
        {
            bitmapSource = bitmap.ConvertBitmap();
        }
        catch (Exception ex)
        { 
        }
        finally
        {
            bitmap.Dispose();
            bitmap = null;
        }

        return bitmapSource;
    }


    internal static BitmapSource ConvertBitmap(this Bitmap bitmap)
    {
        BitmapSource bitmapSource = null;

        IntPtr hBitmap = bitmap.GetHbitmap();
        try
        {
            bitmapSource = Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, new System.Windows.Int32Rect(0, 0, bitmap.Width, bitmap.Height),
                BitmapSizeOptions.FromWidthAndHeight(bitmap.Width, bitmap.Height));
        }
        catch (Win32Exception ex)
        {
            bitmapSource = null;
        }
        finally
        {
            // Clean up any GDI handles.
            NativeMethods.DeleteObject(hBitmap);
        }


        return bitmapSource;
    }

    // Create a BitmapSource that contains the pixel colors in the specified GDI+ image.
    internal static BitmapSource ToWriteableBitmap(this System.Drawing.Image image)
    {
        BitmapSource bitmapSource = null;

        using (MemoryStream memoryStream = new MemoryStream())
        {
            try
            {
                // Save the bitmap as a .png image to the memory stream
                image.Save(memoryStream, ImageFormat.Png);
                memoryStream.Seek(0, SeekOrigin.Begin);

                // Create a WriteableBitmap to return.
                WriteableBitmap returnBitmap = new WriteableBitmap(BitmapDecoder.Create(memoryStream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad).Frames.Single());
                returnBitmap.Freeze();

                bitmapSource = returnBitmap;
            }
            catch (Exception ex)
            {
                bitmapSource = null;
            }

        }

        return bitmapSource;
    }
}
