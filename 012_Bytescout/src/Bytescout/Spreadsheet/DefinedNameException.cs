using System;

namespace Bytescout.Spreadsheet
{
	/// <summary>
	/// DefinedNameException - exception that forms Worksheet.DefinedName.Value property being checked.
	/// </summary>
	public class DefinedNameException : SpreadsheetFormulaException
	{
		public DefinedNameException()
			: base()
		{
		}

		public DefinedNameException(string message)
			: base(message)
		{
		}

		public DefinedNameException(string message, Exception inner)
			: base(message, inner)
		{
		}
	}


}
