/*
 * A seven-byte token carrying two indexes, in bytes 1-2 and 3-4, with a null value and empty text.
 */
using System;

using Bytescout.Spreadsheet.Constants;

internal class IndexPairToken : ValueRecord
{
	internal IndexPairToken(byte[] buffer, ushort position) : base(buffer, position)
	{
		base.size = 7;
	}

	internal IndexPairToken(ushort firstIndex, ushort lastIndex) : base(57)
	{
		base.size = 7;
		this.data = new byte[size];
		this.data[0] = 57;
		BitConverter.GetBytes(firstIndex).CopyTo(this.data, 1);
		BitConverter.GetBytes(lastIndex).CopyTo(this.data, 3);
	}

	public ushort FirstIndex
	{
		get
		{
			return (ushort)this.ReadUInt16(1);
		}
	}

	public ushort LastIndex
	{
		get
		{
			// Unlike FirstIndex this subtracts one, so IndexPairToken(2, 5) reports LastIndex 4,
			// and a stored 0 wraps to 65535.
			return (ushort)(this.ReadUInt16(3) - 1u);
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
