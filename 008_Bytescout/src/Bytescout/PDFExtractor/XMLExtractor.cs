using System;
using System.Drawing.Imaging;
using System.Globalization;
using System.Text;
using System.Xml;

namespace Bytescout.PDFExtractor
{
	/// <summary>
	/// PDF to XML: a page element holding its rows, their columns and the text of each cell with its
	/// font and box. JSONExtractor's legacy output is this tree converted; TextComparer compares it.
	/// Only the members those callers use.
	/// </summary>
	public class XMLExtractor : BaseTextExtractor
	{
		public XMLExtractor()
		{
		}

		public XMLExtractor(string registrationName, string registrationKey)
			: base(registrationName, registrationKey)
		{
		}

		public string GetXMLFromPage(int pageIndex)
		{
			if (pageIndex < 0 || pageIndex >= PagesInternal.Count)
				throw new ArgumentOutOfRangeException("pageIndex", "Invalid page index.");
			XmlDocument document = new XmlDocument();
			XmlElement documentElem = document.CreateElement("document");
			document.AppendChild(documentElem);
			documentElem.AppendChild(ExtractPageXML(this, PagesInternal[pageIndex], null, document, pageIndex, false, false, false, false, false, null));
			return document.OuterXml;
		}

		internal class XmlImageOptions
		{
			public string OutputFileName;
			public PageImages PageImage;
			public bool SaveBase64;
			public OutputImageFormat ImageFormat;
			public string ImageFolder;
		}

		internal static XmlElement ExtractPageXML(BaseTextExtractor extractor, ContentReader page, XmlImageOptions imageOptions,
			XmlDocument document, int pageIndex, bool keepOriginalFontNames, bool allowStandalonePunctuation, bool saveVectors,
			bool detectUnderline, bool detectStrikeout, StringBuilder rawText)
		{
			if (imageOptions != null)
				throw new NotSupportedException("Page images are not written by this build.");
			if (saveVectors)
				throw new NotSupportedException("Vector objects are not read by this build.");

			extractor.PrepareReader(page);
			extractor.ApplyExtractionArea(page, extractor.ExtractionAreaInternal.IsEmpty
				? new System.Drawing.RectangleF(0, 0, (float)page.PageWidthPoints, (float)page.PageHeightPoints)
				: extractor.ExtractionAreaInternal);
			page.KeepOriginalFontNames = keepOriginalFontNames;
			page.AllowStandalonePunctuation = allowStandalonePunctuation;
			page.DetectUnderlineTextStyle = detectUnderline;
			page.DetectStrikeoutTextStyle = detectStrikeout;
			page.TryDetectTable(false);

			XmlElement pageElem = document.CreateElement("page");
			pageElem.SetAttribute("index", pageIndex.ToString(CultureInfo.InvariantCulture));
			for (int row = 0; row < page.CellRowCount; row++)
			{
				XmlElement rowElem = document.CreateElement("row");
				for (int col = 0; col < page.GetCellCount(row); col++)
				{
					CellEntry cell = page.GetItem(row, col);
					string text = page.GetVerticalGroupText(cell, false, false) ?? "";
					if (extractor.TrimSpaces)
						text = text.Trim();
					if (rawText != null)
						rawText.Append(text).Append(' ');
					XmlElement textElem = document.CreateElement("text");
					if (cell != null && text.Length > 0)
					{
						textElem.SetAttribute("fontName", page.GetFontName(cell));
						textElem.SetAttribute("fontSize", page.GetFontSize(cell).ToString("F1", CultureInfo.InvariantCulture));
						textElem.SetAttribute("x", cell.Target.X.ToString("F", CultureInfo.InvariantCulture));
						textElem.SetAttribute("y", cell.Target.Y.ToString("F", CultureInfo.InvariantCulture));
						textElem.SetAttribute("width", cell.Target.Width.ToString("F", CultureInfo.InvariantCulture));
						textElem.SetAttribute("height", cell.Target.Height.ToString("F", CultureInfo.InvariantCulture));
					}
					textElem.InnerText = text;
					XmlElement colElem = document.CreateElement("column");
					colElem.AppendChild(textElem);
					rowElem.AppendChild(colElem);
				}
				pageElem.AppendChild(rowElem);
			}
			if (!extractor.OcrSessionState.IsLicensed)
				pageElem.SetAttribute("info", extractor.OcrSessionState.GetInfo());
			return pageElem;
		}

		internal static ImageFormat GetImageFormat(OutputImageFormat format)
		{
			switch (format)
			{
				case OutputImageFormat.JPEG: return ImageFormat.Jpeg;
				case OutputImageFormat.GIF: return ImageFormat.Gif;
				case OutputImageFormat.BMP: return ImageFormat.Bmp;
				default: return ImageFormat.Png;
			}
		}

		internal static string GetImageExtension(OutputImageFormat format)
		{
			return format == OutputImageFormat.JPEG ? "jpg" : format.ToString().ToLowerInvariant();
		}
	}
}
