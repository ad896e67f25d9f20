using System;

namespace Bytescout.Spreadsheet
{

    /// <summary>
    ///     Thrown during the format calculation 
    ///     if the used function is not supported.
    /// </summary>
    public class FuncNotSupportedException : BuiltInFuncException
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public FuncNotSupportedException() : base("FUNC Not Supported !")
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public FuncNotSupportedException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public FuncNotSupportedException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
