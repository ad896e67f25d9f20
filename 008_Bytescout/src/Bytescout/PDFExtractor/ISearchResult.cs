/*
 * Declares a search hit: its text, its page index and a bounding box, broken into indexed
 * elements. Each element has its own position, angle, text, new-line flag and font details. Bounds
 * gives the same box as a RectangleF, hidden from COM, so COM callers use the four doubles.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;

namespace Bytescout.PDFExtractor
{
    public interface ISearchResult
    {
        string Text { get; }

        double Left { get; }
        double Top { get; }
        double Width { get; }
        double Height { get; }
        int PageIndex { get; }

        int ElementCount { get; }

        [ComVisible(false)]
        List<ISearchResultElement> Elements { get; }
        /// <summary>
        /// Together with ElementCount, GetElement is the COM route to the elements, because the
        /// Elements list is hidden from COM.
        /// </summary>
        ISearchResultElement GetElement(int index);

        [ComVisible(false)]
        RectangleF Bounds { get; }
    }

    public interface ISearchResultElement
    {
        int Index { get; }

        double Left { get; }
        double Top { get; }
        double Width { get; }
        double Height { get; }

        double Angle { get; }

        string Text { get; }

        bool IsNewLine { get; }

        bool FontIsBold { get; }
        bool FontIsItalic { get; }
        string FontName { get; }
        int FontSize { get; }
        [ComVisible(false)]
        Color FontColor { get; }
        int FontColorAsOleColor { get; }
        string FontColorAsHtmlColor { get; }

        [ComVisible(false)]
        RectangleF Bounds { get; }
    }
}
