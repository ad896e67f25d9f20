/*
 * Error correction levels; ECC000 is pinned to -1, so ECC050 starts at zero.
 */
namespace BarcodeReader.Core.Datamatrix
{
    internal enum ErrorCorrectionLevel
    {
        ECC000 = -1,
        ECC050,
        ECC080,
        ECC100,
        ECC140,
    }
}
