/*
 * Reads word fields of a cell format record, splitting two of them into bit fields.
 */
using Bytescout.Spreadsheet;
using System.Runtime.CompilerServices;

internal class ExtendedFormatRecord3 : BiffRecord2
{
	internal ExtendedFormatRecord3(byte[] data, uint offset) : base(data, offset)
	{
	}

	internal ExtendedFormatRecord3(byte[] data) : this(data, 0u)
	{
	}

	public ushort FontIndex
	{
		get
		{
			return this.ReadUInt16(0);
		}
	}

	public ushort FormatIndex
	{
		get
		{
			return this.ReadUInt16(2);
		}
	}

	public ushort Alignment
	{
		get
		{
			return this.ReadUInt16(4);
		}
	}

	public uint ColorIndex
	{
		get
		{
			// Bits 0-14 give the color and bit 15 the lock flag; for 0x8005, ColorIndex is 5 and
			// IsCellLocked is false, since a set bit 15 means unlocked.
			return (ushort)(this.ReadUInt16(6) & 0x7FFF);
		}
	}

	public bool IsCellLocked
	{
		get
		{
			return (this.ReadUInt16(6) & 0x8000) != 32768;
		}
	}

	public ushort BorderStyle
	{
		get
		{
			return this.ReadUInt16(12);
		}
	}

	public ushort Rotation
	{
		get
		{
			return (ushort)(this.ReadUInt16(14) & 0xFFF);
		}
	}
}
