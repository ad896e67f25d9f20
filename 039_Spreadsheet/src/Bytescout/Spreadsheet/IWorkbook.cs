using System.Globalization;

namespace Bytescout.Spreadsheet
{
    /// <summary>
    /// Represents an opened workbook file
    /// </summary>
    public interface IWorkbook
    {
        /// <summary>
        /// Worksheets in a workbook
        /// </summary>
        Worksheets Worksheets { get;}

        /// <summary>
        /// Default font used by spreadsheet
        /// </summary>
        SpreadsheetFont DefaultFont { get; set; }

        /// <summary>
        /// Locale of spreadsheet
        /// </summary>
        CultureInfo Locale { get; set; }

        bool ExternalReferenceUpdate { get;set;}

        /// <summary>
        /// Cells also expose Calculate, which evaluates a single formula on demand.
        /// </summary>
        bool AutoCalculation { get;set;}
    }
}
