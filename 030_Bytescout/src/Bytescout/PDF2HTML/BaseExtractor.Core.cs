using PDFCore.Converter;
using PDFCore.Utils;

namespace Bytescout.PDF2HTML
{
    public abstract partial class BaseExtractor
    {
        /// <summary>
        /// Page converters of the loaded document, one per page (null while no document is loaded).
        /// </summary>
        internal abstract DisposableList<PDFConverterBase> Pages { get; }

        /// <summary>
        /// The engine's image type for a public output image format.
        /// </summary>
        internal static PDFUtils.ImageType ToImageType(OutputImageFormat format)
        {
            switch (format)
            {
                case OutputImageFormat.BMP: return PDFUtils.ImageType.bmp;
                case OutputImageFormat.TIFF: return PDFUtils.ImageType.tif;
                case OutputImageFormat.JPEG: return PDFUtils.ImageType.jpg;
                case OutputImageFormat.GIF: return PDFUtils.ImageType.gif;
                case OutputImageFormat.EMF: return PDFUtils.ImageType.emf;
                default: return PDFUtils.ImageType.png;
            }
        }
    }
}
