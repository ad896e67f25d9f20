/*
 * Seven-byte operand token with no value or text that reports a Length and, once Start has been
 * set, a ByteSize.
 */
using System;

internal class SharedFormulaToken : OperandToken
{
	private ushort start, byteSize;

	public uint Length
	{
		get
		{
			// The 32-bit word at position 5 is truncated to 16 bits.
			return (ushort) GetUInt32At(5);
		}
	}

	public ushort Start
	{
		set
		{
			start = value;
			// data is indexed at start itself, not at offset plus start; ByteSize is count*8+2, so
			// a count of 3 gives 26, and it stays 0 until Start is set.
			ushort count = BitConverter.ToUInt16(data, start);
			byteSize = (ushort) ((count * 8) + 2);
		}
	}

	public ushort ByteSize
	{
		get
		{
			return byteSize;
		}
	}

	public override string ToString()
	{
		return "";
	}

	// Not a value
	internal override object GetValue()
	{
		return null;
	}

	internal SharedFormulaToken(byte[] rgce, ushort position)
		: base(rgce, position)
	{

		size = 7;
	}
}
