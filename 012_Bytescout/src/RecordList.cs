/*
 * Pairs a ListHeaderRecord with an ordered collection of CellBlockRecord entries and writes them
 * out as one byte run, header first.
 */
using Bytescout.Spreadsheet.Structures;

internal class RecordList
{
	ListHeaderRecord	header;
	RecordCollection2	records;


	#region Constructor
	/// <summary>
	/// The header's current Size is passed to the collection's constructor.
	/// </summary>
	public RecordList(ListHeaderRecord listHeader)
	{
		header = listHeader;
		records = new RecordCollection2(listHeader.Size);
	}
	#endregion


	public void	AddEntry(CellBlockRecord record)
	{
		records.Add(record);
	}

	public void	InsertEntry(int index, CellBlockRecord record)
	{
		records.Insert(index, record);
	}

	public void	RemoveEntry(int index)
	{
		records.RemoveAt(index);
	}


	[System.Runtime.CompilerServices.IndexerName("Record")]
	public CellBlockRecord	this[int i]
	{
		get
		{
			return	records[i];
		}
	}

	public int	Count
	{
		get
		{
			return	records.Count;
		}
	}

	public ListHeaderRecord	Header
	{
		get
		{
			return	header;
		}
	}


	#region ToBytes
	public byte[] Serialize()
	{
		ByteWriter	writer = new ByteWriter();

		// Size is overwritten with the live entry count before the header is written, so any value
		// left from parsing or from edits is replaced.
		header.Size = (ushort)records.Count;
		writer.AddRange(header.GetData());

		for(int i = 0; i < records.Count; i++)
			writer.AddRange(records[i].GetData());

		return	writer.ToArray();
	}
	#endregion
}
