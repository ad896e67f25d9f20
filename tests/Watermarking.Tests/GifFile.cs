using System;
using System.Drawing;
using System.IO;
using Bytescout.Watermarking;

namespace Watermarking.Tests
{
	// Writes a test input GIF of 120x80 frames, one per colour, through the library's own encoder.
	internal static class GifFile
	{
		public static void Write(Stream stream, Color[] frameColors, int delayMs)
		{
			Type t = typeof(Watermarker).Assembly.GetType("Bytescout.Watermarking.GifAnimationEncoder");
			object encoder = Activator.CreateInstance(t, true);
			t.GetMethod("Start").Invoke(encoder, new object[] { stream });
			t.GetMethod("SetRepeat").Invoke(encoder, new object[] { 0 });
			t.GetMethod("SetDelay").Invoke(encoder, new object[] { delayMs });
			foreach (Color c in frameColors)
				using (Bitmap b = new Bitmap(120, 80))
				{
					using (Graphics g = Graphics.FromImage(b))
						g.Clear(c);
					t.GetMethod("AddFrame").Invoke(encoder, new object[] { b });
				}
			t.GetMethod("Finish").Invoke(encoder, null);
		}
	}
}
