/*
 * Renders one PDF page, or a form or soft-mask group, into a raster image or EMF bytes using
 * System.Drawing for painting and SharpFont (FreeType) for glyphs. The factory methods build a
 * renderer for a page object id or dictionary. RenderToBytes sizes and clears a bitmap and calls
 * RenderContent, which has LoadContentElements parse the content into an ordered TextRun list and
 * has RenderElementList send each run to DrawText, DrawVectorElement or DrawImage. Soft masks and
 * transparency groups are rendered by child renderers from CreateWithBounds and combined pixel by
 * pixel in ApplySoftMask, after which highlights, markup annotations and widgets are painted and
 * rotated output is cropped. Runs share clipping state through textClipPath and textMaskBitmap,
 * which clipping text modes fill and later draws consume, while imageCache and fontContext last
 * across elements until Dispose releases them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using FontType = PDFCore.Font.FontType;

internal partial class PdfPageRenderer : PdfPageBase
{
    // Fields
    public bool DrawOriginMarker = true;
    /// <summary>
    /// When true, DrawText resolves asgv fonts with a negative key by keywords in the base name
    /// against installed GDI+ families, and skips the branch that loads font bytes through
    /// FontDataLoader on PlatformChecker.gml platforms. When false, that byte-loaded face is used
    /// whenever gml is true, and keyword matching runs only if neither a family nor a face was
    /// found.
    /// </summary>
    public bool ForceSystemFonts = true;
    /// <summary>
    /// Upper limit on the bitmap height in pixels, 8000 by default. RenderImageBytes clamps a
    /// larger PageHeight × ScaleY to this value without changing ScaleY, so the drawing scale stays
    /// as requested.
    /// </summary>
    public int MaxHeightPixels = 0x1f40;
    /// <summary>
    /// Upper limit on the bitmap width in pixels, 8000 by default. RenderImageBytes clamps
    /// PageWidth × ScaleX to it the same way as the height, without changing the scale used for
    /// drawing.
    /// </summary>
    public int MaxWidthPixels = 0x1f40;
    internal bool IsFlagged;
    /// <summary>
    /// Read only by DrawImage: any value other than RenderQuality.em allows nearest-neighbour
    /// drawing when the target box is more than one pixel wider or taller than the source bitmap.
    /// With em, images always go through the interpolating tiled-wrap path.
    /// </summary>
    internal RenderQuality Quality;
    /// <summary>
    /// Appearance context shared with child renderers. ParseFormElements and RenderElementList hand
    /// it to each group or mask renderer, LoadContentElements gives it to the parser as RootContext
    /// and adopts the parser's context when it is null, and RenderImageBytes reads its hsi() size
    /// when cropping rotated output, so it must be set before a rotated page is rendered.
    /// </summary>
    internal AppearanceContext PageInfo;
    /// <summary>
    /// Font state reused across runs and across DrawText calls. Its jjj table caches SharpFont
    /// faces keyed by igv key or by font object id (tested with jjq, read with GetFont), and its
    /// jjl collection supplies the FontFamily list that every family search walks. Dispose releases
    /// it through jjn.
    /// </summary>
    private FontContext fontContext = new FontContext();
    /// <summary>
    /// Outlines of glyphs drawn in text rendering modes 4 to 7, collected in device space. While it
    /// is non-null, TrySetClip replaces the clip of every following run with it instead of the
    /// run's own clip paths. RenderContent clears it between the page list and the widget list, and
    /// a run whose TextState has hzo set clears it before being clipped.
    /// </summary>
    private GraphicsPath textClipPath;
    /// <summary>
    /// Bitmap the size of the target, cleared to white on first use, onto which clipping-mode
    /// glyphs are painted. The next image drawn by DrawImage is combined with it and drawn with
    /// white made transparent, and the mask is then disposed, so each mask affects one image at
    /// most.
    /// </summary>
    private Bitmap textMaskBitmap;
    /// <summary>
    /// Clear colour for new bitmaps when iqv is false (with iqv they clear to black). Its default
    /// value has all ARGB components zero, so pages clear to transparent, while ParseFormElements
    /// sets white for isolated, non-knockout groups under a luminosity mask.
    /// </summary>
    private Color backgroundColor;
    private double[] transformElements;
    /// <summary>
    /// Text runs kept by SplitElements: start point inside the bounds, at least one non-space
    /// character in asfj, and a rendering mode other than 3. It is filled only when
    /// LoadContentElements is called with true.
    /// </summary>
    private ArrayList textElements;
    /// <summary>
    /// Every run with asfu set, collected by SplitElements in original order with no bounds test.
    /// Like textElements it is filled only by LoadContentElements(true) and is cleared and released
    /// in Dispose.
    /// </summary>
    private ArrayList shapeElements;
    /// <summary>
    /// Ordered runs from the content parser, painted in that order by RenderContent so later runs
    /// cover earlier ones. It is null when ObjectStore.gcc is DocumentState.em, and SplitElements
    /// clears it and sets it to null once it has split the runs.
    /// </summary>
    internal List<TextRun> RenderElements;
    /// <summary>
    /// Decoded image bitmaps keyed by an Int32 taken from the first four bytes of the image
    /// stream's MD5 hash, used only for runs with asfi set. Each lookup returns a new copy, so the
    /// stored bitmap survives the per-draw dispose. RenderContent clears the table after painting,
    /// and Dispose disposes every stored bitmap.
    /// </summary>
    private Hashtable imageCache = new Hashtable();
    /// <summary>
    /// Copy of the finished page image, set by RenderImageBytes on the bitmap path (not for EMF).
    /// Callers that keep it, such as ParseFormElements and the soft-mask code, read it and set the
    /// field to null, so the bitmap then belongs to them.
    /// </summary>
    public Bitmap RenderedBitmap;
    /// <summary>
    /// Fonts of visible runs, one entry per font object id, collected by DrawText only while
    /// ObjectStore.aryc is set. A run in rendering mode 3 does not add its font, and a font already
    /// present is not added again.
    /// </summary>
    internal Dictionary<int, PdfFont> FontsByRef = new Dictionary<int, PdfFont>();
    private static readonly Point Origin = new Point(0, 0);

    /// <summary>
    /// GDI export called twice by RenderImageBytes: first with size 0 and a null buffer to get the
    /// byte count of the enhanced metafile, then with a buffer of that size to copy the bytes. The
    /// handle is passed as an int taken from IntPtr.ToInt32.
    /// </summary>
    [DllImport("gdi32", EntryPoint="GetEnhMetaFileBits", CallingConvention=CallingConvention.StdCall)]
    private static extern int GetEnhMetaFileBits(int metafileHandle, int bufferSize, byte[] buffer);
    /// <summary>
    /// Frees the GDI enhanced-metafile handle returned by Metafile.GetHenhmetafile.
    /// RenderImageBytes calls it after both GetEnhMetaFileBits calls have finished.
    /// </summary>
    [DllImport("gdi32", EntryPoint="DeleteEnhMetaFile", CallingConvention=CallingConvention.StdCall)]
    private static extern bool DeleteEnhMetaFile(int emf);

    // Methods
    public override void Dispose()
    {
        this.ikr = null;
        // fontContext is released before base.Dispose, while the base-class state is still in
        // place; the collections below are cleared after the base has run.
        this.fontContext.jjn();
        base.Dispose();
        // Each list is cleared before its field is set to null, so any other holder of the same
        // list instance also sees it empty instead of keeping the runs and their bitmaps
        // reachable.
        if (this.shapeElements != null)
        {
            this.shapeElements.Clear();
        }
        if (this.textElements != null)
        {
            this.textElements.Clear();
        }
        if (this.RenderElements != null)
        {
            this.RenderElements.Clear();
        }
        if (this.result != null)
        {
            this.result.Clear();
        }
        if (this.Lines != null)
        {
            this.Lines.Clear();
        }
        if (this.LeftWords != null)
        {
            this.LeftWords.Clear();
        }
        if (this.Widgets != null)
        {
            this.Widgets.Clear();
        }
        this.textElements = null;
        this.shapeElements = null;
        this.RenderElements = null;
        this.result = null;
        this.Lines = null;
        this.LeftWords = null;
        this.Widgets = null;
        // The text mask and every cached decoded image are disposed here. Cached entries are
        // private copies made in DrawImage, so this does not touch bitmaps that were handed to
        // runs or callers.
        PdfUtil.DisposeBitmap(ref this.textMaskBitmap);
        foreach (DictionaryEntry entry in this.imageCache)
        {
            Bitmap bmp = (Bitmap) entry.Value;
            PdfUtil.DisposeBitmap(ref bmp);
        }
        this.imageCache.Clear();
        // The folder name is the GUID of the runtime type of the Assembly object, so every
        // renderer computes the same name under the user's temp path. Any error while deleting it
        // is swallowed, so this step never makes Dispose throw.
        string name = Assembly.GetExecutingAssembly().GetType().GUID.ToString();
        try
        {
            if (Directory.Exists(Path.GetTempPath() + name))
            {
                Directory.Delete(Path.GetTempPath() + name, true);
            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Builds one renderer per page in document order through CreatePage, so entry i matches
    /// doc.Pages[i]. A document without pages gives an empty array, and any exception from a
    /// constructor stops the whole call, leaving no partial array.
    /// </summary>
    public static PdfPageRenderer[] CreateAllPages(PdfDocument doc, PdfUtil.ImageType returnType)
    {
        ArrayList list = new ArrayList();
        for (int i = 0; i < doc.Pages.Count; i++)
        {
            list.Add(CreatePage(i, doc, returnType));
        }
        return (PdfPageRenderer[]) list.ToArray(typeof(PdfPageRenderer));
    }

    /// <summary>
    /// Picks the constructor by what the page entry carries: its object id when that is not -1,
    /// else its in-memory dictionary. When both are missing it still builds from id -1. The chosen
    /// constructor then searches the page list again to fill PageIndex.
    /// </summary>
    public static PdfPageRenderer CreatePage(int pageIndex, PdfDocument doc, PdfUtil.ImageType returnType)
    {
        if (doc.Pages[pageIndex].Id != -1)
        {
            return new PdfPageRenderer(doc.Pages[pageIndex].Id, doc, returnType);
        }
        if (doc.Pages[pageIndex].Dictionary != null)
        {
            return new PdfPageRenderer(doc.Pages[pageIndex].Dictionary, doc, returnType);
        }
        return new PdfPageRenderer(doc.Pages[pageIndex].Id, doc, returnType);
    }

    /// <summary>
    /// Same choice as CreatePage but read from the converter: asiy is used as an object id when it
    /// is not -1, asiz as a dictionary otherwise, and asiy again when both are missing.
    /// </summary>
    public static PdfPageRenderer CreateFromReference(FormFieldConverter converter, PdfDocument doc, PdfUtil.ImageType returnType)
    {
        if (converter.asiy != -1)
        {
            return new PdfPageRenderer(converter.asiy, doc, returnType);
        }
        if (converter.asiz != null)
        {
            return new PdfPageRenderer(converter.asiz, doc, returnType);
        }
        return new PdfPageRenderer(converter.asiy, doc, returnType);
    }

    /// <summary>
    /// Creates a child renderer for a form or mask group with the caller's scale and the given box,
    /// used for transparency groups and soft masks. doc is passed by ref but not reassigned here;
    /// callers then adjust the box, page size and PageInfo of the new renderer before calling
    /// RenderToBytes.
    /// </summary>
    public static PdfPageRenderer CreateWithBounds(int formId, ref PdfDocument doc, double scaleX, double scaleY, double[] target)
    {
        return new PdfPageRenderer(formId, doc, scaleX, scaleY, target);
    }

    /// <summary>
    /// After the base constructor loads the object, PageIndex is found by a linear search of
    /// doc.Pages for the same object id and stays -1 when the object is not a listed page, as
    /// happens for form and mask groups. asii is set to iqi divided by PageWidth and later scales
    /// stroke widths in FillShapeElement.
    /// </summary>
    internal PdfPageRenderer(int objectId, PdfDocument doc, PdfUtil.ImageType returnType) : base(objectId, doc)
    {
        this.PageIndex = -1;
        for (int i = 0; i < doc.Pages.Count; i++)
        {
            if (doc.Pages[i].Id == objectId)
            {
                this.PageIndex = i;
                break;
            }
        }
        this.ImageFormat = returnType;
        this.asii = this.iqi / this.PageWidth;
    }

    /// <summary>
    /// Same as the id constructor, except the page is matched with Equals on the dictionary; the
    /// search stops at the first match, and PageIndex stays -1 when no page has an equal
    /// dictionary.
    /// </summary>
    private PdfPageRenderer(PdfDictionary pageDictionary, PdfDocument doc, PdfUtil.ImageType returnType) : base(pageDictionary, doc)
    {
        this.PageIndex = -1;
        for (int i = 0; i < doc.Pages.Count; i++)
        {
            if (pageDictionary.Equals(doc.Pages[i].Dictionary))
            {
                this.PageIndex = i;
                break;
            }
        }
        this.ImageFormat = returnType;
        this.asii = this.iqi / this.PageWidth;
    }

    /// <summary>
    /// Callback the content parser calls for a form XObject: renders object c with a child
    /// renderer, applies the graphics state's soft mask if there is one, and returns a single image
    /// run placed by the group's BBox. It returns null when the child produces no bitmap or when
    /// the group's /S is not /Transparency, and throws when a soft mask has no indirect /G.
    /// </summary>
    internal TextRun[] ParseFormElements(PdfContentParser a, PdfDictionary b, int c, ref PdfDocument d, AppearanceContext e)
    {
        PdfDictionary group = null;
        // /Group may be an indirect reference or an inline dictionary string; TryParseReference
        // decides which, and both paths give the PdfDictionary whose /I, /K and /S are tested
        // below.
        string key = b["/Group"];
        int id = 0;
        if (PdfUtil.TryParseReference(key, out id))
        {
            group = d.GetDictionary(id);
        }
        else
        {
            group = new PdfDictionary(key);
        }
        // /BBox is passed through gii before four numbers are parsed from it, so an indirect BBox
        // is handled like an inline array.
        string fs = b["/BBox"];
        fs = d.gii(fs);
        double[] coords = PdfUtil.ParseDoubleArray(fs);
        // Coordinates at or below -16384, or at or above 16383, are replaced by the matching hqt,
        // hqu, hqv or hqw value of the appearance context. E.g. a BBox of [0 0 20000 500] keeps 0,
        // 0 and 500 and takes hqv in place of 20000.
        if ((coords[0] <= -16384.0) || (coords[0] >= 16383.0))
        {
            coords[0] = e.hqt;
        }
        if ((coords[1] <= -16384.0) || (coords[1] >= 16383.0))
        {
            coords[1] = e.hqu;
        }
        if ((coords[2] <= -16384.0) || (coords[2] >= 16383.0))
        {
            coords[2] = e.hqv;
        }
        if ((coords[3] <= -16384.0) || (coords[3] >= 16383.0))
        {
            coords[3] = e.hqw;
        }
        // The child renders form c at this renderer's scale; its page width and height are then
        // multiplied by the context's hsi() size factors, so the bitmap it produces follows the
        // context's scaling as well.
        PdfPageRenderer cl = CreateWithBounds(c, ref d, this.ScaleX, this.ScaleY, coords);
        cl.PageInfo = e;
        cl.PageWidth = cl.PageWidth * e.hsi().Width;
        cl.PageHeight = cl.PageHeight * e.hsi().Height;
        PdfDictionary sm = null;
        bool flag = false;
        // The soft mask of the current graphics state, unless it is /None in any letter case, is
        // resolved here only to decide the background; the masking itself happens after the
        // content has been rendered.
        if ((e.hrm.SoftMask != null) && (e.hrm.SoftMask.ToLower() != "/none"))
        {
            int smId = 0;
            if (PdfUtil.TryParseReference(e.hrm.SoftMask, out smId))
            {
                sm = d.GetDictionary(smId);
            }
            else
            {
                sm = new PdfDictionary(e.hrm.SoftMask);
            }
            // Isolated (/I true), non-knockout (/K false) groups under a /Luminosity mask are
            // rendered onto white, and flag makes ApplySoftMask hand the pair to
            // SoftMaskCompositor.hju instead of running its own per-pixel loop. The values are
            // compared as exact strings.
            if (group.Contains("/I") && (group["/I"] == "true") && group.Contains("/K") && (group["/K"] == "false") && sm.Contains("/S") && (sm["/S"] == "/Luminosity"))
            {
                cl.backgroundColor = Color.White;
                flag = true;
            }
        }
        // RenderToBytes turns rendering errors into a null result, so success is judged by
        // RenderedBitmap instead; the field is then cleared so this method owns the bitmap from
        // here on.
        cl.RenderToBytes();
        if (cl.RenderedBitmap == null)
        {
            return null;
        }
        Bitmap bmp = cl.RenderedBitmap;
        cl.RenderedBitmap = null;
        if ((e.hrm.SoftMask != null) && (e.hrm.SoftMask.ToLower() != "/none"))
        {
            int maskId = 0;
            PdfDictionary target = null;
            if (PdfUtil.TryParseReference(e.hrm.SoftMask, out maskId))
            {
                target = d.GetDictionary(maskId);
            }
            else
            {
                target = new PdfDictionary(e.hrm.SoftMask);
            }
            // Only soft masks whose /G is an indirect reference are handled; any other form
            // throws. The content child is disposed and a new child renders /G over the same box,
            // with the box normalised so that left < right and bottom < top.
            if (PdfUtil.TryParseReference(target["/G"], out maskId))
            {
                cl.Dispose();
                cl = CreateWithBounds(maskId, ref d, this.ScaleX, this.ScaleY, coords);
                cl.PageInfo = e;
                cl.BoxLeft = Math.Min(coords[0], coords[2]);
                cl.BoxRight = Math.Max(coords[0], coords[2]);
                cl.BoxBottom = Math.Min(coords[1], coords[3]);
                cl.BoxTop = Math.Max(coords[1], coords[3]);
                // The mask child's page size is the normalised box extent times the context scale,
                // so it covers the same area as the content group before being stretched below.
                cl.PageWidth = (cl.BoxRight - cl.BoxLeft) * e.hsi().Width;
                cl.PageHeight = (cl.BoxTop - cl.BoxBottom) * e.hsi().Height;
                cl.iuz();
                cl.RenderToBytes();
                Bitmap bitmap = cl.RenderedBitmap;
                cl.RenderedBitmap = null;
                // The mask is redrawn with high-quality settings onto a 32bpp ARGB canvas the size
                // of the content bitmap, because ApplySoftMask reads both bitmaps at the same
                // coordinates over the content bitmap's size.
                Bitmap bitmap2 = new Bitmap(bmp.Width, bmp.Height, PixelFormat.Format32bppArgb);
                using (Graphics g = Graphics.FromImage(bitmap2))
                {
                    PdfUtil.SetupGraphicsHighQuality(g);
                    g.DrawImage(bitmap, 0, 0, bitmap2.Width, bitmap2.Height);
                }
                PdfUtil.DisposeBitmap(ref bitmap);
                bmp = ApplySoftMask(target, d, bitmap2, bmp, flag);
            }
            else
            {
                throw new Exception("found a different softmask type");
            }
        }
        cl.Dispose();
        TextRun drawPart = null;
        // Only /Transparency groups give a result. The 3x3 matrix maps the unit image square onto
        // the BBox, scaling by |x2 - x1| and |y2 - y1| and moving to the lower-left corner: BBox
        // [10 20 110 70] gives scale 100 by 50 and offset (10, 20).
        string groupType = group["/S"];
        if (groupType == "/Transparency")
        {
            ClipPath groupMatrix = new ClipPath();
            groupMatrix[0, 0] = Math.Abs(coords[0] - coords[2]) * 1.0;
            groupMatrix[1, 1] = Math.Abs(coords[1] - coords[3]) * 1.0;
            groupMatrix[2, 0] = Math.Min(coords[0], coords[2]) * 1.0;
            groupMatrix[2, 1] = Math.Min(coords[1], coords[3]) * 1.0;
            // bmp is disposed right after the TextRun is built from it, so the run's image must
            // not depend on bmp staying alive.
            drawPart = new TextRun(groupMatrix, bmp);
            PdfUtil.DisposeBitmap(ref bmp);
        }
        if (drawPart != null)
        {
            return new TextRun[] { drawPart };
        }
        return null;
    }

    /// <summary>
    /// Applies soft-mask dictionary a to bitmapToMask using the rendered mask group maskBitmap and
    /// returns the masked bitmap. /Luminosity flattens the mask over the /BC backdrop and writes
    /// each pixel's luminance into the target's alpha; /Alpha copies the mask's alpha; any other /S
    /// returns the target unchanged. Both bitmaps are read at the same coordinates over the
    /// target's size.
    /// </summary>
    private static Bitmap ApplySoftMask(PdfDictionary a, PdfDocument doc, Bitmap maskBitmap, Bitmap bitmapToMask, bool useBackdrop)
    {
        bool flag = a["/S"] == "/Luminosity";
        if (flag)
        {
            // Backdrop is opaque black unless /BC is present with 1, 3 or 4 components; other
            // lengths keep black.
            Color transparent = Color.FromArgb(0xff, Color.Black);
            if (a["/BC"] != null)
            {
                string hexString = a["/BC"];
                hexString = doc.gii(hexString);
                double[] coloArray = PdfUtil.ParseDoubleArray(hexString);
                // /BC components in 0..1 are scaled to 0..255 by count: 1 is gray, 3 is RGB, 4 is
                // CMYK with K as a multiplier. E.g. CMYK [0 0.5 1 0.2]: the factor is 255 - 51 =
                // 204, giving r = 204, g = 204 × 128 / 255 = 102 and b = 0.
                switch (coloArray.Length)
                {
                    case 1:
                        transparent = Color.FromArgb(0xff, (int) (coloArray[0] * 255.0), (int) (coloArray[0] * 255.0), (int) (coloArray[0] * 255.0));
                        break;

                    case 3:
                        transparent = Color.FromArgb(0xff, (int) (coloArray[0] * 255.0), (int) (coloArray[1] * 255.0), (int) (coloArray[2] * 255.0));
                        break;

                    case 4:
                    {
                        int alpha = 0xff - ((int) (coloArray[3] * 255.0));
                        int r = (alpha * (0xff - ((int) (coloArray[0] * 255.0)))) / 0xff;
                        int g = (alpha * (0xff - ((int) (coloArray[1] * 255.0)))) / 0xff;
                        int b = (alpha * (0xff - ((int) (coloArray[2] * 255.0)))) / 0xff;
                        transparent = Color.FromArgb(0xff, r, g, b);
                        break;
                    }
                }
            }
            // The mask is drawn over an opaque canvas cleared to the backdrop, so transparent
            // parts of the mask take the /BC colour before luminance is measured. On this path the
            // passed maskBitmap is disposed, so callers must not use it afterwards.
            Bitmap image = new Bitmap(maskBitmap.Width, maskBitmap.Height, PixelFormat.Format32bppArgb);
            using (Graphics graphics = Graphics.FromImage(image))
            {
                graphics.Clear(transparent);
                graphics.DrawImage(maskBitmap, 0, 0);
            }
            PdfUtil.DisposeBitmap(ref maskBitmap);
            maskBitmap = image;
            // With useBackdrop the flattened mask and the target go to SoftMaskCompositor.hju, and
            // its result is returned in place of the per-pixel loop below.
            if (useBackdrop)
            {
                return SoftMaskCompositor.hju(maskBitmap, bitmapToMask);
            }
            // maskIterator walks bitmapToMask, the bitmap that is written, and
            // bitmapToMaskIterator walks the flattened maskBitmap, which is only read; both are
            // moved to the same (x, y) on each step.
            using (PixelAccessor maskIterator = new PixelAccessor(bitmapToMask))
            {
                using (PixelAccessor bitmapToMaskIterator = new PixelAccessor(maskBitmap))
                {
                    for (int y = 0; y < bitmapToMask.Height; y++)
                    {
                        for (int x = 0; x < bitmapToMask.Width; x++)
                        {
                            maskIterator.hap(x, y);
                            bitmapToMaskIterator.hap(x, y);
                            float mr;
                            float mg;
                            float mb;
                            // Mask colour per pixel: opaque pixels use their RGB, fully
                            // transparent ones count as white, and partly transparent ones are
                            // blended over white. E.g. alpha 128 with red 0 gives opacity 0.502
                            // and mr = 0.498 × 255 ≈ 127.
                            if (bitmapToMaskIterator.asar == 0xff)
                            {
                                mr = bitmapToMaskIterator.asao;
                                mg = bitmapToMaskIterator.asap;
                                mb = bitmapToMaskIterator.asaq;
                            }
                            else if (bitmapToMaskIterator.asar == 0)
                            {
                                mr = 0xff;
                                mg = 0xff;
                                mb = 0xff;
                            }
                            else
                            {
                                float opacity = bitmapToMaskIterator.asar / 255f;
                                float revOpacity = (1f - opacity) * 255f;
                                mr = revOpacity + (opacity * bitmapToMaskIterator.asao);
                                mg = revOpacity + (opacity * bitmapToMaskIterator.asap);
                                mb = revOpacity + (opacity * bitmapToMaskIterator.asaq);
                            }
                            // The weighted sum 0.3 R + 0.59 G + 0.11 B becomes the target pixel's
                            // alpha while its RGB is left as it was; a white mask pixel gives
                            // about 255 (kept) and a black one gives 0 (removed).
                            maskIterator.asar = (byte) ((0.3f * mr) + (0.59f * mg) + (0.11f * mb));
                        }
                    }
                }
            }
            return bitmapToMask;
        }
        // /Alpha masks copy the mask's alpha byte straight into the target with no backdrop or
        // luminance step; maskBitmap is not disposed on this path.
        if (a["/S"] == "/Alpha")
        {
            using (PixelAccessor maskIterator = new PixelAccessor(bitmapToMask))
            {
                using (PixelAccessor bitmapToMaskIterator = new PixelAccessor(maskBitmap))
                {
                    for (int y = 0; y < bitmapToMask.Height; y++)
                    {
                        for (int x = 0; x < bitmapToMask.Width; x++)
                        {
                            maskIterator.hap(x, y);
                            bitmapToMaskIterator.hap(x, y);
                            maskIterator.asar = bitmapToMaskIterator.asar;
                        }
                    }
                }
            }
        }
        return bitmapToMask;
    }

    /// <summary>
    /// Widgets are processed before markup annotations. Both methods return at once unless imu is
    /// set and ipy, which they iterate as annotation dictionaries, is not null.
    /// </summary>
    protected void RenderAnnotations(Graphics a)
    {
        this.RenderWidgets(a);
        this.RenderMarkupAnnotations(a);
    }

    /// <summary>
    /// Paints /Highlight annotations. Those with /AP are drawn through CreateAppearance with their
    /// /CA opacity applied to path runs; those without are filled as opaque yellow boxes, one for
    /// each /QuadPoints quad or one for /Rect. b, when given, is passed to DrawText so clipping
    /// text modes can size the text mask.
    /// </summary>
    private void RenderHighlights(Graphics a, Bitmap b = null)
    {
        if (!this.imu)
        {
            return;
        }
        if (this.ipy == null)
        {
            return;
        }
        foreach (PdfDictionary annotation in this.ipy)
        {
            if (!annotation.IsSubtype("/Highlight"))
            {
                continue;
            }
            double rectLeft = 0.0;
            double rectBottom = 0.0;
            string str = annotation["/Rect"];
            // /Rect is parsed here by dropping its first and last characters and splitting on
            // spaces; only the first two numbers are used, as the origin handed to
            // CreateAppearance.
            str = str.Substring(1, str.Length - 2).Trim();
            string[] strArray = str.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (annotation["/AP"] != null)
            {
                rectLeft = PdfUtil.ParseDouble(strArray[0]);
                rectBottom = PdfUtil.ParseDouble(strArray[1]);
                List<TextRun> aArr = this.CreateAppearance(annotation, rectBottom, rectLeft, null);
                Region clip = null;
                // Opacity starts at 1; an unreadable /CA leaves it at 1 because the parse
                // exception is swallowed.
                double ases = 1.0;
                if (annotation["/CA"] != null)
                {
                    try
                    {
                        ases = PdfUtil.ParseDouble(annotation["/CA"]);
                    }
                    catch
                    {
                    }
                }
                if (aArr == null)
                {
                    continue;
                }
                // Before each run the current clip is copied from its region data and restored,
                // along with the transform, after the run is drawn, so the clip set for one run
                // does not carry into the next.
                foreach (TextRun run in aArr)
                {
                    clip = new Region(a.Clip.GetRegionData());
                    if (TrySetClip(run, this.textClipPath, a))
                    {
                        // Runs with asfu false go to DrawText; runs with asfu set and asfw below
                        // zero have the /CA factor multiplied into both ases and aser and go to
                        // DrawVectorElement; all remaining runs are drawn as images.
                        if (!run.asfu)
                        {
                            this.DrawText(run, ref a, b);
                        }
                        else if (run.asfw < 0)
                        {
                            run.ColorState.ases = run.ColorState.ases * ases;
                            run.ColorState.aser = run.ColorState.aser * ases;
                            this.DrawVectorElement(run, ref a, b);
                        }
                        else
                        {
                            this.DrawImageElement(run, ref a);
                        }
                        a.ResetTransform();
                        a.Clip = clip;
                    }
                }
                continue;
            }
            // Without /AP the highlight is rebuilt from /QuadPoints: each group of 8 numbers is
            // one quad, and its axis-aligned box [minX minY maxX maxY] is kept. E.g. 100 700 200
            // 700 100 680 200 680 gives [100 680 200 700].
            List<double[]> list = new List<double[]>();
            if (annotation["/QuadPoints"] != null)
            {
                string str2 = annotation["/QuadPoints"];
                str2 = this.ObjectStore.gii(str2);
                double[] numArray2 = PdfUtil.ParseDoubleArray(str2);
                for (int x = 0; x < numArray2.Length; x += 8)
                {
                    list.Add(new double[4]);
                    list[list.Count - 1][0] = Math.Min(Math.Min(numArray2[x], numArray2[x + 2]), Math.Min(numArray2[x + 4], numArray2[x + 6]));
                    list[list.Count - 1][1] = Math.Min(Math.Min(numArray2[x + 1], numArray2[x + 3]), Math.Min(numArray2[x + 5], numArray2[x + 7]));
                    list[list.Count - 1][2] = Math.Max(Math.Max(numArray2[x], numArray2[x + 2]), Math.Max(numArray2[x + 4], numArray2[x + 6]));
                    list[list.Count - 1][3] = Math.Max(Math.Max(numArray2[x + 1], numArray2[x + 3]), Math.Max(numArray2[x + 5], numArray2[x + 7]));
                }
            }
            else
            {
                // Without /QuadPoints the whole /Rect is used as one box; list[0] is replaced by
                // the parsed array, so the box has whatever number of values /Rect held.
                string str4 = annotation["/Rect"];
                str4 = this.ObjectStore.gii(str4);
                list.Add(new double[4]);
                list[0] = PdfUtil.ParseDoubleArray(str4);
            }
            for (int k = 0; k < list.Count; k++)
            {
                double[] rect = list[k];
                Color highlight = Color.FromArgb(0xff, 0xff, 0xff, 0);
                // The top-left corner in PDF space (smaller x, larger y) is moved into the crop
                // box by subtracting BoxLeft and BoxBottom, and is rotated with the page through
                // PageRotate when ips is set.
                Point2D start = new Point2D(Math.Min(rect[0], rect[2]), Math.Max(rect[1], rect[3]));
                start.X -= this.BoxLeft;
                start.Y -= this.BoxBottom;
                SizeF size = new SizeF((float) Math.Abs(rect[0] - rect[2]), (float) Math.Abs(rect[1] - rect[3]));
                if (this.ips)
                {
                    ClipPath m = new ClipPath();
                    m[2, 0] = start.X;
                    m[2, 1] = start.Y;
                    m = m.PageRotate(this.asis, this.asit, this.PageRotation);
                    start.X = m[2, 0];
                    start.Y = m[2, 1];
                }
                // Device position: x = ScaleX × (x + OffsetY), and y flips the upward PDF axis as
                // PageHeight - y, adds OffsetX, scales, then adds VerticalOffset. E.g. scales 2,
                // PageHeight 792, offsets 0 and corner (100, 700) give (200, 184).
                Point2D r = new Point2D(this.ScaleX * (start.X + this.OffsetY), (this.ScaleY * ((this.PageHeight - start.Y) + this.OffsetX)) + this.VerticalOffset);
                size.Height *= (float) this.ScaleY;
                size.Width *= (float) this.ScaleX;
                // The box is filled with opaque yellow (ARGB 255, 255, 255, 0), covering the
                // content below instead of blending with it.
                a.FillRectangle(new SolidBrush(highlight), new RectangleF(r.GetPointF(), size));
            }
        }
    }

    /// <summary>
    /// Draws markup annotations: /Link borders, /FreeText appearances or a red outline with
    /// optional callout, /Stamp and /RichMedia appearances, and the appearance streams of eleven
    /// further markup subtypes. Coordinates are converted the same way as in RenderHighlights, and
    /// nothing runs unless imu is set and ipy is not null.
    /// </summary>
    private void RenderMarkupAnnotations(Graphics a)
    {
        if (!this.imu)
        {
            return;
        }
        string str = "";
        if (this.ipy == null)
        {
            return;
        }
        foreach (PdfDictionary annotation in this.ipy)
        {
            if (annotation.IsSubtype("/Link"))
            {
                // Links are drawn only when they carry /BS. The border width is the mean of ScaleX
                // and ScaleY, multiplied by /W when present, so /W 0 draws no border; e.g. /W 2 at
                // scales 1.5 and 2.5 gives 4 pixels.
                if (annotation["/BS"] == null)
                {
                    continue;
                }
                PdfDictionary borderStyle = new PdfDictionary(annotation["/BS"]);
                double borderWidth = (this.ScaleX + this.ScaleY) / 2.0;
                if (borderStyle["/W"] != null)
                {
                    borderWidth = (PdfUtil.ParseDouble(borderStyle["/W"]) * (this.ScaleX + this.ScaleY)) / 2.0;
                }
                if (borderWidth == 0.0)
                {
                    continue;
                }
                // Without /S in the border style nothing is drawn, even when a width is given.
                if (borderStyle["/S"] != null)
                {
                    string str2 = annotation["/Rect"];
                    str2 = this.ObjectStore.gii(str2);
                    double[] numArray = PdfUtil.ParseDoubleArray(str2);
                    // The box offsets pick BoxLeft or BoxBottom by page rotation: at 0° boxOffsetX
                    // is BoxLeft and boxOffsetY is BoxBottom, and at 90° the two swap, because
                    // |sin| and |cos| trade places.
                    double boxOffsetY = (Math.Abs(Math.Cos(PdfUtil.DegToRad(this.PageRotation))) * this.BoxBottom) + (Math.Abs(Math.Sin(PdfUtil.DegToRad(this.PageRotation))) * this.BoxLeft);
                    double boxOffsetX = (Math.Abs(Math.Sin(PdfUtil.DegToRad(this.PageRotation))) * this.BoxBottom) + (Math.Abs(Math.Cos(PdfUtil.DegToRad(this.PageRotation))) * this.BoxLeft);
                    // corner1 is the lower-left of /Rect, moved by the box offsets, scaled, and
                    // flipped to device y; corners 2 to 4 are reached by adding the scaled width
                    // to x and the scaled height to device y.
                    Point2D corner1 = new Point2D((Math.Min(numArray[0], numArray[2]) - boxOffsetX) * this.ScaleX, (this.PageHeight - (Math.Min(numArray[1], numArray[3]) - boxOffsetY)) * this.ScaleY);
                    SizeF ef = new SizeF((float) (Math.Abs(numArray[0] - numArray[2]) * this.ScaleX), (float) (Math.Abs(numArray[1] - numArray[3]) * this.ScaleY));
                    Pen p = new Pen(Brushes.Black, (float) borderWidth);
                    Point2D corner2 = new Point2D(corner1.X + ef.Width, corner1.Y);
                    Point2D corner3 = new Point2D(corner1.X + ef.Width, corner1.Y + ef.Height);
                    Point2D corner4 = new Point2D(corner1.X, corner1.Y + ef.Height);
                    bool drawBorder = true;
                    // /U draws only the edge from corner1 to corner2; /D sets the /D dash array,
                    // or 3 on 3 off when /D is missing, and still draws the full rectangle; any
                    // other style draws a solid rectangle.
                    switch (borderStyle["/S"])
                    {
                        case "/U":
                            {
                                a.DrawLine(p, corner1.GetPointF(), corner2.GetPointF());
                                drawBorder = false;
                                break;
                            }
                        case "/D":
                            {
                                float[] sourceArray;
                                if (borderStyle["/D"] != null)
                                {
                                    sourceArray = PdfUtil.PDFArrayToFloatArray(borderStyle["/D"]);
                                }
                                else
                                {
                                    sourceArray = new float[] { 3f, 3f };
                                }
                                float[] f = sourceArray;
                                float[] numArray3 = new float[f.Length];
                                // In GDI+, Pen.DashPattern lengths are multiples of the pen width,
                                // so the /D values are in effect scaled by borderWidth on the
                                // page.
                                for (int i = 0; i < numArray3.Length; i++)
                                {
                                    numArray3[i] = f[i];
                                }
                                p.DashPattern = numArray3;
                                p.DashOffset = 0f;
                                break;
                            }
                    }
                    if (drawBorder)
                    {
                        // The path goes round all four sides and then repeats the first side, so
                        // the starting corner is drawn as a line join instead of two open ends.
                        GraphicsPath path = new GraphicsPath();
                        path.AddLine(corner1.GetPointF(), corner2.GetPointF());
                        path.AddLine(corner2.GetPointF(), corner3.GetPointF());
                        path.AddLine(corner3.GetPointF(), corner4.GetPointF());
                        path.AddLine(corner4.GetPointF(), corner1.GetPointF());
                        path.AddLine(corner1.GetPointF(), corner2.GetPointF());
                        a.DrawPath(p, path);
                        path.Dispose();
                    }
                    p.Dispose();
                }
            }
            // FreeText: with /AP the appearance runs are created at offset 0,0 and drawn with /CA
            // opacity on path runs; without /AP a red outline of /Rect is drawn, with /RD insets
            // and an optional /CL callout line.
            if (annotation.IsSubtype("/FreeText") && this.imu)
            {
                double boxX = 0.0;
                double boxY = 0.0;
                double boxWidth = 0.0;
                double boxHeight = 0.0;
                string str3 = annotation["/Rect"];
                str3 = this.ObjectStore.gii(str3).Trim();
                str3 = PdfUtil.StripSquareBrackets(str3);
                string[] strArray2 = str3.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (annotation["/AP"] != null)
                {
                    boxX = PdfUtil.ParseDouble(strArray2[0]);
                    boxY = PdfUtil.ParseDouble(strArray2[1]);
                    List<TextRun> list = this.CreateAppearance(annotation, 0.0, 0.0, null);
                    Region region = null;
                    double opacity = 1.0;
                    if (annotation["/CA"] != null)
                    {
                        try
                        {
                            opacity = PdfUtil.ParseDouble(annotation["/CA"]);
                        }
                        catch
                        {
                        }
                    }
                    // A null appearance list is treated as empty, so a FreeText annotation whose
                    // appearance cannot be built draws nothing.
                    foreach (TextRun run in list ?? new List<TextRun>())
                    {
                        region = new Region(a.Clip.GetRegionData());
                        if (TrySetClip(run, this.textClipPath, a))
                        {
                            if (!run.asfu)
                            {
                                this.DrawText(run, ref a, null);
                            }
                            else if (run.asfw < 0)
                            {
                                run.ColorState.ases = run.ColorState.ases * opacity;
                                run.ColorState.aser = run.ColorState.aser * opacity;
                                this.DrawVectorElement(run, ref a, null);
                            }
                            else
                            {
                                this.DrawImageElement(run, ref a);
                            }
                            a.ResetTransform();
                            a.Clip = region;
                        }
                    }
                }
                else
                {
                    // Without /AP the smaller /Rect x and y give the origin inside the crop box,
                    // and the absolute spans times scale give the outline size, whichever corner
                    // order /Rect uses.
                    if (PdfUtil.ParseDouble(strArray2[0]) < PdfUtil.ParseDouble(strArray2[2]))
                    {
                        boxX = PdfUtil.ParseDouble(strArray2[0]) - this.BoxLeft;
                        boxWidth = (PdfUtil.ParseDouble(strArray2[2]) - PdfUtil.ParseDouble(strArray2[0])) * this.ScaleX;
                    }
                    else
                    {
                        boxX = PdfUtil.ParseDouble(strArray2[2]) - this.BoxLeft;
                        boxWidth = (PdfUtil.ParseDouble(strArray2[0]) - PdfUtil.ParseDouble(strArray2[2])) * this.ScaleX;
                    }
                    if (PdfUtil.ParseDouble(strArray2[1]) < PdfUtil.ParseDouble(strArray2[3]))
                    {
                        boxY = PdfUtil.ParseDouble(strArray2[1]) - this.BoxBottom;
                        boxHeight = (PdfUtil.ParseDouble(strArray2[3]) - PdfUtil.ParseDouble(strArray2[1])) * this.ScaleY;
                    }
                    else
                    {
                        boxY = PdfUtil.ParseDouble(strArray2[3]) - this.BoxBottom;
                        boxHeight = (PdfUtil.ParseDouble(strArray2[1]) - PdfUtil.ParseDouble(strArray2[3])) * this.ScaleY;
                    }
                    if (this.ips)
                    {
                        ClipPath m = new ClipPath();
                        m[2, 0] = boxX;
                        m[2, 1] = boxY;
                        ClipPath rotatedMatrix = m.PageRotate(this.asis, this.asit, this.PageRotation);
                        boxX = rotatedMatrix[2, 0];
                        boxY = rotatedMatrix[2, 1];
                    }
                    // y is flipped before scaling. A rotation above 90 has 360 subtracted, so 180
                    // becomes -180 and 270 becomes -90 before ComputeRotationOffsetX and
                    // ComputeRotationOffsetY see it.
                    boxY = this.PageHeight - boxY;
                    int rotation = this.PageRotation;
                    if (rotation > 90)
                    {
                        rotation -= 360;
                    }
                    double rotationOffsetX = this.ComputeRotationOffsetX(rotation, boxWidth, boxHeight);
                    double rotationOffsetY = this.ComputeRotationOffsetY(rotation, boxWidth, boxHeight);
                    // Pixel position: ScaleX × (x + OffsetY) plus the x rotation offset, and
                    // ScaleY × (flipped y + OffsetX) plus the y rotation offset and
                    // VerticalOffset.
                    Point2D position = new Point2D((this.ScaleX * (boxX + this.OffsetY)) + rotationOffsetX, (this.ScaleY * (boxY + this.OffsetX)) + rotationOffsetY + this.VerticalOffset);
                    Pen pen2 = new Pen(Brushes.Red, (float) this.ScaleX);
                    // /RD insets the outline: the first two values move the origin right and down
                    // and shrink the size, and the last two shrink it further. E.g. /RD [2 3 4 5]
                    // at scale 2: x += 4, width -= 12, y += 6, height -= 16.
                    string str4 = annotation["/RD"];
                    if (!string.IsNullOrEmpty(str4))
                    {
                        str4 = this.ObjectStore.gii(str4);
                        double[] numArray5 = PdfUtil.ParseDoubleArray(str4);
                        position.X += numArray5[0] * this.ScaleX;
                        boxWidth -= numArray5[0] * this.ScaleX;
                        position.Y += numArray5[1] * this.ScaleY;
                        boxHeight -= numArray5[1] * this.ScaleX;
                        boxWidth -= numArray5[2] * this.ScaleX;
                        boxHeight -= numArray5[3] * this.ScaleY;
                    }
                    a.DrawRectangle(pen2, (float) position.X, (float) position.Y, (float) boxWidth, (float) boxHeight);
                    // /CL callout: 4 numbers give one segment from start to end; with more, the
                    // segment from end to the third point is drawn as well. Box offsets are
                    // removed and y is flipped for each point.
                    str4 = annotation["/CL"];
                    if (!string.IsNullOrEmpty(str4))
                    {
                        double boxOffsetY = (Math.Abs(Math.Cos(PdfUtil.DegToRad(this.PageRotation))) * this.BoxBottom) + (Math.Abs(Math.Sin(PdfUtil.DegToRad(this.PageRotation))) * this.BoxLeft);
                        double boxOffsetX = (Math.Abs(Math.Sin(PdfUtil.DegToRad(this.PageRotation))) * this.BoxBottom) + (Math.Abs(Math.Cos(PdfUtil.DegToRad(this.PageRotation))) * this.BoxLeft);
                        str4 = this.ObjectStore.gii(str4);
                        double[] numArray6 = PdfUtil.ParseDoubleArray(str4);
                        Point2D start;
                        Point2D end;
                        if (numArray6.Length == 4)
                        {
                            start = new Point2D((numArray6[0] - boxOffsetX) * this.ScaleX, (this.PageHeight - numArray6[1] - boxOffsetY) * this.ScaleY);
                            end = new Point2D((numArray6[2] - boxOffsetX) * this.ScaleX, (this.PageHeight - numArray6[3] - boxOffsetY) * this.ScaleY);
                        }
                        else
                        {
                            start = new Point2D((numArray6[0] - boxOffsetX) * this.ScaleX, (this.PageHeight - numArray6[1] - boxOffsetY) * this.ScaleY);
                            end = new Point2D((numArray6[2] - boxOffsetX) * this.ScaleX, (this.PageHeight - numArray6[3] - boxOffsetY) * this.ScaleY);
                            Point2D calloutEnd = new Point2D((numArray6[4] - boxOffsetX) * this.ScaleX, (this.PageHeight - numArray6[5] - boxOffsetY) * this.ScaleY);
                            a.DrawLine(pen2, end.GetPointF(), calloutEnd.GetPointF());
                        }
                        a.DrawLine(pen2, start.GetPointF(), end.GetPointF());
                        // Arrowhead at start: a point 10 × ScaleX to the right of start is passed
                        // through an AffineMatrix built from the line angle in degrees, then
                        // rebuilt with 30 and with -60 about start; each result is drawn as a
                        // stroke from start.
                        Point2D[] first = new Point2D[] { new Point2D(start.X + (10.0 * this.ScaleX), start.Y) };
                        double angle = Math.Atan2(end.Y - start.Y, end.X - start.X);
                        AffineMatrix op = new AffineMatrix();
                        op.ibm(PdfUtil.Rad2Deg(angle), start);
                        op.ibq(first);
                        op.ibj();
                        op.ibm(30.0, start);
                        op.ibq(first);
                        a.DrawLine(pen2, start.GetPointF(), first[0].GetPointF());
                        op.ibj();
                        op.ibm(-60.0, start);
                        op.ibq(first);
                        a.DrawLine(pen2, start.GetPointF(), first[0].GetPointF());
                    }
                    pen2.Dispose();
                }
            }
            else if (annotation.IsSubtype("/Stamp") || annotation.IsSubtype("/RichMedia"))
            {
                // Stamp and RichMedia annotations are drawn when any of imv, imu or imw is set,
                // and only through their /AP appearance; an indirect /Rect is first resolved with
                // gii.
                if (this.imv || this.imu || this.imw)
                {
                    double rectX = 0.0;
                    double rectY = 0.0;
                    string jpg = annotation["/Rect"];
                    if (PdfUtil.IsIndirectReference(jpg))
                    {
                        jpg = this.ObjectStore.gii(jpg).Trim();
                    }
                    jpg = jpg.Substring(1, jpg.Length - 2).Trim();
                    string[] strArray3 = jpg.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    if (PdfUtil.ParseDouble(strArray3[0]) < PdfUtil.ParseDouble(strArray3[2]))
                    {
                        rectX = PdfUtil.ParseDouble(strArray3[0]) - this.BoxLeft;
                    }
                    else
                    {
                        rectX = PdfUtil.ParseDouble(strArray3[2]) - this.BoxLeft;
                    }
                    if (PdfUtil.ParseDouble(strArray3[1]) < PdfUtil.ParseDouble(strArray3[3]))
                    {
                        rectY = PdfUtil.ParseDouble(strArray3[1]) - this.BoxBottom;
                    }
                    else
                    {
                        rectY = PdfUtil.ParseDouble(strArray3[3]) - this.BoxBottom;
                    }
                    if (this.ips)
                    {
                        ClipPath m = new ClipPath();
                        m[2, 0] = rectX;
                        m[2, 1] = rectY;
                        ClipPath rotatedMatrix = m.PageRotate(this.asis, this.asit, this.PageRotation);
                        rectX = rotatedMatrix[2, 0];
                        rectY = rotatedMatrix[2, 1];
                    }
                    rectY = this.PageHeight - rectY;
                    if (annotation["/AP"] != null)
                    {
                        rectX = PdfUtil.ParseDouble(strArray3[0]);
                        rectY = PdfUtil.ParseDouble(strArray3[1]);
                        List<TextRun> list2 = this.CreateAppearance(annotation, rectY, rectX, null);
                        Region region2 = null;
                        double opacity = 1.0;
                        if (annotation["/CA"] != null)
                        {
                            try
                            {
                                opacity = PdfUtil.ParseDouble(annotation["/CA"]);
                            }
                            catch
                            {
                            }
                        }
                        if (list2 != null)
                        {
                            foreach (TextRun run in list2)
                            {
                                region2 = new Region(a.Clip.GetRegionData());
                                if (TrySetClip(run, this.textClipPath, a))
                                {
                                    // Runs that carry a bitmap in huw skip the text and path
                                    // branches and go to DrawImage; the clip is reset first so the
                                    // annotation clip does not cut the image.
                                    if (!run.asfu && (run.huw == null))
                                    {
                                        this.DrawText(run, ref a, null);
                                    }
                                    else if ((run.asfw < 0) && (run.huw == null))
                                    {
                                        run.ColorState.ases = run.ColorState.ases * opacity;
                                        run.ColorState.aser = run.ColorState.aser * opacity;
                                        this.DrawVectorElement(run, ref a, null);
                                    }
                                    else
                                    {
                                        a.ResetClip();
                                        // Target rectangle from the run's start matrix: width
                                        // |a×ScaleX + c×ScaleY|, height |d×ScaleY - b×ScaleX|, top
                                        // = (PageHeight - StartMatrix.Y) × ScaleY - height. E.g.
                                        // a=100, d=50, b=c=0, X=72, Y=600, scale 1, PageHeight 792
                                        // give (72, 142, 100, 50).
                                        int width = Math.Abs((int) Math.Round(run.StartMatrix[0, 0] * this.ScaleX) + (int) Math.Round(run.StartMatrix[1, 0] * this.ScaleY));
                                        int height = Math.Abs((int) Math.Round(run.StartMatrix[1, 1] * this.ScaleY) - (int) Math.Round(run.StartMatrix[0, 1] * this.ScaleX));
                                        int left = (int) Math.Round(run.StartMatrix.X * this.ScaleX);
                                        int y = (int) Math.Round(((this.PageHeight - run.StartMatrix.Y) * this.ScaleY) - height);
                                        this.DrawImage(run, ref a, true, new Rectangle(left, y, width, height));
                                    }
                                    a.ResetTransform();
                                    a.Clip = region2;
                                }
                            }
                        }
                    }
                }
            }
            else if (annotation.IsSubtype("/Text") || annotation.IsSubtype("/Line") || annotation.IsSubtype("/Square") || annotation.IsSubtype("/Circle") || annotation.IsSubtype("/Polygon") || annotation.IsSubtype("/PolyLine") || annotation.IsSubtype("/Underline") || annotation.IsSubtype("/Squiggly") || annotation.IsSubtype("/StrikeOut") || annotation.IsSubtype("/Ink") || annotation.IsSubtype("/FileAttachment"))
            {
                // For Text, Line, Square, Circle, Polygon, PolyLine, Underline, Squiggly,
                // StrikeOut, Ink and FileAttachment, /Rect is split on spaces and newlines. Only
                // annotations with /AP produce runs, which are drawn as text, as paths with /CA
                // opacity, or, when ExcludeHidden is set, as images stretched over /Rect.
                string jpg = annotation["/Rect"];
                if (PdfUtil.IsIndirectReference(jpg))
                {
                    jpg = this.ObjectStore.gii(jpg).Trim();
                }
                jpg = jpg.Substring(1, jpg.Length - 2).Trim();
                string[] strArray4 = jpg.Split(new char[] { ' ', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                double rectX = 0.0;
                double rectY = 0.0;
                if (PdfUtil.ParseDouble(strArray4[0]) < PdfUtil.ParseDouble(strArray4[2]))
                {
                    rectX = PdfUtil.ParseDouble(strArray4[0]) - this.BoxLeft;
                }
                else
                {
                    rectX = PdfUtil.ParseDouble(strArray4[2]) - this.BoxLeft;
                }
                if (PdfUtil.ParseDouble(strArray4[1]) < PdfUtil.ParseDouble(strArray4[3]))
                {
                    rectY = PdfUtil.ParseDouble(strArray4[1]) - this.BoxBottom;
                }
                else
                {
                    rectY = PdfUtil.ParseDouble(strArray4[3]) - this.BoxBottom;
                }
                if (this.ips)
                {
                    ClipPath m = new ClipPath();
                    m[2, 0] = rectX;
                    m[2, 1] = rectY;
                    ClipPath rotatedMatrix = m.PageRotate(this.asis, this.asit, this.PageRotation);
                    rectX = rotatedMatrix[2, 0];
                    rectY = rotatedMatrix[2, 1];
                }
                rectY = this.PageHeight - rectY;
                if (annotation["/Subtype"] != null)
                {
                    rectX = PdfUtil.ParseDouble(strArray4[0]);
                    rectY = PdfUtil.ParseDouble(strArray4[1]);
                    string[] strArray5 = null;
                    List<TextRun> list3 = null;
                    if (annotation["/AP"] != null)
                    {
                        strArray5 = new string[strArray4.Length];
                        strArray4.CopyTo(strArray5, 0);
                        list3 = this.CreateAppearance(annotation, rectY, rectX, null);
                    }
                    else
                    {
                        strArray5 = new string[strArray4.Length];
                        strArray4.CopyTo(strArray5, 0);
                    }
                    Region region3 = null;
                    double opacity = 1.0;
                    if (annotation["/CA"] != null)
                    {
                        try
                        {
                            opacity = PdfUtil.ParseDouble(annotation["/CA"]);
                        }
                        catch
                        {
                        }
                    }
                    if ((list3 != null) && (list3.Count > 0))
                    {
                        foreach (TextRun run in list3)
                        {
                            region3 = new Region(a.Clip.GetRegionData());
                            if (TrySetClip(run, this.textClipPath, a))
                            {
                                if (!run.asfu && (run.huw == null))
                                {
                                    this.DrawText(run, ref a, null);
                                }
                                else if ((run.asfw < 0) && (run.huw == null))
                                {
                                    run.ColorState.ases = run.ColorState.ases * opacity;
                                    run.ColorState.aser = run.ColorState.aser * opacity;
                                    this.DrawVectorElement(run, ref a, null);
                                }
                                else if (this.ExcludeHidden)
                                {
                                    a.ResetClip();
                                    // Image runs are stretched over /Rect, with the second pair
                                    // taken as the upper corner: width and height are the spans in
                                    // pixels, and top is PageHeight minus the second y. E.g. /Rect
                                    // [50 100 150 140] at scale 1 and PageHeight 792 gives (50,
                                    // 652, 100, 40).
                                    Point2D start = new Point2D(PdfUtil.ParseDouble(strArray5[0]), PdfUtil.ParseDouble(strArray5[1]));
                                    Point2D end = new Point2D(PdfUtil.ParseDouble(strArray5[2]), PdfUtil.ParseDouble(strArray5[3]));
                                    int width = (int) Math.Round(Math.Abs(end.X - start.X) * this.ScaleX);
                                    int height = (int) Math.Round(Math.Abs(end.Y - start.Y) * this.ScaleY);
                                    int left = (int) Math.Round(start.X * this.ScaleX);
                                    int y = (int) Math.Round((this.PageHeight - end.Y) * this.ScaleY);
                                    this.DrawImage(run, ref a, true, new Rectangle(left, y, width, height));
                                }
                                a.ResetTransform();
                                a.Clip = region3;
                            }
                        }
                    }
                }
            }
            if ((str.Length > 0) && !PdfUtil.gvm(str))
            {
                str = str + "\r\n";
            }
        }
    }

    /// <summary>
    /// Walks widget annotations and, for choice (/Ch), text (/Tx) and button (/Btn) fields, and for
    /// widgets that take the field type from /Parent, turns /Rect into an origin relative to the
    /// crop box, rotated with the page, and a size in pixels. It reads each field's value, default
    /// value and selection, building the option and checked markup in a local string.
    /// </summary>
    private void RenderWidgets(Graphics a)
    {
        if (!this.imu)
        {
            return;
        }
        string str = "";
        if (this.ipy == null)
        {
            return;
        }
        foreach (PdfDictionary widget in this.ipy)
        {
            if (widget.IsSubtype("/Widget"))
            {
                if (widget["/FT"] != null)
                {
                    if (widget["/FT"] == "/Ch")
                    {
                        // /Opt may be inline or an indirect reference whose first token is the
                        // object number, read with ghb. Each parenthesised string becomes an
                        // entry, and a backslash keeps itself and the next character so escapes
                        // reach gfs intact. The first unescaped ')' ends an entry; e.g.
                        // [(Red)(Green)] gives Red and Green.
                        ArrayList list = new ArrayList();
                        if (widget["/Opt"] != null)
                        {
                            string str2 = widget["/Opt"];
                            if (!PdfUtil.StartsWith(str2, '['))
                            {
                                str2 = this.ObjectStore.ghb(PdfUtil.ParseInt(str2.Split(new char[] { ' ', '\n' })[0]));
                            }
                            bool inString = false;
                            string str3 = "";
                            for (int j = 0; j < str2.Length; j++)
                            {
                                char ch = str2[j];
                                if (!inString && (ch == '('))
                                {
                                    inString = true;
                                    continue;
                                }
                                if (!inString)
                                {
                                    continue;
                                }
                                if (ch == ')')
                                {
                                    list.Add(str3);
                                    str3 = "";
                                    inString = false;
                                }
                                else if (ch == '\\')
                                {
                                    str3 = str3 + ch.ToString();
                                    str3 = str3 + str2[j + 1].ToString();
                                    j++;
                                }
                                else
                                {
                                    str3 = str3 + ch.ToString();
                                }
                            }
                        }
                        string[] strArray = new string[list.Count];
                        for (int k = 0; k < list.Count; k++)
                        {
                            // Each raw entry is wrapped in parentheses again so gfs receives it as
                            // a PDF string literal to decode.
                            strArray[k] = this.ObjectStore.gfs("(" + list[k]?.ToString() + ")");
                        }
                        // The geometry and option markup are produced only when one of inn, inm or
                        // ino is set.
                        if (this.inn || this.inm || this.ino)
                        {
                            string jpg = widget["/Rect"];
                            if (PdfUtil.IsIndirectReference(jpg))
                            {
                                jpg = this.ObjectStore.gii(jpg).Trim();
                            }
                            jpg = jpg.Substring(1, jpg.Length - 2).Trim();
                            string[] strArray2 = jpg.Split(new char[] { ' ', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                            double rectX = 0.0;
                            double rectY = 0.0;
                            int rectWidth = 0;
                            int rectHeight = 0;
                            // For either corner order the smaller x and y become the origin
                            // relative to BoxLeft and BoxBottom, and the spans, scaled and
                            // rounded, become width and height. E.g. /Rect [300 500 100 520],
                            // BoxLeft 0, ScaleX 2 gives rectX 100 and rectWidth 400.
                            if (PdfUtil.ParseDouble(strArray2[0]) < PdfUtil.ParseDouble(strArray2[2]))
                            {
                                rectX = PdfUtil.ParseDouble(strArray2[0]) - this.BoxLeft;
                                rectWidth = (int) Math.Round((PdfUtil.ParseDouble(strArray2[2]) - PdfUtil.ParseDouble(strArray2[0])) * this.ScaleX, 0);
                            }
                            else
                            {
                                rectX = PdfUtil.ParseDouble(strArray2[2]) - this.BoxLeft;
                                rectWidth = (int) Math.Round((PdfUtil.ParseDouble(strArray2[0]) - PdfUtil.ParseDouble(strArray2[2])) * this.ScaleX, 0);
                            }
                            if (PdfUtil.ParseDouble(strArray2[1]) < PdfUtil.ParseDouble(strArray2[3]))
                            {
                                rectY = PdfUtil.ParseDouble(strArray2[1]) - this.BoxBottom;
                                rectHeight = (int) Math.Round((PdfUtil.ParseDouble(strArray2[3]) - PdfUtil.ParseDouble(strArray2[1])) * this.ScaleY, 0);
                            }
                            else
                            {
                                rectY = PdfUtil.ParseDouble(strArray2[3]) - this.BoxBottom;
                                rectHeight = (int) Math.Round((PdfUtil.ParseDouble(strArray2[1]) - PdfUtil.ParseDouble(strArray2[3])) * this.ScaleY, 0);
                            }
                            // With ips set only the translation row of a fresh ClipPath holds the
                            // point, so PageRotate with asis, asit and PageRotation moves the
                            // origin without scaling it.
                            if (this.ips)
                            {
                                ClipPath m = new ClipPath();
                                m[2, 0] = rectX;
                                m[2, 1] = rectY;
                                ClipPath rotatedMatrix = m.PageRotate(this.asis, this.asit, this.PageRotation);
                                rectX = rotatedMatrix[2, 0];
                                rectY = rotatedMatrix[2, 1];
                            }
                            rectY = this.PageHeight - rectY;
                            int rotation = this.PageRotation;
                            if (rotation > 90)
                            {
                                rotation -= 360;
                            }
                            double rotationOffsetX = this.ComputeRotationOffsetX(rotation, rectWidth, rectHeight);
                            double rotationOffsetY = this.ComputeRotationOffsetY(rotation, rectWidth, rectHeight);
                            // Option font size is rectHeight - 5 pixels, but any value above 12 ×
                            // FontScale is replaced by 10 × FontScale; e.g. height 30 and
                            // FontScale 1 give 25, which is above 12 and so becomes 10.
                            int fontSize = rectHeight - 5;
                            if (fontSize > (int) (12.0 * this.FontScale))
                            {
                                fontSize = (int) (10.0 * this.FontScale);
                            }
                            string str6 = "";
                            // /V overrides /DV when both exist, because it is read second; each is
                            // decoded by gfs and then passed through gtm.
                            if (widget["/DV"] != null)
                            {
                                str6 = PdfUtil.gtm(this.ObjectStore.gfs(widget["/DV"]));
                            }
                            if (widget["/V"] != null)
                            {
                                str6 = PdfUtil.gtm(this.ObjectStore.gfs(widget["/V"]));
                            }
                            ArrayList list2 = new ArrayList();
                            // /I lists selected option indices, inline or indirect. When it has
                            // entries, options are marked selected by index; otherwise an option
                            // is selected when its decoded text equals the value.
                            if (widget["/I"] != null)
                            {
                                string str7 = widget["/I"];
                                if (!PdfUtil.StartsWith(str7, '['))
                                {
                                    str7 = this.ObjectStore.ghb(PdfUtil.ParseInt(str7.Split(new char[] { ' ', '\n' })[0]));
                                }
                                str7 = str7.Substring(1, str7.Length - 2).Trim();
                                string[] strArray3 = str7.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                                for (int n = 0; n < strArray3.Length; n++)
                                {
                                    list2.Add(PdfUtil.ParseInt(strArray3[n]));
                                }
                            }
                            if (list2.Count > 0)
                            {
                                int optionIndex = 0;
                                foreach (string str9 in strArray)
                                {
                                    // Each option becomes an HTML <option> element with the
                                    // computed pixel font size, its text used for both value and
                                    // label, and " selected" added when chosen.
                                    str = str + "  <option style=\"font-size:" + fontSize.ToString() + "px;\"";
                                    if (list2.Contains(optionIndex))
                                    {
                                        str = str + " selected";
                                    }
                                    str = str + " value=\"" + str9 + "\">" + str9 + "</option>\r\n";
                                    optionIndex++;
                                }
                            }
                            else
                            {
                                foreach (string str10 in strArray)
                                {
                                    str = str + "  <option style=\"font-size:" + fontSize.ToString() + "px;\"";
                                    if (str10 == str6)
                                    {
                                        str = str + " selected";
                                    }
                                    str = str + " value=\"" + str10 + "\">" + str10 + "</option>\r\n";
                                }
                            }
                            str = str + "</select></div>\r\n";
                        }
                    }
                    else if (widget["/FT"] == "/Tx")
                    {
                        // Text fields (gated by ina, inb or inc) use the same rectangle handling;
                        // the value is /DV when it is not blank, else /V, else an empty string.
                        if (this.ina || this.inb || this.inc)
                        {
                            string rec = widget["/Rect"];
                            if (PdfUtil.IsIndirectReference(rec))
                            {
                                rec = this.ObjectStore.gii(rec).Trim();
                            }
                            rec = rec.Substring(1, rec.Length - 2).Trim();
                            string[] strArray4 = rec.Split(new char[] { ' ', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                            double rectX = 0.0;
                            double rectY = 0.0;
                            int rectWidth = 0;
                            int rectHeight = 0;
                            if (PdfUtil.ParseDouble(strArray4[0]) < PdfUtil.ParseDouble(strArray4[2]))
                            {
                                rectX = PdfUtil.ParseDouble(strArray4[0]) - this.BoxLeft;
                                rectWidth = (int) Math.Round((PdfUtil.ParseDouble(strArray4[2]) - PdfUtil.ParseDouble(strArray4[0])) * this.ScaleX, 0);
                            }
                            else
                            {
                                rectX = PdfUtil.ParseDouble(strArray4[2]) - this.BoxLeft;
                                rectWidth = (int) Math.Round((PdfUtil.ParseDouble(strArray4[0]) - PdfUtil.ParseDouble(strArray4[2])) * this.ScaleX, 0);
                            }
                            if (PdfUtil.ParseDouble(strArray4[1]) < PdfUtil.ParseDouble(strArray4[3]))
                            {
                                rectY = PdfUtil.ParseDouble(strArray4[1]) - this.BoxBottom;
                                rectHeight = (int) Math.Round((PdfUtil.ParseDouble(strArray4[3]) - PdfUtil.ParseDouble(strArray4[1])) * this.ScaleY, 0);
                            }
                            else
                            {
                                rectY = PdfUtil.ParseDouble(strArray4[3]) - this.BoxBottom;
                                rectHeight = (int) Math.Round((PdfUtil.ParseDouble(strArray4[1]) - PdfUtil.ParseDouble(strArray4[3])) * this.ScaleY, 0);
                            }
                            if (this.ips)
                            {
                                ClipPath m = new ClipPath();
                                m[2, 0] = rectX;
                                m[2, 1] = rectY;
                                ClipPath rotatedMatrix = m.PageRotate(this.asis, this.asit, this.PageRotation);
                                rectX = rotatedMatrix[2, 0];
                                rectY = rotatedMatrix[2, 1];
                            }
                            rectY = this.PageHeight - rectY;
                            int rotation = this.PageRotation;
                            if (rotation > 90)
                            {
                                rotation -= 360;
                            }
                            double rotationOffsetX = this.ComputeRotationOffsetX(rotation, rectWidth, rectHeight);
                            double rotationOffsetY = this.ComputeRotationOffsetY(rotation, rectWidth, rectHeight);
                            string str11 = this.ObjectStore.gfs(widget["/DV"]);
                            if ((str11 == null) || (str11.Trim().Length == 0))
                            {
                                str11 = this.ObjectStore.gfs(widget["/V"]);
                            }
                            if (str11 == null)
                            {
                                str11 = "";
                            }
                        }
                    }
                    else if (widget["/FT"] == "/Btn")
                    {
                        // Buttons with bit 0x10000 of /Ff set take this branch, gated by ing, inh
                        // or ini; they only compute the rectangle and rotation offsets.
                        if ((widget["/Ff"] != null) && ((PdfUtil.ParseInt(widget["/Ff"]) & 0x10000) != 0))
                        {
                            if (widget["/MK"] != null)
                            {
                                new PdfDictionary(widget["/MK"]);
                            }
                            if (this.ing || this.inh || this.ini)
                            {
                                string err = widget["/Rect"];
                                if (PdfUtil.IsIndirectReference(err))
                                {
                                    err = this.ObjectStore.gii(err).Trim();
                                }
                                err = err.Substring(1, err.Length - 2).Trim();
                                string[] strArray5 = err.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                                double rectX = 0.0;
                                double rectY = 0.0;
                                int rectWidth = 0;
                                int rectHeight = 0;
                                if (PdfUtil.ParseDouble(strArray5[0]) < PdfUtil.ParseDouble(strArray5[2]))
                                {
                                    rectX = PdfUtil.ParseDouble(strArray5[0]) - this.BoxLeft;
                                    rectWidth = (int) Math.Round((PdfUtil.ParseDouble(strArray5[2]) - PdfUtil.ParseDouble(strArray5[0])) * this.ScaleX, 0);
                                }
                                else
                                {
                                    rectX = PdfUtil.ParseDouble(strArray5[2]) - this.BoxLeft;
                                    rectWidth = (int) Math.Round((PdfUtil.ParseDouble(strArray5[0]) - PdfUtil.ParseDouble(strArray5[2])) * this.ScaleX, 0);
                                }
                                if (PdfUtil.ParseDouble(strArray5[1]) < PdfUtil.ParseDouble(strArray5[3]))
                                {
                                    rectY = PdfUtil.ParseDouble(strArray5[1]) - this.BoxBottom;
                                    rectHeight = (int) Math.Round((PdfUtil.ParseDouble(strArray5[3]) - PdfUtil.ParseDouble(strArray5[1])) * this.ScaleY, 0);
                                }
                                else
                                {
                                    rectY = PdfUtil.ParseDouble(strArray5[3]) - this.BoxBottom;
                                    rectHeight = (int) Math.Round((PdfUtil.ParseDouble(strArray5[1]) - PdfUtil.ParseDouble(strArray5[3])) * this.ScaleY, 0);
                                }
                                if (this.ips)
                                {
                                    ClipPath m = new ClipPath();
                                    m[2, 0] = rectX;
                                    m[2, 1] = rectY;
                                    ClipPath rotatedMatrix = m.PageRotate(this.asis, this.asit, this.PageRotation);
                                    rectX = rotatedMatrix[2, 0];
                                    rectY = rotatedMatrix[2, 1];
                                }
                                rectY = this.PageHeight - rectY;
                                int rotation = this.PageRotation;
                                if (rotation > 90)
                                {
                                    rotation -= 360;
                                }
                                double rotationOffsetX = this.ComputeRotationOffsetX(rotation, rectWidth, rectHeight);
                                double rotationOffsetY = this.ComputeRotationOffsetY(rotation, rectWidth, rectHeight);
                            }
                        }
                        else if (this.ind || this.ine || this.inf)
                        {
                            // Other buttons, gated by ind, ine or inf, read /Rect through gwy and
                            // take its four values as x, y, width and height. They count as
                            // checked when /AS or /V is present and is not /Off.
                            string jpg2 = widget["/Rect"];
                            if (PdfUtil.IsIndirectReference(jpg2))
                            {
                                jpg2 = this.ObjectStore.gii(jpg2).Trim();
                            }
                            double[] numArray2 = PdfUtil.gwy(jpg2);
                            double rectX = numArray2[0];
                            double rectY = numArray2[1];
                            int rectWidth = (int) numArray2[2];
                            int rectHeight = (int) numArray2[3];
                            if (this.ips)
                            {
                                ClipPath m = new ClipPath();
                                m[2, 0] = rectX;
                                m[2, 1] = rectY;
                                ClipPath rotatedMatrix = m.PageRotate(this.asis, this.asit, this.PageRotation);
                                rectX = rotatedMatrix[2, 0];
                                rectY = rotatedMatrix[2, 1];
                            }
                            rectY = this.PageHeight - rectY;
                            int rotation = this.PageRotation;
                            if (rotation > 90)
                            {
                                rotation -= 360;
                            }
                            double rotationOffsetX = this.ComputeRotationOffsetX(rotation, rectWidth, rectHeight);
                            double rotationOffsetY = this.ComputeRotationOffsetY(rotation, rectWidth, rectHeight);
                            if (((widget["/AS"] != null) && (widget["/AS"] != "/Off")) || ((widget["/V"] != null) && (widget["/V"] != "/Off")))
                            {
                                str = str + " checked=\"true\"";
                            }
                            str = str + "/>";
                        }
                    }
                }
                else if (widget["/Parent"] != null)
                {
                    // Widgets without /FT use their /Parent, whose object number is the first
                    // token of the reference. /Tx parents supply /DV and /V; parents with bit
                    // 0x8000 of /Ff get the checked test applied to the widget's own /AS and /V.
                    string str12 = widget["/Parent"];
                    str12 = str12.Split(new char[] { ' ', '\n' })[0];
                    PdfDictionary parentField = this.ObjectStore.GetDictionary(PdfUtil.ParseInt(str12));
                    if (parentField["/FT"] == "/Tx")
                    {
                        if (this.ina || this.inb || this.inc)
                        {
                            string rec = widget["/Rect"];
                            if (PdfUtil.IsIndirectReference(rec))
                            {
                                rec = this.ObjectStore.gii(rec).Trim();
                            }
                            rec = rec.Substring(1, rec.Length - 2).Trim();
                            string[] strArray6 = rec.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                            double rectX = 0.0;
                            double rectY = 0.0;
                            int rectWidth = 0;
                            int rectHeight = 0;
                            if (PdfUtil.ParseDouble(strArray6[0]) < PdfUtil.ParseDouble(strArray6[2]))
                            {
                                rectX = PdfUtil.ParseDouble(strArray6[0]) - this.BoxLeft;
                                rectWidth = (int) Math.Round((PdfUtil.ParseDouble(strArray6[2]) - PdfUtil.ParseDouble(strArray6[0])) * this.ScaleX, 0);
                            }
                            else
                            {
                                rectX = PdfUtil.ParseDouble(strArray6[2]) - this.BoxLeft;
                                rectWidth = (int) Math.Round((PdfUtil.ParseDouble(strArray6[0]) - PdfUtil.ParseDouble(strArray6[2])) * this.ScaleX, 0);
                            }
                            if (PdfUtil.ParseDouble(strArray6[1]) < PdfUtil.ParseDouble(strArray6[3]))
                            {
                                rectY = PdfUtil.ParseDouble(strArray6[1]) - this.BoxBottom;
                                rectHeight = (int) Math.Round((PdfUtil.ParseDouble(strArray6[3]) - PdfUtil.ParseDouble(strArray6[1])) * this.ScaleY, 0);
                            }
                            else
                            {
                                rectY = PdfUtil.ParseDouble(strArray6[3]) - this.BoxBottom;
                                rectHeight = (int) Math.Round((PdfUtil.ParseDouble(strArray6[1]) - PdfUtil.ParseDouble(strArray6[3])) * this.ScaleY, 0);
                            }
                            if (this.ips)
                            {
                                ClipPath m = new ClipPath();
                                m[2, 0] = rectX;
                                m[2, 1] = rectY;
                                ClipPath rotatedMatrix = m.PageRotate(this.asis, this.asit, this.PageRotation);
                                rectX = rotatedMatrix[2, 0];
                                rectY = rotatedMatrix[2, 1];
                            }
                            rectY = this.PageHeight - rectY;
                            int rotation = this.PageRotation;
                            if (rotation > 90)
                            {
                                rotation -= 360;
                            }
                            double rotationOffsetX = this.ComputeRotationOffsetX(rotation, rectWidth, rectHeight);
                            double rotationOffsetY = this.ComputeRotationOffsetY(rotation, rectWidth, rectHeight);
                            string str14 = this.ObjectStore.gfs(parentField["/DV"]);
                            if ((str14 == null) || (str14.Trim().Length == 0))
                            {
                                str14 = this.ObjectStore.gfs(parentField["/V"]);
                            }
                            if (str14 == null)
                            {
                                str14 = "";
                            }
                        }
                    }
                    else if ((parentField["/Ff"] != null) && ((PdfUtil.ParseInt(parentField["/Ff"]) & 0x8000) != 0))
                    {
                        if (widget["/MK"] != null)
                        {
                            new PdfDictionary(widget["/MK"]);
                        }
                        if (this.inj || this.ink || this.inl)
                        {
                            string key = widget["/Rect"];
                            if (PdfUtil.IsIndirectReference(key))
                            {
                                key = this.ObjectStore.gii(key).Trim();
                            }
                            key = key.Substring(1, key.Length - 2).Trim();
                            string[] strArray7 = key.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                            double rectX = 0.0;
                            double rectY = 0.0;
                            int rectWidth = 0;
                            int rectHeight = 0;
                            if (PdfUtil.ParseDouble(strArray7[0]) < PdfUtil.ParseDouble(strArray7[2]))
                            {
                                rectX = PdfUtil.ParseDouble(strArray7[0]) - this.BoxLeft;
                                rectWidth = (int) Math.Round((PdfUtil.ParseDouble(strArray7[2]) - PdfUtil.ParseDouble(strArray7[0])) * this.ScaleX, 0);
                            }
                            else
                            {
                                rectX = PdfUtil.ParseDouble(strArray7[2]) - this.BoxLeft;
                                rectWidth = (int) Math.Round((PdfUtil.ParseDouble(strArray7[0]) - PdfUtil.ParseDouble(strArray7[2])) * this.ScaleX, 0);
                            }
                            if (PdfUtil.ParseDouble(strArray7[1]) < PdfUtil.ParseDouble(strArray7[3]))
                            {
                                rectY = PdfUtil.ParseDouble(strArray7[1]) - this.BoxBottom;
                                rectHeight = (int) Math.Round((PdfUtil.ParseDouble(strArray7[3]) - PdfUtil.ParseDouble(strArray7[1])) * this.ScaleY, 0);
                            }
                            else
                            {
                                rectY = PdfUtil.ParseDouble(strArray7[3]) - this.BoxBottom;
                                rectHeight = (int) Math.Round((PdfUtil.ParseDouble(strArray7[1]) - PdfUtil.ParseDouble(strArray7[3])) * this.ScaleY, 0);
                            }
                            if (this.ips)
                            {
                                ClipPath m = new ClipPath();
                                m[2, 0] = rectX;
                                m[2, 1] = rectY;
                                ClipPath rotatedMatrix = m.PageRotate(this.asis, this.asit, this.PageRotation);
                                rectX = rotatedMatrix[2, 0];
                                rectY = rotatedMatrix[2, 1];
                            }
                            rectY = this.PageHeight - rectY;
                            int rotation = this.PageRotation;
                            if (rotation > 90)
                            {
                                rotation -= 360;
                            }
                            double rotationOffsetX = this.ComputeRotationOffsetX(rotation, rectWidth, rectHeight);
                            double rotationOffsetY = this.ComputeRotationOffsetY(rotation, rectWidth, rectHeight);
                            if (((widget["/AS"] != null) && (widget["/AS"] != "/Off")) || ((widget["/V"] != null) && (widget["/V"] != "/Off")))
                            {
                                str = str + " checked=\"true\"";
                            }
                            str = str + "/>";
                        }
                    }
                }
            }
            if ((str.Length > 0) && !PdfUtil.gvm(str))
            {
                str = str + "\r\n";
            }
        }
    }

    /// <summary>
    /// Applies the clip for run a to c and returns whether drawing should go on. A run without
    /// ColorState draws unclipped, even when b is set; a non-null text clip b replaces the clip;
    /// otherwise each clip path is intersected in turn. An empty path returns false, and a path
    /// GDI+ rejects stops the loop but returns true. Earlier intersections stay applied when it
    /// returns, so callers save and restore the clip around it.
    /// </summary>
    public static bool TrySetClip(TextRun a, GraphicsPath b, Graphics c)
    {
        FieldColors colorState = a.ColorState;
        if (colorState == null)
        {
            return true;
        }
        if (b != null)
        {
            c.Clip = new Region(b);
            return true;
        }
        for (int index = 0; index < a.ColorState.ClipPaths.Count; index++)
        {
            GraphicsPath path2 = a.ColorState.ClipPaths[index];
            if (path2.PointCount == 0)
            {
                return false;
            }
            try
            {
                c.SetClip(path2, CombineMode.Intersect);
            }
            catch (Exception)
            {
                return true;
            }
        }
        return true;
    }

    /// <summary>
    /// Paints the whole page onto a. It parses the content and builds widget runs, then either
    /// draws a stored page image (when gcc is DocumentState.em) or paints the runs, any pending
    /// soft mask, highlights and annotations. Finally, for rotated pages outside iva mode, b is
    /// replaced by a cropped copy, which is why b is passed by ref.
    /// </summary>
    public void RenderContent(ref Graphics a, ref Bitmap b)
    {
        // iva is read once and passed as useBackdrop to RenderElementList, which skips its
        // page-bounds culling when it is true.
        bool tunnel = this.iva();
        double percent = 10.0;
        // iyw receives 10, 50, 90 and finally 100 as the stages of this method are reached.
        this.iyw(percent);
        this.LoadContentElements(false);
        List<TextRun> path = null;
        // Widget runs are built from ipy after the content is parsed and painted after the page
        // runs, so they cover page content.
        path = this.BuildWidgetList(this.ipy);
        this.iyw(50.0);
        // Drawing settings go through FormFieldConverter.iyu with asie, asif and asig before
        // anything is painted; each draw helper repeats the call on its own Graphics.
        FormFieldConverter.iyu(a, this.asie, this.asif, this.asig);
        if (this.ObjectStore.gcc == DocumentState.em)
        {
            // For this document state the page is taken from the store as a bitmap, passed through
            // gzg when iqv is set, stretched to b's size, and disposed in finally.
            Bitmap image = this.ObjectStore.gik(this.PageIndex);
            try
            {
                if (this.iqv)
                {
                    PdfUtil.gzg(ref image);
                }
                a.DrawImage(image, new Rectangle(0, 0, b.Width, b.Height));
            }
            finally
            {
                image.Dispose();
            }
        }
        else
        {
            string item = null;
            Bitmap bmp = null;
            // item and bmp start as null and are passed to both RenderElementList calls; item is
            // taken by ref as the last soft-mask reference.
            this.RenderElementList(a, b, this.RenderElements, ref item, bmp, tunnel);
            // The text clip and text mask are cleared between the page list and the widget list,
            // so clipping text from the page does not clip widgets.
            this.textClipPath = null;
            PdfUtil.DisposeBitmap(ref this.textMaskBitmap);
            if (path != null)
            {
                this.RenderElementList(a, b, path, ref item, bmp, tunnel);
            }
            // Decoded images are cached only while this page's lists are painted and are dropped
            // once both lists are done.
            this.imageCache.Clear();
            if (item != null)
            {
                int objectNumber = 0;
                PdfDictionary target = null;
                if (PdfUtil.TryParseReference(item, out objectNumber))
                {
                    target = this.ObjectStore.GetDictionary(objectNumber);
                }
                else
                {
                    target = new PdfDictionary(item);
                }
                // When item names a /Mask dictionary with an indirect /G, that group is rendered
                // by a child spanning the crop box and applied to bmp; with ExcludeHidden set the
                // result is drawn over the page with SourceOver.
                if (target.IsType("/Mask") && PdfUtil.TryParseReference(target["/G"], out objectNumber))
                {
                    double[] coords = new double[] { this.BoxLeft, this.BoxBottom, this.BoxRight, this.BoxTop };
                    PdfPageRenderer cl = CreateWithBounds(objectNumber, ref this.ObjectStore, this.ScaleX, this.ScaleY, coords);
                    cl.BoxLeft = cl.BoundsLeft = Math.Min(coords[0], coords[2]);
                    cl.BoxRight = cl.BoundsRight = Math.Max(coords[0], coords[2]);
                    cl.BoxBottom = cl.BottomMargin = Math.Min(coords[1], coords[3]);
                    cl.BoxTop = cl.BoundsBottom = Math.Max(coords[1], coords[3]);
                    cl.RenderToBytes();
                    Bitmap paramBmp = cl.RenderedBitmap;
                    cl.RenderedBitmap = null;
                    bmp = ApplySoftMask(target, this.ObjectStore, paramBmp, bmp, false);
                }
                if (this.ExcludeHidden)
                {
                    a.CompositingMode = CompositingMode.SourceOver;
                    a.DrawImage(bmp, 0, 0);
                }
                PdfUtil.DisposeBitmap(ref bmp);
            }
            // Highlights receive b so clipping text modes inside their appearances can size the
            // text mask; annotations and widgets are drawn last, on top of everything.
            this.RenderHighlights(a, b);
            this.RenderAnnotations(a);
        }
        this.iyw(90.0);
        // Rotated pages outside iva mode are cropped: the new bitmap is the bounds extent in
        // pixels, and the old image is drawn shifted by (-x, -y). At 180° the y shift comes from
        // BottomMargin alone.
        if (!this.iva() && this.IsRotated)
        {
            double width = Math.Abs(this.BoundsRight - this.BoundsLeft) * this.ScaleX;
            double height = Math.Abs(this.BoundsBottom - this.BottomMargin) * this.ScaleY;
            int bitmapWidth = PdfUtil.RoundToInt(width);
            int bitmapHeight = PdfUtil.RoundToInt(height);
            Bitmap bitmap2 = new Bitmap(bitmapWidth, bitmapHeight, b.PixelFormat);
            // rotatedLeft and rotatedTop pick BoxBottom or BoxLeft and BoxRight or BoxTop by |sin|
            // and |cos| of the rotation; e.g. at 90°, rotatedLeft = |BoxBottom| and rotatedTop =
            // |BoxRight|.
            double rotatedLeft = Math.Abs(PdfUtil.SinDeg(this.PageRotation) * this.BoxBottom) + Math.Abs(PdfUtil.CosDeg(this.PageRotation) * this.BoxLeft);
            double rotatedTop = Math.Abs(PdfUtil.SinDeg(this.PageRotation) * this.BoxRight) + Math.Abs(PdfUtil.CosDeg(this.PageRotation) * this.BoxTop);
            // x is 0 unless BoundsLeft is positive. Each shift is floored and then made
            // non-negative, so a shift of -3.4 pixels becomes 4.
            int x = (this.BoundsLeft > 0.0) ? ((int) Math.Abs(Math.Floor((this.BoundsLeft - rotatedLeft) * this.ScaleX))) : 0;
            int y = (Math.Abs(this.PageRotation) == 180) ? ((int) Math.Abs(Math.Floor(this.BottomMargin * this.ScaleY))) : ((int) Math.Abs(Math.Floor((rotatedTop - this.BoundsBottom) * this.ScaleY)));
            Graphics graphics = Graphics.FromImage(bitmap2);
            try
            {
                graphics.DrawImageUnscaled(b, -1 * x, -1 * y);
            }
            finally
            {
                if (graphics != null)
                {
                    graphics.Dispose();
                }
            }
            // The caller's bitmap is disposed and replaced through the ref parameter, so callers
            // must use the b they get back.
            PdfUtil.DisposeBitmap(ref b);
            b = bitmap2;
        }
        this.iyw(100.0);
    }

    /// <summary>
    /// Paints runs in list order on a, handling bounds culling, soft-mask changes, overlay
    /// blending, clip setup and the choice of draw method for each run. lastSoftmask is compared
    /// with each run's soft mask to detect a change, maskBitmap is the pending masked layer that is
    /// disposed once drawn, and b is the page bitmap passed to DrawText for clipping text modes.
    /// </summary>
    public void RenderElementList(Graphics a, Bitmap b, List<TextRun> objectsToPaint, ref string lastSoftmask, Bitmap maskBitmap, bool useBackdrop)
    {
        Region clip = null;
        for (int index = 0; index < objectsToPaint.Count; index++)
        {
            TextRun drawPart = objectsToPaint[index];
            // The divisor is Count × 100 / 40, truncated, so 2.5 × Count. Since index is always
            // below Count and the divisor is at least Count, the quotient is 0 and iyv runs once
            // per run; e.g. with 10 runs the divisor is 25.
            int progressStep = (index / ((int) ((objectsToPaint.Count * 100f) / 40f))) % 100;
            if (progressStep == 0)
            {
                this.iyv(1.0, 90.0);
            }
            if (!useBackdrop)
            {
                // Culling applies only when useBackdrop is false. The run's translation is rotated
                // by the page angle, and asfu runs lying past both BoundsRight and BoundsBottom
                // are skipped unless asfw is -1; runs with asfu false have their position passed
                // to FormFieldConverter.jaz.
                double x = drawPart.StartMatrix[2, 0];
                double y = drawPart.StartMatrix[2, 1];
                double adjustedX = drawPart.StartMatrix[2, 0];
                double adjustedY = drawPart.StartMatrix[2, 1];
                double rotatedX = (PdfUtil.SinDeg(this.PageRotation) * y) + (PdfUtil.CosDeg(this.PageRotation) * x);
                double rotatedY = (PdfUtil.SinDeg(this.PageRotation) * x) + (PdfUtil.CosDeg(this.PageRotation) * y);
                if (drawPart.asfu)
                {
                    if ((rotatedX > this.BoundsRight) && (rotatedY > this.BoundsBottom) && (drawPart.asfw != -1))
                    {
                        continue;
                    }
                }
                else
                {
                    FormFieldConverter.jaz(this.PageRotation, drawPart, ref adjustedX, ref adjustedY);
                }
            }
            if (drawPart.ColorState != null)
            {
                // A run with a different soft mask first flushes the previous one: its /G group is
                // rendered over the crop box, applied to maskBitmap with ApplySoftMask, drawn with
                // SourceOver, and disposed. Masks without an indirect /G throw.
                if ((drawPart.ColorState.SoftMask != null) && (drawPart.ColorState.SoftMask != "/None") && (lastSoftmask != null) && (drawPart.ColorState.SoftMask != lastSoftmask))
                {
                    if (lastSoftmask != null)
                    {
                        int objectNumber = 0;
                        PdfDictionary target = null;
                        if (PdfUtil.TryParseReference(lastSoftmask, out objectNumber))
                        {
                            target = this.ObjectStore.GetDictionary(objectNumber);
                        }
                        else
                        {
                            target = new PdfDictionary(lastSoftmask);
                        }
                        if (PdfUtil.TryParseReference(target["/G"], out objectNumber))
                        {
                            double[] coords = new double[] { this.BoxLeft, this.BoxBottom, this.BoxRight, this.BoxTop };
                            PdfPageRenderer cl = CreateWithBounds(objectNumber, ref this.ObjectStore, this.ScaleX, this.ScaleY, coords);
                            cl.BoxLeft = Math.Min(coords[0], coords[2]);
                            cl.BoxRight = Math.Max(coords[0], coords[2]);
                            cl.BoxBottom = Math.Min(coords[1], coords[3]);
                            cl.BoxTop = Math.Max(coords[1], coords[3]);
                            cl.iuz();
                            cl.RenderToBytes();
                            Bitmap bitmap2 = cl.RenderedBitmap;
                            cl.RenderedBitmap = null;
                            // maskBitmap must be non-null here because its size sets the size of
                            // the canvas the mask group is stretched onto.
                            Bitmap bitmap3 = new Bitmap(maskBitmap.Width, maskBitmap.Height, PixelFormat.Format32bppArgb);
                            using (Graphics graphics = Graphics.FromImage(bitmap3))
                            {
                                FormFieldConverter.iyu(graphics, this.asie, this.asif, this.asig);
                                graphics.DrawImage(bitmap2, 0, 0, bitmap3.Width, bitmap3.Height);
                            }
                            PdfUtil.DisposeBitmap(ref bitmap2);
                            maskBitmap = ApplySoftMask(target, this.ObjectStore, bitmap3, maskBitmap, false);
                            PdfUtil.DisposeBitmap(ref bitmap3);
                        }
                        else
                        {
                            throw new Exception("found a different softmask type");
                        }
                        a.CompositingMode = CompositingMode.SourceOver;
                        a.DrawImage(maskBitmap, 0, 0);
                        PdfUtil.DisposeBitmap(ref maskBitmap);
                    }
                    if (this.ExcludeHidden && (maskBitmap != null))
                    {
                        a.DrawImage(maskBitmap, 0, 0);
                    }
                    PdfUtil.DisposeBitmap(ref maskBitmap);
                }
                bool applyBlend = true;
                // A new soft mask on this run (not /None in any case, and not the same as
                // lastSoftmask) renders the mask group. When asfv is set the run is drawn onto a
                // blank canvas, which is then passed to ApplySoftMask as the mask with the group
                // bitmap as the target, and the result is painted. applyBlend is cleared so the
                // overlay branch below is skipped.
                if ((drawPart.ColorState.SoftMask != null) && (drawPart.ColorState.SoftMask.ToLower() != "/none") && ((lastSoftmask == null) || (lastSoftmask != drawPart.ColorState.SoftMask)))
                {
                    applyBlend = false;
                    int maskObjectNumber = 0;
                    PdfDictionary is2 = null;
                    if (PdfUtil.TryParseReference(drawPart.ColorState.SoftMask, out maskObjectNumber))
                    {
                        is2 = this.ObjectStore.GetDictionary(maskObjectNumber);
                    }
                    else
                    {
                        is2 = new PdfDictionary(drawPart.ColorState.SoftMask);
                    }
                    if (PdfUtil.TryParseReference(is2["/G"], out maskObjectNumber))
                    {
                        double[] numArray2 = new double[] { this.BoxLeft, this.BoxBottom, this.BoxRight, this.BoxTop };
                        PdfPageRenderer cl2 = CreateWithBounds(maskObjectNumber, ref this.ObjectStore, this.ScaleX, this.ScaleY, numArray2);
                        cl2.PageInfo = this.PageInfo;
                        cl2.iuz();
                        cl2.RenderToBytes();
                        Bitmap paramBmp = cl2.RenderedBitmap;
                        cl2.RenderedBitmap = null;
                        Bitmap image = new Bitmap(paramBmp.Width, paramBmp.Height, PixelFormat.Format32bppArgb);
                        if (drawPart.asfv)
                        {
                            Graphics g = Graphics.FromImage(image);
                            FormFieldConverter.iyu(g, this.asie, this.asif, this.asig);
                            this.DrawVectorElement(drawPart, ref g, null);
                        }
                        paramBmp = ApplySoftMask(is2, this.ObjectStore, image, paramBmp, false);
                        a.DrawImage(paramBmp, 0, 0);
                        PdfUtil.DisposeBitmap(ref image);
                        PdfUtil.DisposeBitmap(ref paramBmp);
                        // A luminosity mask with a /BC backdrop finishes this run here; any other
                        // mask lets the run go on to normal clipping and drawing below.
                        if ((is2["/S"] == "/Luminosity") && (is2["/BC"] != null))
                        {
                            continue;
                        }
                    }
                }
                // Overlay blend runs without a newly applied soft mask are drawn at once as paths,
                // without the clip step or the ExcludeReadOnly gate.
                if (applyBlend && (drawPart.ColorState.aset == PDFCore.Rendering.PDFBlendModes.Overlay))
                {
                    this.DrawVectorElement(drawPart, ref a, null);
                    continue;
                }
            }
            // hzo on the text state throws away the text clip and text mask built so far, before
            // this run is clipped.
            if ((drawPart.TextState != null) && drawPart.TextState.hzo)
            {
                this.textClipPath = null;
                PdfUtil.DisposeBitmap(ref this.textMaskBitmap);
            }
            // The clip is saved before every run and restored afterwards, even for runs that
            // TrySetClip rejects, because it may already have intersected some paths before
            // returning false.
            clip = a.Clip;
            if (!TrySetClip(drawPart, this.textClipPath, a))
            {
                RestoreClip(a, clip);
                continue;
            }
            // Each kind of run is gated by an option: runs with a ready bitmap (hux) and other
            // image runs need ExcludeHidden, text runs need IncludeHidden, and asfv path runs need
            // ExcludeReadOnly. Image runs whose asfj is /Mask are not drawn here.
            if (drawPart.hux)
            {
                if (this.ExcludeHidden)
                {
                    this.DrawImageElement(drawPart, ref a);
                }
            }
            else if (!drawPart.asfu)
            {
                if (this.IncludeHidden)
                {
                    this.DrawText(drawPart, ref a, b);
                }
            }
            else if (drawPart.asfv)
            {
                if (this.ExcludeReadOnly)
                {
                    this.DrawVectorElement(drawPart, ref a, null);
                }
            }
            else if (this.ExcludeHidden && (drawPart.asfj != "/Mask"))
            {
                this.DrawImageElement(drawPart, ref a);
            }
            RestoreClip(a, clip);
        }
    }

    /// <summary>
    /// Resets the transform and restores the saved clip; if GDI+ rejects the region, the clip is
    /// cleared instead, so no exception leaves this method.
    /// </summary>
    private static void RestoreClip(Graphics a, Region b)
    {
        a.ResetTransform();
        try
        {
            a.Clip = b;
        }
        catch
        {
            a.ResetClip();
        }
    }

    /// <summary>
    /// Entry point used by callers and child renderers: any exception during rendering gives null.
    /// In EMF mode the bytes are the metafile and RenderedBitmap is not set; otherwise the bytes
    /// are the encoded image and RenderedBitmap holds a copy.
    /// </summary>
    public byte[] RenderToBytes()
    {
        byte[] buffer = null;
        try
        {
            buffer = this.RenderImageBytes();
        }
        catch
        {
            buffer = null;
        }
        return buffer;
    }

    /// <summary>
    /// Builds a content parser from the page geometry and scale, gives it the appearance context
    /// and ParseFormElements as the form XObject callback, and stores its runs in RenderElements.
    /// With a set to true the runs are then split into shape and text lists, which leaves
    /// RenderElements null.
    /// </summary>
    internal void LoadContentElements(bool a)
    {
        PdfContentParser kk = new PdfContentParser(this.SourceName, false, this.PageRotation, this.asis, this.asit, this.PageHeight, this.BoxLeft, this.BoxRight, this.BoxBottom, this.BoxTop, this.ScaleX, this.ScaleY, this.VerticalOffset, false);
        kk.UseOptionalContent = this.imt;
        try
        {
            kk.RootContext = this.PageInfo;
            kk.ProcessTransparencyGroups = true;
            kk.HorizontalZoom = this.ScaleX;
            kk.VerticalZoom = this.ScaleY;
            // The progress callback is detached in finally, so the parser no longer calls into
            // this renderer after parsing, even when parsing throws.
            kk.OnProgress = new PdfContentParser.ProgressCallback(this.OnParseProgress);
            if (this.ObjectStore.gcc == DocumentState.em)
            {
                this.RenderElements = null;
            }
            else
            {
                this.RenderElements = kk.ParsePage(ref this.FallbackDictionary, ref this.ObjectStore, false, false, new PdfContentParser.FormXObjectHandler(this.ParseFormElements), null);
            }
            // A renderer created without a context takes the parser's root context, so child
            // renderers created later from this one get it too.
            if (this.PageInfo == null)
            {
                this.PageInfo = kk.RootContext;
            }
            if (a)
            {
                this.SplitElements(ref this.RenderElements, out this.shapeElements, out this.textElements);
            }
        }
        finally
        {
            kk.OnProgress = null;
        }
    }

    /// <summary>
    /// Splits runs: every asfu run goes to b; other runs go to c only when their start point lies
    /// within BoundsLeft..BoundsRight and BottomMargin..BoundsBottom, asfj has a non-space
    /// character, and the rendering mode is not 3. The source list is then cleared and the caller's
    /// reference set to null.
    /// </summary>
    private void SplitElements(ref List<TextRun> a, out ArrayList b, out ArrayList c)
    {
        b = new ArrayList();
        c = new ArrayList();
        TextRun run = null;
        double minX = this.BoundsLeft;
        double maxX = this.BoundsRight;
        double minY = this.BottomMargin;
        double maxY = this.BoundsBottom;
        for (int i = 0; i < a.Count; i++)
        {
            run = a[i];
            if (run.asfu)
            {
                b.Add(run);
                continue;
            }
            if ((run.StartMatrix[2, 0] >= minX) && (run.StartMatrix[2, 0] <= maxX) && (run.StartMatrix[2, 1] >= minY) && (run.StartMatrix[2, 1] <= maxY))
            {
                bool isBlank = true;
                string asfj = run.asfj;
                for (int j = 0; j < asfj.Length; j++)
                {
                    if (asfj[j] != ' ')
                    {
                        isBlank = false;
                        break;
                    }
                }
                if (!isBlank && (run.TextState.RenderingMode != 3.0))
                {
                    c.Add(run);
                }
            }
        }
        a.Clear();
        a = null;
        run = null;
    }

    /// <summary>
    /// Sizes the output from PageWidth and PageHeight times scale, limited to 1..MaxWidthPixels and
    /// 1..MaxHeightPixels, and renders either into an EMF+ dual metafile, returning its raw bytes,
    /// or into a 32bpp ARGB bitmap encoded as ImageFormat. E.g. a 612×792 page at scale 2 gives
    /// 1224×1584, and at scale 12 the height of 9504 is limited to 8000.
    /// </summary>
    private byte[] RenderImageBytes()
    {
        int width = PdfUtil.RoundToInt(this.PageWidth * this.ScaleX);
        int height = PdfUtil.RoundToInt(this.PageHeight * this.ScaleY);
        if (width > this.MaxWidthPixels)
        {
            width = this.MaxWidthPixels;
        }
        if (height > this.MaxHeightPixels)
        {
            height = this.MaxHeightPixels;
        }
        if (width < 1)
        {
            width = 1;
        }
        if (height < 1)
        {
            height = 1;
        }
        if (this.ImageFormat == PdfUtil.ImageType.emf)
        {
            int num3 = 0;
            byte[] emfBytes;
            // The temporary bitmap only provides the reference device context for the Metafile
            // constructor; its Graphics is disposed, and the metafile bytes are copied, inside
            // this using block.
            using (Graphics reference = Graphics.FromImage(new Bitmap(width, height, PixelFormat.Format32bppArgb)))
            {
                reference.CompositingMode = CompositingMode.SourceCopy;
                reference.Clear(this.iqv ? Color.Black : this.backgroundColor);
                IntPtr hdc = reference.GetHdc();
                Metafile metafile = new Metafile(hdc, EmfType.EmfPlusDual, "PDF Page");
                Graphics metafileGraphics = Graphics.FromImage(metafile);
                try
                {
                    // With DrawOriginMarker a transparent diagonal line across the full width and
                    // height is recorded, so the metafile's bounds cover the whole page even when
                    // the content is smaller.
                    if (this.DrawOriginMarker)
                    {
                        metafileGraphics.DrawLine(Pens.Transparent, new Point(0, num3), new Point(width, num3 + height));
                    }
                    // RenderContent needs a bitmap by ref; in EMF mode it gets a 1×1 bitmap, so
                    // anything sized from b, such as the text mask, is 1×1 here.
                    Bitmap placeholder = new Bitmap(1, 1);
                    this.RenderContent(ref metafileGraphics, ref placeholder);
                    placeholder.Dispose();
                }
                finally
                {
                    metafileGraphics.Dispose();
                }
                // The HDC is released only after the metafile Graphics is disposed, so recording
                // has finished before GetHenhmetafile and GetEnhMetaFileBits read the handle.
                reference.ReleaseHdc(hdc);
                // The GDI handle from GetHenhmetafile is read in two steps, size first and then
                // bytes, and freed with DeleteEnhMetaFile once the bytes are copied.
                IntPtr metafileHandle = metafile.GetHenhmetafile();
                int handle = metafileHandle.ToInt32();
                int size = GetEnhMetaFileBits(handle, 0, null);
                byte[] buffer = new byte[size];
                GetEnhMetaFileBits(handle, size, buffer);
                DeleteEnhMetaFile(handle);
                emfBytes = buffer;
            }
            return emfBytes;
        }
        Bitmap image = new Bitmap(width, height, PixelFormat.Format32bppArgb);
        Graphics graphics = Graphics.FromImage(image);
        try
        {
            // SourceCopy makes Clear write the background, alpha included, exactly; later drawing
            // settings are applied through iyu before RenderContent paints.
            graphics.CompositingMode = CompositingMode.SourceCopy;
            graphics.Clear(this.iqv ? Color.Black : this.backgroundColor);
            FormFieldConverter.iyu(graphics, this.asie, this.asif, this.asig);
            this.RenderContent(ref graphics, ref image);
            // Rotated pages are cropped here too, this time with the size also scaled by the
            // context's hsi(), which needs PageInfo to be non-null; the size is at least 1×1.
            if (this.IsRotated)
            {
                double scaledWidth = Math.Abs(this.BoundsRight - this.BoundsLeft) * this.ScaleX * this.PageInfo.hsi().Width;
                double scaledHeight = Math.Abs(this.BoundsBottom - this.BottomMargin) * this.ScaleY * this.PageInfo.hsi().Height;
                int bitmapWidth = PdfUtil.RoundToInt(scaledWidth);
                int bitmapHeight = PdfUtil.RoundToInt(scaledHeight);
                if (bitmapWidth < 1)
                {
                    bitmapWidth = 1;
                }
                if (bitmapHeight < 1)
                {
                    bitmapHeight = 1;
                }
                Bitmap bitmap2 = new Bitmap(bitmapWidth, bitmapHeight);
                double rotatedLeft = (PdfUtil.SinDeg(this.PageRotation) * this.BoxBottom) + (PdfUtil.CosDeg(this.PageRotation) * this.BoxLeft);
                double rotatedBottom = Math.Abs(PdfUtil.SinDeg(this.PageRotation) * this.BoxLeft) + Math.Abs(PdfUtil.CosDeg(this.PageRotation) * this.BoxBottom);
                double rotatedTop = Math.Abs(PdfUtil.SinDeg(this.PageRotation) * this.BoxRight) + Math.Abs(PdfUtil.CosDeg(this.PageRotation) * this.BoxTop);
                // cropY simplifies to |floor((rotatedTop - BoundsBottom) × ScaleY)| because
                // rotatedBottom cancels out; e.g. rotatedTop 800, BoundsBottom 792 and ScaleY 2
                // give 16 pixels.
                int cropX = (int) Math.Abs(Math.Floor((this.BoundsLeft - rotatedLeft) * this.ScaleX));
                int cropY = (int) Math.Abs(Math.Floor(((rotatedTop - rotatedBottom) - (this.BoundsBottom - rotatedBottom)) * this.ScaleY));
                using (Graphics graphics2 = Graphics.FromImage(bitmap2))
                {
                    graphics2.DrawImageUnscaled(image, -1 * cropX, -1 * cropY);
                }
                PdfUtil.DisposeBitmap(ref image);
                image = bitmap2;
            }
            // RenderedBitmap gets its own copy, so the local image can be encoded and disposed
            // below without affecting it.
            this.RenderedBitmap = new Bitmap(image);
        }
        finally
        {
            graphics.Dispose();
        }
        MemoryStream ms = new MemoryStream();
        // Encodes by ImageFormat: BMP, GIF and TIFF use the built-in encoders, JPEG uses the
        // image/jpeg codec at quality 85, and any other value falls back to PNG.
        switch (this.ImageFormat)
        {
            case PdfUtil.ImageType.bmp:
                image.Save(ms, System.Drawing.Imaging.ImageFormat.Bmp);
                break;

            case PdfUtil.ImageType.jpg:
            {
                ImageCodecInfo encoder = PdfUtil.GetEncoderInfo("image/jpeg");
                EncoderParameters encoderParams = new EncoderParameters(1);
                encoderParams.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, 0x55L);
                image.Save(ms, encoder, encoderParams);
                break;
            }

            case PdfUtil.ImageType.gif:
                image.Save(ms, System.Drawing.Imaging.ImageFormat.Gif);
                break;

            case PdfUtil.ImageType.tif:
                image.Save(ms, System.Drawing.Imaging.ImageFormat.Tiff);
                break;

            default:
                image.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                break;
        }
        PdfUtil.DisposeBitmap(ref image);
        return ms.ToArray();
    }

    /// <summary>
    /// Returns the first family whose name for language 0, lower-cased, equals FontFamilyString
    /// exactly, so the argument must already be lower case; null means no match.
    /// </summary>
    private FontFamily FindFontFamily(FontFamily[] a, string FontFamilyString)
    {
        for (int i = 0; i < a.Length; i++)
        {
            if (a[i].GetName(0).ToLower() == FontFamilyString)
            {
                return a[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Forwards the run, the Graphics (by ref) and the optional bitmap unchanged to MeasureGlyphs.
    /// </summary>
    private void DrawVectorElement(TextRun a, ref Graphics b, Bitmap bmp = null)
    {
        this.MeasureGlyphs(ref a, ref b, bmp);
    }

    /// <summary>
    /// Union of two coverages in 0..1: x + y - xy. E.g. 0.5 and 0.5 give 0.75, 1 with any value
    /// gives 1, and 0 with 0 gives 0.
    /// </summary>
    private double CombineAlpha(double x, double y)
    {
        return ((x + y) - (x * y));
    }

    /// <summary>
    /// Composites B onto A in place, pixel by pixel over A's size, using CombineAlpha for both the
    /// colour mix and the alpha, and returns A. Both bitmaps are read at the same coordinates.
    /// </summary>
    private Bitmap BlendBitmaps(Bitmap A, Bitmap B, FieldColors op)
    {
        using (PixelAccessor IT_A = new PixelAccessor(A))
        {
            using (PixelAccessor IT_B = new PixelAccessor(B))
            {
                for (int iY = 0; iY < A.Height; iY++)
                {
                    for (int iX = 0; iX < A.Width; iX++)
                    {
                        IT_A.hap(iX, iY);
                        IT_B.hap(iX, iY);
                        double AA = IT_A.asar / 255.0;
                        double BB = IT_B.asar / 255.0;
                        double AB = this.CombineAlpha(AA, BB);
                        // Each channel = (1 - BB/AB) × A + (BB/AB) × ((1 - AA) × B + AA ×
                        // screen(A, B)), times 255. E.g. AA = BB = 1, A = 0.2, B = 0.5: AB = 1, so
                        // the result is screen(0.2, 0.5) = 0.6, stored as 153.
                        IT_A.asao = (byte)((((1.0 - (BB / AB)) * (IT_A.asao / 255.0))
                            + ((BB / AB) * (((1.0 - AA) * (IT_B.asao / 255.0))
                            + (AA * this.CombineAlpha(IT_A.asao / 255.0, IT_B.asao / 255.0)))))
                            * 255.0);
                        IT_A.asap = (byte)((((1.0 - (BB / AB)) * (IT_A.asap / 255.0))
                            + ((BB / AB) * (((1.0 - AA) * (IT_B.asap / 255.0))
                            + (AA * this.CombineAlpha(IT_A.asap / 255.0, IT_B.asap / 255.0)))))
                            * 255.0);
                        IT_A.asaq = (byte)((((1.0 - (BB / AB)) * (IT_A.asaq / 255.0))
                            + ((BB / AB) * (((1.0 - AA) * (IT_B.asaq / 255.0))
                            + (AA * this.CombineAlpha(IT_A.asaq / 255.0, IT_B.asaq / 255.0)))))
                            * 255.0);
                        // The new alpha is the union of both alphas, so a pixel ends up at least
                        // as opaque as each input.
                        IT_A.asar = (byte)(AB * 255.0);
                    }
                }
            }
        }
        return A;
    }

    /// <summary>
    /// Fills and/or strokes one path run on g. Shading runs fill their last clip path with a brush
    /// from huv.ias. Other runs get fill and outline paths from PathBuilder; the fill is drawn onto
    /// a separate bitmap that BlendBitmaps merges into bmp, and the stroke uses a pen set up from
    /// width, cap, join and dash. It always returns null, and g may be rebound to a Graphics on the
    /// blended bitmap.
    /// </summary>
    protected RectangleF[] FillShapeElement(TextRun drawPart, Bitmap bmp, ref Graphics g)
    {
        bool isShading = drawPart.asfj == "shading";
        if (isShading)
        {
            double boxOffsetY = (Math.Abs(Math.Cos(PdfUtil.DegToRad(this.PageRotation))) * this.BoxBottom) + (Math.Abs(Math.Sin(PdfUtil.DegToRad(this.PageRotation))) * this.BoxLeft);
            double boxOffsetX = (Math.Abs(Math.Sin(PdfUtil.DegToRad(this.PageRotation))) * this.BoxBottom) + (Math.Abs(Math.Cos(PdfUtil.DegToRad(this.PageRotation))) * this.BoxLeft);
            GraphicsPath shadingPath = null;
            // The shading is clipped to the last path in ClipPaths and filled with the non-zero
            // winding rule; with no clip path nothing is drawn, and a null brush ends the method.
            if (drawPart.ColorState.ClipPaths.Count > 0)
            {
                shadingPath = drawPart.ColorState.ClipPaths[drawPart.ColorState.ClipPaths.Count - 1];
            }
            if (shadingPath != null)
            {
                shadingPath.FillMode = FillMode.Winding;
                Brush shadingBrush = drawPart.huv.ias(drawPart.StartMatrix, this.ScaleX, this.ScaleY, this.PageHeight, boxOffsetX, boxOffsetY, drawPart.ColorState.StrokeColor.A);
                if (shadingBrush == null)
                {
                    return null;
                }
                // When huv.ian is set, the path is first filled with huv.ial, then filled with the
                // shading brush inside the ian clip, and the earlier clip is restored.
                if (drawPart.huv.ian != null)
                {
                    g.FillPath(drawPart.huv.ial, shadingPath);
                    Region clip = g.Clip;
                    g.SetClip(drawPart.huv.ian, CombineMode.Intersect);
                    g.FillPath(shadingBrush, shadingPath);
                    g.Clip = clip;
                }
                else
                {
                    g.FillPath(shadingBrush, shadingPath);
                }
            }
            return null;
        }
        PathPair coordinate = PathBuilder.CreateGlyphPaths(ref drawPart, this.BoxLeft, this.BoxRight, this.BoxBottom, this.BoxTop, this.ScaleX, this.ScaleY, this.PageHeight, this.PageRotation, this.VerticalOffset);
        if (((drawPart.asft & PaintMode.EvenOddFill) == PaintMode.EvenOddFill) || ((drawPart.asft & PaintMode.Fill) == PaintMode.Fill))
        {
            Brush brush = null;
            // For /Pattern fill colours the text after the last '/' names the pattern, and
            // PatternBrushFactory builds the brush from it; a value ending in '/' falls back to a
            // solid fill colour.
            if (PdfUtil.StartsWith(drawPart.ColorState.aseq, "/Pattern"))
            {
                string paramName1 = drawPart.ColorState.aseq;
                string name = paramName1.Substring(paramName1.LastIndexOf("/") + 1);
                if (name != "")
                {
                    PatternBrushFactory pattern = new PatternBrushFactory(name, this.ObjectStore, drawPart.StartMatrix, this);
                    brush = pattern.jwz(drawPart.ColorState.FillColor, drawPart.ColorState.StrokeColor);
                }
                else
                {
                    brush = new SolidBrush(drawPart.ColorState.FillColor);
                }
            }
            else
            {
                brush = new SolidBrush(drawPart.ColorState.FillColor);
            }
            // EvenOddFill selects the alternate (even-odd) rule, otherwise non-zero winding,
            // matching the two PDF fill rules.
            if ((drawPart.asft & PaintMode.EvenOddFill) == PaintMode.EvenOddFill)
            {
                coordinate.Fill.FillMode = FillMode.Alternate;
            }
            else
            {
                coordinate.Fill.FillMode = FillMode.Winding;
            }
            // The fill is drawn onto a new bitmap the size of g's visible clip bounds, cleared to
            // the background; BlendBitmaps merges it into bmp, which is read at the same
            // coordinates, and g is rebound to bmp so the stroke lands on the blended result.
            int width = (int) Math.Truncate((double) g.VisibleClipBounds.Width);
            int height = (int) Math.Truncate((double) g.VisibleClipBounds.Height);
            Bitmap bmp2 = new Bitmap(width, height, PixelFormat.Format32bppArgb);
            Graphics fillGraphics = Graphics.FromImage(bmp2);
            fillGraphics.Clear(this.iqv ? Color.Black : this.backgroundColor);
            fillGraphics.FillPath(brush, coordinate.Fill);
            Bitmap brush2 = this.BlendBitmaps(bmp, bmp2, drawPart.ColorState);
            g = Graphics.FromImage(brush2);
            brush.Dispose();
        }
        if ((drawPart.asft & PaintMode.Stroke) == PaintMode.Stroke)
        {
            // Stroke width = LineWidth × asii × the mean of the matrix width and height; below one
            // pixel 0.511 replaces LineWidth. E.g. LineWidth 2, asii 1.5, width = height = 1 gives
            // 3 pixels.
            double lineWidth = ((drawPart.ColorState.LineWidth * this.asii) * (drawPart.StartMatrix.Width + drawPart.StartMatrix.Height)) / 2.0;
            if (lineWidth < 1.0)
            {
                lineWidth = ((0.5109999775886536 * this.asii) * (drawPart.StartMatrix.Width + drawPart.StartMatrix.Height)) / 2.0;
            }
            Pen p = new Pen(drawPart.ColorState.StrokeColor, (float) lineWidth);
            // Cap styles 0, 1 and 2 map to flat, round and square, following the PDF butt, round
            // and projecting caps; other values keep the Pen defaults.
            switch (drawPart.ColorState.hnt)
            {
                case 0:
                    p.StartCap = LineCap.Flat;
                    p.EndCap = LineCap.Flat;
                    p.DashCap = DashCap.Flat;
                    break;

                case 1:
                    p.StartCap = LineCap.Round;
                    p.DashCap = DashCap.Round;
                    p.EndCap = LineCap.Round;
                    break;

                case 2:
                    p.StartCap = LineCap.Square;
                    p.EndCap = LineCap.Square;
                    p.DashCap = DashCap.Flat;
                    break;
            }
            // Join 0 is miter, unlimited when hnr is -1 and otherwise clipped with a limit of hnr
            // × the mean scale; 1 is round; 2 is bevel and also forces flat caps.
            switch (drawPart.ColorState.hnu)
            {
                case 0:
                    if (drawPart.ColorState.hnr == -1.0)
                    {
                        p.LineJoin = LineJoin.Miter;
                        break;
                    }
                    p.LineJoin = LineJoin.MiterClipped;
                    p.MiterLimit = (float) ((drawPart.ColorState.hnr * (this.ScaleX + this.ScaleY)) / 2.0);
                    break;

                case 1:
                    p.LineJoin = LineJoin.Round;
                    break;

                case 2:
                    p.LineJoin = LineJoin.Bevel;
                    p.EndCap = LineCap.Flat;
                    p.StartCap = LineCap.Flat;
                    break;
            }
            // hns holds the dash lengths followed by the phase. Both are divided by the line width
            // (0.511 when it is below 0.6) because GDI+ measures dashes in pen widths; a [0 x]
            // pattern has its zero replaced by x, and odd-length patterns are doubled. E.g. hns [3
            // 2 1 0] at width 1 gives [3 2 1 3 2 1] with offset 0.
            if ((drawPart.ColorState.hns != null) && (drawPart.ColorState.hns.Length > 1))
            {
                p.DashStyle = DashStyle.Custom;
                float[] dashes = drawPart.ColorState.hns;
                float[] destinationArray = new float[dashes.Length - 1];
                float dashScale = (float) drawPart.ColorState.LineWidth;
                if (dashScale < 0.6f)
                {
                    dashScale = 0.511f;
                }
                for (int i = 0; i < destinationArray.Length; i++)
                {
                    destinationArray[i] = dashes[i] / dashScale;
                }
                p.DashOffset = dashes[dashes.Length - 1] / dashScale;
                if ((destinationArray[0] == 0f) && (destinationArray.Length == 2))
                {
                    destinationArray[0] = destinationArray[1] * 1f;
                }
                if ((destinationArray.Length % 2) == 1)
                {
                    float[] sourceArray = new float[destinationArray.Length * 2];
                    Array.Copy(destinationArray, 0, sourceArray, 0, destinationArray.Length);
                    Array.Copy(destinationArray, 0, sourceArray, destinationArray.Length, destinationArray.Length);
                    destinationArray = sourceArray;
                }
                p.DashPattern = destinationArray;
            }
            else
            {
                p.DashPattern = new float[] { 16600000f, 0.0001f };
                p.DashStyle = DashStyle.Solid;
            }
            // A GDI+ failure while stroking is swallowed, so one path that cannot be stroked does
            // not stop the page; the pen and paths are still disposed.
            try
            {
                g.DrawPath(p, coordinate.Outline);
            }
            catch
            {
            }
            p.Dispose();
        }
        coordinate.Dispose();
        return null;
    }

    /// <summary>
    /// Draws an image run at its own matrix corners; the empty rectangle is not used because
    /// imageOnly is false.
    /// </summary>
    private void DrawImageElement(TextRun a, ref Graphics b)
    {
        this.DrawImage(a, ref b, false, new Rectangle());
    }

    /// <summary>
    /// Gets the run's bitmap (huw for hux runs, otherwise decoded from the stream, with an
    /// MD5-keyed cache for asfi runs), adjusts it through gze when iqv is set, maps its four
    /// corners to pixels and draws it as a parallelogram, combined with textMaskBitmap when one is
    /// pending. With imageOnly the corners are mapped onto imagePaintArea. The bitmap is disposed
    /// at the end, which for hux runs is the run's own huw.
    /// </summary>
    private void DrawImage(TextRun a, ref Graphics b, bool imageOnly, Rectangle imagePaintArea)
    {
        FormFieldConverter.iyu(b, this.asie, this.asif, this.asig);
        Point2D[] bounds = this.GetRotatedCorners(a);
        Bitmap bmp = null;
        if (a.hux)
        {
            bmp = a.huw;
        }
        else
        {
            PdfObject paramFlow = a.hxz(this.ObjectStore);
            Bitmap loaded = null;
            try
            {
                if (a.asfi)
                {
                    // The cache key is the first four bytes of the stream's MD5 read as an Int32,
                    // so identical streams share one decode. The cache keeps one copy and each use
                    // gets another copy, so disposing bmp below leaves the cached bitmap intact.
                    int key = BitConverter.ToInt32(new MD5CryptoServiceProvider().ComputeHash(paramFlow.Data), 0);
                    Bitmap tempImage = (Bitmap) this.imageCache[key];
                    if (tempImage != null)
                    {
                        loaded = new Bitmap(tempImage);
                    }
                    else
                    {
                        loaded = ImageLoader.jtg(paramFlow, this.ObjectStore);
                        if (loaded == null)
                        {
                            return;
                        }
                        this.imageCache[key] = new Bitmap(loaded);
                    }
                    // With ips set, cached images have their corners rotated by -PageRotation
                    // within PageWidth × PageHeight; runs without asfi skip this rotation.
                    if (this.ips)
                    {
                        for (int i = 0; i < bounds.Length; i++)
                        {
                            ClipPath pointMatrix = new ClipPath();
                            pointMatrix[2, 0] = bounds[i].X;
                            pointMatrix[2, 1] = bounds[i].Y;
                            pointMatrix = pointMatrix.PageRotate(this.PageWidth, this.PageHeight, -this.PageRotation);
                            bounds[i].X = pointMatrix[2, 0];
                            bounds[i].Y = pointMatrix[2, 1];
                        }
                    }
                }
                else
                {
                    loaded = ImageLoader.jtg(paramFlow, this.ObjectStore);
                }
                if (loaded == null)
                {
                    return;
                }
                // ImageLoader.jth then receives the stream dictionary, the store and the run, and
                // may replace the bitmap through its ref argument. Any exception while loading is
                // rethrown as PdfRenderException carrying the original.
                ImageLoader.jth(paramFlow.Dictionary, this.ObjectStore, ref loaded, a);
                bmp = loaded;
            }
            catch (Exception ex)
            {
                throw new PdfRenderException(ex.Message, ex);
            }
        }
        // With iqv the bitmap is first converted to 32bpp ARGB when needed and then passed to gze
        // with 0.5, 0.9 and 0.5; each intermediate bitmap is disposed once it has been replaced.
        if (this.iqv)
        {
            if (bmp.PixelFormat != PixelFormat.Format32bppArgb)
            {
                Bitmap image = new Bitmap(bmp.Width, bmp.Height, PixelFormat.Format32bppArgb);
                image.SetResolution(bmp.HorizontalResolution, bmp.VerticalResolution);
                using (Graphics graphics2 = Graphics.FromImage(image))
                {
                    graphics2.DrawImage(bmp, 0, 0, bmp.Width, bmp.Height);
                }
                bmp.Dispose();
                bmp = image;
            }
            Bitmap bitmap2 = PdfUtil.gze(bmp, 0.5f, 0.9f, 0.5f);
            bmp.Dispose();
            bmp = bitmap2;
        }
        // Corners go to pixels: x is scaled, y is scaled plus VerticalOffset, and both are rounded
        // to whole pixels before drawing.
        for (int j = 0; j < 4; j++)
        {
            bounds[j].X = PdfUtil.RoundToInt(bounds[j].X * this.ScaleX);
            bounds[j].Y = PdfUtil.RoundToInt((bounds[j].Y * this.ScaleY) + this.VerticalOffset);
        }
        // For imageOnly, the corners' bounding box, from ld to ld2, is mapped onto imagePaintArea
        // by the matrix ClipPath.hpl builds, so the image fills the given rectangle while keeping
        // its corner order.
        if (imageOnly)
        {
            Point2D ld = new Point2D(double.MaxValue, double.MaxValue);
            Point2D ld2 = new Point2D(0.0, 0.0);
            for (int k = 0; k < bounds.Length; k++)
            {
                if (bounds[k].X < ld.X)
                {
                    ld.X = bounds[k].X;
                }
                if (bounds[k].X > ld2.X)
                {
                    ld2.X = bounds[k].X;
                }
                if (bounds[k].Y < ld.Y)
                {
                    ld.Y = bounds[k].Y;
                }
                if (bounds[k].Y > ld2.Y)
                {
                    ld2.Y = bounds[k].Y;
                }
            }
            Point2D ld3 = new Point2D(imagePaintArea.X, imagePaintArea.Y);
            Point2D ld4 = new Point2D(ld3.X + imagePaintArea.Width, ld3.Y + imagePaintArea.Height);
            ClipPath cornerMap = ClipPath.hpl(ld, ld2, ld3, ld4);
            for (int m = 0; m < bounds.Length; m++)
            {
                bounds[m] = cornerMap.Transform(bounds[m]);
            }
        }
        try
        {
            // When Quality is not em and the target is more than 1 pixel wider (corner1.x -
            // corner0.x) or taller (corner3.y - corner1.y) than the bitmap, nearest-neighbour
            // drawing is used. E.g. 10×10 drawn to 40×40 qualifies; 10×10 drawn to 11×11 does not.
            bool flag5 = (this.Quality != RenderQuality.em) && ((((bounds[1].X - bounds[0].X) - bmp.Width) > 1.0) || (((bounds[3].Y - bounds[1].Y) - bmp.Height) > 1.0));
            // A pending text mask is passed through gsg and drawn over a copy of the image, and
            // every white pixel of the result is made transparent before it is drawn onto b with
            // the clip reset; the mask is then disposed, so it applies to this image only.
            if (this.textMaskBitmap != null)
            {
                PdfUtil.gsg(this.textMaskBitmap);
                Bitmap nextBmp;
                Graphics image;
                if (flag5)
                {
                    nextBmp = new Bitmap((int) (bounds[1].X - bounds[0].X), (int) (bounds[3].Y - bounds[1].Y));
                    image = Graphics.FromImage(nextBmp);
                    image.DrawImage(bmp, 0, 0, nextBmp.Width, nextBmp.Height);
                    // The source rectangle is the part of the mask under the image's pixel box,
                    // starting at (corner0.x, corner1.y) with the target's width and height.
                    image.DrawImage(this.textMaskBitmap, new RectangleF(0f, 0f, nextBmp.Width, nextBmp.Height), new RectangleF((float) bounds[0].X, (float) bounds[1].Y, (float) (bounds[1].X - bounds[0].X), (float) (bounds[3].Y - bounds[1].Y)), GraphicsUnit.Pixel);
                    nextBmp.MakeTransparent(Color.White);
                    InterpolationMode interpolationMode = b.InterpolationMode;
                    b.InterpolationMode = InterpolationMode.NearestNeighbor;
                    b.ResetClip();
                    b.DrawImage(nextBmp, new PointF[] { bounds[0].GetPointF(), bounds[1].GetPointF(), bounds[3].GetPointF() });
                    b.InterpolationMode = interpolationMode;
                }
                else
                {
                    // Without upscaling, the image is resized to the mask's full size when the two
                    // differ and drawn at 0,0, so the mask is treated as covering the whole
                    // target.
                    if ((this.textMaskBitmap.Width != bmp.Width) || (this.textMaskBitmap.Height != bmp.Height))
                    {
                        nextBmp = new Bitmap(this.textMaskBitmap.Width, this.textMaskBitmap.Height);
                        image = Graphics.FromImage(nextBmp);
                        image.DrawImage(bmp, 0, 0, nextBmp.Width, nextBmp.Height);
                    }
                    else
                    {
                        nextBmp = bmp;
                        image = Graphics.FromImage(nextBmp);
                    }
                    image.DrawImage(this.textMaskBitmap, 0, 0);
                    nextBmp.MakeTransparent(Color.White);
                    b.ResetClip();
                    b.DrawImage(nextBmp, 0, 0);
                }
                PdfUtil.DisposeBitmap(ref this.textMaskBitmap);
                PdfUtil.DisposeBitmap(ref nextBmp);
            }
            else if (flag5)
            {
                InterpolationMode mode2 = b.InterpolationMode;
                b.InterpolationMode = InterpolationMode.NearestNeighbor;
                b.DrawImage(bmp, new PointF[] { bounds[0].GetPointF(), bounds[1].GetPointF(), bounds[3].GetPointF() });
                b.InterpolationMode = mode2;
            }
            else
            {
                // Normal path: the three-point parallelogram overload with Tile wrap mode, so edge
                // interpolation samples the image itself instead of a transparent border.
                ImageAttributes imageAttr = new ImageAttributes();
                imageAttr.SetWrapMode(WrapMode.Tile);
                b.DrawImage(bmp, new PointF[] { bounds[0].GetPointF(), bounds[1].GetPointF(), bounds[3].GetPointF() }, new RectangleF(0f, 0f, bmp.Width, bmp.Height), GraphicsUnit.Pixel, imageAttr);
            }
        }
        catch (Exception)
        {
        }
        // Reached after drawing and after a swallowed drawing error alike, so the bitmap is always
        // disposed here.
        PdfUtil.DisposeBitmap(ref bmp);
    }

    /// <summary>
    /// Draws one text run glyph by glyph. It picks a SharpFont face (embedded bytes, a system font
    /// file matched from the base name, or a bundled resource), sizes it from the font matrix,
    /// advances the pen by Widths, maps each code to a glyph through a chain of charmap fallbacks
    /// per font type, and draws the glyph bitmap at its rotated, flipped position. Type 3 glyphs
    /// are parsed as content and drawn recursively, and clipping modes 4 to 7 with a bmp feed
    /// textClipPath and textMaskBitmap.
    /// </summary>
    private void DrawText(TextRun a, ref Graphics b, Bitmap bmp)
    {
        // Runs whose asfk is 0 draw only the form-field marker, and only when asge is set.
        if (a.asfk == 0)
        {
            if (a.asge)
            {
                this.DrawFieldMarker(a, ref b);
            }
            return;
        }
        // While aryc is set, each font used by visible text is recorded once in FontsByRef by
        // object id.
        if (this.ObjectStore.aryc)
        {
            if ((a.TextState.RenderingMode != 3.0) && !this.FontsByRef.ContainsKey(((PdfObject) a.Font).Id))
            {
                this.FontsByRef.Add(((PdfObject) a.Font).Id, a.Font);
            }
        }
        // Nothing is drawn for mode 3 (invisible), for fill-only mode 0 with a transparent fill,
        // stroke-only mode 1 with a transparent stroke, or fill-and-stroke mode 2 when both
        // colours are transparent.
        if ((a.TextState.RenderingMode == 3.0) || ((a.TextState.RenderingMode == 0.0) && (a.ColorState.FillColor.A == 0)) || ((a.TextState.RenderingMode == 1.0) && (a.ColorState.StrokeColor.A == 0)) || ((a.TextState.RenderingMode == 2.0) && (a.ColorState.FillColor.A == 0) && (a.ColorState.StrokeColor.A == 0)))
        {
            return;
        }
        FormFieldConverter.iyu(b, this.asie, this.asif, this.asig);
        // Text-field runs get their box painted white, or black with iqv; when corners 0, 1 and 3
        // all lie past the same page edge, the run is skipped entirely.
        if (a.hun == ElementKind.TextField)
        {
            Point2D[] corners = this.GetBoxCorners(a);
            if (((corners[0].X < 0.0) && (corners[1].X < 0.0) && (corners[3].X < 0.0)) || ((corners[0].X > this.PageWidth) && (corners[1].X > this.PageWidth) && (corners[3].X > this.PageWidth)) || ((corners[0].Y < 0.0) && (corners[1].Y < 0.0) && (corners[3].Y < 0.0)) || ((corners[0].Y > this.PageHeight) && (corners[1].Y > this.PageHeight) && (corners[3].Y > this.PageHeight)))
            {
                return;
            }
            for (int c = 0; c < 4; c++)
            {
                corners[c].X = PdfUtil.RoundToInt(corners[c].X * this.ScaleX);
                corners[c].Y = PdfUtil.RoundToInt((corners[c].Y * this.ScaleY) + this.VerticalOffset);
            }
            SolidBrush background = new SolidBrush(this.iqv ? Color.Black : Color.White);
            b.FillPolygon(background, new PointF[] { corners[0].GetPointF(), corners[1].GetPointF(), corners[2].GetPointF(), corners[3].GetPointF() });
        }
        FontFamily fontFamily = null;
        string fontName = null;
        // A new SharpFont library is created on each call, while faces are cached in fontContext
        // across calls, by igv key or by font object id.
        SharpFont.Library library = new SharpFont.Library();
        SharpFont.Face face = null;
        double sizeScale = 0.0;
        double heightRatio = 0.0;
        double width = 0.0;
        double height = 0.0;
        double fontSize = 0.0;
        int key = 0;
        bool flag = false;
        string str = "";

        // The igv key steers the face source: positive keys load embedded bytes from igw, negative
        // keys on asgv fonts go through name normalisation, and all others fall through to the
        // system family search below.
        key = a.Font.igv();
        // Two multiple-master Type 1 base names pre-select a matching serif or sans system family
        // before any other lookup.
        if (a.Font.Type == FontType.MMType1)
        {
            if (a.Font.asgu.IndexOf("Minion") > -1)
            {
                fontFamily = this.FindFontFamily(this.fontContext.jjl.Families, "times new roman");
            }
            else if (a.Font.asgu.IndexOf("Myriad") > -1)
            {
                fontFamily = this.FindFontFamily(this.fontContext.jjl.Families, "arial");
            }
        }

        // asgv fonts with a negative key: the name is normalised by FontNameResolver.ijw and
        // lower-cased. On PlatformChecker.gml platforms, unless ForceSystemFonts is set, a face is
        // built from FontDataLoader bytes and cached by font id; with ForceSystemFonts, or when
        // nothing was found, a family is picked by keywords in the name.
        if (a.Font.asgv && (key < 0))
        {
            string temp = FontNameResolver.ijw(a.Font.asgu).ToLower();
            if (PlatformChecker.gml() && !this.ForceSystemFonts)
            {
                if (library == null)
                {
                    library = new SharpFont.Library();
                }
                if (!this.fontContext.jjj.jjq(((PdfObject) a.Font).Id))
                {
                    byte[] font_bytes = FontDataLoader.icb(temp);
                    SharpFont.Face newFace = new SharpFont.Face(library, font_bytes, 0);
                    this.fontContext.jjj.Add(((PdfObject) a.Font).Id, newFace);
                }
                face = this.fontContext.jjj.GetFont(((PdfObject) a.Font).Id);
                flag = true;
            }
            if (this.ForceSystemFonts || ((fontFamily == null) && (face == null)))
            {
                // Style keywords are added in a fixed order, so a bold oblique name gives str
                // "bolditalic", which later tests match by substring.
                if (PdfUtil.FastIndexOf(temp, "bold") > -1)
                {
                    str = str + "bold";
                }
                if ((PdfUtil.FastIndexOf(temp, "oblique") > -1) || (PdfUtil.FastIndexOf(temp, "italic") > -1))
                {
                    str = str + "italic";
                }
                // Keywords are tested in order, with symbol first and the general zapf test last,
                // so a name containing zapfdingbats takes its own branch before the shorter zapf
                // test.
                if (PdfUtil.FastIndexOf(temp, "symbol") > -1)
                {
                    fontFamily = this.FindFontFamily(this.fontContext.jjl.Families, "symbol");
                }
                else if (PdfUtil.FastIndexOf(temp, "helvetica") > -1)
                {
                    fontFamily = this.FindFontFamily(this.fontContext.jjl.Families, "arial");
                }
                else if (PdfUtil.FastIndexOf(temp, "times") > -1)
                {
                    fontFamily = this.FindFontFamily(this.fontContext.jjl.Families, "times new roman");
                }
                else if (PdfUtil.FastIndexOf(temp, "courier") > -1)
                {
                    fontFamily = this.FindFontFamily(this.fontContext.jjl.Families, "courier new");
                }
                else if (PdfUtil.FastIndexOf(temp, "zapfdingbats") > -1)
                {
                    fontFamily = this.FindFontFamily(this.fontContext.jjl.Families, "segoe ui symbol");
                }
                else if (PdfUtil.FastIndexOf(temp, "zapf") > -1)
                {
                    fontFamily = this.FindFontFamily(this.fontContext.jjl.Families, "wingdings");
                }
            }
            // fontName is the normalised name without its first character; a non-empty fontName
            // later sends every glyph of the run down the TrueType path.
            fontName = temp.Substring(1);
        }
        else
        {
            fontName = "";
            // Embedded font: for Type0 fonts the descendant's type is used only in the error
            // message; the face is built once per key from igw bytes and cached.
            if (key > 0)
            {
                FontType current = a.Font.Type;
                if ((current == FontType.Type0) && (a.Font.DescendantFont != null))
                {
                    current = a.Font.DescendantFont.Type;
                }
                if (fontFamily == null)
                {
                    try
                    {
                        if (library == null)
                        {
                            library = new SharpFont.Library();
                        }
                        if (!this.fontContext.jjj.jjq(key))
                        {
                            SharpFont.Face item = new SharpFont.Face(library, a.Font.igw(), 0);
                            this.fontContext.jjj.Add(key, item);
                        }
                        face = this.fontContext.jjj.GetFont(key);
                        flag = true;
                    }
                    catch (Exception exx)
                    {
                        // A FreeType load failure is swallowed. With aryc set, unknown-format and
                        // cannot-load errors clear aryd and record a message naming the font type,
                        // and the run continues with a system font.
                        if (this.ObjectStore.aryc)
                        {
                            if (PdfUtil.StartsWith(exx.Message, "Cannot load face:") || (exx.Message == "FreeType error: Unknown file format."))
                            {
                                this.ObjectStore.aryd = false;
                                this.ObjectStore.gei(string.Format(ParseMessages.gqk, current.ToString()));
                            }
                        }
                    }
                }
            }
            // Still no face: a family is derived from the base font name. A leading '/' and the
            // prefix up to '+' are removed, spaces dropped and the text lower-cased; e.g.
            // /ABCDEF+Foo-BoldItalic gives the key foo and the style bolditalic.
            if (face == null)
            {
                if ((fontFamily == null) && (a.Font.asgu != null))
                {
                    string baseFontLower = a.Font.asgu;
                    if (PdfUtil.StartsWith(baseFontLower, '/'))
                    {
                        baseFontLower = baseFontLower.Substring(1);
                    }
                    baseFontLower = baseFontLower.Substring(baseFontLower.IndexOf('+') + 1);
                    string baseFontLower2 = baseFontLower.Replace(" ", "").ToLower();
                    if (fontFamily == null)
                    {
                        // Four specific CJK base names are mapped to fixed installed family names
                        // before matching.
                        switch (baseFontLower)
                        {
                            case "AdobeMyungjoStd-Medium":
                                baseFontLower2 = "timesnewroman";
                                break;

                            case "HYGoThic-Medium":
                                baseFontLower2 = "dotumche";
                                break;

                            case "MSung-Light":
                                baseFontLower2 = "mingliu";
                                break;

                            case "STSong-Light":
                                baseFontLower2 = "simsun";
                                break;
                        }
                    }
                    if (baseFontLower2.IndexOf(',') > -1)
                    {
                        baseFontLower2 = baseFontLower2.Substring(0, baseFontLower2.IndexOf(','));
                        str = baseFontLower.Substring(baseFontLower.IndexOf(',') + 1).ToLower();
                    }
                    if (baseFontLower2.IndexOf('-') > -1)
                    {
                        baseFontLower2 = baseFontLower2.Substring(0, baseFontLower2.IndexOf('-'));
                        str = baseFontLower.Substring(baseFontLower.IndexOf('-') + 1).ToLower();
                    }
                    if (baseFontLower2.IndexOf('~') > -1)
                    {
                        baseFontLower2 = baseFontLower2.Substring(0, baseFontLower2.IndexOf('~'));
                    }
                    // Names of the helvetica kind with a condensed style map to a narrow sans
                    // family; any courier name is cut down to courier.
                    if ((PdfUtil.FastIndexOf(baseFontLower2, "helvetica") > -1) && (PdfUtil.FastIndexOf(str, "condensed") > -1))
                    {
                        baseFontLower2 = "arial";
                        str = "narrow";
                    }
                    else if (PdfUtil.FastIndexOf(baseFontLower2, "courier") > -1)
                    {
                        baseFontLower2 = "courier";
                    }
                    // The /UniKS-UCS2-H encoding overrides the key with a fixed Korean system
                    // family name.
                    if (a.Font.Dictionary["/Encoding"] == "/UniKS-UCS2-H")
                    {
                        baseFontLower2 = "Malgun Gothic";
                    }
                    // Family search order: for embedded keys, a substring match and then the same
                    // with mt and md removed; then an exact name match, a name containing both key
                    // and style, a plain substring match, and finally a family name that is a
                    // prefix of the key.
                    if (key > 0)
                    {
                        foreach (FontFamily family1 in this.fontContext.jjl.Families)
                        {
                            if (PdfUtil.FastIndexOf(family1.GetName(0).ToLower().Replace(" ", ""), baseFontLower2) > -1)
                            {
                                fontFamily = family1;
                                break;
                            }
                        }
                        if (fontFamily == null)
                        {
                            foreach (FontFamily family2 in this.fontContext.jjl.Families)
                            {
                                if (PdfUtil.FastIndexOf(family2.GetName(0).ToLower().Replace(" ", "").Replace("mt", "").Replace("md", ""), baseFontLower2.Replace("mt", "").Replace("md", "")) > -1)
                                {
                                    fontFamily = family2;
                                    break;
                                }
                            }
                        }
                    }
                    if (fontFamily == null)
                    {
                        foreach (FontFamily family6 in this.fontContext.jjl.Families)
                        {
                            if (family6.GetName(0).ToLower().Replace(" ", "") == baseFontLower2)
                            {
                                fontFamily = family6;
                                break;
                            }
                        }
                    }
                    if (fontFamily == null)
                    {
                        foreach (FontFamily family3 in this.fontContext.jjl.Families)
                        {
                            string str3 = family3.GetName(0).ToLower();
                            str3 = str3.Replace(" ", "");
                            if ((PdfUtil.FastIndexOf(str3, baseFontLower2) > -1) && (PdfUtil.FastIndexOf(str3, str) > -1))
                            {
                                fontFamily = family3;
                                break;
                            }
                        }
                    }
                    if (fontFamily == null)
                    {
                        foreach (FontFamily family4 in this.fontContext.jjl.Families)
                        {
                            if (PdfUtil.FastIndexOf(family4.GetName(0).ToLower().Replace(" ", ""), baseFontLower2) > -1)
                            {
                                fontFamily = family4;
                                break;
                            }
                        }
                    }
                    if (fontFamily == null)
                    {
                        foreach (FontFamily family5 in this.fontContext.jjl.Families)
                        {
                            string str4 = family5.GetName(0).ToLower();
                            str4 = str4.Replace(" ", "");
                            if ((str4 != "") && baseFontLower2.StartsWith(str4))
                            {
                                fontFamily = family5;
                                break;
                            }
                        }
                    }
                }
                // Still no family: on PlatformChecker.gml platforms a fixed name is used and flag
                // is set so raw codes are looked up; elsewhere the Korean family for /UniKS-UCS2-H
                // or a default sans family is taken.
                if (fontFamily == null)
                {
                    if (PlatformChecker.gml())
                    {
                        flag = true;
                        fontName = "Helvetica";
                    }
                    else
                    {
                        if (a.Font.Dictionary["/Encoding"] == "/UniKS-UCS2-H")
                        {
                            fontFamily = this.FindFontFamily(this.fontContext.jjl.Families, "malgun gothic");
                        }
                        if (fontFamily == null)
                        {
                            fontFamily = this.FindFontFamily(this.fontContext.jjl.Families, "arial");
                        }
                    }
                }
                if (library == null)
                {
                    library = new SharpFont.Library();
                }
                // For the chosen family, GetSystemFontFileName finds the file. An empty result
                // loads a bundled resource font named after the assembly with a style suffix, and
                // a name whose file does not exist throws LayoutException; the face is cached by
                // font object id.
                if (!this.fontContext.jjj.jjq(((PdfObject) a.Font).Id))
                {
                    bool paramBold = PdfUtil.FastIndexOf(str, "bold") > -1;
                    bool paramItalic = PdfUtil.FastIndexOf(str, "italic") > -1;
                    string filename = PdfUtil.GetSystemFontFileName((fontFamily != null) ? fontFamily.Name : fontName, paramBold, paramItalic);
                    SharpFont.Face newFace = null;
                    if (filename == "")
                    {
                        string postfix;
                        if (paramBold && paramItalic)
                        {
                            postfix = ".Roboto-BoldItalic.ttf";
                        }
                        else if (paramBold)
                        {
                            postfix = ".Roboto-Bold.ttf";
                        }
                        else if (paramItalic)
                        {
                            postfix = ".Roboto-Italic.ttf";
                        }
                        else
                        {
                            postfix = ".Roboto-Regular.ttf";
                        }
                        string resName = Assembly.GetExecutingAssembly().GetName().Name + postfix;
                        byte[] font_bytes = PdfUtil.LoadResourceFile(resName);
                        newFace = new SharpFont.Face(library, font_bytes, 0);
                    }
                    else if (File.Exists(filename))
                    {
                        newFace = new SharpFont.Face(library, filename, 0);
                    }
                    else
                    {
                        throw new LayoutException(string.Format("font file {0} not found", filename));
                    }
                    this.fontContext.jjj.Add(((PdfObject) a.Font).Id, newFace);
                }
                face = this.fontContext.jjj.GetFont(((PdfObject) a.Font).Id);
            }
        }
        // fontSize is the pixel width of the font matrix combined with the text matrix, and
        // heightRatio is height over width; FreeType is later sized to the width and to width ×
        // ratio.
        this.ComputeFontSize(a, out width, out height);
        fontSize = width;
        heightRatio = height / width;
        sizeScale = 1.0;
        FontStyle fontStyle = FontStyle.Regular;
        // When there is still no face, the style comes from the ForceBold and Italic flags and is
        // then overridden by keywords in str. If the family lacks that style, bold, italic and
        // bold-italic are tried in turn, each replacing the previous when available; fontFamily
        // must be non-null here.
        if (face == null)
        {
            foreach (PdfUtil.FontFlag fontFlag in Enum.GetValues(typeof(PdfUtil.FontFlag)))
            {
                if (PdfUtil.HasFlag(a.Font, fontFlag))
                {
                    if (fontFlag == PdfUtil.FontFlag.ForceBold)
                    {
                        fontStyle |= FontStyle.Bold;
                    }
                    if (fontFlag == PdfUtil.FontFlag.Italic)
                    {
                        fontStyle |= FontStyle.Italic;
                    }
                }
            }
            if ((PdfUtil.FastIndexOf(str, "bold") > -1) && (PdfUtil.FastIndexOf(str, "italic") > -1))
            {
                fontStyle = FontStyle.Bold | FontStyle.Italic;
            }
            else if (PdfUtil.FastIndexOf(str, "bold") > -1)
            {
                fontStyle = FontStyle.Bold;
            }
            else if (PdfUtil.FastIndexOf(str, "italic") > -1)
            {
                fontStyle = FontStyle.Italic;
            }
            bool styleAvailable = fontFamily.IsStyleAvailable(FontStyle.Bold);
            if (!fontFamily.IsStyleAvailable(fontStyle) & styleAvailable)
            {
                fontStyle = FontStyle.Bold;
            }
            styleAvailable = fontFamily.IsStyleAvailable(FontStyle.Italic);
            if (!fontFamily.IsStyleAvailable(fontStyle) & styleAvailable)
            {
                fontStyle = FontStyle.Italic;
            }
            styleAvailable = fontFamily.IsStyleAvailable(FontStyle.Bold | FontStyle.Italic);
            if (!fontFamily.IsStyleAvailable(fontStyle) & styleAvailable)
            {
                fontStyle = FontStyle.Bold | FontStyle.Italic;
            }
            if (library == null)
            {
                library = new SharpFont.Library();
            }
            if (!this.fontContext.jjj.jjq(((PdfObject) a.Font).Id))
            {
                string filename = PdfUtil.GetSystemFontFileName(fontFamily.Name, (fontStyle & FontStyle.Bold) == FontStyle.Bold, (fontStyle & FontStyle.Italic) == FontStyle.Italic);
                SharpFont.Face newFace = new SharpFont.Face(library, filename, 0);
                // The face is sized to the truncated pixel size at 96 dpi vertical; a char width
                // of 0 tells FreeType to use the height.
                int size = (int) fontSize;
                newFace.SetCharSize(new SharpFont.Fixed26Dot6(0), new SharpFont.Fixed26Dot6(size), 0u, 96u);
                this.fontContext.jjj.Add(((PdfObject) a.Font).Id, newFace);
            }
            face = this.fontContext.jjj.GetFont(((PdfObject) a.Font).Id);
        }
        // source is the pen matrix that is advanced per glyph. For ashn fonts it starts half a
        // scaled width to the left and 0.7 × hzx down; e.g. FontSize 10, MatrixScale 1000 and
        // FontMatrix a = 0.001 give a half width of 5.
        ClipPath source = a.StartMatrix.Clone();
        if (a.Font.ashn)
        {
            double unitsPerEm = Math.Round(1.0 / a.Font.FontMatrix[0, 0], 4);
            double halfWidth = ((a.TextState.FontSize * (a.Font.MatrixScale / unitsPerEm)) * (a.TextState.HorizontalScaling / 100.0)) / 2.0;
            source = source.Offset(-halfWidth, -a.TextState.hzx * 0.7);
        }
        // A font matrix whose diagonal entries both have magnitude 1 is multiplied into the pen
        // matrix; other font matrices are covered by ComputeFontSize instead.
        if ((Math.Abs(a.Font.FontMatrix[0, 0]) == 1.0) && (Math.Abs(a.Font.FontMatrix[1, 1]) == 1.0))
        {
            source = a.Font.FontMatrix * source;
        }
        // A negative font size mirrors both axes, so the glyphs come out turned by 180°.
        if (a.TextState.FontSize < 0.0)
        {
            ClipPath mirror = new ClipPath();
            mirror[0, 0] = -1.0;
            mirror[0, 1] = 0.0;
            mirror[1, 0] = 0.0;
            mirror[1, 1] = -1.0;
            source = mirror * source;
        }
        double posY = 0.0;
        double posX = 0.0;
        // glyphIndex is ashe - 1, or 0 when ashe is -1; it is added to the code in the last CID
        // charmap fallback.
        uint glyphIndex = (uint) ((a.Font.ashe == -1) ? 0 : (a.Font.ashe - 1));
        // advanceSum is zero only when all widths add up to zero, which turns on the FontSize
        // advance fallback below.
        double advanceSum = 0.0;
        for (int position2 = 0; position2 < a.Widths.Count; position2++)
        {
            advanceSum += a.Widths[position2];
        }

        for (int j = 0; j < a.Widths.Count; j++)
        {
            char ch2;
            // With flag set the raw byte is used as the character, otherwise the decoded asfl
            // character; past the end of asfj the raw byte is used in every case.
            if (j < a.asfj.Length)
            {
                ch2 = flag ? Convert.ToChar(a.encodedbytes[j]) : a.asfl[j];
            }
            else
            {
                ch2 = Convert.ToChar(a.encodedbytes[j]);
            }
            ClipPath location = source.Clone();
            // Advance is |width|, with -1 meaning zero. Two specific base fonts with zero or
            // non-positive widths use MatrixScale × FontSize × FontMatrix a, and a run whose
            // widths all add to zero uses FontSize, except for Type 3 fonts.
            double horizonalScale = (a.Widths[j] == -1.0) ? 0.0 : Math.Abs(a.Widths[j]);
            if (((a.Font.asgu == "/HYGoThic-Medium") && (a.Widths[j] == 0.0)) || ((a.Font.asgu == "ZapfDingbats") && (a.Widths[j] <= 0.0)))
            {
                horizonalScale = a.Font.MatrixScale * a.TextState.FontSize * a.Font.FontMatrix[0, 0];
            }
            FontType type = a.Font.Type;
            if ((advanceSum == 0.0) && (horizonalScale == 0.0) && (type != FontType.Type3))
            {
                horizonalScale = a.TextState.FontSize;
            }
            double shiftX = 0.0;
            double deltaY = 0.0;
            // Negative horizontal scaling reverses the direction of travel, and ashn fonts move
            // along y instead of x. location holds the pen position from before this step, so each
            // glyph is drawn where the pen stood; e.g. width 6 and hzr 0 move the pen by 6.
            if (a.TextState.HorizontalScaling < 0.0)
            {
                if (a.Font.ashn)
                {
                    deltaY = horizonalScale + a.TextState.hzr;
                }
                else
                {
                    shiftX = -horizonalScale - a.TextState.hzr;
                }
            }
            else if (a.Font.ashn)
            {
                deltaY = -horizonalScale + a.TextState.hzr;
            }
            else
            {
                shiftX = horizonalScale - a.TextState.hzr;
            }
            source = source.Offset(shiftX, deltaY);
            // Type0 fonts take the descendant's type and ashe offset, or glyph offset 0 without a
            // descendant; a non-empty fontName forces the TrueType (default) branch.
            if (type == FontType.Type0)
            {
                if (a.Font.DescendantFont != null)
                {
                    type = a.Font.DescendantFont.Type;
                    glyphIndex = (uint) ((a.Font.DescendantFont.ashe == -1) ? 0 : (a.Font.DescendantFont.ashe - 1));
                }
                else
                {
                    glyphIndex = 0;
                }
            }
            if (fontName.Length > 0)
            {
                type = FontType.TrueType;
            }
            // CID fonts with two bytes per glyph decode the pair as big-endian UTF-16; e.g. bytes
            // 0x4E 0x2D give U+4E2D.
            if ((type == FontType.CIDFontType2) || (type == FontType.CIDFontType0))
            {
                if ((a.Widths.Count * 2) == a.encodedbytes.Count)
                {
                    byte[] bytes = new byte[] { a.encodedbytes[j * 2], a.encodedbytes[(j * 2) + 1] };
                    ch2 = System.Text.Encoding.BigEndianUnicode.GetString(bytes)[0];
                }
            }
            SharpFont.GlyphSlot glyph = null;

            // Type 3: the glyph's procedure, found through asgz by code and ashi by name, is
            // parsed as a small page whose /Contents refers to it, with the text matrix times the
            // font matrix scaled by size and horizontal scaling. Each resulting run is drawn
            // through DrawText, DrawVectorElement (with PageRotation set to the matrix rotation
            // for that call) or DrawImageElement.
            if (type == FontType.Type3)
            {
                if (a.Font.asgz[Convert.ToInt32(a.encodedbytes[j])] != null)
                {
                    int type3Object = (int) a.Font.ashi[a.Font.asgz[Convert.ToInt32(a.encodedbytes[j])]];
                    PdfContentParser kk = new PdfContentParser(this.SourceName, false, this.PageRotation, this.asis, this.asit, this.PageHeight, this.BoxLeft, this.BoxRight, this.BoxBottom, this.BoxTop, this.ScaleX, this.ScaleY, this.VerticalOffset, false);
                    PdfDictionary is2 = new PdfDictionary("<</Resources <<>>>>");
                    is2.Add("/Contents", "[" + type3Object.ToString() + " 0 obj]");
                    ClipPath matrix = a.StartMatrix.Clone();
                    ClipPath firstMatrix = a.Font.FontMatrix.Clone();
                    firstMatrix[0, 0] = firstMatrix[0, 0] * (a.TextState.FontSize * (a.TextState.HorizontalScaling / 100.0));
                    firstMatrix[1, 1] = firstMatrix[1, 1] * a.TextState.FontSize;
                    float[] born = a.Font.ashj;
                    ClipPath reflectMatrix = new ClipPath();
                    // When ashj[1] > ashj[3] and the font matrix rotation is -180, both axes are
                    // reflected, and the same reflection is applied to every parsed run.
                    if ((born != null) && (born[1] > born[3]) && (a.Font.FontMatrix.Rotation == -180))
                    {
                        reflectMatrix[0, 0] = -1.0;
                        reflectMatrix[1, 1] = -1.0;
                        firstMatrix = firstMatrix * reflectMatrix;
                    }
                    matrix = matrix * firstMatrix;
                    // A font matrix that is not a plain ±1 diagonal adds its own translation to
                    // the pen position; otherwise the pen position alone is used.
                    if ((Math.Abs(firstMatrix[0, 0]) != 1.0) || (Math.Abs(firstMatrix[1, 1]) != 1.0) || (firstMatrix[0, 1] != 0.0) || (firstMatrix[1, 0] != 0.0))
                    {
                        matrix[2, 0] = firstMatrix.X + location.X;
                        matrix[2, 1] = firstMatrix.Y + location.Y;
                    }
                    else
                    {
                        matrix[2, 0] = location.X;
                        matrix[2, 1] = location.Y;
                    }
                    kk.IsDraftMode = true;
                    List<TextRun> list2 = kk.ParsePageContent(ref is2, ref this.ObjectStore, false, matrix, a.ColorState.FillColor, a.ColorState.StrokeColor, false, new PdfContentParser.FormXObjectHandler(this.ParseFormElements), null);
                    Region clip = null;
                    foreach (TextRun drawPart in list2)
                    {
                        if ((born != null) && (born[1] > born[3]) && (a.Font.FontMatrix.Rotation == -180))
                        {
                            drawPart.StartMatrix = reflectMatrix * drawPart.StartMatrix;
                        }
                        clip = new Region(b.Clip.GetRegionData());
                        if (TrySetClip(drawPart, this.textClipPath, b))
                        {
                            if (!drawPart.asfu)
                            {
                                this.DrawText(drawPart, ref b, bmp);
                            }
                            else if (drawPart.asfw < 0)
                            {
                                int srcAngle = this.PageRotation;
                                this.PageRotation = matrix.Rotation;
                                this.DrawVectorElement(drawPart, ref b, null);
                                this.PageRotation = srcAngle;
                            }
                            else
                            {
                                TextRun drawPart2 = drawPart.hwv();
                                this.DrawImageElement(drawPart2, ref b);
                                // After an image glyph, when a × d of the pen matrix is not
                                // positive, the pen is moved through hph with -2 × hvs[j].
                                if ((source[0, 0] * source[1, 1]) <= 0.0)
                                {
                                    source = source.hph(-a.hvs[j] * 2.0);
                                }
                            }
                            b.ResetTransform();
                            b.Clip = clip;
                        }
                    }
                }
            }
            else
            {
                switch (type)
                {
                    // Type 1 kinds: the face is sized at 0.75 of the pixel size. Lookups in order:
                    // two-byte codes through iin, the asgy map (bytes as UTF-16 or a glyph name),
                    // charmap probing preferring (3,1) and then platform 7, asgz glyph names, and
                    // finally every charmap in turn; asfl spaces skip the probing.
                    case FontType.Type1:
                    case FontType.MMType1:
                    case FontType.Type1C:
                        {
                            face.SetCharSize(new SharpFont.Fixed26Dot6(fontSize * sizeScale * 0.75), new SharpFont.Fixed26Dot6(fontSize * heightRatio * 0.75), 96u, 96u);
                            int charmapCount = face.CharmapsCount;
                            int charmapIndex = 0;
                            SharpFont.CharMap[] charmaps = face.CharMaps;
                            glyph = null;
                            char ch3 = ch2;
                            ch2 = a.Font.iin(ch2);
                            if ((a.Widths.Count * 2) == a.encodedbytes.Count)
                            {
                                uint code = ((uint) a.encodedbytes[j * 2]) << 8;
                                code |= a.encodedbytes[(j * 2) + 1];
                                ch2 = a.Font.iin((char) code);
                                glyph = FreeTypeGlyphs.getGlyphSlot(ch2, face, null);
                            }
                            else if ((a.Font.asgy != null) && (a.Font.asgy[Convert.ToInt32(ch3)] != null))
                            {
                                object value = a.Font.asgy[Convert.ToInt32(ch3)];
                                if (value.GetType() == typeof(byte[]))
                                {
                                    ch2 = System.Text.Encoding.BigEndianUnicode.GetString((byte[]) value)[0];
                                }
                                else
                                {
                                    glyph = FreeTypeGlyphs.getGlyphSlot((string) value, face);
                                }
                            }
                            // Charmap probing runs only when the face has no current charmap;
                            // charmapIndex is moved back to the last charmap if the scans run past
                            // the end.
                            if ((glyph == null) && (charmapCount > 0) && (a.asfl[j] != ' '))
                            {
                                if (face.CharMap == null)
                                {
                                    bool unicodeMapFound = false;
                                    while ((glyph == null) && (charmapIndex < charmapCount))
                                    {
                                        face.SetCharmap(charmaps[charmapIndex]);
                                        if ((charmaps[charmapIndex].PlatformId == SharpFont.TrueType.PlatformId.Microsoft) && (charmaps[charmapIndex].EncodingId == 1))
                                        {
                                            charmapIndex++;
                                            unicodeMapFound = true;
                                            break;
                                        }
                                        charmapIndex++;
                                    }
                                    while ((glyph == null) && (charmapIndex < charmapCount) && !unicodeMapFound)
                                    {
                                        face.SetCharmap(charmaps[charmapIndex]);
                                        if (charmaps[charmapIndex].PlatformId == SharpFont.TrueType.PlatformId.Adobe)
                                        {
                                            break;
                                        }
                                        charmapIndex++;
                                    }
                                    if (charmapIndex >= charmapCount)
                                    {
                                        charmapIndex--;
                                    }
                                    if (charmaps[charmapIndex].PlatformId == SharpFont.TrueType.PlatformId.Adobe)
                                    {
                                        glyph = FreeTypeGlyphs.getGlyphSlot(ch2, face, null);
                                    }
                                    else
                                    {
                                        while ((glyph == null) && (charmapIndex < charmapCount))
                                        {
                                            face.SetCharmap(charmaps[charmapIndex]);
                                            if ((charmaps[charmapIndex].PlatformId == SharpFont.TrueType.PlatformId.Microsoft) && (charmaps[charmapIndex].EncodingId == 1))
                                            {
                                                break;
                                            }
                                            charmapIndex++;
                                        }
                                        if ((charmaps[charmapIndex].PlatformId == SharpFont.TrueType.PlatformId.Microsoft) && (charmaps[charmapIndex].EncodingId == 1))
                                        {
                                            glyph = FreeTypeGlyphs.getGlyphSlot(ch2, face, null);
                                        }
                                    }
                                }
                            }
                            if ((face.CharMap != null) || (charmapCount == 0))
                            {
                                if ((glyph == null) && (a.asfl[j] != ' '))
                                {
                                    if (a.Font.asgz[Convert.ToInt32(ch2)] != null)
                                    {
                                        glyph = FreeTypeGlyphs.getGlyphSlot((string) a.Font.asgz[Convert.ToInt32(ch2)], face);
                                    }
                                    if ((glyph == null) && (face.CharMap != null) && (face.CharMap.PlatformId == SharpFont.TrueType.PlatformId.Microsoft) && (face.CharMap.EncodingId == 1))
                                    {
                                        glyph = FreeTypeGlyphs.getGlyphSlot(ch2, face, null);
                                    }
                                    else if (glyph == null)
                                    {
                                        glyph = FreeTypeGlyphs.getGlyphSlot(ch3, face, null);
                                    }
                                    if (glyph != null)
                                    {
                                        a.Font.iez = false;
                                    }
                                }
                            }
                            // Last try: each charmap in turn with the mapped code, stopping at the
                            // first glyph found.
                            if ((glyph == null) && (charmapCount > 0) && (a.asfl[j] != ' '))
                            {
                                charmapIndex = 0;
                                for (; (glyph == null) && (charmapIndex < charmapCount); charmapIndex++)
                                {
                                    face.SetCharmap(charmaps[charmapIndex]);
                                    glyph = FreeTypeGlyphs.getGlyphSlot(ch2, face, null);
                                }
                            }
                            break;
                        }

                    // CID fonts: the code is two bytes when there are twice as many bytes as
                    // widths, otherwise one. An ifr stream, on the font or its descendant, maps
                    // code c to the big-endian glyph id at bytes 2c and 2c+1, and codes beyond the
                    // stream are used as glyph ids directly; e.g. code 3 reads bytes 6 and 7.
                    case FontType.CIDFontType0:
                    case FontType.CIDFontType2:
                        {
                            face.SetCharSize(new SharpFont.Fixed26Dot6(fontSize * sizeScale * 0.75), new SharpFont.Fixed26Dot6(fontSize * heightRatio * 0.75), 96u, 96u);
                            int charmapCount = face.CharmapsCount;
                            int charmapIndex = 0;
                            SharpFont.CharMap[] charmapArray3 = face.CharMaps;
                            glyph = null;
                            uint index = 0;
                            if ((a.Widths.Count * 2) == a.encodedbytes.Count)
                            {
                                index = ((uint) a.encodedbytes[j * 2]) << 8;
                                index |= a.encodedbytes[(j * 2) + 1];
                            }
                            else
                            {
                                index = a.encodedbytes[j];
                            }
                            PdfObject tFont = null;
                            tFont = a.Font.ifr;
                            if ((tFont == null) && (a.Font.DescendantFont != null))
                            {
                                tFont = a.Font.DescendantFont.ifr;
                            }
                            if (tFont != null)
                            {
                                uint cidGlyphId = 0;
                                long offset = index * 2u;
                                if (offset < (tFont.Data.Length - 1))
                                {
                                    cidGlyphId = ((uint) tFont.Data[offset]) << 8;
                                    cidGlyphId |= tFont.Data[offset + 1L];
                                }
                                else
                                {
                                    cidGlyphId = index;
                                }
                                glyph = FreeTypeGlyphs.getGlyphSlot(cidGlyphId, face);
                                if (glyph == null)
                                {
                                    glyph = FreeTypeGlyphs.getGlyphSlot((char) index, face, null);
                                }
                            }
                            else
                            {
                                // Without ifr: two CJK base names and the UniCNS-UTF16 and
                                // UniKS-UCS2 encodings look up the decoded character, one other
                                // name looks up the code as a character, and the rest pass the
                                // bytes through iii and look up the result as a char code.
                                if (index != 0)
                                {
                                    if ((a.Font.asgu == "/AdobeMyungjoStd-Medium") || (a.Font.asgu == "/HYGoThic-Medium") || (a.Font.Dictionary["/Encoding"].IndexOf("/UniCNS-UTF16") == 0) || (a.Font.Dictionary["/Encoding"].IndexOf("/UniKS-UCS2") == 0))
                                    {
                                        glyph = FreeTypeGlyphs.getGlyphSlot(ch2, face, null);
                                        if (index == 0x20)
                                        {
                                            a.asfl[j] = ' ';
                                        }
                                    }
                                    else if (a.Font.asgu == "/STSong-Light")
                                    {
                                        glyph = FreeTypeGlyphs.getGlyphSlot(Convert.ToChar(index), face, null);
                                    }
                                    else
                                    {
                                        ByteBuffer c;
                                        if ((a.Widths.Count * 2) == a.encodedbytes.Count)
                                        {
                                            c = a.Font.iii(a.encodedbytes.GetRange(j * 2, 2).ToArray());
                                        }
                                        else
                                        {
                                            c = a.Font.iii(a.encodedbytes.GetRange(j, 1).ToArray());
                                        }
                                        if (c != null)
                                        {
                                            uint charCode = c.Data[0];
                                            if (c.Data.Length > 1)
                                            {
                                                charCode = ((uint) c.Data[0]) << 8;
                                                charCode |= c.Data[1];
                                            }
                                            glyph = FreeTypeGlyphs.getGlyphSlot(charCode, face);
                                        }
                                    }
                                }
                                // The raw code is tried as a glyph id unless asfj is a space with
                                // ashb set, or the font is one of the two CJK names or uses a
                                // UniCNS-UTF16 encoding.
                                if (glyph == null)
                                {
                                    if ((a.asfj[j] != ' ') || (a.Font.ashb == null))
                                    {
                                        if ((a.Font.asgu != "/AdobeMyungjoStd-Medium") && (a.Font.asgu != "/HYGoThic-Medium") && (a.Font.Dictionary["/Encoding"].IndexOf("/UniCNS-UTF16") == -1))
                                        {
                                            glyph = FreeTypeGlyphs.getGlyphSlot(index, face);
                                        }
                                    }
                                }
                            }
                            char ch10 = a.asfj[j];
                            // Faces without charmaps try the code as a character, then ch2, then
                            // the decoded asfl character.
                            if ((glyph == null) && (charmapCount == 0) && (ch10 != ' '))
                            {
                                glyph = FreeTypeGlyphs.getGlyphSlot((char) index, face, null);
                                if ((glyph == null) && (a.asfl[j] != ' '))
                                {
                                    glyph = FreeTypeGlyphs.getGlyphSlot(ch2, face, null);
                                }
                                if ((glyph == null) && (a.asfl[j] != ' '))
                                {
                                    glyph = FreeTypeGlyphs.getGlyphSlot(a.asfl[j], face, null);
                                }
                            }
                            // If charmap 0 is (3,1), the code is tried as a glyph id and then as a
                            // character; otherwise as a character; last, ch2 is tried.
                            if ((ch10 != ' ') && (glyph == null))
                            {
                                if ((charmapArray3 != null) && (charmapArray3[charmapIndex].PlatformId == SharpFont.TrueType.PlatformId.Microsoft) && (charmapArray3[charmapIndex].EncodingId == 1))
                                {
                                    glyph = FreeTypeGlyphs.getGlyphSlot(index, face);
                                    if (glyph == null)
                                    {
                                        glyph = FreeTypeGlyphs.getGlyphSlot((char) index, face, null);
                                    }
                                }
                                else
                                {
                                    glyph = FreeTypeGlyphs.getGlyphSlot(Convert.ToChar(index), face, null);
                                }
                                if ((glyph == null) && (a.asfl[j] != ' '))
                                {
                                    glyph = FreeTypeGlyphs.getGlyphSlot(ch2, face, null);
                                }
                            }
                            // Then each charmap that is not platform 0 is tried with ch2 plus
                            // glyphIndex as the lookup value.
                            if ((glyph == null) && (charmapCount > 0) && (ch10 != ' '))
                            {
                                for (; (glyph == null) && (charmapIndex < charmapCount); charmapIndex++)
                                {
                                    if (charmapArray3[charmapIndex].PlatformId != SharpFont.TrueType.PlatformId.AppleUnicode)
                                    {
                                        face.SetCharmap(charmapArray3[charmapIndex]);
                                        glyph = FreeTypeGlyphs.getGlyphSlot(Convert.ToUInt32(ch2) + glyphIndex, face);
                                    }
                                }
                            }
                            // Last resort with iez: glyph ids are walked from 0, stopping at the
                            // ch2-th one that loads, so the character value counts among the
                            // existing glyphs; e.g. ch2 = 3 stops at the third glyph that loads.
                            if ((glyph == null) && a.Font.iez && (ch10 != ' '))
                            {
                                int glyphCount = face.GlyphCount;
                                uint remaining = ch2;
                                for (int glyphNumber = 0; glyphNumber < glyphCount; glyphNumber++)
                                {
                                    glyph = FreeTypeGlyphs.getGlyphSlot((uint) glyphNumber, face);
                                    if (glyph != null)
                                    {
                                        remaining--;
                                    }
                                    if (remaining == 0)
                                    {
                                        break;
                                    }
                                }
                            }
                            break;
                        }

                    // TrueType and other types: FaceSetCharmap picks the charmap, and the face is
                    // sized at 0.72 of the pixel size. asgy maps the raw code (one byte, or two
                    // bytes read big-endian, so 0x01 0x02 gives 258) to UTF-16 bytes or a glyph
                    // name; otherwise iin maps the character.
                    default:
                        {
                            int charmapCount = face.CharmapsCount;
                            int charmapIndex = 0;
                            SharpFont.CharMap[] charmaps = face.CharMaps;
                            glyph = null;
                            charmapIndex = FreeTypeGlyphs.FaceSetCharmap(face, charmaps, charmapIndex);
                            face.SetCharSize(new SharpFont.Fixed26Dot6(fontSize * sizeScale * 0.72f), new SharpFont.Fixed26Dot6(fontSize * heightRatio * 0.72f), 96u, 96u);
                            char ch3 = ch2;
                            if ((a.Font.asgy != null) && (a.Font.asgy.Count > 0))
                            {
                                int idx = 0;
                                if (a.Widths.Count == a.encodedbytes.Count)
                                {
                                    idx = a.encodedbytes[j];
                                }
                                else if ((a.Widths.Count * 2) == a.encodedbytes.Count)
                                {
                                    byte[] b3 = new byte[] { a.encodedbytes[(j * 2) + 1], a.encodedbytes[j * 2], 0, 0 };
                                    idx = BitConverter.ToInt32(b3, 0);
                                }
                                object value = a.Font.asgy[idx];
                                if (value != null)
                                {
                                    if (value.GetType().Equals(typeof(byte[])))
                                    {
                                        ch2 = System.Text.Encoding.BigEndianUnicode.GetString((byte[]) value)[0];
                                    }
                                    else if (a.asfl[j] != ' ')
                                    {
                                        glyph = FreeTypeGlyphs.getGlyphSlot((string) value, face);
                                    }
                                }
                                else
                                {
                                    ch2 = a.Font.iin(ch2);
                                }
                            }
                            else
                            {
                                ch2 = a.Font.iin(ch2);
                            }
                            // Name-matched faces (fontName set) probe the charmaps: (3,1), (1,0)
                            // and (0,3) get the mapped character, and other charmaps the original
                            // one.
                            if ((glyph == null) && (fontName.Length > 0) && (a.asfl[j] != ' '))
                            {
                                for (; (glyph == null) && (charmapIndex < charmapCount); charmapIndex++)
                                {
                                    face.SetCharmap(charmaps[charmapIndex]);
                                    if (((charmaps[charmapIndex].PlatformId == SharpFont.TrueType.PlatformId.Microsoft) && (charmaps[charmapIndex].EncodingId == 1)) ||
                                        ((charmaps[charmapIndex].PlatformId == SharpFont.TrueType.PlatformId.Macintosh) && (charmaps[charmapIndex].EncodingId == 0)) ||
                                        ((charmaps[charmapIndex].PlatformId == SharpFont.TrueType.PlatformId.AppleUnicode) && (charmaps[charmapIndex].EncodingId == 3)))
                                    {
                                        glyph = FreeTypeGlyphs.getGlyphSlot(ch2, face, null);
                                    }
                                    else
                                    {
                                        glyph = FreeTypeGlyphs.getGlyphSlot(ch3, face, null);
                                    }
                                }
                            }
                            // Still nothing: with /ToUnicode the original character is looked up
                            // with the base font name. With /WinAnsiEncoding the charmaps are
                            // scanned: (0,3) when iga has bit 0x20, (1,0) searching upward from
                            // the code, or (3,1) with the original character.
                            if (glyph == null)
                            {
                                charmapIndex = 0;
                                if (a.Font.Dictionary["/ToUnicode"] != null)
                                {
                                    glyph = FreeTypeGlyphs.getGlyphSlot(ch3, face, a.Font.Dictionary["/BaseFont"]);
                                }
                                else if ((glyph == null) && (a.Font.Dictionary["/Encoding"] == "/WinAnsiEncoding") && (charmapCount > 0))
                                {
                                    for (; charmapIndex < charmapCount; charmapIndex++)
                                    {
                                        charmapIndex = FreeTypeGlyphs.FaceSetCharmap(face, charmaps, charmapIndex);
                                        if ((charmaps[charmapIndex].PlatformId == SharpFont.TrueType.PlatformId.AppleUnicode) && (charmaps[charmapIndex].EncodingId == 3) && ((a.Font.iga & 0x20) == 0x20))
                                        {
                                            glyph = FreeTypeGlyphs.getGlyphSlot(ch3, face, null);
                                            if (glyph == null)
                                            {
                                                continue;
                                            }
                                            break;
                                        }
                                        if ((charmaps[charmapIndex].PlatformId == SharpFont.TrueType.PlatformId.Macintosh) && (charmaps[charmapIndex].EncodingId == 0) && (ch3 != ' '))
                                        {
                                            if ((a.Font.iga & 0x20) == 0x20)
                                            {
                                                // The search moves up from code + 1 to the next code
                                                // with a glyph, below 0x100, else takes the last
                                                // glyph; e.g. 'A' (65) tries 66, 67 and so on.
                                                uint paramIndexCode = Convert.ToUInt32(ch3) + 1u;
                                                uint paramCharCode = face.GetCharIndex(paramIndexCode);
                                                while ((paramCharCode == 0) && (paramIndexCode < 0x100))
                                                {
                                                    paramIndexCode += 1u;
                                                    paramCharCode = face.GetCharIndex(paramIndexCode);
                                                }
                                                if (paramCharCode == 0)
                                                {
                                                    paramCharCode = (uint) (face.GlyphCount - 1);
                                                }
                                                glyph = FreeTypeGlyphs.getGlyphSlot(paramCharCode, face);
                                            }
                                            else
                                            {
                                                glyph = FreeTypeGlyphs.getGlyphSlot(ch3, face, null);
                                            }
                                        }
                                        else if ((charmaps[charmapIndex].PlatformId == SharpFont.TrueType.PlatformId.Microsoft) && (charmaps[charmapIndex].EncodingId == 1))
                                        {
                                            glyph = FreeTypeGlyphs.getGlyphSlot(ch3, face, null);
                                        }
                                    }
                                    charmapIndex = 0;
                                }
                                // charmapIndex is back at 0, so charmap 0's platform decides
                                // between the mapped and the original character.
                                if ((glyph == null) && (charmaps[charmapIndex].PlatformId == SharpFont.TrueType.PlatformId.Microsoft) && (charmaps[charmapIndex].EncodingId == 1))
                                {
                                    glyph = FreeTypeGlyphs.getGlyphSlot(ch2, face, null);
                                }
                                else if (glyph == null)
                                {
                                    glyph = FreeTypeGlyphs.getGlyphSlot(ch3, face, null);
                                }
                            }
                            // Non-asgv fonts scan for (3,1) with the mapped character, then (1,0)
                            // and (3,0) charmaps; under WinAnsi the index found for code + 1 is
                            // used as the glyph id.
                            if ((glyph == null) && (charmapCount > 0) && (a.asfl[j] != ' ') && !a.Font.asgv)
                            {
                                charmapIndex = 0;
                                for (; (glyph == null) && (charmapIndex < charmapCount); charmapIndex++)
                                {
                                    face.SetCharmap(charmaps[charmapIndex]);
                                    if ((charmaps[charmapIndex].PlatformId == SharpFont.TrueType.PlatformId.Microsoft) && (charmaps[charmapIndex].EncodingId == 1))
                                    {
                                        glyph = FreeTypeGlyphs.getGlyphSlot(ch2, face, null);
                                    }
                                }
                                charmapIndex = 0;
                                for (; (glyph == null) && (charmapIndex < charmapCount); charmapIndex++)
                                {
                                    face.SetCharmap(charmaps[charmapIndex]);
                                    if ((charmaps[charmapIndex].PlatformId == SharpFont.TrueType.PlatformId.Macintosh) && (charmaps[charmapIndex].EncodingId == 0))
                                    {
                                        if (a.Font.Dictionary["/Encoding"] == "/WinAnsiEncoding")
                                        {
                                            glyph = FreeTypeGlyphs.getGlyphSlot(face.GetCharIndex(Convert.ToUInt32(ch3) + 1u), face);
                                        }
                                        else
                                        {
                                            glyph = FreeTypeGlyphs.getGlyphSlot(ch3, face, null);
                                        }
                                    }
                                    else if ((charmaps[charmapIndex].PlatformId == SharpFont.TrueType.PlatformId.Microsoft) && (charmaps[charmapIndex].EncodingId == 0))
                                    {
                                        if (a.Font.Dictionary["/Encoding"] == "/WinAnsiEncoding")
                                        {
                                            glyph = FreeTypeGlyphs.getGlyphSlot(face.GetCharIndex(Convert.ToUInt32(ch3) + 1u), face);
                                        }
                                        else
                                        {
                                            glyph = FreeTypeGlyphs.getGlyphSlot(ch3, face, null);
                                        }
                                    }
                                }
                            }
                            // TrueType fonts then try 0xF000 + code and set ifa when that finds a
                            // glyph.
                            if ((glyph == null) && (a.Font.Type == FontType.TrueType))
                            {
                                glyph = FreeTypeGlyphs.getGlyphSlot((char) (0xf000 + ch2), face, null);
                                if (glyph != null)
                                {
                                    a.Font.ifa = true;
                                }
                            }
                            // Final fallback with iez: a raw code built from the encoded bytes
                            // goes through findIndex; when ihz() is 0 and a glyph id is found it
                            // is used, otherwise iib maps ch2.
                            if ((glyph == null) && a.Font.iez && (a.asfl[j] != ' ') && !a.Font.asgv)
                            {
                                uint rawCode = 0;
                                if (a.encodedbytes.Count != (a.Widths.Count * 2))
                                {
                                    rawCode = Convert.ToUInt32(a.encodedbytes[j]);
                                }
                                else
                                {
                                    byte[] buffer25 = new byte[] { a.encodedbytes[j * 2], a.encodedbytes[(j * 2) + 1], 0, 0 };
                                    Array.Reverse(buffer25);
                                    rawCode = BitConverter.ToUInt32(buffer25, 0);
                                }
                                uint glyphId = FreeTypeGlyphs.findIndex(rawCode, face);
                                if ((a.Font.ihz() == 0) && (glyphId > 0))
                                {
                                    glyph = FreeTypeGlyphs.getGlyphSlot(glyphId, face);
                                }
                                else
                                {
                                    glyphId = a.Font.iib(ch2);
                                    if (glyphId > 0)
                                    {
                                        glyph = FreeTypeGlyphs.getGlyphSlot(glyphId, face);
                                    }
                                    else
                                    {
                                        uint num27 = a.Font.ihz();
                                        if (glyph != null)
                                        {
                                            a.Font.ihy(ch2, num27);
                                        }
                                    }
                                }
                            }
                            break;
                        }
                }
                // A found glyph is drawn: colours are XOR-inverted when iqv is set, modes 4 to 7
                // draw in black, and makeDotNetGlyph rasterises fill and stroke with a stroke
                // width of LineWidth × the matrix height, or the width when hzp is set.
                if (glyph != null)
                {
                    Color color = a.ColorState.FillColor;
                    Color strokeColor = a.ColorState.StrokeColor;
                    if (this.iqv)
                    {
                        color = Color.FromArgb(color.ToArgb() ^ 0xffffff);
                        strokeColor = Color.FromArgb(strokeColor.ToArgb() ^ 0xffffff);
                    }
                    double num49 = 0.0;
                    if ((a.TextState.RenderingMode == 4.0) || (a.TextState.RenderingMode == 5.0) || (a.TextState.RenderingMode == 6.0) || (a.TextState.RenderingMode == 7.0))
                    {
                        color = Color.Black;
                    }
                    double currentSizeMatrix = a.TextState.hzp ? location.Width : location.Height;
                    GlyphImage charImage = FreeTypeGlyphs.makeDotNetGlyph(library, glyph, color, strokeColor, (int) a.TextState.RenderingMode, a.ColorState.LineWidth * currentSizeMatrix, num49);

                    if (charImage != null)
                    {
                        // The offset of the glyph bitmap from the pen depends on the rotation
                        // rounded to two decimals: icu and icv are rotated into device space by
                        // quadrant, and asfb and asfc adjust them. At 0° the offset is (icu,
                        // -icv), with either part cleared by its flag.
                        double angle = Math.Round(location.RotationAngle, 2);
                        double angleRadians = (angle * 3.141592653589793) / 180.0;
                        double glyphOffsetX = charImage.icu;
                        double glyphOffsetY = -1.0 * charImage.icv;
                        bool flag19 = location.asfc;
                        bool flag20 = location.asfb;
                        if (angle == 0.0)
                        {
                            if (flag19)
                            {
                                glyphOffsetX -= charImage.icu;
                            }
                            if (flag20)
                            {
                                glyphOffsetY = 0.0;
                            }
                        }
                        else if ((angle >= 0.0) && (angle <= 90.0))
                        {
                            if (location.asfb)
                            {
                                glyphOffsetX -= charImage.icu * Math.Cos(angleRadians);
                            }
                            else
                            {
                                glyphOffsetX = charImage.icv * Math.Sin(angleRadians);
                            }
                            glyphOffsetY = (-1.0 * charImage.icv) * Math.Cos(angleRadians);
                        }
                        else if ((angle < 0.0) && (angle >= -90.0))
                        {
                            if (location.asfb)
                            {
                                glyphOffsetX -= charImage.icu * Math.Cos(angleRadians);
                            }
                            else
                            {
                                glyphOffsetX = charImage.icv * Math.Sin(angleRadians);
                            }
                            glyphOffsetY = ((-1.0 * charImage.icv) * Math.Cos(angleRadians)) + (charImage.icu * Math.Sin(angleRadians));
                        }
                        else if ((angle < -90.0) && (angle >= -180.0))
                        {
                            double reducedRadians = ((180.0 + angle) * 3.141592653589793) / 180.0;
                            glyphOffsetY = (-1.0 * charImage.icu) * Math.Sin(reducedRadians);
                            glyphOffsetX = ((-1.0 * charImage.icu) * Math.Cos(reducedRadians)) - (charImage.icv * Math.Sin(reducedRadians));
                            if (location.asfb)
                            {
                                glyphOffsetX += (charImage.icu * Math.Cos(reducedRadians)) + (charImage.icv * Math.Sin(reducedRadians));
                            }
                            if (location.asfc)
                            {
                                glyphOffsetY += (charImage.icv * Math.Cos(reducedRadians)) - (charImage.icu * Math.Sin(reducedRadians));
                            }
                        }
                        else if ((angle < -180.0) && (angle >= -270.0))
                        {
                            double reducedRadians = ((270.0 + angle) * 3.141592653589793) / 180.0;
                            glyphOffsetX = (-1.0 * charImage.icu) * Math.Sin(reducedRadians);
                            glyphOffsetY = 0.0;
                        }
                        double boxOffsetY = (Math.Abs(Math.Cos(PdfUtil.DegToRad(this.PageRotation))) * this.BoxBottom) + (Math.Abs(Math.Sin(PdfUtil.DegToRad(this.PageRotation))) * this.BoxLeft);
                        double boxOffsetX = (Math.Abs(Math.Sin(PdfUtil.DegToRad(this.PageRotation))) * this.BoxBottom) + (Math.Abs(Math.Cos(PdfUtil.DegToRad(this.PageRotation))) * this.BoxLeft);
                        // Device position: (x - boxOffsetX) × ScaleX + offset, and (PageHeight -
                        // (y - boxOffsetY)) × ScaleY + offset + VerticalOffset, both rounded. E.g.
                        // pen (72, 700), offsets 0, scale 1, PageHeight 792 and glyph offset (2,
                        // -10) give (74, 82).
                        posX = ((location.X - boxOffsetX) * this.ScaleX) + glyphOffsetX;
                        double y = ((this.PageHeight - (location.Y - boxOffsetY)) * this.ScaleY) + glyphOffsetY + this.VerticalOffset;
                        // The rotation is prepended so the glyph turns about its own origin before
                        // the appended translation moves it to the pen position.
                        if (source.Rotation != 0)
                        {
                            if (a.TextState.FontSize < 0.0)
                            {
                                b.RotateTransform((float) (-source.Rotation), MatrixOrder.Prepend);
                            }
                            else
                            {
                                b.RotateTransform((float) source.Rotation, MatrixOrder.Prepend);
                            }
                        }
                        posX = PdfUtil.RoundToInt(posX);
                        posY = PdfUtil.RoundToInt(y);
                        b.TranslateTransform((float) posX, (float) posY, MatrixOrder.Append);
                        bool drawn = false;
                        // Clipping modes 4 to 7 with a bmp paint the glyph onto the white text
                        // mask, created at bmp's size on first use, and add its outline,
                        // transformed by rotation, translation and size ratio, to textClipPath;
                        // the glyph is not drawn on b.
                        if (((a.TextState.RenderingMode == 4.0) || (a.TextState.RenderingMode == 5.0) || (a.TextState.RenderingMode == 6.0) || (a.TextState.RenderingMode == 7.0)) && (bmp != null))
                        {
                            Graphics graphics = null;
                            if (this.textMaskBitmap == null)
                            {
                                this.textMaskBitmap = new Bitmap(bmp.Width, bmp.Height);
                                graphics = Graphics.FromImage(this.textMaskBitmap);
                                graphics.Clear(Color.White);
                            }
                            else
                            {
                                graphics = Graphics.FromImage(this.textMaskBitmap);
                            }
                            if (source.Rotation != 0)
                            {
                                if (a.TextState.FontSize < 0.0)
                                {
                                    graphics.RotateTransform((float) (-source.Rotation), MatrixOrder.Prepend);
                                }
                                else
                                {
                                    graphics.RotateTransform((float) source.Rotation, MatrixOrder.Prepend);
                                }
                            }
                            graphics.TranslateTransform((float) posX, (float) posY, MatrixOrder.Append);
                            graphics.DrawImage(charImage.ict, 0, 0);
                            graphics.ResetTransform();
                            graphics.Dispose();
                            AffineMatrix glyphTransform = new AffineMatrix();
                            if (source.Rotation != 0)
                            {
                                glyphTransform.ibl(source.RotationAngle, MatrixOrder.Prepend);
                            }
                            glyphTransform.ibp(posX, posY + this.VerticalOffset, MatrixOrder.Append);
                            glyphTransform.ibs(sizeScale, heightRatio, MatrixOrder.Prepend);
                            if (this.textClipPath == null)
                            {
                                this.textClipPath = new GraphicsPath();
                            }
                            GraphicsPath path = new GlyphOutlineDecomposer().Decompose(glyph);
                            path.Transform(glyphTransform.ibt());
                            if (path.PointCount > 0)
                            {
                                this.textClipPath.AddPath(path, false);
                            }
                            path.Dispose();
                            drawn = true;
                        }
                        if (!drawn)
                        {
                            try
                            {
                                // For one specific CJK base font, a glyph bitmap wider than its
                                // advance is drawn at the mean of the width and the bitmap width.
                                if ((a.Font.asgu == "/HYGoThic-Medium") && (horizonalScale < charImage.ict.Width))
                                {
                                    double horizontalScale = (a.Widths[j] + charImage.ict.Width) / 2.0;
                                    b.DrawImage(charImage.ict, 0f, 0f, (float) horizontalScale, (float) charImage.ict.Height);
                                }
                                else
                                {
                                    b.DrawImage(charImage.ict, 0, 0);
                                }
                            }
                            catch
                            {
                            }
                        }
                        // The transform is reset after each glyph so the next glyph starts from
                        // identity; the glyph image is disposed at once.
                        b.ResetTransform();
                        charImage.Dispose();
                    }
                }
                else
                {
                    glyph = null;
                }
            }
            // After each glyph hph is applied with hzr, then the run's hvs adjustment, with its
            // sign flipped when the pen matrix is mirrored (a × d < 0); ashn fonts apply it along
            // y.
            source = source.hph(a.TextState.hzr);
            if ((a.hvs != null) && (a.hvs.Count == a.Widths.Count))
            {
                if (a.Font.ashn)
                {
                    if ((source[0, 0] * source[1, 1]) < 0.0)
                    {
                        source = source.Offset(0.0, -a.hvs[j]);
                    }
                    else
                    {
                        source = source.Offset(0.0, a.hvs[j]);
                    }
                }
                else if ((source[0, 0] * source[1, 1]) < 0.0)
                {
                    source = source.hph(a.hvs[j]);
                }
                else
                {
                    source = source.hph(-a.hvs[j]);
                }
            }
        }
        // The chosen family is disposed once all glyphs are drawn; cached faces stay in
        // fontContext.
        if (fontFamily != null)
        {
            fontFamily.Dispose();
            fontFamily = null;
        }
        // Form-field markers are drawn after the text when asge is set.
        if (a.asge)
        {
            this.DrawFieldMarker(a, ref b);
        }
    }

    /// <summary>
    /// Builds a path from horizontal runs of pixels with alpha of at least 100. Each run becomes a
    /// rectangle from (x - 1, y - 1) to the first pixel below the limit, so it starts one pixel
    /// left of and above the run; e.g. opaque pixels 5..9 on row 3 give rectangle (4, 2) of size
    /// 6×1.
    /// </summary>
    public static GraphicsPath TraceBitmapOutline(Bitmap B)
    {
        int AlphaLimit = 100;
        GraphicsPath RetVal = new GraphicsPath();
        // Locking as 32bpp ARGB gives 4 bytes per pixel with alpha at offset 3; the whole buffer
        // is copied out once and then read by stride.
        BitmapData BitmapData = B.LockBits(new Rectangle(0, 0, B.Width, B.Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
        byte[] Buf = new byte[(B.Width * B.Height) * 4];
        IntPtr BitmapBuffer = BitmapData.Scan0;
        Marshal.Copy(BitmapBuffer, Buf, 0, Buf.Length);
        for (int y = 0; y < BitmapData.Height; y++)
        {
            for (int x = 0; x < BitmapData.Width; x++)
            {
                byte Alpha = Buf[(y * BitmapData.Stride) + (4 * x) + 3];
                if (Alpha >= AlphaLimit)
                {
                    Point Start = new Point(x - 1, y - 1);
                    do
                    {
                        x++;
                        if (x < BitmapData.Width)
                        {
                            Alpha = Buf[(y * BitmapData.Stride) + (4 * x) + 3];
                        }
                        else
                        {
                            Alpha = 0;
                        }
                    }
                    while (Alpha >= AlphaLimit);
                    Point End = new Point(x, y);
                    RetVal.AddRectangle(new Rectangle(Start.X, Start.Y, End.X - Start.X, End.Y - Start.Y));
                }
            }
        }
        B.UnlockBits(BitmapData);
        return RetVal;
    }

    /// <summary>
    /// Draws "X" for a checked checkbox or "*" for a selected radio button (huq equal to 1) at the
    /// field box's first corner, 5 pixels higher, in a fixed system font at hzf × ScaleY. Push
    /// buttons and signatures draw nothing, and other kinds draw an empty string.
    /// </summary>
    private void DrawFieldMarker(TextRun a, ref Graphics b)
    {
        string str = "";
        if (a.hun == ElementKind.CheckBox)
        {
            if (a.huq != 1)
            {
                return;
            }
            str = "X";
        }
        else if (a.hun == ElementKind.RadioButton)
        {
            if (a.huq != 1)
            {
                return;
            }
            str = "*";
        }
        else if ((a.hun == ElementKind.PushButton) || (a.hun == ElementKind.Signature))
        {
            return;
        }
        FormFieldConverter.iyu(b, this.asie, this.asif, this.asig);
        Point2D[] coordinate = this.GetBoxCorners(a);
        // A field whose corners 0, 1 and 3 all lie past the same page edge is skipped.
        if (((coordinate[0].X < 0.0) && (coordinate[1].X < 0.0) && (coordinate[3].X < 0.0)) || ((coordinate[0].X > this.PageWidth) && (coordinate[1].X > this.PageWidth) && (coordinate[3].X > this.PageWidth)) || ((coordinate[0].Y < 0.0) && (coordinate[1].Y < 0.0) && (coordinate[3].Y < 0.0)) || ((coordinate[0].Y > this.PageHeight) && (coordinate[1].Y > this.PageHeight) && (coordinate[3].Y > this.PageHeight)))
        {
            return;
        }
        for (int j = 0; j < 4; j++)
        {
            coordinate[j].X = PdfUtil.RoundToInt(coordinate[j].X * this.ScaleX);
            coordinate[j].Y = PdfUtil.RoundToInt((coordinate[j].Y * this.ScaleY) + this.VerticalOffset);
        }
        coordinate[0].Y -= 5.0;
        try
        {
            // Errors from font creation or drawing are swallowed, so a marker that cannot be drawn
            // leaves the page otherwise intact.
            b.DrawString(str, new Font("Tahoma", (float) (a.hzf() * this.ScaleY)), Brushes.Black, coordinate[0].GetPointF());
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Pixel width of the font matrix, scaled by font size and horizontal scaling and combined with
    /// the run's start matrix. Type 3 fonts with MatrixScale between 1 and 160 are multiplied by
    /// 100, and any font above 160 by 1000. A zero size counts as unbounded unless both are zero,
    /// when both become 1; e.g. 0.001 × 1000 × 12 at ScaleX 2 gives 24.
    /// </summary>
    protected double GetFontScaleX(TextRun drawPart)
    {
        ClipPath fontMatrix = drawPart.Font.FontMatrix.Clone();
        if ((drawPart.Font.MatrixScale > 1.0) && (drawPart.Font.MatrixScale < 160.0) && (drawPart.Font.Type == FontType.Type3))
        {
            fontMatrix[0, 0] = fontMatrix[0, 0] * 100.0;
            fontMatrix[1, 1] = fontMatrix[1, 1] * 100.0;
        }
        else if (drawPart.Font.MatrixScale > 160.0)
        {
            fontMatrix[0, 0] = fontMatrix[0, 0] * 1000.0;
            fontMatrix[1, 1] = fontMatrix[1, 1] * 1000.0;
        }
        fontMatrix[0, 0] = fontMatrix[0, 0] * (drawPart.TextState.FontSize * (drawPart.TextState.HorizontalScaling / 100.0));
        fontMatrix[1, 1] = fontMatrix[1, 1] * drawPart.TextState.FontSize;
        fontMatrix = fontMatrix * drawPart.StartMatrix;
        double width = fontMatrix.Width;
        double height = fontMatrix.Height;
        if (width == 0.0)
        {
            width = double.MaxValue;
        }
        if (height == 0.0)
        {
            height = double.MaxValue;
        }
        if ((width == height) && (height == double.MaxValue))
        {
            width = height = 1.0;
        }
        return (width * this.ScaleX);
    }

    /// <summary>
    /// Same as GetFontScaleX but returns the height times ScaleY; the formula differs only in how
    /// FontSize × HorizontalScaling / 100 is grouped.
    /// </summary>
    protected double GetFontScaleY(TextRun drawPart)
    {
        ClipPath fontMatrix = drawPart.Font.FontMatrix.Clone();
        if ((drawPart.Font.MatrixScale > 1.0) && (drawPart.Font.MatrixScale < 160.0) && (drawPart.Font.Type == FontType.Type3))
        {
            fontMatrix[0, 0] = fontMatrix[0, 0] * 100.0;
            fontMatrix[1, 1] = fontMatrix[1, 1] * 100.0;
        }
        else if (drawPart.Font.MatrixScale > 160.0)
        {
            fontMatrix[0, 0] = fontMatrix[0, 0] * 1000.0;
            fontMatrix[1, 1] = fontMatrix[1, 1] * 1000.0;
        }
        fontMatrix[0, 0] = fontMatrix[0, 0] * ((drawPart.TextState.FontSize * drawPart.TextState.HorizontalScaling) / 100.0);
        fontMatrix[1, 1] = fontMatrix[1, 1] * drawPart.TextState.FontSize;
        fontMatrix = fontMatrix * drawPart.StartMatrix;
        double width = fontMatrix.Width;
        double height = fontMatrix.Height;
        if (width == 0.0)
        {
            width = double.MaxValue;
        }
        if (height == 0.0)
        {
            height = double.MaxValue;
        }
        if ((width == height) && (height == double.MaxValue))
        {
            width = height = 1.0;
        }
        return (height * this.ScaleY);
    }

    /// <summary>
    /// Device y of a glyph: ScaleY × (iovLocal - source y) + VerticalOffset, plus the projection
    /// -fontScaleY × cos(rotation), since the iouLocal terms cancel.
    /// </summary>
    private double ComputeGlyphY(ClipPath source, ClipPath dest, TextRun drawPart, double iouLocal, double iovLocal, double iowLocal, double ioxLocal)
    {
        ClipPath fontMatrix = drawPart.Font.FontMatrix.Clone();
        if ((drawPart.Font.MatrixScale > 1.0) && (drawPart.Font.MatrixScale < 160.0) && (drawPart.Font.Type == FontType.Type3))
        {
            fontMatrix[0, 0] = fontMatrix[0, 0] * 100.0;
            fontMatrix[1, 1] = fontMatrix[1, 1] * 100.0;
        }
        else if (drawPart.Font.MatrixScale > 160.0)
        {
            fontMatrix[0, 0] = fontMatrix[0, 0] * 1000.0;
            fontMatrix[1, 1] = fontMatrix[1, 1] * 1000.0;
        }
        fontMatrix[0, 0] = fontMatrix[0, 0] * (drawPart.TextState.FontSize * (drawPart.TextState.HorizontalScaling / 100.0));
        fontMatrix[1, 1] = fontMatrix[1, 1] * drawPart.TextState.FontSize;
        ClipPath glyphMatrix = fontMatrix * source.Clone();
        glyphMatrix[2, 0] = source[2, 0];
        glyphMatrix[2, 1] = source[2, 1];
        double fontScaleY = this.GetFontScaleY(drawPart);
        double a = this.ProjectY(glyphMatrix.Rotation, fontScaleY);
        return ((this.ScaleY * ((iovLocal - iouLocal) - (source[2, 1] - iouLocal))) + this.VerticalOffset) + a;
    }

    /// <summary>
    /// Device x of a glyph: ScaleX × (source x - iouLocal) + fontScaleY × sin(rotation), with the
    /// font height driving the offset. E.g. rotation 90, fontScaleY 20, x 100, iouLocal 0 and
    /// ScaleX 1 give 120.
    /// </summary>
    private double ComputeGlyphX(ClipPath source, ClipPath dest, TextRun drawPart, double iouLocal, double iovLocal, double iowLocal, double ioxLocal)
    {
        ClipPath fontMatrix = drawPart.Font.FontMatrix.Clone();
        if ((drawPart.Font.MatrixScale > 1.0) && (drawPart.Font.MatrixScale < 160.0) && (drawPart.Font.Type == FontType.Type3))
        {
            fontMatrix[0, 0] = fontMatrix[0, 0] * 100.0;
            fontMatrix[1, 1] = fontMatrix[1, 1] * 100.0;
        }
        else if (drawPart.Font.MatrixScale > 160.0)
        {
            fontMatrix[0, 0] = fontMatrix[0, 0] * 1000.0;
            fontMatrix[1, 1] = fontMatrix[1, 1] * 1000.0;
        }
        fontMatrix[0, 0] = fontMatrix[0, 0] * (drawPart.TextState.FontSize * (drawPart.TextState.HorizontalScaling / 100.0));
        fontMatrix[1, 1] = fontMatrix[1, 1] * drawPart.TextState.FontSize;
        ClipPath glyphMatrix = fontMatrix * source.Clone();
        glyphMatrix[2, 0] = source[2, 0];
        glyphMatrix[2, 1] = source[2, 1];
        double fontScaleY = this.GetFontScaleY(drawPart);
        double a = this.ProjectX(glyphMatrix.Rotation, fontScaleY);
        return (this.ScaleX * (source[2, 0] - iouLocal)) + a;
    }

    /// <summary>
    /// Horizontal part of length y turned by x degrees: y × sin(x); e.g. 30° and 10 give 5.
    /// </summary>
    protected double ProjectX(int x, double y)
    {
        return (y * PdfUtil.SinDeg(x));
    }

    /// <summary>
    /// Vertical part, negated for downward device y: -y × cos(x); at 0° a height of 20 gives -20.
    /// </summary>
    protected double ProjectY(int x, double y)
    {
        return ((-1.0 * y) * PdfUtil.CosDeg(x));
    }

    /// <summary>
    /// Shifts both matrices and the run's copy by (OffsetY, OffsetX), works out the crop box extent
    /// after page rotation, and gets x and y from ComputeGlyphX and ComputeGlyphY with origin 0 and
    /// that extent. E.g. a 600×800 box at 90° gives rotatedWidth 800 and rotatedHeight 600.
    /// </summary>
    private void ComputeGlyphPosition(ClipPath location, TextRun drawPart, ClipPath nextLocation, out double y, out double x, double iouLocal, double iovLocal)
    {
        ClipPath current = location.Clone();
        ClipPath next = nextLocation.Clone();
        current[2, 0] = current[2, 0] + this.OffsetY;
        current[2, 1] = current[2, 1] + this.OffsetX;
        next[2, 0] = next[2, 0] + this.OffsetY;
        next[2, 1] = next[2, 1] + this.OffsetX;
        TextRun drawPart2 = drawPart.hwv();
        drawPart2.StartMatrix[2, 0] = drawPart2.StartMatrix[2, 0] + this.OffsetY;
        drawPart2.StartMatrix[2, 1] = drawPart2.StartMatrix[2, 1] + this.OffsetX;
        drawPart2.EndMatrix[2, 0] = drawPart2.EndMatrix[2, 0] + this.OffsetY;
        drawPart2.EndMatrix[2, 1] = drawPart2.EndMatrix[2, 1] + this.OffsetX;
        double angle = PdfUtil.DegToRad(this.PageRotation);
        double boxWidth = this.BoxRight - this.BoxLeft;
        double boxHeight = this.BoxTop - this.BoxBottom;
        double originX = 0.0;
        double originY = 0.0;
        double rotatedWidth = (boxHeight * Math.Abs(Math.Sin(angle))) + (boxWidth * Math.Abs(Math.Cos(angle)));
        double rotatedHeight = (boxWidth * Math.Abs(Math.Sin(angle))) + (boxHeight * Math.Abs(Math.Cos(angle)));
        x = this.ComputeGlyphX(next, current, drawPart2, originX, rotatedWidth, iouLocal, iovLocal);
        y = this.ComputeGlyphY(next, current, drawPart2, originY, rotatedHeight, iouLocal, iovLocal);
    }

    /// <summary>
    /// Like GetFontScaleX and GetFontScaleY, but Type0 is replaced by the descendant's type first,
    /// and every font that is not a Type 3 in the 1..160 range is multiplied by 1000 whatever its
    /// MatrixScale. E.g. matrix 0.001, size 12, scaling 100 and scale 1.5 give 18 for both outputs.
    /// </summary>
    private void ComputeFontSize(TextRun drawPart, out double renderWidth, out double renderHeight)
    {
        FontType type = drawPart.Font.Type;
        if (type == FontType.Type0)
        {
            PdfFont descendant = drawPart.Font.DescendantFont;
            if (descendant != null)
            {
                type = drawPart.Font.DescendantFont.Type;
            }
        }
        ClipPath fontMatrix = drawPart.Font.FontMatrix.Clone();
        if ((drawPart.Font.MatrixScale > 1.0) && (drawPart.Font.MatrixScale < 160.0) && (type == FontType.Type3))
        {
            fontMatrix[0, 0] = fontMatrix[0, 0] * 100.0;
            fontMatrix[1, 1] = fontMatrix[1, 1] * 100.0;
        }
        else
        {
            fontMatrix[0, 0] = fontMatrix[0, 0] * 1000.0;
            fontMatrix[1, 1] = fontMatrix[1, 1] * 1000.0;
        }
        fontMatrix[0, 0] = fontMatrix[0, 0] * ((drawPart.TextState.FontSize * drawPart.TextState.HorizontalScaling) / 100.0);
        fontMatrix[1, 1] = fontMatrix[1, 1] * drawPart.TextState.FontSize;
        fontMatrix = fontMatrix * drawPart.StartMatrix;
        double width = fontMatrix.Width;
        double height = fontMatrix.Height;
        if (width == 0.0)
        {
            width = double.MaxValue;
        }
        if (height == 0.0)
        {
            height = double.MaxValue;
        }
        if ((width == height) && (height == double.MaxValue))
        {
            width = height = 1.0;
        }
        renderWidth = width * this.ScaleX;
        renderHeight = height * this.ScaleY;
    }

    /// <summary>
    /// Always throws LayoutException whatever the arguments.
    /// </summary>
    internal void RenderUnsupported(ref Graphics a, ref Bitmap b, Color c)
    {
        throw new LayoutException("this function can be used with PDFEXTRACTOR define only");
    }

    // Event Handlers
    private void OnParseProgress(double n)
    {
        // Each parser progress callback passes the fixed pair 1.0 and 50.0 to iyv.
        this.iyv(1.0, 50.0);
    }
}
