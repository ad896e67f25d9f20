/*
 * Three-byte reference-class token whose only payload is the 16-bit word at position 1, read
 * through WordValue.
 */
using System;

internal class UInt16Token : ShortValueToken
{
	public ushort WordValue
	{
		get
		{
			return (ushort) GetUInt16At(1);
		}
	}

	internal UInt16Token(ushort value) : base(65)
	{

		size = 3;
		data = new byte[size];
		data[0] = 65;
		BitConverter.GetBytes(value).CopyTo(data, 1);
	}

	internal UInt16Token(byte[] rgce, ushort position) : base(rgce, position)
	{

		size = 3;
	}
}
