/*
 * Declares image optimization settings: output format, JPEG quality, and optional resampling to a
 * given resolution.
 */
namespace Bytescout.PDFExtractor
{
    public interface IOptimizationOptions
    {
        ImageOptimizationFormat ImageOptimizationFormat { get; set; }

        int JPEGQuality { get; set; }
        bool ResampleImages { get; set; }
        int ResamplingResolution { get; set; }
    }
}
