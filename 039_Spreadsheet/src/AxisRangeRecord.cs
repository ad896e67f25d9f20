using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

/// <summary>
/// THIS CLASS APPEARS IN THIS DLL ONLY. DO NOT USE IT IN YOUR APPLICATIONS.
/// This class contains methods and properties for the chart record 0x101F.
/// </summary>
class AxisRangeRecord : RecordBase
{
	internal AxisRangeRecord(byte[] data) : this(data, 0)
	{			
	}

	internal AxisRangeRecord(byte[] data, uint offset) : base(data, offset)
	{						
	}
	
	public double MinX
	{
		get {return ReadDouble(0);}
	}

	public double MaxX
	{
		get {return ReadDouble(8);}
	}

	public double MinY
	{
		get {return ReadDouble(16);}
	}

	public double MaxY
	{
		get {return ReadDouble(24);}
	}

	public double Step
	{
		get {return ReadDouble(32);}
	}

	public ushort Flags
	{
		get {return ReadUInt16(40);}
	}

    /// <summary>
    /// Factory method to create a record from the given initial data
    /// </summary>
    /// <returns></returns>
    public static byte[] BuildAxisRange()
    {
        int size = 42;
        byte[] record = new byte[size + 4];
        byte[] type = BitConverter.GetBytes((ushort)0x101F);
        byte[] length = BitConverter.GetBytes((ushort)size);

        type.CopyTo(record, 0);
        length.CopyTo(record, 2);

        BitConverter.GetBytes(0d).CopyTo(record, 4);
        BitConverter.GetBytes(0d).CopyTo(record, 12);
        BitConverter.GetBytes(0d).CopyTo(record, 20);
        BitConverter.GetBytes(0d).CopyTo(record, 28);
        BitConverter.GetBytes(0d).CopyTo(record, 36);
        BitConverter.GetBytes((ushort)287).CopyTo(record, 44);

        return record;
    }
}
