using System;

namespace Bytescout.BarCodeReader
{
    /// <summary>
    /// The exception that is thrown by the reader when barcodes cannot be decoded with the given input or settings.
    /// </summary>
    public class BarcodeException : Exception
    {
        public BarcodeException(string message) : base(message) { }

        public BarcodeException(string message, Exception innerException) : base(message, innerException) { }
    }
}
