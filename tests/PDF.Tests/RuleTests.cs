using RectangleF = System.Drawing.RectangleF;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Bytescout.PDF;
using Xunit;

namespace PDF.Tests
{
	/// <summary>
	/// Rules the jobs rest on: the cross-reference table of a saved file points at its objects, the
	/// security handler's encryption round-trips and checks the user password, and stream data
	/// (Flate, ASCII85, ASCIIHex, RunLength, LZW, JPEG 2000) decodes to its bytes; a PNG keeps its data
	/// chunks, colour key and predictor, a save ends at %%EOF, a pen's opacity strokes, a radio
	/// button's export value names its appearance state, and a file added to loaded attachments is stored.
	/// </summary>
	public class RuleTests
	{
		[Fact]
		public void CrossReferenceOffsetsPointAtObjects()
		{
			Document document = new Document();
			MemoryStream stream = new MemoryStream();
			document.Save(stream);
			string pdf = Encoding.ASCII.GetString(stream.ToArray());
			MatchCollection entries = Regex.Matches(pdf.Substring(pdf.IndexOf("xref\n0 ")), @"(\d{10}) 00000 n");
			Assert.Equal(2, entries.Count);
			for (int i = 0; i < entries.Count; i++)
			{
				int offset = int.Parse(entries[i].Groups[1].Value);
				Assert.StartsWith((i + 1) + " 0 obj", pdf.Substring(offset));
			}
		}

		[Fact]
		public void EncryptedTrailerSizeCountsTheEncryptionDictionary()
		{
			Document document = new Document();
			document.Security.EncryptionAlgorithm = EncryptionAlgorithm.AES_128bit;
			MemoryStream stream = new MemoryStream();
			document.Save(stream);
			string pdf = Encoding.ASCII.GetString(stream.ToArray());
			string size = Regex.Match(pdf, "/" + StringLookup.agku("", 60224) + @" (\d+)").Groups[1].Value;
			Assert.Contains("xref\n0 " + size + " \n", pdf);
		}

		[Theory]
		[InlineData(40, 1, 2)]
		[InlineData(128, 2, 3)]
		[InlineData(128, 4, 4)]
		[InlineData(256, 5, 5)]
		public void EncryptedStreamDecryptsWithTheUserPassword(int keyLength, int version, int revision)
		{
			byte[] documentId = Encoding.ASCII.GetBytes("0123456789abcdef");
			SecurityHandler writer = new SecurityHandler();
			writer.UserPassword = "user";
			writer.OwnerPassword = "owner";
			writer.Permissions = -4;
			writer.SetEncryptionKey(documentId);
			writer.KeyLength = keyLength;
			writer.Version = version;
			writer.Revision = revision;
			writer.DeterministicIds = true;
			writer.GenerateKeys();

			byte[] data = Encoding.ASCII.GetBytes("BT /F1 12 Tf (Hello) Tj ET");
			writer.ComputeObjectKey(7, 0, ToggleState.Content);
			MemoryStream encrypted = new MemoryStream();
			writer.EncryptStreamForObject(data, 0, data.Length, encrypted, ToggleState.Content);
			Assert.NotEqual(data, encrypted.ToArray());

			writer.ComputeObjectKey(7, 0, ToggleState.Content);
			MemoryStream decrypted = new MemoryStream();
			encrypted.Position = 0;
			writer.DecryptStream(encrypted, (int)encrypted.Length, decrypted, ToggleState.Content);
			Assert.Equal(data, decrypted.ToArray());

			Assert.True(writer.TryAuthenticate("user"));
			Assert.False(writer.TryAuthenticate("wrong"));
		}

		[Theory]
		[InlineData("flate", "eJzzSM3JyVfwQCcBYQMIMQ==", "Hello Hello Hello Hello")]
		[InlineData("ascii85", "ODdjVVJEXWksIkVibzgwfj4=", "Hello World!")]
		[InlineData("asciihex", "NDg2NTZDNkM2Rj4=", "Hello")]
		[InlineData("runlength", "BEhlbGxv/iGA", "Hello!!!")]
		[InlineData("lzw", "gAtgUCIMDIUB", "-----A---B")]
		public void EncodedStreamDecodes(string filter, string encoded, string expected)
		{
			MemoryStream data = new MemoryStream(System.Convert.FromBase64String(encoded));
			MemoryStream decoded;
			switch (filter)
			{
				case "flate": decoded = StreamHelper.DecompressToMemory(data, null); break;
				case "ascii85": decoded = Ascii85Copier.CopyToMemory(data); break;
				case "asciihex": decoded = AsciiHexCopier.CopyToMemory(data); break;
				case "runlength": decoded = RunLengthDecodeHelper.DecodeRunLengthToMemory(data); break;
				default: decoded = LzwDecodeHelper.DecodeLzwToMemory(data, null); break;
			}
			Assert.Equal(expected, Encoding.ASCII.GetString(decoded.ToArray()));
		}

		[Fact]
		public void Jpeg2000ImageDecodesToItsPixels()
		{
			// A 16 x 8 grey gradient: each row one level (0, 36, 72 ... 255), losslessly coded.
			const string jp2 = "AAAADGpQICANCocKAAAAFGZ0eXBqcDIgAAAAAGpwMiAAAAAtanAyaAAAABZpaGRyAAAACAAAABAAAQcHAAAAAAAPY29scgEAAAAAABEAAACwanAyY/9P/1EAKQAAAAAAEAAAAAgAAAAAAAAAAAAAABAAAAAIAAAAAAAAAAAAAQcBAf9SAAwAAAABAAMEBAAB/1wADUBASEhQSEhQSEhQ/2QAJQABQ3JlYXRlZCBieSBPcGVuSlBFRyB2ZXJzaW9uIDIuNS4w/5AACgAAAAAANQAB/5PH1AYJA3+n4AgCRUB/o+0HAAtBW6ePzV+h9QWAA4So1uLisi5uit//2Q==";
			byte[] levels = { 0, 36, 72, 109, 145, 182, 218, 255 };
			byte[] expected = new byte[128];
			for (int i = 0; i < expected.Length; i++)
				expected[i] = levels[i / 16];

			MemoryStream image = DecodeHelper.DecodeToMemory(new MemoryStream(System.Convert.FromBase64String(jp2)));
			Assert.Equal(expected, image.ToArray());
		}

		[Theory]
		// Two 8 x 8 tiles side by side.
		[InlineData("AAAADGpQICANCocKAAAAFGZ0eXBqcDIgAAAAAGpwMiAAAAAtanAyaAAAABZpaGRyAAAACAAAABAAAQcHAAAAAAAPY29scgEAAAAAABEAAADKanAyY/9P/1EAKQAAAAAAEAAAAAgAAAAAAAAAAAAAAAgAAAAIAAAAAAAAAAAAAQcBAf9SAAwAAAABAAMEBAAB/1wADUBASEhQSEhQSEhQ/2QAJQABQ3JlYXRlZCBieSBPcGVuSlBFRyB2ZXJzaW9uIDIuNS4w/5AACgAAAAAAKAAB/5PPtAgFy8faBAAEH8PqAwANAe/B84QAIhoQV/+QAAoAAQAAACcAAf+Tx9QCA8faBAAEH8PqAwANAe/B84QAIhoQV//Z")]
		// One tile, packets in resolution-position-component-layer order.
		[InlineData("AAAADGpQICANCocKAAAAFGZ0eXBqcDIgAAAAAGpwMiAAAAAtanAyaAAAABZpaGRyAAAACAAAABAAAQcHAAAAAAAPY29scgEAAAAAABEAAACmanAyY/9P/1EAKQAAAAAAEAAAAAgAAAAAAAAAAAAAABAAAAAIAAAAAAAAAAAAAQcBAf9SAAwAAgABAAMEBAAB/1wADUBASEhQSEhQSEhQ/2QAJQABQ3JlYXRlZCBieSBPcGVuSlBFRyB2ZXJzaW9uIDIuNS4w/5AACgAAAAAAKwAB/5PfgBgHEM/H2gYAC5Y/w+oDABWGccHzhQA2nf0eP//Z")]
		public void TiledOrResolutionFirstJpeg2000DecodesToItsPixels(string jp2)
		{
			// A 16 x 8 grey gradient across: each column one level (0, 17, 34 ... 255), losslessly coded.
			byte[] expected = new byte[128];
			for (int i = 0; i < expected.Length; i++)
				expected[i] = (byte)(i % 16 * 17);

			MemoryStream image = DecodeHelper.DecodeToMemory(new MemoryStream(System.Convert.FromBase64String(jp2)));
			Assert.Equal(expected, image.ToArray());
		}

		[Fact]
		public void FontCharacterMapIsReadFromItsCmapTable()
		{
			// A font file with two tables: cmap (one format 0 subtable mapping 'A' to glyph 5), then head.
			MemoryStream font = new MemoryStream();
			System.Action<int, int> put = (value, size) => { for (int i = size - 1; i >= 0; i--) font.WriteByte((byte)(value >> (8 * i))); };
			put(0x10000, 4); put(2, 2); put(0, 6);
			font.Write(Encoding.ASCII.GetBytes("cmap"), 0, 4); put(0, 4); put(44, 4); put(274, 4);
			font.Write(Encoding.ASCII.GetBytes("head"), 0, 4); put(0, 4); put(318, 4); put(54, 4);
			put(0, 2); put(1, 2); put(3, 2); put(1, 2); put(12, 4);
			put(0, 2); put(262, 2); put(0, 2);
			for (int code = 0; code < 256; code++)
				put(code == 'A' ? 5 : 0, 1);
			put(0, 54);

			CmapTable table = Bytescout.PDF.FontTableReader.ReadCmapTable(new ByteTextReader(font.ToArray()));
			Assert.Equal(5, table.GetGlyphIndex('A'));
		}

		[Fact]
		public void MergingPagesKeepsEachAnnotationOnce()
		{
			PdfDictionary2 square = new PdfDictionary2();
			square.Set("Subtype", new PdfName2("Square"));
			Page page = new Page(new PdfDictionary2(), null);
			page.Annotations.GetAnnotationArray().Add(square);
			// The page tree's own keys are hidden strings: put the page in the collection's list.
			PageCollection pages = new PageCollection(null);
			((System.Collections.Generic.List<Page>)typeof(PageCollection).GetField("pages", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(pages)).Add(page);
			// The first merge reads the page's annotation array; the second finds no form field either.
			AnnotationCollections.MergePageFields(new PageCollection(null), pages, null, false);
			AnnotationCollections.MergePageFields(new PageCollection(null), pages, null, false);
			Assert.Equal(1, page.Annotations.Count);
		}

		[Fact]
		public void PageLabelIsAddedAndRemovedInATreeWithLimits()
		{
			// A root with one kid whose limits hold the pages; each hidden key is set under every id that the tree reads.
			PdfArray limits = new PdfArray();
			limits.Add(new PdfNumber(0));
			limits.Add(new PdfNumber(100));
			PdfDictionary2 kid = new PdfDictionary2();
			kid.Set(StringLookup.agku("", 60200), limits);
			kid.Set(StringLookup.agku("", 58994), limits);
			PdfArray numbers = new PdfArray();
			numbers.Add(new PdfNumber(50));
			numbers.Add(new PdfDictionary2());
			kid.Set(StringLookup.agku("", 62580), numbers);
			PdfArray kids = new PdfArray();
			kids.Add(kid);
			PdfDictionary2 root = new PdfDictionary2();
			root.Set(StringLookup.agku("", 60971), kids);
			root.Set(StringLookup.agku("", 63394), kids);

			PageLabelsCollection labels = new PageLabelsCollection(root);
			labels.Add(new PageLabel(0, "A-"));
			labels.Add(new PageLabel(3, "B-"));
			Assert.Equal(6, numbers.Count);
			labels.Remove(0);
			Assert.Equal(4, numbers.Count);
			Assert.Equal(3, ((PdfNumber)numbers[0]).GetValue());
		}

		[Fact]
		public void MovieReadsItsSourceDictionary()
		{
			PdfDictionary2 source = new PdfDictionary2();
			source.Set(StringLookup.Get("", 60998), new PdfNumber(90));
			Movie movie = new Movie(source);
			Assert.Equal(RotationAngle.Rotate90, movie.Rotation);
			Assert.Same(source, movie.GetDictionary());
		}

		[Fact]
		public void ChoiceFieldDefaultAppearanceSeparatesFontAndColor()
		{
			ComboBox field = new ComboBox(0, 0, 100, 20, "choice");
			field.SetDocument(new PageAccessor(new Document().Catalog));
			ColorRGB color = new ColorRGB(255, 0, 0);
			field.FontColor = color;
			string appearance = ((PdfString)field.BaseDictionary["DA"]).GetText();
			Assert.EndsWith(Encoding.ASCII.GetString(Encoding.ASCII.GetBytes(" Tf " + color + " rg")), appearance);
		}

		[Fact]
		public void InnerRectangleReadsAndWritesStandardInsets()
		{
			PdfArray insets = new PdfArray();
			insets.Add(new PdfNumber(0));
			insets.Add(new PdfNumber(0));
			insets.Add(new PdfNumber(0));
			insets.Add(new PdfNumber(0));
			CaretAnnotation caret = new CaretAnnotation(10, 20, 100, 50);
			caret.BaseDictionary.Set(StringLookup.agku("", 59664), insets);
			Assert.Equal(new RectangleF(0, 0, 100, 50), caret.InnerRectangle);

			insets.RemoveAt(1);
			insets.Insert(1, new PdfNumber(5));
			insets.RemoveAt(3);
			insets.Add(new PdfNumber(15));
			Assert.Equal(new RectangleF(0, 5, 100, 30), caret.InnerRectangle);

			caret.InnerRectangle = new RectangleF(1, 5, 90, 30);
			PdfArray written = (PdfArray)caret.BaseDictionary[StringLookup.agku("", 60706)];
			Assert.Equal(new double[] { 1, 5, 9, 15 }, new double[] { ((PdfNumber)written[0]).GetValue(), ((PdfNumber)written[1]).GetValue(), ((PdfNumber)written[2]).GetValue(), ((PdfNumber)written[3]).GetValue() });
		}

		[Fact]
		public void PngImageKeepsItsFirstDataChunk()
		{
			// A 2 x 1 grey PNG: IHDR, gAMA, tRNS (grey 7), one IDAT and IEND (checksums are not read); the data is copied as it is.
			MemoryStream png = new MemoryStream();
			System.Action<string, byte[]> chunk = (type, data) =>
			{
				png.Write(new byte[] { 0, 0, 0, (byte)data.Length }, 0, 4);
				png.Write(Encoding.ASCII.GetBytes(type), 0, 4);
				png.Write(data, 0, data.Length);
				png.Write(new byte[4], 0, 4);
			};
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			chunk("IHDR", new byte[] { 0, 0, 0, 2, 0, 0, 0, 1, 8, 0, 0, 0, 0 });
			chunk("gAMA", new byte[] { 0, 0, 177, 143 });
			chunk("tRNS", new byte[] { 0, 7 });
			chunk("IDAT", Encoding.ASCII.GetBytes("pixels"));
			chunk("IEND", new byte[0]);
			string path = Path.GetTempFileName();
			File.WriteAllBytes(path, png.ToArray());
			PdfImageReader image;
			using (FileStream stream = File.OpenRead(path))
				image = new PdfImageReader(stream);
			File.Delete(path);
			Assert.Equal("pixels", Encoding.ASCII.GetString(image.GetStream().ToArray()));
			Assert.Null(image.Dictionary["Decode"]);
			Assert.Equal(7, ((PdfNumber)((PdfArray)image.Dictionary["Mask"])[1]).GetValue());
			Assert.Equal(15, ((PdfNumber)((PdfDictionary2)image.Dictionary["DecodeParms"])["Predictor"]).GetValue());
			Assert.Equal("CalGray", ((PdfName2)((PdfArray)image.Dictionary["ColorSpace"])[0]).GetValue());
		}

		[Fact]
		public void SavedDocumentEndsWithTheEndOfFileMarker()
		{
			MemoryStream stream = new MemoryStream();
			new Document().Save(stream);
			Assert.EndsWith("%%EOF\n", Encoding.ASCII.GetString(stream.ToArray()));
		}

		[Fact]
		public void PenOpacityIsTheStrokingOpacity()
		{
			Canvas canvas = new Canvas(100, 100);
			SolidPen pen = new SolidPen();
			pen.Opacity = 50;
			canvas.DrawLine(pen, 0, 0, 10, 10);
			string name = Regex.Match(Encoding.ASCII.GetString(canvas.ContentStream.ToArray()), @"/(\S+) gs").Groups[1].Value;
			PdfDictionary2 state = (PdfDictionary2)canvas.Resources.GetResource(name, ScaleLevel.ExtGState);
			Assert.Equal(0.5, ((PdfNumber)state["CA"]).GetValue(), 3);
			Assert.Null(state["ca"]);
		}

		[Fact]
		public void RadioButtonExportValueRenamesItsAppearanceState()
		{
			RadioButton radio = new RadioButton(0, 0, 10, 10, "choice", "A");
			radio.Checked = true;
			radio.ExportValue = "B";
			PdfDictionary2 states = (PdfDictionary2)((PdfDictionary2)radio.BaseDictionary["AP"])["N"];
			Assert.Equal("B", radio.ExportValue);
			Assert.NotNull(states["B"]);
			Assert.Null(states["A"]);
			Assert.Equal("B", ((PdfName2)radio.BaseDictionary["AS"]).GetValue());
			Assert.Equal("B", new RadioButton(radio.BaseDictionary, null).ExportValue);
		}

		[Fact]
		public void FileAddedToLoadedAttachmentsWithoutNamesArrayIsStored()
		{
			PdfDictionary2 files = new PdfDictionary2();
			PdfDictionary2 names = new PdfDictionary2();
			names.Set("EmbeddedFiles", files);
			new CatalogNames(names).EmbeddedFiles.Add(new EmbeddedFile(new MemoryStream(Encoding.ASCII.GetBytes("data")), "data"));
			Assert.Equal(1, files.Count);
			Assert.Equal(2, ((PdfArray)files[files.GetKeys()[0]]).Count);
		}
	}
}
