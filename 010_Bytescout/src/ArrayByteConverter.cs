/*
 * Converts between byte arrays and arrays of 16-, 32- and 64-bit integers by raw block copies in
 * the machine's byte order, plus helpers that widen or narrow integer arrays element by element.
 */
using System;

internal partial class ArrayByteConverter : IDisposable
{

	// Methods
	public static int[] ReadInt32s(byte[] source, int offset, int byteCount)
	{
		// Integer division drops any trailing partial element: a byteCount of 10 yields 2 ints and
		// copies only 8 bytes.
		int index = byteCount / 4;
		int[] numArray = new int[index];
		Buffer.BlockCopy(source, offset, numArray, 0, index * 4);
		return numArray;
	}

	public static long[] ReadInt64s(byte[] source, int offset, int byteCount)
	{
		int index = byteCount / 8;
		long[] buffer = new long[index];
		Buffer.BlockCopy(source, offset, buffer, 0, index * 8);
		return buffer;
	}

	public static void WriteInt64s(long[] source, int startIndex, int count, byte[] destination, int destinationOffset)
	{
		// Buffer.BlockCopy takes byte offsets, so element index and count are scaled by the
		// element size; startIndex 2 begins at byte 16.
		Buffer.BlockCopy(source, startIndex * 8, destination, destinationOffset, count * 8);
	}
	public static void WriteInt32s(int[] source, int startIndex, int count, byte[] destination, int destinationOffset)
	{
		Buffer.BlockCopy(source, startIndex * 4, destination, destinationOffset, count * 4);
	}

	public static short[] ReadInt16s(byte[] source, int offset, int byteCount)
	{
		int length = byteCount / 2;
		short[] buffer = new short[length];
		Buffer.BlockCopy(source, offset, buffer, 0, length * 2);
		return buffer;
	}

	public static void WriteInt16s(short[] source, int startIndex, int count, byte[] destination, int destinationOffset)
	{
		Buffer.BlockCopy(source, startIndex * 2, destination, destinationOffset, count * 2);
	}

	// Private Methods
	private static long[] ZeroExtendToInt64(int[] values)
	{
		long[] numArray = new long[values.Length];
		for (int i = 0; i < values.Length; i++)
		{
			// Casting through uint makes the widening unsigned, so -1 becomes 4294967295 rather
			// than -1.
			numArray[i] = (long)((uint)values[i]);
		}
		return numArray;
	}

	private static uint[] TruncateToUInt32(ulong[] values)
	{
		uint[] numArray = new uint[values.Length];
		for (int i = 0; i < values.Length; i++)
		{
			numArray[i] = (uint)values[i];
		}
		return numArray;
	}

	private static int[] TruncateToInt32(long[] values)
	{
		int[] numArray = new int[values.Length];
		for (int i = 0; i < values.Length; i++)
		{
			// Keeps only the low 32 bits, so 4294967301 becomes 5.
			numArray[i] = (int)values[i];
        }

        return numArray;
	}


}
