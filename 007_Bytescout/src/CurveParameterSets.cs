/// <summary>
/// Holds three shared, read-only DomainParameters values, each built once during static
/// initialization from three big integers that are parsed as base-16 text fetched through
/// StringLookup.Get by numeric key, plus a true flag.
/// </summary>
internal class CurveParameterSets
{
	/// <summary>
	/// All members are static, so an instance carries no state.
	/// </summary>
	public CurveParameterSets()
	{
	}

	/// <summary>
	/// If any fetched text is not valid hex, the BigInteger constructor throws, and the first
	/// access to this class fails with a TypeInitializationException.
	/// </summary>
	public static readonly DomainParameters PrimaryParameters = new DomainParameters(new Org.BouncyCastle.Math.BigInteger(StringLookup.Get("", 60453), 16), new Org.BouncyCastle.Math.BigInteger(StringLookup.Get("", 62582), 16), new Org.BouncyCastle.Math.BigInteger(StringLookup.Get("", 63531), 16), true);

	public static readonly DomainParameters SecondaryParameters = new DomainParameters(new Org.BouncyCastle.Math.BigInteger(StringLookup.Get("", 63037), 16), new Org.BouncyCastle.Math.BigInteger(StringLookup.Get("", 58482), 16), new Org.BouncyCastle.Math.BigInteger(StringLookup.Get("", 59629), 16), true);

	public static readonly DomainParameters TertiaryParameters = new DomainParameters(new Org.BouncyCastle.Math.BigInteger(StringLookup.Get("", 60524), 16), new Org.BouncyCastle.Math.BigInteger(StringLookup.Get("", 59089), 16), new Org.BouncyCastle.Math.BigInteger(StringLookup.Get("", 62579), 16), true);
}
