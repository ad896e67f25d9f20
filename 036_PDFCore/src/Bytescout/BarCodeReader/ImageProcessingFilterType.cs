namespace Bytescout.BarCodeReader
{
    /// <summary>
    /// Image preprocessing filters, applied in the order they were added.
    /// </summary>
    public enum ImageProcessingFilterType
    {
        Median,
        Blur,
        Contrast,
        Scale,
        CropDark,
        CropLight,
        Gamma,
        Negate
    }
}
