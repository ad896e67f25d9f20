/// <summary>
/// Int enum of three numbered values, zero through two.
/// </summary>
internal enum SortKind : int
{
	Sort0 = 0,
	Sort1 = 1,
	Sort2 = 2,
}
