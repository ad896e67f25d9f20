/*
 * Stores four FixedPointConverter values in a 16-byte body. BuildRectangle writes position and
 * size. The four getters decode them in the same order and report any negative value as 0.
 */
using System;

internal class RectangleRecord : RecordBase
{
	internal RectangleRecord(byte[] data)
		: this(data, 0u)
	{
	}

	internal RectangleRecord(byte[] data, uint offset)
		: base(data, offset)
	{
	}

	public double Left
	{
		get
		{
			double num = FixedPointConverter.ReadFixedPoint(recordData, BodyOffset);
			// Clamping hides negative stored values: an encoded -5 reads as 0, so the getters
			// cannot round-trip negatives.
			if (num < 0.0)
			{
				return 0.0;
			}
			return num;
		}
	}

	public double Top
	{
		get
		{
			double num = FixedPointConverter.ReadFixedPoint(recordData, BodyOffset + 4);
			if (num < 0.0)
			{
				return 0.0;
			}
			return num;
		}
	}

	public double Right
	{
		get
		{
			// This is the third stored value, which BuildRectangle fills from dWidth, not a
			// computed right edge.
			double num = FixedPointConverter.ReadFixedPoint(recordData, BodyOffset + 8);
			if (num < 0.0)
			{
				return 0.0;
			}
			return num;
		}
	}

	public double Bottom
	{
		get
		{
			// This is the fourth stored value, which BuildRectangle fills from dHeight.
			double num = FixedPointConverter.ReadFixedPoint(recordData, BodyOffset + 12);
			if (num < 0.0)
			{
				return 0.0;
			}
			return num;
		}
	}

	public static byte[] BuildRectangle(double dX, double dY, double dWidth, double dHeight)
	{
		int num = 16;
		int num2 = num;
		byte[] array = new byte[num2 + 4];
		BitConverter.GetBytes((ushort)4098).CopyTo(array, 0);
		BitConverter.GetBytes((ushort)num2).CopyTo(array, 2);
		FixedPointConverter.WriteFixedPoint(array, 4, dX);
		FixedPointConverter.WriteFixedPoint(array, 8, dY);
		FixedPointConverter.WriteFixedPoint(array, 12, dWidth);
		FixedPointConverter.WriteFixedPoint(array, 16, dHeight);
		return array;
	}
}
