using System;

namespace Bytescout.Spreadsheet
{
    /// <summary>
    ///     Thrown on using unassigned values in reference formula.
    /// </summary>
    public class FormulaReferenceException : SpreadsheetFormulaException
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public FormulaReferenceException()
            : base("Circular reference detected in the formula expression.")
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
		public FormulaReferenceException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public FormulaReferenceException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
