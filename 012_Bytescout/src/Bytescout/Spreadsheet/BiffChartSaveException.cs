using System;
using Bytescout.Spreadsheet.BaseClasses;

namespace Bytescout.Spreadsheet
{
    /// <summary>
    /// Thrown if there is an exception that occurs while saving a Chart to the file.
    /// </summary>
    public class BiffChartSaveException : SpreadsheetException
    {
        /// <summary>
        /// Initializes a new instance of the Bytescout.Spreadsheet.BiffChartSaveException class.
        /// </summary>
        public BiffChartSaveException() : base() { }

        /// <summary>
        /// Initializes a new instance of the Bytescout.Spreadsheet.BiffChartSaveException class with a specified error message.
        /// </summary>
        /// <param name="message">Message displayed with exception</param>
        public BiffChartSaveException(string message) : base(message) { }

        /// <summary>
        /// Initializes a new instance of the Bytescout.Spreadsheet.BiffChartSaveException class with a specified error message and a reference to the inner exception that is the cause of this exception. 
        /// </summary>
        /// <param name="message">Message displayed with exception</param>
        /// <param name="inner">Inner exception</param>
        public BiffChartSaveException(string message, Exception inner) : base(message, inner) { }
    }
}
