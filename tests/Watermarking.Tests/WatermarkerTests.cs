using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Bytescout.Watermarking;
using Bytescout.Watermarking.Presets;
using Xunit;

namespace Watermarking.Tests
{
	public class WatermarkerTests
	{
		private static Watermarker NewWatermarker(TempDir dir)
		{
			Watermarker w = new Watermarker();
			w.OutputOptions.Destination = Destinations.SpecifiedDirectory;
			w.OutputOptions.OutputDirectory = Directory.CreateDirectory(dir.File("out")).FullName;
			return w;
		}

		[Fact]
		public void BatchWritesWatermarkedFileIntoOutputFolderWithTrialMark()
		{
			using (TempDir dir = new TempDir())
			{
				string input = dir.Image("in.png");
				Watermarker w = NewWatermarker(dir);
				w.AddInputFile(input);
				SimpleText text = new SimpleText("{{filename}}");
				text.Placement = WatermarkPlacement.TopLeft;
				text.TextColor = Color.Blue;
				w.AddWatermark(text);
				w.Execute();

				string output = dir.File("out/in.png");
				Assert.True(File.Exists(output));
				Assert.Equal(new[] { "in.png" }, new[] { Path.GetFileName(Directory.GetFiles(dir.File("out"))[0]) });
				using (Bitmap b = new Bitmap(output))
				{
					Assert.Equal(new Size(400, 300), b.Size);
					Assert.True(Pixels.Marked(b, new Rectangle(0, 0, 100, 30)) > 10, "text watermark at top left");
					Assert.True(Pixels.Reddish(b, new Rectangle(150, 100, 100, 100)) > 50, "TRIAL mark near the centre");
				}
			}
		}

		[Fact]
		public void MadeUpKeyKeepsTrialMark()
		{
			using (TempDir dir = new TempDir())
			{
				Watermarker w = NewWatermarker(dir);
				w.InitLibrary("Some User", "ABCDEFGH-1234567890ABCDEFGHIJKLMNOP");
				w.AddInputFile(dir.Image("plain.png"));
				w.Execute();
				using (Bitmap b = new Bitmap(dir.File("out/plain.png")))
					Assert.True(Pixels.Reddish(b, new Rectangle(150, 100, 100, 100)) > 50);
			}
		}

		[Fact]
		public void AnimatedGifKeepsEveryFrameAndDelay()
		{
			using (TempDir dir = new TempDir())
			{
				string input = dir.File("anim.gif");
				Color[] colors = { Color.Red, Color.Lime, Color.Blue };
				using (FileStream fs = new FileStream(input, FileMode.Create))
					GifFile.Write(fs, colors, 300);

				Watermarker w = NewWatermarker(dir);
				w.AddInputFile(input);
				w.AddWatermark(new SimpleText("frame"));
				w.Execute();

				using (Image output = Image.FromFile(dir.File("out/anim.gif")))
				{
					Assert.Equal(3, output.GetFrameCount(FrameDimension.Time));
					Assert.Equal(30, BitConverter.ToInt32(output.GetPropertyItem(0x5100).Value, 0));
					for (int i = 0; i < 3; i++)
					{
						output.SelectActiveFrame(FrameDimension.Time, i);
						Color corner = ((Bitmap)output).GetPixel(2, 2);
						Assert.True(Math.Abs(corner.R - colors[i].R) < 30 && Math.Abs(corner.G - colors[i].G) < 30 && Math.Abs(corner.B - colors[i].B) < 30, "frame " + i + ": " + corner);
					}
				}
			}
		}
	}
}
