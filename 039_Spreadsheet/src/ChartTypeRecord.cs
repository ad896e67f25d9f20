/*
 * Reads and builds a 6-byte-body record for a chart type. BuildChartType maps each column or bar
 * ChartType to a signed value and a flag word. The getters decode the flag word bit by bit (1
 * horizontal, 2 stacked, 4 percent, 8 3D).
 */
using System;
using Bytescout.Spreadsheet.Charts;

internal class ChartTypeRecord : RecordBase
{
	internal ChartTypeRecord(byte[] data)
		: this(data, 0u)
	{
	}

	internal ChartTypeRecord(byte[] data, uint offset)
		: base(data, offset)
	{
	}

	public short Index => ReadInt16(0);

	public ushort Size => ReadUInt16(2);

	public bool IsHorizontal => (Flags & 1) == 1;

	public bool IsStacked => (Flags & 2) == 2;

	public bool IsPercentStacked => (Flags & 4) == 4;

	public bool Is3D => (Flags & 8) == 8;

	public ushort Flags => ReadUInt16(4);

	public static byte[] BuildChartType(ChartType chartType)
	{
		short num = 0;
		ushort num2 = 0;
		// Bar types set bit 1, stacked types bit 2, and 100% types bit 4 as well: BarStacked100
		// gives 1+2+4=7. Each 3D variant yields the same bytes as its flat counterpart. Types not
		// listed keep 0 and 0.
		switch (chartType)
		{
		case ChartType.Column3D:
		case ChartType.ColumnClustered:
		case ChartType.ColumnClustered3D:
			num2 = 0;
			break;
		case ChartType.ColumnStacked:
		case ChartType.ColumnStacked3D:
			// Every stacked variant, plain or 100%, writes -100 here; clustered types leave 0.
			num = -100;
			num2 = 2;
			break;
		case ChartType.ColumnStacked100:
		case ChartType.ColumnStacked1003D:
			num = -100;
			num2 = 6;
			break;
		case ChartType.BarClustered:
		case ChartType.BarClustered3D:
			num2 = 1;
			break;
		case ChartType.BarStacked:
		case ChartType.BarStacked3D:
			num = -100;
			num2 = 3;
			break;
		case ChartType.BarStacked100:
		case ChartType.BarStacked1003D:
			num = -100;
			num2 = 7;
			break;
		}
		int num3 = 6;
		byte[] array = new byte[num3 + 4];
		BitConverter.GetBytes((ushort)4119).CopyTo(array, 0);
		BitConverter.GetBytes((ushort)num3).CopyTo(array, 2);
		// Layout: the signed value at 4, a constant 150 at 6, flags at 8.
		BitConverter.GetBytes(num).CopyTo(array, 4);
		BitConverter.GetBytes((ushort)150).CopyTo(array, 6);
		BitConverter.GetBytes(num2).CopyTo(array, 8);
		return array;
	}
}
