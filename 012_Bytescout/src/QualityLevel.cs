/// <summary>
/// Int enum of five plain numbered levels, zero through four.
/// </summary>
internal enum QualityLevel : int
{
	Level0 = 0,
	Level1 = 1,
	Level2 = 2,
	Level3 = 3,
	Level4 = 4,
}
