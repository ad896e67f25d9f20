/*
 * Reads a ushort index at position 0, and builds a matching six-byte record with type 4174, body
 * length 2 and the index.
 */
using System;

internal class IndexRecord : RecordBase
{
	internal IndexRecord(byte[] data) : this(data, 0U)
	{
	}

	internal IndexRecord(byte[] data, uint offset) : base(data, offset)
	{
	}

	public ushort Index
	{
		get
		{
			return ReadUInt16(0);
		}
	}

	public static byte[] BuildIndexBytes(ushort index)
	{
		int length = 2;
		byte[] result = new byte[length + 4];
		BitConverter.GetBytes((ushort)4174).CopyTo(result, 0);
		BitConverter.GetBytes((ushort)length).CopyTo(result, 2);
		BitConverter.GetBytes(index).CopyTo(result, 4);
		return result;
	}
}
