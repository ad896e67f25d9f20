/*
 * Reads and builds a 22-byte chart record. The getters decode two flag bytes, a row count, four
 * signed 16-bit values, an 8-byte Scale double and Options, each at the offset it passes to the
 * base readers.
 */
using System;
using Bytescout.Spreadsheet.Charts;

internal class ChartRecord : BiffRecord2
{
	internal ChartRecord(byte[] data) : this(data, 0)
	{
	}

	internal ChartRecord(byte[] data, uint pos) : base(data, pos)
	{
	}

	public byte ObjectFlags 
	{
		get 
		{
			return this.ReadByte(0);
		}
	}

	public byte LinkFlags 
	{
		get 
		{
			return this.ReadByte(1);
		}
	}

	public ushort RowCount 
	{
		get 
		{
			return this.ReadUInt16(2);
		}
	}

	public short XOffset
	{
		get 
		{
			return this.ReadInt16(4);
		}
	}

	public short YOffset 
	{
		get 
		{
			return this.ReadInt16(6);
		}
	}

	public short Width 
	{
		get 
		{
			return this.ReadInt16(8);
		}
	}

	public short Height 
	{
		get 
		{
			return this.ReadInt16(10);
		}
	}

	public double Scale 
	{
		get 
		{
			return this.ReadDouble(12);
		}
	}

	public ushort Options 
	{
		get 
		{
			return this.ReadUInt16(20);
		}
	}

	public static byte[] BuildChartRecord(Chart chart)
	{
		int recordContentSize = 22;
		// 26 Bytes
		byte[] bytes = new byte[recordContentSize + 4];
		BitConverter.GetBytes((ushort)4193).CopyTo(bytes, 0);
		BitConverter.GetBytes((ushort)recordContentSize).CopyTo(bytes, 2);

		// The first content byte is 1 only for Column3D and 2 for every other chart type.
		if (chart.ChartType == ChartType.Column3D)
			bytes[4] = 1;
		else
			bytes[4] = 2;

		bytes[5] = 0x01;

		// Because of the 4-byte header, each write lands 4 bytes past the matching getter's
		// offset. The values 2, 33, 75 and 100 fill the XOffset, YOffset, Width and Height
		// positions, followed by a zero Scale and zero Options. These values are the same for
		// every chart.
		BitConverter.GetBytes((ushort)0x0).CopyTo(bytes, 6);
		BitConverter.GetBytes((short)2).CopyTo(bytes, 8);
		BitConverter.GetBytes((short)33).CopyTo(bytes, 10);
		BitConverter.GetBytes((short)75).CopyTo(bytes, 12);
		BitConverter.GetBytes((short)100).CopyTo(bytes, 14);
		BitConverter.GetBytes((double)(0.0)).CopyTo(bytes, 16);
		BitConverter.GetBytes((ushort)0).CopyTo(bytes, 24);

		return bytes;
	}
}
