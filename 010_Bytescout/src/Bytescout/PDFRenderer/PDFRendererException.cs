using System;

namespace Bytescout.PDFRenderer
{
	/// <summary>
	/// Error raised by the renderer; the more specific renderer errors derive from it.
	/// </summary>
	public class PDFRendererException : Exception
	{
		public PDFRendererException(string message) : base(message) { }
		public PDFRendererException(string message, Exception innerException) : base(message, innerException) { }
	}

	/// <summary>
	/// Raised when a ProgressChanged handler cancels loading or rendering.
	/// </summary>
	public class PDFRendererCancellationException : PDFRendererException
	{
		public PDFRendererCancellationException() : base("The operation was canceled.") { }
	}

	/// <summary>
	/// Raised when the document can not be parsed.
	/// </summary>
	public class PDFRendererDamagedDocumentException : PDFRendererException
	{
		public PDFRendererDamagedDocumentException(string message, Exception innerException) : base(message, innerException) { }
	}

	/// <summary>
	/// Raised when the document password is missing or wrong and no PasswordRequired handler supplied a valid one.
	/// </summary>
	public class PDFRendererInvalidPasswordException : PDFRendererException
	{
		public PDFRendererInvalidPasswordException(string message) : base(message) { }
	}
}
