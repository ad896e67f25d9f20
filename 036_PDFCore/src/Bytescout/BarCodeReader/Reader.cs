using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;
using Bytescout.BarCodeReader.Internal;
using ZXing;
using ZXing.Common;

namespace Bytescout.BarCodeReader
{
    /// <summary>
    /// Reads barcodes from images. Decoding goes through the ZXing.Net package.
    /// </summary>
    /// <remarks>
    /// Orientation: the default pair (BottomLeft | BottomRight) gives a plain pass, in which the linear readers scan
    /// each row both ways. Any other flag turns on rotated passes (90 degree steps and +/-45 degrees).
    /// Scan area: Frame (or no flag) scans the whole image, QuadSectors and OctSectors add passes over 2x2 and 4x2 tiles,
    /// DivideAndConquer lets each pass look for several barcodes by splitting the image around the ones found.
    /// Types that have no reader here (CircularI2of5, PZN, UPU, Trioptic, PatchCode, GS1DataBarLimited, RoyalMail,
    /// RoyalMailKIX, AustralianPostCode, PostNet, MICR, CodablockF, Code16K, MicroPDF and the OMR elements) find nothing;
    /// RequireQuietZones and AllowOrphanedSupplementals are kept but have no effect.
    /// While the licence is not registered, every value found ends with the demo warning.
    /// </remarks>
    public partial class Reader : IDisposable
    {
        private readonly RegInfo regInfo = new RegInfo();
        private FoundBarcode[] foundBarcodes = new FoundBarcode[0];

        public Reader()
        {
            Orientation = OrientationType.BottomLeft | OrientationType.BottomRight;
            ScanArea = ScanAreaType.BorderToBorder;
            RequireQuietZones = true;
            PDFReadingMode = PDFReadingMode.AutoDetect;
            PDFRenderText = true;
            PDFRenderingResolution = 150;
            ColorConversionMode = ColorConversionMode.ImageBlocks;
            TextEncoding = Encoding.Default;
            BarcodeTypesToFind = new BarcodeTypeSelector();
            ImagePreprocessingFilters = new ImagePreprocessingFiltersCollection();
            LastDecodingTime = new LastDecodingTime();
        }

        public Reader(string registrationName, string registrationKey) : this()
        {
            RegistrationName = registrationName;
            RegistrationKey = registrationKey;
            if (!string.IsNullOrEmpty(registrationName) && !string.IsNullOrEmpty(registrationKey))
                regInfo.CheckRegInfo(registrationName, registrationKey);
        }

        public string RegistrationName { get; private set; }
        public string RegistrationKey { get; private set; }

        public OrientationType Orientation { get; set; }
        public ScanAreaType ScanArea { get; set; }
        public bool RequireQuietZones { get; set; }
        public bool AllowOrphanedSupplementals { get; set; }
        public int MinimalDataLength { get; set; }
        /// <summary>
        /// Decoding time limit in milliseconds (0 = no limit): no new pass starts after it.
        /// </summary>
        public int DecodingTimeOut { get; set; }
        /// <summary>
        /// Maximum number of barcodes reported per page (0 = no limit).
        /// </summary>
        public int MaxNumberOfBarcodesPerPage { get; set; }
        public bool HeuristicMode { get; set; }
        public ColorConversionMode ColorConversionMode { get; set; }
        public Encoding TextEncoding { get; set; }
        public PDFReadingMode PDFReadingMode { get; set; }
        public bool PDFRenderText { get; set; }
        public int PDFRenderingResolution { get; set; }

        public BarcodeTypeSelector BarcodeTypesToFind { get; private set; }
        public ImagePreprocessingFiltersCollection ImagePreprocessingFilters { get; private set; }

        /// <summary>
        /// Barcodes found by the last Decode call.
        /// </summary>
        public FoundBarcode[] FoundBarcodes
        {
            get { return foundBarcodes; }
        }

        public LastDecodingTime LastDecodingTime { get; private set; }

        #region Decoding

        /// <summary>
        /// Decodes every page (frame) of an image file, or every page of a PDF document.
        /// </summary>
        public FoundBarcode[] Decode(string fileName)
        {
            Stopwatch total = Stopwatch.StartNew();
            if (!StartDecoding())
                return Finish(new List<FoundBarcode>(), total);
            Stopwatch load = Stopwatch.StartNew();
            List<int> pageIndexes = new List<int>();
            List<Bitmap> pages = LoadPages(fileName, pageIndexes);
            LastDecodingTime.ElapsedPreparations += load.Elapsed;
            return DecodePages(pages, fileName, total, pageIndexes);
        }

        /// <summary>
        /// The pages of an image (one per frame) or of a PDF document, as 32 bpp bitmaps;
        /// pageIndexes gets the page of each bitmap where they are not the pages themselves (a PDF's images).
        /// </summary>
        internal List<Bitmap> LoadPages(string fileName, List<int> pageIndexes = null)
        {
            List<Bitmap> pages = new List<Bitmap>();
            if (string.Equals(Path.GetExtension(fileName), ".pdf", StringComparison.OrdinalIgnoreCase))
            {
                pages = null;
                LoadPdfPages(fileName, ref pages, pageIndexes ?? new List<int>());
                if (pages == null)
                    throw new BarcodeException("PDF documents can not be read in " + PDFReadingMode + " mode.");
                return pages;
            }
            try
            {
                using (MemoryStream ms = new MemoryStream(File.ReadAllBytes(fileName)))
                using (Image image = Image.FromStream(ms))
                {
                    int count = image.GetFrameCount(FrameDimension.Page);
                    for (int i = 0; i < count; i++)
                    {
                        image.SelectActiveFrame(FrameDimension.Page, i);
                        pages.Add(ImageFilters.ToArgb(image));
                    }
                }
            }
            catch (ArgumentException e)
            {
                throw new BarcodeException("Unable to load image " + fileName, e);
            }
            return pages;
        }

        // Renders the pages of a PDF document or decodes its images (Reader.Pdf.cs); leaves pages null where the document can't be read.
        partial void LoadPdfPages(string fileName, ref List<Bitmap> pages, List<int> pageIndexes);

        /// <summary>
        /// Decodes a single image.
        /// </summary>
        public FoundBarcode[] Decode(Bitmap image)
        {
            Stopwatch total = Stopwatch.StartNew();
            if (!StartDecoding())
                return Finish(new List<FoundBarcode>(), total);
            return DecodePages(new List<Bitmap> { ImageFilters.ToArgb(image) }, String.Empty, total);
        }

        // Returns false when there is nothing to search (no orientation); throws when no type is selected.
        private bool StartDecoding()
        {
            LastDecodingTime = new LastDecodingTime();
            if (Orientation == 0)
                return false;
            if (SelectedEntries().Count == 0 && !AnyUnreadableTypeSelected())
                throw new BarcodeException("No barcode type selected. Please set some value " +
                    "to the BarcodeTypesToFind property before calling Decode method.");
            return true;
        }

        private FoundBarcode[] DecodePages(List<Bitmap> pages, string fileName, Stopwatch total, List<int> pageIndexes = null)
        {
            List<FoundBarcode> result = new List<FoundBarcode>();
            try
            {
                for (int page = 0; page < pages.Count; page++)
                {
                    Stopwatch preparations = Stopwatch.StartNew();
                    using (Bitmap prepared = ImageFilters.Apply(pages[page], ImagePreprocessingFilters))
                    {
                        LastDecodingTime.ElapsedPreparations += preparations.Elapsed;
                        List<FoundBarcode> found = DecodePage(prepared, total);
                        found.Sort((a, b) => a.Rect.Top != b.Rect.Top ? a.Rect.Top.CompareTo(b.Rect.Top) : a.Rect.Left.CompareTo(b.Rect.Left));
                        if (MaxNumberOfBarcodesPerPage > 0 && found.Count > MaxNumberOfBarcodesPerPage)
                            found.RemoveRange(MaxNumberOfBarcodesPerPage, found.Count - MaxNumberOfBarcodesPerPage);
                        foreach (FoundBarcode barcode in found)
                        {
                            barcode.Page = pageIndexes != null && pageIndexes.Count == pages.Count ? pageIndexes[page] : page;
                            barcode.File = fileName;
                        }
                        result.AddRange(found);
                    }
                }
            }
            finally
            {
                foreach (Bitmap page in pages)
                    page.Dispose();
            }
            return Finish(result, total);
        }

        private FoundBarcode[] Finish(List<FoundBarcode> result, Stopwatch total)
        {
            if (!regInfo.IsRegistered)
            {
                foreach (FoundBarcode barcode in result)
                    barcode.Value += regInfo.GetDemoWarningString();
            }
            foundBarcodes = result.ToArray();
            LastDecodingTime.ElapsedTotal = total.Elapsed;
            regInfo.AddProcessingDelayForWorkstationLicense(total.ElapsedMilliseconds);
            return foundBarcodes;
        }

        private List<FoundBarcode> DecodePage(Bitmap image, Stopwatch total)
        {
            List<FoundBarcode> found = new List<FoundBarcode>();
            List<TypeEntry> entries = SelectedEntries();
            if (entries.Count == 0)
                return found;

            List<BarcodeFormat> formats = new List<BarcodeFormat>();
            foreach (TypeEntry entry in entries)
            {
                if (!formats.Contains(entry.Format))
                    formats.Add(entry.Format);
            }
            if (BarcodeTypesToFind.EAN2 || BarcodeTypesToFind.EAN5)
            {
                foreach (BarcodeFormat f in new[] { BarcodeFormat.EAN_13, BarcodeFormat.EAN_8, BarcodeFormat.UPC_A, BarcodeFormat.UPC_E })
                    if (!formats.Contains(f)) formats.Add(f);
            }

            ZXing.BarcodeReader zxing = CreateZXingReader();
            zxing.Options = new DecodingOptions
            {
                PossibleFormats = formats,
                TryHarder = HeuristicMode,
                CharacterSet = TextEncoding.WebName,
                UseCode39ExtendedMode = BarcodeTypesToFind.Code39Extended || BarcodeTypesToFind.Code39Mod43Extended,
                AssumeCode39CheckDigit = BarcodeTypesToFind.Code39Mod43 || BarcodeTypesToFind.Code39Mod43Extended
            };

            List<float> angles = new List<float> { 0 };
            if ((Orientation & ~(OrientationType.BottomLeft | OrientationType.BottomRight)) != 0)
            {
                angles.Add(90);
                angles.Add(270);
                angles.Add(45);
                angles.Add(-45);
            }

            List<Rectangle> areas = new List<Rectangle>();
            if ((ScanArea & ScanAreaType.Frame) != 0 || (ScanArea & ~ScanAreaType.DivideAndConquer) == 0)
                areas.Add(new Rectangle(0, 0, image.Width, image.Height));
            if ((ScanArea & ScanAreaType.QuadSectors) != 0)
                AddTiles(areas, image.Size, 2, 2);
            if ((ScanArea & ScanAreaType.OctSectors) != 0)
                AddTiles(areas, image.Size, 4, 2);
            bool multiple = (ScanArea & ScanAreaType.DivideAndConquer) != 0;

            foreach (Rectangle area in areas)
            {
                foreach (float angle in angles)
                {
                    if (DecodingTimeOut > 0 && total.ElapsedMilliseconds > DecodingTimeOut)
                        return found;
                    DecodePass(zxing, image, area, angle, multiple, entries, found);
                }
            }
            return found;
        }

        private static void AddTiles(List<Rectangle> areas, Size size, int columns, int rows)
        {
            for (int row = 0; row < rows; row++)
            {
                for (int column = 0; column < columns; column++)
                {
                    areas.Add(Rectangle.FromLTRB(size.Width * column / columns, size.Height * row / rows,
                        size.Width * (column + 1) / columns, size.Height * (row + 1) / rows));
                }
            }
        }

        private ZXing.BarcodeReader CreateZXingReader()
        {
            if (ColorConversionMode == ColorConversionMode.Image)
                return new ZXing.BarcodeReader((ZXing.Reader)null, (Bitmap b) => new BitmapLuminanceSource(b), (LuminanceSource l) => new GlobalHistogramBinarizer(l));
            return new ZXing.BarcodeReader((ZXing.Reader)null, (Bitmap b) => new BitmapLuminanceSource(b), (LuminanceSource l) => new HybridBinarizer(l));
        }

        private void DecodePass(ZXing.BarcodeReader zxing, Bitmap image, Rectangle area, float angle, bool multiple,
            List<TypeEntry> entries, List<FoundBarcode> found)
        {
            using (Bitmap tile = image.Clone(area, PixelFormat.Format32bppArgb))
            {
                Matrix back = new Matrix();
                Bitmap source = angle == 0 ? tile : Rotate(tile, angle, back);
                try
                {
                    Result[] results = multiple ? zxing.DecodeMultiple(source) : ToArray(zxing.Decode(source));
                    if (results == null)
                        return;
                    foreach (Result r in results)
                    {
                        PointF[] points = new PointF[r.ResultPoints == null ? 0 : r.ResultPoints.Length];
                        for (int i = 0; i < points.Length; i++)
                            points[i] = new PointF(r.ResultPoints[i].X, r.ResultPoints[i].Y);
                        if (points.Length > 0)
                            back.TransformPoints(points);
                        Point[] contour = Array.ConvertAll(points, p => new Point((int)Math.Round(p.X), (int)Math.Round(p.Y)));

                        SymbologyType? type = MapType(r, entries);
                        if (type.HasValue)
                            AddFound(found, type.Value, r.Text, r.RawBytes, contour, area.Location);

                        object extension;
                        if (r.ResultMetadata != null && r.ResultMetadata.TryGetValue(ResultMetadataType.UPC_EAN_EXTENSION, out extension))
                        {
                            string ext = Convert.ToString(extension);
                            if ((ext.Length == 2 && BarcodeTypesToFind.EAN2 && regInfo.SupportAll1D) || (ext.Length == 5 && BarcodeTypesToFind.EAN5 && regInfo.SupportAll1D))
                                AddFound(found, ext.Length == 2 ? SymbologyType.EAN2 : SymbologyType.EAN5, ext, null, contour, area.Location);
                        }
                    }
                }
                finally
                {
                    if (source != tile) source.Dispose();
                    back.Dispose();
                }
            }
        }

        private static Result[] ToArray(Result result)
        {
            return result == null ? null : new[] { result };
        }

        private void AddFound(List<FoundBarcode> found, SymbologyType type, string value, byte[] raw, Point[] contour, Point offset)
        {
            if (value == null || value.Length < MinimalDataLength)
                return;
            Rectangle bounds = Bounds(contour);
            Rectangle rect = new Rectangle(bounds.X + offset.X, bounds.Y + offset.Y, bounds.Width, bounds.Height);
            foreach (FoundBarcode f in found)
            {
                // The same barcode seen again by another pass (tile, angle or another scan row).
                Rectangle near = f.Rect;
                int margin = Math.Max(8, Math.Max(Math.Max(near.Width, near.Height), Math.Max(rect.Width, rect.Height)) / 2);
                near.Inflate(margin, margin);
                if (f.Type == type && f.Value == value && near.IntersectsWith(Rectangle.Inflate(rect, 1, 1)))
                    return;
            }
            FoundBarcode barcode = new FoundBarcode();
            barcode.Type = type;
            barcode.Value = value;
            barcode.RawData = raw == null ? null : Array.ConvertAll(raw, b => (int)b);
            barcode.Points = contour;
            barcode.Bounds = bounds;
            barcode.Offset = offset;
            found.Add(barcode);
        }

        private static Rectangle Bounds(Point[] points)
        {
            if (points.Length == 0)
                return Rectangle.Empty;
            int left = int.MaxValue, top = int.MaxValue, right = int.MinValue, bottom = int.MinValue;
            foreach (Point p in points)
            {
                left = Math.Min(left, p.X); right = Math.Max(right, p.X);
                top = Math.Min(top, p.Y); bottom = Math.Max(bottom, p.Y);
            }
            return Rectangle.FromLTRB(left, top, right, bottom);
        }

        // Rotates about the centre into a canvas that holds the whole image; back maps points of the result to the source.
        private static Bitmap Rotate(Bitmap source, float angle, Matrix back)
        {
            double rad = angle * Math.PI / 180;
            double cos = Math.Abs(Math.Cos(rad)), sin = Math.Abs(Math.Sin(rad));
            int w = (int)Math.Ceiling(source.Width * cos + source.Height * sin);
            int h = (int)Math.Ceiling(source.Width * sin + source.Height * cos);
            Bitmap result = new Bitmap(w, h, PixelFormat.Format32bppArgb);
            using (Graphics g = Graphics.FromImage(result))
            using (Matrix m = new Matrix())
            {
                m.Translate(w / 2f, h / 2f);
                m.Rotate(angle);
                m.Translate(-source.Width / 2f, -source.Height / 2f);
                g.Clear(Color.White);
                g.Transform = m;
                g.DrawImage(source, 0, 0, source.Width, source.Height);
                back.Multiply(m);
                back.Invert();
            }
            return result;
        }

        #endregion

        #region Barcode types

        private class TypeEntry
        {
            public SymbologyType Type;
            public BarcodeFormat Format;
            public Func<BarcodeTypeSelector, bool> Selected;
            public Func<RegInfo, bool> Licensed;

            public TypeEntry(SymbologyType type, BarcodeFormat format, Func<BarcodeTypeSelector, bool> selected, Func<RegInfo, bool> licensed)
            {
                Type = type;
                Format = format;
                Selected = selected;
                Licensed = licensed;
            }
        }

        private static readonly Func<RegInfo, bool> OneD = r => r.SupportAll1D;

        // Where several types share a format, the first selected one is reported.
        private static readonly TypeEntry[] TypeMap =
        {
            new TypeEntry(SymbologyType.EAN8, BarcodeFormat.EAN_8, s => s.EAN8, OneD),
            new TypeEntry(SymbologyType.GTIN8, BarcodeFormat.EAN_8, s => s.GTIN8, OneD),
            new TypeEntry(SymbologyType.EAN13, BarcodeFormat.EAN_13, s => s.EAN13, OneD),
            new TypeEntry(SymbologyType.GTIN13, BarcodeFormat.EAN_13, s => s.GTIN13, OneD),
            new TypeEntry(SymbologyType.UPCA, BarcodeFormat.UPC_A, s => s.UPCA, OneD),
            new TypeEntry(SymbologyType.GTIN12, BarcodeFormat.UPC_A, s => s.GTIN12, OneD),
            new TypeEntry(SymbologyType.UPCE, BarcodeFormat.UPC_E, s => s.UPCE, OneD),
            new TypeEntry(SymbologyType.I2of5, BarcodeFormat.ITF, s => s.Interleaved2of5, OneD),
            new TypeEntry(SymbologyType.ITF14, BarcodeFormat.ITF, s => s.ITF14, OneD),
            new TypeEntry(SymbologyType.GTIN14, BarcodeFormat.ITF, s => s.GTIN14, OneD),
            new TypeEntry(SymbologyType.Code39, BarcodeFormat.CODE_39, s => s.Code39, OneD),
            new TypeEntry(SymbologyType.Code39Ext, BarcodeFormat.CODE_39, s => s.Code39Extended, OneD),
            new TypeEntry(SymbologyType.Code39Mod43, BarcodeFormat.CODE_39, s => s.Code39Mod43, OneD),
            new TypeEntry(SymbologyType.Code39Mod43Ext, BarcodeFormat.CODE_39, s => s.Code39Mod43Extended, OneD),
            new TypeEntry(SymbologyType.Code128, BarcodeFormat.CODE_128, s => s.Code128, OneD),
            new TypeEntry(SymbologyType.GS1, BarcodeFormat.CODE_128, s => s.GS1, OneD),
            new TypeEntry(SymbologyType.Codabar, BarcodeFormat.CODABAR, s => s.Codabar, OneD),
            new TypeEntry(SymbologyType.Code93, BarcodeFormat.CODE_93, s => s.Code93, OneD),
            new TypeEntry(SymbologyType.MSI, BarcodeFormat.MSI, s => s.MSI, OneD),
            new TypeEntry(SymbologyType.Pharmacode, BarcodeFormat.PHARMA_CODE, s => s.Pharmacode, OneD),
            new TypeEntry(SymbologyType.IntelligentMail, BarcodeFormat.IMB, s => s.IntelligentMail, OneD),
            new TypeEntry(SymbologyType.GS1DataBarOmnidirectional, BarcodeFormat.RSS_14, s => s.GS1DataBarOmnidirectional, OneD),
            new TypeEntry(SymbologyType.GS1DataBarStacked, BarcodeFormat.RSS_14, s => s.GS1DataBarStacked, OneD),
            new TypeEntry(SymbologyType.GS1DataBarExpanded, BarcodeFormat.RSS_EXPANDED, s => s.GS1DataBarExpanded, OneD),
            new TypeEntry(SymbologyType.GS1DataBarExpandedStacked, BarcodeFormat.RSS_EXPANDED, s => s.GS1DataBarExpandedStacked, OneD),
            new TypeEntry(SymbologyType.PDF417, BarcodeFormat.PDF_417, s => s.PDF417, r => r.SupportPDF417 || r.SupportAll2D),
            new TypeEntry(SymbologyType.DataMatrix, BarcodeFormat.DATA_MATRIX, s => s.DataMatrix || s.DPMDataMatrix, r => r.SupportDatamatrix || r.SupportAll2D),
            new TypeEntry(SymbologyType.QRCode, BarcodeFormat.QR_CODE, s => s.QRCode, r => r.SupportQRCode || r.SupportAll2D),
            new TypeEntry(SymbologyType.Aztec, BarcodeFormat.AZTEC, s => s.Aztec, r => r.SupportAztec || r.SupportAll2D),
            new TypeEntry(SymbologyType.MaxiCode, BarcodeFormat.MAXICODE, s => s.MaxiCode, r => r.SupportAll2D),
        };

        private List<TypeEntry> SelectedEntries()
        {
            List<TypeEntry> entries = new List<TypeEntry>();
            foreach (TypeEntry entry in TypeMap)
            {
                if (entry.Selected(BarcodeTypesToFind) && entry.Licensed(regInfo))
                    entries.Add(entry);
            }
            return entries;
        }

        // Selected types that no reader here can find; they still count as a selection.
        private bool AnyUnreadableTypeSelected()
        {
            BarcodeTypeSelector s = BarcodeTypesToFind;
            return ((s.CircularI2of5 || s.PZN || s.UPU || s.Trioptic || s.PatchCode || s.GS1DataBarLimited || s.RoyalMail ||
                     s.RoyalMailKIX || s.AustralianPostCode || s.PostNet || s.EAN2 || s.EAN5) && regInfo.SupportAll1D) ||
                   ((s.MICR || s.CodablockF || s.Code16K || s.MicroPDF) && regInfo.SupportAll2D) ||
                   (s.IsAnyOMRElementsSelected() && regInfo.SupportOMR);
        }

        private static SymbologyType? MapType(Result result, List<TypeEntry> entries)
        {
            if (result.BarcodeFormat == BarcodeFormat.CODE_128)
            {
                object id;
                bool gs1 = result.ResultMetadata != null && result.ResultMetadata.TryGetValue(ResultMetadataType.SYMBOLOGY_IDENTIFIER, out id)
                    && Convert.ToString(id) == "]C1";
                bool code128 = entries.Exists(e => e.Type == SymbologyType.Code128);
                if (gs1 && entries.Exists(e => e.Type == SymbologyType.GS1))
                    return SymbologyType.GS1;
                return code128 ? SymbologyType.Code128 : (SymbologyType?)null;
            }
            TypeEntry match = entries.Find(e => e.Format == result.BarcodeFormat);
            return match == null ? (SymbologyType?)null : match.Type;
        }

        #endregion

        #region Preprocessed and threshold images

        /// <summary>
        /// Returns a new bitmap: the image after the preprocessing filters.
        /// </summary>
        public Bitmap GetPreprocessedImage(Bitmap image)
        {
            return ImageFilters.Apply(image, ImagePreprocessingFilters);
        }

        /// <summary>
        /// Returns a new black and white bitmap, as the decoder's binarizer (chosen by <see cref="ColorConversionMode"/>) sees the image.
        /// </summary>
        public Bitmap GetThresholdImage(Bitmap image, bool preprocess)
        {
            LuminanceSource source = new BitmapLuminanceSource(image);
            Binarizer binarizer = ColorConversionMode == ColorConversionMode.Image
                ? (Binarizer)new GlobalHistogramBinarizer(source) : new HybridBinarizer(source);
            BitMatrix matrix = binarizer.BlackMatrix;
            Bitmap result = new Bitmap(image.Width, image.Height, PixelFormat.Format32bppArgb);
            BitmapData data = result.LockBits(new Rectangle(0, 0, result.Width, result.Height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
            int[] row = new int[result.Width];
            for (int y = 0; y < result.Height; y++)
            {
                for (int x = 0; x < result.Width; x++)
                    row[x] = matrix[x, y] ? unchecked((int)0xFF000000) : unchecked((int)0xFFFFFFFF);
                System.Runtime.InteropServices.Marshal.Copy(row, 0, data.Scan0 + y * data.Stride, row.Length);
            }
            result.UnlockBits(data);
            return result;
        }

        #endregion

        #region Export

        private static string[] ExportFields(FoundBarcode barcode)
        {
            return new[]
            {
                Convert.ToString(barcode.Type),
                barcode.Value,
                barcode.Confidence.ToString("0", CultureInfo.InvariantCulture),
                Convert.ToString(barcode.Page + 1, CultureInfo.InvariantCulture),
                string.Format(CultureInfo.InvariantCulture, "[{0},{1}] [{2},{3}]", barcode.Rect.Left, barcode.Rect.Top, barcode.Rect.Width, barcode.Rect.Height)
            };
        }

        private static readonly string[] ExportHeader = { "Type", "Value", "Confidence", "Page", "Rect" };

        /// <summary>
        /// Writes the last found barcodes to a text file, one tab-separated line each.
        /// </summary>
        public void ExportFoundBarcodesToTXT(string fileName)
        {
            using (StreamWriter writer = new StreamWriter(fileName, false, Encoding.UTF8))
            {
                foreach (FoundBarcode barcode in foundBarcodes)
                    writer.WriteLine(string.Join("\t", ExportFields(barcode)));
            }
        }

        /// <summary>
        /// Writes the last found barcodes to a CSV file with a header line; every field is quoted.
        /// </summary>
        public void ExportFoundBarcodesToCSV(string fileName)
        {
            using (StreamWriter writer = new StreamWriter(fileName, false, Encoding.UTF8))
            {
                writer.WriteLine(CsvLine(ExportHeader));
                foreach (FoundBarcode barcode in foundBarcodes)
                    writer.WriteLine(CsvLine(ExportFields(barcode)));
            }
        }

        private static string CsvLine(string[] fields)
        {
            return "\"" + string.Join("\",\"", Array.ConvertAll(fields, f => (f ?? "").Replace("\"", "\"\""))) + "\"";
        }

        /// <summary>
        /// Writes the last found barcodes to an XML file: a Barcodes element with one Barcode element each.
        /// </summary>
        public void ExportFoundBarcodesToXML(string fileName)
        {
            XmlWriterSettings settings = new XmlWriterSettings { Indent = true, Encoding = Encoding.UTF8 };
            using (XmlWriter writer = XmlWriter.Create(fileName, settings))
            {
                writer.WriteStartElement("Barcodes");
                foreach (FoundBarcode barcode in foundBarcodes)
                {
                    string[] fields = ExportFields(barcode);
                    writer.WriteStartElement("Barcode");
                    for (int i = 0; i < fields.Length; i++)
                        writer.WriteElementString(ExportHeader[i], fields[i]);
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
        }

        #endregion

        public void Dispose()
        {
            foundBarcodes = new FoundBarcode[0];
        }
    }
}
