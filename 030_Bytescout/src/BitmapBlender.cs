/*
 * Blends two bitmaps pixel by pixel into a new bitmap built from the base image, either by
 * multiplying channels or by giving base pixels the overlay's luminosity. The whole-image methods
 * pass full bounds to the region methods. Those walk three PixelAccessor objects in step. The
 * double helpers chain SetLuminosity into ClipColor.
 */
using System;
using System.Drawing;

internal class BitmapBlender
{
	public static Bitmap MultiplyBlend(Bitmap baseImage, Bitmap overlay)
	{
		return BitmapBlender.MultiplyRegion(baseImage, 0, 0, baseImage.Width, baseImage.Height, overlay, 0, 0);
	}

	public static Bitmap MultiplyRegion(Bitmap baseImage, int x, int y, int right, int bottom, Bitmap overlay, int overlayX, int overlayY)
	{
		// The region is clamped by the base bounds, right/bottom and the overlay size; e.g. base
		// width 100, right 80, x 10, overlay width 50, overlayX 5 gives min(70, 45) = 45 columns.
		int width = Math.Min(Math.Min(baseImage.Width, right) - x, overlay.Width - overlayX);
		int height = Math.Min(Math.Min(baseImage.Height, bottom) - y, overlay.Height - overlayY);
		Bitmap bitmap = new Bitmap(baseImage);
		using (PixelAccessor source = new PixelAccessor(baseImage))
		{
			using (PixelAccessor blend = new PixelAccessor(overlay))
			{
				using (PixelAccessor target = new PixelAccessor(bitmap))
				{
					for (int j = 0; j < height; j++)
					{
						for (int k = 0; k < width; k++)
						{
							// Each accessor's gfc gets the current coordinates before its algb,
							// algc and algd values are read or written.
							source.gfc(x + k, y + j);
							blend.gfc(overlayX + k, overlayY + j);
							target.gfc(x + k, y + j);
							// Integer division truncates, so 200 and 128 give 25600 / 255 = 100;
							// multiplying never raises a channel, and 255 leaves the other value
							// unchanged.
							target.algb = (byte)(source.algb * blend.algb / byte.MaxValue);
							target.algc = (byte)(source.algc * blend.algc / byte.MaxValue);
							target.algd = (byte)(source.algd * blend.algd / byte.MaxValue);
						}
					}
				}
			}
		}
		return bitmap;
	}

	private static double Luminosity(double red, double green, double blue)
	{
		// The weights sum to 1, so adding the same amount to all three channels shifts this result
		// by exactly that amount.
		return 0.3 * red + 0.59 * green + 0.11 * blue;
	}

	private static double[] ClipColor(double red, double green, double blue)
	{
		double luminosity = BitmapBlender.Luminosity(red, green, blue);
		double min = Math.Min(red, Math.Min(green, blue));
		double max = Math.Max(red, Math.Max(green, blue));
		// Scales channels toward the luminosity so the smallest becomes exactly 0 while the
		// luminosity stays the same.
		if (min < 0.0)
		{
			red = luminosity + (red - luminosity) * luminosity / (luminosity - min);
			green = luminosity + (green - luminosity) * luminosity / (luminosity - min);
			blue = luminosity + (blue - luminosity) * luminosity / (luminosity - min);
		}
		// Likewise pulls the largest channel down to exactly 1 without changing the luminosity.
		if (max > 1.0)
		{
			red = luminosity + (red - luminosity) * (1.0 - luminosity) / (max - luminosity);
			green = luminosity + (green - luminosity) * (1.0 - luminosity) / (max - luminosity);
			blue = luminosity + (blue - luminosity) * (1.0 - luminosity) / (max - luminosity);
		}
		return new double[]
		{
			red,
			green,
			blue
		};
	}

	private static double[] SetLuminosity(double red, double green, double blue, double luminosity)
	{
		// Adding one delta to every channel keeps their differences, and may push channels outside
		// 0..1, which ClipColor then corrects.
		double delta = luminosity - BitmapBlender.Luminosity(red, green, blue);
		double newRed = red + delta;
		double newGreen = green + delta;
		double newBlue = blue + delta;
		return BitmapBlender.ClipColor(newRed, newGreen, newBlue);
	}

	public static Bitmap ColorBlend(Bitmap baseImage, Bitmap overlay)
	{
		return BitmapBlender.ColorBlendRegion(baseImage, 0, 0, baseImage.Width, baseImage.Height, overlay, 0, 0);
	}

	public static Bitmap ColorBlendRegion(Bitmap baseImage, int x, int y, int right, int bottom, Bitmap overlay, int overlayX, int overlayY)
	{
		int width = Math.Min(Math.Min(baseImage.Width, right) - x, overlay.Width - overlayX);
		int height = Math.Min(Math.Min(baseImage.Height, bottom) - y, overlay.Height - overlayY);
		Bitmap bitmap = new Bitmap(baseImage);
		using (PixelAccessor source = new PixelAccessor(baseImage))
		{
			using (PixelAccessor blend = new PixelAccessor(overlay))
			{
				using (PixelAccessor target = new PixelAccessor(bitmap))
				{
					for (int j = 0; j < height; j++)
					{
						for (int k = 0; k < width; k++)
						{
							source.gfc(x + k, y + j);
							blend.gfc(overlayX + k, overlayY + j);
							target.gfc(x + k, y + j);
							// Channels are scaled to 0..1. The result keeps the base pixel's
							// channel differences but takes the overlay pixel's luminosity.
							double luminosity = BitmapBlender.Luminosity((double)blend.algb / 255.0, (double)blend.algc / 255.0, (double)blend.algd / 255.0);
							double[] array = BitmapBlender.SetLuminosity((double)source.algb / 255.0, (double)source.algc / 255.0, (double)source.algd / 255.0, luminosity);
							// The cast truncates, so 0.5 becomes 127 rather than 128.
							target.algb = (byte)(array[0] * 255.0);
							target.algc = (byte)(array[1] * 255.0);
							target.algd = (byte)(array[2] * 255.0);
						}
					}
				}
			}
		}
		return bitmap;
	}
}
