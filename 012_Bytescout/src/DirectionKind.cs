/// <summary>
/// Int enum of three values, also named Split, Frozen and FrozenSplit.
/// </summary>
internal enum DirectionKind : int
{
	Direction0 = 0,
	Direction1 = 1,
	Direction2 = 2,
	Split = Direction0,
	Frozen = Direction1,
	FrozenSplit = Direction2,
}
