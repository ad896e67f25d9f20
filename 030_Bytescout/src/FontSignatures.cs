/// <summary>
/// Compares the first 32-bit value of font data with fixed signature constants, and finds a table
/// record by tag so that its offset and length can be passed to a CmapReader.
/// </summary>
internal static class FontSignatures
{
	internal static bool IsTrueTypeHeader(byte[] data)
	{
		uint num = 65536u;
		uint num2 = 1953784678u;
		ByteStream byteStream = new ByteStream(data);
		uint num3 = (uint)byteStream.ReadInt32();
		return num3 == num || num3 == num2;
	}

	internal static bool IsOpenTypeCffHeader(byte[] data)
	{
		uint num = 1330926671u;
		ByteStream byteStream = new ByteStream(data);
		return (uint)byteStream.ReadInt32() == num;
	}

	internal static CmapReader ReadCmapSubtable(ByteStream stream)
	{
		// Skips the first four bytes, reads the table count and discards three 16-bit fields
		// before the table records begin.
		stream.Position = 4;
		ushort tableCount = (ushort)stream.ReadInt16();
		stream.ReadInt16();
		stream.ReadInt16();
		stream.ReadInt16();
		// Both stay -1 and are passed on as -1 when no record matches.
		int offset = -1;
		int length = -1;
		for (int i = 0; i < tableCount; i++)
		{
			TableRecord record = new TableRecord();
			record.Read(stream);
			if (record.Tag == ResourceKeys.GetString("", 57345))
			{
				offset = (int)record.Offset;
				length = (int)record.Length;
				break;
			}
		}
		CmapReader reader = new CmapReader();
		reader.WriteTo(stream, offset, length);
		return reader;
	}
}
