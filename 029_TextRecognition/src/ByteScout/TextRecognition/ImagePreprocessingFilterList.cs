using System.Text;
using System.Collections.Generic;
using System.Collections;
using System.Globalization;
using PDFCore.Converter;
using System;
using System.Runtime.InteropServices;

namespace ByteScout.TextRecognition
{
	/// <summary>
	/// List of image preprocessing filters.
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class ImagePreprocessingFilterList : IEnumerable
	{
		private readonly List<ImageFilter> _filterList;

		/// <summary>
		/// Gets the <see cref="ImageFilter"/> at the specified index.
		/// </summary>
		/// <param name="index">The index.</param>
		internal ImageFilter this[int index] => _filterList[index];

		/// <summary>
		/// Initializes a new instance of the <see cref="ImagePreprocessingFilterList"/> class.
		/// </summary>
		public ImagePreprocessingFilterList()
		{
			_filterList = new List<ImageFilter>();
		}

		internal ImagePreprocessingFilterList(List<ImageFilter> list)
		{
			_filterList = list;
		}

		internal List<ImageFilter> GetFilters()
		{
			return _filterList;
		}

		/// <summary>
		/// Gets the enumerator to iterate through this collection.
		/// </summary>
		/// <returns>An enumerator that iterates through the collection.</returns>
		public IEnumerator GetEnumerator()
		{
			return _filterList.GetEnumerator();
		}

		#region Add Filter methods

		/// <summary>
		/// Adds the deskew image preprocessing filter to list.
		/// </summary>
		public void AddDeskew()
		{
			RemoveExistingFilter(ImageProcessingFilterType.Deskew);
			_filterList.Add(new ImageFilter(ImageProcessingFilterType.Deskew, new DeskewFilterOptions()));
		}

		/// <summary>
		/// Adds the deskew image preprocessing filter to list.
		/// </summary>
		/// <param name="minAngle">The minimum detectable angle.</param>
		public void AddDeskew(double minAngle)
		{
			RemoveExistingFilter(ImageProcessingFilterType.Deskew);
			_filterList.Add(new ImageFilter(ImageProcessingFilterType.Deskew,
				new DeskewFilterOptions(minAngle)));
		}

		/// <summary>
		/// Adds the dilate image preprocessing filter to list.
		/// </summary>
		public void AddDilate()
		{
			RemoveExistingFilter(ImageProcessingFilterType.Dilate);
			_filterList.Add(new ImageFilter(ImageProcessingFilterType.Dilate, null));
		}

		/// <summary>
		/// Adds the vertical lines remove image preprocessing filter to list.
		/// </summary>
		public void AddVerticalLinesRemover()
		{
			RemoveExistingFilter(ImageProcessingFilterType.RemoveVerticalLines);
			_filterList.Add(new ImageFilter(ImageProcessingFilterType.RemoveVerticalLines, null));
		}

		/// <summary>
		/// Adds the horizontal lines remove image preprocessing filter to list.
		/// </summary>
		public void AddHorizontalLinesRemover()
		{
			RemoveExistingFilter(ImageProcessingFilterType.RemoveHorizontalLines);
			_filterList.Add(new ImageFilter(ImageProcessingFilterType.RemoveHorizontalLines, null));
		}

		/// <summary>
		/// Adds the median image preprocessing filter to list.
		/// </summary>
		public void AddMedian()
		{
			RemoveExistingFilter(ImageProcessingFilterType.Median);
			_filterList.Add(new ImageFilter(ImageProcessingFilterType.Median,
				new MedianFilterOptions()));
		}

		/// <summary>
		/// Adds the median image preprocessing filter to list.
		/// </summary>
		/// <param name="blockSize">The size of the block to add.</param>
		public void AddMedian(int blockSize)
		{
			RemoveExistingFilter(ImageProcessingFilterType.Median);
			_filterList.Add(new ImageFilter(ImageProcessingFilterType.Median,
				new MedianFilterOptions(blockSize)));
		}

		/// <summary>
		/// Adds the gamma correction image preprocessing filter to list.
		/// </summary>
		public void AddGammaCorrection()
		{
			RemoveExistingFilter(ImageProcessingFilterType.Gamma);
			_filterList.Add(new ImageFilter(ImageProcessingFilterType.Gamma, 
				new GammaFilterOptions(1.4)));
		}

		/// <summary>
		/// Adds the gamma correction image preprocessing filter to list.
		/// </summary>
		/// <param name="gamma">The gamma.</param>
		public void AddGammaCorrection(double gamma)
		{
			RemoveExistingFilter(ImageProcessingFilterType.Gamma);
			_filterList.Add(new ImageFilter(ImageProcessingFilterType.Gamma,
				new GammaFilterOptions(gamma)));
		}

		/// <summary>
		/// Adds the contrast image preprocessing filter to list.
		/// </summary>
		/// <param name="contrast">The contrast value.</param>
		public void AddContrast(int contrast)
		{
			RemoveExistingFilter(ImageProcessingFilterType.Contrast);
			_filterList.Add(new ImageFilter(ImageProcessingFilterType.Contrast,
				new ContrastFilterOptions(contrast)));
		}

		/// <summary>
		/// Adds the grayscale image preprocessing filter to list (This filter is always added by default)
		/// </summary>
		public void AddGrayscale()
		{
			RemoveExistingFilter(ImageProcessingFilterType.Grayscale);
			_filterList.Add(new ImageFilter(ImageProcessingFilterType.Grayscale, null));
		}

		/// <summary>
		/// Adds the scale image preprocessing filter to list.
		/// </summary>
		/// <param name="scaleFactor">The scale factor.</param>
		public void AddScale(double scaleFactor)
		{
			var absValue = Math.Abs(scaleFactor);
			if (absValue < double.Epsilon)
			{
				throw new ArgumentException("The scale factor greater than or equal to the 4.9E-324");
			}
			RemoveExistingFilter(ImageProcessingFilterType.Scale);
			_filterList.Add(new ImageFilter(ImageProcessingFilterType.Scale, 
				new ScaleFilter(scaleFactor)));
		}

		/// <summary>
		/// Adds the fit image preprocessing filter to list.
		/// </summary>
		/// <param name="fitToSize">The size to fit.</param>
		public void AddFit(int fitToSize)
		{
			var absValue = Math.Abs(fitToSize);
			if (absValue < 1)
			{
				throw new ArgumentException("You can't provide the zero for the fit size.");
			}
			RemoveExistingFilter(ImageProcessingFilterType.Fit);
			_filterList.Add(new ImageFilter(ImageProcessingFilterType.Fit,
				new FitFilter(fitToSize)));
		}

		/// <summary>
		/// Adds the invert image preprocessing filter to list.
		/// </summary>
		public void AddInvert()
		{
			RemoveExistingFilter(ImageProcessingFilterType.Invert);
			_filterList.Add(new ImageFilter(ImageProcessingFilterType.Invert, null));
		}

		/// <summary>
		/// Removes all filters.
		/// </summary>
		public void Clear()
		{
			_filterList.Clear();
		}

		internal void RemoveExistingFilter(ImageProcessingFilterType type)
		{
			_filterList.RemoveAll((f) => f.Type == type);
		}

		#endregion

		/// <summary>
		/// Returns a <see cref="System.String"/> that represents this instance.
		/// </summary>
		/// <returns>
		/// A <see cref="System.String"/> that represents this instance.
		/// </returns>
		public override string ToString()
		{
			if (_filterList.Count == 0)
			{
				return "no filters";
			}
			var builder = new StringBuilder();
			for (int i = 0; i < _filterList.Count; i++)
			{
				var filter = _filterList[i];
				builder.AppendFormat("Filter{0}: ", i + 1);
				builder.Append(filter.Type.ToString());
				if (filter.Type == ImageProcessingFilterType.Gamma)
				{
					builder.AppendFormat(" ({0})",
						((GammaFilterOptions)filter.Parameters).Gamma.ToString("0.0", CultureInfo.InvariantCulture));
				}
				else if (filter.Type == ImageProcessingFilterType.Contrast)
				{
					builder.AppendFormat(" ({0})",
						((ContrastFilterOptions)filter.Parameters).Contrast.ToString(CultureInfo.InvariantCulture));
				}
				else if (filter.Type == ImageProcessingFilterType.Scale)
				{
					builder.AppendFormat(" ({0})",
						((ScaleFilter)filter.Parameters).scaleFactor.ToString("0.0", CultureInfo.InvariantCulture));
				}
				else if (filter.Type == ImageProcessingFilterType.Fit)
				{
					builder.AppendFormat(" ({0})",
						((FitFilter)filter.Parameters).fitToSize.ToString());
				}

				builder.AppendLine();
			}
			return builder.ToString();
		}
	}
}
