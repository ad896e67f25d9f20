using System;

namespace Bytescout.Spreadsheet
{

    /// <summary>
    ///    Thrown on calculating value of a formula.
    /// </summary>
    public class FormulaCalculationException : SpreadsheetFormulaException
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public FormulaCalculationException()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public FormulaCalculationException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public FormulaCalculationException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
