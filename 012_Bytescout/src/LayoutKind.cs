/// <summary>
/// Byte enum with three values, declared out of numeric order.
/// </summary>
internal enum LayoutKind : byte
{
	Layout2 = 2,
	Layout1 = 1,
	Layout3 = 3,
}
