namespace ByteScout.InvoiceParser
{
    /// <summary>
    /// Image preprocessing filters for OCR, in the order they are added.
    /// </summary>
    internal enum FilterType
    {
        Deskew,
        Dilate,
        VerticalLinesRemover,
        HorizontalLinesRemover,
        Median,
        GammaCorrection,
        Contrast
    }

    /// <summary>
    /// Settings of one filter step; filters without settings have none.
    /// </summary>
    internal abstract class FilterStep
    {
    }

    internal class DeskewFilter : FilterStep
    {
        public DeskewFilter()
            : this(0.5)
        {
        }

        public DeskewFilter(double minAngle)
        {
            MinAngle = minAngle;
        }

        public double MinAngle { get; }
    }

    internal class MedianFilter : FilterStep
    {
        public MedianFilter()
            : this(3)
        {
        }

        public MedianFilter(int blockSize)
        {
            BlockSize = blockSize;
        }

        public int BlockSize { get; }
    }

    internal class GammaFilter : FilterStep
    {
        public GammaFilter(double gamma)
        {
            Gamma = gamma;
        }

        public double Gamma { get; }
    }

    internal class ContrastFilter : FilterStep
    {
        public ContrastFilter(int contrast)
        {
            Contrast = contrast;
        }

        public int Contrast { get; }
    }
}
