/*
 * Reads a record body of two words plus a flag word, and Create builds one as a 10-byte array: a
 * header of type code and body length 6, then index 100, count 1 and the flag word.
 */
using System;
using System.Runtime.CompilerServices;

internal class BookOptionsRecord : BiffRecord2
{
	internal BookOptionsRecord(byte[] data) : this(data, 0u)
	{
	}

	internal BookOptionsRecord(byte[] data, uint offset) : base(data, offset)
	{
	}

	public ushort Index
	{
		get
		{
			return this.ReadUInt16(0);
		}
	}

	public ushort Count
	{
		get
		{
			return this.ReadUInt16(2);
		}
	}

	public bool IsWindowProtected
	{
		get
		{
			return (this.Flags & 1) == 1;
		}
	}

	public bool IsRecalculated
	{
		get
		{
			return (this.Flags & 2) == 2;
		}
	}

	public bool IsFullScreen
	{
		get
		{
			return (this.Flags & 4) == 4;
		}
	}

	public ushort Flags
	{
		get
		{
			return this.ReadUInt16(4);
		}
	}

	public static byte[] CreateBookOptionsRecord(bool isWindowProtected)
	{
		// Untyped literals go to the int overload and give four bytes, so each write spills two
		// zero bytes that the next write overwrites; keep this order.
		byte[] array = new byte[10];
		byte[] bytes = BitConverter.GetBytes(0x101B);
		bytes.CopyTo(array, 0);
		byte[] bytes2 = BitConverter.GetBytes(6);
		bytes2.CopyTo(array, 2);
		byte[] bytes3 = BitConverter.GetBytes(100);
		bytes3.CopyTo(array, 4);
		byte[] bytes4 = BitConverter.GetBytes(1);
		bytes4.CopyTo(array, 6);
		ushort flags = 0;
		if (isWindowProtected)
		{
			flags |= 1;
		}
		byte[] bytes5 = BitConverter.GetBytes(flags);
		bytes5.CopyTo(array, 8);
		return array;
	}
}
