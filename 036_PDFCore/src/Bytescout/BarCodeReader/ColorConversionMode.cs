namespace Bytescout.BarCodeReader
{
    /// <summary>
    /// How a colour image is turned into black and white before decoding.
    /// </summary>
    public enum ColorConversionMode
    {
        ImageBlocks = 0,
        Image,
        Enhancing,
        NoiseFilter,
        Smoothed,
        GridFiltering,
        Threshold,
        Legacy
    }
}
