/*
 * Holds the header record that goes before a run of list entries; RecordList.Serialize rewrites
 * its Size field to the entry count.
 */
using System;

internal class ListHeaderRecord : BiffRecord2
{
	#region Constructor
	internal ListHeaderRecord(byte[] data) : this(data, 0)
	{}


	internal ListHeaderRecord(byte[] data, uint offset) : base(data, offset)
	{}
	#endregion


	/// <summary>
	/// Builds an 8-byte record: id 0x0059, payload length 4, then size and offset.
	/// </summary>
	internal ListHeaderRecord(short size, ushort offset)
	{
		Data = new byte[8];

		BitConverter.GetBytes((ushort)0x0059).CopyTo(Data, 0);
		BitConverter.GetBytes((ushort)0x0004).CopyTo(Data, 2);
		BitConverter.GetBytes(size).CopyTo(Data, 4);
		BitConverter.GetBytes(offset).CopyTo(Data, 6);
	}


	public ushort Size
	{
		get
		{
			return	ReadUInt16(0);
		}

		set
		{
			WriteUInt16(value, 0);
		}
	}

	public int Offset2
	{
		get
		{
			return	ReadUInt16(2);
		}
	}
}
