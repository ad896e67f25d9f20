using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using PDFCore.CompressionCodecs;
using PDFCore.Converter;
using PDFCore.Imaging;
using PDFCore.Utils;
using PostscriptInterpretator.Exceptions;
using Xunit;

namespace PDFCore.Tests
{
    /// <summary>
    /// The rules the jobs rest on: cross-reference and object-stream reading, repair of damaged
    /// files, stream filters, image decoding, PostScript functions, dictionaries and text layout.
    /// </summary>
    public class RuleTests
    {
        private static string Text(PDFDocument doc, int page = 0)
        {
            return PDFTextConverter.getTextPage(doc.Pages[page].Id, doc).Parse();
        }

        [Fact]
        public void ReadsObjectStreamsThroughCrossReferenceStream()
        {
            byte[] file = TestPdf.WithPages(true, "BT /F1 12 Tf 20 100 Td (First page) Tj ET", "BT /F1 12 Tf 20 100 Td (Packed page) Tj ET").BuildCompressed();
            PDFDocument doc = TestPdf.Open(file);
            Assert.False(doc.BadIndexes);
            Assert.Equal(PDFXref.XrefType.Stream, doc.xrefs[0].XReftype);
            Assert.NotEmpty(doc.objstmobjects);
            Assert.Equal(2, doc.Pages.Count);
            Assert.Contains("Packed page", Text(doc, 1));
        }

        [Fact]
        public void ReadsCrossReferenceStreamWithoutTypeField()
        {
            // /W[0 4 2]: no type field, so every entry is an object in use (type 1)
            string body = Encoding.GetEncoding(28591).GetString(TestPdf.WithPages(false, "BT /F1 12 Tf 20 100 Td (No type field) Tj ET").Build());
            body = body.Substring(0, body.IndexOf("xref\n"));
            MemoryStream rows = new MemoryStream();
            for (int i = 0; i <= 6; i++)
            {
                int offset = i == 0 ? 0 : i == 6 ? body.Length : body.IndexOf("\n" + i + " 0 obj") + 1;
                rows.Write(new byte[] { (byte)(offset >> 24), (byte)(offset >> 16), (byte)(offset >> 8), (byte)offset, 0, 0 }, 0, 6);
            }
            string file = body + "6 0 obj\n<</Type/XRef/Size 7/W[0 4 2]/Root 1 0 R/Length 42>>\nstream\n" + Encoding.GetEncoding(28591).GetString(rows.ToArray()) + "\nendstream\nendobj\nstartxref\n" + body.Length + "\n%%EOF\n";
            Assert.Contains("No type field", Text(TestPdf.Open(TestPdf.Latin(file))));
        }

        [Fact]
        public void RebuildsDamagedCrossReference()
        {
            string pdf = Encoding.GetEncoding(28591).GetString(TestPdf.WithPages(false, "BT /F1 12 Tf 20 100 Td (Still readable) Tj ET").Build());
            int at = pdf.LastIndexOf("startxref\n") + 10;
            string wrongOffset = pdf.Substring(0, at) + "17\n%%EOF\n";
            string noXref = pdf.Substring(0, pdf.IndexOf("xref\n0 "));
            foreach (string damaged in new[] { wrongOffset, noXref })
            {
                PDFDocument doc = TestPdf.Open(TestPdf.Latin(damaged));
                Assert.True(doc.BadIndexes);
                Assert.Contains("Still readable", Text(doc));
            }
        }

        [Fact]
        public void RejectsFilesWithoutObjectsOrPages()
        {
            Assert.Throws<DocumentParseException>(() => TestPdf.Open(TestPdf.Latin("%PDF-1.4\nnothing here\n%%EOF\n")));
            TestPdf noPages = new TestPdf();
            noPages.Add("<</Type/Catalog>>");
            Assert.Throws<DocumentParseException>(() => TestPdf.Open(noPages.Build()));
            Assert.Throws<PDFException>(() => new PDFDocument(new MemoryStream()));
        }

        [Fact]
        public void OpensRasterImageAsImageDocument()
        {
            MemoryStream png = new MemoryStream();
            using (Bitmap b = new Bitmap(40, 20))
                b.Save(png, ImageFormat.Png);
            PDFDocument doc = new PDFDocument(png);
            Assert.Equal(DocumentType.Image, doc.DocumentType);
            Assert.Single(doc.Pages);
            float h, v;
            Assert.Equal(new Size(40, 20), doc.GetImageDimensions(out h, out v));
            byte[] rendered = PDFImageConverter.getImagePage(doc.Pages[0].Id, doc, PDFUtils.ImageType.png).Parse();
            Assert.NotNull(rendered);
        }

        // long enough for LZW to widen its codes past 9 bits
        private static readonly byte[] Sample = Encoding.ASCII.GetBytes("Filters: aaaaaaaaaaaabbbbbbbbbbbb ~> \0\0\0\0 " + string.Join(" ", System.Linq.Enumerable.Range(0, 600)) + " end");

        public static TheoryData<string, byte[]> Filters()
        {
            return new TheoryData<string, byte[]>
            {
                { "/ASCIIHexDecode", ASCIIHexCodec.Encode(Sample) },
                { "/ASCII85Decode", ASCII85Codec.Encode(Sample) },
                { "/RunLengthDecode", RunLengthCodec.Encode(Sample) },
                { "/LZWDecode", LZWCodec.Encode(Sample) },
                { "/FlateDecode", TestPdf.Flate(Sample) },
                { "[/ASCII85Decode /FlateDecode]", ASCII85Codec.Encode(TestPdf.Flate(Sample)) },
            };
        }

        [Theory]
        [MemberData(nameof(Filters))]
        public void DecodesEachFilter(string filter, byte[] encoded)
        {
            PDFDocument doc = TestPdf.Open(TestPdf.WithPages(false, "").Build());
            PDFObject o = new PDFObject(0, 99, new PDFDictionary("<</Filter " + filter + "/Length " + encoded.Length + ">>"), encoded);
            Assert.Equal(Sample, PDFObjectDecoder.ByteDecoder(o, doc));
        }

        [Fact]
        public void DecodesCcittGroup4Image()
        {
            // 16 x 2 pixels, 1 for black: a black left half on row one, a black right half on row two.
            byte[] bits = { 0xFF, 0x00, 0x00, 0xFF };
            byte[] encoded = CCITTCodec.Encode(bits, -1, 16, 2);
            PDFDocument doc = TestPdf.Open(TestPdf.WithPages(false, "").Build());
            PDFObject image = new PDFObject(0, 99, new PDFDictionary("<</Subtype/Image/Width 16/Height 2/BitsPerComponent 1/ImageMask true/Filter/CCITTFaxDecode/DecodeParms<</K -1/Columns 16/Rows 2/BlackIs1 true>>>>"), encoded);
            Assert.Equal(bits, PDFObjectDecoder.ByteDecoder(image, doc));
        }

        [Fact]
        public void DecodesImagesByColourSpace()
        {
            PDFDocument doc = TestPdf.Open(TestPdf.WithPages(false, "").Build());
            Func<string, byte[], Bitmap> decode = (dict, data) => PDFImageDecoder.ImageDecode(new PDFObject(0, 99, new PDFDictionary(dict), data), doc);

            Bitmap rgb = decode("<</Subtype/Image/Width 2/Height 1/ColorSpace/DeviceRGB/BitsPerComponent 8>>", new byte[] { 255, 0, 0, 0, 0, 255 });
            Assert.Equal(Color.FromArgb(255, 0, 0).ToArgb(), rgb.GetPixel(0, 0).ToArgb());
            Assert.Equal(Color.FromArgb(0, 0, 255).ToArgb(), rgb.GetPixel(1, 0).ToArgb());

            Bitmap inverted = decode("<</Subtype/Image/Width 2/Height 1/ColorSpace/DeviceGray/BitsPerComponent 1/Decode[1 0]>>", new byte[] { 0x80 });
            Assert.Equal(Color.Black.ToArgb(), inverted.GetPixel(0, 0).ToArgb());
            Assert.Equal(Color.White.ToArgb(), inverted.GetPixel(1, 0).ToArgb());

            Bitmap indexed = decode("<</Subtype/Image/Width 2/Height 1/ColorSpace[/Indexed/DeviceRGB 1<00FF00 0000FF>]/BitsPerComponent 8>>", new byte[] { 1, 0 });
            Assert.Equal(Color.FromArgb(0, 0, 255).ToArgb(), indexed.GetPixel(0, 0).ToArgb());
            Assert.Equal(Color.FromArgb(0, 255, 0).ToArgb(), indexed.GetPixel(1, 0).ToArgb());

            MemoryStream jpeg = new MemoryStream();
            using (Bitmap b = new Bitmap(8, 8))
            {
                using (Graphics g = Graphics.FromImage(b))
                    g.Clear(Color.Red);
                b.Save(jpeg, ImageFormat.Jpeg);
            }
            Bitmap dct = decode("<</Subtype/Image/Width 8/Height 8/ColorSpace/DeviceRGB/BitsPerComponent 8/Filter/DCTDecode>>", jpeg.ToArray());
            Assert.True(dct.GetPixel(4, 4).R > 200 && dct.GetPixel(4, 4).G < 60);
        }

        [Fact]
        public void UndoesPngPredictorOnPixelsSmallerThanAByte()
        {
            // 1-bit rows of 16 pixels, Sub filter: each byte adds the byte before it
            byte[] rows = PDFObjectDecoder.DePredict(new byte[] { 1, 0xF0, 0x1F, 1, 0x0F, 0xE1 }, 16, 1, 1);
            Assert.Equal(new byte[] { 0xF0, 0x0F, 0x0F, 0xF0 }, rows);
        }

        [Fact]
        public void RunsPostScriptCalculatorFunctions()
        {
            var calc = new PDFCore.PostscriptInterpretator.Interpretator();
            calc.SetDomain(new double[] { 0, 1, 0, 1 });
            calc.SetRange(new double[] { 0, 1, 0, 10 });
            calc.SetFunction("{ 2 copy gt { exch } if pop dup 10 mul }");
            Assert.Equal(new double[] { 0.25, 2.5 }, calc.Calculate(new double[] { 0.75, 0.25 }));
            // inputs and outputs are clipped to the domain and range
            Assert.Equal(new double[] { 1, 10 }, calc.Calculate(new double[] { 5, 3 }));

            var broken = new PDFCore.PostscriptInterpretator.Interpretator();
            broken.SetFunction("{ add add }");
            Assert.Throws<StackUnderflowException>(() => broken.Calculate(new double[] { 1, 2 }));
        }

        [Fact]
        public void ParsesDictionaryValues()
        {
            PDFDictionary d = new PDFDictionary("<</Type/Page/Kids[1 0 R 2 0 R]/T(a \\(b\\) c)/H<41 42>/Sub<</N 1>>/Len 12/Name/X>>");
            Assert.True(d.IsType("/Page"));
            Assert.Equal("[1 0 R 2 0 R]", d["/Kids"]);
            Assert.Equal("(a \\050b\\051 c)", d["/T"]);
            Assert.Equal("<41 42>", d["/H"]);
            Assert.Equal("<</N 1>>", d["/Sub"]);
            Assert.Equal("12", d["/Len"]);
            Assert.Equal("/X", d["/Name"]);
            PDFDocument doc = TestPdf.Open(TestPdf.WithPages(false, "").Build());
            Assert.Equal("a (b) c", doc.StringReader(d["/T"]));
            Assert.Equal("AB", doc.StringReader(d["/H"]));
        }

        [Fact]
        public void ReadsSimpleFontDictionaries()
        {
            Func<string, string, string> text = (font, shown) =>
            {
                TestPdf pdf = TestPdf.WithPages(false, "BT /F1 12 Tf 20 100 Td (" + shown + ") Tj ET");
                pdf.Add("[65 /B\r\n67 /D]");
                pdf.SetPageResources(0, "<</Font<</F1 " + pdf.Add(font) + " 0 R>>>>");
                return Text(TestPdf.Open(pdf.Build())).Trim();
            };
            // a code number on a new line after a glyph name restarts the codes
            Assert.Equal("BD", text("<</Type/Font/Subtype/Type1/BaseFont/Helvetica/Encoding<</Differences 6 0 R>>>>", "AC"));
            // a font descriptor that the file lacks is left out
            Assert.Equal("Kept", text("<</Type/Font/Subtype/Type1/BaseFont/Helvetica/FontDescriptor 99 0 R>>", "Kept"));
        }

        [Fact]
        public void GroupsTextIntoWordsAndLines()
        {
            PDFDocument doc = TestPdf.Open(TestPdf.WithPages(false,
                "BT /F1 12 Tf 20 150 Td (Left) Tj 40 0 Td (Right) Tj ET " +
                "BT /F1 12 Tf 20 130 Td [(Kern)-3000(ed)] TJ ET " +
                "BT /F1 12 Tf 20 110 Td (Line) Tj 0 -2 Td (Same) Tj ET " +
                "BT /F1 12 Tf 20 90 Td (Hyphen-) Tj 0 -14 Td (ated word) Tj ET").Build());
            string[] lines = Text(doc).Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal(4, lines.Length);
            Assert.Matches("^Left +Right$", lines[0].Trim());
            Assert.Matches("^Kern +ed$", lines[1].Trim());
            Assert.Equal("LineSame", lines[2].Trim().Replace(" ", ""));
            // a word broken by a hyphen at the end of a line is joined
            Assert.Equal("Hyphenated word", lines[3].Trim());
            // the only run left after hidden text is dropped is kept
            PDFDocument hidden = TestPdf.Open(TestPdf.WithPages(false, "BT /F1 12 Tf 20 150 Td 3 Tr (Hidden) Tj 0 Tr 100 0 Td (Alone) Tj ET").Build());
            PDFTextConverter visible = PDFTextConverter.getTextPage(hidden.Pages[0].Id, hidden);
            visible.skipinvisibletext = true;
            Assert.Equal("Alone", visible.Parse().Trim());
        }

        [Fact]
        public void AdvancesOncePastAGlyphMappedToSeveralCharacters()
        {
            // code A (width 1000 at 12 pt) maps to "fi"; B (width 600) then spans x 32 to 39.2
            TestPdf pdf = TestPdf.WithPages(false, "BT /F1 12 Tf 20 150 Td (A) Tj (B) Tj ET");
            int cmap = pdf.AddStream("<<>>", TestPdf.Latin("begincmap 1 begincodespacerange <00> <FF> endcodespacerange 2 beginbfchar <41> <00660069> <42> <0042> endbfchar endcmap"));
            pdf.SetPageResources(0, "<</Font<</F1 " + pdf.Add("<</Type/Font/Subtype/Type1/BaseFont/Lig/FirstChar 65/LastChar 66/Widths[1000 600]/ToUnicode " + cmap + " 0 R>>") + " 0 R>>>>");
            PDFDocument doc = TestPdf.Open(pdf.Build());
            Assert.Equal("fiB", Text(doc).Trim());
            Assert.InRange(PDFTextConverter.getTextPage(doc.Pages[0].Id, doc).FindNew("B", true, false).Right, 38, 41);
        }

        [Fact]
        public void KeepsTextStateSetBeforeTheTextBlock()
        {
            // leading set before BT moves the next line down; without it both words share a line
            PDFDocument doc = TestPdf.Open(TestPdf.WithPages(false, "14 TL BT /F1 12 Tf 20 150 Td (Alpha) Tj T* (Beta) Tj ET").Build());
            Assert.Equal(new[] { "Alpha", "Beta" }, Array.ConvertAll(Text(doc).Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries), l => l.Trim()));
        }

        [Fact]
        public void ExtractsMarkupAnnotationText()
        {
            // a strike-out annotation (standard subtype name) and a rich-text highlight
            TestPdf pdf = TestPdf.WithPages(false, "BT /F1 12 Tf 20 20 Td (Body) Tj ET");
            pdf.SetPageResources(0, "<</Font<</F1 3 0 R>>>>/Annots[" +
                pdf.Add("<</Type/Annot/Subtype/StrikeOut/Rect[150 120 250 160]/T(Reviewer)/Contents(Struck note)>>") + " 0 R " +
                pdf.Add("<</Type/Annot/Subtype/Highlight/Rect[150 60 250 100]/RC(<p>Rich <b>bold</b> text</p>)>>") + " 0 R]");
            string text = Text(TestPdf.Open(pdf.Build()));
            Assert.Contains("Reviewer", text);
            Assert.Contains("Struck note", text);
            Assert.Contains("Rich bold text", text);
        }
    }
}
