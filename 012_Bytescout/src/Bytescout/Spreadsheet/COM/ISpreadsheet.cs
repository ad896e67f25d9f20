/*
 * Defines the top-level contract of a spreadsheet document. It reads a workbook in from a file or
 * stream, and writes it out to files, streams or byte arrays in several formats. It also moves
 * cell data to and from lists, 2D string arrays, DataTables and DataSets. Workbook, Worksheets,
 * Worksheet(index), SearchOptions and Options expose the loaded document, so a caller normally
 * loads first, works through those members, then saves or exports. Most operations come as groups
 * of overloads in which longer signatures add optional settings to shorter ones.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Data;
using System.Collections;

namespace Bytescout.Spreadsheet.COM
{
  public interface ISpreadsheet
  {
    /// <summary>
    /// The LoadFromFile overloads combine up to four settings on top of the file name: cache type,
    /// delimiter, encoding and password. Only the longest overload takes a password.
    /// </summary>
    void LoadFromFile(string FileName);    

    void LoadFromFile(string FileName, string Delimiter);

    void LoadFromFile(string FileName, CacheType Cache);

    void LoadFromFile(string FileName, CacheType Cache, string Delimiter);

    void LoadFromFile(string FileName, string Delimiter, System.Text.Encoding Encoding);

    void LoadFromFile(string FileName, CacheType Cache, string Delimiter, System.Text.Encoding Encoding);

    void LoadFromFile(string FileName, CacheType Cache, string Delimiter, System.Text.Encoding Encoding, string Password);

    /// <summary>
    /// The stream loaders form two families: those without an SType argument, and those that name
    /// the format with a SpreadsheetFormatType before adding cache, delimiter, encoding or
    /// password.
    /// </summary>
    void LoadFromStream(System.IO.Stream AStream);

    void LoadFromStream(System.IO.Stream AStream, CacheType Cache);

    void LoadFromStream(System.IO.Stream AStream, CacheType Cache, string Password);

    void LoadFromStream(System.IO.Stream AStream, Constants.SpreadsheetFormatType SType);

    void LoadFromStream(System.IO.Stream AStream, Constants.SpreadsheetFormatType SType, CacheType Cache);

    void LoadFromStream(System.IO.Stream AStream, Constants.SpreadsheetFormatType SType, string Delimiter, System.Text.Encoding Encoding);

    void LoadFromStream(System.IO.Stream AStream, Constants.SpreadsheetFormatType SType, CacheType Cache, string Delimiter, System.Text.Encoding Encoding);

    void LoadFromStream(System.IO.Stream AStream, Constants.SpreadsheetFormatType SType, CacheType Cache, string Delimiter, System.Text.Encoding Encoding, string Password);

    /// <summary>
    /// The XML, TXT and CSV savers take an int SheetIndex, which SaveAsXLS, SaveAsXLSX and SaveAs
    /// do not take.
    /// </summary>
    void SaveAsXML(string FileName, int SheetIndex);

    void SaveAsXML(string FileName, int SheetIndex, System.Text.Encoding encoding);

    void SaveAsTXT(string FileName, int SheetIndex);

    void SaveAsTXT(string FileName, int SheetIndex, string Delimiter);

    /// <summary>
    /// Each longer TXT or CSV overload appends one argument to the one before: a delimiter, then a
    /// quote string, then a text encoding.
    /// </summary>
    void SaveAsTXT(string FileName, int SheetIndex, string Delimiter, string QuoteSymbol);

    void SaveAsTXT(string FileName, int SheetIndex, string Delimiter, string QuoteSymbol, System.Text.Encoding encoding);

    void SaveAsCSV(string FileName, int SheetIndex);

    void SaveAsCSV(string FileName, int SheetIndex, string Delimiter);

    void SaveAsCSV(string FileName, int SheetIndex, string Delimiter, string Quote);

    void SaveAsCSV(string FileName, int SheetIndex, string Delimiter, string Quote, System.Text.Encoding encoding);

    void SaveAsXLS(string FileName);

    void SaveAsXLSX(string FileName);

    void SaveAsXLSX(string FileName, string Password);

    /// <summary>
    /// SaveAs with only a file name leaves the format unnamed, and the second overload names it
    /// through SpreadsheetFormatType.
    /// </summary>
    void SaveAs(string FileName);

    void SaveAs(string FileName, Constants.SpreadsheetFormatType SType);

    /// <summary>
    /// The stream savers follow the file savers' argument lists but write to a caller-supplied
    /// Stream. HTML is the exception: its stream overload takes a sheet number, while the file
    /// overload takes a createNavigationLinks flag.
    /// </summary>
    void SaveToStreamXLS(System.IO.Stream AStream);

    void SaveToStreamXLSX(System.IO.Stream stream);

    void SaveToStreamXLSX(System.IO.Stream stream, string Password);

    void SaveToStreamXML(System.IO.Stream AStream, int SheetIndex);

    void SaveToStreamXML(System.IO.Stream AStream, int SheetIndex, System.Text.Encoding encoding);

    void SaveToStreamCSV(System.IO.Stream AStream, int SheetIndex);

    void SaveToStreamCSV(System.IO.Stream AStream, int SheetIndex, string Delimiter);

    void SaveToStreamCSV(System.IO.Stream AStream, int SheetIndex, string Delimiter, string Quote);

    void SaveToStreamCSV(System.IO.Stream AStream, int SheetIndex, string Delimiter, string Quote, System.Text.Encoding encoding);

    void SaveToStreamHTML(System.IO.Stream stream);

    void SaveToStreamHTML(System.IO.Stream stream, int sheet);

    void SaveToStreamTXT(System.IO.Stream AStream, int SheetIndex);

    void SaveToStreamTXT(System.IO.Stream AStream, int SheetIndex, string Delimiter);

    void SaveToStreamTXT(System.IO.Stream AStream, int SheetIndex, string Delimiter, string QuoteSymbol);

    void SaveToStreamTXT(System.IO.Stream AStream, int SheetIndex, string Delimiter, string QuoteSymbol, System.Text.Encoding encoding);

    void SaveToStream(System.IO.Stream AStream);
    
    void SaveToStream(System.IO.Stream AStream, Constants.SpreadsheetFormatType SType);

    /// <summary>
    /// SaveAsHTML is the only file saver here that returns a value, a string array.
    /// </summary>
    string[] SaveAsHTML(string fileName);

    string[] SaveAsHTML(string fileName, bool createNavigationLinks);
 
    void SaveAsPDF(string FileName);

    void SaveAsPDF(string FileName, bool autoSize);

    // SpreadsheetPropertyAccess

    Bytescout.Spreadsheet.Workbook Workbook
    {
      get;set;
    }
    Bytescout.Spreadsheet.Worksheets Worksheets
    {
      get;
    }
                 
    Bytescout.Spreadsheet.Worksheet Worksheet(int Index);
          
    Bytescout.Spreadsheet.SearchOptions SearchOptions
    {
      get;
    }

    Bytescout.Spreadsheet.SpreadsheetOptions Options
    {
      get;
    }

    /// <summary>
    /// These members return the serialized document as a byte array instead of writing it. The
    /// first picks the format from its argument, and the rest fix the format in their names. Only
    /// HTML has a worksheet-index overload.
    /// </summary>
    byte[] GetAsBytesArray(Constants.SpreadsheetFormatType type);

    byte[] GetAsBytesArrayXLS();
    byte[] GetAsBytesArrayXLSX();
    byte[] GetAsBytesArrayCSV();
    byte[] GetAsBytesArrayTXT();
    byte[] GetAsBytesArrayXML();
    byte[] GetAsBytesArrayHTML();
    byte[] GetAsBytesArrayHTML(int worksheetIndex);

    // ExtendedOperations

    void ImportFromList(System.Collections.IList list);

    void ImportFromList(System.Collections.IList list, int worksheetIndex);

    void ImportFromList(System.Collections.IList list, string worksheetName);

    void ExportToList(System.Collections.IList list);

    void ExportToList(System.Collections.IList list, string worksheetName);

    void ExportToList(System.Collections.IList list, int worksheetIndex);

    void ImportFrom2DArray(string[,] array);

    void ImportFrom2DArray(string[,] array, int worksheetIndex);

    void ImportFrom2DArray(string[,] array, string worksheetName);

    string[,] ExportTo2DArray();
 
    string[,] ExportTo2DArray(string worksheetName);
 
    string[,] ExportTo2DArray(int worksheetIndex);
 
    void ImportFromDataTable(System.Data.DataTable dataTable);
 
    void ImportFromDataTable(System.Data.DataTable dataTable, string worksheetName);
 
    void ImportFromDataTable(System.Data.DataTable dataTable, int worksheetIndex);

    /// <summary>
    /// The FirstRowAsHeader overloads take an extra flag about the sheet's first row. Those without
    /// it take only the sheet selector.
    /// </summary>
    System.Data.DataTable ExportToDataTable();

    System.Data.DataTable ExportToDataTable(int worksheetIndex);

    System.Data.DataTable ExportToDataTable(int worksheetIndex, bool FirstRowAsHeader);

    System.Data.DataTable ExportToDataTable(string worksheetName);

    System.Data.DataTable ExportToDataTable(string worksheetName, bool FirstRowAsHeader);

    /// <summary>
    /// DataSet import has one overload. Export either fills a DataSet passed in by the caller or
    /// returns a DataSet.
    /// </summary>
    void ImportFromDataSet(System.Data.DataSet dataSet);
    
    void ExportToDataSet(DataSet dataSet);

    void ExportToDataSet(DataSet dataSet, bool FirstRowAsHeader);
    
    System.Data.DataSet ExportToDataSet();
  }
}
