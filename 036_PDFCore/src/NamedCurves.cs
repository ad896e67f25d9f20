/*
 * Provides three shared, read-only CurveParameters values, each built once when the class is first
 * used from three BigIntegers and a true flag. Each BigInteger parses, as hexadecimal, the text
 * that StringTable.GetString returns for an encoded string and a number.
 */
using Org.BouncyCastle.Math;

internal class NamedCurves
{
	/// <summary>
	/// If any lookup returns text that is not valid hex, the type initializer throws and every
	/// later use of NamedCurves fails.
	/// </summary>
	public static readonly CurveParameters PrimaryCurve = new CurveParameters(new BigInteger(StringTable.GetString("qkWJTm+kZmkzks5VhlR37bO1iYqAZ/QgjVsZyzIzxO4AlqU4n1/tkxGa19os8G2dsOA=", 63469), 16), new BigInteger(StringTable.GetString("QwcfCzu4gQG/WfOjW4d4XnJ4W+2GO4jDld0EUOBved5Ewp6ICzgLCTr5A2HSnZhNYND=", 63069), 16), new BigInteger(StringTable.GetString("AxAcTAp6LpwDzvMsokoLMamqSiZ0I5XJkgK6ee7TKmXc3ClG1oTUiKZZXuVwvSWPQ6S=", 60635), 16), true);

	/// <summary>
	/// Built the same way, with its own lookups.
	/// </summary>
	public static readonly CurveParameters SecondaryCurve = new CurveParameters(new BigInteger(StringTable.GetString("QX3/h+Xency9Q4LKixsSfzzCo+sVeaLomQ5NXE7ptQA02f8Gvo4lA2zWHD8nyNh3fcQ=", 60669), 16), new BigInteger(StringTable.GetString("XMtlM4eaECB88wE4TnyUwrjCZz4q9qRaVDwKAqGLl8iS7P0lb8bUePpRLHD/pbBt8g8=", 58553), 16), new BigInteger(StringTable.GetString("WvpOC/A5JvsPmA6KEMQ2K7tc+fqcGsfaRHM29DTbUI/OeLLlKTBD/DftlRZxj2Korug=", 62840), 16), true);

	/// <summary>
	/// Built the same way, with its own lookups.
	/// </summary>
	public static readonly CurveParameters TertiaryCurve = new CurveParameters(new BigInteger(StringTable.GetString("PgExwfYOVLSG09U9oMNsJ1xUk6kfliTnNcZzhMMP+7ZQqag8VHEb2fEValrLD82K6e0=", 60092), 16), new BigInteger(StringTable.GetString("OulPYj9yBpk8c2UL2k+/P2YOMGcGZv49nPhT0IOgtojuEC5VPksaP7nDT+Lk6joXVFs=", 63179), 16), new BigInteger(StringTable.GetString("lDNrw1UwEm9Hr2g9aFLhohElVA==", 59856), 16), true);

}
