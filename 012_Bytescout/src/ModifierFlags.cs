/// <summary>
/// Byte values zero, one, two and four; Style and Biff4 both equal one.
/// </summary>
internal enum ModifierFlags : byte
{
	Modifier1 = 1,
	Modifier2 = 2,
	Modifier4 = 4,
	None = 0,
	Style = Modifier1,
	Biff4 = Modifier1,
}
