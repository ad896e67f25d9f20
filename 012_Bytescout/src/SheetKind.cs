/// <summary>
/// Int values zero, one and 24; RsaFull and Standard share one.
/// </summary>
internal enum SheetKind : int
{
	Kind0 = 0,
	Kind1 = 1,
	Kind24 = 24,
	None = Kind0,
	RsaFull = Kind1,
	Standard = Kind1,
	RsaAes = Kind24,
}
