/*
 * Holds one chunk, either as a codeword array or as a bit run with its value count, mode and
 * checksum (the inputs BuildDataSegments verifies), plus a Score.
 */
using System.Collections;

internal class EncodedChunk {
    public int[] Values;
    public BitArray Bits;
    public int Length;
    public EncodingMode Mode;
    public ushort Checksum;
    public float Score;

    public EncodedChunk() {
    }

    public EncodedChunk(int[] values) {
        Values = values;
    }

    public EncodedChunk(BitArray bits, int length, EncodingMode mode, ushort checksum) {
        Bits = bits;
        Length = length;
        Mode = mode;
        Checksum = checksum;
    }
}
