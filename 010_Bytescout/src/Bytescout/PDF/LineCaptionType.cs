/*
 * Internal enum of two caption kinds: Inline is 0 and the default, Top is 1.
 */
namespace Bytescout.PDF
{
    enum LineCaptionType
    {
        Inline,
        Top
    }
}
