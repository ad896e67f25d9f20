using Bytescout.PDF;
using Xunit;
using Font = Bytescout.PDF.Font;

namespace PDF.Tests
{
	/// <summary>
	/// Rules of text and fonts: a right-to-left line gives a glyph for each character and a spacing
	/// between each two, a simple font's character width is slanted only by its italic angle, and a
	/// URI action's text outside ASCII is kept as escaped UTF-8 bytes.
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

		[Fact]
		public void UprightFontWidthIsNotSlantedByItsMissingWidth()
		{
			PdfDictionary2 descriptor = new PdfDictionary2();
			descriptor.Add("MissingWidth", new PdfNumber(250));
			descriptor.Add("CapHeight", new PdfNumber(700));
			descriptor.Add("ItalicAngle", new PdfNumber(0));
			PdfArray widths = new PdfArray();
			for (int i = 0; i < 256; i++)
				widths.Add(new PdfNumber(500));
			PdfDictionary2 font = new PdfDictionary2();
			font.Add("FontDescriptor", descriptor);
			font.Add("FirstChar", new PdfNumber(0));
			font.Add("Widths", widths);
			Assert.Equal(5f, new SimpleFont(font).GetCharWidth('A', 10f), 3);
		}

		[Fact]
		public void UriActionKeepsLettersOutsideAsciiAsEscapedBytes()
		{
			string escaped = new System.Uri("http://example.com/café").AbsoluteUri;
			URIAction set = new URIAction("http://example.com/");
			set.Value = "http://example.com/café";
			foreach (URIAction action in new[] { new URIAction("http://example.com/café"), set })
			{
				PdfDictionary2 dictionary = action.GetDictionary();
				Assert.Contains(escaped, System.Array.ConvertAll(dictionary.GetKeys(), key => (dictionary[key] as PdfString)?.GetText()));
			}
		}
	}
}
