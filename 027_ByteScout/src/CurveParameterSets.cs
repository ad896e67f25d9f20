/// <summary>
/// Holds three fixed sets of curve parameters in static read-only fields. Each set is built once,
/// when the type initializes, from three hexadecimal values returned by
/// EmbeddedStringDecoder.DecodeString plus a true flag. The constructor does nothing, so callers
/// read the fields directly.
/// </summary>
internal class CurveParameterSets {
    public CurveParameterSets() {
    }
    /// <summary>
    /// Each value is parsed in base 16, so a decoded string with a non-hex character would throw
    /// during type initialization.
    /// </summary>
    public static readonly CurveParameters FirstCurveParameters = new CurveParameters(new Org.BouncyCastle.Math.BigInteger(EmbeddedStringDecoder.DecodeString("", 61742), 16), new Org.BouncyCastle.Math.BigInteger(EmbeddedStringDecoder.DecodeString("", 61067), 16), new Org.BouncyCastle.Math.BigInteger(EmbeddedStringDecoder.DecodeString("", 63158), 16), true);
    public static readonly CurveParameters SecondCurveParameters = new CurveParameters(new Org.BouncyCastle.Math.BigInteger(EmbeddedStringDecoder.DecodeString("", 63511), 16), new Org.BouncyCastle.Math.BigInteger(EmbeddedStringDecoder.DecodeString("", 57598), 16), new Org.BouncyCastle.Math.BigInteger(EmbeddedStringDecoder.DecodeString("", 58519), 16), true);
    public static readonly CurveParameters ThirdCurveParameters = new CurveParameters(new Org.BouncyCastle.Math.BigInteger(EmbeddedStringDecoder.DecodeString("", 58659), 16), new Org.BouncyCastle.Math.BigInteger(EmbeddedStringDecoder.DecodeString("", 60431), 16), new Org.BouncyCastle.Math.BigInteger(EmbeddedStringDecoder.DecodeString("", 63518), 16), true);
}
