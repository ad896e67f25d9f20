/*
 * Defines the contract for one worksheet. It covers the sheet's name, active state, visibility and
 * protection, and the bounds of used and non-empty cells. It gives access to rows, columns, cells
 * and ranges, plus view, page setup, hyperlinks, pictures, searching and recalculation. Cells and
 * ranges are addressed either by row and column numbers or by an A1-style reference string. Export
 * writes this sheet alone to TXT, CSV, HTML or XML, through a file name or a Stream, as a byte
 * array, or with a ConversionOptions object instead of separate arguments.
 */
using System;
using System.Text;
using Bytescout.Spreadsheet.Generic;
using Bytescout.Spreadsheet.BaseClasses;
using System.IO;

namespace Bytescout.Spreadsheet.COM
{
  public interface IWorksheet
  {
    // Sheet_Common_Write_Read_Acess

    string Name
    {
      get;set;
    }

    bool Active
    {
      get;set;
    }

    /// <summary>
    /// Protected has no setter, so Protect and UnProtect, which take a password, are this
    /// interface's only way to change it. ProtectionOptions then reports the
    /// EnhancedSheetProtection flags.
    /// </summary>
    bool Protected
    {
      get;            
    }

    void Protect(string Password);

    void Protect(string Password, Constants.EnhancedSheetProtection Options);

    void UnProtect(string Password);

    Constants.EnhancedSheetProtection ProtectionOptions
    {
      get;
    }

    uint DefaultColumnWidth
    {
      get;set;
    }

    // end Sheet_Common_Write_Read_Acess
    // Sheet_Common_ReadOnly_Access

    bool IsEmpty
    {
      get;
    }

    /// <summary>
    /// These give the minimum and maximum row and column of the used range. The NotEmpty group
    /// below gives a second, separate set of bounds in the same pattern.
    /// </summary>
    int UsedRangeRowMin
    {
      get;
    }

    int UsedRangeRowMax
    {
      get;
    }

    int UsedRangeColumnMin
    {
      get;
    }

    int UsedRangeColumnMax
    {
      get;
    }

    int NotEmptyRowMin
    {
      get;
    }

    int NotEmptyRowMax
    {
      get;
    }

    int NotEmptyColumnMin
    {
      get;
    }

    int NotEmptyColumnMax
    {
      get;
    }

    Rows Rows
    {
      get;
    }
   
    Columns Columns
    { 
      get;
    }

    // end Sheet_Common_ReadOnly_Access

    Cell this[int row, int col]
    { 
      get;
    }

    Cell this[string A1Ref]
    { 
      get;
    }
    
    Cell Cell(int row, int col);

    Cell Cell(string A1Ref);
    
    Range Range(int row1, int col1, int row2, int col2);

    Range Range(string A1Ref);

    Bytescout.Spreadsheet.BaseClasses.ViewOptions ViewOptions
    {
      get;
    }

    HyperLinks Hyperlinks
    {
      get;
    }

    /// <summary>
    /// The TXT and CSV overloads each add a delimiter, then a quote string, then an encoding, while
    /// the last overload of each group replaces all three with ConversionOptions.
    /// </summary>
    void SaveAsTXT(Stream stream);
    
    void SaveAsTXT(Stream stream, string Delimiter);

    void SaveAsTXT(Stream stream, string Delimiter, string QuoteSymbol);

    void SaveAsTXT(Stream stream, string Delimiter, string QuoteSymbol, System.Text.Encoding encoding);

    void SaveAsTXT(Stream stream, ConversionOptions options);

    void SaveAsTXT(string FileName);

    void SaveAsTXT(string FileName, string Delimiter);

    void SaveAsTXT(string FileName, string Delimiter, string QuoteSymbol);

    void SaveAsTXT(string FileName, string Delimiter, string QuoteSymbol, System.Text.Encoding encoding);

    void SaveAsTXT(string FileName, ConversionOptions options);

    void SaveAsCSV(Stream stream);

    void SaveAsCSV(Stream stream, string Delimiter);

    void SaveAsCSV(Stream stream, string Delimiter, string Quote);

    void SaveAsCSV(Stream stream, string Delimiter, string Quote, System.Text.Encoding encoding);

    void SaveAsCSV(Stream stream, ConversionOptions options);

    void SaveAsCSV(string FileName);

    void SaveAsCSV(string FileName, string Delimiter);

    void SaveAsCSV(string FileName, string Delimiter, string Quote);

    void SaveAsCSV(string FileName, string Delimiter, string Quote, System.Text.Encoding encoding);

    void SaveAsCSV(string FileName, ConversionOptions options);

    void SaveAsHTML(string FileName);

    void SaveAsHTML(Stream stream);

    void SaveAsHTML(StreamWriter streamWriter);

    void SaveAsXML(string FileName);

    void SaveAsXML(string FileName, System.Text.Encoding encoding);

    void SaveAsXML(Stream stream);

    void SaveAsXML(Stream stream, System.Text.Encoding encoding);

    byte[] GetAsBytesArrayCSV();

    byte[] GetAsBytesArrayTXT();

    byte[] GetAsBytesArrayXML();

    byte[] GetAsBytesArrayHTML();

    /// <summary>
    /// Only this overload receives search terms from the caller. The parameterless Find and
    /// FindNext below take none.
    /// </summary>
    Cell Find(string searchString, bool caseSensitive, bool useRegularExpressions, bool searchBackwards);

    Cell Find();

    Cell FindNext();

    System.Drawing.Image BackgroundPicture
    {
      get; set;
    }

    Constants.SHEETVISIBILITY Visible
    {
      get; set;
    }

    Bytescout.Spreadsheet.BaseClasses.PageSetup PageSetup
    {
      get; set;
    }

    void Calculate();

    // pictures
    Bytescout.Spreadsheet.Generic.Pictures Pictures
    {
      get;
    }
  }
}
