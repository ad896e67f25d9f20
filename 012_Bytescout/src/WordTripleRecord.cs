/*
 * Reads a record's first six bytes as three 16-bit words at offsets 0, 2 and 4. OutlineRowRecord
 * builds on these, and both constructors chain with offset 0.
 */
using Bytescout.Spreadsheet.Charts;


internal class WordTripleRecord : FlaggedRecord
{
	internal WordTripleRecord(byte[] data, uint offset) : base(data, offset)
	{
	}

	internal WordTripleRecord(byte[] data) : this(data, 0u)
	{
	}

	public ushort FirstWord
	{
		get
		{
			return ReadUInt16(0);
		}
	}

	public ushort SecondWord
	{
		get
		{
			return ReadUInt16(2);
		}
	}

	public ushort ThirdWord
	{
		get
		{
			return ReadUInt16(4);
		}
	}
}
