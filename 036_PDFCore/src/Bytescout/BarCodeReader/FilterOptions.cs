namespace Bytescout.BarCodeReader
{
	internal class MedianFilterOptions : IImageProcessingFilterOptions
	{
		public object[] SerializeForProfile()
		{
			return null;
		}
		public IImageProcessingFilterOptions Clone()
		{
			return new MedianFilterOptions();
		}
	}
	internal class BlurFilterOptions : IImageProcessingFilterOptions
	{
		public object[] SerializeForProfile()
		{
			return null;
		}
		public IImageProcessingFilterOptions Clone()
		{
			return new BlurFilterOptions();
		}
	}
	internal class ContrastFilterOptions : IImageProcessingFilterOptions
	{
		/// <summary>
		/// Contrast coefficient, -100..100
		/// </summary>
		public int Contrast
		{
			get;
			set;
		}
		public ContrastFilterOptions(int contrast)
		{
			this.Contrast = contrast;
		}
		public object[] SerializeForProfile()
		{
			return new object[]
			{
				this.Contrast
			};
		}
		public IImageProcessingFilterOptions Clone()
		{
			return new ContrastFilterOptions(this.Contrast);
		}
	}
}
