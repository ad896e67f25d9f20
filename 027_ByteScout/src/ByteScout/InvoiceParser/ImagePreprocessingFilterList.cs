using System.Collections.Generic;
using System.Collections;

namespace ByteScout.InvoiceParser
{
    /// <summary>
    /// Represents a list of image preprocessing filters applied to input images. 
    /// </summary>
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
    public class ImagePreprocessingFilterList : IEnumerable
    {
        private readonly List<KeyValuePair<FilterType, FilterStep>> mFilters = new List<KeyValuePair<FilterType, FilterStep>>();
        internal List<KeyValuePair<FilterType, FilterStep>> GetFilters()
        {
            return mFilters;
        }

        internal KeyValuePair<FilterType, FilterStep> this[int index]
        {
            get { return mFilters[index]; }
        }

        /// <summary>
        /// Gets an enumerator over the filters in the list. 
        /// </summary>
        /// <returns>Enumerator.</returns>
        public IEnumerator GetEnumerator()
        {
            return (IEnumerator)mFilters.GetEnumerator();
        }

        /// <summary>
        /// Adds the de-skew filter to this filter list using the default minimum skew angle. 
        /// </summary>
        public void AddDeskew()
        {
            mFilters.Add(new KeyValuePair<FilterType, FilterStep>(FilterType.Deskew, new DeskewFilter()));
        }

        /// <summary>
        /// Adds the de-skew filter to this filter list using given minimum possible skew angle. 
        /// </summary>
        /// <param name="minAngle">Minimum skew angle (greater than 0.0). </param>
        public void AddDeskew(double minAngle)
        {
            mFilters.Add(new KeyValuePair<FilterType, FilterStep>(FilterType.Deskew, new DeskewFilter(minAngle)));
        }

        /// <summary>
        /// Adds the dilate filter to this filter list. 
        /// </summary>
        public void AddDilate()
        {
            mFilters.Add(new KeyValuePair<FilterType, FilterStep>(FilterType.Dilate, null));
        }

        /// <summary>
        /// Adds the vertical lines remover filter to this filter list. 
        /// </summary>
        public void AddVerticalLinesRemover()
        {
            mFilters.Add(new KeyValuePair<FilterType, FilterStep>(FilterType.VerticalLinesRemover, null));
        }

        /// <summary>
        /// Adds the horizontal lines remover filter to this filter list. 
        /// </summary>
        public void AddHorizontalLinesRemover()
        {
            mFilters.Add(new KeyValuePair<FilterType, FilterStep>(FilterType.HorizontalLinesRemover, null));
        }

        /// <summary>
        /// Adds the median filter to this filter list using the default block size. 
        /// </summary>
        public void AddMedian()
        {
            mFilters.Add(new KeyValuePair<FilterType, FilterStep>(FilterType.Median, new MedianFilter()));
        }

        /// <summary>
        /// Adds the median filter to this filter list using given block size. 
        /// </summary>
        /// <param name="blockSize">Median block size. </param>
        public void AddMedian(int blockSize)
        {
            mFilters.Add(new KeyValuePair<FilterType, FilterStep>(FilterType.Median, new MedianFilter(blockSize)));
        }

        /// <summary>
        /// Adds the gamma correction filter to this filter list using gamma = 1.4. 
        /// </summary>
        public void AddGammaCorrection()
        {
            mFilters.Add(new KeyValuePair<FilterType, FilterStep>(FilterType.GammaCorrection, new GammaFilter(1.4)));
        }

        /// <summary>
        /// Adds the gamma correction filter to this filter list using given gamma. 
        /// </summary>
        /// <param name="gamma">Gamma. </param>
        public void AddGammaCorrection(double gamma)
        {
            mFilters.Add(new KeyValuePair<FilterType, FilterStep>(FilterType.GammaCorrection, new GammaFilter(gamma)));
        }

        /// <summary>
        /// Adds the contrast adjustment filter to this filter list using given contrast adjustment value. 
        /// </summary>
        /// <param name="contrast">Contrast adjustment value. </param>
        public void AddContrast(int contrast)
        {
            mFilters.Add(new KeyValuePair<FilterType, FilterStep>(FilterType.Contrast, new ContrastFilter(contrast)));
        }

        /// <summary>
        /// Removes all image preprocessing filters from this list. 
        /// </summary>
        public void Clear()
        {
            mFilters.Clear();
        }
    }
}
