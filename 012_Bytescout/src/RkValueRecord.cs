/*
 * Reads a 32-bit packed number at offset 6 and decodes it.
 */
using System.Runtime.CompilerServices;

internal class RkValueRecord : WordTripleRecord
{
	internal RkValueRecord(byte[] data) : this(data, 0u)
	{
	}

	internal RkValueRecord(byte[] data, uint offset) : base(data, offset)
	{
	}

	public double Number
	{
		get
		{
			return RkValueRecord.DecodeRkValue(this.ReadUInt32(6));
		}
	}

	/// <summary>
	/// Bit 1 picks a signed integer in bits 2-31, else those bits become the high half of a 64-bit
	/// pattern; bit 0 divides by 100: 403 gives 1.0, 0xFFFFFFFE gives -1.
	/// </summary>
	public static double DecodeRkValue(uint value)
	{
		uint integerFlag = value & 2u;
		double result;
		if (integerFlag == 2u)
		{
			result = (int)value >> 2;
		}
		else
		{
			ulong bits = (ulong)(value & 4294967292u) << 32;
			long bits2 = (long)bits;
			result = MathHelper.LongBitsToDouble(bits2);
		}
		if ((value & 1u) == 1u)
		{
			result /= 100.0;
		}
		return result;
	}
}
