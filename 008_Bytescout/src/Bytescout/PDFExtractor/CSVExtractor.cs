using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using PDFCore.Converter;

namespace Bytescout.PDFExtractor
{
	/// <summary>
	/// Extracts the page content as a grid of cells (rows and columns found by the layout
	/// analysis) and writes it as CSV.
	/// </summary>
	public class CSVExtractor : BaseTextExtractor
	{
		private string _csvSeparator = ",";

		public CSVExtractor()
		{
		}

		public CSVExtractor(string registrationName, string registrationKey)
			: base(registrationName, registrationKey)
		{
		}

		/// <summary>
		/// Cell separator; a comma by default.
		/// </summary>
		public string CSVSeparatorSymbol
		{
			get { return _csvSeparator; }
			set { _csvSeparator = value; }
		}

		/// <summary>
		/// Reads the cell grid of the page: one list of cell texts per row.
		/// </summary>
		internal List<string[]> GetTable(int pageIndex)
		{
			if (pageIndex < 0 || pageIndex >= Pages.Length)
				throw new ArgumentOutOfRangeException("pageIndex", "Invalid page index.");

			PDFConverterBase page = Pages[pageIndex];
			SetupExtractor(page);
			if (ApplyExtractionArea(page, ExtractionArea))
			{
				page.FilterByExtractionAreaOnParsing = true;
				page.ResetGroupedObjects();
			}

			List<string[]> rows = new List<string[]>();
			if (page.PrepareTableStructure())
			{
				for (int r = 0; r < page.TableArrayRowCount; r++)
				{
					string[] cells = new string[page.GetTableArrayColumnCountInRow(r)];
					for (int c = 0; c < cells.Length; c++)
						cells[c] = page.getPDFGroupContentAsString(r, c) ?? "";
					rows.Add(cells);
				}
			}
			return rows;
		}

		/// <summary>
		/// The rows of all pages, with the demo notice first while unregistered.
		/// </summary>
		internal List<string[]> GetDocumentTable(int startPage, int endPage)
		{
			List<string[]> rows = new List<string[]>();
			if (IsDemo)
				rows.Add(new string[] { RegInfo.GetDemoWarningString() });
			for (int i = startPage; i <= endPage; i++)
			{
				rows.AddRange(GetTable(i));
				FireProgress(OngoingOperation.DocumentProcessing, 100.0 * (i - startPage + 1) / (endPage - startPage + 1));
			}
			return rows;
		}

		public int GetCSVRowCount(int pageIndex)
		{
			return GetTable(pageIndex).Count;
		}

		public int GetCSVColumnCount(int pageIndex, int rowIndex)
		{
			return GetTable(pageIndex)[rowIndex].Length;
		}

		public string GetCSVCell(int pageIndex, int rowIndex, int columnIndex)
		{
			return GetTable(pageIndex)[rowIndex][columnIndex];
		}

		public string GetCSV()
		{
			CheckDocumentLoaded();
			return ToCSV(GetDocumentTable(0, Pages.Length - 1));
		}

		public string GetCSVFromPage(int pageIndex)
		{
			CheckDocumentLoaded();
			return ToCSV(GetDocumentTable(pageIndex, pageIndex));
		}

		public void SaveCSVToFile(string fileName)
		{
			string csv = GetCSV();
			try
			{
				File.WriteAllText(fileName, csv, Encoding.UTF8);
			}
			catch (Exception ex)
			{
				throw new PDFExtractorException("Failed to save CSV to specified file.", ex);
			}
		}

		public void SaveCSVToStream(Stream stream)
		{
			StreamWriter sw = new StreamWriter(stream, Encoding.UTF8);
			sw.Write(GetCSV());
			sw.Flush();
		}

		private string ToCSV(List<string[]> rows)
		{
			StringBuilder sb = new StringBuilder();
			foreach (string[] row in rows)
			{
				for (int c = 0; c < row.Length; c++)
				{
					if (c > 0)
						sb.Append(_csvSeparator);
					sb.Append(Quote(row[c]));
				}
				sb.Append("\r\n");
			}
			return sb.ToString();
		}

		private string Quote(string cell)
		{
			cell = cell.Trim();
			if (cell.IndexOf('"') >= 0 || cell.Contains(_csvSeparator) || cell.IndexOf('\n') >= 0 || cell.IndexOf('\r') >= 0)
				return "\"" + cell.Replace("\"", "\"\"") + "\"";
			return cell;
		}
	}
}
