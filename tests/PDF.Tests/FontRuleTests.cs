using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;
using Bytescout.PDF;
using Xunit;

namespace PDF.Tests
{
	/// <summary>
	/// Rules of fonts and embedded files: a Type 1 font's widths array holds one entry per code from its
	/// first character, and an embedded-file lookup passes over a field whose file entry is no dictionary.
	/// </summary>
	public class FontRuleTests
	{
		private const BindingFlags Hidden = BindingFlags.NonPublic | BindingFlags.Instance;

		[Fact]
		public void Type1WidthsFollowCodesAcrossEncodingGaps()
		{
			// A parsed font's encoding (space at 32, A at 65) and glyph widths; its hidden keywords stop a real parse.
			Type1FontParser parser = (Type1FontParser)FormatterServices.GetUninitializedObject(typeof(Type1FontParser));
			typeof(Type1FontParser).GetField("encoding", Hidden).SetValue(parser, new List<KeyValuePair<ushort, string>> { new KeyValuePair<ushort, string>(32, "space"), new KeyValuePair<ushort, string>(65, "A") });
			typeof(Type1FontParser).GetField("charStrings", Hidden).SetValue(parser, new Dictionary<string, int> { { "space", 250 }, { "A", 722 } });
			EmbeddedFont2 font = (EmbeddedFont2)FormatterServices.GetUninitializedObject(typeof(EmbeddedFont2));
			typeof(FontBackend).GetField("dictionary", Hidden).SetValue(font, new PdfDictionary2());
			typeof(EmbeddedFont2).GetMethod("AddEncoding", Hidden).Invoke(font, new object[] { parser });
			typeof(EmbeddedFont2).GetMethod("AddWidths", Hidden).Invoke(font, new object[] { parser });

			PdfArray widths = (PdfArray)font.GetDictionary()[StringLookup.Get("", 58566)];
			int firstChar = (int)((PdfNumber)font.GetDictionary()[StringLookup.Get("", 59368)]).GetValue();
			Assert.Equal(722, (widths[65 - firstChar] as PdfNumber)?.GetValue());
			Assert.Equal(0, (widths[64 - firstChar] as PdfNumber)?.GetValue());
		}

		[Fact]
		public void EmbeddedStreamLookupPassesOverAFileEntryThatIsNoDictionary()
		{
			// A form field of the looked-up type whose file entry is a string; each hidden key is asked with its own text and id.
			PdfDictionary2 field = new PdfDictionary2();
			field.Set(StringLookup.agku("⓲ⓑ", 58521), new PdfName2(StringLookup.agku("𕦍\ud89f\udc38\uda62\udd70\uda79\udcd8\ud8da\udc32\ud8c8\udcdf\ud839\udc5c\ud8dd\udc08", 61193)));
			field.Set(StringLookup.agku("Ⓢⓕ", 58072), new PdfString("file.txt"));
			PdfArray fields = new PdfArray();
			fields.Add(field);
			DocumentCatalog catalog = new Document().Catalog;
			catalog.Destinations.GetFormDictionary().Set(StringLookup.agku("⓹⓲ⓐ", 58246), fields);
			Assert.Null(catalog.FindEmbeddedStream(out PdfArray array));
		}
	}
}
