/*
 * Seven-byte operand token holding two 16-bit words at positions 1 and 3, exposed as FirstCell and
 * LastCell; it has no value or text.
 */
using System;

internal class SpanToken : OperandToken
{
	public ushort FirstCell
	{
		get
		{
			return (ushort) GetUInt16At(1);
		}
	}

	public ushort LastCell
	{
		// Where the input is 1, the value expected to be 0
		get
		{
			// A stored 0 wraps to 65535 after the subtraction.
			return (ushort) (GetUInt16At(3) - 1);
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

	internal SpanToken(byte[] rgce, ushort position)
		: base(rgce, position)
	{

		size = 7;
	}

	internal SpanToken(ushort first, ushort last)
		: base(57)
	{

		size = 7;
		data = new byte[size];
		data[0] = 57;
		// Both words are written exactly as passed in.
		BitConverter.GetBytes(first).CopyTo(data, 1);
		BitConverter.GetBytes(last).CopyTo(data, 3);
	}
}
