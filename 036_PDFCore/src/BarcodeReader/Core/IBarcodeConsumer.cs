/*
 * Receives each found barcode as a plain object and returns a bool to the caller.
 */
namespace BarcodeReader.Core
{
    internal interface IBarcodeConsumer
    {
        bool consumeBarcode(object foundBarcode);
    }
}
