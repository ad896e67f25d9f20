using System.Drawing;

namespace PDFRenderer.Tests
{
	/// <summary>
	/// Pixel checks on rendered pages (image coordinates: origin top left).
	/// </summary>
	internal static class PageImage
	{
		public static bool IsDark(Color c)
		{
			return c.R < 100 && c.G < 100 && c.B < 100;
		}

		public static bool IsWhite(Color c)
		{
			return c.R > 240 && c.G > 240 && c.B > 240;
		}

		public static bool IsRed(Color c)
		{
			return c.R > 200 && c.G < 80 && c.B < 80;
		}

		public static bool IsBlue(Color c)
		{
			return c.B > 200 && c.R < 80 && c.G < 80;
		}

		/// <summary>Counts the pixels of the area that match.</summary>
		public static int Count(Bitmap image, Rectangle area, System.Func<Color, bool> match)
		{
			int n = 0;
			for (int y = area.Top; y < area.Bottom; y++)
				for (int x = area.Left; x < area.Right; x++)
					if (match(image.GetPixel(x, y)))
						n++;
			return n;
		}
	}
}
