namespace Bytescout.PDFExtractor
{
    /// <summary>
    /// The registration-key checker the extractor's RegInfo uses: the barcode library's checker,
    /// compiled into this assembly under the extractor's namespace.
    /// </summary>
    internal class CompatibilityChecker : Bytescout.BarCode.Internal.CompatibilityChecker
    {
    }
}
