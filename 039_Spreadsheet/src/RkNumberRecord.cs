using System;

internal class RkNumberRecord : IndexedCellRecord
{
    internal RkNumberRecord(byte[] data) : this(data, 0u)
    {
    }

    internal RkNumberRecord(byte[] data, uint offset) : base(data, offset)
    {
    }

    public double Number
    {
        get { return DecodeRk(ReadUInt32(6)); }
    }

    // Bit 1 marks an integer, otherwise the upper bits of a double; bit 0 means divide by 100.
    public static double DecodeRk(uint rk)
    {
        double result;
        if ((rk & 2u) == 2u)
        {
            // Integer form: an arithmetic shift drops the two flag bits and keeps the sign.
            result = (int)rk >> 2;
        }
        else
        {
            // Double form: the 30 value bits become the high half of a double, with the low 32
            // bits zero.
            long bits = (long)(rk & 4294967292u) << 32;
            result = BitConverter.Int64BitsToDouble(bits);
        }

        // Applied after either form, e.g. integer 1234 with this bit set gives 12.34.
        if ((rk & 1u) == 1u)
            result /= 100d;

        return result;
    }
}
