using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Bytescout.Spreadsheet;

/// <summary>
/// Reads a CSV/TXT file into one worksheet: fields split by the delimiter, double-quoted
/// fields may hold delimiters, line breaks and doubled quotes; numbers stay numbers.
/// </summary>
internal class CsvWorkbookReader : IDisposable
{
	private TextReader reader;
	private string delimiter = ",";

	public CsvWorkbookReader(string fileName, Encoding encoding)
	{
		reader = new StreamReader(fileName, encoding ?? Encoding.Default, true);
	}

	public CsvWorkbookReader(Stream stream) : this(stream, Encoding.Default)
	{
	}

	public CsvWorkbookReader(Stream stream, Encoding encoding)
	{
		reader = new StreamReader(stream, encoding ?? Encoding.Default, true);
	}

	public string Delimiter
	{
		get { return delimiter; }
		set { delimiter = String.IsNullOrEmpty(value) ? "," : value; }
	}

	/// <summary>Reads the data into a new workbook with one sheet.</summary>
	public Workbook ReadFromStream(Spreadsheet spreadsheet)
	{
		Workbook workbook = new Workbook(spreadsheet);
		Worksheet worksheet = workbook.Worksheets.Add("Sheet1");
		FillWorksheet(worksheet);
		return workbook;
	}

	/// <summary>Puts the rows of the data into the worksheet, starting at A1.</summary>
	public void FillWorksheet(Worksheet worksheet)
	{
		string text = reader.ReadToEnd();
		int row = 0;
		int column = 0;
		int i = 0;
		StringBuilder field = new StringBuilder();
		bool quoted = false;
		bool wasQuoted = false;
		while (i <= text.Length)
		{
			bool end = i == text.Length;
			if (!end && quoted)
			{
				if (text[i] == '"')
				{
					if (i + 1 < text.Length && text[i + 1] == '"')
					{
						field.Append('"');
						i += 2;
						continue;
					}
					quoted = false;
					i++;
					continue;
				}
				field.Append(text[i]);
				i++;
				continue;
			}
			if (!end && text[i] == '"' && field.Length == 0 && !wasQuoted)
			{
				quoted = true;
				wasQuoted = true;
				i++;
				continue;
			}
			bool isDelimiter = !end && String.CompareOrdinal(text, i, delimiter, 0, delimiter.Length) == 0;
			bool isLineEnd = !end && (text[i] == '\r' || text[i] == '\n');
			if (end || isDelimiter || isLineEnd)
			{
				if (!(end && column == 0 && field.Length == 0 && !wasQuoted))
					SetValue(worksheet, row, column, field.ToString(), wasQuoted);
				field.Length = 0;
				wasQuoted = false;
				if (end)
					break;
				if (isDelimiter)
				{
					column++;
					i += delimiter.Length;
					continue;
				}
				if (text[i] == '\r' && i + 1 < text.Length && text[i + 1] == '\n')
					i++;
				i++;
				row++;
				column = 0;
				continue;
			}
			field.Append(text[i]);
			i++;
		}
	}

	private static void SetValue(Worksheet worksheet, int row, int column, string value, bool quoted)
	{
		if (value.Length == 0 && !quoted)
			return;
		double number;
		if (!quoted && double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
			worksheet.Cell(row, column).Value = number;
		else
			worksheet.Cell(row, column).Value = value;
	}

	public void Dispose()
	{
		if (reader != null)
		{
			reader.Dispose();
			reader = null;
		}
	}
}
