/*
 * Decodes a string record body, and builds a string record of a given type from text of at most
 * 255 characters.
 */
using System;
using Bytescout.Spreadsheet;

internal class UnicodeStringRecord : ShowFlagRecord
{
	internal UnicodeStringRecord(byte[] data, uint offset) : base(data, offset)
	{
	}

	internal UnicodeStringRecord(byte[] data) : this(data, 0U)
	{
	}

	public string Text
	{
		get
		{
			// An empty body gives an empty string; otherwise the inherited IsEnabled flag chooses
			// between the two decoders.
			bool hasBody = BodyLength > 0;
			if (!hasBody)
			{
				return string.Empty;
			}
			if (IsEnabled)
			{
				return StringCodec.ReadOptionalString(Bytes, BodyOffset);
			}
			return StringCodec.ReadUshortString(Bytes, BodyOffset);
		}
	}

	public static byte[] BuildUnicodeStringBytes(string text, RecordType type)
	{
		if (text.Length > 255)
		{
			throw new SpreadsheetException(StringTable3.GetString("", 61180));
		}
		ByteList list = new ByteList();
		byte[] value = StringCodec.EncodeLengthPrefixed(text);
		list.AddRange(value);
		// The length is inserted first and the type before it, so the result reads type, encoded
		// body length, then body.
		list.InsertRange(0, BitConverter.GetBytes((ushort)list.Count));
		list.InsertRange(0, BitConverter.GetBytes((ushort)type));
		return list.ToArray();
	}
}
