/*
 * Declares finding lines of the requested orientations on a single page.
 */
namespace Bytescout.PDFExtractor
{
    public interface ILineDetector
    {
        FoundLinesCollection FindLines(int pageIndex, LineOrientationsToFind lineOrientations);
    }
}
