using Bitmap = System.Drawing.Bitmap;
using RectangleF = System.Drawing.RectangleF;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Bytescout.PDF;
using Xunit;
using Font = Bytescout.PDF.Font;
using Image = Bytescout.PDF.Image;

// The tests share System.Drawing (libgdiplus under Mono): run them one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PDF.Tests
{
	/// <summary>
	/// The library's jobs through its public API. Its PDF key names are hidden strings, so the
	/// assertions check what does not depend on them: object counts, cross-reference offsets,
	/// geometry and the drawing operators written.
	/// </summary>
	public class JobTests
	{
		private static string Text(byte[] data)
		{
			return Encoding.ASCII.GetString(data);
		}

		private static string Content(Canvas canvas)
		{
			return Text(canvas.ContentStream.ToArray()).Replace('\r', ' ');
		}

		[Fact]
		public void SaveDocumentToStreamAndFile()
		{
			Document document = new Document();
			MemoryStream stream = new MemoryStream();
			document.Save(stream);
			string pdf = Text(stream.ToArray());
			Assert.StartsWith("%PDF-", pdf);
			Assert.Contains("xref\n0 3", pdf);
			Assert.Contains("%%EOF", pdf);

			string path = Path.Combine(Path.GetTempPath(), "pdf007-" + System.Guid.NewGuid() + ".pdf");
			try
			{
				document.Save(path);
				Assert.Equal(stream.Length, new FileInfo(path).Length);
			}
			finally
			{
				File.Delete(path);
			}
		}

		[Fact]
		public void DrawShapesAndTextOnCanvas()
		{
			GraphicsTemplate canvas = new GraphicsTemplate(100, 50);
			canvas.DrawLine(new SolidPen(new ColorRGB(255, 0, 0), 2), 10, 10, 90, 40);
			canvas.DrawRectangle(new SolidBrush(new ColorGray(128)), 5, 5, 20, 20);
			canvas.DrawString("Hello", new Font(StandardFonts.Helvetica, 12), new SolidBrush(), 10, 10);

			string content = Content(canvas);
			// y grows downwards on the canvas: the template's origin is moved to its top.
			Assert.Contains("1 0 0 1 0 50 cm", content);
			Assert.Contains("2 w", content);
			Assert.Contains("10 -10 m", content);
			Assert.Contains("90 -40 l", content);
			Assert.Contains("5 -25 20 20 re", content);
			Assert.Matches(@"BT.* 12 Tf.*\(Hello\) Tj.*ET", content);
			Assert.Single(canvas.Resources.Dictionary.GetKeys(), key => canvas.Resources.Dictionary[key] is PdfDictionary2 category && category.Count == 1 && content.Contains("/" + category.GetKeys()[0] + " 12 Tf"));
		}

		[Fact]
		public void DrawImageOnCanvas()
		{
			GraphicsTemplate canvas = new GraphicsTemplate(200, 100);
			Image image = new Image(new Bitmap(4, 2));
			Assert.Equal(4, image.Width);
			Assert.Equal(2, image.Height);
			canvas.DrawImage(image, 10, 20, 40, 20);
			Assert.Contains("40 0 0 20 10 -40 cm", Content(canvas));
		}

		[Fact]
		public void CreatePageCanvas()
		{
			Page page = new Page(PaperFormat.A4);
			page.Canvas.DrawRectangle(new SolidPen(), 1, 2, 3, 4);
			Assert.Contains("1 -6 3 4 re", Content(page.Canvas));
		}

		[Fact]
		public void CreatePageInTwips()
		{
			// A twip is a twentieth of a point: 1440 twips are one inch, 72 points.
			PdfDictionary2 page = new Page(1440, 720, UnitOfMeasure.Twip).GetPageDictionary();
			// The box's key is a hidden string: the box is the page's only array.
			PdfArray box = System.Array.ConvertAll(page.GetKeys(), key => page[key]).OfType<PdfArray>().Single();
			Assert.Equal("0 0 72 36", string.Join(" ", Enumerable.Range(0, 4).Select(i => box[i])));
		}

		[Fact]
		public void DrawIntoClonedTilingPen()
		{
			UncoloredTilingPen pen = new UncoloredTilingPen(10, 10);
			pen.Canvas.DrawLine(new SolidPen(), 1, 1, 9, 9);
			UncoloredTilingPen copy = (UncoloredTilingPen)pen.Clone();
			copy.Canvas.DrawRectangle(new SolidPen(), 2, 2, 3, 3);
			Assert.Contains("9 -9 l", Content(copy.Canvas));
			Assert.Contains("2 -5 3 3 re", Content(copy.Canvas));
			Assert.DoesNotContain(" re", Content(pen.Canvas));
		}

		[Fact]
		public void CreateFormField()
		{
			EditBox field = new EditBox(10, 20, 100, 20, "name");
			field.Text = "abc";
			Assert.Equal("abc", field.Text);
			Assert.Equal("name", field.FullName);
			Assert.Contains("(abc) Tj", Text((field.BaseDictionary["AP"] as PdfDictionary2)["N"] is PdfStream appearance ? appearance.GetStream().ToArray() : new byte[0]));
		}
			[Fact]
		public void AddAnnotationAndFieldToPage()
		{
			Page page = new Page(PaperFormat.A4);
			CircleAnnotation circle = new CircleAnnotation(10, 20, 30, 40);
			page.Annotations.Add(circle);
			page.Annotations.Add(new EditBox(50, 60, 100, 20, "name"));
			LinkAnnotation link = new LinkAnnotation(new Destination(page, 0), 70, 80, 90, 10);
			page.Annotations.Add(link);
			Assert.Equal(3, page.Annotations.Count);
			Assert.Equal(new RectangleF(10, 20, 30, 40), new RectangleF(circle.Left, circle.Top, circle.Width, circle.Height));
			Assert.Equal(new RectangleF(70, 80, 90, 10), new RectangleF(link.Left, link.Top, link.Width, link.Height));
		}

		[Fact]
		public void AddBookmarkWithAction()
		{
			Document document = new Document();
			Page page = new Page(PaperFormat.A4);
			document.Outlines.Add(new Outline("Chapter", new Destination(page, 100)));
			document.Outlines.Add(new Outline("Site", new URIAction(new System.Uri("http://example.com/"))));
			Assert.Equal(2, document.Outlines.Count);
			Assert.Equal(100, document.Outlines[0].Destination.OffsetY);
		}

		[Fact]
		public void SaveEncryptedDocument()
		{
			Document document = new Document();
			document.Security.EncryptionAlgorithm = EncryptionAlgorithm.AES_128bit;
			document.Security.UserPassword = "user";
			MemoryStream stream = new MemoryStream();
			document.Save(stream);
			// The encryption dictionary is one more object in the cross-reference table.
			Assert.Contains("xref\n0 4", Text(stream.ToArray()));
		}

		[Fact]
		public void SummarizeDocumentAsJson()
		{
			Document document = new Document();
			document.DocumentInfo.Title = "Report";
			Newtonsoft.Json.Linq.JObject summary = Newtonsoft.Json.Linq.JObject.Parse(DocumentSummaryUtils.GenerateJsonStringOfDocumentSummary(document));
			Assert.Equal("Report", (string)summary["Title"]);
			Assert.Equal(0, (int)summary["PageCount"]);
			Assert.Equal(0, (int)summary["AttachmentCount"]);
			Assert.False((bool)summary["Encrypted"]);
		}
	}
}
