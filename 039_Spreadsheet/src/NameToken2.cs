/*
 * Five-byte operand token with no value or text, whose NameIndex is the 16-bit word at position 1
 * minus one.
 */
using System;

internal class NameToken2 : OperandToken
{
	public ushort NameIndex
	{
		get
		{
			// A stored 1 gives index 0; a stored 0 wraps to 65535.
			return (ushort) (GetUInt16At(1) - 1);
		}
	}

	public override string ToString()
	{
		return string.Empty;
	}

	// Not a value
	internal override object GetValue()
	{
		return null;
	}

	internal NameToken2(byte[] rgce, ushort position)
		: base(rgce, position)
	{

		size = 5;
	}

	internal NameToken2(ushort value)
		: base(35)
	{

		size = 5;
		data = new byte[size];
		data[0] = 35;
		BitConverter.GetBytes(value).CopyTo(data, 1);
	}
}
