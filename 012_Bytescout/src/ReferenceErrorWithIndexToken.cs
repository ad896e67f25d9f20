/*
 * A seven-byte token carrying an index in bytes 1-2; its value is always FORMULAERROR.REF and its
 * text is empty.
 */
using System;
using Bytescout.Spreadsheet.Constants;

internal class ReferenceErrorWithIndexToken : ValueRecord
{
	internal ReferenceErrorWithIndexToken(byte[] buffer, ushort position) : base(buffer, position)
	{
		base.size = 7;
	}

	internal ReferenceErrorWithIndexToken() : base(60)
	{
		base.size = 7;
		this.data = new byte[size];
		this.data[0] = 60;
	}

	/// <summary>
	/// Chaining to the parameterless constructor allocates the seven bytes before the index is
	/// written into them.
	/// </summary>
	internal ReferenceErrorWithIndexToken(ushort index) : this()
	{
		BitConverter.GetBytes(index).CopyTo(this.data, 1);
	}

	public ushort Index
	{
		get
		{
			return (ushort)this.ReadUInt16(1);
		}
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
