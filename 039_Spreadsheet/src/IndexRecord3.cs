using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

/// <summary>
/// THIS CLASS APPEARS IN THIS DLL ONLY. DO NOT USE IT IN YOUR APPLICATIONS.
/// 
/// Record 0x0033 that holds a single 16-bit index.
/// 
/// Physical representation (in xls document):
/// 
/// Offset	Size	Contents
/// 0		2		Record identifier = 0x0033
/// 2		2		Remaining record size (2 bytes)
/// 4		2		Index
/// </summary>
internal class IndexRecord3 : RecordBase
{				
	internal IndexRecord3(byte[] data) : this(data, 0)
	{			
	}

	internal IndexRecord3(byte[] data, uint offset) : base(data, offset)
	{						
	}
	
	/// <summary>
	/// The stored index
	/// </summary>
	public ushort Index
	{
		get {return ReadUInt16(0);}			
	}
					
	/// <summary>
	/// Factory method to create a record from the given initial data
	/// </summary>
	/// <param name="index">the index to store</param>
	/// <returns></returns>
	public static byte[] BuildIndex(ushort index)
	{
		int size = 2;
		byte[] record = new byte[size + 4];
		byte[] type = BitConverter.GetBytes((ushort)0x0033);
		byte[] length = BitConverter.GetBytes((ushort)size);

		type.CopyTo(record, 0);
		length.CopyTo(record, 2);

		BitConverter.GetBytes(index).CopyTo(record, 4);
		
		return record;
	}
}
