/*
 * An internal exception type whose constructors pass a message, and optionally an inner exception,
 * to PDFException.
 */
using System;
using PDFCore.Utils;

namespace PDFCore.Converter
{
    internal class PDFOptimzerException : PDFException
    {
        public PDFOptimzerException(string message) : base(message)
        {
        }

        public PDFOptimzerException(string message, Exception inner) : base(message, inner)
        {
        }
    }
}
