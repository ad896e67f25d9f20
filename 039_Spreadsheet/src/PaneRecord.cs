using Bytescout.Spreadsheet.Structures;

/// <summary>
/// THIS CLASS APPEARS IN THIS DLL ONLY. DO NOT USE IT IN YOUR APPLICATIONS.
/// Represents the PANE record in XLS format.
/// </summary>
internal class PaneRecord : RecordBase
{				
	internal PaneRecord(byte[] data) : this(data, 0)
	{			
	}

	internal PaneRecord(byte[] data, uint offset) : base(data, offset)
	{						
	}

	public ushort XPosition
	{
		get						
		{
			return this.ReadUInt16(0);
		}					
	}

	public ushort YPosition
	{
		get						
		{
			return this.ReadUInt16(2);
		}					
	}

	public ushort TopRow
	{
		get						
		{
			return this.ReadUInt16(4);
		}					
	}

	public ushort LeftColumn			
	{
		get						
		{
			return this.ReadUInt16(6);
		}					
	}

	/// <summary>
	/// The index of the pane that is active.
	/// </summary>
	public PaneTypes ActivePane			
	{
		get						
		{
			return (PaneTypes)this.ReadByte(8);
		}					
	}
}
