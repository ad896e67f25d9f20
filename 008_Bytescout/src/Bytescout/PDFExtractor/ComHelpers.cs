/*
 * Exposes a fixed set of extractor enum values and System.Drawing ImageFormat objects to COM
 * clients as read-only properties, so a COM caller can fetch a named value and hand it to
 * extractor members that take these types. Each getter returns one constant and reads no instance
 * state. The instance also keeps the extractor it was created for, reachable only from inside the
 * assembly through Extractor. Because the class uses an AutoDual class interface, the names and
 * order of its public members form the COM interface that clients bind to.
 */
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace Bytescout.PDFExtractor
{
    /// <summary>
    /// Helper class for exposing enums and constants to COM
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class ComHelpers
    {
        /// <summary>
        /// Gives code in this assembly the extractor this helper was created for; being internal,
        /// it does not appear on the COM interface.
        /// </summary>
        internal IBaseExtractor Extractor
        {
            get
            {
                return PFExtractor;
            }
        }

        /// <summary>
        /// Internal, so only code in this assembly can create a helper; with no public
        /// parameterless constructor, COM activation cannot create one. The extractor reference is
        /// stored as given, with no null check.
        /// </summary>
        internal ComHelpers(IBaseExtractor aExtractor)
        {
            PFExtractor = aExtractor;
        }

        /// <summary>
        /// Property names follow the pattern TYPENAME_MEMBER in upper case, so PAGEDATACACHING_NONE
        /// yields PageDataCaching.None. Late-bound clients find members by name, so renaming breaks
        /// them. Inserting or reordering members changes the generated dual interface layout that
        /// early-bound clients were compiled against.
        /// </summary>
        public PageDataCaching PAGEDATACACHING_NONE
        {
            get
            {
                return PageDataCaching.None;
            }
        }

        public PageDataCaching PAGEDATACACHING_KEEPALLPAGES
        {
            get
            {
                return PageDataCaching.KeepAllPages;
            }
        }

        /// <summary>
        /// One property per OCRMode value follows. A COM caller reads, for example, OCRMODE_AUTO
        /// and passes the result wherever an OCRMode is expected. A new OCRMode member gets no
        /// named property here until one is added.
        /// </summary>
        public OCRMode OCRMODE_OFF
        {
            get
            {
                return OCRMode.Off;
            }
        }

        public OCRMode OCRMODE_AUTO
        {
            get
            {
                return OCRMode.Auto;
            }
        }

        public OCRMode OCRMODE_AUTOREPAIRFONTS
        {
            get
            {
                return OCRMode.AutoRepairFonts;
            }
        }

        public OCRMode OCRMODE_TEXTFROMIMAGESANDVECTORSANDFONTS
        {
            get
            {
                return OCRMode.TextFromImagesAndVectorsAndFonts;
            }
        }

        public OCRMode OCRMODE_TEXTFROMIMAGESANDVECTORSANDREPAIREDFONTS
        {
            get
            {
                return OCRMode.TextFromImagesAndVectorsAndRepairedFonts;
            }
        }

        public OCRMode OCRMODE_TEXTFROMREPAIREDFONTSONLY
        {
            get
            {
                return OCRMode.TextFromRepairedFontsOnly;
            }
        }

        public OCRMode OCRMODE_TEXTFROMIMAGESANDREPAIREDFONTS
        {
            get
            {
                return OCRMode.TextFromImagesAndRepairedFonts;
            }
        }

        public OCRMode OCRMODE_TEXTFROMIMAGESANDFONTS
        {
            get
            {
                return OCRMode.TextFromImagesAndFonts;
            }
        }

        public OCRMode OCRMODE_TEXTFROMIMAGESONLY
        {
            get
            {
                return OCRMode.TextFromImagesOnly;
            }
        }

        public OCRMode OCRMODE_TEXTFROMVECTORSONLY
        {
            get
            {
                return OCRMode.TextFromVectorsOnly;
            }
        }

        public OCRMode OCRMODE_TEXTFROMIMAGESANDVECTORSONLY
        {
            get
            {
                return OCRMode.TextFromImagesAndVectorsOnly;
            }
        }

        public OCRMode OCRMODE_TEXTFROMVECTORSANDREPAIREDFONTS
        {
            get
            {
                return OCRMode.TextFromVectorsAndRepairedFonts;
            }
        }

        public OCRMode OCRMODE_TEXTFROMVECTORSANDFONTS
        {
            get
            {
                return OCRMode.TextFromVectorsAndFonts;
            }
        }

        /// <summary>
        /// Each getter returns the enum value itself, so a COM caller receives it as the enum's
        /// underlying integer, not as text.
        /// </summary>
        public OCRCacheMode OCRCACHEMODE_OFF
        {
            get
            {
                return OCRCacheMode.Off;
            }
        }

        public OCRCacheMode OCRCACHEMODE_WHOLEPAGE
        {
            get
            {
                return OCRCacheMode.WholePage;
            }
        }

        public LineGroupingMode LINEGROUPINGMODE_NONE
        {
            get
            {
                return LineGroupingMode.None;
            }
        }

        public LineGroupingMode LINEGROUPINGMODE_GROUPBYROWS
        {
            get
            {
                return LineGroupingMode.GroupByRows;
            }
        }

        public LineGroupingMode LINEGROUPINGMODE_GROUPBYCOLUMNS
        {
            get
            {
                return LineGroupingMode.GroupByColumns;
            }
        }

        public LineGroupingMode LINEGROUPINGMODE_JOINORPHANEDROWS
        {
            get
            {
                return LineGroupingMode.JoinOrphanedRows;
            }
        }

        /// <summary>
        /// The COLUMNDETECTIONMODE_ prefix keeps these names apart from the other groups, because
        /// the class interface puts every property into one flat member list.
        /// </summary>
        public ColumnDetectionMode COLUMNDETECTIONMODE_CONTENTGROUPSANDBORDERS
        {
            get
            {
                return ColumnDetectionMode.ContentGroupsAndBorders;
            }
        }

        public ColumnDetectionMode COLUMNDETECTIONMODE_CONTENTGROUPS
        {
            get
            {
                return ColumnDetectionMode.ContentGroups;
            }
        }

        public ColumnDetectionMode COLUMNDETECTIONMODE_BORDERS
        {
            get
            {
                return ColumnDetectionMode.Borders;
            }
        }

        public ColumnDetectionMode COLUMNDETECTIONMODE_BORDEREDTABLES
        {
            get
            {
                return ColumnDetectionMode.BorderedTables;
            }
        }

        public ColumnDetectionMode COLUMNDETECTIONMODE_CONTENTGROUPSAI
        {
            get
            {
                return ColumnDetectionMode.ContentGroupsAI;
            }
        }

        /// <summary>
        /// These let a COM caller compare a TextAnalysisStatus value it holds against named
        /// constants instead of raw numbers.
        /// </summary>
        public TextAnalysisStatus TEXTANALYSISSTATUS_TEXTISTOOSHORT
        {
            get
            {
                return TextAnalysisStatus.TextIsTooShort;
            }
        }

        public TextAnalysisStatus TEXTANALYSISSTATUS_VALID
        {
            get
            {
                return TextAnalysisStatus.Valid;
            }
        }

        /// <summary>
        /// ImageOptimizationFormat and EmbeddedImageFormat both have a JPEG member, and only the
        /// prefixes tell them apart: IMAGEOPTIMIZATIONFORMAT_JPEG versus EMBEDDEDIMAGEFORMAT_JPEG.
        /// Dropping the prefix would make the two property names collide.
        /// </summary>
        public ImageOptimizationFormat IMAGEOPTIMIZATIONFORMAT_JPEG
        {
            get
            {
                return ImageOptimizationFormat.JPEG;
            }
        }

        public ImageOptimizationFormat IMAGEOPTIMIZATIONFORMAT_FAX
        {
            get
            {
                return ImageOptimizationFormat.Fax;
            }
        }

        public ImageOptimizationFormat IMAGEOPTIMIZATIONFORMAT_FLATE
        {
            get
            {
                return ImageOptimizationFormat.Flate;
            }
        }

        public EmbeddedImageFormat EMBEDDEDIMAGEFORMAT_JPEG
        {
            get
            {
                return EmbeddedImageFormat.JPEG;
            }
        }

        public EmbeddedImageFormat EMBEDDEDIMAGEFORMAT_PNG
        {
            get
            {
                return EmbeddedImageFormat.PNG;
            }
        }

        /// <summary>
        /// The property prefix is spelled SPREADSHEETOUTPUTFORMAT while the returned type is
        /// SpreadseetOutputFormat; COM callers see only the property name.
        /// </summary>
        public SpreadseetOutputFormat SPREADSHEETOUTPUTFORMAT_XLS
        {
            get
            {
                return SpreadseetOutputFormat.XLS;
            }
        }

        public SpreadseetOutputFormat SPREADSHEETOUTPUTFORMAT_XLSX
        {
            get
            {
                return SpreadseetOutputFormat.XLSX;
            }
        }

        public RotationAngle ROTATIONANGLE_NONE
        {
            get
            {
                return RotationAngle.None;
            }
        }

        public RotationAngle ROTATIONANGLE_DEG90
        {
            get
            {
                return RotationAngle.Deg90;
            }
        }

        public RotationAngle ROTATIONANGLE_DEG180
        {
            get
            {
                return RotationAngle.Deg180;
            }
        }

        public RotationAngle ROTATIONANGLE_DEG270
        {
            get
            {
                return RotationAngle.Deg270;
            }
        }

        public SensitiveDataReportFormat SENSITIVEDATAREPORTFORMAT_JSON
        {
            get
            {
                return SensitiveDataReportFormat.JSON;
            }
        }

        public SensitiveDataReportFormat SENSITIVEDATAREPORTFORMAT_TXT
        {
            get
            {
                return SensitiveDataReportFormat.TXT;
            }
        }

        public WordMatchingMode WORDMATCHINGMODE_NONE
        {
            get
            {
                return WordMatchingMode.None;
            }
        }

        public WordMatchingMode WORDMATCHINGMODE_SMARTMATCH
        {
            get
            {
                return WordMatchingMode.SmartMatch;
            }
        }

        public WordMatchingMode WORDMATCHINGMODE_EXACTMATCH
        {
            get
            {
                return WordMatchingMode.ExactMatch;
            }
        }

        public ImageHandling IMAGEHANDLING_NONE
        {
            get
            {
                return ImageHandling.None;
            }
        }

        public ImageHandling IMAGEHANDLING_EMBED
        {
            get
            {
                return ImageHandling.Embed;
            }
        }

        public ImageHandling IMAGEHANDLING_OUTERFILE
        {
            get
            {
                return ImageHandling.OuterFile;
            }
        }

        /// <summary>
        /// OutputImageFormat is a separate enum from the System.Drawing ImageFormat properties
        /// below. The two groups both cover PNG, JPEG and BMP, and a value from one group cannot
        /// stand in for the other.
        /// </summary>
        public OutputImageFormat OUTPUTIMAGEFORMAT_PNG
        {
            get
            {
                return OutputImageFormat.PNG;
            }
        }

        public OutputImageFormat OUTPUTIMAGEFORMAT_JPEG
        {
            get
            {
                return OutputImageFormat.JPEG;
            }
        }

        public OutputImageFormat OUTPUTIMAGEFORMAT_GIF
        {
            get
            {
                return OutputImageFormat.GIF;
            }
        }

        public OutputImageFormat OUTPUTIMAGEFORMAT_BMP
        {
            get
            {
                return OutputImageFormat.BMP;
            }
        }

        /// <summary>
        /// Unlike the enum properties, these return System.Drawing.Imaging.ImageFormat objects. A
        /// COM caller therefore receives an object reference rather than an integer and can pass it
        /// back to members that take an ImageFormat.
        /// </summary>
        public ImageFormat IMAGEFORMAT_BMP
        {
            get
            {
                return ImageFormat.Bmp;
            }
        }

        public ImageFormat IMAGEFORMAT_JPEG
        {
            get
            {
                return ImageFormat.Jpeg;
            }
        }

        public ImageFormat IMAGEFORMAT_PNG
        {
            get
            {
                return ImageFormat.Png;
            }
        }

        public ImageFormat IMAGEFORMAT_TIFF
        {
            get
            {
                return ImageFormat.Tiff;
            }
        }

        /// <summary>
        /// Assigned once in the constructor and read only through Extractor; nothing else in the
        /// class uses it.
        /// </summary>
        private readonly IBaseExtractor PFExtractor;
    }
}
