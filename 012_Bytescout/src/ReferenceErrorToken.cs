/*
 * A five-byte token whose value is always FORMULAERROR.REF and whose text is empty, whatever its
 * other bytes hold.
 */
using Bytescout.Spreadsheet.Constants;

internal class ReferenceErrorToken : ValueRecord
{
	internal ReferenceErrorToken(byte[] buffer, ushort position) : base(buffer, position)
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
