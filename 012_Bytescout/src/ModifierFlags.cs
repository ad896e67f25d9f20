internal enum ModifierFlags : byte
{
	Modifier1 = 1,
	Modifier2 = 2,
	Modifier4 = 4,
}
