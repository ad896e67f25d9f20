using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

/// <summary>
/// THIS CLASS APPEARS IN THIS DLL ONLY. DO NOT USE IT IN YOUR APPLICATIONS.
/// This class contains methods and properties for the chart record 0x1045
/// holding a single object id.
/// </summary>
class ObjectIdRecord2 : RecordBase
{
	internal ObjectIdRecord2(byte[] data) : this(data, 0)
	{			
	}

	internal ObjectIdRecord2(byte[] data, uint offset) : base(data, offset)
	{			
	}


	/// <summary>
	/// The stored object id.
	/// </summary>
	public ushort ObjectId
	{
		get {return ReadUInt16(0);}
	}



	/// <summary>
	/// Factory method to create record from initial data.
	/// </summary>
	/// <param name="objectId"></param>
	/// <returns></returns>
	public static byte[] BuildObjectId(ushort objectId)
	{
		int size = 2;
		byte[] record = new byte[size + 4];
		byte[] type = BitConverter.GetBytes((ushort)0x1045);
		byte[] length = BitConverter.GetBytes((ushort)size);

		type.CopyTo(record, 0);
		length.CopyTo(record, 2);

		BitConverter.GetBytes(objectId).CopyTo(record, 4);
		
		return record;
	}
}
