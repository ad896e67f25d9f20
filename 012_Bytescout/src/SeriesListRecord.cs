/*
 * Reads a count word followed by that many series index words, and Create writes one entry per
 * series of a chart, numbered from 1.
 */
using Bytescout.Spreadsheet.Charts;
using System;
using System.Runtime.CompilerServices;

internal class SeriesListRecord : BiffRecord2
{
	internal SeriesListRecord(byte[] data) : this(data, 0u)
	{
	}

	internal SeriesListRecord(byte[] data, uint offset) : base(data, offset)
	{
	}

	public ushort SeriesCount
	{
		get
		{
			return this.ReadUInt16(0);
		}
	}

	[IndexerName("SeriesIndex")]
	public ushort this[ushort index]
	{
		get
		{
			// Entry i is read at 2 + 2i, right after the count word.
			return this.ReadUInt16(2 + index * 2);
		}
	}

	public static byte[] CreateSeriesListRecord(Chart chart)
	{
		ushort seriesCount = (ushort)chart.SeriesCollection.Count;
		// For 3 series the body is 8 bytes, count 3 then 1, 2, 3, and the record is 12 bytes with
		// its header.
		int dataSize = 2 + seriesCount * 2;
		byte[] record = new byte[4 + dataSize];
		byte[] bytes = BitConverter.GetBytes((ushort)0x1016);
		bytes.CopyTo(record, 0);
		byte[] bytes2 = BitConverter.GetBytes((ushort)dataSize);
		bytes2.CopyTo(record, 2);
		byte[] bytes3 = BitConverter.GetBytes(seriesCount);
		bytes3.CopyTo(record, 4);
		for (ushort index = 0; index < seriesCount; index += 1)
		{
			byte[] bytes4 = BitConverter.GetBytes((ushort)(index + 1));
			bytes4.CopyTo(record, 6 + index * 2);
		}
		return record;
	}
}
