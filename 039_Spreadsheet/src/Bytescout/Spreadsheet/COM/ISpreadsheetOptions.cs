/*
 * Declares the options that cap and check workbook size and format behaviour.
 */
namespace Bytescout.Spreadsheet.COM
{
    using InteropExtensions;

    public interface ISpreadsheetOptions
    {
        /// <summary>
        /// The three Max limits have no setters here, so on this interface they change only through
        /// the three Set…Limits presets.
        /// </summary>
        uint MaxColumnCountAllowed { get; }

        uint MaxRowCountAllowed { get; }

        uint MaxStringLengthAllowedPerCell { get; }

        void SetExcel2003Limits();
        void SetExcel2007Limits();
        void SetOpenOffice3Limits();

        bool ThrowExceptionsOnFormatIncompatibilities { get; set; }

        bool ThrowExceptionsOnFormatLimits { get; set; }

        bool AutoFitRowsBeforeSave { get; set; }

        bool CSVDetectDataTypes { get; set; }
    }
}
