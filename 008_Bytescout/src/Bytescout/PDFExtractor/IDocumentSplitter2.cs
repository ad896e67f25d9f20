/*
 * Declares a disposable contract for splitting a PDF at pages whose text matches a search string
 * or regular expression. Results come back as output file paths, in-memory PDF byte arrays, or
 * COM-friendly objects. Registration, password and optimization settings are properties on the
 * instance, so they are set before a split call. Page counting, permission checking, version and
 * license data sit alongside.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Bytescout.PDFExtractor
{
    public interface IDocumentSplitter2 : IDisposable
    {
        event EventHandler PasswordRequired;
        event BaseExtractor.ProgressEventHandler ProgressChanged;

        string RegistrationName { get; set; }
        string RegistrationKey { get; set; }

        string Password { get; set; }
        bool OptimizeSplittedDocuments { get; set; }

        // * Input/Output:
        // - Strings are paths to filenames.
        // - Byte arrays ( byte[][] ) is a set of complete PDF files.
        // - Variant is byte array (used in COM only).
        string[] Split(string sourceDocument, string searchString, bool caseSensitive, bool useRegex, bool excludePageWithFoundText, string outputFolder = null);
        /// <summary>
        /// The Stream overload is hidden from COM, so COM clients split through SplitCOM or
        /// SplitToVariant instead.
        /// </summary>
        [ComVisible(false)]
        byte[][] Split(Stream sourceStream, string searchString, bool caseSensitive, bool useRegex, bool excludePageWithFoundText);
        object SplitCOM(string sourceDocument, string searchString, bool caseSensitive, bool useRegex, bool excludePageWithFoundText, string outputFolder = null);
        object SplitToVariant(object sourceDocument, string searchString, bool caseSensitive, bool useRegex, bool excludePageWithFoundText);

        int GetPageCount(string fileName);
        [ComVisible(false)]
        int GetPageCount(Stream stream);

        bool CheckPermissions { get; set; }
        string Version { get; }

        LicenseInfo LicenseInfo { get; }
    }
}
