using Bytescout.Spreadsheet.Constants;

internal class NullValueToken : ValuePtgBase
{
	internal NullValueToken(byte[] b, ushort c) : base(b, c)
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
