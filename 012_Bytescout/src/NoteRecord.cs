/*
 * Reads a note record's position, kind, alignment, mode and object id, and returns the bytes from
 * offset 8 onward as the payload.
 */
using System.Runtime.CompilerServices;

internal class NoteRecord : BiffRecord2
{
	internal NoteRecord(byte[] data) : this(data, 0u)
	{
	}

	internal NoteRecord(byte[] data, uint offset) : base(data, offset)
	{
	}

	public ushort Row
	{
		get
		{
			return this.ReadUInt16(0);
		}
	}

	public ushort Column
	{
		get
		{
			return this.ReadUInt16(2);
		}
	}

	public byte Kind
	{
		get
		{
			return this.ReadByte(4);
		}
	}

	public byte Alignment
	{
		get
		{
			return this.ReadByte(5);
		}
	}

	public byte Mode
	{
		get
		{
			return this.ReadByte(7);
		}
	}

	public ushort ObjectId
	{
		get
		{
			return this.ReadUInt16(8);
		}
	}

	public byte[] Payload
	{
		get
		{
			// The payload starts at the object id, so its first two bytes repeat ObjectId.
			return this.ReadBytes(8, this.DataSize - 8);
		}
	}
}
