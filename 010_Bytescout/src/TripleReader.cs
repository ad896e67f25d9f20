internal partial class TripleReader {
    private struct ShortTriple {
        public short First, Second, Third;
        public ShortTriple(short first, short second, short third) {
            First = first;
            Second = second;
            Third = third;
        }
        /// <summary>
        /// Reads the index-th group of three from a flat array laid out as consecutive triples, so
        /// index 2 takes values[6], values[7] and values[8]; an index past the last full triple
        /// throws IndexOutOfRangeException.
        /// </summary>
        public static ShortTriple FromArray(short[] values, int index) {
            int offset = index * 3;
            return new ShortTriple(values[offset], values[offset + 1], values[offset + 2]);
        }
    }
    private struct MixedTriple {
        public byte FirstByte, SecondByte;
        public int Value;
        public MixedTriple(byte firstByte, byte secondByte, int value) {
            FirstByte = firstByte;
            SecondByte = secondByte;
            Value = value;
        }
        /// <summary>
        /// Uses the same three-per-entry layout as ShortTriple.FromArray, but over ints.
        /// </summary>
        public static MixedTriple FromIntArray(int[] values, int index) {
            int offset = index * 3;
            // The byte casts keep only the low 8 bits (unchecked by default), so 300 becomes 44;
            // the third value stays a full int.
            return new MixedTriple((byte)values[offset], (byte)values[offset + 1], values[offset + 2]);
        }
    }
    private enum StepKind { Alpha, Beta, Gamma, Delta }
    private enum Toggle { Off, On }
}
