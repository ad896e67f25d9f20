using System;
using System.Collections;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using System.Collections.Generic;

namespace Bytescout.BarCodeReader
{
    /// <summary>
    /// Serves as image preprocessing filter collection for an image that's being resized
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public partial class ImagePreprocessingFiltersCollection
    {
        private readonly List<FilterStep> list;

        internal FilterStep this[int index]
        {
            get { return list[index]; }
        }

        /// <summary>
        /// Initializes member's instance
        /// </summary>
        public ImagePreprocessingFiltersCollection()
        {
            list = new List<FilterStep>();
        }

        internal ImagePreprocessingFiltersCollection(List<FilterStep> filters)
        {
            list = filters;
        }

        /// <summary>
        /// Initializes member's copy
        /// </summary>
        public ImagePreprocessingFiltersCollection(ImagePreprocessingFiltersCollection filters) : this()
        {
            list.AddRange(filters.GetFilterList());
        }

        internal List<FilterStep> GetFilterList()
        {
            return list;
        }

        /// <summary>
        /// Returns the count of elements in collection
        /// </summary>
        public int Count
        {
            get { return list.Count; }
        }

        /// <summary>
        /// Returns enumerator
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return list.GetEnumerator();
        }

        /// <summary>
        /// Adds to collection an instance of <see cref="MedianFilterOptions"/>
        /// </summary>
        /// <remarks>
        /// ByteScout SDK internally uses Median Filter to improve the recognition, but does not allow to alter its parameters. If you want to use custom-tuned Median Filter - call this method with parameters.
        /// It is useful if the app tends to make a lot of errors recognising symbols. In this case application should give more time (in the Timeout property) to ByteScout SDK
        /// </remarks>
        public void AddMedian()
        {
            RemoveFilterType(ImageProcessingFilterType.Median);
            list.Add(new FilterStep(ImageProcessingFilterType.Median, new MedianFilterOptions()));
        }

        /// <summary>
        /// Adds to collection an instance of <see cref="BlurFilterOptions"/>
        /// </summary>
        public void AddBlur()
        {
            RemoveFilterType(ImageProcessingFilterType.Blur);
            list.Add(new FilterStep(ImageProcessingFilterType.Blur, new BlurFilterOptions()));
        }

        /// <summary>
        /// Adds to collection an instance of <see cref="ContrastFilterOptions"/>
        /// </summary>
        /// <param name="contrast">Contrast coefficient</param> 
        public void AddContrast(int contrast)
        {
            RemoveFilterType(ImageProcessingFilterType.Contrast);
            list.Add(new FilterStep(ImageProcessingFilterType.Contrast, new ContrastFilterOptions(contrast)));
        }

        /// <summary>
        /// Adds to collection an instance of <see cref="ScaleFilterOptions"/>
        /// </summary>
        public void AddScale()
        {
            RemoveFilterType(ImageProcessingFilterType.Scale);
            list.Add(new FilterStep(ImageProcessingFilterType.Scale, new ScaleFilterOptions()));
        }

        /// <summary>
        /// Adds to collection an instance of <see cref="ScaleFilterOptions"/> with the given <see cref="ScaleFilterOptions.ScaleFactor"/> and default <see cref="ScaleFilterOptions.InterpolationMode"/>
        /// </summary>
        /// <param name="scaleFactor">The factor by which the image will be scaled. 
        /// If the value given is negative, the image is downscaled (multiplied by (-1/value)). 
        /// If the value given is positive, the image is upscaled by its absolute value.</param>        
        public void AddScale(double scaleFactor)
        {
            if (Math.Abs(scaleFactor) < double.Epsilon)
                throw new ArgumentException("'scaleFactor' cannot be zero");

            RemoveFilterType(ImageProcessingFilterType.Scale);
            list.Add(new FilterStep(ImageProcessingFilterType.Scale, new ScaleFilterOptions(scaleFactor, InterpolationMode.HighQualityBicubic)));
        }

        /// <summary>
        /// Adds to collection an instance of <see cref="ScaleFilterOptions"/> with the given <see cref="ScaleFilterOptions.ScaleFactor"/> and <see cref="ScaleFilterOptions.InterpolationMode"/>
        /// </summary>
        /// <param name="scaleFactor">The factor by which the image will be scaled. 
        /// If the value given is negative, the image is downscaled (multiplied by (-1/value)). 
        /// If the value given is positive, the image is upscaled by its absolute value.</param> 
        /// <param name="interpolationMode">Specifies how two points are connected when an image is scaled</param>        
        public void AddScale(double scaleFactor, InterpolationMode interpolationMode)
        {
            RemoveFilterType(ImageProcessingFilterType.Scale);
            list.Add(new FilterStep(ImageProcessingFilterType.Scale, new ScaleFilterOptions(scaleFactor, interpolationMode)));
        }

        /// <summary>
        /// Adds to collection an instance of <see cref="ScaleFilterOptions"/> with the given <see cref="ScaleFilterOptions.AutoSizeLimit"/> and default <see cref="ScaleFilterOptions.InterpolationMode"/>
        /// </summary>
        /// <param name="autoSizeLimit">autoSizeLimit is the max size (in pixels) of the smallest image side (width or height) to which the original image will be upscaled or downscaled</param>
        public void AddScale(int autoSizeLimit)
        {
            RemoveFilterType(ImageProcessingFilterType.Scale);
            list.Add(new FilterStep(ImageProcessingFilterType.Scale, new ScaleFilterOptions(autoSizeLimit)));
        }

        /// <summary>
        /// Adds to collection an instance of <see cref="ScaleFilterOptions"/> with the given <see cref="ScaleFilterOptions.AutoSizeLimit"/> and the given <see cref="ScaleFilterOptions.InterpolationMode"/>
        /// </summary>
        /// <param name="autoSizeLimit">autoSizeLimit is the max size (in pixels) of the smallest image side (width or height) to which the original image will be upscaled or downscaled</param>
        /// <param name="interpolationMode">Specifies how two points are connected when an image is scaled</param>
        public void AddScale(int autoSizeLimit, InterpolationMode interpolationMode)
        {
            RemoveFilterType(ImageProcessingFilterType.Scale);
            list.Add(new FilterStep(ImageProcessingFilterType.Scale, new ScaleFilterOptions(autoSizeLimit, interpolationMode)));
        }

        /// <summary>
        /// Adds to collection an instance of <see cref="ScaleFilterOptions"/> with the given <see cref="ScaleFilterOptions.AutoSizeLimit"/> and the default <see cref="ScaleFilterOptions.InterpolationMode"/>. <see cref="ScaleFilterOptions.EnlargeSmallImages"/> if TRUE will enlarge small images and make sure the filtering doesnt optimize by avoiding scaling up the image.
        /// </summary>
        /// <param name="autoSizeLimit">autoSizeLimit is the max size (in pixels) of the smallest image side (width or height) to which the original image will be upscaled or downscaled</param>
        /// <param name="enlargeSmallImages">if TRUE will enlarge small images and make sure the filtering doesnt optimize by avoiding scaling up the image</param>
        public void AddScale(int autoSizeLimit, bool enlargeSmallImages)
        {
            RemoveFilterType(ImageProcessingFilterType.Scale);
            list.Add(new FilterStep(ImageProcessingFilterType.Scale, new ScaleFilterOptions(autoSizeLimit, enlargeSmallImages)));
        }

        /// <summary>
        /// Adds to collection an instance of <see cref="ScaleFilterOptions"/> with the given values of <see cref="ScaleFilterOptions.AutoSizeLimit"/> and <see cref="ScaleFilterOptions.InterpolationMode"/>. <see cref="ScaleFilterOptions.EnlargeSmallImages"/> if TRUE will enlarge small images and make sure the filtering doesnt optimize by avoiding scaling up the image.
        /// </summary>
        /// <param name="autoSizeLimit">autoSizeLimit is the max size (in pixels) of the smallest image side (width or height) to which the original image will be upscaled or downscaled</param>
        /// <param name="enlargeSmallImages">if TRUE will enlarge small images and make sure the filtering doesnt optimize by avoiding scaling up the image</param>
        /// <param name="interpolationMode">Specifies how two points are connected when an image is scaled</param>
        public void AddScale(int autoSizeLimit, bool enlargeSmallImages, InterpolationMode interpolationMode)
        {
            RemoveFilterType(ImageProcessingFilterType.Scale);
            list.Add(new FilterStep(ImageProcessingFilterType.Scale, new ScaleFilterOptions(autoSizeLimit, enlargeSmallImages, interpolationMode)));
        }

        /// <summary>
        /// Adds the crop dark filter to collection
        /// </summary>
        /// <remarks>
        /// ByteScout SDK internally uses Crop Dark Filter to improve the recognition, but does not allow to alter its parameters.
        /// Use only on dark backgrounds (like black backgrounds in the demo photos). It may improve the speed of the recognition on some images, either have other filters already included into the query
        /// The filter cuts out everything but the biggest dark shape. Do not use if the image is not dark enough or bright enough - in that case the program may "cut out" what it needs - barcode symbols
        /// </remarks>
        public void AddCropDark()
        {
            RemoveFilterType(ImageProcessingFilterType.CropDark);
            list.Add(new FilterStep(ImageProcessingFilterType.CropDark, null));
        }

        /// <summary>
        /// Adds the crop light filter to collection
        /// </summary>
        /// <remarks>
        /// Use only for photos with solid light background (white, yellow, or any single brightly colored background). This and CropDark filters are mutually-exclusive - either one or another is included in the query
        /// This filter cuts out everything but the biggest light non-transparent shape. Use to improve the recognition if your image is white-sheet-with-barcode-in-darker-background photo - in that case you may want to include AddCropLight() in the query.
        /// Don't use CropLight() on barcode photos with white generic background, in that case, the filter my try to cut out the background leaving only a small "hill" out of the whole image.
        /// If the image is not bright enough - in that case the program may "cut out" what it needs - barcode symbols.
        /// </remarks>
        public void AddCropLight()
        {
            RemoveFilterType(ImageProcessingFilterType.CropLight);
            list.Add(new FilterStep(ImageProcessingFilterType.CropLight, null));
        }

        /// <summary>
        /// Adds to collection an instance of <see cref="GammaFilterOptions"/>
        /// </summary>
        public void AddGamma()
        {
            RemoveFilterType(ImageProcessingFilterType.Gamma);
            list.Add(new FilterStep(ImageProcessingFilterType.Gamma, new GammaFilterOptions()));
        }

        /// <summary>
        /// Adds to collection an instance of <see cref="GammaFilterOptions"/> with the given <paramref name="gamma"/> value
        /// </summary>
        /// <param name="gamma">Gamma coefficient</param>
        public void AddGamma(double gamma)
        {
            RemoveFilterType(ImageProcessingFilterType.Gamma);
            list.Add(new FilterStep(ImageProcessingFilterType.Gamma, new GammaFilterOptions(gamma)));
        }

        /// <summary>
        /// Adds the negate filter to collection
        /// </summary>
        public void AddNegate()
        {
            RemoveFilterType(ImageProcessingFilterType.Negate);
            list.Add(new FilterStep(ImageProcessingFilterType.Negate, null));
        }

        /// <summary>
        /// Clears collection
        /// </summary>
        public void Clear()
        {
            list.Clear();
        }

        internal bool ContainsFilterType(ImageProcessingFilterType type)
        {
            return list.Exists(f => f.Type == type);
        }

        internal void RemoveFilterType(ImageProcessingFilterType type)
        {
            list.RemoveAll(f => f.Type == type);
        }

        internal void RemoveFilterAt(int idx)
        {
            list.RemoveAt(idx);
        }

        internal void AddFilters(List<FilterStep> filters)
        {
            list.AddRange(filters);
        }

        internal void AddFilterCollection(ImagePreprocessingFiltersCollection filters)
        {
            list.AddRange(filters.GetFilterList());
        }

        internal IImageProcessingFilterOptions FindOptions(ImageProcessingFilterType type)
        {
            foreach (var filter in list)
            {
                if (filter.Type != type)
                    continue;

                return filter.Options;
            }
            return null;
        }

        internal T FindOptionsAs<T>(ImageProcessingFilterType type) where T : IImageProcessingFilterOptions
        {
            foreach (var filter in list)
            {
                if (filter.Type != type)
                    continue;

                return (T)filter.Options;
            }
            return default(T);
        }

        internal void AppendSerializedFilters(ref ParameterCollection profile, bool forceSet = false)
        {
            for (int i = 0; i < list.Count; i++)
            {
                var filterType = list[i].Type;

                string filterName;

                switch (filterType)
                {
                    case ImageProcessingFilterType.Median:
                        filterName = "PreProcessingFilter_Median";
                        break;
                    case ImageProcessingFilterType.Blur:
                        filterName = "PreProcessingFilter_Blur";
                        break;
                    case ImageProcessingFilterType.Contrast:
                        filterName = "PreProcessingFilter_Contrast";
                        break;
                    case ImageProcessingFilterType.Scale:
                        filterName = "PreProcessingFilter_Scale";
                        break;
                    case ImageProcessingFilterType.CropDark:
                        filterName = "PreProcessingFilter_CropDark";
                        break;
                    case ImageProcessingFilterType.CropLight:
                        filterName = "PreProcessingFilter_CropLight";
                        break;
                    case ImageProcessingFilterType.Gamma:
                        filterName = "PreProcessingFilter_Gamma";
                        break;
                    case ImageProcessingFilterType.Negate:
                        filterName = "PreProcessingFilter_Negate";
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }

                string prefix = forceSet ? "" : "_";

                object[] profileFields = list[i].Options == null ? null : list[i].Options.SerializeForProfile();
                profile.Add(prefix + filterName, profileFields != null ? new ArgumentList(profileFields) : new ArgumentList());
            }
        }
    }
}
