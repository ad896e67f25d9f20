/*
 * Two-byte Boolean literal: byte 1 holds the value, read by GetValue and ToString, and the bool
 * constructor builds its own buffer with the token id at byte 0.
 */
using System;

using Bytescout.Spreadsheet.Constants;

// Logical Boolean.
internal class BoolToken : ValueToken
{
	public override string ToString()
	{
		// Any non-zero byte counts as true, not only 1.
		var b = data[offset + 1] > 0;
		if (b)
		{
			return StringTable3.GetString("CC06A368C8EB3651008F398C5830\0DAJ0066", 58413);
		}
		else
		{
			return StringTable3.GetString("DAJ200F3B3CDD520D40069BC29E31\0CC06A368C8EB3651008F398C5830", 61949);
		}
	}

	// xlBool.
	internal override object GetValue()
	{
		return data[offset + 1] > 0;
	}

	internal BoolToken(byte[] rgce, ushort position)
		: base(rgce, position)
	{

		size = 2;
	}

	internal BoolToken(bool value)
		: base(29)
	{

		size = 2;
		data = new byte[size];
		data[0] = 29;
		// true is written as 1 and false as 0.
		data[1] = (byte) (value ? 1 : 0);
	}
}
