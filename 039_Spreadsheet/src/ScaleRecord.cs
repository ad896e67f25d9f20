using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

/// <summary>
/// THIS CLASS APPEARS IN THIS DLL ONLY. DO NOT USE IT IN YOUR APPLICATIONS.
/// This class contains methods and properties for the chart record 0x1065.
/// </summary>
class ScaleRecord : RecordBase
{
	internal ScaleRecord(byte[] data) : this(data, 0)
	{			
	}

	internal ScaleRecord(byte[] data, uint offset) : base(data, offset)
	{			
	}

	/// <summary>
	/// The stored value.
	/// </summary>
	public ushort Value
	{
		get {return ReadUInt16(0);}
	}
	
	/// <summary>
	/// Factory method to create record from initial data.
	/// </summary>
	/// <param name="value">ushort - the value to store</param>
	/// <returns></returns>
	public static byte[] BuildScale(ushort value)
	{
		int size = 2;
		byte[] record = new byte[size + 4];
		byte[] type = BitConverter.GetBytes((ushort)0x1065);
		byte[] length = BitConverter.GetBytes((ushort)size);

		type.CopyTo(record, 0);
		length.CopyTo(record, 2);

		BitConverter.GetBytes(value).CopyTo(record, 4);
		
		return record;
	}
}
