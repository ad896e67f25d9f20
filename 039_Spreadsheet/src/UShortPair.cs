/*
 * Holds two 16-bit values read from four consecutive bytes, the first two as low and the next two
 * as high, in the host's byte order.
 */
using System;

struct UShortPair
{
    public UInt16 low;
    public UInt16 high;
    public UShortPair(byte[] data, int offset)
    {
        this.low = (UInt16)System.BitConverter.ToUInt16(data, offset);
        this.high = (UInt16)System.BitConverter.ToUInt16(data, offset + 2);
    }
    public UShortPair(UInt16 low, UInt16 high)
    {
        this.low = low;
        this.high = high;
    }
}
