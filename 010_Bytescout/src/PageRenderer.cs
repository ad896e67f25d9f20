/*
 * Converts one PDF page into positioned HTML and raster images. BuildPageHtml wraps two parts in a
 * page div: form controls and annotations from GetTextContent, and the text spans and images from
 * BuildContentHtml. Images are written to a ".images" folder beside the source, or inlined as
 * base64 data URIs. BuildContentHtml first draws the z-ordered page items into a scratch bitmap
 * with DrawText and DrawVector, which yields clip bounds and text clipping paths. It then exports
 * images, merges vector segments into shared canvases through RenderToImage, and emits styled
 * spans. pageItems and visibleItems cache item lists; WordStarts and WordEnds stop an image from
 * being exported twice.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using SharpFont;
using SharpFont.TrueType;
using FontType = PDFCore.Font.FontType;

/// <summary>
/// Public code gets instances only through CreateForPage and CreateForAllPages, which also set
/// Identity (the page's position, used in every exported file name) and ImageFormat. The protected
/// constructors leave both to derived classes.
/// </summary>
internal class PageRenderer : TextLayout
{
    private const int LevelPage = 10;
    private const int LevelPageContent = 5;
    private const int LevelImageStream = 3;
    private const int LevelVectorStream = 2;
    private const int LevelContentStream = 1;
    private const int LevelFont = 0;
    /// <summary>
    /// When true, GetPageItems requests items with its third argument false, BuildContentHtml keeps
    /// runs without trimming them, and AppendRunHtml writes one absolutely positioned span per
    /// non-space character instead of one span per run.
    /// </summary>
    public bool PreserveTextRuns = false;
    /// <summary>
    /// When true, text fields are written as spans showing their value instead of inputs, and empty
    /// /Tx widgets that carry their own /FT produce no control at all.
    /// </summary>
    public bool ReadOnlyFields = false;
    /// <summary>
    /// Selects where exported images go: true saves them to a MemoryStream and returns a
    /// "data:image/&lt;format&gt;;base64,..." URI, false writes files under the ".images" folder
    /// and returns their paths.
    /// </summary>
    public bool EmbedImagesAsData = false;
    /// <summary>
    /// When true, ExportImage redraws each image into the axis-aligned box of its rotated page
    /// corners in pixels, optionally cropped to a clip rectangle, before saving it.
    /// </summary>
    public bool ScaleImagesToFit = true;
    /// <summary>
    /// Cache of image segments built by CollectVisibleItems. Null means not yet built, and
    /// ClearVisibleItems resets it so the next access rebuilds it.
    /// </summary>
    private List<TextRun2> visibleItems = null;
    /// <summary>
    /// Lazily filled by GetPageItems. BuildContentHtml empties it without setting it to null, so
    /// later GetPageItems calls return the emptied list instead of fetching again.
    /// </summary>
    private List<TextRun2> pageItems = null;
    private bool initialized = false;
    /// <summary>
    /// Maps a hash of a pinned image's raw data to a decoded Bitmap. DrawImageElement stores and
    /// hands out copies, so the cached originals stay valid until Dispose frees them.
    /// </summary>
    private Hashtable imageCache = new Hashtable();
    /// <summary>
    /// Starts at -1. The first pinned image exported seeds it from Source.aoyp, and later pinned
    /// image names start from pinnedIndex + 1.
    /// </summary>
    private int pinnedIndex = -1;
    /// <summary>
    /// When true, DrawText maps the standard fonts to installed system families by name instead of
    /// loading built-in font data through GlyphLoader faces.
    /// </summary>
    public bool UseSystemFonts = true;
    /// <summary>
    /// jey caches one FreeType Face per font key (aoyw or embedded font file number), so each face
    /// is created once per renderer. jfa.Families is the pool searched for system families by name.
    /// </summary>
    private FontRegistry fontRegistry = new FontRegistry();
    /// <summary>
    /// Accumulates glyph outlines from text drawn in hum modes 4 to 7. ApplyClip applies it to
    /// every later item, and it is dropped when an item's style has huk set.
    /// </summary>
    private GraphicsPath clipPath = null;
    /// <summary>
    /// Created on first use at the size of the scratch page bitmap and cleared to white. Glyphs of
    /// clipping-mode text are drawn into it as well as into clipPath.
    /// </summary>
    private Bitmap clipBitmap = null;

    /// <summary>
    /// Filled by DrawText when Source.aoxo is set. It collects each distinct font, keyed by aoyw,
    /// that is drawn with hum other than 3.
    /// </summary>
    internal Dictionary<int, PdfFont> RegisteredFonts = new Dictionary<int, PdfFont>();

    /// <summary>
    /// Sets the text-extraction switches this renderer relies on. GetTextContent emits fields and
    /// annotations only while UseSpaces is true.
    /// </summary>
    public void InitializeState()
    {
        UseTabs = true;
        UseSpaces = true;
        KeepNewlines = true;
        EmitMarkup = true;
        SuppressEmptyLines = false;
    }

    /// <summary>
    /// When initialized is true, drops both item caches and disposes every bitmap held in
    /// imageCache before the base class disposes its own state.
    /// </summary>
    public override void Dispose()
    {
        if (initialized)
        {
            if (visibleItems != null)
            {
                visibleItems.Clear();
                visibleItems = null;
            }
            if (pageItems != null)
            {
                pageItems.Clear();
                pageItems = null;
            }
            foreach (DictionaryEntry de in imageCache)
            {
                Bitmap bmp = (Bitmap)de.Value;
                PdfValueParser.DisposeBitmap(ref bmp);
            }

            imageCache.Clear();
        }
        base.Dispose();
    }

    /// <summary>
    /// Returns a new 32bpp ARGB copy of the item's image, which the caller owns, or null when
    /// decoding fails or yields nothing. The decoded source bitmap is always freed in the finally
    /// block.
    /// </summary>
    public Bitmap RenderImage(TextRun2 a)
    {
        PdfDictionary3 au = a.GetImage(Source);
        Bitmap bmp = null;
        Bitmap bmp2 = null;
        try
        {
            try
            {
                // Any exception from ImageDecoder.jos is swallowed here, so a broken image becomes
                // a null return instead of an error.
                bmp = ImageDecoder.jos(au, Source);
            }
            catch 
            {
            }
            if (bmp == null) return null;

            // jot may replace bmp through the ref parameter, which is why the copy below reads
            // bmp's size only after this call.
            ImageDecoder.jot(au.Dictionary, Source, ref bmp, a);            

            bmp2 = new Bitmap(bmp.Width, bmp.Height, PixelFormat.Format32bppArgb);
            using (Graphics gr = Graphics.FromImage(bmp2))
            {
                ApplyRenderingHints(gr, ClipRegion, CropRegion, TrimRegion);
                // PNG and WebP keep an alpha channel, so the canvas starts transparent. Every
                // other format starts from white because it has no transparency.
                if (ImageFormat == PdfValueParser.ImageType.png || ImageFormat == PdfValueParser.ImageType.webp)
                    gr.Clear(Color.Transparent);
                else
                    gr.Clear(Color.White);

                // A failing DrawImage is ignored, leaving the caller a blank canvas of the right
                // size instead of an exception.
                try
                {
                    gr.DrawImage(bmp, 0, 0, bmp.Width, bmp.Height);
                }
                catch (Exception)
                {
                }
            }
        }
        finally
        {
            PdfValueParser.DisposeBitmap(ref bmp);
        }

        return bmp2;
    }

    /// <summary>
    /// Saves one image item and returns its file path or data URI, or "" when nothing was saved. c
    /// is a clip rectangle in page pixels from BuildContentHtml's scratch pass; RectangleF.Empty
    /// means no cropping. b is a shared canvas that one-pixel images are drawn onto.
    /// </summary>
    private string ExportImage(TextRun2 a, ref Bitmap b, RectangleF c)
    {
        Bitmap bmp = RenderImage(a);
        if (bmp == null) return "";

        int pageno;
        Stream stream;
        string fname;

        try
        {
            // Image-only renderers never export single images; the finally block still disposes
            // the rendered bitmap.
            if (this is PageImageRenderer) return "";

            // An image only one pixel wide or high is drawn onto the shared canvas b instead of
            // being saved alone. a.Tag receives the tag object, and "" tells the caller no file
            // was made.
            if (bmp.Width == 1 || bmp.Height == 1)
            {
                object tag = bmp;
                RenderToImage(a, true, ref tag, a.Index, ref b);
                a.Tag = tag;
                return "";
            }

            if (ScaleImagesToFit)
            {
                Matrix3 ctm = a.Transform.newCopy();
                int w = PdfValueParser.PDFCoordinateRound(ctm.apej * ScaleY);
                int h = PdfValueParser.PDFCoordinateRound(ctm.apei * HorizontalScale);
                if (bmp.Width > bmp.Height)
                    w = (int)Math.Round(bmp.Height * h / (double)Math.Max(1, bmp.Width));
                else
                    h = (int)Math.Round(bmp.Width * w / (double)Math.Max(1, bmp.Height));
                // Page corners of the image converted to pixel space: x is scaled by
                // HorizontalScale, and y by ScaleY then offset by ScaleBaseValue.
                PointD[] lcres = GetTransformedCorners(a);
                for (int i = 0; i < 4; i++)
                {
                    lcres[i].X = PdfValueParser.PDFCoordinateRound(lcres[i].X * HorizontalScale);
                    lcres[i].Y = PdfValueParser.PDFCoordinateRound(lcres[i].Y * ScaleY + ScaleBaseValue);
                }
                Matrix mmm = new Matrix();
                PointF[] pts = new PointF[] { new PointF((float)lcres[0].X, (float)lcres[0].Y), new PointF((float)lcres[1].X, (float)lcres[1].Y), new PointF((float)lcres[2].X, (float)lcres[2].Y), new PointF((float)lcres[3].X, (float)lcres[3].Y) };
                // Rotates the corners by the negated apel angle, in degrees, about the midpoint of
                // corners 0 and 2 (the centre of the quad), then measures their axis-aligned
                // extent.
                mmm.RotateAt((float)ctm.apel * -1, new PointF((float)(lcres[0].X + lcres[2].X) / 2, (float)(lcres[0].Y + lcres[2].Y) / 2));
                mmm.TransformPoints(pts);
                double minx = Double.MaxValue;
                double miny = Double.MaxValue;
                double maxx = Double.MinValue;
                double maxy = Double.MinValue;
                for (int i = 0; i < pts.Length; i++)
                {
                    if (minx > pts[i].X) minx = pts[i].X;
                    if (miny > pts[i].Y) miny = pts[i].Y;
                    if (maxx < pts[i].X) maxx = pts[i].X;
                    if (maxy < pts[i].Y) maxy = pts[i].Y;
                }
                // Shifts the corners so the box's top-left is (0,0). For corners (10,20),
                // (110,20), (110,70), (10,70) at angle 0 this gives (0,0), (100,0), (100,50),
                // (0,50), with width 100 and height 50.
                lcres[0].X = pts[0].X - minx;
                lcres[0].Y = pts[0].Y - miny;
                lcres[1].X = pts[1].X - minx;
                lcres[1].Y = pts[1].Y - miny;
                lcres[2].X = pts[2].X - minx;
                lcres[2].Y = pts[2].Y - miny;
                lcres[3].X = pts[3].X - minx;
                lcres[3].Y = pts[3].Y - miny;
                double width = maxx - minx;
                double height = maxy - miny;
                int leftoff = 0;
                int topoff = 0;
                int bmpxoff = bmp.Width;
                int bmpyoff = bmp.Height;
                int rot = a.Transform.apek;
                // Cropping applies only when a clip rectangle was passed and apek is 0. Rotated
                // images are always exported whole.
                if (c != RectangleF.Empty && rot == 0)
                {
                    // calculate offset in image of where its rectangle starts
                    double annotleft = a.Transform.apeg;
                    double annotbottom = a.Transform.apeh;
                    double annotwidth = a.Transform.apei;
                    double annotheight = a.Transform.apej;
                    // Converts the clip's left edge back to page units and maps the overlap to
                    // source pixels. With apeg 100, apei 200, a 400-pixel-wide bitmap and a clip
                    // left of 150 units, leftoff = 50 * 400 / 200 = 100 pixels, and the
                    // transform's x moves to 150.
                    double dleft = c.Left / HorizontalScale;
                    if (dleft > annotleft)
                    {
                        leftoff = (int)((dleft - annotleft) * bmp.Width / annotwidth);
                        a.Transform[2, 0] = dleft;
                    }
                    double dbottom = c.Top / ScaleY;
                    // Converts the image's bottom into a top-based distance so it can be compared
                    // with the clip's top edge, which is measured downward in pixels.
                    double pageannotbottom = BoundHeight - annotheight - annotbottom;
                    if (dbottom > pageannotbottom)
                    {
                        topoff = (int)((dbottom - pageannotbottom) * bmp.Height / annotheight);
                        // The translation's y is recomputed so the cropped image's bottom edge
                        // sits at the clip's bottom in page units.
                        a.Transform[2, 1] = BoundHeight - c.Height / ScaleY - dbottom;
                    }

                    double dwidth = c.Width / HorizontalScale;
                    // A clip narrower than the image keeps only that share of the source columns.
                    // Half the width keeps half the pixels, and the transform's x scale is
                    // narrowed to match.
                    if (dwidth < annotwidth)
                    {
                        bmpxoff = (int)(dwidth * bmp.Width / annotwidth);
                        a.Transform[0, 0] = dwidth;
                    }
                    double dheight = c.Height / ScaleY;
                    if (dheight < annotheight)
                    {
                        bmpyoff = (int)(dheight * bmp.Height / annotheight);
                        a.Transform[1, 1] = dheight;
                    }
                    // The output box is scaled by the share of source pixels kept. Keeping 300 of
                    // 400 columns of a 100-pixel box gives wdiv 75, and all corners shrink in
                    // proportion.
                    double wdiv = (Math.Abs(bmpxoff) * width) / bmp.Width;
                    double hdiv = (Math.Abs(bmpyoff) * height) / bmp.Height;

                    for (int i = 0; i < 4; i++)
                    {
                        lcres[i].X *= (wdiv / width);
                        lcres[i].Y *= (hdiv / height);
                    }
                    width = wdiv;
                    height = hdiv;
                }
                // The destination bitmap is truncated to whole pixels. Its background again
                // depends on whether the format keeps transparency.
                Bitmap bmp2 = new Bitmap((int)width, (int)height, PixelFormat.Format32bppArgb);
                using (Graphics g = Graphics.FromImage(bmp2))
                {
                    ApplyRenderingHints(g, ClipRegion, CropRegion, TrimRegion);
                    if (ImageFormat == PdfValueParser.ImageType.png || ImageFormat == PdfValueParser.ImageType.webp)
                        g.Clear(Color.Transparent);
                    else
                        g.Clear(Color.White);
                    // Graphics.DrawImage takes three points: upper-left, upper-right and
                    // lower-left. That is why corners 0, 1 and 3 are passed and the fourth is
                    // implied.
                    PointF[] lcrc = new PointF[] { new PointF((float)lcres[0].X, (float)lcres[0].Y), new PointF((float)lcres[1].X, (float)lcres[1].Y), new PointF((float)lcres[3].X, (float)lcres[3].Y) };
                    // The source rectangle starts at the crop offsets and spans bmpxoff by bmpyoff
                    // pixels. Without a crop it is the whole bitmap.
                    g.DrawImage(bmp, lcrc, new RectangleF(leftoff, topoff, bmpxoff, bmpyoff), GraphicsUnit.Pixel);
                }
                // The unscaled bitmap is freed and replaced, so the finally block disposes
                // whichever bitmap was finally saved.
                PdfValueParser.DisposeBitmap(ref bmp);
                bmp = bmp2;
            }
            // The number in the file name comes from Index for ordinary images. For pinned images
            // it is replaced just below with the pinned sequence.
            pageno = !a.IsPinned ? a.Index : a.ZOrder;
            if (a.IsPinned)
            {
                pageno = pinnedIndex + 1;
                // The first pinned image gets number 0 and seeds pinnedIndex from Source.aoyp;
                // later pinned images start at pinnedIndex + 1, and the existence loop below bumps
                // the number until the name is free.
                if (pinnedIndex == -1)
                    pinnedIndex = Source.aoyp + 1;
            }
            stream = null;
            fname = null;
            if (EmbedImagesAsData)
            {
                stream = new MemoryStream();
            }
            else
            {
                // Folder name: the directory of Source.aoxh joined with grl(aoxg) plus ".images".
                // It is created on demand.
                string imdir = Path.Combine(Path.GetDirectoryName(Source.aoxh), PdfValueParser.grl(Source.aoxg) + ".images");
                if (!Directory.Exists(imdir)) Directory.CreateDirectory(imdir);
                // Name pattern: Identity, "i", the number, then the format enum name as extension.
                // Page Identity 2, image 5 and png give "2i5.png".
                fname = imdir + "\\" + Identity.ToString() + "i" + pageno.ToString() + "." + Enum.GetName(typeof(PdfValueParser.ImageType), ImageFormat);
                int k = 100;
                // Advances the number until no file with that name exists, so an earlier export is
                // not overwritten.
                while (k > 0 && File.Exists(fname))
                {
                    pageno = pageno + 1;
                    fname = imdir + "\\" + Identity.ToString() + "i" + pageno.ToString() + "." + Enum.GetName(typeof(PdfValueParser.ImageType), ImageFormat);
                }
                stream = File.OpenWrite(fname);
            }
            // The encoder follows ImageFormat. WebP is written only when DecoderSupport.ghm()
            // returns true; otherwise nothing is written and the caller gets an empty file or an
            // empty data URI.
            switch (ImageFormat)
            {
                case PdfValueParser.ImageType.jpg:
                    bmp.Save(stream, System.Drawing.Imaging.ImageFormat.Jpeg);
                    break;
                case PdfValueParser.ImageType.bmp:
                    bmp.Save(stream, System.Drawing.Imaging.ImageFormat.Bmp);
                    break;
                case PdfValueParser.ImageType.emf:
                    bmp.Save(stream, System.Drawing.Imaging.ImageFormat.Emf);
                    break;
                case PdfValueParser.ImageType.tif:
                    bmp.Save(stream, System.Drawing.Imaging.ImageFormat.Tiff);
                    break;
                case PdfValueParser.ImageType.gif:
                    bmp.Save(stream, System.Drawing.Imaging.ImageFormat.Gif);
                    break;
                case PdfValueParser.ImageType.png:
                    bmp.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                    break;
                case PdfValueParser.ImageType.webp:
                    if (DecoderSupport.ghm())
                    {
                        using (WebPEncoder encoder = new WebPEncoder())
                        {
                            byte[] data = encoder.fep(bmp, 75);
                            stream.Write(data, 0, data.Length);
                        }
                    }
                    break;
            }

            stream.Flush();
            if (EmbedImagesAsData)
            {
                // The MIME subtype is the enum name, so a PNG export becomes
                // "data:image/png;base64," followed by the encoded bytes.
                fname = "data:image/" + ImageFormat.ToString() + ";base64," + Convert.ToBase64String(((MemoryStream)stream).ToArray());
            }
            stream.Dispose();

            return fname;
        }
        finally
        {
            PdfValueParser.DisposeBitmap(ref bmp);
        }
    }

    /// <summary>
    /// Works in two steps that share the canvas bmp2. With a non-null item it draws the item onto
    /// bmp2, creating a page-sized canvas if needed. With blank false it then trims the canvas,
    /// saves it, stores {url, position, size} in data, and disposes bmp2 and sets it to null.
    /// Callers draw several items with blank true and then call with null and false to save them as
    /// one image. Returns true only after a successful save.
    /// </summary>
    private bool RenderToImage(TextRun2 a, bool blank, ref object data, int pageno, ref Bitmap bmp2)
    {
        bool suc = false;
        if (a != null)
        {
            if (bmp2 == null)
            {
                // The canvas matches the whole page in pixels, so every item drawn keeps its page
                // position until gsd trims it.
                bmp2 = new Bitmap((int)(BoundWidth * HorizontalScale), (int)(BoundHeight * ScaleY), PixelFormat.Format32bppArgb);
                using (Graphics gr = Graphics.FromImage(bmp2))
                {
                    if (ImageFormat == PdfValueParser.ImageType.png || ImageFormat == PdfValueParser.ImageType.webp)
                        gr.Clear(Color.Transparent);
                    else
                        gr.Clear(Color.White);
                }
            }
            Graphics bg = Graphics.FromImage(bmp2);
            // The result of ApplyClip is ignored here. The item is drawn even when one of its clip
            // paths is empty.
            ApplyClip(a, null, bg);

            try
            {
                // An Index of -1 marks a vector element drawn through RenderElement, which is
                // skipped if its hidden or locked flag is set. Any other index is an image, drawn
                // with DrawImageOnly.
                if (a.Index == -1)
                {
                    if (!a.IsHiddenFlag && !a.IsLockedFlag) RenderElement(ref a, ref bg, null);
                }
                else
                {
                    DrawImageOnly(a, ref bg, ref data);
                }
            }
            finally
            {
                bg.Dispose();
            }
        }

        if (!blank)
        {
            // exports full page image

            if (bmp2 != null)
            {
                Point rp = new Point();
                // gsd returns the image to save plus a point rp. BuildImageElementHtml later uses
                // rp as the element's left and top, so the trimmed image lands where it was on the
                // page.
                Image imb = PdfValueParser.gsd(bmp2, out rp);
                if (imb != null)
                {
                    try
                    {
                        Stream stream = null;
                        string fname = null;
                        if (EmbedImagesAsData)
                        {
                            stream = new MemoryStream();
                        }
                        else
                        {
                            string imdir = Path.Combine(Path.GetDirectoryName(Source.aoxh), PdfValueParser.grl(Source.aoxg) + ".images");
                            if (!Directory.Exists(imdir)) Directory.CreateDirectory(imdir);
                            // Vector images use "v" in the name instead of "i", for example
                            // "2v7.png" for page 2 and z-order 7. This name has no existence
                            // check.
                            fname = Path.Combine(imdir, Identity.ToString() + "v" + pageno.ToString() + "." + Enum.GetName(typeof(PdfValueParser.ImageType), ImageFormat));
                            stream = File.OpenWrite(fname);
                        }
                        switch (ImageFormat)
                        {
                            case PdfValueParser.ImageType.jpg:
                                imb.Save(stream, System.Drawing.Imaging.ImageFormat.Jpeg);
                                break;
                            case PdfValueParser.ImageType.bmp:
                                imb.Save(stream, System.Drawing.Imaging.ImageFormat.Bmp);
                                break;
                            case PdfValueParser.ImageType.emf:
                                imb.Save(stream, System.Drawing.Imaging.ImageFormat.Emf);
                                break;
                            case PdfValueParser.ImageType.tif:
                                imb.Save(stream, System.Drawing.Imaging.ImageFormat.Tiff);
                                break;
                            case PdfValueParser.ImageType.gif:
                                imb.Save(stream, System.Drawing.Imaging.ImageFormat.Gif);
                                break;
                            case PdfValueParser.ImageType.png:
                                imb.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                                break;
                            case PdfValueParser.ImageType.webp:
                                if (DecoderSupport.ghm())
                                {
                                    using (WebPEncoder encoder = new WebPEncoder())
                                    {
                                        byte[] writePixelsData = encoder.fep((Bitmap)imb, 75);
                                        stream.Write(writePixelsData, 0, writePixelsData.Length);
                                    }
                                }
                                break;
                        }
                        stream.Flush();
                        if (EmbedImagesAsData)
                        {
                            fname = "data:image/" + ImageFormat.ToString() + ";base64," + Convert.ToBase64String(((MemoryStream)stream).ToArray());
                        }
                        stream.Dispose();
                        suc = true;
                        data = new object[] {EmbedImagesAsData ? fname : "file:///" + fname , rp, new Size(imb.Width, imb.Height)};
                    }
                    finally
                    {
                        // gsd may return the canvas itself. The check stops the same bitmap from
                        // being disposed twice; bmp2 is then set to null so the next call starts a
                        // fresh canvas.
                        if (imb != bmp2) imb.Dispose();
                        bmp2.Dispose();
                        bmp2 = null;
                    }
                }
            }                      
        }
        return suc;
    }

    private void DrawImageOnly(TextRun2 a, ref Graphics g, ref object f)
    {
        // An empty rectangle with bound false makes DrawImageElement draw onto the item's
        // transformed page corners.
        DrawImageElement(a, ref g, false, new Rectangle(), ref f);
    }

    /// <summary>
    /// Draws an image item at its page position. It maps the unit square through the item's
    /// transform, converts the corners to top-down pixels, skips images wholly off the page, and
    /// draws the bitmap onto the resulting parallelogram. The bitmap comes from f, from the item
    /// itself, or from decoding (cached for pinned items).
    /// </summary>
    private void DrawImageElement(TextRun2 a, ref Graphics g, bool bound, Rectangle rect, ref object f)
    {
        ApplyRenderingHints(g, ClipRegion, CropRegion, TrimRegion);

        Matrix3 ctm = a.Transform.newCopy();
        // The renderer's offsets shift a copy of the transform, so the item's own Transform is
        // left unchanged.
        ctm[2, 0] += OffsetX;
        ctm[2, 1] += OffsetY;

        // The unit square's corners, (0,1), (1,1), (1,0), (0,0), are the image's upper-left,
        // upper-right, lower-right and lower-left in PDF space where y grows upward. The transform
        // places them on the page.
        PointD[] lct = new PointD[] { new PointD(0d, 1d), new PointD(1d, 1d), new PointD(1d, 0d), new PointD(0d, 0d) };
        lct[0] = ctm.hka(lct[0]);
        lct[1] = ctm.hka(lct[1]);
        lct[2] = ctm.hka(lct[2]);
        lct[3] = ctm.hka(lct[3]);

        // The page origin moves with the rotation. At Rotation 0, shiftx = OriginX and shifty =
        // OriginY; at 90 they swap, giving shiftx = OriginY and shifty = OriginX.
        double shifty = Math.Abs(Math.Cos(PdfValueParser.Deg2Rad(Rotation))) * OriginY + Math.Abs(Math.Sin(PdfValueParser.Deg2Rad(Rotation))) * OriginX;
        double shiftx = Math.Abs(Math.Sin(PdfValueParser.Deg2Rad(Rotation))) * OriginY + Math.Abs(Math.Cos(PdfValueParser.Deg2Rad(Rotation))) * OriginX;
        for (int i = 0; i < 4; i++)
        {
            lct[i].X -= shiftx;
            // Subtracting from BoundHeight flips y, because PDF y grows upward and bitmap y grows
            // downward.
            lct[i].Y = BoundHeight + shifty - lct[i].Y;
        }

        Bitmap bmp2;
        if (f != null)
        {
            bmp2 = f as Bitmap;
        }
        else if (a.IsBitmap)
        {
            bmp2 = a.Image;
        }
        else
        {
            PdfDictionary3 au = a.GetImage(Source);
            Bitmap bmp = null;
            try
            {
                if (a.IsPinned)
                {
                    // Pinned images share one decoded copy keyed by the first four bytes of the
                    // MD5 hash of au.aoyy. Hits return a fresh copy, so the drawing below can
                    // dispose its bitmap without touching the cache.
                    MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
                    int hash = BitConverter.ToInt32(md5.ComputeHash(au.aoyy), 0);
                    Bitmap bmpc = (Bitmap)imageCache[hash];
                    if (bmpc != null)
                        bmp = new Bitmap(bmpc);
                    else
                    {
                        bmp = ImageDecoder.jos(au, Source);
                        imageCache[hash] = new Bitmap(bmp);
                    }
                }
                else
                {
                    bmp = ImageDecoder.jos(au, Source);
                }
                if (bmp == null) return;
                ImageDecoder.jot(au.Dictionary, Source, ref bmp, a);
                bmp2 = bmp;
            }
            catch (Exception er)
            {
                // Any decode or post-processing failure is rethrown as MissingDecoderException,
                // which keeps the original exception as its inner exception.
                throw new MissingDecoderException(er.Message, er);
            }
        }

        // Only the three corners used for drawing are tested. The image is skipped when all three
        // lie past the same page edge, for example all X below 0, so it is wholly off the page.
        if (lct[0].X < 0 && lct[1].X < 0 && lct[3].X < 0 ||
            lct[0].X > BoundWidth && lct[1].X > BoundWidth && lct[3].X > BoundWidth ||
            lct[0].Y < 0 && lct[1].Y < 0 && lct[3].Y < 0 ||
            lct[0].Y > BoundHeight && lct[1].Y > BoundHeight && lct[3].Y > BoundHeight)
            return;

        for (int i = 0; i < 4; i++)
        {
            // The corners are rounded to pixel coordinates with the same x and y scaling used in
            // ExportImage and BuildImageElementHtml.
            lct[i].X = PdfValueParser.PDFCoordinateRound(lct[i].X * HorizontalScale);
            lct[i].Y = PdfValueParser.PDFCoordinateRound(lct[i].Y * ScaleY + ScaleBaseValue);
        }

        if (!bound)
        {
            try
            {
                // Drawing errors are ignored, so one bad image does not stop the rest of the page
                // from rendering.
                g.DrawImage(bmp2, new PointF[] { lct[0].GetPointF(), lct[1].GetPointF(), lct[3].GetPointF() });
            }
            catch (Exception)
            {
            }
        }
        else
        {
            g.DrawImage(bmp2, rect);
        }
        PdfValueParser.DisposeBitmap(ref bmp2);
    }

    public static PageRenderer[] CreateForAllPages(PdfDocument3 a, PdfValueParser.ImageType b)
    {
        // One renderer per entry of a.aoyk. Each is built from that entry's aoyz and shares the
        // document and image format.
        List<PageRenderer> lm = new List<PageRenderer>();
        for (int i = 0; i < a.aoyk.Count; i++)
        {
            PageInfo aot = a.aoyk[i];
            var yy = new PageRenderer(aot.aoyz, a, b);
            lm.Add(yy);
        }
        return lm.ToArray();
    }

    public static PageRenderer CreateForPage(int a, PdfDocument3 b, PdfValueParser.ImageType c)
    {
        return new PageRenderer(a, b, c);
    }

    protected PageRenderer(int a, PdfDocument3 b) : base(a, b) {}
    protected PageRenderer(PdfDictionary2 a, PdfDocument3 b) : base(a, b) {}
    protected PageRenderer() => InitializeState();
    /// <summary>
    /// Identity becomes the position in b.aoyk of the entry whose aoyz equals a, or -1 if none
    /// matches. It prefixes every exported file name. ScaleAverage is PageHeight / BoundWidth, for
    /// example 792 / 612 ≈ 1.294.
    /// </summary>
    private PageRenderer(int a, PdfDocument3 b, PdfValueParser.ImageType c) : base(a, b)
    {
        InitializeState();
        Identity = -1;
        for (int i = 0; i < b.aoyk.Count; i++)
        {
            if (b.aoyk[i].aoyz == a)
            {
                Identity = i;
                break;
            }
        }

        ImageFormat = c;
        ScaleAverage = PageHeight / BoundWidth;
    }

    /// <summary>
    /// Passing "" as file makes BuildImageElementHtml build the image path itself, and leaves the
    /// div without a z-index.
    /// </summary>
    private string BuildImageHtml(TextRun2 a, object data)
    {
        return BuildImageElementHtml(a, data, "");
    }
	
    /// <summary>
    /// Emits an absolutely placed div holding an img. Vector items (IsStandalone) take url,
    /// left/top and size from RenderToImage's triple. Image items take their position and size from
    /// the rotated bounding box of their page corners, and their url from file or from the same
    /// naming rule ExportImage uses.
    /// </summary>
    private string BuildImageElementHtml(TextRun2 a, object data, string file)
    {
        Matrix3 ctm = a.Transform.newCopy();
        // The index chosen here matches the unpinned naming in ExportImage. Pinned images use
        // ZOrder instead.
        int index = a.IsPinned ? a.ZOrder : a.Index;
        ctm[2, 0] += OffsetX;
        ctm[2, 1] += OffsetY;
        PointD[] lct = GetTransformedCorners(a);
        for (int i = 0; i < 4; i++)
        {
            lct[i].X = PdfValueParser.PDFCoordinateRound(lct[i].X * HorizontalScale);
            lct[i].Y = PdfValueParser.PDFCoordinateRound(lct[i].Y * ScaleY + ScaleBaseValue);
        }

        // calculate corners of the rectangle that encapsulates a rotated image, calculate where the image should exactly be on the page
        Matrix rot = new Matrix();
        // The corners are un-rotated by the negated apel angle about the centre of corners 0 and
        // 2, and their axis-aligned extent gives the div's left, top, width and height in pixels.
        PointF[] pts = new PointF[] { new PointF((float)lct[0].X, (float)lct[0].Y), new PointF((float)lct[1].X, (float)lct[1].Y), new PointF((float)lct[2].X, (float)lct[2].Y), new PointF((float)lct[3].X, (float)lct[3].Y) };
        rot.RotateAt((float)ctm.apel * -1, new PointF((float)(lct[0].X + lct[2].X) / 2, (float)(lct[0].Y + lct[2].Y) / 2));
        rot.TransformPoints(pts);
        double rectleft = Double.MaxValue;
        double recttop = Double.MaxValue;
        double rectright = Double.MinValue;
        double rectbottom = Double.MinValue;
        for (int i = 0; i < pts.Length; i++)
        {
            if (rectleft > pts[i].X) rectleft = pts[i].X;
            if (recttop > pts[i].Y) recttop = pts[i].Y;
            if (rectright < pts[i].X) rectright = pts[i].X;
            if (rectbottom < pts[i].Y) rectbottom = pts[i].Y;
        }
        lct[0].X = pts[0].X - rectleft;
        lct[0].Y = pts[0].Y - recttop;
        lct[1].X = pts[1].X - rectleft;
        lct[1].Y = pts[1].Y - recttop;
        lct[2].X = pts[2].X - rectleft;
        lct[2].Y = pts[2].Y - recttop;
        lct[3].X = pts[3].X - rectleft;
        lct[3].Y = pts[3].Y - recttop;
        double width = rectright - rectleft;
        double height = rectbottom - recttop;

        string url = "";

        // Defaults are kept at least one pixel so an item with zero scale still yields a visible
        // img size.
        double sheight = Math.Max(1, ctm.apej * ScaleY);
        double swidth = Math.Max(1, ctm.apei * HorizontalScale);

        double headtop = 0;
        double headleft = 0;
        int rot2 = 0;

        double rot3 = 0;

        // A vector item's data must be the object[] triple from RenderToImage. Any cast failure
        // returns an HTML comment instead of markup.
        if (a.IsStandalone)
        {
            try
            {
                url = (string)((object[])data)[0];
                Point lcresout = (Point)((object[])data)[1];
                headleft = lcresout.X;
                headtop = lcresout.Y;
                ctm[2, 0] = headleft + OffsetX;
                ctm[2, 1] = headtop + OffsetY;
                Size bmpsz = (Size)((object[])data)[2];
                sheight = bmpsz.Height;
                swidth = bmpsz.Width;
            }
            catch
            {
                return "<!-- error converting vector to image for HTML -->";
            }
        }
        else
        {
            // With no file given, the path follows the ExportImage pattern: Identity, "i", the
            // index, and the format extension.
            if (string.IsNullOrEmpty(file))
            {
                string imdir = Path.Combine(Path.GetDirectoryName(Source.aoxh), PdfValueParser.grl(Source.aoxg) + ".images");
                url = imdir + @"\\" + Identity.ToString() + "i" + index.ToString() + "." + Enum.GetName(typeof(PdfValueParser.ImageType), ImageFormat);
            }
            else
            {
                url = file;
            }
            // Only image items get a rotation: rot2 is apek in degrees and rot3 is the same angle
            // in radians for the offset math below.
            rot2 = ctm.apek;
            rot3 = (rot2 * Math.PI) / 180;
        }

        // The class names match rules in BuildStyleSheet: "vector" gets z-index 1 and "image" gets
        // 2.
        string typ = "image";
        if (a.IsStandalone)
        {
            // gsd's point is measured from the page top, so ScaleBaseValue is added here. Image
            // boxes already include it from the corner conversion above.
            headtop += ScaleBaseValue;
            typ = "vector";
        }
        else
        {
            headtop = recttop;
            headleft = rectleft;
            swidth = width;
            sheight = height;
        }

        StringBuilder sb = new StringBuilder();
        // A z-index is written only when a file was given and the item has paint. A softmask of
        // "/none" (any case) gives 100 + ZOrder, for example 107 for ZOrder 7; otherwise -1 puts
        // the image behind the page.
        if (file != "" && a.Paint != null)
        {
            if (a.Paint.softmask != null && a.Paint.softmask.ToLower() == "/none")
            {
                sb.AppendFormat(CultureInfo.InvariantCulture, "<div class=\"{0}\" style=\"left:{1:F1}px;top:{2:F1}px;z-index:{3};", typ, headleft, headtop, 100 + a.ZOrder);
            }
            else
            {
                sb.AppendFormat(CultureInfo.InvariantCulture, "<div class=\"{0}\" style=\"left:{1:F1}px;top:{2:F1}px;z-index:{3};", typ, headleft, headtop, -1);
            }
        }
        else
        {
            sb.AppendFormat(CultureInfo.InvariantCulture, "<div class=\"{0}\" style=\"left:{1:F1}px;top:{2:F1}px;", typ, headleft, headtop);
        }

        // Items that are not pinned rotate about the CSS default origin. Pinned items with a
        // rotation get a top-left origin plus a translate that brings the rotated box back into
        // place.
        if (!a.IsPinned)
        {
            sb.Append("transform:rotate(" + rot2.ToString() + "deg)");
            sb.Append(";");
        }
        else if (rot2 != 0)
        {
            double offhead = 0;
            double offbody = 0;
            // At 90 degrees, ps = sheight, offhead = -sheight and offbody ≈ 0. A 50-pixel-high
            // image therefore gets "translate(0px, -50px)".
            if (rot2 > 0 && rot2 <= 90)
            {
                double ps = sheight * Math.Sin(rot3);
                offhead = -1 * ps * Math.Sin(rot3);
                offbody = ps * Math.Cos(rot3);
            }
            if (rot2 < 0 && rot2 >= -90)
            {
                double ps = -1 * swidth * Math.Sin(rot3);
                offbody = ps * Math.Sin(rot3);
                offhead = ps * Math.Cos(rot3);
            }
            // Angles from -90 to -180 are reduced to their excess over -180. The translate is then
            // built from the width and height of the rotated box.
            if (rot2 < -90 && rot2 >= -180)
            {
                double nrot2 = 180 + rot2;
                double nrot3 = (nrot2 * Math.PI) / 180;
                double boxheight = sheight * Math.Cos(nrot3) + swidth * Math.Sin(nrot3);
                double boxwidth = swidth * Math.Cos(nrot3);
                offbody = -1 * boxwidth * Math.Cos(nrot3);
                offhead = boxwidth * Math.Sin(nrot3);
                offhead += -1 * boxheight * Math.Sin(Math.PI / 2 - nrot3);
                offbody += -1 * boxheight * Math.Cos(Math.PI / 2 - nrot3);
            }
            if (rot2 < -180 && rot2 >= -270)
            {
                double nrot2 = 270 + rot2;
                double nrot3 = (nrot2 * Math.PI) / 180;
                double boxheight = sheight * Math.Sin(nrot3);
                double boxwidth = swidth * Math.Sin(nrot3) + sheight * Math.Cos(nrot3);
                offbody = -1 * boxwidth * Math.Sin(nrot3);
                offhead = -1 * boxwidth * Math.Cos(nrot3);
                offbody += boxheight * Math.Cos(nrot3);
                offhead += -1 * boxheight * Math.Sin(nrot3);
            }
            // The translate is written as offbody first and offhead second, with each value
            // rounded to whole pixels.
            string xy = ((int)Math.Round(offbody, 0)).ToString() + "px, " + ((int)Math.Round(offhead, 0)).ToString() + "px";
            sb.Append("transform-origin:left 0px 0px;transform:rotate(" + rot2.ToString() + "deg) translate(" + xy + ")");
            sb.Append(";");
            sb.Append("-webkit-transform-origin:0px 0px;-webkit-transform:rotate(" + rot2.ToString() + "deg) translate(" + xy + ")");
            sb.Append(";");
            sb.Append("-moz-transform-origin:0px 0px;-moz-transform:rotate(" + rot2.ToString() + "deg) translate(" + xy + ")");
            sb.Append(";");
            sb.Append("-o-transform-origin:left 0%;-o-transform:rotate(" + rot2.ToString() + "deg) translate(" + xy + ")");
            sb.Append(";");
            // The legacy matrix filter terms are rounded to 12 digits, so cos 90° prints as 0
            // rather than a tiny exponent value.
            double cosrad = Math.Round(Math.Cos(rot3), 12);
            double sinrad1 = -1 * Math.Round(Math.Sin(rot3), 12);
            double sinrad = Math.Round(Math.Sin(rot3), 12);
            double cosrad2 = Math.Round(Math.Cos(rot3), 12);
            CultureInfo ci = CultureInfo.InvariantCulture;
            sb.Append("filter:progid:DXImageTransform.Microsoft.Matrix(M11=" + cosrad.ToString(ci) + ", M12=" + sinrad1.ToString(ci) + ", M21=" + sinrad.ToString(ci) + ", M22=" + cosrad2.ToString(ci) + ", sizingMethod='auto expand')");
            sb.Append(";");
        }

        if (EmbedImagesAsData)
        {
            sb.AppendFormat(CultureInfo.InvariantCulture, "\"><img width=\"{0}\" height=\"{1}\" src=\"{2}\"", PdfValueParser.PDFCoordinateRound(swidth), PdfValueParser.PDFCoordinateRound(sheight), url);
        }
        else
        {
            // File paths are URI-escaped, but "%5C" is turned back into a backslash so
            // Windows-style separators survive. The alt text is the bare file name.
            sb.AppendFormat(CultureInfo.InvariantCulture, "\"><img width=\"{0}\" height=\"{1}\" src=\"{2}\" alt=\"{3}\"", PdfValueParser.PDFCoordinateRound(swidth), PdfValueParser.PDFCoordinateRound(sheight), Uri.EscapeUriString(url).Replace("%5C", "\\"), Path.GetFileName(url));
        }

        sb.AppendLine("/></div>");
        
        return sb.ToString();
    }
    
    protected override string GetTextContent()
    {
        // Form fields come before annotations in the output. Both are emitted only while UseSpaces
        // is true.
        if (UseSpaces) return BuildFormFieldsHtml() + BuildAnnotationsHtml();
        return "";
    }

    /// <summary>
    /// Expands an annotation's appearance stream via BuildFormXObject placed at (x1, y1). Each
    /// resulting item becomes an "annotation" div holding escaped text or an exported image. The
    /// shared canvas x is released at the end.
    /// </summary>
    protected string BuildAppearanceHtml(PdfDictionary2 a, double x1, double y1)
    {
        var list = BuildFormXObject(a, x1, y1 , null);
        string str = "";
        TextRun2 y = null;
        Bitmap x = null;
        foreach (TextRun2 xlist in list)
        {
            // Vector segments (Index -1) are skipped before any div is written for them.
            if (xlist.IsSegment && xlist.Index == -1)
                continue;
            string font = "";
            if (xlist.Font != null)
            {
                font = BuildFontFamilyCss(xlist.Font);
            }
            str += "<div class=\"annotation\" style=\"" + BuildColorStyle(xlist) + BuildRotationStyle(xlist.Transform, xlist, xlist.SecondTransform) + BuildPositionCss(xlist.SecondTransform, xlist, xlist.Transform) + BuildFontSizeStyle(xlist) + font + BuildColorStyle(xlist) + "\">";
            if (xlist.IsSegment)
            {
                if (xlist.Index == -1)
                {
                    object tag2 = null;
                    RenderToImage(xlist, true, ref tag2, xlist.ZOrder, ref x);
                    xlist.Tag = tag2;
                    y = xlist;
                }
                else if ((xlist.IsPinned && !WordEnds.Contains(xlist.ZOrder)) || (!xlist.IsPinned && !WordStarts.Contains(xlist.Index)))
                {
                    string imfile = ExportImage(xlist, ref x, RectangleF.Empty);
                    if (imfile != "")
                    {
                        // The key is recorded only after a file or data URI was actually produced.
                        // A failed export may be retried by a later item.
                        if (xlist.IsPinned) WordEnds.Add(xlist.ZOrder);
                        else WordStarts.Add(xlist.Index);
                        xlist.Text = BuildImageElementHtml(xlist, xlist.Tag, imfile);
                        str += xlist.Text;
                    }
                }
            }
            else if (y != null && (ImageFormat == PdfValueParser.ImageType.png || ImageFormat == PdfValueParser.ImageType.webp))
            {
                y.Tag = null;
                bool suc2 = RenderToImage(null, false, ref y.Tag, y.ZOrder, ref x);
                if (suc2)
                {
                    y.Text = BuildImageHtml(y, y.Tag);
                    str += y.Text;
                }
                y = null;
            }
            else
            {
                // gsq runs on the raw text and its result is stored back on the item before HTML
                // escaping, so later readers of xlist.Text see the processed form.
                xlist.Text = PdfValueParser.gsq(xlist.Text);
                str += PdfValueParser.ToHTMLUnicode(xlist.Text);
            }
            str += "</div>\r\n";
        }
        if (y != null)
        {
            y.Tag = null;
            bool suc2 = RenderToImage(null, false, ref y.Tag, y.ZOrder, ref x);
            if (suc2)
            {
                y.Text = BuildImageHtml(y, y.Tag);
                str += y.Text;
            }
        }
        PdfValueParser.DisposeBitmap(ref x);
        return str;
    }

    private string BuildAnnotationsHtml()
    {
        // Walks annotation dictionaries and emits stamps, markup annotations with pop-up notes,
        // and URI links. Other subtypes, and links with /Dest, produce nothing.
        if (fieldDictionaries == null) return string.Empty;
        StringBuilder sb = new StringBuilder();
        foreach (PdfDictionary2 bfm in fieldDictionaries)
        {

            if (bfm.IsSubtype("/Stamp"))
            {
                // check for stamps
                if ((!(UseTabs || UseSpaces)) && (!KeepNewlines)) continue;
                string rect = bfm["/Rect"];
                double[] drect = ParseRectangle(rect);
                // The stamp's rectangle becomes an empty div whose title holds the XML-escaped /T
                // and /Contents strings on two lines.
                sb.AppendFormat(CultureInfo.InvariantCulture, "<div class=\"annotation\" style=\"{0}left:{1:F1}px;top:{2:F1}px;width:{3:F1}px;height:{4:F1}px;\" title=\"{5}\r\n {6}\"></div>", BuildRotationCss(Rotation, drect[2], drect[3]), drect[0], drect[1], drect[2], drect[3], SecurityElement.Escape(Source.StringReader(bfm["/T"])), SecurityElement.Escape(Source.StringReader(bfm["/Contents"]))).AppendLine();
                if (bfm["/AP"] != null)
                {
                    // Strips the brackets from a rect like "[10 20 110 70]" and takes its first
                    // two numbers, here x1 10 and y1 20.
                    rect = rect.Substring(1, rect.Length - 2).Trim();
                    string[] srect = rect.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    double x1 = PdfValueParser.FloatParse(srect[0]);
                    double y1 = PdfValueParser.FloatParse(srect[1]);
                    // The arguments go in as (y1, x1), the same order CollectVisibleItems uses
                    // when it calls BuildFormXObject.
                    sb.Append(BuildAppearanceHtml(bfm, y1, x1));
                }
            }
            else if (bfm.IsSubtype("/Text") || bfm.IsSubtype("/Line") || bfm.IsSubtype("/Square") || bfm.IsSubtype("/Circle") || bfm.IsSubtype("/Polygon") || bfm.IsSubtype("/PolyLine") || bfm.IsSubtype("/Highlight") || bfm.IsSubtype("/Underline") || bfm.IsSubtype("/Squiggly") || bfm.IsSubtype("/StrikeOut"))
            {
                if ((!(UseTabs || UseSpaces)) && (!KeepNewlines)) continue;
                double[] rect = ParseRectangle(bfm["/Rect"]);
                // The note is shifted 200 scaled units to the left. The 197-pixel-wide pop-up and
                // the "Annotation" link at +130 then sit near the annotation's original left edge.
                rect[0] -= 200 * HorizontalScale;
                string text = PdfValueParser.ToHTMLUnicode (Source.StringReader(bfm["/Contents"])).Trim();
                string author = PdfValueParser.ToHTMLUnicode (Source.StringReader(bfm["/T"]));
                // The pop-up id joins "annot" and the /MyAdictId value, so the show and hide links
                // can find their own div.
                string divid = "annot" + bfm["/MyAdictId"];
                if (text.Length > 0)
                {
                // All newline styles become "<p/>". "a\r\nb" and "a\rb" both give "a<p/>b".
                text = text.Replace("\r\n", "\n").Replace("\r", "\n").Replace("\n", "<p/>");
                // The visible link only sets the hidden pop-up's visibility. The pop-up's own
                // author link hides it again.
                sb.AppendFormat(CultureInfo.InvariantCulture, "<div class=\"annotation2\" style=\"left:{0:F1}px;top:{1:F1}px;\"><a href=\"#\" onclick=\"document.getElementById('{2}').style.visibility='visible';return false;\">Annotation</a></div>", rect[0] + 130, rect[1], divid).AppendLine();
                sb.AppendFormat(CultureInfo.InvariantCulture, "<div class=\"annotation2\" id=\"{0}\" style=\"overflow:auto;visibility:hidden;word-wrap:break-word;font-size:12px;border:1px solid black;background-color:white;left:{1:F1}px;top:{2:F1}px;width:197px;height:240px;\">",
                    divid, rect[0], rect[1]).AppendFormat("<a href=\"#\" onclick=\"document.getElementById('{0}').style.visibility='hidden';return false;\">{1}</a><p/><hr/><p/>{2}</div>", divid, author, text).AppendLine();
                }
            }
            else if (bfm.IsSubtype("/Link") && bfm["/Dest"] == null)
            {
                // Links are emitted only while AllowItalic is set. /A is either an inline
                // "<<...>>" dictionary or a reference whose first token is the object number.
                if (bfm["/A"] != null && AllowItalic)
                {
                    string link = bfm["/A"];
                    PdfDictionary2 acc = null;
                    if (PdfValueParser.StartsWith(link, "<<"))
                        acc = new PdfDictionary2(link);
                    else
                        acc = Source.getDictionaryFromID(PdfValueParser.IntParseFast(link.Split(new[] { ' ', '\n' })[0]));

                    // Only actions with a /URI are used, and scripting or data URIs are dropped by
                    // IsScriptUri.
                    if (acc["/URI"] != null && !IsScriptUri(Source.StringReader(acc["/URI"])))
                    {
                        double[] rect = ParseRectangle(bfm["/Rect"]);
                        // The URI appears escaped in the title, and JavaScript-encoded then
                        // attribute-encoded in the onclick. A "dummyimg" img sized to the
                        // rectangle fills the div.
                        sb.AppendFormat(CultureInfo.InvariantCulture, "<div class=\"annotation\" style=\"cursor:pointer;{0}left:{1:F1}px;top:{2:F1}px;width:{3:F1}px;height:{4:F1}px;\" ", BuildRotationCss(Rotation, rect[2], rect[3]), rect[0], rect[1], rect[2], rect[3]).AppendFormat("title=\"{0}\" onclick=\"document.location='{1}';\"><img class=\"dummyimg\" width=\"{2}\" height=\"{3}\" src=\"{4}\" /></div>", PdfValueParser.ToHTMLUnicode(Source.StringReader(acc["/URI"])), HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(Source.StringReader(acc["/URI"]))), PdfValueParser.PDFCoordinateRound(rect[2]), PdfValueParser.PDFCoordinateRound(rect[3]), "data:image/gif;base64,R0lGODlhAQABAJH/AP///wAAAMDAwAAAACH5BAEAAAIALAAAAAABAAEAQAICVAEAOw==").AppendLine();
                    }
                }
            }
        }
        return sb.ToString();
    }

    /// <summary>
    /// Removes all whitespace and control characters and lowercases the rest before testing the
    /// scheme. " Java\tScript:x" becomes "javascript:x" and returns true; null returns false.
    /// </summary>
    private static bool IsScriptUri(string uri)
    {
        if (uri == null) return false;
        StringBuilder sb = new StringBuilder();
        foreach (char ch in uri)
            if (!char.IsWhiteSpace(ch) && !char.IsControl(ch)) sb.Append(ch);
        string s = sb.ToString().ToLowerInvariant();
        return s.StartsWith("javascript:") || s.StartsWith("vbscript:") || s.StartsWith("data:");
    }

    /// <summary>
    /// Emits HTML controls for /Widget annotations. Widgets with their own /FT become a select
    /// (/Ch), an empty text input (/Tx) or a button (/Btn); widgets without /FT take their field
    /// type from the /Parent dictionary.
    /// </summary>
    private string BuildFormFieldsHtml()
    {
        StringBuilder sb = new StringBuilder();
        if (fieldDictionaries == null) return string.Empty;
        foreach (PdfDictionary2 bfm in fieldDictionaries)
        {
            if (bfm.IsSubtype("/Widget"))
            {
                {
                    if (bfm["/FT"] != null)
                    {
                        if (bfm["/FT"] == "/Ch")
                        {
                            // combo box
                            List<string> optvals = new List<string>();
                            string[] opts;
                            // Collects every parenthesized string in /Opt, resolving a reference
                            // by its first token. A backslash and the character after it are kept
                            // together. "[(A)(B\)C)]" yields "A" and "B\)C"; StringReader then
                            // decodes each as a PDF string.
                            if (bfm["/Opt"] != null)
                            {
                                string opt = bfm["/Opt"];
                                if (!PdfValueParser.StartsWith(opt, '['))
                                    opt = Source.getObjectAsString(PdfValueParser.IntParseFast(opt.Split(new[] { ' ', '\n' })[0]));
                                bool recs = false;
                                string coll = "";
                                for (int i = 0; i < opt.Length; i++)
                                {
                                    char c = opt[i];
                                    if (!recs && c == '(')
                                    {
                                        recs = true;
                                    }
                                    else if (recs)
                                    {
                                        if (c == ')')
                                        {
                                            optvals.Add(coll);
                                            coll = "";
                                            recs = false;
                                        }
                                        else if (c == '\\')
                                        {
                                            coll += c.ToString();
                                            coll += opt[i + 1].ToString();
                                            i++;
                                        }
                                        else coll += c.ToString();
                                    }
                                }
                            }
                            opts = new string[optvals.Count];
                            for (int j = 0; j < optvals.Count; j++)
                                opts[j] = Source.StringReader("(" + optvals[j] + ")");

                            // The options are parsed before this gate, so no markup is written
                            // when AllowForms, AllowCharts and AllowMarks are all false.
                            if ((!(AllowForms || AllowCharts)) && (!AllowMarks)) continue;
                            double[] rect = ParseRectangle(bfm["/Rect"]);
                            // The font size is the box height minus 5, falling back to (int)(10 *
                            // FontScale) above (int)(12 * FontScale). With height 30 and FontScale
                            // 1, 25 exceeds 12 and becomes 10.
                            double se = rect[3] - 5;
                            if (se > (int)(12 * FontScale)) se = (int)(10 * FontScale);
                            string ff = bfm["/Ff"] ?? "0";
                            // /Ff is read as an integer bit set with zero-based indexes. The
                            // select gets "multiple" when bit 17 is clear.
                            var fg = new BitArray(new[] { PdfValueParser.IntParseFast(ff) });
                            string mul = !fg[17] ? "multiple " : "";
                            sb.AppendFormat(CultureInfo.InvariantCulture, "<select class=\"control\" style=\"font-size:{0:F1}px;{1}left:{2:F1}px;top:{3:F1}px;font-size:{4:F1}px;width:{5:F1}px;height:{6:F1}px;\" {7}name=\"{8}\">", se, BuildRotationCss(Rotation, rect[2], rect[3]), rect[0], rect[1], se, rect[2], rect[3], mul, SecurityElement.Escape(Source.StringReader(bfm["/T"]))).AppendLine();
                            string val = "";
                            if (bfm["/DV"] != null)
                                val = PdfValueParser.ToHTMLUnicode(Source.StringReader(bfm["/DV"]));
                            // /V is read after /DV, so a current value overrides the default one.
                            if (bfm["/V"] != null)
                                val = PdfValueParser.ToHTMLUnicode(Source.StringReader(bfm["/V"]));
                            List<int> ints = new List<int>();
                            // /I lists selected option indexes, inline or via reference. /I [0 2]
                            // marks the first and third options as selected.
                            if (bfm["/I"] != null)
                            {
                                string opt = bfm["/I"];
                                if (!PdfValueParser.StartsWith(opt, '['))
                                    opt = Source.getObjectAsString(PdfValueParser.IntParseFast(opt.Split(new[] { ' ', '\n' })[0]));
                                opt = opt.Substring(1, opt.Length - 2).Trim();
                                foreach (string io in (opt.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)))
                                    ints.Add(PdfValueParser.IntParseFast(io));
                            }
                            if (ints.Count > 0)
                            {
                                int index = 0;
                                foreach (string item in opts)
                                {
                                    sb.AppendFormat(CultureInfo.InvariantCulture, "<option style=\"font-size:{0:F1}px;\"", se);
                                    if (ints.Contains(index)) sb.Append(" selected");
                                    sb.AppendFormat(" value=\"{0}\">{0}</option>", SecurityElement.Escape(item)).AppendLine();
                                    index++;
                                }
                            }
                            else
                            {
                                // Without /I, an option is selected when its decoded text equals
                                // the HTML-escaped /V or /DV value.
                                foreach (string item in opts)
                                {
                                    sb.AppendFormat(CultureInfo.InvariantCulture, "<option style=\"font-size:{0:F1}px;\"", se);
                                    if (item == val) sb.Append(" selected");
                                    sb.AppendFormat(" value=\"{0}\">{0}</option>", SecurityElement.Escape(item)).AppendLine();
                                }
                            }
                            sb.AppendLine("</select>");
                        }
                        else if (bfm["/FT"] == "/Tx" && AllowStrike && !ReadOnlyFields)
                        {
                            // text or single line text
                            string def = Source.StringReader(bfm["/DV"]);
                            string val = Source.StringReader(bfm["/V"]);
                            // An input is written only when both /DV and /V are empty or
                            // whitespace. Zero-based /Ff bits 12 and 13 choose a textarea or a
                            // password input, and plain text otherwise.
                            if ((def == null || def.Trim().Length == 0) && (val == null || val.Trim().Length == 0))
                            {
                                double[] rect = ParseRectangle(bfm["/Rect"]);
                                double se = rect[3] - 5;
                                if (se > 12 * FontScale) se = 10 * FontScale;
                                string ff = bfm["/Ff"] ?? "0";
                                var fg = new BitArray(new[] { PdfValueParser.IntParseFast(ff) });
                                bool multi = fg[12];
                                bool pw = fg[13];
                                string iw = multi ? "" : pw ? "password" : "text";
                                string name = SecurityElement.Escape(Source.StringReader(bfm["/T"]));
                                if (multi)
                                    sb.AppendFormat(CultureInfo.InvariantCulture, "<textarea class=\"control\" style=\"{0};font-size:{1:F1}px;left:{2:F1}px;top:{3:F1}px;width:{4:F1}px;height:{5:F1}px;\" name=\"{6}\">", BuildRotationCss(Rotation, rect[2], rect[3]), se, rect[0], rect[1], rect[2], rect[3], name).AppendLine("</textarea>");
                                else
                                    sb.AppendFormat(CultureInfo.InvariantCulture, "<input type=\"{7}\" class=\"control\" style=\"{0};font-size:{1:F1}px;left:{2:F1}px;top:{3:F1}px;width:{4:F1}px;height:{5:F1}px;\" name=\"{6}\" />", BuildRotationCss(Rotation, rect[2], rect[3]), se, rect[0], rect[1], rect[2], rect[3], name, iw).AppendLine();
                            }
                        }
                        else if (bfm["/FT"] == "/Btn")
                        {
                            string ff = bfm["/Ff"] ?? "0";
                            BuildButtonHtml(bfm, ff, sb);
                        }
                    }
                    else if (bfm["/Parent"] != null)
                    {
                        string p = bfm["/Parent"];
                        // The parent reference's first token is its object number, for example "12
                        // 0 R" gives 12.
                        p = p.Split(new[] { ' ', '\n' })[0];
                        PdfDictionary2 pr = Source.getDictionaryFromID(PdfValueParser.IntParseFast(p));
                        if (pr["/FT"] == "/Tx")
                        {
                            // Kid widgets of text fields are read-only spans or editable
                            // textareas. Their content is the parent's /DV, falling back to /V
                            // when /DV is blank.
                            if ((!(AllowStrike || AllowSubscript)) && (!AllowSuperscript)) continue;
                            double[] rect = ParseRectangle(bfm["/Rect"]);
                            double se = rect[3] - 5;
                            if (se > 12 * FontScale) se = 10 * FontScale;
                            if (ReadOnlyFields)
                            {
                                sb.AppendFormat(CultureInfo.InvariantCulture, "<span class=\"control\" style=\"{0}font-size:{1:F1}px;left:{2:F1}px;top:{3:F1}px;width:{4:F1}px;height:{5:F1}px;text-align:left\">", BuildRotationCss(Rotation, rect[2], rect[3]), se, rect[0], rect[1], rect[2], rect[3]);
                                string txt = Source.StringReader(pr["/DV"]);
                                if (txt == null || txt.Trim().Length == 0) txt = Source.StringReader(pr["/V"]);
                                if (txt == null) txt = "";
                                sb.Append(SecurityElement.Escape(txt)).AppendLine("</span>");
                            }
                            else
                            {
                                sb.AppendFormat(CultureInfo.InvariantCulture, "<textarea class=\"control\" style=\"{0}font-size:{1:F1}px;left:{2:F1}px;top:{3:F1}px;width:{4:F1}px;height:{5:F1}px;", BuildRotationCss(Rotation, rect[2], rect[3]), se, rect[0], rect[1], rect[2], rect[3]);
                                string txt = Source.StringReader(pr["/DV"]);
                                if (txt == null || txt.Trim().Length == 0) txt = Source.StringReader(pr["/V"]);
                                if (txt == null) txt = "";
                                sb.Append("\" name=\"").Append(SecurityElement.Escape(Source.StringReader(pr["/T"]))).Append("\">").Append(SecurityElement.Escape(txt)).AppendLine("</textarea>");
                            }
                        }
                        else if (pr["/FT"] == "/Btn")
                        {
                            // Button kids use the parent's /Ff flags but their own dictionary, so
                            // each kid is placed by its own /Rect.
                            string ff = pr["/Ff"] ?? "0";
                            BuildButtonHtml(bfm, ff, sb);
                        }
                    }
                }
            }
        }
        return sb.ToString();
    }

    private void BuildButtonHtml(PdfDictionary2 a, string flags, StringBuilder sb)
    {
        // Zero-based flag bit 16 makes a push button and bit 15 a radio button. Anything else is a
        // check box; push is tested first and wins.
        var f = new System.Collections.BitArray(new[] { PdfValueParser.IntParseFast(flags) });
        bool push = f[16];
        if (push)
        {
            // push button
            if (AllowLists || AllowHeadings || AllowCode)
            {
                double[] rect = ParseRectangle(a["/Rect"]);
                // Button text is the box height minus 6, capped at 10 * FontScale. The caption
                // comes from /CA in the /MK dictionary, or "" when /MK is absent.
                double se = rect[3] - 6;
                if (se > 10 * FontScale) se = 10 * FontScale;
                PdfDictionary2 mk = Source.gbg(a["/MK"]);
                string capt = mk != null ? Source.StringReader(mk["/CA"]) : "";
                sb.AppendFormat(CultureInfo.InvariantCulture, "<input type=\"button\" class=\"control\" style=\"{0}font-size:{1:F1}px;left:{2:F1}px;top:{3:F1}px;width:{4:F1}px;height:{5:F1}px;\" name=\"{6}\" value=\"{7}\"/>", BuildRotationCss(Rotation, rect[2], rect[3]), se, rect[0], rect[1], rect[2], rect[3], SecurityElement.Escape(Source.StringReader(a["/T"])), SecurityElement.Escape(capt)).AppendLine();
            }
            return;
        }
        if (f[15])
        {
            // radio button
            if ((AllowQuotes || AllowFootnotes) || (AllowMath))
            {
                // Radio name and value come from the parent when there is one. The on-state name
                // val2 is fwx() of the /AP /N dictionary without its slash; a parent /V of /Yes
                // checks a button whose val2 is "Yes".
                double[] rect = ParseRectangle(a["/Rect"]);
                PdfDictionary2 parent = Source.gbg(a["/Parent"]);
                string name = Source.StringReader(parent != null ? parent["/T"] : a["/T"]);
                string val = Source.StringReader(parent != null ? parent["/V"] : a["/T"]);
                val = val?.TrimStart('/');
                PdfDictionary2 ap = Source.gbg(a["/AP"]);
                PdfDictionary2 ap2 = Source.gbg(ap["/N"]);
                string val2 = ap2.fwx().TrimStart('/');
                string sel = val == val2 ? " checked=\"checked\"" : "";
                // Radio and check box inputs are drawn 4 pixels left of the rectangle.
                sb.AppendFormat(CultureInfo.InvariantCulture, "<input type=\"radio\" class=\"control\" style=\"{0}left:{1:F1}px;top:{2:F1}px;height:{3:F1}px;\" name=\"{4}\" value=\"{5}\"{6} />", BuildRotationCss(Rotation, rect[2], rect[3]), rect[0] - 4, rect[1], rect[3], SecurityElement.Escape(name), SecurityElement.Escape(val2), sel).AppendLine();
            }
        }
        else
        {
            // check box
            if (AllowLinks || AllowImages || AllowTables)
            {
                // A check box counts as checked unless /AS is exactly "/Off"; a missing /AS
                // therefore renders checked. The input's name is the raw /T value.
                double[] rect = ParseRectangle(a["/Rect"]);
                string val = a["/T"];
                int check = 1;
                if (a["/AS"] != null)
                    if (a["/AS"] == "/Off")
                        check = 0;
                string edit = (check == 1) ? "checked=\"checked\" " : "";
                sb.AppendFormat(CultureInfo.InvariantCulture, "<input type=\"checkbox\" class=\"control\" style=\"{0}left:{1:F1}px;top:{2:F1}px;height:{3:F1}px;\" name=\"{4}\" {5}/>", BuildRotationCss(Rotation, rect[2], rect[3]), rect[0] - 4, rect[1], rect[3], SecurityElement.Escape(val), edit).AppendLine();
            }
        }
    }

    /// <summary>
    /// Wraps one page in numbered comments and a div sized to the scaled bounds, then writes form
    /// and annotation markup before content. BoundWidth 612 with HorizontalScale 1.5 gives
    /// width:918.0px; a is zero-based, so page 0 is labelled "page 1".
    /// </summary>
    public virtual string BuildPageHtml(int a)
    {
        StringBuilder sb = new StringBuilder();
        double xht = ScaleY * BoundHeight;
        double xwdth = HorizontalScale * BoundWidth;
        sb.AppendLine(string.Format("<!-- page {0} begin -->", a + 1)).AppendFormat(CultureInfo.InvariantCulture, "<div class=\"page\" style=\"width:{0:F1}px;height:{1:F1}px;\">", xwdth, xht).AppendLine().AppendLine(GetTextContent()).AppendLine(BuildContentHtml()).AppendLine("</div>").AppendLine(string.Format("<!-- page {0} end -->", a + 1)).AppendLine("<p></p>");
        return sb.ToString();
    }

    /// <summary>
    /// Fetched once and then reused until the list is emptied. PreserveTextRuns only changes the
    /// third argument to GetAnnotations.
    /// </summary>
    private List<TextRun2> GetPageItems()
    {
        if (pageItems == null)
        {
            if (PreserveTextRuns)
                pageItems = GetAnnotations(IsRotated, false, false);
            else
                pageItems = GetAnnotations(IsRotated, false, true);
        }
        return pageItems;
    }

	/// <summary>
	/// Sets up clipping for one item on bg. Null paint means no clip and true. A given path
	/// replaces the clip. Otherwise every path in Paint.hie is intersected in turn. False, which
	/// tells callers to skip the item, comes only from a path with no points; a SetClip exception
	/// stops early and returns true.
	/// </summary>
	public static bool ApplyClip(TextRun2 a, GraphicsPath gp, Graphics bg)
	{
		if (a.Paint == null)
			return true;
		if (gp != null)
		{
			bg.Clip = new Region(gp);
			return true;
		}
		for (int i = 0; i < a.Paint.hie.Count; i++)
		{
			GraphicsPath gp2 = a.Paint.hie[i];
			if (gp2.PointCount == 0)
				return false;
			try
			{
				bg.SetClip(gp2, CombineMode.Intersect);
			}
			catch (Exception)
			{
				return true;
			}
		}
		return true;
	}

	/// <summary>
	/// Compares each family's name, lowercased, with b as given, so b must already be lowercase.
	/// Returns null when nothing matches.
	/// </summary>
	private FontFamily FindFamily(FontFamily[] a, string b)
    {
        for (int i = 0; i < a.Length; i++)
        {
            if ((a[i].GetName(0).ToLower() == b))
                return a[i];
        }
        return null;
    }

    private void GetFontExtents(TextRun2 a, out double x, out double y)
    {
        // this routine returns a width and height for font which is derived from various
        // components in the pdf such as the ctm, the font size, the font matrix, etc
        FontType ft = a.Font.Type;
        // Type0 fonts are measured by their descendant's type, so a Type0 font wrapping a Type3
        // descendant takes the Type3 scaling below.
        if (ft == FontType.Type0)
            if (a.Font.DescendantFont != null)
                ft = a.Font.DescendantFont.Type;

        Matrix3 tmul = a.Font.FontMatrix.newCopy();
        // The font matrix is scaled by 100 for Type3 fonts whose AverageWidth lies between 1 and
        // 160, and by 1000 otherwise. Then x is multiplied by hus and hup / 100, and y by hus
        // alone. A 0.001 matrix with hus 12 and hup 100 gives 12 on both axes.
        if (a.Font.AverageWidth > 1 && a.Font.AverageWidth < 160 && ft == FontType.Type3)
        {
            tmul[0, 0] *= 100;
            tmul[1, 1] *= 100;
        }
        else
        {
            tmul[0, 0] *= 1000;
            tmul[1, 1] *= 1000;
        }
        tmul[0, 0] *= a.Style.hus * a.Style.hup / 100;
        tmul[1, 1] *= a.Style.hus;

        Matrix3 ctm = tmul * a.Transform;

        double w = ctm.apei;
        double h = ctm.apej;

        // A zero extent on one axis becomes Double.MaxValue. If both are zero, both become 1 so
        // the caller still gets a finite size.
        if (w == 0) w = Double.MaxValue;
        if (h == 0) h = Double.MaxValue;
        if (w == h && h == Double.MaxValue) w = h = 1;

        x = w * HorizontalScale;
        y = h * ScaleY;
    }

    private void DrawVector(TextRun2 a, ref Graphics b, Bitmap xob = null)
    {
        RenderElement(ref a, ref b, xob);
    }

    /// <summary>
    /// The transform is reset before the saved region is put back. If assigning that region throws,
    /// the clip is cleared entirely.
    /// </summary>
    private static void RestoreClip(Graphics gr, Region rg)
    {
        gr.ResetTransform();
        try
        {
            gr.Clip = rg;
        }
        catch
        {
            gr.ResetClip();
        }
    }

    /// <summary>
    /// Rasterizes one text run onto bg. It first picks a FreeType face, then for each character
    /// resolves a glyph through charmaps chosen by font type, advances the pen matrix, renders the
    /// glyph bitmap and draws it at the rotated, scaled pen position. Type3 glyphs are expanded
    /// into content items and drawn recursively. hum modes 4 to 7 feed clipPath and clipBitmap
    /// instead of bg.
    /// </summary>
    private void DrawText(TextRun2 a, ref Graphics bg, Bitmap bmp)
	{
        if (a.TextLength == 0)
			return;

        // Fonts are recorded before the visibility check below, so a font whose text turns out
        // invisible may still be registered.
        if (Source.aoxo && a.Style.hum != 3 && !RegisteredFonts.ContainsKey(a.Font.aoyw))
        {
            RegisteredFonts.Add(a.Font.aoyw, a.Font);
        }

		// Nothing is drawn when hum is 3, or when the colour the mode uses is fully transparent:
		// hil for mode 0, him for mode 1, both for mode 2.
		if (a.Style.hum == 3 || (a.Style.hum == 0 && a.Paint.hil.A == 0) || (a.Style.hum == 1 && a.Paint.him.A == 0) || (a.Style.hum == 2 && (a.Paint.hil.A == 0) && (a.Paint.him.A == 0)))
			return;

        ApplyRenderingHints(bg, ClipRegion, CropRegion, TrimRegion);
		// A Shading run first fills its bounding quad white, or black when InvertColors is set, so
		// the text is drawn over a solid field. Quads wholly off the page skip the run.
		if (a.Kind == Action.Shading)
		{
            PointD[] lct = GetBoundingCorners(a);
            if (lct[0].X < 0 && lct[1].X < 0 && lct[3].X < 0 ||
                lct[0].X > BoundWidth && lct[1].X > BoundWidth && lct[3].X > BoundWidth ||
                lct[0].Y < 0 && lct[1].Y < 0 && lct[3].Y < 0 ||
                lct[0].Y > BoundHeight && lct[1].Y > BoundHeight && lct[3].Y > BoundHeight)
                return;

            for (int i = 0; i < 4; i++)
            {
                lct[i].X = PdfValueParser.PDFCoordinateRound(lct[i].X * HorizontalScale);
                lct[i].Y = PdfValueParser.PDFCoordinateRound(lct[i].Y * ScaleY + ScaleBaseValue);
            }
			SolidBrush blister = new SolidBrush(InvertColors ? Color.Black : Color.White); 
			bg.FillPolygon(blister, new PointF[]{ lct[0].GetPointF(), lct[1].GetPointF(), lct[2].GetPointF(), lct[3].GetPointF() });
		}

		FontFamily ff = null;
        string fontSubst = null;
		Library lib = new Library();
		Face cff = null;
		double carx = 0;
		double scalewidth = 0;
		double pointsize = 0;
		double heightch = 0;
		double widthch = 0;
		uint trunc;
        bool trFont = false;
        string fh = "";
		int fontcode = a.Font.GetFontFileNumber();
		double fontscaleHeight = 1;
		// Multiple-master Type1 fonts named like Minion map to Times New Roman and those named
		// like Myriad to Arial, before any other lookup.
		if (a.Font.Type == FontType.MMType1)
		{
			PdfValueParser.gnq(a.Font.PostScriptName, out int size, out int weight);
			fontscaleHeight = weight / 999.0 / 0.5;
			if (fontscaleHeight < 1)
				fontscaleHeight = Math.Pow(fontscaleHeight, 0.25);
			else
				fontscaleHeight = Math.Pow(fontscaleHeight, 0.4);
			if (a.Font.PostScriptName.IndexOf("Minion") > -1)
			{
				ff = FindFamily(fontRegistry.jfa.Families, "times new roman");
				fontscaleHeight *= 0.85;
			}
			else if (a.Font.PostScriptName.IndexOf("Myriad") > -1)
			{
				ff = FindFamily(fontRegistry.jfa.Families, "arial");
				fontscaleHeight *= 0.75;
			}
		}

		// Standard fonts without an embedded file use apg, their normalized, lowercased name. A
		// negative file number marks the missing file.
		if (a.Font.IsStandardFont && fontcode < 0)
		{
			var apg = FontMetricsProvider.NormalizeFontName(a.Font.PostScriptName).ToLower ();
			// Without system fonts, and when DecoderSupport.ghk() is true, a face is built from
			// built-in standard font data once per aoyw and reused from jey afterwards.
			if (DecoderSupport.ghk() && !UseSystemFonts)
			{
                if (lib == null) lib = new Library();
                if (!fontRegistry.jey.jff(a.Font.aoyw))
                {
                    byte[] str = FontLookup.GetStandardFontData(apg);
                    Face face2 = new Face(lib, str, 0);
                    fontRegistry.jey.Add(a.Font.aoyw, face2);
                }
                cff = fontRegistry.jey.GetFont(a.Font.aoyw);
                trFont = true;
            }
            // Maps by substring, and order matters: "zapfdingbats" is tested before "zapf".
            // "helvetica-boldoblique" gives fh "bolditalic" and the Arial family.
            if (UseSystemFonts || (ff == null && cff == null))
            {
                if (PdfValueParser.FastIndexOf(apg, "bold") > -1) fh += "bold";
                if (PdfValueParser.FastIndexOf(apg, "oblique") > -1 || PdfValueParser.FastIndexOf(apg, "italic") > -1) fh += "italic";
                if (PdfValueParser.FastIndexOf(apg, "symbol") > -1) ff = FindFamily(fontRegistry.jfa.Families, "symbol");
                else if (PdfValueParser.FastIndexOf(apg, "helvetica") > -1) ff = FindFamily(fontRegistry.jfa.Families, "arial");
                else if (PdfValueParser.FastIndexOf(apg, "times") > -1) ff = FindFamily(fontRegistry.jfa.Families, "times new roman");
                else if (PdfValueParser.FastIndexOf(apg, "courier") > -1) ff = FindFamily(fontRegistry.jfa.Families, "courier new");
                else if (PdfValueParser.FastIndexOf(apg, "zapfdingbats") > -1) ff = FindFamily(fontRegistry.jfa.Families, "segoe ui symbol");
                else if (PdfValueParser.FastIndexOf(apg, "zapf") > -1) ff = FindFamily(fontRegistry.jfa.Families, "wingdings");
            }
            // A non-empty fontSubst later forces every character of the run through the TrueType
            // glyph path.
            fontSubst = apg.Substring(1);
		}

		else
		{
            fontSubst = "";
            // Embedded font bytes become a face cached by file number. On FreeType's
            // unknown-format or load-face errors, Source.aoxp is cleared and the message
            // ReadFlags.glk, filled with the font type, is passed to fzj. Any failure leaves cff
            // null, so the system-font search below runs.
            if (fontcode > 0)
            {
                var typ = a.Font.Type;
                if (typ == FontType.Type0)
                    if (a.Font.DescendantFont != null)
                        typ = a.Font.DescendantFont.Type;

                if (ff == null)
                {
                    try
                    {
                        if (lib == null) lib = new Library();
                        if (!fontRegistry.jey.jff(fontcode))
                        {
                            Face face2 = new Face(lib, a.Font.GetFontFileBytes(), 0);
                            fontRegistry.jey.Add(fontcode, face2);
                        }
                        cff = fontRegistry.jey.GetFont(fontcode);
                        trFont = true;
                    }
                    catch (Exception er)
                    {
                        if ((Source.aoxo && (PdfValueParser.StartsWith(er.Message, "Cannot load face:") == true || er.Message == "FreeType error: Unknown file format.")))
                        {
                            Source.aoxp = false;
                            Source.fzj(String.Format(ReadFlags.glk, typ.ToString ()));
                        }
                    }
                }
            }
            if (cff == null)
            {
                if (ff == null && a.Font.PostScriptName != null)
                {
                    string fontname = a.Font.PostScriptName;
                    if (PdfValueParser.FastIndexOf(fontname.ToLower (), "courier") > -1)
                        fontname = fontname ?? "";
                    // Drops a leading slash and the subset prefix up to '+'. "/ABCDEF+Arial,Bold"
                    // becomes "Arial,Bold", then fh2 "arial" and style fh "bold" after the comma
                    // split.
                    if (PdfValueParser.StartsWith(fontname, '/'))
                        fontname = fontname.Substring(1);
                    fontname = fontname.Substring(fontname.IndexOf('+') + 1);
                    string fh2 = fontname.Replace(" ", "").ToLower();
                    if (ff == null)
                    {
                        switch (fontname) // non-default names
                        {
                            case "AdobeMyungjoStd-Medium": // asian language fonts
                                fh2 = "timesnewroman";
                                break;
                            case "HYGoThic-Medium":
                                fh2 = "dotumche";
                                break;
                            case "MSung-Light":
                                fh2 = "mingliu";
                                break;
                            case "STSong-Light":
                                fh2 = "simsun";
                                break;
                        }
                    }
                    if (fh2.IndexOf(',') > -1)
                    {
                        fh2 = fh2.Substring(0, fh2.IndexOf(','));
                        fh = fontname.Substring(fontname.IndexOf(',') + 1).ToLower();
                    }
                    // A hyphen splits off the style too. "TimesNewRoman-BoldItalic" gives fh2
                    // "timesnewroman" and fh "bolditalic".
                    if (fh2.IndexOf('-') > -1)
                    {
                        fh2 = fh2.Substring(0, fh2.IndexOf('-'));
                        fh = fontname.Substring(fontname.IndexOf('-') + 1).ToLower();
                    }
                    if (fh2.IndexOf('~') > -1) fh2 = fh2.Substring(0, fh2.IndexOf('~'));
                    // Condensed Helvetica maps to Arial Narrow, and any Courier variant to
                    // "courier" so the substring search finds the Courier family.
                    if (PdfValueParser.FastIndexOf(fh2, "helvetica") > -1 && PdfValueParser.FastIndexOf(fh, "condensed") > -1)
                    {
                        fh2 = "arial"; fh = "narrow";
                    }
                    else if (PdfValueParser.FastIndexOf(fh2, "courier") > -1)
                    {
                        fh2 = "courier";
                    }
                    if (a.Font.Dictionary["/Encoding"] == "/UniKS-UCS2-H") // korean language font
                        fh2 = "Malgun Gothic";
                    // For embedded fonts whose face did not load, substring matches are tried
                    // first, then the same search ignoring "mt" and "md" in both names.
                    if (fontcode > 0)
                    {
                        foreach (FontFamily font in fontRegistry.jfa.Families)
                        {
                            string fn = font.GetName(0).ToLower();
                            fn = fn.Replace(" ", "");
                            if (PdfValueParser.FastIndexOf(fn, fh2) > -1) { ff = font; break; }
                        }
                        if (ff == null)
                        {
                            foreach (FontFamily font in fontRegistry.jfa.Families)
                            {
                                string fn = font.GetName(0).ToLower();
                                fn = fn.Replace(" ", "");
                                if (PdfValueParser.FastIndexOf(fn.Replace("mt", "").Replace("md", ""), fh2.Replace("mt", "").Replace("md", "")) > -1) { ff = font; break; }
                            }
                        }
                    }
                    // The remaining searches run in order, and the first hit wins: exact name,
                    // then name plus style, then plain substring, then a family name that prefixes
                    // fh2.
                    if (ff == null)
                    {
                        foreach (FontFamily font in fontRegistry.jfa.Families)
                        {
                            string fn = font.GetName(0).ToLower();
                            fn = fn.Replace(" ", "");
                            if (fn == fh2) { ff = font; break; }
                        }
                    }
                    if (ff == null)
                    {
                        foreach (FontFamily font in fontRegistry.jfa.Families)
                        {
                            string fn = font.GetName(0).ToLower();
                            fn = fn.Replace(" ", "");
                            if (PdfValueParser.FastIndexOf(fn, fh2) > -1 && PdfValueParser.FastIndexOf(fn, fh) > -1) { ff = font; break; }
                        }
                    }
                    if (ff == null)
                    {
                        foreach (FontFamily font in fontRegistry.jfa.Families)
                        {
                            string fn = font.GetName(0).ToLower();
                            fn = fn.Replace(" ", "");
                            if (PdfValueParser.FastIndexOf(fn, fh2) > -1) { ff = font; break; }
                        }
                    }
                    if (ff == null)
                    {
                        foreach (FontFamily font in fontRegistry.jfa.Families)
                        {
                            string fn = font.GetName(0).ToLower();
                            fn = fn.Replace(" ", "");
                            if (fn != "" && fh2.StartsWith(fn)) { ff = font; break; }
                        }
                    }
                }
                // When no family matches, DecoderSupport.ghk() selects a Helvetica substitute on
                // the TrueType path. Otherwise Malgun Gothic is used for Korean encodings and
                // Arial for the rest.
                if (ff == null)
                {
                    if (DecoderSupport.ghk())
                    {
                        trFont = true;
                        fontSubst = "Helvetica";
                    }
                    else
                    {
                        if (a.Font.Dictionary["/Encoding"] == "/UniKS-UCS2-H") // korean language font
                            ff = FindFamily(fontRegistry.jfa.Families, "malgun gothic");
                        if (ff == null)
                            ff = FindFamily(fontRegistry.jfa.Families, "arial");
                    }
                }
                if (lib == null) lib = new Library();
                // Builds the face for this font key once. It comes from the system font file gnd
                // finds for the family and style, or from a bundled Roboto resource chosen by
                // style when gnd returns "". A named file that does not exist throws
                // ContentParseException.
                if (!fontRegistry.jey.jff(a.Font.aoyw))
                {
                    bool fb = (PdfValueParser.FastIndexOf(fh, "bold") > -1);
                    bool fi = (PdfValueParser.FastIndexOf(fh, "italic") > -1);
                    string fontfile = ff != null ? PdfValueParser.gnd(ff.Name, fb, fi) : "";
                    Face face2 = null;
                    if (fontfile == "")
                    {
                        string fontfile2;
                        if (fb && fi) fontfile2 = ".Roboto-BoldItalic.ttf";
                        else
                        {
                            if (fb) fontfile2 = ".Roboto-Bold.ttf";
                            else if (fi) fontfile2 = ".Roboto-Italic.ttf";
                            else fontfile2 = ".Roboto-Regular.ttf";
                        }
                        // Resource names are the executing assembly's name plus the suffix.
                        // "bolditalic" in fh selects ".Roboto-BoldItalic.ttf".
                        string assembly = Assembly.GetExecutingAssembly().GetName().Name;
                        byte[] fontData = PdfValueParser.gna(assembly + fontfile2);
                        face2 = new Face(lib, fontData, 0);
                    }
                    else
                    {
                        if (File.Exists(fontfile))
                            face2 = new Face(lib, fontfile, 0);
                        else
                            throw new ContentParseException(string.Format("font file {0} not found", fontfile));
                    }
                    fontRegistry.jey.Add(a.Font.aoyw, face2);
                }
                cff = fontRegistry.jey.GetFont(a.Font.aoyw);
            }
        }

        // scalewidth is the height-to-width ratio from GetFontExtents. pointsize 12 and heightch
        // 18 give 1.5, which stretches glyphs vertically in SetCharSize.
        GetFontExtents(a, out pointsize, out heightch);
		widthch = pointsize;
		scalewidth = heightch / pointsize;
		carx = 1;
		FontStyle fs = FontStyle.Regular;
		// Still without a face, typically when system fonts are mapped by name, the style comes
		// from the font's flags and any bold or italic in fh; fh's words take precedence.
		if (cff == null)
		{
            foreach (PdfValueParser.FontFlag flag in Enum.GetValues(typeof(PdfValueParser.FontFlag)))
			{
				if (!PdfValueParser.gnv(a.Font, flag))
					continue;
				if (flag == PdfValueParser.FontFlag.ForceBold)
					fs |= FontStyle.Bold;
				if (flag == PdfValueParser.FontFlag.Italic)
					fs |= FontStyle.Italic;
			}
			if (PdfValueParser.FastIndexOf(fh, "bold") > -1 && PdfValueParser.FastIndexOf(fh, "italic") > -1)
				fs = FontStyle.Bold | FontStyle.Italic;
			else if (PdfValueParser.FastIndexOf(fh, "bold") > -1)
				fs = FontStyle.Bold;
			else if (PdfValueParser.FastIndexOf(fh, "italic") > -1)
				fs = FontStyle.Italic;

            // If the chosen style is missing from the family, Bold, Italic and then Bold|Italic
            // are tried in that order, and the last available one is kept.
            if ((!ff.IsStyleAvailable(fs)) && ff.IsStyleAvailable(FontStyle.Bold))
				fs = FontStyle.Bold;
            if ((!ff.IsStyleAvailable(fs)) && ff.IsStyleAvailable(FontStyle.Italic))
                fs = FontStyle.Italic;
            if ((!ff.IsStyleAvailable(fs)) && ff.IsStyleAvailable(FontStyle.Bold | FontStyle.Italic))
                fs = FontStyle.Bold | FontStyle.Italic;

            if (lib == null) lib = new Library();
            if (!fontRegistry.jey.jff(a.Font.aoyw))
            {
                // FontStyle bit 1 is Bold and bit 2 is Italic, which pick the style variant of the
                // family's font file.
                string fontfile = PdfValueParser.gnd(ff.Name, ((int)fs & 1) == 1, ((int)fs & 2) == 2);
                Face face2 = new Face(lib, fontfile, 0);
                int pointinternal = (int)widthch;
                // A width of 0 in SetCharSize tells FreeType to use the height for both, so the
                // glyph is sized by the integer part of widthch.
                face2.SetCharSize((Fixed26Dot6)0, (Fixed26Dot6)pointinternal, 0, 96);
                fontRegistry.jey.Add(a.Font.aoyw, face2);
            }
			cff = fontRegistry.jey.GetFont(a.Font.aoyw);
		}

		Matrix3 ctm = a.Transform.newCopy();
		// Vertical fonts shift the start back by half the scaled average width and down by 0.7
		// times hut, so the glyph is centred on the column.
		if (a.Font.IsVertical)
		{
			double bla1 = Math.Round(1 / a.Font.FontMatrix[0, 0], 4);
			double ctmv = (a.Style.hus * (a.Font.AverageWidth / bla1) * (a.Style.hup / 100)) / 2;
			ctm = ctm.hkc(-ctmv, -a.Style.hut * 0.7);
		}
        // A font matrix with unit diagonal entries (absolute value 1) is folded into the pen
        // matrix here. Other matrices reach glyph size only through GetFontExtents.
        if (Math.Abs(a.Font.FontMatrix[0, 0]) == 1 && Math.Abs(a.Font.FontMatrix[1, 1]) == 1)
            ctm = a.Font.FontMatrix * ctm;
        // A negative hus mirrors both axes, so the later advance with a positive width moves the
        // pen in the mirrored direction.
        if (a.Style.hus < 0)
		{
			Matrix3 tmr = new Matrix3();
			tmr[0, 0] = -1;
			tmr[0, 1] = 0;
			tmr[1, 0] = 0;
			tmr[1, 1] = -1;
			ctm = tmr * ctm;
		}
		double ylift = 0;
		double xlift = 0;

		// trunc is FirstChar - 1, or 0 when FirstChar is -1. It offsets character codes in the CID
		// charmap fallback, and Type0 fonts recompute it from their descendant.
		trunc = (uint)(a.Font.FirstChar == -1 ? 0 : a.Font.FirstChar - 1);
		// The total width only decides below whether a run whose widths are all zero should
		// advance by hus instead.
		double txlen = 0;
		for (int i = 0; i < a.CharWidths.Count; i++)
        {
            txlen += a.CharWidths[i];
        }
		// Each iteration handles one character. The loop stops early when RawBytes has fewer
		// entries than CharWidths.
		for (int i = 0; i < a.CharWidths.Count; i++)
		{
			if (i >= a.RawBytes.Count)
				break;

            char ch;
            // Faces marked trFont are addressed by raw byte codes. Other faces use the decoded
            // text character, falling back to the raw byte past the text's end.
            if (i < a.Text.Length)
                ch = trFont ? Convert.ToChar(a.RawBytes[i]) : a.TextBuilder[i];
            else
                ch = Convert.ToChar(a.RawBytes[i]);

            // ctm2 keeps the pen position before this character's advance, and the glyph is drawn
            // there.
            Matrix3 ctm2 = ctm.newCopy();
			// A width of -1 counts as zero, and negative widths are used as their absolute value.
			// Two fonts get AverageWidth scaled by hus and the font matrix when their width is
			// zero or, for ZapfDingbats, not positive.
			double scx = a.CharWidths[i] == -1 ? 0 : Math.Abs(a.CharWidths[i]);
            if (a.Font.PostScriptName == "/HYGoThic-Medium" && a.CharWidths[i] == 0 || a.Font.PostScriptName == "ZapfDingbats" && a.CharWidths[i] <= 0)
                scx = a.Font.AverageWidth * a.Style.hus * a.Font.FontMatrix[0, 0];
			FontType ft = a.Font.Type;
			if (txlen == 0 && scx == 0 && ft != FontType.Type3)
				scx = a.Style.hus;
			double txc = 0;
			double tyc = 0;
			// The pen advances by the width less hun. A negative hup reverses the direction, and
			// vertical fonts move along y. Width 6 with hun 0 on a horizontal font moves x by 6.
			if (a.Style.hup < 0)
			{
				if (a.Font.IsVertical)
					tyc = scx + a.Style.hun;
				else
					txc = -scx - a.Style.hun;
			}
            else
            {
                if (a.Font.IsVertical)
                    tyc = -scx + a.Style.hun;
                else
                    txc = scx - a.Style.hun;
            }
            ctm = ctm.hkc(txc, tyc);
			if (ft == FontType.Type0)
			{
				if (a.Font.DescendantFont != null)
				{
					ft = a.Font.DescendantFont.Type;
					trunc = (uint)(a.Font.DescendantFont.FirstChar == -1 ? 0 : a.Font.DescendantFont.FirstChar - 1);
				}
				else
				{
					trunc = 0;
				}
			}
			if (fontSubst.Length > 0)
				ft = FontType.TrueType;
			// When a CID font's run has two raw bytes per width, the character is read as a
			// big-endian UTF-16 unit. Bytes 0x00 0x41 give 'A'.
			if ((ft == FontType.CIDFontType2 || ft == FontType.CIDFontType0) && a.CharWidths.Count * 2 == a.RawBytes.Count)
			{
				byte[] b3 = new byte[] { a.RawBytes[i*2], a.RawBytes[i*2+1] };
                ch = System.Text.Encoding.BigEndianUnicode.GetString(b3)[0];
			}
            GlyphSlot glyph = null;
            // Type3 glyphs are small content streams. The glyph procedure's object is wrapped as
            // /Contents and run through a fresh AnnotationFactory with Transform times the scaled
            // font matrix, placed at pen position ctm2. Each resulting item is then drawn here
            // with its own saved and restored clip.
            if (ft == FontType.Type3)
            {
                if (a.Font.GlyphNames[(object)Convert.ToInt32(a.RawBytes[i])] != null)
                {
                    int byteInDecimal = (int)a.Font.CharProcs[a.Font.GlyphNames[(object)Convert.ToInt32(a.RawBytes[i])]];
                    List<TextRun2> more = null;
                    AnnotationFactory p = new AnnotationFactory(SourcePath, false, Rotation, Width, Height, BoundHeight, OriginX, ExtentX, OriginY, ExtentY, HorizontalScale, ScaleY, ScaleBaseValue, false);
                    PdfDictionary2 d = new PdfDictionary2("<</Resources <<>>>>");
                    d.Add("/Contents", ("[" + byteInDecimal + " 0 obj]"));
                    Matrix3 ctmt = a.Transform.newCopy();
                    Matrix3 ctm3 = a.Font.FontMatrix.newCopy();
                    ctm3[0, 0] *= (a.Style.hus * (a.Style.hup / 100));
                    ctm3[1, 1] *= a.Style.hus;

                    float[] mb = a.Font.FontBBox;
                    Matrix3 flip2 = new Matrix3();
                    // When the font's bounding box is inverted and the font matrix's apek is -180,
                    // both axes are flipped, both for the glyph matrix and for every item the
                    // procedure yields.
                    if (mb != null && mb[1] > mb[3] && a.Font.FontMatrix.apek == -180)
                    {
                        flip2[0, 0] = -1;
                        flip2[1, 1] = -1;
                        ctm3 *= flip2;
                    }
                    ctmt *= ctm3;

                    // For any matrix other than a pure unit scale, the glyph origin is the font
                    // matrix's translation plus the pen position; a unit matrix uses the pen
                    // position alone.
                    if (!(Math.Abs(ctm3[0, 0]) == 1 && Math.Abs(ctm3[1, 1]) == 1 && ctm3[0, 1] == 0 && ctm3[1, 0] == 0))
                    {
                        ctmt[2, 0] = ctm3.apeg + ctm2.apeg;
                        ctmt[2, 1] = ctm3.apeh + ctm2.apeh;
                    }
                    else
                    {
                        ctmt[2, 0] = ctm2.apeg;
                        ctmt[2, 1] = ctm2.apeh;
                    }
                    p.PreserveLineState = true;
                    // hkg, given the bounds and the negated page Rotation, is applied to the glyph
                    // matrix before extraction so the procedure's items come out in the page's
                    // rotated frame.
                    ctmt = ctmt.hkg(BoundWidth, BoundHeight, -1 * Rotation);
                    more = p.ExtractContentCore(ref d, ref Source, false, ctmt, a.Paint.hil, a.Paint.him, false, new AnnotationFactory.AnnotationCallback(RenderChildren), null);
                    Region clipSave = null;
                    foreach (TextRun2 kk in more)
                    {
                        if (mb != null && mb[1] > mb[3] && a.Font.FontMatrix.apek == -180)
                        {
                            kk.Transform = flip2 * kk.Transform;
                        }
                        // The current clip is copied before each child. ApplyClip may narrow it,
                        // and a child that returns false is skipped.
                        clipSave = new Region(bg.Clip.GetRegionData());
                        if (!ApplyClip(kk, clipPath, bg))
                            continue;
                        if (!kk.IsSegment)
                            DrawText(kk, ref bg, bmp);
                        else if (kk.Index < 0)
                            DrawVector(kk, ref bg, null);
                        else if (ctm[0, 0] * ctm[1, 1] <= 0)
                            ctm = ctm.hkd(-a.CharAdjustments[i] * 2);
                        bg.ResetTransform();
                        bg.Clip = clipSave;
                    }
                }
			}
            else
            {
                // For every other font type a glyph slot is looked up in the face, trying
                // successively broader charmaps and code interpretations until one yields a glyph.
                int numofcharmaps = cff.CharmapsCount;
                int icharmap = 0;
                CharMap[] charmaps = cff.CharMaps;
                char ich = ch;
                // Type1 faces are sized with a 0.75 factor. Lookup tries, in order: two-byte codes
                // through GetUnicodeChar, names from CharCodeNames, a Unicode or Adobe charmap,
                // the font's glyph names, and finally every charmap in turn. Spaces skip the
                // charmap searches.
                if (ft == FontType.Type1 || ft == FontType.MMType1 || ft == FontType.Type1C)
                {
                    cff.SetCharSize(new Fixed26Dot6(widthch * carx * 0.75), new Fixed26Dot6(widthch * scalewidth * 0.75), 96, 96);
                    glyph = null;
                    ich = ch;
                    ch = a.Font.GetUnicodeChar(ch);
                    if (a.CharWidths.Count * 2 == a.RawBytes.Count)
                    {
                        // Two raw bytes per width form one big-endian code. 0x01 0x02 gives 258
                        // before mapping to Unicode.
                        uint num = (uint)a.RawBytes[i * 2] << 8;
                        num |= a.RawBytes[i * 2 + 1];
                        ch = a.Font.GetUnicodeChar((char)num);
                        glyph = GlyphLoader.getGlyphSlot(ch, cff, null);
                    }
                    else if (a.Font.CharCodeNames != null && a.Font.CharCodeNames[(object)Convert.ToInt32(ich)] != null)
                    {
                        object s2 = a.Font.CharCodeNames[(object)Convert.ToInt32(ich)];
                        if (s2.GetType() == typeof(byte[]))
                            ch = System.Text.Encoding.BigEndianUnicode.GetString((byte[])s2)[0];
                        else
                            glyph = GlyphLoader.getGlyphSlot((string)s2, cff);
                    }

                    // With no charmap selected, the face is searched for a
                    // PlatformId.Microsoft/MicrosoftUnicode charmap first. Failing that it looks
                    // for an Adobe-platform one, and the lookup uses whichever is current.
                    if (glyph == null && numofcharmaps > 0 && a.TextBuilder[i] != ' ')
                    {
                        bool charmapFoundUnicode = false;
                        if (cff.CharMap != null)
                        {
                            if (charmaps[icharmap].PlatformId == PlatformId.Microsoft && charmaps[icharmap].EncodingId == EncodingId.MicrosoftUnicode)
                                charmapFoundUnicode = true;
                        }
                        else
                        {
                            while (glyph == null && icharmap < numofcharmaps)
                            {
                                cff.SetCharmap(charmaps[icharmap]);
                                if (charmaps[icharmap].PlatformId == PlatformId.Microsoft && charmaps[icharmap].EncodingId == EncodingId.MicrosoftUnicode)
                                {
                                    icharmap++;
                                    charmapFoundUnicode = true;
                                    break;
                                }
                                icharmap++;
                            }
                            while (glyph == null && icharmap < numofcharmaps && !charmapFoundUnicode)
                            {
                                cff.SetCharmap(charmaps[icharmap]);
                                if (charmaps[icharmap].PlatformId == PlatformId.Adobe)
                                    break;
                                icharmap++;
                            }
                            if (icharmap >= numofcharmaps)
                                icharmap--;
                            if (charmaps[icharmap].PlatformId == PlatformId.Adobe)
                                glyph = GlyphLoader.getGlyphSlot(ch, cff, null);
                            else
                            {
                                while (glyph == null && icharmap < numofcharmaps)
                                {
                                    cff.SetCharmap(charmaps[icharmap]);
                                    if (charmaps[icharmap].PlatformId == PlatformId.Microsoft && charmaps[icharmap].EncodingId == EncodingId.MicrosoftUnicode)
                                        break;
                                    icharmap++;
                                }
                                if (charmaps[icharmap].PlatformId == PlatformId.Microsoft && charmaps[icharmap].EncodingId == EncodingId.MicrosoftUnicode)
                                    glyph = GlyphLoader.getGlyphSlot(ch, cff, null);
                            }
                        }
                    }

                    if ((cff.CharMap != null || numofcharmaps == 0) && glyph == null && a.TextBuilder[i] != ' ')
                    {
                        if (a.Font.GlyphNames[(object)Convert.ToInt32(ch)] != null)
                            glyph = GlyphLoader.getGlyphSlot((string)a.Font.GlyphNames[(object)Convert.ToInt32(ch)], cff);
                        if (cff.CharMap != null && cff.CharMap.PlatformId == PlatformId.Microsoft && cff.CharMap.EncodingId == EncodingId.MicrosoftUnicode)
                            glyph = GlyphLoader.getGlyphSlot(ch, cff, null);
                        else
                            glyph = GlyphLoader.getGlyphSlot(ich, cff, null);
                        // A glyph found through this path clears the font's hasEmbeddedData, so
                        // the embedded-data fallbacks are skipped for later runs using this font.
                        if (glyph != null)
                            a.Font.hasEmbeddedData = false;
                    }
                    // Last resort for Type1: every charmap is tried in order with the Unicode
                    // character.
                    if (glyph == null && numofcharmaps > 0 && a.TextBuilder[i] != ' ')
                    {
                        icharmap = 0;
                        while (glyph == null && icharmap < numofcharmaps)
                        {
                            cff.SetCharmap(charmaps[icharmap]);
                            glyph = GlyphLoader.getGlyphSlot(ch, cff, null);
                            icharmap++;
                        }
                    }
                }
                else if (ft == FontType.CIDFontType0 || ft == FontType.CIDFontType2)
                {
                    // CID fonts: the CID is one raw byte, or two bytes big-endian when there are
                    // twice as many bytes as widths. A CIDToGIDMap, taken from the font or its
                    // descendant, maps it to a glyph index.
                    cff.SetCharSize(new Fixed26Dot6(widthch * carx * 0.75), new Fixed26Dot6(widthch * scalewidth * 0.75), 96, 96);
                    glyph = null;
                    uint cid = 0;
                    if (a.CharWidths.Count * 2 == a.RawBytes.Count)
                    {
                        cid = (uint)a.RawBytes[i * 2] << 8;
                        cid |= a.RawBytes[i * 2 + 1];
                    }
                    else
                    {
                        cid = a.RawBytes[i];
                    }
                    PdfDictionary3 cidMap = a.Font.CidToGidMap;
                    if (cidMap == null && a.Font.DescendantFont != null)
                        cidMap = a.Font.DescendantFont.CidToGidMap;
                    if (cidMap != null)
                    {
                        uint gid = 0;
                        // Each CID has a two-byte big-endian entry in the map stream. CID 5 reads
                        // bytes 10 and 11; a CID past the end of the map is used directly as the
                        // glyph index.
                        long pos = cid * 2u;
                        if (pos < cidMap.aoyy.Length - 1)
                        {
                            gid = (uint)cidMap.aoyy[pos] << 8;
                            gid |= cidMap.aoyy[pos + 1];
                        }
                        else
                            gid = cid;
                        glyph = GlyphLoader.getGlyphSlot(gid, cff);
                        if (glyph == null)
                            glyph = GlyphLoader.getGlyphSlot((char)cid, cff, null);
                    }
                    else
                    {
                        if (cid != 0)
                        {
                            // These named fonts and the UniCNS-UTF16 and UniKS-UCS2 encodings are
                            // looked up by text character. CID 32 also forces a space into the
                            // run's text.
                            if (a.Font.PostScriptName == "/AdobeMyungjoStd-Medium" || a.Font.PostScriptName == "/HYGoThic-Medium" || a.Font.Dictionary["/Encoding"].IndexOf("/UniCNS-UTF16") == 0 || a.Font.Dictionary["/Encoding"].IndexOf("/UniKS-UCS2") == 0)
                            {
                                glyph = GlyphLoader.getGlyphSlot(ch, cff, null);
                                if (cid == 32)
                                    a.TextBuilder[i] = ' ';
                            }
                            else if (a.Font.PostScriptName == "/STSong-Light")
                            {
                                glyph = GlyphLoader.getGlyphSlot(Convert.ToChar(cid), cff, null);
                            }
                            else
                            {
                                // Other fonts map the raw code through their CMaps. A two-byte
                                // result is read big-endian as the glyph index, a one-byte result
                                // directly.
                                ByteBuffer mapped;
                                if (a.CharWidths.Count * 2 == a.RawBytes.Count)
                                    mapped = a.Font.ConvertWithCMaps(a.RawBytes.GetRange(i * 2, 2).ToArray());
                                else
                                    mapped = a.Font.ConvertWithCMaps(a.RawBytes.GetRange(i, 1).ToArray());
                                if (mapped != null)
                                {
                                    uint gid = mapped.Data[0];
                                    if (mapped.Data.Length > 1)
                                    {
                                        gid = (uint)mapped.Data[0] << 8;
                                        gid |= mapped.Data[1];
                                    }
                                    glyph = GlyphLoader.getGlyphSlot(gid, cff);
                                }
                            }
                        }
                        // The CID is used directly as the glyph index when nothing matched, except
                        // for spaces with a primary CMap and for the named fonts handled above.
                        if (glyph == null && (a.Text[i] != ' ' || a.Font.PrimaryCMap == null) && a.Font.PostScriptName != "/AdobeMyungjoStd-Medium" && a.Font.PostScriptName != "/HYGoThic-Medium" && a.Font.Dictionary["/Encoding"].IndexOf("/UniCNS-UTF16") == -1)
                        {
                            glyph = GlyphLoader.getGlyphSlot(cid, cff);
                        }
                    }
                    char textch = a.Text[i];
                    // Faces without charmaps try the CID as a character, then the text characters.
                    if (glyph == null && numofcharmaps == 0 && textch != ' ')
                    {
                        glyph = GlyphLoader.getGlyphSlot((char)cid, cff, null);
                        if (glyph == null && a.TextBuilder[i] != ' ')
                            glyph = GlyphLoader.getGlyphSlot(ch, cff, null);
                        if (glyph == null && a.TextBuilder[i] != ' ')
                            glyph = GlyphLoader.getGlyphSlot(a.TextBuilder[i], cff, null);
                    }
                    if (textch != ' ' && glyph == null)
                    {
                        if (charmaps != null && charmaps[icharmap].PlatformId == PlatformId.Microsoft && charmaps[icharmap].EncodingId == EncodingId.MicrosoftUnicode)
                        {
                            glyph = GlyphLoader.getGlyphSlot(cid, cff);
                            if (glyph == null)
                                glyph = GlyphLoader.getGlyphSlot((char)cid, cff, null);
                        }
                        else
                            glyph = GlyphLoader.getGlyphSlot(Convert.ToChar(cid), cff, null);
                        if (glyph == null && a.TextBuilder[i] != ' ')
                            glyph = GlyphLoader.getGlyphSlot(ch, cff, null);
                    }
                    // Each charmap whose platform is not 0 is tried with the character code plus
                    // trunc.
                    if (glyph == null && numofcharmaps > 0 && textch != ' ')
                    {
                        while (glyph == null && icharmap < numofcharmaps)
                        {
                            if ((ushort)charmaps[icharmap].PlatformId != 0)
                            {
                                cff.SetCharmap(charmaps[icharmap]);
                                glyph = GlyphLoader.getGlyphSlot(Convert.ToUInt32(ch) + trunc, cff);
                            }
                            icharmap++;
                        }
                    }
                    // Last resort: glyph indexes are walked while loadable glyphs are counted down
                    // from the character code, so code 3 selects the third glyph that loads.
                    if (glyph == null && a.Font.hasEmbeddedData && textch != ' ')
                    {
                        int count = cff.GlyphCount;
                        uint remaining = ch;
                        for (int n = 0; n < count; n++)
                        {
                            glyph = GlyphLoader.getGlyphSlot((uint)n, cff);
                            if (glyph != null)
                                remaining--;
                            if (remaining == 0)
                                break;
                        }
                    }
                }
                else
                {
                    // TrueType and substituted fonts: a charmap is selected first and the face is
                    // sized with a 0.72 factor. CharCodeNames may then turn the code into a
                    // Unicode character or a glyph name; otherwise the font's Unicode mapping is
                    // applied.
                    glyph = null;
                    icharmap = GlyphLoader.FaceSetCharmap(cff, charmaps, icharmap);
                    cff.SetCharSize(new Fixed26Dot6(widthch * carx * 0.72f), new Fixed26Dot6(widthch * scalewidth * 0.72f), 96, 96);
                    if (a.Font.CharCodeNames != null && a.Font.CharCodeNames.Count > 0)
                    {
                        var num2 = 0;
						if (a.CharWidths.Count == a.RawBytes.Count)
						{
							num2 = a.RawBytes[i];
						}
						else if ((a.CharWidths.Count * 2) == a.RawBytes.Count)
                        {
                            // Two raw bytes are assembled high byte first. 0x01 0x02 is stored as
                            // {0x02, 0x01, 0, 0}, which BitConverter reads little-endian as 258.
                            var b3 = new byte[] { a.RawBytes[i * 2 + 1], a.RawBytes[i * 2], 0, 0 };
                            num2 = BitConverter.ToInt32(b3, 0);
                        }

                        object s = a.Font.CharCodeNames[(object) num2];
                        if (s != null)
						{
                            if (s.GetType().Equals (typeof (byte [])))
                                ch = System.Text.Encoding.BigEndianUnicode.GetString((byte[]) s)[0];
                            else if (a.TextBuilder[i] != ' ')
                                glyph = GlyphLoader.getGlyphSlot((string) s, cff);
						}
                        else
                        {
                            ch = a.Font.GetUnicodeChar(ch);
                        }
                    }
                    else
                    {
                        ch = a.Font.GetUnicodeChar (ch);
                    }
                    // For substituted fonts, Unicode, Mac Roman and platform 0 / encoding 3
                    // charmaps take the Unicode character; any other charmap takes the original
                    // code ich.
                    if (glyph == null && fontSubst.Length > 0 && a.TextBuilder[i] != ' ')
                    {
                        while (glyph == null && icharmap < numofcharmaps)
                        {
                            cff.SetCharmap(charmaps[icharmap]);
                            if ((charmaps[icharmap].PlatformId == PlatformId.Microsoft && charmaps[icharmap].EncodingId == EncodingId.MicrosoftUnicode) ||
                                (charmaps[icharmap].PlatformId == PlatformId.Macintosh && charmaps[icharmap].EncodingId == EncodingId.MacintoshRoman) ||
                                ((ushort)charmaps[icharmap].PlatformId == 0 && (ushort)charmaps[icharmap].EncodingId == 3))
                                glyph = GlyphLoader.getGlyphSlot(ch, cff, null);
                            else
                                glyph = GlyphLoader.getGlyphSlot(ich, cff, null);
                            icharmap++;
                        }
                    }

                    // Still unresolved: a /ToUnicode font is looked up with its /BaseFont name.
                    // WinAnsi fonts walk the charmaps, with special handling when FontFlags bit 32
                    // is set.
                    if (glyph == null)
                    {
                        icharmap = 0;
                        if (a.Font.Dictionary["/ToUnicode"] != null)
                        {
                            glyph = GlyphLoader.getGlyphSlot(ich, cff, a.Font.Dictionary["/BaseFont"]);
                        }
                        else if (a.Font.Dictionary["/Encoding"] == "/WinAnsiEncoding" && numofcharmaps > 0)
                        {
                            while (icharmap < numofcharmaps)
                            {
                                icharmap = GlyphLoader.FaceSetCharmap(cff, charmaps, icharmap);
                                if ((ushort)charmaps[icharmap].PlatformId == 0 && (ushort)charmaps[icharmap].EncodingId == 3 && (a.Font.FontFlags & 32) == 32)
                                {
                                    glyph = GlyphLoader.getGlyphSlot(ich, cff, null);
                                    if (glyph != null)
                                    {
                                        break;
                                    }
                                }
                                else if (charmaps[icharmap].PlatformId == PlatformId.Macintosh && charmaps[icharmap].EncodingId == EncodingId.MacintoshRoman && ich != ' ')
                                {
                                    if ((a.Font.FontFlags & 32) == 32)
                                    {
                                        // With flag 32 on a Mac Roman charmap, the search starts
                                        // at the code plus one and scans upward to 256 for a
                                        // mapped index, ending at the last glyph. For 'A' (65) it
                                        // starts at 66.
                                        uint idx = Convert.ToUInt32(ich) + 1;
                                        uint index = cff.GetCharIndex(idx);
                                        while (index == 0 && idx < 256)
                                        {
                                            idx++;
                                            index = cff.GetCharIndex(idx);
                                        }
                                        if (index == 0)
                                            index = (uint)(cff.GlyphCount - 1);
                                        glyph = GlyphLoader.getGlyphSlot(index, cff);
                                    }
                                    else
                                    {
                                        glyph = GlyphLoader.getGlyphSlot(ich, cff, null);
                                    }
                                }
                                else if (charmaps[icharmap].PlatformId == PlatformId.Microsoft && charmaps[icharmap].EncodingId == EncodingId.MicrosoftUnicode)
                                {
                                    glyph = GlyphLoader.getGlyphSlot(ich, cff, null);
                                }
                                icharmap++;
                            }
                            icharmap = 0;
                        }

                        // After the walk, index 0 of the charmaps decides between the Unicode
                        // character and the original code.
                        if (glyph == null && charmaps[icharmap].PlatformId == PlatformId.Microsoft && charmaps[icharmap].EncodingId == EncodingId.MicrosoftUnicode)
                            glyph = GlyphLoader.getGlyphSlot(ch, cff, null);
                        else if (glyph == null)
                        {
                            glyph = GlyphLoader.getGlyphSlot(ich, cff, null);
                        }
                    }
                    // For fonts other than the standard ones, Unicode charmaps are retried first.
                    // Mac Roman and symbol charmaps follow, and under WinAnsi they use the index
                    // of the code plus one.
                    if (glyph == null && numofcharmaps > 0 && a.TextBuilder[i] != ' ' && !a.Font.IsStandardFont)
                    {
                        icharmap = 0;
                        while (glyph == null && icharmap < numofcharmaps)
                        {
                            cff.SetCharmap(charmaps[icharmap]);
                            if (charmaps[icharmap].PlatformId == PlatformId.Microsoft && charmaps[icharmap].EncodingId == EncodingId.MicrosoftUnicode)
                                glyph = GlyphLoader.getGlyphSlot(ch, cff, null);
                            icharmap++;
                        }
                        icharmap = 0;
                        while (glyph == null && icharmap < numofcharmaps)
                        {
                            cff.SetCharmap(charmaps[icharmap]);
                            if (charmaps[icharmap].PlatformId == PlatformId.Macintosh && charmaps[icharmap].EncodingId == EncodingId.MacintoshRoman)
                            {
                                if (a.Font.Dictionary["/Encoding"] == "/WinAnsiEncoding")
                                {
                                    uint idx = cff.GetCharIndex(Convert.ToUInt32(ich) + 1);
                                    glyph = GlyphLoader.getGlyphSlot(idx, cff);
                                }
                                else
                                    glyph = GlyphLoader.getGlyphSlot(ich, cff, null);
                            }
                            else if (charmaps[icharmap].PlatformId == PlatformId.Microsoft && charmaps[icharmap].EncodingId == EncodingId.MicrosoftSymbol)
                            {
                                if (a.Font.Dictionary["/Encoding"] == "/WinAnsiEncoding")
                                {
                                    uint idx = cff.GetCharIndex(Convert.ToUInt32(ich) + 1);
                                    glyph = GlyphLoader.getGlyphSlot(idx, cff);
                                }
                                else
                                    glyph = GlyphLoader.getGlyphSlot(ich, cff, null);
                            }
                            icharmap++;
                        }
                    }

                    if (glyph == null && a.Font.Type == FontType.TrueType)
                    {
                        // maybe encoding wasn't specified, default look for unicode glyph
                        glyph = GlyphLoader.getGlyphSlot((char)(0xF000 + ch), cff, null);
                        // For 'A' (0x41) the lookup above tried U+F041. A hit sets isStyleCached
                        // on the font.
                        if (glyph != null)
                            a.Font.isStyleCached = true;
                    }

                    // Embedded fonts can still be matched through the font's own code tables.
                    // findIndex maps the raw code, and GetCharCode maps the character when a
                    // pending value is present or findIndex found nothing.
                    if (glyph == null && a.Font.hasEmbeddedData && a.TextBuilder[i] != ' ' && !a.Font.IsStandardFont)
                    {
                        byte[] ba = null;
                        uint pch = 0;
                        if (a.RawBytes.Count != a.CharWidths.Count * 2)
                            pch = Convert.ToUInt32(a.RawBytes[i]);
                        else
                        {
                            ba = new byte[4];
                            ba[0] = a.RawBytes[i * 2];
                            ba[1] = a.RawBytes[i * 2 + 1];
                            Array.Reverse(ba);
                            pch = BitConverter.ToUInt32(ba, 0);
                        }

                        uint idx = GlyphLoader.findIndex(pch, cff);
                        if (a.Font.GetPendingValue() == 0 && idx != 0)
                            glyph = GlyphLoader.getGlyphSlot(idx, cff);
                        else
                        {
                            idx = a.Font.GetCharCode(ch);
                            if (idx != 0)
                                glyph = GlyphLoader.getGlyphSlot(idx, cff);
                            else
                            {
                                uint nextindex = a.Font.GetPendingValue();
                                if (glyph != null)
                                    a.Font.MapCharCode(ch, nextindex);
                            }
                        }
                        if (glyph == null && a.TextBuilder[i] != ' ' && !a.Font.IsStandardFont
                            && (a.Font.Dictionary["/ToUnicode"] != null || a.Font.Dictionary["/Encoding"] != null)
                            && !a.Font.hasEmbeddedData)
                        {
                            ich = ' ';
                            ch = ' ';
                        }
                    }
                }

				if (glyph != null)
				{
					// InvertColors XORs only the RGB bits, so alpha stays unchanged. Pure red
					// FF0000 becomes 00FFFF.
					Color col2 = a.Paint.hil;
					Color col = a.Paint.him;
					if (InvertColors)
					{
						col2 = Color.FromArgb(col2.ToArgb() ^ 0xffffff);
						col = Color.FromArgb(col.ToArgb() ^ 0xffffff);
					}

					double lenat = 0;
                    // Modes 4 to 7 render the glyph in black, because in those modes it only marks
                    // coverage for clipping.
                    if (a.Style.hum == 4 || a.Style.hum == 5 || a.Style.hum == 6 || a.Style.hum == 7)
                        col2 = Color.Black;

					// hul picks apei or apej of the glyph's pen matrix. That value times hir is
					// passed to makeDotNetGlyph.
					double hs = a.Style.hul ? ctm2.apei : ctm2.apej;

					GlyphBitmap bmp2 = GlyphLoader.makeDotNetGlyph(lib, glyph, col2, col, (int)a.Style.hum, a.Paint.hir * hs, lenat);
                    if (bmp2 != null)
					{
						// The glyph bitmap's top-left is offset from the pen by its bearings,
						// rotated into the item's angle. Each 90-degree band of angles needs its
						// own formula for where that corner falls.
						var rot = Math.Round(ctm2.apel, 2);
						var rot2 = rot * Math.PI / 180;
						double offx = bmp2.BearingX;
						double offy = -1 * bmp2.BearingY;
						if (rot == 0)
						{
							if (ctm2.apeo)
								offx -= bmp2.BearingX;
							if (ctm2.apen)
								offy = 0;
						}
						else if (rot >= 0 && rot <= 90)
						{
							if (ctm2.apen)
								offx -= bmp2.BearingX * Math.Cos(rot2);
							else
								offx = bmp2.BearingY * Math.Sin(rot2);
							offy = -1 * bmp2.BearingY * Math.Cos(rot2);
						}
						else if (rot < 0 && rot >= -90)
						{
							if (ctm2.apen)
								offx -= bmp2.BearingX * Math.Cos(rot2);
							else
								offx = bmp2.BearingY * Math.Sin(rot2);
							offy = -1 * bmp2.BearingY * Math.Cos(rot2) + bmp2.BearingX * Math.Sin(rot2);
						}
						else if (rot < -90 && rot >= -180)
						{
							var rot3 = 180 + rot;
							var rot4 = rot3 * Math.PI / 180;
							offy = -1 * bmp2.BearingX * Math.Sin(rot4);
							offx = -1 * bmp2.BearingX * Math.Cos(rot4) - bmp2.BearingY * Math.Sin(rot4);
							if (ctm2.apen)
							{
								offx += bmp2.BearingX * Math.Cos(rot4) + bmp2.BearingY * Math.Sin(rot4);
							}
							if (ctm2.apeo)
							{
								offy += bmp2.BearingY * Math.Cos(rot4) - bmp2.BearingX * Math.Sin(rot4);
							}
						}
						else if (rot < -180 && rot >= -270)
						{
							var rot3 = 270 + rot;
							var rot4 = rot3 * Math.PI / 180;
							offx = -1 * bmp2.BearingX * Math.Sin(rot4);
							offy = 0;
						}
						// Same origin correction as in DrawImageElement: OriginX and OriginY are
						// swapped in weight as the page rotates.
						double shifty = Math.Abs(Math.Cos(PdfValueParser.Deg2Rad(Rotation))) * OriginY + Math.Abs(Math.Sin(PdfValueParser.Deg2Rad(Rotation))) * OriginX;
						double shiftx = Math.Abs(Math.Sin(PdfValueParser.Deg2Rad(Rotation))) * OriginY + Math.Abs(Math.Cos(PdfValueParser.Deg2Rad(Rotation))) * OriginX;
						// Pen position to bitmap pixels. y is flipped against BoundHeight, then
						// the bearing offsets and ScaleBaseValue are added.
						xlift = (ctm2.apeg - shiftx) * HorizontalScale + offx;
						double sjkse = (BoundHeight - (ctm2.apeh - shifty)) * ScaleY + offy + ScaleBaseValue;
						// The rotation is prepended and the translation appended, so the glyph
						// turns about its own corner and is then moved to the pen. A negative hus
						// reverses the turn.
						if (ctm.apek != 0)
						{
							if (a.Style.hus < 0)
								bg.RotateTransform((float)(-ctm.apek), MatrixOrder.Prepend);
							else
								bg.RotateTransform((float)ctm.apek, MatrixOrder.Prepend);
						}
                        xlift = PdfValueParser.PDFCoordinateRound(xlift);
                        ylift = PdfValueParser.PDFCoordinateRound(sjkse);
                        bg.TranslateTransform((float)xlift, (float)ylift, MatrixOrder.Append);

						// Clipping modes draw the glyph onto clipBitmap and add its outline,
						// placed by the same rotation and translation, to clipPath. ApplyClip then
						// restricts every later item to the text shape. Nothing is drawn to bg in
						// these modes.
						if ((a.Style.hum == 4 || a.Style.hum == 5 || a.Style.hum == 6 || a.Style.hum == 7) && bmp != null)
						{
                            Graphics g4 = null;
							if (clipBitmap == null)
							{
								clipBitmap = new Bitmap(bmp.Width, bmp.Height);
								g4 = Graphics.FromImage(clipBitmap);
								g4.Clear(Color.White);
							}
							else
								g4 = Graphics.FromImage(clipBitmap);

                            if (ctm.apek != 0)
							{
								if (a.Style.hus < 0)
									g4.RotateTransform((float)(-ctm.apek), MatrixOrder.Prepend);
								else
									g4.RotateTransform((float)ctm.apek, MatrixOrder.Prepend);
							}

                            g4.TranslateTransform((float)xlift, (float)ylift, MatrixOrder.Append);
							g4.DrawImage(bmp2.Bitmap, 0, 0);
							g4.ResetTransform();
							g4.Dispose();

							TransformMatrix m3 = new TransformMatrix();
							if (ctm.apek != 0)
								m3.Rotate(ctm.apel, MatrixOrder.Prepend);
							m3.Translate(xlift, ylift + ScaleBaseValue, MatrixOrder.Append);
							m3.Scale(carx, scalewidth, MatrixOrder.Prepend);

							if (clipPath == null)
								clipPath = new GraphicsPath();

							GlyphOutlineDecomposer eee = new GlyphOutlineDecomposer();
							GraphicsPath gp = eee.Decompose(glyph);
							gp.Transform(m3.ToMatrix());
							if (gp.PointCount > 0)
								clipPath.AddPath(gp, false);
							gp.Dispose();
						}
						else
						{
							try
							{
								// For HYGoThic-Medium, a bitmap wider than the advance is squeezed
								// to the average of the width and the bitmap width. Width 10 and
								// bitmap 16 give 13.
								if (a.Font.PostScriptName == "/HYGoThic-Medium" && scx < bmp2.Bitmap.Width)
								{
									double nscx = (a.CharWidths[i] + bmp2.Bitmap.Width) / 2;
									bg.DrawImage(bmp2.Bitmap, 0, 0, (float)nscx, bmp2.Bitmap.Height);
								}
								else
									bg.DrawImage(bmp2.Bitmap, 0, 0);
							}
							catch
							{
							}
						}
						// The transform is reset after every glyph, because each glyph sets its
						// own rotation and translation from scratch.
						bg.ResetTransform();
						bmp2.Dispose();
					}
				}
			}

            // After the glyph, the pen moves by hun, then by the run's per-character adjustment.
            // The sign of that adjustment flips when the matrix's diagonal product is negative.
            ctm = ctm.hkd(a.Style.hun);
            if (a.CharAdjustments != null && a.CharAdjustments.Count == a.CharWidths.Count)
            {
                if (a.Font.IsVertical)
                {
                    if (ctm[0, 0] * ctm[1, 1] < 0)
                        ctm = ctm.hkc(0, -a.CharAdjustments[i]);
                    else
                        ctm = ctm.hkc(0, a.CharAdjustments[i]);
                }
                else
                {
                    if (ctm[0, 0] * ctm[1, 1] < 0)
                        ctm = ctm.hkd(a.CharAdjustments[i]);
                    else
                        ctm = ctm.hkd(-a.CharAdjustments[i]);
                }

            }
        }

		if (ff == null)
			return;
		ff.Dispose();
	}

    /// <summary>
    /// Builds the page's content markup in two passes. The first draws every item in z-order into a
    /// scratch bitmap, which records clip bounds of images and builds text clip paths. The second,
    /// in original order, exports images cropped to those bounds, merges runs of vector segments
    /// into single images, trims text to the clip area and groups runs into styled spans. Text
    /// spans come first in the output, then images, then vector images.
    /// </summary>
    private string BuildContentHtml()
    {
        // cont is IsAligned()'s result. Position filtering of items happens only when it is false.
        bool cont = IsAligned();
        GetPageItems();

        List<TextRun2> xlist = new List<TextRun2>(), xlist2 = new List<TextRun2>();
        List<KeyValuePair<TextRun2, string>> xlist3 = new List<KeyValuePair<TextRun2, string>>();

        double minX = ClipLeft, minY = ClipBottom, maxX = ClipRight, maxY = ClipTop;
        double dminY = ClipBottom, dmaxY = ClipTop;
        // A negative OriginY flips the vertical text bounds to negative values, to match the y
        // values this method shifts later.
        if (OriginY < 0)
        {
            dminY = -ClipBottom;
            dmaxY = -ClipTop;
        }
        TextRun2 y = null;
        Bitmap x = null;
        TextRun2[] ok = pageItems.ToArray();
        // Sorting a copy by ZOrder paints items back to front, while pageItems keeps its order for
        // the second pass.
        Array.Sort(ok, delegate (TextRun2 a, TextRun2 b) { return a.ZOrder.CompareTo(b.ZOrder); });
        Bitmap bem = new Bitmap((int)(BoundWidth * HorizontalScale), (int)(BoundHeight * ScaleY), PixelFormat.Format24bppRgb);
        Graphics bg = Graphics.FromImage(bem);
        var sr = new Dictionary<int, RectangleF>();
        ApplyRenderingHints(bg, ClipRegion, CropRegion, TrimRegion);
        for (int i = 0; i < ok.Length; i++)
        {
            TextRun2 a = ok[i];
            if (!cont)
            {
                double x3 = a.Transform[2, 0];
                double y3 = a.Transform[2, 1];
                double x2 = a.Transform[2, 0];
                double y2 = a.Transform[2, 1];
                double x4 = PdfValueParser.goj(Rotation) * y3 + PdfValueParser.gok(Rotation) * x3;
                double y4 = PdfValueParser.goj(Rotation) * x3 + PdfValueParser.gok(Rotation) * y3;
                bool inside = false;
                if (a.IsSegment)
                {
                    // Without alignment, a segment is dropped only when its rotated origin lies
                    // past both the right and top limits. Vector segments (Index -1) are always
                    // kept.
                    inside = !(x4 > ClipRight && y4 > ClipTop) || (a.Index == -1);
                    if (!inside) continue;
                }
                else
                {
                    ivp(Rotation, a, ref x2, ref y2);
                }
            }
            // A style with huk set discards the accumulated text clip, so later items are no
            // longer limited to earlier glyph shapes.
            if (a.Style != null && a.Style.huk)
            {
                clipPath = null;
                PdfValueParser.DisposeBitmap(ref clipBitmap);
            }
            // The clip is saved before ApplyClip and restored after each item, so one item's clip
            // never affects the next.
            Region gh = bg.Clip;
            if (!ApplyClip(a, clipPath, bg))
            {
                RestoreClip(bg, gh);
                continue;
            }
            // With ShowAnnotations, an image's visible clip bounds are recorded by Index. A second
            // occurrence of the same Index removes the entry, so that image is exported uncropped.
            if (a.IsBitmap)
            {
                if (ShowAnnotations)
                {
                    if (!sr.ContainsKey(a.Index))
                    {
                        sr.Add(a.Index, bg.VisibleClipBounds);
                    }
                    else
                    {
                        sr.Remove(a.Index);
                    }
                }
            }
            else if (!a.IsSegment)
            {
                // Text is drawn into the scratch bitmap only when ClipToPage is set. This drawing
                // fills clipPath and RegisteredFonts; the bitmap itself is discarded.
                if (ClipToPage)
                {
                    DrawText(a, ref bg, bem);
                }
            }
            else if (a.IsStandalone)
            {
                if (PrintAnnotations)
                    DrawVector(a, ref bg);
            }
            else
            { 
                if (ShowAnnotations)
                {
                    if (a.Text != "/Mask")
                    {
                        if (a.IsSegment && !(a.Index == -1))
                        {
                            if (!sr.ContainsKey(a.Index))
                            {
                                sr.Add(a.Index, bg.VisibleClipBounds);
                            }
                            else
                            {
                                sr.Remove(a.Index);
                            }
                        }
                    }
                }
            }
            RestoreClip(bg, gh);
        }
        bg.Dispose();
        bem.Dispose();

        for (int i = 0; i < pageItems.Count; i++)
        {
            TextRun2 a = pageItems[i];
            if (a.IsSegment)
            {
                if (a.Index != -1)
                {
                    if (ShowAnnotations)
                    {
                        // Without alignment, images whose origin lies outside the clip limits are
                        // skipped before export.
                        if (!cont && ((a.Transform[2, 0] < minX || a.Transform[2, 0] > maxX || a.Transform[2, 1] < minY || a.Transform[2, 1] > maxY)))
                            continue;
                        if ((a.IsPinned && !WordEnds.Contains(a.ZOrder)) ||
                            (!a.IsPinned && !WordStarts.Contains(a.Index)))
                        {
                            string imfile = "";
                            if (sr.ContainsKey(a.Index))
                            {
                                // The recorded pixel bounds are passed as the crop rectangle.
                                // ExportImage converts them back to page units.
                                imfile = ExportImage(a, ref x, sr[a.Index]);
                            }
                            else
                            {
                                imfile = ExportImage(a, ref x, RectangleF.Empty);
                            }
                            if (imfile != "")
                            {
                                if (a.IsPinned) WordEnds.Add(a.ZOrder);
                                else WordStarts.Add(a.Index);
                                xlist3.Add(new KeyValuePair<TextRun2, string>(a, EmbedImagesAsData ? imfile : "file:///" + imfile));
                            }
                        }
                    }
                }
                else
                {
                    // With PrintAnnotations, each vector segment is drawn onto the shared canvas
                    // x. y remembers the last one, whose ZOrder names the merged file and whose
                    // Tag receives the result.
                    if (PrintAnnotations)
                    {
                        object tag = null;
                        RenderToImage(a, true, ref tag, a.ZOrder, ref x);
                        a.Tag = tag;
                        y = a;
                    }
                }
            }
            else
            {
                bool suc2;
                // The first text run after vector segments saves them as one image, but only for
                // PNG and WebP. Other formats keep accumulating until the end of the loop.
                if (y != null && (ImageFormat == PdfValueParser.ImageType.png || ImageFormat == PdfValueParser.ImageType.webp))
                {
                    y.Tag = null;
                    suc2 = RenderToImage(null, false, ref y.Tag, y.ZOrder, ref x);
                    if (suc2)
                    {
                        xlist2.Add(y);
                    }
                    y = null;
                }

                // With a negative OriginY both transforms of the run are shifted by BoundHeight.
                // This changes the stored run itself.
                if (OriginY < 0)
                {
                    a.Transform.apeh = BoundHeight + a.Transform.apeh;
                    a.SecondTransform.apeh = BoundHeight + a.SecondTransform.apeh;
                }
                // Runs whose origin lies outside the bounds are dropped unless IncludeAllRuns is
                // set.
                if (!IncludeAllRuns && (a.Transform[2, 0] < minX || a.Transform[2, 0] > maxX || a.Transform[2, 1] < dminY || a.Transform[2, 1] > dmaxY))
                {
                    continue;
                }
                // Runs that are empty or contain only spaces produce no span.
                bool bb = true;
                var datt = a.Text;
                for (int n = 0; n < datt.Length; n++)
                {
                    var ch = datt[n];
                    if (ch != ' ')
                    {
                        bb = false;
                        break;
                    }
                }
                if (bb)
                    continue;
                if (PreserveTextRuns)
                {
                    xlist.Add(a);
                }
                else if (!cont && IncludeAllRuns)
                {
                    // Trims a run to the characters whose start and end both lie inside the
                    // bounds. Transform moves to the first kept character and SecondTransform to
                    // where the kept part ends. "Hello" with only "ell" inside becomes "ell",
                    // starting at 'e' and ending where 'o' begins.
                    Matrix3 bca = a.Transform.newCopy();
                    double sax = a.Transform[2, 0];
                    double say = a.Transform[2, 1];
                    ivp(Rotation, a, ref sax, ref say);
                    bool fla2 = false;
                    StringBuilder visible = new StringBuilder();
                    for (int ic = 0; ic < a.CharWidths.Count; ic++)
                    {
                        bool va = false;
                        if (bca[2, 0] >= minX && bca[2, 0] <= maxX && say >= dminY && bca[2, 1] <= dmaxY) va = true;
                        else if (fla2)
                        {
                            a.SecondTransform = bca.newCopy();
                            break;
                        }

                        Matrix3 dom = bca.newCopy();
                        bca = bca.hkd(a.CharWidths[ic]);
                        if ((va && bca[2, 0] >= minX && bca[2, 0] <= maxX && say >= dminY && bca[2, 1] <= dmaxY))
                        {
                            if (!fla2)
                            {
                                fla2 = true;
                                a.Transform = dom.newCopy();
                            }
                            visible.Append(a.TextBuilder[ic]);
                        }
                        else if (fla2)
                        {
                            a.SecondTransform = dom.newCopy();
                            break;
                        }
                    }
                    if (visible.Length > 0)
                    {
                        a.Text = visible.ToString();
                        xlist.Add(a);
                    }
                }
                else
                {
                    xlist.Add(a);
                }
            }
        }
        // Vector segments still pending at the end are saved as one image whatever the format.
        if (y != null)
        {
            y.Tag = null;
            bool suc2 = RenderToImage(null, false, ref y.Tag, y.ZOrder, ref x);
            if (suc2)
            {
                xlist2.Add(y);
            }
        }
        // The cached item list is emptied, not nulled, so a second call finds no items.
        pageItems.Clear();
        TextRun2 z = null;
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < xlist.Count; i++)
        {
            var lp = xlist[i];
            // A new span, carrying colour, size, family, italic and bold styles, opens whenever a
            // run's style differs from the previous run's. Consecutive alike runs share one span.
            if (!lp.IsEquivalentTo(z, true))
            {
                if (z != null) sb.AppendLine("</span>");
                sb.Append("<span style=\"");
                sb.Append(BuildColorStyle(lp));
                sb.Append(BuildFontSizeStyle(lp));
                sb.Append(BuildFontFamilyCss(lp.Font));
                sb.Append(lp.Font.GetCssItalic());
                sb.Append(lp.Font.GetCssBold());
                sb.AppendLine("\">");
            }
            AppendRunHtml(ref lp, ref z, ref sb);
            z = lp;
        }
        if (z != null) sb.AppendLine("</span>");
        if (ShowAnnotations)
        {
            for (int i = 0; i < xlist3.Count; i++)
            {
                var lp = xlist3[i];
                sb.Append(BuildImageElementHtml(lp.Key, lp.Key.Tag, lp.Value));
            }
        }
        if (PrintAnnotations)
        {
            for (int i = 0; i < xlist2.Count; i++)
            {
                var lp = xlist2[i];
                sb.Append(BuildImageHtml(lp, lp.Tag));
            }
        }
        PdfValueParser.DisposeBitmap(ref x);
        return sb.ToString();
    }

    /// <summary>
    /// Collects, once, the image segments a caller can enumerate. It takes page images inside the
    /// clip limits, plus image segments produced by the appearance streams of the listed annotation
    /// subtypes whose rectangle's first corner lies within the limits.
    /// </summary>
    private List<TextRun2> CollectVisibleItems()
    {
        if (visibleItems == null)
        {
            bool cont = IsAligned();
            double minX = ClipLeft, minY = ClipBottom, maxX = ClipRight, maxY = ClipTop;
            GetPageItems();
            visibleItems = new List<TextRun2>();
            for (int i = 0; i < pageItems.Count; i++)
            {
                TextRun2 a = pageItems[i];
                if (a.IsSegment && a.Index != -1)
                {
                    if (!cont && ((a.Transform.apeg < minX || a.Transform.apeg > maxX || a.Transform.apeh < minY || a.Transform.apeh > maxY)))
                        continue;
                    visibleItems.Add(a);
                }
            }

            if (fieldDictionaries != null)
            {
                foreach (PdfDictionary2 b in fieldDictionaries)
                {
                    if (b.IsSubtype("/Text") || b.IsSubtype("/Line") || b.IsSubtype("/Square") || b.IsSubtype("/Circle") || b.IsSubtype("/Polygon") || b.IsSubtype("/PolyLine") || b.IsSubtype("/Underline") || b.IsSubtype("/Squiggly") || b.IsSubtype("/StrikeOut") || b.IsSubtype("/Ink") || b.IsSubtype("/FileAttachment"))
                    {
                        string rect = b["/Rect"];
                        // When gnk reports true for the /Rect value, it is replaced by the trimmed
                        // result of gdh before parsing.
                        if (PdfValueParser.gnk(rect))
                            rect = Source.gdh(rect).Trim();
                        rect = rect.Substring(1, rect.Length - 2).Trim();
                        string[] srect = rect.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                        double x1 = 0.0; double y1 = 0.0;
                        // The lower-left corner is the smaller of each coordinate pair, made
                        // relative to the origin. "[200 50 100 300]" gives x 100 - OriginX and y
                        // 50 - OriginY.
                        if (PdfValueParser.FloatParse(srect[0]) < PdfValueParser.FloatParse(srect[2]))
                            x1 = PdfValueParser.FloatParse(srect[0]) - OriginX;
                        else
                            x1 = PdfValueParser.FloatParse(srect[2]) - OriginX;
                        if (PdfValueParser.FloatParse(srect[1]) < PdfValueParser.FloatParse(srect[3]))
                            y1 = PdfValueParser.FloatParse(srect[1]) - OriginY;
                        else
                            y1 = PdfValueParser.FloatParse(srect[3]) - OriginY;
                        // HasMatrix pages send the corner through hkg with the page size and
                        // rotation before y is flipped against BoundHeight.
                        if (HasMatrix)
                        {
                            Matrix3 rkr = new Matrix3();
                            rkr[2, 0] = x1;
                            rkr[2, 1] = y1;
                            rkr = rkr.hkg(Width, Height, Rotation);
                            x1 = rkr[2, 0];
                            y1 = rkr[2, 1];
                        }
                        y1 = BoundHeight - y1;
                        string[] sss = null;
                        List<TextRun2> lu = null;
                        if (b["/AP"] != null)
                        {
                            sss = new string[srect.Length];
                            srect.CopyTo(sss, 0);
                            lu = BuildFormXObject(b, y1, x1, null);
                        }
                        else
                        {
                            sss = new string[srect.Length];
                            srect.CopyTo(sss, 0);
                        }
                        if (lu != null && lu.Count > 0)
                        {
                            foreach (TextRun2 a in lu)
                            {
                                // Only image segments are kept: a non-negative Index or an
                                // attached Image. The bounds test uses the raw first two /Rect
                                // numbers.
                                if (a.IsSegment && (a.Index >= 0 || a.Image != null))
                                {
                                    PointD lc1 = new PointD(PdfValueParser.FloatParse(sss[0]), PdfValueParser.FloatParse(sss[1]));
                                    if (!cont && ((lc1.X < minX || lc1.X > maxX || lc1.Y < minY || lc1.Y > maxY)))
                                        continue;
                                    visibleItems.Add(a);
                                }
                            }
                        }
                    }
                }
            }
        }
        return visibleItems;
    }

    public int GetVisibleCount()
    {
        // Builds the cache on first use. Call this or one of the other accessors before
        // GetItemResource, which does not build it.
        if (visibleItems == null)
            CollectVisibleItems();
        return visibleItems.Count;
    }

    /// <summary>
    /// The next accessor call rebuilds the list from the cached page items.
    /// </summary>
    public void ClearVisibleItems()
    {
        visibleItems = null;
    }

    public Bitmap RenderVisibleItem(int a, bool b)
    {
        if (visibleItems == null)
            CollectVisibleItems();
        // b true returns the image at its decoded size through RenderImage. b false returns it
        // resized to its page size and rotated through ScaleImage. The caller owns the result.
        return b ? RenderImage(visibleItems[a]) : ScaleImage(visibleItems[a]);
    }

    /// <summary>
    /// Reads the cache directly, so visibleItems must already be built. Indexes match those of
    /// GetVisibleCount.
    /// </summary>
    public PdfDictionary3 GetItemResource(int a)
    {
        return visibleItems[a].GetImage(Source);
    }

    public RectangleF GetItemBounds(int a, bool fromWords)
    {
        if (visibleItems == null)
            CollectVisibleItems();
        TextRun2 y = visibleItems[a];
        if (fromWords)
        {
            // fromWords gives the rectangle from Transform's origin to SecondTransform's origin,
            // which may have negative size. It has zero size when SecondTransform is null.
            return new RectangleF((float)y.Transform.apeg, (float)y.Transform.apeh, y.SecondTransform != null ? (float)(y.SecondTransform.apeg - y.Transform.apeg) : 0f, y.SecondTransform != null ? (float)(y.SecondTransform.apeh - y.Transform.apeh) : 0f);
        }
        else
        {
            PointD[] l2 = GetTransformedCorners(y);
            PointF[] pts = new PointF[] { l2[0].GetPointF(), l2[1].GetPointF(), l2[2].GetPointF(), l2[3].GetPointF() };
            // Path point type 0 starts a figure and 1 adds a line, so the four transformed corners
            // form one quad whose bounds are returned.
            byte[] types = new byte[] { 0, 1, 1, 1 };
            GraphicsPath gp = new GraphicsPath(pts, types);
            return gp.GetBounds();
        }
    }

    /// <summary>
    /// Resizes a rendered image to the proportions of its transform. The factor is picked from
    /// whichever bitmap side exceeds the transform's apei or apej. A 400-pixel-wide image with apei
    /// 200 gives factor 2, so apej 100 yields a 400×200 bitmap, at least 1×1.
    /// </summary>
    private Bitmap ScaleImage(TextRun2 a)
    {
        Bitmap yje = RenderImage(a);
        if (yje == null) return null;

        Matrix3 ctm = a.Transform.newCopy();
        double scale = 1;
        if (yje.Width > ctm.apei)
            scale = yje.Width / ctm.apei;
        else if (yje.Height > ctm.apej)
            scale = yje.Height / ctm.apej;
        else
            scale = yje.Width / ctm.apei;
        int xbmp = Math.Max (1, PdfValueParser.PDFCoordinateRound(ctm.apei * scale)); int ybmp = Math.Max(1, PdfValueParser.PDFCoordinateRound(ctm.apej * scale));

        Bitmap newbmp = new Bitmap(xbmp, ybmp, PixelFormat.Format32bppArgb);
        using (Graphics gg = Graphics.FromImage(newbmp))
        {
            ApplyRenderingHints(gg, ClipRegion, CropRegion, TrimRegion);
            // Only PNG output starts transparent here. Every other format, WebP included, gets a
            // white background.
            if (ImageFormat == PdfValueParser.ImageType.png)
                gg.Clear(Color.Transparent);
            else
                gg.Clear(Color.White);
            gg.DrawImage(yje, new Rectangle(0, 0, xbmp, ybmp));

        }
        PdfValueParser.DisposeBitmap(ref yje);
        yje = newbmp;
        // Rotated items are turned in whole quarter turns: 90 degrees when vertical, 270 when
        // upside down, otherwise 180.
        if (a.IsRotated)
        {
            if (a.IsVertical)
                yje.RotateFlip(RotateFlipType.Rotate90FlipNone);
            else if (a.IsUpsideDown)
                yje.RotateFlip(RotateFlipType.Rotate270FlipNone);
            else
                yje.RotateFlip(RotateFlipType.Rotate180FlipNone);
        }
        return yje;
    }

    /// <summary>
    /// Appends one run's HTML. Shading and CheckBox kinds become form controls, and Type3 runs
    /// expand into the markup of their glyph procedures. Other runs become one positioned span, or
    /// one span per character under PreserveTextRuns.
    /// </summary>
    private void AppendRunHtml(ref TextRun2 a, ref TextRun2 b, ref StringBuilder c)
    {
        if (a.Kind == Action.Shading)
        {
            AppendTextFieldHtml(ref a, ref c);
            return;
        }
        if (a.Kind == Action.CheckBox)
        {
            AppendCheckBoxHtml(ref a, ref c);
            return;
        }
        if (a.Font.Type == FontType.Type3)
        {
            Matrix3 ctm = a.Transform.newCopy();
            if (Math.Abs(a.Font.FontMatrix[0, 0]) == 1 && Math.Abs(a.Font.FontMatrix[1, 1]) == 1)
                ctm = a.Font.FontMatrix * ctm;
            // The pen advances by each width before the procedure runs, so ctm2 holds this glyph's
            // origin. The procedure's output is appended in place: text recursively, vector items
            // as images saved immediately, and image items exported from a clone.
            for (int i = 0; i < Math.Min(a.RawBytes.Count, a.CharWidths.Count); i++)
            {
                Matrix3 ctm2 = ctm.newCopy();
                ctm = ctm.hkd(a.CharWidths[i]);
                if (a.Font.GlyphNames[(object)Convert.ToInt32(a.RawBytes[i])] != null)
                {
                    int byteInDecimal = (int)a.Font.CharProcs[a.Font.GlyphNames[(object)Convert.ToInt32(a.RawBytes[i])]];
                    List<TextRun2> more = null;
                    AnnotationFactory p = new AnnotationFactory(SourcePath, false, Rotation, Width, Height, BoundHeight, OriginX, ExtentX, OriginY, ExtentY, HorizontalScale, ScaleY, ScaleBaseValue, false);
                    PdfDictionary2 d = new PdfDictionary2("<</Resources <<>>>>");
                    d.Add("/Contents", ("[" + byteInDecimal + " 0 obj]"));
                    Matrix3 ctmt = a.Transform.newCopy();
                    Matrix3 ctm3 = a.Font.FontMatrix.newCopy();
                    ctm3[0, 0] *= (a.Style.hus * (a.Style.hup / 100));
                    ctm3[1, 1] *= a.Style.hus;
                    if (!(Math.Abs(ctm3[0, 0]) == 1 && Math.Abs(ctm3[1, 1]) == 1 && ctm3[0, 1] == 0 && ctm3[1, 0] == 0))
                    {
                        ctmt *= ctm3;
                        ctmt[2, 0] = ctm3.apeg + ctm2.apeg;
                        ctmt[2, 1] = ctm3.apeh + ctm2.apeh;
                    }
                    else
                    {
                        ctmt[2, 0] = ctm2.apeg;
                        ctmt[2, 1] = ctm2.apeh;
                    }
                    p.PreserveLineState = true;
                    more = p.ExtractContentCore(ref d, ref Source, false, ctmt, a.Paint.hil, a.Paint.him, false, null, null);
                    TextRun2 aln = null;
                    Bitmap at = null;
                    foreach (TextRun2 kk in more)
                    {
                        TextRun2 oo = kk;
                        if (!kk.IsSegment)
                            AppendRunHtml(ref oo, ref aln, ref c);
                        else if (kk.IsStandalone)
                        {
                            object ddd = null;
                            bool suc2 = RenderToImage(kk, false, ref ddd, kk.ZOrder, ref at);
                            if (suc2)
                            {
                                kk.Text = BuildImageHtml(kk, ddd);
                                c.Append(kk.Text);
                            }
                            PdfValueParser.DisposeBitmap(ref at);
                        }
                        else
                        {
                            // A clone is exported because ExportImage may rewrite its transform
                            // while cropping and its Tag while handling one-pixel images.
                            TextRun2 vv = kk.Clone();
                            string imfile = ExportImage(vv, ref at, RectangleF.Empty);
                            if (imfile != "")
                            {
                                vv.Text = BuildImageElementHtml(vv, vv.Tag, imfile);
                                c.Append(vv.Text);
                            }
                        }
                        aln = oo;
                    }
                }
            }
            return;
        }
        // Standard fonts without /Encoding map every character through GetUnicodeChar, so the span
        // text is in Unicode.
        if (a.Font.IsStandardFont && a.Font.Dictionary["/Encoding"] == null) // might have multi-lingual text hidden, ensure basic latin text
        {
            StringBuilder fd = new StringBuilder();
            string k = a.Text;
            for (int i = 0; i < k.Length; i++)
            {
                char ch = k[i];
                fd.Append(a.Font.GetUnicodeChar(ch));
            }
            a.Text = fd.ToString();
        }
        if (PreserveTextRuns)
        {
            Matrix3 ctm = a.Transform.newCopy();
            // In per-character mode a negative hus mirrors only x.
            if (a.Style.hus < 0)
            {
                Matrix3 flip = new Matrix3();
                flip[0, 0] = -1;
                flip[1, 1] = 1;
                ctm = flip * ctm;
            }
            for (int i = 0; i < a.CharWidths.Count; i++)
            {
				bool check1 = ctm[2, 0] >= ClipLeft && ctm[2, 0] <= ClipRight && ctm[2, 1] >= ClipBottom && ctm[2, 1] <= ClipTop;
				Matrix3 ctm2 = ctm.newCopy();
				ctm = ctm.hkd(a.CharWidths[i]);
				// Without IncludeAllRuns every non-space character gets a span. With it, a
				// character is kept only when both its start and its end lie within the clip
				// limits.
				if (!IncludeAllRuns || (check1 && ctm[2, 0] >= ClipLeft && ctm[2, 0] <= ClipRight && ctm[2, 1] >= ClipBottom && ctm[2, 1] <= ClipTop))
                {
                    if (a.TextBuilder[i] == ' ')
                        continue;
                    // z-index is 100 plus ZOrder, placing text above the page and the
                    // lower-numbered class layers.
                    c.AppendFormat("<span class=\"text\" style=\"{0}{1}{2}z-index:{3};\">", BuildRotationStyle(ctm2, a, ctm), BuildPositionCss(ctm, a, ctm2), BuildTextDecorationCss(a), 100 + a.ZOrder);
                    c.Append(PdfValueParser.ToHTMLUnicode(a.TextBuilder[i].ToString())).AppendLine("</span>");
                }
            }
            return;
        }
        // The span is rotated and placed from the run's start to SecondTransform. When IsValid is
        // set, gnw is applied to the escaped text.
        c.AppendFormat("<span class=\"text\" style=\"{0}{1}{2}z-index:{3};\">", BuildRotationStyle(a.Transform, a, a.SecondTransform), BuildPositionCss(a.SecondTransform, a, a.Transform), BuildTextDecorationCss(a), 100 + a.ZOrder).Append(IsValid ? PdfValueParser.gnw(PdfValueParser.ToHTMLUnicode(a.Text)) : PdfValueParser.ToHTMLUnicode(a.Text)).AppendLine("</span>");
    }

    private void AppendCheckBoxHtml(ref TextRun2 a, ref StringBuilder b)
    {
        // Places a check box at the run's start with the width and height between Transform and
        // SecondTransform. The name comes from FontName, and it is checked when CheckState is 1.
        if (AllowLinks || AllowImages || AllowTables)
        {
            double w = a.Transform.apeg - OriginX;
            double h = a.Transform.apeh - OriginY;
            double width = (a.SecondTransform.apeg - a.Transform.apeg) * HorizontalScale;
            double height = Math.Abs((a.SecondTransform.apeh - a.Transform.apeh) * ScaleY);
            if (HasMatrix)
            {
                Matrix3 rkr = new Matrix3();
                rkr[2, 0] = w;
                rkr[2, 1] = h;
                rkr = rkr.hkg(Width, Height, Rotation);
                w = rkr[2, 0];
                h = rkr[2, 1];
            }                    
            h = BoundHeight - h;
            int rot = Rotation;
            // Rotations above 90 wrap to negative angles for the shift math: 180 becomes -180 and
            // 270 becomes -90.
            if (rot > 90) rot -= 360;
            double ocx = GetLeftShift(rot, width, height);
            double ocy = GetTopShift(rot, width, height);
            double xjb = HorizontalScale * (w + OffsetX) + ocx;
            double yjb = ScaleY * (h + OffsetY) + ocy + ScaleBaseValue;
            // The box is drawn 2 pixels left of its computed position. The z-index follows the
            // run's ZOrder plus 100.
            b.AppendFormat(CultureInfo.InvariantCulture, "<input type=\"checkbox\" class=\"control\"style=\"{0}left:{1:F1}px;top:{2:F1}px;height:{3:F1}px;z-index:{4}\" name=\"{5}\"", BuildRotationCss(Rotation, width, height), xjb - 2, yjb, height, 100 + a.ZOrder, SecurityElement.Escape(a.FontName));
            if (a.CheckState == 1)
                b.Append(" checked=\"true\"");
            b.AppendLine("/>");
        }
    }

	private void AppendTextFieldHtml(ref TextRun2 a, ref StringBuilder b)
	{
		// Writes a text-field run as a read-only span or as an input. Position and size come from
		// the Transform to SecondTransform span, as for check boxes, rounded to one decimal.
		if (AllowStrike || AllowSubscript || AllowSuperscript)
		{
			double w = a.Transform.apeg - OriginX;
			double h = a.Transform.apeh - OriginY;
			double width = (a.SecondTransform.apeg - a.Transform.apeg) * HorizontalScale;
			double height = Math.Abs((a.SecondTransform.apeh - a.Transform.apeh) * ScaleY);
			if (HasMatrix)
			{
				Matrix3 rkr = new Matrix3();
				rkr[2, 0] = w;
				rkr[2, 1] = h;
				rkr = rkr.hkg(Width, Height, Rotation);
				w = rkr[2, 0];
				h = rkr[2, 1];
			}
			h = BoundHeight - h;
			int rot = Rotation;
			if (rot > 90) rot -= 360;
			double ocx = GetLeftShift(rot, width, height);
			double ocy = GetTopShift(rot, width, height);
			double xjb = Math.Round(HorizontalScale * (w + OffsetX) + ocx, 1);
			double yjb = Math.Round(ScaleY * (h + OffsetY) + ocy + ScaleBaseValue, 1);
			double size = height - 5;
			// The size is the height minus 5, falling back to 10 * FontScale above 12 * FontScale.
			// Height 20 gives 15, which becomes 10 at FontScale 1.
			if (size > 12 * FontScale) size = 10 * FontScale;
			if (ReadOnlyFields)
			{
				b.AppendFormat(CultureInfo.InvariantCulture, "<span class=\"text\" style=\"{0};font-size:{1:F1}px;left:{2:F1}px;top:{3:F1}px;width:{4:F1}px;height:{5:F1}px;text-align:left;z-index:{6};\">", BuildRotationCss(Rotation, width, height), size, xjb, yjb, width, height, 100 + a.ZOrder);
				b.Append(SecurityElement.Escape(a.Text)).Append("</span>");
			}
			else
			{
				// The Justification flags choose the control: hkp gives a textarea, otherwise hkq
				// gives a password input, otherwise a text input. The value is always XML-escaped.
				bool razz = (a.Justification & Permissions.hkp) != 0;
				bool squash = (a.Justification & Permissions.hkq) != 0;
				string nasty = razz ? "" : (squash ? "password" : "text");
				if (razz)
					b.AppendFormat(CultureInfo.InvariantCulture, "<textarea class=\"control\" style=\"{0};font-size:{1:F1}px;left:{2:F1}px;top:{3:F1}px;width:{4:F1}px;height:{5:F1}px;z-index:{6};\" name=\"{7}\">", BuildRotationCss(Rotation, width, height), size, xjb, yjb, width, height, 100 + a.ZOrder, SecurityElement.Escape(a.FontName)).Append(SecurityElement.Escape(a.Text)).AppendLine("</textarea>");
				else
					b.AppendFormat(CultureInfo.InvariantCulture, "<input type=\"{8}\" class=\"control\" style=\"{0};font-size:{1:F1}px;left:{2:F1}px;top:{3:F1}px;width:{4:F1}px;height:{5:F1}px;z-index:{6};\" name=\"{7}\" value=\"{9}\" />", BuildRotationCss(Rotation, width, height), size, xjb, yjb, width, height, 100 + a.ZOrder, SecurityElement.Escape(a.FontName), nasty, SecurityElement.Escape(a.Text)).AppendLine();
			}
		}
	}

	/// <summary>
	/// Builds CSS that rotates an element by a degrees about its top-left corner and translates it
	/// so its rotated box stays where it was. b is the width and c the height. At 90 degrees with c
	/// 20, x = -20 and y = 0, giving "rotate(90deg) translate(0px, -20px)".
	/// </summary>
	private string BuildRotationCss(int a, double b, double c)
    {
        string d = "";
        int rt = a;
        if (rt > 90) rt -= 360;
        // Angles that wrap to 0, such as 0 and 360, need no transform and return "".
        if (rt == 0) return d;
        double x = 0; double y = 0;
        double rel2 = rt * Math.PI / 180;
        double rel = a * Math.PI / 180;
        if (rt > 0 && rt <= 90)
        {
            double ps = c * Math.Sin(rel2);
            x = -1 * ps * Math.Sin(rel2);
            y = ps * Math.Cos(rel2);
        }
        // At 270 degrees rt is -90 and b is 100, giving y = -100 and x ≈ 0. The translate is
        // "-100px, 0px" while rotate still uses the original 270.
        if (rt < 0 && rt >= -90)
        {
            double ps = -1 * b * Math.Sin(rel2);
            y = ps * Math.Sin(rel2);
            x = ps * Math.Cos(rel2);
        }
        if (rt < -90 && rt >= -180)
        {
            double rt2 = 180 + rt;
            double rel3 = rt2 * Math.PI / 180;
            double bc2 = b * Math.Cos(rel3);
            double cc2 = b * Math.Sin(rel3) + c * Math.Cos(rel3);
            x = -1 * bc2 * Math.Sin(rel2);
            y = bc2 * Math.Cos(rel2);
            x += cc2 * Math.Cos(rel2);
            y += cc2 * Math.Sin(rel2);
        }
        if (rt < -180 && rt >= -270)
        {
            double bdbd2 = -1 * (b * Math.Cos(rel2)) + c * Math.Sin(rel2);
            double cccc = -1 * c * Math.Cos(rel2);
            x = -1 * bdbd2 * Math.Sin(rel2);
            y = bdbd2 * Math.Cos(rel2);
            x += cccc * Math.Cos(rel2);
            y += cccc * Math.Sin(rel2);
        }
        // The translate is written y first and x second, matching the order used in
        // BuildImageElementHtml.
        var ghm = ((int)Math.Round(y, 0)).ToString() + "px, " + ((int)Math.Round(x, 0)).ToString() + "px";
        // Vendor-prefixed copies of the same transform follow for older browsers, all using the
        // original angle a rather than the wrapped one.
        d = "transform-origin:0px 0px;transform:rotate(" + a.ToString () + "deg) translate(" + ghm + ");";
        d += "-webkit-transform-origin:0px 0px;-webkit-transform:rotate(" + a.ToString() + "deg) translate(" + ghm + ");";
        d += "-moz-transform-origin:0px 0px;-moz-transform:rotate(" + a.ToString() + "deg) translate(" + ghm + ");";
        d += "-o-transform-origin:0px 0px;-o-transform:rotate(" + a.ToString() + "deg) translate(" + ghm + ");";
        // The legacy matrix filter takes cos, -sin, sin, cos rounded to 12 digits, so 90 degrees
        // prints as 0, -1, 1, 0.
        double jtil = Math.Round(Math.Cos(rel), 12);
        double lxg = -1 * Math.Round(Math.Sin(rel), 12);
        double wdl = Math.Round(Math.Sin(rel), 12);
        double rt2vs3rs4 = Math.Round(Math.Cos(rel), 12);
        CultureInfo ci = CultureInfo.InvariantCulture;
        d += "filter:progid:DXImageTransform.Microsoft.Matrix(M11=" + jtil.ToString(ci) + ", M12=" + lxg.ToString(ci) + ", M21=" + wdl.ToString(ci) + ", M22=" + rt2vs3rs4.ToString(ci) + ", sizingMethod='auto expand');";
        return d;
    }

    /// <summary>
    /// The angle comes from apek of the font matrix, scaled as in GetFontExtents, times a. The
    /// width is the pixel distance from a's origin to c's, the height is GetFontSize, and origins
    /// (0,0) and (30,40) at scale 1 give width 50. Mode 3 text stays selectable but invisible
    /// through opacity 0.
    /// </summary>
    private string BuildRotationStyle(Matrix3 a, TextRun2 b, Matrix3 c)
    {
        if (b.Font == null || b.Font.FontMatrix == null)
            return string.Empty;
        Matrix3 val = b.Font.FontMatrix.newCopy();
        if (b.Font.AverageWidth > 1 && b.Font.AverageWidth < 160 && b.Font.Type == FontType.Type3)
        {
            val[0, 0] *= 100;
            val[1, 1] *= 100;
        }
        else if (b.Font.AverageWidth > 160)
        {
            val[0, 0] *= 1000;
            val[1, 1] *= 1000;
        }
        val[0, 0] *= b.Style.hus * (b.Style.hup / 100);
        val[1, 1] *= b.Style.hus;
        Matrix3 ctm = val * a.newCopy();
        double wod = GetFontSize(b);
        double ent = (c[2, 0] - a[2, 0]) * HorizontalScale;
        double ght = (c[2, 1] - a[2, 1]) * ScaleY;
        double num = Math.Sqrt(Math.Pow(ent, 2) + Math.Pow(ght, 2));
        int ikk = ctm.apek;
        string str = b.Style.hum != 3 ? string.Empty : "opacity:0;filter:alpha(opacity=0);";
        str += BuildRotationCss(ikk, num, wod);
        return str;
    }

    public static string BuildStyleSheet(string a)
    {
        // Braces are doubled because the template goes through string.Format. The z-index layers
        // are page 0, vector 1, image 2, text 3, annotation 5, annotation2 7 and control 10. Extra
        // CSS in a is appended last, and null or empty adds nothing.
        string style = "<style>\r\n.page {{ background-color:white; position:relative; z-index:{0}; }}\r\n.vector {{ position:absolute; z-index:{1}; }}\r\n.image {{ position:absolute; z-index:{2}; }}\r\n.text {{ position:absolute; z-index:{3}; opacity:inherit; white-space:nowrap; }}\r\n.annotation {{ position:absolute; z-index:{4}; }}\r\n.control {{ position:absolute; z-index:{5}; }}\r\n.annotation2 {{ position:absolute; z-index:{6}; }}\r\n.dummyimg {{ vertical-align: top; border: none; }}\r\n{7}\r\n</style>";
        return string.Format(style, 0, 1, 2, 3, 5, 10, 7, !string.IsNullOrEmpty(a) ? a : string.Empty);
    }
}
