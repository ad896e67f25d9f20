/*
 * Models one six-byte drawing property: a ushort id followed by a 32-bit payload at offset + 2.
 * The id's low 14 bits give RawIndex, bit 14 IsFlagged and bit 15 IsChained. Subclasses set a
 * fixed id in data and fill the payload.
 */
using System;

using Bytescout.Spreadsheet.MSODrawing;
using Bytescout.Spreadsheet.BaseClasses;


internal class ShapePropertyBase
{
	protected byte[]			data;
	protected byte[]			trailer;
	protected uint			offset;

	public ShapePropertyBase()
	{
		data = new byte[6];
	}

	public ShapePropertyBase(byte[] buff, uint offs)
	{
		this.data = buff;
		this.offset = offs;
	}

	/// <summary>
	/// Example: id bytes 0x01, 0x01 read as 0x0101, so RawIndex is 257 and both flag bits are
	/// clear.
	/// </summary>
	public UInt16 RawIndex
	{
		get
		{
			return (UInt16)(BitConverter.ToUInt16(data, (int)offset) & 0x3FFF);
		}
	}

	public Boolean IsFlagged
	{
		get
		{ 
			return ((BitConverter.ToUInt16(data, (int)offset) & 0x4000) == 0x4000);
		}
	}

	public Boolean IsChained
	{ 
		get
		{ 
			return ((BitConverter.ToUInt16(data, (int)offset) & 0x8000) == 0x8000);}
	}

	public Int32 Payload
	{
		get
		{
			return BitConverter.ToInt32(data, (int)offset + 2);
		}
		set
		{
			Array.Copy(BitConverter.GetBytes(value), 0, data, (int)offset + 2, 4);
		}
	}

	public byte[] ToBytes()
	{
		ByteWriter ds = new ByteWriter();
		ds.AddRange(data);
		return ds.ToArray();
	}

	/// <summary>
	/// trailer stays null unless a subclass sets it. AddAnyEscherRecordInPicturesStack asks for it
	/// only when IsChained is true.
	/// </summary>
	public byte[] GetTrailer()
	{
		return trailer;
	}

}


internal class Degree : ShapePropertyBase
{
	public Degree(double val)
	{ 
		data =  new byte[6] {0x04, 0, 0, 0, 0, 0};
	
		NumberCodec.SetDouble(this.data, 2, val);
	}
}


internal class ViewportTop : ShapePropertyBase
{
	public ViewportTop(double val)
	{
		data = new byte[6] { 0x00, 0x01, 0, 0, 0, 0 };

		NumberCodec.SetDouble(this.data, 2, val);
	}

}


internal class Viewpoint_HC : ShapePropertyBase
{
	public Viewpoint_HC(double val)
	{
		data = new byte[6] { 0x01, 0x01, 0, 0, 0, 0 };

		NumberCodec.SetDouble(this.data, 2, val);
	}
}
