using System;
using System.Data;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Bytescout.Spreadsheet;

internal partial class SpreadsheetExchange
{
	private Spreadsheet spreadsheet;

	#region Constructors

	public SpreadsheetExchange()
	{
	}

	public SpreadsheetExchange(Spreadsheet spreadsheet)
		: this()
	{
		if (spreadsheet == null)
			throw new ArgumentNullException("spreadsheet");
		this.spreadsheet = spreadsheet;
	}

	#endregion

	#region Properties

	public Spreadsheet Spreadsheet
	{
		get
		{
			if (this.spreadsheet == null)
				throw new NullReferenceException("Spreadsheet wasn't defined");
			return this.spreadsheet;
		}
		set
		{
			if (value == null)
				throw new ArgumentNullException();
			this.spreadsheet = value;
		}
	}

	#endregion

	#region Arrays to/from Spreadsheet

	/// <summary>
	/// For example you need to export arrays in spreadsheet-document.
	/// </summary>
	/// <param name="data"> Data to export.
	/// If you put string[,] it will be saved as matrix.string[i,j] will be cell i;j.
	/// </param>
	public void WriteListToFirstSheet(System.Collections.IList data)
	{
		if (this.Spreadsheet.Worksheets.Count == 0)
			this.Spreadsheet.Worksheets.Add();
		this.WriteListToSheetIndex(data, 0);
	}

	/// <param name="data"> Data to export.
	/// If you put string[,] it will be saved as matrix.string[i,j] will be cell i;j.
	/// </param>
	/// <param name="worksheetIndex"> Worksheet to save. </param>
	public void WriteListToSheetIndex(System.Collections.IList data, int worksheetIndex)
	{
		if (data == null)
			throw new ArgumentNullException("a");
		Worksheet worksheet = this.Spreadsheet.Workbook.Worksheets[worksheetIndex];
		if (worksheet == null)
			throw new ArgumentOutOfRangeException();
		this.WriteListToWorksheet(data, worksheet);
	}

	/// <summary>
	/// For example you need to export arrays in spreadsheet-document.
	/// </summary>
	/// <param name="data"> Data to export.
	/// If you put string[,] it will be saved as matrix.string[i,j] will be cell i;j.
	/// </param>
	/// <param name="worksheetName"> Worksheet to save. </param>
	public void WriteListToSheetName(System.Collections.IList data, string worksheetName)
	{
		if (data == null)
			throw new ArgumentNullException("a");
		Worksheet worksheet = this.Spreadsheet.Workbook.Worksheets[worksheetName];
		if (worksheet == null)
			throw new ArgumentOutOfRangeException();
		this.WriteListToWorksheet(data, worksheet);
	}

	private void WriteListToWorksheet(System.Collections.IList data, Worksheet buffer)
	{
		if (data == null)
			throw new ArgumentNullException("a");
		if (buffer == null)
			throw new ArgumentNullException();

		string[,] s = data as string[,];
		if (s == null)
			throw new ArgumentException(
				"Non supported format of your PPC-object.", "a");

		int i, k;
		for (i = 0; i < s.GetLength(0); i++)
			for (k = 0; k < s.GetLength(1); k++)
				buffer.Cell(i, k).Value = s[i, k];
	}

	/// <summary>
	/// For example you need to import spreadsheet-document into array.
	/// </summary>
	/// <param name="data"> Data to fill. Matrix is filled with ToString of object in cell.
	/// if object is null -> string[i,j] will be null</param>
	public void WriteListToFirstSheetIndex(System.Collections.IList data)
	{
		this.WriteListToSheetByIndex(data, 0);
	}

	/// <param name="data"> Data to fill. Matrix is filled with ToString of object in cell.
	/// if object is null -> string[i,j] will be null</param>
	/// <param name="worksheetIndex"> Worksheet to read. </param>
	public void WriteListToSheetByIndex(System.Collections.IList data, int worksheetIndex)
	{
		if (data == null)
			throw new ArgumentNullException("a");
		Worksheet worksheet = this.Spreadsheet.Workbook.Worksheets[worksheetIndex];
		if (worksheet == null)
			throw new ArgumentOutOfRangeException();
		this.FillListFromWorksheet(data, worksheet);
	}

	/// <param name="data"> Data to fill. Matrix is filled with ToString of object in cell.
	/// if object is null -> string[i,j] will be null</param>
	/// <param name="worksheetName"> Worksheet to read. </param>
	public void WriteListToSheetByName(System.Collections.IList data, string worksheetName)
	{
		if (data == null)
			throw new ArgumentNullException("a");
		Worksheet worksheet = this.Spreadsheet.Workbook.Worksheets[worksheetName];
		if (worksheet == null)
			throw new ArgumentOutOfRangeException();
		this.FillListFromWorksheet(data, worksheet);
	}

	private void FillListFromWorksheet(System.Collections.IList data, Worksheet buffer)
	{
		if (data == null)
			throw new ArgumentNullException("a");
		if (buffer == null)
			throw new ArgumentNullException();

		string[,] s = data as string[,];
		if (s == null)
			throw new ArgumentException(
				"Non supported format of your PPC-object.", "a");

		int i, k;
		for (i = 0; i < s.GetLength(0); i++)
			for (k = 0; k < s.GetLength(1); k++)
			{
				if (buffer.Cell(i, k).Value == null)
					s[i, k] = null;
				else
					s[i, k] = buffer.Cell(i, k).Value.ToString();
			}
	}

	#endregion

	#region Jagged arrays

	/// <summary>
	/// For example you need to save a string[][] array to spreadsheet-document.
	/// </summary>
	/// <param name="data"> Array to export. array[i] will be line </param>
	public void WriteJaggedToFirstSheet(string[][] data)
	{
		if (this.Spreadsheet.Worksheets.Count == 0)
			this.Spreadsheet.Worksheets.Add();
		this.WriteJaggedToSheetIndex(data, 0);
	}

	/// <param name="data"> Array to export. array[i] will be line </param>
	/// <param name="worksheetIndex"> Worksheet to save. </param>
	public void WriteJaggedToSheetIndex(string[][] data, int worksheetIndex)
	{
		if (data == null)
			throw new ArgumentNullException();
		Worksheet worksheet = this.Spreadsheet.Workbook.Worksheets[worksheetIndex];
		if (worksheet == null)
			throw new ArgumentOutOfRangeException();
		this.WriteJaggedToWorksheet(data, worksheet);
	}

	/// <param name="data"> Array to export. array[i] will be line </param>
	/// <param name="worksheetName"> Worksheet to save. </param>
	public void WriteJaggedToSheetName(string[][] data, string worksheetName)
	{
		if (data == null)
			throw new ArgumentNullException();
		Worksheet worksheet = this.Spreadsheet.Workbook.Worksheets[worksheetName];
		if (worksheet == null)
			throw new ArgumentOutOfRangeException();
		this.WriteJaggedToWorksheet(data, worksheet);
	}

	private void WriteJaggedToWorksheet(string[][] data, Worksheet buffer)
	{
		if (data == null)
			throw new ArgumentNullException();
		if (buffer == null)
			throw new ArgumentNullException();

		for (int i = 0; i < data.GetLength(0); i++)
		{
			int length = data[i].GetLength(0);
			for (int k = 0; k < length; k++)
				buffer.Cell(i, k).Value = data[i][k];
		}
	}

	/// <summary>
	/// For example you need to read a string[][] array from spreadsheet-document.
	/// </summary>
	/// <returns> Values of worksheet #0. </returns>
	public string[][] ReadJaggedFromFirstSheet()
	{
		return this.ReadJaggedFromSheetIndex(0);
	}

	public string[][] ReadJaggedFromSheetName(string worksheetName)
	{
		Worksheet buffer = this.Spreadsheet.Workbook.Worksheets[worksheetName];
		if (buffer == null)
			throw new ArgumentOutOfRangeException();
		return this.ReadJaggedFromWorksheet(buffer);
	}

	public string[][] ReadJaggedFromSheetIndex(int worksheetIndex)
	{
		Worksheet buffer = this.Spreadsheet.Workbook.Worksheets[worksheetIndex];
		if (buffer == null)
			throw new ArgumentOutOfRangeException();
		return this.ReadJaggedFromWorksheet(buffer);
	}

	private string[][] ReadJaggedFromWorksheet(Worksheet buffer)
	{
		if (buffer == null)
			throw new ArgumentNullException();

		string[][] result = new string[buffer.NotEmptyRowMax + 1][];
		for (int i = 0; i < result.GetLength(0); i++)
		{
			Row row = buffer.Rows[i];
			int columnMax = row.ColumnMax;
			result[i] = new string[columnMax + 1];
			for (int k = 0; k <= columnMax; k++)
			{
				object value = buffer.Cell(i, k).Value;
				if (value == null)
					result[i][k] = null;
				else
					result[i][k] = value.ToString();
			}
		}
		return result;
	}

	#endregion

	#region Two-demensional arrays

	/// <summary>
	/// For example you need to save a string[,] array to spreadsheet-document.
	/// </summary>
	/// <param name="data"> Array to export.
	/// data[i,j] will be cell i;j </param>
	public void WriteRectangularToFirstSheet(string[,] data)
	{
		if (this.Spreadsheet.Worksheets.Count == 0)
			this.Spreadsheet.Worksheets.Add();
		this.WriteRectangularToSheetIndex(data, 0);
	}

	/// <param name="data"> Array to export.
	/// data[i,j] will be cell i;j </param>
	/// <param name="worksheetIndex"> Worksheet to save. </param>
	public void WriteRectangularToSheetIndex(string[,] data, int worksheetIndex)
	{
		if (data == null)
			throw new ArgumentNullException();
		Worksheet worksheet = this.Spreadsheet.Workbook.Worksheets[worksheetIndex];
		if (worksheet == null)
			throw new ArgumentOutOfRangeException();
		this.WriteRectangularToWorksheet(data, worksheet);
	}

	/// <param name="data"> Array to export.
	/// data[i,j] will be cell i;j </param>
	/// <param name="worksheetName"> Worksheet to save. </param>
	public void WriteRectangularToSheetName(string[,] data, string worksheetName)
	{
		if (data == null)
			throw new ArgumentNullException();
		Worksheet worksheet = this.Spreadsheet.Workbook.Worksheets[worksheetName];
		if (worksheet == null)
			throw new ArgumentOutOfRangeException();
		this.WriteRectangularToWorksheet(data, worksheet);
	}

	private void WriteRectangularToWorksheet(string[,] data, Worksheet buffer)
	{
		if (data == null)
			throw new ArgumentNullException();
		if (buffer == null)
			throw new ArgumentNullException();

		for (int i = 0; i < data.GetLength(0); i++)
		{
			for (int k = 0; k < data.GetLength(1); k++)
			{
				Cell cell = buffer.Cell(i, k);
				string value = data[i, k];
				cell.Value = value;
			}
		}
	}

	/// <summary>
	/// For example you need to read a string[,] array from spreadsheet-document.
	/// </summary>
	/// <returns> Values of worksheet #0. </returns>
	public string[,] ReadRectangularFromFirstSheet()
	{
		return this.ReadRectangularFromSheetIndex(0);
	}

	public string[,] ReadRectangularFromSheetName(string worksheetName)
	{
		Worksheet buffer = this.Spreadsheet.Workbook.Worksheets[worksheetName];
		if (buffer == null)
			throw new ArgumentOutOfRangeException();
		return this.ReadRectangularFromWorksheet(buffer);
	}

	public string[,] ReadRectangularFromSheetIndex(int worksheetIndex)
	{
		Worksheet buffer = this.Spreadsheet.Workbook.Worksheets[worksheetIndex];
		if (buffer == null)
			throw new ArgumentOutOfRangeException();
		return this.ReadRectangularFromWorksheet(buffer);
	}

	private string[,] ReadRectangularFromWorksheet(Worksheet buffer)
	{
		if (buffer == null)
			throw new ArgumentNullException();

		string[,] result = new string[buffer.NotEmptyRowMax + 1, buffer.NotEmptyColumnMax + 1];
		for (int i = 0; i < result.GetLength(0); i++)
		{
			for (int k = 0; k < result.GetLength(1); k++)
			{
				object value = buffer.Cell(i, k).Value;
				if (value == null)
					result[i, k] = null;
				else
					result[i, k] = value.ToString();
			}
		}
		return result;
	}

	#endregion

	#region DataTables

	public void WriteTableToFirstSheet(DataTable buffer)
	{
		if (buffer == null)
			throw new ArgumentNullException("buffer");
		if (buffer.TableName == String.Empty)
			throw new ArgumentException(
				"Table must have a name.", "buffer");

		if (this.Spreadsheet.Worksheets.Count == 1 &&
			this.Spreadsheet.Worksheets[0].IsEmpty)
			this.WriteTableToWorksheet(buffer, this.Spreadsheet.Worksheets[0], 1048576u);
		else
			this.WriteTableToWorksheet(buffer, this.Spreadsheet.Worksheets.Add(), 1048576u);
	}

	public void WriteTableWithRowLimit(DataTable buffer, uint maxRowsPerWorksheet)
	{
		if (buffer == null)
			throw new ArgumentNullException("buffer");
		if (buffer.TableName == String.Empty)
			throw new ArgumentException(
				"Table must have a name.", "buffer");

		if (this.Spreadsheet.Worksheets.Count == 1 &&
			this.Spreadsheet.Worksheets[0].IsEmpty)
			this.WriteTableToWorksheet(buffer, this.Spreadsheet.Worksheets[0], maxRowsPerWorksheet);
		else
			this.WriteTableToWorksheet(buffer, this.Spreadsheet.Worksheets.Add(), maxRowsPerWorksheet);
	}

	/// <summary>
	/// These methods extracts data from table and save into spreadsheet.
	/// </summary>
	/// <param name="buffer"> DataTable need to be saved into spreadsheet. </param>
	/// <param name="worksheetName"> Worksheet to save. </param>
	/// <returns> Quantity of used worksheets. </returns>
	public int WriteTableToSheetName(DataTable buffer, string worksheetName)
	{
		Worksheet worksheet = this.Spreadsheet.Workbook.Worksheets[worksheetName];
		if (worksheet == null)
			throw new ArgumentOutOfRangeException();
		return this.WriteTableToWorksheet(buffer, worksheet, 1048576u);
	}

	/// <summary>
	/// These methods extracts data from table and save into spreadsheet.
	/// </summary>
	/// <param name="buffer"> DataTable need to be saved into spreadsheet. </param>
	/// <param name="worksheetIndex"> Worksheet to save. </param>
	/// <returns> Quantity of used worksheets. </returns>
	public int WriteTableToSheetIndex(DataTable buffer, int worksheetIndex)
	{
		Worksheet worksheet = this.Spreadsheet.Workbook.Worksheets[worksheetIndex];
		if (worksheet == null)
			throw new ArgumentOutOfRangeException();
		return this.WriteTableToWorksheet(buffer, worksheet, 1048576u);
	}

	private int WriteTableToWorksheet(DataTable buffer, Worksheet worksheet, uint maxRowsPerWorksheet)
	{
		if (buffer == null)
			throw new ArgumentNullException("buffer");
		if (worksheet == null)
			throw new ArgumentNullException();

		int amount = 1; // default worksheetNumber
		int i = 0; // row constant pointer
		const int defaultAmount = 1048576;	// default spreadsheet size

		if (maxRowsPerWorksheet < 1)
			maxRowsPerWorksheet = defaultAmount;

		for (int k = 0; k < buffer.Rows.Count; k++)
		{
			// if we reached limit row count in current worksheet => create new worksheet
			if (k > 0 && k % maxRowsPerWorksheet == 0)
			{
				worksheet = this.Spreadsheet.Workbook.Worksheets.Add(
					buffer.TableName + "_" + (k / maxRowsPerWorksheet + 1));
				i = 0;
				amount++;
			}
			for (int h = 0; h < buffer.Columns.Count; h++)
				worksheet.Cell(i, h).Value = buffer.Rows[k][h];
			i++;
		}
		return amount;
	}

	public DataTable ReadFirstSheetAsTable()
	{
		return this.ReadTableFromSheetIndex(0, false);
	}

	public DataTable ReadTableFromSheetIndex(int worksheetIndex, bool firstRowAsColumnCaptions)
	{
		Worksheet buffer = this.Spreadsheet.Workbook.Worksheets[worksheetIndex];
		if (buffer == null)
			throw new ArgumentOutOfRangeException();
		return this.ReadTableFromWorksheet(buffer, firstRowAsColumnCaptions);
	}

	public DataTable ReadTableFromSheetName(string worksheetName, bool firstRowAsColumnCaptions)
	{
		Worksheet buffer = this.Spreadsheet.Workbook.Worksheets[worksheetName];
		if (buffer == null)
			throw new ArgumentOutOfRangeException();
		return this.ReadTableFromWorksheet(buffer, firstRowAsColumnCaptions);
	}

	private DataTable ReadTableFromWorksheet(Worksheet buffer, bool firstRowAsColumnCaptions)
	{
		if (buffer == null)
			throw new ArgumentNullException();

		DataTable table = new DataTable(buffer.Name);
		// create table structure
		for (int i = 0; i < buffer.NotEmptyColumnMax + 1; i++)
		{
			table.Columns.Add();
		}
		if (firstRowAsColumnCaptions)
			for (int k = 0; k < table.Columns.Count; k++)
				table.Columns[k].Caption = buffer.Cell(0, k).ValueAsString;

		int rowNumber = 1;
		if (!firstRowAsColumnCaptions)
			rowNumber = 0;

		// fill rows in the table
		for (int i = rowNumber; i < buffer.NotEmptyRowMax + 1; i++)
		{
			object[] rowData = new object[buffer.NotEmptyColumnMax + 1];
			for (int k = 0; k < table.Columns.Count; k++)
			{
				object value = buffer.Cell(i, k).Value;
				rowData[k] = value;
			}
			table.Rows.Add(rowData);
		}
		return table;
	}

	#region DataSets

	public void WriteDataSetToWorkbook(DataSet buffer)
	{
		if (buffer == null)
			throw new ArgumentNullException();

		this.Spreadsheet.Worksheets.DeleteAll();

		for (int i = 0; i < buffer.Tables.Count; i++)
		{
			Worksheet worksheet = this.Spreadsheet.Worksheets.Add(buffer.Tables[i].TableName);
			this.WriteTableToWorksheet(buffer.Tables[i], worksheet, 1048576u);
		}
	}

	public void WriteDataSetWithRowLimit(DataSet buffer, uint maxRowsPerWorksheet)
	{
		if (buffer == null)
			throw new ArgumentNullException();

		this.Spreadsheet.Worksheets.DeleteAll();

		for (int i = 0; i < buffer.Tables.Count; i++)
		{
			Worksheet worksheet = this.Spreadsheet.Worksheets.Add(buffer.Tables[i].TableName);
			this.WriteTableToWorksheet(buffer.Tables[i], worksheet, maxRowsPerWorksheet);
		}
	}

	public void ReadWorkbookIntoDataSet(DataSet buffer, bool firstRowAsColumnCaptions)
	{
		if (buffer == null)
			throw new ArgumentNullException();

		for (int i = 0; i < this.Spreadsheet.Worksheets.Count; i++)
		{
			DataTable table = this.ReadTableFromSheetIndex(i, firstRowAsColumnCaptions);
			buffer.Tables.Add(table);
		}
	}

	public DataSet ReadWorkbookAsDataSet()
	{
		DataSet set = new DataSet();
		this.ReadWorkbookIntoDataSet(set, false);
		return set;
	}

	#endregion

	#endregion
}
