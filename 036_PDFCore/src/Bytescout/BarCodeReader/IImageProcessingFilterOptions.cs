namespace Bytescout.BarCodeReader
{
    /// <summary>
    /// Options of one image preprocessing filter.
    /// </summary>
    public interface IImageProcessingFilterOptions
    {
        object[] SerializeForProfile();
        IImageProcessingFilterOptions Clone();
    }
}
