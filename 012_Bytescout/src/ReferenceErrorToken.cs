using Bytescout.Spreadsheet.Constants;

internal class ReferenceErrorToken : ValueRecord
{
	internal ReferenceErrorToken(byte[] b, ushort c) : base(b, c)
	{
		base.size = 5;
	}

	internal ReferenceErrorToken() : base(42)
	{
		base.size = 5;
		this.data = new byte[size];
		this.data[0] = 42;
	}

	internal override object GetValue()
	{
		return FORMULAERROR.REF;
	}

	public override string ToString()
	{
		return "";
	}
}
