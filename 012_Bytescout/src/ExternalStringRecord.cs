/*
 * Reads and builds a record that holds one short string. Value picks the Unicode or ANSI
 * short-string reader from IsEnabled. CreateRecord encodes a name and puts the type and length
 * words in front of it, so the output is a complete record.
 */
using System;
using System.Text;
using Bytescout.Spreadsheet;

internal class ExternalStringRecord : FlaggedRecord
{
	internal ExternalStringRecord(byte[] data, uint offset) : base(data, offset)
	{
	}

	internal ExternalStringRecord(byte[] data) : this(data, 0u)
	{
	}

	public string Value
	{
		get
		{
			// An empty data part yields an empty string, and no string reader runs.
			if (this.DataSize <= 0)
			{
				return string.Empty;
			}
			if (this.IsEnabled)
			{
				return StringCodec.ReadShortString(this.Bytes, this.DataOffset);
			}
			return StringCodec.ReadShortAnsiString(this.Bytes, this.DataOffset);
		}
	}

	public static byte[] CreateRecord(string name, RecordType type)
	{
		int nameLength = name.Length;
		if (nameLength <= 255)
		{
			ByteWriter writer = new ByteWriter();
			writer.AddRange(StringCodec.EncodeShortString(name));
			// The length is taken before either header word is inserted, so it counts only the
			// encoded string. Inserting the length first and then the type, both at position 0,
			// puts the type word first in the output.
			writer.InsertRange(0, BitConverter.GetBytes((ushort)writer.Length));
			writer.InsertRange(0, BitConverter.GetBytes((ushort)type));
			return writer.ToArray();
		}
		// Names longer than 255 characters always throw; no record is built for them.
		throw new SpreadsheetException(StringDecoder.Decode(XorHelper.XorString("Sheet name exceed 31 symbols limitation. Sheet name is truncated to 31 symbols.", 61183), 62073));
	}
}
