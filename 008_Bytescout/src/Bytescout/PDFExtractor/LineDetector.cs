/*
 * Detects straight horizontal and vertical lines on one page of the loaded document by getting a
 * raster image of that page and running an image line detector on it. FindLines checks the session
 * state, the loaded document and the page index. It then either takes the page image directly or
 * renders the page onto a white 300 dpi bitmap. Detected lines pass through RemoveContinuedLines,
 * are converted from pixels to points with a single scale factor and are collected into a
 * FoundLinesCollection. The Lines property separately builds and caches per-page layouts from the
 * same source document.
 */
using Bytescout.PDFExtractor.OCRExtension;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace Bytescout.PDFExtractor
{
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class LineDetector : BaseExtractor, ILineDetector
    {
        /// <summary>
        /// Stays null until Lines is first read with a document loaded; after that, every read
        /// returns this same list.
        /// </summary>
        DisposableList<GraphLayout> _cachedPageData = null;
        /// <summary>
        /// Page layouts: cached or created from source document
        /// </summary>
        override internal DisposableList<GraphLayout> Lines
        {
            get
            {
                if (_cachedPageData != null)
                {
                    return _cachedPageData;
                }

                if (_sourceDocument != null)
                {
                    // The list owns and disposes its layouts only when PageDataCaching is None. If
                    // no document is loaded and nothing is cached, the getter returns null.
                    _cachedPageData = new DisposableList<GraphLayout>(ContentReader.ReadPages(_sourceDocument))
                    {
                        OwnsItems = (this.PageDataCaching == Bytescout.PDFExtractor.PageDataCaching.None)
                    };
                }

                return _cachedPageData;
            }
        }

        public LineDetector() : base() { }

        public LineDetector(string registrationName, string registrationKey) : base(registrationName, registrationKey) { }

        public FoundLinesCollection FindLines(int pageIndex, LineOrientationsToFind lineOrientations)
        {
            // A call made while a session is active and not reentrant is refused before any work
            // is done.
            if (OcrSessionState.IsActive && !OcrSessionState.IsReentrant) throw new PDFExtractorException(Messages.GetString("", 62516));

            if (_sourceDocument == null) throw new PDFExtractorException(Messages.GetString("", 59775));
            if (!ByteArrayConverter.IsValidIndex(_sourceDocument.pages, pageIndex)) throw new IndexOutOfRangeException(Messages.GetString("", 62600));

            ThrowOnEvaluationExpired();

            Bitmap bmp = null;
            float scale = 0;

            // Page-kind sources already supply an image, so their pixel coordinates are reported
            // unscaled, with a scale of 1.
            if (_sourceDocument.sourceType == DocumentKind.Page)
            {
                scale = 1.0f;
                bmp = _sourceDocument.pageAsImage(pageIndex);
            }
            else
            {
                float res = 300;
                // Converts 300 dpi pixels to points at 72 per inch: 72/300 = 0.24, so a line found
                // at pixel x 1000 is reported at x 240.
                scale = 72.0f / res;

                using (var pElem = PageImage.create(pageIndex, _sourceDocument, Geometry.ImageType.png))
                {
                    pElem.saveMarkup = false;
                    pElem.NeedsRefresh = false;

                    // For a page 612 points wide, 612/72*300 = 2550, and adding 0.5 gives 2550.5,
                    // which Math.Round rounds to even, giving 2550 pixels.
                    int width = (int)Math.Round((pElem.pageWidth / 72.0) * res + 0.5);
                    int height = (int)Math.Round(pElem.pageHeight / 72.0 * res + 0.5);
                    bmp = new Bitmap(width, height, PixelFormat.Format24bppRgb);
                    var g = Graphics.FromImage(bmp);
                    // Clearing to white gives areas the page does not paint a uniform background
                    // for detection.
                    g.Clear(Color.White);
                    pElem.Zoom = width;
                    pElem.Secondary = LineStyle.None;
                    pElem.Tertiary = LineStyle.None;
                    pElem.Kind = PageRotation.None;
                    pElem.drawPage(ref g, ref bmp);
                    bmp.SetResolution((float)res, (float)res);
                    g.Dispose();
                }
            }


            // Each list is created only for a requested orientation; a list left null is skipped
            // by the null checks below.
            List<ImageLineRemover.LineInfo> horLines = (lineOrientations == LineOrientationsToFind.OnlyHorizontal || lineOrientations == LineOrientationsToFind.HorizontalAndVertical) ? new List<ImageLineRemover.LineInfo>() : null;
            List<ImageLineRemover.LineInfo> verLines = (lineOrientations == LineOrientationsToFind.OnlyVertical || lineOrientations == LineOrientationsToFind.HorizontalAndVertical) ? new List<ImageLineRemover.LineInfo>() : null;

            ImageLineRemover.DetectLines(ref bmp, ref horLines, ref verLines);
            FoundLinesCollection result = new FoundLinesCollection();
            List<FoundLine> lines = result.GetLineList();
            if (horLines != null)
            {
                horLines = ImageLineRemover.RemoveContinuedLines(horLines);
                foreach (var line in horLines)
                {
                    // End points and width are scaled by the same factor, so the reported width is
                    // in the same units as the coordinates.
                    PointF p1 = new PointF(line.p1.X * scale, line.p1.Y * scale);
                    PointF p2 = new PointF(line.p2.X * scale, line.p2.Y * scale);
                    float w = line.width * scale;
                    lines.Add(new FoundLine() { LineOrientation = LineOrientation.Horizontal, From = p1, To = p2, Width = w });
                }
            }
            if (verLines != null)
            {
                verLines = ImageLineRemover.RemoveContinuedLines(verLines);
                foreach (var line in verLines)
                {
                    PointF p1 = new PointF(line.p1.X * scale, line.p1.Y * scale);
                    PointF p2 = new PointF(line.p2.X * scale, line.p2.Y * scale);
                    float w = line.width * scale;
                    lines.Add(new FoundLine() { LineOrientation = LineOrientation.Vertical, From = p1, To = p2, Width = w });
                }
            }
            bmp.Dispose();

            // Usage is recorded only after detection has finished without throwing.
            OcrSessionState.AddUsage(1L);
            OcrSessionState.SetPending(0L);

            return result;
        }
    }
}
