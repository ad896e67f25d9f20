using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

/// <summary>
/// THIS CLASS APPEARS IN THIS DLL ONLY. DO NOT USE IT IN YOUR APPLICATIONS.
/// This class contains methods and properties for the chart record 0x1025.
/// </summary>
class ChartAreaRecord : RecordBase
{
	internal ChartAreaRecord(byte[] data) : this(data, 0)
	{
	}

	internal ChartAreaRecord(byte[] data, uint offset) : base(data, offset)
	{						
	}
	
	public byte Kind
	{
		get {return ReadByte(0);}
	}

	public byte Style
	{
		get {return ReadByte(1);}
	}

	public ushort Format
	{
		get {return ReadUInt16(2);}
	}

	/// <summary>
	/// Border color.
	/// </summary>
	public System.Drawing.Color BorderColor
	{
		get
		{ 
			return PixelColorCodec.ReadColor(this.recordData, this.BodyOffset + 4);
		}
	}

	public int X
	{
		get {return ReadInt32(8);}
	}

	public int Y
	{
		get {return ReadInt32(12);}
	}

	public int Width
	{
		get {return ReadInt32(16);}
	}

	public int Height
	{
		get {return ReadInt32(20);}
	}

	public ushort Rotation
	{
		get {return ReadUInt16(24);}
	}

	public ushort Depth
	{
		get {return ReadUInt16(26);}
	}

	public ushort Gap
	{
		get {return ReadUInt16(28);}
	}

	public ushort Elevation
	{
		get {return ReadUInt16(30);}
	}

	/// <summary>
	/// Factory method to create record from initial data.
	/// </summary>
	/// <param name="chart">the chart, or null for the default record</param>
	/// <param name="x">int - see X</param>
	/// <param name="y">int - see Y</param>
	/// <param name="width">int - see Width</param>
	/// <param name="height">int - see Height</param>
	/// <param name="showBorders">bool - whether borders are shown</param>
	/// <param name="elevation">ushort - see Elevation</param>
	/// <returns>record for the given values</returns>
	public static byte[] BuildChartArea(Bytescout.Spreadsheet.Charts.Chart chart, int x, int y, int width, int height, bool showBorders, ushort elevation)
	{
		ushort intFormat = 129;
		ushort intOptions = 12272;
		int size = 32;

		byte[] record = new byte[size + 4];

		BitConverter.GetBytes((ushort)0x1025).CopyTo(record, 0);
		BitConverter.GetBytes((ushort)size).CopyTo(record, 2);
		
		if (chart == null)
		{
			record[4] = 2;
			record[5] = 2;
			
			BitConverter.GetBytes((ushort)1).CopyTo(record, 6);
			
			PixelColorCodec.WriteColor(record, 8, System.Drawing.SystemColors.WindowText);
			BitConverter.GetBytes((int)-47).CopyTo(record, 12);
			BitConverter.GetBytes((int)-78).CopyTo(record, 16);

			BitConverter.GetBytes((int)0).CopyTo(record, 20);
			BitConverter.GetBytes((int)0).CopyTo(record, 24);

			BitConverter.GetBytes((ushort)177).CopyTo(record, 28);
			BitConverter.GetBytes((ushort)77).CopyTo(record, 30);
			BitConverter.GetBytes((ushort)12656).CopyTo(record, 32);
			BitConverter.GetBytes(elevation).CopyTo(record, 34);

			return record;
		}


		record[4] = 2;
		record[5] = 2;
		BitConverter.GetBytes((ushort)1).CopyTo(record, 6);

		PixelColorCodec.WriteColor(record, 8, System.Drawing.SystemColors.WindowText);
		BitConverter.GetBytes(x).CopyTo(record, 12);
		BitConverter.GetBytes(y).CopyTo(record, 16);
		BitConverter.GetBytes(width).CopyTo(record, 20);
		BitConverter.GetBytes(height).CopyTo(record, 24);
		BitConverter.GetBytes(intFormat).CopyTo(record, 28);
		BitConverter.GetBytes((ushort)77).CopyTo(record, 30);
		
		if (! showBorders)
			intOptions |= 10;

		BitConverter.GetBytes(intOptions).CopyTo(record, 32);
		BitConverter.GetBytes(elevation).CopyTo(record, 34);

		return record;
	}
	}
