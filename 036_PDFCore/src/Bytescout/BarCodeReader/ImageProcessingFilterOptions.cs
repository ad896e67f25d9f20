using System.Drawing.Drawing2D;
namespace Bytescout.BarCodeReader
{
	internal class ScaleFilterOptions : IImageProcessingFilterOptions
	{
		public double ScaleFactor
		{
			get;
			set;
		}
		public InterpolationMode InterpolationMode
		{
			get;
			set;
		}
		public int AutoSizeLimit
		{
			get;
			set;
		}
		public bool EnlargeSmallImages
		{
			get;
			set;
		}
		public ScaleFilterOptions()
		{
			this.ScaleFactor = 2.0;
			this.InterpolationMode = InterpolationMode.HighQualityBicubic;
			this.AutoSizeLimit = 0;
		}
		public ScaleFilterOptions(double scaleFactor)
		{
			this.ScaleFactor = scaleFactor;
			this.InterpolationMode = InterpolationMode.HighQualityBicubic;
			this.AutoSizeLimit = 0;
		}
		public ScaleFilterOptions(double scaleFactor, InterpolationMode interpolationMode)
		{
			this.ScaleFactor = scaleFactor;
			this.InterpolationMode = interpolationMode;
			this.AutoSizeLimit = 0;
		}
		/// <summary>
		/// Scale image automatically to fit to the specified size limit
		/// </summary>
		/// <param name="autoSizeLimit">Maximum size of resulting image, along X or Y axes</param>
		public ScaleFilterOptions(int autoSizeLimit)
		{
			this.ScaleFactor = 1.0;
			this.InterpolationMode = InterpolationMode.HighQualityBicubic;
			this.AutoSizeLimit = autoSizeLimit;
		}
		/// <summary>
		/// Scale image automatically to fit to the specified size limit
		/// </summary>
		/// <param name="autoSizeLimit">Maximum size of resulting image, along X or Y axes</param>
		/// <param name="interpolationMode">Interpolation mode</param>
		public ScaleFilterOptions(int autoSizeLimit, InterpolationMode interpolationMode)
		{
			this.ScaleFactor = 1.0;
			this.InterpolationMode = interpolationMode;
			this.AutoSizeLimit = autoSizeLimit;
		}
		/// <summary>
		/// Scale image automatically to fit to the specified size limit
		/// </summary>
		/// <param name="autoSizeLimit">Maximum size of resulting image, along X or Y axes</param>
		/// <param name="enlargeSmallImages">if set to <c>true</c> then small images (smaller than the specified limit) will be enlarged</param>
		public ScaleFilterOptions(int autoSizeLimit, bool enlargeSmallImages)
		{
			this.ScaleFactor = 1.0;
			this.InterpolationMode = InterpolationMode.HighQualityBicubic;
			this.AutoSizeLimit = autoSizeLimit;
			this.EnlargeSmallImages = enlargeSmallImages;
		}
		/// <summary>
		/// Scale image automatically to fit to the specified size limit
		/// </summary>
		/// <param name="autoSizeLimit">Maximum size of resulting image, along X or Y axes</param>
		/// <param name="interpolationMode">Interpolation mode</param>
		/// <param name="enlargeSmallImages">if set to <c>true</c> then small images (smaller than the specified limit) will be enlarged</param>
		public ScaleFilterOptions(int autoSizeLimit, bool enlargeSmallImages, InterpolationMode interpolationMode)
		{
			this.ScaleFactor = 1.0;
			this.InterpolationMode = interpolationMode;
			this.AutoSizeLimit = autoSizeLimit;
			this.EnlargeSmallImages = enlargeSmallImages;
		}
		public object[] SerializeForProfile()
		{
			if (this.ScaleFactor == 1.0)
			{
				return new object[]
				{
					this.AutoSizeLimit,
					this.EnlargeSmallImages
				};
			}
			return new object[]
			{
				this.ScaleFactor
			};
		}
		public IImageProcessingFilterOptions Clone()
		{
			return new ScaleFilterOptions
			{
				ScaleFactor = this.ScaleFactor,
				InterpolationMode = this.InterpolationMode,
				AutoSizeLimit = this.AutoSizeLimit,
				EnlargeSmallImages = this.EnlargeSmallImages
			};
		}
	}
	internal class GammaFilterOptions : IImageProcessingFilterOptions
	{
		public double Gamma
		{
			get;
			set;
		}
		public GammaFilterOptions()
		{
			this.Gamma = 1.4;
		}
		public GammaFilterOptions(double gamma)
		{
			this.Gamma = gamma;
		}
		public object[] SerializeForProfile()
		{
			return new object[]
			{
				this.Gamma
			};
		}
		public IImageProcessingFilterOptions Clone()
		{
			return new GammaFilterOptions(this.Gamma);
		}
	}
}
