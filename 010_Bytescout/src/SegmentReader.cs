/// <summary>
/// Each static method takes a secret from its source, converts it to bytes, parses those bytes and
/// returns one segment of the result; a failure in any step is rethrown as a segment exception that
/// carries the original as its inner exception. Nothing is cached, so every call parses the secret
/// again.
/// </summary>
internal class SegmentReader {
    public static Segment ReadFirstSegment(SecretSource source) {
        try {
            SegmentParser parser = SegmentParser.Parse(ByteConverter.ToBytes(source.GetSecret()));
            return parser.FirstSegment;
        } catch (System.Exception ex) {
            throw new SegmentException(StringDecryptor.DecryptString("", 58886), ex);
        }
    }
    public static Segment ReadSecondSegment(SecretSource source) {
        try {
            SegmentParser parser = SegmentParser.Parse(ByteConverter.ToBytes(source.GetSecret()));
            return parser.SecondSegment;
        } catch (System.Exception ex) {
            throw new SegmentException(StringDecryptor.DecryptString("", 61954), ex);
        }
    }
    /// <summary>
    /// Follows the same steps through the alternate source and parser, and fails with
    /// AltSegmentException instead.
    /// </summary>
    public static Segment ReadAltSegment(AltSecretSource source) {
        try {
            AltSegmentParser parser = AltSegmentParser.Parse(ByteConverter.ToBytes(source.GetSecret()));
            return parser.AltSegment;
        } catch (System.Exception ex) {
            throw new AltSegmentException(StringDecryptor.DecryptString("", 60639), ex);
        }
    }
    public SegmentReader() {
    }
}
