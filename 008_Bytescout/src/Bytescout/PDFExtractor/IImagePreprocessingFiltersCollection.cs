/*
 * Declares a countable, enumerable list of image preprocessing filters that are added one call at
 * a time and removed all at once with Clear. Several filters offer both a parameterless and a
 * parameterized overload.
 */
using System.Collections;

namespace Bytescout.PDFExtractor
{
    public interface IImagePreprocessingFiltersCollection : IEnumerable
    {
        int Count { get; }

        void AddDeskew();
        void AddDeskew(double minAngle);

        void AddDilate();

        void AddVerticalLinesRemover();
        void AddHorizontalLinesRemover();

        void AddMedian();
        void AddMedian(int blockSize);

        void AddGammaCorrection();
        void AddGammaCorrection(double gamma);

        void AddContrast(int contrast);

        void AddGrayscale();

        void AddScale(double scaleFactor);

        void AddFit(int fitToSize);

        void AddInvert();

        void Clear();
    }
}
