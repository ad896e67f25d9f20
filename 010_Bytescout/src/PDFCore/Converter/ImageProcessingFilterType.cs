/*
 * Internal enum of eleven image filters, numbered in order from Deskew 0 to Fit 10.
 */
using System;
using System.Drawing.Imaging;

namespace PDFCore.Converter
{
    internal enum ImageProcessingFilterType
    {
        Deskew, Dilate, RemoveVerticalLines, RemoveHorizontalLines,
        Median, Gamma, Contrast, Grayscale, Invert, Scale, Fit
    }
}
