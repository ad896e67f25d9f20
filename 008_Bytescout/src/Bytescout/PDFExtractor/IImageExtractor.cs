using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

namespace Bytescout.PDFExtractor
{
    /// <summary>
    /// Cursor-style API. GetFirstImage or GetFirstPageImage must succeed before any
    /// GetCurrentImage* or SaveCurrentImage* call. GetNextImage returns false once no images
    /// remain.
    /// </summary>
    public interface IImageExtractor
    {
        int GetDocumentImageCount();
        int GetPageImageCount(int pageIndex);

        bool GetFirstImage();
        bool GetFirstPageImage(int pageIndex);

        bool GetNextImage();
        /// <summary>
        /// Size depends on the encoding the image is saved in, so it can differ from the overload
        /// that takes an ImageFormat.
        /// </summary>
        long GetCurrentImageBytesSize();

        /// <summary>
        /// Gets a byte size of images extracted from the document temporarily in a specified format.
        /// </summary>
        /// <param name="imageFormat">Is used to specify an image format to save temporarily subject image in. The default value is PNG.</param>
        /// <returns>A byte size of images extracted from the document temporarily in a specified format.</returns>
        long GetCurrentImageBytesSize(ImageFormat imageFormat);

        byte[] GetCurrentImageAsArrayOfBytes();
        [ComVisible(false)]
        byte[] GetCurrentImageAsArrayOfBytes(ImageFormat imageFormat);

        /// <summary>
        /// COM form of GetCurrentImageAsArrayOfBytes, returning the bytes wrapped in an object.
        /// </summary>
        object GetCurrentImageAsVariant();

        bool ExtractRawImages { get; set; }

        /// <summary>
        /// The RectangleF overload is hidden from COM. The four _Left, _Top, _Width and _Height
        /// getters return the same rectangle as plain floats COM can marshal.
        /// </summary>
        [ComVisible(false)]
        RectangleF GetCurrentImageRectangle();
        float GetCurrentImageRectangle_Left();
        float GetCurrentImageRectangle_Top();
        float GetCurrentImageRectangle_Width();
        float GetCurrentImageRectangle_Height();

        void SaveCurrentImageToFile(string fileName);
        void SaveCurrentImageToFile(string fileName, ImageFormat imageFormat);
        /// <summary>
        /// Stream overloads are hidden from COM. COM callers save through a file name or take a
        /// variant instead.
        /// </summary>
        [ComVisible(false)]
        void SaveCurrentImageToStream(Stream stream);
        [ComVisible(false)]
        void SaveCurrentImageToStream(Stream stream, ImageFormat imageFormat);
    }
}
