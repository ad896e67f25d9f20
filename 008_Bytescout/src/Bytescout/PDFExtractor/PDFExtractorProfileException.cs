/*
 * Defines a PDFExtractorException subtype whose two constructors only forward a message, and
 * optionally a causing exception, to the base class.
 */
namespace Bytescout.PDFExtractor
{
    using System;

    public class PDFExtractorProfileException : PDFExtractorException
    {
        public PDFExtractorProfileException(string message) : 
            base(message)
        {
        }

        /// <summary>
        /// Wraps a lower-level exception so callers can still reach it as the inner cause.
        /// </summary>
        public PDFExtractorProfileException(string message, Exception innerException) : 
            base(message, innerException)
        {
        }
    }
}
