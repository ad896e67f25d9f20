using System;

/// <summary>
/// Thrown when file data (a record, a string table, a directory entry) is malformed.
/// </summary>
internal class DataFormatError : Exception
{
	public DataFormatError()
	{
	}

	public DataFormatError(string message) : base(message)
	{
	}
}
