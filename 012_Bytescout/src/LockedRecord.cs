/*
 * Reads lock and formula-hidden bits from a record's first word; Create builds an 8-byte record
 * with body length 4 and word 1, so IsLocked is true and IsFormulaHidden false.
 */
using System;
using System.Runtime.CompilerServices;

internal class LockedRecord : BiffRecord2
{
	internal LockedRecord(byte[] data) : this(data, 0u)
	{
	}

	internal LockedRecord(byte[] data, uint offset) : base(data, offset)
	{
	}

	public bool IsLocked
	{
		get
		{
			return (this.ReadUInt16(0) & 1) == 1;
		}
	}

	public bool IsFormulaHidden
	{
		get
		{
			return (this.ReadUInt16(0) & 2) == 2;
		}
	}

	public static byte[] CreateLockedRecord()
	{
		byte[] array = new byte[8];
		byte[] bytes = BitConverter.GetBytes((ushort)0x103E);
		bytes.CopyTo(array, 0);
		byte[] bytes2 = BitConverter.GetBytes((ushort)4);
		bytes2.CopyTo(array, 2);
		byte[] bytes3 = BitConverter.GetBytes((ushort)1);
		bytes3.CopyTo(array, 4);
		return array;
	}
}
