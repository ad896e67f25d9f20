using System;
using System.Collections.Generic;
using System.Collections;
using System.Data;
using System.IO;

using Bytescout.Spreadsheet;

using Newtonsoft.Json.Linq;


/// <summary>
/// This class encapsulates Bytescout.Spreadsheet.Spreadsheet to provide instance methods to write and read the spreadsheet data in various formats.
/// </summary>
class SpreadsheetBridge
{
	// reference to the internal Spreadsheet object
	private Spreadsheet _spreadsheet;

	public SpreadsheetBridge()
	{
	}

	public SpreadsheetBridge(Spreadsheet spreadsheet)
		: this()
	{
		if (spreadsheet == null)
		{
			throw new ArgumentNullException("spreadsheet");
		}
		else
		{
			_spreadsheet = spreadsheet;
		}
	}

	public Spreadsheet Spreadsheet
	{
		get
		{
			if (_spreadsheet == null)
			{
				throw new NullReferenceException("The spreadsheet object is not defined or accidentally got NULL value.");
			}
			return _spreadsheet;
		}
		set
		{
			if (value == null)
			{
				throw new ArgumentNullException("value");
			}
			_spreadsheet = value;
		}
	}

	#region Lists

	/// <summary>
	/// Write two dimensional string array to the first worksheet.
	/// </summary>
	/// <param name="oneDArray"></param>
	public void WriteListToFirstSheet(IList oneDArray)
	{
		if (Spreadsheet.Worksheets.Count == 0)
		{
			Spreadsheet.Worksheets.Add();
		}
		WriteListToSheetIndex(oneDArray, 0);
	}

	/// <summary>
	/// Write two dimensional string array to a worksheet specified by index.
	/// </summary>
	/// <param name="oneDArray"></param>
	/// <param name="indexOfWorksheet"></param>
	public void WriteListToSheetIndex(IList oneDArray, int indexOfWorksheet)
	{
		if (oneDArray == null)
		{
			throw new ArgumentNullException("oneDArray");
		}

		Worksheet ws = Spreadsheet.Workbook.Worksheets[indexOfWorksheet];
		if (ws == null)
		{
			throw new ArgumentOutOfRangeException("indexOfWorksheet");
		}

		WriteListToSheet(oneDArray, ws);
	}

	/// <summary>
	/// Write two dimensional string array to a worksheet specified by name.
	/// </summary>
	/// <param name="oneDArray"></param>
	/// <param name="worksheetName"></param>
	public void WriteListToSheetName(IList oneDArray, string worksheetName)
	{
		if (oneDArray == null)
		{
			throw new ArgumentNullException("oneDArray");
		}

		Worksheet ws = Spreadsheet.Workbook.Worksheets[worksheetName];
		if (ws == null)
		{
			throw new ArgumentOutOfRangeException("indexOfWorksheet");
		}

		WriteListToSheet(oneDArray, ws);
	}

	/// <summary>
	/// Write two dimensional string array to a worksheet specified by link.
	/// 
	/// Note: the method should not be public, because actual implementation
	/// checks for two dimensional array first.
	/// </summary>
	/// <param name="oneDArray"></param>
	/// <param name="wks"></param>
	private void WriteListToSheet(IList oneDArray, Worksheet wks)
	{
		if (oneDArray == null)
		{
			throw new ArgumentNullException("oneDArray");
		}

		if (wks == null)
		{
			throw new ArgumentNullException("wks");
		}

		string[,] twoDArray = oneDArray as string[,];
		if (twoDArray == null)
		{
			throw new ArgumentException("Argument could only be string[,]", "oneDArray");
		}

		for (int r = 0; r < twoDArray.GetLength(0); r++)
		{
			for (int c = 0; c < twoDArray.GetLength(1); c++)
			{
				wks.Cell(r, c).Value = twoDArray[r, c];
			}
		}
	}

	/// <summary>
	/// Fill the passed two dimensional string array with data of the first worksheet.
	/// </summary>
	/// <param name="oneDArray"></param>
	public void ReadListFromFirstSheet(IList oneDArray)
	{
		ReadListFromSheetIndex(oneDArray, 0);
	}

	/// <summary>
	/// Fill the passed two dimensional string array with data of the worksheet specified by name.
	/// </summary>
	/// <param name="oneDArray"></param>
	/// <param name="worksheetName"></param>
	public void ReadListFromSheetName(IList oneDArray, string worksheetName)
	{
		if (oneDArray == null)
		{
			throw new ArgumentNullException("oneDArray");
		}

		Worksheet ws = Spreadsheet.Workbook.Worksheets[worksheetName];
		if (ws == null)
		{
			throw new ArgumentOutOfRangeException("worksheetName");
		}

		ReadListFromSheet(oneDArray, ws);
	}

	/// <summary>
	/// Fill the passed two dimensional string array with data of the worksheet specified by index.
	/// </summary>
	/// <param name="oneDArray"></param>
	/// <param name="indexOfWorksheet"></param>
	public void ReadListFromSheetIndex(IList oneDArray, int indexOfWorksheet)
	{
		if (oneDArray == null)
		{
			throw new ArgumentNullException("oneDArray");
		}

		Worksheet ws = Spreadsheet.Workbook.Worksheets[indexOfWorksheet];
		if (ws == null)
		{
			throw new ArgumentOutOfRangeException("indexOfWorksheet");
		}

		ReadListFromSheet(oneDArray, ws);
	}

	/// <summary>
	/// Fill the passed two dimensional string array with data of the worksheet specified by link.
	/// </summary>
	/// <param name="oneDArray"></param>
	/// <param name="wks"></param>
	private void ReadListFromSheet(IList oneDArray, Worksheet wks)
	{
		if (oneDArray == null)
		{
			throw new ArgumentNullException("oneDArray");
		}

		if (wks == null)
		{
			throw new ArgumentNullException("wks");
		}

		string[,] twoDArray = oneDArray as string[,];
		if (twoDArray == null)
		{
			throw new ArgumentException("Argument could only be string[,]", "oneDArray");
		}

		for (int r = 0; r < twoDArray.GetLength(0); r++)
		{
			for (int c = 0; c < twoDArray.GetLength(1); c++)
			{
				object value = wks.Cell(r, c).Value;
				if (value != null)
				{
					twoDArray[r, c] = value.ToString();
				}
				else
				{
					twoDArray[r, c] = null;
				}
			}
		}
	}

	#endregion

	#region Jagged arrays

	/// <summary>
	/// Write array of arrays into the first worksheet, organized by rows, i.e. {row0[], row2[], row3[], ...}
	/// </summary>
	/// <param name="twoDRectangularArray"></param>
	public void WriteJaggedToFirstSheet(string[][] twoDRectangularArray)
	{
		if (Spreadsheet.Worksheets.Count == 0)
		{
			Spreadsheet.Worksheets.Add();
		}
		WriteJaggedToSheetIndex(twoDRectangularArray, 0);
	}

	/// <summary>
	/// Write array of arrays into specified worksheet, organized by rows, i.e. {row0[], row2[], row3[], ...}
	/// </summary>
	/// <param name="twoDRectangularArray"></param>
	public void WriteJaggedToSheetIndex(string[][] twoDRectangularArray, int indexOfWorksheet)
	{
		if (twoDRectangularArray == null)
		{
			throw new ArgumentNullException("twoD");
		}

		Worksheet wks = Spreadsheet.Workbook.Worksheets[indexOfWorksheet];
		if (wks == null)
		{
			throw new ArgumentOutOfRangeException("indexOfWorksheet");
		}
		WriteJaggedToSheet(twoDRectangularArray, wks);
	}


	/// <summary>
	/// Write array of arrays into the worksheet specified by name, organized by rows, i.e. {row0[], row2[], row3[], ...}
	/// </summary>
	/// <param name="twoDRectangularArray"></param>
	public void WriteJaggedToSheetName(string[][] twoDRectangularArray, string worksheetName)
	{
		if (twoDRectangularArray == null)
		{
			throw new ArgumentNullException("twoD");
		}

		Worksheet wks = Spreadsheet.Workbook.Worksheets[worksheetName];
		if (wks == null)
		{
			throw new ArgumentOutOfRangeException("worksheetName");
		}
		WriteJaggedToSheet(twoDRectangularArray, wks);
	}

	/// <summary>
	/// Write array of arrays into the specified worksheet, organized by rows, i.e. {row0[], row2[], row3[], ...}
	/// </summary>
	/// <param name="twoDRectangularArray"></param>
	private void WriteJaggedToSheet(string[][] twoDRectangularArray, Worksheet wks)
	{
		if (twoDRectangularArray == null)
		{
			throw new ArgumentNullException("twoDSquareArray");
		}

		if (wks == null)
		{
			throw new ArgumentNullException("wks");
		}

		// write out array
		for (int r = 0; r < twoDRectangularArray.GetLength(0); r++)
		{
			int width = twoDRectangularArray[r].GetLength(0);
			for (int c = 0; c < width; c++)
			{
				wks.Cell(r, c).Value = twoDRectangularArray[r][c];
			}
		}
	}


	public string[][] ReadJaggedFromFirstSheet()
	{
		return ReadJaggedFromSheetIndex(0);
	}

	public string[][] ReadJaggedFromSheetName(string worksheetName)
	{
		Worksheet wks = Spreadsheet.Workbook.Worksheets[worksheetName];
		if (wks == null)
		{
			throw new ArgumentOutOfRangeException("worksheetName");
		}

		return ReadJaggedFromSheet(wks);
	}

	public string[][] ReadJaggedFromSheetIndex(int indexOfWorksheet)
	{
		Worksheet wks = Spreadsheet.Workbook.Worksheets[indexOfWorksheet];
		if (wks == null)
		{
			throw new ArgumentOutOfRangeException("indexOfWorksheet");
		}

		return ReadJaggedFromSheet(wks);

	}

	private string[][] ReadJaggedFromSheet(Worksheet wks)
	{
		if (wks == null)
		{
			throw new ArgumentNullException("wks");
		}

		string[][] res = new string[wks.NotEmptyRowMax + 1][];

		// range may not start from A1, thats why we run through rows up to last non empty row
		for (int row = 0; row < res.GetLength(0); row++)
		{
			Row r = wks.Rows[row];

			int rowMax = r.ColumnMax;

			// allocate memory for row
			res[row] = new string[rowMax + 1];

			// copy values
			for (int col = 0; col <= rowMax; col++)
			{
				object value = wks.Cell(row, col).Value;
				if (value != null)
				{
					res[row][col] = value.ToString();
				}
				else
				{
					res[row][col] = null;
				}
			}
		}

		return res;
	}

	#endregion

	#region Rectangular arrays

	/// <summary>
	/// Write two dimensional array into the first worksheet.
	/// </summary>
	/// <param name="twoDSquareArray"></param>
	public void WriteMatrixToFirstSheet(string[,] twoDSquareArray)
	{
		if (Spreadsheet.Worksheets.Count == 0)
		{
			Spreadsheet.Worksheets.Add();
		}
		WriteMatrixToSheetIndex(twoDSquareArray, 0);
	}

	/// <summary>
	/// Write two dimensional array into the worksheet specified by index.
	/// </summary>
	/// <param name="twoDSquareArray"></param>
	public void WriteMatrixToSheetIndex(string[,] twoDSquareArray, int indexOfWorksheet)
	{
		if (twoDSquareArray == null)
		{
			throw new ArgumentNullException("twoD");
		}

		Worksheet wks = Spreadsheet.Workbook.Worksheets[indexOfWorksheet];
		if (wks == null)
		{
			throw new ArgumentOutOfRangeException("indexOfWorksheet");
		}
		WriteMatrixToSheet(twoDSquareArray, wks);
	}

	/// <summary>
	/// Write two dimensional array into the worksheet specified by name.
	/// </summary>
	/// <param name="twoDSquareArray"></param>
	public void WriteMatrixToSheetName(string[,] twoDSquareArray, string worksheetName)
	{
		if (twoDSquareArray == null)
		{
			throw new ArgumentNullException("twoD");
		}

		Worksheet wks = Spreadsheet.Workbook.Worksheets[worksheetName];
		if (wks == null)
		{
			throw new ArgumentOutOfRangeException("worksheetName");
		}
		WriteMatrixToSheet(twoDSquareArray, wks);
	}

	/// <summary>
	/// Write two dimensional array into the specified worksheet.
	/// </summary>
	/// <param name="twoDSquareArray"></param>
	private void WriteMatrixToSheet(string[,] twoDSquareArray, Worksheet wks)
	{
		if (twoDSquareArray == null)
		{
			throw new ArgumentNullException("twoDSquareArray");
		}

		if (wks == null)
		{
			throw new ArgumentNullException("wks");
		}


		// write out array
		for (int r = 0; r < twoDSquareArray.GetLength(0); r++)
		{
			for (int c = 0; c < twoDSquareArray.GetLength(1); c++)
			{
				wks.Cell(r, c).Value = twoDSquareArray[r, c];
			}
		}
	}

	/// <summary>
	/// Returns two dimensional array, organized by rows.
	/// Use this method to read data from the first worksheet.
	/// </summary>
	/// <returns></returns>
	public string[,] ReadMatrixFromFirstSheet()
	{
		return ReadMatrixFromSheetIndex(0);
	}

	/// <summary>
	/// Returns two dimensional array, organized by rows.
	/// Use this method to read data from the worksheet specified by name.
	/// </summary>
	/// <returns></returns>
	public string[,] ReadMatrixFromSheetName(string worksheetName)
	{
		Worksheet wks = Spreadsheet.Workbook.Worksheets[worksheetName];
		if (wks == null)
		{
			throw new ArgumentOutOfRangeException("worksheetName");
		}

		return ReadMatrixFromSheet(wks);
	}

	/// <summary>
	/// Returns two dimensional array, organized by rows.
	/// Use this method to read data from the worksheet specified by index.
	/// </summary>
	/// <returns></returns>
	public string[,] ReadMatrixFromSheetIndex(int indexOfWorksheet)
	{
		Worksheet wks = Spreadsheet.Workbook.Worksheets[indexOfWorksheet];
		if (wks == null)
		{
			throw new ArgumentOutOfRangeException("indexOfWorksheet");
		}

		return ReadMatrixFromSheet(wks);
	}


	/// <summary>
	/// Returns two dimensional array, organized by rows.
	/// Use this method to read data from the worksheet specified by object.
	/// </summary>
	/// <returns></returns>
	private string[,] ReadMatrixFromSheet(Worksheet wks)
	{
		if (wks == null)
		{
			throw new ArgumentNullException("wks");
		}

		string[,] res = new string[wks.NotEmptyRowMax + 1, wks.NotEmptyColumnMax + 1];

		// range may not start from A1, thats why we run through rows up to last non empty row
		for (int r = 0; r < res.GetLength(0); r++)
		{
			for (int c = 0; c < res.GetLength(1); c++)
			{
				object value = wks.Cell(r, c).Value;
				if (value != null)
				{
					res[r, c] = value.ToString();
				}
				else
				{
					res[r, c] = null;
				}
			}
		}

		return res;
	}

	#endregion

	#region DataTable

	public void WriteDataTableToFirstSheet(DataTable table)
	{
		if (table == null)
		{
			throw new ArgumentNullException("table");
		}

		if (table.TableName == string.Empty)
		{
			throw new ArgumentException("The DataTable should have table name assigned.", "table");
		}

		// Get or add new worksheet.
		Worksheet wks;
		if (Spreadsheet.Worksheets.Count == 1 && Spreadsheet.Worksheets[0].IsEmpty)
		{
			wks = Spreadsheet.Worksheets[0];
		}
		else
		{
			wks = Spreadsheet.Worksheets.Add();
		}

		// write data
		WriteDataTableToSheet(table, wks, 1048576);
	}

	public void WriteDataTableWithRowLimit(DataTable table, UInt32 maxRowsPerWorksheet)
	{
		if (table == null)
		{
			throw new ArgumentNullException("table");
		}

		if (table.TableName == string.Empty)
		{
			throw new ArgumentException("The DataTable should have table name assigned.", "table");
		}

		// Get or add new worksheet.
		Worksheet wks;
		if (Spreadsheet.Worksheets.Count == 1 && Spreadsheet.Worksheets[0].IsEmpty)
		{
			wks = Spreadsheet.Worksheets[0];
		}
		else
		{
			wks = Spreadsheet.Worksheets.Add();
		}

		// write data
		WriteDataTableToSheet(table, wks, maxRowsPerWorksheet);
	}

	public int WriteDataTableToSheetName(System.Data.DataTable table, string worksheetName)
	{
		Worksheet wks = Spreadsheet.Workbook.Worksheets[worksheetName];
		if (wks == null)
		{
			throw new ArgumentOutOfRangeException("indexOfWorksheet");
		}
		return WriteDataTableToSheet(table, wks, 1048576);
	}

	public int WriteDataTableToSheetIndex(System.Data.DataTable table, int indexOfWorksheet)
	{
		Worksheet wks = Spreadsheet.Workbook.Worksheets[indexOfWorksheet];
		if (wks == null)
		{
			throw new ArgumentOutOfRangeException("indexOfWorksheet");
		}
		return WriteDataTableToSheet(table, wks, 1048576);
	}

	/// <summary>
	/// Write the System.Data.DataTable object to the worksheet specified.
	/// </summary>
	/// <param name="table"></param>
	/// <param name="wks"></param>
	private int WriteDataTableToSheet(System.Data.DataTable table, Worksheet wks, UInt32 maxRowsPerWorksheet)
	{
		if (table == null)
		{
			throw new ArgumentNullException("table");
		}

		if (wks == null)
		{
			throw new ArgumentNullException("wks");
		}

		int writeRow = 0;

		int extraWorksheetIndex = 1;

		if (maxRowsPerWorksheet < 1)  maxRowsPerWorksheet = 1048576;

		// write table data to worksheet
		for (int r = 0; r < table.Rows.Count; r++)
		{
			// add new worksheet if needed data exceeds max rows per worksheet
			if (r > 0 && r % maxRowsPerWorksheet == 0)
			{
				wks = wks.Parent.Spreadsheet.Worksheets.Add(table.TableName + "_" + (r / maxRowsPerWorksheet + 1).ToString());
				writeRow = 0;
				extraWorksheetIndex++;
			}

            // Note. Do not output columns headers - we should have data.

			// write data
			for (int c = 0; c < table.Columns.Count; c++)
			{
				wks.Cell(writeRow, c).Value = table.Rows[r][c];
			}

			writeRow++;
		}

		return extraWorksheetIndex;
	}

	public DataTable ReadDataTableFromFirstSheet()
	{
		return ReadDataTableFromSheetIndex(0, false);
	}

	/// <summary>
	/// Get block of data from worksheet with specified index and create DataTable object for it.
	/// </summary>
	/// <param name="indexOfWorksheet"></param>
	/// <returns></returns>
	public DataTable ReadDataTableFromSheetIndex(int indexOfWorksheet, bool hasHeaderLine)
	{
		Worksheet wks = Spreadsheet.Workbook.Worksheets[indexOfWorksheet];
		if (wks == null)
		{
			throw new ArgumentOutOfRangeException("indexOfWorksheet");
		}

		return ReadDataTableFromSheet(wks, hasHeaderLine);
	}

	/// <summary>
	/// Get block of data from worksheet with specified name and create DataTable object for it.
	/// </summary>
	/// <param name="worksheetName"></param>
	/// <returns></returns>
	public DataTable ReadDataTableFromSheetName(string worksheetName, bool hasHeaderLine)
	{
		Worksheet wks = Spreadsheet.Workbook.Worksheets[worksheetName];
		if (wks == null)
		{
			throw new ArgumentOutOfRangeException("indexOfWorksheet");
		}

		return ReadDataTableFromSheet(wks, hasHeaderLine);
	}

	private DataTable ReadDataTableFromSheet(Worksheet wks, bool hasHeaderLine)
	{
		if (wks == null)
		{
			throw new ArgumentNullException("wks");
		}

		DataTable tbl = new DataTable();
		// use worksheet name for DataTable
		tbl.TableName = wks.Name;

		// put columns
		for (int c = 0; c < wks.NotEmptyColumnMax + 1; c++)
		{
			System.Data.DataColumn col = tbl.Columns.Add();
		}

		int r = 0;
		if (hasHeaderLine)
		{
			r = 1;

			// put columns captions
			for (int c = 0; c < tbl.Columns.Count; c++)
			{
				tbl.Columns[c].Caption = wks.Cell(0, c).ValueAsString;
			}
		}

		// put table data
		for (; r < wks.NotEmptyRowMax + 1; r++)
		{
			object[] row = new object[wks.NotEmptyColumnMax + 1];
			for (int c = 0; c < tbl.Columns.Count; c++)
			{
				object val = wks.Cell(r, c).Value;
				row[c] = val;
			}
			tbl.Rows.Add(row);
		}

		return tbl;
	}

	#endregion

	#region DataSet

	public void WriteDataSet(DataSet set)
	{
		if (set == null)
		{
			throw new ArgumentNullException("set");
		}

		// create fresh spreadsheet with worksheet created for each table in the DataSet object
		Spreadsheet.Worksheets.DeleteAll();
		for (int tI = 0; tI < set.Tables.Count; tI++)
		{
			Worksheet wks = Spreadsheet.Worksheets.Add(set.Tables[tI].TableName);
			WriteDataTableToSheet(set.Tables[tI], wks, 1048576);
		}
	}

	public void WriteDataSetWithRowLimit(DataSet set, UInt32 maxRowsPerWorksheet)
	{
		if (set == null)
		{
			throw new ArgumentNullException("set");
		}

		// create fresh spreadsheet with worksheet created for each table in the DataSet object
		Spreadsheet.Worksheets.DeleteAll();
		for (int tI = 0; tI < set.Tables.Count; tI++)
		{
			Worksheet wks = Spreadsheet.Worksheets.Add(set.Tables[tI].TableName);
			WriteDataTableToSheet(set.Tables[tI], wks, maxRowsPerWorksheet);
		}
	}

	/// <summary>
	/// Add a DataTable object for each worksheet to the DataSet object.
	/// </summary>
	/// <param name="set"></param>
	/// <param name="hasHeaderLine"></param>
	public void FillDataSetFromWorkbook(DataSet set, bool hasHeaderLine)
	{
		if (set == null)
		{
			throw new ArgumentNullException("set");
		}

		for (int i = 0; i < Spreadsheet.Worksheets.Count; i++)
		{
			DataTable t = ReadDataTableFromSheetIndex(i, hasHeaderLine);
			set.Tables.Add(t);
		}
	}


	/// <summary>
	/// Create and returns DataSet object with data grabbed from the Spreadsheet.
	/// </summary>
	/// <returns></returns>
	public DataSet ReadWorkbookAsDataSet()
	{
		DataSet core = new DataSet();
		FillDataSetFromWorkbook(core, false);
		return core;
	}

	#endregion

	#region Json

	// write json data to worksheet cells
	public void WriteJsonToFirstSheet(string jsonString)
	{
		if (Spreadsheet.Worksheets.Count == 0)
		{
			Spreadsheet.Worksheets.Add();
		}
		WriteJsonToSheetIndex(jsonString, 0);
	}

	// write json data to worksheet cells
	public void WriteJsonToSheetIndex(string jsonString, int indexOfWorksheet)
	{
		if (string.IsNullOrEmpty(jsonString))
		{
			throw new ArgumentNullException("Passed argument is 'null' or empty.");
		}

		Worksheet wks = Spreadsheet.Workbook.Worksheets[indexOfWorksheet];
		if (wks == null)
		{
			throw new ArgumentOutOfRangeException("indexOfWorksheet");
		}

		WriteJsonToSheet(jsonString, wks);
	}

	// write json data to worksheet cells
	public void WriteJsonToSheetName(string jsonString, string worksheetName)
	{
		if (string.IsNullOrEmpty(jsonString))
		{
			throw new ArgumentNullException("Passed argument is 'null' or empty.");
		}

		Worksheet wks = Spreadsheet.Workbook.Worksheets[worksheetName];
		if (wks == null)
		{
			throw new ArgumentOutOfRangeException("worksheetName");
		}

		WriteJsonToSheet(jsonString, wks);
	}

	/// <summary>
	/// Set cells data from json string. Column names go to the first row.
	/// </summary>
	/// <param name="jsonString"></param>
	/// <param name="wks"></param>
	private void WriteJsonToSheet(string jsonString, Worksheet wks)
	{
		if (string.IsNullOrEmpty(jsonString))
		{
			throw new ArgumentNullException("jsonString");
		}

		if (wks == null)
		{
			throw new ArgumentNullException("wks");
		}

		DataTable tbl = ParseJsonToDataTable(jsonString);

		// write column headers
		for (int c = 0; c < tbl.Columns.Count; c++)
		{
			wks.Cell(0, c).Value = tbl.Columns[c].ColumnName;
		}

		// write table data to worksheet
		for (int r = 0; r < tbl.Rows.Count; r++)
		{
			// write data
			for (int c = 0; c < tbl.Columns.Count; c++)
			{
				wks.Cell(r + 1, c).Value = tbl.Rows[r][c];
			}
		}
	}

	private DataTable ParseJsonToDataTable(string jsonString)
	{
		// parse json string
		JToken json = null;
		try
		{
			json = JObject.Parse("{values: " + jsonString + "}").Property("values").Value;
		}
		catch (Newtonsoft.Json.JsonReaderException ex)
		{
			throw new System.IO.InvalidDataException("Invalid JSON string. Please, check line " + ex.LineNumber.ToString() + " and position " + ex.LinePosition.ToString());
		}

		List<JToken> lst1 = GetChildOfChild(json);
		if (lst1 == null)
		{
			lst1 = new List<JToken>();
			lst1.Add(json);
		}

		string jsonDataTable = Newtonsoft.Json.JsonConvert.SerializeObject(lst1);
		DataTable tbl = null;
		try
		{
			tbl = Newtonsoft.Json.JsonConvert.DeserializeObject<DataTable>(jsonDataTable);
		}
		catch
		{
			throw new System.IO.InvalidDataException("Exception while converting JTokenRead to DataTable.");
		}

		return tbl;
	}

	public string ReadJsonFromFirstSheet()
	{
		return ReadJsonFromSheetIndex(0);
	}

	/// <summary>
	/// Returns JSON encoded string built from data of the spreadsheet.
	/// Use this method to read data from the worksheet specified by name.
	/// </summary>
	/// <returns></returns>
	public string ReadJsonFromSheetName(string worksheetName)
	{
		Worksheet wks = Spreadsheet.Workbook.Worksheets[worksheetName];
		if (wks == null)
		{
			throw new ArgumentOutOfRangeException("indexOfWorksheet");
		}

		return ReadJsonFromSheet(wks);
	}

	/// <summary>
	/// Returns JSON encoded string built from data of the spreadsheet.
	/// Use this method to read data from the worksheet specified by index.
	/// </summary>
	/// <returns></returns>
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
	/// <returns></returns>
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
		string res = SerializeDataTable(tbl);
		return res;
	}

	private string SerializeDataTable(System.Data.DataTable tbl)
	{
		string res = Newtonsoft.Json.JsonConvert.SerializeObject(tbl, Newtonsoft.Json.Formatting.Indented);
		return res;
	}

	#endregion

	#region Json helpers

	/// <summary>
	/// Parses json token to get the first array of data found.
	/// </summary>
	/// <param name="json"></param>
	/// <returns></returns>
	static private List<JToken> GetChildOfChild(JToken json)
	{
		// grab json array recursively from any root tag
		List<List<JToken>> tempResult = new List<List<JToken>>();
		GetChildOfChild(json, tempResult);

		if (0 < tempResult.Count)
		{
			return tempResult[0];
		}
		else
		{
			return null;
		}
	}

	/// <summary>
	/// Grabs arrays recursively.
	/// </summary>
	/// <param name="jo"></param>
	/// <param name="listResult"></param>
	static private void GetChildOfChild(JToken jo, List<List<JToken>> listResult)
	{
		if (jo.Type == JTokenType.Array)
		{
			// copy json array to the List<JToken>
			JArray jodata = (JArray)jo;
			List<JToken> lst = new List<JToken>();
			foreach (JToken jt in jodata)
			{
				lst.Add(jt);
			}
			listResult.Add(lst);
			return;
		}

		if (jo.Type == JTokenType.Object)
		{
			foreach (JProperty jp in jo.Children<JProperty>())
			{
				if (jp.Type == JTokenType.Array)
				{
					// copy json array to the List<JToken>
					JArray jodata = (JArray)jp.Value;
					List<JToken> lst = new List<JToken>();
					foreach (JToken jt in jodata)
					{
						lst.Add(jt);
					}
					listResult.Add(lst);
				}
				GetChildOfChild(jp.Value, listResult);
			}
		}
		return;

	}

	#endregion
}
