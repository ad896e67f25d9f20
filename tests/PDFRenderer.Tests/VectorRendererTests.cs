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
				using (Metafile metafile = renderer.GetMetafile(0, 72f))
					Assert.NotNull(metafile);
			}
		}
	}
}
