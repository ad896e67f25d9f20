/*
 * Wraps AttrPtgBase, reading a token at a buffer position or creating one with code 21.
 */
using Bytescout.Spreadsheet.Constants;

internal class MissingArgumentToken : AttrPtgBase
{
	internal MissingArgumentToken(byte[] buffer, ushort position) : base(buffer, position)
	{
	}

	internal MissingArgumentToken() : base(21)
	{
	}
}
