/*
 * Reads three 16-bit fields at offsets 0, 2 and 4. BuildPositionRecord makes a twelve-byte record,
 * type code 4102, holding three values and a trailing zero word.
 */
using System;

internal class PositionRecord : BiffRecord2
{
	internal PositionRecord(byte[] data)
		: this(data, 0)
	{
	}

	internal PositionRecord(byte[] data, uint pos)
		: base(data, pos)
	{
	}

	public ushort FirstRow
	{
		get
		{
			return this.ReadUInt16(0);
		}
	}

	public ushort FirstColumn
	{
		get
		{
			return this.ReadUInt16(2);
		}
	}

	public ushort Span
	{
		get
		{
			return this.ReadUInt16(4);
		}
	}

	public static byte[] BuildPositionRecord(ushort value)
	{
		// The one-value form writes 65535 first and repeats value in the next two fields; 7 gives
		// 65535, 7, 7.
		return BuildPositionRecord(65535, value, value);
	}

	public static byte[] BuildPositionRecord(ushort first, ushort second, ushort third)
	{
		int recordContentSize = 2 + 2 + 2 + 2;
		byte[] bytes = new byte[recordContentSize + 4];
		BitConverter.GetBytes((ushort)4102).CopyTo(bytes, 0);
		BitConverter.GetBytes((ushort)recordContentSize).CopyTo(bytes, 2);
		BitConverter.GetBytes(first).CopyTo(bytes, 4);
		BitConverter.GetBytes(second).CopyTo(bytes, 6);
		BitConverter.GetBytes(third).CopyTo(bytes, 8);
		BitConverter.GetBytes((ushort)0).CopyTo(bytes, 10);
		return bytes;
	}
}
