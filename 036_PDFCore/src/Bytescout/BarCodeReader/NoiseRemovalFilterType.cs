namespace Bytescout.BarCodeReader
{
    /// <summary>
    /// Noise removal filters.
    /// </summary>
    public enum NoiseRemovalFilterType
    {
        Disperse
    }
}
