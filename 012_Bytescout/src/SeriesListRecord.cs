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

	/// <summary>
	/// Entries follow the 2-byte count, so entry n is at 2 + 2n.
	/// </summary>
	[IndexerName("SeriesIndex")]
	public ushort this[ushort index]
	{
		get
		{
			return this.ReadUInt16(2 + index * 2);
		}
	}

	/// <summary>
	/// Writes the count, then the ids 1 to n. Example: 3 series give a data size of 8, a 12-byte
	/// array and ids 1, 2, 3.
	/// </summary>
	public static byte[] CreateSeriesListRecord(Chart chart)
	{
		ushort num = (ushort)chart.SeriesCollection.Count;
		int num2 = 2 + num * 2;
		byte[] array = new byte[4 + num2];
		byte[] bytes = BitConverter.GetBytes((ushort)0x1016);
		bytes.CopyTo(array, 0);
		byte[] bytes2 = BitConverter.GetBytes((ushort)num2);
		bytes2.CopyTo(array, 2);
		byte[] bytes3 = BitConverter.GetBytes(num);
		bytes3.CopyTo(array, 4);
		for (ushort num3 = 0; num3 < num; num3 += 1)
		{
			byte[] bytes4 = BitConverter.GetBytes((ushort)(num3 + 1));
			bytes4.CopyTo(array, 6 + num3 * 2);
		}
		return array;
	}
}
