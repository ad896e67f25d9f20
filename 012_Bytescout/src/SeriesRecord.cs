/*
 * Reads three bits of a series flag word, and CreateSeriesRecord builds a 6-byte record with body
 * length 2 holding that word.
 */
using Bytescout.Spreadsheet.Charts;
using System;
using System.Runtime.CompilerServices;

internal class SeriesRecord : BiffRecord2
{
	internal SeriesRecord(byte[] data) : this(data, 0u)
	{
	}

	internal SeriesRecord(byte[] data, uint offset) : base(data, offset)
	{
	}

	public bool IsVisible
	{
		get
		{
			return (this.Flags & 1) == 1;
		}
	}

	public bool IsShadowed
	{
		get
		{
			return (this.Flags & 2) == 2;
		}
	}

	public bool IsLegendEntry
	{
		get
		{
			return (this.Flags & 4) == 4;
		}
	}

	internal ushort Flags
	{
		get
		{
			return this.ReadUInt16(0);
		}
	}

	public static byte[] CreateSeriesRecord(Series series)
	{
		// Smooth sets bit 0, read back as IsVisible, and chart type 87 sets bit 1, read as
		// IsShadowed; bit 2 is never set here.
		ushort val = 0;
		if (series.Smooth)
		{
			val |= 1;
		}
		bool flag = (short)series.ChartType == 87;
		if (flag)
		{
			val |= 2;
		}
		byte[] array = new byte[6];
		byte[] bytes = BitConverter.GetBytes(0x105D);
		bytes.CopyTo(array, 0);
		byte[] bytes2 = BitConverter.GetBytes(2);
		bytes2.CopyTo(array, 2);
		byte[] bytes3 = BitConverter.GetBytes(val);
		bytes3.CopyTo(array, 4);
		return array;
	}
}
