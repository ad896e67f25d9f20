/*
 * Declares the contract for a PDF renderer that turns pages into raster images. IBaseRenderer
 * covers registration, password prompting, document loading, page rectangles, an extraction area
 * and smoothing settings. IRasterRenderer extends it with resolution, layer switches and JPEG
 * quality, plus methods that write pages to Image objects, files, streams, a folder or a multipage
 * TIFF. Both interfaces are marked ComVisible(false), and IBaseRenderer inherits IDisposable, so
 * holders should dispose instances.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Windows.Forms;

namespace Bytescout.PDFRenderer
{
    [ComVisible(false)]
    interface IBaseRenderer : IDisposable
    {
        event EventHandler PasswordRequired;

        string RegistrationName { get; set; }

        string RegistrationKey { get; set; }

        string Password { get; set; }

        string Version { get; }

        GraphicsTransformationQuality TextSmoothingMode { get; set; }

        GraphicsTransformationQuality VectorSmoothingMode { get; set; }

        GraphicsTransformationQuality ImageInterpolationMode { get; set; }

        void Reset();

        void LoadDocumentFromFile(string fileName);

        void LoadDocumentFromStream(Stream documentFileStream);

        int GetPageCount();

        float GetPageRect_Left(int pageIndex);

        float GetPageRect_Top(int pageIndex);

        float GetPageRect_Width(int pageIndex);

        float GetPageRect_Height(int pageIndex);

        /// <summary>
        /// Marked hidden from COM; the four-float overload next to it carries no such attribute.
        /// </summary>
        [ComVisible(false)]
        void SetExtractionArea(RectangleF rectangle);

        void SetExtractionArea(float left, float top, float width, float height);

        void ResetExtractionArea();

        PDFContentType ContentType { get; }

        int EmbeddedFileCount { get; }

        bool PrintingAllowed { get; }
    }

    [ComVisible(false)]
    interface IRasterRenderer: IBaseRenderer
    {
        float Resolution { get;  set; }

        bool UseEmbeddedFonts { get; set; }

        bool TextLayerEnabled { get; set; }

        bool VectorLayerEnabled { get; set; }

        bool ImageLayerEnabled { get; set; }

        bool SupportJBIGDecoding { get; set; }

        int JPEGQuality { get; set; }

        [ComVisible(false)]
        Image RenderPageToImage(int pageIndex);

        /// <summary>
        /// RotateFlipType from System.Drawing combines a rotation of 0, 90, 180 or 270 degrees with
        /// an optional flip.
        /// </summary>
        [ComVisible(false)]
        Image RenderPageToImage(int pageIndex, RotateFlipType rotateFlipType);

        void RenderPageToFile(int pageIndex, RasterOutputFormat outputFormat, string fileName);

        void RenderPageToFile(int pageIndex, RotateFlipType rotateFlipType, RasterOutputFormat outputFormat, string fileName);

        void RenderPageToStream(int pageIndex, RasterOutputFormat outputFormat, Stream stream);

        void RenderPageToStream(int pageIndex, RotateFlipType rotateFlipType, RasterOutputFormat outputFormat, Stream stream);

        string[] RenderDocumentToFolder(RasterOutputFormat outputFormat, string outputFolder);

        void RenderPageRangeToMultipageTIFFFile(int startPageIndex, int endPageIndex, TIFFCompression tiffCompression, string fileName);

        void RenderPageRangeToMultipageTIFFStream(int startPageIndex, int endPageIndex, TIFFCompression tiffCompression, Stream stream);
    }

    /// <summary>
    /// A separate type from Bytescout.PDFExtractor.PDFContentType; both number Document 0,
    /// Portfolio 1 and XFAForm 2, so a cast maps by value.
    /// </summary>
    enum PDFContentType
    {
        Document,
        Portfolio,
        XFAForm
    }

    /// <summary>
    /// Implicit values run from BMP 0 to GIF 4, so default(RasterOutputFormat) is BMP.
    /// </summary>
    enum RasterOutputFormat
    {
        BMP,
        JPEG,
        PNG,
        TIFF,
        GIF
    }
}
