/*
 * Reads unsigned integers of a chosen bit width from a byte stream, taking bits least significant
 * first within each byte. The current byte and the bit offset into it persist between calls, so
 * each ReadBits call continues exactly where the previous one stopped.
 */
using System.IO;

internal class BitReader
{
    int bitPosition;
    byte currentByte;
    readonly Stream baseStream;

    public Stream BaseStream
    {
        get { return baseStream; }
    }

    public BitReader(Stream bs)
    {
        baseStream = bs;
        bitPosition = 0;
    }

    public int ReadBits(int bits)
    {
        if (bits == 0)
            return 0;
        if (bitPosition == 0)
            currentByte = (byte)baseStream.ReadByte();
        int ret = 0;
        int bufC = 0;
        while (bits != 0)
        {
            if (bits + bitPosition <= 8)
            {

                ret = ret | (((currentByte >> bitPosition) & ((1 << bits) - 1)) << bufC);
                bitPosition += bits;
                bitPosition = bitPosition % 8;
                bits = 0;
            }
            else
            {
                // A read that crosses a byte boundary takes the rest of this byte first and then
                // continues in the next one; for example, 3 bits at offset 6 take 2 bits here,
                // then 1 bit from the next byte, placed at bit 2 of the result.
                ret = ret | (((currentByte >> bitPosition) & ((1 << (8 - bitPosition)) - 1)) << bufC);
                bits = bits - (8 - bitPosition);
                bufC += (8 - bitPosition);
                bitPosition = 0;
                currentByte = (byte)baseStream.ReadByte();
            }
        }
        return ret;
    }
}
