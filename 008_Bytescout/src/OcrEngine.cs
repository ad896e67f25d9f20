/*
 * Runs OCR on one document page and turns each recognized word into a positioned text item in PDF
 * points (72 per inch). Recognize checks the language-data folder and uses DetectLanguagesVersion
 * to choose one of two engine wrappers. It gets a bitmap from RenderPage, may rotate it to the
 * detected orientation, then maps each word's pixel box back to points, offset by the request's
 * Left and Bottom. RenderPage takes either an image document's own bitmap or draws a PDF page at
 * job.Resolution. It then converts to 24bpp, deskews, and can capture a raw pixel grid and
 * word/line regions before the other filters run. RecognizeWordColor samples that pre-filter grid,
 * using MapToPixelGrid and the applied rotation to find the matching pixels. The request object is
 * written to as well: DataPath, Rotation, WordBounds and LineBounds change during a call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using Bytescout.PDFExtractor.OCRExtension;
using PDFCore.Converter;

internal static class OcrEngine {
    /// <summary>
    /// Input for one page. When Left, Top, Right and Bottom are all zero the whole page is used;
    /// otherwise they give a clip rectangle in points. WordBounds and LineBounds are outputs that
    /// RenderPage appends to only when they are non-null.
    /// </summary>
    internal class OcrRequest {
        internal Document Document;
        internal GraphLayout PdfSource;
        internal int PageIndex;
        internal string DataPath;
        internal string Language;
        internal float Resolution;
        internal PageRotation Segmentation;
        internal double Left, Top, Right, Bottom;
        internal bool DetectOrientation;
        internal int Rotation;
        internal ArrayList Replacements;
        internal bool UseAlternateEngine;
        internal string WhiteList;
        internal string BlackList;
        internal bool ExtractColors;
        internal List<FilterEntry> Filters = new List<FilterEntry>();
        internal List<Band> WordBounds;
        internal List<Band> LineBounds;
        internal bool DisableAutoSegmentation;
        internal string PageSegModeName;
    }
    /// <summary>
    /// Returns one Grid for each result with non-empty text and non-empty bounds. The confidence
    /// output is the mean over all results, skipped ones included. Setup checks before the try
    /// throw OcrSetupException directly. Failures inside the try are wrapped with an "OCR failed."
    /// prefix, and the bitmap is disposed either way.
    /// </summary>
    internal static List<Grid> Recognize(OcrRequest job, out float confidence) {
        // With no folder given, an "ocrdata" folder next to the assembly is used; when it does not
        // exist, the setup fails.
        if (string.IsNullOrEmpty(job.DataPath)) {
            string location = Assembly.GetExecutingAssembly().Location;
            string folder = string.IsNullOrEmpty(location) ? ".\\ocrdata" : Path.Combine(Path.GetDirectoryName(location), "ocrdata");
            if (Directory.Exists(folder)) {
                job.DataPath = folder;
            } else {
                throw new OcrSetupException("Couldn't find OCR language data folder \"" + folder + "\"");
            }
        }
        // Trailing separators are trimmed so the EndsWith("tessdata") test and Path.Combine see a
        // bare folder name. For example, "C:\x\tessdata\" becomes "C:\x\tessdata".
        job.DataPath = job.DataPath.TrimEnd(new char[] {
            '\\',
            '/'
        });
        // When none of the requested language files exists, the result is 0, which takes the
        // non-v3 path below.
        int ver = DetectLanguagesVersion(job.Language, job.DataPath);
        bool useV3 = ver == 3;
        if (useV3) {
            if (!job.DataPath.EndsWith("tessdata")) {
                throw new OcrSetupException("Invalid OCR language data folder. The folder with the language files of this " + "version must be strongly named \"tessdata\".");
            }
        } else {
            if (job.DetectOrientation && (!File.Exists(Path.Combine(job.DataPath, "osd.traineddata")))) {
                throw new OcrSetupException("Could not find file " + job.DataPath + "\\'osd.traineddata' that is required for page orientation detection.\nYou can download it from https://ocrdata.example/ocrdata");
            }
        }
        // Any .traineddata file satisfies this check, even when it is not one of the requested
        // languages.
        if (Directory.GetFiles(job.DataPath, "*.traineddata").Length == 0) {
            throw new OcrSetupException("Couldn't find OCR language files in folder \"" + job.DataPath + "\"");
        }
        Bitmap bitmap = null;
        int rotated = 0;
        try {
            double pageHeight;
            uint[][] pixelsLocks;
            // pixelsLocks is filled only when ExtractColors is set and holds the image before
            // filters and before any rotation below.
            bitmap = RenderPage(job, out pageHeight, job.ExtractColors, out pixelsLocks);
            List<Grid> ret = new List<Grid>();
            IImageOCR imageOCR = null;
            try {
                if (useV3) {
                    imageOCR = new ImageOCR(job.DataPath);
                } else {
                    imageOCR = new ImageOCR_T4(job.DataPath, job.UseAlternateEngine);
                }
                imageOCR.WhiteList = job.WhiteList;
                imageOCR.BlackList = job.BlackList;
                imageOCR.DisableAutoSegmentation = job.DisableAutoSegmentation;
                if (job.DetectOrientation) {
                    Orientation o;
                    float c;
                    imageOCR.DetectOrientation(bitmap, job.DataPath, job.Language, out o, out c);
                    // A detected direction is applied only when its confidence is at least 5.
                    // job.Rotation records the page's rotation, while rotated records the turn
                    // actually given to the bitmap, which RecognizeWordColor needs.
                    if (o != Orientation.None && c >= 5f) {
                        switch (o) {
                        case Orientation.West :
                            job.Rotation = 90;
                            bitmap.RotateFlip(RotateFlipType.Rotate270FlipNone);
                            rotated = 270;
                            break;
                        case Orientation.South :
                            job.Rotation = 180;
                            bitmap.RotateFlip(RotateFlipType.Rotate180FlipNone);
                            rotated = 180;
                            break;
                        case Orientation.East :
                            job.Rotation = 270;
                            bitmap.RotateFlip(RotateFlipType.Rotate90FlipNone);
                            rotated = 90;
                            break;
                        }
                    }
                }
                OCRData[] results;
                // With no mode name the engine's default call is used. Otherwise the name is
                // parsed against the matching engine's PageSegMode enum, and any parse failure
                // falls back to Auto.
                if (string.IsNullOrEmpty(job.PageSegModeName)) {
                    results = imageOCR.RecognizeText(bitmap, job.Language);
                } else if (useV3) {
                    Tesseract.PageSegMode mode;
                    try {
                        mode = (Tesseract.PageSegMode)Enum.Parse(typeof(global::Tesseract.PageSegMode), job.PageSegModeName);
                    } catch {
                        mode = Tesseract.PageSegMode.Auto;
                    }
                    results = ((ImageOCR)imageOCR).RecognizeText(bitmap, job.Language, mode, Tesseract.PageIteratorLevel.Word);
                } else {
                    Tesseract4.PageSegMode mode;
                    try {
                        mode = (Tesseract4.PageSegMode)Enum.Parse(typeof(global::Tesseract4.PageSegMode), job.PageSegModeName);
                    } catch {
                        mode = Tesseract4.PageSegMode.Auto;
                    }
                    results = ((ImageOCR_T4)imageOCR).RecognizeText(bitmap, job.Language, mode, Tesseract4.PageIteratorLevel.Word);
                }
                confidence = 0f;
                if (results != null && results.Length > 0) {
                    foreach (OCRData item in results) {
                        confidence += item.Confidence;
                    }
                    confidence /= results.Length;
                }
                foreach (OCRData item in results) {
                    if (!string.IsNullOrEmpty(item.Text)) {
                        if (!item.Bounds.IsEmpty) {
                            string text = item.Text;
                            if (job.Replacements != null) {
                                text = ApplyReplacements(text, job.Replacements);
                            }
                            // Pixels become points as pixels / dpi * 72, with y flipped upward
                            // from job.Bottom. At 300 dpi with X=600, Bottom=900, job.Left=0 and
                            // job.Bottom=792, this gives left 144 and top 792 - 216 = 576. So bbox
                            // is the lower-left corner and bbox2 the upper-right.
                            PdfRect bbox = new PdfRect {
                                left = job.Left + item.Bounds.X / bitmap.HorizontalResolution * 72f,
                                top = job.Bottom - item.Bounds.Bottom / bitmap.VerticalResolution * 72f
                            };
                            PdfRect bbox2 = new PdfRect {
                                left = job.Left + item.Bounds.Right / bitmap.HorizontalResolution * 72f,
                                top = job.Bottom - item.Bounds.Y / bitmap.VerticalResolution * 72f
                            };
                            // The box height in points doubles as the font size.
                            double wordHeight = bbox2.top - bbox.top;
                            TextFormat format = new TextFormat {
                                pSize = wordHeight
                            };
                            PdfFont font = new PdfFont("?");
                            List<double> rights = new List<double>();
                            // Every character gets an equal share of the word width. For example,
                            // a 60-point word of 5 characters gives 12 points each.
                            double wordStringWidth = (bbox2.left - bbox.left) / text.Length;
                            // ASCII encoding yields one byte per char, with non-ASCII characters
                            // becoming '?', so byteCodes lines up with text by index.
                            List<byte> byteCodes = new List<byte>(UTF8Encoding.ASCII.GetBytes(text));
                            int i = 0;
                            while (i < text.Length) {
                                rights.Add(wordStringWidth);
                                i++;
                            }
                            TextColor col = new TextColor {
                                color = Color.Black,
                                borderColor = Color.Black
                            };
                            Grid textSpanLine = new Grid(bbox, bbox2, text, format, col, font, rights, rights, byteCodes);
                            textSpanLine.format = FormFieldType.Line;
                            textSpanLine.ocrConfidence = item.Confidence;
                            if (job.ExtractColors) {
                                // The box is rescaled from the OCR bitmap, which Scale or Fit
                                // filters may have resized, to the pre-filter grid. The turn is
                                // passed so the lookup reads unrotated pixels.
                                item.Color = RecognizeWordColor(pixelsLocks, MapToPixelGrid(item.Bounds, pixelsLocks, bitmap, rotated), rotated);
                                textSpanLine.fore.color = item.Color;
                            }
                            textSpanLine.SetYBoundsToFont(wordHeight);
                            ret.Add(textSpanLine);
                        }
                    }
                }
                return ret;
            } finally {
                if (imageOCR != null) {
                    ((IDisposable)imageOCR).Dispose();
                }
            }
        } catch (Exception ex) {
            // The original exception is kept as the inner exception.
            throw new OcrSetupException("OCR failed. " + ex.Message, ex);
        } finally {
            bitmap?.Dispose();
        }
    }
    /// <summary>
    /// Rescales a box from the current bitmap size to the pixel grid using integer division, which
    /// truncates. The grid was taken before any turn, so for 90 or 270 its row count is the turned
    /// image's width. Example: a 1000-wide, 2000-tall grid and a turned bitmap of 1000x500 give
    /// gridWidth 2000, so Left 100 maps to 100*2000/1000 = 200.
    /// </summary>
    private static Rectangle MapToPixelGrid(Rectangle bounds, uint[][] pixels, Bitmap bitmap, int rotation) {
        bool turned = rotation == 90 || rotation == 270;
        int gridWidth = turned ? pixels.Length : pixels[0].Length;
        int gridHeight = turned ? pixels[0].Length : pixels.Length;
        return Rectangle.FromLTRB(bounds.Left * gridWidth / bitmap.Width, bounds.Top * gridHeight / bitmap.Height, bounds.Right * gridWidth / bitmap.Width, bounds.Bottom * gridHeight / bitmap.Height);
    }
    /// <summary>
    /// Copies the image into rows of packed uints. Each pixel's three bytes, in memory order (blue,
    /// green, red for GDI+ 24bpp), are followed by 255. On a little-endian machine this reads as
    /// 0xFFRRGGBB, the layout Color.FromArgb expects. Stride is used because rows can be padded.
    /// </summary>
    private static unsafe uint[][] GrabPixels(Bitmap bitmap) {
        int width = bitmap.Width, height = bitmap.Height;
        BitmapData bitmapData = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
        int stride = bitmapData.Stride;
        IntPtr scan0 = bitmapData.Scan0;
        byte* ptr = (byte*)scan0.ToPointer();
        uint[][] results = new uint[height][];
        for(int y = 0; y < height; y++) {
            results[y] = new uint[width];
            for(int x = 0; x < width; x++) {
                int curPixel = y * stride + x * 3;
                Byte[] color = new Byte[] { ptr[curPixel], ptr[curPixel + 1], ptr[curPixel + 2], 255 };
                results[y][x] = BitConverter.ToUInt32(color, 0);
            }
        }
        bitmap.UnlockBits(bitmapData);
        return results;
    }
    /// <summary>
    /// Builds a histogram of colours inside the box and returns the most frequent one. Coordinates
    /// in the turned image are mapped back to the unturned grid; for 90, point (x, y) reads row
    /// H-1-x and column y.
    /// </summary>
    private static Color RecognizeWordColor(uint[][] pixels, Rectangle bounds, int rotation) {
        Dictionary<uint, int> dictionary = new Dictionary<uint, int>();
        int pointY = bounds.Y;
        while(pointY < bounds.Bottom) {
            int pointX = bounds.X;
            while (pointX < bounds.Right) {
                uint color;
                if (rotation == 90) {
                    int pointXrotated = pointY;
                    int pointYrotated = pixels.Length - pointX - 1;
                    color = pixels[pointYrotated][pointXrotated];
                } else if (rotation == 180) {
                    int pointXrotated = pixels[0].Length - pointX - 1;
                    int pointYrotated = pixels.Length - pointY - 1;
                    color = pixels[pointYrotated][pointXrotated];
                } else if (rotation == 270) {
                    int pointXrotated = pixels[0].Length - pointY - 1;
                    int pointYrotated = pointX;
                    color = pixels[pointYrotated][pointXrotated];
                } else {
                    color = pixels[pointY][pointX];
                }
                int existing;
                if (dictionary.TryGetValue(color, out existing)) {
                    dictionary[color] = existing + 1;
                } else {
                    dictionary[color] = 1;
                }
                pointX++;
            }
            pointY++;
        }
        uint[] temp = new uint[dictionary.Count];
        dictionary.Keys.CopyTo(temp, 0);
        // Sorting ascending by count puts the most frequent colour last; the order among tied
        // counts is not fixed.
        Array.Sort(temp, delegate(uint a, uint b) {
            return dictionary[a] - dictionary[b];
        });
        // An empty box yields opaque black.
        uint retColor = 0xff000000;
        if (temp.Length > 0) {
            retColor = temp[temp.Length - 1];
            // Opaque white is passed over for the runner-up when one exists. For example, white
            // 40, dark 15 and grey 5 gives dark.
            if (retColor == 0xffffffff) {
                if (temp.Length > 1) {
                    retColor = temp[temp.Length - 2];
                }
            }
        }
        return Color.FromArgb((int)retColor);
    }
    /// <summary>
    /// Splits a '+'-joined list such as "eng+deu" and opens each existing file. Languages without a
    /// file are skipped. Returns 4 when a file's first byte is 24 and 3 otherwise, or 0 when no
    /// file was found. Files of different versions throw.
    /// </summary>
    private static int DetectLanguagesVersion(string languages, string tesseractOCRDataFolder) {
        int dataPathVersion = 0;
        string[] langArray = languages.Split(new char[] {
            '+'
        }, StringSplitOptions.RemoveEmptyEntries);
        foreach(string lang in langArray) {
            string file = Path.Combine(tesseractOCRDataFolder, lang + ".traineddata");
            if (!File.Exists(file)) {
                continue;
            }
            FileStream fs = File.OpenRead(file);
            try {
                int pathVersion = fs.ReadByte() == 24 ? 4 : 3;
                if (dataPathVersion != 0) {
                    if (dataPathVersion != pathVersion) {
                        throw new OcrSetupException("Please use OCR language files of the same version.");
                    }
                }
                dataPathVersion = pathVersion;
            } finally {
                if (fs != null) {
                    fs.Dispose();
                }
            }
        }
        return dataPathVersion;
    }
    /// <summary>
    /// Produces the bitmap to recognize. Image documents use their own bitmap and its dpi; PDF
    /// pages are drawn at job.Resolution. In both branches Deskew, the pixel grab and region
    /// analysis come before the remaining filters, so the grid and bands describe the deskewed but
    /// otherwise unfiltered image.
    /// </summary>
    internal static Bitmap RenderPage(OcrRequest job, out double height, bool needPixels, out uint[][] pixels) {
        Bitmap bm = null;
        pixels = null;
        if (job.Document.Kind == DocumentKind.Image) {
            bm = job.Document.RenderPageBitmap(job.PageIndex);
            height = bm.Height / bm.VerticalResolution * 72f;
            if (job.Left != 0.0 || job.Top != 0.0 || job.Right != 0.0 || job.Bottom != 0.0) {
                // The clip rectangle in points becomes pixels with y flipped from the page height.
                // For a 2200-pixel-tall bitmap at 200 dpi (792 pt), Left 72, Top 648, Right 144
                // and Bottom 720 give x=200, y=200, width 200 and height 200.
                RectangleF rect = new RectangleF((float)(job.Left / 72.0 * bm.HorizontalResolution), (float)((height - job.Bottom) / 72.0 * bm.VerticalResolution), (float)((job.Right - job.Left) / 72.0 * bm.HorizontalResolution), (float)((job.Bottom - job.Top) / 72.0 * bm.VerticalResolution));
                rect.Intersect(new RectangleF(0f, 0f, bm.Width, bm.Height));
                // A clip wholly off the image falls back to a 1x1 crop so a bitmap is still
                // produced.
                if (rect.IsEmpty) {
                    rect = new RectangleF(0f, 0f, 1f, 1f);
                }
                Bitmap clone = bm.Clone(rect, bm.PixelFormat);
                bm.Dispose();
                bm = clone;
            }
            // Conversion to 24bpp comes first because GrabPixels reads three bytes per pixel.
            FixIndexedPixelFormat(ref bm);
            // Deskew runs here, ahead of every other filter, whatever its position in the list.
            foreach (FilterEntry item in job.Filters) {
                if (item.Type == ImageProcessingFilterType.Deskew) {
                    ImageScaler.Deskew(ref bm, ((DeskewOptions)item.Parameters).Angle);
                }
            }
            if (needPixels) {
                pixels = GrabPixels(bm);
            }
            // Region bands are appended to the caller's lists, not replacing their contents. Line
            // bands are at least 1 point wide and word bands at least 1 point tall, with y
            // measured downward from the top.
            if (job.WordBounds != null || job.LineBounds != null) {
                List<ImageLineRemover.TextRegion> words = new List<ImageLineRemover.TextRegion>();
                List<ImageLineRemover.TextRegion> lines = new List<ImageLineRemover.TextRegion>();
                ImageLineRemover.RegionAnalysis(ref bm, ref words, ref lines);
                words = ImageLineRemover.SortRegions(words);
                lines = ImageLineRemover.SortRegions(lines);
                for(int i = 0; job.LineBounds != null && i < lines.Count; i++) {
                    ImageLineRemover.TextRegion region = lines[i];
                    double pdfRectLeft = job.Left + region.point.X / bm.HorizontalResolution * 72f;
                    double pdfRectTop = height - job.Bottom + region.point.Y / bm.VerticalResolution * 72f;
                    double pdfRectWidth = Math.Max(1.0, region.width / bm.HorizontalResolution * 72f);
                    double pdfRectHeight = region.height / bm.VerticalResolution * 72f;
                    job.LineBounds.Add(new Band(pdfRectLeft, pdfRectTop, pdfRectLeft + pdfRectWidth, pdfRectTop + pdfRectHeight));
                }
                for(int iRegion = 0; job.WordBounds != null && iRegion < words.Count; iRegion++) {
                    ImageLineRemover.TextRegion region = words[iRegion];
                    double pdfRectLeft = job.Left + region.point.X / bm.HorizontalResolution * 72f;
                    double pdfRectTop = height - job.Bottom + region.point.Y / bm.VerticalResolution * 72f;
                    double pdfRectWidth = region.width / bm.HorizontalResolution * 72f;
                    double pdfRectHeight = Math.Max(1.0, region.height / bm.VerticalResolution * 72f);
                    job.WordBounds.Add(new Band(pdfRectLeft, pdfRectTop, pdfRectLeft + pdfRectWidth, pdfRectTop + pdfRectHeight));
                }
            }
            // The remaining filters run in list order, and Deskew has no case here. Fit scales the
            // longer side down to MaxSize; for example, 3000x2000 with MaxSize 1500 uses scale
            // 0.5.
            foreach (FilterEntry item in job.Filters) {
                switch (item.Type) {
                case ImageProcessingFilterType.Dilate :
                    ImageDespeckler.Dilation(ref bm);
                    break;
                case ImageProcessingFilterType.RemoveVerticalLines :
                    ImageLineRemover.BitmapRemoveLines(ref bm, true);
                    break;
                case ImageProcessingFilterType.RemoveHorizontalLines :
                    ImageLineRemover.BitmapRemoveLines(ref bm, false);
                    break;
                case ImageProcessingFilterType.Median :
                    int margin = ((MedianOptions)item.Parameters).Margin;
                    ImageDilator.MedianFilter(ref bm, margin, margin);
                    break;
                case ImageProcessingFilterType.Gamma :
                    ImageGammaFilter.GammaShifting(ref bm, ((GammaOptions)item.Parameters).Gamma);
                    break;
                case ImageProcessingFilterType.Contrast :
                    ImageRotator.ChangeContrast(ref bm, ((ContrastOptions)item.Parameters).Contrast);
                    break;
                case ImageProcessingFilterType.Grayscale :
                    ImageDeskewer.Grayscale(ref bm);
                    break;
                case ImageProcessingFilterType.Invert :
                    ImageInverter.Invert(ref bm);
                    break;
                case ImageProcessingFilterType.Scale :
                    double scaleFactor = ((ScaleOptions)item.Parameters).Factor;
                    if (Math.Abs(scaleFactor - 1.0) > double.Epsilon) {
                        ImageResizer.Scale(ref bm, scaleFactor, ((ScaleOptions)item.Parameters).Interpolate);
                    }
                    break;
                case ImageProcessingFilterType.Fit :
                    FitOptions item4 = (FitOptions)item.Parameters;
                    if (bm.Width > item4.MaxSize || bm.Height > item4.MaxSize) {
                        double scale;
                        if (bm.Width > bm.Height) {
                            scale = (float)item4.MaxSize / (float)bm.Width;
                        } else {
                            scale = (float)item4.MaxSize / (float)bm.Height;
                        }
                        if (Math.Abs(scale - 1.0) > double.Epsilon) {
                            ImageResizer.Scale(ref bm, scale, item4.Interpolate);
                        }
                    }
                    break;
                }
            }
            return bm;
        }
        using (PageImage page = PageImage.Create(job.PdfSource, job.Document, Geometry.ImageType.png)) {
            height = page.Height;
            page.NeedsRefresh = true;
            // A clip is applied when any edge is non-zero. job.Top is written to page.Bottom and
            // job.Bottom to page.Top.
            if (job.Left != 0.0 || job.Top != 0.0 || job.Right != 0.0 || job.Bottom != 0.0) {
                page.Left = job.Left;
                page.Bottom = job.Top;
                page.Right = job.Right;
                page.Top = job.Bottom;
            }
            // Page points are rounded, converted at job.Resolution, then given 0.5 and rounded
            // again. For example, 595.3 pt at 300 dpi becomes 595, then 2479.17 + 0.5, which
            // rounds to 2480.
            int pixelWidth = (int)Math.Round(Math.Round(page.Width, 0, MidpointRounding.AwayFromZero) / 72.0 * job.Resolution + 0.5, 0);
            int pixelHeight = (int)Math.Round(Math.Round(page.Height, 0, MidpointRounding.AwayFromZero) / 72.0 * job.Resolution + 0.5, 0);
            bm = new Bitmap(pixelWidth, pixelHeight, PixelFormat.Format24bppRgb);
            Graphics graphics = Graphics.FromImage(bm);
            graphics.Clear(Color.White);
            // Zoom receives the target pixel width of the bitmap.
            page.Zoom = pixelWidth;
            page.Primary = LineStyle.None;
            page.Secondary = LineStyle.None;
            page.Tertiary = LineStyle.None;
            // Segmentation picks which layers are drawn. TextAndVectors matches TextAndLines, and
            // TextOnly matches TextBlocks. Any value not listed leaves the page's own settings.
            if (job.Segmentation == PageRotation.TextAndVectors) {
                page.DrawImages = false;
                page.DrawText = true;
                page.DrawVectors = true;
            } else if (job.Segmentation == PageRotation.All) {
                page.DrawImages = true;
                page.DrawText = true;
                page.DrawVectors = true;
            } else if (job.Segmentation == PageRotation.ImagesOnly) {
                page.DrawImages = true;
                page.DrawText = false;
                page.DrawVectors = false;
            } else if (job.Segmentation == PageRotation.ImagesAndText) {
                page.DrawImages = true;
                page.DrawText = true;
                page.DrawVectors = false;
            } else if (job.Segmentation == PageRotation.TextOnly) {
                page.DrawImages = false;
                page.DrawText = true;
                page.DrawVectors = false;
            } else if (job.Segmentation == PageRotation.TextBlocks) {
                page.DrawImages = false;
                page.DrawText = true;
                page.DrawVectors = false;
            } else if (job.Segmentation == PageRotation.VectorsOnly) {
                page.DrawImages = false;
                page.DrawText = false;
                page.DrawVectors = true;
            } else if (job.Segmentation == PageRotation.TextAndLines) {
                page.DrawImages = false;
                page.DrawText = true;
                page.DrawVectors = true;
            } else if (job.Segmentation == PageRotation.ImagesAndVectors) {
                page.DrawImages = true;
                page.DrawText = false;
                page.DrawVectors = true;
            } else if (job.Segmentation == PageRotation.LinesOnly) {
                page.DrawImages = false;
                page.DrawText = false;
                page.DrawVectors = true;
            }
            page.Kind = PageRotation.None;
            page.Mode = RenderMode.Normal;
            page.Render(ref graphics, ref bm);
            FixIndexedPixelFormat(ref bm);
            foreach (FilterEntry item in job.Filters) {
                if (item.Type == ImageProcessingFilterType.Deskew) {
                    ImageScaler.Deskew(ref bm, ((DeskewOptions)item.Parameters).Angle);
                }
            }
            if (needPixels) {
                pixels = GrabPixels(bm);
            }
            if (job.WordBounds != null || job.LineBounds != null) {
                List<ImageLineRemover.TextRegion> words = new List<ImageLineRemover.TextRegion>();
                List<ImageLineRemover.TextRegion> lines = new List<ImageLineRemover.TextRegion>();
                ImageLineRemover.RegionAnalysis(ref bm, ref words, ref lines);
                words = ImageLineRemover.SortRegions(words);
                lines = ImageLineRemover.SortRegions(lines);
                // Bands here convert with job.Resolution, since this bitmap's stored dpi is not
                // set until after the filters.
                for(int i = 0; job.LineBounds != null && i < lines.Count; i++) {
                    ImageLineRemover.TextRegion region = lines[i];
                    double pdfRectLeft = job.Left + region.point.X / job.Resolution * 72f;
                    double pdfRectTop = height - job.Bottom + region.point.Y / job.Resolution * 72f;
                    double pdfRectWidth = Math.Max(1.0, region.width / job.Resolution * 72f);
                    double pdfRectHeight = region.height / job.Resolution * 72f;
                    job.LineBounds.Add(new Band(pdfRectLeft, pdfRectTop, pdfRectLeft + pdfRectWidth, pdfRectTop + pdfRectHeight));
                }
                for(int iRegion = 0; job.WordBounds != null && iRegion < words.Count; iRegion++) {
                    ImageLineRemover.TextRegion region = words[iRegion];
                    double pdfRectLeft = job.Left + region.point.X / job.Resolution * 72f;
                    double pdfRectTop = height - job.Bottom + region.point.Y / job.Resolution * 72f;
                    double pdfRectWidth = region.width / job.Resolution * 72f;
                    double pdfRectHeight = Math.Max(1.0, region.height / job.Resolution * 72f);
                    job.WordBounds.Add(new Band(pdfRectLeft, pdfRectTop, pdfRectLeft + pdfRectWidth, pdfRectTop + pdfRectHeight));
                }
            }
            // Sizes are kept so the final dpi can follow any resize. For example, at 300 dpi a
            // Scale of 0.5 halves the width, and the stamped dpi becomes 150.
            int unfilteredWidth = bm.Width, unfilteredHeight = bm.Height;
            foreach (FilterEntry item in job.Filters) {
                switch (item.Type) {
                case ImageProcessingFilterType.Dilate :
                    ImageDespeckler.Dilation(ref bm);
                    break;
                case ImageProcessingFilterType.RemoveVerticalLines :
                    ImageLineRemover.BitmapRemoveLines(ref bm, true);
                    break;
                case ImageProcessingFilterType.RemoveHorizontalLines :
                    ImageLineRemover.BitmapRemoveLines(ref bm, false);
                    break;
                case ImageProcessingFilterType.Median :
                    int margin = ((MedianOptions)item.Parameters).Margin;
                    ImageDilator.MedianFilter(ref bm, margin, margin);
                    break;
                case ImageProcessingFilterType.Gamma :
                    ImageGammaFilter.GammaShifting(ref bm, ((GammaOptions)item.Parameters).Gamma);
                    break;
                case ImageProcessingFilterType.Contrast :
                    ImageRotator.ChangeContrast(ref bm, ((ContrastOptions)item.Parameters).Contrast);
                    break;
                case ImageProcessingFilterType.Grayscale :
                    ImageDeskewer.Grayscale(ref bm);
                    break;
                case ImageProcessingFilterType.Invert :
                    ImageInverter.Invert(ref bm);
                    break;
                case ImageProcessingFilterType.Scale :
                    double scaleFactor = ((ScaleOptions)item.Parameters).Factor;
                    if (Math.Abs(scaleFactor - 1.0) > double.Epsilon) {
                        ImageResizer.Scale(ref bm, scaleFactor, ((ScaleOptions)item.Parameters).Interpolate);
                    }
                    break;
                case ImageProcessingFilterType.Fit :
                    FitOptions item4 = (FitOptions)item.Parameters;
                    if (bm.Width > item4.MaxSize || bm.Height > item4.MaxSize) {
                        double scale;
                        if (bm.Width > bm.Height) {
                            scale = (float)item4.MaxSize / (float)bm.Width;
                        } else {
                            scale = (float)item4.MaxSize / (float)bm.Height;
                        }
                        if (Math.Abs(scale - 1.0) > double.Epsilon) {
                            ImageResizer.Scale(ref bm, scale, item4.Interpolate);
                        }
                    }
                    break;
                }
            }
            // Resolution is stamped after filters, adjusted for any change in pixel count, so
            // Recognize's pixel-to-point conversion matches job.Resolution on the page.
            bm.SetResolution(job.Resolution * bm.Width / unfilteredWidth, job.Resolution * bm.Height / unfilteredHeight);
            graphics.Dispose();
        }
        return bm;
    }
    /// <summary>
    /// Each rule sees the output of the previous one. Literal rules use string.Replace, which is
    /// case-sensitive. Every element must be a TextReplacement, or the cast in the foreach throws.
    /// </summary>
    internal static string ApplyReplacements(string s, ArrayList corrections) {
        foreach (TextReplacement item in corrections) {
            s = item.IsRegex ? Regex.Replace(s, item.Pattern, item.Replacement, item.Options) : s.Replace(item.Pattern, item.Replacement);
        }
        return s;
    }
    /// <summary>
    /// Redraws any non-24bpp bitmap into a new 24bpp one with the same dpi, so later pixel-to-point
    /// conversions still hold. The reference is then swapped to the new bitmap.
    /// </summary>
    private static void FixIndexedPixelFormat(ref Bitmap source) {
        if (source.PixelFormat != PixelFormat.Format24bppRgb) {
            Bitmap bitmap = new Bitmap(source.Width, source.Height, PixelFormat.Format24bppRgb);
            Graphics graphics = Graphics.FromImage(bitmap);
            bitmap.SetResolution(source.HorizontalResolution, source.VerticalResolution);
            try {
                graphics.DrawImage(source, 0, 0, source.Width, source.Height);
            } finally {
                if (graphics != null) {
                    graphics.Dispose();
                }
            }
            Geometry.RemoveAlpha(ref source);
            source = bitmap;
        }
    }
}
