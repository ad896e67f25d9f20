partial class Pdf417Encoder : SymbologyBase2
{
    protected class Segment
    {
        public CompactionMode Latch = default;
        public int Value = default;
        public Segment(CompactionMode a, int b) => (Latch, Value) = (a, b);
    }
    /// <summary>
    /// Latch members equal their PDF417 latch codewords, and Text, Byte and Numeric are aliases
    /// with the same values.
    /// </summary>
    protected enum CompactionMode
    {
        /// <summary>
        /// None is zero, which is also the default Latch of a Segment.
        /// </summary>
        None = 0
        , TextLatch = 900
        , ByteLatch = 901
        , NumericLatch = 902
        , Text = TextLatch, Byte = ByteLatch, Numeric = NumericLatch
    }
}
