/*
 * Stores a pair of coordinates as two 4-byte values encoded by FixedPointConverter. X and Y decode
 * them from the body start and 4 bytes past it.
 */
using System;

internal class PointRecord : RecordBase
{
	internal PointRecord(byte[] data)
		: this(data, 0u)
	{
	}

	internal PointRecord(byte[] data, uint offset)
		: base(data, offset)
	{
	}

	public double X => FixedPointConverter.ReadFixedPoint(recordData, BodyOffset);

	public double Y => FixedPointConverter.ReadFixedPoint(recordData, BodyOffset + 4);

	public static byte[] BuildPoint(double xLeft, double yTop)
	{
		int num = 8;
		int num2 = num;
		byte[] array = new byte[num2 + 4];
		BitConverter.GetBytes((ushort)4196).CopyTo(array, 0);
		BitConverter.GetBytes((ushort)num2).CopyTo(array, 2);
		// Both values go through the same converter the getters use, so a written point reads back
		// through X and Y.
		FixedPointConverter.WriteFixedPoint(array, 4, xLeft);
		FixedPointConverter.WriteFixedPoint(array, 8, yTop);
		return array;
	}
}
