/*
 * Reads and builds a record of two option bytes, two zero words and a trailing formula block, type
 * code 4177, whose content length is 6 plus the formula length.
 */
using System;
using Bytescout.Spreadsheet;

internal class WindowRecord : BiffRecord2
{
	internal WindowRecord(byte[] data) : this(data, 0)
	{
	}

	internal WindowRecord(byte[] data, uint pos) : base(data, pos)
	{
	}

	public byte GridlinesMode 
	{
		get 
		{
			return this.ReadByte(0);
		}
	}

	public byte Orientation 
	{
		get 
		{
			return this.ReadByte(1);
		}
	}

	public bool IsProtected 
	{
		get 
		{
			return (this.ReadUInt16(2) & 1) == 1;
		}
	}

	public ushort ActiveTab 
	{
		get 
		{
			return this.ReadUInt16(4);
		}
	}

	public byte[] RawData 
	{
		get 
		{
			ushort formulaLength = this.ReadUInt16(6);

			// The length word at 6 must equal DataSize - 8, for example 12 when DataSize is 20;
			// otherwise SpreadsheetException is thrown. The returned slice also includes that
			// 2-byte word, hence formulaLength + 2.
			if ( formulaLength != ( this.DataSize - 8) )
				throw new SpreadsheetException();

			return this.ReadBytes( 6, formulaLength + 2 );
		}
	}

	public static byte[] BuildWindowRecord(byte option1, byte option2, byte[] formula )
	{
		// formula is copied unchanged after the 6 fixed content bytes; a null formula throws
		// before any array is allocated.
		int recordContentSize = 6 + formula.Length;
		byte[] bytes = new byte[recordContentSize + 4];
		BitConverter.GetBytes((ushort)4177).CopyTo(bytes, 0);
		BitConverter.GetBytes((ushort)recordContentSize).CopyTo(bytes, 2);

		bytes[4] = option1;
		bytes[5] = option2;

		BitConverter.GetBytes((ushort)0).CopyTo(bytes, 6);
		BitConverter.GetBytes((ushort)0).CopyTo(bytes, 8);

		// formula
		Array.Copy(formula, 0, bytes, 10, formula.Length);

		return bytes;
	}
}
