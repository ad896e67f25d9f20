/*
 * Reads four header fields whose widths depend on IsEnabled. With it, Size and Offset are 32-bit
 * at 0 and 4, and Flags and Count sit at 8 and 10; without it, all four are 16-bit at 0, 2, 4 and
 * 6. BuildEnvelope writes a separate standalone record with code 0x0200.
 */
using System;

internal class ChunkRecord : ShowFlagRecord
{	
	internal ChunkRecord(byte[] inbuffer, uint startOffset) : base(inbuffer, startOffset){ }

	internal ChunkRecord(byte[] inbuffer) : this(inbuffer, 0){ }

	public uint Size
	{
		get { return IsEnabled ? ReadUInt32(0) : ReadUInt16(0); }
	}

	public uint Offset
	{
		get { return IsEnabled ? ReadUInt32(4) : ReadUInt16(2); }
	}

	public ushort Flags
	{
		get { return IsEnabled ? ReadUInt16(8) : ReadUInt16(4); }
	}

	public ushort Count
	{
		get { return IsEnabled ? ReadUInt16(10) : ReadUInt16(6); }
	}

    public static byte[] BuildEnvelope(uint firstRow, uint lastRow, ushort colLeft, ushort colRight)
	{
		// Four header bytes plus a 14-byte body: row values fill body bytes 0-7, column words fill
		// bytes 8-11, and the last two body bytes stay zero.
		byte[] header = new byte[4 + 14];
		byte[] id = BitConverter.GetBytes((ushort)0x0200);
		byte[] length = BitConverter.GetBytes((ushort)14);
		id.CopyTo(header, 0);
		length.CopyTo(header, 2);
		BitConverter.GetBytes(firstRow).CopyTo(header, 4);
		BitConverter.GetBytes(lastRow).CopyTo(header, 8);
		BitConverter.GetBytes(colLeft).CopyTo(header, 12);
		BitConverter.GetBytes(colRight).CopyTo(header, 14);
		return header;
	}
}
