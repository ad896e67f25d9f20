/*
 * Groups float constants for coordinate comparison tolerances and the minimum table cell overlap.
 */
namespace PDFCore.Constants.Coordinates
{
    public class Comparision
    {
        public const float XCoordinateComparisionTolerance = 2.0f;

        public const float YCoordinateComparisionTolerance = 4.0f;

        public const float TableCellMinCoordinateOverlap = 10.0f;
    }
}
