internal enum DirectionKind : int
{
	Direction0 = 0,
	Direction1 = 1,
	Direction2 = 2,
}
