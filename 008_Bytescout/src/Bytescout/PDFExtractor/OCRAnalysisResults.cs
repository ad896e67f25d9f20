/*
 * Holds one fixed set of image preprocessing choices, eight values set once through the internal
 * constructor, and turns them into either a filters collection or a JSON profile string.
 * ExportAsFiltersCollection adds one filter for each enabled switch, and treats a NaN gamma or a
 * zero contrast as "off". ExportAsProfile builds on that collection: it copies the filters into a
 * ParameterCollection, can nest them under the given profile name, and serializes the result with
 * the requested formatting. No member changes the fields after construction.
 */
namespace Bytescout.PDFExtractor
{
    public class OCRAnalysisResults
    {
        private readonly bool deskew;

        private readonly bool grayscale;

        private readonly bool removeHorizontalLines;

        private readonly bool removeVerticalLines;

        private readonly bool dilate;

        private readonly bool median;

        private readonly double gammaCorrection;

        private readonly int contrast;

        public bool Deskew => this.deskew;

        public bool Grayscale => this.grayscale;

        public bool RemoveHorizontalLines => this.removeHorizontalLines;

        public bool RemoveVerticalLines => this.removeVerticalLines;

        public bool Dilate => this.dilate;

        public bool Median => this.median;

        public double GammaCorrection => this.gammaCorrection;

        public int Contrast => this.contrast;

        /// <summary>
        /// The constructor is internal, so these results come only from code inside this assembly.
        /// A caller that wants no gamma filter passes double.NaN, and one that wants no contrast
        /// filter passes 0.
        /// </summary>
        internal OCRAnalysisResults(bool deskew, bool grayscale, bool removeHorizontalLines, bool removeVerticalLines, bool dilate, bool median, double gammaCorrection, int contrast)
        {
            this.deskew = deskew;
            this.grayscale = grayscale;
            this.removeHorizontalLines = removeHorizontalLines;
            this.removeVerticalLines = removeVerticalLines;
            this.dilate = dilate;
            this.median = median;
            this.gammaCorrection = gammaCorrection;
            this.contrast = contrast;
        }

        /// <summary>
        /// Filters are added in a fixed order, deskew first and contrast last. When nothing is
        /// enabled, a new empty collection is returned.
        /// </summary>
        public ImagePreprocessingFiltersCollection ExportAsFiltersCollection()
        {
            ImagePreprocessingFiltersCollection imagePreprocessingFiltersCollection = new ImagePreprocessingFiltersCollection();
            if (this.Deskew)
            {
                imagePreprocessingFiltersCollection.AddDeskew();
            }

            if (this.Grayscale)
            {
                imagePreprocessingFiltersCollection.AddGrayscale();
            }

            if (this.RemoveHorizontalLines)
            {
                imagePreprocessingFiltersCollection.AddHorizontalLinesRemover();
            }

            if (this.RemoveVerticalLines)
            {
                imagePreprocessingFiltersCollection.AddVerticalLinesRemover();
            }

            if (this.Dilate)
            {
                imagePreprocessingFiltersCollection.AddDilate();
            }

            if (this.Median)
            {
                imagePreprocessingFiltersCollection.AddMedian();
            }

            // NaN is the "not set" marker, so any real number, including 0 or 1, still adds a
            // gamma filter. For example, 1.5 adds a filter with 1.5, and NaN adds none.
            if (!double.IsNaN(this.GammaCorrection))
            {
                imagePreprocessingFiltersCollection.AddGammaCorrection(this.GammaCorrection);
            }

            // Zero is the only value skipped; negative contrasts are passed on as they are.
            if (this.Contrast != 0)
            {
                imagePreprocessingFiltersCollection.AddContrast(this.Contrast);
            }

            return imagePreprocessingFiltersCollection;
        }

        public string ExportAsProfile(string profileName, bool indented = false, bool singleQuotes = false, bool simplifiedProfile = false)
        {
            var filtersCollection = this.ExportAsFiltersCollection();
            ParameterCollection profile = new ParameterCollection();
            // The options go through a ref parameter, so FillOptions may fill or replace the
            // collection created just above.
            filtersCollection.FillOptions(ref profile, false);
            // A full profile wraps the options three levels deep: an outer collection with one
            // entry, whose value is an array holding one collection that maps profileName to the
            // options. With simplifiedProfile set, only the flat options are kept.
            if (!simplifiedProfile)
            {
                profile = new ParameterCollection {
                    new JsonEntry($"{new string((char[])null)}", new JsonArray { new ParameterCollection { new JsonEntry(profileName, profile) } })
                };
            }

            System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
            using (System.IO.StringWriter textWriter = new System.IO.StringWriter(stringBuilder))
            {
                using (JsonTextWriterBase jsonWriter = new JsonTextWriterBase(textWriter))
                {
                    jsonWriter.Formatting = indented ? Formatting.Indented : Formatting.None;
                    // Invariant culture keeps numbers such as the gamma value written with a dot
                    // as the decimal separator, whatever the current thread culture is.
                    jsonWriter.Culture = System.Globalization.CultureInfo.InvariantCulture;
                    if (singleQuotes)
                    {
                        // Only the quote character changes here; when singleQuotes is false, the
                        // writer keeps its default quoting.
                        jsonWriter.QuoteChar = '\'';
                    }

                    JsonSerializerFactory jsonSerializer = new JsonSerializerFactory();
                    jsonSerializer.Serialize(jsonWriter, profile);
                    // The StringWriter appends into stringBuilder, so the JSON is read back from
                    // that builder.
                    return stringBuilder.ToString();
                }
            }
        }
    }
}
