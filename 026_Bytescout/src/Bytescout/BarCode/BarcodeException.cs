namespace Bytescout.BarCode
{
    using System;

    /// <summary>
    /// Represents barcode-specific errors that occur during properties atribution
    /// </summary>
    public class BarcodeException : Exception
    {

        /// <summary>
        /// Constructor for application exception.
        /// </summary>
        /// <param name="message">String message to be passed along with exception.</param>
        public BarcodeException(string message) : base(message) { }

        /// <summary>
        /// Constructor for application exception.
        /// </summary>
        /// <param name="message">String message to be passed along with exception.</param>
        /// <param name="internalException">`System.Exception` to be wrapped into `BarcodeException`.</param>
        public BarcodeException(string message, Exception internalException) : base(message, internalException) { }
    }
}
