namespace Bytescout.BarCodeReader
{
    /// <summary>
    /// Selection of the barcode types to search for (see <see cref="BarcodeTypeSelector"/>).
    /// </summary>
    public interface IBarcodeTypeSelector
    {
    }
}
