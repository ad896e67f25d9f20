using System.Drawing.Imaging;
using Bytescout.PDFRenderer;
using Xunit;

namespace PDFRenderer.Tests
{
	public class VectorRendererTests
	{
		[Fact]
		public void DrawsPageIntoMetafile()
		{
			using (var renderer = new VectorRenderer())
			{
				renderer.LoadDocumentFromStream(TestPdf.Stream(TestPdf.TextAndSquare));
				double drawn = 0;
				renderer.ProgressChanged += (object sender, OngoingOperation operation, double progress, ref bool cancel) =>
				{
					if (operation == OngoingOperation.DocumentProcessing)
						drawn = progress;
				};
				using (Metafile metafile = renderer.GetMetafile(0, 72f))
					Assert.NotNull(metafile);
				// the page went through the engine to its end
				Assert.Equal(100, drawn);
			}
		}
	}
}
