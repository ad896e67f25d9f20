using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Bytescout.PDFRenderer;
using Xunit;

namespace PDFRenderer.Tests
{
	public class RasterRendererTests
	{
		// TestPdf.TextAndSquare on a 400 x 200 pt page, in pixels at 72 dpi
		static readonly Rectangle Text = new Rectangle(20, 34, 110, 26);
		static readonly Rectangle Square = new Rectangle(310, 110, 60, 60);
		static readonly Rectangle Watermark = new Rectangle(150, 50, 100, 100);

		[Fact]
		public void SavesPageOfGhostscriptPdfAsPngShowingTextShapesAndTrialMark()
		{
			string png = Path.Combine(Path.GetTempPath(), "pdfrenderer-page1.png");
			using (var renderer = new RasterRenderer())
			{
				renderer.LoadDocumentFromFile(Path.Combine("Data", "ghostscript.pdf"));
				Assert.Equal(2, renderer.GetPageCount());
				Assert.Equal(new RectangleF(0, 0, 400, 200), renderer.GetPageRectangle(0));
				renderer.Save(png, RasterImageFormat.PNG, 0, 72f);
			}
			using (var image = new Bitmap(png))
			{
				Assert.Equal(ImageFormat.Png, image.RawFormat);
				Assert.Equal(new Size(400, 200), image.Size);
				Assert.True(PageImage.Count(image, Text, PageImage.IsDark) > 200);
				Assert.True(PageImage.IsRed(image.GetPixel(340, 140)));
				Assert.True(PageImage.IsBlue(image.GetPixel(70, 160)));
				Assert.True(PageImage.IsWhite(image.GetPixel(10, 10)));
				Assert.True(PageImage.IsWhite(image.GetPixel(200, 185)));
				// unregistered: the red trial mark crosses the middle of the page
				Assert.True(PageImage.Count(image, Watermark, c => c.R > c.G + 40) > 20);
			}
		}

		[Fact]
		public void SavesPageRangeAsMultipageTiffThroughLibTiff()
		{
			string tiff = Path.Combine(Path.GetTempPath(), "pdfrenderer-pages.tif");
			using (var renderer = new RasterRenderer())
			{
				renderer.LoadDocumentFromStream(TestPdf.Stream(TestPdf.TextAndSquare, "BT /F1 12 Tf 20 20 Td (two) Tj ET", "BT /F1 12 Tf 20 20 Td (three) Tj ET"));
				renderer.SaveMultipageTiff(tiff, 1, -1, 72f, new RenderingOptions { TIFFCompression = TIFFCompression.JPEG });
			}
			using (var image = Image.FromFile(tiff))
			{
				Assert.Equal(2, image.GetFrameCount(FrameDimension.Page));
				Assert.Equal(new Size(400, 200), image.Size);
			}
		}

		[Fact]
		public void SizeGivenInPixelsKeepsThePageAspect()
		{
			using (var renderer = Load(TestPdf.TextAndSquare))
			{
				using (var image = renderer.GetImage(0, 200, 0))
				{
					Assert.Equal(new Size(200, 100), image.Size);
					Assert.Equal(36f, image.HorizontalResolution, 1);
				}
				// a height that comes out whole is kept, not rounded up
				using (var image = renderer.GetImage(0, 202, 0))
					Assert.Equal(new Size(202, 101), image.Size);
			}
		}

		[Fact]
		public void ExtractionAreaCropsTheImage()
		{
			using (var renderer = Load(TestPdf.TextAndSquare))
			{
				renderer.SetExtractionArea(0, 0, 200, 100);
				using (var image = (Bitmap) renderer.GetImage(0, 72f))
				{
					Assert.Equal(new Size(200, 100), image.Size);
					Assert.True(PageImage.Count(image, Text, PageImage.IsDark) > 200);
				}
				renderer.ResetExtractionArea();
				using (var image = renderer.GetImage(0, 72f))
					Assert.Equal(new Size(400, 200), image.Size);
			}
		}

		[Fact]
		public void CropBoxSetsPageRectangleAndImage()
		{
			using (var renderer = new RasterRenderer())
			{
				renderer.LoadDocumentFromStream(new MemoryStream(TestPdf.Build("/CropBox[0 100 200 200]", TestPdf.TextAndSquare)));
				Assert.Equal(new RectangleF(0, 0, 200, 100), renderer.GetPageRectangle(0));
				Assert.Equal(new RectangleF(0, 0, 400, 200), renderer.GetPageRectangle(0, true));
				using (var image = (Bitmap) renderer.GetImage(0, 72f))
				{
					Assert.Equal(new Size(200, 100), image.Size);
					Assert.True(PageImage.Count(image, Text, PageImage.IsDark) > 200);
				}
			}
		}

		[Fact]
		public void RenderingOptionsLeaveOutLayersTurnAndInvertThePage()
		{
			using (var renderer = Load(TestPdf.TextAndSquare))
			{
				using (var image = (Bitmap) renderer.GetImage(0, 72f, new RenderingOptions { RenderTextObjects = false }))
				{
					Assert.Equal(0, PageImage.Count(image, Text, PageImage.IsDark));
					Assert.True(PageImage.IsRed(image.GetPixel(340, 140)));
				}
				using (var image = (Bitmap) renderer.GetImage(0, 72f, new RenderingOptions { NightMode = true }))
				{
					Assert.True(PageImage.IsDark(image.GetPixel(10, 10)));
					Assert.True(PageImage.Count(image, Text, PageImage.IsWhite) > 200);
				}
				using (var image = renderer.GetImage(0, 72f, new RenderingOptions { RotateFlipType = RotateFlipType.Rotate90FlipNone }))
					Assert.Equal(new Size(200, 400), image.Size);
			}
		}

		[Fact]
		public void OneBitOutputHoldsOnlyBlackAndWhite()
		{
			using (var renderer = Load(TestPdf.TextAndSquare))
			using (var image = (Bitmap) renderer.GetImage(0, 72f, new RenderingOptions { ImageBitsPerPixel = ImageBitsPerPixel.BPP1 }))
			{
				Assert.Equal(0, PageImage.Count(image, new Rectangle(0, 0, image.Width, image.Height), c => !PageImage.IsDark(c) && !PageImage.IsWhite(c)));
				Assert.True(PageImage.Count(image, Text, PageImage.IsDark) > 200);
			}
		}

		[Fact]
		public void PasswordRequiredHandlerSuppliesThePassword()
		{
			string file = Path.Combine("Data", "encrypted.pdf");
			using (var renderer = new RasterRenderer())
			{
				Assert.Throws<PDFRendererInvalidPasswordException>(() => renderer.LoadDocumentFromFile(file));

				renderer.PasswordRequired += (sender, e) => ((RasterRenderer) sender).Password = "secret";
				renderer.LoadDocumentFromFile(file);
				using (var image = (Bitmap) renderer.GetImage(0, 72f))
					Assert.True(PageImage.Count(image, Text, PageImage.IsDark) > 200);
			}
		}

		[Fact]
		public void CancelInProgressHandlerStopsRendering()
		{
			using (var renderer = Load(TestPdf.TextAndSquare))
			{
				renderer.ProgressChanged += (object sender, OngoingOperation operation, double progress, ref bool cancel) => cancel = operation == OngoingOperation.DocumentProcessing;
				Assert.Throws<PDFRendererCancellationException>(() => renderer.GetImage(0, 72f));
			}
		}

		[Fact]
		public void DamagedFileMissingDocumentAndWrongPageAreReported()
		{
			using (var renderer = new RasterRenderer())
			{
				Assert.Throws<PDFRendererException>(() => renderer.GetPageCount());
				Assert.Throws<PDFRendererDamagedDocumentException>(() => renderer.LoadDocumentFromStream(new MemoryStream(System.Text.Encoding.ASCII.GetBytes("%PDF-1.4\n1 0 obj\n<<>>\n%%EOF\n"))));
				renderer.LoadDocumentFromStream(TestPdf.Stream(TestPdf.TextAndSquare));
				Assert.Throws<IndexOutOfRangeException>(() => renderer.GetImage(1, 72f));
			}
		}

		[Fact]
		public void PathWithShortCurveLineStillDrawsThePage()
		{
			// "60 y" lacks the control point: the line is skipped, the page is drawn
			using (var renderer = Load("0 0 0 RG 4 w 20 20 m 60 y S " + TestPdf.TextAndSquare))
			using (var image = (Bitmap) renderer.GetImage(0, 72f))
			{
				Assert.True(PageImage.Count(image, Text, PageImage.IsDark) > 200);
				Assert.True(PageImage.IsRed(image.GetPixel(340, 140)));
			}
		}

		internal static RasterRenderer Load(params string[] pages)
		{
			var renderer = new RasterRenderer();
			renderer.LoadDocumentFromStream(TestPdf.Stream(pages));
			return renderer;
		}
	}
}
