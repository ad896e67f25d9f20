using System;
using System.Drawing;
using System.IO;
using System.Diagnostics;
using Xunit;
using ZXing;

namespace BarCode.Tests
{
	/// <summary>
	/// Each sample program run from an empty folder writes result.png before asking the desktop to open it.
	/// </summary>
	public class SampleTests
	{
		private static Bitmap RunSample(string name)
		{
			string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name + ".exe");
			string folder = Path.Combine(Path.GetTempPath(), "barcode-" + name + "-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);

			ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + exe + "\"");
			start.WorkingDirectory = folder;
			start.UseShellExecute = false;
			start.RedirectStandardOutput = true;
			start.RedirectStandardError = true;
			using (Process process = Process.Start(start))
			{
				string errors = process.StandardError.ReadToEnd() + process.StandardOutput.ReadToEnd();
				process.WaitForExit(60000);
				// the last line, Process.Start("result.png"), finds no opener for a data file on Mono
				Assert.True(process.ExitCode == 0 || errors.Contains("Access denied"), errors);
			}

			using (Image image = Image.FromFile(Path.Combine(folder, "result.png")))
				return new Bitmap(image);
		}

		[Fact]
		public void Sample025WritesInterleaved2of5()
		{
			using (Bitmap image = RunSample("Sample025"))
			{
				Result result = Decoder.Decode(image);
				Assert.Equal(BarcodeFormat.ITF, result.BarcodeFormat);
				Assert.Equal("123456", result.Text);
			}
		}

		[Fact]
		public void Sample028WritesCode39WithChecksum()
		{
			using (Bitmap image = RunSample("Sample028"))
			{
				Result result = Decoder.Decode(image);
				Assert.Equal(BarcodeFormat.CODE_39, result.BarcodeFormat);
				Assert.Equal("123456L", result.Text);
			}
		}

		[Fact]
		public void Sample031WritesQRCodeWithCaptionAbove()
		{
			using (Bitmap image = RunSample("Sample031"))
			{
				Result result = Decoder.Decode(image);
				Assert.Equal(BarcodeFormat.QR_CODE, result.BarcodeFormat);
				Assert.Equal("123456", result.Text);
				// the caption band is above the symbol: the top rows hold text, the symbol starts lower
				float symbolTop = result.ResultPoints[0].Y < result.ResultPoints[1].Y ? result.ResultPoints[0].Y : result.ResultPoints[1].Y;
				Assert.True(symbolTop - 20 > 15, "no caption band above the symbol");
			}
		}

		[Fact]
		public void Sample021RotatesTheBarcode()
		{
			using (Bitmap image = RunSample("Sample021"))
				Assert.True(image.Height > image.Width);
		}

		[Fact]
		public void Sample018DrawsNoCaption()
		{
			using (Bitmap plain = RunSample("Sample018"))
			using (Bitmap captioned = RunSample("Sample022"))
			{
				Assert.Equal(50, plain.Height);
				Assert.True(captioned.Height > plain.Height);
			}
		}

		[Fact]
		public void Sample024IsSample022()
		{
			using (Bitmap first = RunSample("Sample022"))
			using (Bitmap second = RunSample("Sample024"))
				Assert.Equal(first.Size, second.Size);
		}

		[Fact]
		public void Sample032WritesAustralianPostWithCaptionAbove()
		{
			using (Bitmap image = RunSample("Sample032"))
			{
				// 37 bars, 2 modules apart, 3 pixels a module, 10-module quiet zone each side
				Assert.Equal(30 + (37 * 2 - 1) * 3 + 30, image.Width);
				Assert.True(image.Height > 50);
			}
		}
	}
}
