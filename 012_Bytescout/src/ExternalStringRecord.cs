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
			if (this.DataSize <= 0)
			{
				return string.Empty;
			}
			if (this.IsEnabled)
			{
				return StringCodec.hca(this.Bytes, this.DataOffset);
			}
			return StringCodec.hcg(this.Bytes, this.DataOffset);
		}
	}

	public static byte[] CreateRecord(string name, RecordType type)
	{
		int num = name.Length;
		if (num <= 255)
		{
			ByteWriter writer = new ByteWriter();
			writer.dar(StringCodec.hbz(name));
			writer.dav(0, BitConverter.GetBytes((ushort)writer.ifu));
			writer.dav(0, BitConverter.GetBytes((ushort)type));
			return writer.daw();
		}
		throw new SpreadsheetException(StringDecoder.Decode(XorHelper.XorString("Sheet name exceed 31 symbols limitation. Sheet name is truncated to 31 symbols.", 61183), 62073));
	}
}
