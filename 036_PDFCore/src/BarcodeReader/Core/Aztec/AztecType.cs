/*
 * Lists the Aztec symbol kinds FullRange, Compact and Rune, plus an Undef value.
 */
namespace BarcodeReader.Core.Aztec
{
    internal enum AztecType
    {
        FullRange,
        Compact,
        Rune,
        Undef
    }
}
