/// <summary>
/// Int enum with four numbered values; Normal, Array and Shared alias the first three.
/// </summary>
internal enum AlignmentKind : int
{
	Align0 = 0,
	Align1 = 1,
	Align2 = 2,
	Align3 = 3,
	Normal = Align0,
	Array = Align1,
	Shared = Align2,
}
