namespace Bytescout.Spreadsheet
{
	using System;

	/// <summary>
	/// Represents errors that occur when creation of a OLEAutomation Date value fails or 
	/// when creation date from a string is failed.
	/// </summary>
	public class IncorrectOLEAutomationDateException: SpreadsheetException
	{
		/// <summary>
		/// Initializes a new instance of the IncorrectOLEAutomationDateException.
		/// </summary>
		public IncorrectOLEAutomationDateException(): base()
		{
		}

		/// <summary>
		/// Initializes a new instance of the IncorrectOLEAutomationDateException class with a specified 
		/// error message.
		/// </summary>
		/// <param name="message">The message that describes the error. </param>
		public IncorrectOLEAutomationDateException(string message): base(message)
		{
		}

		/// <summary>
		/// Initializes a new instance of the IncorrectOLEAutomationDateException class with a specified 
		/// error message and a reference to the inner exception that is the cause of this exception.
		/// </summary>
		/// <param name="message">The message that describes the error.</param>
		/// <param name="inner">The exception that is the cause of the current exception.</param>
		public IncorrectOLEAutomationDateException(string message, System.Exception inner): base(message, inner)
		{
		}
	}
}
