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

		// A JPEG as a camera writes it: an Exif block (APP1) right after the start marker, here
		// holding one ImageDescription entry.
		public string ExifJpeg(string name)
		{
			byte[] jpeg;
			using (Bitmap b = new Bitmap(200, 100))
			using (MemoryStream ms = new MemoryStream())
			{
				using (Graphics g = Graphics.FromImage(b))
					g.Clear(Color.White);
				b.Save(ms, ImageFormat.Jpeg);
				jpeg = ms.ToArray();
			}
			byte[] text = System.Text.Encoding.ASCII.GetBytes("camera test\0");
			MemoryStream tiff = new MemoryStream();
			BinaryWriter w = new BinaryWriter(tiff);
			w.Write(new byte[] { (byte)'I', (byte)'I', 42, 0 });
			w.Write(8u);
			w.Write((ushort)1);
			w.Write((ushort)0x010E);
			w.Write((ushort)2);
			w.Write((uint)text.Length);
			w.Write(26u);
			w.Write(0u);
			w.Write(text);
			byte[] block = tiff.ToArray();
			int length = 2 + 6 + block.Length;
			using (FileStream f = new FileStream(File(name), FileMode.Create))
			{
				f.Write(jpeg, 0, 2);
				f.Write(new byte[] { 0xFF, 0xE1, (byte)(length >> 8), (byte)length, (byte)'E', (byte)'x', (byte)'i', (byte)'f', 0, 0 }, 0, 10);
				f.Write(block, 0, block.Length);
				f.Write(jpeg, 2, jpeg.Length - 2);
			}
			return File(name);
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
