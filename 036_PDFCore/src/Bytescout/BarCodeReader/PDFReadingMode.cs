namespace Bytescout.BarCodeReader
{
    /// <summary>
    /// How the pages of a PDF document are read.
    /// </summary>
    public enum PDFReadingMode
    {
        AutoDetect = 0,
        EmbeddedImagesOnly = 1
    }
}
