using System;
using System.IO;

namespace Bytescout.Spreadsheet
{
    /// <summary>
    /// Represents a worksheet in a workbook
    /// </summary>
    public interface IWorksheet
  {
    /// <summary>
    /// Name of the worksheet
    /// </summary>
    string Name { get;set;}

    bool Active { get;set;}

    /// <summary>
    /// Width of the column in 1/256 of a character
    /// </summary>
    uint DefaultColumnWidth { get;set;}

    // Information
    
    int UsedRangeRowMin { get;}

    int UsedRangeRowMax { get;}

    int UsedRangeColumnMin { get;}

    int UsedRangeColumnMax { get;}

    // Content

    Rows Rows {get;}

    Columns Columns { get; }

    /// <summary>
    /// The row comes first, then the column. Cell takes the same position as one A1-style
    /// reference.
    /// </summary>
    Cell this[int row, int col] { get;}

    Cell Cell(string A1Ref);

    /// <summary>
    /// Takes two corners as row1, col1 and row2, col2. Range2 takes the whole block as one A1-style
    /// reference.
    /// </summary>
    Range Range(int row1, int col1, int row2, int col2);

    Range Range2(string A1Ref);

  



        // Saving
    void SaveAsTXT(string FileName);
    /// <summary>
    /// Suffix 2 adds a Delimiter, 3 writes to a Stream, and 4 does both. The CSV variants below
    /// follow the same pattern.
    /// </summary>
    void SaveAsTXT2(string FileName,string Delimiter);
    void SaveAsTXT3(Stream stream);
    void SaveAsTXT4(Stream stream,string Delimiter);


    void SaveAsCSV(string FileName);
    void SaveAsCSV2(string FileName, string Delimiter);
    void SaveAsCSV3(Stream stream);
    void SaveAsCSV4(Stream stream, string Delimiter);



    void SaveAsHTML(string FileName);
    void SaveAsHTML2(Stream stream);

    void SaveAsXML(string FileName);
    void SaveAsXML2(Stream stream);






  }
}
