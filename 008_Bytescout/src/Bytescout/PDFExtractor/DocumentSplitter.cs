using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using PDFCore;
using PDFCore.Utils;

namespace Bytescout.PDFExtractor
{
	/// <summary>
	/// Splits a PDF document into parts by page ranges ("1-3 5 7-": page numbers from 1, an open
	/// end runs to the last page). Each part is the source file with an appended update whose page
	/// tree holds only the part's pages (the pages keep their inherited boxes and resources).
	/// </summary>
	public class DocumentSplitter : IDisposable
	{
		public delegate void ProgressEventHandler(object sender, double progress, ref bool cancel);

		public event PasswordEventHandler PasswordRequired;
		public event ProgressEventHandler ProgressChanged;

		private static readonly string[] InheritedKeys = { "/MediaBox", "/CropBox", "/Resources", "/Rotate" };

		public DocumentSplitter()
		{
		}

		public DocumentSplitter(string registrationName, string registrationKey)
		{
		}

		/// <summary>
		/// Kept for the caller; the parts are written as they are.
		/// </summary>
		public bool OptimizeSplittedDocuments { get; set; }

		public string[] Split(string sourceDocument, string ranges, string outputFolder = null)
		{
			byte[][] parts;
			using (Stream stream = File.OpenRead(sourceDocument))
				parts = Split(stream, ranges);
			string folder = outputFolder ?? Path.GetDirectoryName(Path.GetFullPath(sourceDocument));
			string name = Path.GetFileNameWithoutExtension(sourceDocument);
			string[] files = new string[parts.Length];
			for (int i = 0; i < parts.Length; i++)
			{
				files[i] = Path.Combine(folder, name + "_" + (i + 1) + ".pdf");
				File.WriteAllBytes(files[i], parts[i]);
			}
			return files;
		}

		public byte[][] Split(Stream sourceStream, string ranges)
		{
			MemoryStream ms = new MemoryStream();
			sourceStream.Position = 0;
			sourceStream.CopyTo(ms);
			byte[] source = ms.ToArray();

			PDFDocument doc;
			try
			{
				doc = new PDFDocument(new MemoryStream(source));
			}
			catch (InvalidPasswordException)
			{
				throw new PDFExtractorException("Password-protected documents can't be split.");
			}
			catch (Exception ex)
			{
				throw new PDFExtractorDamagedDocumentException("Not a PDF document or the document is damaged: " + ex.Message, ex);
			}
			if (doc.Encrypted)
				throw new PDFExtractorException("Encrypted documents can't be split.");

			List<byte[]> parts = new List<byte[]>();
			string[] items = ranges.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
			foreach (string item in items)
			{
				string[] ends = item.Split('-');
				int first = int.Parse(ends[0], CultureInfo.InvariantCulture);
				int last = ends.Length == 1 ? first : ends[1].Length == 0 ? doc.Pages.Count : int.Parse(ends[1], CultureInfo.InvariantCulture);
				if (first < 1 || last > doc.Pages.Count || first > last)
					throw new PDFExtractorException("Invalid page range: " + item);
				parts.Add(WritePart(source, doc, first - 1, last - 1));

				bool cancel = false;
				ProgressChanged?.Invoke(this, 100.0 * parts.Count / items.Length, ref cancel);
				if (cancel)
					throw new PDFExtractorCancellationException();
			}
			doc.Dispose();
			return parts.ToArray();
		}

		private static byte[] WritePart(byte[] source, PDFDocument doc, int first, int last)
		{
			PdfUpdateWriter writer = new PdfUpdateWriter(source, doc);
			int pagesId = writer.Add("");
			StringBuilder kids = new StringBuilder();
			for (int i = first; i <= last; i++)
			{
				PDFPage page = doc.Pages[i];
				PDFDictionary dict = new PDFDictionary(page.Dictionary.ToString());
				foreach (string key in InheritedKeys)
					if (dict[key] == null && writer.Inherited(page.Dictionary, key) != null)
						dict[key] = writer.Inherited(page.Dictionary, key);
				dict["/Parent"] = pagesId + " 0 R";
				writer.Replace(page.Id, dict.ToString());
				kids.Append(page.Id).Append(" 0 R ");
			}
			writer.Replace(pagesId, "<</Type/Pages/Kids[" + kids.ToString().Trim() + "]/Count " + (last - first + 1) + ">>");
			PDFDictionary catalog = new PDFDictionary(doc.getDictionaryFromID(writer.RootId).ToString());
			catalog["/Pages"] = pagesId + " 0 R";
			writer.Replace(writer.RootId, catalog.ToString());
			return writer.Write();
		}

		public void Dispose()
		{
		}
	}
}
