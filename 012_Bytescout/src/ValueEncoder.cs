/*
 * Encodes a single value as a tag byte followed by its payload: 0 for blank, 1 for double, 2 for
 * string, 4 for boolean and 16 for error. Apart from strings, every result is 9 bytes, with unused
 * payload bytes left at zero.
 */
using System;
using Bytescout.Spreadsheet;

internal class ValueEncoder
{
	internal static byte[] EncodeBlank()
	{
		ByteWriter writer = new ByteWriter();
		writer.Add(0);
		byte[] data = new byte[8];
		writer.AddRange(data);
		return writer.ToArray();
	}

	internal static byte[] EncodeDouble(double value)
	{
		ByteWriter writer = new ByteWriter();
		writer.Add(1);
		writer.AddRange(BitConverter.GetBytes(value));
		return writer.ToArray();
	}

	internal static byte[] EncodeString(string value)
	{
		ByteWriter writer = new ByteWriter();
		writer.Add(2);
		writer.AddRange(StringCodec.EncodeShortString(value));
		return writer.ToArray();
	}

	/// <summary>
	/// Matches TRUE or FALSE case-insensitively through ToUpper and stores 1 or 0 after the tag;
	/// any other text throws.
	/// </summary>
	internal static byte[] EncodeBoolean(string value)
	{
		ByteWriter writer = new ByteWriter();
		string text = value.ToUpper();
		if (text == "FALSE")
		{
			writer.Add(4);
			writer.Add(0);
			byte[] data = new byte[7];
			writer.AddRange(data);
		}
		else
		{
			if (!(text == "TRUE"))
			{
				throw new SpreadsheetException("Not valid");
			}
			writer.Add(4);
			writer.Add(1);
			byte[] data2 = new byte[7];
			writer.AddRange(data2);
		}
		return writer.ToArray();
	}

	internal static byte[] EncodeError(string value)
	{
		ByteWriter writer = new ByteWriter();
		byte code = ErrorText.GetCode(value);
		// A code of 255 is treated as unrecognised text and throws rather than being written.
		if (code == 255)
		{
			throw new SpreadsheetException("Not valid");
		}
		writer.Add(16);
		writer.Add(code);
		byte[] data = new byte[7];
		writer.AddRange(data);
		return writer.ToArray();
	}
}
