/*
 * Reads a 16-bit count at data offset 6 and widens it to uint.
 */
using Bytescout.Spreadsheet.Structures;

internal class ObjectCountRecord : WordTripleRecord
{
	internal ObjectCountRecord(byte[] data) : this(data, 0u)
	{
	}

	internal ObjectCountRecord(byte[] data, uint offset) : base(data, offset)
	{
	}

	public uint Count
	{
		get
		{
			return this.ReadUInt16(6);
		}
	}
}
