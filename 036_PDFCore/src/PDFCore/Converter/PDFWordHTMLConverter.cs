/*
 * Turns one PDF page into an HTML fragment: page text, images, form fields and annotations. Parse
 * is the entry point. It either walks the table-like grid of grouped snapshots row by row, filling
 * gaps between cells with spaces, or emits each group in its own div, depending on
 * ExtractColumnByColumn. Image snapshots go through literalString to writeImage. writeImage
 * decodes the image, rotates, rescales, flips and masks it, then saves it to a side folder or
 * encodes it as a data URI. The ParseAnnotations override joins form-control markup with
 * annotation markup. Both are absolutely positioned elements whose rotation comes from
 * getRotationCSS. The static factories build one converter per page, and each converter finds its
 * own page index by object id.
 */
using PDFCore.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace PDFCore.Converter
{
    using Drawing = System.Drawing;

    /// <summary>
    /// Each instance is bound to a single page. PageNumber holds that page's index in doc.Pages, or
    /// -1 when no page has the given object id. imagetype, which writeImage switches on, is set
    /// only by the private constructor that the factories use.
    /// </summary>
    internal class PDFWordHTMLConverter : PDFConverterBase
    {
        private const double CONST_DetectNewColumnBySpacesRatio = 1.0;
        /// <summary>
        /// When true, Parse calls ParseWordHtmlColumnByColumn, which gives one div per grouped
        /// object. Otherwise it calls ParseWordHtml, which lays text out row by row from the table
        /// structure.
        /// </summary>
        public bool ExtractColumnByColumn;
        /// <summary>
        /// When true, writeImage returns a "data:image/...;base64," string built from an in-memory
        /// encode. When false, it writes a file into a "&lt;escaped document filename&gt;.images"
        /// folder and returns that path.
        /// </summary>
        public bool EmbedImagesInDataURI;
        /// <summary>
        /// Defaults to true. It makes writeImage redraw the decoded bitmap at its rendered output
        /// size, apply mirror flips from the placement matrix, and apply the PDF masks onto a white
        /// background.
        /// </summary>
        public bool OptimizeImages = true;

        /// <summary>
        /// This constructor does a linear search of doc.Pages for the page whose Id equals
        /// objectID. It also forces GroupingObjectsSkipImages off so that images take part in
        /// grouping. Unlike the private constructor, it leaves imagetype untouched.
        /// </summary>
        protected PDFWordHTMLConverter(int objectID, PDFDocument doc)
            : base(objectID, doc)
        {
            GroupingObjectsSkipImages = false;
            PageNumber = -1;
            for (int a = 0; a < doc.Pages.Count; a++)
            {
                if (doc.Pages[a].Id == objectID)
                {
                    PageNumber = a;
                    break;
                }
            }

            // InitProperties has an empty body, so this call has no effect on the object's state.
            InitProperties();
        }

        private void InitProperties()
        {
        }

        /// <summary>
        /// Returns the img src for an image snapshot: a file path, a data URI, or null when the
        /// image object cannot be decoded. The bitmap passes through up to three replacements
        /// (rotated, resized, masked). Each step disposes the bitmap it replaces, and the finally
        /// block disposes the last one.
        /// </summary>
        private string writeImage(Rendering.PDFRenderingSnapshot snap)
        {
            var imageobj = doc.getObjectFromID(snap.ImageID);
            var imrender = snap.Start;
            Drawing.Bitmap remadebmp = null;
            // Any decoder exception is swallowed, so an undecodable image ends in the null return
            // below. literalString then concatenates that null into an img tag with an empty src.
            try
            {
                remadebmp = Imaging.PDFImageDecoder.ImageDecode(imageobj, doc);
            }
            catch { }

            if (remadebmp == null) return null;
            double image_width = remadebmp.Width;
            double image_height = remadebmp.Height;

            // The rendered angle is rounded to whole degrees and negatives are moved into 0..359.
            // For example, -90.2 becomes -90 and then 270.
            var iangle = (int)Math.Round(imrender.RotationAngle, 0);
            if (iangle < 0) iangle += 360;
            var radians = iangle * Math.PI / 180f;
            // These lines give the axis-aligned bounding box of the rotated image. For a 100x50
            // bitmap at 90 degrees, width = |100*cos90| + |50*sin90| = 50 and height = |100*sin90|
            // + |50*cos90| = 100.
            var trueimage_width = Math.Abs(image_width * Math.Cos(radians)) + Math.Abs(image_height * Math.Sin(radians));
            var trueimage_height = Math.Abs(image_width * Math.Sin(radians)) + Math.Abs(image_height * Math.Cos(radians));
            int trueimage_iwidth = (int)PDFUtils.FloatRound(trueimage_width);
            int trueimage_iheight = (int)PDFUtils.FloatRound(trueimage_height);
            if (iangle != 0)
            {
                // The canvas has the rotated box size and is filled with ImageBackgroundColor.
                // This paints the corners that the rotated picture does not cover, instead of
                // leaving them transparent.
                Drawing.Bitmap brotateddummy = new Drawing.Bitmap(trueimage_iwidth, trueimage_iheight);
                Drawing.Graphics grotateddummy = Drawing.Graphics.FromImage(brotateddummy);
                grotateddummy.Clear(ImageBackgroundColor);
                PDFConverterBase.SetupGraphics(grotateddummy, TextSmoothingMode, VectorSmoothingMode, ImageInterpolationMode);
                // The translate, rotate and translate-back sequence rotates about the canvas
                // centre. The source is then drawn centred, offset by half the size difference, so
                // it stays inside the enlarged canvas.
                grotateddummy.TranslateTransform(trueimage_iwidth / 2f, trueimage_iheight / 2f);
                grotateddummy.RotateTransform(iangle);
                grotateddummy.TranslateTransform(-trueimage_iwidth / 2f, -trueimage_iheight / 2f);
                grotateddummy.DrawImage(remadebmp, new Drawing.Point((trueimage_iwidth - remadebmp.Width) / 2, (trueimage_iheight - remadebmp.Height) / 2));
                // The Graphics object is disposed before its bitmap takes the place of remadebmp,
                // and the unrotated source is released here.
                grotateddummy.Dispose();
                remadebmp.Dispose();
                remadebmp = brotateddummy;
            }

            if (OptimizeImages)
            {
                // The target size is now the on-page size in output pixels, not the source pixel
                // size. With HScale 200 and coordinatescalex 1.5 the width becomes 300 px,
                // whatever the bitmap's own resolution.
                image_width = imrender.HScale * coordinatescalex;
                image_height = imrender.VScale * coordinatescaley;


                radians = iangle * Math.PI / 180f;
                trueimage_width = Math.Abs(image_width * Math.Cos(radians)) + Math.Abs(image_height * Math.Sin(radians));
                trueimage_height = Math.Abs(image_width * Math.Sin(radians)) + Math.Abs(image_height * Math.Cos(radians));
                trueimage_iwidth = (int)PDFUtils.FloatRound(trueimage_width);
                trueimage_iheight = (int)PDFUtils.FloatRound(trueimage_height);

                Drawing.Bitmap ydummy = new Drawing.Bitmap(trueimage_iwidth, trueimage_iheight);
                Drawing.Graphics gxdummy = Drawing.Graphics.FromImage(ydummy);
                PDFConverterBase.SetupGraphics(gxdummy, TextSmoothingMode, VectorSmoothingMode, ImageInterpolationMode);
                // The possibly rotated bitmap is stretched onto the target rectangle. This is the
                // only scaling step, so the saved image matches the box the page draws it in.
                gxdummy.DrawImage(remadebmp, 0, 0, trueimage_iwidth, trueimage_iheight);
                gxdummy.Dispose();

                // HFlip is a pure horizontal mirror: negative a, zero shear, positive d. VFlip is
                // a negative d with no shear, or the sign pattern a<0, b>0, c<0, d>0.
                bool HFlip = imrender[0, 0] < 0d && imrender[0, 1] == 0d && imrender[1, 0] == 0d && imrender[1, 1] > 0d;
                bool VFlip = (imrender[1, 1] < 0d && imrender[1, 0] == 0d && imrender[0, 1] == 0d && imrender[0, 0] > 0d)
                             || (imrender[0, 0] < 0d && imrender[0, 1] > 0d && imrender[1, 0] < 0d && imrender[1, 1] > 0d);

                // With no rotation, a VFlip uses Rotate180FlipX, which is a vertical mirror, and
                // an HFlip uses RotateNoneFlipX, a horizontal mirror. For a rotated image the two
                // flags trade these operations.
                if (HFlip && iangle != 0 || (iangle == 0 && VFlip)) ydummy.RotateFlip(Drawing.RotateFlipType.Rotate180FlipX);
                if (VFlip && iangle != 0 || (iangle == 0 && HFlip)) ydummy.RotateFlip(Drawing.RotateFlipType.RotateNoneFlipX);

                // DoMasks takes the bitmap by ref and may replace it, so it works on a copy. The
                // flipped original is disposed only after the copy has been made.
                Drawing.Bitmap ydummy2 = new Drawing.Bitmap(ydummy);
                Imaging.PDFImageDecoder.DoMasks(imageobj.Dictionary, doc, ref ydummy2, snap);
                ydummy.Dispose();

                // The masked result is drawn 1:1, with identical source and destination
                // rectangles, onto a fresh white canvas of the target size. Any transparency left
                // by the mask therefore shows as white in the saved file.
                ydummy = new Drawing.Bitmap(trueimage_iwidth, trueimage_iheight);
                Drawing.Graphics gydummy = Drawing.Graphics.FromImage(ydummy);
                PDFConverterBase.SetupGraphics(gydummy, TextSmoothingMode, VectorSmoothingMode, ImageInterpolationMode);
                gydummy.Clear(Drawing.Color.White);
                gydummy.DrawImage(ydummy2, new Drawing.RectangleF(0, 0, ydummy2.Width, ydummy2.Height), new Drawing.RectangleF(0, 0, ydummy2.Width, ydummy2.Height), Drawing.GraphicsUnit.Pixel);
                gydummy.Dispose();
                ydummy2.Dispose();

                remadebmp.Dispose();
                remadebmp = ydummy;
            }

            Stream outf = null;
            string retfilename = null;
            try
            {
                if (EmbedImagesInDataURI)
                {
                    outf = new MemoryStream();
                }
                else
                {
                    // The folder name comes from the escaped document filename plus ".images" and
                    // is created on first use. The file name is the escaped snapshot Content,
                    // joined with a backslash separator.
                    var newdirname = EscapeDataString(doc.filename) + ".images";
                    if (!Directory.Exists(newdirname)) Directory.CreateDirectory(newdirname);
                    retfilename = newdirname + "\\" + EscapeDataString(snap.Content);
                    outf = File.Create(retfilename);
                }
                // Each of the six listed image types saves in its matching GDI+ format. Any other
                // imagetype value writes nothing, which leaves an empty file or a data URI with an
                // empty payload.
                switch (imagetype)
                {
                    case (PDFUtils.ImageType.jpg): remadebmp.Save(outf, Drawing.Imaging.ImageFormat.Jpeg); break;
                    case (PDFUtils.ImageType.bmp): remadebmp.Save(outf, Drawing.Imaging.ImageFormat.Bmp); break;
                    case (PDFUtils.ImageType.emf): remadebmp.Save(outf, Drawing.Imaging.ImageFormat.Emf); break;
                    case (PDFUtils.ImageType.tif): remadebmp.Save(outf, Drawing.Imaging.ImageFormat.Tiff); break;
                    case (PDFUtils.ImageType.gif): remadebmp.Save(outf, Drawing.Imaging.ImageFormat.Gif); break;
                    case (PDFUtils.ImageType.png): remadebmp.Save(outf, Drawing.Imaging.ImageFormat.Png); break;
                }
                outf.Flush();
                // The MIME subtype is the enum name as it stands: png gives
                // "data:image/png;base64,", and jpg gives "data:image/jpg".
                if (EmbedImagesInDataURI) retfilename = "data:image/" + imagetype + ";base64," + Convert.ToBase64String(((MemoryStream)outf).ToArray());
            }
            finally
            {
                // The finally block releases the stream and the last bitmap even when Save throws.
                // The exception still reaches the caller.
                if (outf != null) outf.Dispose();
                remadebmp.Dispose();
            }
            return retfilename;
        }

        /// <summary>
        /// Computes the CSS top and left of a placed image from its matrix. The matrix is changed
        /// in place: Shiftx and Shifty are added to its translation, so the caller's matrix is
        /// shifted, and a second call on the same matrix shifts it again.
        /// </summary>
        private string getImageCoords(Rendering.PDFMatrix imrender)
        {
            imrender[2, 0] += Shiftx;
            imrender[2, 1] += Shifty;
            // The image's height and width in output pixels, from the matrix scales multiplied by
            // the coordinate scale factors.
            var totalheight = PDFUtils.PDFCoordinateRound(imrender.VScale * coordinatescaley);
            var totalwidth = PDFUtils.PDFCoordinateRound(imrender.HScale * coordinatescalex);
            int angle = imrender.RotationAnglei;
            double radians = (angle * Math.PI / 180d);
            bool HFlip = imrender[0, 0] < 0d && imrender[0, 1] == 0d && imrender[1, 0] == 0d && imrender[1, 1] > 0d;
            bool VFlip = (imrender[1, 1] < 0d && imrender[1, 0] == 0d && imrender[0, 1] == 0d && imrender[0, 0] > 0d)
                         || (imrender[0, 0] < 0d && imrender[0, 1] > 0d && imrender[1, 0] < 0d && imrender[1, 1] > 0d)
                         || (imrender[0, 0] > 0d && imrender[0, 1] < 0d && imrender[1, 0] < 0d && imrender[1, 1] < 0d);
            // delta_x is added to top and delta_y to left. By default top is raised by the full
            // image height, because the matrix translation is the image's lower-left corner, while
            // CSS places elements by their top-left corner.
            double delta_y = 0f;
            double delta_x = -1f * totalheight;
            // Without rotation, a horizontal mirror moves left back by the image width, and a
            // vertical mirror needs no height correction, so the top offset is dropped.
            if (angle == 0)
            {
                if (HFlip) delta_y -= totalwidth;
                if (VFlip) delta_x = 0d;
            }
            else if (angle >= 0 && angle <= 90)
            {
                // For 0..90 degrees the top is raised by height*cos(angle). Example: height 40 at
                // 60 degrees gives -20.
                delta_x = -1f * totalheight * Math.Cos(radians);
            }
            else if (angle < 0 && angle >= -90)
            {
                // For -90..-1 degrees both corrections mix height and width. Example at -90 with
                // height 40 and width 100: delta_y = 40*(-1) = -40 and delta_x = -40*0 + 100*(-1)
                // = -100.
                delta_y = totalheight * Math.Sin(radians);
                delta_x = -1f * totalheight * Math.Cos(radians) + totalwidth * Math.Sin(radians);
                if (VFlip) delta_y -= totalwidth * Math.Cos(radians);
            }
            // This and the next block are plain ifs, but their ranges do not overlap the earlier
            // ones, so at most one branch applies. Any angle that none of them covers, such as
            // above 90 or below -270, keeps the defaults set above.
            if (angle < -90 && angle >= -180)
            {
                // Angles in -180..-91 are measured from -180. For example, -120 becomes 60, and
                // width and height are projected with that reduced angle.
                var replacementangle = 180f + angle;
                double radians2 = (replacementangle * Math.PI / 180d);
                delta_x = -1f * totalwidth * Math.Sin(radians2);
                delta_y = -1f * totalwidth * Math.Cos(radians2) - totalheight * Math.Sin(radians2);
                if (VFlip) delta_y += totalwidth * Math.Cos(radians2) + totalheight * Math.Sin(radians2);
                if (HFlip) delta_x += totalheight * Math.Cos(radians2) - totalwidth * Math.Sin(radians2);
            }
            if (angle < -180 && angle >= -270)
            {
                var replacementangle = 270f + angle;
                double radians2 = (replacementangle * Math.PI / 180d);
                delta_y = -1f * totalwidth * Math.Sin(radians2);
                delta_x = 0d;
            }

            // These lines give the page's lower bounding offsets as seen after AutoRotateAngle. At
            // 0 degrees w = boundingy0 and h = boundingx0. At 90 degrees the two swap, so the
            // subtraction always removes the offset along the axis that ends up vertical or
            // horizontal.
            var orig_border_length_w = Math.Abs(Math.Cos(PDFUtils.Deg2Rad(AutoRotateAngle))) * boundingy0 + Math.Abs(Math.Sin(PDFUtils.Deg2Rad(AutoRotateAngle))) * boundingx0;
            var orig_border_length_h = Math.Abs(Math.Sin(PDFUtils.Deg2Rad(AutoRotateAngle))) * boundingy0 + Math.Abs(Math.Cos(PDFUtils.Deg2Rad(AutoRotateAngle))) * boundingx0;

            // top = scaley*(Height - (y - w)) + delta_x + ExtraOffset. Example: Height 792, y 700,
            // w 0, scale 1, delta_x -50 and ExtraOffset 0 give 42px.
            var top = PDFUtils.PDFCoordinateRound(coordinatescaley * (Height - (imrender[2, 1] - orig_border_length_w)) + delta_x + ExtraOffset);
            var left = PDFUtils.PDFCoordinateRound(coordinatescalex * (imrender[2, 0] - orig_border_length_h) + delta_y);
            return "top:" + top.ToString() + "px;left:" + left.ToString() + "px;";
        }

        /// <summary>
        /// Builds one converter per page, in page order, each with the same image type and with
        /// ExtractTcSpace enabled. A document with no pages gives an empty array.
        /// </summary>
        public static PDFWordHTMLConverter[] getWordHTMLPages(PDFDocument doc, PDFUtils.ImageType type)
        {
            List<PDFWordHTMLConverter> ret = new List<PDFWordHTMLConverter>();
            for (int a = 0; a < doc.Pages.Count; a++)
            {
                var p = doc.Pages[a];
                PDFWordHTMLConverter cnv = new PDFWordHTMLConverter(p.Id, doc, type);
                cnv.ExtractTcSpace = true;
                ret.Add(cnv);
            }
            return ret.ToArray();
        }
        /// <summary>
        /// Builds the converter for the page with object id pid. If no page has that id, the
        /// converter's PageNumber stays -1.
        /// </summary>
        public static PDFWordHTMLConverter getWordHTMLPage(int pid, PDFDocument doc, PDFUtils.ImageType type)
        {
            PDFWordHTMLConverter cnv = new PDFWordHTMLConverter(pid, doc, type);
            cnv.ExtractTcSpace = true;
            return cnv;
        }

        /// <summary>
        /// Same page lookup as the protected constructor, but it also stores the image type used by
        /// writeImage and does not change GroupingObjectsSkipImages.
        /// </summary>
        private PDFWordHTMLConverter(int objectID, PDFDocument doc, PDFUtils.ImageType type)
            : base(objectID, doc)
        {
            PageNumber = -1;
            for (int a = 0; a < doc.Pages.Count; a++)
            {
                if (doc.Pages[a].Id == objectID)
                {
                    PageNumber = a;
                    break;
                }
            }
            imagetype = type;
            InitProperties();
        }

        #region Annots

        /// <summary>
        /// Form controls come first, then annotations, and the two are joined as one string.
        /// </summary>
        protected override string ParseAnnotations()
        {
            string main_retval_1 = ParseControlCSS();
            string main_retval_2 = ParseAnnotationCSS();
            return main_retval_1 + main_retval_2;
        }

        /// <summary>
        /// Renders an annotation's normal appearance stream (/AP then /N) as positioned DIVs, one
        /// per text snapshot the parser produces. extrax and extray are added to the /BBox origin
        /// to form the starting translation.
        /// </summary>
        private string getAPNormalView(PDFDictionary d, double extray, double extrax)
        {
            string retval = "";
            var ap = d["/AP"];
            PDFDictionary ap_d = null;
            // /AP may be an inline dictionary starting with "<<" or an indirect reference whose
            // first space-separated token is the object id. The /N entry below is always read as
            // such a reference.
            if (PDFUtils.StartsWith(ap, "<<"))
            {
                ap_d = new PDFDictionary(ap);
            }
            else
            {
                ap_d = doc.getDictionaryFromID(PDFUtils.IntParseFast(ap.Split(' ')[0]));
            }

            ap = ap_d["/N"];
            ap_d = doc.getDictionaryFromID(PDFUtils.IntParseFast(ap.Split(' ')[0]));
            var size2 = ap_d["/BBox"];
            // The /BBox array text loses its brackets and has double spaces collapsed until none
            // remain, so Split(' ') gives clean numbers. Only the first two, the box origin, are
            // used.
            size2 = size2.Substring(1, size2.Length - 2).Trim();
            while (size2.IndexOf("  ") > -1) size2 = size2.Replace("  ", " ");
            var size_split2 = size2.Split(' ');
            var ap1_3 = PDFUtils.FloatParse(size_split2[0]) + extrax;
            var ap2_4 = PDFUtils.FloatParse(size_split2[1]) + extray;

            // The parser and rendering context are built with this page's rotation, bounds, scale
            // and offset. Fonts come from the appearance stream's own resources, and the page
            // dictionary is the fallback.
            var contentstreamparser = new Rendering.PDFContentStreamParser(unknownchar, false, AutoRotateAngle, OriginalWidth, OriginalHeight, Height, boundingx0, boundingx1, boundingy0, boundingy1, coordinatescalex, coordinatescaley, ExtraOffset);
            var fonts = Rendering.PDFContentStreamParser.getFonts(ap_d, ref doc, unknownchar);
            if (fonts == null) fonts = Rendering.PDFContentStreamParser.getFonts(dict, ref doc, unknownchar);
            Rendering.PDFRenderingContext renderingcontext = new Rendering.PDFRenderingContext(ref doc, unknownchar, fonts, AutoRotateAngle, OriginalWidth, OriginalHeight, Height, ExtraOffset, boundingx0, boundingx1, boundingy0, boundingy1, coordinatescalex, coordinatescaley, true);
            var my_m1 = new Rendering.PDFMatrix();
            my_m1[2, 0] = ap1_3;
            my_m1[2, 1] = ap2_4;
            // The starting transformation is a pure translation to the offset origin. A /Matrix
            // entry is then turned into an "a b c d e f cm" operator and executed, so it composes
            // with that translation.
            renderingcontext.setCM(my_m1);
            if (ap_d["/Matrix"] != null)
            {
                var mtx = ap_d["/Matrix"];
                mtx = mtx.Substring(1, mtx.Length - 2).Trim();
                mtx += " cm";
                Rendering.IPDFContentOperator mtxop = new Rendering.Transform();
                mtxop.Str = mtx;
                renderingcontext.ExecuteCommand(mtxop, false, false);
            }

            List<PDFObject> des;
            List<PDFObject> fms;
            // Colour spaces also fall back to the page dictionary. buildimageformList fills the
            // form and image lists that the parser needs for nested XObjects.
            var cs = Rendering.PDFContentStreamParser.getColorspaces(ap_d, doc);
            if (cs == null) cs = Rendering.PDFContentStreamParser.getColorspaces(dict, doc);
            Rendering.PDFContentStreamParser.buildimageformList(ref ap_d, ref doc, out fms, out des);
            // The appearance stream object is decoded to raw bytes and parsed in memory.
            // processEmbeddedForm is handed over so that forms nested inside the appearance are
            // also handled.
            PDFObject obj = doc.getObjectFromID(PDFUtils.IntParseFast(ap.Split(' ')[0]));
            MemoryStream f = new MemoryStream(PDFObjectDecoder.ByteDecoder(obj, doc));
            var pfc = contentstreamparser.parse(ref f, ref fonts, ref renderingcontext, ref des, ref fms, ref cs, ref doc, true, false, processEmbeddedForm, null);
            f.Close();
            f = null;
            // After parsing, the lists are cleared and every local reference is dropped. Only the
            // snapshot list pfc is used from here on.
            fms.Clear();
            des.Clear();
            fonts.Clear();
            fms = null;
            des = null;
            fonts = null;
            renderingcontext = null;
            contentstreamparser = null;
            foreach (Rendering.PDFRenderingSnapshot pfc1 in pfc)
            {
                // Each snapshot becomes an absolute DIV at z-index 2, with rotation CSS from
                // getFontRotation (called without its own z-index), position from getCoords, and
                // font size and face CSS. nobr keeps the run on one line.
                retval += "<DIV id=\"object" + obj.Id + "\"" + "style=\"" + getFontRotation(pfc1.Start, pfc1, pfc1.End, false) + "position:absolute;z-index:2;" + getCoords(
                    pfc1.End,
                    pfc1,
                    pfc1.Start) + getFontSizeCSS(pfc1) + getHTMLFontCSS(pfc1.Font) + "\"><nobr>";
                // Low-order ASCII is replaced before HTML Unicode encoding, so control bytes from
                // the stream do not reach the markup as they stand.
                pfc1.Content = PDFUtils.replaceLowOrderASCII(pfc1.Content);
                retval += PDFUtils.ToHTMLUnicode(pfc1.Content);
                retval += "</nobr></DIV>\r\n";
            }
            return retval;
        }

        private string ParseAnnotationCSS()
        {
            string retval = "";
            double radians = PDFUtils.Deg2Rad(AutoRotateAngle);
            double totalheight = boundingy0 * Math.Abs(Math.Sin(radians)) + boundingx0 * Math.Abs(Math.Cos(radians));
            double totalheight2 = boundingy1 * Math.Abs(Math.Sin(radians)) + boundingx1 * Math.Abs(Math.Cos(radians));
            double totalwidth = boundingx0 * Math.Abs(Math.Sin(radians)) + boundingy0 * Math.Abs(Math.Cos(radians));
            double totalwidth2 = boundingx1 * Math.Abs(Math.Sin(radians)) + boundingy1 * Math.Abs(Math.Cos(radians));
            var combineddic = annots;
            // Each annotation adds at most one block: a Stamp, one of the listed markup types, or
            // a URI Link. Each kind is emitted only when the matching Extract flags are set.
            foreach (PDFDictionary annot in combineddic)
            {
                if (annot.IsSubtype("/Stamp"))
                {
                    if (ExtractAnnotationTitles || ExtractAnnotations || ExtractAnnotationActions)
                    {
                        // The raw /Rect text is split separately here: its first two unconverted
                        // numbers become the appearance offset. The positioned box itself uses the
                        // values from ReadRect, rounded to whole pixels.
                        var asize2 = annot["/Rect"];
                        asize2 = asize2.Substring(1, asize2.Length - 2).Trim();
                        while (asize2.IndexOf("  ") > -1) asize2 = asize2.Replace("  ", " ");
                        var asize_split2 = asize2.Split(' ');
                        var rect = ReadRect(annot["/Rect"]);
                        int r0 = (int)Math.Round(rect[0], 0);
                        int r1 = (int)Math.Round(rect[1], 0);
                        int r2w = (int)Math.Round(rect[2], 0);
                        int r3h = (int)Math.Round(rect[3], 0);
                        // The stamp is an empty DIV at z-index 3 sized to the rect. Its title
                        // tooltip is /T and /Contents joined by a CR and HTML-encoded. The
                        // appearance rendering follows it when /AP exists.
                        retval += "<DIV style=\"position:absolute;z-index:3;" + getRotationCSS(AutoRotateAngle, r2w, r3h) + "left:" + r0 + "px;top:" + r1 + "px;width:" + r2w + "px;height:" + r3h + "px;\"";
                        retval += " title=\"" + WebUtility.HtmlEncode(doc.StringReader(annot["/T"]) + "\r" + doc.StringReader(annot["/Contents"])) + "\"></DIV>";
                        if (annot["/AP"] != null)
                        {
                            var ap1 = PDFUtils.FloatParse(asize_split2[0]);
                            var ap2 = PDFUtils.FloatParse(asize_split2[1]);
                            // Argument order matters here: the second rect number is passed as
                            // extray and the first as extrax.
                            retval += getAPNormalView(annot, ap2, ap1);
                        }
                    }
                }
                else if (annot.IsSubtype("/Text") || annot.IsSubtype("/Line") || annot.IsSubtype("/Square") || annot.IsSubtype("/Circle") || annot.IsSubtype("/Polygon") || annot.IsSubtype("/PolyLine")
                         || annot.IsSubtype("/Highlight") || annot.IsSubtype("/Underline") || annot.IsSubtype("/Squiggly") || annot.IsSubtype("/StrikeOut"))
                {
                    if (ExtractAnnotationTitles || ExtractAnnotations || ExtractAnnotationActions)
                    {
                        var rect = ReadRect(annot["/Rect"]);
                        // The popup box is moved 200 scaled units to the left of the rect. The
                        // "Annotation" link sits 130 px right of that new left. Example: rect left
                        // 500 with scale 1.5 gives a popup at 200 and a link at 330.
                        rect[0] = rect[0] - 200 * coordinatescalex;
                        int r0 = (int)Math.Round(rect[0], 0);
                        int r1 = (int)Math.Round(rect[1], 0);
                        int r2 = (int)Math.Round(rect[2], 0);
                        int r3 = (int)Math.Round(rect[3], 0);
                        int caption_h = (int)Math.Round(10 * coordinatescalex, 0);
                        var content = PDFUtils.ToHTMLUnicode(doc.StringReader(annot["/Contents"]));
                        var title = PDFUtils.ToHTMLUnicode(doc.StringReader(annot["/T"]));
                        // The popup's element id is "annot" followed by the raw /MyAdictId value.
                        // The inline onclick handlers look the popup up by that id to show it, and
                        // its title link hides it again.
                        string d_name_annot = "annot" + annot["/MyAdictId"];
                        // All line-ending styles are first turned into \n and then into <br />.
                        // This runs after HTML encoding, so the inserted tags stay live markup.
                        content = content.Replace("\r\n", "\n").Replace("\r", "\n").Replace("\n", "<br />");
                        retval += "<DIV style=\"z-index:5;position:absolute;left:" + (r0 + 130) + "px;top:" + r1 + "px;\">" + "<a href=\"#\" onclick=\"document.getElementById('" + d_name_annot + "').style.visibility='visible';return false;\">Annotation</a>" + "</DIV>";
                        retval += "<DIV id=\"" + d_name_annot + "\"";
                        retval += " style=\"overflow:auto;visibility:hidden;word-wrap:break-word;font-size:12px;border:1px solid black;background-color:white;z-index:5;position:absolute;left:" + r0 + "px;top:" + r1 + "px;width:197px;height:240;\">";
                        retval += "<a href=\"#\" onclick=\"document.getElementById('" + d_name_annot + "').style.visibility='hidden';return false;\">" + title + "</a><br />";
                        retval += "<hr />";
                        retval += "<br />";
                        retval += content + "</DIV>";
                    }
                }
                else if (annot.IsSubtype("/Link") && annot["/Dest"] == null && annot["/A"] != null && ExtractLinkAnnotations)
                {
                    // /A may be an inline action dictionary or an indirect reference. Only actions
                    // with a /URI produce output. Links with a /Dest, or without /A, are skipped
                    // entirely.
                    var an = annot["/A"];
                    PDFDictionary adict = null;
                    if (PDFUtils.StartsWith(an, "<<"))
                    {
                        adict = new PDFDictionary(an);
                    }
                    else
                    {
                        adict = doc.getDictionaryFromID(PDFUtils.IntParseFast(an.Split(' ')[0]));
                    }
                    if (adict["/URI"] != null)
                    {
                        var rect = ReadRect(annot["/Rect"]);
                        int r0 = (int)Math.Round(rect[0], 0);
                        int r1 = (int)Math.Round(rect[1], 0);
                        int r2w = (int)Math.Round(rect[2], 0);
                        int r3h = (int)Math.Round(rect[3], 0);

                        retval += "<DIV style=\"position:absolute;z-index:2;" + getRotationCSS(AutoRotateAngle, r2w, r3h) + "left:" + r0 + "px;top:" + r1 + "px;width:" + r2w + "px;height:" + r3h + "px;\"";
                        var link_uri = doc.StringReader(adict["/URI"]);
                        retval += " title=\"" + WebUtility.HtmlEncode(link_uri) + "\"" + (IsScriptUri(link_uri) ? "" : " onclick=\"document.location='" + WebUtility.HtmlEncode(JavaScriptStringLiteral(link_uri)) + "';\"") + "></DIV>";
                    }
                }
                // A CRLF ends the output so far after each annotation unless the text is empty or
                // already ends with CRLF, so no blank lines pile up.
                if (retval.Length > 0 && !retval.EndsWithCRLF()) retval += "\r\n";
            }

            return retval;
        }

        /// <summary>
        /// Handles widget annotations only. A widget with its own /FT becomes a select (/Ch), a
        /// textarea (/Tx), a button or a checkbox (/Btn). A widget without /FT is resolved through
        /// its /Parent, as either a textarea or a radio button.
        /// </summary>
        private string ParseControlCSS()
        {
            string retval = "";
            var combineddic = annots;
            foreach (PDFDictionary annot in combineddic)
            {
                if (annot.IsSubtype("/Widget"))
                {
                    if (annot["/FT"] != null)
                    {
                        if (annot["/FT"] == "/Ch")
                        {
                            var opts = new List<string>();
                            string[] res;
                            if (annot["/Opt"] != null)
                            {
                                // /Opt is used inline when it starts with '['. Otherwise it is
                                // treated as a reference, and the referenced object's text is
                                // expanded in its place.
                                string opt = annot["/Opt"];
                                if (!opt.StartsWith('['))
                                {
                                    opt = doc.ExpandObject(opt.Split(' ')[0].IntParseFast());
                                }
                                // A small scanner keeps the text of every parenthesised literal,
                                // in order, and ignores everything between literals. A backslash
                                // and the character after it are kept together, so an escaped ")"
                                // does not end the literal.
                                bool lit = false;
                                string cur_lit = "";
                                for (int i = 0; i < opt.Length; i++)
                                {
                                    char ch = opt[i];
                                    if (!lit)
                                    {
                                        if (ch == '(') lit = true;
                                        continue;
                                    }
                                    if (ch == ')')
                                    {
                                        opts.Add(cur_lit);
                                        cur_lit = "";
                                        lit = false;
                                    }
                                    else if (ch == '\\')
                                    {
                                        cur_lit += ch.ToString();
                                        cur_lit += opt[i + 1].ToString();
                                        i++;
                                    }
                                    else
                                    {
                                        cur_lit += ch.ToString();
                                    }
                                }
                            }
                            res = new string[opts.Count];
                            for (int i = 0; i < opts.Count; i++)
                            {
                                // Each literal is wrapped in parentheses again so that
                                // StringReader decodes its escapes exactly as for any PDF string.
                                res[i] = doc.StringReader("(" + opts[i] + ")");
                            }
                            if (ExtractComboboxValues || ExtractCombobox || ExtractComboboxActions)
                            {
                                var rect = ReadRect(annot["/Rect"]);
                                int r0 = (int)Math.Round(rect[0], 0);
                                int r1 = (int)Math.Round(rect[1], 0);
                                int r2w = (int)Math.Round(rect[2], 0);
                                int r3h = (int)Math.Round(rect[3], 0);


                                // The font size is the rect height minus 5, replaced by
                                // 10*fontscale when it exceeds 12*fontscale. With fontscale 1:
                                // height 30 gives 25, which becomes 10, and height 16 gives 11,
                                // which is kept.
                                int cmbsize = r3h - 5;
                                if (cmbsize > (int)((double)(12 * fontscale))) cmbsize = (int)((double)(10 * fontscale));
                                retval += "<select style=\"position:absolute;z-index:5;font-size:" + cmbsize + "px;" + getRotationCSS(AutoRotateAngle, r2w, r3h);
                                retval += "left:" + r0 + "px;top:" + r1 + "px;";
                                retval += "font-size:" + cmbsize + "px;width:" + r2w + "px;height:" + r3h + "px;\" name=\"" + WebUtility.HtmlEncode(doc.StringReader(annot["/T"])) + "\">\r\n";
                                string my_fontvalue = "";
                                // /V is read after /DV, so a present value overrides the default
                                // when the selected option is matched by text.
                                if (annot["/DV"] != null) my_fontvalue = doc.StringReader(annot["/DV"]);
                                if (annot["/V"] != null) my_fontvalue = doc.StringReader(annot["/V"]);

                                var selections = new List<int>();
                                // /I holds selected option indices, inline or as a reference. Its
                                // brackets are stripped, spaces collapsed and each token parsed as
                                // an int.
                                if (annot["/I"] != null)
                                {
                                    string opt = annot["/I"];
                                    if (!opt.StartsWith('['))
                                    {
                                        opt = doc.ExpandObject(opt.Split(' ')[0].IntParseFast());
                                    }
                                    opt = opt.Substring(1, opt.Length - 2).Trim();
                                    while (opt.IndexOf("  ") > -1) opt = opt.Replace("  ", " ");
                                    foreach (string oi in opt.Split(' '))
                                        selections.Add(oi.IntParseFast());
                                }

                                // When /I gives indices, selection is by position in the option
                                // list. Otherwise an option is selected when its decoded text
                                // equals the /V or /DV string.
                                if (selections.Count > 0)
                                {
                                    int boj = 0;
                                    foreach (string o in res)
                                    {
                                        retval += "  <option style=\"font-size:" + cmbsize + "px;\"";
                                        if (selections.Contains(boj))
                                        {
                                            retval += " selected";
                                        }
                                        retval += " value=\"" + WebUtility.HtmlEncode(o) + "\">" + WebUtility.HtmlEncode(o) + "</option>\r\n";
                                        boj++;
                                    }
                                }
                                else
                                {
                                    foreach (string o in res)
                                    {
                                        retval += "  <option style=\"font-size:" + cmbsize + "px;\"";
                                        if (o == my_fontvalue) retval += " selected";
                                        retval += " value=\"" + WebUtility.HtmlEncode(o) + "\">" + WebUtility.HtmlEncode(o) + "</option>\r\n";
                                    }
                                }
                                retval += "</select></DIV>\r\n";
                            }
                        }
                        else if (annot["/FT"] == "/Tx")
                        {
                            if (ExtractEditBoxes || ExtractEditBoxValues || ExtractEditBoxActions)
                            {
                                var rect = ReadRect(annot["/Rect"]);
                                int r0 = (int)Math.Round(rect[0], 0);
                                int r1 = (int)Math.Round(rect[1], 0);
                                int r2w = (int)Math.Round(rect[2], 0);
                                int r3h = (int)Math.Round(rect[3], 0);

                                // Same size rule as the combobox. Here /DV takes priority, and /V
                                // is used only when /DV is missing or blank. When both are absent
                                // the textarea is empty.
                                int cmbheight = r3h - 5;
                                if (cmbheight > (int)((double)(12 * fontscale))) cmbheight = (int)((double)(10 * fontscale));
                                retval += "<textarea style=\"position:absolute;z-index:3;" + getRotationCSS(AutoRotateAngle, r2w, r3h) + "font-size:" + cmbheight + "px;";
                                retval += "left:" + r0 + "px;top:" + r1 + "px;width:" + r2w + "px;height:" + r3h + "px;";
                                string elem_val = doc.StringReader(annot["/DV"]);
                                if (elem_val == null || elem_val.Trim().Length == 0) elem_val = doc.StringReader(annot["/V"]);
                                if (elem_val == null) elem_val = "";
                                retval += "\" name=\"" + WebUtility.HtmlEncode(doc.StringReader(annot["/T"])) + "\">" + WebUtility.HtmlEncode(elem_val) + "</textarea>";
                            }
                        }
                        else if (annot["/FT"] == "/Btn")
                        {

                            // The /Btn case tests bit value 65536 of /Ff. When set, the field is
                            // drawn as a push button whose caption is /CA from the inline /MK
                            // dictionary. Otherwise it becomes a checkbox.
                            if (annot["/Ff"] != null && (annot["/Ff"].IntParseFast() & (65536)) != 0)
                            {
                                var annot_mk = annot["/MK"] != null ? new PDFDictionary(annot["/MK"]) : null;
                                if (ExtractButtons || ExtractButtonValues || ExtractButtonActions)
                                {
                                    var rect = ReadRect(annot["/Rect"]);
                                    int r0 = (int)Math.Round(rect[0], 0);
                                    int r1 = (int)Math.Round(rect[1], 0);
                                    int r2w = (int)Math.Round(rect[2], 0);
                                    int r3h = (int)Math.Round(rect[3], 0);

                                    // The button text size is the height minus 6, capped at
                                    // 10*fontscale. With fontscale 1, height 20 gives 14, which is
                                    // capped to 10.
                                    int cmbheight = r3h - 6;
                                    if (cmbheight > (int)((double)(10 * fontscale))) cmbheight = (int)((double)(10 * fontscale));
                                    retval += "<input style=\"position:absolute;z-index:3;" + getRotationCSS(AutoRotateAngle, r2w, r3h) + "font-size:" + cmbheight + "px;";
                                    retval += "left:" + r0 + "px;top:" + r1 + "px;width:" + r2w + "px;height:" + r3h + "px;";
                                    retval += "\" name=\"" + WebUtility.HtmlEncode(doc.StringReader(annot["/T"])) + "\" type=\"button\" value=\"" + WebUtility.HtmlEncode(doc.StringReader(annot_mk != null ? annot_mk["/CA"] : null)) + "\"/>";
                                }
                            }
                            else
                            {
                                if (ExtractCheckBoxes || ExtractCheckBoxValues || ExtractCheckBoxActions)
                                {
                                    var rect = ReadRect(annot["/Rect"]);
                                    int r0 = (int)Math.Round(rect[0], 0);
                                    int r1 = (int)Math.Round(rect[1], 0);
                                    int r2w = (int)Math.Round(rect[2], 0);
                                    int r3h = (int)Math.Round(rect[3], 0);

                                    retval += "<input style=\"position:absolute;z-index:3;" + getRotationCSS(AutoRotateAngle, r2w, r3h);
                                    // Checkboxes are moved 2 px left and take only height from the
                                    // rect. They are checked when /AS or /V is present with any
                                    // value other than /Off.
                                    retval += "left:" + (r0 - 2) + "px;top:" + r1 + "px;height:" + r3h + "px;";
                                    retval += "\" name=\"" + WebUtility.HtmlEncode(doc.StringReader(annot["/T"])) + "\" type=\"checkbox\"";
                                    if ((annot["/AS"] != null && annot["/AS"] != "/Off") || (annot["/V"] != null && annot["/V"] != "/Off"))
                                    {
                                        retval += " checked=\"true\"";
                                    }
                                    retval += "/>";
                                }
                            }

                        }
                    }
                    else if (annot["/Parent"] != null)
                    {
                        // Only the first token of the /Parent reference, the object id, is used.
                        // It both looks up the parent field and names the radio group.
                        var apobj = annot["/Parent"].Split(' ')[0];
                        var parentobj = doc.getDictionaryFromID(apobj.IntParseFast());
                        if (parentobj["/FT"] == "/Tx")
                        {
                            if (ExtractEditBoxes || ExtractEditBoxValues || ExtractEditBoxActions)
                            {
                                var rect = ReadRect(annot["/Rect"]);
                                int r0 = (int)Math.Round(rect[0], 0);
                                int r1 = (int)Math.Round(rect[1], 0);
                                int r2w = (int)Math.Round(rect[2], 0);
                                int r3h = (int)Math.Round(rect[3], 0);
                                int cmbheight = r3h - 5;
                                if (cmbheight > (int)((double)(12 * fontscale))) cmbheight = (int)((double)(10 * fontscale));
                                retval += "<textarea style=\"position:absolute;z-index:3;" + getRotationCSS(AutoRotateAngle, r2w, r3h) + "font-size:" + cmbheight + "px;";
                                retval += "left:" + r0 + "px;top:" + r1 + "px;width:" + r2w + "px;height:" + r3h + "px;";
                                string elem_val = doc.StringReader(parentobj["/DV"]);
                                if (elem_val == null || elem_val.Trim().Length == 0) elem_val = doc.StringReader(parentobj["/V"]);
                                if (elem_val == null) elem_val = "";
                                retval += "\" name=\"" + WebUtility.HtmlEncode(doc.StringReader(parentobj["/T"])) + "\">" + WebUtility.HtmlEncode(elem_val) + "</textarea>";
                            }
                        }
                        else if (parentobj["/Ff"] != null && ((parentobj["/Ff"]).IntParseFast() & (1 << 15)) != 0)
                        {

                            var annot_mk = annot["/MK"] != null ? new PDFDictionary(annot["/MK"]) : null;
                            if (ExtractRadios || ExtractRadioValues || ExtractRadioActions)
                            {
                                var rect = ReadRect(annot["/Rect"]);
                                int r0 = (int)Math.Round(rect[0], 0);
                                int r1 = (int)Math.Round(rect[1], 0);
                                int r2w = (int)Math.Round(rect[2], 0);
                                int r3h = (int)Math.Round(rect[3], 0);
                                retval += "<input style=\"position:absolute;z-index:3;" + getRotationCSS(AutoRotateAngle, r2w, r3h);
                                // Radios are moved 4 px left. Their checked state comes from the
                                // widget's own /AS or /V, not from the parent's value.
                                retval += "left:" + (r0 - 4) + "px;top:" + r1 + "px;height:" + r3h + "px;";
                                retval += "\" name=\"parentobject" + WebUtility.HtmlEncode(apobj) + "\" type=\"radio\"";
                                if ((annot["/AS"] != null && annot["/AS"] != "/Off") || (annot["/V"] != null && annot["/V"] != "/Off"))
                                {
                                    retval += " checked=\"true\"";
                                }
                                retval += "/>";
                            }
                        }
                    }
                }
                if (retval.Length > 0 && !retval.EndsWithCRLF()) retval += "\r\n";
            }
            return retval;
        }

        /// <summary>
        /// Before testing, the URI loses every character at or below space, which covers whitespace
        /// and control characters, and is lowercased. So " Java Script:x" becomes "javascript:x"
        /// and matches. javascript, vbscript and data prefixes count; null does not.
        /// </summary>
        private static bool IsScriptUri(string s)
        {
            if (s == null) return false;
            var sb = new StringBuilder(s.Length);
            foreach (char ch in s)
            {
                if (ch > ' ') sb.Append(char.ToLowerInvariant(ch));
            }
            string t = sb.ToString();
            return t.StartsWith("javascript:", StringComparison.Ordinal) || t.StartsWith("vbscript:", StringComparison.Ordinal) || t.StartsWith("data:", StringComparison.Ordinal);
        }

        private static string JavaScriptStringLiteral(string s)
        {
            if (s == null) return "";
            var sb = new StringBuilder(s.Length);
            foreach (char ch in s)
            {
                if (ch == '\\' || ch == '\'' || ch == '"' || ch == '<' || ch == '>' || ch == '&' || ch < ' ' || ch == '\u2028' || ch == '\u2029')
                    sb.Append("\\u").Append(((int)ch).ToString("x4"));
                else
                    sb.Append(ch);
            }
            return sb.ToString();
        }
        #endregion

        public string Parse()
        {
            StringBuilder retval = new StringBuilder();
            // The page size is converted to output pixels. The scaled height is passed as
            // maxbottom to whichever row builder runs.
            int totalheight = PDFUtils.PDFCoordinateRound(coordinatescaley * this.Height);
            int totalwidth = PDFUtils.PDFCoordinateRound(coordinatescalex * this.Width);


            // The chosen builder's output is wrapped in a single outer div.
            var tmpresult = ExtractColumnByColumn ? ParseWordHtmlColumnByColumn(0, totalheight, 0) : ParseWordHtml(0, totalheight, 0);
            retval.Append("<div>");
            retval.Append(tmpresult);
            retval.Append("</div>");

            return retval.ToString();
        }

        /// <summary>
        /// Turns one snapshot into HTML. Images with a real ImageID become an img tag when the
        /// image layer is on, and null when it is off, so callers skip them. Text goes out
        /// character by character according to stringwidths.
        /// </summary>
        private string literalString(Rendering.PDFRenderingSnapshot s)
        {
            if (s.IsImage && s.ImageID != -1)
            {
                if (EnableImagesLayer)
                {
                    var imagecoords = writeImage(s);
                    return "<img src=\"" + imagecoords + "\" />";
                }
                else
                {
                    return null;
                }
            }
            string chk = "";
            // A width of double.MinValue marks an entry copied as it stands. A run of other
            // characters is HTML-encoded, and optionally linkified, as one piece. Example: widths
            // [Min, 5, 5, Min] copy char 0, encode chars 1-2 together, then copy char 3.
            for (int boj = 0; boj < s.stringwidths.Count; boj++)
            {
                if (s.stringwidths[boj] == double.MinValue)
                {
                    chk += s.Content[boj];
                }
                else
                {
                    string tstr = "";
                    for (; boj < s.stringwidths.Count && s.stringwidths[boj] != double.MinValue; boj++)
                    {
                        tstr += s.Content[boj];
                    }
                    if (DetectHyperlinks) chk += PDFUtils.Linkify(PDFUtils.ToHTMLUnicode(tstr));
                    else chk += PDFUtils.ToHTMLUnicode(tstr);
                    // The inner loop stops on the first MinValue entry or at the end, so boj is
                    // stepped back. The outer loop's increment then lands on that entry instead of
                    // skipping it.
                    boj--;
                }
            }
            return chk;
        }

        private StringBuilder ParseWordHtmlColumnByColumn(int startindex, double maxbottom, int maxleft)
        {
            // The grouping options are reset before objects are normalised and grouped. The
            // grouped list then decides the emit order.
            bool singlewordsonly = false;
            GroupingObjectsSkipImages = false;
            PreserveFormattingOnTextExtraction = false;
            NormalizedPageObjects(ExtractTcSpace, singlewordsonly, true);
            GroupObjects(ExtractTcSpace, true);
            var templ = GetGroupedPageObjects(ExtractTcSpace);
            StringBuilder linestring = new StringBuilder("");
            Rendering.PDFRenderingSnapshotGroup last = null;
            for (int i = startindex; i < templ.Count; i++)
            {
                Rendering.PDFRenderingSnapshotGroup s = (Rendering.PDFRenderingSnapshotGroup)templ[i];
                // A null slot is skipped without touching last, so the next group is still
                // compared with the previous real one.
                if (s == null) continue;

                // A group that does not continue the previous group's paragraph is preceded by a
                // <br/>. Groups that continue it follow with no separator beyond their own divs.
                if (last != null && !IsNextLineInParagraph(s.Snapshot, last.Snapshot)) { linestring.Append("<br/>"); } // LineFeed

                var chk = literalString(s.Snapshot);
                if (chk != null)
                {
                    linestring.Append("<div>");
                    linestring.Append(chk);
                    linestring.Append("</div>");
                }
                last = s;
            }

            return linestring;
        }

        /// <summary>
        /// Only checks that "&lt;P" and "&lt;/P&gt;" both occur somewhere in s, not their order.
        /// </summary>
        private bool hasNextP(string s)
        {
            return s.IndexOf("<P") > -1 && s.IndexOf("</P>") > -1;
        }

        /// <summary>
        /// Parses the next P block and compares its top with topcheck. Only an exact pixel match
        /// counts as the same line.
        /// </summary>
        private bool samelineNextP(string s, int topcheck)
        {
            if (!hasNextP(s)) return false;
            int nexttop;
            int nextleft;
            string nextp;
            getNextP(s, out nexttop, out nextleft, out nextp);
            return nexttop == topcheck;
        }

        /// <summary>
        /// Takes the first P block, which must end in exactly "&lt;/P&gt;\r\n", reads its top and
        /// left from the "top:NNpx;" and "left:NNpx;" style parts, and returns the rest of s.
        /// Example: "&lt;P style=\"top:10px;left:5px;\"&gt;\r\nHi&lt;/P&gt;\r\nrest" gives top 10,
        /// left 5, thisp "Hi" and returns "rest".
        /// </summary>
        private string getNextP(string s, out int top, out int left, out string thisp)
        {
            thisp = s.Substring(s.IndexOf("<P"));
            thisp = thisp.Substring(0, thisp.IndexOf("</P>\r\n") + 6);
            s = s.Substring(s.IndexOf("</P>\r\n") + 6);
            string topstr = thisp.Substring(thisp.IndexOf("top:") + 4);
            topstr = topstr.Substring(0, topstr.IndexOf("px;"));
            top = topstr.IntParseFast();
            string leftstr = thisp.Substring(thisp.IndexOf("left:") + 5);
            leftstr = leftstr.Substring(0, leftstr.IndexOf("px;"));
            left = leftstr.IntParseFast();
            thisp = thisp.Substring(thisp.IndexOf(">") + 1);
            if (PDFUtils.StartsWith(thisp, "\r\n")) thisp = thisp.Substring(2);
            thisp = thisp.Substring(0, thisp.IndexOf("</P>\r\n"));
            return s;
        }

        /// <summary>
        /// When a SPAN is present, only the text after the last closing SPAN tag, with CRLFs
        /// removed and trimmed, counts. Without a SPAN any non-empty string, even pure whitespace,
        /// counts as content.
        /// </summary>
        private bool hasContent(string s)
        {
            if (s.IndexOf("<SPAN") > -1)
            {
                s = s.Substring(s.IndexOf(">") + 1);
                s = s.Substring(s.LastIndexOf("</SPAN>") + 7);
                s = s.Replace("\r\n", "");
                s = s.Trim();
            }
            if (s != string.Empty) return true;
            return false;
        }

        /// <summary>
        /// Rebuilds P blocks as nested tables, one table per visual line of blocks with equal top.
        /// Each line starts with a spacer cell as wide as the first block's left. pbl records that
        /// the current block already has a same-line successor, so the next pass does not fetch a
        /// new block.
        /// </summary>
        private StringBuilder tableize(StringBuilder sb)
        {
            string s = sb.ToString();
            string new_sb = "<tr><td>\r\n";
            string thisp = "";
            string lastp = "";
            int laststart = 0;
            int nextstart = 0;
            int toptographic = 0;
            int topleftgraphic = 0;
            bool pbl = false;
            // Example: A(top 10, left 20), B(top 10, left 80), C(top 30, left 0). A and B give a
            // spacer of width 20, a cell of width 60 holding A, then a plain cell holding B. C
            // starts a new table with a spacer of width 0.
            while (s.IndexOf("<P") > -1)
            {
                if (!pbl)
                {
                    s = getNextP(s, out toptographic, out laststart, out thisp);
                    new_sb += "<table border=\"0\"><tr><td width=\"" + laststart + "\"></td>";
                }
                pbl = samelineNextP(s, toptographic);
                if (!pbl)
                {
                    new_sb += "<td>\r\n";
                    new_sb += thisp;
                    new_sb += "</td></tr></table></td></tr><tr><td>\r\n";
                }
                else
                {
                    if (thisp.IndexOf("Report In-U") > -1) thisp = thisp ?? "";
                    s = getNextP(s, out topleftgraphic, out nextstart, out lastp);
                    // A block followed on its line gets a cell as wide as the gap to its
                    // successor's left. The successor becomes the current block, carrying its top
                    // forward.
                    new_sb += "<td width=\"" + (nextstart - laststart) + "\">" + thisp + "</td>";
                    laststart = nextstart;
                    thisp = lastp;
                    toptographic = topleftgraphic;
                }
            }
            new_sb += "</td></tr>\r\n";
            return new StringBuilder(new_sb);
        }

        /// <summary>
        /// Inserts before the first entry whose int Value is greater, so equal values keep
        /// insertion order. Example: values [5, 10] plus a new 10 gives [5, 10, 10].
        /// </summary>
        private void sortedAdd(ArrayList list, DictionaryEntry de)
        {
            int val = (int)de.Value;
            for (int bj = 0; bj < list.Count; bj++)
            {
                if (val < (int)((DictionaryEntry)list[bj]).Value)
                {
                    list.Insert(bj, de);
                    return;
                }
            }
            list.Add(de);
        }

        /// <summary>
        /// Splits top-level P and DIV blocks that end in a closing tag plus CRLF, sorts them by
        /// their "top:" pixel value, and reassembles them between the untouched text before the
        /// first block and after the last one. Input with no block is returned unchanged.
        /// </summary>
        private StringBuilder reorderHTML(StringBuilder sb)
        {
            ArrayList list = new ArrayList();
            string s = sb.ToString();
            var startindex = 0;
            var endindex = 0;
            var tindex = 0;
            string thisp = string.Empty;
            string topval = string.Empty;
            int ppi = s.IndexOf("<P ");
            int divi = s.IndexOf("<DIV ");
            if (ppi == -1) ppi = Int32.MaxValue;
            if (divi == -1) divi = Int32.MaxValue;
            startindex = Math.Min(ppi, divi);
            if (startindex == Int32.MaxValue) return sb;
            var lastppindex = s.LastIndexOf("</P>\r\n") + 6;
            var lastdivindex = s.LastIndexOf("</DIV>\r\n") + 8;
            endindex = Math.Max(lastppindex, lastdivindex);
            string initialhtml = s.Substring(0, startindex);
            string finalhtml = s.Substring(endindex);
            while (s.IndexOf("</P>\r\n") > -1 || s.IndexOf("</DIV>\r\n") > -1)
            {
                // Whichever of "<P " or "<DIV " comes first opens the block. The other tag's end
                // index is set to -1 so that Max picks this block's own closing tag.
                ppi = s.IndexOf("<P ");
                divi = s.IndexOf("<DIV ");
                if (ppi == -1) ppi = Int32.MaxValue;
                if (divi == -1) divi = Int32.MaxValue;
                startindex = Math.Min(ppi, divi);
                lastppindex = s.IndexOf("</P>\r\n") + 6;
                lastdivindex = s.IndexOf("</DIV>\r\n") + 8;
                if (startindex == ppi) lastdivindex = -1;
                else if (startindex == divi) lastppindex = -1;
                endindex = Math.Max(lastppindex, lastdivindex);
                thisp = s.Substring(startindex, endindex - startindex);
                topval = thisp.Substring(thisp.IndexOf("top:") + 4);
                topval = topval.Substring(0, topval.IndexOf("px"));
                tindex = topval.IntParseFast();
                s = s.Substring(endindex);
                while (thisp.IndexOf("\r\n&nbsp;") > -1) thisp = thisp.Replace("\r\n&nbsp;", "\r\n");
                sortedAdd(list, new DictionaryEntry(thisp, tindex));
            }
            bool sizef = true;
            StringBuilder endsb = new StringBuilder(initialhtml);
            foreach (DictionaryEntry de in list)
            {
                var testhtml = (string)de.Key;
                if (PDFUtils.StartsWith(testhtml, "<P") && testhtml.IndexOf("font-size:") > -1)
                {
                    var fsize = testhtml.Substring(testhtml.IndexOf("font-size:") + 10);
                    fsize = fsize.Substring(0, fsize.IndexOf("px"));
                    var floatsize = (double)PDFUtils.FloatParse(fsize);
                    string left = testhtml.Substring(testhtml.IndexOf("left:") + 5);
                    left = left.Substring(0, left.IndexOf("px"));
                    var fleft = PDFUtils.FloatParse(left);
                    for (; fleft > floatsize; fleft -= (float)(floatsize * 0.30000001192092896d))
                    {
                    }
                }
                // Only the first P block with a font size is handled. One <BR /> is inserted after
                // its first ">\r\n" per step while its top exceeds the size, and each step lowers
                // the top by twice the size. Example: top 100 and size 12 go 76, 52, 28, 4, giving
                // four breaks.
                if (sizef && PDFUtils.StartsWith(testhtml, "<P") && testhtml.IndexOf("font-size:") > -1)
                {
                    var current_index = (int)de.Value;
                    var fsize = testhtml.Substring(testhtml.IndexOf("font-size:") + 10);
                    fsize = fsize.Substring(0, fsize.IndexOf("px"));
                    var iapprox_fsize = fsize.IntParseFast();
                    while (iapprox_fsize > 0 && current_index > iapprox_fsize)
                    {
                        current_index -= iapprox_fsize * 2;
                        testhtml = testhtml.Insert(testhtml.IndexOf(">\r\n") + 3, "<BR />\r\n");
                    }
                    sizef = false;
                }
                endsb.Append(testhtml);
            }
            endsb.Append(finalhtml);
            return endsb;
        }


        /// <summary>
        /// Walks the prepared table row by row and cell by cell, building each row's text with
        /// gap-based spacing. A &lt;br/&gt; ends every non-empty row, and an extra one comes before
        /// a row that starts a new paragraph.
        /// </summary>
        private StringBuilder ParseWordHtml(int startindex, double maxbottom, int maxleft)
        {
            var retval = new StringBuilder();
            bool extracteverything = IsExtractingWholePage();
            PrepareTableStructure(false);
            // Gaps between cells are converted to spaces at a fixed 4 units per character.
            double approxmediancharwidth = 4;
            var tarows = TableArrayRowCount;
            Rendering.PDFRenderingSnapshot lastsnap = null;
            for (int r = 0; r < tarows; r++)
            {
                StringBuilder rowstr = new StringBuilder();
                bool paragraphchangedueto2spacedif = false;
                Rendering.PDFRenderingSnapshotGroup lastgroup = null;
                var caic = GetTableArrayColumnCountInRow(r);
                Rendering.PDFRenderingSnapshot firstsnapofrow = null;
                for (int c = 0; c < caic; c++)
                {
                    StringBuilder cellstr = new StringBuilder();
                    Rendering.PDFRenderingSnapshotGroup currgroup = GetPDFGroupForCellInTable(r, c);

                    // The paragraph test uses the row's first non-null group against lastsnap,
                    // which still holds the last snapshot of earlier rows. It must run before
                    // lastsnap is updated below.
                    if (firstsnapofrow == null && currgroup != null)
                    {
                        firstsnapofrow = currgroup.Snapshot;
                        if (lastsnap != null && !IsNextLineInParagraph(firstsnapofrow, lastsnap))
                        {
                            paragraphchangedueto2spacedif = true;
                        }
                    }

                    if (currgroup != null)
                        lastsnap = currgroup.Snapshot;

                    var snap = currgroup != null ? currgroup.Snapshot : null;
                    // A cell passes when it is empty, when the whole page is extracted, or when
                    // per-character clipping applies. Otherwise its start point must lie inside
                    // the extraction rectangle. An empty cell passes and sets lastgroup to null,
                    // so the next cell gets no gap spacing.
                    bool inarea = snap == null || extracteverything || RectanglePrecisionChar
                                  || (!(snap.Start[2, 0] < extractionx0) && !(snap.Start[2, 0] > extractionx1) && !(snap.Start[2, 1] < extractiony0) && !(snap.Start[2, 1] > extractiony1));
                    if (!inarea) continue;

                    if (snap != null && !extracteverything && RectanglePrecisionChar)
                    {
                        // In per-character clipping, a copy of the start matrix is advanced by
                        // each width. A character is kept only if the position is inside the
                        // rectangle both before and after the advance.
                        var charpos = snap.Start.newCopy();
                        double posx = snap.Start[2, 0];
                        double posy = snap.Start[2, 1];
                        PDFConverterBase.adjustXY(AutoRotateAngle, snap, ref posx, ref posy);
                        for (int t = 0; t < snap.stringwidths.Count; t++)
                        {
                            bool wasinside = charpos[2, 0] >= extractionx0 && charpos[2, 0] <= extractionx1 && posy >= extractiony0 && charpos[2, 1] <= extractiony1;
                            charpos = charpos.updateMatrix(snap.stringwidths[t]);
                            if (wasinside && charpos[2, 0] >= extractionx0 && charpos[2, 0] <= extractionx1 && posy >= extractiony0 && charpos[2, 1] <= extractiony1)
                            {
                                if (snap.stringwidths[t] != double.MinValue)
                                    cellstr.Append(PDFUtils.ToHTMLUnicode(snap.Content[t].ToString()));
                                else
                                    cellstr.Append(snap.Content[t]);
                            }
                        }
                    }
                    else if (snap != null)
                    {
                        // A MinValue width marks an entry appended as it stands. Spaces are
                        // appended directly, so the padding check below can see a trailing space.
                        // All other characters are HTML-encoded.
                        int charcount = snap.stringwidths.Count;
                        for (int x = 0; x < charcount; x++)
                        {
                            if (snap.stringwidths[x] > double.MinValue)
                            {
                                char ch = snap.Content[x];
                                if (ch == ' ') cellstr.Append(ch);
                                else cellstr.Append(PDFUtils.ToHTMLUnicode(ch.ToString()));
                            }
                            else
                            {
                                cellstr.Append(snap.Content[x]);
                            }
                        }
                    }

                    int differenceincolumns = 0;
                    if (currgroup != null && lastgroup != null)
                    {
                        if (TrimSpaces)
                        {
                            differenceincolumns = 0;
                        }
                        else
                        {
                            // Spaces come from the horizontal gap between this cell and the
                            // previous one, divided by 4 with Math.Round's default even rounding.
                            // Example: a gap of 26 gives 6.5, which rounds to 6 spaces.
                            differenceincolumns = (int)Math.Round(Math.Abs(currgroup.PDFCell.Left - lastgroup.PDFCell.Right) / approxmediancharwidth);
                        }
                    }

                    // Touching cells still get one space, unless the row ends in a space or the
                    // cell starts with one, so that words do not run together.
                    if (differenceincolumns == 0 && !TrimSpaces && rowstr.Length > 0 && cellstr.Length > 0 && rowstr[rowstr.Length - 1] != ' ' && cellstr[0] != ' ')
                    {
                        differenceincolumns = 1;
                    }
                    // PadLeft on an empty string yields exactly differenceincolumns spaces, which
                    // go in front of the cell text.
                    if (differenceincolumns > 0) cellstr.Insert(0, "".PadLeft(differenceincolumns));

                    string celltext = cellstr.ToString();
                    // Trimming and linkifying work per cell. A cell that ends up empty adds
                    // nothing to the row.
                    if (TrimSpaces) celltext = celltext.Trim();
                    if (DetectHyperlinks) celltext = PDFUtils.Linkify(celltext);
                    if (celltext.Length > 0) rowstr.Append(celltext);
                    lastgroup = currgroup;
                }
                // The paragraph-break <br/> comes before the row's text, so a paragraph change
                // shows as an empty line.
                if (paragraphchangedueto2spacedif)
                {
                    retval.AppendLine("<br/>");
                }

                if (rowstr.Length > 0)
                {
                    retval.Append(rowstr);
                    retval.AppendLine("<br/>");
                }
            }
            return retval;
        }

        /// <summary>
        /// Builds CSS that rotates an element about its top-left corner by deg, then applies a
        /// translate correction. It gives standard, -webkit, -moz and -o forms plus an IE matrix
        /// filter. Angles above 90 are reduced by 360, so 270 becomes -90. Angle 0 gives an empty
        /// string.
        /// </summary>
        private string getRotationCSS(int deg, double width, double height)
        {
            string retval = "";
            int use_deg = deg;
            if (use_deg > 90) use_deg -= 360;
            if (use_deg == 0) return "";

            var extra_x = 0d;
            var extra_y = 0d;

            double radians = ((use_deg) * Math.PI / 180d);
            var radians_abs = deg * Math.PI / 180d;

            // For a positive reduced angle, deg equals use_deg, so this branch covers 1..90.
            // Example: 30 degrees with height 20 gives h_width 10, extra_x -5 and extra_y about
            // 8.66, written as translate(9px, -5px).
            if (use_deg > 0 && deg <= use_deg)
            {
                var h_width = height * Math.Sin(radians);
                extra_x = -1 * h_width * Math.Sin(radians);
                extra_y = h_width * Math.Cos(radians);
            }
            // Example: 270 reduces to -90. With width 100, w_width = 100, extra_y = -100 and
            // extra_x = 0, written as translate(-100px, 0px).
            if (use_deg < 0 && use_deg >= -90)
            {
                var w_width = -1 * width * Math.Sin(radians);
                extra_y = w_width * Math.Sin(radians);
                extra_x = w_width * Math.Cos(radians);
            }
            if (use_deg < -90 && use_deg >= -180)
            {
                var replacementangle = 180f + use_deg;
                double radians2 = (replacementangle * Math.PI / 180d);
                var replacement_w = width * Math.Cos(radians2);
                var replacement_h = width * Math.Sin(radians2) + height * Math.Cos(radians2);
                extra_x = -1 * replacement_w * Math.Sin(radians);
                extra_y = replacement_w * Math.Cos(radians);
                extra_x += replacement_h * Math.Cos(radians);
                extra_y += replacement_h * Math.Sin(radians);
            }
            if (use_deg < -180 && use_deg >= -270)
            {
                var replacement_w = -1 * (width * Math.Cos(radians) - height * Math.Sin(radians));
                var replacement_h = -1 * height * Math.Cos(radians);
                extra_x = -1 * replacement_w * Math.Sin(radians);
                extra_y = replacement_w * Math.Cos(radians);
                extra_x += replacement_h * Math.Cos(radians);
                extra_y += replacement_h * Math.Sin(radians);
            }

            // extra_y is written first and extra_x second inside translate.
            var str_padleft = (int)Math.Round(extra_y, 0) + "px, " + (int)Math.Round(extra_x, 0) + "px";
            retval = "transform-origin:0px 0px;transform:rotate(" + deg + "deg) translate(" + str_padleft + ");";
            retval += "-webkit-transform-origin:0px 0px;-webkit-transform:rotate(" + deg + "deg) translate(" + str_padleft + ");";
            retval += "-moz-transform-origin:0px 0px;-moz-transform:rotate(" + deg + "deg) translate(" + str_padleft + ");";
            retval += "-o-transform-origin:0px 0px;-o-transform:rotate(" + deg + "deg) translate(" + str_padleft + ");";

            // The IE matrix uses the unreduced deg. It is rounded to 12 decimals, so values such
            // as cos 90 print as 0 instead of a tiny exponent, and it is formatted with the
            // invariant culture so decimals always use a dot.
            var i_aa = Math.Round(Math.Cos(radians_abs), 12);
            var i_ab = -1d * Math.Round(Math.Sin(radians_abs), 12);
            var i_ba = Math.Round(Math.Sin(radians_abs), 12);
            var i_bb = Math.Round(Math.Cos(radians_abs), 12);
            var InvariantCulture = System.Globalization.CultureInfo.InvariantCulture;
            retval += "filter:progid:DXImageTransform.Microsoft.Matrix(M11=" + i_aa.ToString(InvariantCulture) + ", M12=" + i_ab.ToString(InvariantCulture) + ", M21=" + i_ba.ToString(InvariantCulture) + ", M22=" + i_bb.ToString(InvariantCulture) + ", sizingMethod='auto expand');";
            return retval;
        }

        /// <summary>
        /// Convenience overload that always appends z-index:1.
        /// </summary>
        private string getFontRotation(Rendering.PDFMatrix sStart, Rendering.PDFRenderingSnapshot s, Rendering.PDFMatrix sEnd)
        {
            return getFontRotation(sStart, s, sEnd, true);
        }

        /// <summary>
        /// Returns text CSS: rotation taken from the combined font and start matrix, box width from
        /// the start-to-end distance in pixels, and height from getFontPx. Render mode 3 adds zero
        /// opacity so the text stays in the markup but is not shown.
        /// </summary>
        private string getFontRotation(Rendering.PDFMatrix sStart, Rendering.PDFRenderingSnapshot s, Rendering.PDFMatrix sEnd, bool z)
        {
            var fontresolvematrix = s.Font.fontmatrix.newCopy();
            // The font matrix copy is first enlarged: by 100 for Type3 fonts with average width
            // 1..160, and by 1000 for any font with average width above 160. It is then scaled by
            // font size and by horizontal scaling, where Th 100 means factor 1 and Th 50 halves
            // it.
            if (s.Font.AverageWidth > 1d && s.Font.AverageWidth < 160d && s.Font.Type == Font.FontType.Type3)
            {
                fontresolvematrix[0, 0] *= 100;
                fontresolvematrix[1, 1] *= 100;
            }
            else if (s.Font.AverageWidth > 160d)
            {
                fontresolvematrix[0, 0] *= 1000;
                fontresolvematrix[1, 1] *= 1000;
            }
            fontresolvematrix[0, 0] *= s.TextState.Tfs * (s.TextState.Th / 100d);
            fontresolvematrix[1, 1] *= s.TextState.Tfs;
            fontresolvematrix *= sStart.newCopy();
            var fontresolveheight = getFontPx(s);
            var x_diff = (sEnd[2, 0] - sStart[2, 0]) * coordinatescalex;
            var y_diff = (sEnd[2, 1] - sStart[2, 1]) * coordinatescaley;
            // The run length is the straight-line distance in output pixels. A start-to-end offset
            // of (30, 40) at scale 1 gives 50.
            var totalwidth = Math.Sqrt(Math.Pow(x_diff, 2) + Math.Pow(y_diff, 2));
            var rotationangle = fontresolvematrix.RotationAnglei;
            var retval = "";
            if (s.TextState.Tr == 3) retval += "opacity:0;filter:alpha(opacity=0);";
            retval += getRotationCSS(rotationangle, totalwidth, fontresolveheight);
            if (z) retval += "z-index:1;";
            return retval;
        }

    }
}
