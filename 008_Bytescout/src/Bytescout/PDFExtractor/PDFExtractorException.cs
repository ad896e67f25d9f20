using System;

namespace Bytescout.PDFExtractor
{
    /// <summary>
    /// Error raised by the extractors.
    /// </summary>
    public class PDFExtractorException : Exception
    {
        public PDFExtractorException() { }
        public PDFExtractorException(string message) : base(message) { }
        public PDFExtractorException(string message, Exception innerException) : base(message, innerException) { }
    }

    /// <summary>
    /// The document is not a PDF or is damaged.
    /// </summary>
    public class PDFExtractorDamagedDocumentException : PDFExtractorException
    {
        public PDFExtractorDamagedDocumentException() { }
        public PDFExtractorDamagedDocumentException(string message) : base(message) { }
        public PDFExtractorDamagedDocumentException(string message, Exception innerException) : base(message, innerException) { }
    }

    /// <summary>
    /// The password given does not open the document.
    /// </summary>
    public class PDFExtractorInvalidPasswordException : PDFExtractorException
    {
        public PDFExtractorInvalidPasswordException() { }
        public PDFExtractorInvalidPasswordException(string message) : base(message) { }
        public PDFExtractorInvalidPasswordException(string message, Exception innerException) : base(message, innerException) { }
    }

    /// <summary>
    /// The document's permissions forbid extracting its content.
    /// </summary>
    public class PDFExtractorPermissionsException : PDFExtractorException
    {
        public PDFExtractorPermissionsException() { }
        public PDFExtractorPermissionsException(string message) : base(message) { }
        public PDFExtractorPermissionsException(string message, Exception innerException) : base(message, innerException) { }
    }

    /// <summary>
    /// A progress handler asked to cancel.
    /// </summary>
    public class PDFExtractorCancellationException : PDFExtractorException
    {
        public PDFExtractorCancellationException() : base("Operation cancelled.") { }
        public PDFExtractorCancellationException(string message) : base(message) { }
        public PDFExtractorCancellationException(string message, Exception innerException) : base(message, innerException) { }
    }
}
