namespace Bytescout.BarCodeReader
{
    // The names under which the settings dialogs query and change the collection.
    public partial class ImagePreprocessingFiltersCollection
    {
        public bool Contains(ImageProcessingFilterType type) { return ContainsFilterType(type); }

        public T GetFilterOptions<T>(ImageProcessingFilterType type) where T : IImageProcessingFilterOptions { return FindOptionsAs<T>(type); }

        public void RemoveAll(ImageProcessingFilterType type) { RemoveFilterType(type); }
    }
}
