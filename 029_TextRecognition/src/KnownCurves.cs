/// <summary>
/// Holds three fixed curve parameter sets as shared static fields, each built from three base-16
/// strings fetched from MessageCatalog.
/// </summary>
internal class KnownCurves {
    public KnownCurves() {
    }
    /// <summary>
    /// If any fetched string isn't valid hex, parsing throws during static initialization,
    /// surfacing as a TypeInitializationException on first use of the class.
    /// </summary>
    public static readonly CurveParameters FirstCurve = new CurveParameters(new Org.BouncyCastle.Math.BigInteger(MessageCatalog.GetString("", 62653), 16), new Org.BouncyCastle.Math.BigInteger(MessageCatalog.GetString("", 60785), 16), new Org.BouncyCastle.Math.BigInteger(MessageCatalog.GetString("", 60196), 16), true);
    /// <summary>
    /// Built like FirstCurve, from different catalog keys.
    /// </summary>
    public static readonly CurveParameters SecondCurve = new CurveParameters(new Org.BouncyCastle.Math.BigInteger(MessageCatalog.GetString("", 59842), 16), new Org.BouncyCastle.Math.BigInteger(MessageCatalog.GetString("", 60303), 16), new Org.BouncyCastle.Math.BigInteger(MessageCatalog.GetString("", 59069), 16), true);
    /// <summary>
    /// Built the same way again.
    /// </summary>
    public static readonly CurveParameters ThirdCurve = new CurveParameters(new Org.BouncyCastle.Math.BigInteger(MessageCatalog.GetString("", 62025), 16), new Org.BouncyCastle.Math.BigInteger(MessageCatalog.GetString("", 60986), 16), new Org.BouncyCastle.Math.BigInteger(MessageCatalog.GetString("", 58978), 16), true);
}
