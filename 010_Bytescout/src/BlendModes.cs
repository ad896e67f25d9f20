/*
 * Produces new bitmaps that blend an overlay bitmap into a copy of a source bitmap, either by
 * multiplying color channels or by giving the source colors the overlay's luminosity. Each
 * whole-image method forwards to its region variant with the full source bounds and overlay origin
 * zero. The region variant clips the area to both bitmaps, copies the source, then moves three
 * PixelAccessor cursors in step, reading source and overlay and writing the copy.
 */
using System;
using System.Drawing;

internal class BlendModes
{
    public static Bitmap Multiply(Bitmap source, Bitmap overlay)
    {
        // Full source bounds; the overlay is read from its top-left corner.
        return MultiplyRegion(source, 0, 0, source.Width, source.Height, overlay, 0, 0);
    }

    public static Bitmap MultiplyRegion(Bitmap source, int left, int top, int right, int bottom, Bitmap overlay, int overlayLeft, int overlayTop)
    {
        // The width is the source span clamped to the source width, limited by what remains of the
        // overlay: source width 100, left 10, right 200, overlay width 50 and overlayLeft 5 give
        // min(90, 45) = 45; zero or less skips the loop.
        var width = Math.Min(Math.Min(source.Width, right) - left, overlay.Width - overlayLeft);
        var height = Math.Min(Math.Min(source.Height, bottom) - top, overlay.Height - overlayTop);
        // Working on a copy leaves pixels outside the region with their source values.
        var bitmap = new Bitmap(source);
        using (var sourcePixels = new PixelAccessor(source))
        {
            using (var overlayPixels = new PixelAccessor(overlay))
            {
                using (var resultPixels = new PixelAccessor(bitmap))
                {
                    for (var y = 0; y < height; y++)
                    {
                        for (var x = 0; x < width; x++)
                        {
                            sourcePixels.MoveTo(left + x, top + y);
                            overlayPixels.MoveTo(overlayLeft + x, overlayTop + y);
                            resultPixels.MoveTo(left + x, top + y);
                            // Integer math, so 255 * 255 = 65025 cannot overflow and the result
                            // never exceeds either input: 128 * 128 / 255 = 64.
                            resultPixels.Red = (byte)(sourcePixels.Red * overlayPixels.Red / 255);
                            resultPixels.Green = (byte)(sourcePixels.Green * overlayPixels.Green / 255);
                            resultPixels.Blue = (byte)(sourcePixels.Blue * overlayPixels.Blue / 255);
                        }
                    }
                }
            }
        }

        return bitmap;
    }

    private static double GetLuminosity(double red, double green, double blue)
    {
        // The weights sum to 1.0, so white (1, 1, 1) maps to exactly 1.0.
        return 0.3 * red + 0.59 * green + 0.11 * blue;
    }

    private static double[] ClipColor(double red, double green, double blue)
    {
        var luminosity = GetLuminosity(red, green, blue);
        var min = Math.Min(red, Math.Min(green, blue));
        var max = Math.Max(red, Math.Max(green, blue));
        // Scales each channel's distance from the luminosity so the smallest channel lands on 0
        // and the luminosity is unchanged: (-0.2, 0.5, 0.5) has luminosity 0.29, and red becomes
        // 0.29 - 0.49 * 0.29 / 0.49 = 0.
        if (min < 0.0)
        {
            red = luminosity + (((red - luminosity) * luminosity) / (luminosity - min));
            green = luminosity + (((green - luminosity) * luminosity) / (luminosity - min));
            blue = luminosity + (((blue - luminosity) * luminosity) / (luminosity - min));
        }

        // The same idea for overshoot: the largest channel is pulled down to 1.0 while the
        // luminosity stays fixed.
        if (max > 1.0)
        {
            red = luminosity + (((red - luminosity) * (1.0 - luminosity)) / (max - luminosity));
            green = luminosity + (((green - luminosity) * (1.0 - luminosity)) / (max - luminosity));
            blue = luminosity + (((blue - luminosity) * (1.0 - luminosity)) / (max - luminosity));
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
        // Because the weights sum to 1, adding one delta to every channel moves the luminosity by
        // exactly delta: (0.2, 0.4, 0.6) has 0.362, so a target of 0.5 adds 0.138.
        var delta = luminosity - GetLuminosity(red, green, blue);
        red += delta;
        green += delta;
        blue += delta;
        return ClipColor(red, green, blue);
    }

    public static Bitmap ApplyLuminosity(Bitmap source, Bitmap overlay)
    {
        return ApplyLuminosityRegion(source, 0, 0, source.Width, source.Height, overlay, 0, 0);
    }

    public static Bitmap ApplyLuminosityRegion(Bitmap source, int left, int top, int right, int bottom, Bitmap overlay, int overlayLeft, int overlayTop)
    {
        var width = Math.Min(Math.Min(source.Width, right) - left, overlay.Width - overlayLeft);
        var height = Math.Min(Math.Min(source.Height, bottom) - top, overlay.Height - overlayTop);
        var bitmap = new Bitmap(source);
        using (var sourcePixels = new PixelAccessor(source))
        {
            using (var overlayPixels = new PixelAccessor(overlay))
            {
                using (var resultPixels = new PixelAccessor(bitmap))
                {
                    for (var y = 0; y < height; y++)
                    {
                        for (var x = 0; x < width; x++)
                        {
                            sourcePixels.MoveTo(left + x, top + y);
                            overlayPixels.MoveTo(overlayLeft + x, overlayTop + y);
                            resultPixels.MoveTo(left + x, top + y);
                            // Only the overlay's luminosity is taken; hue and saturation come from
                            // the source pixel.
                            var luminosity = GetLuminosity(overlayPixels.Red / 255.0, overlayPixels.Green / 255.0, overlayPixels.Blue / 255.0);
                            var array = SetLuminosity(sourcePixels.Red / 255.0, sourcePixels.Green / 255.0, sourcePixels.Blue / 255.0, luminosity);
                            // The byte cast truncates, so 0.5 becomes 127, not 128.
                            resultPixels.Red = (byte)(array[0] * 255.0);
                            resultPixels.Green = (byte)(array[1] * 255.0);
                            resultPixels.Blue = (byte)(array[2] * 255.0);
                        }
                    }
                }
            }
        }

        return bitmap;
    }
}
