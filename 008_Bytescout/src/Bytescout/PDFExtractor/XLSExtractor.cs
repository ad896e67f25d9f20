using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Bytescout.Spreadsheet;

namespace Bytescout.PDFExtractor
{
	/// <summary>
	/// Writes the cell grid of the pages (as <see cref="CSVExtractor"/> finds it) to an XLS or
	/// XLSX workbook: a worksheet per page, or all pages on one sheet.
	/// </summary>
	public class XLSExtractor : CSVExtractor
	{
		public XLSExtractor()
		{
		}

		public XLSExtractor(string registrationName, string registrationKey)
			: base(registrationName, registrationKey)
		{
		}

		public SpreadseetOutputFormat OutputFormat { get; set; } = SpreadseetOutputFormat.XLS;

		/// <summary>
		/// Numeric cell text becomes a number cell.
		/// </summary>
		public bool AutoDetectNumbers { get; set; } = true;

		/// <summary>
		/// A worksheet per page when true; one worksheet for all pages otherwise.
		/// </summary>
		public bool PageToWorksheet { get; set; } = true;

		public void SaveToXLSFile(string fileName)
		{
			CheckDocumentLoaded();
			using (Spreadsheet.Spreadsheet document = MakeWorkbook())
			{
				try
				{
					if (OutputFormat == SpreadseetOutputFormat.XLSX)
						document.SaveAsXLSX(fileName);
					else
						document.SaveAsXLS(fileName);
				}
				catch (Exception ex)
				{
					throw new PDFExtractorException("Failed to save spreadsheet to specified file.", ex);
				}
			}
		}

		internal Spreadsheet.Spreadsheet MakeWorkbook()
		{
			Spreadsheet.Spreadsheet document = new Spreadsheet.Spreadsheet();
			Worksheet sheet = null;
			int row = 0;
			for (int i = 0; i < Pages.Length; i++)
			{
				if (sheet == null || PageToWorksheet)
				{
					sheet = document.Workbook.Worksheets.Add(PageToWorksheet ? "Page " + (i + 1) : "Sheet1");
					row = 0;
					if (IsDemo)
						sheet.Cell(row++, 0).Value = RegInfo.GetDemoWarningString();
				}
				foreach (string[] cells in GetTable(i))
				{
					for (int c = 0; c < cells.Length; c++)
						sheet.Cell(row, c).Value = CellValue(cells[c].Trim());
					row++;
				}
				FireProgress(OngoingOperation.DocumentProcessing, 100.0 * (i + 1) / Pages.Length);
			}
			if (sheet == null)
				document.Workbook.Worksheets.Add("Sheet1");
			return document;
		}

		/// <summary>
		/// A number when <see cref="AutoDetectNumbers"/> is set and the whole text reads as one
		/// (thousands separators allowed); the text otherwise.
		/// </summary>
		internal object CellValue(string text)
		{
			double number;
			if (AutoDetectNumbers && text.Length > 0
				&& double.TryParse(text, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out number))
				return number;
			return text;
		}
	}
}
