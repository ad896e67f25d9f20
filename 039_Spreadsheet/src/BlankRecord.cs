using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

/// <summary>
/// THIS CLASS APPEARS IN THIS DLL ONLY. DO NOT USE IT IN YOUR APPLICATIONS.
/// This class contains methods and properties for the chart record 0x1001.
/// As of today we use a constant record.
/// </summary>
class BlankRecord : RecordBase
{
	internal BlankRecord(byte[] data) : this(data, 0)
	{			
	}

	internal BlankRecord(byte[] data, uint offset) : base(data, offset)
	{						
	}

    /// <summary>
    /// Factory method to create record from initial data.
    /// </summary>
    /// <returns></returns>
    public static byte[] BuildBlank()
    {
        int size = 2;
        byte[] record = new byte[size + 4];

        byte[] type = BitConverter.GetBytes((ushort)0x1001);
        byte[] length = BitConverter.GetBytes((ushort)size);

        type.CopyTo(record, 0);
        length.CopyTo(record, 2);

        BitConverter.GetBytes((ushort)0).CopyTo(record, 4);
        return record;
    }

}
