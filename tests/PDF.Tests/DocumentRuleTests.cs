using System.IO;
using System.Reflection;
using System.Text;
using Bytescout.PDF;
using Xunit;

namespace PDF.Tests
{
	/// <summary>
	/// Rules of a document's parts: the summary gives custom properties their values, an exported form
	/// keeps its matrix, the optional content configuration is the document's default one, a page's
	/// content array is read to its last stream, a profile value sets the property it names, a GIF
	/// image holds its bitmap's pixels, a named destination is found in a loaded document's tree, and
	/// buffers with equal items are equal.
	/// </summary>
	public class DocumentRuleTests
	{
		[Fact]
		public void SummaryGivesCustomPropertyValues()
		{
			Document document = new Document();
			// Custom entries have no public setter: they come with a loaded document's information.
			PdfDictionary2 info = (PdfDictionary2)typeof(Document).GetField("info", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(document);
			info.Set("Department", new PdfString("Sales"));
			DocumentSummary summary = DocumentSummaryUtils.ExtractSummaryFromPages(document);
			Assert.Equal("Department", summary.CustomProperties[0].Key);
			Assert.Equal("Sales", summary.CustomProperties[0].Value);
		}

		[Fact]
		public void ExportedTemplateKeepsItsMatrix()
		{
			GraphicsTemplate template = new GraphicsTemplate(10, 20, new float[] { 1, 0, 0, 1, 5, 6 });
			PdfArray matrix = GraphicsTemplate.CloneForExport(template.GetContent()).Dictionary["Matrix"] as PdfArray;
			Assert.NotNull(matrix);
			Assert.Equal(6, matrix.Count);
		}

		[Fact]
		public void OptionalContentConfigurationIsTheDefaultOne()
		{
			PdfDictionary2 defaultConfiguration = new PdfDictionary2();
			defaultConfiguration.Set("Name", new PdfString("View"));
			PdfDictionary2 properties = new PdfDictionary2();
			properties.Set("D", defaultConfiguration);
			Assert.Equal("View", new OptionalContents(properties).Configuration.Name);

			OptionalContents created = new OptionalContents();
			created.Configuration.Name = "Print";
			Assert.Equal("Print", ((created.GetDictionary()["D"] as PdfDictionary2)["Name"] as PdfString).GetText());
		}

		[Fact]
		public void ContentArrayIsReadToItsLastStream()
		{
			PdfStream first = new PdfStream(new PdfDictionary2(), new MemoryStream(Encoding.ASCII.GetBytes("q % first")));
			PdfStream second = new PdfStream(new PdfDictionary2(), new MemoryStream(Encoding.ASCII.GetBytes("1 0 0 1 5 5 cm Q")));
			PdfArray contents = new PdfArray();
			contents.Add(first);
			contents.Add(second);
			PdfContentParser parser = new PdfContentParser(contents);
			// The first stream ends on a comment; no operator yields a result here (hidden operator names).
			while (parser.ReadContent() != null)
			{
			}
			Assert.Equal(second.GetStream().Length, second.GetStream().Position);
		}

		[Fact]
		public void ProfileValueSetsTheNamedProperty()
		{
			StringFormat format = new StringFormat();
			ProfileLoader loader = new ProfileLoader(format);
			loader.LoadText("{\"commands\":[{\"wide\":{\"CharacterSpacing\":\"2.5\"}}]}");
			loader.Activate("wide");
			Assert.Equal(2.5f, format.CharacterSpacing);
		}

		[Fact]
		public void GifImageHoldsTheBitmapPixels()
		{
			string path = Path.GetTempFileName();
			using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(2, 1))
			{
				bitmap.SetPixel(0, 0, System.Drawing.Color.FromArgb(128, 0, 0));
				bitmap.SetPixel(1, 0, System.Drawing.Color.FromArgb(0, 0, 64));
				bitmap.Save(path, System.Drawing.Imaging.ImageFormat.Gif);
			}
			using (FileStream file = File.OpenRead(path))
			{
				GifImageReader image = new GifImageReader(file);
				Assert.Equal(new byte[] { 128, 0, 0, 0, 0, 64 }, image.GetStream().ToArray());
				Assert.Equal("DeviceRGB", (image.Dictionary["ColorSpace"] as PdfName2).GetValue());
			}
			File.Delete(path);
		}

		[Fact]
		public void NamedDestinationIsFoundInTheLoadedTree()
		{
			PdfArray destination = new PdfArray();
			PdfArray names = new PdfArray();
			names.Add(new PdfString("intro"));
			names.Add(destination);
			PdfDictionary2 dests = new PdfDictionary2();
			dests.Set("Names", names);
			PdfDictionary2 catalogNames = new PdfDictionary2();
			catalogNames.Set("Dests", dests);
			Assert.Same(destination, new CatalogNames(catalogNames).NameTree.Lookup("intro"));
		}

		[Fact]
		public void BuffersWithEqualItemsAreEqual()
		{
			ItemBuffer<byte> first = new ItemBuffer<byte>((byte)1) + (byte)2;
			ItemBuffer<byte> second = new ItemBuffer<byte>((byte)1) + (byte)2;
			Assert.True(first == second);
			Assert.Equal(first.GetHashCode(), second.GetHashCode());
		}
	}
}
