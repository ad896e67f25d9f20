using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Web;
using System.Web.Hosting;
using System.Windows.Forms;
using Bytescout.BarCode;
using Xunit;
using ZXing;

namespace BarCode.Tests
{
	/// <summary>
	/// The library's jobs from their own entry points.
	/// </summary>
	public class JobTests
	{
		/// <summary>
		/// A worker request that keeps the response body.
		/// </summary>
		private class CapturingWorkerRequest : SimpleWorkerRequest
		{
			public readonly MemoryStream Body = new MemoryStream();

			public CapturingWorkerRequest(string query) : base("/", Path.GetTempPath(), "barcode.axd", query, new StringWriter())
			{
			}

			public override void SendResponseFromMemory(byte[] data, int length)
			{
				Body.Write(data, 0, length);
			}
		}

		[Fact]
		public void HandlerWritesTheBarcodeOfTheQuery()
		{
			CapturingWorkerRequest request = new CapturingWorkerRequest("Symbology=QRCode&Value=Hello&ImageFormat=Png");
			HttpContext context = new HttpContext(request);
			try
			{
				new BarcodeHandler().ProcessRequest(context);
			}
			catch (System.Threading.ThreadAbortException)
			{
				System.Threading.Thread.ResetAbort();
			}
			context.Response.Flush();
			Assert.Equal("image/png", context.Response.ContentType);

			using (Image image = Image.FromStream(new MemoryStream(request.Body.ToArray())))
			{
				Result result = Decoder.Decode(image);
				Assert.Equal(BarcodeFormat.QR_CODE, result.BarcodeFormat);
				Assert.Equal("Hello", result.Text);
			}
		}

		[Fact]
		public void HandlerRefusesAnImageSizeBeyondItsLimit()
		{
			CapturingWorkerRequest request = new CapturingWorkerRequest("Symbology=QRCode&Value=Hello&ImageFormat=Png&ImageWidth=5000&ImageHeight=5000");
			HttpException refused = Assert.Throws<HttpException>(() => new BarcodeHandler().ProcessRequest(new HttpContext(request)));
			Assert.Equal(400, refused.GetHttpCode());
			Assert.Equal(0, request.Body.Length);
		}

		[Fact]
		public void ControlShowsTheBarcodeInAForm()
		{
			using (Form form = new Form())
			using (BarcodeControl control = new BarcodeControl())
			{
				form.ClientSize = new Size(300, 300);
				control.Dock = DockStyle.Fill;
				control.Symbology = SymbologyType.QRCode;
				control.Value = "Hosted";
				form.Controls.Add(control);
				form.Show();
				Application.DoEvents();

				using (Bitmap bitmap = new Bitmap(control.Width, control.Height))
				{
					control.DrawToBitmap(bitmap, new Rectangle(0, 0, bitmap.Width, bitmap.Height));
					Result result = Decoder.Decode(bitmap);
					Assert.Equal("Hosted", result.Text);
				}
				form.Close();
			}
		}

		[Fact]
		public void BarcodeGoesOnANewAndAnExistingPdfPage()
		{
			string first = Path.GetTempFileName();
			string second = Path.GetTempFileName();
			using (Barcode barcode = new Barcode(SymbologyType.QRCode))
			{
				barcode.Value = "PDF";
				barcode.DrawToNewPDF(first, 200, 300, 10, 10);
				Assert.Equal(1, barcode.GetPdfPageCount(first));
				Assert.Equal(new Size(200, 300), barcode.GetPDFDimensions(first));

				barcode.DrawToPDF(first, 0, 50, 50, second);
				Assert.Equal(1, barcode.GetPdfPageCount(second));
				Assert.True(new FileInfo(second).Length > new FileInfo(first).Length);
			}
		}

		[Theory]
		[InlineData("jpg")]
		[InlineData("gif")]
		[InlineData("tiff")]
		[InlineData("bmp")]
		public void SavedImageFormatFollowsTheExtension(string extension)
		{
			string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + "." + extension);
			using (Barcode barcode = new Barcode(SymbologyType.Code39))
			{
				barcode.Value = "FORMAT";
				barcode.SaveImage(file);
			}

			using (Image image = Image.FromFile(file))
			{
				string expected = extension == "jpg" ? "Jpeg" : extension == "tiff" ? "Tiff" : extension == "gif" ? "Gif" : "Bmp";
				Assert.Equal(expected, new ImageFormatConverter().ConvertToString(image.RawFormat));
				Assert.Equal("FORMAT", Decoder.Decode(image).Text);
			}
		}

		[Fact]
		public void MonochromeImagesHaveOneBitPixels()
		{
			using (Barcode barcode = new Barcode(SymbologyType.DataMatrix))
			{
				barcode.Value = "MONO";
				barcode.ProduceMonochromeImages = true;
				using (Image image = barcode.GetImage())
				{
					Assert.Equal(PixelFormat.Format1bppIndexed, image.PixelFormat);
					Assert.Equal("MONO", Decoder.Decode(image).Text);
				}
			}
		}

		[Fact]
		public void FitIntoScalesTheModulesButKeepsTheReadableMinimum()
		{
			using (Barcode barcode = new Barcode(SymbologyType.Code39))
			{
				barcode.Value = "FIT";
				Size minimal = barcode.GetMinimalSize();

				barcode.FitInto(minimal.Width * 2, minimal.Height * 2);
				using (Image image = barcode.GetImage())
				{
					Assert.Equal(new Size(minimal.Width * 2, minimal.Height * 2), image.Size);
					Assert.Equal("FIT", Decoder.Decode(image).Text);
				}

				barcode.FitInto(minimal.Width / 2, minimal.Height / 2);
				using (Image image = barcode.GetImage())
					Assert.Equal(minimal, image.Size);

				barcode.PreserveMinReadableSize = false;
				using (Image image = barcode.GetImage())
					Assert.True(image.Width < minimal.Width);

				// modules are whole pixels: an area 2 modules wider than twice the size is not filled, and is cut
				barcode.FitInto(minimal.Width * 2 + 2, minimal.Height * 2);
				barcode.CutUnusedSpace = true;
				using (Image image = barcode.GetImage())
					Assert.Equal(minimal.Width * 2, image.Width);
			}
		}

		[Fact]
		public void ProfileKeyNamingAMethodCallsIt()
		{
			using (Barcode barcode = new Barcode(SymbologyType.Code39))
			{
				barcode.Value = "FIT";
				Size minimal = barcode.GetMinimalSize();
				barcode.FitInto(minimal.Width * 2, minimal.Height * 2);

				// the method marker is hidden (the stand-in gives ""): the key is the method's whole name
				barcode.LoadAndApplyProfiles("{\"RevertToNormalSize\":\"\"}");
				using (Image image = barcode.GetImage())
					Assert.Equal(minimal, image.Size);
			}
		}

		[Fact]
		public void DrawToImagePutsTheBarcodeOnAPage()
		{
			string input = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".png");
			string output = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".png");
			using (Bitmap page = new Bitmap(400, 300))
			{
				using (Graphics g = Graphics.FromImage(page))
					g.Clear(Color.White);
				page.Save(input, ImageFormat.Png);
			}

			using (Barcode barcode = new Barcode(SymbologyType.Code39))
			{
				barcode.Value = "PAGE";
				barcode.DrawToImage(input, 0, 20, 20, output);
			}

			using (Image image = Image.FromFile(output))
			{
				Assert.Equal(new Size(400, 300), image.Size);
				Assert.Equal("PAGE", Decoder.Decode(image).Text);
			}
		}
	}
}
