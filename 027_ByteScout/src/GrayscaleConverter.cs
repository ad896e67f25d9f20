/*
 * Replaces a bitmap with a 24-bit RGB grayscale copy. It draws the input through a color matrix
 * onto a new bitmap of the same size, disposes the input, and hands the new bitmap back through
 * the ref parameter.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;

internal class GrayscaleConverter
{
	public static void ConvertToGrayscale(ref global::System.Drawing.Bitmap bitmap)
	{
		Bitmap result = new Bitmap(bitmap.Width, bitmap.Height, PixelFormat.Format24bppRgb);
		using (Graphics graphics = Graphics.FromImage(result))
		{
			ImageAttributes attributes = new ImageAttributes();
			// Row i holds the weights of input channel i, so every output channel gets 0.299 R +
			// 0.587 G + 0.114 B, the standard luma weights; pure red 255 becomes about 76 in R, G
			// and B. Alpha passes through unchanged and the last row adds no offset.
			ColorMatrix matrix = new ColorMatrix(
				new float[][] 
				{ 
					new float[] { Single.Parse("0.299", CultureInfo.InvariantCulture), Single.Parse("0.299", CultureInfo.InvariantCulture), Single.Parse("0.299", CultureInfo.InvariantCulture), Int32.Parse("0"), Int32.Parse("0") }, 
					new float[] { Single.Parse("0.587", CultureInfo.InvariantCulture), Single.Parse("0.587", CultureInfo.InvariantCulture), Single.Parse("0.587", CultureInfo.InvariantCulture), Int32.Parse("0"), Int32.Parse("0")  }, 
					new float[] { Single.Parse("0.114", CultureInfo.InvariantCulture), Single.Parse("0.114", CultureInfo.InvariantCulture), Single.Parse("0.114", CultureInfo.InvariantCulture), Int32.Parse("0"), Int32.Parse("0")  }, 
					new float[] { Int32.Parse("0"), Int32.Parse("0"), Int32.Parse("0"), Int32.Parse("1"), Int32.Parse("0")  }, 
					new float[] { Int32.Parse("0"), Int32.Parse("0"), Int32.Parse("0"), Int32.Parse("0"), Int32.Parse("1")  } 
				});
			attributes.SetColorMatrix(matrix);
			graphics.DrawImage(bitmap, 
				new Rectangle(
					Int32.Parse("0"), 
					Int32.Parse("0"), 
					bitmap.Width, 
					bitmap.Height 
				), 
				Int32.Parse("0"), 
				Int32.Parse("0"), 
				bitmap.Width, 
				bitmap.Height, 
				GraphicsUnit.Pixel, 
				attributes
			);
		}
		// We need this bitmap as 24 bit rgb even if we don't use colors at all
		bitmap.Dispose();
		// Any other reference the caller kept to the old bitmap now points to a disposed object.
		bitmap = result;
	}
}
