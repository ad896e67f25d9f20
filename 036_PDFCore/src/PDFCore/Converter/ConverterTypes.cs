using System;

namespace PDFCore.Converter
{
    /// <summary>
    /// How text lines are grouped into rows or columns.
    /// </summary>
    internal enum LineGroupingMode
    {
        None,
        GroupByRows,
        GroupByColumns,
        JoinOrphanedRows
    }

    /// <summary>
    /// What is used to find table columns on a page.
    /// </summary>
    internal enum ColumnDetectionMode
    {
        ContentGroupsAndBorders,
        ContentGroups,
        Borders,
        BorderedTables
    }

    /// <summary>
    /// Where the scan for a table's header row starts.
    /// </summary>
    internal enum TableHeaderRowScanDirection
    {
        FromTopToBottom,
        FromBottomToTop,
        FromMaxColumnsRowFoundDownToBottom,
        FromMaxColumnsRowFoundUpToTop
    }

    internal enum OCRMode
    {
        Disabled,
        Auto,
        TextFromImagesOnly,
        TextFromVectorsOnly,
        TextFromImagesAndVectorsOnly,
        TextFromRepairedFontsOnly,
        TextFromImagesAndRepairedFonts,
        TextFromImagesAndVectorsAndRepairedFonts
    }

    internal enum OCRCacheMode
    {
        UseCache,
        WholePage
    }

    /// <summary>
    /// How a searched string must match whole words.
    /// </summary>
    internal enum WordMatchingMode
    {
        Off,
        SmartMatch,
        ExactMatch
    }

    /// <summary>
    /// Which objects an extraction area keeps: those crossing it (callers use two names for
    /// this one value) or those completely inside it.
    /// </summary>
    internal enum ExtractionAreaUsageMode
    {
        ProcessObjectsCrossingOrOverlappingAreaOnly,
        ProcessAnyObjectIntersectingWithArea = ProcessObjectsCrossingOrOverlappingAreaOnly,
        ProcessObjectsCompletelyInsideAreaOnly
    }

    internal enum FilterType
    {
        Text,
        Style
    }

    internal enum FilterAction
    {
        Exclude
    }

    internal enum GraphicsTransformationQuality
    {
        High,
        None
    }

    internal enum RenderingPurpose
    {
        Display,
        OCR
    }
}

namespace PDFCore.Converter
{
    /// <summary>
    /// Options of an image filter applied before OCR (MedianFilterOptions, GammaFilterOptions, ...).
    /// </summary>
    internal interface IImageProcessingFilterOptions
    {
    }
}
