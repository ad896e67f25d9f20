using System;

namespace Bytescout.PDF2HTML
{
    /// <summary>
    /// Thrown when the PDF document cannot be loaded or converted.
    /// </summary>
    public class PDF2HTMLException : Exception
    {
        public PDF2HTMLException(string message) : base(message)
        {
        }

        public PDF2HTMLException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    /// <summary>
    /// Thrown when the PDF document is damaged and cannot be parsed.
    /// </summary>
    public class PDF2HTMLDamagedDocumentException : PDF2HTMLException
    {
        public PDF2HTMLDamagedDocumentException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    /// <summary>
    /// Thrown when the password of an encrypted PDF document is missing or wrong.
    /// </summary>
    public class PDF2HTMLInvalidPasswordException : PDF2HTMLException
    {
        public PDF2HTMLInvalidPasswordException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// Thrown when the permissions of an encrypted PDF document forbid copying its content.
    /// </summary>
    public class PDF2HTMLPermissionsException : PDF2HTMLException
    {
        public PDF2HTMLPermissionsException(string message) : base(message)
        {
        }
    }
}
