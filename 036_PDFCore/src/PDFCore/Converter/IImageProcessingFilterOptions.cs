/*
 * Option objects for image filters, each wrapping one adjustable value and sharing the
 * IImageProcessingFilterOptions type. Median and deskew options have defaults, 3 and the static
 * tilt threshold, while gamma and contrast must be passed to the constructor. No setter or
 * constructor checks its input.
 */
using System;
using System.Drawing.Imaging;

namespace PDFCore.Converter
{
    internal class MedianFilterOptions : IImageProcessingFilterOptions
    {
        /// <summary>
        /// Kept when the parameterless constructor is used.
        /// </summary>
        private int _blockSize = 3;

        public MedianFilterOptions()
        {
        }
        public MedianFilterOptions(int blockSize)
        {
            _blockSize = blockSize;
        }

        public int BlockSize
        {
            get { return _blockSize; }
            set { _blockSize = value; }
        }
    }

    internal class GammaFilterOptions : IImageProcessingFilterOptions
    {
        private double _gamma;
        /// <summary>
        /// There is no parameterless constructor, so a gamma value is always supplied at creation.
        /// </summary>
        public GammaFilterOptions(double gamma)
        {
            _gamma = gamma;
        }

        public double Gamma
        {
            get { return _gamma; }
            set { _gamma = value; }
        }
    }

    internal class ContrastFilterOptions : IImageProcessingFilterOptions
    {
        private int _contrast;
        public ContrastFilterOptions(int contrast)
        {
            _contrast = contrast;
        }

        public int Contrast
        {
            get { return _contrast; }
            set { _contrast = value; }
        }
    }

    internal class DeskewFilterOptions : IImageProcessingFilterOptions
    {
        public static double TILT_CORRECTION_ANGLE_THRESHOLD = 0.4;
        /// <summary>
        /// The initializer reads the static field at each construction, so changing
        /// TILT_CORRECTION_ANGLE_THRESHOLD affects only instances built afterwards.
        /// </summary>
        private double _minAngle = TILT_CORRECTION_ANGLE_THRESHOLD;

        public DeskewFilterOptions()
        {
        }

        public DeskewFilterOptions(double minAngle)
        {
            _minAngle = minAngle;
        }

        public double MinAngle
        {
            get { return _minAngle; }
            set { _minAngle = value; }
        }
    }
}
