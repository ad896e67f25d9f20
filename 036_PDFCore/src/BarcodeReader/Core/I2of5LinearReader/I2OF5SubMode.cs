/*
 * Interleaved 2 of 5 sub-modes; Interleaved2of5 is zero, so it is the default value.
 */
namespace BarcodeReader.Core.I2of5LinearReader
{
    internal enum I2OF5SubMode
    {
        Interleaved2of5 = 0,
        ITF14,
        GTIN14,
        Circular,
    }
}
