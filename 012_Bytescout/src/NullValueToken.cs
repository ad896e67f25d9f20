/*
 * A value token whose value is always null and whose text is empty.
 */
using Bytescout.Spreadsheet.Constants;

internal class NullValueToken : ValuePtgBase
{
	internal NullValueToken(byte[] buffer, ushort position) : base(buffer, position)
	{
	}

	internal override object GetValue()
	{
		return null;
	}

	public override string ToString()
	{
		return "";
	}
}
