/*
 * Declares five data types, from String through Base900, for barcode content.
 */
namespace BarcodeReader.Core.Common
{
    internal enum BarCodeDataType
    {
        String,
        Numeric,
        Base256,
        Control,
        Base900,
    }
}
