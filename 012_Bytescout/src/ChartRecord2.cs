/*
 * Reads a chart record's fixed-layout payload through typed getters and builds new records of this
 * type as byte arrays. The getters decode bytes, 16- and 32-bit integers and a color at fixed
 * payload offsets. SerializeChart writes a complete record, 4-byte header included, from the
 * caller's bounds, or from fixed defaults when no chart is given.
 */
using System;
using System.Drawing;
using Bytescout.Spreadsheet.Charts;

internal class ChartRecord2 : BiffRecord2
{
	#region Constructor
	internal ChartRecord2(byte[] data) : this(data, 0)
	{}


	internal ChartRecord2(byte[] data, uint offset) : base(data, offset)
	{}
	#endregion


	public byte MajorType
	{
		get
		{
			return	ReadByte(0);
		}
	}

	public byte MinorType
	{
		get
		{
			return	ReadByte(1);
		}
	}

	public ushort ChartFlags
	{
		get
		{
			return	ReadUInt16(2);
		}
	}

	public Color ChartColor
	{
		get
		{
			return	ColorCodec.ReadColor(Data, DataOffset + 4);
		}
	}

	public int Left
	{
		get
		{
			return	ReadInt32(8);
		}
	}

	public int Top
	{
		get
		{
			return	ReadInt32(12);
		}
	}

	public int Width
	{
		get
		{
			return	ReadInt32(16);
		}
	}

	public int Height
	{
		get
		{
			return	ReadInt32(20);
		}
	}

	public ushort FirstRow
	{
		get
		{
			return	ReadUInt16(24);
		}
	}

	public ushort FirstColumn
	{
		get
		{
			return	ReadUInt16(26);
		}
	}

	public ushort LineWidth
	{
		get
		{
			return	ReadUInt16(28);
		}
	}

	public ushort LineStyle
	{
		get
		{
			return	ReadUInt16(30);
		}
	}


	/// <summary>
	/// The chart is only tested for null; its contents are never read. The array is 36 bytes:
	/// record id 0x1025 and payload length 0x0020 (32) in the first four, then the payload.
	/// </summary>
	public static byte[] SerializeChart(Chart chart, int left, int top, int width, int height,
		bool simple)
	{
		ushort	textFlags = 129;
		ushort	options = 0x2ff0;

		byte[]	data = new byte[36];
		BitConverter.GetBytes((ushort)0x1025).CopyTo(data, 0);
		BitConverter.GetBytes((ushort)0x0020).CopyTo(data, 2);

		// Without a chart, fixed values go in: -47 and -78 as the first two ints, zero for the
		// other two, then 177 and 77, and options 0x3170.
		if(chart == null)
		{
			data[4] = 2;
			data[5] = 2;
			BitConverter.GetBytes((ushort)1).CopyTo(data, 6);
			ColorCodec.WriteColor(data, 8, SystemColors.WindowText);
			BitConverter.GetBytes(-47).CopyTo(data, 12);
			BitConverter.GetBytes(-78).CopyTo(data, 16);
			BitConverter.GetBytes(0).CopyTo(data, 20);
			BitConverter.GetBytes(0).CopyTo(data, 24);
			BitConverter.GetBytes((ushort)177).CopyTo(data, 28);
			BitConverter.GetBytes((ushort)77).CopyTo(data, 30);
			BitConverter.GetBytes((ushort)0x3170).CopyTo(data, 32);
			BitConverter.GetBytes((ushort)0).CopyTo(data, 34);
			return	data;
		}

		data[4] = 2;
		data[5] = 2;
		BitConverter.GetBytes((ushort)1).CopyTo(data, 6);
		ColorCodec.WriteColor(data, 8, SystemColors.WindowText);
		BitConverter.GetBytes(left).CopyTo(data, 12);
		BitConverter.GetBytes(top).CopyTo(data, 16);
		BitConverter.GetBytes(width).CopyTo(data, 20);
		BitConverter.GetBytes(height).CopyTo(data, 24);
		BitConverter.GetBytes(textFlags).CopyTo(data, 28);
		BitConverter.GetBytes((ushort)77).CopyTo(data, 30);

		// Non-simple charts add bits 0x0008 and 0x0002, which turns 0x2ff0 into 0x2ffa; simple
		// ones keep 0x2ff0.
		if(!simple)
		{
			options |= 0x0008;
			options |= 0x0002;
		}

		BitConverter.GetBytes(options).CopyTo(data, 32);
		BitConverter.GetBytes((ushort)0).CopyTo(data, 34);

		return	data;
	}
}
