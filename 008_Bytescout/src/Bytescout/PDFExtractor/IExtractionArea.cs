using System.Drawing;
using System.Runtime.InteropServices;

namespace Bytescout.PDFExtractor
{
    /// <summary>
    /// Represents an object that provides area limitation for extracting text portion.
    /// </summary>
    public interface IExtractionArea
    {
        /// <summary>
        /// Gets or sets an extraction area rectangle by using array of 4 double values: [left, top, width, height].
        /// </summary>
        double[] ExtractionArea { get; set; }

        /// <summary>
        /// Gets or sets an extraction area rectangle.
        /// </summary>
        [ComVisible(false)]
        RectangleF ExtractionAreaRect { get; set; }

        /// <summary>
        /// Sets an extraction area by its rectangular coordinates.
        /// </summary>
        /// <param name="rectangle"></param>
        [ComVisible(false)]
        void SetExtractionArea(RectangleF rectangle);

        /// <summary>
        /// Sets an extraction area by its rectangular coordinates.
        /// </summary>
        /// <param name="left"></param>
        /// <param name="top"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        void SetExtractionArea(float left, float top, float width, float height);

        /// <summary>
        /// Sets an extraction area by its rectangular coordinates.
        /// </summary>
        /// <param name="left"></param>
        /// <param name="top"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        void SetExtractionArea(double left, double top, double width, double height);

        /// <summary>
        /// Resets a text extraction area to its default state: no limitations.
        /// </summary>
        void ResetExtractionArea();

        /// <summary>
        /// Gets or sets how a defined area is used for searching/extracting of PDF document text content.
        /// </summary>
        ExtractionAreaUsageMode ExtractionAreaUsageMode { get; set; }
    }
}
