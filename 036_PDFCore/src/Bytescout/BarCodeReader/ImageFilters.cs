using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace Bytescout.BarCodeReader
{
    /// <summary>
    /// The image preprocessing filters of <see cref="ImagePreprocessingFiltersCollection"/>, applied in list order.
    /// Each filter returns a new 32 bpp bitmap and leaves its source alone.
    /// </summary>
    internal static class ImageFilters
    {
        internal static Bitmap Apply(Bitmap source, ImagePreprocessingFiltersCollection filters)
        {
            Bitmap current = ToArgb(source);
            foreach (FilterStep step in filters.GetFilterList())
            {
                Bitmap next = Apply(current, step);
                current.Dispose();
                current = next;
            }
            return current;
        }

        internal static Bitmap ToArgb(Image source)
        {
            Bitmap result = new Bitmap(source.Width, source.Height, PixelFormat.Format32bppArgb);
            using (Graphics g = Graphics.FromImage(result))
            {
                g.Clear(Color.White);
                g.DrawImage(source, new Rectangle(0, 0, source.Width, source.Height));
            }
            return result;
        }

        private static Bitmap Apply(Bitmap image, FilterStep step)
        {
            switch (step.Type)
            {
                case ImageProcessingFilterType.Median:
                    return Neighbourhood(image, true);
                case ImageProcessingFilterType.Blur:
                    return Neighbourhood(image, false);
                case ImageProcessingFilterType.Contrast:
                    double f = (100.0 + ((ContrastFilterOptions)step.Options).Contrast) / 100.0;
                    return Map(image, v => ((v / 255.0 - 0.5) * f * f + 0.5) * 255.0);
                case ImageProcessingFilterType.Gamma:
                    double gamma = ((GammaFilterOptions)step.Options).Gamma;
                    return Map(image, v => 255.0 * Math.Pow(v / 255.0, 1.0 / gamma));
                case ImageProcessingFilterType.Negate:
                    return Map(image, v => 255 - v);
                case ImageProcessingFilterType.Scale:
                    return Scale(image, (ScaleFilterOptions)step.Options);
                case ImageProcessingFilterType.CropDark:
                    return CropToLargestRegion(image, true);
                case ImageProcessingFilterType.CropLight:
                    return CropToLargestRegion(image, false);
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private static byte[] GetPixels(Bitmap image)
        {
            BitmapData data = image.LockBits(new Rectangle(0, 0, image.Width, image.Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            byte[] pixels = new byte[image.Width * image.Height * 4];
            for (int y = 0; y < image.Height; y++)
                Marshal.Copy(data.Scan0 + y * data.Stride, pixels, y * image.Width * 4, image.Width * 4);
            image.UnlockBits(data);
            return pixels;
        }

        private static Bitmap FromPixels(byte[] pixels, int width, int height)
        {
            Bitmap result = new Bitmap(width, height, PixelFormat.Format32bppArgb);
            BitmapData data = result.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
            for (int y = 0; y < height; y++)
                Marshal.Copy(pixels, y * width * 4, data.Scan0 + y * data.Stride, width * 4);
            result.UnlockBits(data);
            return result;
        }

        private static byte Clamp(double v)
        {
            return (byte)(v < 0 ? 0 : v > 255 ? 255 : Math.Round(v));
        }

        private static Bitmap Map(Bitmap image, Func<double, double> f)
        {
            byte[] table = new byte[256];
            for (int i = 0; i < 256; i++)
                table[i] = Clamp(f(i));
            byte[] pixels = GetPixels(image);
            for (int i = 0; i < pixels.Length; i += 4)
            {
                pixels[i] = table[pixels[i]];
                pixels[i + 1] = table[pixels[i + 1]];
                pixels[i + 2] = table[pixels[i + 2]];
            }
            return FromPixels(pixels, image.Width, image.Height);
        }

        // 3x3 median (median == true) or 3x3 mean of each colour channel; border pixels use the pixels that exist.
        private static Bitmap Neighbourhood(Bitmap image, bool median)
        {
            int w = image.Width, h = image.Height;
            byte[] src = GetPixels(image);
            byte[] dst = (byte[])src.Clone();
            int[] window = new int[9];
            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    for (int c = 0; c < 3; c++)
                    {
                        int n = 0, sum = 0;
                        for (int dy = -1; dy <= 1; dy++)
                        {
                            int yy = y + dy;
                            if (yy < 0 || yy >= h) continue;
                            for (int dx = -1; dx <= 1; dx++)
                            {
                                int xx = x + dx;
                                if (xx < 0 || xx >= w) continue;
                                int v = src[(yy * w + xx) * 4 + c];
                                window[n++] = v;
                                sum += v;
                            }
                        }
                        if (median)
                        {
                            Array.Sort(window, 0, n);
                            dst[(y * w + x) * 4 + c] = (byte)window[n / 2];
                        }
                        else
                        {
                            dst[(y * w + x) * 4 + c] = (byte)((sum + n / 2) / n);
                        }
                    }
                }
            }
            return FromPixels(dst, w, h);
        }

        private static Bitmap Scale(Bitmap image, ScaleFilterOptions options)
        {
            double factor;
            if (options.AutoSizeLimit > 0)
            {
                factor = (double)options.AutoSizeLimit / Math.Min(image.Width, image.Height);
                if (factor > 1 && !options.EnlargeSmallImages)
                    factor = 1;
            }
            else
            {
                factor = options.ScaleFactor < 0 ? -1.0 / options.ScaleFactor : options.ScaleFactor;
            }
            int w = Math.Max(1, (int)Math.Round(image.Width * factor));
            int h = Math.Max(1, (int)Math.Round(image.Height * factor));
            Bitmap result = new Bitmap(w, h, PixelFormat.Format32bppArgb);
            using (Graphics g = Graphics.FromImage(result))
            {
                g.InterpolationMode = options.InterpolationMode;
                g.PixelOffsetMode = PixelOffsetMode.HighQuality;
                g.DrawImage(image, new Rectangle(0, 0, w, h));
            }
            return result;
        }

        // Crops the image to the bounding box of its largest connected dark (or light) region,
        // dark and light being split at the mean brightness.
        private static Bitmap CropToLargestRegion(Bitmap image, bool dark)
        {
            int w = image.Width, h = image.Height;
            byte[] pixels = GetPixels(image);
            int[] gray = new int[w * h];
            long total = 0;
            for (int i = 0; i < gray.Length; i++)
            {
                gray[i] = (pixels[i * 4] * 11 + pixels[i * 4 + 1] * 59 + pixels[i * 4 + 2] * 30) / 100;
                total += gray[i];
            }
            int mean = gray.Length == 0 ? 0 : (int)(total / gray.Length);
            bool[] inRegion = new bool[gray.Length];
            for (int i = 0; i < gray.Length; i++)
                inRegion[i] = dark ? gray[i] < mean : gray[i] >= mean;

            bool[] seen = new bool[gray.Length];
            Stack<int> stack = new Stack<int>();
            int bestCount = 0;
            Rectangle best = new Rectangle(0, 0, w, h);
            for (int start = 0; start < gray.Length; start++)
            {
                if (!inRegion[start] || seen[start]) continue;
                int count = 0, left = w, top = h, right = -1, bottom = -1;
                seen[start] = true;
                stack.Push(start);
                while (stack.Count > 0)
                {
                    int p = stack.Pop();
                    int x = p % w, y = p / w;
                    count++;
                    left = Math.Min(left, x); right = Math.Max(right, x);
                    top = Math.Min(top, y); bottom = Math.Max(bottom, y);
                    if (x > 0 && inRegion[p - 1] && !seen[p - 1]) { seen[p - 1] = true; stack.Push(p - 1); }
                    if (x < w - 1 && inRegion[p + 1] && !seen[p + 1]) { seen[p + 1] = true; stack.Push(p + 1); }
                    if (y > 0 && inRegion[p - w] && !seen[p - w]) { seen[p - w] = true; stack.Push(p - w); }
                    if (y < h - 1 && inRegion[p + w] && !seen[p + w]) { seen[p + w] = true; stack.Push(p + w); }
                }
                if (count > bestCount)
                {
                    bestCount = count;
                    best = Rectangle.FromLTRB(left, top, right + 1, bottom + 1);
                }
            }
            return image.Clone(best, PixelFormat.Format32bppArgb);
        }
    }
}
