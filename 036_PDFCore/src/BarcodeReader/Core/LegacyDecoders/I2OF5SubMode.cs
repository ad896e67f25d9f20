/*
 * Sub-modes for the legacy Interleaved 2 of 5 decoder; Interleaved2of5 is zero, so it is the
 * default.
 */
namespace BarcodeReader.Core.LegacyDecoders
{
    internal enum I2OF5SubMode
    {
        Interleaved2of5 = 0,
        ITF14,
        GTIN14,
        Circular,
    }
}
