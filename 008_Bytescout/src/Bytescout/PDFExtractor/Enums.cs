using System;

namespace Bytescout.PDFExtractor
{
    /// <summary>
    /// Password callback of the optimizer and splitter: the handler sets <paramref name="password"/>.
    /// </summary>
    public delegate void PasswordEventHandler(object sender, string documentName, ref string password);

    /// <summary>
    /// Operation reported by the ProgressChanged events.
    /// </summary>
    public enum OngoingOperation
    {
        DocumentLoading,
        DocumentProcessing,
        OCR
    }

    public enum PageDataCaching
    {
        None,
        KeepAllPages
    }

    public enum OCRCacheMode
    {
        Off,
        WholePage
    }

    public enum LineGroupingMode
    {
        None,
        GroupByRows,
        GroupByColumns,
        JoinOrphanedRows
    }

    public enum ColumnDetectionMode
    {
        ContentGroupsAndBorders,
        ContentGroups,
        Borders,
        BorderedTables,
        ContentGroupsAI
    }

    public enum TextAnalysisStatus
    {
        TextIsTooShort,
        Valid
    }

    public enum ImageOptimizationFormat
    {
        JPEG,
        Fax,
        Flate
    }

    public enum EmbeddedImageFormat
    {
        JPEG,
        PNG
    }

    public enum SpreadseetOutputFormat
    {
        XLS,
        XLSX
    }

    public enum RotationAngle
    {
        None,
        Deg90,
        Deg180,
        Deg270
    }

    public enum SensitiveDataReportFormat
    {
        JSON,
        TXT
    }

    public enum ImageHandling
    {
        None,
        Embed,
        OuterFile
    }

    public enum OutputImageFormat
    {
        PNG,
        JPEG,
        GIF,
        BMP
    }
}
