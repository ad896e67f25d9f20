using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace Watermarking.Tests
{
	// Temp folder and input images made by the tests themselves.
	internal sealed class TempDir : IDisposable
	{
		public readonly string Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "wmtest_" + Guid.NewGuid().ToString("N"));

		public TempDir() { Directory.CreateDirectory(Path); }

		public string File(string name) { return System.IO.Path.Combine(Path, name); }

		public string Image(string name, int width = 400, int height = 300, ImageFormat format = null)
		{
			string path = File(name);
			using (Bitmap b = new Bitmap(width, height))
			{
				using (Graphics g = Graphics.FromImage(b))
					g.Clear(Color.White);
				b.Save(path, format ?? ImageFormat.Png);
			}
			return path;
		}

		public void Dispose() { try { Directory.Delete(Path, true); } catch (IOException) { } }
	}

	internal static class Pixels
	{
		// Counts pixels in the rectangle whose red clearly dominates green and blue.
		public static int Reddish(Bitmap b, Rectangle r)
		{
			int n = 0;
			for (int y = r.Top; y < r.Bottom; y++)
				for (int x = r.Left; x < r.Right; x++)
				{
					Color c = b.GetPixel(x, y);
					if (c.R > c.G + 40 && c.R > c.B + 40) n++;
				}
			return n;
		}

		// Counts pixels in the rectangle that are not near white.
		public static int Marked(Bitmap b, Rectangle r)
		{
			int n = 0;
			for (int y = r.Top; y < r.Bottom; y++)
				for (int x = r.Left; x < r.Right; x++)
				{
					Color c = b.GetPixel(x, y);
					if (c.R < 200 || c.G < 200 || c.B < 200) n++;
				}
			return n;
		}
	}
}
