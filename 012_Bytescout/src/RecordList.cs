using Bytescout.Spreadsheet.Structures;

internal class RecordList
{
	ListHeaderRecord	header;
	RecordCollection2	records;


	#region Constructor
	public RecordList(ListHeaderRecord listHeader)
	{
		header = listHeader;
		records = new RecordCollection2(listHeader.Size);
	}
	#endregion


	public void	AddEntry(CellBlockRecord record)
	{
		records.dky(record);
	}

	public void	InsertEntry(int index, CellBlockRecord record)
	{
		records.dkz(index, record);
	}

	public void	RemoveEntry(int index)
	{
		records.dla(index);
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
			return	records.iin;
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

		header.Size = (ushort)records.iin;
		writer.dar(header.GetData());

		for(int i = 0; i < records.iin; i++)
			writer.dar(records[i].GetData());

		return	writer.daw();
	}
	#endregion
}
