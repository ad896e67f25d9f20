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

		[Theory]
		[InlineData(ResizeType.Pixels, 133, 100)]
		[InlineData(ResizeType.Percentage, 200, 150)]
		[InlineData(ResizeType.Actual, 128, 96)] // 2 x 1 inches at 96 dpi
		public void ResizeGivesTheSizeAskedInTheFormatAsked(ResizeType type, int width, int height)
		{
			using (TempDir dir = new TempDir())
			{
				Watermarker w = NewWatermarker(dir);
				w.AddInputFile(dir.Image("in.png"));
				w.OutputOptions.ImageFormat = OutputFormats.JPEG;
				w.OutputOptions.FixOutputFileExtensionIfNeeded = true;
				w.OutputOptions.Resize = true;
				w.OutputOptions.ResizeType = type;
				w.OutputOptions.ResizeWidthInPixels = 200;
				w.OutputOptions.ResizeHeightInPixels = 100;
				w.OutputOptions.ResizeFitWithin = FitWithin.WidthAndHeight;
				w.OutputOptions.ResizePercentage = 50;
				w.OutputOptions.ResizeActualUnits = ActualSizeUnits.Inches;
				w.OutputOptions.ResizeWidthInUnits = 2;
				w.OutputOptions.ResizeHeightInUnits = 1;
				w.Execute();
				using (Image b = Image.FromFile(dir.File("out/in.jpg")))
				{
					Assert.Equal(ImageFormat.Jpeg.Guid, b.RawFormat.Guid);
					Assert.Equal(new Size(width, height), b.Size);
				}
			}
		}

		[Fact]
		public void ActualSizeInCentimetresFitsWithinTheHeightToo()
		{
			using (TempDir dir = new TempDir())
			{
				Watermarker w = NewWatermarker(dir);
				w.AddInputFile(dir.Image("in.png", 300, 400));
				w.OutputOptions.Resize = true;
				w.OutputOptions.ResizeType = ResizeType.Actual;
				w.OutputOptions.ResizeFitWithin = FitWithin.WidthAndHeight;
				w.OutputOptions.ResizeActualUnits = ActualSizeUnits.cm;
				w.OutputOptions.ResizeWidthInUnits = 5;
				w.OutputOptions.ResizeHeightInUnits = 5;
				w.Execute();
				using (Image b = Image.FromFile(dir.File("out/in.png")))
					Assert.Equal(new Size(141, 189), b.Size); // 5 cm at 96 dpi is 189 px
			}
		}

		[Fact]
		public void SingleFrameGifOutputIsWritten()
		{
			using (TempDir dir = new TempDir())
			{
				Watermarker w = NewWatermarker(dir);
				w.AddInputFile(dir.Image("in.png"));
				w.OutputOptions.ImageFormat = OutputFormats.GIF;
				w.OutputOptions.FixOutputFileExtensionIfNeeded = true;
				w.Execute();
				using (Image b = Image.FromFile(dir.File("out/in.gif")))
					Assert.Equal(ImageFormat.Gif.Guid, b.RawFormat.Guid);
			}
		}

		[Fact]
		public void StampPresetDrawsItsBuiltInImage()
		{
			using (TempDir dir = new TempDir())
			{
				Watermarker w = NewWatermarker(dir);
				w.AddInputFile(dir.Image("in.png"));
				Stamp stamp = new Stamp();
				stamp.ImageFile = "[APPROVED]";
				stamp.Placement = WatermarkPlacement.TopLeft;
				w.AddWatermark(stamp);
				w.Execute();
				using (Bitmap b = new Bitmap(dir.File("out/in.png")))
					Assert.True(Pixels.Reddish(b, new Rectangle(0, 0, 120, 60)) > 100);
			}
		}

		[Fact]
		public void GrayscaleEffectRemovesColour()
		{
			using (TempDir dir = new TempDir())
			{
				string input = dir.File("red.png");
				using (Bitmap b = new Bitmap(100, 80))
				{
					using (Graphics g = Graphics.FromImage(b))
						g.Clear(Color.Red);
					b.Save(input, ImageFormat.Png);
				}
				Watermarker w = NewWatermarker(dir);
				w.AddInputFile(input);
				w.OutputOptions.UseEffects = true;
				w.OutputOptions.Effects = Effects.Grayscale;
				w.Execute();
				using (Bitmap b = new Bitmap(dir.File("out/red.png")))
				{
					Color c = b.GetPixel(5, 5);
					Assert.True(Math.Abs(c.R - c.G) < 10 && Math.Abs(c.G - c.B) < 10, c.ToString());
				}
			}
		}

		[Theory]
		[InlineData(FileExistsAction.Overwrite)]
		[InlineData(FileExistsAction.Skip)]
		[InlineData(FileExistsAction.Rename)]
		[InlineData(FileExistsAction.Backup)]
		public void ExistingOutputFollowsFileExistsPolicy(FileExistsAction action)
		{
			using (TempDir dir = new TempDir())
			{
				Watermarker w = NewWatermarker(dir);
				w.AddInputFile(dir.Image("in.png"));
				string output = dir.File("out/in.png");
				File.WriteAllText(output, "old");
				string asked = null;
				w.FileExists += delegate (string fileName, ref FileExistsAction a) { asked = fileName; a = action; };
				w.Execute();

				Assert.Equal(output, asked);
				string[] backups = Directory.GetDirectories(dir.File("out"), "~Backup_*");
				switch (action)
				{
					case FileExistsAction.Overwrite:
						Assert.NotEqual("old", File.ReadAllText(output));
						break;
					case FileExistsAction.Skip:
						Assert.Equal("old", File.ReadAllText(output));
						break;
					case FileExistsAction.Rename:
						Assert.Equal("old", File.ReadAllText(output));
						Assert.True(File.Exists(dir.File("out/in(1).png")));
						break;
					case FileExistsAction.Backup:
						Assert.NotEqual("old", File.ReadAllText(output));
						Assert.Single(backups);
						Assert.Equal("old", File.ReadAllText(Path.Combine(backups[0], "in.png")));
						break;
				}
			}
		}

		[Fact]
		public void BrokenInputIsReportedAndTheBatchGoesOn()
		{
			using (TempDir dir = new TempDir())
			{
				string broken = dir.File("broken.png");
				File.WriteAllText(broken, "not an image");
				Watermarker w = NewWatermarker(dir);
				w.AddInputFile(new InputImageFile(broken, null));
				w.AddInputFile(dir.Image("good.png"));
				string failed = null;
				w.UserActionRequired += delegate (string fileName, Exception e, ref bool abort) { failed = fileName; };
				w.Execute();
				Assert.Equal(broken, failed);
				Assert.True(File.Exists(dir.File("out/good.png")));
			}
		}

		[Fact]
		public void MacrosExpandFileNameAndCounter()
		{
			using (TempDir dir = new TempDir())
			{
				InputImageFile file = new InputImageFile(dir.Image("photo.png", 64, 32), null);
				string text = Macros.PreprocessText("{{filename}} {{counter[007]}}", file);
				Assert.Equal("photo.png 007", text);
			}
		}

		[Fact]
		public void TextPresetWithoutTextIsInvalid()
		{
			string code;
			Assert.False(new SimpleText("").IsValid(out code));
			Assert.False(string.IsNullOrEmpty(code));
			Assert.True(new SimpleText("x").IsValid(out code));
		}

		[Fact]
		public void CameraJpegWithExifIsWatermarked()
		{
			using (TempDir dir = new TempDir())
			{
				string input = dir.ExifJpeg("camera.jpg");
				using (Image image = Image.FromFile(input))
					Assert.NotEmpty(image.PropertyItems);
				Watermarker w = NewWatermarker(dir);
				w.AddInputFile(input);
				Exception error = null;
				w.UserActionRequired += delegate (string fileName, Exception e, ref bool abort) { error = e; };
				w.Execute();
				Assert.Null(error);
				using (Bitmap b = new Bitmap(dir.File("out/camera.jpg")))
					Assert.True(Pixels.Reddish(b, new Rectangle(50, 20, 100, 60)) > 20);
			}
		}
	}
}
