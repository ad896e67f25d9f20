/*
 * Names the fill patterns for drawing shapes as byte values: twelve percentage shades first, then
 * named patterns.
 */
namespace Bytescout.Spreadsheet.MSODrawing
{
	/// <summary>
	/// Available pattern types.
	/// </summary>
	public enum PatternType : byte
	{
		/// <summary>
		/// These members are numbered by rank, not by percent: Percent5 is 0 and Percent90 is 11,
		/// so casting one gives its position in the list.
		/// </summary>
		Percent5 = 0,
		Percent10 = 1,
		Percent20 = 2,
		Percent25 = 3,
		Percent30 = 4,
		Percent40 = 5,
		Percent50 = 6,
		Percent60 = 7,
		Percent70 = 8,
		Percent75 = 9,
		Percent80 = 10,
		Percent90 = 11,
		/// <summary>
		/// The named patterns are numbered from 12 upward in alphabetical order of their names, and
		/// Mixed keeps its alphabetical place at 31.
		/// </summary>
		DarkDownwardDiagonal = 12,
		DarkHorizontal = 13,
		DarkUpwardDiagonal = 14,
		DarkVertical = 11,
		DashedDownwardDiagonal = 15,
		DashedHorizontal = 16,
		DashedUpwardDiagonal = 17,
		DashedVertical = 18,
		DiagonalBrick = 19,
		Divot = 20,
		DottedDiamond = 21,
		DottedGrid = 22,
		HorizontalBrick = 23,
		LargeCheckerBoard = 24,
		LargeConfetti = 25,
		LargeGrid = 26,
		LightDownwardDiagonal = 27,
		LightHorizontal = 28,
		LightUpwardDiagonal = 29,
		LightVertical = 30,
		Mixed = 31,
		NarrowHorizontal = 32,
		NarrowVertical = 33,
		OutlinedDiamond = 34,
		Plaid = 35,
		Shingle = 36,
		SmallCheckerBoard = 37,
		SmallConfetti = 38,
		SmallGrid = 39,
		SolidDiamond = 40,
		Sphere = 41,
		Trellis = 42,
		Wave = 43,
		Weave = 44,
		WideDownwardDiagonal = 45,
		WideUpwardDiagonal = 46,
		ZigZag = 47
	}
}
