/*
 * Rasterizes PDF pages and form XObjects into GDI+ bitmaps, or into EMF metafile bytes, drawing
 * glyphs through FreeType and then drawing highlights and annotation appearances on top. A caller
 * gets a converter from getImagePage, getImagePages or getEmbedddedForm and calls Parse().
 * ParseGraphics sizes the canvas, getObjects fills pageobjects through the content-stream parser,
 * and Parse(ref, ref) sends each snapshot to DrawText, DrawVector or DrawImage under its clip.
 * Nested forms and soft masks are rendered by child converters, and the parent takes over each
 * child's bitmapobj; processEmbeddedForm is the callback parsers use for forms found in content
 * streams. fontcache keeps FreeType faces until Dispose, while inlineImages caches decoded inline
 * images during one Parse.
 */
namespace PDFCore.Converter
{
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
    using System.Text;

    /// <summary>
    /// Fields such as the bounding box, the extraction area, the coordinate scales, Height, Width,
    /// Shiftx/Shifty, ExtraOffset and annots are not declared here; they come from PDFCSSConverter
    /// or its bases, and every drawing method reads them to map PDF points to pixels.
    /// </summary>
    internal class PDFImageConverter : PDFCSSConverter
    {
        /// <summary>
        /// When true, EMF output begins with a transparent line from (0, 0) to the far corner of
        /// the page, so the recorded metafile bounds span the whole page even when the content
        /// covers less of it.
        /// </summary>
        public bool EMFSetPageBoundariesByDiagonalLine = true;
        /// <summary>
        /// Chooses installed system families for the base-14 fonts; false lets DrawText use the
        /// bundled base-14 faces when ExternalDLLs.isBase14Available() reports them.
        /// </summary>
        public bool UseSystemFontsForBase14 = true;
        /// <summary>
        /// Upper limits in pixels that ParseGraphics applies to each raster dimension on its own,
        /// so a page that exceeds one limit is squashed along that axis only. Example: 612 x 792 pt
        /// at scale 12 gives 7344 x 9504, clamped to 7344 x 8000.
        /// </summary>
        public int maxrasterheight = 8000;
        public int maxrasterwidth = 8000;
        internal bool TextForcedFreeTypeBasedRendering;
        /// <summary>
        /// When set to OCR, DrawImage keeps the configured interpolation for upscaled images
        /// instead of switching to nearest neighbour.
        /// </summary>
        internal RenderingPurpose RenderingPurpose;

        /// <summary>
        /// Background that ParseGraphics clears the canvas to before drawing. Form converters
        /// replace it with fully transparent white, so unpainted areas stay transparent when the
        /// form bitmap is composited into its parent.
        /// </summary>
        private Color clearcolor = Color.White;

        // this is an optimisation!! prevents the cache from being rebuilt each time.
        private FontCache fontcache = new FontCache();

        /// <summary>
        /// Decoded inline images keyed by the first four bytes of the MD5 of their data, read as an
        /// int. DrawImage stores and hands out copies, Parse clears the table after each page, and
        /// Dispose disposes the entries that remain.
        /// </summary>
        private Hashtable inlineImages = new Hashtable();
        /// <summary>
        /// Fonts that appeared in text that is not invisible, keyed by font Id; filled only while
        /// the document's CheckPDFA is on.
        /// </summary>
        internal Dictionary<int, PDFCore.Font.PDFFont> displayedFonts = new Dictionary<int, PDFCore.Font.PDFFont>();
        /// <summary>
        /// Rendering context shared with nested form converters. getObjects passes it to the parser
        /// and, when it is still unset, keeps the parser's own context after parsing.
        /// </summary>
        internal PDFCore.Rendering.PDFRenderingContext pageRenderingContext;
        /// <summary>
        /// Glyph outlines collected from text drawn with rendering modes 4 to 7. While it is
        /// non-null, SetClipRegion uses it as the whole clip; a snapshot with
        /// TextState.clearclippingtext resets it.
        /// </summary>
        private GraphicsPath textclip;
        /// <summary>
        /// The bbox array that was passed to the form constructor.
        /// </summary>
        private double[] targetbbox;
        /// <summary>
        /// Text and image lists that sortobjects fills when getObjects is called with sort = true.
        /// </summary>
        private ArrayList normalizedtextobjects;
        private ArrayList normalizedimageobjects;
        /// <summary>
        /// Snapshots produced by the content-stream parser, followed by control snapshots, in paint
        /// order.
        /// </summary>
        internal List<PDFCore.Rendering.PDFRenderingSnapshot> pageobjects;
        /// <summary>
        /// Copy of the final raster made by ParseGraphics. Callers of nested forms take it and set
        /// the field to null, which hands the bitmap over to them.
        /// </summary>
        public Bitmap bitmapobj;

        // ######################
        // constructors / destructors
        /// <summary>
        /// Form constructor.
        /// </summary>
        private PDFImageConverter(int formid, PDFDocument doc, double coordscalex, double coordscaley, double[] target)
        {
            this.dict = doc.getDictionaryFromID(formid);
            // Makes the form's /Contents point at the form object itself, so the page-oriented
            // parser reads the form stream as page content. Example: formid 12 gives "[ 12 0 R ]".
            this.dict["/Contents"] = "[ " + formid + " 0 R ]";
            this.offset = doc.getOffsetFromID(formid);
            this.objid = formid;
            this.doc = doc;
            this.targetbbox = target;
            // Forms always render annotation content, and PageNumber -1 marks the converter as not
            // tied to a page.
            this.ExtractAnnotations = true;

            this.PageNumber = -1;

            // Form output is encoded as BMP and drawn on a background with alpha 0.
            this.imagetype = PDFCore.Utils.PDFUtils.ImageType.bmp;
            this.clearcolor = Color.FromArgb(0, Color.White);
            string bbox = this.dict["/BBox"];
            bbox = doc.getObjectAsStringFromString(bbox);
            // Normalises the /BBox corners so that x0 <= x1 and y0 <= y1 whatever order the array
            // uses; for example [100 50 0 0] gives x 0..100 and y 0..50.
            double[] rawbbox = PDFCore.Utils.PDFUtils.PDFArrayToDoubleArray(bbox);
            this.boundingx0 = Math.Min(rawbbox[0], rawbbox[2]);
            this.boundingy0 = Math.Min(rawbbox[1], rawbbox[3]);
            this.boundingy1 = Math.Max(rawbbox[1], rawbbox[3]);
            this.boundingx1 = Math.Max(rawbbox[0], rawbbox[2]);

            // A corner at or beyond the 16-bit signed range falls back to the matching entry of
            // target. Example: /BBox [-40000 0 100 100] with target [0 0 612 792] gives boundingx0
            // = 0 and keeps x1 = 100.
            if (this.boundingx0 <= -32768)
            {
                this.boundingx0 = target[0];
            }

            if (this.boundingy0 <= -32768)
            {
                this.boundingy0 = target[1];
            }

            if (this.boundingx1 >= 32767)
            {
                this.boundingx1 = target[2];
            }

            if (this.boundingy1 >= 32767)
            {
                this.boundingy1 = target[3];
            }

            // Runs after the per-corner replacement: if the span is still wider than 32767, both x
            // edges are taken from target together, and the same is done for y below.
            if (this.boundingx1 - this.boundingx0 > 32767)
            {
                this.boundingx0 = target[0];
                this.boundingx1 = target[2];
            }

            if (this.boundingy1 - this.boundingy0 > 32767)
            {
                this.boundingy0 = target[1];
                this.boundingy1 = target[3];
            }

            // The extraction area is reset from the new bounds. The coordinate scales come from
            // the parent, so the form renders at the parent's pixel density.
            this.PageResetExtractionArea();
            this.coordinatescalex = coordscalex;
            this.coordinatescaley = coordscaley;
        }

        private PDFImageConverter(int objectID, PDFDocument doc, PDFCore.Utils.PDFUtils.ImageType type)
            : base(objectID, doc)
        {
            // PageNumber becomes the index of the first page whose object Id equals objectID, or
            // stays -1 when no page matches.
            this.PageNumber = -1;

            for (int i = 0; i < doc.Pages.Count; i++)
            {
                if (doc.Pages[i].Id == objectID)
                {
                    this.PageNumber = i;
                    break;
                }
            }

            this.imagetype = type;
            // ScaleFactor relates the output width to the PDF page width, and DrawVector2
            // multiplies stroke widths by it. Example: outputpagewidth 1224 and Width 612 give 2.
            this.ScaleFactor = this.outputpagewidth / this.Width;
        }

        /// <summary>
        /// garbage collection
        /// </summary>
        public override void Dispose()
        {
            // Detaches the progress callback, disposes the font cache and the base, then empties
            // every snapshot list before dropping the references to them.
            this.ProgressReport = null;

            this.fontcache.Dispose();
            base.Dispose();
            if (this.normalizedimageobjects != null)
            {
                this.normalizedimageobjects.Clear();
            }

            if (this.normalizedtextobjects != null)
            {
                this.normalizedtextobjects.Clear();
            }

            if (this.pageobjects != null)
            {
                this.pageobjects.Clear();
            }

            if (this.contentstreamobjects != null)
            {
                this.contentstreamobjects.Clear();
            }

            if (this.groupedpageobjects != null)
            {
                this.groupedpageobjects.Clear();
            }

            if (this.normalizedpageobjects != null)
            {
                this.normalizedpageobjects.Clear();
            }

            if (this.parsedpageobjects != null)
            {
                this.parsedpageobjects.Clear();
            }

            this.normalizedtextobjects = null;
            this.normalizedimageobjects = null;
            this.pageobjects = null;
            this.contentstreamobjects = null;
            this.groupedpageobjects = null;
            this.normalizedpageobjects = null;
            this.parsedpageobjects = null;
            // This converter owns the cached inline bitmaps, so each one is disposed before the
            // table is cleared.
            foreach (DictionaryEntry d in this.inlineImages)
            {
                Bitmap im = (Bitmap)d.Value;
                PDFCore.Utils.PDFUtils.DisposeBitmap(ref im);
            }

            this.inlineImages.Clear();
            // Removes a folder under the temp path named by the GUID string of assembly.GetType();
            // any error during deletion, such as files still in use, is swallowed.
            Assembly assembly = Assembly.GetExecutingAssembly();
            string guid = assembly.GetType().GUID.ToString();
            try
            {
                if (Directory.Exists(Path.GetTempPath() + guid))
                {
                    Directory.Delete(Path.GetTempPath() + guid, true);
                }
            }
            catch (Exception)
            {
            }
        }

        // ######################
        #region page/image,imagepage static methods
        public static PDFImageConverter[] getImagePages(PDFDocument doc, PDFCore.Utils.PDFUtils.ImageType type)
        {
            // Builds one converter per page in document order, all with the same image type;
            // nothing is parsed until Parse is called on an element.
            ArrayList l = new ArrayList();
            for (int i = 0; i < doc.Pages.Count; i++)
            {
                PDFPage p = doc.Pages[i];
                PDFImageConverter pt = new PDFImageConverter(p.Id, doc, type);
                l.Add(pt);
            }

            return (PDFImageConverter[])l.ToArray(typeof(PDFImageConverter));
        }

        /// <summary>
        /// pid is a page object Id, not an index; the constructor looks up the matching page index.
        /// </summary>
        public static PDFImageConverter getImagePage(int pid, PDFDocument doc, PDFCore.Utils.PDFUtils.ImageType type)
        {
            return new PDFImageConverter(pid, doc, type);
        }

        /// <summary>
        /// doc is passed by ref but only read. The form converter takes coordscalex/y, and target
        /// replaces out-of-range /BBox values.
        /// </summary>
        public static PDFImageConverter getEmbedddedForm(int formid, ref PDFDocument doc, double coordscalex, double coordscaley, double[] target)
        {
            return new PDFImageConverter(formid, doc, coordscalex, coordscaley, target);
        }
        #endregion

        #region embbedded form image static methods
        /// <summary>
        /// Content-stream callback for form XObjects. It renders the form with a child converter at
        /// the current scale, applies the graphics state's soft mask if there is one, and returns a
        /// one-element array. The element is a snapshot that places the bitmap in the form's /BBox
        /// when /Group has /S /Transparency, and null otherwise. The method returns null instead of
        /// an array when the child produced no bitmap.
        /// </summary>
        internal PDFCore.Rendering.PDFRenderingSnapshot[] processEmbeddedForm(PDFCore.Rendering.PDFContentStreamParser sender, PDFDictionary oDictionary, int oId, ref PDFDocument doc, PDFCore.Rendering.PDFRenderingContext renderingContext)
        {
            PDFDictionary groupscratch = null;
            string groupstr = oDictionary["/Group"];
            int idgroup = 0;

            // /Group may be an indirect reference or an inline dictionary string; either way it
            // becomes a PDFDictionary that is tested for /S further down.
            if (PDFCore.Utils.PDFUtils.isPDFObject(groupstr, out idgroup))
            {
                groupscratch = doc.getDictionaryFromID(idgroup);
            }
            else
            {
                groupscratch = new PDFDictionary(groupstr);
            }

            string bboxString = oDictionary["/BBox"];
            bboxString = doc.getObjectAsStringFromString(bboxString);
            double[] bbox = PDFCore.Utils.PDFUtils.PDFArrayToDoubleArray(bboxString);

            // The child converter is built from the form's own /BBox and renders at this
            // converter's coordinate scale.
            PDFImageConverter ic = getEmbedddedForm(oId, ref doc, this.coordinatescalex, this.coordinatescaley, bbox);

            // The child shares the caller's rendering context, so graphics state set before the
            // form, such as colors and the soft mask, is visible to its parser.
            ic.pageRenderingContext = renderingContext;

            // Parse swallows failures, so a null bitmapobj is the only sign that rendering failed.
            ic.Parse();

            if (ic.bitmapobj == null)
            {
                return null;
            }

            // Takes ownership of the child's bitmap by clearing the child's field.
            Bitmap b = ic.bitmapobj;
            ic.bitmapobj = null;

            PDFCore.Rendering.PDFRenderingSnapshot form = null;

            // is there a softmask
            if (renderingContext.graphicsstate.softmask != null && renderingContext.graphicsstate.softmask.ToLower() != "/none")
            {
                // The soft-mask value is either an indirect reference to a mask dictionary or the
                // dictionary text itself; "/None" is compared without regard to case.
                int idsoftmask = 0;
                PDFDictionary sm = null;
                if (PDFCore.Utils.PDFUtils.isPDFObject(renderingContext.graphicsstate.softmask, out idsoftmask))
                {
                    sm = doc.getDictionaryFromID(idsoftmask);
                }
                else
                {
                    sm = new PDFDictionary(renderingContext.graphicsstate.softmask);
                }

                // Only masks whose /G is an indirect reference to a group form are handled. The
                // group is rendered by a second child with the same bbox and bounds; any other /G
                // makes this method throw.
                if (PDFCore.Utils.PDFUtils.isPDFObject(sm["/G"], out idsoftmask))
                {
                    ic.Dispose();
                    // The group child gets the same rendering context, and its bounds are reset
                    // from the bbox before the extraction area is recomputed and parsing starts.
                    ic = getEmbedddedForm(idsoftmask, ref doc, this.coordinatescalex, this.coordinatescaley, bbox);
                    ic.pageRenderingContext = renderingContext;
                    ic.boundingx0 = Math.Min(bbox[0], bbox[2]);
                    ic.boundingx1 = Math.Max(bbox[0], bbox[2]);
                    ic.boundingy0 = Math.Min(bbox[1], bbox[3]);
                    ic.boundingy1 = Math.Max(bbox[1], bbox[3]);
                    ic.PageResetExtractionArea();
                    ic.Parse();

                    Bitmap ib = ic.bitmapobj;
                    ic.bitmapobj = null;

                    // The mask group is stretched onto a 32-bit ARGB bitmap the size of the form's
                    // bitmap, so getSoftmask can read both images pixel by pixel at the same
                    // coordinates.
                    Bitmap ibb = new Bitmap(b.Width, b.Height, PixelFormat.Format32bppArgb);
                    using (Graphics g = Graphics.FromImage(ibb))
                    {
                        PDFCore.Utils.PDFUtils.SetupGraphicsHighQuality(g);
                        g.DrawImage(ib, 0, 0, ibb.Width, ibb.Height);
                    }

                    PDFCore.Utils.PDFUtils.DisposeBitmap(ref ib);

                    // getSoftmask rewrites b's alpha channel in place and returns it. For
                    // luminosity masks it also disposes ibb after compositing ibb onto the
                    // backdrop.
                    b = getSoftmask(sm, doc, ibb, b);
                }
                else
                {
                    throw new Exception("found a different softmask type");
                }
            }

            // The child converter is disposed once its bitmap has been taken.
            ic.Dispose();
            form = null;

            // is it a transparency group?
            string sv = groupscratch["/S"];
            if (sv != null && sv == "/Transparency")
            {
                //
                // rescale
                //
                PDFCore.Rendering.PDFMatrix whm = new PDFCore.Rendering.PDFMatrix();
                // Maps the unit square onto the bbox: scale by its width and height, then
                // translate to its lower-left corner. Example: /BBox [10 20 110 70] gives scales
                // 100 and 50 and translation (10, 20).
                whm[0, 0] = Math.Abs(bbox[0] - bbox[2]) * 1.00d;
                whm[1, 1] = Math.Abs(bbox[1] - bbox[3]) * 1.00d;
                whm[2, 0] = Math.Min(bbox[0], bbox[2]) * 1.00d;
                whm[2, 1] = Math.Min(bbox[1], bbox[3]) * 1.00d;

                form = new PDFCore.Rendering.PDFRenderingSnapshot(whm, b);
                PDFCore.Utils.PDFUtils.DisposeBitmap(ref b);
            }

            // When the group is not a transparency group, form is still null here and the array
            // holds a single null element.
            PDFCore.Rendering.PDFRenderingSnapshot[] ps = new PDFCore.Rendering.PDFRenderingSnapshot[] { form };
            return ps;
        }

        /// <summary>
        /// Generates a new image based on a smask (any gs dictionary based mask).
        /// </summary>
        private static Bitmap getSoftmask(PDFDictionary smd, PDFDocument doc, Bitmap groupmask, Bitmap im)
        {
            // Luminosity: the mask group is composited over the backdrop color /BC, and each image
            // pixel's alpha becomes the luminance of the matching mask pixel. Alpha: the mask's
            // alpha is merged into the image's alpha. Any other /S leaves im untouched. im is
            // changed in place and returned, and the loops run over im's size while reading
            // groupmask at the same coordinates.
            if (smd["/S"] == "/Luminosity")
            {
                double[] bcolors = null;
                // The backdrop is opaque black when /BC is absent or has a component count other
                // than 1, 3 or 4.
                Color bg = Color.FromArgb(255, Color.Black);
                if (smd["/BC"] != null)
                {
                    string bc = smd["/BC"];
                    bc = doc.getObjectAsStringFromString(bc);
                    bcolors = PDFCore.Utils.PDFUtils.PDFArrayToDoubleArray(bc);

                    switch (bcolors.Length)
                    {
                        // One component is gray: 0.5 gives (127, 127, 127).
                        case 1:
                            bg = Color.FromArgb(255, (int)(bcolors[0] * 255.0), (int)(bcolors[0] * 255.0), (int)(bcolors[0] * 255.0));
                            break;
                        // Three components are RGB, each scaled to 0..255 and truncated.
                        case 3:
                            bg = Color.FromArgb(255, (int)(bcolors[0] * 255.0), (int)(bcolors[1] * 255.0), (int)(bcolors[2] * 255.0));
                            break;
                        // Four components are CMYK: a = 255 - 255K, then r = a * (255 - 255C) /
                        // 255, and likewise for g and b. Example: C, M and Y at 0 with K 0.5 give
                        // a = 128 and the color (128, 128, 128); K = 1 gives black.
                        case 4:
                            int a = 255 - (int)(bcolors[3] * 255.0);
                            int r = a * (255 - (int)(bcolors[0] * 255.0)) / 255;
                            int g = a * (255 - (int)(bcolors[1] * 255.0)) / 255;
                            int b = a * (255 - (int)(bcolors[2] * 255.0)) / 255;
                            bg = Color.FromArgb(255, r, g, b);
                            break;
                        default:
                            // nothing happens
                            break;
                    }
                }

                // The composite is the backdrop fill with the mask group drawn over it using the
                // group's own alpha, so transparent parts of the group show the backdrop.
                Bitmap composite = new Bitmap(groupmask.Width, groupmask.Height, PixelFormat.Format32bppArgb);
                using (Graphics g = Graphics.FromImage(composite))
                {
                    g.Clear(bg);
                    g.DrawImage(groupmask, 0, 0);
                }

                // The caller's groupmask bitmap is disposed here and replaced by the opaque
                // composite for the luminance pass.
                PDFCore.Utils.PDFUtils.DisposeBitmap(ref groupmask);
                groupmask = composite;
                using (PDFCore.Utils.Bitmap32 c = new PDFCore.Utils.Bitmap32(im))
                {
                    using (PDFCore.Utils.Bitmap32 m = new PDFCore.Utils.Bitmap32(groupmask))
                    {
                        for (int y = 0; y < im.Height; y++)
                        {
                            for (int x = 0; x < im.Width; x++)
                            {
                                c.SetXY(x, y);
                                m.SetXY(x, y);

                                // original equation
                                double lr = (1d - (double)m.A / 255d + ((double)m.A / 255d) * ((double)m.R / 255d)) * 255d;
                                double lg = (1d - (double)m.A / 255d + ((double)m.A / 255d) * ((double)m.G / 255d)) * 255d;
                                double lb = (1d - (double)m.A / 255d + ((double)m.A / 255d) * ((double)m.B / 255d)) * 255d;
                                // Each channel is first composited over white by the mask alpha (1
                                // - a + a*c). The luminance 0.3R + 0.59G + 0.11B then replaces the
                                // image alpha rather than multiplying it. Example: mask pixel (A
                                // 255, R 255, G 0, B 0) gives lr 255, lg 0, lb 0 and alpha 76.
                                c.A = (byte)(0.3 * lr + 0.59 * lg + 0.11 * lb);
                            }
                        }
                    }
                }
            }
            else if (smd["/S"] == "/Alpha")
            {
                using (PDFCore.Utils.Bitmap32 a = new PDFCore.Utils.Bitmap32(im))
                {
                    using (PDFCore.Utils.Bitmap32 m = new PDFCore.Utils.Bitmap32(groupmask))
                    {
                        for (int y = 0; y < im.Height; y++)
                        {
                            for (int x = 0; x < im.Width; x++)
                            {
                                a.SetXY(x, y);
                                m.SetXY(x, y);

                                // Zero mask alpha clears the pixel. Otherwise a pixel that is not
                                // transparent gets the union a + m - a*m, while a pixel that is
                                // already transparent stays transparent. Example: a = 128 and m =
                                // 128 give about 0.752, stored as 191.
                                if (m.A == 0)
                                {
                                    a.A = 0;
                                }
                                else if (a.A != 0)
                                {
                                    a.A = (byte)(((double)a.A / 255D + (double)m.A / 255D - ((double)a.A / 255) * ((double)m.A / 255)) * 255);
                                }
                            }
                        }
                    }
                }
            }

            return im;
        }

        #endregion

        // ######################
        // html/annotation/forms parsing parts
        #region HTML/annotation parsing
        protected void ParseAnnotations(Graphics g)
        {
            // Widget processing runs first, then the annotation pass; both return at once when
            // ExtractAnnotations is false.
            this.ParseControlCSS(g);
            this.ParseAnnotationCSS(g);
        }

        /// <summary>
        /// Parses an annotation's normal appearance stream (/AP /N) into snapshots placed on the
        /// annotation's /Rect. It uses a new content-stream parser and rendering context built from
        /// this converter's geometry. Returns an empty list when /N or its /BBox is missing; rects
        /// is the /Rect split into four number strings.
        /// </summary>
        private List<PDFCore.Rendering.PDFRenderingSnapshot> getAPNormalView(PDFDictionary d, double extray, double extrax, Graphics g, string[] rects)
        {
            string apString = d["/AP"];
            PDFDictionary apDict = null;
            // /AP may be an inline dictionary or an indirect reference; the same holds for /N
            // below.
            if (PDFCore.Utils.PDFUtils.isDictionary(apString))
            {
                apDict = new PDFDictionary(apString);
            }
            else
            {
                apDict = this.doc.getDictionaryFromID(PDFCore.Utils.PDFUtils.getObjectID(apString));
            }

            apString = apDict["/N"];
            if (apString == null)
            {
                return new List<PDFCore.Rendering.PDFRenderingSnapshot>();
            }

            // /N resolves to the appearance stream's dictionary, which supplies /BBox, /Matrix and
            // /Resources.
            if (PDFCore.Utils.PDFUtils.isDictionary(apString))
            {
                apDict = new PDFDictionary(apString);
            }
            else
            {
                apDict = this.doc.getDictionaryFromID(PDFCore.Utils.PDFUtils.getObjectID(apString));
            }

            // need to get bbox, matrix and the indirect xobject which is the /N (normal)
            // then pass throught contentstream parser
            // for the extraction.
            PDFCore.Rendering.PDFContentStreamParser p = new PDFCore.Rendering.PDFContentStreamParser(this.unknownchar, false, this.AutoRotateAngle, this.OriginalWidth, this.OriginalHeight, this.Height, this.boundingx0, this.boundingx1, this.boundingy0, this.boundingy1, this.coordinatescalex, this.coordinatescaley, this.ExtraOffset);

            p.extractAnnotations = this.ExtractAnnotations;

            // Fonts, and colorspaces further down, fall back to the page dictionary's resources
            // when the appearance stream declares none.
            List<PDFCore.Font.PDFFont> fonts = PDFCore.Rendering.PDFContentStreamParser.getFonts(apDict, ref this.doc, this.unknownchar);
            if (fonts == null)
            {
                fonts = PDFCore.Rendering.PDFContentStreamParser.getFonts(this.dict, ref this.doc, this.unknownchar);
            }

            PDFCore.Rendering.PDFRenderingContext rc = new PDFCore.Rendering.PDFRenderingContext(ref this.doc, this.unknownchar, fonts, AutoRotateAngle, OriginalWidth, OriginalHeight, Height, this.ExtraOffset, this.boundingx0, this.boundingx1, this.boundingy0, this.boundingy1, this.coordinatescalex, this.coordinatescaley, true);

            // get the bbox and matrix before entering the content stream
            string bboxString = apDict["/BBox"];
            if (bboxString == null)
            {
                return new List<PDFCore.Rendering.PDFRenderingSnapshot>();
            }

            // An indirect /BBox is expanded first; then the brackets are stripped and the four
            // numbers are split on spaces.
            if (PDFCore.Utils.PDFUtils.isPDFObject(bboxString))
            {
                bboxString = this.doc.getObjectAsStringFromString(bboxString).Trim();
            }

            bboxString = PDFCore.Utils.PDFUtils.StripSquareBrackets(bboxString);
            string[] bboxStringArray = bboxString.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

            // The matrix is the identity unless /Matrix is present. The /Matrix text must be
            // bracketed, because its first and last characters are cut off before splitting.
            string[] matrix = new string[] { "1", "0", "0", "1", "0", "0" };
            if (apDict["/Matrix"] != null)
            {
                string m = apDict["/Matrix"];
                m = m.Substring(1, m.Length - 2).Trim();
                matrix = m.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            }

            PDFCore.Rendering.PDFMatrix mnorm = new PDFCore.Rendering.PDFMatrix(matrix);
            PDFCore.Core.PointD[] newdims = new PDFCore.Core.PointD[4];
            // All four bbox corners go through the form matrix, and the loop below takes their
            // axis-aligned bounds, which keeps rotating matrices correct. Despite its name,
            // topleft ends up with the minimum X and Y and bottomright with the maximum.
            newdims[0] = mnorm.CoordinateTransformation(new PDFCore.Core.PointD(PDFCore.Utils.PDFUtils.FloatParse(bboxStringArray[0]), PDFCore.Utils.PDFUtils.FloatParse(bboxStringArray[1])));
            newdims[1] = mnorm.CoordinateTransformation(new PDFCore.Core.PointD(PDFCore.Utils.PDFUtils.FloatParse(bboxStringArray[2]), PDFCore.Utils.PDFUtils.FloatParse(bboxStringArray[1])));
            newdims[2] = mnorm.CoordinateTransformation(new PDFCore.Core.PointD(PDFCore.Utils.PDFUtils.FloatParse(bboxStringArray[2]), PDFCore.Utils.PDFUtils.FloatParse(bboxStringArray[3])));
            newdims[3] = mnorm.CoordinateTransformation(new PDFCore.Core.PointD(PDFCore.Utils.PDFUtils.FloatParse(bboxStringArray[0]), PDFCore.Utils.PDFUtils.FloatParse(bboxStringArray[3])));

            PDFCore.Core.PointD topleft = newdims[0];
            PDFCore.Core.PointD bottomright = newdims[2];
            for (int i = 0; i < newdims.Length; i++)
            {
                if (topleft.X > newdims[i].X)
                {
                    topleft.X = newdims[i].X;
                }

                if (topleft.Y > newdims[i].Y)
                {
                    topleft.Y = newdims[i].Y;
                }

                if (bottomright.X < newdims[i].X)
                {
                    bottomright.X = newdims[i].X;
                }

                if (bottomright.Y < newdims[i].Y)
                {
                    bottomright.Y = newdims[i].Y;
                }
            }

            // botleft and topright are the /Rect corners. GetMatrix builds the correction from the
            // transformed bbox bounds and that rect. The form matrix's translation is scaled by
            // the correction's scale before both are combined into the CTM.
            PDFCore.Core.PointD botleft = new PDFCore.Core.PointD(PDFCore.Utils.PDFUtils.FloatParse(rects[0]), PDFCore.Utils.PDFUtils.FloatParse(rects[1]));
            PDFCore.Core.PointD topright = new PDFCore.Core.PointD(PDFCore.Utils.PDFUtils.FloatParse(rects[2]), PDFCore.Utils.PDFUtils.FloatParse(rects[3]));

            PDFCore.Rendering.PDFMatrix correctionMatrix = PDFCore.Rendering.PDFMatrix.GetMatrix(topleft, bottomright, botleft, topright);

            mnorm.X = mnorm.X * correctionMatrix.HScale;
            mnorm.Y = mnorm.Y * correctionMatrix.VScale;

            correctionMatrix = correctionMatrix * mnorm;

            rc.setCM(correctionMatrix);

            // Only the ExtGState, Pattern and Shading name lists are copied into the context. An
            // indirect /Resources is recognised as three space-separated tokens that start with an
            // integer, such as "12 0 R".
            if (apDict["/Resources"] != null)
            {
                string res = apDict["/Resources"];
                PDFDictionary rd = null;
                int resid = 0;

                // stream dict resource entry in indirect format, contains 3 parts.
                if (res.Split(' ').Length == 3 && PDFCore.Utils.PDFUtils.TryIntParseFast(res.Split(' ')[0], ref resid))
                {
                    rd = this.doc.getDictionaryFromID(resid);
                }
                else
                {
                    rd = new PDFDictionary(apDict["/Resources"]);
                }

                if (rd["/ExtGState"] != null)
                {
                    rc.graphicsstates = PDFCore.Utils.PDFUtils.nameList(rd["/ExtGState"], ref this.doc);
                }

                if (rd["/Pattern"] != null)
                {
                    rc.patterns = PDFCore.Utils.PDFUtils.nameList(rd["/Pattern"], ref this.doc);
                }

                if (rd["/Shading"] != null)
                {
                    rc.shadings = PDFCore.Utils.PDFUtils.nameList(rd["/Shading"], ref this.doc);
                }
            }

            List<PDFObject> inlineImages = new List<PDFObject>();
            List<PDFObject> imageform = new List<PDFObject>();
            List<string> cslist = PDFCore.Rendering.PDFContentStreamParser.getColorspaces(apDict, this.doc);
            if (cslist == null)
            {
                cslist = PDFCore.Rendering.PDFContentStreamParser.getColorspaces(this.dict, this.doc);
            }

            // Lists the image and form XObjects of the appearance stream. The stream itself is
            // fetched by the object number in the first token of /N's reference and then decoded
            // into memory.
            PDFCore.Rendering.PDFContentStreamParser.buildimageformList(ref apDict, ref this.doc, out imageform, out inlineImages);
            PDFObject om = this.doc.getObjectFromID(PDFCore.Utils.PDFUtils.IntParseFast(apString.Split(' ')[0]));
            MemoryStream s = new MemoryStream(PDFCore.Utils.PDFObjectDecoder.ByteDecoder(om, this.doc));

            // processEmbeddedForm is passed as the form callback, so forms inside appearances are
            // rasterized the same way as forms on the page.
            List<PDFCore.Rendering.PDFRenderingSnapshot> ps = p.parse(ref s, ref fonts, ref rc, ref inlineImages, ref imageform, ref cslist, ref this.doc, false, false, this.processEmbeddedForm, null);

            // The stream and the lists are released; the returned snapshots are the only result.
            s.Close();
            s = null;
            inlineImages.Clear();
            imageform.Clear();
            fonts.Clear();
            inlineImages = null;
            imageform = null;
            fonts = null;
            rc = null;
            p = null;
            return ps;
        }

        /// <summary>
        /// Draws /Highlight annotations over the rendered page when ExtractAnnotations is true.
        /// Annotations with /AP are drawn from their appearance stream; the others become opaque
        /// yellow rectangles around each QuadPoints quadrilateral.
        /// </summary>
        private void DrawHighlights(Graphics g)
        {
            double rotinrad = PDFCore.Utils.PDFUtils.Deg2Rad(this.AutoRotateAngle);

            double hcontentheightdouble = (this.boundingy0 * Math.Abs(Math.Sin(rotinrad))) + (this.boundingx0 * Math.Abs(Math.Cos(rotinrad)));

            double vcontentheightdouble = (this.boundingy1 * Math.Abs(Math.Sin(rotinrad))) + (this.boundingx1 * Math.Abs(Math.Cos(rotinrad)));

            double hcontentwidthdouble = (this.boundingx0 * Math.Abs(Math.Sin(rotinrad))) + (this.boundingy0 * Math.Abs(Math.Cos(rotinrad)));

            double vcontentwidthdouble = (this.boundingx1 * Math.Abs(Math.Sin(rotinrad))) + (this.boundingy1 * Math.Abs(Math.Cos(rotinrad)));

            if (!this.ExtractAnnotations)
            {
                return;
            }

            if (this.annots != null)
            {
                foreach (PDFDictionary d in this.annots)
                {
                    if (!d.IsSubtype("/Highlight"))
                    {
                        continue;
                    }

                    double rectx = 0.0d;
                    double recty = 0.0d;

                    // /Rect must be a bracketed array of four numbers; only the appearance branch
                    // uses its entries.
                    string rect = d["/Rect"];
                    rect = rect.Substring(1, rect.Length - 2).Trim();
                    string[] rects = rect.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

                    if (d["/AP"] != null)
                    {
                        rectx = PDFCore.Utils.PDFUtils.FloatParse(rects[0]);
                        recty = PDFCore.Utils.PDFUtils.FloatParse(rects[1]);

                        List<PDFCore.Rendering.PDFRenderingSnapshot> appearance = this.getAPNormalView(d, recty, rectx, g, rects);

                        // The annotation's /CA multiplies the fill and stroke opacity of vector
                        // snapshots only; a /CA that cannot be parsed leaves the factor at 1.
                        Region prevclip = null;
                        double ca = 1d;
                        if (d["/CA"] != null)
                        {
                            try
                            {
                                ca = Convert.ToDouble(PDFCore.Utils.PDFUtils.FloatParse(d["/CA"]));
                            }
                            catch
                            {
                            }
                        }

                        foreach (PDFCore.Rendering.PDFRenderingSnapshot p in appearance)
                        {
                            // The clip is copied for each snapshot and restored after drawing,
                            // because SetClipRegion intersects or replaces the clip and the draw
                            // calls change the transform.
                            prevclip = new Region(g.Clip.GetRegionData());
                            if (!this.SetClipRegion(p, ref g))
                            {
                                continue;
                            }

                            // Dispatch: snapshots that are not images are text, image snapshots
                            // with ImageID below 0 are vectors, and the rest are raster images.
                            if (!p.IsImage)
                            {
                                this.DrawText(p, ref g);
                            }
                            else if (p.ImageID < 0)
                            {
                                p.GraphicsState.ca = p.GraphicsState.ca * ca;
                                p.GraphicsState.CA = p.GraphicsState.CA * ca;
                                this.DrawVector(p, ref g);
                            }
                            else
                            {
                                this.DrawImage(p, ref g);
                            }

                            g.ResetTransform();
                            g.Clip = prevclip;
                        }

                        // Annotations with an appearance never get the QuadPoints rectangle.
                        continue;
                    }

                    double[] quads = new double[4];
                    string quadspoints = d["/QuadPoints"];
                    quadspoints = doc.getObjectAsStringFromString(quadspoints);
                    double[] qp = PDFCore.Utils.PDFUtils.PDFArrayToDoubleArray(quadspoints);

                    // for each quadpoint, draw rectangle.
                    for (int c = 0; c + 7 < qp.Length; c = c + 8)
                    {
                        // Each group of 8 numbers holds four (x, y) corners, and the loop
                        // condition drops an incomplete trailing group. quads becomes [minX, minY,
                        // maxX, maxY].
                        quads[0] = Math.Min(Math.Min(qp[c + 0], qp[c + 2]), Math.Min(qp[c + 4], qp[c + 6]));
                        quads[1] = Math.Min(Math.Min(qp[c + 1], qp[c + 3]), Math.Min(qp[c + 5], qp[c + 7]));
                        quads[2] = Math.Max(Math.Max(qp[c + 0], qp[c + 2]), Math.Max(qp[c + 4], qp[c + 6]));
                        quads[3] = Math.Max(Math.Max(qp[c + 1], qp[c + 3]), Math.Max(qp[c + 5], qp[c + 7]));

                        Color clr = Color.FromArgb(255, 255, 255, 0);
                        // The rectangle's anchor is its top-left corner in PDF terms (min x, max
                        // y), made relative to the bounding origin before rotation and the y flip.
                        PDFCore.Core.PointD rectp = new PDFCore.Core.PointD(Math.Min(quads[0], quads[2]), Math.Max(quads[1], quads[3]));

                        rectp.X = rectp.X - this.boundingx0;
                        rectp.Y = rectp.Y - this.boundingy0;
                        SizeF sizef = new SizeF((float)(Math.Abs(quads[0] - quads[2])), (float)(Math.Abs(quads[1] - quads[3])));
                        if (this.autoRotate)
                        {
                            PDFCore.Rendering.PDFMatrix mat = new PDFCore.Rendering.PDFMatrix();
                            mat[2, 0] = rectp.X;
                            mat[2, 1] = rectp.Y;

                            // rotate pos of text
                            mat = mat.PageRotate(this.OriginalWidth, this.OriginalHeight, this.AutoRotateAngle);
                            rectp.X = mat[2, 0];
                            rectp.Y = mat[2, 1];
                        }

                        // PDF y grows upward, so screen y = scaley * (Height - y + Shifty) +
                        // ExtraOffset. Example: QuadPoints 100 700 200 700 100 690 200 690 with
                        // zero bounds, shifts and offset, Height 792 and scale 2 give a fill at
                        // (200, 184) of size 200 x 20.
                        PDFCore.Core.PointD tmprectp = new PDFCore.Core.PointD((this.coordinatescalex * (rectp.X + this.Shiftx)), (this.coordinatescaley * ((this.Height - rectp.Y) + this.Shifty)) + this.ExtraOffset);

                        sizef.Height = (float)((double)sizef.Height * this.coordinatescaley);
                        sizef.Width = (float)((double)sizef.Width * this.coordinatescalex);

                        g.FillRectangle(new SolidBrush(clr), new RectangleF(tmprectp.GetPointF(), sizef));
                    }
                }
            }
        }

        /// <summary>
        /// Draws link borders, FreeText boxes with callouts, and the appearance streams of stamps
        /// and of Text, Line, Square, Circle, Polygon, PolyLine, Underline, Squiggly, StrikeOut,
        /// Ink and FileAttachment annotations. Other subtypes are passed over.
        /// </summary>
        private void ParseAnnotationCSS(Graphics g)
        {
            if (!this.ExtractAnnotations)
            {
                return;
            }

            string res = "";

            double rotinrad = PDFCore.Utils.PDFUtils.Deg2Rad(this.AutoRotateAngle);

            double hcontentheightdouble = (this.boundingy0 * Math.Abs(Math.Sin(rotinrad))) + (this.boundingx0 * Math.Abs(Math.Cos(rotinrad)));

            double vcontentheightdouble = (this.boundingy1 * Math.Abs(Math.Sin(rotinrad))) + (this.boundingx1 * Math.Abs(Math.Cos(rotinrad)));

            double hcontentwidthdouble = (this.boundingx0 * Math.Abs(Math.Sin(rotinrad))) + (this.boundingy0 * Math.Abs(Math.Cos(rotinrad)));

            double vcontentwidthdouble = (this.boundingx1 * Math.Abs(Math.Sin(rotinrad))) + (this.boundingy1 * Math.Abs(Math.Cos(rotinrad)));

            if (this.annots != null)
            {
                foreach (PDFDictionary d in this.annots)
                {
                    // A link is drawn only when it has a /BS border style. The width defaults to 1
                    // point scaled by the mean of the two axis scales, and a zero width skips the
                    // link. Example: scales 2 and 2 with /W 3 give a 6 px pen.
                    if (d.IsSubtype("/Link"))
                    {
                        if (d["/BS"] == null)
                        {
                            continue;
                        }

                        PDFDictionary bs = new PDFDictionary(d["/BS"]);

                        double bw = (this.coordinatescalex + this.coordinatescaley) / 2;
                        if (bs["/W"] != null)
                        {
                            bw = PDFCore.Utils.PDFUtils.FloatParse(bs["/W"]) * (this.coordinatescalex + this.coordinatescaley) / 2;
                        }

                        if (bw == 0)
                        {
                            continue;
                        }

                        // A link whose /BS has no /S draws nothing.
                        if (bs["/S"] != null)
                        {
                            string qrect = d["/Rect"];
                            qrect = this.doc.getObjectAsStringFromString(qrect);
                            double[] rect = PDFCore.Utils.PDFUtils.PDFArrayToDoubleArray(qrect);

                            // The padding is the bounding origin projected through the page
                            // rotation: at 0 degrees it is (boundingx0, boundingy0), and at 90
                            // degrees the two swap.
                            double paddingY = Math.Abs(Math.Cos(PDFCore.Utils.PDFUtils.Deg2Rad(this.AutoRotateAngle))) * this.boundingy0
                                + Math.Abs(Math.Sin(PDFCore.Utils.PDFUtils.Deg2Rad(this.AutoRotateAngle))) * this.boundingx0;

                            double paddingX = Math.Abs(Math.Sin(PDFCore.Utils.PDFUtils.Deg2Rad(this.AutoRotateAngle))) * this.boundingy0
                                + Math.Abs(Math.Cos(PDFCore.Utils.PDFUtils.Deg2Rad(this.AutoRotateAngle))) * this.boundingx0;

                            // pRealPos is the screen point of the rect's smallest PDF x and y.
                            // Example: rect [100 700 200 720] with zero padding, Height 792 and
                            // scale 1 gives (100, 92) and a size of 100 x 20.
                            PDFCore.Core.PointD pRealPos = new PDFCore.Core.PointD((Math.Min(rect[0], rect[2]) - paddingX) * this.coordinatescalex,
                                (this.Height - (Math.Min(rect[1], rect[3]) - paddingY)) * this.coordinatescaley);

                            SizeF pSize = new SizeF((float)(Math.Abs(rect[0] - rect[2]) * this.coordinatescalex),
                                                            (float)(Math.Abs(rect[1] - rect[3]) * this.coordinatescaley));

                            Pen pen = new Pen(Brushes.Black, (float)bw);
                            PDFCore.Core.PointD pRight = new PDFCore.Core.PointD(pRealPos.X + pSize.Width, pRealPos.Y);
                            PDFCore.Core.PointD pRightBottom = new PDFCore.Core.PointD(pRealPos.X + pSize.Width, pRealPos.Y + pSize.Height);
                            PDFCore.Core.PointD pBottom = new PDFCore.Core.PointD(pRealPos.X, pRealPos.Y + pSize.Height);

                            bool drawborder = true;
                            switch (bs["/S"])
                            {
                                // /U (underline) draws only the horizontal line through pRealPos
                                // and skips the full border.
                                case "/U":
                                    g.DrawLine(pen, pRealPos.GetPointF(), pRight.GetPointF());
                                    drawborder = false;
                                    break;
                                // /D (dashed) takes the dash array from /D, or [3 3] by default,
                                // and copies it before giving it to the pen. Any other /S keeps a
                                // solid border.
                                case "/D":
                                    float[] darray = null;
                                    if (bs["/D"] != null)
                                    {
                                        darray = PDFCore.Utils.PDFUtils.PDFArrayToFloatArray(bs["/D"]);
                                    }
                                    else
                                    {
                                        darray = new float[] { 3, 3 };
                                    }

                                    float[] dasharray = darray;
                                    float[] dcopy = new float[dasharray.Length];

                                    for (int i = 0; i < dcopy.Length; i++)
                                    {
                                        dcopy[i] = dasharray[i];
                                    }

                                    pen.DashPattern = dcopy;
                                    pen.DashOffset = 0.0f;
                                    break;
                            }

                            if (drawborder)
                            {
                                // The outline is four connected segments plus a repeat of the
                                // first one, ending back at the start corner.
                                GraphicsPath path = new GraphicsPath();
                                path.AddLine(pRealPos.GetPointF(), pRight.GetPointF());
                                path.AddLine(pRight.GetPointF(), pRightBottom.GetPointF());
                                path.AddLine(pRightBottom.GetPointF(), pBottom.GetPointF());
                                path.AddLine(pBottom.GetPointF(), pRealPos.GetPointF());
                                path.AddLine(pRealPos.GetPointF(), pRight.GetPointF());
                                g.DrawPath(pen, path);
                                path.Dispose();
                            }

                            pen.Dispose();
                        }
                    }

                    // A FreeText annotation is drawn from its appearance when it has one.
                    // Otherwise it gets a red rectangle at /Rect, inset by /RD, plus an optional
                    // /CL callout line with an arrowhead at its start point.
                    if (d.IsSubtype("/FreeText") && this.ExtractAnnotations)
                    {
                        double x = 0.0d; double y = 0.0d;
                        double wdth = 0.0d; double hght = 0.0d;
                        string rect = d["/Rect"];
                        rect = rect.Substring(1, rect.Length - 2).Trim();
                        string[] rects = rect.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

                        if (d["/AP"] != null)
                        {
                            x = PDFCore.Utils.PDFUtils.FloatParse(rects[0]);
                            y = PDFCore.Utils.PDFUtils.FloatParse(rects[1]);

                            List<PDFCore.Rendering.PDFRenderingSnapshot> appearance = this.getAPNormalView(d, 0, 0, g, rects);

                            Region prevclip = null;

                            double ca = 1d;
                            if (d["/CA"] != null)
                            {
                                try
                                {
                                    ca = Convert.ToDouble(PDFCore.Utils.PDFUtils.FloatParse(d["/CA"]));
                                }
                                catch
                                {
                                }
                            }

                            foreach (PDFCore.Rendering.PDFRenderingSnapshot p in appearance)
                            {
                                prevclip = new Region(g.Clip.GetRegionData());
                                if (!this.SetClipRegion(p, ref g))
                                {
                                    continue;
                                }

                                if (!p.IsImage)
                                {
                                    this.DrawText(p, ref g);
                                }
                                else if (p.ImageID < 0)
                                {
                                    p.GraphicsState.ca = p.GraphicsState.ca * ca;
                                    p.GraphicsState.CA = p.GraphicsState.CA * ca;
                                    this.DrawVector(p, ref g);
                                }
                                else
                                {
                                    this.DrawImage(p, ref g);
                                }

                                g.ResetTransform();
                                g.Clip = prevclip;
                            }

                            continue;
                        }

                        // Whichever /Rect x is smaller becomes the left edge relative to
                        // boundingx0, and the width is the absolute difference in pixels; y is
                        // handled the same way below.
                        if (PDFCore.Utils.PDFUtils.FloatParse(rects[0]) < PDFCore.Utils.PDFUtils.FloatParse(rects[2]))
                        {
                            x = PDFCore.Utils.PDFUtils.FloatParse(rects[0]) - this.boundingx0;
                            wdth = (PDFCore.Utils.PDFUtils.FloatParse(rects[2]) - PDFCore.Utils.PDFUtils.FloatParse(rects[0])) * this.coordinatescalex;
                        }
                        else
                        {
                            x = PDFCore.Utils.PDFUtils.FloatParse(rects[2]) - this.boundingx0;
                            wdth = (PDFCore.Utils.PDFUtils.FloatParse(rects[0]) - PDFCore.Utils.PDFUtils.FloatParse(rects[2])) * this.coordinatescalex;
                        }

                        if (PDFCore.Utils.PDFUtils.FloatParse(rects[1]) < PDFCore.Utils.PDFUtils.FloatParse(rects[3]))
                        {
                            y = PDFCore.Utils.PDFUtils.FloatParse(rects[1]) - this.boundingy0;
                            hght = (PDFCore.Utils.PDFUtils.FloatParse(rects[3]) - PDFCore.Utils.PDFUtils.FloatParse(rects[1])) * this.coordinatescaley;
                        }
                        else
                        {
                            y = PDFCore.Utils.PDFUtils.FloatParse(rects[3]) - this.boundingy0;
                            hght = (PDFCore.Utils.PDFUtils.FloatParse(rects[1]) - PDFCore.Utils.PDFUtils.FloatParse(rects[3])) * this.coordinatescaley;
                        }

                        // With auto-rotation, the anchor is turned by PageRotate about the
                        // original page size before y is flipped against Height.
                        if (this.autoRotate)
                        {
                            PDFCore.Rendering.PDFMatrix mat = new PDFCore.Rendering.PDFMatrix();
                            mat[2, 0] = x;
                            mat[2, 1] = y;

                            // rotate pos of text
                            mat = mat.PageRotate(this.OriginalWidth, this.OriginalHeight, this.AutoRotateAngle);
                            x = mat[2, 0];
                            y = mat[2, 1];
                        }

                        y = this.Height - y;

                        // Angles above 90 are shifted down by 360, so 180 becomes -180 and 270
                        // becomes -90, before adjustX and adjustY compute the offset for the
                        // rotated box.
                        int angle = this.AutoRotateAngle;
                        if (angle > 90)
                        {
                            angle -= 360;
                        }

                        double adjx = this.adjustX(angle, wdth, hght);
                        double adjy = this.adjustY(angle, wdth, hght);

                        PDFCore.Core.PointD v = new PDFCore.Core.PointD((this.coordinatescalex * (x + this.Shiftx)) + adjx, (this.coordinatescaley * (y + this.Shifty)) + adjy + this.ExtraOffset);
                        Pen rcp = new Pen(Brushes.Red, (float)this.coordinatescalex);
                        // /RD gives insets: the first two move the origin, and all four shrink the
                        // size. Example: /RD [2 2 2 2] at scale 1 moves the box by (2, 2) and
                        // makes it 4 smaller in each dimension. An /RD with fewer than four
                        // numbers is ignored.
                        string rdString = d["/RD"];
                        if (!string.IsNullOrEmpty(rdString))
                        {
                            rdString = doc.getObjectAsStringFromString(rdString);
                            double[] rd = PDFCore.Utils.PDFUtils.PDFArrayToDoubleArray(rdString);
                            if (rd.Length >= 4)
                            {
                                v.X += rd[0] * this.coordinatescalex;
                                wdth -= rd[0] * this.coordinatescalex;
                                v.Y += rd[1] * this.coordinatescaley;
                                hght -= rd[1] * this.coordinatescalex;

                                wdth -= rd[2] * this.coordinatescalex;

                                hght -= rd[3] * this.coordinatescaley;
                            }
                        }

                        g.DrawRectangle(rcp, (float)v.X, (float)v.Y, (float)wdth, (float)hght);

                        // /CL holds four numbers (start and end) or six (start, knee and end,
                        // named pStart, pEnd and pEndBack here). The points use the same padding
                        // and y flip as links, and with six numbers the pEnd to pEndBack segment
                        // is drawn too.
                        rdString = d["/CL"];
                        if (!string.IsNullOrEmpty(rdString))
                        {
                            double paddingY = Math.Abs(Math.Cos(PDFCore.Utils.PDFUtils.Deg2Rad(this.AutoRotateAngle))) * this.boundingy0
                                + Math.Abs(Math.Sin(PDFCore.Utils.PDFUtils.Deg2Rad(this.AutoRotateAngle))) * this.boundingx0;

                            double paddingX = Math.Abs(Math.Sin(PDFCore.Utils.PDFUtils.Deg2Rad(this.AutoRotateAngle))) * this.boundingy0
                                + Math.Abs(Math.Cos(PDFCore.Utils.PDFUtils.Deg2Rad(this.AutoRotateAngle))) * this.boundingx0;

                            rdString = doc.getObjectAsStringFromString(rdString);
                            double[] c = PDFCore.Utils.PDFUtils.PDFArrayToDoubleArray(rdString);
                            if (c.Length >= 4)
                            {
                                PDFCore.Core.PointD pStart;
                                PDFCore.Core.PointD pEnd;
                                if (c.Length < 6)
                                {
                                    pStart = new PDFCore.Core.PointD((c[0] - paddingX) * this.coordinatescalex, (this.Height - c[1] - paddingY) * this.coordinatescaley);
                                    pEnd = new PDFCore.Core.PointD((c[2] - paddingX) * this.coordinatescalex, (this.Height - c[3] - paddingY) * this.coordinatescaley);
                                }
                                else
                                {
                                    pStart = new PDFCore.Core.PointD((c[0] - paddingX) * this.coordinatescalex, (this.Height - c[1] - paddingY) * this.coordinatescaley);
                                    pEnd = new PDFCore.Core.PointD((c[2] - paddingX) * this.coordinatescalex, (this.Height - c[3] - paddingY) * this.coordinatescaley);

                                    PDFCore.Core.PointD pEndBack = new PDFCore.Core.PointD((c[4] - paddingX) * this.coordinatescalex, (this.Height - c[5] - paddingY) * this.coordinatescaley);
                                    g.DrawLine(rcp, pEnd.GetPointF(), pEndBack.GetPointF());
                                }

                                g.DrawLine(rcp, pStart.GetPointF(), pEnd.GetPointF());

                                // Arrowhead at pStart: a point 10 scaled pixels to the right is
                                // rotated onto the line direction, turned +30 degrees for one
                                // wing, then turned -60 more for the other. The wings sit at ±30
                                // degrees around the line; a horizontal line to the right gets
                                // wings at +30 and -30 degrees.
                                PDFCore.Core.PointD[] arrow = new PDFCore.Core.PointD[] { new PDFCore.Core.PointD(pStart.X + (10 * this.coordinatescalex), pStart.Y) };

                                double a = Math.Atan2((pEnd.Y - pStart.Y), (pEnd.X - pStart.X)); // angle in radians

                                PDFCore.Core.MatrixD m = new PDFCore.Core.MatrixD();
                                m.RotateAt(PDFCore.Utils.PDFUtils.Rad2Deg(a), pStart);
                                m.TransformPoints(arrow);
                                m.Reset();
                                m.RotateAt(30, pStart);
                                m.TransformPoints(arrow);
                                g.DrawLine(rcp, pStart.GetPointF(), arrow[0].GetPointF());

                                m.Reset();
                                m.RotateAt(-60, pStart);
                                m.TransformPoints(arrow);
                                g.DrawLine(rcp, pStart.GetPointF(), arrow[0].GetPointF());
                            }
                        }

                        rcp.Dispose();
                    }
                    else if (d.IsSubtype("/Stamp"))
                    {
                        // A stamp is processed when any of the title, annotation or action
                        // extraction flags is set; only its /AP branch draws anything.
                        if (!(this.ExtractAnnotationTitles || this.ExtractAnnotations || this.ExtractAnnotationActions))
                        {
                            continue;
                        }

                        string rect = d["/Rect"];
                        if (PDFCore.Utils.PDFUtils.isPDFObject(rect))
                        {
                            rect = this.doc.getObjectAsStringFromString(rect).Trim();
                        }

                        rect = rect.Substring(1, rect.Length - 2).Trim();
                        string[] rects = rect.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

                        double tmpx = 0.0d; double tmpy = 0.0d;
                        int width = 0; int height = 0;

                        // Same left edge, bottom edge and size as for FreeText, except that width
                        // and height are rounded to whole pixels.
                        if (PDFCore.Utils.PDFUtils.FloatParse(rects[0]) < PDFCore.Utils.PDFUtils.FloatParse(rects[2]))
                        {
                            tmpx = PDFCore.Utils.PDFUtils.FloatParse(rects[0]) - this.boundingx0;
                            width = (int)Math.Round((PDFCore.Utils.PDFUtils.FloatParse(rects[2]) - PDFCore.Utils.PDFUtils.FloatParse(rects[0])) * this.coordinatescalex, 0);
                        }
                        else
                        {
                            tmpx = PDFCore.Utils.PDFUtils.FloatParse(rects[2]) - this.boundingx0;
                            width = (int)Math.Round((PDFCore.Utils.PDFUtils.FloatParse(rects[0]) - PDFCore.Utils.PDFUtils.FloatParse(rects[2])) * this.coordinatescalex, 0);
                        }

                        if (PDFCore.Utils.PDFUtils.FloatParse(rects[1]) < PDFCore.Utils.PDFUtils.FloatParse(rects[3]))
                        {
                            tmpy = PDFCore.Utils.PDFUtils.FloatParse(rects[1]) - this.boundingy0;
                            height = (int)Math.Round((PDFCore.Utils.PDFUtils.FloatParse(rects[3]) - PDFCore.Utils.PDFUtils.FloatParse(rects[1])) * this.coordinatescaley, 0);
                        }
                        else
                        {
                            tmpy = PDFCore.Utils.PDFUtils.FloatParse(rects[3]) - this.boundingy0;
                            height = (int)Math.Round((PDFCore.Utils.PDFUtils.FloatParse(rects[1]) - PDFCore.Utils.PDFUtils.FloatParse(rects[3])) * this.coordinatescaley, 0);
                        }

                        if (this.autoRotate)
                        {
                            PDFCore.Rendering.PDFMatrix mat = new PDFCore.Rendering.PDFMatrix();
                            mat[2, 0] = tmpx;
                            mat[2, 1] = tmpy;

                            // rotate pos of text
                            mat = mat.PageRotate(this.OriginalWidth, this.OriginalHeight, this.AutoRotateAngle);
                            tmpx = mat[2, 0];
                            tmpy = mat[2, 1];
                        }

                        tmpy = this.Height - tmpy;

                        int angle2 = this.AutoRotateAngle;
                        if (angle2 > 90)
                        {
                            angle2 -= 360;
                        }

                        double adjx2 = this.adjustX(angle2, width, height);
                        double adjy2 = this.adjustY(angle2, width, height);

                        // xx and yy are the stamp's rotated and shifted pixel position.
                        int xx = (int)Math.Round((this.coordinatescalex * (tmpx + this.Shiftx)) + adjx2, 0);
                        int yy = (int)Math.Round((this.coordinatescaley * (tmpy + this.Shifty)) + adjy2 + this.ExtraOffset, 0);

                        if (d["/AP"] != null)
                        {
                            tmpx = PDFCore.Utils.PDFUtils.FloatParse(rects[0]);
                            tmpy = PDFCore.Utils.PDFUtils.FloatParse(rects[1]);

                            List<PDFCore.Rendering.PDFRenderingSnapshot> appearance = this.getAPNormalView(d, tmpy, tmpx, g, rects);

                            Region prevclip = null;

                            double ca = 1d;
                            if (d["/CA"] != null)
                            {
                                try
                                {
                                    ca = Convert.ToDouble(PDFCore.Utils.PDFUtils.FloatParse(d["/CA"]));
                                }
                                catch
                                {
                                }
                            }

                            foreach (PDFCore.Rendering.PDFRenderingSnapshot p in appearance)
                            {
                                prevclip = new Region(g.Clip.GetRegionData());

                                if (!this.SetClipRegion(p, ref g))
                                {
                                    continue;
                                }

                                if (!p.IsImage && p.formimage == null)
                                {
                                    this.DrawText(p, ref g);
                                }
                                else if (p.ImageID < 0 && p.formimage == null)
                                {
                                    p.GraphicsState.ca = p.GraphicsState.ca * ca;
                                    p.GraphicsState.CA = p.GraphicsState.CA * ca;
                                    this.DrawVector(p, ref g);
                                }
                                else
                                {
                                    // Image and form snapshots ignore the clip and are fitted into
                                    // a rectangle. Its size is the start matrix's scale in pixels,
                                    // unless either side exceeds the stamp's pixel size, in which
                                    // case the stamp size is used. y is flipped and moved up by h.
                                    // Example: start scale 50 x 30, scale 2, a 120 x 80 px stamp,
                                    // start (10, 700) and Height 792 give Rectangle(20, 124, 100,
                                    // 60).
                                    g.ResetClip();
                                    int w; int h;

                                    if (p.Start[0, 0] * this.coordinatescalex > width ||
                                        p.Start[1, 1] * this.coordinatescaley > height)
                                    {
                                        w = width;
                                        h = height;
                                    }
                                    else
                                    {
                                        w = (int)Math.Round(p.Start[0, 0] * this.coordinatescalex);
                                        h = (int)Math.Round(p.Start[1, 1] * this.coordinatescaley);
                                    }

                                    int xw = (int)Math.Round(p.Start.X * this.coordinatescalex);
                                    int yw = (int)Math.Round(((this.Height - p.Start.Y) * this.coordinatescaley) - h);
                                    this.DrawImage(p, ref g, true, new Rectangle(xw, yw, w, h));
                                }

                                g.ResetTransform();
                                g.Clip = prevclip;
                            }
                        }
                    }
                    else if (d.IsSubtype("/Text") || d.IsSubtype("/Line")
                        || d.IsSubtype("/Square") || d.IsSubtype("/Circle")
                        || d.IsSubtype("/Polygon") || d.IsSubtype("/PolyLine")
                        || d.IsSubtype("/Underline") || d.IsSubtype("/Squiggly")
                        || d.IsSubtype("/StrikeOut") || d.IsSubtype("/Ink") || d.IsSubtype("/FileAttachment"))
                    {
                        // Same geometry as stamps. Drawing happens only through the appearance
                        // stream: without /AP the appearance stays null and the loop below is
                        // skipped.
                        string rect = d["/Rect"];
                        if (PDFCore.Utils.PDFUtils.isPDFObject(rect))
                        {
                            rect = this.doc.getObjectAsStringFromString(rect).Trim();
                        }

                        rect = rect.Substring(1, rect.Length - 2).Trim();
                        string[] rects = rect.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                        double tmpx = 0.0d;
                        double tmpy = 0.0d;
                        int width = 0;
                        int height = 0;

                        if (PDFCore.Utils.PDFUtils.FloatParse(rects[0]) < PDFCore.Utils.PDFUtils.FloatParse(rects[2]))
                        {
                            tmpx = PDFCore.Utils.PDFUtils.FloatParse(rects[0]) - this.boundingx0;
                            width = (int)Math.Round((PDFCore.Utils.PDFUtils.FloatParse(rects[2]) - PDFCore.Utils.PDFUtils.FloatParse(rects[0])) * this.coordinatescalex, 0);
                        }
                        else
                        {
                            tmpx = PDFCore.Utils.PDFUtils.FloatParse(rects[2]) - this.boundingx0;
                            width = (int)Math.Round((PDFCore.Utils.PDFUtils.FloatParse(rects[0]) - PDFCore.Utils.PDFUtils.FloatParse(rects[2])) * this.coordinatescalex, 0);
                        }

                        if (PDFCore.Utils.PDFUtils.FloatParse(rects[1]) < PDFCore.Utils.PDFUtils.FloatParse(rects[3]))
                        {
                            tmpy = PDFCore.Utils.PDFUtils.FloatParse(rects[1]) - this.boundingy0;
                            height = (int)Math.Round((PDFCore.Utils.PDFUtils.FloatParse(rects[3]) - PDFCore.Utils.PDFUtils.FloatParse(rects[1])) * this.coordinatescaley, 0);
                        }
                        else
                        {
                            tmpy = PDFCore.Utils.PDFUtils.FloatParse(rects[3]) - this.boundingy0;
                            height = (int)Math.Round((PDFCore.Utils.PDFUtils.FloatParse(rects[1]) - PDFCore.Utils.PDFUtils.FloatParse(rects[3])) * this.coordinatescaley, 0);
                        }

                        if (this.autoRotate)
                        {
                            PDFCore.Rendering.PDFMatrix mat = new PDFCore.Rendering.PDFMatrix();
                            mat[2, 0] = tmpx;
                            mat[2, 1] = tmpy;

                            // rotate pos of text
                            mat = mat.PageRotate(this.OriginalWidth, this.OriginalHeight, this.AutoRotateAngle);
                            tmpx = mat[2, 0];
                            tmpy = mat[2, 1];
                        }

                        tmpy = this.Height - tmpy;

                        int angle = this.AutoRotateAngle;
                        if (angle > 90)
                        {
                            angle -= 360;
                        }

                        double adjx = this.adjustX(angle, width, height);
                        double adjy = this.adjustY(angle, width, height);

                        int xx = (int)Math.Round((this.coordinatescalex * (tmpx + this.Shiftx)) + adjx, 0);
                        int yy = (int)Math.Round((this.coordinatescaley * (tmpy + this.Shifty)) + adjy + this.ExtraOffset, 0);

                        string stype = d["/Subtype"];
                        if (stype != null)
                        {
                            tmpx = PDFCore.Utils.PDFUtils.FloatParse(rects[0]);
                            tmpy = PDFCore.Utils.PDFUtils.FloatParse(rects[1]);

                            string[] calcrects; List<PDFCore.Rendering.PDFRenderingSnapshot> appearance = null;

                            if (d["/AP"] != null)
                            {
                                // calcrects holds a copy of the rect strings and is made whether
                                // or not /AP exists.
                                calcrects = new string[rects.Length];
                                rects.CopyTo(calcrects, 0);
                                appearance = this.getAPNormalView(d, tmpy, tmpx, g, rects);
                            }
                            else
                            {
                                calcrects = new string[rects.Length];
                                rects.CopyTo(calcrects, 0);
                            }

                            Region prevclip = null;

                            double ca = 1d;
                            if (d["/CA"] != null)
                            {
                                try
                                {
                                    ca = Convert.ToDouble(PDFCore.Utils.PDFUtils.FloatParse(d["/CA"]));
                                }
                                catch
                                {
                                }
                            }

                            // actual appearance streams
                            if (appearance != null && appearance.Count > 0)
                            {
                                foreach (PDFCore.Rendering.PDFRenderingSnapshot p in appearance)
                                {
                                    prevclip = new Region(g.Clip.GetRegionData());
                                    if (!this.SetClipRegion(p, ref g))
                                    {
                                        continue;
                                    }

                                    if (!p.IsImage && p.formimage == null)
                                    {
                                        this.DrawText(p, ref g);
                                    }
                                    else if (p.ImageID < 0 && p.formimage == null)
                                    {
                                        p.GraphicsState.ca = p.GraphicsState.ca * ca;
                                        p.GraphicsState.CA = p.GraphicsState.CA * ca;
                                        this.DrawVector(p, ref g);
                                    }
                                    else
                                    {
                                        // Images and forms are placed like stamp images, with the
                                        // translation of matrix b (built by GetMatrix from
                                        // calcrects and rects) added to the start position.
                                        g.ResetClip();
                                        PDFCore.Core.PointD rcp1 = new PDFCore.Core.PointD(PDFCore.Utils.PDFUtils.FloatParse(calcrects[0]), PDFCore.Utils.PDFUtils.FloatParse(calcrects[1]));
                                        PDFCore.Core.PointD rcp2 = new PDFCore.Core.PointD(PDFCore.Utils.PDFUtils.FloatParse(calcrects[2]), PDFCore.Utils.PDFUtils.FloatParse(calcrects[3]));
                                        PDFCore.Core.PointD pcp1 = new PDFCore.Core.PointD(PDFCore.Utils.PDFUtils.FloatParse(rects[0]), PDFCore.Utils.PDFUtils.FloatParse(rects[1]));
                                        PDFCore.Core.PointD pcp2 = new PDFCore.Core.PointD(PDFCore.Utils.PDFUtils.FloatParse(rects[2]), PDFCore.Utils.PDFUtils.FloatParse(rects[3]));

                                        PDFCore.Rendering.PDFMatrix b = PDFCore.Rendering.PDFMatrix.GetMatrix(rcp1, rcp2, pcp1, pcp2);

                                        int w; int h;

                                        if (p.Start[0, 0] * this.coordinatescalex > width ||
                                            p.Start[1, 1] * this.coordinatescaley > height)
                                        {
                                            w = width;
                                            h = height;
                                        }
                                        else
                                        {
                                            w = (int)Math.Round(p.Start[0, 0] * this.coordinatescalex);
                                            h = (int)Math.Round(p.Start[1, 1] * this.coordinatescaley);
                                        }

                                        int xw = (int)Math.Round((b.X + p.Start.X) * this.coordinatescalex);
                                        int yw = (int)Math.Round(((this.Height - b.Y - p.Start.Y) * this.coordinatescaley) - h);
                                        this.DrawImage(p, ref g, true, new Rectangle(xw, yw, w, h));
                                    }

                                    g.ResetTransform();
                                    g.Clip = prevclip;
                                }
                            }
                        }
                    }

                    // After each annotation, a non-empty res gets a trailing CRLF unless it
                    // already ends with one.
                    if (res.Length > 0 && !PDFCore.Utils.PDFUtils.EndsWithCRLF(res))
                    {
                        res += "\r\n";
                    }
                }
            }
        }

        /// <summary>
        /// Walks /Widget annotations. For each field type whose extraction flags are set, it works
        /// out the widget's pixel box, a font size and the field value, and builds option and
        /// checkbox markup text in spanBuilder. Fields with /FT are handled directly; fields
        /// without it take /FT and /Ff from the dictionary named by /Parent.
        /// </summary>
        private void ParseControlCSS(Graphics g)
        {
            if (!this.ExtractAnnotations)
            {
                return;
            }

            string spanBuilder = "";

            if (this.annots != null)
            {
                foreach (PDFDictionary d in this.annots)
                {
                    if (d.IsSubtype("/Widget"))
                    {
                        // control boxes
                        if (d["/FT"] != null)
                        {
                            // /Ch (choice field): option strings are collected from /Opt before
                            // any extraction flag is checked.
                            if (d["/FT"] == "/Ch")
                            {
                                // combobox
                                ArrayList optionvalues = new ArrayList();
                                if (d["/Opt"] != null)
                                {
                                    string v = d["/Opt"];
                                    // An /Opt that does not start with '[' is treated as a
                                    // reference whose object number is the first token.
                                    if (!PDFCore.Utils.PDFUtils.StartsWith(v, '['))
                                    {
                                        v = doc.ExpandObject(PDFCore.Utils.PDFUtils.IntParseFast(v.Split(' ')[0]));
                                    }

                                    // Collects the contents of each parenthesised literal. A
                                    // backslash is copied together with the next character, so an
                                    // escaped ')' does not end the value. Example: [(Red)(A\)B)]
                                    // gives Red and A\)B.
                                    bool allowaddition = false;
                                    string workingstring = "";
                                    for (int z = 0; z < v.Length; z++)
                                    {
                                        char cr = v[z];
                                        if (!allowaddition && cr == '(')
                                        {
                                            allowaddition = true;
                                        }
                                        else if (allowaddition)
                                        {
                                            if (cr == ')')
                                            {
                                                optionvalues.Add(workingstring);
                                                workingstring = "";
                                                allowaddition = false;
                                            }
                                            else if (cr == '\\')
                                            {
                                                workingstring += cr.ToString();
                                                workingstring += v[z + 1].ToString();
                                                z++;
                                            }
                                            else
                                            {
                                                workingstring += cr.ToString();
                                            }
                                        }
                                    }
                                }

                                string[] options = new string[optionvalues.Count];
                                for (int i = 0; i < optionvalues.Count; i++)
                                {
                                    // Each raw value is wrapped in parentheses again so that
                                    // doc.StringReader can decode it as a PDF string.
                                    options[i] = this.doc.StringReader("(" + optionvalues[i] + ")");
                                }

                                if (this.ExtractComboboxValues || this.ExtractCombobox || this.ExtractComboboxActions)
                                {
                                    string rect = d["/Rect"];
                                    if (PDFCore.Utils.PDFUtils.isPDFObject(rect))
                                    {
                                        rect = this.doc.getObjectAsStringFromString(rect).Trim();
                                    }

                                    rect = rect.Substring(1, rect.Length - 2).Trim();
                                    string[] rects = rect.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                                    double tmpx = 0.0d;
                                    double tmpy = 0.0d;
                                    int width = 0;
                                    int height = 0;

                                    if (PDFCore.Utils.PDFUtils.FloatParse(rects[0]) < PDFCore.Utils.PDFUtils.FloatParse(rects[2]))
                                    {
                                        tmpx = PDFCore.Utils.PDFUtils.FloatParse(rects[0]) - this.boundingx0;
                                        width = (int)Math.Round((PDFCore.Utils.PDFUtils.FloatParse(rects[2]) - PDFCore.Utils.PDFUtils.FloatParse(rects[0])) * this.coordinatescalex, 0);
                                    }
                                    else
                                    {
                                        tmpx = PDFCore.Utils.PDFUtils.FloatParse(rects[2]) - this.boundingx0;
                                        width = (int)Math.Round((PDFCore.Utils.PDFUtils.FloatParse(rects[0]) - PDFCore.Utils.PDFUtils.FloatParse(rects[2])) * this.coordinatescalex, 0);
                                    }

                                    if (PDFCore.Utils.PDFUtils.FloatParse(rects[1]) < PDFCore.Utils.PDFUtils.FloatParse(rects[3]))
                                    {
                                        tmpy = PDFCore.Utils.PDFUtils.FloatParse(rects[1]) - this.boundingy0;
                                        height = (int)Math.Round((PDFCore.Utils.PDFUtils.FloatParse(rects[3]) - PDFCore.Utils.PDFUtils.FloatParse(rects[1])) * this.coordinatescaley, 0);
                                    }
                                    else
                                    {
                                        tmpy = PDFCore.Utils.PDFUtils.FloatParse(rects[3]) - this.boundingy0;
                                        height = (int)Math.Round((PDFCore.Utils.PDFUtils.FloatParse(rects[1]) - PDFCore.Utils.PDFUtils.FloatParse(rects[3])) * this.coordinatescaley, 0);
                                    }

                                    if (this.autoRotate)
                                    {
                                        PDFCore.Rendering.PDFMatrix mat = new PDFCore.Rendering.PDFMatrix();
                                        mat[2, 0] = tmpx;
                                        mat[2, 1] = tmpy;

                                        // rotate pos of text
                                        mat = mat.PageRotate(this.OriginalWidth, this.OriginalHeight, this.AutoRotateAngle);
                                        tmpx = mat[2, 0];
                                        tmpy = mat[2, 1];
                                    }

                                    tmpy = this.Height - tmpy;

                                    int angle = this.AutoRotateAngle;
                                    if (angle > 90)
                                    {
                                        angle -= 360;
                                    }

                                    double adjx = this.adjustX(angle, width, height);
                                    double adjy = this.adjustY(angle, width, height);

                                    int xx = (int)Math.Round((this.coordinatescalex * (tmpx + this.Shiftx)) + adjx, 0);
                                    int yy = (int)Math.Round((this.coordinatescaley * (tmpy + this.Shifty)) + adjy + this.ExtraOffset, 0);
                                    // The font size is the field height minus 5 px, but any value
                                    // above 12 * fontscale drops to 10 * fontscale. Example: with
                                    // fontscale 1, a 30 px field gives 10 and a 14 px field gives
                                    // 9.
                                    int fontsize = height - 5;
                                    if (fontsize > (int)(12 * this.fontscale))
                                    {
                                        fontsize = (int)(10 * this.fontscale);
                                    }

                                    // /V overrides /DV; both are read with StringReader and passed
                                    // through ToHTMLUnicode.
                                    string defaultvalue = "";
                                    if (d["/DV"] != null)
                                    {
                                        defaultvalue = PDFCore.Utils.PDFUtils.ToHTMLUnicode(doc.StringReader(d["/DV"]));
                                    }

                                    if (d["/V"] != null)
                                    {
                                        defaultvalue = PDFCore.Utils.PDFUtils.ToHTMLUnicode(doc.StringReader(d["/V"]));
                                    }

                                    // /I lists the zero-based indices of selected options. When it
                                    // is present, selection goes by position; otherwise an option
                                    // is selected when its text equals the value. Example: /I [1]
                                    // marks the second option.
                                    ArrayList selecteditems = new ArrayList();
                                    if (d["/I"] != null)
                                    {
                                        string i = d["/I"];
                                        if (!PDFCore.Utils.PDFUtils.StartsWith(i, '['))
                                        {
                                            i = this.doc.ExpandObject(PDFCore.Utils.PDFUtils.IntParseFast(i.Split(' ')[0]));
                                        }

                                        i = i.Substring(1, i.Length - 2).Trim();
                                        string[] s = i.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                                        for (int n = 0; n < s.Length; n++)
                                        {
                                            selecteditems.Add(PDFCore.Utils.PDFUtils.IntParseFast(s[n]));
                                        }
                                    }

                                    if (selecteditems.Count > 0)
                                    {
                                        int selecteditemindex = 0;
                                        foreach (string opt in options)
                                        {
                                            spanBuilder = spanBuilder + "  <option style=\"font-size:" + fontsize + "px;\"";
                                            if (selecteditems.Contains(selecteditemindex))
                                            {
                                                spanBuilder += " selected";
                                            }

                                            spanBuilder += " value=\"" + opt + "\">" + opt + "</option>\r\n";
                                            selecteditemindex++;
                                        }
                                    }
                                    else
                                    {
                                        foreach (string opt in options)
                                        {
                                            spanBuilder = spanBuilder + "  <option style=\"font-size:" + fontsize + "px;\"";
                                            if (opt == defaultvalue)
                                            {
                                                spanBuilder += " selected";
                                            }

                                            spanBuilder += " value=\"" + opt + "\">" + opt + "</option>\r\n";
                                        }
                                    }

                                    spanBuilder += "</select></div>\r\n";
                                }
                            }
                            else if (d["/FT"] == "/Tx")
                            {
                                // edit box
                                if (this.ExtractEditBoxes || this.ExtractEditBoxValues || this.ExtractEditBoxActions)
                                {
                                    string rect = d["/Rect"];
                                    if (PDFCore.Utils.PDFUtils.isPDFObject(rect))
                                    {
                                        rect = this.doc.getObjectAsStringFromString(rect).Trim();
                                    }

                                    rect = rect.Substring(1, rect.Length - 2).Trim();
                                    string[] rects = rect.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                                    double tmpx = 0.0d;
                                    double tmpy = 0.0d;
                                    int width = 0;
                                    int height = 0;

                                    if (PDFCore.Utils.PDFUtils.FloatParse(rects[0]) < PDFCore.Utils.PDFUtils.FloatParse(rects[2]))
                                    {
                                        tmpx = PDFCore.Utils.PDFUtils.FloatParse(rects[0]) - this.boundingx0;
                                        width = (int)Math.Round((PDFCore.Utils.PDFUtils.FloatParse(rects[2]) - PDFCore.Utils.PDFUtils.FloatParse(rects[0])) * this.coordinatescalex, 0);
                                    }
                                    else
                                    {
                                        tmpx = PDFCore.Utils.PDFUtils.FloatParse(rects[2]) - this.boundingx0;
                                        width = (int)Math.Round((PDFCore.Utils.PDFUtils.FloatParse(rects[0]) - PDFCore.Utils.PDFUtils.FloatParse(rects[2])) * this.coordinatescalex, 0);
                                    }

                                    if (PDFCore.Utils.PDFUtils.FloatParse(rects[1]) < PDFCore.Utils.PDFUtils.FloatParse(rects[3]))
                                    {
                                        tmpy = PDFCore.Utils.PDFUtils.FloatParse(rects[1]) - this.boundingy0;
                                        height = (int)Math.Round((PDFCore.Utils.PDFUtils.FloatParse(rects[3]) - PDFCore.Utils.PDFUtils.FloatParse(rects[1])) * this.coordinatescaley, 0);
                                    }
                                    else
                                    {
                                        tmpy = PDFCore.Utils.PDFUtils.FloatParse(rects[3]) - this.boundingy0;
                                        height = (int)Math.Round((PDFCore.Utils.PDFUtils.FloatParse(rects[1]) - PDFCore.Utils.PDFUtils.FloatParse(rects[3])) * this.coordinatescaley, 0);
                                    }

                                    if (this.autoRotate)
                                    {
                                        PDFCore.Rendering.PDFMatrix mat = new PDFCore.Rendering.PDFMatrix();
                                        mat[2, 0] = tmpx;
                                        mat[2, 1] = tmpy;

                                        // rotate pos of text
                                        mat = mat.PageRotate(this.OriginalWidth, this.OriginalHeight, this.AutoRotateAngle);
                                        tmpx = mat[2, 0];
                                        tmpy = mat[2, 1];
                                    }

                                    tmpy = this.Height - tmpy;

                                    int angle = this.AutoRotateAngle;
                                    if (angle > 90)
                                    {
                                        angle -= 360;
                                    }

                                    double adjx = this.adjustX(angle, width, height);
                                    double adjy = this.adjustY(angle, width, height);

                                    int xx = (int)Math.Round((this.coordinatescalex * (tmpx + this.Shiftx)) + adjx, 0);
                                    int yy = (int)Math.Round((this.coordinatescaley * (tmpy + this.Shifty)) + adjy + this.ExtraOffset, 0);
                                    int fontsize = height - 5;
                                    if (fontsize > (int)(12 * this.fontscale))
                                    {
                                        fontsize = (int)(10 * this.fontscale);
                                    }

                                    // /Tx (text field): the value is /DV unless that is null or
                                    // blank, in which case /V is used; a null value becomes an
                                    // empty string.
                                    string defaultvalue = this.doc.StringReader(d["/DV"]);
                                    if (defaultvalue == null || defaultvalue.Trim().Length == 0)
                                    {
                                        defaultvalue = this.doc.StringReader(d["/V"]);
                                    }

                                    if (defaultvalue == null)
                                    {
                                        defaultvalue = "";
                                    }
                                }
                            }
                            else if (d["/FT"] == "/Btn")
                            {
                                // check boxes / radio buttons
                                if (d["/Ff"] != null && (PDFCore.Utils.PDFUtils.IntParseFast(d["/Ff"]) & 65536) != 0)
                                {
                                    // Ff bit 17 (value 65536) is the pushbutton flag; other
                                    // buttons go to the check-box branch below. /MK is parsed when
                                    // present.
                                    PDFDictionary mk = d["/MK"] != null ? new PDFDictionary(d["/MK"]) : null;

                                    // pushbutton
                                    if (this.ExtractButtons || this.ExtractButtonValues || this.ExtractButtonActions)
                                    {
                                        string rect = d["/Rect"];
                                        if (PDFCore.Utils.PDFUtils.isPDFObject(rect))
                                        {
                                            rect = this.doc.getObjectAsStringFromString(rect).Trim();
                                        }

                                        rect = rect.Substring(1, rect.Length - 2).Trim();
                                        string[] rects = rect.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                                        double tmpx = 0.0d;
                                        double tmpy = 0.0d;
                                        int width = 0;
                                        int height = 0;

                                        if (PDFCore.Utils.PDFUtils.FloatParse(rects[0]) < PDFCore.Utils.PDFUtils.FloatParse(rects[2]))
                                        {
                                            tmpx = PDFCore.Utils.PDFUtils.FloatParse(rects[0]) - this.boundingx0;
                                            width = (int)Math.Round((PDFCore.Utils.PDFUtils.FloatParse(rects[2]) - PDFCore.Utils.PDFUtils.FloatParse(rects[0])) * this.coordinatescalex, 0);
                                        }
                                        else
                                        {
                                            tmpx = PDFCore.Utils.PDFUtils.FloatParse(rects[2]) - this.boundingx0;
                                            width = (int)Math.Round((PDFCore.Utils.PDFUtils.FloatParse(rects[0]) - PDFCore.Utils.PDFUtils.FloatParse(rects[2])) * this.coordinatescalex, 0);
                                        }

                                        if (PDFCore.Utils.PDFUtils.FloatParse(rects[1]) < PDFCore.Utils.PDFUtils.FloatParse(rects[3]))
                                        {
                                            tmpy = PDFCore.Utils.PDFUtils.FloatParse(rects[1]) - this.boundingy0;
                                            height = (int)Math.Round((PDFCore.Utils.PDFUtils.FloatParse(rects[3]) - PDFCore.Utils.PDFUtils.FloatParse(rects[1])) * this.coordinatescaley, 0);
                                        }
                                        else
                                        {
                                            tmpy = PDFCore.Utils.PDFUtils.FloatParse(rects[3]) - this.boundingy0;
                                            height = (int)Math.Round((PDFCore.Utils.PDFUtils.FloatParse(rects[1]) - PDFCore.Utils.PDFUtils.FloatParse(rects[3])) * this.coordinatescaley, 0);
                                        }

                                        if (this.autoRotate)
                                        {
                                            PDFCore.Rendering.PDFMatrix mat = new PDFCore.Rendering.PDFMatrix();
                                            mat[2, 0] = tmpx;
                                            mat[2, 1] = tmpy;

                                            // rotate pos of text
                                            mat = mat.PageRotate(this.OriginalWidth, this.OriginalHeight, this.AutoRotateAngle);
                                            tmpx = mat[2, 0];
                                            tmpy = mat[2, 1];
                                        }

                                        tmpy = this.Height - tmpy;

                                        int angle = this.AutoRotateAngle;
                                        if (angle > 90)
                                        {
                                            angle -= 360;
                                        }

                                        double adjx = this.adjustX(angle, width, height);
                                        double adjy = this.adjustY(angle, width, height);

                                        int xx = (int)Math.Round((this.coordinatescalex * (tmpx + this.Shiftx)) + adjx, 0);
                                        int yy = (int)Math.Round((this.coordinatescaley * (tmpy + this.Shifty)) + adjy + this.ExtraOffset, 0);

                                        // The pushbutton font size is the height minus 6 px,
                                        // capped at 10 * fontscale.
                                        int fontsize = height - 6;
                                        if (fontsize > (int)(10 * this.fontscale))
                                        {
                                            fontsize = (int)(10 * this.fontscale);
                                        }
                                    }
                                }
                                else if (this.ExtractCheckBoxes || this.ExtractCheckBoxValues || this.ExtractCheckBoxActions)
                                {
                                    // check box
                                    string rect = d["/Rect"];
                                    if (PDFCore.Utils.PDFUtils.isPDFObject(rect))
                                    {
                                        rect = this.doc.getObjectAsStringFromString(rect).Trim();
                                    }

                                    rect = rect.Substring(1, rect.Length - 2).Trim();
                                    string[] rects = rect.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                                    double tmpx = 0.0d;
                                    double tmpy = 0.0d;
                                    int width = 0;
                                    int height = 0;

                                    if (PDFCore.Utils.PDFUtils.FloatParse(rects[0]) < PDFCore.Utils.PDFUtils.FloatParse(rects[2]))
                                    {
                                        tmpx = PDFCore.Utils.PDFUtils.FloatParse(rects[0]) - this.boundingx0;
                                        width = (int)Math.Round((PDFCore.Utils.PDFUtils.FloatParse(rects[2]) - PDFCore.Utils.PDFUtils.FloatParse(rects[0])) * this.coordinatescalex, 0);
                                    }
                                    else
                                    {
                                        tmpx = PDFCore.Utils.PDFUtils.FloatParse(rects[2]) - this.boundingx0;
                                        width = (int)Math.Round((PDFCore.Utils.PDFUtils.FloatParse(rects[0]) - PDFCore.Utils.PDFUtils.FloatParse(rects[2])) * this.coordinatescalex, 0);
                                    }

                                    if (PDFCore.Utils.PDFUtils.FloatParse(rects[1]) < PDFCore.Utils.PDFUtils.FloatParse(rects[3]))
                                    {
                                        tmpy = PDFCore.Utils.PDFUtils.FloatParse(rects[1]) - this.boundingy0;
                                        height = (int)Math.Round((PDFCore.Utils.PDFUtils.FloatParse(rects[3]) - PDFCore.Utils.PDFUtils.FloatParse(rects[1])) * this.coordinatescaley, 0);
                                    }
                                    else
                                    {
                                        tmpy = PDFCore.Utils.PDFUtils.FloatParse(rects[3]) - this.boundingy0;
                                        height = (int)Math.Round((PDFCore.Utils.PDFUtils.FloatParse(rects[1]) - PDFCore.Utils.PDFUtils.FloatParse(rects[3])) * this.coordinatescaley, 0);
                                    }

                                    if (this.autoRotate)
                                    {
                                        PDFCore.Rendering.PDFMatrix mat = new PDFCore.Rendering.PDFMatrix();
                                        mat[2, 0] = tmpx;
                                        mat[2, 1] = tmpy;

                                        // rotate pos of text
                                        mat = mat.PageRotate(this.OriginalWidth, this.OriginalHeight, this.AutoRotateAngle);
                                        tmpx = mat[2, 0];
                                        tmpy = mat[2, 1];
                                    }

                                    tmpy = this.Height - tmpy;

                                    int angle = this.AutoRotateAngle;
                                    if (angle > 90)
                                    {
                                        angle -= 360;
                                    }

                                    double adjx = this.adjustX(angle, width, height);
                                    double adjy = this.adjustY(angle, width, height);

                                    int xx = (int)Math.Round((this.coordinatescalex * (tmpx + this.Shiftx)) + adjx, 0);
                                    int yy = (int)Math.Round((this.coordinatescaley * (tmpy + this.Shifty)) + adjy + this.ExtraOffset, 0);
                                    // The box is checked when /AS or /V is present and not /Off.
                                    // && binds tighter than ||, so either entry alone is enough:
                                    // /AS /Yes with no /V is checked.
                                    if (d["/AS"] != null && d["/AS"] != "/Off" || d["/V"] != null && d["/V"] != "/Off")
                                    {
                                        spanBuilder += " checked=\"true\"";
                                    }

                                    spanBuilder += "/>";
                                }
                            }
                        }
                        else if (d["/Parent"] != null)
                        {
                            // A kid widget without /FT takes its parent's object number from the
                            // first token of /Parent. A parent with /FT /Tx makes it an edit box
                            // that uses the parent's /DV and /V.
                            string para = d["/Parent"];
                            para = para.Split(' ')[0];
                            PDFDictionary pdic = this.doc.getDictionaryFromID(PDFCore.Utils.PDFUtils.IntParseFast(para));
                            if (pdic["/FT"] == "/Tx")
                            {
                                if (this.ExtractEditBoxes || this.ExtractEditBoxValues || this.ExtractEditBoxActions)
                                {
                                    string rect = d["/Rect"];
                                    if (PDFCore.Utils.PDFUtils.isPDFObject(rect))
                                    {
                                        rect = this.doc.getObjectAsStringFromString(rect).Trim();
                                    }

                                    rect = rect.Substring(1, rect.Length - 2).Trim();
                                    string[] rects = rect.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                                    double tmpx = 0.0d;
                                    double tmpy = 0.0d;
                                    int width = 0;
                                    int height = 0;

                                    if (PDFCore.Utils.PDFUtils.FloatParse(rects[0]) < PDFCore.Utils.PDFUtils.FloatParse(rects[2]))
                                    {
                                        tmpx = PDFCore.Utils.PDFUtils.FloatParse(rects[0]) - this.boundingx0;
                                        width = (int)Math.Round((PDFCore.Utils.PDFUtils.FloatParse(rects[2]) - PDFCore.Utils.PDFUtils.FloatParse(rects[0])) * this.coordinatescalex, 0);
                                    }
                                    else
                                    {
                                        tmpx = PDFCore.Utils.PDFUtils.FloatParse(rects[2]) - this.boundingx0;
                                        width = (int)Math.Round((PDFCore.Utils.PDFUtils.FloatParse(rects[0]) - PDFCore.Utils.PDFUtils.FloatParse(rects[2])) * this.coordinatescalex, 0);
                                    }

                                    if (PDFCore.Utils.PDFUtils.FloatParse(rects[1]) < PDFCore.Utils.PDFUtils.FloatParse(rects[3]))
                                    {
                                        tmpy = PDFCore.Utils.PDFUtils.FloatParse(rects[1]) - this.boundingy0;
                                        height = (int)Math.Round((PDFCore.Utils.PDFUtils.FloatParse(rects[3]) - PDFCore.Utils.PDFUtils.FloatParse(rects[1])) * this.coordinatescaley, 0);
                                    }
                                    else
                                    {
                                        tmpy = PDFCore.Utils.PDFUtils.FloatParse(rects[3]) - this.boundingy0;
                                        height = (int)Math.Round((PDFCore.Utils.PDFUtils.FloatParse(rects[1]) - PDFCore.Utils.PDFUtils.FloatParse(rects[3])) * this.coordinatescaley, 0);
                                    }

                                    if (this.autoRotate)
                                    {
                                        PDFCore.Rendering.PDFMatrix mat = new PDFCore.Rendering.PDFMatrix();
                                        mat[2, 0] = tmpx;
                                        mat[2, 1] = tmpy;

                                        // rotate pos of text
                                        mat = mat.PageRotate(this.OriginalWidth, this.OriginalHeight, this.AutoRotateAngle);
                                        tmpx = mat[2, 0];
                                        tmpy = mat[2, 1];
                                    }

                                    tmpy = this.Height - tmpy;

                                    int angle = this.AutoRotateAngle;
                                    if (angle > 90)
                                    {
                                        angle -= 360;
                                    }

                                    double adjx = this.adjustX(angle, width, height);
                                    double adjy = this.adjustY(angle, width, height);

                                    int xx = (int)Math.Round((this.coordinatescalex * (tmpx + this.Shiftx)) + adjx, 0);
                                    int yy = (int)Math.Round((this.coordinatescaley * (tmpy + this.Shifty)) + adjy + this.ExtraOffset, 0);
                                    int fontsize = height - 5;
                                    if (fontsize > (int)(12 * this.fontscale))
                                    {
                                        fontsize = (int)(10 * this.fontscale);
                                    }

                                    string defaultvalue = this.doc.StringReader(pdic["/DV"]);
                                    if (defaultvalue == null || defaultvalue.Trim().Length == 0)
                                    {
                                        defaultvalue = this.doc.StringReader(pdic["/V"]);
                                    }

                                    if (defaultvalue == null)
                                    {
                                        defaultvalue = "";
                                    }
                                }
                            }
                            else if (pdic["/Ff"] != null && (PDFCore.Utils.PDFUtils.IntParseFast(pdic["/Ff"]) & 32768) != 0)
                            {
                                // radio
                                PDFDictionary mk = d["/MK"] != null ? new PDFDictionary(d["/MK"]) : null;
                                // Parent /Ff bit 16 (value 32768) is the radio flag; the widget's
                                // own /AS or /V decides whether it is checked.
                                if (this.ExtractRadios || this.ExtractRadioValues || this.ExtractRadioActions)
                                {
                                    string rect = d["/Rect"];
                                    if (PDFCore.Utils.PDFUtils.isPDFObject(rect))
                                    {
                                        rect = this.doc.getObjectAsStringFromString(rect).Trim();
                                    }

                                    rect = rect.Substring(1, rect.Length - 2).Trim();
                                    string[] rects = rect.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                                    double tmpx = 0.0d;
                                    double tmpy = 0.0d;
                                    int width = 0;
                                    int height = 0;

                                    if (PDFCore.Utils.PDFUtils.FloatParse(rects[0]) < PDFCore.Utils.PDFUtils.FloatParse(rects[2]))
                                    {
                                        tmpx = PDFCore.Utils.PDFUtils.FloatParse(rects[0]) - this.boundingx0;
                                        width = (int)Math.Round((PDFCore.Utils.PDFUtils.FloatParse(rects[2]) - PDFCore.Utils.PDFUtils.FloatParse(rects[0])) * this.coordinatescalex, 0);
                                    }
                                    else
                                    {
                                        tmpx = PDFCore.Utils.PDFUtils.FloatParse(rects[2]) - this.boundingx0;
                                        width = (int)Math.Round((PDFCore.Utils.PDFUtils.FloatParse(rects[0]) - PDFCore.Utils.PDFUtils.FloatParse(rects[2])) * this.coordinatescalex, 0);
                                    }

                                    if (PDFCore.Utils.PDFUtils.FloatParse(rects[1]) < PDFCore.Utils.PDFUtils.FloatParse(rects[3]))
                                    {
                                        tmpy = PDFCore.Utils.PDFUtils.FloatParse(rects[1]) - this.boundingy0;
                                        height = (int)Math.Round((PDFCore.Utils.PDFUtils.FloatParse(rects[3]) - PDFCore.Utils.PDFUtils.FloatParse(rects[1])) * this.coordinatescaley, 0);
                                    }
                                    else
                                    {
                                        tmpy = PDFCore.Utils.PDFUtils.FloatParse(rects[3]) - this.boundingy0;
                                        height = (int)Math.Round((PDFCore.Utils.PDFUtils.FloatParse(rects[1]) - PDFCore.Utils.PDFUtils.FloatParse(rects[3])) * this.coordinatescaley, 0);
                                    }

                                    if (this.autoRotate)
                                    {
                                        PDFCore.Rendering.PDFMatrix mat = new PDFCore.Rendering.PDFMatrix();
                                        mat[2, 0] = tmpx;
                                        mat[2, 1] = tmpy;

                                        // rotate pos of text
                                        mat = mat.PageRotate(this.OriginalWidth, this.OriginalHeight, this.AutoRotateAngle);
                                        tmpx = mat[2, 0];
                                        tmpy = mat[2, 1];
                                    }

                                    tmpy = this.Height - tmpy;

                                    int angle = this.AutoRotateAngle;
                                    if (angle > 90)
                                    {
                                        angle -= 360;
                                    }

                                    double adjx = this.adjustX(angle, width, height);
                                    double adjy = this.adjustY(angle, width, height);

                                    int xx = (int)Math.Round((this.coordinatescalex * (tmpx + this.Shiftx)) + adjx, 0);
                                    int yy = (int)Math.Round((this.coordinatescaley * (tmpy + this.Shifty)) + adjy + this.ExtraOffset, 0);
                                    if (d["/AS"] != null && d["/AS"] != "/Off" || d["/V"] != null && d["/V"] != "/Off")
                                    {
                                        spanBuilder += " checked=\"true\"";
                                    }

                                    spanBuilder += "/>";
                                }
                            }
                        }
                    }

                    // Each widget's markup ends with CRLF unless the builder already ends that
                    // way.
                    if (spanBuilder.Length > 0 && !PDFCore.Utils.PDFUtils.EndsWithCRLF(spanBuilder))
                    {
                        spanBuilder += "\r\n";
                    }
                }
            }
        }
        #endregion

        // ######################
        // PDFImageConverter Specific Functions

        /// <summary>
        /// Returns false if there is nothing inside the clip region for the rendering purpose. (checks if clip is outside page)
        /// </summary>
        public bool SetClipRegion(PDFCore.Rendering.PDFRenderingSnapshot s, ref Graphics g)
        {
            // A snapshot without a graphics state keeps the current clip and returns true.
            if (s.GraphicsState != null)
            {
                // An accumulated text clip replaces the whole clip and takes priority over the
                // snapshot's clipping paths.
                if (this.textclip != null)
                {
                    g.Clip = new Region(this.textclip);

                    return true;
                }

                // Each clipping path is intersected into the clip in order. An empty path means
                // nothing can be visible, so the method returns false. If GDI+ rejects a path, it
                // returns true at once and the remaining paths are not applied.
                for (int i = 0; i < s.GraphicsState.clippingpaths.Count; i++)
                {
                    GraphicsPath clip = s.GraphicsState.clippingpaths[i];
                    if (clip.PointCount == 0)
                    {
                        return false; // Nothing is inside the shape
                    }

                    try
                    {
                        g.SetClip(clip, CombineMode.Intersect);
                    }
                    catch (Exception)
                    {
                        return true;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Draws one page or form onto canvasGraphics: it parses snapshots, appends control
        /// snapshots, paints them in order, then adds highlights and annotations. Progress goes to
        /// 10, then 50, rises toward 90 while painting, and ends at 100. For image-type documents
        /// the stored page image is stretched over the canvas instead. When a sub-area is extracted
        /// and CropExtractionRectangle is set, canvasBitmap is replaced by a cropped bitmap.
        /// </summary>
        public void Parse(ref Graphics canvasGraphics, ref Bitmap canvasBitmap)
        {
            bool ExtractingWholePage = this.IsExtractingWholePage();

            this.ReportProgressAndCheckCancellation(10);
            this.getObjects(false);

            bool recognize_text_in_images_to_be_used = this.OCRModeToUse != OCRMode.Disabled;

            List<PDFCore.Rendering.PDFRenderingSnapshot> controlObjects = null;
            // Control snapshots built from the annotations are appended after the page content, so
            // they are painted last among the snapshots.
            controlObjects = this.ParseControls(this.annots);
            if (controlObjects != null)
            {
                this.pageobjects.AddRange(controlObjects);
                controlObjects.Clear();
            }

            this.ReportProgressAndCheckCancellation(50);

            PDFConverterBase.SetupGraphics(canvasGraphics, this.TextSmoothingMode, this.VectorSmoothingMode, this.ImageInterpolationMode);

            // Image documents skip snapshot painting, highlights and annotations.
            if (this.doc.DocumentType == DocumentType.Image)
            {
                using (Bitmap bitmap = this.doc.GetImagePage(this.PageNumber))
                {
                    // The page image is stretched over the whole canvas.
                    canvasGraphics.DrawImage(bitmap, new Rectangle(0, 0, canvasBitmap.Width, canvasBitmap.Height));
                }
            }
            else
            {
                Region prevclip = null;

                int vectorcount = 0;

                string gsdictname = null;

                // maskimage and gsdictname hold soft-mask state across the loop; gsdictname starts
                // out null.
                Bitmap maskimage = null;

                for (int i = 0; i < this.pageobjects.Count; i++)
                {
                    PDFCore.Rendering.PDFRenderingSnapshot s = this.pageobjects[i];

                    // The divisor is 2.5 * Count truncated, and i stays below Count, so i /
                    // divisor is 0 and the progress call runs for every object. Example: 400
                    // objects give a divisor of 1000.
                    if (i / (int)((float)this.pageobjects.Count * 100F / 40F) % 100 == 0)
                    {
                        this.AddProgressAndCheckCancellation(1, 90);
                    }

                    // For partial extraction, the object's position is rotated by AutoRotateAngle.
                    // An image is skipped only when both rotated coordinates lie beyond the
                    // extraction area's upper x and y limits and its ImageID is not -1.
                    if (!ExtractingWholePage)
                    {
                        double percheckx = s.Start[2, 0];
                        double perchecky = s.Start[2, 1];

                        double poschx = s.Start[2, 0];
                        double poschy = s.Start[2, 1];

                        double pchx = PDFCore.Utils.PDFUtils.Sind(this.AutoRotateAngle) * perchecky + PDFCore.Utils.PDFUtils.Cosd(this.AutoRotateAngle) * percheckx;
                        double pchy = PDFCore.Utils.PDFUtils.Sind(this.AutoRotateAngle) * percheckx + PDFCore.Utils.PDFUtils.Cosd(this.AutoRotateAngle) * perchecky;

                        bool skip = false;
                        if (s.IsImage)
                        {
                            skip = pchx > this.extractionx1 && pchy > this.extractiony1 && s.ImageID != -1;
                            if (skip)
                            {
                                continue;
                            }
                        }
                        else
                        {
                            adjustXY(this.AutoRotateAngle, s, ref poschx, ref poschy);
                        }
                    }

                    if (s.GraphicsState != null)
                    {
                        // When gsdictname names a soft mask other than the current one, the
                        // collected mask image is finished. The group named by /G is rendered with
                        // the page bounds, stretched to maskimage's size, applied to maskimage as
                        // a soft mask, and drawn with SourceOver.
                        if (s.GraphicsState.softmask != null && s.GraphicsState.softmask != "/None" && gsdictname != null && s.GraphicsState.softmask != gsdictname)
                        {
                            if (gsdictname != null)
                            {
                                int dictid = 0;
                                PDFDictionary sm = null;
                                if (PDFCore.Utils.PDFUtils.isPDFObject(gsdictname, out dictid))
                                {
                                    sm = this.doc.getDictionaryFromID(dictid);
                                }
                                else
                                {
                                    sm = new PDFDictionary(gsdictname);
                                }

                                if (PDFCore.Utils.PDFUtils.isPDFObject(sm["/G"], out dictid))
                                {
                                    double[] extraboundings = new double[] {
                                        this.boundingx0, this.boundingy0, this.boundingx1, this.boundingy1
                                    };

                                    PDFImageConverter ic = getEmbedddedForm(dictid, ref this.doc, this.coordinatescalex, this.coordinatescaley, extraboundings);

                                    ic.boundingx0 = Math.Min(extraboundings[0], extraboundings[2]);
                                    ic.boundingx1 = Math.Max(extraboundings[0], extraboundings[2]);
                                    ic.boundingy0 = Math.Min(extraboundings[1], extraboundings[3]);
                                    ic.boundingy1 = Math.Max(extraboundings[1], extraboundings[3]);

                                    ic.PageResetExtractionArea();
                                    ic.Parse();

                                    Bitmap b = ic.bitmapobj;
                                    ic.bitmapobj = null;

                                    // The mask group is stretched over a bitmap of maskimage's
                                    // size, so getSoftmask can walk both bitmaps over the same
                                    // pixels.
                                    Bitmap ib = new Bitmap(maskimage.Width, maskimage.Height, PixelFormat.Format32bppArgb);
                                    using (Graphics g = Graphics.FromImage(ib))
                                    {
                                        PDFConverterBase.SetupGraphics(g, this.TextSmoothingMode, this.VectorSmoothingMode, this.ImageInterpolationMode);
                                        g.DrawImage(b, 0, 0, ib.Width, ib.Height);
                                    }

                                    PDFCore.Utils.PDFUtils.DisposeBitmap(ref b);

                                    maskimage = getSoftmask(sm, this.doc, ib, maskimage);
                                    PDFCore.Utils.PDFUtils.DisposeBitmap(ref ib);
                                }
                                else
                                {
                                    throw new Exception("found a different softmask type");
                                }

                                canvasGraphics.CompositingMode = CompositingMode.SourceOver;
                                canvasGraphics.DrawImage(maskimage, 0, 0);
                                PDFCore.Utils.PDFUtils.DisposeBitmap(ref maskimage);
                            }

                            // only draw images for rendering.
                            if (this.EnableImagesLayer && maskimage != null)
                            {
                                canvasGraphics.DrawImage(maskimage, 0, 0);
                            }

                            PDFCore.Utils.PDFUtils.DisposeBitmap(ref maskimage);
                        }

                        // render the softmask group and overlay it on the page
                        if (s.GraphicsState.softmask != null && s.GraphicsState.softmask.ToLower() != "/none")
                        {
                            // A snapshot under a soft mask: a child converter that shares this
                            // page's rendering context renders the mask's /G group. A vector
                            // snapshot is drawn into a scaled ARGB bitmap that serves as the mask.
                            // The group bitmap, with its alpha rewritten by getSoftmask, is drawn
                            // at the canvas origin. Nothing is drawn here when /G is not an
                            // indirect reference.
                            if (!(gsdictname != null && s.GraphicsState.softmask == gsdictname))
                            {
                                // create extraction engine
                                int dictid = 0;
                                PDFDictionary sm = null;
                                if (PDFCore.Utils.PDFUtils.isPDFObject(s.GraphicsState.softmask, out dictid))
                                {
                                    sm = this.doc.getDictionaryFromID(dictid);
                                }
                                else
                                {
                                    sm = new PDFDictionary(s.GraphicsState.softmask);
                                }

                                if (PDFCore.Utils.PDFUtils.isPDFObject(sm["/G"], out dictid))
                                {
                                    double[] extraboundings = new double[] {
                                        this.boundingx0, this.boundingy0, this.boundingx1, this.boundingy1
                                    };

                                    PDFImageConverter ic = getEmbedddedForm(dictid, ref this.doc, this.coordinatescalex, this.coordinatescaley, extraboundings);

                                    ic.pageRenderingContext = this.pageRenderingContext;
                                    ic.PageResetExtractionArea();
                                    ic.Parse();

                                    Bitmap b = ic.bitmapobj;
                                    ic.bitmapobj = null;

                                    // The mask bitmap is the group bitmap's size times the
                                    // coordinate scale, for example 100 x 50 at scale 2 gives 200
                                    // x 100; for snapshots that are not vectors it stays fully
                                    // transparent.
                                    Bitmap ib = new Bitmap((int)(b.Width * this.coordinatescalex), (int)(b.Height * this.coordinatescaley), PixelFormat.Format32bppArgb);
                                    if (s.IsVector)
                                    {
                                        Graphics g = Graphics.FromImage(ib);
                                        PDFConverterBase.SetupGraphics(g, this.TextSmoothingMode, this.VectorSmoothingMode, this.ImageInterpolationMode);

                                        this.DrawVector(s, ref g);
                                    }

                                    b = getSoftmask(sm, this.doc, ib, b);

                                    canvasGraphics.DrawImage(b, 0, 0);

                                    PDFCore.Utils.PDFUtils.DisposeBitmap(ref ib);
                                    PDFCore.Utils.PDFUtils.DisposeBitmap(ref b);
                                }
                            }
                        }
                    }

                    // Text flagged clearclippingtext drops the accumulated glyph clip before its
                    // own clip is set.
                    if (s.TextState != null && s.TextState.clearclippingtext)
                    {
                        this.textclip = null;
                    }

                    // The clip is saved for each snapshot. GraphicsReset restores it and resets
                    // the transform, both on the skip path and after drawing.
                    prevclip = canvasGraphics.Clip;
                    if (!this.SetClipRegion(s, ref canvasGraphics))
                    {
                        GraphicsReset(canvasGraphics, prevclip);
                        continue;
                    }

                    // Layer switches: forms and raster images need EnableImagesLayer, text needs
                    // EnableTextLayer and vectors need EnableVectorImagesLayer. Image snapshots
                    // whose Content is /Mask are never drawn directly.
                    if (s.isformimage)
                    {
                        if (this.EnableImagesLayer)
                        {
                            this.DrawImage(s, ref canvasGraphics);
                        }
                    }
                    else if (!s.IsImage)
                    {
                        if (this.EnableTextLayer)
                        {
                            this.DrawText(s, ref canvasGraphics);
                        }
                    }
                    else if (s.IsVector)
                    {
                        if (this.EnableVectorImagesLayer)
                        {
                            this.DrawVector(s, ref canvasGraphics);
                        }

                        vectorcount++;
                    }
                    else
                    {
                        if (this.EnableImagesLayer)
                        {
                            if (s.Content != "/Mask")
                            {
                                this.DrawImage(s, ref canvasGraphics);
                            }
                        }
                    }

                    GraphicsReset(canvasGraphics, prevclip); // restore canvasgraphics
                }

                this.inlineImages.Clear();

                // The final mask pass runs when gsdictname is set. A /Mask-type dictionary with an
                // indirect /G is rendered and applied to maskimage, which is then drawn if the
                // images layer is on and disposed in either case.
                if (gsdictname != null)
                {
                    int dictid = 0;
                    PDFDictionary smd = null;
                    if (PDFCore.Utils.PDFUtils.isPDFObject(gsdictname, out dictid))
                    {
                        smd = this.doc.getDictionaryFromID(dictid);
                    }
                    else
                    {
                        smd = new PDFDictionary(gsdictname);
                    }

                    if (smd.IsType("/Mask") && PDFCore.Utils.PDFUtils.isPDFObject(smd["/G"], out dictid))
                    {
                        double[] newboundings = new double[] {
                            this.boundingx0, this.boundingy0, this.boundingx1, this.boundingy1
                        };
                        // The child's extraction area is set equal to the page bounds, so the
                        // whole group is rendered.
                        PDFImageConverter ic = getEmbedddedForm(dictid, ref this.doc, this.coordinatescalex, this.coordinatescaley, newboundings);
                        ic.boundingx0 = ic.extractionx0 = Math.Min(newboundings[0], newboundings[2]);
                        ic.boundingx1 = ic.extractionx1 = Math.Max(newboundings[0], newboundings[2]);
                        ic.boundingy0 = ic.extractiony0 = Math.Min(newboundings[1], newboundings[3]);
                        ic.boundingy1 = ic.extractiony1 = Math.Max(newboundings[1], newboundings[3]);
                        ic.Parse();

                        Bitmap b = ic.bitmapobj;
                        ic.bitmapobj = null;

                        // apply the form to this page painting.
                        maskimage = getSoftmask(smd, this.doc, b, maskimage);
                    }

                    if (this.EnableImagesLayer)
                    {
                        canvasGraphics.CompositingMode = CompositingMode.SourceOver;
                        canvasGraphics.DrawImage(maskimage, 0, 0);
                    }

                    PDFCore.Utils.PDFUtils.DisposeBitmap(ref maskimage);
                }

                // Highlights and annotations are drawn after all page content, so they lie on top
                // of it.
                this.DrawHighlights(canvasGraphics);

                this.ParseAnnotations(canvasGraphics);
            }

            this.ReportProgressAndCheckCancellation(90);

            // Crop for partial extraction: the extraction area in pixels becomes the new bitmap,
            // and the canvas is drawn into it shifted by the area's offset. The x offset is
            // extractionx0 * scalex, or 0 when extractionx0 is not positive; the y offset is
            // measured from bx3, the rotated top of the bounds. Example: bounds 612 x 792 from the
            // origin, extraction x 100..300 and y 200..400, scale 2, rotation 0: a 400 x 400
            // bitmap with offsets 200 and 784.
            if (!this.IsExtractingWholePage() && this.CropExtractionRectangle)
            {
                double extractionwidth = Math.Abs(this.extractionx1 - this.extractionx0) * this.coordinatescalex;
                double extractionheight = Math.Abs(this.extractiony1 - this.extractiony0) * this.coordinatescaley;

                int newextractionwidth = PDFCore.Utils.PDFUtils.PDFCoordinateRound(extractionwidth);
                int newextractionheight = PDFCore.Utils.PDFUtils.PDFCoordinateRound(extractionheight);

                Bitmap croppedextractedbitmap = new Bitmap(newextractionwidth, newextractionheight, canvasBitmap.PixelFormat);

                // used for extraction / cropping on a given page.
                double bx0 = Math.Abs(PDFCore.Utils.PDFUtils.Sind(this.AutoRotateAngle) * this.boundingy0) + Math.Abs(PDFCore.Utils.PDFUtils.Cosd(this.AutoRotateAngle) * this.boundingx0);
                double bx1 = Math.Abs(PDFCore.Utils.PDFUtils.Sind(this.AutoRotateAngle) * this.boundingx0) + Math.Abs(PDFCore.Utils.PDFUtils.Cosd(this.AutoRotateAngle) * this.boundingy0);
                double bx2 = Math.Abs(PDFCore.Utils.PDFUtils.Sind(this.AutoRotateAngle) * this.boundingy1) + Math.Abs(PDFCore.Utils.PDFUtils.Cosd(this.AutoRotateAngle) * this.boundingx1);
                double bx3 = Math.Abs(PDFCore.Utils.PDFUtils.Sind(this.AutoRotateAngle) * this.boundingx1) + Math.Abs(PDFCore.Utils.PDFUtils.Cosd(this.AutoRotateAngle) * this.boundingy1);
                int xoffseto = this.extractionx0 > 0 ? (int)Math.Abs(Math.Floor(this.extractionx0 * this.coordinatescalex)) : 0;
                int yoffseto = (int)Math.Abs(Math.Floor((bx3 - this.extractiony1) * this.coordinatescaley));
                using (Graphics tempgraphics = Graphics.FromImage(croppedextractedbitmap))
                {
                    tempgraphics.DrawImageUnscaled(canvasBitmap, -1 * xoffseto, -1 * yoffseto);
                }

                // canvasBitmap is passed by ref, so the caller receives the cropped bitmap; the
                // old bitmap is disposed.
                PDFCore.Utils.PDFUtils.DisposeBitmap(ref canvasBitmap);

                canvasBitmap = croppedextractedbitmap;
            }

            this.ReportProgressAndCheckCancellation(100);
        }

        /// <summary>
        /// Resets the transform and restores the saved clip; if assigning the region throws, the
        /// clip is cleared instead.
        /// </summary>
        private static void GraphicsReset(Graphics g, Region previousregion)
        {
            g.ResetTransform();
            try
            {
                g.Clip = previousregion;
            }
            catch
            {
                g.ResetClip();
            }
        }

        /// <summary>
        /// Renders the page and returns the encoded image bytes, or null if any step throws. A
        /// raster result is also left in bitmapobj, which is what callers of nested forms read.
        /// </summary>
        public byte[] Parse()
        {
            byte[] returnbytes = null;

            try
            {
                returnbytes = this.ParseGraphics();
            }
            catch
            {
                returnbytes = null;
            }

            return returnbytes;
        }

        /// <summary>
        /// Method used to parse the pdf into streamreaders and render
        /// those objects, if sorted against the most ordinary readingstyle.
        /// </summary>
        private void getObjects(bool sort)
        {
            // The parser receives this converter's rotation, page sizes, bounds, scales and
            // offset, so snapshot coordinates come out in the space the Draw methods expect.
            PDFCore.Rendering.PDFContentStreamParser p = new PDFCore.Rendering.PDFContentStreamParser(this.unknownchar, false, this.AutoRotateAngle, this.OriginalWidth, this.OriginalHeight, this.Height, this.boundingx0, this.boundingx1, this.boundingy0, this.boundingy1, this.coordinatescalex, this.coordinatescaley, this.ExtraOffset);

            p.notCurve = this.notCurve;
            try
            {
                p.pageRenderingContext = this.pageRenderingContext;
                // rasterizeforms makes the parser turn forms into bitmaps through the
                // processEmbeddedForm callback passed below.
                p.rasterizeforms = true;
                p.coordinatescalex = this.coordinatescalex;
                p.coordinatescaley = this.coordinatescaley;
                // Each progress report from the parser adds one step to this converter's progress,
                // with 50 as the limit argument, and checks for cancellation.
                p.ProgressReport = delegate (double percent)
                {
                    this.AddProgressAndCheckCancellation(1, 50);
                };

                // Image documents have no content stream; pageobjects stays null and Parse paints
                // the stored page image instead.
                if (this.doc.DocumentType == DocumentType.Image)
                {
                    this.pageobjects = null;
                }
                else
                {
                    this.pageobjects = p.Parse(ref this.dict, ref this.doc, false, false, this.processEmbeddedForm);
                }

                // A page converter keeps the parser's rendering context, while a form converter
                // keeps the context its parent gave it.
                if (this.pageRenderingContext == null)
                {
                    this.pageRenderingContext = p.pageRenderingContext;
                }

                if (sort)
                {
                    this.sortobjects(ref this.pageobjects, out this.normalizedimageobjects, out this.normalizedtextobjects);
                }
            }
            finally
            {
                // The delegate is detached in finally, so the parser holds no reference to this
                // converter after parsing, even on failure.
                p.ProgressReport = null;
            }
        }

        /// <summary>
        /// Used by getobjects to prepare page object lists for use.
        /// </summary>
        private void sortobjects(ref List<PDFCore.Rendering.PDFRenderingSnapshot> pageobjects, out ArrayList normalizedimageobjects, out ArrayList normalizedtextobjects)
        {
            // A text snapshot goes to the text list when its start lies inside the extraction
            // rectangle (edges included), it holds a character other than a space, and it is not
            // invisible (Tr 3). Every image snapshot goes to the image list whatever its position;
            // other text is dropped.
            normalizedimageobjects = new ArrayList();
            normalizedtextobjects = new ArrayList();

            PDFCore.Rendering.PDFRenderingSnapshot s = null;
            double lx0 = this.extractionx0;
            double lx1 = this.extractionx1;
            double ly0 = this.extractiony0;
            double ly1 = this.extractiony1;

            for (int i = 0; i < pageobjects.Count; i++)
            {
                s = pageobjects[i];
                if (!s.IsImage)
                {
                    if (s.Start[2, 0] >= lx0 && s.Start[2, 0] <= lx1)
                    {
                        if (s.Start[2, 1] >= ly0 && s.Start[2, 1] <= ly1)
                        {
                            // filter out blank
                            bool textisblank = true;
                            string scontent = s.Content;
                            for (int c = 0; c < scontent.Length; c++)
                            {
                                char cc = scontent[c];
                                if (cc != ' ')
                                {
                                    textisblank = false;
                                    break;
                                }
                            }

                            if (!textisblank)
                            {
                                if (s.TextState.Tr != 3)
                                {
                                    normalizedtextobjects.Add(s);
                                }
                            }

                            continue;
                        }

                        continue;
                    }

                    continue;
                }

                normalizedimageobjects.Add(s);
            }

            // The source list is cleared and the caller's reference set to null, so
            // this.pageobjects is null after a sorted getObjects.
            pageobjects.Clear();
            pageobjects = null;
            s = null;
        }

        /// <summary>
        /// Renders the page objects into a GDI+ bitmap (or an EMF) and returns the encoded image.
        /// </summary>
        private byte[] ParseGraphics()
        {
            // The pixel size is the page size times the coordinate scale, clamped to 1..maxraster
            // on each axis separately. Example: 612 x 792 at scale 2 gives 1224 x 1584.
            int newpagewidth = PDFCore.Utils.PDFUtils.PDFCoordinateRound(this.Width * this.coordinatescalex);
            int newpageheight = PDFCore.Utils.PDFUtils.PDFCoordinateRound(this.Height * this.coordinatescaley);

            if (newpagewidth > this.maxrasterwidth)
            {
                newpagewidth = this.maxrasterwidth;
            }

            if (newpageheight > this.maxrasterheight)
            {
                newpageheight = this.maxrasterheight;
            }

            if (newpagewidth < 1)
            {
                newpagewidth = 1;
            }

            if (newpageheight < 1)
            {
                newpageheight = 1;
            }

            // EMF output: a device context backed by a bitmap serves as the metafile's reference
            // device, and drawing is recorded into an EmfPlusDual metafile, which holds both EMF+
            // and plain EMF records.
            if (this.imagetype == PDFCore.Utils.PDFUtils.ImageType.emf)
            {
                int dy = 0;
                Bitmap tmpbitmap = new Bitmap(newpagewidth, newpageheight, PixelFormat.Format32bppArgb);

                using (Graphics temporarywindowsgraphics = Graphics.FromImage(tmpbitmap))
                {
                    temporarywindowsgraphics.CompositingMode = CompositingMode.SourceCopy;
                    temporarywindowsgraphics.Clear(this.clearcolor);
                    IntPtr temporarywindowsgraphicsdeviceconext = temporarywindowsgraphics.GetHdc();

                    Metafile m = new Metafile(temporarywindowsgraphicsdeviceconext, EmfType.EmfPlusDual, "PDF Page");
                    Graphics tmpraster = Graphics.FromImage(m);
                    try
                    {
                        if (this.EMFSetPageBoundariesByDiagonalLine)
                        {
                            // dy stays 0, so the line runs from the top-left to the bottom-right
                            // pixel corner.
                            tmpraster.DrawLine(Pens.Transparent, new Point(0, dy), new Point(newpagewidth, dy + newpageheight));
                        }

                        // A 1 x 1 placeholder bitmap is passed in; Parse uses the canvas bitmap
                        // only for image-document pages and for cropping.
                        Bitmap bmp = new Bitmap(1, 1);
                        this.Parse(ref tmpraster, ref bmp);

                        bmp.Dispose();
                    }
                    finally
                    {
                        // The metafile's Graphics is disposed before the handle is fetched, since
                        // GDI+ finishes recording when that Graphics is disposed.
                        tmpraster.Dispose();
                    }

                    temporarywindowsgraphics.ReleaseHdc(temporarywindowsgraphicsdeviceconext);
                    // GetEnhMetaFileBits is called first with a null buffer to learn the size,
                    // then with a buffer of that size. The handle is deleted afterwards and the
                    // raw EMF bytes are returned; bitmapobj is not set on this path.
                    IntPtr enhmetafile = m.GetHenhmetafile();
                    int datasizea = enhmetafile.ToInt32();

                    int datasize = GetEnhMetaFileBits(datasizea, 0, null);

                    byte[] emfinmemory = new byte[datasize];
                    GetEnhMetaFileBits(datasizea, datasize, emfinmemory);
                    DeleteEnhMetaFile(datasizea);
                    return emfinmemory;
                }
            }

            Bitmap canvasBitmap = new Bitmap(newpagewidth, newpageheight, PixelFormat.Format32bppArgb);
            Graphics canvasGraphics = Graphics.FromImage(canvasBitmap);
            try
            {
                // The canvas is cleared to clearcolor (transparent for forms) before the quality
                // settings are applied and drawing begins.
                canvasGraphics.CompositingMode = CompositingMode.SourceCopy;
                canvasGraphics.Clear(this.clearcolor);

                // inside is rendered
                PDFConverterBase.SetupGraphics(canvasGraphics, this.TextSmoothingMode, this.VectorSmoothingMode, this.ImageInterpolationMode);
                // Parse may replace canvasBitmap with a cropped bitmap through the ref parameter.
                this.Parse(ref canvasGraphics, ref canvasBitmap);
                // Second crop, for whole-page extraction with CropExtractionRectangle. Offsets are
                // measured from the rotated bounds bx0 and bx3, and each side is at least 1 px.
                // Example: an extraction equal to bounds 0..612 x 0..792 at rotation 0 gives
                // offsets 0 and 0.
                if (this.CropExtractionRectangle && this.IsExtractingWholePage())
                {
                    double extractionwidth = Math.Abs(this.extractionx1 - this.extractionx0) * this.coordinatescalex;
                    double extractionheight = Math.Abs(this.extractiony1 - this.extractiony0) * this.coordinatescaley;

                    int newextractionwidth = PDFCore.Utils.PDFUtils.PDFCoordinateRound(extractionwidth);
                    int newextractionheight = PDFCore.Utils.PDFUtils.PDFCoordinateRound(extractionheight);
                    if (newextractionwidth < 1)
                    {
                        newextractionwidth = 1;
                    }

                    if (newextractionheight < 1)
                    {
                        newextractionheight = 1;
                    }

                    Bitmap n = new Bitmap(newextractionwidth, newextractionheight);

                    double bx0 = Math.Abs(PDFCore.Utils.PDFUtils.Sind(this.AutoRotateAngle) * this.boundingy0) + Math.Abs(PDFCore.Utils.PDFUtils.Cosd(this.AutoRotateAngle) * this.boundingx0);
                    double bx1 = Math.Abs(PDFCore.Utils.PDFUtils.Sind(this.AutoRotateAngle) * this.boundingx0) + Math.Abs(PDFCore.Utils.PDFUtils.Cosd(this.AutoRotateAngle) * this.boundingy0);
                    double bx2 = Math.Abs(PDFCore.Utils.PDFUtils.Sind(this.AutoRotateAngle) * this.boundingy1) + Math.Abs(PDFCore.Utils.PDFUtils.Cosd(this.AutoRotateAngle) * this.boundingx1);
                    double bx3 = Math.Abs(PDFCore.Utils.PDFUtils.Sind(this.AutoRotateAngle) * this.boundingx1) + Math.Abs(PDFCore.Utils.PDFUtils.Cosd(this.AutoRotateAngle) * this.boundingy1);

                    int xoffseto = (int)Math.Abs(Math.Floor((this.extractionx0 - bx0) * this.coordinatescalex));
                    int yoffseto = (int)Math.Abs(Math.Floor(((bx3 - bx1) - (this.extractiony1 - bx1)) * this.coordinatescaley));

                    using (Graphics cg = Graphics.FromImage(n))
                    {
                        cg.DrawImageUnscaled(canvasBitmap, -1 * xoffseto, -1 * yoffseto);
                    }

                    PDFCore.Utils.PDFUtils.DisposeBitmap(ref canvasBitmap);
                    canvasBitmap = n;
                }

                // bitmapobj gets a copy, so encoding and disposing canvasBitmap below does not
                // affect it.
                this.bitmapobj = new Bitmap(canvasBitmap);
            }
            finally
            {
                canvasGraphics.Dispose();
            }

            MemoryStream s = new MemoryStream();
            // JPEG uses quality 85; any type not listed, such as PNG, goes to the PNG encoder.
            switch (this.imagetype)
            {
                case PDFCore.Utils.PDFUtils.ImageType.bmp:
                    canvasBitmap.Save(s, ImageFormat.Bmp);
                    break;
                case PDFCore.Utils.PDFUtils.ImageType.jpg:
                    ImageCodecInfo myImageCodecInfo = PDFCore.Utils.PDFUtils.GetEncoderInfo("image/jpeg");
                    EncoderParameters myEncoderParameters = new EncoderParameters(1);
                    myEncoderParameters.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, 85L);
                    canvasBitmap.Save(s, myImageCodecInfo, myEncoderParameters);
                    break;
                case PDFCore.Utils.PDFUtils.ImageType.gif:
                    canvasBitmap.Save(s, ImageFormat.Gif);
                    break;
                case PDFCore.Utils.PDFUtils.ImageType.tif:
                    canvasBitmap.Save(s, ImageFormat.Tiff);
                    break;
                default:
                    canvasBitmap.Save(s, ImageFormat.Png);
                    break;
            }

            PDFCore.Utils.PDFUtils.DisposeBitmap(ref canvasBitmap);

            return s.ToArray();
        }

        /// <summary>
        /// Implements the standard font lookup, based on font styles.
        /// Gets the preferred font styles from system fonts if possible.
        /// </summary>
        private FontFamily findInstalledFont(FontFamily[] ff, string font)
        {
            // font must be lowercase, because it is compared with each family's lowered name. If
            // none matches, the system's own lookup by that name is tried, and null is returned
            // when that throws ArgumentException.
            for (int i = 0; i < ff.Length; i++)
            {
                if (ff[i].GetName(0).ToLower() == font)
                {
                    return ff[i];
                }
            }

            // not installed under this name: the system's substitute for it (fontconfig's on Mono), if any
            try { return new FontFamily(font); } catch (ArgumentException) { return null; }
        }

        /// <summary>
        /// Draws a vector snapshot on the given canvas.
        /// </summary>
        private void DrawVector(PDFCore.Rendering.PDFRenderingSnapshot s, ref Graphics g)
        {
            // Forwards to the DrawVector overload that takes the snapshot by reference.
            this.DrawVector(ref s, ref g);
        }

        private double union(double b, double s)
        {
            // The union b + s - b*s, also the screen formula; for inputs in 0..1 the result stays
            // in 0..1. Example: 0.5 and 0.5 give 0.75.
            return b + s - (b * s);
        }

        /// <summary>
        /// This is a seperable blend mode for forming an alpha composite image
        /// where the destination is aggreagte alpha channel.
        /// The composition method is derived from treating alpha as the ar and applying
        /// the separable blend mode (screen/multiply etc).
        /// </summary>
        private Bitmap Composite(Bitmap b, Bitmap s, PDFCore.Rendering.PDFGraphicsState gs)
        {
            // Blends s into b in place, reading both bitmaps at the same pixel over b's size. The
            // result alpha is the union of the two alphas. Each channel mixes the backdrop with
            // the source by as/ao, and the source term is weighted by the backdrop alpha between
            // the plain source color and the screen of both colors. Example: backdrop (A 255, R 0)
            // and source (A 255, R 255) give R 255; a transparent source leaves the backdrop
            // unchanged.
            using (PDFCore.Utils.Bitmap32 bp = new PDFCore.Utils.Bitmap32(b))
            {
                using (PDFCore.Utils.Bitmap32 sp = new PDFCore.Utils.Bitmap32(s))
                {
                    for (int y = 0; y < b.Height; y++)
                    {
                        for (int x = 0; x < b.Width; x++)
                        {
                            bp.SetXY(x, y);
                            sp.SetXY(x, y);

                            ////seperable blend mode
                            double ar = (double)bp.A / 255.0d;
                            double as_ = (double)sp.A / 255.0d;

                            double ao = this.union(ar, as_);
                            bp.R = (byte)(((1.0d - (as_ / ao)) * ((double)bp.R / 255.0d) + (as_ / ao) * ((1.0d - ar) * ((double)sp.R / 255.0d) + ar * this.union((double)bp.R / 255.0d, (double)sp.R / 255.0d))) * 255.0d);
                            bp.G = (byte)(((1.0d - (as_ / ao)) * ((double)bp.G / 255.0d) + (as_ / ao) * ((1.0d - ar) * ((double)sp.G / 255.0d) + ar * this.union((double)bp.G / 255.0d, (double)sp.G / 255.0d))) * 255.0d);
                            bp.B = (byte)(((1.0d - (as_ / ao)) * ((double)bp.B / 255.0d) + (as_ / ao) * ((1.0d - ar) * ((double)sp.B / 255.0d) + ar * this.union((double)bp.B / 255.0d, (double)sp.B / 255.0d))) * 255.0d);
                            bp.A = (byte)(ao * 255.0d);
                        }
                    }
                }
            }

            return b;
        }

        /// <summary>
        /// Takes a vector, and rendering contex variables, then draws the tmpvector
        /// on the canvas provided by applying the current transformations.
        /// </summary>
        protected RectangleF[] DrawVector2(PDFCore.Rendering.PDFRenderingSnapshot current, Bitmap canvas, ref Graphics g)
        {
            List<RectangleF> m = new List<RectangleF>();

            // parsing stroke an fill and colorspace issues
            if (current.Content == "shading")
            {
                // A shading snapshot fills the last (innermost) clipping path with the shading's
                // brush and returns without stroking; with no clipping path nothing is drawn. The
                // padding is the bounding origin projected through the page rotation.
                double paddingY = Math.Abs(Math.Cos(PDFCore.Utils.PDFUtils.Deg2Rad(this.AutoRotateAngle))) * this.boundingy0
                    + Math.Abs(Math.Sin(PDFCore.Utils.PDFUtils.Deg2Rad(this.AutoRotateAngle))) * this.boundingx0;

                double paddingX = Math.Abs(Math.Sin(PDFCore.Utils.PDFUtils.Deg2Rad(this.AutoRotateAngle))) * this.boundingy0
                    + Math.Abs(Math.Cos(PDFCore.Utils.PDFUtils.Deg2Rad(this.AutoRotateAngle))) * this.boundingx0;

                GraphicsPath gp = null;
                if (current.GraphicsState.clippingpaths.Count > 0)
                {
                    gp = current.GraphicsState.clippingpaths[current.GraphicsState.clippingpaths.Count - 1];
                }

                if (gp != null)
                {
                    gp.FillMode = FillMode.Winding;
                    Brush shd = current.shading.getBrush(current.Start, this.coordinatescalex, this.coordinatescaley, this.Height, paddingX, paddingY, current.GraphicsState.SCN.A);

                    // need ot overwrite the clip to contain the shading operator's intersection
                    if (shd == null)
                    {
                        return null;
                    }

                    // With an ExtraClip, the path is first filled with the background brush, then
                    // the gradient is limited to the extra clip, and the previous clip is restored
                    // afterwards.
                    if (current.shading.ExtraClip != null)
                    {
                        g.FillPath(current.shading.Background, gp);
                        Region prevClip = g.Clip;
                        g.SetClip(current.shading.ExtraClip, CombineMode.Intersect);
                        g.FillPath(shd, gp);
                        g.Clip = prevClip;
                    }
                    else
                    {
                        g.FillPath(shd, gp);
                    }
                }

                return null;
            }

            // Converts the snapshot's path into device-space GDI+ fill and stroke paths using this
            // converter's bounds, scales, page height, rotation and offset.
            PDFCore.Rendering.PDFPath pth = PDFCore.Rendering.PDFVectorRendering.MakeDotNetVectors(ref current, this.boundingx0, this.boundingx1, this.boundingy0, this.boundingy1, this.coordinatescalex, this.coordinatescaley, this.Height, this.AutoRotateAngle, this.ExtraOffset);

            int lineorcolor = (int)current.VectorOperator & 1;

            // A fill happens when the operator has the even-odd or the nonzero fill bit; even-odd
            // maps to FillMode.Alternate and nonzero to Winding.
            if ((((current.VectorOperator & PDFCore.Utils.PDFUtils.VectorOperator.FillEvenOdd) == PDFCore.Utils.PDFUtils.VectorOperator.FillEvenOdd)) || ((current.VectorOperator & PDFCore.Utils.PDFUtils.VectorOperator.FillZero) == PDFCore.Utils.PDFUtils.VectorOperator.FillZero))
            {
                Brush f = null;
                // A pattern colorspace uses the name after the last '/' (for example "/Pattern/P0"
                // gives P0) to build the brush; any other colorspace fills with the solid fill
                // color scn.
                if (PDFCore.Utils.PDFUtils.StartsWith(current.GraphicsState.ncolorspace, "/Pattern"))
                {
                    string sh = current.GraphicsState.ncolorspace;
                    sh = sh.Substring(sh.LastIndexOf("/") + 1);
                    if (sh != "")
                    {
                        PDFCore.Imaging.PDFPatternColorspace pc = new PDFCore.Imaging.PDFPatternColorspace(sh, this.doc, current.Start, this);
                        f = pc.Brush(current.GraphicsState.scn, current.GraphicsState.SCN);
                    }
                    else
                    {
                        f = new SolidBrush(current.GraphicsState.scn);
                    }
                }
                else
                {
                    f = new SolidBrush(current.GraphicsState.scn);
                }

                if (((current.VectorOperator & PDFCore.Utils.PDFUtils.VectorOperator.FillEvenOdd) == PDFCore.Utils.PDFUtils.VectorOperator.FillEvenOdd))
                {
                    pth.fillpath.FillMode = FillMode.Alternate;
                }
                else
                {
                    pth.fillpath.FillMode = FillMode.Winding;
                }

                // turns out the correct way is to 'fill' the set white image as given by the clip and fill path operators.
                Bitmap vectorop = new Bitmap((int)Math.Truncate(g.VisibleClipBounds.Width), (int)Math.Truncate(g.VisibleClipBounds.Height), PixelFormat.Format32bppArgb);

                // The fill is painted onto a transparent bitmap the size of the visible clip
                // bounds, then blended into canvas by Composite. g is replaced by a Graphics on
                // the result, which is canvas itself, so later strokes draw there.
                Graphics vectoropg = Graphics.FromImage(vectorop);
                vectoropg.Clear(Color.FromArgb(0, 255, 255, 255));
                vectoropg.FillPath(f, pth.fillpath);

                Bitmap cdisp = Composite(canvas, vectorop, current.GraphicsState);

                g = Graphics.FromImage(cdisp);

                f.Dispose();
            }

            if ((current.VectorOperator & PDFCore.Utils.PDFUtils.VectorOperator.Stroke) == PDFCore.Utils.PDFUtils.VectorOperator.Stroke)
            {
                // The stroke width in pixels is linewidth * ScaleFactor * the mean of the start
                // matrix's scales; below 1 px it is recomputed with 0.511 in place of linewidth.
                // Example: linewidth 0.2, ScaleFactor 2 and scales 1 give 0.4, which is replaced
                // by 1.022.
                double linethickness = (current.GraphicsState.linewidth * this.ScaleFactor * ((current.Start.HScale + current.Start.VScale) / 2));

                // if the line thickness is too small, reduce to minimum of 1pixel wide
                if (linethickness < 1)
                {
                    linethickness = 0.511f * this.ScaleFactor * ((current.Start.HScale + current.Start.VScale) / 2);
                }

                Pen p = new Pen(current.GraphicsState.SCN, (float)linethickness);
                // PDF cap styles 0 (butt), 1 (round) and 2 (projecting square) map to GDI+ caps;
                // other values keep the pen's defaults.
                switch (current.GraphicsState.linecap)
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
                    default:
                        // nothing happens
                        break;
                }

                // Join 0 is miter, clipped at miterlimit scaled by the mean coordinate scale when
                // a limit is set (-1 means none); 1 is round; 2 is bevel, which also resets both
                // caps to flat.
                switch (current.GraphicsState.linejoin)
                {
                    case 0:
                        if (current.GraphicsState.miterlimit != -1)
                        {
                            p.LineJoin = LineJoin.MiterClipped;
                            p.MiterLimit = (float)(current.GraphicsState.miterlimit * ((this.coordinatescalex + this.coordinatescaley) / 2));
                        }
                        else
                        {
                            p.LineJoin = LineJoin.Miter;
                        }

                        break;
                    case 1:
                        p.LineJoin = LineJoin.Round;
                        break;
                    case 2:
                        p.LineJoin = LineJoin.Bevel;
                        p.EndCap = LineCap.Flat;
                        p.StartCap = LineCap.Flat;
                        break;
                    default:
                        // nothing happens
                        break;
                }

                // The last linedash element is the dash phase and the rest are lengths. GDI+
                // measures dashes in pen widths, so each length is divided by linewidth, or by
                // 0.511 when the width is below 0.6. Example: linedash [6 3 0] with linewidth 3
                // gives the pattern [2 1] and offset 0.
                if (current.GraphicsState.linedash != null && current.GraphicsState.linedash.Length > 1)
                {
                    p.DashStyle = DashStyle.Custom;
                    float[] tmpdp = current.GraphicsState.linedash;
                    float[] dp = new float[tmpdp.Length - 1];
                    float denom = (float)current.GraphicsState.linewidth;
                    if (denom < 0.6f)
                    {
                        denom = 0.511f;
                    }

                    for (int i = 0; i < dp.Length; i++)
                    {
                        dp[i] = tmpdp[i] / denom;
                    }

                    p.DashOffset = (float)(tmpdp[tmpdp.Length - 1] / (float)denom);
                    // A zero first dash in a two-entry pattern takes the gap length, so [0 4]
                    // becomes [4 4]. An odd count is repeated once to make on/off pairs, so [3]
                    // becomes [3 3].
                    if (dp[0] == 0 && dp.Length == 2)
                    {
                        dp[0] = dp[1] * 1.0f;
                    }

                    if (dp.Length % 2 == 1)
                    {
                        float[] ddp = new float[dp.Length * 2];
                        Array.Copy(dp, 0, ddp, 0, dp.Length);
                        Array.Copy(dp, 0, ddp, dp.Length, dp.Length);
                        dp = ddp;
                    }

                    p.DashPattern = dp;
                }
                else
                {
                    // Without a dash array the pen is solid: setting DashStyle.Solid after the
                    // pattern overrides it.
                    p.DashPattern = new float[] { 16600000f, 0.0001f };
                    p.DashStyle = DashStyle.Solid;
                }

                try
                {
                    // A GDI+ exception here skips only this stroke; the pen is still disposed.
                    g.DrawPath(p, pth.strokepath);
                }
                catch
                {
                }

                p.Dispose();
            }

            pth.Dispose();
            return null;
        }

        /// <summary>
        /// Takes an image and its parameters given by the PDFRenderingSnapshot and draws it on
        /// the canvas given.
        /// </summary>
        private void DrawImage(PDFCore.Rendering.PDFRenderingSnapshot current, ref Graphics g)
        {
            this.DrawImage(current, ref g, false, default(Rectangle));
        }

        /// <summary>
        /// Gets the bitmap (the form image, a cached or newly decoded inline image, or a decoded
        /// XObject image with its masks applied) and converts the snapshot's corners to pixels. It
        /// then draws onto the parallelogram given by those corners or, when fitIntoGivenRectangle
        /// is true, stretches the bitmap into rectToFitInto. Decoding failures are rethrown as
        /// ImageFormatException.
        /// </summary>
        private void DrawImage(PDFCore.Rendering.PDFRenderingSnapshot current, ref Graphics g, bool fitIntoGivenRectangle, Rectangle rectToFitInto)
        {
            PDFConverterBase.SetupGraphics(g, this.TextSmoothingMode, this.VectorSmoothingMode, this.ImageInterpolationMode);

            // cp holds four corners; indices 0, 1 and 3 serve as upper-left, upper-right and
            // lower-left for the parallelogram form of DrawImage.
            PDFCore.Core.PointD[] cp = this.CalculateImageBoundaries(current);

            Bitmap tmpimg;
            if (current.isformimage)
            {
                tmpimg = current.formimage;
            }
            else
            {
                PDFObject imageObj = current.GetImageObject(this.doc);

                Bitmap tmpbmp = null;
                try
                {
                    if (current.IsImageInline)
                    {
                        // Inline images are keyed by the first four bytes of the MD5 of their raw
                        // data, read as an int. A hit draws a copy of the cached bitmap; a miss
                        // decodes the image and stores a copy.
                        MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
                        int checksum = BitConverter.ToInt32(md5.ComputeHash(imageObj.Data), 0);
                        Bitmap cacheimage = (Bitmap)this.inlineImages[checksum];
                        if (cacheimage != null)
                        {
                            tmpbmp = new Bitmap(cacheimage);
                        }
                        else
                        {
                            tmpbmp = PDFCore.Imaging.PDFImageDecoder.ImageDecode(imageObj, this.doc);
                            if (tmpbmp == null)
                            {
                                return;
                            }

                            this.inlineImages[checksum] = new Bitmap(tmpbmp);
                        }

                        // With auto-rotation on, the corners of an inline image are turned back by
                        // -AutoRotateAngle about Width x Height.
                        if (this.autoRotate)
                        {
                            for (int i = 0; i < cp.Length; i++)
                            {
                                PDFCore.Rendering.PDFMatrix mat = new PDFCore.Rendering.PDFMatrix();
                                mat[2, 0] = cp[i].X;
                                mat[2, 1] = cp[i].Y;

                                // rotate pos of text
                                mat = mat.PageRotate(this.Width, this.Height, -this.AutoRotateAngle);
                                cp[i].X = mat[2, 0];
                                cp[i].Y = mat[2, 1];
                            }
                        }
                    }
                    else
                    {
                        tmpbmp = PDFCore.Imaging.PDFImageDecoder.ImageDecode(imageObj, this.doc);
                    }

                    // check for a transparency mask to apply
                    if (tmpbmp == null)
                    {
                        return;
                    }

                    // DoMasks applies the image dictionary's mask entries to tmpbmp, which it
                    // receives by ref and may replace.
                    PDFCore.Imaging.PDFImageDecoder.DoMasks(imageObj.Dictionary, this.doc, ref tmpbmp, current);
                    tmpimg = tmpbmp;
                }
                catch (Exception e)
                {
                    throw new PDFCore.Utils.ImageFormatException(e.Message, e);
                }
            }

            // Corners are scaled to pixels and rounded, and ExtraOffset shifts y.
            for (int i = 0; i < 4; i++)
            {
                cp[i].X = PDFCore.Utils.PDFUtils.PDFCoordinateRound(cp[i].X * this.coordinatescalex);
                cp[i].Y = PDFCore.Utils.PDFUtils.PDFCoordinateRound((cp[i].Y * this.coordinatescaley) + this.ExtraOffset);
            }

            if (!fitIntoGivenRectangle)
            {
                try
                {
                    // upscaled images are drawn with nearest neighbour interpolation,
                    // except when rendering for OCR
                    bool usedrawimage = RenderingPurpose != RenderingPurpose.OCR && ((cp[1].X - cp[0].X - tmpimg.Width > 1) || (cp[3].Y - cp[1].Y - tmpimg.Height > 1));
                    // GDI+ refuses a flat parallelogram with an exception; libgdiplus aborts the process instead
                    if ((cp[1].X - cp[0].X) * (cp[3].Y - cp[0].Y) == (cp[1].Y - cp[0].Y) * (cp[3].X - cp[0].X)) throw new ArgumentException("empty image area");
                    // usedrawimage is true when the target is more than 1 px wider or taller than
                    // the bitmap; a 10 x 10 image drawn at 40 x 40 px then uses nearest neighbour,
                    // and the previous mode is restored afterwards. The collinearity test before
                    // it throws for corners with zero area, and the surrounding catch then skips
                    // the image.
                    if (usedrawimage)
                    {
                        InterpolationMode im = g.InterpolationMode;
                        g.InterpolationMode = InterpolationMode.NearestNeighbor;
                        g.DrawImage(tmpimg, new PointF[] { cp[0].GetPointF(), cp[1].GetPointF(), cp[3].GetPointF() });
                        g.InterpolationMode = im;
                    }
                    else
                    {
                        // Otherwise the full source rectangle is drawn with tiled wrap mode, which
                        // controls how GDI+ samples beyond the image edge while interpolating.
                        ImageAttributes iA = new ImageAttributes();
                        iA.SetWrapMode(WrapMode.Tile);
                        g.DrawImage(
                            tmpimg,
                            new PointF[] { cp[0].GetPointF(), cp[1].GetPointF(), cp[3].GetPointF() },
                            new RectangleF(0, 0, tmpimg.Width, tmpimg.Height),
                            GraphicsUnit.Pixel,
                            iA);
                    }
                }
                catch (Exception)
                {
                }
            }
            else
            {
                // Fitted drawing ignores the corner points and has no exception handler.
                g.DrawImage(tmpimg, rectToFitInto);
            }

            // The drawn bitmap is disposed afterwards, and for form snapshots that bitmap is the
            // snapshot's formimage.
            PDFCore.Utils.PDFUtils.DisposeBitmap(ref tmpimg);
        }

        /// <summary>
        /// Called from inside graphicscommand parser,
        /// renders the text on the canvas provided using the data
        /// provided by the snapshot.
        /// </summary>
        private void DrawText(PDFCore.Rendering.PDFRenderingSnapshot current, ref Graphics g)
        {
            // A snapshot without text only draws its control marker (checkbox, radio or list
            // value).
            if (current.ContentLength == 0)
            {
                // maybe this is a checkbox or something else - resulting in empty text.
                if (current.IsControlSourceType)
                {
                    this.DrawControl(current, ref g);
                }

                return;
            }

            // With CheckPDFA on, each font used by text that is not invisible is recorded once by
            // Id.
            if (this.doc.CheckPDFA && current.TextState.Tr != 3 && !this.displayedFonts.ContainsKey(current.Font.Id))
            {
                this.displayedFonts.Add(current.Font.Id, current.Font);
            }

            // Skips invisible text: mode 3, or modes 0, 1 and 2 when the colors they need (fill
            // for 0, stroke for 1, both for 2) are fully transparent. Modes 4 to 7 carry on
            // because they add to the clip.
            if (current.TextState.Tr == 3 ||
                (current.TextState.Tr == 0 && current.GraphicsState.scn.A == 0) ||
                (current.TextState.Tr == 1 && current.GraphicsState.SCN.A == 0) ||
                (current.TextState.Tr == 2 && current.GraphicsState.scn.A == 0 && current.GraphicsState.SCN.A == 0))
            {
                return;
            }

            PDFConverterBase.SetupGraphics(g, this.TextSmoothingMode, this.VectorSmoothingMode, this.ImageInterpolationMode);

            // text fields get a white background
            if (current.SourceType == PDFCore.Rendering.SnapshotSourceType.PDFControlTextField)
            {
                // Text-field snapshots get a white polygon behind the text. The field, text
                // included, is skipped when corners 0, 1 and 3 all lie beyond the same side of the
                // page.
                PDFCore.Core.PointD[] cp = this.CalculateSnapshotControlBoundaries(current);
                if ((cp[0].X < 0 && cp[1].X < 0 && cp[3].X < 0) ||
                   (cp[0].X > this.Width && cp[1].X > this.Width && cp[3].X > this.Width) ||
                   (cp[0].Y < 0 && cp[1].Y < 0 && cp[3].Y < 0) ||
                   (cp[0].Y > this.Height && cp[1].Y > this.Height && cp[3].Y > this.Height))
                {
                    return;
                }

                for (int i = 0; i < 4; i++)
                {
                    cp[i].X = PDFCore.Utils.PDFUtils.PDFCoordinateRound(cp[i].X * this.coordinatescalex);
                    cp[i].Y = PDFCore.Utils.PDFUtils.PDFCoordinateRound((cp[i].Y * this.coordinatescaley) + this.ExtraOffset);
                }

                SolidBrush background = new SolidBrush(Color.White);
                g.FillPolygon(background, new PointF[] { cp[0].GetPointF(), cp[1].GetPointF(), cp[2].GetPointF(), cp[3].GetPointF() });
            }

            FontFamily ffm = null;
            string addstyle = "";
            // In the face selection below, ffm is a GDI+ family used only to find a font file, cff
            // is the FreeType face that renders the glyphs, and useinstalledsubsitute makes glyph
            // codes come from the raw encoded bytes.
            SharpFont.Library flib = new SharpFont.Library();
            SharpFont.Face cff = null;
            double imgfontheight = 0.0d; double extrafontwidth = 0.0d; double imgfontwidth = 0.0d; double theight = 0.0d; double tadjust = 0.0d;
            int fontfileid = 0;
            bool useinstalledsubsitute = false;
            string basefontname = "";

            fontfileid = current.Font.getFontFileID();

            double fontoverlap = 1.0d;

            // Multiple-master Type 1 fonts get an overlap factor from the number parsed out of the
            // name: mm / 999 / 0.5, raised to 0.25 when below 1 and to 0.4 otherwise. Example: mm
            // 400 gives 0.8008, then about 0.946. Names containing either of two family markers
            // also get a fixed installed family and a further factor.
            if (current.Font.Type == PDFCore.Font.FontType.MMType1)
            {
                int wv;
                int mm;
                PDFCore.Utils.PDFUtils.MMType1NameParse(current.Font.BaseFontName, out wv, out mm);

                fontoverlap = (double)mm / (double)999 / 0.5d;
                if (fontoverlap < 1)
                {
                    fontoverlap = Math.Pow(fontoverlap, 0.25d);
                }
                else
                {
                    fontoverlap = Math.Pow(fontoverlap, 0.4d);
                }

                if (current.Font.BaseFontName.IndexOf("Minion") > -1)
                {
                    ffm = this.findInstalledFont(this.fontcache.installedfonts.Families, "times new roman");
                    fontoverlap = fontoverlap * 0.85d;
                }
                else if (current.Font.BaseFontName.IndexOf("Myriad") > -1)
                {
                    ffm = this.findInstalledFont(this.fontcache.installedfonts.Families, "arial");
                    fontoverlap = fontoverlap * 0.75d;
                }
            }

            // Base-14 fonts without an embedded file: when the bundled base-14 faces are available
            // and system fonts are not preferred, a bundled face is used and cached by font Id.
            // Otherwise, or when nothing was found, style words and a family keyword in the name
            // pick an installed family.
            if (current.Font.isBase14Font && fontfileid < 0)
            {
                string lowerb = PDFCore.Font.Base14Fonts.translate(current.Font.BaseFontName).ToLower();

                // use the embedded base14 fonts as a substitute
                if (ExternalDLLs.isBase14Available() && !this.UseSystemFontsForBase14)
                {
                    if (flib == null)
                    {
                        flib = new SharpFont.Library();
                    }

                    if (!this.fontcache.FreeTypeCache.HasFont(current.Font.Id))
                    {
                        byte[] inMemoryData = PDFCore.Font.Base14Loader.Get(lowerb);
                        SharpFont.Face face = new SharpFont.Face(flib, inMemoryData, 0);
                        this.fontcache.FreeTypeCache.Add(current.Font.Id, face);
                    }

                    cff = this.fontcache.FreeTypeCache.GetFont(current.Font.Id);

                    useinstalledsubsitute = true;
                }

                if (this.UseSystemFontsForBase14 || (ffm == null && cff == null))
                {
                    // find base14/postscript styling options for any potential match of a
                    // font in the installed font list.
                    if (PDFCore.Utils.PDFUtils.FastIndexOf(lowerb, "bold") > -1)
                    {
                        addstyle += "bold";
                    }

                    if (PDFCore.Utils.PDFUtils.FastIndexOf(lowerb, "oblique") > -1 || PDFCore.Utils.PDFUtils.FastIndexOf(lowerb, "italic") > -1)
                    {
                        addstyle += "italic";
                    }

                    if (PDFCore.Utils.PDFUtils.FastIndexOf(lowerb, "symbol") > -1)
                    {
                        ffm = this.findInstalledFont(this.fontcache.installedfonts.Families, "symbol");
                    }
                    else if (PDFCore.Utils.PDFUtils.FastIndexOf(lowerb, "helvetica") > -1)
                    {
                        ffm = this.findInstalledFont(this.fontcache.installedfonts.Families, "arial");
                    }
                    else if (PDFCore.Utils.PDFUtils.FastIndexOf(lowerb, "times") > -1)
                    {
                        ffm = this.findInstalledFont(this.fontcache.installedfonts.Families, "times new roman");
                    }
                    else if (PDFCore.Utils.PDFUtils.FastIndexOf(lowerb, "courier") > -1)
                    {
                        ffm = this.findInstalledFont(this.fontcache.installedfonts.Families, "courier new");
                    }
                    else if (PDFCore.Utils.PDFUtils.FastIndexOf(lowerb, "zapf") > -1)
                    {
                        ffm = this.findInstalledFont(this.fontcache.installedfonts.Families, "wingdings");
                    }
                }

                // basefontname is the lowered translated name without its first character; when it
                // is non-empty, the glyph loop treats the font as TrueType.
                basefontname = lowerb.Substring(1);
            }
            else
            {
                basefontname = "";

                // Embedded font file: the FreeType face is loaded from the file bytes once per
                // file id and shared through the cache. Under PDF/A checking, a face that FreeType
                // cannot load marks the document as failing and records the font type.
                if (fontfileid > 0)
                {
                    PDFCore.Font.FontType fontcheck = current.Font.Type;
                    if (fontcheck == PDFCore.Font.FontType.Type0)
                    {
                        if (current.Font.DescendantFont != null)
                        {
                            fontcheck = current.Font.DescendantFont.Type;
                        }
                    }

                    if (ffm == null)
                    {
                        try
                        {
                            if (flib == null)
                            {
                                flib = new SharpFont.Library();
                            }

                            if (!this.fontcache.FreeTypeCache.HasFont(fontfileid))
                            {
                                SharpFont.Face face = new SharpFont.Face(flib, current.Font.getFontFile(), 0);
                                this.fontcache.FreeTypeCache.Add(fontfileid, face);
                            }

                            cff = this.fontcache.FreeTypeCache.GetFont(fontfileid);
                            useinstalledsubsitute = true;
                        }
                        catch (Exception ex)
                        {
                            if (this.doc.CheckPDFA)
                            {
                                if (PDFCore.Utils.PDFUtils.StartsWith(ex.Message, "Cannot load face:") || ex.Message == "FreeType error: Unknown file format.")
                                {
                                    // PDF/A error
                                    this.doc.PDFA = false;
                                    this.doc.PDFA_Errors_Add(String.Format(PDFCore.Utils.PDFAErrorMsg.EmbeddedFontIsDamaged, fontcheck.ToString()));
                                }
                            }
                        }
                    }
                }

                // Still no face: substitute by name. The leading '/' and a subset prefix up to '+'
                // are removed, the base is cut at ',', '-' or '~', and the text after ',' or '-'
                // becomes the style. Example: /ABCDEF+Sample-BoldItalic gives the base sample and
                // the style bolditalic.
                if (cff == null)
                {
                    // if nothing is found try a font substitution:
                    if (ffm == null && current.Font.BaseFontName != null)
                    {
                        string bfn = current.Font.BaseFontName;
                        if (PDFCore.Utils.PDFUtils.FastIndexOf(bfn.ToLower(), "courier") > -1)
                        {
                            bfn = bfn ?? "";
                        }

                        if (PDFCore.Utils.PDFUtils.StartsWith(bfn, '/'))
                        {
                            bfn = bfn.Substring(1);
                        }

                        bfn = bfn.Substring(bfn.IndexOf('+') + 1);

                        string fontbase = bfn.Replace(" ", "").ToLower();
                        if (fontbase.IndexOf(',') > -1)
                        {
                            fontbase = fontbase.Substring(0, fontbase.IndexOf(','));
                            addstyle = bfn.Substring(bfn.IndexOf(',') + 1).ToLower();
                        }

                        if (fontbase.IndexOf('-') > -1)
                        {
                            fontbase = fontbase.Substring(0, fontbase.IndexOf('-'));
                            addstyle = bfn.Substring(bfn.IndexOf('-') + 1).ToLower();
                        }

                        if (fontbase.IndexOf('~') > -1)
                        {
                            fontbase = fontbase.Substring(0, fontbase.IndexOf('~'));
                        }

                        // The condensed form of one base-14 family is sent to a fixed narrow
                        // installed family, and a name containing the fixed-pitch base-14 family
                        // word is cut down to that word.
                        if (PDFCore.Utils.PDFUtils.FastIndexOf(fontbase, "helvetica") > -1 && PDFCore.Utils.PDFUtils.FastIndexOf(addstyle, "condensed") > -1)
                        {
                            fontbase = "arial";
                            addstyle = "narrow";
                        }

                        if (PDFCore.Utils.PDFUtils.FastIndexOf(fontbase, "courier") > -1)
                        {
                            fontbase = "courier";
                        }

                        // The family lookup stops at the first hit and tries, in order: names
                        // containing the base, then the same with mt and md removed (both only
                        // with an embedded file id); an exact name; names containing both base and
                        // style; names containing the base; and a family name the base starts
                        // with. Names are lowered and spaces removed before comparing.
                        if (fontfileid > 0)
                        {
                            foreach (FontFamily fnt in this.fontcache.installedfonts.Families)
                            {
                                string ffname = fnt.GetName(0).ToLower();
                                ffname = ffname.Replace(" ", "");
                                if (PDFCore.Utils.PDFUtils.FastIndexOf(ffname, fontbase) > -1)
                                {
                                    ffm = fnt;
                                    break;
                                }
                            }

                            if (ffm == null)
                            {
                                foreach (FontFamily fnt in this.fontcache.installedfonts.Families)
                                {
                                    string ffname = fnt.GetName(0).ToLower();
                                    ffname = ffname.Replace(" ", "");
                                    if (PDFCore.Utils.PDFUtils.FastIndexOf(ffname.Replace("mt", "").Replace("md", ""), fontbase.Replace("mt", "").Replace("md", "")) > -1)
                                    {
                                        ffm = fnt;
                                        break;
                                    }
                                }
                            }
                        }

                        if (ffm == null)
                        {
                            foreach (FontFamily fnt in this.fontcache.installedfonts.Families)
                            {
                                string ffname = fnt.GetName(0).ToLower();
                                ffname = ffname.Replace(" ", "");
                                if (ffname == fontbase)
                                {
                                    ffm = fnt;
                                    break;
                                }
                            }
                        }

                        if (ffm == null)
                        {
                            foreach (FontFamily fnt in this.fontcache.installedfonts.Families)
                            {
                                string ffname = fnt.GetName(0).ToLower();
                                ffname = ffname.Replace(" ", "");
                                if (PDFCore.Utils.PDFUtils.FastIndexOf(ffname, fontbase) > -1 && PDFCore.Utils.PDFUtils.FastIndexOf(ffname, addstyle) > -1)
                                {
                                    ffm = fnt;
                                    break;
                                }
                            }
                        }

                        if (ffm == null)
                        {
                            foreach (FontFamily fnt in this.fontcache.installedfonts.Families)
                            {
                                string ffname = fnt.GetName(0).ToLower();
                                ffname = ffname.Replace(" ", "");
                                if (PDFCore.Utils.PDFUtils.FastIndexOf(ffname, fontbase) > -1)
                                {
                                    ffm = fnt;
                                    break;
                                }
                            }
                        }

                        if (ffm == null)
                        {
                            foreach (FontFamily fnt in this.fontcache.installedfonts.Families)
                            {
                                string ffname = fnt.GetName(0).ToLower();
                                ffname = ffname.Replace(" ", "");
                                if (ffname != "" && fontbase.StartsWith(ffname))
                                {
                                    ffm = fnt;
                                    break;
                                }
                            }
                        }
                    }

                    // Still nothing: with bundled base-14 fonts, basefontname is set to a fixed
                    // base-14 name and the substitute path is used; otherwise a fixed installed
                    // family is chosen.
                    if (ffm == null)
                    {
                        if (ExternalDLLs.isBase14Available())
                        {
                            useinstalledsubsitute = true;
                            basefontname = "Helvetica";
                        }
                        else
                        {
                            ffm = this.findInstalledFont(this.fontcache.installedfonts.Families, "arial");
                        }
                    }

                    if (flib == null)
                    {
                        flib = new SharpFont.Library();
                    }

                    // A substitute face is cached under the font Id. It comes from the system file
                    // for the family, with bold and italic taken from the style text, or from an
                    // embedded resource font of matching weight and slant when no file name is
                    // found. A file name that does not exist raises PDFException.
                    if (!this.fontcache.FreeTypeCache.HasFont(current.Font.Id))
                    {
                        bool fontbold = PDFCore.Utils.PDFUtils.FastIndexOf(addstyle, "bold") > -1 ? true : false;
                        bool fontitalics = PDFCore.Utils.PDFUtils.FastIndexOf(addstyle, "italic") > -1 ? true : false;
                        string fileName = ffm == null ? "" : PDFCore.Utils.PDFUtils.GetSystemFontFileName(ffm.Name, fontbold, fontitalics);
                        SharpFont.Face face = null;

                        // no system font file found: use the embedded Roboto fonts
                        if (fileName == "")
                        {
                            var roboto = "";

                            if (fontbold && fontitalics)
                            {
                                roboto = ".Roboto-BoldItalic.ttf";
                            }
                            else if (fontbold)
                            {
                                roboto = ".Roboto-Bold.ttf";
                            }
                            else if (fontitalics)
                            {
                                roboto = ".Roboto-Italic.ttf";
                            }
                            else
                            {
                                roboto = ".Roboto-Regular.ttf";
                            }

                            string assemblyname = Assembly.GetExecutingAssembly().GetName().Name;
                            byte[] bytes = PDFCore.Utils.PDFUtils.LoadResourceFile(assemblyname + roboto);
                            face = new SharpFont.Face(flib, bytes, 0);
                        }
                        else if (File.Exists(fileName))
                        {
                            face = new SharpFont.Face(flib, fileName, 0);
                        }
                        else
                        {
                            throw new PDFCore.Utils.PDFException(String.Format("font file {0} not found", fileName));
                        }

                        this.fontcache.FreeTypeCache.Add(current.Font.Id, face);
                    }

                    cff = this.fontcache.FreeTypeCache.GetFont(current.Font.Id);
                }
            }

            // getFontScale gives the pixel size along x (theight) and along y (imgfontheight);
            // tadjust is their ratio and is used for the vertical character size. Example: 12 px
            // by 24 px gives tadjust 2.
            this.getFontScale(current, out theight, out imgfontheight);
            extrafontwidth = theight;
            tadjust = imgfontheight / theight;
            imgfontwidth = 1.0d;

            FontStyle fs = System.Drawing.FontStyle.Regular;
            // Fallback when there is still no FreeType face: the style comes from the font flags,
            // is overridden by style words, and is adjusted to a style the family has. A face is
            // then loaded from the system file and sized to the font height at 96 dpi.
            if (cff == null)
            {
                foreach (PDFCore.Utils.PDFUtils.FontFlag ff in Enum.GetValues(typeof(PDFCore.Utils.PDFUtils.FontFlag)))
                {
                    if (PDFCore.Utils.PDFUtils.HasFlag(current.Font, ff))
                    {
                        if (ff == PDFCore.Utils.PDFUtils.FontFlag.ForceBold)
                        {
                            fs = fs | System.Drawing.FontStyle.Bold;
                        }

                        if (ff == PDFCore.Utils.PDFUtils.FontFlag.Italic)
                        {
                            fs = fs | System.Drawing.FontStyle.Italic;
                        }
                    }
                }

                if (PDFCore.Utils.PDFUtils.FastIndexOf(addstyle, "bold") > -1 && PDFCore.Utils.PDFUtils.FastIndexOf(addstyle, "italic") > -1)
                {
                    fs = System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic;
                }
                else if (PDFCore.Utils.PDFUtils.FastIndexOf(addstyle, "bold") > -1)
                {
                    fs = System.Drawing.FontStyle.Bold;
                }
                else if (PDFCore.Utils.PDFUtils.FastIndexOf(addstyle, "italic") > -1)
                {
                    fs = System.Drawing.FontStyle.Italic;
                }

                if (!ffm.IsStyleAvailable(fs) && ffm.IsStyleAvailable(System.Drawing.FontStyle.Bold))
                {
                    fs = System.Drawing.FontStyle.Bold;
                }

                if (!ffm.IsStyleAvailable(fs) && ffm.IsStyleAvailable(System.Drawing.FontStyle.Italic))
                {
                    fs = System.Drawing.FontStyle.Italic;
                }

                if (!ffm.IsStyleAvailable(fs) && ffm.IsStyleAvailable(System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic))
                {
                    fs = System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic;
                }

                if (flib == null)
                {
                    flib = new SharpFont.Library();
                }

                if (!this.fontcache.FreeTypeCache.HasFont(current.Font.Id))
                {
                    string filename = PDFCore.Utils.PDFUtils.GetSystemFontFileName(ffm.Name, (fs & FontStyle.Bold) == FontStyle.Bold, (fs & FontStyle.Italic) == FontStyle.Italic);
                    SharpFont.Face face = new SharpFont.Face(flib, filename, 0);

                    // create face according to height.
                    int hh = (int)extrafontwidth;
                    face.SetCharSize((SharpFont.Fixed26Dot6)0, (SharpFont.Fixed26Dot6)hh, 0, 96);

                    this.fontcache.FreeTypeCache.Add(current.Font.Id, face);
                }

                cff = this.fontcache.FreeTypeCache.GetFont(current.Font.Id);
            }

            PDFCore.Rendering.PDFMatrix currentmatrix = current.Start.newCopy();

            // The font matrix is folded into the glyph matrix only when both diagonal entries are
            // ±1; scaled font matrices are left out.
            if (Math.Abs(current.Font.fontmatrix[0, 0]) == 1 && Math.Abs(current.Font.fontmatrix[1, 1]) == 1)
            {
                currentmatrix = current.Font.fontmatrix * currentmatrix;
            }

            // A negative font size is drawn with both axes flipped, which turns the glyphs by 180
            // degrees.
            if (current.TextState.Tfs < 0)
            {
                PDFCore.Rendering.PDFMatrix flipy = new PDFCore.Rendering.PDFMatrix();
                flipy[0, 0] = -1;
                flipy[0, 1] = 0;
                flipy[1, 0] = 0;
                flipy[1, 1] = -1;
                currentmatrix = flipy * currentmatrix;
            }

            double currenty = 0;
            double currentx = 0;

            /*
             * text rendering modes, (pg 402 pdfReference 1.7)
             * 0 Fill text
             * 1 Stroke text
             * 2 Fill, then stroke text
             * 3 Neither fill nor stroke text (invisible)
             * 4 Fill text and add to path for clipping
             * 5 Stroke text and add to path for clipping
             * 6 Fill, then stroke text and add to path for clipping
             * 7 Add text to path for clipping
             */
            uint startchar = (uint)((current.Font.FirstChar == -1) ? 0 : current.Font.FirstChar - 1);
            // One pass per glyph: find the character, advance the text matrix, look up a FreeType
            // glyph by font type, draw it or add it to the text clip, then apply Tc and the TJ
            // adjustment. rm keeps the glyph's origin from before the advance.
            for (int i = 0; i < current.stringwidths.Count; i++)
            {
                // With a FreeType face from an embedded or substitute file, the raw code byte is
                // used; otherwise the decoded content character.
                char c = useinstalledsubsitute ? System.Convert.ToChar(current.encodedbytes[i]) : current.ContentAsStringBuilder[i];
                PDFCore.Rendering.PDFMatrix rm = currentmatrix.newCopy();

                // A width of -1 counts as zero, and negative horizontal scaling advances the other
                // way. Tc is subtracted here and applied again after drawing.
                double widthTj = (current.stringwidths[i] == -1) ? 0 : Math.Abs(current.stringwidths[i]);

                if (current.TextState.Th < 0)
                {
                    currentmatrix = currentmatrix.updateMatrix(-widthTj - current.TextState.Tc * 1);
                }
                else
                {
                    currentmatrix = currentmatrix.updateMatrix(widthTj - current.TextState.Tc * 1);
                }

                // A Type0 font is handled by its descendant's type, and startchar follows the
                // descendant's FirstChar - 1 (0 when FirstChar is -1 or there is no descendant).
                PDFCore.Font.FontType ft = current.Font.Type;
                if (ft == PDFCore.Font.FontType.Type0)
                {
                    if (current.Font.DescendantFont != null)
                    {
                        ft = current.Font.DescendantFont.Type;
                        startchar = (uint)((current.Font.DescendantFont.FirstChar == -1) ? 0 : current.Font.DescendantFont.FirstChar - 1);
                    }
                    else
                    {
                        startchar = 0;
                    }
                }

                // a substituted font is always handled as a truetype font
                if (basefontname.Length > 0)
                {
                    ft = PDFCore.Font.FontType.TrueType;
                }

                // For CID fonts with two bytes per glyph, the pair is read as big-endian UTF-16,
                // so 0x00 0x41 gives 'A'.
                if (ft == PDFCore.Font.FontType.CIDFontType2 || ft == PDFCore.Font.FontType.CIDFontType0)
                {
                    if ((current.stringwidths.Count * 2 == current.encodedbytes.Count))
                    {
                        byte[] asbytes = new byte[] { current.encodedbytes[i * 2], current.encodedbytes[(i * 2) + 1] };
                        c = Encoding.BigEndianUnicode.GetString(asbytes)[0];
                    }
                }

                SharpFont.GlyphSlot charglyph = null;

                // Type 3: the glyph's CharProcs stream, found through the Differences name for the
                // code, is parsed as a small content stream with empty resources. The font matrix
                // is scaled by size and horizontal scaling and placed at rm, and each resulting
                // snapshot is drawn recursively under its clip.
                if (ft == PDFCore.Font.FontType.Type3)
                {
                    // Type3 Font Specific processing
                    if (current.Font.DifferencesNames[Convert.ToInt32(current.encodedbytes[i])] != null)
                    {
                        int pid = (int)current.Font.CharProcs[current.Font.DifferencesNames[Convert.ToInt32(current.encodedbytes[i])]];

                        List<PDFCore.Rendering.PDFRenderingSnapshot> s = null;
                        PDFCore.Rendering.PDFContentStreamParser p = new PDFCore.Rendering.PDFContentStreamParser(this.unknownchar, false, this.AutoRotateAngle, this.OriginalWidth, this.OriginalHeight, this.Height, this.boundingx0, this.boundingx1, this.boundingy0, this.boundingy1, this.coordinatescalex, this.coordinatescaley, this.ExtraOffset);
                        PDFDictionary dict = new PDFDictionary("<</Resources <<>>>>");
                        dict.Add("/Contents", "[" + pid + " 0 obj]");

                        PDFCore.Rendering.PDFMatrix correct = current.Start.newCopy();

                        PDFCore.Rendering.PDFMatrix fmtrx = current.Font.fontmatrix.newCopy();
                        fmtrx[0, 0] = fmtrx[0, 0] * (current.TextState.Tfs * (current.TextState.Th / 100));
                        fmtrx[1, 1] = fmtrx[1, 1] * (current.TextState.Tfs);
                        correct = correct * fmtrx;

                        // For a font matrix that is not the identity, the glyph origin is rm plus
                        // the matrix translation; otherwise it is rm alone.
                        if (Math.Abs(fmtrx[0, 0]) != 1 || Math.Abs(fmtrx[1, 1]) != 1 || fmtrx[0, 1] != 0 || fmtrx[1, 0] != 0)
                        {
                            correct[2, 0] = fmtrx.X + rm.X;
                            correct[2, 1] = fmtrx.Y + rm.Y;
                        }
                        else
                        {
                            correct[2, 0] = rm.X;
                            correct[2, 1] = rm.Y;
                        }

                        p.type3font = true;
                        s = p.Parse(ref dict, ref this.doc, false, correct, current.GraphicsState.scn, current.GraphicsState.SCN, false, this.processEmbeddedForm);

                        Region prevclip = null;
                        foreach (PDFCore.Rendering.PDFRenderingSnapshot t in s)
                        {
                            prevclip = new Region(g.Clip.GetRegionData());
                            if (this.SetClipRegion(t, ref g))
                            {
                                if (!t.IsImage)
                                {
                                    this.DrawText(t, ref g);
                                }
                                else if (t.ImageID < 0)
                                {
                                    this.DrawVector(t, ref g);
                                }
                                else
                                {
                                    PDFCore.Rendering.PDFRenderingSnapshot tt = t.newCopy();
                                    this.DrawImage(tt, ref g);

                                    // Image glyphs on a mirrored or degenerate matrix move the pen
                                    // back by twice the TJ adjustment.
                                    if (currentmatrix[0, 0] * currentmatrix[1, 1] <= 0)
                                    {
                                        currentmatrix = currentmatrix.updateMatrix(-current.adjustments[i] * 2.0d);
                                    }
                                }

                                g.ResetTransform();
                                g.Clip = prevclip;
                            }
                        }
                    }
                }
                else if (ft != PDFCore.Font.FontType.CIDFontType0 && ft != PDFCore.Font.FontType.CIDFontType2 && ft != PDFCore.Font.FontType.Type1 && ft != PDFCore.Font.FontType.Type1C && ft != PDFCore.Font.FontType.MMType1)
                {
                    // truetype (and any other) fonts
                    cff.SetCharSize(new SharpFont.Fixed26Dot6(extrafontwidth * imgfontwidth * 0.72f), new SharpFont.Fixed26Dot6(extrafontwidth * tadjust * 0.72f), 96, 96);

                    // TrueType and other fonts that are neither CID nor Type 1: the character size
                    // is the pixel size times 0.72 at 96 dpi, and the first charmap is made active
                    // before the lookups below.
                    int numofcharmaps = cff.CharmapsCount;
                    int index = 0;

                    SharpFont.CharMap[] charmap = cff.CharMaps;
                    charglyph = null;

                    cff.SetCharmap(charmap[index]);

                    char cchr = c;

                    // The Differences code is one byte, or two bytes combined high then low (0x01
                    // 0x02 gives 0x0102). A byte[] entry is a Unicode character, a name entry
                    // picks the glyph by name unless the character is a space, and a missing entry
                    // falls back to unEncode.
                    if (current.Font.Differences != null && current.Font.Differences.Count > 0)
                    {
                        int differencecode = 0;
                        if (current.stringwidths.Count == current.encodedbytes.Count)
                        {
                            differencecode = current.encodedbytes[i];
                        }
                        else if (current.stringwidths.Count * 2 == current.encodedbytes.Count)
                        {
                            byte[] codebytes = new byte[] { current.encodedbytes[(i * 2) + 1], current.encodedbytes[i * 2], 0, 0 };
                            differencecode = BitConverter.ToInt32(codebytes, 0);
                        }

                        object differenceglyph = current.Font.Differences[differencecode];
                        if (differenceglyph != null)
                        {
                            if (differenceglyph.GetType() == typeof(byte[]))
                            {
                                // unicode text
                                c = Encoding.BigEndianUnicode.GetString((byte[])differenceglyph)[0];
                            }
                            else if (current.ContentAsStringBuilder[i] != ' ')
                            {
                                charglyph = PDFCore.Font.FTWrapper.getGlyphSlot((string)differenceglyph, cff);
                            }
                        }
                        else
                        {
                            c = current.Font.unEncode(c);
                        }
                    }
                    else
                    {
                        c = current.Font.unEncode(c);
                    }

                    // substituted fonts: prefer the unicode character maps
                    if (charglyph == null && basefontname.Length > 0 && current.ContentAsStringBuilder[i] != ' ')
                    {
                        // Substituted fonts try each charmap in turn: Unicode-style maps
                        // (Microsoft 3/1, Macintosh 1/0, Unicode 0/3) look up the decoded
                        // character, and the others look up the raw code.
                        for (; charglyph == null && index < numofcharmaps; index++)
                        {
                            cff.SetCharmap(charmap[index]);
                            if ((charmap[index].PlatformId == SharpFont.TrueType.PlatformId.Microsoft && charmap[index].EncodingId == 1)
                                || (charmap[index].PlatformId == SharpFont.TrueType.PlatformId.Macintosh && charmap[index].EncodingId == 0)
                                || (charmap[index].PlatformId == SharpFont.TrueType.PlatformId.AppleUnicode && charmap[index].EncodingId == 3))
                            {
                                charglyph = PDFCore.Font.FTWrapper.getGlyphSlot(c, cff);
                            }
                            else
                            {
                                charglyph = PDFCore.Font.FTWrapper.getGlyphSlot(cchr, cff);
                            }
                        }
                    }

                    // No glyph yet: with /ToUnicode the raw code is looked up; with
                    // WinAnsiEncoding the charmaps are scanned below; otherwise the active map
                    // decides between the decoded and the raw character.
                    if (charglyph == null)
                    {
                        index = 0;
                        if (current.Font.Dictionary["/ToUnicode"] != null)
                        {
                            // use glyph in font file index.
                            charglyph = PDFCore.Font.FTWrapper.getGlyphSlot(cchr, cff);
                        }
                        else if (charglyph == null && current.Font.Dictionary["/Encoding"] == "/WinAnsiEncoding" && numofcharmaps > 0)
                        {
                            for (; index < numofcharmaps; index++)
                            {
                                cff.SetCharmap(charmap[index]);

                                // fontflags bit value 32 is the Nonsymbolic flag of PDF font
                                // descriptors. For a nonsymbolic font, a Macintosh Roman map is
                                // searched from code + 1 upward, up to 256, for the first mapped
                                // index, falling back to the last glyph. Example: code 65 tries
                                // 66, 67 and so on until one maps.
                                if (charmap[index].PlatformId == SharpFont.TrueType.PlatformId.AppleUnicode && charmap[index].EncodingId == 3 && (current.Font.fontflags & 32) == 32)
                                {
                                    charglyph = PDFCore.Font.FTWrapper.getGlyphSlot(cchr, cff);
                                    if (charglyph == null)
                                    {
                                        continue;
                                    }

                                    break;
                                }

                                if (charmap[index].PlatformId == SharpFont.TrueType.PlatformId.Macintosh && charmap[index].EncodingId == 0 && cchr != ' ')
                                {
                                    if ((current.Font.fontflags & 32) == 32)
                                    {
                                        uint cid = System.Convert.ToUInt32(cchr) + 1;
                                        uint indexo = cff.GetCharIndex(cid);
                                        while (indexo == 0 && cid < 256)
                                        {
                                            cid++;
                                            indexo = cff.GetCharIndex(cid);
                                        }

                                        if (indexo == 0)
                                        {
                                            indexo = (uint)(cff.GlyphCount - 1);
                                        }

                                        charglyph = PDFCore.Font.FTWrapper.getGlyphSlot(indexo, cff);
                                    }
                                    else
                                    {
                                        charglyph = PDFCore.Font.FTWrapper.getGlyphSlot(cchr, cff);
                                    }
                                }
                                else if (charmap[index].PlatformId == SharpFont.TrueType.PlatformId.Microsoft && charmap[index].EncodingId == 1)
                                {
                                    charglyph = PDFCore.Font.FTWrapper.getGlyphSlot(cchr, cff);
                                }
                            }

                            index = 0;
                        }

                        if (charglyph == null && charmap[index].PlatformId == SharpFont.TrueType.PlatformId.Microsoft && charmap[index].EncodingId == 1)
                        {
                            charglyph = PDFCore.Font.FTWrapper.getGlyphSlot(c, cff);
                        }
                        else if (charglyph == null)
                        {
                            charglyph = PDFCore.Font.FTWrapper.getGlyphSlot(cchr, cff);
                        }
                    }

                    // Do the actual glyph selection.
                    if (charglyph == null && numofcharmaps > 0 && current.ContentAsStringBuilder[i] != ' ' && !current.Font.isBase14Font)
                    {
                        // Last lookups for fonts that are not base-14: first Macintosh Roman maps
                        // (code + 1 under WinAnsi, the raw code otherwise), then every map with
                        // the decoded or raw character.
                        for (index = 0; charglyph == null && index < numofcharmaps; index++)
                        {
                            cff.SetCharmap(charmap[index]);

                            if (charmap[index].PlatformId == SharpFont.TrueType.PlatformId.Macintosh && charmap[index].EncodingId == 0)
                            {
                                if (current.Font.Dictionary["/Encoding"] == "/WinAnsiEncoding")
                                {
                                    uint indextocharcode = cff.GetCharIndex(System.Convert.ToUInt32(cchr) + 1);
                                    charglyph = PDFCore.Font.FTWrapper.getGlyphSlot(indextocharcode, cff);
                                }
                                else
                                {
                                    charglyph = PDFCore.Font.FTWrapper.getGlyphSlot(cchr, cff);
                                }
                            }
                        }

                        for (index = 0; charglyph == null && index < numofcharmaps; index++)
                        {
                            cff.SetCharmap(charmap[index]);

                            if (charmap[index].PlatformId == SharpFont.TrueType.PlatformId.Microsoft && charmap[index].EncodingId == 1)
                            {
                                charglyph = PDFCore.Font.FTWrapper.getGlyphSlot(c, cff);
                            }
                            else
                            {
                                charglyph = PDFCore.Font.FTWrapper.getGlyphSlot(cchr, cff);
                            }
                        }
                    }

                    // Fallback for TrueType symbol fonts: the code is moved into the private-use
                    // area at 0xF000, so 0x41 is looked up as U+F041, and the font is flagged to
                    // use that area from then on.
                    if (charglyph == null && current.Font.Type == PDFCore.Font.FontType.TrueType)
                    {
                        charglyph = PDFCore.Font.FTWrapper.getGlyphSlot((char)(0xF000 + c), cff);

                        current.Font.UseCustomUnicodePrivateAreaForGlyphs = true;
                    }

                    // Fonts with a custom CID-to-glyph map: the code (one or two bytes) is
                    // searched with FTWrapper.findIndex, and the index found is used if the map
                    // has not been used yet; otherwise the font's own map is looked up by
                    // character.
                    if (charglyph == null && current.Font.UseCustomCIDtoGLIDMap && current.ContentAsStringBuilder[i] != ' ' && !current.Font.isBase14Font)
                    {
                        uint v = 0;
                        if (current.encodedbytes.Count != current.stringwidths.Count * 2)
                        {
                            v = System.Convert.ToUInt32(current.encodedbytes[i]);
                        }
                        else
                        {
                            byte[] vbytes = new byte[4];
                            vbytes[0] = current.encodedbytes[i * 2];
                            vbytes[1] = current.encodedbytes[(i * 2) + 1];
                            Array.Reverse(vbytes);
                            v = BitConverter.ToUInt32(vbytes, 0);
                        }

                        // temporary search for null value
                        uint nullv = PDFCore.Font.FTWrapper.findIndex(v, cff);
                        if (current.Font.CustomCIDtoGLIDMapGetLastUsedIndex() == 0 && nullv > 0)
                        {
                            charglyph = PDFCore.Font.FTWrapper.getGlyphSlot(nullv, cff);
                        }
                        else
                        {
                            nullv = current.Font.CustomCIDtoGLIDMapFindCharIndex(c);
                            if (nullv > 0)
                            {
                                charglyph = PDFCore.Font.FTWrapper.getGlyphSlot(nullv, cff);
                            }
                            else
                            {
                                uint nvalue = current.Font.CustomCIDtoGLIDMapGetLastUsedIndex();
                                if (charglyph != null)
                                {
                                    current.Font.CustomCIDtoGLIDMapAdd(c, nvalue);
                                }
                            }
                        }

                        // A glyph that is still missing turns into a space when the font has an
                        // encoding or a ToUnicode map and no custom map.
                        if (charglyph == null && current.ContentAsStringBuilder[i] != ' ' && !current.Font.isBase14Font && !(current.Font.Dictionary["/ToUnicode"] == null && current.Font.Dictionary["/Encoding"] == null) && !current.Font.UseCustomCIDtoGLIDMap)
                        {
                            c = ' ';
                            cchr = ' ';
                        }
                    }
                }
                else if (ft == PDFCore.Font.FontType.CIDFontType0 || ft == PDFCore.Font.FontType.CIDFontType2)
                {
                    // CID fonts use 0.75 instead of 0.72 for the character size.
                    cff.SetCharSize(new SharpFont.Fixed26Dot6(extrafontwidth * imgfontwidth * 0.75), new SharpFont.Fixed26Dot6(extrafontwidth * tadjust * 0.75), 96, 96);
                    int numofcharmaps = cff.CharmapsCount;
                    int index = 0;
                    SharpFont.CharMap[] charmap = cff.CharMaps;
                    charglyph = null;

                    // try and get a glyph
                    uint r = 0;
                    // r is the character id, built from two big-endian bytes or from one byte;
                    // 0x01 0x02 gives 258.
                    if ((current.stringwidths.Count * 2 == current.encodedbytes.Count))
                    {
                        r = System.Convert.ToUInt32(current.encodedbytes[i * 2]) << 8;
                        r |= System.Convert.ToUInt32(current.encodedbytes[(i * 2) + 1]);
                    }
                    else if (current.stringwidths.Count == current.encodedbytes.Count)
                    {
                        r = System.Convert.ToUInt32(current.encodedbytes[i]);
                    }

                    PDFObject CIDToGIDMap = null;
                    CIDToGIDMap = current.Font.CIDToGLIDObj;
                    if (CIDToGIDMap == null && current.Font.DescendantFont != null)
                    {
                        CIDToGIDMap = current.Font.DescendantFont.CIDToGLIDObj;
                    }

                    // The CIDToGIDMap stream holds two big-endian bytes per CID at offset 2r, so r
                    // = 5 reads bytes 10 and 11; past the end the glyph index is 0. If that index
                    // has no glyph, r is tried as a character code.
                    if (CIDToGIDMap != null)
                    {
                        uint index1 = 0;
                        long x = System.Convert.ToInt64(r * 2);
                        if (x + 1 < CIDToGIDMap.Data.Length)
                        {
                            index1 = System.Convert.ToUInt32(CIDToGIDMap.Data[x]) << 8;
                            index1 |= System.Convert.ToUInt32(CIDToGIDMap.Data[x + 1]);
                        }
                        else
                        {
                            index1 = 0;
                        }

                        charglyph = PDFCore.Font.FTWrapper.getGlyphSlot(index1, cff);

                        if (charglyph == null)
                        {
                            charglyph = PDFCore.Font.FTWrapper.getGlyphSlot((char)r, cff);
                        }
                    }
                    else
                    {
                        // Without a map, a non-zero CID is decoded through the font's encoding,
                        // and the resulting one- or two-byte value is the glyph index. If that
                        // fails, r is used directly, except for a space when the font has an
                        // encoding CMap.
                        if (r != 0)
                        {
                            PDFCore.Font.FontDecode cidTogidGlyph;
                            if (current.stringwidths.Count * 2 == current.encodedbytes.Count)
                            {
                                cidTogidGlyph = current.Font.Decode(current.encodedbytes.GetRange(i * 2, 2).ToArray());
                            }
                            else
                            {
                                cidTogidGlyph = current.Font.Decode(current.encodedbytes.GetRange(i, 1).ToArray());
                            }

                            if (cidTogidGlyph != null)
                            {
                                uint index1 = cidTogidGlyph.Bytes[0];
                                if (cidTogidGlyph.Bytes.Length > 1)
                                {
                                    index1 = ((uint)cidTogidGlyph.Bytes[0]) << 8;
                                    index1 |= cidTogidGlyph.Bytes[1];
                                }

                                charglyph = PDFCore.Font.FTWrapper.getGlyphSlot(index1, cff);
                            }
                        }

                        if (charglyph == null)
                        {
                            if (current.Content[i] != ' ' || current.Font.EncodingCmap == null)
                            {
                                charglyph = PDFCore.Font.FTWrapper.getGlyphSlot(r, cff);
                            }
                        }
                    }

                    char var_char = current.Content[i];
                    // Faces without any charmap try r as a character, then the decoded character,
                    // then the content character.
                    if (charglyph == null && numofcharmaps == 0 && var_char != ' ')
                    {
                        charglyph = PDFCore.Font.FTWrapper.getGlyphSlot((char)r, cff);
                        if (charglyph == null && current.ContentAsStringBuilder[i] != ' ')
                        {
                            charglyph = PDFCore.Font.FTWrapper.getGlyphSlot(c, cff);
                        }

                        if (charglyph == null && current.ContentAsStringBuilder[i] != ' ')
                        {
                            charglyph = PDFCore.Font.FTWrapper.getGlyphSlot(current.ContentAsStringBuilder[i], cff);
                        }
                    }

                    if (var_char != ' ' && charglyph == null)
                    {
                        if (charmap != null && charmap[index].PlatformId == SharpFont.TrueType.PlatformId.Microsoft && charmap[index].EncodingId == 1)
                        {
                            charglyph = PDFCore.Font.FTWrapper.getGlyphSlot(r, cff);
                            if (charglyph == null)
                            {
                                charglyph = PDFCore.Font.FTWrapper.getGlyphSlot((char)r, cff);
                            }
                        }
                        else
                        {
                            charglyph = PDFCore.Font.FTWrapper.getGlyphSlot(Convert.ToChar(r), cff);
                        }

                        if (charglyph == null && current.ContentAsStringBuilder[i] != ' ')
                        {
                            charglyph = PDFCore.Font.FTWrapper.getGlyphSlot(c, cff);
                        }
                    }

                    // Next, each charmap in turn is tried with the decoded character shifted by
                    // startchar.
                    if (charglyph == null && numofcharmaps > 0 && var_char != ' ')
                    {
                        for (; charglyph == null && index < numofcharmaps; index++)
                        {
                            cff.SetCharmap(charmap[index]);

                            charglyph = PDFCore.Font.FTWrapper.getGlyphSlot(System.Convert.ToUInt32(c) + startchar, cff);
                        }
                    }

                    // Custom-map fallback: walks glyph indices from 0, counts the ones that exist,
                    // and stops at the c-th one, leaving charglyph as the last slot fetched.
                    // Example: c = 3 stops at the third existing glyph.
                    if (charglyph == null && current.Font.UseCustomCIDtoGLIDMap && var_char != ' ')
                    {
                        // we have a set of included glyphs, just not enough to cover the requested charcode (one of)
                        int realglyphcount = cff.GlyphCount;
                        uint charNumber = c;
                        for (int a = 0; a < realglyphcount; a++)
                        {
                            charglyph = PDFCore.Font.FTWrapper.getGlyphSlot((uint)a, cff);
                            if (charglyph != null)
                            {
                                charNumber--;
                            }

                            if (charNumber == 0)
                            {
                                break;
                            }
                        }
                    }
                }
                else if (ft == PDFCore.Font.FontType.Type1 || ft == PDFCore.Font.FontType.Type1C || ft == PDFCore.Font.FontType.MMType1)
                {
                    // Type 1 family: size factor 0.75. The raw code is kept in cchr while c is
                    // unEncoded, and a Differences entry for the raw code gives either a Unicode
                    // character (byte[]) or a glyph name.
                    cff.SetCharSize(new SharpFont.Fixed26Dot6(extrafontwidth * imgfontwidth * 0.75), new SharpFont.Fixed26Dot6(extrafontwidth * tadjust * 0.75), 96, 96);
                    int numofcharmaps = cff.CharmapsCount;
                    int index = 0;
                    SharpFont.CharMap[] charmap = cff.CharMaps;
                    charglyph = null;
                    char cchr = c;
                    c = current.Font.unEncode(c);
                    if (current.Font.Differences != null && current.Font.Differences[Convert.ToInt32(cchr)] != null)
                    {
                        object differenceglyph = current.Font.Differences[Convert.ToInt32(cchr)];
                        if (differenceglyph.GetType() == typeof(byte[]))
                        {
                            // unicode text
                            c = Encoding.BigEndianUnicode.GetString((byte[])differenceglyph)[0];
                        }
                        else
                        {
                            charglyph = PDFCore.Font.FTWrapper.getGlyphSlot((string)differenceglyph, cff);
                        }
                    }

                    if (charglyph == null && numofcharmaps > 0 && current.ContentAsStringBuilder[i] != ' ')
                    {
                        // No charmap selected yet: Microsoft 3/1 is searched first, then an Adobe
                        // map. An Adobe map looks up the decoded character; otherwise a 3/1 map
                        // found later is tried.
                        if (cff.CharMap == null)
                        {
                            /*
                             * Look for the proper character map.
                             */
                            bool symbolicmap = false;
                            while (charglyph == null && index < numofcharmaps)
                            {
                                cff.SetCharmap(charmap[index]);
                                if (charmap[index].PlatformId == SharpFont.TrueType.PlatformId.Microsoft && charmap[index].EncodingId == 1)
                                {
                                    index++;
                                    symbolicmap = true;
                                    break;
                                }

                                index++;
                            }

                            while (charglyph == null && index < numofcharmaps && !symbolicmap)
                            {
                                cff.SetCharmap(charmap[index]);
                                if (charmap[index].PlatformId == SharpFont.TrueType.PlatformId.Adobe)
                                {
                                    break;
                                }

                                index++;
                            }

                            if (index >= numofcharmaps)
                            {
                                index--;
                            }

                            if (charmap[index].PlatformId == SharpFont.TrueType.PlatformId.Adobe)
                            {
                                // Adobe cmap table
                                charglyph = PDFCore.Font.FTWrapper.getGlyphSlot(c, cff);
                            }
                            else
                            {
                                while (charglyph == null && index < numofcharmaps)
                                {
                                    cff.SetCharmap(charmap[index]);
                                    if (charmap[index].PlatformId == SharpFont.TrueType.PlatformId.Microsoft && charmap[index].EncodingId == 1)
                                    {
                                        break;
                                    }

                                    index++;
                                }

                                // First try with the (3 - cmapNo) table
                                if (charmap[index].PlatformId == SharpFont.TrueType.PlatformId.Microsoft && charmap[index].EncodingId == 1)
                                {
                                    charglyph = PDFCore.Font.FTWrapper.getGlyphSlot(c, cff);
                                }
                            }
                        }
                    }

                    // With an active map, or none at all: DifferencesNames is tried by decoded
                    // code, then the active map with the decoded (3/1) or raw character; a hit
                    // turns the font's custom CID map off.
                    if (cff.CharMap != null || numofcharmaps == 0)
                    {
                        if (charglyph == null && current.ContentAsStringBuilder[i] != ' ')
                        {
                            if (current.Font.DifferencesNames[Convert.ToInt32(c)] != null)
                            {
                                charglyph = PDFCore.Font.FTWrapper.getGlyphSlot((string)current.Font.DifferencesNames[Convert.ToInt32(c)], cff);
                            }

                            if (cff.CharMap.PlatformId == SharpFont.TrueType.PlatformId.Microsoft && cff.CharMap.EncodingId == 1)
                            {
                                charglyph = PDFCore.Font.FTWrapper.getGlyphSlot(c, cff);
                            }
                            else
                            {
                                charglyph = PDFCore.Font.FTWrapper.getGlyphSlot(cchr, cff);
                            }

                            // reset custom map if glyph found
                            if (charglyph != null)
                            {
                                current.Font.UseCustomCIDtoGLIDMap = false;
                            }
                        }
                    }

                    // Final attempt: every charmap with the decoded character.
                    if (charglyph == null && numofcharmaps > 0 && current.ContentAsStringBuilder[i] != ' ')
                    {
                        index = 0;
                        while (charglyph == null && index < numofcharmaps)
                        {
                            cff.SetCharmap(charmap[index]);
                            charglyph = PDFCore.Font.FTWrapper.getGlyphSlot(c, cff);
                            index++;
                        }
                    }
                }

                // do render;
                if (charglyph != null)
                {
                    // makeDotNetGlyph renders the glyph to a bitmap in the fill and stroke colors
                    // for the rendering mode; bg.left and bg.top are the bitmap's offsets from the
                    // glyph origin.
                    PDFCore.Font.FreeTypeGlyph bg = PDFCore.Font.FTWrapper.makeDotNetGlyph(flib, charglyph, current.GraphicsState.scn, current.GraphicsState.SCN, (int)current.TextState.Tr);
                    if (bg != null)
                    {
                        double angle = rm.RotationAngle;
                        double angle_rad = (angle * Math.PI) / 180;
                        double xoffset = bg.left;
                        double yoffset = -1 * bg.top;

                        // flipping
                        bool flip_y_axis = rm.FlipY;
                        bool flip_x_axis = rm.FlipX;

                        // The offsets are adjusted for each quadrant of the text angle so the
                        // bitmap's corner lands correctly after rotation. At 0 degrees the bitmap
                        // is drawn left pixels to the right and top pixels above the baseline, and
                        // a flip drops one of the two.
                        if (angle == 0)
                        {
                            if (flip_y_axis)
                            {
                                xoffset -= bg.left;
                            }

                            if (flip_x_axis)
                            {
                                yoffset = 0;
                            }
                        }
                        else if (angle >= 0 && angle <= 90)
                        {
                            yoffset = -1 * bg.top * Math.Cos(angle_rad);
                        }
                        else if (angle < 0 && angle >= -90)
                        {
                            xoffset = bg.top * Math.Sin(angle_rad);
                            yoffset = -1 * bg.top * Math.Cos(angle_rad) + bg.left * Math.Sin(angle_rad);

                            if (rm.FlipX)
                            {
                                xoffset -= bg.left * Math.Cos(angle_rad);
                            }
                        }
                        else if (angle < -90 && angle >= -180)
                        {
                            double newangle = 180 + angle;
                            double newangle_rad = (newangle * Math.PI) / 180;
                            yoffset = -1 * bg.left * Math.Sin(newangle_rad);
                            xoffset = -1 * bg.left * Math.Cos(newangle_rad) - bg.top * Math.Sin(newangle_rad);

                            if (rm.FlipX)
                            {
                                xoffset += bg.left * Math.Cos(newangle_rad) + bg.top * Math.Sin(newangle_rad);
                            }

                            if (rm.FlipY)
                            {
                                yoffset += bg.top * Math.Cos(newangle_rad) - bg.left * Math.Sin(newangle_rad);
                            }
                        }
                        else if (angle < -180 && angle >= -270)
                        {
                            double newangle = 270 + angle;
                            double newangle_rad = (newangle * Math.PI) / 180;
                            xoffset = -1 * bg.left * Math.Sin(newangle_rad);
                            yoffset = 0;
                        }

                        double iwidth = bg.left * PDFCore.Utils.PDFUtils.Cosd(angle) + bg.top * PDFCore.Utils.PDFUtils.Sind(angle);
                        double iheight = bg.top * PDFCore.Utils.PDFUtils.Cosd(angle) + bg.left * PDFCore.Utils.PDFUtils.Sind(angle);

                        double paddingY = Math.Abs(Math.Cos(PDFCore.Utils.PDFUtils.Deg2Rad(this.AutoRotateAngle))) * this.boundingy0
                            + Math.Abs(Math.Sin(PDFCore.Utils.PDFUtils.Deg2Rad(this.AutoRotateAngle))) * this.boundingx0;

                        double paddingX = Math.Abs(Math.Sin(PDFCore.Utils.PDFUtils.Deg2Rad(this.AutoRotateAngle))) * this.boundingy0
                            + Math.Abs(Math.Cos(PDFCore.Utils.PDFUtils.Deg2Rad(this.AutoRotateAngle))) * this.boundingx0;

                        // Glyph origin in pixels: x = (rm.X - paddingX) * scalex + xoffset and y =
                        // (Height - (rm.Y - paddingY)) * scaley + yoffset + ExtraOffset. Example:
                        // rm (72, 700), zero padding, Height 792, scale 2, left 1, top 10 and
                        // angle 0 give (145, 174).
                        currentx = (rm.X - paddingX) * this.coordinatescalex + xoffset;
                        currenty = ((this.Height - (rm.Y - paddingY))) * this.coordinatescaley + yoffset + this.ExtraOffset;

                        // Rotation is prepended and translation appended, so the bitmap turns
                        // about its own origin and then moves to the glyph position; a negative
                        // font size rotates the other way.
                        if (angle != 0)
                        {
                            if (current.TextState.Tfs < 0)
                            {
                                g.RotateTransform(-1 * (float)currentmatrix.RotationAnglei, System.Drawing.Drawing2D.MatrixOrder.Prepend);
                            }
                            else
                            {
                                g.RotateTransform((float)currentmatrix.RotationAnglei, System.Drawing.Drawing2D.MatrixOrder.Prepend);
                            }
                        }

                        // Positions are rounded before translating, which keeps glyph bitmaps on
                        // whole pixels.
                        currentx = PDFCore.Utils.PDFUtils.PDFCoordinateRound(currentx);
                        currenty = PDFCore.Utils.PDFUtils.PDFCoordinateRound(currenty);

                        g.TranslateTransform((float)currentx, (float)currenty, System.Drawing.Drawing2D.MatrixOrder.Append);

                        // if textrendering mode > 3, add the glyph to the clip path instead of drawing it.
                        if (current.TextState.Tr == 4 || current.TextState.Tr == 5 || current.TextState.Tr == 6 || current.TextState.Tr == 7)
                        {
                            // Clip modes 4 to 7: the glyph's covered pixels become a path
                            // (GetPoints), which is transformed by the rotation, the glyph
                            // position and the vertical ratio, then added to textclip instead of
                            // being drawn.
                            PDFCore.Core.MatrixD cm = new PDFCore.Core.MatrixD();

                            // fix for oriented bboxes
                            if (currentmatrix.RotationAnglei != 0)
                            {
                                cm.Rotate(currentmatrix.RotationAngle, System.Drawing.Drawing2D.MatrixOrder.Prepend);
                            }

                            cm.Translate(currentx, currenty + this.ExtraOffset, System.Drawing.Drawing2D.MatrixOrder.Append);
                            cm.Scale(imgfontwidth, tadjust, System.Drawing.Drawing2D.MatrixOrder.Prepend);

                            if (this.textclip == null)
                            {
                                this.textclip = new GraphicsPath();
                            }

                            GraphicsPath gpm = GetPoints(bg.b);
                            gpm.Transform(cm.GetMatrixF());
                            if (gpm.PointCount > 0)
                            {
                                this.textclip.AddPath(gpm, false);
                            }

                            gpm.Dispose();
                        }
                        else
                        {
                            try
                            {
                                // A failure while drawing one glyph is ignored, and the transform
                                // is reset either way.
                                g.DrawImage(bg.b, 0, 0);
                            }
                            catch
                            {
                            }
                        }

                        g.ResetTransform();
                        bg.Dispose();
                    }
                }

                // After the glyph, Tc is applied again, and this glyph's TJ adjustment moves the
                // pen with a sign that depends on whether the matrix mirrors one axis.
                currentmatrix = currentmatrix.updateMatrix(current.TextState.Tc);
                if (current.adjustments != null && current.adjustments.Count == current.stringwidths.Count)
                {
                    if (currentmatrix[0, 0] * currentmatrix[1, 1] < 0)
                    {
                        currentmatrix = currentmatrix.updateMatrix(current.adjustments[i]);
                    }
                    else
                    {
                        currentmatrix = currentmatrix.updateMatrix(-current.adjustments[i]);
                    }
                }
            }

            // The GDI+ family is disposed; the FreeType face stays in fontcache for later text.
            if (ffm != null)
            {
                ffm.Dispose();
                ffm = null;
            }

            // Control snapshots draw their marker over the text.
            if (current.IsControlSourceType)
            {
                this.DrawControl(current, ref g);
            }
        }

        /// <summary>
        /// Return a graphicspath covering the pixels of an image above a certain alpha threshhold.
        /// </summary>
        public static GraphicsPath GetPoints(Bitmap image)
        {
            // A pixel with alpha 100 or more counts as covered.
            int tresh = 100;
            GraphicsPath p = new GraphicsPath();

            BitmapData bmpdata = image.LockBits(new Rectangle(0, 0, image.Width, image.Height), System.Drawing.Imaging.ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            // Reads the locked 32bpp ARGB data, where alpha is byte 3 of each pixel in memory
            // order. Rows are addressed by Stride, which for this format equals width * 4,
            // matching the array size.
            byte[] imgdata = new byte[image.Width * image.Height * 4];
            System.Runtime.InteropServices.Marshal.Copy(bmpdata.Scan0, imgdata, 0, imgdata.Length);
            for (int i = 0; i < bmpdata.Height; i++)
            {
                for (int j = 0; j < bmpdata.Width; j++)
                {
                    // Each run of covered pixels in a row becomes one rectangle from (start - 1,
                    // row - 1) to (end, row). Example: pixels 3..6 of row 4 give Rectangle(2, 3,
                    // 5, 1).
                    byte alpha1 = imgdata[(i * bmpdata.Stride) + (4 * j) + 3];
                    if (alpha1 >= tresh)
                    {
                        Point p1 = new Point(j - 1, i - 1);
                        do
                        {
                            j++;
                            if (j < bmpdata.Width)
                            {
                                alpha1 = imgdata[(i * bmpdata.Stride) + (4 * j) + 3];
                            }
                            else
                            {
                                alpha1 = 0;
                            }
                        }
                        while (alpha1 >= tresh);

                        Point p2 = new Point(j, i);
                        p.AddRectangle(new Rectangle(p1.X, p1.Y, p2.X - p1.X, p2.Y - p1.Y));
                    }
                }
            }

            image.UnlockBits(bmpdata);
            return p;
        }

        /// <summary>
        /// Draws a simple marker for a control snapshot: X for a checked check box, * for a
        /// selected radio button, and the first selected value for combo and list boxes; unchecked
        /// boxes draw nothing. The text is placed at corner 0 raised by 5 px, in a fixed face sized
        /// from the snapshot's font size times scaley, and drawing errors are ignored.
        /// </summary>
        private void DrawControl(PDFCore.Rendering.PDFRenderingSnapshot current, ref Graphics g)
        {
            string draw = "";

            if (current.SourceType == PDFCore.Rendering.SnapshotSourceType.PDFControlCheckBox)
            {
                if (current.ControlState != (byte)1)
                {
                    return;
                }

                draw = "X";
            }
            else if (current.SourceType == PDFCore.Rendering.SnapshotSourceType.PDFControlRadioBox)
            {
                if (current.ControlState != (byte)1)
                {
                    return;
                }

                draw = "*";
            }
            else if (current.SourceType == PDFCore.Rendering.SnapshotSourceType.PDFControlCombobox || current.SourceType == PDFCore.Rendering.SnapshotSourceType.PDFControlListbox)
            {
                draw = current.GetControlValueAsText(current.ControlListGetFirstSelectedValue());
            }

            PDFConverterBase.SetupGraphics(g, this.TextSmoothingMode, this.VectorSmoothingMode, this.ImageInterpolationMode);

            // convert: points
            PDFCore.Core.PointD[] cp = this.CalculateSnapshotControlBoundaries(current);

            // Skipped when corners 0, 1 and 3 all lie beyond the same page edge.
            if ((cp[0].X < 0 && cp[1].X < 0 && cp[3].X < 0) ||
               (cp[0].X > this.Width && cp[1].X > this.Width && cp[3].X > this.Width) ||
               (cp[0].Y < 0 && cp[1].Y < 0 && cp[3].Y < 0) ||
               (cp[0].Y > this.Height && cp[1].Y > this.Height && cp[3].Y > this.Height))
            {
                return;
            }

            for (int i = 0; i < 4; i++)
            {
                cp[i].X = PDFCore.Utils.PDFUtils.PDFCoordinateRound(cp[i].X * this.coordinatescalex);
                cp[i].Y = PDFCore.Utils.PDFUtils.PDFCoordinateRound((cp[i].Y * this.coordinatescaley) + this.ExtraOffset);
            }

            cp[0].Y -= 5.0d;
            try
            {
                g.DrawString(draw, new Font("Tahoma", (float)(current.getFontSizePXUnscaled() * this.coordinatescaley)), Brushes.Black, cp[0].GetPointF());
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// get the new compensated width from the imagematrix.
        /// </summary>
        protected double getFontPxImX(PDFCore.Rendering.PDFRenderingSnapshot s)
        {
            // The font matrix is scaled to text space: by 100 for Type 3 fonts with an average
            // width between 1 and 160, by 1000 for an average width above 160, then by Tfs * Th /
            // 100 horizontally and Tfs vertically, then through the start matrix. Example: a 0.001
            // diagonal, average width 500, Tfs 12, Th 100, a unit start matrix and scalex 2 give
            // 24 px.
            PDFCore.Rendering.PDFMatrix m1 = s.Font.fontmatrix.newCopy();

            if (s.Font.AverageWidth > 1 && s.Font.AverageWidth < 160 && s.Font.Type == PDFCore.Font.FontType.Type3)
            {
                m1[0, 0] = m1[0, 0] * 100;
                m1[1, 1] = m1[1, 1] * 100;
            }
            else if (s.Font.AverageWidth > 160)
            {
                m1[0, 0] = m1[0, 0] * 1000;
                m1[1, 1] = m1[1, 1] * 1000;
            }

            m1[0, 0] = m1[0, 0] * (s.TextState.Tfs * (s.TextState.Th / 100));
            m1[1, 1] = m1[1, 1] * s.TextState.Tfs;

            m1 = m1 * s.Start; // cross product
            double x4 = m1.HScale;
            double y4 = m1.VScale;

            // A zero scale becomes double.MaxValue, unless both are zero, in which case both
            // become 1.
            if (x4 == 0)
            {
                x4 = double.MaxValue;
            }

            if (y4 == 0)
            {
                y4 = double.MaxValue;
            }

            if (x4 == y4 && y4 == double.MaxValue)
            {
                x4 = y4 = 1;
            }

            return x4 * this.coordinatescalex;
        }

        /// <summary>
        /// get the new compensated height from the imagematrix.
        /// </summary>
        protected double getFontPxImY(PDFCore.Rendering.PDFRenderingSnapshot s)
        {
            // Same derivation as getFontPxImX, but it returns the vertical scale times scaley.
            PDFCore.Rendering.PDFMatrix m1 = s.Font.fontmatrix.newCopy();

            if (s.Font.AverageWidth > 1 && s.Font.AverageWidth < 160 && s.Font.Type == PDFCore.Font.FontType.Type3)
            {
                m1[0, 0] = m1[0, 0] * 100;
                m1[1, 1] = m1[1, 1] * 100;
            }
            else if (s.Font.AverageWidth > 160)
            {
                m1[0, 0] = m1[0, 0] * 1000;
                m1[1, 1] = m1[1, 1] * 1000;
            }

            m1[0, 0] = m1[0, 0] * (s.TextState.Tfs * (s.TextState.Th / 100));
            m1[1, 1] = m1[1, 1] * s.TextState.Tfs;

            m1 = m1 * s.Start; // cross product
            double x4 = m1.HScale;
            double y4 = m1.VScale;

            if (x4 == 0)
            {
                x4 = double.MaxValue;
            }

            if (y4 == 0)
            {
                y4 = double.MaxValue;
            }

            if (x4 == y4 && y4 == double.MaxValue)
            {
                x4 = y4 = 1;
            }

            return y4 * this.coordinatescaley;
        }

        #region methods for calculation of fake coordinate based on imagematrix
        /// <summary>
        /// Get the top rendering position except in cases of oblique font styles.
        /// </summary>
        private double getTopIm(PDFCore.Rendering.PDFMatrix sl, PDFCore.Rendering.PDFMatrix e, PDFCore.Rendering.PDFRenderingSnapshot ss, double boundy0, double boundy1, double xs, double ys)
        {
            // Only sl, the bounds, ExtraOffset and the rotated font height affect the result: top
            // = scaley * (boundy1 - sl.y) + ExtraOffset - height * cos(angle). Example: boundy1
            // 792, sl.y 700, scale 1, height 12 and angle 0 give 80.
            PDFCore.Rendering.PDFMatrix compensate = ss.Font.fontmatrix.newCopy();
            if (ss.Font.AverageWidth > 1 && ss.Font.AverageWidth < 160 && ss.Font.Type == PDFCore.Font.FontType.Type3)
            {
                compensate[0, 0] = compensate[0, 0] * 100;
                compensate[1, 1] = compensate[1, 1] * 100;
            }
            else if (ss.Font.AverageWidth > 160)
            {
                compensate[0, 0] = compensate[0, 0] * 1000;
                compensate[1, 1] = compensate[1, 1] * 1000;
            }

            compensate[0, 0] = compensate[0, 0] * (ss.TextState.Tfs * (ss.TextState.Th / 100));
            compensate[1, 1] = compensate[1, 1] * ss.TextState.Tfs;

            PDFCore.Rendering.PDFMatrix startnew = compensate * sl.newCopy();
            startnew[2, 0] = sl[2, 0] * (1.0d);
            startnew[2, 1] = sl[2, 1] * (1.0d);
            PDFCore.Rendering.PDFMatrix endnew = compensate * e;
            endnew[2, 0] = e[2, 0] * (1.0d);
            endnew[2, 1] = e[2, 1] * (1.0d);

            // gets the correct font size
            double hscale = this.getFontPxImY(ss);
            double xadj = (endnew[2, 0] - startnew[2, 0]) * this.coordinatescalex;
            double yadj = (endnew[2, 1] - startnew[2, 1]) * this.coordinatescaley;
            double lenadj = Math.Sqrt(Math.Pow(xadj, 2) + Math.Pow(yadj, 2));
            double yadjs = this.adjustYIm(startnew.RotationAnglei, hscale);
            return (this.coordinatescaley * (boundy1 - boundy0 - (sl[2, 1] - boundy0))) + this.ExtraOffset + yadjs;
        }

        private double getLeftIm(PDFCore.Rendering.PDFMatrix sl, PDFCore.Rendering.PDFMatrix e, PDFCore.Rendering.PDFRenderingSnapshot ss, double boundx0, double boundx1, double xs, double ys)
        {
            // Returns left = scalex * (sl.x - boundx0) + height * sin(angle); at angle 0 this is
            // just the scaled x offset.
            PDFCore.Rendering.PDFMatrix compensate = ss.Font.fontmatrix.newCopy();
            if (ss.Font.AverageWidth > 1 && ss.Font.AverageWidth < 160 && ss.Font.Type == PDFCore.Font.FontType.Type3)
            {
                compensate[0, 0] = compensate[0, 0] * 100;
                compensate[1, 1] = compensate[1, 1] * 100;
            }
            else if (ss.Font.AverageWidth > 160)
            {
                compensate[0, 0] = compensate[0, 0] * 1000;
                compensate[1, 1] = compensate[1, 1] * 1000;
            }

            compensate[0, 0] = compensate[0, 0] * (ss.TextState.Tfs * (ss.TextState.Th / 100));
            compensate[1, 1] = compensate[1, 1] * ss.TextState.Tfs;
            PDFCore.Rendering.PDFMatrix startnew = compensate * sl.newCopy();
            startnew[2, 0] = sl[2, 0] * (1.0d);
            startnew[2, 1] = sl[2, 1] * (1.0d);
            PDFCore.Rendering.PDFMatrix endnew = compensate * e;
            endnew[2, 0] = e[2, 0] * (1.0d);
            endnew[2, 1] = e[2, 1] * (1.0d);
            double hscale = this.getFontPxImY(ss);
            double xadj = (endnew[2, 0] - startnew[2, 0]) * this.coordinatescalex;
            double yadj = (endnew[2, 1] - startnew[2, 1]) * this.coordinatescaley;
            double lenadj = Math.Sqrt(Math.Pow(xadj, 2) + Math.Pow(yadj, 2));
            double xadjs = this.adjustXIm(startnew.RotationAnglei, hscale);
            return (this.coordinatescalex * (sl[2, 0] - boundx0)) + xadjs;
        }

        /// <summary>
        /// Horizontal shift of a rotated text box: height times the sine of the angle in degrees,
        /// so 90 degrees gives the full height.
        /// </summary>
        protected double adjustXIm(int rotationangle, double height)
        {
            return height * PDFCore.Utils.PDFUtils.Sind(rotationangle);
        }

        /// <summary>
        /// Vertical shift: -height times the cosine, so 0 degrees gives -height and moves the
        /// anchor up to the top of the text.
        /// </summary>
        protected double adjustYIm(int rotationangle, double height)
        {
            return (-1 * height) * PDFCore.Utils.PDFUtils.Cosd(rotationangle);
        }

        /// <summary>
        /// Works on copies shifted by Shiftx and Shifty, so the caller's matrices and snapshot are
        /// left unchanged.
        /// </summary>
        private void getCoordsIm(PDFCore.Rendering.PDFMatrix e1, PDFCore.Rendering.PDFRenderingSnapshot ss1, PDFCore.Rendering.PDFMatrix sl1, out double top, out double left, double xs, double ys)
        {
            PDFCore.Rendering.PDFMatrix e = e1.newCopy();
            PDFCore.Rendering.PDFMatrix sl = sl1.newCopy();
            e[2, 0] += this.Shiftx;
            e[2, 1] += this.Shifty;
            sl[2, 0] += this.Shiftx;
            sl[2, 1] += this.Shifty;
            PDFCore.Rendering.PDFRenderingSnapshot ss = ss1.newCopy();
            ss.Start[2, 0] += this.Shiftx;
            ss.Start[2, 1] += this.Shifty;
            ss.End[2, 0] += this.Shiftx;
            ss.End[2, 1] += this.Shifty;

            double rotinrad = PDFCore.Utils.PDFUtils.Deg2Rad(this.AutoRotateAngle);

            double w_data = this.boundingx1 - this.boundingx0;
            double h_data = this.boundingy1 - this.boundingy0;

            double extra_left = 0;
            double extra_top = 0;

            // Content ranges after page rotation: at 90 degrees a 612 x 792 area gives hcrange 792
            // and vcrange 612. Both lower bounds passed on are 0.
            double hcrange_rot = (h_data * Math.Abs(Math.Sin(rotinrad))) + (w_data * Math.Abs(Math.Cos(rotinrad)));

            double vcrange_rot = (w_data * Math.Abs(Math.Sin(rotinrad))) + (h_data * Math.Abs(Math.Cos(rotinrad)));

            left = getLeftIm(sl, e, ss, extra_left, hcrange_rot, xs, ys);
            top = this.getTopIm(sl, e, ss, extra_top, vcrange_rot, xs, ys);
        }
        #endregion

        /// <summary>
        /// Works like getFontPxImX and getFontPxImY together, except that a Type 0 font uses its
        /// descendant's type for the Type 3 test and an average width of 0 also scales by 1000. x
        /// and y are the pixel sizes along each axis.
        /// </summary>
        private void getFontScale(PDFCore.Rendering.PDFRenderingSnapshot s, out double x, out double y)
        {
            PDFCore.Font.FontType ft = s.Font.Type;
            if (ft == PDFCore.Font.FontType.Type0)
            {
                if (s.Font.DescendantFont != null)
                {
                    ft = s.Font.DescendantFont.Type;
                }
            }

            PDFCore.Rendering.PDFMatrix m1 = s.Font.fontmatrix.newCopy();
            if (s.Font.AverageWidth > 1 && s.Font.AverageWidth < 160 && ft == PDFCore.Font.FontType.Type3)
            {
                m1[0, 0] = m1[0, 0] * 100;
                m1[1, 1] = m1[1, 1] * 100;
            }
            else if (s.Font.AverageWidth > 160 || s.Font.AverageWidth == 0)
            {
                m1[0, 0] = m1[0, 0] * 1000;
                m1[1, 1] = m1[1, 1] * 1000;
            }

            m1[0, 0] = m1[0, 0] * (s.TextState.Tfs * (s.TextState.Th / 100));
            m1[1, 1] = m1[1, 1] * s.TextState.Tfs;

            m1 = m1 * s.Start; // cross product
            double x4 = m1.HScale;
            double y4 = m1.VScale;

            if (x4 == 0)
            {
                x4 = double.MaxValue;
            }

            if (y4 == 0)
            {
                y4 = double.MaxValue;
            }

            if (x4 == y4 && y4 == double.MaxValue)
            {
                x4 = y4 = 1;
            }

            x = x4 * this.coordinatescalex;
            y = y4 * this.coordinatescaley;
        }

        /// <summary>
        /// Calling this always raises PDFException; nothing is drawn.
        /// </summary>
        internal void FillAllVectorLinesWithColor(ref Graphics rendergraphics, ref Bitmap renderimage, Color fillColor)
        {
            throw new PDFCore.Utils.PDFException("this function can be used with PDFEXTRACTOR define only");
        }

        #region static members
        private static readonly Point pointzero = new Point(0, 0);

        /// <summary>
        /// gdi32 imports used by the EMF path of ParseGraphics to copy the metafile bytes out and
        /// free the handle; handles are passed as int.
        /// </summary>
        [DllImport("gdi32", EntryPoint = "GetEnhMetaFileBits", CallingConvention = CallingConvention.StdCall)]
        private static extern int GetEnhMetaFileBits(int hemf, int cbBuffer, byte[] lpbBuffer);

        [DllImport("gdi32", EntryPoint = "DeleteEnhMetaFile", CallingConvention = CallingConvention.StdCall)]
        private static extern bool DeleteEnhMetaFile(int hemfbitHandle);
        #endregion
    }
}
