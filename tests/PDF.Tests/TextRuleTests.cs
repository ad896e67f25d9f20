using Bytescout.PDF;
using Xunit;
using Font = Bytescout.PDF.Font;

namespace PDF.Tests
{
	/// <summary>
	/// Rules of text: a right-to-left line gives a glyph for each character and a spacing between each two.
	/// </summary>
	public class TextRuleTests
	{
		[Fact]
		public void RightToLeftLineSpacesEachGlyphFromTheNext()
		{
			TextBlock2 block = new TextBlock2("שלום", new Font(StandardFonts.Helvetica, 12), new StringFormat());
			object[] objects = block.GetLineObjects(0);
			Assert.Equal(7, objects.Length);
			Assert.DoesNotContain(null, objects);
		}
	}
}
