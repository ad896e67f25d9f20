/*
 * Splits the first four bytes of a record into two single bytes and one 16-bit word. The
 * one-argument constructor chains with offset 0.
 */
using Bytescout.Spreadsheet.Charts;


internal class PrefixedByteRecord : BiffRecord2
{
	internal PrefixedByteRecord(byte[] data, uint offset) : base(data, offset)
	{
	}

	internal PrefixedByteRecord(byte[] data) : this(data, 0u)
	{
	}

	public byte FirstByte
	{
		get
		{
			return ReadByte(0);
		}
	}

	public byte SecondByte
	{
		get
		{
			return ReadByte(1);
		}
	}

	public ushort ValueWord
	{
		get
		{
			return ReadUInt16(2);
		}
	}
}
