using System;

namespace ByteScout.InvoiceParser
{
    /// <summary>
    /// Thrown when a document or a template cannot be processed.
    /// </summary>
    public class ParserException : Exception
    {
        public ParserException()
        {
        }

        public ParserException(string message)
            : base(message)
        {
        }

        public ParserException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }

    /// <summary>
    /// Thrown when the document is not a PDF or is damaged.
    /// </summary>
    public class ParserDamagedDocumentException : ParserException
    {
        public ParserDamagedDocumentException(string message)
            : base(message)
        {
        }
    }

    /// <summary>
    /// Thrown when the document password is missing or wrong.
    /// </summary>
    public class ParserInvalidPasswordException : ParserException
    {
        public ParserInvalidPasswordException(string message)
            : base(message)
        {
        }
    }

    /// <summary>
    /// Thrown when the document's security settings forbid reading its content.
    /// </summary>
    public class ParserPermissionsException : ParserException
    {
        public ParserPermissionsException(string message)
            : base(message)
        {
        }
    }
}
