/*
 * Caret symbol choices; Paragraph is zero, so it is the default rather than None.
 */
namespace Bytescout.PDF
{
    internal enum CaretSymbol
    {
        Paragraph,
        None
    }
}
