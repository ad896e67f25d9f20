/*
 * Reads a series style record's bytes, color and three 16-bit values at fixed payload offsets, and
 * builds a default record of this type.
 */
using System;
using System.Drawing;

internal class SeriesStyleRecord : BiffRecord2
{
	#region Constructor
	internal SeriesStyleRecord(byte[] data) : this(data, 0)
	{}


	internal SeriesStyleRecord(byte[] data, uint offset) : base(data, offset)
	{}
	#endregion


	public byte ShapeType
	{
		get
		{
			return	ReadByte(0);
		}
	}

	public byte FillPattern
	{
		get
		{
			return	ReadByte(1);
		}
	}

	public byte BorderStyle
	{
		get
		{
			return	ReadByte(2);
		}
	}

	public byte BorderWeight
	{
		get
		{
			return	ReadByte(3);
		}
	}

	public Color FillColor
	{
		get
		{
			return	ColorCodec.ReadColor(Data, DataOffset + 4);
		}
	}

	public ushort MarkerX
	{
		get
		{
			return	ReadUInt16(24);
		}
	}

	public ushort MarkerY
	{
		get
		{
			return	ReadUInt16(26);
		}
	}

	public ushort MarkerZ
	{
		get
		{
			return	ReadUInt16(28);
		}
	}


	/// <summary>
	/// Writes 34 bytes: id 0x101e and payload length 0x001e (30), the four bytes 2, 0, 3, 1, and
	/// the WindowText color at index 8. Then come 35, 77 and 0 as 16-bit values at 28, 30 and 32.
	/// Any bytes between the color and index 28 that WriteColor does not touch stay zero.
	/// </summary>
	public static byte[] SerializeSeriesStyle()
	{
		byte[]	data = new byte[34];
		byte[]	id = BitConverter.GetBytes((ushort)0x101e);
		byte[]	size = BitConverter.GetBytes((ushort)0x001e);
		id.CopyTo(data, 0);
		size.CopyTo(data, 2);
		data[4] = 2;
		data[5] = 0;
		data[6] = 3;
		data[7] = 1;
		ColorCodec.WriteColor(data, 8, SystemColors.WindowText);
		BitConverter.GetBytes((ushort)35).CopyTo(data, 28);
		BitConverter.GetBytes((ushort)77).CopyTo(data, 30);
		BitConverter.GetBytes((ushort)0).CopyTo(data, 32);
		return	data;
	}
}
