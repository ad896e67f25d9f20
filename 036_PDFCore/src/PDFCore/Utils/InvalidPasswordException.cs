using System;

namespace PDFCore.Utils
{
    /// <summary>
    /// Raised when an encrypted document is opened without its user or owner password.
    /// </summary>
    class InvalidPasswordException : PDFException
    {
        public InvalidPasswordException(string message) : base(message) { }
    }
}
