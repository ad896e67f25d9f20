/*
 * Decodes bit fields from bytes 4 and 5, the same offsets ThirdWord reads as one word. It also
 * reads a count at byte 6 and a long string starting at Offset + 7, just after that count.
 */
using System;
using Bytescout.Spreadsheet.Charts;


internal class OutlineRowRecord : WordTripleRecord
{
	internal OutlineRowRecord(byte[] data) : this(data, 0u)
	{
	}

	internal OutlineRowRecord(byte[] data, uint offset) : base(data, offset)
	{
	}

	public ushort OutlineLevel
	{
		get
		{
			return (ushort)(ReadByte(4) & 63);
		}
	}

	/// <summary>
	/// These getters return the masked bits unshifted: IsCollapsed is 0 or 64, IsHiddenRow 0 or
	/// 128, and TypeCode one of 0, 64, 128 or 192.
	/// </summary>
	public ushort IsCollapsed
	{
		get
		{
			return (ushort)(ReadByte(4) & 64);
		}
	}

	public ushort IsHiddenRow
	{
		get
		{
			return (ushort)(ReadByte(4) & 128);
		}
	}

	public ushort ShapeIndex
	{
		get
		{
			return (ushort)(ReadByte(5) & 63);
		}
	}

	public ushort TypeCode
	{
		get
		{
			return (ushort)(ReadByte(5) & 192);
		}
	}

	public ushort ItemCount
	{
		get
		{
			return ReadByte(6);
		}
	}

	public string Title
	{
		get
		{
			return StringCodec.ReadLongString(Data, Offset + 7);
		}
	}
}
