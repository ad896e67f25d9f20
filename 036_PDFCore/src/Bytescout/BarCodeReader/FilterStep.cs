namespace Bytescout.BarCodeReader
{
    /// <summary>
    /// One entry of <see cref="ImagePreprocessingFiltersCollection"/>: the filter and its options (null for filters without options).
    /// </summary>
    internal class FilterStep
    {
        public ImageProcessingFilterType Type { get; private set; }
        public IImageProcessingFilterOptions Options { get; private set; }

        public FilterStep(ImageProcessingFilterType type, IImageProcessingFilterOptions options)
        {
            Type = type;
            Options = options;
        }
    }
}
