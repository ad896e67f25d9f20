using System;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// THIS CLASS APPEARS IN THIS DLL ONLY. DO NOT USE IT IN YOUR APPLICATIONS.
/// This class contains methods and properties for the chart record 0x1044.
/// </summary>
class ColorIndexRecord : RecordBase
{
	internal ColorIndexRecord(byte[] data) : this(data, 0)
	{			
	}

	internal ColorIndexRecord(byte[] data, uint offset) : base(data, offset)
	{			
	}

	public ushort Index
	{
		get {return ReadUInt16(0);}
	}

	public byte Mode
	{
		get {return ReadByte(2);}
	}



	/// <summary>
	/// Factory method to create the record with its default values.
	/// </summary>
	/// <returns></returns>
	public static byte[] BuildDefault()
	{
		int size = 4;
		byte[] record = new byte[size + 4];
		byte[] type = BitConverter.GetBytes((ushort)0x1044);
		byte[] length = BitConverter.GetBytes((ushort)size);

		type.CopyTo(record, 0);
		length.CopyTo(record, 2);

		BitConverter.GetBytes((ushort)10).CopyTo(record, 4);
		record[6] = 0;
		
		return record;
	}
}
