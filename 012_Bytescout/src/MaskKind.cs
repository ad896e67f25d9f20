/// <summary>
/// Int enum holding the values one, two and three.
/// </summary>
internal enum MaskKind : int
{
	Mask1 = 1,
	Mask2 = 2,
	Mask3 = 3,
}
