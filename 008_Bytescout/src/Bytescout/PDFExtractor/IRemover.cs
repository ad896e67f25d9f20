/*
 * Declares one-shot removal of text, vector graphics and images from a single page, with each call
 * naming its own output file or stream. Text can be targeted by one or more search strings, by
 * rectangles, by points, or by earlier search results. Vectors are targeted by rectangle, and
 * images by point or rectangle. Most overloads that take RectangleF, PointF or IEnumerable are
 * hidden from COM, and flat float-coordinate overloads give COM clients a way in.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;

namespace Bytescout.PDFExtractor
{
    public interface IRemover
    {
        /// <summary>
        /// The returned RectangleF is the same type taken by the rectangle-based removal overloads.
        /// </summary>
        [ComVisible(false)]
        RectangleF GetObjectRectangleFromPoint(int pageIndex, PointF point);

        // Remove text

        bool RemoveText(
            int pageIndex,
            string text,
            bool caseSensitive,
            string fileName);
        /// <summary>
        /// Several strings share a single call and a single output target.
        /// </summary>
        [ComVisible(false)]
        bool RemoveText(
            int pageIndex,
            IEnumerable<string> strings,
            bool caseSensitive,
            string fileName);
        /// <summary>
        /// The single-string form is COM-visible only with a file name, because the stream version
        /// is hidden from COM.
        /// </summary>
        [ComVisible(false)]
        bool RemoveText(
            int pageIndex,
            string text,
            bool caseSensitive,
            Stream outputStream);
        [ComVisible(false)]
        bool RemoveText(
            int pageIndex,
            IEnumerable<string> strings,
            bool caseSensitive,
            Stream outputStream);

        /// <summary>
        /// The RectangleF and float x, y, width, height forms are parallel, and only the float
        /// forms are COM-visible.
        /// </summary>
        [ComVisible(false)]
        bool RemoveText(
            int pageIndex,
            RectangleF rectangle,
            string fileName);
        [ComVisible(false)]
        bool RemoveText(
            int pageIndex,
            IEnumerable<RectangleF> rectangles,
            string fileName);
        bool RemoveText(
            int pageIndex,
            float x, float y, float width, float height,
            string fileName);
        [ComVisible(false)]
        bool RemoveText(
            int pageIndex,
            RectangleF rectangle,
            Stream outputStream);
        [ComVisible(false)]
        bool RemoveText(
            int pageIndex,
            IEnumerable<RectangleF> rectangles,
            Stream outputStream);
        bool RemoveText(
            int pageIndex,
            float x, float y, float width, float height,
            Stream outputStream);

        /// <summary>
        /// Point targeting follows the same pattern: the PointF forms are hidden from COM, and the
        /// float x, y forms are visible.
        /// </summary>
        [ComVisible(false)]
        bool RemoveText(
            int pageIndex,
            PointF point,
            string fileName);
        [ComVisible(false)]
        bool RemoveText(
            int pageIndex,
            IEnumerable<PointF> points,
            string fileName);
        bool RemoveText(
            int pageIndex,
            float x, float y,
            string fileName);
        [ComVisible(false)]
        bool RemoveText(
            int pageIndex,
            PointF point,
            Stream outputStream);
        [ComVisible(false)]
        bool RemoveText(
            int pageIndex,
            IEnumerable<PointF> points,
            Stream outputStream);
        bool RemoveText(
            int pageIndex,
            float x, float y,
            Stream outputStream);

        /// <summary>
        /// The search-result overloads return void, whereas the other text removal overloads return
        /// bool.
        /// </summary>
        [ComVisible(false)]
        void RemoveText(ISearchResult searchRes, string fileName);
        [ComVisible(false)]
        void RemoveText(IEnumerable<ISearchResult> searchResults, string fileName);
        [ComVisible(false)]
        void RemoveText(ISearchResult searchRes, Stream outputStream);
        [ComVisible(false)]
        void RemoveText(IEnumerable<ISearchResult> searchResults, Stream outputStream);

        // Remove vectors

        [ComVisible(false)]
        void RemoveVectors(int pageIndex, RectangleF rectangle, string fileName);
        /// <summary>
        /// Vector removal supports rectangle targeting only and returns nothing.
        /// </summary>
        void RemoveVectors(int pageIndex, float x, float y, float width, float height, string fileName);
        [ComVisible(false)]
        void RemoveVectors(int pageIndex, RectangleF rectangle, Stream outputStream);
        void RemoveVectors(int pageIndex, float x, float y, float width, float height, Stream outputStream);

        // Remove images

        [ComVisible(false)]
        void RemoveImage(int pageIndex, PointF point, string fileName);
        [ComVisible(false)]
        void RemoveImage(int pageIndex, PointF point, Stream outputStream);
        /// <summary>
        /// Only the file-output variant of the single-image point removal has a COM-visible float
        /// overload, and no float overload with a stream exists.
        /// </summary>
        void RemoveImage(int pageIndex, float x, float y, string fileName);

        /// <summary>
        /// All multiple-image removal overloads, including the float one, are hidden from COM, and
        /// none combines float coordinates with a stream.
        /// </summary>
        [ComVisible(false)]
        void RemoveImages(int pageIndex, RectangleF rectangle, string fileName);
        [ComVisible(false)]
        void RemoveImages(int pageIndex, RectangleF rectangle, Stream outputStream);
        [ComVisible(false)]
        void RemoveImages(int pageIndex, float x, float y, float width, float height, string fileName);
    }
}
