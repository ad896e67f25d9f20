/*
 * Static drawing helpers for barcode rendering. They convert sizes between pixels and physical
 * units at a given DPI, set up rotation transforms, compute text alignment offsets, create bitmaps
 * and load EMF streams. One path reduces any bitmap to 1 bit per pixel and saves it as a CCITT
 * Group 4 TIFF: SaveAsFaxTiff calls ToMonochrome, and LoadEmfImage borrows a device context
 * through CreateBlankGraphics. Every member is static and no state is shared, so calls need no
 * particular order.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Bytescout.BarCode;
using MeasureUnit = Bytescout.BarCode.UnitOfMeasure;
using Rotation = Bytescout.BarCode.RotationAngle;

internal class ImageHelper {
   /// <summary>
   /// The private constructor keeps the class from being instantiated; it is used only through its
   /// static members.
   /// </summary>
   private ImageHelper() {
   }

   /// <summary>
   /// A Graphics needs a backing image, so a 10x10 bitmap is created and handed back through the
   /// ref parameter for the caller to dispose after the Graphics.
   /// </summary>
   static public Graphics CreateBlankGraphics(ref Bitmap result) {
      result = new Bitmap(10, 10);
      return Graphics.FromImage(result);
   }

   static public void SetCharacterTrimming(StringFormat fmt) {
      fmt.Trimming = StringTrimming.Character;
   }

   /// <summary>
   /// Offsets stay 0 (left/top) unless the text is smaller than the box on that axis. Example: text
   /// 40 wide in a 100-wide box gives x = 30 when centered and x = 60 when right-aligned.
   /// </summary>
   static public void GetAlignedOffset(Size outTextSize, int width, int height, out int x, out int y, BarcodeHorizontalAlignment halign, BarcodeVerticalAlignment valign) {
      x = 0; y = 0;
      if (outTextSize.Width < width)
         if (halign == BarcodeHorizontalAlignment.Center)
            x = (width - outTextSize.Width) / 2;
         else if (halign == BarcodeHorizontalAlignment.Right)
            x = (width - outTextSize.Width);
      if (outTextSize.Height < height)
         if (valign == BarcodeVerticalAlignment.Middle)
            y = (height - outTextSize.Height) / 2;
         else if (valign == BarcodeVerticalAlignment.Bottom)
            y = (height - outTextSize.Height);
   }

   /// <summary>
   /// The font height is divided by 10, truncated and clamped to at least 1. A 25-pixel font gives
   /// 2 and an 8-pixel font gives 1.
   /// </summary>
   static public int GetFontUnitSize(Font fontToUse) {
      return Math.Max((int)(fontToUse.GetHeight() / 10.0f), 1);
   }

   static public Bitmap ToMonochrome(Bitmap input) {
      Bitmap bmp32 = null;
      // Any other pixel format is redrawn into a 32bpp ARGB copy at the same resolution, so the
      // loop below can step a fixed 4 bytes per pixel.
      if (input.PixelFormat != PixelFormat.Format32bppArgb) { 
         bmp32 = new Bitmap(input.Width, input.Height, PixelFormat.Format32bppArgb);
         float horResolution = input.HorizontalResolution;
         float verResolution = input.VerticalResolution;
         bmp32.SetResolution(horResolution, verResolution);
         using (Graphics gr = Graphics.FromImage(bmp32)) { 
            gr.DrawImageUnscaled(input, 0, 0);
         }
      }
      else { 
         bmp32 = input;
      }
      // The pixels are copied into a managed array and unlocked right away; later reads use only
      // the array.
      BitmapData bmpData = bmp32.LockBits(new Rectangle(0, 0, bmp32.Width, bmp32.Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
      int size = bmpData.Stride * bmpData.Height;
      byte[] data = new byte[size];
      System.Runtime.InteropServices.Marshal.Copy(bmpData.Scan0, data, 0, size);
      bmp32.UnlockBits(bmpData);
      Bitmap bmp = new Bitmap(bmp32.Width, bmp32.Height, PixelFormat.Format1bppIndexed);
      bmp.SetResolution(bmp32.HorizontalResolution, bmp32.VerticalResolution);

      BitmapData outputBmpData = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.WriteOnly, PixelFormat.Format1bppIndexed);
      size = outputBmpData.Stride * outputBmpData.Height;
      byte[] outputBytes = new byte[size];
      int inputOffset = 0, outputOffset = 0;
      byte tResultByte = 0;
      // The mask walks from 0x80 down to 1, so the leftmost pixel of each group of eight goes in
      // the most significant bit. Example: pixel x = 9 lands in the row's byte 1 under mask 0x40.
      int mask = 0x80;
      int height = bmp32.Height; int width = bmp32.Width;
      // The threshold is compared against the sum of the bytes at offsets 1 to 3 of each 4-byte
      // pixel, which can reach 765. A sum above it sets the bit, selecting palette index 1.
      int brightnessThreshold = 500;
      for (int y = 0; y < height; ++y) {
         // Each row starts at y times the stride rather than y times the width, because both
         // buffers can pad their rows beyond the pixel data.
         inputOffset = y * bmpData.Stride;
         outputOffset = y * outputBmpData.Stride;
         tResultByte = 0;
         mask = 0x80;
         for (int x = 0; x < width; ++x) {
            if (data[inputOffset + 1] + data[inputOffset + 2] + data[inputOffset + 3] > brightnessThreshold)
               tResultByte |= (byte)mask;
            // Once eight pixels are packed, the byte is stored and the mask resets for the next
            // byte.
            if (mask == 1) {
               outputBytes[outputOffset] = tResultByte;
               ++outputOffset;
               tResultByte = 0; mask = 0x80;
            }
            else
               mask = mask >> 1;
            inputOffset += 4;
         }
         // When the width is not a multiple of 8, the partly filled last byte of the row is
         // written here. A width of 10, for example, leaves 2 bits in the second byte.
         if (mask != 0x80)
            outputBytes[outputOffset] = tResultByte;
      }
      System.Runtime.InteropServices.Marshal.Copy(outputBytes, 0, outputBmpData.Scan0, size);
      bmp.UnlockBits(outputBmpData);
      // Only the temporary 32bpp copy is disposed; the caller's input bitmap is left alone.
      if (bmp32 != input)
         bmp32.Dispose();
      return bmp;
   }

   static public void SaveAsFaxTiff(Bitmap bmp, MemoryStream mem) {
      #region // Get Encoder

      // The encoders are searched for one whose description is TIFF. If none matches, nothing is
      // written to the stream and no error is raised.
      ImageCodecInfo[] info = ImageCodecInfo.GetImageEncoders();
      for (int index = 0; index < info.Length; index++) {
         if (info[index].FormatDescription.Equals("TIFF")) {
            #region // Save Tiff as Group 4 compressed with no color reduction

            try {
               // The image is reduced to 1 bit per pixel first, since Group 4 compression works on
               // bilevel images.
               using (Image bmpIn = ImageHelper.ToMonochrome(bmp)) {
                  using (EncoderParameters cdps = new EncoderParameters(1)) {
                     using (EncoderParameter cdp = new EncoderParameter(System.Drawing.Imaging.Encoder.Compression, 4L)) { // 4 - CCITT4
                        cdps.Param[0] = cdp;
                        bmpIn.Save(mem, info[index], cdps);
                     }
                  }
               }
            }
            catch (Exception ex) {
               // Any failure from the conversion or the save is rethrown as a BarcodeException
               // that keeps the original as its inner exception.
               throw new BarcodeException("Tiff compression error", ex);
            }

            #endregion

            // The search stops after the first TIFF encoder, so the stream is written at most
            // once.
            break;
         }
      }

      #endregion
   }

   static public ImageFormat GetImageFormat(string path) {
      // The extension is lowercased before matching, so ".PNG" matches too. Any extension not
      // listed falls back to Bmp.
      string ext = System.IO.Path.GetExtension(path).ToLower();
      switch (ext) {
         case ".bmp":
            return ImageFormat.Bmp;
         case ".jpg":
         case ".jpeg":
            return ImageFormat.Jpeg;
         case ".gif":
            return ImageFormat.Gif;
         case ".tiff":
         case ".tif":
            return ImageFormat.Tiff;
         case ".png":
            return ImageFormat.Png;
         case ".emf":
            return ImageFormat.Emf;
         case ".wmf": 
            return ImageFormat.Wmf;
      }
      return ImageFormat.Bmp;
   }

   /// <summary>
   /// Pixels are converted to the unit by dividing by DPI and multiplying by units per inch, with
   /// Document counted as 300 per inch. Example: 600 pixels at 300 dpi is 25.4 × 600 / 300 = 50.8
   /// mm. Pixel and any unlisted unit return the size unchanged.
   /// </summary>
   static public SizeF ConvertToSizeF(float dpiXBitmap, float dpiYBitmap, Size sz, MeasureUnit pu) {
      float x = sz.Width;
      float y = sz.Height;
      switch (pu) {
         case MeasureUnit.Document: x = 300f * sz.Width / dpiXBitmap; y = 300f * sz.Height / dpiYBitmap; break;
         case MeasureUnit.Inch: x = sz.Width / dpiXBitmap; y = sz.Height / dpiYBitmap; break;
         case MeasureUnit.Point: x = 72f * sz.Width / dpiXBitmap; y = 72f * sz.Height / dpiYBitmap; break;
         case MeasureUnit.Millimeter: x = 25.4f * sz.Width / dpiXBitmap; y = 25.4f * sz.Height / dpiYBitmap; break;
         case MeasureUnit.Centimeter: x = 2.54f * sz.Width / dpiXBitmap; y = 2.54f * sz.Height / dpiYBitmap; break;
         case MeasureUnit.Twip: x = 1440f * sz.Width / dpiXBitmap; y = 1440f * sz.Height / dpiYBitmap; break;
      }
      return new SizeF(x, y);
   }

   static public Size ToPixelSize(Graphics gr, SizeF sz, MeasureUnit pu) {
      return ConvertToSize(gr.DpiX, gr.DpiY, sz, pu);
   }

   /// <summary>
   /// This is the inverse of ConvertToSizeF, and each result is truncated toward zero. Example: 2
   /// inches at 96 dpi gives 192 pixels, but float rounding in a division can leave a value just
   /// under a whole number and lose a pixel.
   /// </summary>
   static public Size ConvertToSize(float dpiXBitmap, float dpiYBitmap, SizeF sz, MeasureUnit pu) {
      int x = (int)sz.Width;
      int y = (int)sz.Height;
      switch (pu) {
         case MeasureUnit.Document: x = (int)(sz.Width * dpiXBitmap / 300f); y = (int)(sz.Height * dpiYBitmap / 300f); break;
         case MeasureUnit.Inch: x = (int)(sz.Width * dpiXBitmap); y = (int)(sz.Height * dpiYBitmap); break;
         case MeasureUnit.Point: x = (int)(sz.Width * dpiXBitmap / 72f); y = (int)(sz.Height * dpiYBitmap / 72f); break;
         case MeasureUnit.Millimeter: x = (int)(sz.Width * dpiXBitmap / 25.4); y = (int)(sz.Height * dpiYBitmap / 25.4); break;
         case MeasureUnit.Centimeter: x = (int)(sz.Width * dpiXBitmap / 2.54); y = (int)(sz.Height * dpiYBitmap / 2.54); break;
         case MeasureUnit.Twip: x = (int)(sz.Width * dpiXBitmap / 1440f); y = (int)(sz.Height * dpiYBitmap / 1440f); break;
      }
      return new Size(x, y);
   }


   /// <summary>
   /// This converts a single axis. Unlike ConvertToSize, a unit that is not listed returns 0
   /// instead of the input value.
   /// </summary>
   static public int ConvertToPixels(float dpiXBitmap, float x, MeasureUnit pu) {
      int ix = 0;
      switch (pu) {
         case MeasureUnit.Document: ix = (int)(x * dpiXBitmap / 300f); break;
         case MeasureUnit.Inch: ix = (int)(x * dpiXBitmap); break;
         case MeasureUnit.Point: ix = (int)(x * dpiXBitmap / 72f); break;
         case MeasureUnit.Millimeter: ix = (int)(x * dpiXBitmap / 25.4); break;
         case MeasureUnit.Centimeter: ix = (int)(x * dpiXBitmap / 2.54); break;
         case MeasureUnit.Twip: ix = (int)(x * dpiXBitmap / 1440f); break;
         case MeasureUnit.Pixel: ix = (int)x; break;
      }
      return ix;
   }
   
   /// <summary>
   /// Each case translates and then rotates, so the rotated drawing lands back inside the width ×
   /// height surface. For Rotate90, a point (u, v) drawn afterwards lands at (width − v, u). Any
   /// other value leaves the transform unchanged.
   /// </summary>
   static public void RotateGraphics(Graphics gr, Rotation rotation, int width, int height) {
      switch (rotation) {
         case Rotation.Rotate90:
            gr.TranslateTransform(width, 0);
            gr.RotateTransform(90);
            break;
         case Rotation.Rotate180:
            gr.TranslateTransform(width, height);
            gr.RotateTransform(180);
            break;
         case Rotation.Rotate270:
            gr.TranslateTransform(0, height);
            gr.RotateTransform(270);
            break;
      }
   }
   
   /// <summary>
   /// The resolution is set on the new bitmap so that later unit conversions using its DPI match
   /// its pixel size.
   /// </summary>
   static public Bitmap CreateBitmap(Size size, float xdpi, float ydpi) {
      Bitmap bmp = new Bitmap(size.Width, size.Height);
      bmp.SetResolution(xdpi, ydpi);
      return bmp;
   }

   static public Image LoadEmfImage(Size sz, Stream metafileStream) {
      Image result = null;
      Bitmap bmp = null;
      // A Metafile built from a stream needs a reference device context, which is borrowed from a
      // throwaway bitmap's Graphics. The HDC is released before the Graphics is disposed, and the
      // frame is sz measured in pixels.
      using (Graphics gr = CreateBlankGraphics(ref bmp)) {
         IntPtr ptr = gr.GetHdc();
         result = new Metafile(metafileStream, ptr, new Rectangle(0, 0, sz.Width, sz.Height), MetafileFrameUnit.Pixel, EmfType.EmfOnly);
         gr.ReleaseHdc(ptr);
      }
      if (bmp != null)
         bmp.Dispose();
      return result;
   }

   static public bool IsTwoDimensional(SymbologyType type) {
      // The check relies on the declaration order of SymbologyType; both ranges are inclusive, and
      // MaxiCode is tested on its own.
      return (type >= SymbologyType.QRCode && type <= SymbologyType.RSS14StackedOmnidirectional) || (type >= SymbologyType.DataMatrix && type <= SymbologyType.PDF417) || type == SymbologyType.MaxiCode;
   }
}
