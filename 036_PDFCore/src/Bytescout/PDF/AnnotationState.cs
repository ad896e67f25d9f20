/*
 * States an annotation can carry; None is the last value rather than zero.
 */
namespace Bytescout.PDF
{
    internal enum AnnotationState
    {
        Marked,
        Unmarked,
        Accepted,
        Rejected,
        Cancelled,
        Completed,
        None
    }
}
