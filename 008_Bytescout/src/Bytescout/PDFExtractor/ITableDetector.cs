/*
 * Declares table detection on a page, with thresholds and options set as properties. FindTable
 * takes a page index and FindNextTable takes none, so the detector must keep state between the two
 * calls.
 */
using System.Drawing;
using System.Runtime.InteropServices;

namespace Bytescout.PDFExtractor
{
    public interface ITableDetector
    {
        int DetectionMinNumberOfColumns { get; set; }
        int DetectionMinNumberOfRows { get; set; }
        int DetectionMaxNumberOfInvalidSubsequentRowsAllowed { get; set; }
        int DetectionMinNumberOfLineBreaksBetweenTables { get; set; }
        bool EnhanceTableBorders { get; set; }
        bool DetectLinesInsteadOfParagraphs { get; set; }

        /// <summary>
        /// The location and cell grid are hidden from COM, so COM callers read the location through
        /// the four float getters.
        /// </summary>
        [ComVisible(false)]
        RectangleF FoundTableLocation { get; }
        [ComVisible(false)]
        RectangleF[][] FoundTableCells { get; }

        bool FindTable(int pageIndex);
        [ComVisible(false)]
        bool FindTable(int pageIndex, out RectangleF location);
        bool FindNextTable();
        [ComVisible(false)]
        bool FindNextTable(out RectangleF location);

        float GetFoundTableRectangle_Left();
        float GetFoundTableRectangle_Top();
        float GetFoundTableRectangle_Width();
        float GetFoundTableRectangle_Height();
    }
}
