namespace Bytescout.PDFExtractor
{
    /// <summary>
    /// OCR options of the extractors that can recognize text in page images.
    /// </summary>
    public interface IBaseOCRExtractor
    {
        OCRMode OCRMode { get; set; }
        OCRCacheMode OCRCacheMode { get; set; }
        string OCRLanguageDataFolder { get; set; }
        string OCRLanguage { get; set; }
        float OCRResolution { get; set; }
        int OCRAutoModeMinExistingTextLength { get; set; }
        bool OCRDetectPageRotation { get; set; }
        bool OCRMaximizeCPUUtilization { get; set; }
        bool OCRDetectLines { get; set; }
        float OCROverallConfidence { get; }
        int OCRPageCount { get; }
        ImagePreprocessingFiltersCollection OCRImagePreprocessingFilters { get; }
        OCRCorrectionList OCRCorrections { get; set; }
        string OCRWhiteList { get; set; }
        string OCRBlackList { get; set; }
        bool OCRDisableAutoSegmentation { get; set; }
        bool IsOCRRecommendedForPage(int pageIndex);
    }
}
