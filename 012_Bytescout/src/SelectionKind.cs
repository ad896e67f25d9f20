/// <summary>
/// Int enum with just two values, zero and one.
/// </summary>
internal enum SelectionKind : int
{
	Selection0 = 0,
	Selection1 = 1,
}
