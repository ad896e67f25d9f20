/*
 * Separates ECC200 Data Matrix symbols from the NonECC200 kind.
 */
namespace BarcodeReader.Core.Datamatrix
{
    internal enum DatamatrixType
    {
        ECC200,
        NonECC200,
    }
}
