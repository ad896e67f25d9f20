using Bytescout.Spreadsheet.Constants;

internal class MissingArgumentToken : AttrPtgBase
{
	internal MissingArgumentToken(byte[] b, ushort c) : base(b, c)
	{
	}

	internal MissingArgumentToken() : base(21)
	{
	}
}
