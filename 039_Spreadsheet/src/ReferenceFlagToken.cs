/*
 * Four-byte token holding a flag byte at position 1 and a 15-bit row number in the word at
 * position 2.
 */
using System;

internal class ReferenceFlagToken : ShortValueToken
{
	private byte flags;

	public byte Flags
	{
		get
		{
			return flags;
		}

		set
		{
			flags = value;
			// The setter writes the whole byte to the buffer without masking.
			data[offset + 1] = value;
		}
	}

	public ushort RowNumber
	{
		get
		{
			return (ushort) (GetUInt16At(2) & 32767);
		}
	}

	internal ReferenceFlagToken(byte[] rgce, ushort position)
		: base(rgce, position)
	{

		size = 4;
		// Parsing keeps only the low seven bits in the field, while the buffer byte stays as read.
		flags = (byte) (rgce[position + 1] & 127);
	}

	internal ReferenceFlagToken(ushort value)
		: base(66)
	{

		size = 4;
		data = new byte[size];
		data[0] = 66;
		// The flag byte stays zero in both the field and the buffer.
		BitConverter.GetBytes(value).CopyTo(data, 2);
	}
}
