using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;
using Bytescout.PDFExtractor.OCRExtension;
using PDFCore;
using PDFCore.Converter;
using PDFCore.Utils;

namespace Bytescout.PDFExtractor
{
	/// <summary>
	/// Makes a scanned PDF searchable: each page is rendered at <see cref="BaseTextExtractor.OCRResolution"/>,
	/// its words are recognized by the OCR engine, and an invisible text layer (Helvetica, each word
	/// stretched over its box) is appended to the page as an update of the source file.
	/// </summary>
	public class SearchablePDFMaker : BaseTextExtractor
	{
		public SearchablePDFMaker()
		{
		}

		public SearchablePDFMaker(string registrationName, string registrationKey)
			: base(registrationName, registrationKey)
		{
		}

		/// <summary>
		/// Recognizes the words of a page; boxes are in points from the page's top-left corner.
		/// </summary>
		internal List<OCRData> RecognizePage(int pageIndex)
		{
			CheckDocumentLoaded();
			if (!Directory.Exists(OCRLanguageDataFolder) || !File.Exists(Path.Combine(OCRLanguageDataFolder, OCRLanguage + ".traineddata")))
				throw new PDFExtractorException("OCR language data not found: " + Path.Combine(OCRLanguageDataFolder, OCRLanguage + ".traineddata"));

			PDFImageConverter page = PDFImageConverter.getImagePage(Document.Pages[pageIndex].Id, Document, PDFUtils.ImageType.png);
			page.ScaleFactor = OCRResolution / 72.0;
			double toPoints = 72.0 / OCRResolution;
			List<OCRData> words = new List<OCRData>();
			using (Bitmap bitmap = new Bitmap(new MemoryStream(page.Parse())))
			using (ImageOCR_T4 ocr = new ImageOCR_T4(OCRLanguageDataFolder, OCRMaximizeCPUUtilization))
			{
				bitmap.SetResolution(OCRResolution, OCRResolution);
				ocr.WhiteList = OCRWhiteList;
				ocr.BlackList = OCRBlackList;
				ocr.DisableAutoSegmentation = OCRDisableAutoSegmentation;
				foreach (OCRData word in ocr.RecognizeText(bitmap, OCRLanguage))
				{
					Rectangle b = word.Bounds;
					word.Text = word.Text.Trim();
					word.Bounds = new Rectangle((int)Math.Round(b.X * toPoints), (int)Math.Round(b.Y * toPoints), (int)Math.Round(b.Width * toPoints), (int)Math.Round(b.Height * toPoints));
					words.Add(word);
				}
			}
			page.Dispose();
			return words;
		}

		/// <summary>
		/// Writes the searchable copy of the loaded document to the stream.
		/// </summary>
		public void MakePDFSearchable(Stream outputStream)
		{
			CheckDocumentLoaded();
			int count = Document.Pages.Count;
			List<OCRData>[] pages = new List<OCRData>[count];
			for (int i = 0; i < count; i++)
			{
				pages[i] = RecognizePage(i);
				FireProgress(OngoingOperation.OCR, 90.0 * (i + 1) / count);
			}

			if (Document.Encrypted)
				throw new PDFExtractorException("Encrypted documents can't be made searchable.");
			MemoryStream source = new MemoryStream();
			Document.docstream.Position = 0;
			Document.docstream.CopyTo(source);

			PdfUpdateWriter writer = new PdfUpdateWriter(source.ToArray(), Document);
			int fontId = writer.Add("<</Type/Font/Subtype/Type1/BaseFont/Helvetica/Encoding/WinAnsiEncoding>>");
			int saveStateId = writer.AddStream("q");
			for (int i = 0; i < count; i++)
			{
				PDFPage page = Document.Pages[i];
				PDFDictionary dict = new PDFDictionary(page.Dictionary.ToString());
				StringBuilder layer = new StringBuilder("Q\nBT\n3 Tr\n");
				RectangleF box = PageBox(writer, page.Dictionary);
				foreach (OCRData word in pages[i])
					AppendText(layer, word.Text, box.Left + word.Bounds.X, box.Bottom - word.Bounds.Y - word.Bounds.Height * 0.8f, Math.Max(word.Bounds.Height, 4), word.Bounds.Width);
				if (IsDemo && i == 0)
				{
					layer.Append("0 Tr\n");
					AppendText(layer, RegInfo.GetDemoWarningString(), box.Left + 5, box.Bottom - 12, 8, 0);
				}
				layer.Append("ET");

				string contents = page.Dictionary["/Contents"];
				contents = contents == null ? "" : contents.Trim().StartsWith("[") ? contents.Trim().Trim('[', ']') : contents;
				dict["/Contents"] = "[" + saveStateId + " 0 R " + contents + " " + writer.AddStream(layer.ToString()) + " 0 R]";
				dict["/Resources"] = WithFont(writer, page.Dictionary, fontId);
				writer.Replace(page.Id, dict.ToString());
			}
			byte[] result = writer.Write();
			outputStream.Write(result, 0, result.Length);
			licenseManager.addPages(count);
			FireProgress(OngoingOperation.DocumentProcessing, 100);
		}

		/// <summary>
		/// Shows the text at (x, y) in PDF coordinates, stretched to the width when one is given.
		/// </summary>
		private static void AppendText(StringBuilder layer, string text, float x, float y, float size, float width)
		{
			byte[] codes = Encoding.GetEncoding(28591).GetBytes(text);
			float natural = 0;
			foreach (byte code in codes)
				natural += Math.Max(0, Helvetica.Width(new[] { code })) * size / 1000;
			float scale = width > 0 && natural > 0 ? 100 * width / natural : 100;
			StringBuilder literal = new StringBuilder();
			foreach (byte code in codes)
			{
				if (code == '(' || code == ')' || code == '\\')
					literal.Append('\\');
				literal.Append((char)code);
			}
			layer.AppendFormat(CultureInfo.InvariantCulture, "/BSOCR {0:0.##} Tf {1:0.##} Tz 1 0 0 1 {2:0.##} {3:0.##} Tm ({4}) Tj\n", size, scale, x, y, literal);
		}

		private static readonly PDFCore.Font.PDFFontMetrics Helvetica = new PDFCore.Font.Base14Fonts().Helvetica;

		/// <summary>
		/// The visible page box (CropBox, else MediaBox) in PDF coordinates.
		/// </summary>
		private RectangleF PageBox(PdfUpdateWriter writer, PDFDictionary page)
		{
			string box = writer.Inherited(page, "/CropBox") ?? writer.Inherited(page, "/MediaBox") ?? "[0 0 612 792]";
			string[] v = PDFUtils.PDFArrayToStringArray(Document.getObjectAsStringFromString(box));
			float x0 = PDFUtils.FloatParse(v[0]), y0 = PDFUtils.FloatParse(v[1]), x1 = PDFUtils.FloatParse(v[2]), y1 = PDFUtils.FloatParse(v[3]);
			return RectangleF.FromLTRB(Math.Min(x0, x1), Math.Min(y0, y1), Math.Max(x0, x1), Math.Max(y0, y1));
		}

		/// <summary>
		/// The page's resources (own or inherited) with the text layer's font added as /BSOCR.
		/// </summary>
		private string WithFont(PdfUpdateWriter writer, PDFDictionary page, int fontId)
		{
			string value = writer.Inherited(page, "/Resources");
			PDFDictionary resources = value == null ? new PDFDictionary("<<>>") : new PDFDictionary(Document.getDictionaryFromString(value).ToString());
			PDFDictionary fonts = resources["/Font"] == null ? new PDFDictionary("<<>>") : new PDFDictionary(Document.getDictionaryFromString(resources["/Font"]).ToString());
			fonts["/BSOCR"] = fontId + " 0 R";
			resources["/Font"] = fonts.ToString();
			return resources.ToString();
		}

		public void MakePDFSearchable(string outputFileName)
		{
			using (FileStream fs = File.Create(outputFileName))
				MakePDFSearchable(fs);
		}
	}
}
