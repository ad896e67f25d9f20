/*
 * Renders one PDF page, or one form XObject, into a GDI+ raster image or an enhanced metafile and
 * returns the encoded bytes. Parse() calls ParseGraphics, which sizes a canvas from Width, Height
 * and the coordinate scales and then calls Parse(ref Graphics, ref Bitmap). That method gets
 * rendering snapshots from the content-stream parser and walks them in content order, grouping
 * runs that share a soft mask. It sends each snapshot to DrawText, DrawVector or DrawImage under
 * that snapshot's clip, then draws highlights, link borders, FreeText boxes, stamps and controls.
 * Form XObjects and soft-mask forms are rendered by child converters built through
 * getEmbedddedForm, and glyphs come from a per-converter FontCache.
 */
using System;
using System.Collections;
using PDFCore.Imaging;
using System.Drawing;
using System.Drawing.Drawing2D;
using PDFCore.Core;
using PDFCore.Rendering;
using PDFCore.Utils;
using PDFCore.Font;
using System.IO;
using PDFCore.Font.OpenFont;
using PDFCore.Imaging.Codecs;
using System.Security.Cryptography;
using System.Collections.Generic;
using PDFCore.Converter;

namespace PDFCore.Converter
{
    /// <summary>
    /// PDFImageConverter class. Inherits behaviour from PDFCSSConverter class.
    /// </summary>
    internal class PDFImageConverter : PDFCSSConverter
    {
        /// <summary>
        /// Win32 call that copies an enhanced metafile's bytes into a caller buffer. ParseGraphics
        /// calls it twice: first with a zero size and a null buffer to learn the byte count, then
        /// with a buffer of exactly that size to receive the data.
        /// </summary>
        [global::System.Runtime.InteropServices.DllImportAttribute("gdi32", EntryPoint = "GetEnhMetaFileBits", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall)]
        private static extern int GetEnhMetaFileBits(int hemf, int cbBuffer, byte[] lpbBuffer);

        /// <summary>
        /// Frees the enhanced-metafile handle taken from Metafile.GetHenhmetafile. ParseGraphics
        /// calls it only after both GetEnhMetaFileBits calls, because the handle must stay valid
        /// until the bytes have been copied out.
        /// </summary>
        [global::System.Runtime.InteropServices.DllImportAttribute("gdi32", EntryPoint = "DeleteEnhMetaFile", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.StdCall)]
        private static extern bool DeleteEnhMetaFile(int hemfbitHandle);

        /// <summary>
        /// causes the .NET standard fonts to be used instead of freetypewrapper Base14 fonts, unless the Base14 font is not available
        /// </summary>
        public bool UseOnlySystemFonts = false;

        /// <summary>
        /// if set to true, the .NET standard fonts will be preferred before the freetypewrapper Base14 font
        /// </summary>
        public bool UseSystemFontsForBase14 = true;

        /// <summary>
        /// stores the clipping region defined by clipping operators from the PDF
        /// </summary>
        private GraphicsPath textclip = null;

        /// <summary>
        /// Holds the fonts DrawText renders with. Its .NET cache and FreeType cache are keyed by
        /// font id or embedded font-file id, and key -1 is reserved for the bundled Helvetica
        /// fallback. It also holds the installed font families that name estimation searches.
        /// Dispose releases it before anything else.
        /// </summary>
        private FontCache fontcache = new FontCache();

        /// <summary>
        /// Max height of the image in the render
        /// </summary>
        public int maxrasterheight = 8000;

        /// <summary>
        /// Max width of the image in the render
        /// </summary>
        public int maxrasterwidth = 8000;

        /// <summary>
        /// stores the target bounding box for a xobject form
        /// </summary>
        private double[] targetbbox = null;

        /// <summary>
        /// stores normalized text objects
        /// </summary>
        private ArrayList normalizedtextobjects = null;

        /// <summary>
        /// stores normalized image objects
        /// </summary>
        private ArrayList normalizedimageobjects = null;

        /// <summary>
        /// stores parsed page objects
        /// </summary>
        internal List<PDFRenderingSnapshot> pageobjects = null;

        /// <summary>
        /// the rendered page bitmap
        /// </summary>
        public Bitmap bitmapobj;

        /// <summary>
        /// the color to fill the background with
        /// </summary>
        private Color clearcolor = Color.White;

        /// <summary>
        /// hashtable caching decoded inline images by the hash of their data
        /// </summary>
        Hashtable inlineImages = new Hashtable();

        /// <summary>
        /// Use this method to free object resources.
        /// </summary>
        public override void Dispose()
        {
            // Font caches go first and the base converter follows; after that, the snapshot lists
            // are only emptied and dropped, not disposed one by one.
            fontcache.Dispose();
            base.Dispose();

            // Each list is cleared only when it exists, and the nulling below means a second
            // Dispose finds nothing left to clear.
            if (normalizedimageobjects != null)
            {
                normalizedimageobjects.Clear();
            }
            if (normalizedtextobjects != null)
            {
                normalizedtextobjects.Clear();
            }
            if (pageobjects != null)
            {
                pageobjects.Clear();
            }
            if (contentstreamobjects != null)
            {
                contentstreamobjects.Clear();
            }
            if (groupedpageobjects != null)
            {
                groupedpageobjects.Clear();
            }
            if (normalizedpageobjects != null)
            {
                normalizedpageobjects.Clear();
            }
            if (parsedpageobjects != null)
            {
                parsedpageobjects.Clear();
            }
            // Dropping the references leaves the disposed converter holding no parsed snapshots. A
            // later getObjects call would have to rebuild pageobjects before anything could be
            // drawn again.
            normalizedtextobjects = null;
            normalizedimageobjects = null;
            pageobjects = null;
            contentstreamobjects = null;
            groupedpageobjects = null;
            normalizedpageobjects = null;
            parsedpageobjects = null;
            Bitmap b;

            // The inline-image table holds bitmaps that DrawImage copied for caching, so each
            // value is handed to DisposeBitmap before the table itself is cleared.
            foreach (DictionaryEntry a in inlineImages)
            {
                b = (Bitmap)a.Value;
                PDFUtils.DisposeBitmap(ref b);
            }
            inlineImages.Clear();
        }

        /// <summary>
        /// this method is used to obtain image page objects in asynchronous/batch mode.
        /// each object contains the necessary information to render its page as an image.
        /// </summary>
        /// <param name="doc">
        ///     The document
        /// </param>
        /// <param name="type">
        ///     format of the image you want to have for pages
        /// </param>
        /// <returns>
        /// array of PDFImageConverter objects, one per page.
        /// </returns>
        public static PDFImageConverter[] getImagePages(PDFDocument doc, PDFUtils.ImageType type)
        {
            // Builds one converter per page, in document order. None of them is parsed yet: each
            // caller still calls Parse on the converter it wants. Example: a three-page document
            // yields an array of three, and element i renders doc.Pages[i].
            ArrayList reslist = new ArrayList();
            for (int i = 0; i < doc.Pages.Count; i++)
            {
                PDFPage page = doc.Pages[i];
                // The page object id goes to the page constructor, which searches doc.Pages again
                // to work out the zero-based PageNumber.
                PDFImageConverter c = new PDFImageConverter(page.Id, doc, type);
                reslist.Add(c);
            }
            return (PDFImageConverter[])reslist.ToArray(typeof(PDFImageConverter));
        }

        /// <summary>
        /// Creates a converter that represents a PDF page as an image.
        /// </summary>
        /// <param name="pid">
        /// The page ID.
        /// </param>
        /// <param name="doc">
        /// The PDFDocument.
        /// </param> 
        /// <param name="type">
        /// The format of the image.
        /// </param> 
        /// <returns>
        /// The converter for the page.
        /// </returns> 
        public static PDFImageConverter getImagePage(int pid, PDFDocument doc, PDFUtils.ImageType type)
        {
            // Thin factory over the private page constructor. pid should be the id of a /Page
            // object; for any other id PageNumber stays -1.
            PDFImageConverter b = new PDFImageConverter(pid, doc, type);
            return b;
        }

        /// <summary>
        /// Builds a converter for a form XObject instead of a page. formid is the form's object id.
        /// The caller's scales are passed through so the form rasterizes at the caller's pixel
        /// density, and target becomes targetbbox.
        /// </summary>
        public static PDFImageConverter getEmbedddedForm(int formid, ref PDFDocument doc, double coordscalex, double coordscaley, double[] target)
        {
            PDFImageConverter b = new PDFImageConverter(formid, doc, coordscalex, coordscaley, target);
            return b;
        }

        /// <summary>
        /// if set to true, a transparent diagonal line spanning the page is drawn into the EMF to fix the page boundaries
        /// </summary>
        public bool EMFSetPageBoundariesByDiagonalLine = true;

        /// <summary>
        /// Callback given to the content-stream parser to rasterize a form XObject through a child
        /// converter. oDictionary supplies /Group and /BBox and oId is the form object. When
        /// softmask is set and is not /None, it names a soft mask whose /G form is rendered and
        /// folded into the form bitmap. The returned array always has one element: a snapshot for
        /// /S /Transparency groups, and null for every other group, so callers must check it.
        /// </summary>
        internal PDFRenderingSnapshot[] processEmbeddedForm(PDFContentStreamParser sender, PDFDictionary oDictionary, int oId, ref PDFDocument doc, string softmask)
        {
            PDFDictionary d = null;
            // /Group is either an indirect reference "n 0 R", resolved through the document, or an
            // inline dictionary string parsed in place.
            string s = oDictionary["/Group"];
            int i = 0;
            if (PDFUtils.isPDFObject(s, out i))
            {
                d = doc.getDictionaryFromID(i);
            }
            else
            {
                d = new PDFDictionary(s);
            }
            // /BBox may itself be a reference. getObjectAsStringFromString yields the array text,
            // and PDFArrayToDoubleArray splits it into the four numbers x0 y0 x1 y1 used for the
            // mask and the result matrix.
            string a = oDictionary["/BBox"];
            a = doc.getObjectAsStringFromString(a);
            double[] f = PDFUtils.PDFArrayToDoubleArray(a);
            // The child converter takes this converter's coordinate scales, so one PDF unit of the
            // form covers as many pixels as one unit of the page being drawn.
            PDFImageConverter c = getEmbedddedForm(oId, ref doc, coordinatescalex, coordinatescaley, f);

            // Parse fills c.bitmapobj. The reference is taken and the field nulled, so disposing c
            // further down does not take the form bitmap with it.
            c.Parse();
            Bitmap d1 = c.bitmapobj;
            c.bitmapobj = null;

            // The mask test is case-insensitive on /None; a null softmask skips masking entirely.
            if (softmask != null && softmask.ToLower() != "/none")
            {
                int softmaskobjid = 0;
                PDFDictionary softmaskobj = null;
                // Same resolution rule as /Group: an object reference is looked up, anything else
                // is parsed as an inline dictionary.
                if (PDFUtils.isPDFObject(softmask, out softmaskobjid))
                {
                    softmaskobj = doc.getDictionaryFromID(softmaskobjid);
                }
                else
                {
                    softmaskobj = new PDFDictionary(softmask);
                }
                // Only a mask whose /G is an indirect reference to a form is supported. Any other
                // /G reaches the throw at the end of this block and aborts the form.
                string a1 = softmaskobj["/G"];
                if (PDFUtils.isPDFObject(a1, out softmaskobjid))
                {
                    // The mask converter replaces c. Its bounds are pinned to the group's /BBox
                    // using min and max, so reversed corners still give a positive box, and the
                    // extraction area is reset only after all four bounds are set.
                    c = getEmbedddedForm(softmaskobjid, ref doc, coordinatescalex, coordinatescaley, f);
                    c.boundingx0 = Math.Min(f[0], f[2]);
                    c.boundingx1 = Math.Max(f[0], f[2]);
                    c.boundingy0 = Math.Min(f[1], f[3]);
                    c.boundingy1 = Math.Max(f[1], f[3]);
                    c.PageResetExtractionArea();
                    c.Parse();
                    Bitmap d2 = c.bitmapobj;
                    c.bitmapobj = null;

                    // The rendered mask is stretched onto a 32-bit ARGB canvas the exact size of
                    // the form bitmap, so every form pixel has a mask pixel at the same
                    // coordinates in the copy loop below.
                    Bitmap canvasimage = new Bitmap(d1.Width, d1.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);

                    using (Graphics canvasgraphics = Graphics.FromImage(canvasimage))
                    {
                        PDFUtils.SetupGraphicsHighQuality(canvasgraphics);
                        canvasgraphics.DrawImage(d2, 0, 0, canvasimage.Width, canvasimage.Height);
                    }
                    PDFUtils.DisposeBitmap(ref d2);

                    // /S chooses how the mask is read. /Luminosity adds a backdrop, /Alpha uses
                    // the mask as drawn, and any other value leaves the form bitmap unmasked.
                    if (softmaskobj["/S"] != null)
                    {
                        bool applymask = true;
                        switch (softmaskobj["/S"])
                        {
                            case "/Luminosity":
                                {
                                    double[] backdrop = null;
                                    // Without /BC the backdrop is opaque black, so areas the mask
                                    // form leaves transparent read as black after compositing.
                                    Color backdropColor = Color.FromArgb(255, Color.Black);
                                    if (softmaskobj["/BC"] != null)
                                    {
                                        string backdropString = softmaskobj["/BC"];
                                        backdropString = doc.getObjectAsStringFromString(backdropString);
                                        backdrop = PDFUtils.PDFArrayToDoubleArray(backdropString);
                                        // The length of the /BC array picks the colour model: 1 is
                                        // gray, 3 is RGB, 4 is CMYK, and any other length keeps
                                        // black. Components in 0..1 are scaled to 0..255 with
                                        // truncation; for example, gray 0.5 gives 127 in all three
                                        // channels.
                                        switch (backdrop.Length)
                                        {
                                            case 1:
                                                backdropColor = Color.FromArgb(255, (int)(backdrop[0] * 255D), (int)(backdrop[0] * 255D), (int)(backdrop[0] * 255D));
                                                break;
                                            case 3:
                                                backdropColor = Color.FromArgb(255, (int)(backdrop[0] * 255D), (int)(backdrop[1] * 255D), (int)(backdrop[2] * 255D));
                                                break;
                                            case 4:
                                                // CMYK is converted with integer maths: each channel
                                                // is (255 - K*255) × (255 - component*255) / 255.
                                                // Example: C 1, M 0, Y 0, K 0 gives mul255 255 and
                                                // values 0, 255, 255, which is cyan. The locals
                                                // cyan, magenta and yellow are passed to FromArgb as
                                                // red, green and blue.
                                                int mul255 = 255 - (int)(backdrop[3] * 255D);
                                                int cyan = (mul255 * (255 - (int)(backdrop[0] * 255D))) / 255;
                                                int magenta = (mul255 * (255 - (int)(backdrop[1] * 255D))) / 255;
                                                int yellow = (mul255 * (255 - (int)(backdrop[2] * 255D))) / 255;
                                                backdropColor = Color.FromArgb(255, cyan, magenta, yellow);
                                                break;
                                        }
                                    }
                                    // The mask is drawn over a canvas cleared to the backdrop, so
                                    // its transparent areas take the backdrop colour before the
                                    // pixel copy reads them.
                                    Bitmap newcanvasimage = new Bitmap(canvasimage.Width, canvasimage.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                                    using (Graphics cGr = Graphics.FromImage(newcanvasimage))
                                    {
                                        cGr.Clear(backdropColor);
                                        cGr.DrawImage(canvasimage, 0, 0);
                                    }
                                    PDFUtils.DisposeBitmap(ref canvasimage);
                                    canvasimage = newcanvasimage;
                                }
                                break;
                            case "/Alpha":
                                //nothing to do, there is no background => we need to create a complete mask

                                break;
                            default:
                                applymask = false;
                                break;
                        }

                        // For every pixel of the form bitmap, A is set to R of the mask canvas
                        // pixel at the same column and row. Both bitmaps have the form bitmap's
                        // size, so the loop bounds fit both.
                        if (applymask)
                        {
                            using (Bitmap32 l = new Bitmap32(d1))
                            {
                                using (Bitmap32 b32 = new Bitmap32(canvasimage))
                                {
                                    for (int row = 0; row < d1.Height; row++)
                                    {
                                        for (int column = 0; column < d1.Width; column++)
                                        {
                                            l.SetXY(column, row);
                                            b32.SetXY(column, row);
                                            l.A = b32.R;

                                        }
                                    }

                                }
                            }
                        }
                    }
                }
                else
                {
                    // Reached when the soft mask's /G is not an object reference; the exception
                    // escapes to whoever invoked the parser.
                    throw new Exception("found a different softmask type");
                }
            }
            // c is now the mask converter if a mask was rendered, otherwise the form converter.
            // Its bitmap was detached in both cases, so disposing it leaves d1 intact.
            c.Dispose();
            c = null;
            PDFRenderingSnapshot g = null;
            // Only a group whose /S is /Transparency produces a snapshot; any other group returns
            // an array holding null.
            string subType=d["/S"];
            if (subType != null && subType == "/Transparency")
            {
                // The matrix maps the unit square onto the /BBox: it scales by width and height
                // and translates to the lower-left corner. Example: /BBox [10 20 110 70] gives
                // m[0][0] 100, m[1][1] 50 and translation (10, 20).
                PDFMatrix m = new PDFMatrix();
                m[0][0] = Math.Abs(f[0] - f[2]) * 1;
                m[1][1] = Math.Abs(f[1] - f[3]) * 1;
                m[2][0] = Math.Min(f[0], f[2]) * 1;
                m[2][1] = Math.Min(f[1], f[3]) * 1;

                // d1 is handed to DisposeBitmap straight after the snapshot is built, so the
                // snapshot must not depend on the d1 instance afterwards.
                g = new PDFRenderingSnapshot(m, d1);
                PDFUtils.DisposeBitmap(ref d1);
            }
            return new PDFRenderingSnapshot[] { g };
        }

        /// <summary>
        /// this is the default constructor for use by the getEmbeddedForm method
        /// </summary>
        /// <param name="formid">
        /// the form id
        /// </param>
        /// <param name="doc">
        /// the PDF document
        /// </param> 
        /// <param name="coordscalex">
        /// x scale
        /// </param>
        private PDFImageConverter(int formid, PDFDocument doc, double coordscalex, double coordscaley, double[] target)
        {
            // The form's dictionary serves as the page dictionary, and its /Contents is pointed
            // back at the form object itself, so the parser reads the form stream as page
            // contents. This writes into the dictionary instance that getDictionaryFromID
            // returned.
            dict = doc.getDictionaryFromID(formid);
            dict["/Contents"] = "[ " + formid + " 0 R ]";
            offset = doc.getOffsetFromID(formid);
            objid = formid;
            this.doc = doc;
            targetbbox = target;
            // Annotation extraction is switched on, and PageNumber -1 marks the converter as not
            // tied to any page.
            this.ExtractAnnotations = true;
            PageNumber = -1;
            // The callers in this class read bitmapobj from form converters, not the encoded
            // bytes, so BMP is only the format ParseGraphics encodes with.
            imagetype = PDFUtils.ImageType.bmp;
            // Background is fully transparent white, so pixels the form never paints stay
            // transparent and the form composites over whatever lies beneath it.
            clearcolor = System.Drawing.Color.FromArgb(0, Color.White);
            // Bounds come from the form's own /BBox, normalized with min and max. Example: [100
            // 200 0 0] gives x0 0, x1 100, y0 0 and y1 200.
            string xobjbox = this.dict["/BBox"];
            xobjbox = doc.getObjectAsStringFromString(xobjbox);
            double[] p = PDFUtils.PDFArrayToDoubleArray(xobjbox);
            boundingx0 = Math.Min(p[0], p[2]);
            boundingy0 = Math.Min(p[1], p[3]);
            boundingy1 = Math.Max(p[1], p[3]);
            boundingx1 = Math.Max(p[0], p[2]);
            // Called only once all four bounds are set, and before the caller's scales are
            // assigned.
            PageResetExtractionArea();
            // The caller's scales override the defaults, so a form is rasterized at the same
            // pixels per unit as its parent.
            this.coordinatescalex = coordscalex;
            this.coordinatescaley = coordscaley;
        }

        /// <summary>
        /// this is the basic constructor, inherited by the intemediate (PDFConverter) and the derived two (PDFCSSConverter & PDFImageConverter). 
        /// When the constructor represents a standard document (i.e. is not an embedded form), the objectID = object id representing a PDF type /Page
        /// When the intent is to create an embedded form converter, the objectID represents the id of the form object, e.g, the object that contains the
        /// hierarchy /XObject &lt;&lt;/Subtype /Form>> and a reference to the embedded stream object.
        /// </summary>
        /// <param name="objectID">
        /// the object id. if this object represents a page, then this object should contain /Type /Page
        /// </param>
        /// <param name="doc">
        /// the document
        /// </param>
        private PDFImageConverter(int objectID, PDFDocument doc, PDFUtils.ImageType type)
            : base(objectID, doc)
        {
            // PageNumber is the zero-based index of objectID in doc.Pages, or -1 when no page has
            // that id. Example: page ids 5, 9 and 14 with objectID 9 give 1.
            PageNumber = -1;
            for (int i = 0; i < doc.Pages.Count; i++)
            {
                if (doc.Pages[i].Id == objectID)
                {
                    PageNumber = i;
                    break;
                }
            }
            this.imagetype = type;
            // ScaleFactor is the output page width over the PDF page width; for example, 1224 /
            // 612 gives 2. Pen widths in DrawText and FillAllVectorLinesWithColor are multiplied
            // by it.
            this.ScaleFactor = outputpagewidth / Width;
        }

        /// <summary>
        /// Parses control tags.
        /// </summary>
        /// <param name="g">
        /// The Graphics.
        /// </param>
        protected void ParseAnnotations(Graphics g)
        {
            // Form controls are handled before the other annotations. Parse calls this last, after
            // all page content, so everything drawn here lands on top of the page.
            this.ParseControlCSS(g);
            this.ParseAnnotationCSS(g);
        }

        /// <summary>
        /// Turns an annotation's normal appearance (/AP /N) into snapshots. extrax and extray are
        /// added to the lower-left corner of the appearance /BBox to form the drawing origin. An
        /// empty list is returned when /N or /BBox is missing. /AP may be inline or a reference,
        /// but /N is always read as a reference, "n g R".
        /// </summary>
        private List<PDFRenderingSnapshot> getAPNormalView(PDFDictionary d, double extray, double extrax, Graphics g)
        {
            string ap = d["/AP"];
            PDFDictionary apdictobj = null;
            string bbox = null;
            if (PDFUtils.StartsWith(ap, "<<"))
            {
                apdictobj = new PDFDictionary(ap);
            }
            else
            {
                // Only the first token of the reference is parsed, so the generation number plays
                // no part in the lookup.
                apdictobj = this.doc.getDictionaryFromID(PDFUtils.IntParseFast(ap.Split(' ')[0]));
            }
            ap = apdictobj["/N"];
            if (ap == null)
            {
                return new List<PDFRenderingSnapshot>();
            }
            apdictobj = this.doc.getDictionaryFromID(PDFUtils.IntParseFast(ap.Split(' ')[0]));
            bbox = apdictobj["/BBox"];
            if (bbox == null)
            {
                return new List<PDFRenderingSnapshot>();
            }
            // The brackets are stripped and the text split on spaces; only the first two numbers,
            // the lower-left corner, are used. Example: "[0 0 200 50]" with extrax 100 and extray
            // 700 gives the origin (100, 700).
            bbox = bbox.Substring(1, bbox.Length - 2).Trim();
            string[] bboxarr = bbox.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

            double x = PDFUtils.FloatParse(bboxarr[0]) + extrax;
            double y = PDFUtils.FloatParse(bboxarr[1]) + extray;

            // Parser and rendering context are built from this converter's geometry, so appearance
            // coordinates map into the same pixel space as page content.
            PDFContentStreamParser parser = new PDFContentStreamParser(unknownchar, false, AutoRotateAngle, OriginalWidth, OriginalHeight, Height, boundingx0, boundingx1, boundingy0, boundingy1, coordinatescalex, coordinatescaley, this.ExtraOffset);
            // Fonts come from the appearance's resources. When getFonts returns null, the page
            // dictionary's fonts are used instead.
            List<PDFFont> fonts = PDFContentStreamParser.getFonts(apdictobj, ref doc, unknownchar);
            if (fonts == null)
            {
                fonts = PDFContentStreamParser.getFonts(this.dict, ref doc, unknownchar);
            }
            PDFRenderingContext rs = new PDFRenderingContext(ref doc, unknownchar, fonts, AutoRotateAngle, OriginalWidth, OriginalHeight, Height, this.ExtraOffset, boundingx0, boundingx1, boundingy0, boundingy1, coordinatescalex, coordinatescaley, true);
            // The current matrix starts as a pure translation to the origin, and any /Matrix below
            // composes with it.
            PDFMatrix cm = new PDFMatrix();
            cm[2][0] = x;
            cm[2][1] = y;
            rs.setCM(cm);
            // A /Resources value with three tokens whose first parses as an integer is treated as
            // an indirect reference; anything else is parsed as an inline dictionary. Only the
            // ExtGState, Pattern and Shading name lists are copied into the context.
            if (apdictobj["/Resources"] != null)
            {
                string res = apdictobj["/Resources"];
                PDFDictionary resources = null;
                int resId = 0;
                if (res.Split(' ').Length == 3 && PDFUtils.TryIntParseFast(res.Split(' ')[0], ref resId))
                {
                    resources = this.doc.getDictionaryFromID(resId);
                }
                else
                {
                    resources = new PDFDictionary(apdictobj["/Resources"]);

                }
                if (resources["/ExtGState"] != null)
                {
                    rs.graphicsstates = PDFUtils.nameList(resources["/ExtGState"], ref doc);
                }
                if (resources["/Pattern"] != null)
                {
                    rs.patterns = PDFUtils.nameList(resources["/Pattern"], ref doc);
                }
                if (resources["/Shading"] != null)
                {
                    rs.shadings = PDFUtils.nameList(resources["/Shading"], ref doc);
                }
            }
            // /Matrix is applied by turning "[a b c d e f]" into the operator text "a b c d e f
            // cm" and executing it on the context. Example: "[1 0 0 1 5 5]" becomes "1 0 0 1 5 5
            // cm".
            if (apdictobj["/Matrix"] != null)
            {
                string m = apdictobj["/Matrix"];
                m = m.Substring(1, m.Length - 2).Trim();
                m += " cm";
                rs.ExecuteCommand(m, false);
            }
            List<PDFObject> imageobjs = new List<PDFObject>();
            List<PDFObject> formobjs = new List<PDFObject>();
            // Colour spaces fall back to the page's own when the appearance defines none.
            List<string> colorspaces = PDFContentStreamParser.getColorspaces(apdictobj, this.doc);
            if (colorspaces == null) colorspaces = PDFContentStreamParser.getColorspaces(this.dict, this.doc);
            PDFContentStreamParser.buildimageformList(ref apdictobj, ref doc, out formobjs, out imageobjs);
            // The /N stream is decoded to raw bytes and parsed with processEmbeddedForm as the
            // form callback, so forms nested inside an appearance are rasterized the same way as
            // forms in page content.
            PDFObject objstrm = doc.getObjectFromID(PDFUtils.IntParseFast(ap.Split(' ')[0]));

            MemoryStream ms = new MemoryStream(PDFObjectDecoder.ByteDecoder(objstrm, doc));
            List<PDFRenderingSnapshot> res1 = parser.parse(ref ms, ref fonts, ref rs, ref imageobjs, ref formobjs, ref colorspaces, ref doc, false, processEmbeddedForm);
            // The stream and working lists are released; the snapshot list is the only thing
            // returned.
            ms.Close();
            ms = null;
            imageobjs.Clear();
            formobjs.Clear();
            fonts.Clear();
            imageobjs = null;
            formobjs = null;
            fonts = null;
            rs = null;
            parser = null;
            return res1;
        }

        /// <summary>
        /// Draws the highlight annotations, using their /AP stream definitions when present.
        /// </summary>
        /// <param name="g">
        /// The graphics.
        /// </param>
        private void DrawHighlights(Graphics g)
        {
            double angle = PDFUtils.Deg2Rad(AutoRotateAngle);
            double out1x = (this.boundingy0) * Math.Abs(Math.Sin(angle)) + (this.boundingx0) * Math.Abs(Math.Cos(angle));
            double out1y = (this.boundingx0) * Math.Abs(Math.Sin(angle)) + (this.boundingy0) * Math.Abs(Math.Cos(angle));
            double out2x = (this.boundingy1) * Math.Abs(Math.Sin(angle)) + (this.boundingx1) * Math.Abs(Math.Cos(angle));
            double out2y = (this.boundingx1) * Math.Abs(Math.Sin(angle)) + (this.boundingy1) * Math.Abs(Math.Cos(angle));

            double out3x = (this.boundingx0) * Math.Abs(Math.Sin(angle)) + (this.boundingy0) * Math.Abs(Math.Cos(angle));
            double out3y = (this.boundingy0) * Math.Abs(Math.Sin(angle)) + (this.boundingx0) * Math.Abs(Math.Cos(angle));
            double out4x = (this.boundingx1) * Math.Abs(Math.Sin(angle)) + (this.boundingy1) * Math.Abs(Math.Cos(angle));
            double out4y = (this.boundingy1) * Math.Abs(Math.Sin(angle)) + (this.boundingx1) * Math.Abs(Math.Cos(angle));
            // Nothing is drawn unless ExtractAnnotations is set.
            if (!this.ExtractAnnotations)
            {
                return;
            }
            if (this.annots != null)
            {
                //highlights
                foreach (PDFDictionary d in this.annots)
                {
                    // Each /Highlight is drawn from its appearance stream when /AP exists, and
                    // otherwise as filled rectangles built from /QuadPoints.
                    if (d.IsSubtype("/Highlight"))
                    {
                        double x = 0, y = 0;
                        // /Rect is read as an inline array. Its first two numbers, the lower-left
                        // corner, become the appearance offset passed to getAPNormalView.
                        string rect = d["/Rect"];
                        rect = rect.Substring(1, rect.Length - 2).Trim();
                        string[] rectarr = rect.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                        if (d["/AP"] != null)
                        {
                            x = PDFUtils.FloatParse(rectarr[0]);
                            y = PDFUtils.FloatParse(rectarr[1]);
                            List<PDFRenderingSnapshot> pseudoannot = this.getAPNormalView(d, y, x, g);
                            Region g1 = null;
                            double opa = 1;
                            // /CA is the annotation's constant opacity. A value that fails to
                            // parse is ignored, so the opacity stays 1.
                            if (d["/CA"] != null)
                            {
                                try
                                {
                                    opa = PDFUtils.FloatParse(d["/CA"]);
                                }
                                catch
                                {

                                }
                            }
                            // The clip is copied through its region data before each snapshot, so
                            // later changes to g.Clip cannot alter the saved copy. Transform and
                            // clip are restored after drawing, and snapshots that SetClipRegion
                            // rejects are skipped.
                            foreach (PDFRenderingSnapshot vs in pseudoannot)
                            {
                                g1 = new Region(g.Clip.GetRegionData());
                                if (this.SetClipRegion(vs, ref g))
                                {
                                    if (!vs.IsImage)
                                    {
                                        this.DrawText(vs, ref g);
                                    }
                                    else
									{
										// A negative ImageID marks a vector path. Its fill and
										// stroke alpha (ca and CA) are multiplied by the
										// annotation opacity; for example, ca 1 with /CA 0.4 draws
										// at 0.4. Bitmap images are drawn unchanged.
										if(vs.ImageID<0)
											{
                                            vs.GraphicsState.ca = vs.GraphicsState.ca * opa;
                                            vs.GraphicsState.CA = vs.GraphicsState.CA * opa;
												DrawVector(vs, ref g);
											}
											else
                                        {
                                            DrawImage(vs, ref g);
                                        }
                                    }
                                    g.ResetTransform();
                                    g.Clip = g1;
                                }
                            }
                        }
                        else
                        {
                            // /QuadPoints holds eight numbers per quadrilateral, four corners of x
                            // y. Each group becomes one axis-aligned box from the min and max of
                            // its coordinates. Example: 100 712 200 712 100 700 200 700 gives x
                            // 100..200 and y 700..712.
                            double[] points = new double[4];
                            string qp = d["/QuadPoints"];
                            qp = doc.getObjectAsStringFromString(qp);
                            double[] qpbox = PDFUtils.PDFArrayToDoubleArray(qp);
                            for (int i = 0; i < qpbox.Length; i += 8)
                            {
                                points[0] = Math.Min(Math.Min(qpbox[i + 0], qpbox[i + 2]), Math.Min(qpbox[i + 4], qpbox[i + 6]));
                                points[1] = Math.Min(Math.Min(qpbox[i + 1], qpbox[i + 3]), Math.Min(qpbox[i + 5], qpbox[i + 7]));
                                points[2] = Math.Max(Math.Max(qpbox[i + 0], qpbox[i + 2]), Math.Max(qpbox[i + 4], qpbox[i + 6]));
                                points[3] = Math.Max(Math.Max(qpbox[i + 1], qpbox[i + 3]), Math.Max(qpbox[i + 5], qpbox[i + 7]));
                                // The fill is fully opaque yellow. Parse calls DrawHighlights
                                // before any page snapshot is drawn, so page content is painted
                                // over the rectangle instead of being hidden by it.
                                Color c = Color.FromArgb(255, 255, 255, 0);
                                // The box's top-left corner in PDF terms is (min x, max y), made
                                // relative to the page bounds origin.
                                PointD p = new PointD(Math.Min(points[0], points[2]), Math.Max(points[1], points[3]));
                                p.X -= boundingx0;
                                p.Y -= boundingy0;
                                SizeF sz = new SizeF((float)Math.Abs(points[0] - points[2]), (float)Math.Abs(points[1] - points[3]));
                                // With auto-rotation, the corner is placed in a translation-only
                                // matrix, rotated by PageRotate, and the rotated translation is
                                // read back out.
                                if (autoRotate)
                                {
                                    PDFMatrix mx = new PDFMatrix();
                                    mx[2][0] = p.X;
                                    mx[2][1] = p.Y;
                                    mx = mx.PageRotate(OriginalWidth, OriginalHeight, AutoRotateAngle);
                                    p.X = mx[2][0];
                                    p.Y = mx[2][1];
                                }
                                // PDF y grows upward and image y grows downward, so y becomes
                                // Height - y before scaling, with Shiftx, Shifty and ExtraOffset
                                // added. Example: Height 792, corner y 712, scales 1 and no shifts
                                // put the top at pixel 80.
                                PointD adjusted = new PointD(coordinatescalex * (p.X + Shiftx), coordinatescaley * (Height - p.Y + Shifty) + ExtraOffset);
                                sz.Height *= (float)coordinatescaley;
                                sz.Width *= (float)coordinatescalex;
                                g.FillRectangle(new SolidBrush(c), new RectangleF(adjusted.GetPointF(), sz));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Parses the annotations based on their respective /AP stream definitions.
        /// </summary>
        /// <param name="g">
        /// The graphics.
        /// </param>
        private void ParseAnnotationCSS(Graphics g)
        {
            // Draws link borders, FreeText boxes and stamps for the page's annotations, and only
            // when ExtractAnnotations is set.
            if (!this.ExtractAnnotations)
            {
                return;
            }

            string block = "";
            double angle = PDFUtils.Deg2Rad(AutoRotateAngle);
            double out1x = (this.boundingy0) * Math.Abs(Math.Sin(angle)) + (this.boundingx0) * Math.Abs(Math.Cos(angle));
            double out1y = (this.boundingx0) * Math.Abs(Math.Sin(angle)) + (this.boundingy0) * Math.Abs(Math.Cos(angle));
            double out2x = (this.boundingy1) * Math.Abs(Math.Sin(angle)) + (this.boundingx1) * Math.Abs(Math.Cos(angle));
            double out2y = (this.boundingx1) * Math.Abs(Math.Sin(angle)) + (this.boundingy1) * Math.Abs(Math.Cos(angle));

            double out3x = (this.boundingx0) * Math.Abs(Math.Sin(angle)) + (this.boundingy0) * Math.Abs(Math.Cos(angle));
            double out3y = (this.boundingy0) * Math.Abs(Math.Sin(angle)) + (this.boundingx0) * Math.Abs(Math.Cos(angle));
            double out4x = (this.boundingx1) * Math.Abs(Math.Sin(angle)) + (this.boundingy1) * Math.Abs(Math.Cos(angle));
            double out4y = (this.boundingy1) * Math.Abs(Math.Sin(angle)) + (this.boundingx1) * Math.Abs(Math.Cos(angle));
            if (this.annots != null)
            {
                //hyperlinks (straight AS=/I only)
                foreach (PDFDictionary d in this.annots)
                {
                    // A link gets a border only when it has a /BS border-style dictionary and that
                    // dictionary has an /S style.
                    if (d.IsSubtype("/Link"))
                    {
                        if (d["/BS"] != null)
                        {
                            PDFDictionary bs = new PDFDictionary(d["/BS"]);
                            // Pen width defaults to the average of the two scales, one PDF unit,
                            // and /W multiplies it. Example: scales 2 and 2 with /W 3 give a
                            // 6-pixel pen. A zero width skips the link.
                            double width = (coordinatescalex + coordinatescaley) / 2.0;
                            if (bs["/W"] != null)
                            {
                                width = PDFUtils.FloatParse(bs["/W"]) * (coordinatescalex + coordinatescaley) / 2.0;
                            }
                            if (width == 0)
                            {
                                continue;
                            }
                            if (bs["/S"] != null)
                            {
                                string rect = d["/Rect"];
                                rect = doc.getObjectAsStringFromString(rect);
                                double[] arr = PDFUtils.PDFArrayToDoubleArray(rect);
                                // basex and basey are the page origin under rotation. At 0 degrees
                                // they are boundingx0 and boundingy0; at 90 degrees the |sin| and
                                // |cos| factors swap them to boundingy0 and boundingx0.
                                double basey = Math.Abs(Math.Cos(PDFUtils.Deg2Rad(this.AutoRotateAngle))) * this.boundingy0 + Math.Abs(Math.Sin(PDFUtils.Deg2Rad(this.AutoRotateAngle))) * this.boundingx0;
                                double basex = Math.Abs(Math.Sin(PDFUtils.Deg2Rad(this.AutoRotateAngle))) * this.boundingy0 + Math.Abs(Math.Cos(PDFUtils.Deg2Rad(this.AutoRotateAngle))) * this.boundingx0;
                                //draw rectangle, underline or broken line per bs["/S"] values /U /D where default is /S aka solid
                                PointD p = new PointD((Math.Min(arr[0], arr[2]) - basex) * this.coordinatescalex, (this.Height - (Math.Min(arr[1], arr[3]) - basey)) * this.coordinatescaley);
                                // The size is the rect's width and height in PDF units times the
                                // matching coordinate scale.
                                SizeF sz = new SizeF((float)(Math.Abs(arr[0] - arr[2]) * this.coordinatescalex), (float)(Math.Abs(arr[1] - arr[3]) * this.coordinatescaley));
                                Pen linkpen = new Pen(Brushes.Black, (float)width);
                                PointD p2 = new PointD(p.X + sz.Width, p.Y);
                                PointD p3 = new PointD(p.X + sz.Width, p.Y + sz.Height);
                                PointD p4 = new PointD(p.X, p.Y + sz.Height);
                                // An /U style draws only one line, from p to p2.
                                if (bs["/S"] == "/U")
                                {
                                    g.DrawLine(linkpen, p.GetPointF(), p2.GetPointF());
                                }
                                else
                                {
                                    if (bs["/S"] == "/D")
                                    {
                                        // A /D style takes its pattern from /D, or 3 on and 3 off
                                        // by default, copied element by element into the pen. GDI+
                                        // measures dash entries in pen widths, so 3,3 with a
                                        // 2-pixel pen gives 6-pixel dashes and gaps.
                                        float[] dashArray = (bs["/D"] != null) ? PDFUtils.PDFArrayToFloatArray(bs["/D"]) : new float[] { 3, 3 };

                                        float[] copyOfDashArray = dashArray;
                                        float[] dashEquivalent = new float[copyOfDashArray.Length];

                                        for (int i = 0; i < dashEquivalent.Length; i++)
                                        {
                                            dashEquivalent[i] = copyOfDashArray[i];
                                        }

                                        linkpen.DashPattern = dashEquivalent;
                                        linkpen.DashOffset = 0;
                                    }
                                    // Every style except /U, solid and dashed alike, strokes the
                                    // four sides as one path, with the first side added again at
                                    // the end.
                                    GraphicsPath gp = new System.Drawing.Drawing2D.GraphicsPath();
                                    gp.AddLine(p.GetPointF(), p2.GetPointF());
                                    gp.AddLine(p2.GetPointF(), p3.GetPointF());
                                    gp.AddLine(p3.GetPointF(), p4.GetPointF());
                                    gp.AddLine(p4.GetPointF(), p.GetPointF());
                                    gp.AddLine(p.GetPointF(), p2.GetPointF());
                                    g.DrawPath(linkpen, gp);
                                    gp.Dispose();
                                }
                                linkpen.Dispose();
                            }
                        }
                    }
                    // A FreeText box is drawn from its appearance stream when present, and
                    // otherwise as a red rectangle with optional /RD insets and an optional /CL
                    // callout line.
                    if (d.IsSubtype("/FreeText") && this.ExtractAnnotations)
                    {
                        double x = 0, y = 0, w = 0, h = 0;
                        string rect = d["/Rect"];
                        rect = rect.Substring(1, rect.Length - 2).Trim();
                        string[] rectarr = rect.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                        if (d["/AP"] != null)
                        {
                            x = PDFUtils.FloatParse(rectarr[0]);
                            y = PDFUtils.FloatParse(rectarr[1]);
                            // FreeText passes zero offsets, unlike highlights and stamps, so the
                            // appearance /BBox coordinates are taken directly as page positions.
                            List<PDFRenderingSnapshot> pseudoannot = this.getAPNormalView(d, 0, 0, g);
                            Region g1 = null;
                            double opa = 1;
                            if (d["/CA"] != null)
                            {
                                try
                                {
                                    opa = PDFUtils.FloatParse(d["/CA"]);
                                }
                                catch
                                {

                                }
                            }
                            foreach (PDFRenderingSnapshot vs in pseudoannot)
                            {
                                g1 = new Region(g.Clip.GetRegionData());
                                if (this.SetClipRegion(vs, ref g))
                                {
                                    if (!vs.IsImage)
                                    {
                                        this.DrawText(vs, ref g);
                                    }
                                    else
									{
										if(vs.ImageID<0)
											{
                                            vs.GraphicsState.ca = vs.GraphicsState.ca * opa;
                                            vs.GraphicsState.CA = vs.GraphicsState.CA * opa;
												DrawVector(vs, ref g);
											}
											else
                                        {
                                            DrawImage(vs, ref g);
                                        }
                                    }
                                    g.ResetTransform();
                                    g.Clip = g1;
                                }
                            }
                        }
                        else
                        {
                            // Rect corners may come in either order: the smaller x and y become
                            // the origin relative to the page bounds, and the differences scaled
                            // to pixels become w and h. Example: [300 500 100 400] gives x 100, y
                            // 400, w 200×scalex and h 100×scaley.
                            if (PDFUtils.FloatParse(rectarr[0]) < PDFUtils.FloatParse(rectarr[2]))
                            {
                                x = PDFUtils.FloatParse(rectarr[0]) - this.boundingx0;
                                w = (PDFUtils.FloatParse(rectarr[2]) - PDFUtils.FloatParse(rectarr[0])) * this.coordinatescalex;
                            }
                            else
                            {
                                x = PDFUtils.FloatParse(rectarr[2]) - this.boundingx0;
                                w = (PDFUtils.FloatParse(rectarr[0]) - PDFUtils.FloatParse(rectarr[2])) * this.coordinatescalex;
                            }
                            if (PDFUtils.FloatParse(rectarr[1]) < PDFUtils.FloatParse(rectarr[3]))
                            {
                                y = PDFUtils.FloatParse(rectarr[1]) - this.boundingy0;
                                h = (PDFUtils.FloatParse(rectarr[3]) - PDFUtils.FloatParse(rectarr[1])) * this.coordinatescaley;
                            }
                            else
                            {
                                y = PDFUtils.FloatParse(rectarr[3]) - this.boundingy0;
                                h = (PDFUtils.FloatParse(rectarr[1]) - PDFUtils.FloatParse(rectarr[3])) * this.coordinatescaley;
                            }
                            if (autoRotate)
                            {
                                PDFMatrix mx = new PDFMatrix();
                                mx[2][0] = x;
                                mx[2][1] = y;
                                mx = mx.PageRotate(OriginalWidth, OriginalHeight, AutoRotateAngle);
                                x = mx[2][0];
                                y = mx[2][1];

                            }
                            // From here x and y are image-direction PDF units, while w and h are
                            // already pixels; the position is scaled further down.
                            y = this.Height - y;
                            int rotationangle = this.AutoRotateAngle;
                            // Angles above 90 degrees are made negative before the adjustX and
                            // adjustY offsets are computed: 180 becomes -180 and 270 becomes -90.
                            if (rotationangle > 90)
                                rotationangle -= 360;
                            double dx = this.adjustX(rotationangle, w, h);
                            double dy = this.adjustY(rotationangle, w, h);
                            // Pixel position is scale × (PDF position + shift) plus the rotation
                            // offset, with ExtraOffset added to y.
                            PointD adjusted = new PointD(coordinatescalex * (x + Shiftx) + dx, coordinatescaley * (y + Shifty) + dy + ExtraOffset);
                            Pen annotpen = new Pen(Brushes.Red, (float)coordinatescalex);
                            // /RD insets the drawn rectangle. The first two numbers move the
                            // origin and shrink the box by the same amount; the last two only
                            // shrink it. Example with scales 1 and /RD [2 3 4 5]: x moves by 2, y
                            // by 3, w shrinks by 6 and h by 8.
                            string rd = d["/RD"];//abbreviate from default border		
                            if (!string.IsNullOrEmpty(rd))
                            {
                                rd = doc.getObjectAsStringFromString(rd);
                                double[] arr = PDFUtils.PDFArrayToDoubleArray(rd);
                                adjusted.X += arr[0] * coordinatescalex;
                                w -= arr[0] * coordinatescalex;
                                adjusted.Y += arr[1] * coordinatescaley;
                                h -= arr[1] * coordinatescaley;
                                w -= arr[2] * coordinatescalex;
                                h -= arr[3] * coordinatescaley;
                            }
                            g.DrawRectangle(annotpen, (float)adjusted.X, (float)adjusted.Y, (float)w, (float)h);
                            // /CL is the callout line. Four numbers give points p1 and p2; six add
                            // p3, and p2 to p3 is drawn as well. Each point is offset by the
                            // rotated page origin and scaled to pixels.
                            if (d["/CL"] != null && !string.IsNullOrEmpty(d["/CL"]))
                            {
                                double basey = Math.Abs(Math.Cos(PDFUtils.Deg2Rad(this.AutoRotateAngle))) * this.boundingy0 + Math.Abs(Math.Sin(PDFUtils.Deg2Rad(this.AutoRotateAngle))) * this.boundingx0;
                                double basex = Math.Abs(Math.Sin(PDFUtils.Deg2Rad(this.AutoRotateAngle))) * this.boundingy0 + Math.Abs(Math.Cos(PDFUtils.Deg2Rad(this.AutoRotateAngle))) * this.boundingx0;
                                string rect1 = d["/CL"];
                                rect1 = doc.getObjectAsStringFromString(rect1);
                                double[] arrv2 = PDFUtils.PDFArrayToDoubleArray(rect1);
                                PointD p1;
                                PointD p2;
                                if (arrv2.Length == 4)
                                {
                                    p1 = new PointD((arrv2[0] - basex) * this.coordinatescalex, (this.Height - arrv2[1] - basey) * this.coordinatescaley);
                                    p2 = new PointD((arrv2[2] - basex) * this.coordinatescalex, (this.Height - arrv2[3] - basey) * this.coordinatescaley);
                                }
                                else
                                {
                                    p1 = new PointD((arrv2[0] - basex) * this.coordinatescalex, (this.Height - arrv2[1] - basey) * this.coordinatescaley);
                                    p2 = new PointD((arrv2[2] - basex) * this.coordinatescalex, (this.Height - arrv2[3] - basey) * this.coordinatescaley);
                                    PointD p3 = new PointD((arrv2[4] - basex) * this.coordinatescalex, (this.Height - arrv2[5] - basey) * this.coordinatescaley);
                                    g.DrawLine(annotpen, p2.GetPointF(), p3.GetPointF());
                                }
                                g.DrawLine(annotpen, p1.GetPointF(), p2.GetPointF());
                                // Arrowhead at p1: a point 10×scalex to the right of p1 is turned
                                // by the line's angle and then by +30 degrees, and a stroke is
                                // drawn to it. The same point is then turned another -60 degrees,
                                // giving the second stroke at -30. The turns accumulate on parr,
                                // which is why the second one is -60.
                                PointD[] parr = new PointD[] { new PointD(p1.X + (10 * coordinatescalex), p1.Y) };
                                double a1 = Math.Atan2(p2.Y - p1.Y, p2.X - p1.X);
                                MatrixD m = new MatrixD();
                                m.RotateAt(PDFUtils.Rad2Deg(a1), p1);
                                m.TransformPoints(parr);

                                m.Reset();
                                m.RotateAt(30, p1);
                                m.TransformPoints(parr);
                                g.DrawLine(annotpen, p1.GetPointF(), parr[0].GetPointF());

                                m.Reset();
                                m.RotateAt(-60, p1);
                                m.TransformPoints(parr);
                                g.DrawLine(annotpen, p1.GetPointF(), parr[0].GetPointF());
                            }
                            annotpen.Dispose();
                        }
                    }
                    else if (d.IsSubtype("/Stamp"))
                    {
                        // A stamp is drawn when the annotation title, annotation or action flag is
                        // set. Its pixel box is computed first, with w and h rounded to whole
                        // pixels, so appearance images can be fitted into it.
                        if (this.ExtractAnnotationTitles || this.ExtractAnnotations || this.ExtractAnnotationActions)
                        {
                            string rect = d["/Rect"];
                            rect = rect.Substring(1, rect.Length - 2).Trim();
                            string[] rectarr = rect.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                            double x = 0, y = 0;
                            int w = 0, h = 0;
                            if (PDFUtils.FloatParse(rectarr[0]) < PDFUtils.FloatParse(rectarr[2]))
                            {
                                x = PDFUtils.FloatParse(rectarr[0]) - this.boundingx0;
                                w = (int)Math.Round((PDFUtils.FloatParse(rectarr[2]) - PDFUtils.FloatParse(rectarr[0])) * this.coordinatescalex, 0);
                            }
                            else
                            {
                                x = PDFUtils.FloatParse(rectarr[2]) - this.boundingx0;
                                w = (int)Math.Round((PDFUtils.FloatParse(rectarr[0]) - PDFUtils.FloatParse(rectarr[2])) * this.coordinatescalex, 0);
                            }
                            if (PDFUtils.FloatParse(rectarr[1]) < PDFUtils.FloatParse(rectarr[3]))
                            {
                                y = PDFUtils.FloatParse(rectarr[1]) - this.boundingy0;
                                h = (int)Math.Round((PDFUtils.FloatParse(rectarr[3]) - PDFUtils.FloatParse(rectarr[1])) * this.coordinatescaley, 0);
                            }
                            else
                            {
                                y = PDFUtils.FloatParse(rectarr[3]) - this.boundingy0;
                                h = (int)Math.Round((PDFUtils.FloatParse(rectarr[1]) - PDFUtils.FloatParse(rectarr[3])) * this.coordinatescaley, 0);
                            }
                            if (autoRotate)
                            {
                                PDFMatrix mx = new PDFMatrix();
                                mx[2][0] = x;
                                mx[2][1] = y;
                                mx = mx.PageRotate(OriginalWidth, OriginalHeight, AutoRotateAngle);
                                x = mx[2][0];
                                y = mx[2][1];

                            }
                            y = this.Height - y;
                            int rotationangle = this.AutoRotateAngle;
                            if (rotationangle > 90)
                                rotationangle -= 360;
                            double dx = this.adjustX(rotationangle, w, h);
                            double dy = this.adjustY(rotationangle, w, h);
                            int left = (int)Math.Round(coordinatescalex * (x + Shiftx) + dx, 0);
                            int top = (int)Math.Round(coordinatescaley * (y + Shifty) + dy + ExtraOffset, 0);
                            // The appearance offset is the /Rect's first two numbers as written,
                            // without the min and max normalization used for the box above.
                            if (d["/AP"] != null)
                            {
                                x = PDFUtils.FloatParse(rectarr[0]);
                                y = PDFUtils.FloatParse(rectarr[1]);
                                List<PDFRenderingSnapshot> pseudoannot = this.getAPNormalView(d, y, x, g);
                                Region g1 = null;
                                double opa = 1;
                                if (d["/CA"] != null)
                                {
                                    try
                                    {
                                        opa = PDFUtils.FloatParse(d["/CA"]);
                                    }
                                    catch
                                    {

                                    }
                                }
                                foreach (PDFRenderingSnapshot vs in pseudoannot)
                                {
                                    g1 = new Region(g.Clip.GetRegionData());
                                    if (this.SetClipRegion(vs, ref g))
                                    {
                                        // Text is drawn only for snapshots without a form image.
                                        // Vector snapshots (ImageID < 0, no form image) get the
                                        // opacity scaling. Everything else, form images included,
                                        // is stretched into the stamp's box by DrawImage's fit
                                        // mode.
                                        if (!vs.IsImage && vs.formimage == null)
                                        {
                                            this.DrawText(vs, ref g);
                                        }
                                        else
										{
											if(vs.ImageID<0 && vs.formimage == null)
												{
                                            vs.GraphicsState.ca = vs.GraphicsState.ca * opa;
                                            vs.GraphicsState.CA = vs.GraphicsState.CA * opa;
													DrawVector(vs, ref g);
												}
												else
                                            {
                                                DrawImage(vs, ref g, true, new Rectangle(left, top, w, h));
                                            }
                                        }
                                        g.ResetTransform();
                                        g.Clip = g1;
                                    }
                                }
                            }
                        }
                    }
                    else if (d.IsSubtype("/Text") || d.IsSubtype("/Line") || d.IsSubtype("/Square") || d.IsSubtype("/Circle") || d.IsSubtype("/Polygon") || d.IsSubtype("/PolyLine") || d.IsSubtype("/Underline") || d.IsSubtype("/Squiggly") || d.IsSubtype("/StrikeOut"))
                    {
                        if (this.ExtractAnnotationTitles || this.ExtractAnnotations || this.ExtractAnnotationActions)
                        {
                            string rect = d["/Rect"];
                            rect = rect.Substring(1, rect.Length - 2).Trim();
                            string[] rectarr = rect.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                            double x = 0, y = 0;
                            int w = 0, h = 0;
                            if (PDFUtils.FloatParse(rectarr[0]) < PDFUtils.FloatParse(rectarr[2]))
                            {
                                x = PDFUtils.FloatParse(rectarr[2]) - this.boundingx0;
                                w = (int)Math.Round((PDFUtils.FloatParse(rectarr[2]) - PDFUtils.FloatParse(rectarr[0])) * this.coordinatescalex, 0);
                            }
                            else
                            {
                                x = PDFUtils.FloatParse(rectarr[0]) - this.boundingx0;
                                w = (int)Math.Round((PDFUtils.FloatParse(rectarr[0]) - PDFUtils.FloatParse(rectarr[2])) * this.coordinatescalex, 0);
                            }
                            if (PDFUtils.FloatParse(rectarr[1]) < PDFUtils.FloatParse(rectarr[3]))
                            {
                                y = PDFUtils.FloatParse(rectarr[1]) - this.boundingy0;
                                h = (int)Math.Round((PDFUtils.FloatParse(rectarr[3]) - PDFUtils.FloatParse(rectarr[1])) * this.coordinatescaley, 0);
                            }
                            else
                            {
                                y = PDFUtils.FloatParse(rectarr[3]) - this.boundingy0;
                                h = (int)Math.Round((PDFUtils.FloatParse(rectarr[1]) - PDFUtils.FloatParse(rectarr[3])) * this.coordinatescaley, 0);
                            }

                            if (autoRotate)
                            {
                                PDFMatrix mx = new PDFMatrix();
                                mx[2][0] = x;
                                mx[2][1] = y;
                                mx = mx.PageRotate(OriginalWidth, OriginalHeight, AutoRotateAngle);
                                x = mx[2][0];
                                y = mx[2][1];

                            }
                            x -= 200;
                            y = this.Height - y;
                            int rotationangle = this.AutoRotateAngle;
                            if (rotationangle > 90)
                                rotationangle -= 360;
                            double dx = this.adjustX(rotationangle, w, h);
                            double dy = this.adjustY(rotationangle, w, h);
                            int left = (int)Math.Round(coordinatescalex * (x + Shiftx) + dx, 0);
                            int top = (int)Math.Round(coordinatescaley * (y + Shifty) + dy + ExtraOffset, 0);
                            int w1 = (int)Math.Round(10 * coordinatescalex, 0);
                        }
                    }
                    //3.10 Interactive Features
                    if (block.Length > 0 && !PDFUtils.EndsWithCRLF(block))
                    {
                        block += "\r\n";
                    }
                }
            }
        }

        /// <summary>
        /// Parses relevant PDF Controls (Annotations).
        /// </summary>
        /// <param name="g">
        /// The Graphics.
        /// </param>
        private void ParseControlCSS(Graphics g)
        {
            // Handles /Widget annotations only when ExtractAnnotations is set. For each widget it
            // reads the field type from /FT, or from the /Parent field when /FT is absent,
            // computes the widget's pixel box, and appends option or checked markup to block.
            if (!this.ExtractAnnotations)
            {
                return;
            }
            string block = "";
            if (this.annots != null)
            {
                foreach (PDFDictionary d in this.annots)
                {
                    if (d.IsSubtype("/Widget"))
                    {
                        /*type should be widget, however, if not...*/
                        if (d["/FT"] != null)
                        {
                            // /Ch is a choice field; its options come from /Opt.
                            if (d["/FT"] == "/Ch")
                            {
                                ArrayList sl = new ArrayList();
                                if (d["/Opt"] != null)
                                {
                                    string opt = d["/Opt"];
                                    // /Opt may be an inline array or a reference; a reference is
                                    // expanded to its object text before tokenizing.
                                    if (!PDFUtils.StartsWith(opt, '['))
                                    {
                                        opt = doc.ExpandObject(PDFUtils.IntParseFast(opt.Split(' ')[0]));
                                    }
                                    // Tokenizer: the characters between ( and ) form one option. A
                                    // backslash copies itself and the next character, so an
                                    // escaped parenthesis does not end the option. Example: "[(A)
                                    // (B\)C)]" yields "A" and "B\)C". Text outside parentheses,
                                    // nested brackets included, is skipped.
                                    bool instring = false;
                                    string currentstring = "";
                                    for (int i = 0; i < opt.Length; i++)
                                    {
                                        char c = opt[i];
                                        if (!instring && c == '(')
                                        {
                                            instring = true;
                                        }
                                        else if (instring)
                                        {
                                            if (c == ')')
                                            {
                                                sl.Add(currentstring);
                                                currentstring = "";
                                                instring = false;
                                            }
                                            else if (c == '\\')
                                            {
                                                currentstring += c;
                                                currentstring += opt[i + 1];
                                                i++;
                                            }
                                            else
                                            {
                                                currentstring += c;
                                            }
                                        }
                                    }
                                }
                                string[] tmp2 = new string[sl.Count];
                                for (int k = 0; k < sl.Count; k++)
                                {
                                    // Each option is wrapped in parentheses again and passed
                                    // through doc.StringReader, which decodes it as a PDF string.
                                    tmp2[k] = doc.StringReader("(" + sl[k] + ")");
                                }
                                if (this.ExtractComboboxValues || this.ExtractCombobox || this.ExtractComboboxActions)
                                {
                                    string rect = d["/Rect"];
                                    rect = rect.Substring(1, rect.Length - 2).Trim();
                                    string[] rectarr = rect.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                                    double x = 0, y = 0;
                                    int w = 0, h = 0;
                                    // Same corner normalization as the annotations: the smaller
                                    // coordinate is the origin relative to the page bounds, and
                                    // the width and height are rounded pixels.
                                    if (PDFUtils.FloatParse(rectarr[0]) < PDFUtils.FloatParse(rectarr[2]))
                                    {
                                        x = PDFUtils.FloatParse(rectarr[0]) - this.boundingx0;
                                        w = (int)Math.Round((PDFUtils.FloatParse(rectarr[2]) - PDFUtils.FloatParse(rectarr[0])) * this.coordinatescalex, 0);
                                    }
                                    else
                                    {
                                        x = PDFUtils.FloatParse(rectarr[2]) - this.boundingx0;
                                        w = (int)Math.Round((PDFUtils.FloatParse(rectarr[0]) - PDFUtils.FloatParse(rectarr[2])) * this.coordinatescalex, 0);
                                    }
                                    if (PDFUtils.FloatParse(rectarr[1]) < PDFUtils.FloatParse(rectarr[3]))
                                    {
                                        y = PDFUtils.FloatParse(rectarr[1]) - this.boundingy0;
                                        h = (int)Math.Round((PDFUtils.FloatParse(rectarr[3]) - PDFUtils.FloatParse(rectarr[1])) * this.coordinatescaley, 0);
                                    }
                                    else
                                    {
                                        y = PDFUtils.FloatParse(rectarr[3]) - this.boundingy0;
                                        h = (int)Math.Round((PDFUtils.FloatParse(rectarr[1]) - PDFUtils.FloatParse(rectarr[3])) * this.coordinatescaley, 0);
                                    }
                                    if (autoRotate)
                                    {
                                        PDFMatrix mx = new PDFMatrix();
                                        mx[2][0] = x;
                                        mx[2][1] = y;
                                        mx = mx.PageRotate(OriginalWidth, OriginalHeight, AutoRotateAngle);
                                        x = mx[2][0];
                                        y = mx[2][1];

                                    }
                                    y = this.Height - y;
                                    int rotationangle = this.AutoRotateAngle;
                                    if (rotationangle > 90)
                                        rotationangle -= 360;
                                    double dx = this.adjustX(rotationangle, w, h);
                                    double dy = this.adjustY(rotationangle, w, h);
                                    int left = (int)Math.Round(this.coordinatescalex * (x + this.Shiftx) + dx, 0);
                                    int top = (int)Math.Round(this.coordinatescaley * (y + this.Shifty) + dy + ExtraOffset, 0);
                                    // Font height is the box height minus 5 pixels, and anything
                                    // above 12×fontscale drops to 10×fontscale. Example with
                                    // fontscale 1: h 30 gives 25, which becomes 10, while h 15
                                    // gives 10.
                                    int fontheight = h - 5;
                                    if (fontheight > (int)(12 * fontscale))
                                    {
                                        fontheight = (int)(10 * fontscale);
                                    }

                                    string value = "";
                                    // When both are present, /V overrides /DV as the current
                                    // value.
                                    if (d["/DV"] != null)
                                    {
                                        value = PDFUtils.ToHTMLUnicode(doc.StringReader(d["/DV"]));
                                    }
                                    if (d["/V"] != null)
                                    {
                                        value = PDFUtils.ToHTMLUnicode(doc.StringReader(d["/V"]));
                                    }
                                    ArrayList indexlist = new ArrayList();
                                    // When /I lists selected indices, they alone decide which
                                    // options are marked selected. Otherwise an option is selected
                                    // when its decoded text equals the field value. Example: /I
                                    // [1] marks the second option.
                                    if (d["/I"] != null)
                                    {
                                        string indices = d["/I"];
                                        if (!PDFUtils.StartsWith(indices, '['))
                                        {
                                            indices = doc.ExpandObject(PDFUtils.IntParseFast(indices.Split(' ')[0]));
                                        }
                                        indices = indices.Substring(1, indices.Length - 2).Trim();
                                        string[] tmpArr = indices.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                                        foreach (string s in tmpArr)
                                        {
                                            indexlist.Add(PDFUtils.IntParseFast(s));
                                        }
                                    }
                                    if (indexlist.Count > 0)
                                    {
                                        int c = 0;
                                        foreach (string souter in tmp2)
                                        {
                                            block += "  <option style=\"font-size:" + fontheight + "px;\"";
                                            if (indexlist.Contains(c))
                                            {
                                                block += " selected";
                                            }
                                            block += " value=\"" + souter + "\">" + souter + "</option>\r\n";
                                            c++;
                                        }
                                    }
                                    else
                                    {
                                        foreach (string souter in tmp2)
                                        {
                                            block += "  <option style=\"font-size:" + fontheight + "px;\"";
                                            if (souter == value)
                                            {
                                                block += " selected";
                                            }
                                            block += " value=\"" + souter + "\">" + souter + "</option>\r\n";
                                        }
                                    }
                                    block += "</select></div>\r\n";
                                }
                            }
                            else if (d["/FT"] == "/Tx")
                            {
                                //3.10.3 Text box or 3.10.2 Editable Listbox
                                if (this.ExtractEditBoxes || this.ExtractEditBoxValues || this.ExtractEditBoxActions)
                                {
                                    string rect = d["/Rect"];
                                    rect = rect.Substring(1, rect.Length - 2).Trim();
                                    string[] rectarr = rect.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                                    double x = 0, y = 0;
                                    int w = 0, h = 0;
                                    if (PDFUtils.FloatParse(rectarr[0]) < PDFUtils.FloatParse(rectarr[2]))
                                    {
                                        x = PDFUtils.FloatParse(rectarr[0]) - this.boundingx0;
                                        w = (int)Math.Round((PDFUtils.FloatParse(rectarr[2]) - PDFUtils.FloatParse(rectarr[0])) * this.coordinatescalex, 0);
                                    }
                                    else
                                    {
                                        x = PDFUtils.FloatParse(rectarr[2]) - this.boundingx0;
                                        w = (int)Math.Round((PDFUtils.FloatParse(rectarr[0]) - PDFUtils.FloatParse(rectarr[2])) * this.coordinatescalex, 0);
                                    }
                                    if (PDFUtils.FloatParse(rectarr[1]) < PDFUtils.FloatParse(rectarr[3]))
                                    {
                                        y = PDFUtils.FloatParse(rectarr[1]) - this.boundingy0;
                                        h = (int)Math.Round((PDFUtils.FloatParse(rectarr[3]) - PDFUtils.FloatParse(rectarr[1])) * this.coordinatescaley, 0);
                                    }
                                    else
                                    {
                                        y = PDFUtils.FloatParse(rectarr[3]) - this.boundingy0;
                                        h = (int)Math.Round((PDFUtils.FloatParse(rectarr[1]) - PDFUtils.FloatParse(rectarr[3])) * this.coordinatescaley, 0);
                                    }
                                    if (autoRotate)
                                    {
                                        PDFMatrix mx = new PDFMatrix();
                                        mx[2][0] = x;
                                        mx[2][1] = y;
                                        mx = mx.PageRotate(OriginalWidth, OriginalHeight, AutoRotateAngle);
                                        x = mx[2][0];
                                        y = mx[2][1];

                                    }
                                    y = this.Height - y;
                                    int rotationangle = this.AutoRotateAngle;
                                    if (rotationangle > 90)
                                        rotationangle -= 360;
                                    double dx = this.adjustX(rotationangle, w, h);
                                    double dy = this.adjustY(rotationangle, w, h);
                                    int left = (int)Math.Round(this.coordinatescalex * (x + this.Shiftx) + dx, 0);
                                    int top = (int)Math.Round(this.coordinatescaley * (y + this.Shifty) + dy + ExtraOffset, 0);
                                    int fontheight = h - 5;
                                    if (fontheight > (int)(12 * fontscale))
                                    {
                                        fontheight = (int)(10 * fontscale);
                                    }

                                    // For text fields /DV is read first, and /V is used only when
                                    // /DV comes back null or blank; the null case then ends as an
                                    // empty string.
                                    string value = doc.StringReader(d["/DV"]);
                                    if (value == null || value.Trim().Length == 0)
                                    {
                                        value = doc.StringReader(d["/V"]);
                                    }
                                    if (value == null)
                                    {
                                        value = "";
                                    }
                                }
                            }
                            else if (d["/FT"] == "/Btn")
                            {
                                // For buttons, /Ff bit 17 (65536) is the PDF push-button flag.
                                // Buttons without it go down the check-box path.
                                if (d["/Ff"] != null && (PDFUtils.IntParseFast(d["/Ff"]) & 65536) != 0)
                                {
                                    if (d["/MK"] != null)
                                    {
                                        PDFDictionary tmpdict = new PDFDictionary(d["/MK"]);
                                        /*not used*/
                                    }
                                    if (this.ExtractButtons || this.ExtractButtonValues || this.ExtractButtonActions)
                                    {
                                        string rect = d["/Rect"];
                                        rect = rect.Substring(1, rect.Length - 2).Trim();
                                        string[] rectarr = rect.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

                                        double x = 0, y = 0;
                                        int w = 0, h = 0;
                                        if (PDFUtils.FloatParse(rectarr[0]) < PDFUtils.FloatParse(rectarr[2]))
                                        {
                                            x = PDFUtils.FloatParse(rectarr[0]) - this.boundingx0;
                                            w = (int)Math.Round((PDFUtils.FloatParse(rectarr[2]) - PDFUtils.FloatParse(rectarr[0])) * this.coordinatescalex, 0);
                                        }
                                        else
                                        {
                                            x = PDFUtils.FloatParse(rectarr[2]) - this.boundingx0;
                                            w = (int)Math.Round((PDFUtils.FloatParse(rectarr[0]) - PDFUtils.FloatParse(rectarr[2])) * this.coordinatescalex, 0);
                                        }
                                        if (PDFUtils.FloatParse(rectarr[1]) < PDFUtils.FloatParse(rectarr[3]))
                                        {
                                            y = PDFUtils.FloatParse(rectarr[1]) - this.boundingy0;
                                            h = (int)Math.Round((PDFUtils.FloatParse(rectarr[3]) - PDFUtils.FloatParse(rectarr[1])) * this.coordinatescaley, 0);
                                        }
                                        else
                                        {
                                            y = PDFUtils.FloatParse(rectarr[3]) - this.boundingy0;
                                            h = (int)Math.Round((PDFUtils.FloatParse(rectarr[1]) - PDFUtils.FloatParse(rectarr[3])) * this.coordinatescaley, 0);
                                        }
                                        if (autoRotate)
                                        {
                                            PDFMatrix mx = new PDFMatrix();
                                            mx[2][0] = x;
                                            mx[2][1] = y;
                                            mx = mx.PageRotate(OriginalWidth, OriginalHeight, AutoRotateAngle);
                                            x = mx[2][0];
                                            y = mx[2][1];

                                        }
                                        y = this.Height - y;
                                        int rotationangle = this.AutoRotateAngle;
                                        if (rotationangle > 90)
                                            rotationangle -= 360;
                                        double dx = this.adjustX(rotationangle, w, h);
                                        double dy = this.adjustY(rotationangle, w, h);
                                        int left = (int)Math.Round(this.coordinatescalex * (x + this.Shiftx) + dx, 0);
                                        int top = (int)Math.Round(this.coordinatescaley * (y + this.Shifty) + dy + ExtraOffset, 0);
                                        // Push buttons allow 6 pixels of padding and a cap of
                                        // 10×fontscale. Example with fontscale 1: h 20 gives 14,
                                        // which becomes 10.
                                        int fontheight = h - 6;
                                        if (fontheight > (int)(10 * fontscale))
                                        {
                                            fontheight = (int)(10 * fontscale);
                                        }
                                    }
                                }
                                else
                                {
                                    //3.10.2 Check box
                                    if (this.ExtractCheckBoxes || this.ExtractCheckBoxValues || this.ExtractCheckBoxActions)
                                    {
                                        string rect = d["/Rect"];
                                        rect = rect.Substring(1, rect.Length - 2).Trim();
                                        string[] rectarr = rect.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                                        double x = 0, y = 0;
                                        int w = 0, h = 0;
                                        if (PDFUtils.FloatParse(rectarr[0]) < PDFUtils.FloatParse(rectarr[2]))
                                        {
                                            x = PDFUtils.FloatParse(rectarr[0]) - this.boundingx0;
                                            w = (int)Math.Round((PDFUtils.FloatParse(rectarr[2]) - PDFUtils.FloatParse(rectarr[0])) * this.coordinatescalex, 0);
                                        }
                                        else
                                        {
                                            x = PDFUtils.FloatParse(rectarr[2]) - this.boundingx0;
                                            w = (int)Math.Round((PDFUtils.FloatParse(rectarr[0]) - PDFUtils.FloatParse(rectarr[2])) * this.coordinatescalex, 0);
                                        }
                                        if (PDFUtils.FloatParse(rectarr[1]) < PDFUtils.FloatParse(rectarr[3]))
                                        {
                                            y = PDFUtils.FloatParse(rectarr[1]) - this.boundingy0;
                                            h = (int)Math.Round((PDFUtils.FloatParse(rectarr[3]) - PDFUtils.FloatParse(rectarr[1])) * this.coordinatescaley, 0);
                                        }
                                        else
                                        {
                                            y = PDFUtils.FloatParse(rectarr[3]) - this.boundingy0;
                                            h = (int)Math.Round((PDFUtils.FloatParse(rectarr[1]) - PDFUtils.FloatParse(rectarr[3])) * this.coordinatescaley, 0);
                                        }
                                        if (autoRotate)
                                        {
                                            PDFMatrix mx = new PDFMatrix();
                                            mx[2][0] = x;
                                            mx[2][1] = y;
                                            mx = mx.PageRotate(OriginalWidth, OriginalHeight, AutoRotateAngle);
                                            x = mx[2][0];
                                            y = mx[2][1];

                                        }
                                        y = this.Height - y;
                                        int rotationangle = this.AutoRotateAngle;
                                        if (rotationangle > 90)
                                            rotationangle -= 360;
                                        double dx = this.adjustX(rotationangle, w, h);
                                        double dy = this.adjustY(rotationangle, w, h);
                                        int left = (int)Math.Round(this.coordinatescalex * (x + this.Shiftx) + dx, 0);
                                        int top = (int)Math.Round(this.coordinatescaley * (y + this.Shifty) + dy + ExtraOffset, 0);

                                        // A check box counts as checked when /AS or /V is present
                                        // and is not /Off.
                                        if ((d["/AS"] != null && d["/AS"] != "/Off") || (d["/V"] != null && d["/V"] != "/Off"))
                                        {
                                            block += " checked=\"true\"";
                                        }
                                        block += "/>";
                                    }
                                }
                            }
                        }
                        else if (d["/Parent"] != null)
                        {
                            string objid = d["/Parent"];
                            objid = objid.Split(' ')[0];
                            PDFDictionary dict = doc.getDictionaryFromID(PDFUtils.IntParseFast(objid));
                            if (dict["/FT"] == "/Tx")
                            {
                                //3.10.3 Text box or 3.10.2 Editable Listbox
                                if (this.ExtractEditBoxes || this.ExtractEditBoxValues || this.ExtractEditBoxActions)
                                {
                                    string rect = d["/Rect"];
                                    rect = rect.Substring(1, rect.Length - 2).Trim();
                                    string[] rectarr = rect.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                                    double x = 0, y = 0;
                                    int w = 0, h = 0;
                                    if (PDFUtils.FloatParse(rectarr[0]) < PDFUtils.FloatParse(rectarr[2]))
                                    {
                                        x = PDFUtils.FloatParse(rectarr[0]) - this.boundingx0;
                                        w = (int)Math.Round((PDFUtils.FloatParse(rectarr[2]) - PDFUtils.FloatParse(rectarr[0])) * this.coordinatescalex, 0);
                                    }
                                    else
                                    {
                                        x = PDFUtils.FloatParse(rectarr[2]) - this.boundingx0;
                                        w = (int)Math.Round((PDFUtils.FloatParse(rectarr[0]) - PDFUtils.FloatParse(rectarr[2])) * this.coordinatescalex, 0);
                                    }
                                    if (PDFUtils.FloatParse(rectarr[1]) < PDFUtils.FloatParse(rectarr[3]))
                                    {
                                        y = PDFUtils.FloatParse(rectarr[1]) - this.boundingy0;
                                        h = (int)Math.Round((PDFUtils.FloatParse(rectarr[3]) - PDFUtils.FloatParse(rectarr[1])) * this.coordinatescaley, 0);
                                    }
                                    else
                                    {
                                        y = PDFUtils.FloatParse(rectarr[3]) - this.boundingy0;
                                        h = (int)Math.Round((PDFUtils.FloatParse(rectarr[1]) - PDFUtils.FloatParse(rectarr[3])) * this.coordinatescaley, 0);
                                    }
                                    if (autoRotate)
                                    {
                                        PDFMatrix mx = new PDFMatrix();
                                        mx[2][0] = x;
                                        mx[2][1] = y;
                                        mx = mx.PageRotate(OriginalWidth, OriginalHeight, AutoRotateAngle);
                                        x = mx[2][0];
                                        y = mx[2][1];

                                    }
                                    y = this.Height - y;
                                    int rotationangle = this.AutoRotateAngle;
                                    if (rotationangle > 90)
                                        rotationangle -= 360;
                                    double dx = this.adjustX(rotationangle, w, h);
                                    double dy = this.adjustY(rotationangle, w, h);
                                    int left = (int)Math.Round(this.coordinatescalex * (x + this.Shiftx) + dx, 0);
                                    int top = (int)Math.Round(this.coordinatescaley * (y + this.Shifty) + dy + ExtraOffset, 0);
                                    int fontheight = h - 5;
                                    if (fontheight > (int)(12 * fontscale))
                                    {
                                        fontheight = (int)(10 * fontscale);
                                    }

                                    // Values come from the parent field's dictionary, with /DV
                                    // before /V as for direct text fields.
                                    string value = doc.StringReader(dict["/DV"]);
                                    if (value == null || value.Trim().Length == 0)
                                    {
                                        value = doc.StringReader(dict["/V"]);
                                    }
                                    if (value == null)
                                    {
                                        value = "";
                                    }
                                }
                            }
                            else if (dict["/Ff"] != null && (PDFUtils.IntParseFast(dict["/Ff"]) & 32768) != 0)
                            {
                                //3.10.4 Radio button
                                if (d["/MK"] != null)
                                {
                                    PDFDictionary tmpdict = new PDFDictionary(d["/MK"]);
                                    /*not used*/
                                }
                                if (this.ExtractRadios || this.ExtractRadioValues || this.ExtractRadioActions)
                                {
                                    string rect = d["/Rect"];
                                    rect = rect.Substring(1, rect.Length - 2).Trim();
                                    string[] rectarr = rect.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

                                    double x = 0, y = 0;
                                    int w = 0, h = 0;
                                    if (PDFUtils.FloatParse(rectarr[0]) < PDFUtils.FloatParse(rectarr[2]))
                                    {
                                        x = PDFUtils.FloatParse(rectarr[0]) - this.boundingx0;
                                        w = (int)Math.Round((PDFUtils.FloatParse(rectarr[2]) - PDFUtils.FloatParse(rectarr[0])) * this.coordinatescalex, 0);
                                    }
                                    else
                                    {
                                        x = PDFUtils.FloatParse(rectarr[2]) - this.boundingx0;
                                        w = (int)Math.Round((PDFUtils.FloatParse(rectarr[0]) - PDFUtils.FloatParse(rectarr[2])) * this.coordinatescalex, 0);
                                    }
                                    if (PDFUtils.FloatParse(rectarr[1]) < PDFUtils.FloatParse(rectarr[3]))
                                    {
                                        y = PDFUtils.FloatParse(rectarr[1]) - this.boundingy0;
                                        h = (int)Math.Round((PDFUtils.FloatParse(rectarr[3]) - PDFUtils.FloatParse(rectarr[1])) * this.coordinatescaley, 0);
                                    }
                                    else
                                    {
                                        y = PDFUtils.FloatParse(rectarr[3]) - this.boundingy0;
                                        h = (int)Math.Round((PDFUtils.FloatParse(rectarr[1]) - PDFUtils.FloatParse(rectarr[3])) * this.coordinatescaley, 0);
                                    }
                                    if (autoRotate)
                                    {
                                        PDFMatrix mx = new PDFMatrix();
                                        mx[2][0] = x;
                                        mx[2][1] = y;
                                        mx = mx.PageRotate(OriginalWidth, OriginalHeight, AutoRotateAngle);
                                        x = mx[2][0];
                                        y = mx[2][1];

                                    }
                                    y = this.Height - y;
                                    int rotationangle = this.AutoRotateAngle;
                                    if (rotationangle > 90)
                                        rotationangle -= 360;
                                    double dx = this.adjustX(rotationangle, w, h);
                                    double dy = this.adjustY(rotationangle, w, h);
                                    int left = (int)Math.Round(this.coordinatescalex * (x + this.Shiftx) + dx, 0);
                                    int top = (int)Math.Round(this.coordinatescaley * (y + this.Shifty) + dy + ExtraOffset, 0);
                                    // Radio buttons use the same checked rule as check boxes: /AS
                                    // or /V present and not /Off.
                                    if ((d["/AS"] != null && d["/AS"] != "/Off") || (d["/V"] != null && d["/V"] != "/Off"))
                                    {
                                        block += " checked=\"true\"";
                                    }
                                    block += "/>";
                                }
                            }
                        }
                    }
                    // Each widget's markup is terminated with CRLF so the next widget starts on a
                    // new line.
                    if (block.Length > 0 && !PDFUtils.EndsWithCRLF(block))
                    {
                        block += "\r\n";
                    }
                }
            }
        }

        /// <summary>
        /// Check whether the clipping area has to be set for a given snapshot and if so, executes it.
        /// </summary>
        /// <param name="s">
        /// The snapshot.
        /// </param>
        /// <param name="g">
        /// The Graphics.
        /// </param>
        /// <returns>
        /// true if the snapshot should be processed false if not. Returns false when the clipping area does not make any intersection with bounding rectangle.
        /// </returns>
        public bool SetClipRegion(PDFRenderingSnapshot s, ref Graphics g)
        {
            // Clipping applies only when the snapshot's graphics state has clipping paths.
            // Otherwise the Graphics is left untouched and true is returned.
            if (s.GraphicsState != null && s.GraphicsState.clippingpaths.Count > 0)
            {
                // An accumulated text clip, built by text render modes 4 to 7 in DrawText,
                // replaces the whole clip instead of intersecting it, and the snapshot's own paths
                // are ignored while it exists.
                if (this.textclip != null)
                {
                    g.Clip = new Region(this.textclip);
                    return true;
                }
                // Each path intersects the current clip, so the result is the common area of every
                // path and of whatever clip was already set. A path with no points returns false
                // and the caller skips the snapshot. Callers save and restore g.Clip around this
                // call, because the intersection is not undone here.
                for (int i = 0; i < s.GraphicsState.clippingpaths.Count; i++)
                {
                    GraphicsPath p = s.GraphicsState.clippingpaths[i];
                    if (p.PointCount == 0)
                    {
                        return false;
                    }
                    // Both fill modes intersect in the same way; the path's own FillMode decides
                    // which points lie inside it.
                    if (p.FillMode == System.Drawing.Drawing2D.FillMode.Alternate)
                    {
                        g.SetClip(p, System.Drawing.Drawing2D.CombineMode.Intersect);
                    }
                    else
                    {
                        g.SetClip(p, System.Drawing.Drawing2D.CombineMode.Intersect);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// parses the object stream into a Bitmap objet.
        /// </summary>
        /// <param name="canvasGraphics">
        /// The Graphics that serve as a placeholder where are things are drawn.
        /// </param>
        /// <param name="canvasBitmap">
        /// The Bitmap that serves as a placeholder for containing the graphics
        /// </param>
        public void Parse(ref Graphics canvasGraphics, ref Bitmap canvasBitmap)
        {
            // Draws the page onto canvasGraphics, and for a partial extraction area replaces
            // canvasBitmap with a cropped copy. The steps run in order: collect snapshots, append
            // control snapshots, set smoothing, draw highlights, draw snapshots with soft-mask
            // grouping, close any open mask run, draw annotations, then crop.
            bool extractingWholePage = IsExtractingWholePage();

            // getObjects(false) rebuilds pageobjects without sorting, so snapshots stay in
            // content-stream order, which is also the painting order.
            this.getObjects(false);
            PDFUtils.OCRModeGlyphAccuracy OCRModeToUse = this.OCRModeToUse;
            List<PDFRenderingSnapshot> xx = null;

            // Control snapshots are appended after the page content, so they are painted on top of
            // it.
            xx = ParseControls(annots);
            if (xx != null)
            {
                this.pageobjects.AddRange(xx);
                xx.Clear();
            }

            PDFConverterBase.SetupGraphics(canvasGraphics, TextSmoothingMode, VectorSmoothingMode, this.ImageInterpolationMode);

            // Image-type documents have no content stream. The stored image is stretched over the
            // whole canvas, and no snapshots or annotations are drawn.
            if (this.doc.DocumentType == DocumentType.Image)
            {
                canvasGraphics.DrawImage(this.StoredImage, new Rectangle(0, 0, canvasBitmap.Width, canvasBitmap.Height));
            }
            else
            {
                Region clip = null;
                int nVectorImages = 0;
                // Highlights are painted before page objects, so opaque highlight fills lie
                // beneath the page text.
                DrawHighlights(canvasGraphics);
                string mask = null;
                Bitmap mask_bitmap = null;
                foreach (PDFRenderingSnapshot current in this.pageobjects)
                {
                    // With a partial extraction area, an image snapshot is skipped when its start
                    // point, rotated by AutoRotateAngle, lies beyond extractionx1 or extractiony1,
                    // unless its ImageID is -1. Text snapshots are not filtered here. Example at 0
                    // degrees: with extractionx1 300, an image starting at x 350 is skipped.
                    if (!extractingWholePage)
                    {
                        double basis_0 = current.Start[2][0];
                        double basis_1 = current.Start[2][1];
                        double bx = current.Start[2][0];
                        double by = current.Start[2][1];
                        double out_x = PDFUtils.Sind(AutoRotateAngle) * basis_1 + PDFUtils.Cosd(AutoRotateAngle) * basis_0;
                        double out_y = PDFUtils.Sind(AutoRotateAngle) * basis_0 + PDFUtils.Cosd(AutoRotateAngle) * basis_1;

                        bool imageThreatment = false;

                        if (current.IsImage)
                        {
                            imageThreatment = (out_x <= extractionx1 && out_y <= extractiony1) || (current.ImageID == -1);
                            if (!imageThreatment)
                            {
                                continue;
                            }
                        }
                        else
                        {
                            PDFConverterBase.adjustXY(AutoRotateAngle, current, ref bx, ref by);
                        }
                    }

                    // Soft-mask grouping: mask holds the soft-mask name of the open run and
                    // mask_bitmap a transparent canvas created when the run opened. When a
                    // snapshot's soft mask differs, the run is closed: the mask's /G form is
                    // rendered over the page bounds, folded into mask_bitmap and drawn onto the
                    // canvas.
                    if (current.GraphicsState != null)
                    {
                        if (mask != null)
                        {
                            if (current.GraphicsState.softmask == null || (current.GraphicsState.softmask != mask))
                            {
                                if (mask != null)
                                {
                                    int maskid = 0;
                                    PDFDictionary maskDict = null;
                                    if (PDFUtils.isPDFObject(mask, out maskid))
                                    {
                                        maskDict = doc.getDictionaryFromID(maskid);
                                    }
                                    else
                                    {
                                        maskDict = new PDFDictionary(mask);
                                    }
                                    // As in processEmbeddedForm, only a /G given as an object
                                    // reference is supported; any other /G throws.
                                    string maskform = maskDict["/G"];
                                    if (PDFUtils.isPDFObject(maskform, out maskid))
                                    {
                                        // The mask form is rendered with the page bounds as its
                                        // box, then stretched onto a canvas the size of
                                        // mask_bitmap so the pixels line up one to one.
                                        double[] bbox = new double[] { boundingx0, boundingy0, boundingx1, boundingy1 };
                                        PDFImageConverter maskconverter = getEmbedddedForm(maskid, ref doc, coordinatescalex, coordinatescaley, bbox);
                                        maskconverter.boundingx0 = Math.Min(bbox[0], bbox[2]);
                                        maskconverter.boundingx1 = Math.Max(bbox[0], bbox[2]);
                                        maskconverter.boundingy0 = Math.Min(bbox[1], bbox[3]);
                                        maskconverter.boundingy1 = Math.Max(bbox[1], bbox[3]);
                                        maskconverter.PageResetExtractionArea();
                                        maskconverter.Parse();
                                        Bitmap res1 = maskconverter.bitmapobj;
                                        maskconverter.bitmapobj = null;
                                        Bitmap res2 = new Bitmap(mask_bitmap.Width, mask_bitmap.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                                        using (Graphics g = Graphics.FromImage(res2))
                                        {
                                            PDFConverterBase.SetupGraphics(g, TextSmoothingMode, VectorSmoothingMode, this.ImageInterpolationMode);
                                            g.DrawImage(res1, 0, 0, res2.Width, res2.Height);
                                        }
                                        PDFUtils.DisposeBitmap(ref res1);
                                        if (maskDict["/S"] != null)
                                        {
                                            bool applymask = true;
                                            switch (maskDict["/S"])
                                            {
                                                case "/Luminosity":
                                                    {
                                                        double[] backdrop = null;
                                                        // Without /BC the backdrop is opaque black; the /BC
                                                        // length rules are the same as in
                                                        // processEmbeddedForm.
                                                        Color backdropColor = Color.FromArgb(255, Color.Black);
                                                        if (maskDict["/BC"] != null)
                                                        {
                                                            string backdropString = maskDict["/BC"];
                                                            backdropString = doc.getObjectAsStringFromString(backdropString);
                                                            backdrop = PDFUtils.PDFArrayToDoubleArray(backdropString);
                                                            switch (backdrop.Length)
                                                            {
                                                                case 1:
                                                                    backdropColor = Color.FromArgb(255, (int)(backdrop[0] * 255D), (int)(backdrop[0] * 255D), (int)(backdrop[0] * 255D));
                                                                    break;
                                                                case 3:
                                                                    backdropColor = Color.FromArgb(255, (int)(backdrop[0] * 255D), (int)(backdrop[1] * 255D), (int)(backdrop[2] * 255D));
                                                                    break;
                                                                case 4:
                                                                    int mul255 = 255 - (int)(backdrop[3] * 255D);
                                                                    int cyan = (mul255 * (255 - (int)(backdrop[0] * 255D))) / 255;
                                                                    int magenta = (mul255 * (255 - (int)(backdrop[1] * 255D))) / 255;
                                                                    int yellow = (mul255 * (255 - (int)(backdrop[2] * 255D))) / 255;
                                                                    backdropColor = Color.FromArgb(255, cyan, magenta, yellow);
                                                                    break;
                                                            }
                                                        }
                                                        Bitmap newmask = new Bitmap(res2.Width, res2.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                                                        using (Graphics cGr = Graphics.FromImage(newmask))
                                                        {
                                                            cGr.Clear(backdropColor);
                                                            cGr.DrawImage(res2, 0, 0);
                                                        }
                                                        PDFUtils.DisposeBitmap(ref res2);
                                                        res2 = newmask;
                                                    }
                                                    break;
                                                case "/Alpha":

                                                    //nothing to do, there is no background => we need to create a complete mask
                                                    break;
                                                default:
                                                    applymask = false;
                                                    break;
                                            }
                                            // Here each mask_bitmap pixel's A becomes 255 minus R
                                            // of the rendered mask pixel at the same position, the
                                            // reverse of the mapping in processEmbeddedForm.
                                            // Example: R 255 gives 0 and R 0 gives 255.
                                            if (applymask)
                                            {
                                                using (Bitmap32 l = new Bitmap32(mask_bitmap))
                                                {
                                                    using (Bitmap32 b32 = new Bitmap32(res2))
                                                    {
                                                        for (int row = 0; row < mask_bitmap.Height; row++)
                                                        {
                                                            for (int column = 0; column < mask_bitmap.Width; column++)
                                                            {
                                                                l.SetXY(column, row);
                                                                b32.SetXY(column, row);
                                                                l.A = (byte)(255 - b32.R);

                                                            }
                                                        }

                                                    }
                                                }
                                            }
                                        }
                                        PDFUtils.DisposeBitmap(ref res2);
                                    }
                                    else
                                    {
                                        throw new Exception("found a different softmask type");
                                    }
                                    // SourceOver blends the run's canvas onto the page instead of
                                    // replacing the pixels under it.
                                    canvasGraphics.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceOver;
                                    canvasGraphics.DrawImage(mask_bitmap, 0, 0);
                                    PDFUtils.DisposeBitmap(ref mask_bitmap);
                                }
                                if (EnableImagesLayer && mask_bitmap != null)
                                {
                                    canvasGraphics.DrawImage(mask_bitmap, 0, 0);
                                }
                                PDFUtils.DisposeBitmap(ref mask_bitmap);
                                mask = null;
                            }
                        }
                        // A run opens when a snapshot has a soft mask other than /None and no run
                        // with that mask is open. A fully transparent canvas the size of
                        // canvasBitmap is created and the mask name remembered.
                        if (current.GraphicsState.softmask != null && current.GraphicsState.softmask.ToLower() != "/none")
                        {
                            if (mask == null || (mask != null && mask != current.GraphicsState.softmask))
                            {
                                mask_bitmap = new Bitmap(canvasBitmap.Width, canvasBitmap.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                                using (Graphics g = Graphics.FromImage(mask_bitmap))
                                {
                                    g.Clear(Color.FromArgb(0, Color.White));
                                }
                                mask = current.GraphicsState.softmask;
                            }
                        }
                    }
                    // Form images are drawn directly, without the snapshot's clip, and only when
                    // the images layer is enabled.
                    if (current.isformimage)
                    {
                        if (EnableImagesLayer)
                        {
                            this.DrawImage(current, ref canvasGraphics);
                        }
                    }
                    else
                    {
                        // A snapshot flagged clearclippingtext drops the text clip, so
                        // SetClipRegion returns to using each snapshot's own paths.
                        if (current.TextState.clearclippingtext)
                        {
                            this.textclip = null;
                        }
                        // The clip is saved before SetClipRegion narrows it and restored after
                        // drawing. If restoring throws, the clip is reset to unlimited instead.
                        clip = canvasGraphics.Clip;
                        if (this.SetClipRegion(current, ref canvasGraphics))
                        {
                            // Dispatch by kind: text goes to DrawText when the text layer is on;
                            // vectors go to DrawVector when the vector layer is on and are counted
                            // either way; other images go to DrawImage when the images layer is on
                            // and the content is not /Mask.
                            if (!current.IsImage)
                            {
                                if (EnableTextLayer)
                                {
                                    this.DrawText(current, ref canvasGraphics);
                                }
                            }
                            else if (current.IsVector)
                            {
                                if (EnableVectorImagesLayer)
                                {
                                    this.DrawVector(current, ref canvasGraphics);
                                }
                                nVectorImages++;
                            }
                            else
                            {
                                if (EnableImagesLayer && current.Content != "/Mask")
                                {
                                    this.DrawImage(current, ref canvasGraphics);
                                }
                            }
                            // The transform is reset after every snapshot, so one snapshot's
                            // rotation or translation cannot carry over to the next.
                            canvasGraphics.ResetTransform();
                            try
                            {
                                canvasGraphics.Clip = clip;
                            }
                            catch
                            {
                                canvasGraphics.ResetClip();
                            }
                        }
                    }
                }
                // The inline-image cache is emptied at the end of each page render, so cached
                // decodes are reused only within one page.
                inlineImages.Clear();
                // A run still open after the last snapshot is closed here. Unlike in the loop, the
                // mask dictionary must have /Type /Mask, and the mask converter also gets its
                // extraction area set to the page bounds.
                if (mask != null)
                {
                    int maskid = 0;
                    PDFDictionary maskDict = null;
                    if (PDFUtils.isPDFObject(mask, out maskid))
                    {
                        maskDict = doc.getDictionaryFromID(maskid);
                    }
                    else
                    {
                        maskDict = new PDFDictionary(mask);
                    }
                    if (maskDict.IsType("/Mask"))
                    {
                        if (PDFUtils.isPDFObject(maskDict["/G"], out maskid))
                        {
                            double[] bbox = new double[] { boundingx0, boundingy0, boundingx1, boundingy1 };

                            PDFImageConverter maskconverter = getEmbedddedForm(maskid, ref doc, coordinatescalex, coordinatescaley, bbox);
                            maskconverter.boundingx0 = maskconverter.extractionx0 = Math.Min(bbox[0], bbox[2]);
                            maskconverter.boundingx1 = maskconverter.extractionx1 = Math.Max(bbox[0], bbox[2]);
                            maskconverter.boundingy0 = maskconverter.extractiony0 = Math.Min(bbox[1], bbox[3]);
                            maskconverter.boundingy1 = maskconverter.extractiony1 = Math.Max(bbox[1], bbox[3]);
                            maskconverter.Parse();
                            Bitmap reszelemmask = maskconverter.bitmapobj;
                            maskconverter.bitmapobj = null;
                            if (maskDict["/S"] != null)
                            {
                                bool applymask = true;
                                switch (maskDict["/S"])
                                {
                                    case "/Luminosity":
                                        {
                                            double[] backdrop = null;
                                            Color backdropColor = Color.FromArgb(255, Color.Black);
                                            if (maskDict["/BC"] != null)
                                            {
                                                // /BC may be indirect. If that object has a
                                                // dictionary, its /ObjectAsArray entry is read as
                                                // the array; otherwise each raw data byte is one
                                                // component divided by 255, so bytes 0 and 255 give
                                                // 0 and 1.
                                                if (PDFUtils.isPDFObject(maskDict["/BC"], out maskid))
                                                {
                                                    PDFObject x = doc.getObjectFromID(maskid);
                                                    if (x.Dictionary != null)
                                                    {
                                                        backdrop = PDFUtils.PDFArrayToDoubleArray(x.Dictionary["/ObjectAsArray"].Trim());
                                                    }
                                                    else
                                                    {
                                                        backdrop = new double[x.Data.Length];
                                                        int k = 0;
                                                        foreach (byte b in x.Data)
                                                        {
                                                            backdrop[k++] = (double)b / 255;
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    string backdropString = maskDict["/BC"];
                                                    backdrop = PDFUtils.PDFArrayToDoubleArray(backdropString);
                                                }
                                                switch (backdrop.Length)
                                                {
                                                    case 1:
                                                        backdropColor = Color.FromArgb(255, (int)(backdrop[0] * 255D), (int)(backdrop[0] * 255D), (int)(backdrop[0] * 255D));
                                                        break;
                                                    case 3:
                                                        backdropColor = Color.FromArgb(255, (int)(backdrop[0] * 255D), (int)(backdrop[1] * 255D), (int)(backdrop[2] * 255D));
                                                        break;
                                                    case 4:
                                                        {
                                                            int mul255 = 255 - (int)(backdrop[3] * 255D);
                                                            int cyan = (mul255 * (255 - (int)(backdrop[0] * 255D))) / 255;
                                                            int magenta = (mul255 * (255 - (int)(backdrop[1] * 255D))) / 255;
                                                            int yellow = (mul255 * (255 - (int)(backdrop[2] * 255D))) / 255;
                                                            backdropColor = Color.FromArgb(255, cyan, magenta, yellow);
                                                        }
                                                        break;
                                                }
                                            }
                                            // The backdrop is composited only when the images
                                            // layer is on; otherwise the rendered mask keeps its
                                            // transparent areas.
                                            if (EnableImagesLayer)
                                            {
                                                Bitmap newreszelemmask = new Bitmap(reszelemmask.Width, reszelemmask.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                                                using (Graphics cGr = Graphics.FromImage(newreszelemmask))
                                                {
                                                    cGr.Clear(backdropColor);
                                                    cGr.DrawImage(reszelemmask, 0, 0);
                                                }
                                                PDFUtils.DisposeBitmap(ref reszelemmask);
                                                reszelemmask = newreszelemmask;
                                            }
                                        }
                                        break;
                                    case "/Alpha":

                                        //nothing to do, there is no background => we need to create a complete mask
                                        break;
                                    default:
                                        applymask = false;
                                        break;
                                }
                                if (applymask)
                                {
                                    using (Bitmap32 l = new Bitmap32(mask_bitmap))
                                    {
                                        using (Bitmap32 b32 = new Bitmap32(reszelemmask))
                                        {
                                            // The pixel copy covers only the overlap of the two
                                            // bitmaps, so differing sizes cannot index past either
                                            // one.
                                            int minheight = Math.Min(mask_bitmap.Height, reszelemmask.Height);
                                            int minwidth = Math.Min(mask_bitmap.Width, reszelemmask.Width);
                                            for (int row = 0; row < minheight; row++)
                                            {
                                                for (int column = 0; column < minwidth; column++)
                                                {
                                                    l.SetXY(column, row);
                                                    b32.SetXY(column, row);
                                                    l.A = (byte)(255 - b32.R);

                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // The run's canvas reaches the page only when the images layer is on;
                    // mask_bitmap is released either way.
                    if (EnableImagesLayer)
                    {
                        canvasGraphics.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceOver;
                        canvasGraphics.DrawImage(mask_bitmap, 0, 0);
                    }
                    PDFUtils.DisposeBitmap(ref mask_bitmap);
                }
                // Annotations and controls are drawn last, over everything else.
                ParseAnnotations(canvasGraphics);
            }
            // A partial extraction area is cropped here. Whole-page cropping is left to
            // ParseGraphics, which first copies the uncropped page into bitmapobj.
            if (!IsExtractingWholePage())
            {
                if (this.CropExtractionRectangle)
                {
                    canvasGraphics.ResetTransform();
                    SolidBrush background = new SolidBrush(this.ImageBackgroundColor);
                    double leftX = extractionx0;
                    double topY = extractiony0;
                    double bottomRightX = extractionx1;
                    double bottomRightY = extractiony1;
                    double basey = Math.Abs(PDFUtils.Sind(AutoRotateAngle) * boundingy0);
                    double basex = Math.Abs(PDFUtils.Cosd(AutoRotateAngle) * boundingx0);
                    double outtopleftx = Math.Abs(PDFUtils.Sind(AutoRotateAngle) * boundingx0);
                    double outtoplefty = Math.Abs(PDFUtils.Cosd(AutoRotateAngle) * boundingy0);
                    double outbottomrightx = Math.Abs(PDFUtils.Sind(AutoRotateAngle) * boundingy1);
                    double outbottomrighty = Math.Abs(PDFUtils.Cosd(AutoRotateAngle) * boundingx1);
                    double outrightx = Math.Abs(PDFUtils.Sind(AutoRotateAngle) * boundingx1);
                    double outrighty = Math.Abs(PDFUtils.Cosd(AutoRotateAngle) * boundingy1);
                }
                if (this.CropExtractionRectangle)
                {
                    // The new bitmap is the extraction area in pixels. The offset puts the area's
                    // top-left at the origin: x is floor((extractionx0 - basex) × scalex) and y is
                    // floor((outrighty - extractiony1) × scaley), since basey cancels. Example at
                    // 0 degrees, bounds 0 0 612 792, extraction x0 100 and y1 700, scales 2: the
                    // page is drawn at (-200, -184).
                    double widthx = Math.Abs(extractionx1 - extractionx0) * coordinatescalex;
                    double heightx = Math.Abs(extractiony1 - extractiony0) * coordinatescaley;
                    int widthnorx = PDFUtils.PDFCoordinateRound(widthx);
                    int heightnorx = PDFUtils.PDFCoordinateRound(heightx);
                    Bitmap newimage = new Bitmap(widthnorx, heightnorx, canvasBitmap.PixelFormat);
                    double basex = Math.Abs(PDFUtils.Sind(AutoRotateAngle) * boundingy0) + Math.Abs(PDFUtils.Cosd(AutoRotateAngle) * boundingx0);
                    double basey = Math.Abs(PDFUtils.Sind(AutoRotateAngle) * boundingx0) + Math.Abs(PDFUtils.Cosd(AutoRotateAngle) * boundingy0);
                    double outbottomrightx = Math.Abs(PDFUtils.Sind(AutoRotateAngle) * boundingy1);
                    double outbottomrighty = Math.Abs(PDFUtils.Cosd(AutoRotateAngle) * boundingx1);
                    double outrighty = Math.Abs(PDFUtils.Sind(AutoRotateAngle) * boundingx1) + Math.Abs(PDFUtils.Cosd(AutoRotateAngle) * boundingy1);
                    double xvalue = Math.Abs(Math.Floor((extractionx0 - basex) * coordinatescalex));
                    double yvalue = Math.Abs(Math.Floor(((outrighty - basey - (extractiony1 - basey)) * coordinatescaley)));
                    Graphics ng = Graphics.FromImage(newimage);
                    ng.DrawImageUnscaled(canvasBitmap, -1 * (int)xvalue, -1 * (int)yvalue);
                    ng.Dispose();
                    // The caller's bitmap is released and replaced, which is why canvasBitmap is
                    // passed by ref.
                    PDFUtils.DisposeBitmap(ref canvasBitmap);
                    canvasBitmap = newimage;
                }
            }
        }

        /// <summary>
        /// Parses the graphics into a image
        /// </summary>
        /// <returns>
        /// A byte array containing the image data.
        /// </returns>
        public byte[] Parse()
        {
            // Returns the bytes from ParseGraphics, or null when any exception escapes rendering,
            // so callers test for null rather than catch. On the raster path bitmapobj is filled
            // as a side effect.
            byte[] xb = null;
            try
            {
                xb = ParseGraphics();
            }
            catch
            {
                xb = null;
            }
            return xb;
        }

        private void getObjects(bool sort)
        {
            // A fresh parser is set up from this converter's geometry on every call, so no parser
            // state survives between renders.
            PDFContentStreamParser parser = new PDFContentStreamParser(unknownchar, false, AutoRotateAngle, OriginalWidth, OriginalHeight, Height, boundingx0, boundingx1, boundingy0, boundingy1, coordinatescalex, coordinatescaley, ExtraOffset);
            parser.rasterizeforms = true;
            parser.coordinatescalex = coordinatescalex;
            parser.coordinatescaley = coordinatescaley;
            // Image-type documents yield no snapshots; pageobjects becomes null.
            if (doc.DocumentType == DocumentType.Image)
            {
                this.pageobjects = null;
            }
            else
            {
                // processEmbeddedForm is passed as the form callback, so nested forms are
                // rasterized by child converters.
                this.pageobjects = parser.Parse(ref this.dict, ref this.doc, false, processEmbeddedForm);

            }
            // With sort true, sortobjects fills the image and text lists and then leaves
            // pageobjects null, because the field is passed by ref.
            if (sort)
            {
                sortobjects(ref this.pageobjects, out this.normalizedimageobjects, out this.normalizedtextobjects);
            }
        }

        /// <summary>
        /// Splits snapshots into images, which are all kept, and text. Text is kept only when its
        /// start point lies inside the extraction rectangle (edges inclusive), its content is not
        /// only spaces, and its render mode Tr is not 3, invisible text. Empty content counts as
        /// all spaces and is dropped. Clearing and nulling the ref parameter clears and nulls the
        /// caller's list.
        /// </summary>
        private void sortobjects(ref List<PDFRenderingSnapshot> pageobjects, out ArrayList normalizedimageobjects, out ArrayList normalizedtextobjects)
        {
            normalizedimageobjects = new ArrayList();
            normalizedtextobjects = new ArrayList();
            PDFRenderingSnapshot ss = null;
            double tlx = this.extractionx0;
            double brx = this.extractionx1;
            double tly = this.extractiony0;
            double bry = this.extractiony1;
            for (int i = 0; i < pageobjects.Count; i++)
            {
                ss = pageobjects[i];
                if (ss.IsImage)
                {
                    normalizedimageobjects.Add(ss);
                }
                else
                {
                    if (ss.Start[2][0] >= tlx
                            && ss.Start[2][0] <= brx
                            && ss.Start[2][1] >= tly
                            && ss.Start[2][1] <= bry)
                    {
                        bool spacing = true;
                        char c;
                        string content = ss.Content;
                        for (int k = 0; k < content.Length; k++)
                        {
                            c = content[k];
                            if (c != ' ')
                            {
                                spacing = false;
                                break;
                            }
                        }
                        if (!spacing && ss.TextState.Tr != 3)
                        {
                            normalizedtextobjects.Add(ss);
                        }
                    }
                }
            }
            pageobjects.Clear();
            pageobjects = null;
            ss = null;
        }

        private byte[] ParseGraphics()
        {

            // Canvas size is Width and Height in PDF units times the scales; for example, 612 × 2
            // gives 1224 pixels.
            int widthx = PDFUtils.PDFCoordinateRound(Width * coordinatescalex);
            int heightx = PDFUtils.PDFCoordinateRound(Height * coordinatescaley);

            // Each side is capped at maxrasterwidth or maxrasterheight, 8000 by default. The
            // scales stay unchanged, so on a capped canvas content beyond the cap falls outside
            // the bitmap.
            if (widthx > maxrasterwidth)
            {
                widthx = maxrasterwidth;
            }
            if (heightx > maxrasterheight)
            {
                heightx = maxrasterheight;
            }

            if (imagetype == PDFUtils.ImageType.emf)
            {
                int offset = 0;
                // In EMF mode the 32-bit bitmap only provides the device context that the metafile
                // is created against; drawing goes to a Graphics on the metafile.
                Bitmap pagebitmap = new Bitmap(widthx, heightx, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                using (Graphics pagegraphics = Graphics.FromImage(pagebitmap))
                {
                    // SourceCopy makes Clear store clearcolor exactly, alpha included.
                    pagegraphics.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;
                    pagegraphics.Clear(clearcolor);
                    IntPtr ipHdc = pagegraphics.GetHdc();
                    // The HDC taken here stays acquired until ReleaseHdc below. EmfPlusDual
                    // records each drawing call both as EMF+ and as plain EMF.
                    System.Drawing.Imaging.Metafile mf = new System.Drawing.Imaging.Metafile(ipHdc, System.Drawing.Imaging.EmfType.EmfPlusDual, "PDF Page");
                    Graphics g = Graphics.FromImage(mf);
                    try
                    {
                        // A transparent diagonal from the top-left to the bottom-right corner
                        // makes the recorded bounds span the whole page even when content stops
                        // short of the edges.
                        if (this.EMFSetPageBoundariesByDiagonalLine)
                        {
                            g.DrawLine(Pens.Transparent, new Point(0, offset), new Point(widthx, offset + heightx));
                        }
                        // Parse receives a 1×1 bitmap here. Steps that size themselves from
                        // canvasBitmap (stored image, soft-mask canvases, cropping) see 1×1 in EMF
                        // mode, while the drawing itself goes to the metafile Graphics.
                        Bitmap dummy = new Bitmap(1, 1);
                        Parse(ref g, ref dummy);
                        dummy.Dispose();
                    }
                    finally
                    {
                        // Disposing the metafile Graphics finishes the recording, which must
                        // happen before the handle is taken.
                        g.Dispose();
                    }
                    pagegraphics.ReleaseHdc(ipHdc);
                    // The handle is passed to the gdi32 calls as a 32-bit int: one call for the
                    // size, one to copy, then the handle is deleted. bitmapobj is not set on this
                    // path.
                    int intPtrAfterRender = mf.GetHenhmetafile().ToInt32();
                    int size = GetEnhMetaFileBits(intPtrAfterRender, 0, null);
                    byte[] bytes = new byte[size];
                    GetEnhMetaFileBits(intPtrAfterRender, size, bytes);
                    DeleteEnhMetaFile(intPtrAfterRender);
                    return bytes;
                }
            }
            else
            {

                Bitmap pagebitmap = new Bitmap(widthx, heightx, System.Drawing.Imaging.PixelFormat.Format32bppArgb);

                // Raster path: draws straight onto a 32-bit ARGB bitmap using the converter's
                // smoothing and interpolation settings.
                Graphics pagegraphics = Graphics.FromImage(pagebitmap);
                try
                {
                    pagegraphics.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;
                    pagegraphics.Clear(this.clearcolor);
                    PDFConverterBase.SetupGraphics(pagegraphics, TextSmoothingMode, VectorSmoothingMode, this.ImageInterpolationMode);
                    Parse(ref pagegraphics, ref pagebitmap);
                    // bitmapobj is copied before the crop below. A partial extraction area has
                    // already been cropped by Parse, so only the whole-page crop happens here.
                    this.bitmapobj = new Bitmap(pagebitmap);
                    if (this.CropExtractionRectangle && IsExtractingWholePage())
                    {
                        // Same offset maths as the partial crop in Parse, applied to the
                        // whole-page render.
                        double cropwidth = Math.Abs(extractionx1 - extractionx0) * coordinatescalex;
                        double cropheight = Math.Abs(extractiony1 - extractiony0) * coordinatescaley;
                        int widthnorx = PDFUtils.PDFCoordinateRound(cropwidth);
                        int heightnorx = PDFUtils.PDFCoordinateRound(cropheight);
                        Bitmap newimage = new Bitmap(widthnorx, heightnorx);
                        double basex = Math.Abs(PDFUtils.Sind(AutoRotateAngle) * boundingy0) + Math.Abs(PDFUtils.Cosd(AutoRotateAngle) * boundingx0);
                        double basey = Math.Abs(PDFUtils.Sind(AutoRotateAngle) * boundingx0) + Math.Abs(PDFUtils.Cosd(AutoRotateAngle) * boundingy0);
                        double outbottomrightx = Math.Abs(PDFUtils.Sind(AutoRotateAngle) * boundingy1);
                        double outbottomrighty = Math.Abs(PDFUtils.Cosd(AutoRotateAngle) * boundingx1);
                        double outrighty = Math.Abs(PDFUtils.Sind(AutoRotateAngle) * boundingx1) + Math.Abs(PDFUtils.Cosd(AutoRotateAngle) * boundingy1);
                        double xvalue = Math.Abs(Math.Floor((extractionx0 - basex) * coordinatescalex));
                        double yvalue = Math.Abs(Math.Floor(((outrighty - basey - (extractiony1 - basey)) * coordinatescaley)));
                        Graphics ng = Graphics.FromImage(newimage);
                        ng.DrawImageUnscaled(pagebitmap, -1 * (int)xvalue, -1 * (int)yvalue);
                        ng.Dispose();
                        PDFUtils.DisposeBitmap(ref pagebitmap);
                        pagebitmap = newimage;
                    }
                }
                finally
                {
                    pagegraphics.Dispose();
                }

                byte[] bytes = null;

                MemoryStream ms = new MemoryStream();
                // Encoding follows imagetype: BMP, JPEG at quality 85, GIF or TIFF; png and any
                // other value produce PNG.
                switch (imagetype)
                {
                    case PDFUtils.ImageType.bmp:
                        pagebitmap.Save(ms, System.Drawing.Imaging.ImageFormat.Bmp);
                        break;
                    case PDFUtils.ImageType.jpg:
                        System.Drawing.Imaging.ImageCodecInfo jpgInfo = PDFUtils.GetEncoderInfo("image/jpeg");
                        System.Drawing.Imaging.EncoderParameters encoderParameters = new System.Drawing.Imaging.EncoderParameters(1);
                        encoderParameters.Param[0] = new System.Drawing.Imaging.EncoderParameter(System.Drawing.Imaging.Encoder.Quality, 85L);
                        pagebitmap.Save(ms, jpgInfo, encoderParameters);
                        break;
                    case PDFUtils.ImageType.gif:
                        pagebitmap.Save(ms, System.Drawing.Imaging.ImageFormat.Gif);
                        break;
                    case PDFUtils.ImageType.tif:
                        pagebitmap.Save(ms, System.Drawing.Imaging.ImageFormat.Tiff);
                        break;
                    case PDFUtils.ImageType.png:
                    default:
                        pagebitmap.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                        break;
                }
                PDFUtils.DisposeBitmap(ref pagebitmap);
                // The stream's bytes are copied out after the bitmap is released, so the returned
                // array owns its data.
                bytes = ms.ToArray();

                return bytes;
            }
        }

        /// <summary>
        /// Returns the first installed family whose lowercased name from GetName(0) equals font
        /// exactly, or null. font must already be lowercase, as all callers pass it.
        /// </summary>
        private FontFamily findInstalledFont(FontFamily[] ff, string font)
        {
            for (int i = 0; i < ff.Length; i++)
            {
                if (ff[i].GetName(0).ToLower() == font)
                {
                    return ff[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Forwards to the DrawVector overload that takes the snapshot by ref.
        /// </summary>
        private void DrawVector(PDFRenderingSnapshot s, ref Graphics g)
        {
            DrawVector(ref s, ref g);
        }

        /// <summary>
        /// Draws without fitting; the empty rectangle is never read.
        /// </summary>
        private void DrawImage(PDFRenderingSnapshot current, ref Graphics g)
        {
            DrawImage(current, ref g, false, new Rectangle());
        }

        /// <summary>
        /// Draws one image snapshot. Corners come from CalculateImageBoundaries in PDF units. The
        /// bitmap is the snapshot's prerendered form image or a decoded image object with its masks
        /// applied; fit mode stretches it into rectToFitInto instead.
        /// </summary>
        private void DrawImage(PDFRenderingSnapshot current, ref Graphics g, bool fitIntoGivenRectangle, Rectangle rectToFitInto)
        {
            PDFConverterBase.SetupGraphics(g, TextSmoothingMode, VectorSmoothingMode, ImageInterpolationMode);
            PointD[] adjusted = CalculateImageBoundaries(current);

            Bitmap image;
            if (current.isformimage)
            {
                image = current.formimage;
            }
            else
            {
                PDFObject img = current.GetImageObject(this.doc);
                Bitmap wrk = null;
                try
                {
                    // Inline images are cached under the first four bytes of the MD5 of their
                    // data, read as an int; data with equal keys share one entry. A hit returns a
                    // new Bitmap copied from the cached one, and a miss decodes and caches a copy,
                    // so releasing the drawn bitmap never touches the cache.
                    if (current.IsImageInline)
                    {
                        MD5CryptoServiceProvider x = new MD5CryptoServiceProvider();
                        int suspecthashcode = BitConverter.ToInt32(x.ComputeHash(img.Data), 0);
                        Bitmap cache = (Bitmap)this.inlineImages[suspecthashcode];
                        if (cache != null)
                        {
                            wrk = new Bitmap(cache);
                        }
                        else
                        {
                            wrk = PDFImageDecoder.ImageDecode(img, doc);
                            this.inlineImages[suspecthashcode] = new Bitmap(wrk);
                        }

                    }
                    else
                    {
                        wrk = PDFImageDecoder.ImageDecode(img, doc);
                    }
                    // A null decode draws nothing.
                    if (wrk == null)
                    {
                        return;
                    }
                    // DoMasks applies the image dictionary's masks to wrk in place.
                    PDFImageDecoder.DoMasks(img.Dictionary, doc, ref wrk, current);
                    image = wrk;

                }
                catch (Exception e)
                {
                    // Any failure while decoding or masking is rethrown as ImageFormatException
                    // carrying the original exception.
                    throw new ImageFormatException(e.Message, e);
                }
            }
            // The image is drawn unless corners 0, 1 and 3 all lie beyond the same page edge. The
            // test uses PDF units against Width and Height, before any scaling.
            if (!((adjusted[0].X < 0 && adjusted[1].X < 0 && adjusted[3].X < 0)
                    ||
                    (adjusted[0].X > Width && adjusted[1].X > Width && adjusted[3].X > Width)
                    ||
                    (adjusted[0].Y < 0 && adjusted[1].Y < 0 && adjusted[3].Y < 0)
                    ||
                    (adjusted[0].Y > Height && adjusted[1].Y > Height && adjusted[3].Y > Height)
            ))
            {
                // The corners are then converted to pixels, with ExtraOffset added to y.
                for (int i = 0; i < 4; i++)
                {
                    adjusted[i].X = PDFUtils.PDFCoordinateRound(adjusted[i].X * coordinatescalex);
                    adjusted[i].Y = PDFUtils.PDFCoordinateRound(adjusted[i].Y * coordinatescaley + ExtraOffset);
                }
                if (!fitIntoGivenRectangle)
                {
                    try
                    {
                        // GDI+ maps the image onto the parallelogram set by three points,
                        // upper-left, upper-right and lower-left, here corners 0, 1 and 3, which
                        // carries any rotation or skew. Drawing errors are swallowed so one bad
                        // image does not stop the page.
                        g.DrawImage(image, new PointF[] { adjusted[0].GetPointF(), adjusted[1].GetPointF(), adjusted[3].GetPointF() });

                    }
                    catch (Exception)
                    {
                    }
                }
                else
                {
                    // Fit mode ignores the corners' shape and stretches the image into
                    // rectToFitInto.
                    g.DrawImage(image, rectToFitInto);
                }

                // The drawn bitmap is released. For form snapshots that is the snapshot's own
                // formimage, so it is gone after one draw.
                PDFUtils.DisposeBitmap(ref image);
            }
        }

        private void SetupFreeTypeWrapperProperties(ref FreeTypeWrapper ftw)
        {
            // FreeType anti-aliasing follows TextSmoothingMode and is on only for HighQuality.
            ftw.AntiAliasEnabled = TextSmoothingMode == GraphicsTransformationQuality.HighQuality;
        }

        /// <summary>
        /// A [ThreadStatic] initializer runs once, so threads after the first see default(Point).
        /// That is also (0,0), so every thread passes the origin to DrawString.
        /// </summary>
        [ThreadStatic]
        static readonly Point pointzero = new Point(0, 0);

        /// <summary>
        /// Draws one text snapshot glyph by glyph. It first picks a font source: a FreeType face, a
        /// .NET family from the cache, or an installed family estimated from the font name. It
        /// sizes the font from getFontScale, then for each glyph advances the text matrix and
        /// resolves the code through encodings, /Differences and charmaps. It then blits a FreeType
        /// bitmap, runs a Type 3 glyph procedure, or draws with GDI+ according to the text render
        /// mode.
        /// </summary>
        private void DrawText(PDFRenderingSnapshot current, ref Graphics g)
        {

            // An empty snapshot draws nothing except, for control snapshots, the control mark.
            if (current.ContentLength == 0)
            {
                if (current.IsControlSourceType)
                {
                    DrawControl(current, ref g);
                }
                return;
            }
            PDFConverterBase.SetupGraphics(g, TextSmoothingMode, VectorSmoothingMode, this.ImageInterpolationMode);
            // Text-field snapshots first get a white polygon over their control box; text fields
            // entirely off the page are not drawn at all.
            if (current.SourceType == SnapshotSourceType.PDFControlTextField)
            {
                /*we simply draw the white rectangle, we need this to be able to draw some kind of text in it*/
                /*likely in the form most of the controls are genuine text fields so this is actually okay */
                PointD[] adjusted = CalculateSnapshotControlBoundaries(current);
                if ((adjusted[0].X < 0 && adjusted[1].X < 0 && adjusted[3].X < 0)
                        ||
                        (adjusted[0].X > Width && adjusted[1].X > Width && adjusted[3].X > Width)
                        ||
                        (adjusted[0].Y < 0 && adjusted[1].Y < 0 && adjusted[3].Y < 0)
                        ||
                        (adjusted[0].Y > Height && adjusted[1].Y > Height && adjusted[3].Y > Height)
                )
                {
                    return;
                }
                for (int i = 0; i < 4; i++)
                {
                    adjusted[i].X = PDFUtils.PDFCoordinateRound(adjusted[i].X * coordinatescalex);
                    adjusted[i].Y = PDFUtils.PDFCoordinateRound(adjusted[i].Y * coordinatescaley + ExtraOffset);
                }
                SolidBrush whitebrush = new SolidBrush(Color.White);
                g.FillPolygon(whitebrush, new PointF[] { adjusted[0].GetPointF(), adjusted[1].GetPointF(), adjusted[2].GetPointF(), adjusted[3].GetPointF() });
            }
            System.Drawing.Font font = null;
            FontFamily ff = null;
            string fontName = null;
            FreeTypeWrapper ftf = null;
            bool dofreetype = false;
            bool estimatedfont = false;
            double dpx = 0;
            double dpxadj = 0;
            double dpxnextfactorX = 0;
            double dpxnextfactorY = 0;
            double fontScale = 0;
            int fontFileID = 0;
            bool usednfonts = false;
            string modifier = "";
            fontFileID = current.Font.getFontFileID();
            //if the font is one of the base 14 standard fonts map it to a similar truetype standard font and merge the attributes
            //make a bad assumption if font embedding fails usually for none OpenType embedded fonts
            if (current.Font.isBase14Font && fontFileID < 0)//ignore embedded base 14
            {
                // The translated base-14 name, lowercased, drives both the bundled font loaded and
                // the name matching below. fontName is that name without its first character.
                string bf = Base14Fonts.translate(current.Font.BaseFontName).ToLower();
                // Bundled base-14 fonts are used only when they are available and both system-font
                // options are off. EMF output then uses a FreeType face, when the FreeType library
                // is present, and other output a .NET family, each cached by font id.
                if (ExternalDLLs.isBase14Available() && !this.UseOnlySystemFonts && !this.UseSystemFontsForBase14)
                {
                    if (imagetype == PDFUtils.ImageType.emf)
                    {
                        if (ExternalDLLs.isFreeTypeAvailable())
                        {

                            if (!fontcache.FreeTypeCache.HasFont(current.Font.Id))
                            {
                                Byte[] fc = Base14Loader.Get(bf);
                                FreeTypeWrapper ftw = new FreeTypeWrapper(fc, current.Font.Name);
                                SetupFreeTypeWrapperProperties(ref ftw);
                                fontcache.FreeTypeCache.Add(current.Font.Id, ftw);
                            }
                            ftf = fontcache.FreeTypeCache.GetFont(current.Font.Id);
                            dofreetype = true;
                            usednfonts = true;
                        }
                    }
                    else
                    {
                        if (!fontcache.DotNetCache.HasFont(current.Font.Id))
                        {
                            byte[] bff = Base14Loader.Get(bf);
                            fontcache.DotNetCache.Add(current.Font.Id, bff);
                        }
                        ff = fontcache.DotNetCache.GetFont(current.Font.Id);
                        usednfonts = true;
                    }

                }
                // System fonts are used when either option asks for them or nothing was loaded
                // above. "bold" and "oblique" or "italic" in the name build the modifier. The
                // family maps symbol to Symbol, helvetica to Arial, times to Times New Roman,
                // courier to Courier New and zapf to Wingdings; any other name leaves ff as it
                // was.
                if (this.UseSystemFontsForBase14 || this.UseOnlySystemFonts || (ff == null && ftf == null))
                {
                    //may be .NET (GDI+) fonts is preferred
                    if (PDFUtils.FastIndexOf(bf, "bold") > -1)
                    {
                        modifier += "bold";
                    }
                    if (PDFUtils.FastIndexOf(bf, "oblique") > -1 || PDFUtils.FastIndexOf(bf, "italic") > -1)
                    {
                        modifier += "italic";
                    }
                    if (PDFUtils.FastIndexOf(bf, "symbol") > -1)
                    {
                        ff = findInstalledFont(fontcache.installedfonts.Families, "symbol");
                    }
                    else if (PDFUtils.FastIndexOf(bf, "helvetica") > -1)
                    {
                        ff = findInstalledFont(fontcache.installedfonts.Families, "arial");
                    }
                    else if (PDFUtils.FastIndexOf(bf, "times") > -1)
                    {
                        ff = findInstalledFont(fontcache.installedfonts.Families, "times new roman");
                    }
                    else if (PDFUtils.FastIndexOf(bf, "courier") > -1)
                    {
                        ff = findInstalledFont(fontcache.installedfonts.Families, "courier new");
                    }
                    else if (PDFUtils.FastIndexOf(bf, "zapf") > -1)
                    {
                        ff = findInstalledFont(fontcache.installedfonts.Families, "wingdings");
                    }
                    estimatedfont = true;
                }
                fontName = bf.Substring(1);
            }
            else
            {
                fontName = "";
                // Fonts with an embedded font file (fontFileID > 0).
                if (fontFileID > 0)
                {
                    bool TrueTypeFontEmbedFails = false;
                    PDFCore.Font.FontType ft = current.Font.Type;
                    // A Type0 font is classified by its descendant font's type.
                    if (ft == PDFCore.Font.FontType.Type0 && current.Font.DescendantFont != null)
                    {
                        ft = current.Font.DescendantFont.Type;
                    }
                    // TrueType files go to the .NET cache first, but ff is taken from it only when
                    // the font has no /Differences. If Add returns false, or GetFont throws, ff
                    // stays null.
                    if (ft == PDFCore.Font.FontType.TrueType)
                    {
                        if (fontcache.DotNetCache.HasFont(fontFileID) || fontcache.DotNetCache.Add(fontFileID, current.Font.getFontFile()))
                        {
                            try
                            {
                                if (current.Font.Differences == null || current.Font.Differences.Count == 0)
                                {
                                    ff = fontcache.DotNetCache.GetFont(fontFileID);
                                    usednfonts = true;
                                }
                            }
                            catch
                            {
                                ff = null;
                            }
                        }
                    }

                    // FreeType is tried when .NET gave nothing, FreeType is available and system
                    // fonts are not forced. A failure is written to the console and sends the font
                    // to the .NET retry. Under PDF/A checking, a "Cannot load face:" error also
                    // marks the document non-compliant with a damaged-font entry.
                    if (ff == null && ExternalDLLs.isFreeTypeAvailable() && !this.UseOnlySystemFonts)
                    {
                        try
                        {
                            if (!fontcache.FreeTypeCache.HasFont(fontFileID))
                            {
                                FreeTypeWrapper ftw = new FreeTypeWrapper(current.Font.getFontFile(), current.Font.Name);
                                SetupFreeTypeWrapperProperties(ref ftw);
                                fontcache.FreeTypeCache.Add(fontFileID, ftw);
                            }
                            ftf = fontcache.FreeTypeCache.GetFont(fontFileID);
                            dofreetype = true;
                            usednfonts = true;
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine("FONT with free type EXCEPTION: " + ex.Message);//try to embed it anyway, maybe free type font embedder doesn't actually like it but .NET shouldn't have issues with it
                            TrueTypeFontEmbedFails = true;
                            if (doc.CheckPDFA && PDFUtils.StartsWith(ex.Message, "Cannot load face:"))
                            {
                                doc.PDFA = false;
                                doc.PDFA_Errors_Add(String.Format(PDFAErrorMsg.EmbeddedFontIsDamaged, ft.ToString()));
                            }
                        }
                    }
                    else
                    {
                        //embed it using .net directly
                        TrueTypeFontEmbedFails = true;
                    }
                    // The retry goes through the .NET cache. If that fails too, the base font name
                    // is reduced to a family: "/ABCDEF+Arial,BoldItalic" gives "arial" with
                    // modifier "bolditalic". The first installed family whose spaceless lowercase
                    // name starts with it is used.
                    if (TrueTypeFontEmbedFails)
                    {
                        if (fontcache.DotNetCache.HasFont(fontFileID) || fontcache.DotNetCache.Add(fontFileID, current.Font.getFontFile()))
                        {
                            ff = fontcache.DotNetCache.GetFont(fontFileID);
                            usednfonts = true;
                        }
                        else
                        {
                            estimatedfont = true;
                            //the original font is damaged or does not exist in the document
                            string x = current.Font.BaseFontName.ToLower();
                            if (PDFUtils.StartsWith(x, '/'))
                            {
                                x = x.Substring(1);
                            }
                            x = x.Substring(x.IndexOf('+') + 1);
                            string mx = x.Replace(" ", "").ToLower();
                            if (mx.IndexOf(',') > -1)
                            {
                                mx = mx.Substring(0, mx.IndexOf(','));
                                modifier = x.Substring(x.IndexOf(',') + 1).ToLower();
                            }
                            if (mx.IndexOf('-') > -1)
                            {
                                mx = mx.Substring(0, mx.IndexOf('-'));
                                modifier = x.Substring(x.IndexOf('-') + 1).ToLower();
                            }
                            if (mx.IndexOf('~') > -1)
                            {
                                mx = mx.Substring(0, mx.IndexOf('~'));
                            }
                            foreach (FontFamily ffm in fontcache.installedfonts.Families)
                            {
                                if (ffm.GetName(0).ToLower().Replace(" ", "").StartsWith(mx))
                                {
                                    ff = ffm;
                                    break;
                                }
                            }
                        }
                    }
                }
                // When no FreeType face is in use and ff is still null, the family is estimated
                // from BaseFontName with the same reduction: strip the leading slash and subset
                // prefix, drop spaces, cut at ',' or '-' into a modifier and at '~'.
                if (!dofreetype)
                {
                    if ((ff == null) && current.Font.BaseFontName != null)
                    {
                        estimatedfont = true;
                        string f = current.Font.BaseFontName;
                        //estimate what font this is
                        if (PDFUtils.StartsWith(f, '/'))
                        {
                            f = f.Substring(1);
                        }
                        f = f.Substring(f.IndexOf('+') + 1);
                        string tmp = f.Replace(" ", "").ToLower();
                        if (tmp.IndexOf(',') > -1)
                        {
                            tmp = tmp.Substring(0, tmp.IndexOf(','));
                            modifier = f.Substring(f.IndexOf(',') + 1).ToLower();
                        }
                        if (tmp.IndexOf('-') > -1)
                        {
                            tmp = tmp.Substring(0, tmp.IndexOf('-'));
                            modifier = f.Substring(f.IndexOf('-') + 1).ToLower();
                        }
                        if (tmp.IndexOf('~') > -1)
                        {
                            tmp = tmp.Substring(0, tmp.IndexOf('~'));
                        }
                        //special case: avoid using times new roman for helvetica condensed
                        if (PDFUtils.FastIndexOf(tmp, "helvetica") > -1 && PDFUtils.FastIndexOf(modifier, "condensed") > -1)
                        {
                            // Helvetica with a condensed modifier becomes arial narrow, and any
                            // courier variant is searched as plain courier.
                            tmp = "arial";
                            modifier = "narrow";
                        }
                        if (PDFUtils.FastIndexOf(tmp, "courier") > -1)
                        {
                            tmp = "courier";
                        }

                        // Installed families are searched in order, stopping at the first hit. For
                        // embedded fonts: name contains tmp, then the same test with "mt" and "md"
                        // removed. For all fonts: exact name, name containing tmp and the
                        // modifier, name containing tmp, and last, tmp starting with the installed
                        // name. Example: "timesnewromanpsmt" matches an installed Times New Roman
                        // only at the last step.
                        if (fontFileID > 0)
                        {
                            foreach (FontFamily ffm in fontcache.installedfonts.Families)
                            {
                                string fontfamily = ffm.GetName(0).ToLower();
                                fontfamily = fontfamily.Replace(" ", "");
                                if (PDFUtils.FastIndexOf(fontfamily, tmp) > -1)
                                {
                                    ff = ffm;
                                    break;
                                }
                            }
                            if (ff == null)
                            {
                                foreach (FontFamily ffm in fontcache.installedfonts.Families)
                                {
                                    string fontfamily = ffm.GetName(0).ToLower();
                                    fontfamily = fontfamily.Replace(" ", "");
                                    if (PDFUtils.FastIndexOf(fontfamily.Replace("mt", "").Replace("md", ""), tmp.Replace("mt", "").Replace("md", "")) > -1)
                                    {
                                        ff = ffm;
                                        break;
                                    }
                                }
                            }
                        }

                        if (ff == null)
                        {
                            foreach (FontFamily ffm in fontcache.installedfonts.Families)
                            {
                                string fontfamily = ffm.GetName(0).ToLower();
                                fontfamily = fontfamily.Replace(" ", "");
                                if (fontfamily == tmp)
                                {
                                    ff = ffm;
                                    break;
                                }
                            }
                        }
                        if (ff == null)
                        {
                            foreach (FontFamily ffm in fontcache.installedfonts.Families)
                            {
                                string fontfamily = ffm.GetName(0).ToLower();
                                fontfamily = fontfamily.Replace(" ", "");
                                if (PDFUtils.FastIndexOf(fontfamily, tmp) > -1 && PDFUtils.FastIndexOf(fontfamily, modifier) > -1)
                                {
                                    ff = ffm;
                                    break;
                                }
                            }
                        }
                        if (ff == null)
                        {
                            foreach (FontFamily ffm in fontcache.installedfonts.Families)
                            {
                                string fontfamily = ffm.GetName(0).ToLower();
                                fontfamily = fontfamily.Replace(" ", "");
                                if (PDFUtils.FastIndexOf(fontfamily, tmp) > -1)
                                {
                                    ff = ffm;
                                    break;
                                }
                            }
                        }
                        if (ff == null)
                        {
                            foreach (FontFamily ffm in fontcache.installedfonts.Families)
                            {
                                string fontfamily = ffm.GetName(0).ToLower();
                                fontfamily = fontfamily.Replace(" ", "");
                                if (tmp.StartsWith(fontfamily))
                                {
                                    ff = ffm;
                                    break;
                                }
                            }
                        }
                    }
                    // Final fallback: the bundled Helvetica, cached under key -1 with fontName set
                    // to "Helvetica", or the installed Arial when bundled fonts are unavailable or
                    // system fonts are forced.
                    if (ff == null)
                    {
                        if (ExternalDLLs.isBase14Available() && !this.UseOnlySystemFonts)
                        {
                            if (!fontcache.DotNetCache.HasFont(-1))
                            {
                                fontcache.DotNetCache.Add(-1, Base14Loader.Get(Base14Loader.FontNames.Helvetica));
                            }
                            ff = fontcache.DotNetCache.GetFont(-1);
                            usednfonts = true;
                            fontName = "Helvetica";
                        }
                        else
                        {
                            estimatedfont = true;
                            ff = findInstalledFont(fontcache.installedfonts.Families, "arial");
                        }
                    }
                }
            }

            // getFontScale returns the horizontal and vertical pixel sizes. The GDI+ font is
            // created at the horizontal size, and the vertical ratio is applied later as a scale
            // transform. Example: 12 and 18 pixels give dpx 12 and dpxnextfactorY 1.5.
            getFontScale(current, out dpx, out fontScale);
            dpxadj = dpx;
            dpxnextfactorY = fontScale / dpx;
            dpxnextfactorX = 1;
            {
                FontStyle fs = FontStyle.Regular;
                if (!dofreetype)
                {
                    // Style starts from the ForceBold and Italic font flags, then the modifier
                    // text overrides it: both words give BoldItalic, otherwise bold or italic
                    // alone.
                    foreach (PDFUtils.FontFlag fflg in Enum.GetValues(typeof(PDFUtils.FontFlag)))
                    {
                        if (PDFUtils.HasFlag(current.Font, fflg))
                        {
                            if (fflg == PDFUtils.FontFlag.ForceBold)
                            {
                                fs |= FontStyle.Bold;
                            }
                            if (fflg == PDFUtils.FontFlag.Italic)
                            {
                                fs |= FontStyle.Italic;
                            }
                        }
                    }
                    if (PDFUtils.FastIndexOf(modifier, "bold") > -1 && PDFUtils.FastIndexOf(modifier, "italic") > -1)
                    {
                        fs = FontStyle.Bold | FontStyle.Italic;
                    }
                    else
                    {
                        if (PDFUtils.FastIndexOf(modifier, "bold") > -1)
                        {
                            fs = FontStyle.Bold;
                        }
                        else if (PDFUtils.FastIndexOf(modifier, "italic") > -1)
                        {
                            fs = FontStyle.Italic;
                        }
                    }

                    // If the family lacks the chosen style, Bold, then Italic, then Bold|Italic
                    // are tried in turn; each replaces the style only if the style is still
                    // unavailable and the candidate exists.
                    bool tmp = ff.IsStyleAvailable(FontStyle.Bold);
                    if (!ff.IsStyleAvailable(fs))
                    {
                        if (tmp)
                        {
                            fs = FontStyle.Bold;
                        }
                    }
                    tmp = ff.IsStyleAvailable(FontStyle.Italic);
                    if (!ff.IsStyleAvailable(fs))
                    {
                        if (tmp)
                        {
                            fs = FontStyle.Italic;
                        }
                    }

                    tmp = ff.IsStyleAvailable(FontStyle.Bold | FontStyle.Italic);
                    if (!ff.IsStyleAvailable(fs))
                    {
                        if (tmp)
                        {
                            fs = FontStyle.Bold | FontStyle.Italic;
                        }
                    }
                    try
                    {
                        // If construction throws, the first style value from 0 to 15 that the
                        // family supports is used instead.
                        font = new System.Drawing.Font(ff, (float)dpx, fs, GraphicsUnit.Pixel);
                    }
                    catch
                    {
                        for (int k = 0; k < 16; k++)
                        {
                            if (ff.IsStyleAvailable((FontStyle)k))
                            {
                                fs = (FontStyle)k;
                                break;
                            }
                        }
                        font = new System.Drawing.Font(ff, (float)dpx, fs, GraphicsUnit.Pixel);
                    }
                }

                // m starts as a copy of the start matrix. The font matrix is multiplied in only
                // when both diagonal entries are ±1.
                PDFMatrix m = current.Start.newCopy();
                if (Math.Abs(current.Font.fontmatrix[0][0]) == 1 && Math.Abs(current.Font.fontmatrix[1][1]) == 1)
                {
                    m = current.Font.fontmatrix * m;
                }
                // A negative font size mirrors both axes.
                if (current.TextState.Tfs < 0)
                {
                    PDFMatrix am = new PDFMatrix();
                    am[0][0] = -1;
                    am[0][1] = 0;
                    am[1][0] = 0;
                    am[1][1] = -1;
                    m = am * m;
                }
                // firstchar is FirstChar - 1, or 0 when FirstChar is -1; for Type0 fonts it is
                // recomputed from the descendant inside the loop.
                uint firstchar = (uint)(current.Font.FirstChar == -1 ? 0 : current.Font.FirstChar - 1);
                PDFMatrix clone;
                double w;
                for (int x = 0; x < current.stringwidths.Count; x++)
                {
                    // When the font was loaded from a file or cache (usednfonts), the glyph code
                    // starts as the raw encoded byte; otherwise it starts as the decoded
                    // character.
                    char c = (usednfonts) ? Convert.ToChar(current.encodedbytes[x]) : current.ContentAsStringBuilder[x];
                    clone = m.newCopy();
                    // clone keeps the position before the advance and is where this glyph is
                    // drawn. m then moves on by the glyph width minus Tc, negated when Th is
                    // negative.
                    w = Math.Abs(current.stringwidths[x]);
                    if (current.TextState.Th < 0)
                    {
                        m = m.updateMatrix(-w - current.TextState.Tc);
                    }
                    else
                    {
                        m = m.updateMatrix(w - current.TextState.Tc);
                    }
                    PDFCore.Font.FontType ft = current.Font.Type;
                    if (ft == PDFCore.Font.FontType.Type0)
                    {
                        if (current.Font.DescendantFont != null)
                        {
                            ft = current.Font.DescendantFont.Type;
                            firstchar = (uint)(current.Font.DescendantFont.FirstChar == -1 ? 0 : current.Font.DescendantFont.FirstChar - 1);
                        }
                        else
                        {
                            firstchar = 0;
                        }
                    }
                    // A non-empty fontName (base-14 fonts, or the Helvetica fallback) makes the
                    // glyph lookup below treat the font as TrueType.
                    if (fontName.Length > 0)
                    {
                        ft = PDFCore.Font.FontType.TrueType;
                    }
                    if (ft == PDFCore.Font.FontType.CIDFontType2)
                    {
                        // For CID fonts with two bytes per glyph, where the encoded bytes are
                        // twice the widths, the code is the big-endian pair read as one UTF-16
                        // unit; 0x00 0x41 gives 'A'.
                        if (current.stringwidths.Count * 2 == current.encodedbytes.Count)
                        {
                            byte[] bytesofconcern = new byte[] { current.encodedbytes[x * 2], current.encodedbytes[x * 2 + 1] };
                            c = System.Text.Encoding.BigEndianUnicode.GetString(bytesofconcern)[0];
                        }
                    }
                    if (ft == PDFCore.Font.FontType.CIDFontType0)//cff part of the open type
                    {
                        if (current.stringwidths.Count * 2 == current.encodedbytes.Count)
                        {
                            byte[] bytesofconcern = new byte[] { current.encodedbytes[x * 2], current.encodedbytes[x * 2 + 1] };
                            c = System.Text.Encoding.BigEndianUnicode.GetString(bytesofconcern)[0];
                        }
                    }
                    if (dofreetype)
                    {
                        dpxnextfactorX = 1;
                        FreeTypeGlyph ftg = null;
                        switch (ft)
                        {
                            case PDFCore.Font.FontType.Type3:
                            case PDFCore.Font.FontType.TrueType:
                            default:
                                //scale down
                                ftf.SetFontSize(dpx * dpxnextfactorX * 0.72, dpx * dpxnextfactorY * 0.72);
                                // For simple fonts the FreeType size is dpx × 0.72 across and dpx
                                // × dpxnextfactorY × 0.72 down, starting on charmap 0.
                                int charmaps = ftf.NumCharmaps;
                                int charmapid = 0;
                                ftg = null;
                                ftf.SetCharmap(charmapid);
                                // urlval keeps the code before any remapping, and later lookups
                                // try both the mapped c and urlval.
                                char urlval = c;
                                //check if the font has custom encodings
                                if (current.Font.Differences[Convert.ToInt32(c)] != null)
                                {
                                    // A /Differences entry that is a byte array is decoded as a
                                    // big-endian UTF-16 character. A string entry is a glyph name
                                    // looked up directly, unless the content character is a space.
                                    // Codes without an entry go through unEncode.
                                    object objval = current.Font.Differences[Convert.ToInt32(c)];
                                    if (objval.GetType().Equals(typeof(byte[])))
                                    {
                                        c = System.Text.Encoding.BigEndianUnicode.GetString((byte[])objval)[0];
                                    }
                                    else if (current.ContentAsStringBuilder[x] != ' ')
                                    {
                                        ftg = ftf.getGlyph((string)objval, current.GraphicsState.scn);
                                    }

                                }
                                else
                                {
                                    c = current.Font.unEncode(c);
                                }
                                if (ftg == null && fontName.Length > 0 && current.ContentAsStringBuilder[x] != ' ')
                                {
                                    // For names with a fontName, every charmap is tried: Windows
                                    // Unicode (3,1), Mac Roman (1,0) and Unicode BMP (0,3) are
                                    // looked up with c, other charmaps with urlval.
                                    for (;
                                            ftg == null && charmapid < charmaps;
                                            charmapid++)
                                    {
                                        ftf.SetCharmap(charmapid);

                                        if ((ftf.CharmapPlatformID == 3 && ftf.CharmapEncodingID == 1)
                                            ||
                                            (ftf.CharmapPlatformID == 1 && ftf.CharmapEncodingID == 0)
                                            ||
                                            (ftf.CharmapPlatformID == 0 && ftf.CharmapEncodingID == 3)
                                        )
                                        {
                                            ftg = ftf.getGlyph(c, current.GraphicsState.scn);
                                        }
                                        else
                                        {
                                            ftg = ftf.getGlyph(urlval, current.GraphicsState.scn);
                                        }
                                    }
                                }
                                if (ftg == null)
                                {
                                    // With a charmap selected, or no charmaps at all: ToUnicode
                                    // fonts try urlval, and WinAnsi fonts scan their charmaps
                                    // before the (3,1) and urlval attempts below.
                                    if (charmaps == 0 || ftf.CharmapSelected)
                                    {
                                        if (ftf.CharmapSelected && current.Font.Dictionary["/ToUnicode"] != null)
                                        {
                                            ftg = ftf.getGlyph(urlval, current.GraphicsState.scn);
                                        }
                                        else
                                            if (ftg == null && current.Font.Dictionary["/Encoding"] == "/WinAnsiEncoding" && charmaps > 0)
                                            {
                                                for (charmapid = 0; charmapid < charmaps; charmapid++)
                                                {
                                                    ftf.SetCharmap(charmapid);
                                                    // fontflags bit 32 is the PDF Nonsymbolic flag. With
                                                    // it, a (0,3) charmap is tried with urlval and a Mac
                                                    // Roman charmap with the index of urlval + 1;
                                                    // without it, Mac Roman uses urlval.
                                                    if (ftf.CharmapPlatformID == 0 && ftf.CharmapEncodingID == 3 && (current.Font.fontflags & 32) == 32)
                                                    {
                                                        ftg = ftf.getGlyph(urlval, current.GraphicsState.scn);
                                                        if (ftg == null)
                                                        {
                                                            continue;
                                                        }
                                                        break;
                                                    }
                                                    if (ftf.CharmapPlatformID == 1 && ftf.CharmapEncodingID == 0)
                                                    {
                                                        if ((current.Font.fontflags & 32) == 32)
                                                        {
                                                            uint dv = ftf.getCharIndex(Convert.ToUInt32(urlval) + 1);
                                                            ftg = ftf.getGlyph(dv, current.GraphicsState.scn);
                                                        }
                                                        else
                                                        {
                                                            ftg = ftf.getGlyph(urlval, current.GraphicsState.scn);
                                                        }
                                                    }
                                                    else if (ftf.CharmapPlatformID == 3 && ftf.CharmapEncodingID == 1)
                                                    {
                                                        ftg = ftf.getGlyph(urlval, current.GraphicsState.scn);
                                                    }
                                                }

                                                charmapid = 0;
                                            }
                                        if (ftg == null && ftf.CharmapPlatformID == 3 && ftf.CharmapEncodingID == 1)
                                        {
                                            ftg = ftf.getGlyph(c, current.GraphicsState.scn);
                                        }
                                        else if (ftg == null)
                                        {
                                            ftg = ftf.getGlyph(urlval, current.GraphicsState.scn);
                                        }
                                        if (ftg == null && current.ContentAsStringBuilder[x] != ' ' && !current.Font.isBase14Font)
                                        {
                                            // When the font has /ToUnicode or /Encoding and no
                                            // glyph was found, the character becomes a space and
                                            // the break leaves the switch, skipping every later
                                            // search. Such a glyph draws nothing and gets no Tc
                                            // step.
                                            if (current.Font.Dictionary["/ToUnicode"] != null || current.Font.Dictionary["/Encoding"] != null)
                                            {
                                                urlval = ' ';
                                                c = ' ';
                                                break;
                                            }
                                            ftg = ftf.getGlyph(Convert.ToUInt32(c), current.GraphicsState.scn);
                                        }
                                    }
                                }
                                // For non-base-14 fonts with charmaps: Mac Roman charmaps come
                                // first, with WinAnsi fonts using the index of urlval + 1; then
                                // every charmap is tried, with c for (3,1) and urlval otherwise.
                                if (ftg == null && charmaps > 0 && current.ContentAsStringBuilder[x] != ' ' && !current.Font.isBase14Font)
                                {
                                    charmapid = 0;
                                    while (ftg == null && charmapid < charmaps)
                                    {
                                        ftf.SetCharmap(charmapid);
                                        charmapid++;
                                        if (ftf.CharmapPlatformID == 1 && ftf.CharmapEncodingID == 0)
                                        {
                                            if (current.Font.Dictionary["/Encoding"] == "/WinAnsiEncoding")
                                            {
                                                uint indexvalue = ftf.getCharIndex(Convert.ToUInt32(urlval) + 1);
                                                ftg = ftf.getGlyph(indexvalue, current.GraphicsState.scn);
                                            }
                                            else
                                            {
                                                ftg = ftf.getGlyph(urlval, current.GraphicsState.scn);
                                            }
                                        }
                                    }
                                    charmapid = 0;
                                    for (; ftg == null && charmapid < charmaps; charmapid++)
                                    {
                                        ftf.SetCharmap(charmapid);
                                        if (ftf.CharmapPlatformID == 3 && ftf.CharmapEncodingID == 1)
                                        {
                                            ftg = ftf.getGlyph(c, current.GraphicsState.scn);
                                        }
                                        else
                                        {
                                            ftg = ftf.getGlyph(urlval, current.GraphicsState.scn);
                                        }
                                    }
                                }

                                // Last resort for non-space, non-base-14 glyphs: the raw code
                                // bytes go through ftf.findIndex. A nonzero result is used while
                                // the font's custom CID-to-glyph map is empty; otherwise the
                                // custom map is consulted, and failing that, glyph indices above
                                // the last used one are probed up to 256 and the first existing
                                // one is recorded for this character.
                                if (ftg == null && current.ContentAsStringBuilder[x] != ' ' && !current.Font.isBase14Font)
                                {

                                    uint usediffchar = 0;
                                    if (current.encodedbytes.Count != current.stringwidths.Count * 2)
                                    {
                                        usediffchar = Convert.ToUInt32(current.encodedbytes[x]);

                                    }
                                    else
                                    {
                                        byte[] bytesofconcern = new byte[] { current.encodedbytes[x * 2], current.encodedbytes[x * 2 + 1], 0, 0 };
                                        Array.Reverse(bytesofconcern);
                                        usediffchar = BitConverter.ToUInt32(bytesofconcern, 0);
                                    }
                                    uint diffchar = ftf.findIndex(usediffchar);

                                    if (current.Font.GetLastUsedIndexInCustomCIDtoGLIDMap() == 0 && diffchar > 0)
                                    {
                                        ftg = ftf.getGlyph(diffchar, current.GraphicsState.scn);
                                    }
                                    else
                                    {
                                        diffchar = current.Font.FindCharInCustomCIDtoGLIDMap(c);
                                        if (diffchar > 0)//no we have it
                                        {
                                            ftg = ftf.getGlyph(diffchar, current.GraphicsState.scn);
                                        }
                                        else
                                        {
                                            uint newdiffchar = current.Font.GetLastUsedIndexInCustomCIDtoGLIDMap();

                                            do
                                            {
                                                newdiffchar += 1;
                                                ftg = ftf.getGlyph(newdiffchar, current.GraphicsState.scn);
                                            } while (ftg == null && newdiffchar < 256);

                                            if (ftg != null)
                                            {
                                                /*else we've found one, save it!*/
                                                current.Font.AddToCustomCIDtoGLIDMap(c, newdiffchar);
                                            }
                                        }
                                    }

                                }
                                break;
                            case PDFCore.Font.FontType.CIDFontType0:
                            case PDFCore.Font.FontType.CIDFontType2:
                                //scale it up a bit
                                ftf.SetFontSize(dpx * dpxnextfactorX * 0.75, dpx * dpxnextfactorY * 0.75);
                                charmaps = ftf.NumCharmaps;
                                charmapid = 0;
                                for (;
                                        ftf.CharmapPlatformID != 3
                                        &&
                                        charmapid < charmaps;
                                        charmapid++)
                                {
                                    ftf.SetCharmap(charmapid);
                                }
                                ftg = null;
                                uint utu = 0;
                                // utu is the two-byte code when each glyph takes two bytes, and 0
                                // otherwise.
                                if (current.stringwidths.Count * 2 == current.encodedbytes.Count)
                                {
                                    utu = (uint)current.encodedbytes[x * 2] << 8;
                                    utu |= current.encodedbytes[x * 2 + 1];
                                }
                                {
                                    PDFObject cidtoglid = null;
                                    cidtoglid = current.Font.CIDToGLIDObj;
                                    if (cidtoglid == null && current.Font.DescendantFont != null)
                                    {
                                        cidtoglid = current.Font.DescendantFont.CIDToGLIDObj;
                                    }
                                    // A CIDToGIDMap stream stores one big-endian 16-bit glyph id
                                    // per code at offset utu × 2; offsets past the end give glyph
                                    // 0. Example: utu 258 reads bytes 516 and 517. If that glyph
                                    // is missing, utu itself is tried as a character.
                                    if (cidtoglid != null)
                                    {
                                        uint mapped = 0;
                                        long pos = utu * 2;
                                        if (pos < current.Font.DescendantFont.CIDToGLIDObj.Data.Length)
                                        {
                                            mapped = (uint)current.Font.DescendantFont.CIDToGLIDObj.Data[utu * 2] << 8;
                                            mapped |= current.Font.DescendantFont.CIDToGLIDObj.Data[utu * 2 + 1];
                                        }
                                        else
                                        {
                                            mapped = 0;
                                        }
                                        ftg = ftf.getGlyph(mapped, current.GraphicsState.scn);
                                        if (ftg == null)
                                        {
                                            ftg = ftf.getGlyph((char)utu, current.GraphicsState.scn);
                                        }
                                    }
                                }
                                // fontural is the decoded content character for codes below 255
                                // and '\0' otherwise; a space here skips the following searches.
                                char fontural = (utu < 255) ? current.Content[x] : '\0';
                                if (ftg == null && charmaps == 0 && fontural != ' ')
                                {
                                    ftg = ftf.getGlyph((char)utu, current.GraphicsState.scn);
                                    if (ftg == null && current.ContentAsStringBuilder[x] != ' ')
                                    {
                                        ftg = ftf.getGlyph(c, current.GraphicsState.scn);
                                    }
                                    if (ftg == null && current.ContentAsStringBuilder[x] != ' ')
                                    {
                                        ftg = ftf.getGlyph(current.ContentAsStringBuilder[x], current.GraphicsState.scn);
                                    }
                                }
                                if (fontural != ' ' && ftg == null)
                                {
                                    if (ftf.CharmapSelected || charmaps == 0)
                                    {
                                        if (ftf.CharmapPlatformID == 3 && ftf.CharmapEncodingID == 1)
                                        {
                                            ftg = ftf.getGlyph(utu, current.GraphicsState.scn);
                                            if (ftg == null)
                                            {
                                                ftg = ftf.getGlyph((char)utu, current.GraphicsState.scn);
                                            }
                                        }
                                        else
                                        {
                                            ftg = ftf.getGlyph(Convert.ToChar(utu), current.GraphicsState.scn);
                                        }
                                        if (ftg == null)
                                        {
                                            ftg = ftf.getGlyph(utu, current.GraphicsState.scn);
                                        }
                                        if (ftg == null && current.ContentAsStringBuilder[x] != ' ')
                                        {
                                            ftg = ftf.getGlyph(c, current.GraphicsState.scn);
                                        }
                                    }
                                }
                                // Remaining charmaps are tried with c + firstchar.
                                if (ftg == null && charmaps > 0 && fontural != ' ')
                                {
                                    for (;
                                            ftg == null && charmapid < charmaps;
                                            charmapid++)
                                    {
                                        ftf.SetCharmap(charmapid);
                                        ftg = ftf.getGlyph(Convert.ToUInt32(c) + firstchar, current.GraphicsState.scn);
                                    }
                                }
                                // trycid walks glyph indices from 0, counting the ones that exist,
                                // and stops at the c-th existing glyph; c 3 stops at the third
                                // index that returns a glyph.
                                if (ftg == null && current.Font.trycid && fontural != ' ')
                                {
                                    int num = ftf.NumGlyphs;
                                    uint value = c;
                                    for (int smx = 0; smx < num; smx++)
                                    {
                                        ftg = ftf.getGlyph((uint)smx, current.GraphicsState.scn);
                                        if (ftg != null)
                                        {
                                            value--;
                                        }
                                        if (value == 0)
                                        {
                                            break;
                                        }
                                    }
                                }
                                break;
                            case PDFCore.Font.FontType.Type1:
                            case PDFCore.Font.FontType.MMType1:
                            case PDFCore.Font.FontType.Type1C:
                                // Type 1 fonts are sized at dpx × 0.75. badval keeps the raw code
                                // for /Differences and fallback lookups, while c becomes the
                                // unEncoded character.
                                ftf.SetFontSize(dpx * dpxnextfactorX * 0.75, dpx * dpxnextfactorY * 0.75);
                                charmaps = ftf.NumCharmaps;
                                charmapid = 0;
                                ftg = null;
                                char badval = c;
                                c = current.Font.unEncode(c);
                                if (current.Font.Differences != null && current.Font.Differences[Convert.ToInt32(badval)] != null)
                                {
                                    object objval = current.Font.Differences[Convert.ToInt32(badval)];
                                    if (objval.GetType() == typeof(byte[]))
                                    {
                                        c = System.Text.Encoding.BigEndianUnicode.GetString((byte[])objval)[0];
                                    }
                                    else
                                    {
                                        ftg = ftf.getGlyph((string)objval, current.GraphicsState.scn);
                                    }
                                }
                                // With no charmap selected, the charmaps are scanned for Windows
                                // Unicode (3,1) and for platform 7, and c is looked up in
                                // whichever one a scan stops on.
                                if (ftg == null && charmaps > 0 && current.ContentAsStringBuilder[x] != ' ')
                                {
                                    bool bypassed = false;
                                    if (!ftf.CharmapSelected)
                                    {
                                        //look for a platform 3 / encoding 1 charmap first
                                        while (ftg == null && charmapid < charmaps)
                                        {
                                            ftf.SetCharmap(charmapid);
                                            charmapid++;
                                            if (ftf.CharmapPlatformID == 3 && ftf.CharmapEncodingID == 1)
                                            {
                                                bypassed = true;
                                                break;
                                            }
                                        }
                                        //otherwise look for a platform 7 charmap
                                        while (ftg == null && charmapid < charmaps && !bypassed)
                                        {
                                            ftf.SetCharmap(charmapid);
                                            if (ftf.CharmapPlatformID == 7)
                                            {
                                                break;
                                            }
                                            charmapid++;
                                        }
                                        if (ftf.CharmapPlatformID == 7)
                                        {
                                            ftg = ftf.getGlyph(c, current.GraphicsState.scn);
                                        }
                                        else
                                        {
                                            while (ftg == null && charmapid < charmaps)
                                            {
                                                ftf.SetCharmap(charmapid);
                                                if (ftf.CharmapPlatformID == 3 && ftf.CharmapEncodingID == 1)
                                                {
                                                    break;
                                                }
                                                charmapid++;
                                            }
                                            if (ftf.CharmapPlatformID == 3 && ftf.CharmapEncodingID == 1)
                                            {
                                                ftg = ftf.getGlyph(c, current.GraphicsState.scn);
                                            }
                                        }
                                    }
                                }
                                // With a charmap selected, or none present: a glyph name from
                                // DifferencesNames is tried, then c on a (3,1) charmap or badval
                                // on any other. Finding a glyph turns trycid off for this font.
                                if (ftf.CharmapSelected || charmaps == 0)
                                {
                                    if (ftg == null && current.ContentAsStringBuilder[x] != ' ')
                                    {
                                        if (current.Font.DifferencesNames[Convert.ToInt32(c)] != null)
                                        {
                                            ftg = ftf.getGlyph((string)current.Font.DifferencesNames[Convert.ToInt32(c)], current.GraphicsState.scn);
                                        }
                                        if (ftf.CharmapPlatformID == 3 && ftf.CharmapEncodingID == 1)
                                        {
                                            ftg = ftf.getGlyph(c, current.GraphicsState.scn);
                                        }
                                        else
                                        {
                                            ftg = ftf.getGlyph(badval, current.GraphicsState.scn);
                                        }
                                        if (ftg != null)
                                        {
                                            current.Font.trycid = false;
                                        }
                                    }
                                }
                                // Final Type 1 attempt: every charmap with c.
                                if (ftg == null && charmaps > 0 && current.ContentAsStringBuilder[x] != ' ')
                                {
                                    charmapid = 0;
                                    for (;
                                            ftg == null && charmapid < charmaps;
                                            charmapid++)
                                    {
                                        ftf.SetCharmap(charmapid);
                                        ftg = ftf.getGlyph(c, current.GraphicsState.scn);
                                    }
                                }
                                break;
                        }
                        if (ftg != null)
                        {
                            // xh and yh start as the bitmap's left bearing and negative top
                            // bearing, and are adjusted by the rotation band of clone: 0, 0..90,
                            // -90..0, -180..-90 and -270..-180, with flips handled in some bands.
                            double r1 = clone.RotationAngle;
                            double rad1 = r1 * Math.PI / 180;
                            double xh = ftg.left;
                            double yh = (-ftg.top);
                            bool flipy = clone.FlipY;
                            bool flipx = clone.FlipX;
                            if (r1 == 0)
                            {
                                if (flipy)
                                {
                                    xh -= ftg.left;
                                }
                                if (flipx)
                                {
                                    yh = 0;
                                }
                            }
                            else if (r1 >= 0 && r1 <= 90)
                            {
                                yh = (-ftg.top) * Math.Cos(rad1);

                            }
                            else if (r1 < 0 && r1 >= -90)
                            {
                                xh = ftg.top * Math.Sin(rad1);
                                yh = (-ftg.top) * Math.Cos(rad1) + ftg.left * Math.Sin(rad1);
                                if (clone.FlipX)
                                {
                                    xh -= ftg.left * Math.Cos(rad1);
                                }
                            }
                            else if (r1 < -90 && r1 >= -180)
                            {
                                double myal = 180 + r1;
                                double rtoal = myal * Math.PI / 180;
                                yh = (-ftg.left) * Math.Sin(rtoal);
                                xh = -ftg.left * Math.Cos(rtoal) - (ftg.top) * Math.Sin(rtoal);
                                if (clone.FlipX)
                                {
                                    xh += ftg.left * Math.Cos(rtoal) + (ftg.top) * Math.Sin(rtoal);
                                }
                                if (clone.FlipY)
                                {
                                    yh += ftg.top * Math.Cos(rtoal) - ftg.left * Math.Sin(rtoal);
                                }
                            }
                            else if (r1 < -180 && r1 >= -270)//something special
                            {
                                double myal = 270 + r1;
                                double rtoal = myal * Math.PI / 180;
                                xh = -ftg.left * Math.Sin(rtoal);
                                yh = 0;
                            }
                            //move the freetype
                            // dimensions
                            double ftimwd = ftg.left;
                            double freephx = ftimwd * PDFUtils.Cosd(r1);
                            double ftimhd = ftg.top;
                            double freephy = ftimwd * PDFUtils.Sind(r1);
                            double ftimhr = (ftg.top);
                            double freephx1 = ftimhr * PDFUtils.Cosd(r1);
                            double ftimwr = (ftg.left);
                            double freephy1 = ftimhr * PDFUtils.Sind(r1);
                            //transform to global position
                            double basey = Math.Abs(Math.Cos(PDFUtils.Deg2Rad(this.AutoRotateAngle))) * this.boundingy0 + Math.Abs(Math.Sin(PDFUtils.Deg2Rad(this.AutoRotateAngle))) * this.boundingx0;
                            double basex = Math.Abs(Math.Sin(PDFUtils.Deg2Rad(this.AutoRotateAngle))) * this.boundingy0 + Math.Abs(Math.Cos(PDFUtils.Deg2Rad(this.AutoRotateAngle))) * this.boundingx0;
                            double outx = (clone.X - basex) * coordinatescalex + xh;
                            // The outy formula flips PDF y into image y. Example: Height 792,
                            // clone Y 700, basey 0, scaley 2, yh -10 and no ExtraOffset give (92 ×
                            // 2) - 10 = 174.
                            double outy = (Height - (clone.Y - basey)) * coordinatescaley + yh + ExtraOffset;
                            // Rotated glyphs get their rotation prepended, negated for a negative
                            // font size, so the bitmap turns about its own origin before the
                            // appended translation moves it into place.
                            if (r1 != 0)
                            {
                                if (current.TextState.Tfs < 0)
                                {
                                    g.RotateTransform((float)(-m.RotationAnglei), System.Drawing.Drawing2D.MatrixOrder.Prepend);
                                }
                                else
                                {
                                    g.RotateTransform((float)(m.RotationAnglei), System.Drawing.Drawing2D.MatrixOrder.Prepend);
                                }

                            }
                            outx = PDFUtils.PDFCoordinateRound(outx);
                            outy = PDFUtils.PDFCoordinateRound(outy);
                            // The glyph bitmap is drawn at the origin of the combined transform;
                            // the transform is then reset and the glyph released.
                            g.TranslateTransform((float)(outx), (float)(outy), System.Drawing.Drawing2D.MatrixOrder.Append);
                            g.DrawImage(ftg.b, 0, 0);
                            g.ResetTransform();
                            ftg.Dispose();
                        }
                        else
                        {
                            ftg = null;
                        }

                        // Visible characters move m on by Tc once more after the width step;
                        // spaces, including glyphs turned into spaces above, do not.
                        if (c != ' ')
                        {
                            if (current.TextState.Tfs < 0)
                            {
                                m = m.updateMatrix(current.TextState.Tc);
                            }
                            else
                            {
                                m = m.updateMatrix(current.TextState.Tc);
                            }
                        }
                    }
                    else
                    {

                        // GDI+ path: the font type is resolved again, and m always moves on by Tc
                        // before the glyph is drawn.
                        ft = current.Font.Type;
                        if (ft == PDFCore.Font.FontType.Type0 && current.Font.DescendantFont != null)
                        {
                            ft = current.Font.DescendantFont.Type;
                        }
                        if (current.TextState.Tfs < 0)
                        {
                            m = m.updateMatrix(current.TextState.Tc);
                        }
                        else
                        {
                            m = m.updateMatrix(current.TextState.Tc);
                        }
                        // For Type 3 fonts, the glyph procedure named in DifferencesNames for the
                        // encoded byte is found in CharProcs and parsed as the /Contents of a
                        // dictionary with empty resources.
                        if (ft == PDFCore.Font.FontType.Type3)
                        {
                            //render the glyph procedure of the type 3 font
                            if (current.Font.DifferencesNames[Convert.ToInt32(current.encodedbytes[x])] != null)
                            {
                                int charprocid = (int)current.Font.CharProcs[current.Font.DifferencesNames[Convert.ToInt32(current.encodedbytes[x])]];
                                List<PDFRenderingSnapshot> torenderlist = null;
                                PDFContentStreamParser bodystream = new PDFContentStreamParser(unknownchar, false, AutoRotateAngle, OriginalWidth, OriginalHeight, Height, boundingx0, boundingx1, boundingy0, boundingy1, coordinatescalex, coordinatescaley, ExtraOffset);
                                PDFDictionary fakedict = new PDFDictionary("<</Resources <<>>>>");
                                fakedict.Add("/Contents", "[" + charprocid + " 0 obj]");
                                PDFMatrix cstart = current.Start.newCopy();
                                // The glyph matrix is the font matrix scaled by font size and
                                // Th/100, combined with the start matrix; 0.001 with Tfs 12 and Th
                                // 100 gives 0.012. When that matrix is not a plain ±1 diagonal,
                                // its translation is added to clone's position; otherwise the
                                // glyph starts exactly at clone.
                                PDFMatrix ccstart = (current.Font).fontmatrix.newCopy();
                                ccstart[0][0] = ccstart[0][0] * current.TextState.Tfs * (current.TextState.Th / 100);
                                ccstart[1][1] = ccstart[1][1] * current.TextState.Tfs;
                                cstart = cstart * ccstart;
                                if ((Math.Abs(ccstart[0][0]) != 1 || Math.Abs(ccstart[1][1]) != 1 || ccstart[0][1] != 0 || ccstart[1][0] != 0))
                                {
                                    cstart[2][0] = ccstart.X + clone.X;
                                    cstart[2][1] = ccstart.Y + clone.Y;
                                }
                                else
                                {
                                    cstart[2][0] = clone.X;
                                    cstart[2][1] = clone.Y;
                                }
                                bodystream.type3font = true;
                                // The procedure is parsed with the current fill and stroke
                                // colours. Each resulting snapshot is drawn with clip save and
                                // restore, and images are drawn from a copy of their snapshot.
                                torenderlist = bodystream.Parse(ref fakedict, ref doc, false, cstart, current.GraphicsState.scn, current.GraphicsState.SCN, processEmbeddedForm);
                                Region g1 = null;
                                foreach (PDFRenderingSnapshot ss1 in torenderlist)
                                {
                                    g1 = new Region(g.Clip.GetRegionData());
                                    if (this.SetClipRegion(ss1, ref g))
                                    {
                                        if (!ss1.IsImage)
                                        {
                                            this.DrawText(ss1, ref g);
                                        }
                                        else
                                        {
                                            if (ss1.ImageID < 0)
                                            {
                                                DrawVector(ss1, ref g);

                                            }
                                            else
                                            {
                                                PDFRenderingSnapshot copyssimage = ss1.newCopy();
                                                DrawImage(copyssimage, ref g);
                                            }
                                        }
                                        g.ResetTransform();
                                        g.Clip = g1;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // dpxh is the GDI+ font's cell ascent in pixels (ascent × size / em
                            // height), stretched by dpxnextfactorY and divided by scaley to return
                            // to PDF units. Example: ascent 1854, em 2048, size 12, factor 1 and
                            // scale 2 give about 5.43.
                            double dpxw = font.SizeInPoints / font.FontFamily.GetEmHeight(font.Style) * font.FontFamily.GetCellAscent(font.Style);
                            dpxw *= dpxnextfactorY;
                            double dpxh = (float)((font.FontFamily.GetCellAscent(font.Style) * font.Size) / font.FontFamily.GetEmHeight(font.Style));
                            dpxh *= dpxnextfactorY;
                            dpxh /= coordinatescaley;
                            // Character choice: ToUnicode fonts that are neither TrueType,
                            // CIDFontType2 nor base-14, and every font under UseOnlySystemFonts,
                            // use the decoded content. Others use raw codes with the /Differences
                            // and two-byte rules, and ZapfDingbats glyph names go through
                            // PDFGlyphs.zapfmap without their leading slash.
                            if (current.Font.Dictionary["/ToUnicode"] != null && ft != PDFCore.Font.FontType.TrueType && !current.Font.isBase14Font && ft != PDFCore.Font.FontType.CIDFontType2)
                            {
                                c = current.ContentAsStringBuilder[x];
                            }
                            else if (this.UseOnlySystemFonts)
                            {
                                c = current.ContentAsStringBuilder[x];
                            }
                            else
                            {
                                if (current.Font.Dictionary["/ToUnicode"] != null)
                                {
                                    if (ff == null)
                                    {
                                        c = usednfonts ? Convert.ToChar(current.encodedbytes[x]) : current.ContentAsStringBuilder[x];
                                    }
                                }
                                else if (current.encodedbytes.Count == current.stringwidths.Count * 2)
                                {
                                    byte[] bytesofconcern = new byte[] { current.encodedbytes[x * 2], current.encodedbytes[x * 2 + 1] };
                                    c = System.Text.Encoding.BigEndianUnicode.GetString(bytesofconcern)[0];
                                }
                                else if (current.Font.Dictionary["/Encoding"] != "/WinAnsiEncoding")
                                {
                                    c = Convert.ToChar(current.encodedbytes[x]);
                                }
                                if (current.Font.Differences.Count > 0 && current.Font.Differences[Convert.ToInt32(c)] != null)
                                {
                                    object val = current.Font.Differences[Convert.ToInt32(c)];
                                    if (val.GetType().Equals(typeof(byte[])))
                                    {
                                        c = System.Text.Encoding.BigEndianUnicode.GetString((byte[])val)[0];
                                    }
                                    else if (current.Font.isBase14Font && PDFUtils.FastIndexOf(current.Font.BaseFontName.ToLower(), "zapfdingbats") > -1)
                                    {
                                        c = Convert.ToChar(PDFGlyphs.zapfmap[((string)val).Substring(1)]);
                                    }
                                }
                                else if (current.Font.Differences.Count == 0 && current.Font.Dictionary["/ToUnicode"] == null && current.encodedbytes.Count == current.stringwidths.Count * 2)
                                {
                                    byte[] bytesofconcern = new byte[] { current.encodedbytes[x * 2], current.encodedbytes[x * 2 + 1] };
                                    c = System.Text.Encoding.BigEndianUnicode.GetString(bytesofconcern)[0];
                                }
                            }
                            //calculate rotation
                            double dist = Math.Sqrt((m.X - clone.X) * (m.X - clone.X) + (m.Y - clone.Y) * (m.Y - clone.Y));
                            double basey = Math.Abs(Math.Cos(PDFUtils.Deg2Rad(this.AutoRotateAngle))) * this.boundingy0 + Math.Abs(Math.Sin(PDFUtils.Deg2Rad(this.AutoRotateAngle))) * this.boundingx0;
                            double basex = Math.Abs(Math.Sin(PDFUtils.Deg2Rad(this.AutoRotateAngle))) * this.boundingy0 + Math.Abs(Math.Cos(PDFUtils.Deg2Rad(this.AutoRotateAngle))) * this.boundingx0;
                            // left and top start in PDF units relative to the rotated page origin.
                            // top is the baseline minus the ascent, because GDI+ places text by
                            // the top of its cell.
                            double left = clone.X - basex;
                            double top = (Height - (clone.Y - basey)) - dpxh;
                            // Times fonts are moved down by 7.2% of the ascent, and text-field
                            // text is moved up 5 PDF units.
                            if (fontName != null && PDFUtils.FastIndexOf(fontName, "times") > -1)
                            {
                                top += dpxh * 0.072f;
                            }
                            if (current.SourceType == SnapshotSourceType.PDFControlTextField)
                            {
                                //text fields are drawn into the white rectangle painted before
                                top -= (double)5;
                            }
                            // Rotated text with a positive size is shifted by ascent × sin on x
                            // and ascent × (1 - cos) on y; at 90 degrees both grow by the full
                            // ascent.
                            if (clone.RotationAnglei != 0)
                            {
                                if (current.TextState.Tfs > 0)
                                {
                                    left += dpxh * PDFUtils.Sind(clone.RotationAngle);
                                    top += dpxh * (1 - PDFUtils.Cosd(clone.RotationAngle));
                                }
                            }
                            // From here left and top are pixels.
                            left *= coordinatescalex;
                            top *= coordinatescaley;
                            dist *= coordinatescalex;
                            if (m.RotationAnglei != 0)
                            {
                                g.RotateTransform((float)m.RotationAnglei, System.Drawing.Drawing2D.MatrixOrder.Prepend);
                            }
                            g.ScaleTransform((float)dpxnextfactorX, (float)dpxnextfactorY, System.Drawing.Drawing2D.MatrixOrder.Prepend);//should be font specific and be relative to the original size	
                            //draw the string
                            SizeF ms = g.MeasureString(c.ToString(), font, new PointF((float)left, (float)(top + ExtraOffset)), System.Drawing.StringFormat.GenericTypographic);
                            double dpxwc = dpxnextfactorX * 1;
                            dist -= current.getTc * coordinatescalex;
                            if ((x + 1) < current.ContentLength)
                            {
                                if (current.ContentAsStringBuilder[x + 1] == ' ')
                                {
                                    dist -= current.getTw * coordinatescalex;
                                }
                            }
                            g.ResetTransform();
                            if (m.RotationAnglei != 0)
                            {
                                g.RotateTransform((float)m.RotationAnglei, System.Drawing.Drawing2D.MatrixOrder.Prepend);
                            }
                            // The transform is rebuilt so that glyphs are scaled first, then
                            // rotated, then translated to (left, top + ExtraOffset): Prepend puts
                            // an operation before those already set, and Append puts it after.
                            g.TranslateTransform((float)left, (float)(top + ExtraOffset), System.Drawing.Drawing2D.MatrixOrder.Append);

                            if (dpxwc == 0)
                            {
                                dpxwc = dpxnextfactorX;
                            }
                            // Nothing is drawn when the clip bounds are empty.
                            if (!g.ClipBounds.IsEmpty)
                            {
                                g.ScaleTransform((float)dpxwc, (float)dpxnextfactorY, System.Drawing.Drawing2D.MatrixOrder.Prepend);

                                // Render modes: 1, 2, 5 and 6 stroke the glyph outline in the
                                // stroke colour at linewidth × ScaleFactor, and 2 and 6 also fill
                                // it. Mode 0 draws the character with DrawString in the fill
                                // colour, and mode 3 draws nothing.
                                if (current.TextState.Tr == 2 || current.TextState.Tr == 1 || current.TextState.Tr == 5 || current.TextState.Tr == 6)
                                {
                                    GraphicsPath gp = new System.Drawing.Drawing2D.GraphicsPath();
                                    gp.AddString(c.ToString(), font.FontFamily, (int)font.Style, font.Size, new PointF(0, 0), StringFormat.GenericTypographic);
                                    Pen gpPen = new Pen(current.GraphicsState.SCN, (float)(current.GraphicsState.linewidth * this.ScaleFactor));
                                    g.DrawPath(gpPen, gp);
                                    //fill
                                    if (current.TextState.Tr == 2 || current.TextState.Tr == 6)
                                    {
                                        g.FillPath(new SolidBrush(current.GraphicsState.scn), gp);
                                    }
                                }
                                else if (current.TextState.Tr == 0)
                                {
                                    g.DrawString(c.ToString(), font, new SolidBrush(current.GraphicsState.scn), pointzero, StringFormat.GenericTypographic);
                                }
                                // Modes 4 to 7 add the glyph outline to textclip, transformed like
                                // the drawing and offset along x by the sum of the previous glyph
                                // widths. SetClipRegion uses textclip for later snapshots until
                                // one clears it.
                                if (current.TextState.Tr == 4 || current.TextState.Tr == 5 || current.TextState.Tr == 6 || current.TextState.Tr == 7)
                                {
                                    //put this in the clipping area
                                    MatrixD cpthmat = new MatrixD();
                                    if (m.RotationAnglei != 0)
                                    {
                                        cpthmat.Rotate(m.RotationAngle, System.Drawing.Drawing2D.MatrixOrder.Prepend);
                                    }
                                    cpthmat.Translate(left, (top + ExtraOffset), System.Drawing.Drawing2D.MatrixOrder.Append);
                                    cpthmat.Scale(dpxnextfactorX, dpxnextfactorY, System.Drawing.Drawing2D.MatrixOrder.Prepend);
                                    if (textclip == null)
                                    {
                                        textclip = new System.Drawing.Drawing2D.GraphicsPath();
                                    }
                                    double myx = 0;
                                    for (int imc = 0; imc < x; imc++)
                                    {
                                        myx += current.stringwidths[imc];
                                    }
                                    GraphicsPath gp = new System.Drawing.Drawing2D.GraphicsPath();
                                    gp.AddString(c.ToString(), font.FontFamily, (int)font.Style, font.Size, new PointF((float)myx, 0.0f), StringFormat.GenericTypographic);
                                    gp.Transform(cpthmat.GetMatrixF());
                                    textclip.AddPath(gp, false);
                                    gp.Dispose();
                                }
                            }
                            g.ResetTransform();
                        }
                    }
                }
            }
            // The font family used for this snapshot is disposed once all glyphs are drawn.
            if (ff != null)
            {
                ff.Dispose();
                ff = null;
            }
            // Control marks are drawn over the text.
            if (current.IsControlSourceType)
            {
                DrawControl(current, ref g);
            }
        }

        private void DrawControl(PDFRenderingSnapshot current, ref Graphics g)
        {
            // Draws a mark only for controls in state 1: "X" for check boxes, "*" for radio
            // buttons, and an empty string for other controls. It is drawn in Tahoma sized by the
            // unscaled pixel font size × scaley, 5 pixels above corner 0, with the same off-page
            // test as DrawImage; drawing errors are swallowed.
            if (current.ControlState != 1)
            {
                return;
            }
            string str = "";
            if (current.SourceType == SnapshotSourceType.PDFControlCheckBox)
            {
                str = "X";
            }
            else if (current.SourceType == SnapshotSourceType.PDFControlRadioBox)
            {
                str = "*";
            }
            PDFConverterBase.SetupGraphics(g, TextSmoothingMode, VectorSmoothingMode, ImageInterpolationMode);
            PointD[] adjusted = CalculateSnapshotControlBoundaries(current);
            if (!((adjusted[0].X < 0 && adjusted[1].X < 0 && adjusted[3].X < 0)
                    ||
                    (adjusted[0].X > Width && adjusted[1].X > Width && adjusted[3].X > Width)
                    ||
                    (adjusted[0].Y < 0 && adjusted[1].Y < 0 && adjusted[3].Y < 0)
                    ||
                    (adjusted[0].Y > Height && adjusted[1].Y > Height && adjusted[3].Y > Height)
            ))
            {
                for (int i = 0; i < 4; i++)
                {
                    adjusted[i].X = PDFUtils.PDFCoordinateRound(adjusted[i].X * coordinatescalex);
                    adjusted[i].Y = PDFUtils.PDFCoordinateRound(adjusted[i].Y * coordinatescaley + ExtraOffset);
                }
                adjusted[0].Y -= (double)5;
                try
                {
                    g.DrawString(str, new System.Drawing.Font("Tahoma", (float)(current.getFontSizePXUnscaled() * coordinatescaley)), System.Drawing.Brushes.Black, adjusted[0].GetPointF());
                }
                catch (Exception)
                {
                }
            }

        }

        /// <summary>
        /// Gets the cropped to char bounding box X scale for a given snapshot.
        /// </summary>
        /// <param name="s">
        /// The PDFRenderingSnapshot.
        /// </param>
        protected double getFontPxImX(PDFRenderingSnapshot s)
        {
            // Horizontal pixel scale of a snapshot's glyphs. The font matrix is scaled ×100 for
            // Type 3 fonts with an average width between 1 and 160, ×1000 when the average width
            // exceeds 160, and left as is otherwise. It is then multiplied by font size, Th/100
            // and the start matrix, and HScale × scalex is returned.
            PDFMatrix fontstartmatrix = s.Font.fontmatrix.newCopy();
            if (s.Font.AverageWidth > 1 && s.Font.AverageWidth < 160 && s.Font.Type == FontType.Type3)
            {
                fontstartmatrix[0][0] *= 100;
                fontstartmatrix[1][1] *= 100;
            }
            else if (s.Font.AverageWidth > 160)
            {
                fontstartmatrix[0][0] *= 1000;
                fontstartmatrix[1][1] *= 1000;
            }
            fontstartmatrix[0][0] *= s.TextState.Tfs * (s.TextState.Th / 100.0);
            fontstartmatrix[1][1] *= s.TextState.Tfs;
            fontstartmatrix *= s.Start;
            double a = fontstartmatrix.HScale;
            double d = fontstartmatrix.VScale;
            // A zero scale becomes double.MaxValue, and both are reset to 1 only when both were
            // zero, so a zero on one axis alone stays double.MaxValue.
            if (a == 0)
            {
                a = double.MaxValue;
            }
            if (d == 0)
            {
                d = double.MaxValue;
            }
            if (a == d && d == double.MaxValue)
            {
                a = d = 1;
            }
            return (a) * this.coordinatescalex;
        }

        /// <summary>
        /// Gets the cropped to char bounding box Y scale for a given snapshot.
        /// </summary>
        /// <param name="s">
        /// The PDFRenderingSnapshot.
        /// </param>
        protected double getFontPxImY(PDFRenderingSnapshot s)
        {
            // Same computation as getFontPxImX, but returns VScale × scaley.
            PDFMatrix fontstartmatrix = s.Font.fontmatrix.newCopy();
            if (s.Font.AverageWidth > 1 && s.Font.AverageWidth < 160 && s.Font.Type == FontType.Type3)
            {
                fontstartmatrix[0][0] *= 100;
                fontstartmatrix[1][1] *= 100;
            }
            else if (s.Font.AverageWidth > 160)
            {
                fontstartmatrix[0][0] *= 1000;
                fontstartmatrix[1][1] *= 1000;
            }
            fontstartmatrix[0][0] *= s.TextState.Tfs * ((double)s.TextState.Th / (double)100);
            fontstartmatrix[1][1] *= s.TextState.Tfs;
            fontstartmatrix *= s.Start;
            double a = fontstartmatrix.HScale;
            double d = fontstartmatrix.VScale;
            if (a == 0)
            {
                a = double.MaxValue;
            }
            if (d == 0)
            {
                d = double.MaxValue;
            }
            if (a == d && d == double.MaxValue)
            {
                a = d = 1;
            }
            return (d) * this.coordinatescaley;
        }

        /// <summary>
        /// Top pixel of a glyph box: scaley × ((boundy1 - boundy0) - (sl.y - boundy0)) +
        /// ExtraOffset + adjustYIm(rotation, glyph height). Example through getCoordsIm at 0
        /// degrees on a 792-unit page: sl.y 700, scaley 2 and height 24 give 184 + ExtraOffset -
        /// 24.
        /// </summary>
        private double getTopIm(PDFMatrix sl, PDFMatrix e, PDFRenderingSnapshot ss, double boundy0, double boundy1, double xs, double ys)
        {
            PDFMatrix fontstartmatrix = ss.Font.fontmatrix.newCopy();
            if (ss.Font.AverageWidth > 1 && ss.Font.AverageWidth < 160 && ss.Font.Type == FontType.Type3)
            {
                fontstartmatrix[0][0] *= 100;
                fontstartmatrix[1][1] *= 100;
            }
            else if (ss.Font.AverageWidth > 160)
            {
                fontstartmatrix[0][0] *= 1000;
                fontstartmatrix[1][1] *= 1000;
            }
            fontstartmatrix[0][0] *= ss.TextState.Tfs * (ss.TextState.Th / 100.0);
            fontstartmatrix[1][1] *= ss.TextState.Tfs;
            PDFMatrix dtemp1 = fontstartmatrix * sl.newCopy();
            dtemp1[2][0] = sl[2][0] * 1;
            dtemp1[2][1] = sl[2][1] * 1;
            PDFMatrix dtemp2 = fontstartmatrix * e;
            dtemp2[2][0] = e[2][0] * 1;
            dtemp2[2][1] = e[2][1] * 1;
            double sxy = getFontPxImY(ss);
            double valuex = (dtemp2[2][0] - dtemp1[2][0]) * coordinatescalex;
            double valuey = (dtemp2[2][1] - dtemp1[2][1]) * coordinatescaley;
            double dist = Math.Sqrt(Math.Pow(valuex, 2) + Math.Pow(valuey, 2));
            double temphy = adjustYIm(dtemp1.RotationAnglei, sxy);
            return (coordinatescaley * ((boundy1 - boundy0) - (sl[2][1] - boundy0))) + ExtraOffset + temphy;
            
        }

        /// <summary>
        /// Left pixel of a glyph box: scalex × (sl.x - boundx0) plus adjustXIm(rotation, glyph
        /// height), which is 0 at 0 degrees.
        /// </summary>
        private double getLeftIm(PDFMatrix sl, PDFMatrix e, PDFRenderingSnapshot ss, double boundx0, double boundx1, double xs, double ys)
        {
            PDFMatrix fontstartmatrix = ss.Font.fontmatrix.newCopy();
            if (ss.Font.AverageWidth > 1 && ss.Font.AverageWidth < 160 && ss.Font.Type == FontType.Type3)
            {
                fontstartmatrix[0][0] *= 100;
                fontstartmatrix[1][1] *= 100;
            }
            else if (ss.Font.AverageWidth > 160)
            {
                fontstartmatrix[0][0] *= 1000;
                fontstartmatrix[1][1] *= 1000;
            }
            fontstartmatrix[0][0] *= ss.TextState.Tfs * (ss.TextState.Th / 100.0);
            fontstartmatrix[1][1] *= ss.TextState.Tfs;
            PDFMatrix dtemp1 = fontstartmatrix * sl.newCopy();
            dtemp1[2][0] = sl[2][0] * 1;
            dtemp1[2][1] = sl[2][1] * 1;

            PDFMatrix dtemp2 = fontstartmatrix * e;
            dtemp2[2][0] = e[2][0] * 1;
            dtemp2[2][1] = e[2][1] * 1;
            double sxy = getFontPxImY(ss);
            double valuex = (dtemp2[2][0] - dtemp1[2][0]) * coordinatescalex;
            double valuey = (dtemp2[2][1] - dtemp1[2][1]) * coordinatescaley;
            double dist = Math.Sqrt(Math.Pow(valuex, 2) + Math.Pow(valuey, 2));
            double temphx = adjustXIm(dtemp1.RotationAnglei, sxy);
            return (coordinatescalex * (sl[2][0] - boundx0)) + temphx;

        }

        /// <summary>
        /// Amended X adjustment based on a corrected factor of the Y axis of the normed rotation of a normalized matrix
        /// This factor corrects the displacement issues which arise when the cropped to char bounding box is rotated.
        /// </summary>
        /// <param name="rotationangle">
        /// The rotation angle.
        /// </param>
        /// <param name="height">
        /// The normalized width of the bounding box.
        /// </param>
        /// <returns>
        /// the x rotation adjustment to be applied.
        /// </returns>
        protected double adjustXIm(int rotationangle, double height)
        {
            // height × sin(angle): 0 at 0 degrees and the full height at 90.
            return height * (PDFUtils.Sind(rotationangle));
        }

        /// <summary>
        /// Amended Y adjustment based on a corrected factor of the Y axis of the normed rotation of a normalized matrix
        /// This factor corrects the displacement issues which arise when the cropped to char bounding box is rotated.
        /// </summary>
        /// <param name="rotationangle">
        /// The rotation angle.
        /// </param>
        /// <param name="height">
        /// The normalized height of the bounding box.
        /// </param>
        /// <returns>
        /// the y rotation adjustment to be applied.
        /// </returns>
        protected double adjustYIm(int rotationangle, double height)
        {
            // -height × cos(angle): -height at 0 degrees, 0 at 90 and +height at 180.
            return (-1) * (height * (PDFUtils.Cosd(rotationangle)));
        }

        private void getCoordsIm(PDFMatrix e1, PDFRenderingSnapshot ss1, PDFMatrix sl1, out double top, out double left, double xs, double ys)
        {
            // Works on copies, so adding Shiftx and Shifty never changes the caller's matrices or
            // snapshot.
            PDFMatrix e = e1.newCopy();
            PDFMatrix sl = sl1.newCopy();
            e[2][0] += Shiftx;
            e[2][1] += Shifty;
            sl[2][0] += Shiftx;
            sl[2][1] += Shifty;
            PDFRenderingSnapshot sx = ss1.newCopy();
            sx.Start[2][0] += Shiftx;
            sx.Start[2][1] += Shifty;
            sx.End[2][0] += Shiftx;
            sx.End[2][1] += Shifty;
            double angle = PDFUtils.Deg2Rad(AutoRotateAngle);
            // The page extent is rotated by AutoRotateAngle: out3x is the width at 0 degrees and
            // the height at 90, and the lower bounds passed on are 0.
            double boundx0 = boundingx1 - boundingx0;
            double boundy0 = this.boundingy1 - boundingy0;
            double boundx1 = 0;
            double boundy1 = 0;
            double out3x = (boundy0) * Math.Abs(Math.Sin(angle)) + (boundx0) * Math.Abs(Math.Cos(angle));
            double out3y = (boundx0) * Math.Abs(Math.Sin(angle)) + (boundy0) * Math.Abs(Math.Cos(angle));
            left = getLeftIm(sl, e, sx, boundx1, out3x, xs, ys);
            top = getTopIm(sl, e, sx, boundy1, out3y, xs, ys);
        }

        private void getFontScale(PDFRenderingSnapshot s, out double x, out double y)
        {
            // Like getFontPxImX and getFontPxImY combined, but a Type0 font uses its descendant's
            // type, and the font matrix is scaled ×1000 for every font except Type 3 fonts with an
            // average width between 1 and 160, which get ×100. Example: matrix 0.001, Tfs 12, Th
            // 100, identity start and scales 2 give x = y = 24.
            PDFCore.Font.FontType ft = s.Font.Type;
            if (ft == PDFCore.Font.FontType.Type0 && s.Font.DescendantFont != null)
            {
                ft = s.Font.DescendantFont.Type;
            }
            PDFMatrix fontstartmatrix = s.Font.fontmatrix.newCopy();
            if (s.Font.AverageWidth > 1 && s.Font.AverageWidth < 160 && ft == PDFCore.Font.FontType.Type3)
            {
                fontstartmatrix[0][0] *= 100;
                fontstartmatrix[1][1] *= 100;
            }
            else
            {
                fontstartmatrix[0][0] *= 1000;
                fontstartmatrix[1][1] *= 1000;
            }
            fontstartmatrix[0][0] *= s.TextState.Tfs * ((double)s.TextState.Th / (double)100);
            fontstartmatrix[1][1] *= s.TextState.Tfs;
            fontstartmatrix *= s.Start;
            double a = fontstartmatrix.HScale;
            double d = fontstartmatrix.VScale;
            if (a == 0)
            {
                a = double.MaxValue;
            }
            if (d == 0)
            {
                d = double.MaxValue;
            }
            if (a == d && d == double.MaxValue)
            {
                a = d = 1;
            }
            x = a * this.coordinatescalex;
            y = d * this.coordinatescaley;
        }

        #region Highlight objects approach
        internal void FillAllVectorLinesWithColor(ref Graphics rendergraphics,ref Bitmap renderimage,Color fillColor) 
        {
            // Parses the page objects and collects table borders and separators, then paints them
            // in fillColor.
            this.ParseObjects(this.ExtractTcSpace, false, false);
            this.collectAllTableBordersAndSeparators(false, false);
            // Separators are at least 5 × ScaleFactor long. A thin vertical one (narrower than
            // that and taller than twice it) or a thin horizontal one is inflated by ScaleFactor
            // on every side and filled; anything else is outlined. Example with ScaleFactor 2:
            // 3×50 becomes a filled 7×54, and 40×40 is outlined.
            float minimumTableSeparatorLength = 5 * (float)this.ScaleFactor;
            Pen fillColorPen = new Pen(fillColor, (float)(this.ScaleFactor));
            SolidBrush fillColorBrush = new SolidBrush(fillColor);
            foreach (RectangleF tableSeparatorRect in this.tableSeparatorRectangles)
            {
                RectangleF inflatedRect = tableSeparatorRect;
                if (inflatedRect.Width < minimumTableSeparatorLength && inflatedRect.Height > minimumTableSeparatorLength * 2)
                {
                    inflatedRect.Inflate((float)(this.ScaleFactor), (float)(this.ScaleFactor));
                }
                else if (inflatedRect.Height < minimumTableSeparatorLength && inflatedRect.Width > minimumTableSeparatorLength * 2)
                {
                    inflatedRect.Inflate((float)(this.ScaleFactor), (float)(this.ScaleFactor));
                }
                else
                {
                    // Outlines are drawn on the rectangle rounded to whole pixels.
                    rendergraphics.DrawRectangle(fillColorPen, Rectangle.Round(inflatedRect));
                    continue;
                }
                rendergraphics.FillRectangle(fillColorBrush, inflatedRect);
            }
        }
        #endregion
        
    }
}
