using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Bytescout.PDFExtractor
{
    /// <summary>
    /// Reduces the size of a PDF document (image resampling and recompression).
    /// </summary>
    public interface IDocumentOptimizer : IDisposable
    {
        string RegistrationName { get; set; }
        string RegistrationKey { get; set; }
        string Version { get; }
        LicenseInfo LicenseInfo { get; }
        bool CheckPermissions { get; set; }

        void OptimizeDocument(string sourceFileName, string destFileName);
        void OptimizeDocument(string sourceFileName, string destFileName, OptimizationOptions options);
        [ComVisible(false)]
        void OptimizeDocument(Stream sourceDocumentStream, Stream destinationDocumentStream);
        [ComVisible(false)]
        void OptimizeDocument(Stream sourceDocumentStream, Stream destinationDocumentStream, OptimizationOptions options);
        object OptimizeDocumentToVariant(object sourceDocument);
        object OptimizeDocumentToVariant(object sourceDocument, OptimizationOptions options);
    }
}
