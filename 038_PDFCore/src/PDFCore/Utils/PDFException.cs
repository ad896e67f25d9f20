/*
 * PDFException is the base for three subclasses that add no members, so a handler for PDFException
 * also catches the other three. Each type offers a message-only constructor and a
 * message-plus-inner constructor.
 */
using System;

namespace PDFCore.Utils
{
    class PDFException : Exception
    {
        public PDFException(string message) : base(message) { }
        /// <summary>
        /// The Exception base keeps inner as InnerException.
        /// </summary>
        public PDFException(string message, Exception inner) : base(message, inner) { }
    }


    class DecoderException : PDFException
    {
        public DecoderException(string message, Exception inner) : base(message, inner) { }
        public DecoderException(string message) : base(message) { }
    }

    class DocumentParseException : PDFException
    {
        public DocumentParseException(string message) : base(message) { }
        public DocumentParseException(string message, Exception inner) : base(message, inner) { }
    }


    class ImageFormatException : PDFException
    {
        public ImageFormatException(string message) : base(message) { }
        public ImageFormatException(string message, Exception inner) : base(message, inner) { }
    }
}
