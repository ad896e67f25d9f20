using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using Bytescout.Watermarking;
using Bytescout.Watermarking.Presets;
using Xunit;

namespace Watermarking.Tests
{
	public class PresetTests
	{
		// Every preset of the wizard's list, set up as a user would (text, image, colour), must
		// change the image beyond the trial mark that every unlicensed output carries.
		[Theory]
		[InlineData("LogoImage")]
		[InlineData("SimpleText")]
		[InlineData("SimpleVerticalText")]
		[InlineData("TextAnnotation")]
		[InlineData("TextFitsPage")]
		[InlineData("TextFitsPageDiagonal")]
		[InlineData("TextFitsPageVertical")]
		[InlineData("LogoWithText")]
		[InlineData("TiledText")]
		[InlineData("TiledTextVertical")]
		[InlineData("TiledTextDiagonal")]
		[InlineData("DateAndTime")]
		[InlineData("FileName")]
		[InlineData("Stamp")]
		[InlineData("StampFitsPage")]
		[InlineData("StampFitsPageDiagonal")]
		[InlineData("StampFitsPageVertical")]
		[InlineData("DemotivationPoster")]
		[InlineData("LOLCatPicture")]
		public void PresetDrawsOnTheImage(string preset)
		{
			using (TempDir dir = new TempDir())
			{
				string input = dir.Image("in.png");
				string logo = dir.File("logo.png");
				using (Bitmap b = new Bitmap(80, 40))
				{
					using (Graphics g = Graphics.FromImage(b))
						g.Clear(Color.Green);
					b.Save(logo);
				}

				WatermarkBase watermark = (WatermarkBase)Activator.CreateInstance(typeof(WatermarkBase).Assembly.GetType("Bytescout.Watermarking.Presets." + preset));
				Set(watermark, "Text", "Sample");
				Set(watermark, "Text1", "Top");
				Set(watermark, "Text2", "Bottom");
				Set(watermark, "TextColor", Color.Blue);
				Set(watermark, "ImageFile", watermark is StampWatermarkBase ? "[APPROVED]" : logo);
				string code;
				Assert.True(watermark.IsValid(out code), code);

				string plain = Run(dir, input, "plain", null);
				string marked = Run(dir, input, "marked", watermark);
				using (Bitmap a = new Bitmap(plain))
				using (Bitmap b = new Bitmap(marked))
				{
					int changed = 0;
					for (int y = 0; y < Math.Min(a.Height, b.Height); y++)
						for (int x = 0; x < Math.Min(a.Width, b.Width); x++)
							if (a.GetPixel(x, y) != b.GetPixel(x, y))
								changed++;
					Assert.True(changed > 40 || a.Size != b.Size, preset + ": " + changed + " pixels changed");
				}
			}
		}

		// Text too long for one line is sized for the page width wrapped, so it must be drawn
		// wrapped too: nothing of it may reach the image's left and right edges.
		[Fact]
		public void TextFitsPageWrapsLongTextInsideThePage()
		{
			using (TempDir dir = new TempDir())
			{
				TextFitsPage text = new TextFitsPage();
				text.Text = string.Concat(System.Linq.Enumerable.Repeat("The quick brown fox jumps over the lazy dog ", 6));
				text.Transparency = 0;
				using (Bitmap b = new Bitmap(Run(dir, dir.Image("in.png"), "out", text)))
					Assert.Equal(0, Pixels.Marked(b, new Rectangle(0, 0, 5, 300)) + Pixels.Marked(b, new Rectangle(395, 0, 5, 300)));
			}
		}

		private static void Set(object target, string property, object value)
		{
			PropertyInfo p = target.GetType().GetProperty(property, value.GetType());
			if (p != null && p.CanWrite)
				p.SetValue(target, value, null);
		}

		private static string Run(TempDir dir, string input, string folder, WatermarkBase watermark)
		{
			Watermarker w = new Watermarker();
			w.OutputOptions.Destination = Destinations.SpecifiedDirectory;
			w.OutputOptions.OutputDirectory = Directory.CreateDirectory(dir.File(folder)).FullName;
			w.AddInputFile(input);
			if (watermark != null)
				w.AddWatermark(watermark);
			Exception error = null;
			w.UserActionRequired += delegate (string fileName, Exception e, ref bool abort) { error = e; };
			w.Execute();
			Assert.Null(error);
			return Path.Combine(dir.File(folder), "in.png");
		}
	}
}
