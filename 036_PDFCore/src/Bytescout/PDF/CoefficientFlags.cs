/*
 * Pairs each bit position (the members ending in B) with a mask made by shifting one left, so the
 * flags combine with bitwise OR; for example, jpxCoeffSign is 1 << 7 = 128.
 */
namespace Bytescout.PDF
{
    enum CoefficientFlags : int
    {
        jpxCoeffSignificantB = 0,
        jpxCoeffTouchedB = 1,
        jpxCoeffFirstMagRefB = 2,

        jpxCoeffSignB = 7,

        jpxCoeffSignificant = 1 << jpxCoeffSignificantB,
        jpxCoeffTouched = 1 << jpxCoeffTouchedB,
        jpxCoeffFirstMagRef = 1 << jpxCoeffFirstMagRefB,

        jpxCoeffSign = 1 << jpxCoeffSignB,
    }
}
