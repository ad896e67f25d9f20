/*
 * Three-byte integer literal whose value is a 16-bit word at position 1, always read back
 * unsigned.
 */
using System;

// xlValue - Integer value.
internal class IntegerToken : ValueToken
{
	public override string ToString()
	{
		return GetUInt16At(1).ToString();
	}

	// xlInt.
	internal override object GetValue()
	{
		// Because the word is read unsigned, a token built from short -1 returns 65535.
		return (int) GetUInt16At(1);
	}

	internal IntegerToken(byte[] rgce, ushort position)
		: base(rgce, position)
	{

		size = 3;
	}

	internal IntegerToken(short value)
		: base(30)
	{
		size = 3;
		data = new byte[size];
		data[0] = 30;
		BitConverter.GetBytes(value).CopyTo(data, 1);
	}

	internal IntegerToken(string text)
		: base(30)
	{
		size = 3;
		data = new byte[size];
		data[0] = 30;
		// Int16.Parse uses the current culture and throws on text that is not an integer in
		// -32768..32767.
		short value = Int16.Parse(text);
		BitConverter.GetBytes(value).CopyTo(data, 1);
	}
}
