/*
 * Declares the COM-facing contract of the spreadsheet object. It covers loading a workbook from a
 * file or a stream, and saving it in several formats to a file, a stream or a byte array. It also
 * gives access to the workbook, its sheets and its options, and moves sheet data to and from
 * lists, 2D arrays, data tables, data sets and JSON. Overload families grow by appending
 * parameters in a fixed order, so a caller picks the shortest form that carries what it needs.
 * Formats written one sheet at a time take a SheetIndex, while the XLS and XLSX forms take none.
 */
namespace Bytescout.Spreadsheet.COM
{
    using Bytescout.Spreadsheet.Constants;
    using System;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Text;

    public interface ISpreadsheet
    {
        /// <summary>
        /// File loads never take a SpreadsheetFormatType. The only file overload that accepts a
        /// Password also requires Cache, Delimiter and Encoding.
        /// </summary>
        void LoadFromFile(string FileName);
        void LoadFromFile(string FileName, string Delimiter);
        void LoadFromFile(string FileName, CacheType Cache);
        void LoadFromFile(string FileName, CacheType Cache, string Delimiter);
        void LoadFromFile(string FileName, string Delimiter, Encoding Encoding);
        void LoadFromFile(string FileName, CacheType Cache, string Delimiter, Encoding Encoding);
        void LoadFromFile(string FileName, CacheType Cache, string Delimiter, Encoding Encoding, string Password);
        /// <summary>
        /// Stream loads form two groups, one without a SpreadsheetFormatType and one with it. In
        /// each group, a Password is accepted only by the longest overload.
        /// </summary>
        void LoadFromStream(Stream AStream);
        void LoadFromStream(Stream AStream, CacheType Cache);
        void LoadFromStream(Stream AStream, CacheType Cache, string Password);
        void LoadFromStream(Stream AStream, SpreadsheetFormatType SType);
        void LoadFromStream(Stream AStream, SpreadsheetFormatType SType, CacheType Cache);
        void LoadFromStream(Stream AStream, SpreadsheetFormatType SType, string Delimiter, Encoding Encoding);
        void LoadFromStream(Stream AStream, SpreadsheetFormatType SType, CacheType Cache, string Delimiter, Encoding Encoding);
        void LoadFromStream(Stream AStream, SpreadsheetFormatType SType, CacheType Cache, string Delimiter, Encoding Encoding, string Password);
        /// <summary>
        /// XML, TXT and CSV saves write the one sheet chosen by SheetIndex. The TXT and CSV
        /// families extend through Delimiter, quote string, Encoding and forceQuotation, in that
        /// order.
        /// </summary>
        void SaveAsXML(string FileName, int SheetIndex);
        void SaveAsXML(string FileName, int SheetIndex, Encoding encoding);
        void SaveAsTXT(string FileName, int SheetIndex);
        void SaveAsTXT(string FileName, int SheetIndex, string Delimiter);
        void SaveAsTXT(string FileName, int SheetIndex, string Delimiter, string QuoteSymbol);
        void SaveAsTXT(string FileName, int SheetIndex, string Delimiter, string QuoteSymbol, Encoding encoding);
        void SaveAsTXT(string FileName, int SheetIndex, string Delimiter, string QuoteSymbol, Encoding encoding, bool forceQuotation);
        void SaveAsCSV(string FileName, int SheetIndex);
        void SaveAsCSV(string FileName, int SheetIndex, string Delimiter);
        void SaveAsCSV(string FileName, int SheetIndex, string Delimiter, string Quote);
        void SaveAsCSV(string FileName, int SheetIndex, string Delimiter, string Quote, Encoding encoding);
        void SaveAsCSV(string FileName, int SheetIndex, string Delimiter, string Quote, Encoding encoding, bool forceQuotation);
        /// <summary>
        /// XLS and XLSX saves take no sheet index, and only the XLSX form accepts a Password.
        /// </summary>
        void SaveAsXLS(string FileName);
        void SaveAsXLSX(string FileName);
        void SaveAsXLSX(string FileName, string Password);
        /// <summary>
        /// SaveAs and SaveToStream either name the format as a SpreadsheetFormatType or omit it.
        /// </summary>
        void SaveAs(string FileName);
        void SaveAs(string FileName, SpreadsheetFormatType SType);
        void SaveToStreamXLS(Stream AStream);
        void SaveToStreamXLSX(Stream stream);
        void SaveToStreamXLSX(Stream stream, string Password);
        void SaveToStreamXML(Stream AStream, int SheetIndex);
        void SaveToStreamXML(Stream AStream, int SheetIndex, Encoding encoding);
        void SaveToStreamCSV(Stream AStream, int SheetIndex);
        void SaveToStreamCSV(Stream AStream, int SheetIndex, string Delimiter);
        void SaveToStreamCSV(Stream AStream, int SheetIndex, string Delimiter, string Quote);
        void SaveToStreamCSV(Stream AStream, int SheetIndex, string Delimiter, string Quote, Encoding encoding);
        void SaveToStreamCSV(Stream AStream, int SheetIndex, string Delimiter, string Quote, Encoding encoding, bool forceQuotation);
        /// <summary>
        /// The HTML stream save has one form without a sheet argument and one that takes the sheet
        /// as an int index.
        /// </summary>
        void SaveToStreamHTML(Stream stream);
        void SaveToStreamHTML(Stream stream, int sheet);
        void SaveToStreamTXT(Stream AStream, int SheetIndex);
        void SaveToStreamTXT(Stream AStream, int SheetIndex, string Delimiter);
        void SaveToStreamTXT(Stream AStream, int SheetIndex, string Delimiter, string QuoteSymbol);
        void SaveToStreamTXT(Stream AStream, int SheetIndex, string Delimiter, string QuoteSymbol, Encoding encoding);
        void SaveToStreamTXT(Stream AStream, int SheetIndex, string Delimiter, string QuoteSymbol, Encoding encoding, bool forceQuotation);
        void SaveToStream(Stream AStream);
        void SaveToStream(Stream AStream, SpreadsheetFormatType SType);

        /// <summary>
        /// SaveAsHTML returns a string array rather than void, and its only extra option is
        /// createNavigationLinks.
        /// </summary>
        string[] SaveAsHTML(string fileName);
        string[] SaveAsHTML(string fileName, bool createNavigationLinks);
        void SaveAsPDF(string fileName);
        void SaveAsPDF(string fileName, bool autoSize);
        void SaveAsPDF(string fileName, bool autoSize, string password);
        /// <summary>
        /// ComVisible(false) keeps the three Stream-based PDF overloads out of what COM clients
        /// see, so from COM only the file-name PDF forms can be called.
        /// </summary>
        [ComVisible(false)]
        void SaveAsPDF(Stream stream);
        [ComVisible(false)]
        void SaveAsPDF(Stream stream, bool autoSize);
        [ComVisible(false)]
        void SaveAsPDF(Stream stream, bool autoSize, string password);

        /// <summary>
        /// Workbook is read-write, while Worksheets, SearchOptions and Options are get-only.
        /// Worksheet(int) reaches a single sheet by index without going through Worksheets.
        /// </summary>
        Workbook Workbook { get; set; }
        Worksheets Worksheets { get; }
        Worksheet Worksheet(int Index);
        SearchOptions SearchOptions { get; }
        SpreadsheetOptions Options { get; }
        /// <summary>
        /// RegistrationKey and RegistrationName have setters only, so a caller can assign them but
        /// cannot read them back through this interface.
        /// </summary>
        string RegistrationKey { set; }
        string RegistrationName { set; }
        string Version { get; }
        LicenseInfo LicenseInfo { get; }
        /// <summary>
        /// Byte-array exports mirror the save methods: one form picks the format by
        /// SpreadsheetFormatType and the others are fixed per format. Only HTML has an overload
        /// that takes a worksheet index.
        /// </summary>
        byte[] GetAsBytesArray(SpreadsheetFormatType type);
        byte[] GetAsBytesArrayXLS();
        byte[] GetAsBytesArrayXLSX();
        byte[] GetAsBytesArrayCSV();
        byte[] GetAsBytesArrayTXT();
        byte[] GetAsBytesArrayXML();
        byte[] GetAsBytesArrayHTML();
        byte[] GetAsBytesArrayHTML(int worksheetIndex);

        /// <summary>
        /// Import and export families target a sheet in up to three ways: no sheet argument, an int
        /// index, or a sheet name. The list, array and data-table forms all follow this pattern.
        /// </summary>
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
        /// ExportToDataTable adds a FirstRowAsHeader flag only to its index and name forms; the
        /// parameterless form has none.
        /// </summary>
        System.Data.DataTable ExportToDataTable();

        System.Data.DataTable ExportToDataTable(int worksheetIndex);

        System.Data.DataTable ExportToDataTable(int worksheetIndex, bool FirstRowAsHeader);

        System.Data.DataTable ExportToDataTable(string worksheetName);

        System.Data.DataTable ExportToDataTable(string worksheetName, bool FirstRowAsHeader);

        /// <summary>
        /// ImportFromDataSet takes no sheet argument. ExportToDataSet either fills a DataSet
        /// supplied by the caller, optionally with FirstRowAsHeader, or returns a DataSet.
        /// </summary>
        void ImportFromDataSet(System.Data.DataSet dataSet);

        void ExportToDataSet(System.Data.DataSet dataSet);

        void ExportToDataSet(System.Data.DataSet dataSet, bool FirstRowAsHeader);

        System.Data.DataSet ExportToDataSet();

        /// <summary>
        /// JSON import takes no sheet argument, while JSON export requires a worksheet index and
        /// returns the text as a string.
        /// </summary>
        void ImportFromJSON(string jsonString);

        string ExportToJSON(int worksheetIndex);
    }
}
