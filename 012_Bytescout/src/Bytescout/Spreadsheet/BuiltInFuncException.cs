using System;
using Bytescout.Spreadsheet.BaseClasses;

namespace Bytescout.Spreadsheet
{
    /// <summary>
    /// An exception that is thrown when built-in function is incorrect.
    /// </summary>
    public class BuiltInFuncException : SpreadsheetFormulaException
    {
        /// <summary>
        /// Initializes a new instance of the Bytescout.Spreadsheet.BuiltInFuncException class.
        /// </summary>
        public BuiltInFuncException() : base() { }

        /// <summary>
        /// Initializes a new instance of the Bytescout.Spreadsheet.BuiltInFuncException class with a specified error message.
        /// </summary>
        /// <param name="message">Message displayed with exception</param>
        public BuiltInFuncException(string message) : base(message) { }

        /// <summary>
        /// Initializes a new instance of the Bytescout.Spreadsheet.BuiltInFuncException class with a specified error message and a reference to the inner exception that is the cause of this exception. 
        /// </summary>
        /// <param name="message">Message displayed with exception</param>
        /// <param name="inner">Inner exception</param>
        public BuiltInFuncException(string message, Exception inner) : base(message, inner) { }
    }
}
