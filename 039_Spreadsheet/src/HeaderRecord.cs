/*
 * Reads a record with ushort type, size and count at 0, 2 and 4, a uint timestamp at 6, and a
 * label decoded from body offset 8.
 */
using System;

internal class HeaderRecord : RecordBase
{
	internal HeaderRecord(byte[] data) : this(data, 0U)
	{
	}

	internal HeaderRecord(byte[] data, uint offset) : base(data, offset)
	{
	}

	public ushort Type
	{
		get
		{
			return ReadUInt16(0);
		}
	}

	public ushort Size
	{
		get
		{
			return ReadUInt16(2);
		}
	}

	public ushort Count
	{
		get
		{
			return ReadUInt16(4);
		}
	}

	public uint Timestamp
	{
		get
		{
			return ReadUInt32(6);
		}
	}

	public string Label
	{
		get
		{
			return StringCodec.ReadOptionalString(recordData, BodyOffset + 8);
		}
	}
}
