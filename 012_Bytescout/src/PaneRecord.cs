/*
 * Reads a pane record's split positions, top row, left column and active pane; the active pane is
 * a single byte at offset 8 cast to PaneTypes.
 */
using Bytescout.Spreadsheet.Structures;
using System.Runtime.CompilerServices;

internal class PaneRecord : BiffRecord2
{
	internal PaneRecord(byte[] data, uint offset) : base(data, offset)
	{
	}

	internal PaneRecord(byte[] data) : this(data, 0u)
	{
	}

	public ushort SplitX
	{
		get
		{
			return this.ReadUInt16(0);
		}
	}

	public ushort SplitY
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

	public PaneTypes ActivePane
	{
		get
		{
			return (PaneTypes)ReadByte(8);
		}
	}
}
