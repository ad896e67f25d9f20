using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

/// <summary>
/// THIS CLASS APPEARS IN THIS DLL ONLY. DO NOT USE IT IN YOUR APPLICATIONS.
/// This class contains methods and properties for the chart record 0x101E.
/// Specifies text formatting.
/// </summary>
class TextFormatRecord : RecordBase
{
	internal TextFormatRecord(byte[] data) : this(data, 0)
	{
	}

	internal TextFormatRecord(byte[] data, uint offset) : base(data, offset)
	{						
	}
	
	public byte Mode
	{
		get {return ReadByte(0);}
	}

	public byte Alignment
	{
		get {return ReadByte(1);}
	}

	public byte Orientation
	{
		get {return ReadByte(2);}
	}

	public byte Visibility
	{
		get {return ReadByte(3);}
	}

	/// <summary>
	/// Color.
	/// </summary>
	public System.Drawing.Color FillColor
	{
		get
		{ 
			return PixelColorCodec.ReadColor(this.recordData, this.BodyOffset + 4);
		}
	}

	public ushort LineWidth
	{
		get {return ReadUInt16(24);}
	}
	
	public ushort Spacing
	{
		get {return ReadUInt16(26);}
	}

	public ushort Angle
	{
		get {return ReadUInt16(28);}
	}

	/// <summary>
	/// Factory method to create record from initial data.
	/// </summary>
	/// <returns></returns>
	public static byte[] BuildTextFormat()
	{
		int size = 30;
		byte[] record = new byte[size + 4];
		byte[] type = BitConverter.GetBytes((ushort)0x101E);
		byte[] length = BitConverter.GetBytes((ushort)size);

		type.CopyTo(record, 0);
		length.CopyTo(record, 2);

		record[4] = (byte)2;
		record[5] = (byte)0;
		record[6] = (byte)3;
		record[7] = (byte)1;

		PixelColorCodec.WriteColor(record, 8, System.Drawing.SystemColors.WindowText);

		BitConverter.GetBytes((ushort)35).CopyTo(record, 28);
		BitConverter.GetBytes((ushort)77).CopyTo(record, 30);
		BitConverter.GetBytes((ushort)0).CopyTo(record, 32);

		return record;
	}

}
