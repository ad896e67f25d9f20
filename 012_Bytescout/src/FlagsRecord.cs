/*
 * Reads a row range and a flag word, and Create builds a 10-byte record with header type code and
 * body length 6, first row 0, the given last row and flags 2.
 */
using Bytescout.Spreadsheet;
using System;
using System.Runtime.CompilerServices;

internal class FlagsRecord : BiffRecord2
{
	internal FlagsRecord(byte[] data) : this(data, 0u)
	{
	}

	internal FlagsRecord(byte[] data, uint offset) : base(data, offset)
	{
	}

	public ushort FirstRow
	{
		get
		{
			return this.ReadUInt16(0);
		}
	}

	public ushort LastRow
	{
		get
		{
			return this.ReadUInt16(2);
		}
	}

	public bool IsHidden
	{
		get
		{
			return (this.Flags & 1) == 1;
		}
	}

	public bool IsCollapsed
	{
		get
		{
			return (this.Flags & 2) == 2;
		}
	}

	public ushort Flags
	{
		get
		{
			return this.ReadUInt16(4);
		}
	}

	public static byte[] CreateFlagsRecord(ushort lastRow)
	{
		byte[] array = new byte[10];
		byte[] bytes = BitConverter.GetBytes((ushort)0x1019);
		bytes.CopyTo(array, 0);
		byte[] bytes2 = BitConverter.GetBytes((ushort)6);
		bytes2.CopyTo(array, 2);
		byte[] bytes3 = BitConverter.GetBytes((ushort)0);
		bytes3.CopyTo(array, 4);
		byte[] bytes4 = BitConverter.GetBytes(lastRow);
		bytes4.CopyTo(array, 6);
		// Flag value 2 sets bit 1, so a created record reads IsCollapsed true and IsHidden false.
		byte[] bytes5 = BitConverter.GetBytes((ushort)2);
		bytes5.CopyTo(array, 8);
		return array;
	}
}
