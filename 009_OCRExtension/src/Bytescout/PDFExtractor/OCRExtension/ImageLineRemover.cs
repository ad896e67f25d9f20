using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace Bytescout.PDFExtractor.OCRExtension
{
	/// <summary>
	/// Finds the straight horizontal and vertical lines of a page image: runs of dark pixels at least
	/// half an inch long, joined across neighbouring pixel rows (or columns) into one line whose width
	/// is its thickness in pixels.
	/// </summary>
	internal static class ImageLineRemover
	{
		internal class LineInfo
		{
			public Point p1;
			public Point p2;
			public float width;
		}

		/// <summary>
		/// Fills the lists that are not null with the lines found (horizontal, vertical).
		/// </summary>
		internal static void DetectLines(ref Bitmap bitmap, ref List<LineInfo> horizontalLines, ref List<LineInfo> verticalLines)
		{
			int w = bitmap.Width, h = bitmap.Height;
			bool[] dark = new bool[w * h];
			using (Bitmap rgb = bitmap.Clone(new Rectangle(0, 0, w, h), PixelFormat.Format24bppRgb))
			{
				BitmapData data = rgb.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
				byte[] row = new byte[data.Stride];
				for (int y = 0; y < h; y++)
				{
					Marshal.Copy(data.Scan0 + y * data.Stride, row, 0, data.Stride);
					for (int x = 0; x < w; x++)
						dark[y * w + x] = row[x * 3] + row[x * 3 + 1] + row[x * 3 + 2] < 3 * 128;
				}
				rgb.UnlockBits(data);
			}
			int minLength = (int)Math.Max(10, bitmap.HorizontalResolution / 2);
			if (horizontalLines != null)
				horizontalLines.AddRange(FindRuns(dark, w, h, minLength, false));
			if (verticalLines != null)
				verticalLines.AddRange(FindRuns(dark, w, h, minLength, true));
		}

		/// <summary>
		/// Long runs along each pixel row (or column when <paramref name="vertical"/>), runs of
		/// neighbouring rows that overlap joined into one thick line.
		/// </summary>
		private static List<LineInfo> FindRuns(bool[] dark, int w, int h, int minLength, bool vertical)
		{
			int lanes = vertical ? w : h, length = vertical ? h : w;
			List<LineInfo> lines = new List<LineInfo>();
			List<LineInfo> open = new List<LineInfo>();
			for (int lane = 0; lane < lanes; lane++)
			{
				List<LineInfo> next = new List<LineInfo>();
				int start = -1;
				for (int pos = 0; pos <= length; pos++)
				{
					bool on = pos < length && (vertical ? dark[pos * w + lane] : dark[lane * w + pos]);
					if (on && start < 0)
						start = pos;
					else if (!on && start >= 0)
					{
						if (pos - start >= minLength)
						{
							LineInfo joined = open.Find(l => Along(l.p1, vertical) <= pos - 1 && Along(l.p2, vertical) >= start);
							if (joined != null)
							{
								open.Remove(joined);
								joined.width++;
							}
							else
							{
								joined = new LineInfo { p1 = Make(start, lane, vertical), p2 = Make(pos - 1, lane, vertical), width = 1 };
								lines.Add(joined);
							}
							next.Add(joined);
						}
						start = -1;
					}
				}
				open = next;
			}
			foreach (LineInfo line in lines)
			{
				// Centre the line across its thickness.
				int across = (int)Math.Round((line.width - 1) / 2);
				line.p1 = Make(Along(line.p1, vertical), Across(line.p1, vertical) + across, vertical);
				line.p2 = Make(Along(line.p2, vertical), Across(line.p2, vertical) + across, vertical);
			}
			return lines;
		}

		/// <summary>
		/// Joins lines that lie on one axis and continue each other (touching or a few pixels apart).
		/// </summary>
		internal static List<LineInfo> RemoveContinuedLines(List<LineInfo> lines)
		{
			List<LineInfo> result = new List<LineInfo>();
			foreach (LineInfo line in lines)
			{
				bool vertical = line.p1.X == line.p2.X && line.p1.Y != line.p2.Y;
				LineInfo prior = result.Find(l => (l.p1.X == l.p2.X && l.p1.Y != l.p2.Y) == vertical
					&& Math.Abs(Across(l.p1, vertical) - Across(line.p1, vertical)) <= Math.Max(l.width, line.width)
					&& Along(l.p1, vertical) <= Along(line.p2, vertical) + 3 && Along(line.p1, vertical) <= Along(l.p2, vertical) + 3);
				if (prior == null)
				{
					result.Add(line);
					continue;
				}
				int across = Across(prior.p1, vertical);
				prior.p1 = Make(Math.Min(Along(prior.p1, vertical), Along(line.p1, vertical)), across, vertical);
				prior.p2 = Make(Math.Max(Along(prior.p2, vertical), Along(line.p2, vertical)), across, vertical);
				prior.width = Math.Max(prior.width, line.width);
			}
			return result;
		}

		private static int Along(Point p, bool vertical) { return vertical ? p.Y : p.X; }
		private static int Across(Point p, bool vertical) { return vertical ? p.X : p.Y; }
		private static Point Make(int along, int across, bool vertical) { return vertical ? new Point(across, along) : new Point(along, across); }
	}
}
