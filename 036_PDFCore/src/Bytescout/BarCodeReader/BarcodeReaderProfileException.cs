using System;

namespace Bytescout.BarCodeReader
{
    /// <summary>
    /// The exception that is thrown by the BarcodeReader when a profile cannot be loaded or applied.
    /// </summary>
    public class BarcodeReaderProfileException : BarcodeException
    {
        /// <summary>
        /// Initializes a new instance of the BarcodeReaderProfileException class with a specified error message. 
        /// </summary>
        /// <param name="message">Message that describes the error.</param>
        public BarcodeReaderProfileException(string message) : base(message) { }

        /// <summary>
        /// Initializes a new instance of the BarcodeReaderProfileException class with a specified error message and a reference to the inner exception 
        /// that is the cause of this exception. 
        /// </summary>
        /// <param name="message">Message that describes the error.</param>
        /// <param name="innerException">Exception that caused the current exception.</param>
        public BarcodeReaderProfileException(string message, Exception innerException) : base(message, innerException) { }
    }
}
