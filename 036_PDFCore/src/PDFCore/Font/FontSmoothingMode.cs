namespace PDFCore.Font
{
    /// <summary>
    /// Glyph rasterisation mode used by FTWrapper.
    /// </summary>
    internal enum FontSmoothingMode
    {
        Default,
        Stronger,
        Mono
    }
}
