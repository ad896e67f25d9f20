/*
 * Reads a formula cell record on top of the number record layout. Result decides from the 8 bytes
 * at data offset 6 whether the cached value is a number, string, boolean or error. For a string it
 * reads the record that follows this one in the same buffer, and it passes TextEncoding on to that
 * record.
 */
using System.Text;
using Bytescout.Spreadsheet.Constants;

internal class FormulaRecord : NumberRecord
{
	private System.Text.Encoding encoding = System.Text.Encoding.Default;

	internal FormulaRecord(byte[] data) : this(data, 0u)
	{
	}

	internal FormulaRecord(byte[] data, uint offset) : base(data, offset)
	{
	}

	public System.Text.Encoding TextEncoding
	{
		get
		{
			return this.encoding;
		}
		set
		{
			this.encoding = value;
		}
	}

	public uint OptionFlags
	{
		get
		{
			return this.ReadUInt16(14);
		}
	}

	public object Result
	{
		get
		{
			long value = this.ReadInt64(6);
			// When the top 16 bits are not all ones, the eight bytes are a plain double and the
			// inherited Value is returned. For example, bytes whose 64-bit value is
			// 0xFFFF000000010001 pass this test, giving type 1 and data 1, which is boolean true.
			if ((value & -281474976710656L) != -281474976710656L)
			{
				return this.Value;
			}
			byte type = (byte)(value & 255L);
			byte data = (byte)(value >> 16 & 255L);
			switch (type)
			{
			case 0:
			{
				// For a string result, the text lives in the next record. One NoteRecord between
				// the two is skipped. Any other following record gives an empty string.
				BiffRecord2 record = BiffRecord2.Create(this.Data, (uint)(this.RecordStart + this.RecordSize));
				if (record is NoteRecord)
				{
					record = BiffRecord2.Create(this.Data, (uint)(record.RecordStart + record.RecordSize));
				}
				if (record is SharedStringRecord)
				{
					SharedStringRecord stringRecord = (SharedStringRecord)record;
					stringRecord.TextEncoding = this.encoding;
					return stringRecord.Text;
				}
				return string.Empty;
			}
			case 1:
				return data != 0;
			case 2:
				return (FORMULAERROR)data;
			default:
				// Type codes other than 0, 1 and 2 give null.
				return null;
			}
		}
	}

	public ushort FunctionIndex
	{
		get
		{
			// These two bytes are also the first two bytes that Tokens returns.
			return this.ReadUInt16(20);
		}
	}

	public bool IsShared
	{
		get
		{
			// Shared needs both the option flag bit 8 and byte 22 equal to 1. IsArray checks only
			// byte 22, for the value 2.
			return (this.OptionFlags & 8u) == 8u && this.ReadByte(22) == 1;
		}
	}

	public bool IsArray
	{
		get
		{
			return this.ReadByte(22) == 2;
		}
	}

	public byte[] Tokens
	{
		get
		{
			return this.ReadBytes(20, this.DataSize - 20);
		}
	}
}
