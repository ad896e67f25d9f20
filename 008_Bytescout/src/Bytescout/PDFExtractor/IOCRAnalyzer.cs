/*
 * Declares disposable OCR analysis: settings are properties, AnalyzeByOCRConfidence returns
 * results for one page, and ApplyResults passes those results to a text extractor or a searchable
 * PDF maker.
 */
using System;

namespace Bytescout.PDFExtractor
{
    public interface IOCRAnalyzer : IBaseExtractor, IDisposable
    {
        string OCRLanguage { get; set; }
        string OCRLanguageDataFolder { get; set; }
        float OCRResolution { get; set; }
        bool OCRDetectPageRotation { get; set; }
        
        bool OCRMaximizeCPUUtilization { get; set; }
        
        OCRAnalysisResults AnalyzeByOCRConfidence(int pageIndex);

        void ApplyResults(OCRAnalysisResults analysisResults, BaseTextExtractor extractor);
        void ApplyResults(OCRAnalysisResults analysisResults, SearchablePDFMaker searchablePDFMaker);
    }
}
