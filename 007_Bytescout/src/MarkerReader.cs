/*
 * Reads one box header, a 32-bit length and a 32-bit tag, and works out the payload size. For tags
 * that GetBoxKind maps to 0, the payload is loaded into a MemoryStream. For header, resolution,
 * UUID-info and codestream boxes, Content stays null and the stream is left at the payload start.
 */
using System.IO;

internal class MarkerReader
{
	private int length;
	private int dataLength;
	private MemoryStream data;
	private TagKind type;

	public bool ReadBox(Stream stream)
	{
		dataLength = 0;
		data = null;
		int tag = 0;

		if (!StreamHelpers.TryReadUInt32(stream, ref length) || !StreamHelpers.TryReadUInt32(stream, ref tag))
			return false;
		type = (TagKind)tag;

		// Length 1 means an extended length follows and 16 header bytes are subtracted. Length 0
		// gives no payload. Any other length drops 8 bytes, so 20 leaves 12.
		if (length == 1)
		{
			if (!StreamHelpers.TryReadPackedPair(stream, ref length))
				return false;
			dataLength = length - 16;
		}
		else if (length == 0)
		{
			dataLength = 0;
		}
		else
		{
			dataLength = length - 8;
		}

		if (dataLength < 0)
			return false;

		if (GetBoxKind(type) != 0)
			return true;

		if (!ReadData(stream, dataLength))
			return false;
		return true;
	}

	public TagKind Type
	{
		get
		{
			return type;
		}
	}

	public MemoryStream Content
	{
		get
		{
			return data;
		}
	}

	public int Length
	{
		get
		{
			return dataLength;
		}
	}

	private int GetBoxKind(TagKind kind)
	{
		switch (kind)
		{
			case TagKind.Jp2Header:
			case TagKind.Resolution:
			case TagKind.UuidInfo:
				return 1;
			case TagKind.Codestream:
				return 2;
			default:
				return 0;
		}
	}

	private bool ReadData(Stream stream, int count)
	{
		// Uses Length and Position, so the stream must be seekable. Fails when fewer than count
		// bytes remain.
		if (stream.Length - stream.Position < count)
			return false;

		byte[] buffer = new byte[count];
		stream.Read(buffer, 0, count);
		data = new MemoryStream();
		data.Write(buffer, 0, buffer.Length);
		data.Position = 0L;
		return true;
	}
}
