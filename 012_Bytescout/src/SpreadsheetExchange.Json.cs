using System;
using Bytescout.Spreadsheet;
using Newtonsoft.Json;

internal partial class SpreadsheetExchange
{
	#region Json

	/// <summary>
	/// Returns JSON encoded string built from data of the spreadsheet.
	/// Use this method to read data from the worksheet specified by index.
	/// </summary>
	public string ReadJsonFromSheetIndex(int indexOfWorksheet)
	{
		Worksheet wks = Spreadsheet.Workbook.Worksheets[indexOfWorksheet];
		if (wks == null)
		{
			throw new ArgumentOutOfRangeException("indexOfWorksheet");
		}

		return ReadJsonFromSheet(wks);
	}

	/// <summary>
	/// Returns JSON encoded string built from data of the spreadsheet.
	/// Use this method to read data from the worksheet by object.
	/// </summary>
	private string ReadJsonFromSheet(Worksheet wks)
	{
		if (wks == null)
		{
			throw new ArgumentNullException("wks");
		}

		System.Data.DataTable tbl = new System.Data.DataTable(wks.Name);
		for (int j = wks.UsedRangeColumnMin; j <= wks.UsedRangeColumnMax; j++)
		{
			tbl.Columns.Add(string.Format("column{0}", j));
		}

		// copy data to the table
		for (int j = wks.UsedRangeRowMin; j <= wks.UsedRangeRowMax; j++)
		{
			System.Data.DataRow rw = tbl.NewRow();
			for (int i = wks.UsedRangeColumnMin; i <= wks.UsedRangeColumnMax; i++)
			{
				object value = wks.Cell(j, i).Value;
				rw[i - wks.UsedRangeColumnMin] = value != null ? value.ToString() : null;
			}
			tbl.Rows.Add(rw);
		}

		// convert worksheet to JSON string
		return SerializeDataTable(tbl);
	}

	private string SerializeDataTable(System.Data.DataTable tbl)
	{
		return JsonConvert.SerializeObject(tbl, Formatting.Indented);
	}

	#endregion
}
