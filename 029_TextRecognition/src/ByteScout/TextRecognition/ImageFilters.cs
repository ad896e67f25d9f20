namespace ByteScout.TextRecognition
{
	using System;
	using System.Collections.Generic;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.Drawing.Imaging;
	using System.Runtime.InteropServices;

	using PDFCore.Converter;

	/// <summary>
	/// An image preprocessing filter and its parameters.
	/// </summary>
	internal class ImageFilter
	{
		public ImageProcessingFilterType Type { get; }

		public object Parameters { get; }

		public ImageFilter(ImageProcessingFilterType type, object parameters)
		{
			Type = type;
			Parameters = parameters;
		}
	}

	internal class ScaleFilter
	{
		internal double scaleFactor;

		public ScaleFilter(double scaleFactor)
		{
			this.scaleFactor = scaleFactor;
		}

		public double ScaleFactor => scaleFactor;

		public InterpolationMode InterpolationMode => InterpolationMode.HighQualityBicubic;
	}

	internal class FitFilter
	{
		internal int fitToSize;

		public FitFilter(int fitToSize)
		{
			this.fitToSize = fitToSize;
		}

		public int MaxSideLength => fitToSize;

		public InterpolationMode InterpolationMode => InterpolationMode.HighQualityBicubic;
	}

	/// <summary>
	/// 32-bpp pixels of a bitmap (blue, green, red, alpha), read and written as one array.
	/// </summary>
	internal static class PixelBuffer
	{
		internal static byte[] Read(Bitmap bitmap, out int stride)
		{
			var data = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
			stride = data.Stride;
			var bytes = new byte[data.Stride * data.Height];
			Marshal.Copy(data.Scan0, bytes, 0, bytes.Length);
			bitmap.UnlockBits(data);
			return bytes;
		}

		internal static Bitmap Write(Bitmap source, byte[] bytes, int width, int height)
		{
			var result = new Bitmap(width, height, PixelFormat.Format32bppArgb);
			result.SetResolution(source.HorizontalResolution, source.VerticalResolution);
			var data = result.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
			Marshal.Copy(bytes, 0, data.Scan0, bytes.Length);
			result.UnlockBits(data);
			return result;
		}

		internal static void Replace(ref Bitmap bitmap, byte[] bytes)
		{
			var result = Write(bitmap, bytes, bitmap.Width, bitmap.Height);
			bitmap.Dispose();
			bitmap = result;
		}

		internal static void MapChannels(ref Bitmap bitmap, byte[] table)
		{
			var bytes = Read(bitmap, out _);
			for (int i = 0; i < bytes.Length; i += 4)
			{
				bytes[i] = table[bytes[i]];
				bytes[i + 1] = table[bytes[i + 1]];
				bytes[i + 2] = table[bytes[i + 2]];
			}

			Replace(ref bitmap, bytes);
		}

		internal static int Luminance(byte[] bytes, int i)
		{
			return (bytes[i + 2] * 299 + bytes[i + 1] * 587 + bytes[i] * 114) / 1000;
		}
	}

	internal static class GammaTool
	{
		internal static void Gamma(ref Bitmap bitmap, double gamma)
		{
			var table = new byte[256];
			for (int v = 0; v < 256; v++)
				table[v] = (byte)Math.Min(255, (int)(255 * Math.Pow(v / 255.0, 1.0 / gamma) + 0.5));
			PixelBuffer.MapChannels(ref bitmap, table);
		}
	}

	internal static class ContrastTool
	{
		/// <summary>Changes the contrast by <paramref name="contrast"/> percent (-100 to 100).</summary>
		internal static void Contrast(ref Bitmap bitmap, int contrast)
		{
			double factor = Math.Pow((100.0 + contrast) / 100.0, 2);
			var table = new byte[256];
			for (int v = 0; v < 256; v++)
				table[v] = (byte)Math.Max(0, Math.Min(255, (int)(((v / 255.0 - 0.5) * factor + 0.5) * 255 + 0.5)));
			PixelBuffer.MapChannels(ref bitmap, table);
		}
	}

	internal static class InvertTool
	{
		internal static void Invert(ref Bitmap bitmap)
		{
			var table = new byte[256];
			for (int v = 0; v < 256; v++)
				table[v] = (byte)(255 - v);
			PixelBuffer.MapChannels(ref bitmap, table);
		}
	}

	internal static class GrayscaleTool
	{
		internal static void Grayscale(ref Bitmap bitmap)
		{
			var bytes = PixelBuffer.Read(bitmap, out _);
			for (int i = 0; i < bytes.Length; i += 4)
			{
				byte gray = (byte)PixelBuffer.Luminance(bytes, i);
				bytes[i] = bytes[i + 1] = bytes[i + 2] = gray;
			}

			PixelBuffer.Replace(ref bitmap, bytes);
		}
	}

	internal static class MedianTool
	{
		internal static void Median(ref Bitmap bitmap, int blockWidth, int blockHeight)
		{
			int width = bitmap.Width, height = bitmap.Height;
			var source = PixelBuffer.Read(bitmap, out int stride);
			var bytes = (byte[])source.Clone();
			int rx = blockWidth / 2, ry = blockHeight / 2;
			var window = new List<byte>(blockWidth * blockHeight);
			for (int y = 0; y < height; y++)
			{
				for (int x = 0; x < width; x++)
				{
					for (int c = 0; c < 3; c++)
					{
						window.Clear();
						for (int yy = Math.Max(0, y - ry); yy <= Math.Min(height - 1, y + ry); yy++)
							for (int xx = Math.Max(0, x - rx); xx <= Math.Min(width - 1, x + rx); xx++)
								window.Add(source[yy * stride + xx * 4 + c]);
						window.Sort();
						bytes[y * stride + x * 4 + c] = window[window.Count / 2];
					}
				}
			}

			PixelBuffer.Replace(ref bitmap, bytes);
		}
	}

	internal static class DilateTool
	{
		/// <summary>Thickens the dark strokes: each pixel takes the darkest value of its 3x3 neighbourhood.</summary>
		internal static void Dilate(ref Bitmap bitmap)
		{
			int width = bitmap.Width, height = bitmap.Height;
			var source = PixelBuffer.Read(bitmap, out int stride);
			var bytes = (byte[])source.Clone();
			for (int y = 0; y < height; y++)
			{
				for (int x = 0; x < width; x++)
				{
					for (int c = 0; c < 3; c++)
					{
						byte min = 255;
						for (int yy = Math.Max(0, y - 1); yy <= Math.Min(height - 1, y + 1); yy++)
							for (int xx = Math.Max(0, x - 1); xx <= Math.Min(width - 1, x + 1); xx++)
								min = Math.Min(min, source[yy * stride + xx * 4 + c]);
						bytes[y * stride + x * 4 + c] = min;
					}
				}
			}

			PixelBuffer.Replace(ref bitmap, bytes);
		}
	}

	internal static class LineRemovalTool
	{
		private const int DarkLevel = 128;

		/// <summary>Paints white every dark run, vertical or horizontal, longer than a quarter of the image side.</summary>
		internal static void RemoveLines(ref Bitmap bitmap, bool vertical)
		{
			int width = bitmap.Width, height = bitmap.Height;
			var bytes = PixelBuffer.Read(bitmap, out int stride);
			int lines = vertical ? width : height;
			int length = vertical ? height : width;
			int minRun = Math.Max(20, length / 4);
			for (int a = 0; a < lines; a++)
			{
				int runStart = -1;
				for (int b = 0; b <= length; b++)
				{
					bool dark = false;
					if (b < length)
					{
						int i = vertical ? b * stride + a * 4 : a * stride + b * 4;
						dark = PixelBuffer.Luminance(bytes, i) < DarkLevel;
					}

					if (dark && runStart < 0)
					{
						runStart = b;
					}
					else if (!dark && runStart >= 0)
					{
						if (b - runStart >= minRun)
						{
							for (int k = runStart; k < b; k++)
							{
								int i = vertical ? k * stride + a * 4 : a * stride + k * 4;
								bytes[i] = bytes[i + 1] = bytes[i + 2] = 255;
							}
						}

						runStart = -1;
					}
				}
			}

			PixelBuffer.Replace(ref bitmap, bytes);
		}
	}

	internal static class ScaleTool
	{
		internal static void Scale(ref Bitmap bitmap, double scaleFactor, InterpolationMode interpolationMode)
		{
			int width = Math.Max(1, (int)(bitmap.Width * scaleFactor));
			int height = Math.Max(1, (int)(bitmap.Height * scaleFactor));
			var result = new Bitmap(width, height, PixelFormat.Format32bppArgb);
			result.SetResolution(bitmap.HorizontalResolution, bitmap.VerticalResolution);
			using (var graphics = Graphics.FromImage(result))
			{
				graphics.InterpolationMode = interpolationMode;
				graphics.DrawImage(bitmap, 0, 0, width, height);
			}

			bitmap.Dispose();
			bitmap = result;
		}
	}

	internal static class DeskewTool
	{
		private const double MaxAngle = 10;
		private const double AngleStep = 0.1;

		/// <summary>
		/// Finds the skew of the text lines (the angle whose row projection of dark pixels is sharpest)
		/// and turns the image back when the skew is at least <paramref name="threshold"/> degrees.
		/// </summary>
		internal static void DeskewImage(ref Bitmap bitmap, double threshold)
		{
			double angle = FindSkewAngle(bitmap);
			if (Math.Abs(angle) < threshold || Math.Abs(angle) < double.Epsilon)
				return;

			var result = new Bitmap(bitmap.Width, bitmap.Height, PixelFormat.Format32bppArgb);
			result.SetResolution(bitmap.HorizontalResolution, bitmap.VerticalResolution);
			using (var graphics = Graphics.FromImage(result))
			{
				graphics.Clear(Color.White);
				graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
				graphics.TranslateTransform(bitmap.Width / 2f, bitmap.Height / 2f);
				graphics.RotateTransform((float)-angle);
				graphics.TranslateTransform(-bitmap.Width / 2f, -bitmap.Height / 2f);
				graphics.DrawImage(bitmap, 0, 0, bitmap.Width, bitmap.Height);
			}

			bitmap.Dispose();
			bitmap = result;
		}

		/// <summary>The skew of the text lines, degrees, clockwise positive.</summary>
		internal static double FindSkewAngle(Bitmap bitmap)
		{
			int width = bitmap.Width, height = bitmap.Height;
			var bytes = PixelBuffer.Read(bitmap, out int stride);
			var dark = new List<Point>();
			int step = Math.Max(1, Math.Max(width, height) / 1000);
			for (int y = 0; y < height; y += step)
				for (int x = 0; x < width; x += step)
					if (PixelBuffer.Luminance(bytes, y * stride + x * 4) < 128)
						dark.Add(new Point(x, y));

			double bestAngle = 0, bestScore = -1;
			for (double angle = -MaxAngle; angle <= MaxAngle + 1e-9; angle += AngleStep)
			{
				double tan = Math.Tan(angle * Math.PI / 180);
				var rows = new Dictionary<int, int>();
				foreach (var p in dark)
				{
					int row = (int)Math.Round(p.Y - p.X * tan) / step;
					rows.TryGetValue(row, out int count);
					rows[row] = count + 1;
				}

				double score = 0;
				foreach (int count in rows.Values)
					score += (double)count * count;

				if (score > bestScore + 1e-9)
				{
					bestScore = score;
					bestAngle = angle;
				}
			}

			return Math.Round(bestAngle, 1);
		}
	}
}
