using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

/// <summary>
/// THIS CLASS APPEARS IN THIS DLL ONLY. DO NOT USE IT IN YOUR APPLICATIONS.
/// This class contains methods and properties for SERIESLIST XLS structure.
/// The data in the record specify 1 or more data series to use from the chart's source data.
/// </summary>
class SeriesListRecord : RecordBase
{
	internal SeriesListRecord(byte[] data) : this(data, 0)
	{			
	}

	internal SeriesListRecord(byte[] data, uint offset) : base(data, offset)
	{
	}
	
	/// <summary>
	/// Returns number of data series to use from the chart's source data
	/// </summary>
	public ushort SeriesCount
	{
		get {return ReadUInt16(0);}
	}

	/// <summary>
	/// Returns index of series.
	/// </summary>
	/// <param name="index"></param>
	/// <returns></returns>
	public ushort this[ushort index]
	{
		get
		{
			return ReadUInt16(2 + index * 2);				
		}			
	}

	/// <summary>
	/// Factory method to create record from initial data.
	/// </summary>
	/// <param name="chart"></param>
	/// <returns></returns>
	public static byte[] BuildSeriesList(Bytescout.Spreadsheet.Charts.Chart chart)
	{
		ushort length = (ushort)chart.SeriesCollection.Count;
		int size = 2 + length * 2;

		byte[] record = new byte[size + 4];

		BitConverter.GetBytes((ushort)0x1016).CopyTo(record, 0);
		BitConverter.GetBytes((ushort)size).CopyTo(record, 2);

		BitConverter.GetBytes(length).CopyTo(record, 4);

		for (ushort i = 0; i < length; i++)
		{
			BitConverter.GetBytes((ushort)(i + 1)).CopyTo(record, 6 + i*2);
		}

		return record;			
	}
}
