/*
 * Converts unsigned integers to big-endian byte arrays, with the most significant byte first, by
 * repeatedly dividing by falling powers of 256. It also decodes ten bytes, read as a sign bit, a
 * 15-bit exponent and a 64-bit mantissa, into a double. The methods are static and share no state.
 */
using System;

internal static class BigEndianConverter
{
	public static byte[] GetBytesUInt16(ushort n)
	{
		byte[] result = new byte[2];
		// For n = 0x1234, result[0] = 0x12 and result[1] = 0x34.
		result[0] = (byte)(n / 256);
		result[1] = (byte)(n - 256 * result[0]);

		return result;
	}

	public static byte[] GetBytesUInt32(uint n)
	{
		byte[] result = new byte[4];

		long pow = 16777216; // 256^3
		for (int i = 0; i < 4; i++)
		{
			result[i] = (byte)(n / pow);
			n -= (uint)(result[i] * pow);
			pow = pow / 256;
		}

		return result;
	}

	public static byte[] GetBytesUInt64(ulong n)
	{
		byte[] result = new byte[8];

		ulong pow = 16777216UL * 16777216UL * 256UL; // 2^56

		for (int i = 0; i < 8; i++)
		{
			result[i] = (byte)(n / (pow));
			n -= result[i] * pow;
			pow = (ulong)(pow / 256.0);
		}

		return result;
	}

	public static double ToDouble(byte[] buff)
	{
		// Bytes 0-1 give the 15-bit exponent without its sign bit, and bytes 2-9 give the mantissa
		// as two 32-bit halves.
		int i1 = (buff[0] & 0x7F) << 8 | (buff[1] & 0xFF);
		long i2 = ((long)(buff[2] & 0xFF) << 24 | (long)(buff[3] & 0xFF) << 16 |
			(long)(buff[4] & 0xFF) << 8 | (long)(buff[5] & 0xFF));
		long i3 = ((long)(buff[6] & 0xFF) << 24 | (long)(buff[7] & 0xFF) << 16 |
			(long)(buff[8] & 0xFF) << 8 | (long)(buff[9] & 0xFF));

		ulong i4 = (ulong)i2;
		ulong i5 = (ulong)i3;

		double d;

		if (i1 == 0 && i4 == 0 && i5 == 0)
		{
			d = 0.0d;
		}
		else if (i1 == 0x7FFF)
		{
			d = double.MaxValue;
		}
		else
		{
			// This removes the bias 0x3FFF, then scales the high half by 2^(e-31) and the low half
			// by 2^(e-63).
			i1 -= 0x3FFF;
			d = (float)i4 * Math.Pow(2, i1 -= 31);
			d += (float)i5 * Math.Pow(2, i1 -= 32);
		}

		// The sign is applied last, so zero and MaxValue results can also come out negative.
		if ((buff[0] & 0x80) != 0)
			return -d;
		else
			return d;
	}
}
