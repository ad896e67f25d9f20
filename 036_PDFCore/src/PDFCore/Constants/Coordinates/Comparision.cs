namespace PDFCore.Constants.Coordinates
{
	/// <summary>
	/// Tolerances for matching text coordinates and detecting table cells; 49 and 50 are
	/// percentages.
	/// </summary>
	class Comparision
	{
		public const double XCoordinateComparisionTolerance = 20.0;
		public const double YCoordinateComparisionTolerance = 30.0;
		public const int TableXMinIntersectionRequiredInPercents = 49; // 49% line intersection is required to add it
		public const int TableYMinIntersectionRequiredInPercents = 50; // 50% line intersection is required to add it
		public const double TableXMinCellWidthInPercents = 1;
	}
}
