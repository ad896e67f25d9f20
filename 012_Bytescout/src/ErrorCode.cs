/// <summary>
/// Uint codes for minus one through minus four, stored wrapped, e.g. -1 is 4294967295.
/// </summary>
internal enum ErrorCode : uint
{
	Code4294967294 = unchecked((uint)(-2)),
	Code4294967295 = unchecked((uint)(-1)),
	Code4294967293 = unchecked((uint)(-3)),
	Code4294967292 = unchecked((uint)(-4)),
}
