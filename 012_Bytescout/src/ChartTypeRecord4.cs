/*
 * Exposes a chart-type record's flag word and its two low bits. It also builds a 6-byte record
 * with id 0x103f, payload length 2 and a flag word.
 */
using System;
using Bytescout.Spreadsheet.Charts;

internal class ChartTypeRecord4 : BiffRecord2
{
	internal ChartTypeRecord4(byte[] data) : this(data, 0)
	{}


	internal ChartTypeRecord4(byte[] data, uint offset) : base(data, offset)
	{}


	public bool IsHidden
	{
		get
		{
			return	(Flags & 0x01) == 0x01;
		}
	}

	public bool IsLocked
	{
		get
		{
			return	(Flags & 0x02) == 0x02;
		}
	}

	public ushort Flags
	{
		get
		{
			return	ReadUInt16(0);
		}
	}


	public static byte[] SerializeChartType(ChartType type)
	{
		ushort	size = 2;
		ushort	flags = 0;

		// Only Surface and SurfaceTopView get flag value 1; every other type writes 0.
		switch(type)
		{
			case ChartType.Surface:
			case ChartType.SurfaceTopView:
			{
				flags = 1;
				break;
			}

			default:
				break;
		}


		byte[]	data = new byte[size + 4];
		BitConverter.GetBytes((ushort)0x103f).CopyTo(data, 0);
		BitConverter.GetBytes(size).CopyTo(data, 2);
		BitConverter.GetBytes(flags).CopyTo(data, 4);

		return	data;
	}
}
