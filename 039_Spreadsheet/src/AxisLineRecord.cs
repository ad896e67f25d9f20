using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;

/// <summary>
/// THIS CLASS APPEARS IN THIS DLL ONLY. DO NOT USE IT IN YOUR APPLICATIONS.
/// This class contains methods and properties for the chart record 0x1003.
/// </summary>
class AxisLineRecord : RecordBase
{
	internal AxisLineRecord(byte[] data) : this(data, 0)
	{
	}

	internal AxisLineRecord(byte[] data, uint offset) : base(data, offset)
	{
	}

	public ushort Kind
	{
		get {return ReadUInt16(0);}
	}

	public ushort Flags
	{
		get {return ReadUInt16(2);}
	}

	public ushort Left
	{
		get {return ReadUInt16(4);}
	}

	public ushort Top
	{
		get {return ReadUInt16(6);}
	}

	public ushort Width
	{
		get {return ReadUInt16(8);}
	}

	public ushort Height
	{
		get {return ReadUInt16(10);}
	}

	/// <summary>
	/// Factory method to create a record from the given initial data
	/// </summary>
	/// <param name="left">ushort - see Left</param>
	/// <param name="top">ushort - see Top</param>
	/// <param name="height">ushort - see Height</param>
	/// <returns>byte[] - created structure that could be written to output stream via BinaryWriter.Write</returns>
	public static byte[] CreateAxisRecord(ushort left, ushort top, ushort height)
	{
		int size = 12;
		byte[] record = new byte[size + 4];
		byte[] type = BitConverter.GetBytes((ushort)0x1003);
		byte[] length = BitConverter.GetBytes((ushort)size);

		type.CopyTo(record, 0);
		length.CopyTo(record, 2);

		BitConverter.GetBytes((ushort)1).CopyTo(record, 4);
		BitConverter.GetBytes((ushort)1).CopyTo(record, 6);
		BitConverter.GetBytes(left).CopyTo(record, 8);
		BitConverter.GetBytes(top).CopyTo(record, 10);
		BitConverter.GetBytes((ushort)1).CopyTo(record, 12);
		BitConverter.GetBytes(height).CopyTo(record, 14);

		return record;
	}
}
