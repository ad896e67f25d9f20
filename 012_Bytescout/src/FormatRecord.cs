/*
 * Reads and builds a 6-byte record that holds a single 16-bit index.
 */
using System;

internal class FormatRecord : BiffRecord2
{
	internal FormatRecord(byte[] data) : this(data, 0u)
	{
	}

	internal FormatRecord(byte[] data, uint offset) : base(data, offset)
	{
	}

	public ushort Index
	{
		get
		{
			return this.ReadUInt16(0);
		}
	}

	/// <summary>
	/// The output is the type word 4134, the length word 2, and then the index, which the Index
	/// getter reads back from data offset 0.
	/// </summary>
	public static byte[] CreateRecord(ushort index)
	{
		byte[] array = new byte[2 + 4];
		Array.Copy(BitConverter.GetBytes((ushort)4134), 0, array, 0, 2);
		Array.Copy(BitConverter.GetBytes((ushort)2), 0, array, 2, 2);
		Array.Copy(BitConverter.GetBytes(index), 0, array, 4, 2);
		return array;
	}
}
