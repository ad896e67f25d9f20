/*
 * A five-byte token holding an index in bytes 1-2, with a null value and empty text.
 */
using System;

using Bytescout.Spreadsheet.Constants;

internal class ExternalIndexToken : ValueRecord
{
	internal ExternalIndexToken(byte[] buffer, ushort position) : base(buffer, position)
	{
		base.size = 5;
	}

	internal ExternalIndexToken(ushort externalIndex) : base(35)
	{
		base.size = 5;
		this.data = new byte[size];
		this.data[0] = 35;
		BitConverter.GetBytes(externalIndex).CopyTo(this.data, 1);
	}

	public ushort ExternalIndex
	{
		get
		{
			// Reports the stored number minus one, so a stored 0 wraps to 65535 and the
			// constructor's argument 3 reads back as 2.
			return (ushort)(this.ReadUInt16(1) - 1u);
		}
	}

	internal override object GetValue()
	{
		return null;
	}

	public override string ToString()
	{
		return string.Empty;
	}
}
