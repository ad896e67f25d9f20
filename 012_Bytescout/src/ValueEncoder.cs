using System;
using Bytescout.Spreadsheet;

internal class ValueEncoder
{
	internal static byte[] EncodeBlank()
	{
		ByteWriter writer = new ByteWriter();
		writer.daq(0);
		byte[] data = new byte[8];
		writer.dar(data);
		return writer.daw();
	}

	internal static byte[] EncodeDouble(double value)
	{
		ByteWriter writer = new ByteWriter();
		writer.daq(1);
		writer.dar(BitConverter.GetBytes(value));
		return writer.daw();
	}

	internal static byte[] EncodeString(string value)
	{
		ByteWriter writer = new ByteWriter();
		writer.daq(2);
		writer.dar(StringCodec.hbs(value));
		return writer.daw();
	}

	internal static byte[] EncodeBoolean(string value)
	{
		ByteWriter writer = new ByteWriter();
		string text = value.ToUpper();
		if (text == "FALSE")
		{
			writer.daq(4);
			writer.daq(0);
			byte[] data = new byte[7];
			writer.dar(data);
		}
		else
		{
			if (!(text == "TRUE"))
			{
				throw new SpreadsheetException("Not valid");
			}
			writer.daq(4);
			writer.daq(1);
			byte[] data2 = new byte[7];
			writer.dar(data2);
		}
		return writer.daw();
	}

	internal static byte[] EncodeError(string value)
	{
		ByteWriter writer = new ByteWriter();
		byte code = ErrorText.cgv(value);
		if (code == 255)
		{
			throw new SpreadsheetException("Not valid");
		}
		writer.daq(16);
		writer.daq(code);
		byte[] data = new byte[7];
		writer.dar(data);
		return writer.daw();
	}
}
