using System;

internal class VersionedRecord : FlaggedRecord
{
	internal VersionedRecord(byte[] data, uint pos)
		: base(data, pos)
	{
	}

	internal VersionedRecord(byte[] data)
		: this(data, 0)
	{
	}

	/// <summary>
	/// Layout depends on the flag: 16-bit fields at 0, 2, 4, 6 when clear, wider fields at 0, 4, 8,
	/// 10 when set.
	/// </summary>
	public uint Position
	{
		get
		{
			if ( !IsEnabled )
				return this.ReadUInt16(0);
			else
				return this.ReadUInt32(0);
		}
	}

	public uint Size
	{
		get
		{
			if ( !IsEnabled )
				return this.ReadUInt16(2);
			else
				return this.ReadUInt32(4);
		}
	}

	public ushort Count
	{
		get
		{
			if ( !IsEnabled )
				return this.ReadUInt16(4);
			else
				return this.ReadUInt16(8);
		}
	}

	public ushort Flags
	{
		get
		{
			if ( !IsEnabled )
				return this.ReadUInt16(6);
			else
				return this.ReadUInt16(10);
		}
	}

	public static byte[] BuildVersionedRecord(uint val1, uint val2, ushort val3, ushort val4)
	{
		// Builder writes the wide 32-bit form, 14 bytes; the final 2 bytes stay zero, after
		// the wide reader's Flags at 10.
		int recordContentSize = 4 + 4 + 2 + 2 + 2;
		byte[] bytes = new byte[recordContentSize + 4];
		BitConverter.GetBytes((ushort)RecordType.Dimensions).CopyTo(bytes, 0);
		BitConverter.GetBytes((ushort)recordContentSize).CopyTo(bytes, 2);
		BitConverter.GetBytes(val1).CopyTo(bytes, 4);
		BitConverter.GetBytes(val2).CopyTo(bytes, 8);
		BitConverter.GetBytes(val3).CopyTo(bytes, 12);
		BitConverter.GetBytes(val4).CopyTo(bytes, 14);
		return bytes;
	}
}
