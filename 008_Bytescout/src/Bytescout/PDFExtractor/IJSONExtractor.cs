/*
 * Declares JSON export of PDF content. Output features are set as properties before extracting.
 * Results can be returned as a string, written to a file or a stream, or returned as a COM-style
 * variant. Pages are selected as the whole document, a start/end pair, a single index, a range
 * string or an index list, but the variant family offers only the whole document, a start/end pair
 * and a range string.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace Bytescout.PDFExtractor
{
    public interface IJSONExtractor
    {
        // ---------------------
        // Features
        // ---------------------

        ImageHandling SaveImages { get; set; }
        string ImageFolder { get; set; }
        OutputImageFormat ImageFormat { get; set; }
        bool KeepOriginalFontNames { get; set; }
        bool AllowStandalonePunctuation { get; set; }
        bool SaveVectors { get; set; }
        bool DetectUnderlineTextStyle { get; set; }
        bool DetectStrikeoutTextStyle { get; set; }
        bool CleanJSON { get; set; }
        bool IndentedJSON { get; set; }
        OutputStructure OutputStructure { get; set; }
        string OutputTransformation { get; set; }


        // ---------------------
        // JSON extraction API
        // ---------------------

        // -- Extract data of entire document:

        string GetJSONData();
        string GetJSONData(int startPage, int endPage);
        string GetJSONData(int pageIndex);
        string GetJSONData(string ranges); // e.g., GetJSONData("1-,4,6,8,20-25,27-30,45-,50");

        /// <summary>
        /// The IList&lt;int&gt; overloads are hidden from COM, so COM callers pass an arbitrary
        /// page selection as a range string instead.
        /// </summary>
        [ComVisible(false)]
        string GetJSONData(IList<int> pageIndices);

        // -- Extract data of document to a file:

        void SaveJSONToFile(string fileName);
        void SaveJSONToFile(int startPage, int endPage, string fileName);
        void SaveJSONToFile(int pageIndex, string fileName);
        void SaveJSONToFile(string ranges, string fileName);

        [ComVisible(false)]
        void SaveJSONToFile(IList<int> pageIndices, string fileName);

        // -- Extract data of document to a stream:

        [ComVisible(false)]
        void SaveJSONToStream(Stream stream);

        /// <summary>
        /// Every stream overload is hidden from COM, so COM callers use the file or variant forms.
        /// </summary>
        [ComVisible(false)]
        void SaveJSONToStream(int startPage, int endPage, Stream stream);

        [ComVisible(false)]
        void SaveJSONToStream(int pageIndex, Stream stream);

        [ComVisible(false)]
        void SaveJSONToStream(string ranges, Stream stream);

        [ComVisible(false)]
        void SaveJSONToStream(IList<int> pageIndices, Stream stream);

        // -- Support of COM-style VARIANT:

        object GetJSONAsVariant();
        /// <summary>
        /// The variant family has no single-index overload, so a COM caller selects one page with a
        /// start/end pair that uses the same index twice, or with a range string such as "5".
        /// </summary>
        object GetJSONAsVariant(int startPage, int endPage);
        object GetJSONAsVariant(string ranges); // e.g., GetJSONAsVariant("1-,4,6,8,20-25,27-30,45-,50");
    }
}
