namespace Bytescout.PDFExtractor.Properties
{
    /// <summary>
    /// Texts of the filter-chain description (ImagePreprocessingFiltersCollection.ToString).
    /// </summary>
    internal static class Resources
    {
        internal const string NoFiltersAreSet = "No filters are set";
        internal const string FilterNumber = "{0}. ";
        internal const string FilterValue = " ({0})";
        internal const string DoubleFormat = "0.###";
        internal const string Comma = ", ";
        internal const string FoundLineFormat = "({0}, {1}) - ({2}, {3}), width {4}";
    }

    namespace Camera
    {
        /// <summary>
        /// Profile keys of the image preprocessing filters.
        /// </summary>
        internal static class Constants
        {
            internal const string FilterPrefix = "OCRImagePreprocessingFilters.";
            internal const string DeskewFilter = "Deskew";
            internal const string DilateFilter = "Dilate";
            internal const string RemoveVerticalLinesFilter = "RemoveVerticalLines";
            internal const string RemoveHorizontalLinesFilter = "RemoveHorizontalLines";
            internal const string MedianFilter = "Median";
            internal const string GammaFilter = "Gamma";
            internal const string ContrastFilter = "Contrast";
            internal const string GrayscaleFilter = "Grayscale";
            internal const string InvertFilter = "Invert";
            internal const string ScaleFilter = "Scale";
            internal const string FitFilter = "Fit";
        }
    }
}

namespace Bytescout.PDFExtractor
{
    /// <summary>
    /// Messages of the filter-chain argument checks.
    /// </summary>
    internal static class Resources
    {
        internal const string ScaleFactorTooSmallException = "The scale factor must be greater than 0.";
        internal const string FitSizeTooSmallException = "The fit size must be greater than 0.";
    }
}
