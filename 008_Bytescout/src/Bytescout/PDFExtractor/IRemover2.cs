/*
 * Declares batch removal: text, vectors and images are queued through the Add calls, none of which
 * takes an output target. Only PerformRemoval takes one, writing to a file or a stream or
 * returning a variant. Masking, rendering resolution and embedded image settings are properties on
 * the instance.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;

namespace Bytescout.PDFExtractor
{
    public interface IRemover2
    {
        bool MaskRemovedText { get; set; }
        bool RemoveTextWhileMasking { get; set; }
        Color MaskColor { get; set; }
        
        bool MakePDFUnsearchable { get; set; }
        float RenderingResolution { get; set; }
        EmbeddedImageFormat ImageFormat { get; set; }
        int JPEGQuality { get; set; }

        bool SearchInShadowLikeText { get; set; }

        [ComVisible(false)]
        RectangleF GetObjectRectangleFromPoint(int pageIndex, PointF point);


        // Add text to remove

        bool AddTextToRemove(
            int pageIndex,
            string text,
            bool caseSensitive);
        /// <summary>
        /// Every text-queueing overload except the single-string one is hidden from COM, including
        /// the float-coordinate forms, so COM clients can queue text only by search string.
        /// </summary>
        [ComVisible(false)]
        bool AddTextToRemove(
            int pageIndex,
            IEnumerable<string> strings,
            bool caseSensitive);
        [ComVisible(false)]
        bool AddTextToRemove(
            int pageIndex,
            RectangleF rectangle);
        [ComVisible(false)]
        bool AddTextToRemove(
            int pageIndex,
            float x, float y, float width, float height);
        [ComVisible(false)]
        bool AddTextToRemove(
            int pageIndex,
            IEnumerable<RectangleF> rectangles);
        [ComVisible(false)]
        bool AddTextToRemove(
            int pageIndex,
            PointF point);
        [ComVisible(false)]
        bool AddTextToRemove(
            int pageIndex,
            float x, float y);
        [ComVisible(false)]
        bool AddTextToRemove(
            int pageIndex,
            IEnumerable<PointF> points);
        /// <summary>
        /// The search-result forms return void, whereas the other text-queueing forms return bool.
        /// </summary>
        [ComVisible(false)]
        void AddTextToRemove(ISearchResult searchRes);
        [ComVisible(false)]
        void AddTextToRemove(IEnumerable<ISearchResult> searchResults);

        // Add vectors to remove

        [ComVisible(false)]
        void AddVectorsToRemove(
            int pageIndex,
            RectangleF rectangle);
        /// <summary>
        /// Vector and image queueing keep COM-visible float forms, unlike text queueing.
        /// </summary>
        void AddVectorsToRemove(
            int pageIndex,
            float x, float y, float width, float height);

        // Add images to remove

        [ComVisible(false)]
        void AddImageToRemove(
            int pageIndex,
            PointF point);
        void AddImageToRemove(
            int pageIndex,
            float x, float y);

        [ComVisible(false)]
        void AddImagesToRemove(
            int pageIndex,
            RectangleF rectangle);
        void AddImagesToRemove(
            int pageIndex,
            float x, float y, float width, float height);

        /// <summary>
        /// These are the only members that take an output target: a file path, a stream, or a
        /// returned variant.
        /// </summary>
        void PerformRemoval(string outputFile);
        void PerformRemoval(Stream outputStream);
        object PerformRemovalToVariant();
    }
}
