/*
 * Hands out rows and columns as XBitArray bits, with a method to reset column state.
 */
namespace BarcodeReader.Core
{
    using Bytescout.BarCodeReader.ImageUtils;

    internal interface IBlackAndWhiteFilter
    {
        XBitArray GetRow(int y);

        XBitArray GetColumn(int y);

        void ResetColumns();
    }
}
