namespace Bytescout.Spreadsheet
{
	using System;

	/// <summary>
	/// The exception that is thrown when the document is protect by password. 
	/// Password is required to access the document. 
	/// </summary>
	public class InvalidPasswordException: SpreadsheetProtectionException
	{
		/// <summary>
		/// Initializes a new instance of the InvalidPasswordException class with no error message.
		/// </summary>
		public InvalidPasswordException(): base()
		{
		}

		/// <summary>
		/// Initializes a new instance of the InvalidPasswordException class with a specified 
		/// error message.
		/// </summary>
		/// <param name="message">The message that describes the error.  </param>
		public InvalidPasswordException(string message): base(message)
		{
		}

		/// <summary>
		/// Initializes a new instance of the InvalidPasswordException class with a specified 
		/// error message and a reference to the inner exception that is the cause of this exception.
		/// </summary>
		/// <param name="message">The message that describes the error.</param>
		/// <param name="inner">The exception that is the cause of the current exception.</param>
		public InvalidPasswordException(string message, System.Exception inner): base(message, inner)
		{
		}
	}
}
