/*
 * Reads and builds a numeric cell record whose data part is a row word, a column word, one more
 * word and an 8-byte double.
 */
using System;
using Bytescout.Spreadsheet.Constants;

internal class NumberRecord : WordTripleRecord
{
	internal NumberRecord(byte[] data) : this(data, 0u)
	{
	}

	internal NumberRecord(byte[] data, uint offset) : base(data, offset)
	{
	}

	public double Value
	{
		get
		{
			return this.ReadDouble(6);
		}
	}

	/// <summary>
	/// The output is 18 bytes: type 515, length 14, row, column, a zero word, and the double at
	/// array offset 10. That offset is data offset 6, where Value reads it.
	/// </summary>
	public static byte[] CreateRecord(ushort row, ushort column, double value)
	{
		byte[] array = new byte[14 + 4];
		Array.Copy(BitConverter.GetBytes((ushort)515), 0, array, 0, 2);
		Array.Copy(BitConverter.GetBytes((ushort)14), 0, array, 2, 2);
		Array.Copy(BitConverter.GetBytes(row), 0, array, 4, 2);
		Array.Copy(BitConverter.GetBytes(column), 0, array, 6, 2);
		Array.Copy(BitConverter.GetBytes((ushort)0), 0, array, 8, 2);
		Array.Copy(BitConverter.GetBytes(value), 0, array, 10, 8);
		return array;
	}
}
