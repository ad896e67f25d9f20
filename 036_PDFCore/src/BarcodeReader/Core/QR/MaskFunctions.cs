/*
 * Predicate over two integer coordinates that returns whether the mask applies at that position.
 */
namespace BarcodeReader.Core.QR
{
    internal delegate bool MaskFunction(int x, int j);
}
