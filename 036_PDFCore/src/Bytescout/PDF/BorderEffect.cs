/*
 * Two border effects, None and Cloudy; None is zero and so is the default.
 */
namespace Bytescout.PDF
{
    internal enum BorderEffect
    {
        None,
        Cloudy
    }
}
