/*
 * Reads the legend, title and data-label flags from bits 0, 1 and 2 of the 16-bit word read at
 * offset 0. It also builds a complete six-byte record for a ChartType.
 */
using System;
using Bytescout.Spreadsheet.Charts;


internal class ChartTypeRecord : BiffRecord2
{
	internal ChartTypeRecord(byte[] data) : this(data, 0u)
	{
	}

	internal ChartTypeRecord(byte[] data, uint offset) : base(data, offset)
	{
	}

	public bool HasLegend
	{
		get
		{
			return (ReadUInt16(0) & 1) == 1;
		}
	}

	public bool HasTitle
	{
		get
		{
			return (ReadUInt16(0) & 2) == 2;
		}
	}

	public bool HasDataLabels
	{
		get
		{
			return (ReadUInt16(0) & 4) == 4;
		}
	}

	public static byte[] ToBytes(ChartType chartType)
	{
		ushort code;
		// Only the stacked and 100% stacked area types, in 2D or 3D, get a nonzero code: 1 and 3.
		// Every other type writes 0. The output holds type word 4122, length word 2, then the
		// code, each in BitConverter's machine byte order. For example, AreaStacked3D ends in the
		// word 1.
		switch (chartType)
		{
		case ChartType.AreaStacked:
		case ChartType.AreaStacked3D:
			code = 1;
			break;
		case ChartType.AreaStacked100:
		case ChartType.AreaStacked1003D:
			code = 3;
			break;
		default:
			code = 0;
			break;
		}
		byte[] array = new byte[2 + 2 + 2];
		BitConverter.GetBytes((ushort)4122).CopyTo(array, 0);
		BitConverter.GetBytes((ushort)2).CopyTo(array, 2);
		BitConverter.GetBytes(code).CopyTo(array, 4);
		return array;
	}
}
