using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using PDFCore.Converter;

namespace Bytescout.PDFExtractor
{
    /// <summary>
    /// Represents a collection of ImagePreprocessingFilter objects in the order of appearance.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class ImagePreprocessingFiltersCollection : IImagePreprocessingFiltersCollection, IEnumerable
    {
        readonly List<FilterEntry> m_filters;

        /// <summary>
        /// Returns ImagePreprocessingFilter object by its index.
        /// </summary>
        /// <param name="index">An index of ImagePreprocessingFilter object in collection (zero-based).</param>
        /// <exception cref="ArgumentOutOfRangeException">index is out of bounds.</exception>
        [IndexerName("Items")]
        internal FilterEntry this[int index]
        {
            get { return m_filters[index]; }
        }

        /// <summary>
        /// Constructs an empty ImagePreprocessingFiltersCollection object.
        /// </summary>
        public ImagePreprocessingFiltersCollection()
        {
            m_filters = new List<FilterEntry>();
        }

        internal ImagePreprocessingFiltersCollection(List<FilterEntry> filters)
        {
            m_filters = filters;
        }

        /// <summary>
        /// Constructs ImagePreprocessingFiltersCollection object.
        /// Adds all ImagePreprocessingFilter objects from "filters" parameter to the collection.
        /// </summary>
        /// <param name="filters">Chain of filters to add.</param>
        public ImagePreprocessingFiltersCollection(ImagePreprocessingFiltersCollection filters)
            : this()
        {
            m_filters.AddRange(filters.GetFilterList());
        }

        internal List<FilterEntry> GetFilterList()
        {
            return m_filters;
        }

        /// <summary>
        /// Returns the number of filters in the collection.
        /// </summary>
        public int Count
        {
            get { return m_filters.Count; }
        }

        /// <summary>
        /// Returns an enumerator that iterates through the collection.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return m_filters.GetEnumerator();
        }

        /// <summary>
        /// One of the possible pre-processing filters is the "Deskew" filter which tries
        /// to identify skew angle of the scanned image and rotate image appropriately
        /// before document is recognized. AddDeskew method will add Deskew filter to the collection.
        /// </summary>
        public void AddDeskew()
        {
            RemoveFilter(ImageProcessingFilterType.Deskew);
            m_filters.Add(new FilterEntry(ImageProcessingFilterType.Deskew, new DeskewOptions()));
        }

        /// <summary>
        /// One of the possible pre-processing filters is the "Deskew" filter which tries
        /// to identify skew angle of the scanned image and rotate image appropriately
        /// before document is recognized. AddDeskew method will add Deskew filter to the collection.
        /// </summary>
        public void AddDeskew(double minAngle)
        {
            RemoveFilter(ImageProcessingFilterType.Deskew);
            m_filters.Add(new FilterEntry(ImageProcessingFilterType.Deskew, new DeskewOptions(minAngle)));
        }

        /// <summary>
        /// One of the possible pre-processing filters is the "Dilate" filter that expands black areas.
        /// AddDilate method will add Dilate filter to the collection.
        /// </summary>
        public void AddDilate()
        {
            RemoveFilter(ImageProcessingFilterType.Dilate);
            m_filters.Add(new FilterEntry(ImageProcessingFilterType.Dilate, null));
        }

        /// <summary>
        ///	AddVerticalLinesRemover method will add RemoveVerticalLines filter to the collection.
        /// </summary>
        public void AddVerticalLinesRemover()
        {
            RemoveFilter(ImageProcessingFilterType.RemoveVerticalLines);
            m_filters.Add(new FilterEntry(ImageProcessingFilterType.RemoveVerticalLines, null));
        }

        /// <summary>
        ///	AddHorizontalLinesRemover method will add RemoveHorizontalLines filter to the collection.
        /// </summary>
        public void AddHorizontalLinesRemover()
        {
            RemoveFilter(ImageProcessingFilterType.RemoveHorizontalLines);
            m_filters.Add(new FilterEntry(ImageProcessingFilterType.RemoveHorizontalLines, null));
        }

        /// <summary>
        /// One of the possible pre-processing filters is the "Median" filter that calculates color value
        /// of a pixel based on the colors of its neighbourhood pixels.
        /// AddMedian method will add Median filter to the collection.
        /// </summary>
        public void AddMedian()
        {
            RemoveFilter(ImageProcessingFilterType.Median);
            m_filters.Add(new FilterEntry(ImageProcessingFilterType.Median, new MedianOptions()));
        }

        /// <summary>
        /// One of the possible pre-processing filters is the "Median" filter that calculates color value
        /// of a pixel based on the colors of its neighbourhood pixels.
        /// AddMedian method will add Median filter to the collection.
        /// Block size is set via "blockSize" parameter.
        /// </summary>
        public void AddMedian(int blockSize)
        {
            RemoveFilter(ImageProcessingFilterType.Median);
            m_filters.Add(new FilterEntry(ImageProcessingFilterType.Median, new MedianOptions(blockSize)));
        }

        /// <summary>
        /// One of the possible pre-processing filters is the "Gamma" filter that controls
        /// over previously done image corrections. "Gamma" filter is a power filter which is often
        /// used after "Contrast" filter has been applied. Gamma filter will not affect black and white pixels
        /// only middle shades of grey colors.
        /// AddGammaCorrection method will add Gamma filter to the collection.
        /// Gamma value is set to 1.4.
        /// </summary>
        public void AddGammaCorrection()
        {
            RemoveFilter(ImageProcessingFilterType.Gamma);
            m_filters.Add(new FilterEntry(ImageProcessingFilterType.Gamma, new GammaOptions(1.4)));
        }

        /// <summary>
        /// One of the possible pre-processing filters is the "Gamma" filter that controls
        /// over previously done image corrections. "Gamma" filter is a power filter which is often
        /// used after "Contrast" filter has been applied. Gamma filter will not affect black and white pixels
        /// only middle shades of grey colors.
        /// AddGammaCorrection method will add Gamma filter to the collection.
        /// Gamma value is set via "gamma" parameter.
        /// </summary>
        public void AddGammaCorrection(double gamma)
        {
            RemoveFilter(ImageProcessingFilterType.Gamma);
            m_filters.Add(new FilterEntry(ImageProcessingFilterType.Gamma, new GammaOptions(gamma)));
        }

        /// <summary>
        /// One of the possible pre-processing filters is the "Contrast" filter which controls over black color brightness.
        /// Setting contrast to a higher positive value means that image will be darker (until it will reach its darkest
        /// point if contrast is set to 255); setting contrast to a negative value means that image will be lighter.
        /// AddContrast method will add Contrast filter to the collection.
        /// </summary>
        public void AddContrast(int contrast)
        {
            RemoveFilter(ImageProcessingFilterType.Contrast);
            m_filters.Add(new FilterEntry(ImageProcessingFilterType.Contrast, new ContrastOptions(contrast)));
        }

        /// <summary>
        /// One of the possible pre-processing filters is the "Grayscale" filter which converts
        /// all pixel colors to grayscale.
        /// AddGrayscale method will add Grayscale filter to the collection.
        /// </summary>
        public void AddGrayscale()
        {
            RemoveFilter(ImageProcessingFilterType.Grayscale);
            m_filters.Add(new FilterEntry(ImageProcessingFilterType.Grayscale, null));
        }

        /// <summary>
        /// One of the possible pre-processing filters is the "Multiply" filter which increases
        /// image size by multiplying width and height by "scaleFactor" parameter.
        /// Super-sized images provide more details for future OCR recognition process
        /// that could lead to better recognition result.
        /// AddScale method will add Multiply filter to the collection.
        /// </summary>
        /// <param name="scaleFactor">Image will be scaled using this factor.</param>
        public void AddScale(double scaleFactor)
        {
            var absFactor = Math.Abs(scaleFactor);
            if (absFactor < double.Epsilon)
                throw new ArgumentException(Resources.ScaleFactorTooSmallException);

            RemoveFilter(ImageProcessingFilterType.Scale);
            m_filters.Add(new FilterEntry(ImageProcessingFilterType.Scale, new ScaleOptions(scaleFactor)));
        }

        /// <summary>
        /// One of the possible pre-processing filters is the "Fit" filter which increases
        /// image size so that height or width will be exactly as specified.
        /// The bigger image is the more details we get from image for further OCR processing.
        /// The fit-filter height or width can be smaller or larger than the original image dimentions.
        /// AddFit method will add Fit filter to the collection.
        /// </summary>
        /// <param name="fitToSize">Image will be scaled to fit square of fitToSize x fitToSize pixels</param>
        public void AddFit(int fitToSize)
        {
            var absSize = Math.Abs(fitToSize);
            if (absSize < 1)
                throw new ArgumentException(Resources.FitSizeTooSmallException);

            RemoveFilter(ImageProcessingFilterType.Fit);
            m_filters.Add(new FilterEntry(ImageProcessingFilterType.Fit, new FitOptions(fitToSize)));
        }

        /// <summary>
        /// One of the possible pre-processing filters is the "InvertColors" filter which invert image colors.
        /// AddInvert method will add Invert filter to the collection.
        /// </summary>	
        public void AddInvert()
        {
            RemoveFilter(ImageProcessingFilterType.Invert);
            m_filters.Add(new FilterEntry(ImageProcessingFilterType.Invert, null));
        }

        internal ImagePreprocessingFiltersCollection CloneFilters()
        {
            var res = new ImagePreprocessingFiltersCollection();
            var newFilters = res.GetFilterList();
            foreach (var filter in m_filters)
                newFilters.Add(new FilterEntry(filter.Type, filter.Params == null ? null : filter.Params.Clone()));
            return res;
        }

        /// <summary>
        /// Deletes all image filters from the collection.
        /// </summary>
        public void Clear()
        {
            m_filters.Clear();
        }

        internal bool ContainsFilter(ImageProcessingFilterType type)
        {
            return m_filters.Exists(a => a.Type == type);
        }

        internal void RemoveFilter(ImageProcessingFilterType type)
        {
            m_filters.RemoveAll(a => a.Type == type);
        }

        internal void RemoveFilterAt(int index)
        {
            m_filters.RemoveAt(index);
        }

        internal void AddFilterRange(List<FilterEntry> filters)
        {
            m_filters.AddRange(filters);
        }

        internal void AddFilterCollection(ImagePreprocessingFiltersCollection filters)
        {
            m_filters.AddRange(filters.GetFilterList());
        }

        internal FilterOptions FindFilter(ImageProcessingFilterType type)
        {
            foreach (var p in m_filters)
            {
                if (p.Type == type)
                    return p.Params;
            }

            return null;
        }

        internal T FindFilterAs<T>(ImageProcessingFilterType type) where T : FilterOptions
        {
            foreach (var p in m_filters)
            {
                if (p.Type == type)
                    return (T)(object)p.Params;
            }

            return default(T);
        }

        internal void FillOptions(ref ParameterCollection properties, bool allowCallbacks = false)
        {
            for (var i = 0; i < m_filters.Count; i++)
            {
                var name = "";
                switch (m_filters[i].Type)
                {
                    case ImageProcessingFilterType.Deskew:
                        name = Properties.Camera.Constants.DeskewFilter;
                        break;
                    case ImageProcessingFilterType.Dilate:
                        name = Properties.Camera.Constants.DilateFilter;
                        break;
                    case ImageProcessingFilterType.RemoveVerticalLines:
                        name = Properties.Camera.Constants.RemoveVerticalLinesFilter;
                        break;
                    case ImageProcessingFilterType.RemoveHorizontalLines:
                        name = Properties.Camera.Constants.RemoveHorizontalLinesFilter;
                        break;
                    case ImageProcessingFilterType.Median:
                        name = Properties.Camera.Constants.MedianFilter;
                        break;
                    case ImageProcessingFilterType.Gamma:
                        name = Properties.Camera.Constants.GammaFilter;
                        break;
                    case ImageProcessingFilterType.Contrast:
                        name = Properties.Camera.Constants.ContrastFilter;
                        break;
                    case ImageProcessingFilterType.Grayscale:
                        name = Properties.Camera.Constants.GrayscaleFilter;
                        break;
                    case ImageProcessingFilterType.Invert:
                        name = Properties.Camera.Constants.InvertFilter;
                        break;
                    case ImageProcessingFilterType.Scale:
                        name = Properties.Camera.Constants.ScaleFilter;
                        break;
                    case ImageProcessingFilterType.Fit:
                        name = Properties.Camera.Constants.FitFilter;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }

                var prefix = allowCallbacks ? "" : Properties.Camera.Constants.FilterPrefix;

                var parameters = m_filters[i].Params == null ? null : m_filters[i].Params.GetParameters();

                properties.Add(prefix + name, parameters != null ? new JsonArray(parameters) : new JsonArray());
            }
        }

        /// <inheritdoc/>
        public override string ToString()
        {
            return ToString(true);
        }

        /// <summary>
        /// This method is to be used when it is beneficial to the log information to get single line view of the collection of preprocessing filters.
        /// </summary>
        /// <param name="singleLine">If true, then singleline view will be returned, else multiline view will be returned.</param>
        public string ToString(bool singleLine)
        {
            var count = m_filters.Count;

            if (count == 0)
                return Properties.Resources.NoFiltersAreSet;

            var sb = new StringBuilder();
            for (var i = 0; i < m_filters.Count; i++)
            {
                var filter = m_filters[i];
                sb.AppendFormat(Properties.Resources.FilterNumber, i + 1);
                sb.Append(filter.Type.ToString());

                if (filter.Type == ImageProcessingFilterType.Gamma)
                    sb.AppendFormat(Properties.Resources.FilterValue, ((GammaOptions)filter.Params).Gamma.ToString(Properties.Resources.DoubleFormat, CultureInfo.InvariantCulture));
                else if (filter.Type == ImageProcessingFilterType.Contrast)
                    sb.AppendFormat(Properties.Resources.FilterValue, ((ContrastOptions)filter.Params).Contrast.ToString(CultureInfo.InvariantCulture));
                else if (filter.Type == ImageProcessingFilterType.Scale)
                    sb.AppendFormat(Properties.Resources.FilterValue, ((ScaleOptions)filter.Params).ScaleFactor.ToString(Properties.Resources.DoubleFormat, CultureInfo.InvariantCulture));
                else if (filter.Type == ImageProcessingFilterType.Fit)
                    sb.AppendFormat(Properties.Resources.FilterValue, ((FitOptions)filter.Params).MaxSize.ToString());

                if (i < m_filters.Count - 1)
                {
                    if (singleLine)
                        sb.Append(Properties.Resources.Comma);
                    else
                        sb.AppendLine();
                }
            }

            return sb.ToString();
        }
    }
}
