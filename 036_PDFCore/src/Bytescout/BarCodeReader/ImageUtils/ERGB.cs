/*
 * Declares b, g, r and a, which take the values 0 to 3 in that order.
 */
namespace Bytescout.BarCodeReader.ImageUtils
{
    internal enum eRGB
    {
        b, g, r, a
    }
}
