internal enum WeekdayKind : int
{
	Day0 = 0,
	Day1 = 1,
	Day2 = 2,
	Day3 = 3,
	Day4 = 4,
	Day5 = 5,
	Day6 = 6,
	Day7 = 7,
	Day8 = 8,
	Day9 = 9,
	Day10 = 10,
}
