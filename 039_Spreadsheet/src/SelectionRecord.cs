using Bytescout.Spreadsheet.Structures;

/// <summary>
/// THIS CLASS APPEARS IN THIS DLL ONLY. DO NOT USE IT IN YOUR APPLICATIONS.
/// Represents the SELECTION record in XLS format.
/// </summary>
internal class SelectionRecord : RecordBase
{				
	internal SelectionRecord(byte[] data) : this(data, 0)
	{			
	}

	internal SelectionRecord(byte[] data, uint offset) : base(data, offset)
	{						
	}

	/// <summary>
	/// The pane this selection belongs to.
	/// </summary>
	public PaneTypes Pane			
	{
		get						
		{
			return (PaneTypes)this.ReadByte(0);
		}					
	}

	public ushort ActiveRow			
	{
		get						
		{
			return this.ReadUInt16(1);
		}					
	}

	public ushort ActiveColumn
	{
		get						
		{
			return this.ReadUInt16(3);
		}					
	}

	public short ScrollOffset			
	{
		get						
		{
			return this.ReadInt16(5);
		}					
	}

	public ushort RangeCount		
	{
		get						
		{
			return this.ReadUInt16(7);
		}					
	}

	/// <summary>
	/// Returns the selected ranges in the XLS document.
	/// </summary>
	public CellsRangeList SelectedRanges 
	{						
		get
		{					
			int start = 9;
			int rangeNum = RangeCount;

			CellsRangeList ranges = new CellsRangeList(rangeNum);
				
			for (int i = 0; i < rangeNum; i++)
			{
				ranges.Add(
						new CellsRange(
											(int)ReadUInt16(start),
											(int)ReadUInt16(start + 2),
											(int)ReadByte(start + 4),
											(int)ReadByte(start + 5) 
							 ));
				start += 6;
			}
				
			return ranges;
		}
	}
}
