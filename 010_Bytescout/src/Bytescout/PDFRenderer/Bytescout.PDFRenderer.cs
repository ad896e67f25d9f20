/*
 * Declares the renderer's public contracts: IBaseRenderer for loading a document, reading the page
 * count and page rectangles, a password, events and an extraction area, and IRasterRenderer and
 * IVectorRenderer, which extend it with image, metafile, file and stream output. All three
 * renderer interfaces derive from IDisposable. Output is sized either by a float resolution or by
 * integer width and height, and each form has an overload that adds a RenderingOptions argument.
 * Members that take a Stream or RectangleF, or return an Image, are marked ComVisible(false),
 * while the file-name, float and double members carry no such mark.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;
using System.Drawing;
using System.Drawing.Text;
using System.Drawing.Imaging;
using System.IO.Compression;
using System.Collections.Concurrent;
using System.Security.Cryptography;

namespace Bytescout.PDFRenderer
{
    /// <summary>
    /// Members are numbered from 0 in declaration order, so an unassigned field of this type holds
    /// Default.
    /// </summary>
    public enum FontHintingMode
    {
        Default,
        Stronger
    }

    /// <summary>
    /// Used by the text, vector and image settings of IRenderingOptions; HighQuality is 0, so an
    /// unset field holds it.
    /// </summary>
    public enum GraphicsTransformationQuality
    {
        HighQuality,
        HighSpeed
    }

    public interface IBaseRenderer : IDisposable
    {
        event EventHandler PasswordRequired;

        /// <summary>
        /// The delegate types of this event and the next are nested in BaseRenderer, so the
        /// interface depends on that class.
        /// </summary>
        event BaseRenderer.ParsingErrorEventHandler ParsingError;

        event BaseRenderer.ProgressEventHandler ProgressChanged;

        string RegistrationName { get; set; }

        string RegistrationKey { get; set; }

        string Password { get; set; }

        string Version { get; }

        LicenseInfo LicenseInfo { get; }

        void Reset();

        void LoadDocumentFromFile(string fileName);

        /// <summary>
        /// Excluded from COM by ComVisible(false); LoadDocumentFromFile, which takes a path string,
        /// has no such exclusion.
        /// </summary>
        [ComVisible(false)]
        void LoadDocumentFromStream(Stream documentFileStream);

        int GetPageCount();

        [ComVisible(false)]
        RectangleF GetPageRectangle(int pageIndex);

        [ComVisible(false)]
        RectangleF GetPageRectangle(int pageIndex, bool ignoreCropBox);

        /// <summary>
        /// Each GetPageRect_* method returns a single float rather than a RectangleF and carries no
        /// ComVisible(false).
        /// </summary>
        float GetPageRect_Left(int pageIndex);

        float GetPageRect_Top(int pageIndex);

        float GetPageRect_Width(int pageIndex);

        float GetPageRect_Height(int pageIndex);

        /// <summary>
        /// Holds the area as a double array; the RectangleF form below is excluded from COM, but
        /// this one is not.
        /// </summary>
        double[] ExtractionArea { get; set; }

        [ComVisible(false)]
        RectangleF ExtractionAreaRect { get; set; }

        [ComVisible(false)]
        void SetExtractionArea(RectangleF rectangle);

        /// <summary>
        /// A call with four int arguments, such as SetExtractionArea(0, 0, 100, 100), binds to this
        /// float overload because C# ranks the int-to-float conversion above int-to-double; a
        /// single argument like 1.5 selects the double overload instead.
        /// </summary>
        void SetExtractionArea(float left, float top, float width, float height);

        void SetExtractionArea(double left, double top, double width, double height);

        void ResetExtractionArea();
    }

    public interface IRasterRenderer : IBaseRenderer, IDisposable
    {
        [ComVisible(false)]
        Image GetImage(int pageIndex, float renderingResolution);

        [ComVisible(false)]
        Image GetImage(int pageIndex, float renderingResolution, RenderingOptions renderingOptions);

        /// <summary>
        /// Sizes output by pixel width and height; GetImage(0, 300) with two arguments still binds
        /// to the float-resolution overload, because this one needs three.
        /// </summary>
        [ComVisible(false)]
        Image GetImage(int pageIndex, int width, int height);

        [ComVisible(false)]
        Image GetImage(int pageIndex, int width, int height, RenderingOptions renderingOptions);

        /// <summary>
        /// Save(path, format, 0, 300) binds here, with 300 read as a resolution. With five
        /// arguments, a null last argument can only match the RenderingOptions overload, since null
        /// does not convert to the int height.
        /// </summary>
        void Save(string destFileName, RasterImageFormat outputFormat, int pageIndex, float renderingResolution);

        void Save(string destFileName, RasterImageFormat outputFormat, int pageIndex, float renderingResolution, RenderingOptions renderingOptions);

        void Save(string destFileName, RasterImageFormat outputFormat, int pageIndex, int width, int height);

        void Save(string destFileName, RasterImageFormat outputFormat, int pageIndex, int width, int height, RenderingOptions renderingOptions);

        [ComVisible(false)]
        void Save(Stream destStream, RasterImageFormat outputFormat, int pageIndex, float renderingResolution);

        [ComVisible(false)]
        void Save(Stream destStream, RasterImageFormat outputFormat, int pageIndex, float renderingResolution, RenderingOptions renderingOptions);

        [ComVisible(false)]
        void Save(Stream destStream, RasterImageFormat outputFormat, int pageIndex, int width, int height);

        [ComVisible(false)]
        void Save(Stream destStream, RasterImageFormat outputFormat, int pageIndex, int width, int height, RenderingOptions renderingOptions);

        /// <summary>
        /// Takes a start and an end page index in place of one page index and, unlike Save, has no
        /// RasterImageFormat argument.
        /// </summary>
        void SaveMultipageTiff(string destFileName, int startPageIndex, int endPageIndex, float renderingResolution);

        void SaveMultipageTiff(string destFileName, int startPageIndex, int endPageIndex, float renderingResolution, RenderingOptions renderingOptions);

        void SaveMultipageTiff(string destFileName, int startPageIndex, int endPageIndex, int width, int height);

        void SaveMultipageTiff(string destFileName, int startPageIndex, int endPageIndex, int width, int height, RenderingOptions renderingOptions);

        [ComVisible(false)]
        void SaveMultipageTiff(Stream destStream, int startPageIndex, int endPageIndex, float renderingResolution);

        [ComVisible(false)]
        void SaveMultipageTiff(Stream destStream, int startPageIndex, int endPageIndex, float renderingResolution, RenderingOptions renderingOptions);

        [ComVisible(false)]
        void SaveMultipageTiff(Stream destStream, int startPageIndex, int endPageIndex, int width, int height);

        [ComVisible(false)]
        void SaveMultipageTiff(Stream destStream, int startPageIndex, int endPageIndex, int width, int height, RenderingOptions renderingOptions);
    }

    /// <summary>
    /// The numbers are positions, not bit counts: (int)BPP24 is 2 and (int)BPP1 is 0.
    /// </summary>
    public enum ImageBitsPerPixel
    {
        BPP1,
        BPP8,
        BPP24,
        BPP32
    }

    /// <summary>
    /// Optional-parameter defaults in these members are compiled into each call site, so a changed
    /// default reaches callers only after they are rebuilt.
    /// </summary>
    public interface IProfiles
    {
        string Profiles { get; set; }

        void LoadProfiles(string fileName);

        void LoadProfilesFromString(string jsonString);

        void LoadAndApplyProfiles(string jsonString, RenderingOptions renderingOptions = null);

        void CreateProfile(string profileName, string outputFileName, RenderingOptions renderingOptions = null, bool indented = false, bool singleQuotes = false, bool simplifiedProfile = false);

        /// <summary>
        /// Returns the profile as a string, whereas the overload above takes an output file name
        /// and returns nothing.
        /// </summary>
        string CreateProfile(string profileName, RenderingOptions renderingOptions = null, bool indented = false, bool singleQuotes = false, bool simplifiedProfile = false);
    }

    public interface IRenderingOptions
    {
        GraphicsTransformationQuality TextSmoothingMode { get; set; }

        GraphicsTransformationQuality VectorSmoothingMode { get; set; }

        GraphicsTransformationQuality ImageInterpolationMode { get; set; }

        bool RenderTextObjects { get; set; }

        bool RenderVectorObjects { get; set; }

        bool RenderImageObjects { get; set; }

        bool RenderCurveVectorObjects { get; set; }

        bool PreferSystemFonts { get; set; }

        int JPEGQuality { get; set; }

        /// <summary>
        /// This property and RotateFlipType share their types' names; in implementing classes,
        /// TIFFCompression.LZW still resolves to the enum member under C#'s rule for a member named
        /// after its type.
        /// </summary>
        TIFFCompression TIFFCompression { get; set; }

        RotateFlipType RotateFlipType { get; set; }

        ImageBitsPerPixel ImageBitsPerPixel { get; set; }

        OneBitConversionAlgorithm OneBitConversionAlgorithm { get; set; }

        FontHintingMode FontHintingMode { get; set; }

        float ResolutionOverride { get; set; }

        bool NightMode { get; set; }
    }

    public enum OneBitConversionAlgorithm
    {
        OtsuThreshold,
        BayerOrderedDithering
    }

    public enum OngoingOperation
    {
        DocumentLoading,
        DocumentProcessing
    }

    public enum RasterImageFormat
    {
        BMP,
        JPEG,
        PNG,
        TIFF,
        GIF
    }

    /// <summary>
    /// JPEG here is 4, while RasterImageFormat.JPEG is 1, so casting one enum to the other by
    /// number does not map name to name; None is 0 and is the default.
    /// </summary>
    public enum TIFFCompression
    {
        None,
        LZW,
        CCITT3,
        CCITT4,
        JPEG,
        RLE
    }

    /// <summary>
    /// Save here takes no RasterImageFormat, and the GetMetafile overloads carry no
    /// ComVisible(false), unlike GetImage in IRasterRenderer.
    /// </summary>
    public interface IVectorRenderer : IBaseRenderer, IDisposable
    {
        Metafile GetMetafile(int pageIndex, float renderingResolution);

        Metafile GetMetafile(int pageIndex, float renderingResolution, RenderingOptions renderingOptions);

        Metafile GetMetafile(int pageIndex, int width, int height);

        Metafile GetMetafile(int pageIndex, int width, int height, RenderingOptions renderingOptions);

        void Save(string fileName, int pageIndex, float renderingResolution);

        void Save(string fileName, int pageIndex, float renderingResolution, RenderingOptions renderingOptions);

        void Save(string fileName, int pageIndex, int width, int height);

        void Save(string fileName, int pageIndex, int width, int height, RenderingOptions renderingOptions);

        [ComVisible(false)]
        void Save(Stream stream, int pageIndex, float renderingResolution);

        [ComVisible(false)]
        void Save(Stream stream, int pageIndex, float renderingResolution, RenderingOptions renderingOptions);

        [ComVisible(false)]
        void Save(Stream stream, int pageIndex, int width, int height);

        [ComVisible(false)]
        void Save(Stream stream, int pageIndex, int width, int height, RenderingOptions renderingOptions);
    }
}
