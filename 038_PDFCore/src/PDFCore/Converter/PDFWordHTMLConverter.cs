/*
 * Turns one PDF page into HTML: the text comes out as rows of table cells, and form widgets and
 * annotations become absolutely positioned HTML controls and DIVs. Factory methods build one
 * converter per page and find the page index from its object ID. Parse walks the base class's cell
 * grid through ParseWordHtml and wraps the rows in a TABLE. ParseAnnotations emits widget controls
 * first and annotation markup after them. Each placed element has its /Rect normalised to a
 * lower-left corner with positive size, shifted by the page's bounding origin, optionally turned
 * with the page, flipped so y counts down from Height, scaled to pixels and given rotation CSS.
 */
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using PDFCore.Utils;
using PDFCore.Rendering;
using PDFCore.Font;

namespace PDFCore.Converter
{
    /// <summary>
    /// Page converter whose coordinate state (coordinatescalex/y, bounding box, Shiftx/Shifty,
    /// Height, ExtraOffset, AutoRotateAngle) and extraction flags come from PDFConverterBase. Every
    /// placement method here reads that shared state, so the same scaling and rotation apply to
    /// text, images, controls and annotations.
    /// </summary>
    class PDFWordHTMLConverter : PDFConverterBase
    {
        private const Double CONST_DetectNewColumnBySpacesRatio = 1.0;

        /// <summary>
        /// Builds a converter for the page whose object ID equals objectID and keeps image grouping
        /// on (GroupingObjectsSkipImages false). Unlike the private overload, it leaves imagetype
        /// untouched.
        /// </summary>
        protected PDFWordHTMLConverter(int objectID, PDFDocument doc)
            : base(objectID, doc)
        {
            GroupingObjectsSkipImages = false;
            // PageNumber stays -1 when no page in doc.Pages has this object ID. The search stops
            // at the first match, so duplicate IDs resolve to the lowest index.
            PageNumber = -1;
            for (int i = 0; i < doc.Pages.Count; i++)
            {
                if (doc.Pages[i].Id == objectID)
                {
                    PageNumber = i;
                    break;
                }
            }
            InitProperties();
        }

        /// <summary>
        /// Both constructors call this empty hook last. Anything added here sees PageNumber already
        /// set, and in the private overload imagetype as well.
        /// </summary>
        private void InitProperties()
        {
        }

        /// <summary>
        /// Returns the CSS top and left for an image drawn with matrix imrender. Shiftx and Shifty
        /// are first added to the translation of imrender itself. The pixel size comes from the
        /// matrix scales, and the whole-degree angle picks a branch that sets diffy (added to x)
        /// and diffyorigin (added to y). These move the anchor from the PDF's image origin to the
        /// CSS top-left corner.
        /// </summary>
        string getImageCoords(PDFMatrix imrender)
        {
            imrender[2][0] += Shiftx;
            imrender[2][1] += Shifty;
            // Pixel height and width are the matrix's vertical and horizontal scales times the
            // page scale factors, rounded with PDFUtils.PDFCoordinateRound.
            int height = PDFUtils.PDFCoordinateRound(imrender.VScale * coordinatescaley);
            int width = PDFUtils.PDFCoordinateRound(imrender.HScale * coordinatescalex);

            // The branches below handle 0, 1..90, -1..-90, -91..-180 and -181..-270. Any other
            // value, for example 120, keeps diffy at 0 and diffyorigin at -height.
            int deg = imrender.RotationAnglei;
            double rad = deg * Math.PI / 180;

            //up side down check
            bool upsidedown = imrender[0][0] < 0 && imrender[0][1] == 0 && imrender[1][0] == 0 && imrender[1][1] > 0;
            // upsidedown (above) matches a negative x scale, a positive y scale and no shear.
            // upsidedown2 matches a negative y scale with a positive x scale, or one of two
            // mixed-sign patterns with nonzero off-diagonal terms. Each flag only changes the
            // offsets in the branches that test it.
            bool upsidedown2 = (imrender[1][1] < 0 && imrender[1][0] == 0 && imrender[0][1] == 0 && imrender[0][0] > 0) ||
                (imrender[0][0] < 0 && imrender[0][1] > 0 && imrender[1][0] < 0 && imrender[1][1] > 0) ||
                (imrender[0][0] > 0 && imrender[0][1] < 0 && imrender[1][0] < 0 && imrender[1][1] < 0);


            double diffy = 0;
            // By default the anchor moves up by the image's full pixel height, because the PDF
            // places an image by its bottom edge while CSS top names the top edge. Example: height
            // 20 at 0 degrees with no flags gives diffyorigin -20.
            double diffyorigin = (-1 * height);
            if (deg == 0)
            {
                if (upsidedown)
                {
                    // A negative x scale draws the image to the left of its origin, so diffy
                    // (added to x) moves the anchor left by the width.
                    diffy -= width;
                }
                if (upsidedown2)
                {
                    // A negative y scale draws downward from the origin, so the top already sits
                    // at the origin and no upward shift is applied.
                    diffyorigin = 0;
                }
            }
            else if (deg >= 0 && deg <= 90)
            {
                // For 1..90 degrees only the vertical anchor changes, by the height projected on
                // the vertical axis. Example: height 20 at 60 degrees gives diffyorigin -10.
                diffyorigin = -1 * height * Math.Cos(rad);
            }
            else if (deg < 0 && deg >= -90)
            {
                // For -1..-90 degrees sin is negative, so diffy moves the anchor left by height
                // times |sin|, and diffyorigin mixes both projections. Example: height 20 and
                // width 40 at -30 degrees give diffy -10 and diffyorigin -17.32 - 20 = -37.32.
                diffy = height * Math.Sin(rad);
                diffyorigin = -1 * height * Math.Cos(rad) + width * Math.Sin(rad);
                if (upsidedown2)
                {
                    // When the y axis is also negated, the horizontal offset is further reduced by
                    // the width's cosine projection.
                    diffy -= width * Math.Cos(rad);
                }
            }

            //sin(180-x)= sin(x), cos(180-x)= -cos(x)
            double deg2, rad2;
            if (deg < -90 && deg >= -180)
            {
                // Angles -91..-180 are reduced into 0..90 through deg2 = 180 + deg, so -150
                // becomes 30. The offsets are then written with the reduced angle's sine and
                // cosine.
                deg2 = 180 + deg;
                rad2 = deg2 * Math.PI / 180;
                diffyorigin = -1 * width * Math.Sin(rad2);
                // Example: width 40, height 20 and deg2 30 give diffyorigin -20 and diffy -34.64 -
                // 10 = -44.64.
                diffy = -1 * width * Math.Cos(rad2) - height * Math.Sin(rad2);
                if (upsidedown2)
                {
                    // A negated y axis adds back exactly what was just subtracted, leaving diffy
                    // at 0.
                    diffy += width * Math.Cos(rad2) + height * Math.Sin(rad2);
                }
                if (upsidedown)
                {
                    // A mirrored x axis adds height times cos minus width times sin of the reduced
                    // angle to the vertical offset.
                    diffyorigin += height * Math.Cos(rad2) - width * Math.Sin(rad2);
                }
            }
            double deg3, rad3;
            if (deg < -180 && deg >= -270)
            {
                // Angles -181..-270 are reduced through deg3 = 270 + deg, so -200 becomes 70. The
                // anchor then moves horizontally by minus width times sin and gets no vertical
                // offset.
                deg3 = 270 + deg;
                rad3 = deg3 * Math.PI / 180;
                diffy = -1 * width * Math.Sin(rad3);
                diffyorigin = 0;
            }

            // The page bounding-box origin is turned with AutoRotateAngle. At 0 degrees
            // boundingBoxWidth is boundingy0 and boundingBoxHeight is boundingx0; at 90 degrees
            // they swap. The subtraction below therefore removes the origin offset along the axis
            // it lies on after rotation.
            double boundingBoxWidth = Math.Abs(Math.Cos(PDFUtils.Deg2Rad(AutoRotateAngle))) * boundingy0 + Math.Abs(Math.Sin(PDFUtils.Deg2Rad(AutoRotateAngle))) * boundingx0;
            double boundingBoxHeight = Math.Abs(Math.Sin(PDFUtils.Deg2Rad(AutoRotateAngle))) * boundingy0 + Math.Abs(Math.Cos(PDFUtils.Deg2Rad(AutoRotateAngle))) * boundingx0;

            // y turns PDF's upward axis into CSS's downward one by taking Height minus the
            // origin-corrected y, scales it, then adds the anchor offset and ExtraOffset. x is the
            // scaled, origin-corrected x plus diffy. Example: scale 1, Height 800, y 100, origin
            // 0, image height 20 at 0 degrees gives top 800 - 100 - 20 = 680.
            int y = PDFUtils.PDFCoordinateRound(coordinatescaley * (Height - (imrender[2][1] - boundingBoxWidth)) + diffyorigin + ExtraOffset);
            int x = PDFUtils.PDFCoordinateRound(coordinatescalex * (imrender[2][0] - boundingBoxHeight) + diffy);

            return "top:" + y + "px;left:" + x + "px;";
        }

        /// <summary>
        /// getWordHTMLPages is used to create separate HTML 'Word' PDFConverterBase Class for each page in the doc
        /// The Text alignments are arranged to match the text highlight in the orginal PDF.
        /// This method of conversion is more efficient for searching text highlight
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        public static PDFWordHTMLConverter[] getWordHTMLPages(PDFDocument doc, PDFUtils.ImageType type)
        {
            // Builds one converter per page in document order and sets ExtractTcSpace on each one,
            // so the array index equals the page index.
            List<PDFWordHTMLConverter> list = new List<PDFWordHTMLConverter>();
            for (int i = 0; i < doc.Pages.Count; i++)
            {
                PDFPage p = doc.Pages[i];
                PDFWordHTMLConverter converter = new PDFWordHTMLConverter(p.Id, doc, type);
                converter.ExtractTcSpace = true;
                list.Add(converter);
            }
            return list.ToArray();
        }
        /// <summary>
        /// This is a single page conversion variant and to be used for searching highlight purpose
        /// </summary>
        /// <param name="pid">Id of the page to convert, e.g. doc.Pages[0].Id</param>
        /// <param name="doc"> An instance of the PDFDocument Class</param>
        /// <returns></returns>
        public static PDFWordHTMLConverter getWordHTMLPage(int pid, PDFDocument doc, PDFUtils.ImageType type)
        {
            // Same setup as getWordHTMLPages, for a single page ID. If pid matches no page, the
            // converter is still returned, with PageNumber -1.
            PDFWordHTMLConverter converter = new PDFWordHTMLConverter(pid, doc, type);
            converter.ExtractTcSpace = true;
            return converter;
        }
        /// <summary>
        /// Private overload used by both factories. It runs the same page search as the protected
        /// constructor and also stores the requested image type, but does not touch
        /// GroupingObjectsSkipImages.
        /// </summary>
        private PDFWordHTMLConverter(int objectID, PDFDocument doc, PDFUtils.ImageType type)
            : base(objectID, doc)
        {
            PageNumber = -1;
            for (int i = 0; i < doc.Pages.Count; i++)
            {
                if (doc.Pages[i].Id == objectID)
                {
                    PageNumber = i;
                    break;
                }
            }
            imagetype = type;
            InitProperties();
        }

        protected override String ParseAnnotations()
        {
            // Widget controls are concatenated before annotations, so form fields come first in
            // the combined string.
            return ParseControlCSS() + ParseAnnotationCSS();
        }

        /// <summary>
        /// Renders the normal appearance stream of annotation d as positioned text DIVs. extrax and
        /// extray are added to the stream's /BBox lower-left corner to form the starting
        /// translation, and the stream's /Matrix is applied on top of it as a cm command. The
        /// stream is then decoded and parsed into rendering snapshots, and each snapshot is written
        /// as one absolute DIV.
        /// </summary>
        private string getAPNormalView(PDFDictionary d, double extray, double extrax)
        {
            string result = "";
            // /AP is either an inline dictionary starting with << or an indirect reference whose
            // first token is the object number.
            string apN = d["/AP"];
            PDFDictionary dApN = null;
            if (apN.StartsWith("<<"))
            {
                dApN = new PDFDictionary(apN);
            }
            else
            {
                dApN = doc.getDictionaryFromID(PDFUtils.IntParseFast(apN.Split(' ')[0]));
            }
            // /N is read as an indirect reference: only its first token, the object number, is
            // parsed. The same number is used below to fetch the stream bytes.
            apN = dApN["/N"];
            dApN = doc.getDictionaryFromID(PDFUtils.IntParseFast(apN.Split(' ')[0]));
            string bbox = dApN["/BBox"];
            // Strips the surrounding brackets and collapses runs of spaces so that Split yields
            // only numbers. The loop repeats because a single Replace pass turns four spaces into
            // two rather than one.
            bbox = bbox.Substring(1, bbox.Length - 2).Trim();
            while (bbox.IndexOf("  ") > -1)
            {
                bbox = bbox.Replace("  ", " ");
            }
            string[] bboxrect = bbox.Split(' ');
            // The BBox lower-left corner plus the annotation corner passed in gives the stream
            // origin on the page. Example: BBox [0 0 100 20] and a corner of (50, 700) give (50,
            // 700).
            double diffx = PDFUtils.FloatParse(bboxrect[0]) + extrax;
            double diffy = PDFUtils.FloatParse(bboxrect[1]) + extray;

            PDFContentStreamParser parse = new PDFContentStreamParser(unknownchar, false, AutoRotateAngle, OriginalWidth, OriginalHeight, Height, boundingx0, boundingx1, boundingy0, boundingy1, coordinatescalex, coordinatescaley, ExtraOffset);
            // Fonts, and below them colour spaces, come from the appearance stream's own resources
            // first. They fall back to the page dictionary dict only when the stream yields null.
            List<PDFFont> fonts = PDFContentStreamParser.getFonts(dApN, ref doc, unknownchar);
            if (fonts == null)
            {
                fonts = PDFContentStreamParser.getFonts(dict, ref doc, unknownchar);
            }
            PDFRenderingContext context = new PDFRenderingContext(ref doc, unknownchar, fonts, AutoRotateAngle, OriginalWidth, OriginalHeight, Height, ExtraOffset, boundingx0, boundingx1, boundingy0, boundingy1, coordinatescalex, coordinatescaley, true);
            PDFMatrix cm = new PDFMatrix();
            // A fresh matrix carrying the computed translation becomes the context's current
            // transformation, so the stream's coordinates are drawn relative to the annotation's
            // placement.
            cm[2][0] = diffx;
            cm[2][1] = diffy;
            context.setCM(cm);
            if (dApN["/Matrix"] != null)
            {
                // /Matrix is an array of six numbers. Stripping its brackets and appending ' cm'
                // turns it into a content-stream operator that the context executes on top of the
                // translation set above.
                string matrix = dApN["/Matrix"];
                matrix = matrix.Substring(1, matrix.Length - 2).Trim();
                matrix += " cm";
                context.ExecuteCommand(matrix, false);
            }
            List<PDFObject> imageobjects = new List<PDFObject>();
            List<PDFObject> formobjects = new List<PDFObject>();
            List<string> cs = PDFContentStreamParser.getColorspaces(dApN, doc);
            if (cs == null)
            {
                cs = PDFContentStreamParser.getColorspaces(dict, doc);
            }

            // Collects the form and image XObjects referenced by the appearance dictionary; both
            // lists are handed to the parser.
            PDFContentStreamParser.buildimageformList(ref dApN, ref doc, out formobjects, out imageobjects);

            
            // Loads the same /N object number as a stream object for decoding. Its Id also names
            // every DIV written for this appearance.
            PDFObject sobject = doc.getObjectFromID(PDFUtils.IntParseFast(apN.Split(' ')[0]));
            
            MemoryStream cstream = new MemoryStream(PDFObjectDecoder.ByteDecoder(sobject, doc));
            List<PDFRenderingSnapshot> s_glyphlist = parse.parse(ref cstream, ref fonts, ref context, ref imageobjects, ref formobjects, ref cs, ref doc, true, processEmbeddedForm);
            cstream.Close();
            cstream = null;
            // After parsing only s_glyphlist is needed, so the helper lists, the context and the
            // parser are cleared and dropped before the HTML is built.
            imageobjects.Clear(); formobjects.Clear(); fonts.Clear();
            imageobjects = null; formobjects = null; fonts = null;
            context = null; parse = null;

            foreach (PDFRenderingSnapshot snap in s_glyphlist)
            {

                // All DIVs of one appearance carry the same id. getFontRotation is called with z
                // false because this DIV sets z-index:2 itself.
                result += "<DIV id=\"object" + sobject.Id + "\"" + "style=\""
                        + getFontRotation(snap.Start, snap, snap.End, false)
                        + "position:absolute;z-index:2;"
                        + getCoords(snap.End, snap, snap.Start)
                        + getFontSizeCSS(snap)
                        + getHTMLFontCSS(snap.Font)
                        + "\"" + "><nobr>";
                snap.Content = PDFUtils.replaceLowOrderASCII(snap.Content);
                result += PDFUtils.ToHTMLUnicode(snap.Content);
                result += "</nobr></DIV>" + "\r\n";
            }
            return result;
        }

        /// <summary>
        /// Builds HTML for the page's annotations in annots order. Stamps become an empty titled
        /// DIV plus their rendered appearance. Text, Line, Square, Circle, Polygon, PolyLine,
        /// Highlight, Underline, Squiggly and StrikeOut become a clickable 'Annotation' label with
        /// a hidden popup. Link annotations whose action has a /URI become a click target, and any
        /// other subtype adds nothing.
        /// </summary>
        private string ParseAnnotationCSS()
        {
            string result = "";
            foreach (PDFDictionary d in annots)
            {
                if (d.IsSubtype("/Stamp"))
                {
                    // Any one of the three annotation flags enables stamp output; this branch does
                    // not distinguish between them.
                    if (ExtractAnnotationTitles || ExtractAnnotations || ExtractAnnotationActions)
                    {
                        // /Rect is a bracketed array of four numbers with its corners in either
                        // order. The brackets are stripped and runs of spaces collapsed so Split
                        // returns the four tokens.
                        string rstring = d["/Rect"];
                        rstring = rstring.Substring(1, rstring.Length - 2).Trim();
                        while (rstring.IndexOf("  ") > -1)
                        {
                            rstring = rstring.Replace("  ", " ");
                        }
                        string[] r = rstring.Split(' ');
                        double x1 = 0, y1 = 0;
                        int width = 0, height = 0;
                        // Normalises the rectangle: x1 takes the smaller x minus boundingx0, and
                        // width takes the absolute difference scaled to pixels and rounded.
                        // Example: Rect [300 700 100 650] with boundingx0 0 and scale 1.5 gives x1
                        // 100 and width 300.
                        if (PDFUtils.FloatParse(r[0]) < PDFUtils.FloatParse(r[2]))
                        {
                            x1 = PDFUtils.FloatParse(r[0]) - boundingx0;
                            width = (int)Math.Round((PDFUtils.FloatParse(r[2]) - PDFUtils.FloatParse(r[0])) * coordinatescalex, 0);
                        }
                        else
                        {
                            x1 = PDFUtils.FloatParse(r[2]) - boundingx0;
                            width = (int)Math.Round((PDFUtils.FloatParse(r[0]) - PDFUtils.FloatParse(r[2])) * coordinatescalex, 0);
                        }
                        // Same for y: y1 takes the lower edge minus boundingy0, and height takes
                        // the scaled, rounded difference, here 75 for the example above.
                        if (PDFUtils.FloatParse(r[1]) < PDFUtils.FloatParse(r[3]))
                        {
                            y1 = PDFUtils.FloatParse(r[1]) - boundingy0;
                            height = (int)Math.Round((PDFUtils.FloatParse(r[3]) - PDFUtils.FloatParse(r[1])) * coordinatescaley, 0);
                        }
                        else
                        {
                            y1 = PDFUtils.FloatParse(r[3]) - boundingy0;
                            height = (int)Math.Round((PDFUtils.FloatParse(r[1]) - PDFUtils.FloatParse(r[3])) * coordinatescaley, 0);
                        }

                        // With page auto-rotation the corner is turned as a translation-only
                        // matrix through PageRotate with the original page size, so it lands where
                        // the rotated page shows it.
                        if (autoRotate)
                        {
                            PDFMatrix cm = new PDFMatrix();
                            cm[2][0] = x1;
                            cm[2][1] = y1;
                            cm = cm.PageRotate(OriginalWidth, OriginalHeight, AutoRotateAngle);
                            x1 = cm[2][0];
                            y1 = cm[2][1];
                        }
                        // Flips to a top-down axis: Height minus y1 measures from the top of the
                        // page.
                        y1 = Height - y1;
                        // Angles above 90 are rewritten as negative ones before adjustX and
                        // adjustY compute their offsets from the box size: 180 becomes -180 and
                        // 270 becomes -90.
                        int b = AutoRotateAngle;
                        if (b > 90) b -= 360;
                        double x = adjustX(b, width, height), hy = adjustY(b, width, height);
                        // Here y holds the CSS left and z the CSS top. Both are scaled page
                        // coordinates, with Shiftx or Shifty added before scaling and the rotation
                        // offsets added after; ExtraOffset applies only to the top. Example: scale
                        // 1, x1 100, Shiftx 0 and an adjustX of 0 give left 100.
                        int y = (int)Math.Round(coordinatescalex * (x1 + Shiftx) + x, 0), z = (int)Math.Round(coordinatescaley * (y1 + Shifty) + hy + ExtraOffset, 0);

                        // The stamp's DIV has no content and carries only a tooltip. Title and
                        // contents are decoded with StringReader, HTML-encoded and separated by a
                        // carriage return.
                        result += "<DIV style=\"position:absolute;z-index:3;" + getRotationCSS(AutoRotateAngle, width, height) + "left:" + y + "px;top:" + z + "px;width:" + width + "px;height:" + height + "px;\"";
                        result += " title=\"" + System.Net.WebUtility.HtmlEncode(doc.StringReader(d["/T"])) + "\r" + System.Net.WebUtility.HtmlEncode(doc.StringReader(d["/Contents"])) + "\"></DIV>";
                        // When the stamp has an appearance, it is also drawn. It is anchored at
                        // the raw r[0] and r[1] values, which are neither normalised nor shifted
                        // by the bounding origin, and they are passed as extray and then extrax.
                        if (d["/AP"] != null)
                        {
                            x1 = PDFUtils.FloatParse(r[0]);
                            y1 = PDFUtils.FloatParse(r[1]);

                            result += getAPNormalView(d, y1, x1);
                        }
                    }
                }
                else if (d.IsSubtype("/Text") || d.IsSubtype("/Line") || d.IsSubtype("/Square") || d.IsSubtype("/Circle") || d.IsSubtype("/Polygon") || d.IsSubtype("/PolyLine") || d.IsSubtype("/Highlight") || d.IsSubtype("/Underline") || d.IsSubtype("/Squiggly") || d.IsSubtype("/StrikeOut"))
                {
                    // All markup annotation types share this branch, and they produce output when
                    // any annotation flag is set.
                    if (ExtractAnnotationTitles || ExtractAnnotations || ExtractAnnotationActions)
                    {
                        string rstring = d["/Rect"];
                        rstring = rstring.Substring(1, rstring.Length - 2).Trim();
                        while (rstring.IndexOf("  ") > -1)
                        {
                            rstring = rstring.Replace("  ", " ");
                        }
                        string[] r = rstring.Split(' ');
                        double x1 = 0, y1 = 0;
                        int width2 = 0, height2 = 0;
                        // Unlike the other branches, x1 here takes the larger x, the rectangle's
                        // right edge, so the popup is positioned from that edge.
                        if (PDFUtils.FloatParse(r[0]) < PDFUtils.FloatParse(r[2]))
                        {
                            x1 = PDFUtils.FloatParse(r[2]) - boundingx0;
                            width2 = (int)Math.Round((PDFUtils.FloatParse(r[2]) - PDFUtils.FloatParse(r[0])) * coordinatescalex, 0);
                        }
                        else
                        {
                            x1 = PDFUtils.FloatParse(r[0]) - boundingx0;
                            width2 = (int)Math.Round((PDFUtils.FloatParse(r[0]) - PDFUtils.FloatParse(r[2])) * coordinatescalex, 0);
                        }
                        if (PDFUtils.FloatParse(r[1]) < PDFUtils.FloatParse(r[3]))
                        {
                            y1 = PDFUtils.FloatParse(r[1]) - boundingy0;
                            height2 = (int)Math.Round((PDFUtils.FloatParse(r[3]) - PDFUtils.FloatParse(r[1])) * coordinatescaley, 0);
                        }
                        else
                        {
                            y1 = PDFUtils.FloatParse(r[3]) - boundingy0;
                            height2 = (int)Math.Round((PDFUtils.FloatParse(r[1]) - PDFUtils.FloatParse(r[3])) * coordinatescaley, 0);
                        }

                        if (autoRotate)
                        {
                            PDFMatrix cm = new PDFMatrix();
                            cm[2][0] = x1;
                            cm[2][1] = y1;
                            cm = cm.PageRotate(OriginalWidth, OriginalHeight, AutoRotateAngle);
                            x1 = cm[2][0];
                            y1 = cm[2][1];
                        }
                        // Moves the popup anchor 200 page units left of the right edge. At scale 1
                        // and with no further offsets, the 197px-wide popup then ends 3px before
                        // that edge.
                        x1 -= 200;
                        y1 = Height - y1;
                        int b = AutoRotateAngle;
                        if (b > 90) b -= 360;
                        double x = adjustX(b, width2, height2), hy = adjustY(b, width2, height2);
                        int y = (int)Math.Round(coordinatescalex * (x1 + Shiftx) + x, 0), z = (int)Math.Round(coordinatescaley * (y1 + Shifty) + hy + ExtraOffset, 0);
                        // Contents and title are turned into HTML character references. CRLF, lone
                        // CR and LF are all normalised to LF and then to <br />, so the popup
                        // keeps the annotation's line breaks.
                        string contents = PDFUtils.ToHTMLUnicode(doc.StringReader(d["/Contents"]));
                        string title = PDFUtils.ToHTMLUnicode(doc.StringReader(d["/T"]));
                        // The element id joins 'annot' with the dictionary's /MyAdictId value;
                        // this id links the label's onclick to its popup.
                        string htmlid = "annot" + d["/MyAdictId"];
                        contents = contents.Replace("\r\n", "\n").Replace("\r", "\n").Replace("\n", "<br />");

                        // A small 'Annotation' link placed 130px right of the popup's left edge
                        // shows the hidden popup, and the popup's title link hides it again. Both
                        // handlers return false so the '#' href does not navigate.
                        result += "<DIV style=\"z-index:5;position:absolute;left:" + (y + 130) + "px;top:" + z + "px;\"><a href=\"#\" onclick=\"document.getElementById('" + htmlid + "').style.visibility='visible';return false;\">Annotation</a></DIV>";
                        result += "<DIV id=\"" + htmlid + "\"";
                        result += " style=\"overflow:auto;visibility:hidden;word-wrap:break-word;font-size:12px;border:1px solid black;background-color:white;z-index:5;position:absolute;left:" + y + "px;top:" + z + "px;width:197px;height:240;\">";
                        result += "<a href=\"#\" onclick=\"document.getElementById('" + htmlid + "').style.visibility='hidden';" +
                           "return false;\">" + title + "</a><br /><hr /><br />" + contents + "</DIV>";

                    }
                }
                else if (d.IsSubtype("/Link") && d["/Dest"] == null && d["/A"] != null)
                {
                    // Only links without /Dest and with an /A action reach this point. Output also
                    // needs ExtractLinkAnnotations and a /URI entry in the action; other actions
                    // produce nothing.
                    if (ExtractLinkAnnotations)
                    {
                        // /A is either inline (starting with <<) or an indirect reference resolved
                        // by its object number.
                        string adict = d["/A"];
                        PDFDictionary adictobj = null;
                        if (adict.StartsWith("<<"))
                        {
                            adictobj = new PDFDictionary(adict);
                        }
                        else
                        {
                            adictobj = doc.getDictionaryFromID(PDFUtils.IntParseFast(adict.Split(' ')[0]));
                        }
                        if (adictobj["/URI"] != null)
                        {
                            string rstring = d["/Rect"];
                            rstring = rstring.Substring(1, rstring.Length - 2).Trim();
                            while (rstring.IndexOf("  ") > -1)
                            {
                                rstring = rstring.Replace("  ", " ");
                            }
                            string[] r = rstring.Split(' ');
                            double x1 = 0, y1 = 0;
                            int width = 0, height = 0;
                            if (PDFUtils.FloatParse(r[0]) < PDFUtils.FloatParse(r[2]))
                            {
                                x1 = PDFUtils.FloatParse(r[0]) - boundingx0;
                                width = (int)Math.Round((PDFUtils.FloatParse(r[2]) - PDFUtils.FloatParse(r[0])) * coordinatescalex, 0);
                            }
                            else
                            {
                                x1 = PDFUtils.FloatParse(r[2]) - boundingx0;
                                width = (int)Math.Round((PDFUtils.FloatParse(r[0]) - PDFUtils.FloatParse(r[2])) * coordinatescalex, 0);
                            }
                            if (PDFUtils.FloatParse(r[1]) < PDFUtils.FloatParse(r[3]))
                            {
                                y1 = PDFUtils.FloatParse(r[1]) - boundingy0;
                                height = (int)Math.Round((PDFUtils.FloatParse(r[3]) - PDFUtils.FloatParse(r[1])) * coordinatescaley, 0);
                            }
                            else
                            {
                                y1 = PDFUtils.FloatParse(r[3]) - boundingy0;
                                height = (int)Math.Round((PDFUtils.FloatParse(r[1]) - PDFUtils.FloatParse(r[3])) * coordinatescaley, 0);
                            }

                            if (autoRotate)
                            {
                                PDFMatrix cm = new PDFMatrix();
                                cm[2][0] = x1;
                                cm[2][1] = y1;
                                cm = cm.PageRotate(OriginalWidth, OriginalHeight, AutoRotateAngle);
                                x1 = cm[2][0];
                                y1 = cm[2][1];
                            }
                            y1 = Height - y1;
                            int b = AutoRotateAngle;
                            if (b > 90) b -= 360;
                            double x = adjustX(b, width, height), hy = adjustY(b, width, height);
                            int y = (int)Math.Round(coordinatescalex * (x1 + Shiftx) + x, 0), z = (int)Math.Round(coordinatescaley * (y1 + Shifty) + hy + ExtraOffset, 0);

                            // Link DIVs use z-index 2, below stamps and form inputs at 3 and
                            // markup popups at 5.
                            result += "<DIV style=\"position:absolute;z-index:2;" + getRotationCSS(AutoRotateAngle, width, height) + "left:" + y + "px;top:" + z + "px;width:" + width + "px;height:" + height + "px;\"";
                            // A null URI string becomes empty, so both IsScriptUri and the title
                            // receive ''.
                            string uri = doc.StringReader(adictobj["/URI"]) ?? "";
                            result += " title=\"" + System.Net.WebUtility.HtmlEncode(PDFUtils.ToHTMLUnicode(uri)) + "\"";
                            // The title is always written, but the onclick is only added when the
                            // URI's scheme is not javascript, vbscript or data. The URI is then
                            // passed through ToScriptString so it sits inside the single-quoted
                            // script string.
                            if (!IsScriptUri(uri))
                            {
                                result += " onclick=\"document.location='" + ToScriptString(uri) + "';\"";
                            }
                            result += "></DIV>";
                        }
                    }
                }
                // Each annotation's markup is closed with CRLF unless the string already ends that
                // way. The check runs on the whole accumulated result, so annotations that add
                // nothing do not add blank lines.
                if (result.Length > 0 && !PDFUtils.EndsWithCRLF(result))
                {
                    result += "\r\n";
                }
            }
            return result;
        }

        /// <summary>
        /// Builds HTML form controls from Widget annotations, choosing the element by field type.
        /// /Ch gives a select, /Tx a textarea, and /Btn a button input when the pushbutton flag is
        /// set or a checkbox otherwise. Widgets without /FT are resolved through /Parent: a parent
        /// of type /Tx gives a textarea and a parent with the radio flag gives a radio input. Each
        /// control gets the same rectangle normalisation, optional page rotation, flip and scaling
        /// as annotations, and a CRLF is ensured after each widget.
        /// </summary>
        private string ParseControlCSS()
        {
            string result = "";

            foreach (PDFDictionary d in annots)
            {
                if (d.IsSubtype("/Widget"))
                {
                    #region combobox, dropdownbox
                    if (d["/FT"] != null)
                    {
                        if (d["/FT"] == "/Ch")
                        {
                            List<string> items = new List<string>();
                            if (d["/Opt"] != null)
                            {
                                // /Opt is either an inline array or a reference whose expanded
                                // text is scanned instead. The scanner below picks every
                                // parenthesised string out of that text.
                                string opt = d["/Opt"];
                                if (!PDFUtils.StartsWith(opt, '['))
                                {
                                    opt = doc.ExpandObject(PDFUtils.IntParseFast(opt.Split(' ')[0]));
                                }
                                // p marks being inside a string and pt collects its raw text. A
                                // backslash copies itself and the next character, so an escaped
                                // ')' does not end the item, and the escapes are left for
                                // StringReader to decode. Example: [(A\)B)(C)] yields the items
                                // A\)B and C.
                                bool p = false; string pt = "";

                                for (int i = 0; i < opt.Length; i++)
                                {
                                    char c = opt[i];
                                    if (!p && c == '(')
                                    {
                                        p = true;
                                    }
                                    else if (p)
                                    {
                                        if (c == ')')
                                        {
                                            items.Add(pt); pt = ""; p = false;
                                        }
                                        else if (c == '\\')
                                        {
                                            pt += c; pt += opt[i + 1]; i++;
                                        }
                                        else
                                        {
                                            pt += c;
                                        }
                                    }
                                }
                            }

                            // Each item is wrapped in parentheses again so that StringReader
                            // decodes it as a PDF literal string.
                            string[] itemsstr = new string[items.Count];
                            for (int i = 0; i < items.Count; i++)
                            {
                                itemsstr[i] = doc.StringReader("(" + items[i] + ")");
                            }

                            // Options are parsed even when no combobox flag is set, but the select
                            // is written only when one is.
                            if (ExtractComboboxValues || ExtractCombobox || ExtractComboboxActions)
                            {
                                string rstring = d["/Rect"];
                                rstring = rstring.Substring(1, rstring.Length - 2).Trim();
                                while (rstring.IndexOf("  ") > -1)
                                {
                                    rstring = rstring.Replace("  ", " ");
                                }
                                string[] r = rstring.Split(' ');
                                double x1 = 0, y1 = 0;
                                int width = 0, height = 0;
                                if (PDFUtils.FloatParse(r[0]) < PDFUtils.FloatParse(r[2]))
                                {
                                    x1 = PDFUtils.FloatParse(r[0]) - boundingx0;
                                    width = (int)Math.Round((PDFUtils.FloatParse(r[2]) - PDFUtils.FloatParse(r[0])) * coordinatescalex, 0);
                                }
                                else
                                {
                                    x1 = PDFUtils.FloatParse(r[2]) - boundingx0;
                                    width = (int)Math.Round((PDFUtils.FloatParse(r[0]) - PDFUtils.FloatParse(r[2])) * coordinatescalex, 0);
                                }
                                if (PDFUtils.FloatParse(r[1]) < PDFUtils.FloatParse(r[3]))
                                {
                                    y1 = PDFUtils.FloatParse(r[1]) - boundingy0;
                                    height = (int)Math.Round((PDFUtils.FloatParse(r[3]) - PDFUtils.FloatParse(r[1])) * coordinatescaley, 0);
                                }
                                else
                                {
                                    y1 = PDFUtils.FloatParse(r[3]) - boundingy0;
                                    height = (int)Math.Round((PDFUtils.FloatParse(r[1]) - PDFUtils.FloatParse(r[3])) * coordinatescaley, 0);
                                }

                                if (autoRotate)
                                {
                                    PDFMatrix cm = new PDFMatrix();
                                    cm[2][0] = x1;
                                    cm[2][1] = y1;
                                    cm = cm.PageRotate(OriginalWidth, OriginalHeight, AutoRotateAngle);
                                    x1 = cm[2][0];
                                    y1 = cm[2][1];
                                }
                                y1 = Height - y1;
                                int b = AutoRotateAngle;
                                if (b > 90) b -= 360;
                                double x = adjustX(b, width, height), hy = adjustY(b, width, height);
                                int y = (int)Math.Round(coordinatescalex * (x1 + Shiftx) + x, 0), z = (int)Math.Round(coordinatescaley * (y1 + Shifty) + hy + ExtraOffset, 0);
                                // The font size is the box height minus 5, but any value above 12
                                // times fontscale is replaced by 10 times fontscale. Example with
                                // fontscale 1: height 30 gives 10, height 16 gives 11 and height
                                // 15 gives 10.
                                int fonth = (int)(height - 5); if (fonth > 12 * fontscale) { fonth = (int)(10 * fontscale); }
                                // The select's name is the field's /T, decoded with StringReader
                                // and HTML-encoded.
                                result += "<select style=\"position:absolute;z-index:5;font-size:" + fonth + "px;" + getRotationCSS(AutoRotateAngle, width, height) + "left:" + y + "px;top:" + z + "px;"
                                    + "font-size:" + fonth + "px;width:" + width + "px;height:" + height + "px;\" name=\"" + System.Net.WebUtility.HtmlEncode(doc.StringReader(d["/T"])) + "\">\r\n";

                                // /V is read after /DV, so the current value wins over the default
                                // when both exist.
                                string selected = "";
                                if (d["/DV"] != null)
                                {
                                    selected = PDFUtils.ToHTMLUnicode(doc.StringReader(d["/DV"]));
                                }
                                if (d["/V"] != null)
                                {
                                    selected = PDFUtils.ToHTMLUnicode(doc.StringReader(d["/V"]));
                                }
                                List<int> selectedindex = new List<int>();
                                // /I holds the selected option indices, as an inline array or a
                                // reference. After stripping the brackets and collapsing spaces,
                                // each token is parsed as an integer.
                                if (d["/I"] != null)
                                {
                                    string indexes = d["/I"];
                                    if (!PDFUtils.StartsWith(indexes, '['))
                                    {
                                        indexes = doc.ExpandObject(PDFUtils.IntParseFast(indexes.Split(' ')[0]));
                                    }
                                    indexes = indexes.Substring(1, indexes.Length - 2).Trim();
                                    while (indexes.IndexOf("  ") > -1)
                                    {
                                        indexes = indexes.Replace("  ", " ");
                                    }
                                    foreach (string st in indexes.Split(' '))
                                    {
                                        selectedindex.Add(PDFUtils.IntParseFast(st));
                                    }
                                }
                                // Index selection takes priority: when /I lists any index, options
                                // are marked by position and the value comparison below is not
                                // used. Example: /I [1] with options A, B and C marks B.
                                if (selectedindex.Count > 0)
                                {
                                    int c = 0;
                                    foreach (string s in itemsstr)
                                    {
                                        result += "  <option style=\"font-size:" + fonth + "px;\"";
                                        if (selectedindex.Contains(c))
                                        {
                                            result += " selected";
                                        }
                                        result += " value=\"" + System.Net.WebUtility.HtmlEncode(s) + "\">" + System.Net.WebUtility.HtmlEncode(s) + "</option>\r\n";
                                        c++;
                                    }
                                }
                                else
                                {
                                    // Without indices, every option whose text equals the /V or
                                    // /DV value is marked, so repeated equal options are all
                                    // marked.
                                    foreach (string s in itemsstr)
                                    {
                                        result += "  <option style=\"font-size:" + fonth + "px;\"";
                                        if (s == selected)
                                        {
                                            result += " selected";
                                        }
                                        result += " value=\"" + System.Net.WebUtility.HtmlEncode(s) + "\">" + System.Net.WebUtility.HtmlEncode(s) + "</option>\r\n";
                                    }
                                }
                                result += "</select></DIV>\r\n";
                            }
                        }
                        #endregion

                        #region textbox,textfield,editbox
                        else if (d["/FT"] == "/Tx")
                        {
                            // For text fields the box is placed like the other controls, and a
                            // textarea holds /DV when it is non-blank, otherwise /V, otherwise
                            // nothing.
                            if (ExtractEditBoxes || ExtractEditBoxValues || ExtractEditBoxActions)
                            {
                                string rstring = d["/Rect"];
                                rstring = rstring.Substring(1, rstring.Length - 2).Trim();
                                while (rstring.IndexOf("  ") > -1)
                                {
                                    rstring = rstring.Replace("  ", " ");
                                }
                                string[] r = rstring.Split(' ');
                                double x1 = 0, y1 = 0;
                                int width = 0, height = 0;
                                if (PDFUtils.FloatParse(r[0]) < PDFUtils.FloatParse(r[2]))
                                {
                                    x1 = PDFUtils.FloatParse(r[0]) - boundingx0;
                                    width = (int)Math.Round((PDFUtils.FloatParse(r[2]) - PDFUtils.FloatParse(r[0])) * coordinatescalex, 0);
                                }
                                else
                                {
                                    x1 = PDFUtils.FloatParse(r[2]) - boundingx0;
                                    width = (int)Math.Round((PDFUtils.FloatParse(r[0]) - PDFUtils.FloatParse(r[2])) * coordinatescalex, 0);
                                }
                                if (PDFUtils.FloatParse(r[1]) < PDFUtils.FloatParse(r[3]))
                                {
                                    y1 = PDFUtils.FloatParse(r[1]) - boundingy0;
                                    height = (int)Math.Round((PDFUtils.FloatParse(r[3]) - PDFUtils.FloatParse(r[1])) * coordinatescaley, 0);
                                }
                                else
                                {
                                    y1 = PDFUtils.FloatParse(r[3]) - boundingy0;
                                    height = (int)Math.Round((PDFUtils.FloatParse(r[1]) - PDFUtils.FloatParse(r[3])) * coordinatescaley, 0);
                                }

                                if (autoRotate)
                                {
                                    PDFMatrix cm = new PDFMatrix();
                                    cm[2][0] = x1;
                                    cm[2][1] = y1;
                                    cm = cm.PageRotate(OriginalWidth, OriginalHeight, AutoRotateAngle);
                                    x1 = cm[2][0];
                                    y1 = cm[2][1];
                                }
                                y1 = Height - y1;
                                int b = AutoRotateAngle;
                                if (b > 90) b -= 360;
                                double x = adjustX(b, width, height), hy = adjustY(b, width, height);
                                int y = (int)Math.Round(coordinatescalex * (x1 + Shiftx) + x, 0), z = (int)Math.Round(coordinatescaley * (y1 + Shifty) + hy + ExtraOffset, 0);
                                int fonth = (int)(height - 5); if (fonth > 12 * fontscale) { fonth = (int)(10 * fontscale); }
                                result += "<textarea style=\"position:absolute;z-index:3;" + getRotationCSS(AutoRotateAngle, width, height) + "font-size:" + fonth + "px;"
                                    + "left:" + y + "px;top:" + z + "px;width:" + width + "px;height:" + height + "px;\" name=\"" + System.Net.WebUtility.HtmlEncode(doc.StringReader(d["/T"])) + "\">";
                                // A whitespace-only /DV also falls back to /V, and a missing /V
                                // ends as an empty string before HTML encoding.
                                string ff = doc.StringReader(d["/DV"]);
                                if (ff == null || ff.Trim().Length == 0)
                                {
                                    ff = doc.StringReader(d["/V"]);
                                }
                                if (ff == null)
                                {
                                    ff = "";
                                }
                                result += System.Net.WebUtility.HtmlEncode(ff) + "</textarea>";
                            }
                        }
                        #endregion

                        #region button,pushbutton
                        else if (d["/FT"] == "/Btn")
                        {
                            // 65536 is the pushbutton bit of the PDF field flags. Any other
                            // button, including one without /Ff, is treated as a checkbox below.
                            if (d["/Ff"] != null && (PDFUtils.IntParseFast(d["/Ff"]) & 65536) != 0)
                            {
                                // /MK is parsed as an inline dictionary, and its /CA caption
                                // becomes the button label. With no /MK, null is passed to
                                // StringReader for the value.
                                PDFDictionary mker = d["/MK"] != null ? new PDFDictionary(d["/MK"]) : null;
                                if (ExtractButtons || ExtractButtonValues || ExtractButtonActions)
                                {
                                    string rstring = d["/Rect"];
                                    rstring = rstring.Substring(1, rstring.Length - 2).Trim();
                                    while (rstring.IndexOf("  ") > -1)
                                    {
                                        rstring = rstring.Replace("  ", " ");
                                    }
                                    string[] r = rstring.Split(' ');
                                    double x1 = 0, y1 = 0;
                                    int width = 0, height = 0;
                                    if (PDFUtils.FloatParse(r[0]) < PDFUtils.FloatParse(r[2]))
                                    {
                                        x1 = PDFUtils.FloatParse(r[0]) - boundingx0;
                                        width = (int)Math.Round((PDFUtils.FloatParse(r[2]) - PDFUtils.FloatParse(r[0])) * coordinatescalex, 0);
                                    }
                                    else
                                    {
                                        x1 = PDFUtils.FloatParse(r[2]) - boundingx0;
                                        width = (int)Math.Round((PDFUtils.FloatParse(r[0]) - PDFUtils.FloatParse(r[2])) * coordinatescalex, 0);
                                    }
                                    if (PDFUtils.FloatParse(r[1]) < PDFUtils.FloatParse(r[3]))
                                    {
                                        y1 = PDFUtils.FloatParse(r[1]) - boundingy0;
                                        height = (int)Math.Round((PDFUtils.FloatParse(r[3]) - PDFUtils.FloatParse(r[1])) * coordinatescaley, 0);
                                    }
                                    else
                                    {
                                        y1 = PDFUtils.FloatParse(r[3]) - boundingy0;
                                        height = (int)Math.Round((PDFUtils.FloatParse(r[1]) - PDFUtils.FloatParse(r[3])) * coordinatescaley, 0);
                                    }

                                    if (autoRotate)
                                    {
                                        PDFMatrix cm = new PDFMatrix();
                                        cm[2][0] = x1;
                                        cm[2][1] = y1;
                                        cm = cm.PageRotate(OriginalWidth, OriginalHeight, AutoRotateAngle);
                                        x1 = cm[2][0];
                                        y1 = cm[2][1];
                                    }
                                    y1 = Height - y1;
                                    int b = AutoRotateAngle;
                                    if (b > 90) b -= 360;
                                    double x = adjustX(b, width, height), hy = adjustY(b, width, height);
                                    int y = (int)Math.Round(coordinatescalex * (x1 + Shiftx) + x, 0), z = (int)Math.Round(coordinatescaley * (y1 + Shifty) + hy + ExtraOffset, 0);
                                    // Buttons use the height minus 6, and any value above 10 times
                                    // fontscale is capped to 10 times fontscale. Example with
                                    // fontscale 1: height 20 gives 10 and height 14 gives 8.
                                    int fonth = height - 6; if (fonth > 10 * fontscale) { fonth = (int)(10 * fontscale); }
                                    result += "<input style=\"position:absolute;z-index:3;" + getRotationCSS(AutoRotateAngle, width, height) + "font-size:" + fonth + "px;"
                                    + "left:" + y + "px;top:" + z + "px;width:" + width + "px;height:" + height + "px;\" name=\"" + System.Net.WebUtility.HtmlEncode(doc.StringReader(d["/T"])) + "\" type=\"button\" value=\"" + System.Net.WebUtility.HtmlEncode(doc.StringReader(mker != null ? mker["/CA"] : null)) + "\"/>";
                                }
                            }
                            else if (ExtractCheckBoxes || ExtractCheckBoxValues || ExtractCheckBoxActions)
                            {
                                string rstring = d["/Rect"];
                                rstring = rstring.Substring(1, rstring.Length - 2).Trim();
                                while (rstring.IndexOf("  ") > -1)
                                {
                                    rstring = rstring.Replace("  ", " ");
                                }
                                string[] r = rstring.Split(' ');
                                double x1 = 0, y1 = 0;
                                int width = 0, height = 0;
                                if (PDFUtils.FloatParse(r[0]) < PDFUtils.FloatParse(r[2]))
                                {
                                    x1 = PDFUtils.FloatParse(r[0]) - boundingx0;
                                    width = (int)Math.Round((PDFUtils.FloatParse(r[2]) - PDFUtils.FloatParse(r[0])) * coordinatescalex, 0);
                                }
                                else
                                {
                                    x1 = PDFUtils.FloatParse(r[2]) - boundingx0;
                                    width = (int)Math.Round((PDFUtils.FloatParse(r[0]) - PDFUtils.FloatParse(r[2])) * coordinatescalex, 0);
                                }
                                if (PDFUtils.FloatParse(r[1]) < PDFUtils.FloatParse(r[3]))
                                {
                                    y1 = PDFUtils.FloatParse(r[1]) - boundingy0;
                                    height = (int)Math.Round((PDFUtils.FloatParse(r[3]) - PDFUtils.FloatParse(r[1])) * coordinatescaley, 0);
                                }
                                else
                                {
                                    y1 = PDFUtils.FloatParse(r[3]) - boundingy0;
                                    height = (int)Math.Round((PDFUtils.FloatParse(r[1]) - PDFUtils.FloatParse(r[3])) * coordinatescaley, 0);
                                }

                                if (autoRotate)
                                {
                                    PDFMatrix cm = new PDFMatrix();
                                    cm[2][0] = x1;
                                    cm[2][1] = y1;
                                    cm = cm.PageRotate(OriginalWidth, OriginalHeight, AutoRotateAngle);
                                    x1 = cm[2][0];
                                    y1 = cm[2][1];
                                }
                                y1 = Height - y1;
                                int b = AutoRotateAngle;
                                if (b > 90) b -= 360;
                                double x = adjustX(b, width, height), hy = adjustY(b, width, height);
                                int y = (int)Math.Round(coordinatescalex * (x1 + Shiftx) + x, 0), z = (int)Math.Round(coordinatescaley * (y1 + Shifty) + hy + ExtraOffset, 0);
                                // Checkboxes get no CSS width and are moved 2px left. The
                                // rectangle width still feeds getRotationCSS and adjustX.
                                result += "<input style=\"position:absolute;z-index:3;" + getRotationCSS(AutoRotateAngle, width, height)
                                    + "left:" + (y - 2) + "px;top:" + z + "px;height:" + height + "px;";
                                result += "\" name=\"" + System.Net.WebUtility.HtmlEncode(doc.StringReader(d["/T"])) + "\" type=\"checkbox\"";
                                // The box is checked when the appearance state /AS or the value /V
                                // exists and holds anything other than /Off.
                                if ((d["/AS"] != null && d["/AS"] != "/Off") || (d["/V"] != null && d["/V"] != "/Off"))
                                {
                                    result += " checked=\"true\"";
                                }
                                result += "/>";
                            }
                        }
                        #endregion
                    }
                    else if (d["/Parent"] != null)
                    {
                        // Widgets without /FT take their type from the parent field. Only the
                        // first token of /Parent, the object number, is used to load it.
                        string parent = d["/Parent"];
                        parent = parent.Split(' ')[0];
                        PDFDictionary parentdict = doc.getDictionaryFromID(PDFUtils.IntParseFast(parent));
                        #region textbox,textfield,editbox
                        // The textarea takes its name, default and value from the parent field
                        // rather than from the widget.
                        if (parentdict["/FT"] == "/Tx")
                        {
                            if (ExtractEditBoxes || ExtractEditBoxValues || ExtractEditBoxActions)
                            {
                                string rstring = d["/Rect"];
                                rstring = rstring.Substring(1, rstring.Length - 2).Trim();
                                while (rstring.IndexOf("  ") > -1)
                                {
                                    rstring = rstring.Replace("  ", " ");
                                }
                                string[] r = rstring.Split(' ');
                                double x1 = 0, y1 = 0;
                                int width = 0, height = 0;
                                if (PDFUtils.FloatParse(r[0]) < PDFUtils.FloatParse(r[2]))
                                {
                                    x1 = PDFUtils.FloatParse(r[0]) - boundingx0;
                                    width = (int)Math.Round((PDFUtils.FloatParse(r[2]) - PDFUtils.FloatParse(r[0])) * coordinatescalex, 0);
                                }
                                else
                                {
                                    x1 = PDFUtils.FloatParse(r[2]) - boundingx0;
                                    width = (int)Math.Round((PDFUtils.FloatParse(r[0]) - PDFUtils.FloatParse(r[2])) * coordinatescalex, 0);
                                }
                                if (PDFUtils.FloatParse(r[1]) < PDFUtils.FloatParse(r[3]))
                                {
                                    y1 = PDFUtils.FloatParse(r[1]) - boundingy0;
                                    height = (int)Math.Round((PDFUtils.FloatParse(r[3]) - PDFUtils.FloatParse(r[1])) * coordinatescaley, 0);
                                }
                                else
                                {
                                    y1 = PDFUtils.FloatParse(r[3]) - boundingy0;
                                    height = (int)Math.Round((PDFUtils.FloatParse(r[1]) - PDFUtils.FloatParse(r[3])) * coordinatescaley, 0);
                                }

                                if (autoRotate)
                                {
                                    PDFMatrix cm = new PDFMatrix();
                                    cm[2][0] = x1;
                                    cm[2][1] = y1;
                                    cm = cm.PageRotate(OriginalWidth, OriginalHeight, AutoRotateAngle);
                                    x1 = cm[2][0];
                                    y1 = cm[2][1];
                                }
                                y1 = Height - y1;
                                int b = AutoRotateAngle;
                                if (b > 90) b -= 360;
                                double x = adjustX(b, width, height), hy = adjustY(b, width, height);
                                int y = (int)Math.Round(coordinatescalex * (x1 + Shiftx) + x, 0), z = (int)Math.Round(coordinatescaley * (y1 + Shifty) + hy + ExtraOffset, 0);
                                int fonth = (int)(height - 5); if (fonth > 12 * fontscale) { fonth = (int)(10 * fontscale); }
                                result += "<textarea style=\"position:absolute;z-index:3;" + getRotationCSS(AutoRotateAngle, width, height) + "font-size:" + fonth + "px;"
                                    + "left:" + y + "px;top:" + z + "px;width:" + width + "px;height:" + height + "px;\" name=\"" + System.Net.WebUtility.HtmlEncode(doc.StringReader(parentdict["/T"])) + "\">";
                                string ff = doc.StringReader(parentdict["/DV"]);
                                if (ff == null || ff.Trim().Length == 0)
                                {
                                    ff = doc.StringReader(parentdict["/V"]);
                                }
                                if (ff == null)
                                {
                                    ff = "";
                                }
                                result += System.Net.WebUtility.HtmlEncode(ff) + "</textarea>";
                            }
                        }
                        #endregion
                        #region radiobutton
                        else if (parentdict["/Ff"] != null && (PDFUtils.IntParseFast(parentdict["/Ff"]) & 32768) != 0)
                        {
                            // 32768 is the radio bit of the parent's field flags, and each kid
                            // widget becomes one radio input.
                            if (ExtractRadios || ExtractRadioValues || ExtractRadioActions)
                            {
                                string rstring = d["/Rect"];
                                rstring = rstring.Substring(1, rstring.Length - 2).Trim();
                                while (rstring.IndexOf("  ") > -1)
                                {
                                    rstring = rstring.Replace("  ", " ");
                                }
                                string[] r = rstring.Split(' ');
                                double x1 = 0, y1 = 0;
                                int width = 0, height = 0;
                                if (PDFUtils.FloatParse(r[0]) < PDFUtils.FloatParse(r[2]))
                                {
                                    x1 = PDFUtils.FloatParse(r[0]) - boundingx0;
                                    width = (int)Math.Round((PDFUtils.FloatParse(r[2]) - PDFUtils.FloatParse(r[0])) * coordinatescalex, 0);
                                }
                                else
                                {
                                    x1 = PDFUtils.FloatParse(r[2]) - boundingx0;
                                    width = (int)Math.Round((PDFUtils.FloatParse(r[0]) - PDFUtils.FloatParse(r[2])) * coordinatescalex, 0);
                                }
                                if (PDFUtils.FloatParse(r[1]) < PDFUtils.FloatParse(r[3]))
                                {
                                    y1 = PDFUtils.FloatParse(r[1]) - boundingy0;
                                    height = (int)Math.Round((PDFUtils.FloatParse(r[3]) - PDFUtils.FloatParse(r[1])) * coordinatescaley, 0);
                                }
                                else
                                {
                                    y1 = PDFUtils.FloatParse(r[3]) - boundingy0;
                                    height = (int)Math.Round((PDFUtils.FloatParse(r[1]) - PDFUtils.FloatParse(r[3])) * coordinatescaley, 0);
                                }

                                if (autoRotate)
                                {
                                    PDFMatrix cm = new PDFMatrix();
                                    cm[2][0] = x1;
                                    cm[2][1] = y1;
                                    cm = cm.PageRotate(OriginalWidth, OriginalHeight, AutoRotateAngle);
                                    x1 = cm[2][0];
                                    y1 = cm[2][1];
                                }
                                y1 = Height - y1;

                                int b = AutoRotateAngle;
                                if (b > 90) b -= 360;
                                double x = adjustX(b, width, height), hy = adjustY(b, width, height);
                                int y = (int)Math.Round(coordinatescalex * (x1 + Shiftx) + x, 0), z = (int)Math.Round(coordinatescaley * (y1 + Shifty) + hy + ExtraOffset, 0);

                                result += "<input style=\"position:absolute;z-index:3;" + getRotationCSS(AutoRotateAngle, width, height)
                                    + "left:" + (y - 4) + "px;top:" + z + "px;height:" + height + "px;";
                                // All kids of one parent share the name 'parentobject' plus the
                                // parent's object number, which makes the browser treat them as
                                // one radio group.
                                result += "\" name=\"parentobject" + System.Net.WebUtility.HtmlEncode(parent) + "\" type=\"radio\"";
                                if ((d["/AS"] != null && d["/AS"] != "/Off") || (d["/V"] != null && d["/V"] != "/Off"))
                                {
                                    result += " checked=\"true\"";
                                }
                                result += "/>";
                            }
                        }
                        #endregion
                    }
                }
                if (result.Length > 0 && !PDFUtils.EndsWithCRLF(result))
                {
                    result += "\r\n";
                }
            }
            return result;
        }

        /// <summary>
        /// Produces the page's text as a single HTML TABLE with no border or padding. The bottom is
        /// computed from Height and passed to ParseWordHtml with left 0 and start index 0.
        /// Annotations and controls are not part of this string; they come from ParseAnnotations.
        /// </summary>
        public string Parse()
        {
            StringBuilder sb = new StringBuilder();
            int left = 0;
            int bottom = PDFUtils.PDFCoordinateRound(coordinatescaley * ((Height)));

            StringBuilder t = ParseWordHtml(0, bottom, left);
            sb.Append("<TABLE border = '0' cellpadding='0' cellspacing='0'>");
            sb.Append(t);
            sb.Append("</TABLE>");
            t = null;
            return sb.ToString();
        }

        bool hasNextP(string s)
        {
            // True only when both an opening '<P' and a closing '</P>' appear; their order is not
            // checked.
            return (s.IndexOf("<P") > -1 && s.IndexOf("</P>") > -1);
        }
        /// <summary>
        /// Reports whether the next P block is on the same line, which requires its parsed top to
        /// equal topcheck exactly. A one-pixel difference therefore starts a new line.
        /// </summary>
        bool samelineNextP(string s, int topcheck)
        {
            if (!hasNextP(s))    //no next P object
                return false;
            int top = 0, left = 0; string thisp = "";
            string s2 = s;
            getNextP(s2, out top, out left, out thisp);
            return (top == topcheck);
        }

        /// <summary>
        /// Cuts the first '&lt;P ... &lt;/P&gt;' block followed by CRLF out of s and returns the
        /// text after it. top and left are parsed from the block's first 'top:' and 'left:' values,
        /// each ending at 'px;'. thisp becomes the inner HTML: the text after the first '&gt;',
        /// without a leading CRLF and without the closing tag. The closing tag must be followed by
        /// CRLF to be found.
        /// </summary>
        string getNextP(string s, out int top, out int left, out string thisp)
        {
            thisp = s.Substring(s.IndexOf("<P"));
            thisp = thisp.Substring(0, thisp.IndexOf("</P>\r\n") + 6);
            s = s.Substring(s.IndexOf("</P>\r\n") + 6);

            string number = thisp.Substring(thisp.IndexOf("top:") + 4);
            number = number.Substring(0, number.IndexOf("px;"));
            top = PDFUtils.IntParseFast(number);
            number = thisp.Substring(thisp.IndexOf("left:") + 5);
            number = number.Substring(0, number.IndexOf("px;"));
            left = PDFUtils.IntParseFast(number);
            thisp = thisp.Substring(thisp.IndexOf(">") + 1);
            if (thisp.StartsWith("\r\n"))
            {
                thisp = thisp.Substring(2);
            }
            thisp = thisp.Substring(0, thisp.IndexOf("</P>\r\n"));
            return s;
        }

        /// <summary>
        /// When s contains a SPAN, it tests the text after the last '&lt;/SPAN&gt;' with CRLFs
        /// removed and whitespace trimmed; otherwise s itself must be non-empty. Example:
        /// '&lt;SPAN&gt;a&lt;/SPAN&gt; tail' leaves 'tail' and returns true, and
        /// '&lt;SPAN&gt;a&lt;/SPAN&gt;' followed by CRLF and a space returns false.
        /// </summary>
        bool hasContent(string s)
        {
            if (s.IndexOf("<SPAN") > -1)
            {
                s = s.Substring(s.IndexOf(">") + 1);
                s = s.Substring(s.LastIndexOf("</SPAN>") + 7);
                s = s.Replace("\r\n", "");
                s = s.Trim();
            }
            return (s != string.Empty);
        }

        /// <summary>
        /// Lays out P blocks as nested tables, one outer row per visual line. The first P of a line
        /// opens an inner table with a spacer cell as wide as its left. Each following P on the
        /// same top closes the previous cell with a width equal to the gap between their lefts. The
        /// last P gets an unsized cell and closes the row. Example: Ps at lefts 10, 60 and 150 give
        /// a spacer of 10, cells of width 50 and 90, then a final cell.
        /// </summary>
        StringBuilder tableize(StringBuilder sb)
        {
            string s = sb.ToString();
            string result = "<tr><td>\r\n";
            string thisp = ""; string thispnext = "";
            int thispleft = 0, thispnextleft = 0, topcheck = 0, topchecknext = 0;
            bool started = false;
            while (s.IndexOf("<P") > -1)
            {
                if (!started)
                {
                    s = getNextP(s, out topcheck, out thispleft, out thisp);
                    result += "<table border=\"0\"><tr><td width=\"" + thispleft + "\"></td>";
                }
                // started also means 'the line continues'. When it is false, the next iteration
                // opens a fresh inner table for a new line.
                started = samelineNextP(s, topcheck);
                if (!started)
                {
                    result += "<td>\r\n";
                    result += thisp;
                    result += "</td></tr></table></td></tr><tr><td>\r\n";
                }
                else
                {
                    s = getNextP(s, out topchecknext, out thispnextleft, out thispnext);
                    // The cell holding the current P is as wide as the distance to the next P's
                    // left, so P blocks on the same line keep their horizontal spacing.
                    result += "<td width=\"" + (thispnextleft - thispleft) + "\">";
                    result += thisp;
                    result += "</td>";
                    thispleft = thispnextleft;
                    thisp = thispnext;
                    topcheck = topchecknext;
                }
            }
            // Closes the outer row opened before the loop or by the last line break. Input with no
            // P yields a single empty row.
            result += "</td></tr>\r\n";
            return new StringBuilder(result);
        }
        /// <summary>
        /// Inserts de before the first entry with a larger top, which keeps the list ascending by
        /// top, and equal tops keep insertion order. Example: for tops [10, 20, 20], adding 20
        /// appends at index 3 and adding 15 inserts at index 1.
        /// </summary>
        void sortedAdd(ArrayList list, DictionaryEntry de)
        {
            int top = (int)de.Value;
            for (int i = 0; i < list.Count; i++)
            {
                if (top < (int)((DictionaryEntry)list[i]).Value)
                {
                    list.Insert(i, de);
                    return;
                }
            }
            list.Add(de);
        }
        /// <summary>
        /// Sorts the P and DIV blocks of sb by their top value and keeps the text before the first
        /// block and after the last one in place. Each pass takes the earliest opening tag, cuts up
        /// to its matching kind of closing tag plus CRLF and reads the first 'top:' number. It then
        /// removes '&amp;nbsp;' lines and adds the block through sortedAdd. Finally, the first P
        /// with a font size gets BR lines that push it down from the top of the page.
        /// </summary>
        StringBuilder reorderHTML(StringBuilder sb)
        {
            ArrayList list = new ArrayList();
            string s = sb.ToString();
            int startindex = 0, endindex = 0, top = 0;
            string thisp = string.Empty;
            string topstring = string.Empty;

            int firstp = s.IndexOf("<P ");
            int firstdiv = s.IndexOf("<DIV ");
            if (firstp == -1) firstp = int.MaxValue;
            if (firstdiv == -1) firstdiv = int.MaxValue;
            startindex = Math.Min(firstp, firstdiv);
            // With no P or DIV at all, the input builder is returned unchanged.
            if (startindex == int.MaxValue)
                return sb;
            // The footer starts after whichever closing tag followed by CRLF comes last in the
            // text.
            int lastp = s.LastIndexOf("</P>\r\n") + 6;
            int lastdiv = s.LastIndexOf("</DIV>\r\n") + 8;
            endindex = Math.Max(lastp, lastdiv);
            string headerhtml = s.Substring(0, startindex);
            string footerhtml = s.Substring(endindex);
            while (s.IndexOf("</P>\r\n") > -1 || s.IndexOf("</DIV>\r\n") > -1)
            {
                firstp = s.IndexOf("<P ");
                firstdiv = s.IndexOf("<DIV ");
                if (firstp == -1) firstp = int.MaxValue;
                if (firstdiv == -1) firstdiv = int.MaxValue;
                startindex = Math.Min(firstp, firstdiv);

                lastp = s.IndexOf("</P>\r\n") + 6;
                lastdiv = s.IndexOf("</DIV>\r\n") + 8;
                // Only the closing tag matching the opening kind counts: a P block ends at the
                // first '</P>' plus CRLF even if a DIV closes earlier, and the same holds the
                // other way round.
                if (startindex == firstp) lastdiv = -1;
                else if (startindex == firstdiv) lastp = -1;
                endindex = Math.Max(lastp, lastdiv);
                thisp = s.Substring(startindex, endindex - startindex);
                // The block's sort key is its first 'top:' value, read up to 'px'.
                topstring = thisp.Substring(thisp.IndexOf("top:") + 4);
                topstring = topstring.Substring(0, topstring.IndexOf("px"));
                top = PDFUtils.IntParseFast(topstring);
                s = s.Substring(endindex);
                // Repeats because one Replace pass still leaves a CRLF followed by '&nbsp;' when
                // several empty lines follow each other.
                while (thisp.IndexOf("\r\n&nbsp;") > -1)
                {
                    thisp = thisp.Replace("\r\n&nbsp;", "\r\n");    //remove empty lines.
                }
                sortedAdd(list, new DictionaryEntry(thisp, top));
            }

            bool firstpflag = true;

            //auto-formatting;
            StringBuilder ret = new StringBuilder(headerhtml);
            foreach (DictionaryEntry de in list)
            {
                string thehtml = (string)de.Key;

                // Only the first P with a font size is padded. While its top exceeds the font
                // size, two font heights are taken off and one BR is inserted after its first '>'
                // followed by CRLF. Example: top 50 with size 10 goes to 30 and then 10, adding
                // two BRs.
                if (firstpflag && thehtml.StartsWith("<P") && thehtml.IndexOf("font-size:") > -1)
                {
                    int pagetop = (int)de.Value;
                    string fontsize = thehtml.Substring(thehtml.IndexOf("font-size:") + 10);
                    fontsize = fontsize.Substring(0, fontsize.IndexOf("px"));
                    int fontsizei = PDFUtils.IntParseFast(fontsize);
                    while (pagetop > fontsizei)
                    {
                        pagetop -= (fontsizei * 2);
                        thehtml = thehtml.Insert(thehtml.IndexOf(">\r\n") + 3, "<BR />\r\n");
                    }
                    firstpflag = false;
                }

                ret.Append(thehtml);
            }
            ret.Append(footerhtml);
            return ret;
        }

        /// <summary>
        /// Builds TR and TD rows from the base class's cell grid. A cell is emitted when it is
        /// empty, when the whole page is extracted, when character precision is on, or when its
        /// start point lies inside the extraction rectangle. With character precision, each
        /// character is kept only if its pen position before and after advancing stays inside the
        /// rectangle; otherwise the whole run is copied. Gaps between neighbouring cells become
        /// leading spaces, and rows that produce no output are skipped.
        /// </summary>
        private StringBuilder ParseWordHtml(int startindex, double maxbottom, int maxleft)
        {
            StringBuilder sb = new StringBuilder();

            bool wholepage = IsExtractingWholePage();
            PrepareTableStructure();

            // Assumed width of one character in page units, used to turn gaps into spaces. With 4,
            // a gap of 10 gives Math.Round(2.5) = 2 spaces because .NET rounds half to even, and a
            // gap of 14 gives 4.
            double averageChar = 4;

            int tableRowCount = 0;
            int tableColumnCount = 0;
            PDFRenderingSnapshotGroup PDFGroup = null;
            tableRowCount = TableArrayRowCount();
            for (int ri = 0; ri < tableRowCount; ri++) //rows
            {
                StringBuilder sbRow = new StringBuilder();
                // Reset for each row, so the first cell of a row never gets gap spaces.
                PDFGroup = null;
                tableColumnCount = TableArrayColumnCountInRow(ri);
                for (int ci = 0; ci < tableColumnCount; ci++) //columns
                {
                    StringBuilder sbLink = new StringBuilder();
                    PDFRenderingSnapshotGroup currGroup = this.getPDFGroupForCellInTable(ri, ci);
                    if (currGroup == null || wholepage ||
                        this.RectanglePrecisionChar ||
                        (currGroup.Snapshot.Start[2][0] >= this.extractionx0 &&
                        currGroup.Snapshot.Start[2][0] <= this.extractionx1 &&
                        currGroup.Snapshot.Start[2][1] >= this.extractiony0 &&
                        currGroup.Snapshot.Start[2][1] <= this.extractiony1))
                    {
                        // Character-level filtering runs only when a cell exists, the whole page
                        // is not requested and RectanglePrecisionChar is on. In that case the test
                        // above admitted the cell regardless of its start point.
                        if (currGroup != null && !wholepage && this.RectanglePrecisionChar)
                        {
                            // current walks the text matrix one character at a time. realstartx
                            // and realstarty are the run's start adjusted for AutoRotateAngle, and
                            // only realstarty is used in the tests below.
                            PDFMatrix current = currGroup.Snapshot.Start.newCopy();
                            double realstartx = currGroup.Snapshot.Start[2][0], realstarty = currGroup.Snapshot.Start[2][1];
                            PDFConverterBase.adjustXY(AutoRotateAngle, currGroup.Snapshot, ref realstartx, ref realstarty);
                            for (int i = 0; i < currGroup.Snapshot.stringwidths.Count; i++)
                            {
                                bool x = false;
                                // x records whether the character starts inside the rectangle:
                                // current x within extractionx0..extractionx1, the adjusted start
                                // y at or above extractiony0, and the current y at or below
                                // extractiony1.
                                if ((current[2][0] >= this.extractionx0 &&
                                    current[2][0] <= this.extractionx1) && (realstarty >= this.extractiony0 &&
                                    current[2][1] <= this.extractiony1))
                                {
                                    x = true;
                                }
                                // Advancing by the stored width gives the character's end
                                // position. The character is kept only if that end is inside the
                                // rectangle too, so characters crossing the rectangle's edge are
                                // dropped.
                                current = current.updateMatrix(currGroup.Snapshot.stringwidths[i]);
                                if (x && (current[2][0] >= this.extractionx0 &&
                                    current[2][0] <= this.extractionx1) && (realstarty >= this.extractiony0 &&
                                    current[2][1] <= this.extractiony1))
                                {
                                    // A width of double.MinValue marks an entry whose content is
                                    // appended without ToHTMLUnicode conversion.
                                    if (currGroup.Snapshot.stringwidths[i] != double.MinValue)
                                    {
                                        sbLink.Append(PDFUtils.ToHTMLUnicode(currGroup.Snapshot.Content[i].ToString()));
                                    }
                                    else
                                    {
                                        sbLink.Append(currGroup.Snapshot.Content[i]);
                                    }
                                }
                            }
                        }
                        else if (currGroup != null)
                        {
                            // Without precision filtering every entry is copied. Plain spaces are
                            // appended literally, other characters go through ToHTMLUnicode, and
                            // double.MinValue entries are appended as they are.
                            int strwidthcount = currGroup.Snapshot.stringwidths.Count;
                            for (int i = 0; i < strwidthcount; i++)
                            {
                                if (currGroup.Snapshot.stringwidths[i] != double.MinValue)
                                {
                                    char c = currGroup.Snapshot.Content[i];
                                    if (c == ' ')
                                    {
                                        sbLink.Append(c);
                                    }
                                    else
                                    {
                                        sbLink.Append(PDFUtils.ToHTMLUnicode(c.ToString()));
                                    }
                                }
                                else
                                {
                                    sbLink.Append(currGroup.Snapshot.Content[i]);
                                }
                            }
                        }
                        int charsToInsert = 0;
                        if (currGroup != null)
                        {
                            // TrimSpaces turns off gap spaces entirely.
                            if (TrimSpaces)
                            {
                                charsToInsert = 0;
                            }
                            else if (PDFGroup != null)
                            {
                                // The number of spaces before this cell is the gap between its
                                // left edge and the previous cell's right edge divided by
                                // averageChar, then rounded. Taking the absolute value means
                                // overlapping cells also get spaces.
                                charsToInsert = (int)Math.Round(Math.Abs(currGroup.PDFCell.Left - PDFGroup.PDFCell.Right) / averageChar, 0);
                            }
                        }
                        // When no gap spaces were computed, one space is still inserted if the row
                        // so far and this cell's text both end in a non-space character. This does
                        // not apply when either one is empty or when TrimSpaces is on.
                        if (charsToInsert == 0 && !TrimSpaces)
                        {
                            if (sbRow.Length > 0 && sbLink.Length > 0 && sbRow[sbRow.Length - 1] != ' ' && sbLink[sbLink.Length - 1] != ' ')
                            {
                                charsToInsert = 1;
                            }
                        }
                        if (charsToInsert > 0)
                        {
                            // PadLeft on an empty string yields exactly charsToInsert spaces.
                            String prefix = "".PadLeft(charsToInsert);
                            sbLink.Insert(0, prefix);
                        }
                        
                        
                        // With TrimSpaces the cell text is trimmed. When DetectHyperlinks is set,
                        // the text also passes through PDFUtils.Linkify before it is wrapped in
                        // TD.
                        string cellText = TrimSpaces ? sbLink.ToString().Trim() : sbLink.ToString();
                        sbRow.Append("\r\n<TD>" + (DetectHyperlinks ? PDFUtils.Linkify(cellText) : cellText) + "</TD>");

                        // Stored even when currGroup is null, in which case the next cell gets no
                        // gap spaces.
                        PDFGroup = currGroup; //to take spaces
                    }
                }
                // A row is written only if at least one cell passed the filter. Each such cell
                // adds at least its TD tags, so one passing cell is enough.
                if (sbRow.Length > 0)
                {
                    sb.Append("\r\n<TR>\r\n");
                    sb.Append(sbRow.ToString());
                    sb.Append("\r\n</TR>\r\n");
                }
            }
            return sb;
        }
        /// <summary>
        /// Returns CSS that rotates an element of the given pixel width and height about its
        /// top-left corner by deg. It then translates the element so the rotated box lands where
        /// the PDF drew it. Angles above 90 are turned into a negative ideg for the offset math,
        /// while rotate() keeps the original deg. Standard, -webkit-, -moz- and -o- transforms are
        /// written, plus an IE matrix filter.
        /// </summary>
        string getRotationCSS(int deg, double width, double height)
        {
            string result = "";

            int ideg = deg;
            if (ideg > 90) ideg -= 360;
            // Both 0 and 360 give an empty string, because 360 is reduced to 0 first.
            if (ideg == 0) return "";
            double coorx = 0, coory = 0;
            double rad = (ideg * Math.PI / 180);
            double rad2 = (deg * Math.PI / 180);
            double dWidth, dHeight, d1, d2;
            // Since ideg equals deg whenever deg is at most 90, this branch covers 1..90. Example:
            // 90 degrees with height 30 gives dHeight 30, coorx -30 and coory 0, so translate(0px,
            // -30px).
            if (ideg > 0 && deg <= ideg)
            {
                dHeight = height * Math.Sin(rad);
                coorx = -1 * dHeight * Math.Sin(rad);
                coory = dHeight * Math.Cos(rad);
            }
            // Covers -1..-90, reached directly or from 270..359. Example: -90 or 270 with width 50
            // gives dWidth 50, coory -50 and coorx 0, so translate(-50px, 0px).
            if (ideg < 0 && ideg >= -90)
            {
                dWidth = -1 * width * Math.Sin(rad);
                coory = dWidth * Math.Sin(rad);
                coorx = dWidth * Math.Cos(rad);
            }
            // Covers -91..-180, reached directly or from 180..269. The angle is reduced by 180 for
            // the width and height projections.
            if (ideg < -90 && ideg >= -180)
            {
                d1 = 180f + ideg;
                d2 = d1 * Math.PI / 180;
                dWidth = width * Math.Cos(d2);
                dHeight = width * Math.Sin(d2) + height * Math.Cos(d2);
                coorx = -1 * dWidth * Math.Sin(rad);
                coory = dWidth * Math.Cos(rad);
                coorx += dHeight * Math.Cos(rad);
                coory += dHeight * Math.Sin(rad);
            }
            // Covers -181..-270, reached directly or from 91..179.
            if (ideg < -180 && ideg >= -270)
            {
                d1 = -1 * (width * Math.Cos(rad)) + height * Math.Sin(rad);
                d2 = -1 * height * Math.Cos(rad);
                coorx = -1 * d1 * Math.Sin(rad);
                coory = d1 * Math.Cos(rad);
                coorx += d2 * Math.Cos(rad);
                coory += d2 * Math.Sin(rad);
            }
            // The first translate component is coory and the second is coorx, both rounded to
            // whole pixels.
            string translate = (int)Math.Round(coory, 0) + "px, " + (int)Math.Round(coorx, 0) + "px";
            result = "transform-origin:0px 0px;transform:rotate(" + deg + "deg) translate(" + translate + ");";
            result += "-webkit-transform-origin:0px 0px;-webkit-transform:rotate(" + deg + "deg) translate(" + translate + ");";
            result += "-moz-transform-origin:0px 0px;-moz-transform:rotate(" + deg + "deg) translate(" + translate + ");";
            result += "-o-transform-origin:0px 0px;-o-transform:rotate(" + deg + "deg) translate(" + translate + ");";

            // Matrix entries for the IE filter are rounded to 12 decimals, so a value like cos 90
            // degrees prints as 0. They are written with the invariant culture, so the decimal
            // separator is always a dot.
            double M11 = Math.Round(System.Math.Cos(rad2), 12), M12 = -1 * Math.Round(System.Math.Sin(rad2), 12), M21 = Math.Round(System.Math.Sin(rad2), 12), M22 = Math.Round(System.Math.Cos(rad2), 12);
            System.Globalization.CultureInfo cc = System.Globalization.CultureInfo.InvariantCulture;
            result += "filter:progid:DXImageTransform.Microsoft.Matrix(M11='" + M11.ToString(cc) + "', M12='" + M12.ToString(cc) + "', M21='" + M21.ToString(cc) + "', M22='" + M22.ToString(cc) + "', sizingMethod='auto expand');";
            return result;
        }

        /// <summary>
        /// Overload that also appends z-index:1.
        /// </summary>
        string getFontRotation(PDFMatrix sStart, PDFRenderingSnapshot s, PDFMatrix sEnd)
        {
            return getFontRotation(sStart, s, sEnd, true);
        }

        /// <summary>
        /// Derives the text's on-page angle and pixel size for getRotationCSS. The font matrix copy
        /// has its diagonal enlarged by 100 for Type3 fonts with AverageWidth between 1 and 160,
        /// and by 1000 for any font above 160. It is then scaled by font size and horizontal
        /// scaling and multiplied by the start matrix; its angle gives deg. Width is the pixel
        /// distance between the start and end pen positions, and height comes from getFontPx.
        /// </summary>
        string getFontRotation(PDFMatrix sStart, PDFRenderingSnapshot s, PDFMatrix sEnd, bool z)
        {
            PDFMatrix fm = s.Font.fontmatrix.newCopy();
            if (s.Font.AverageWidth > 1 && s.Font.AverageWidth < 160 && s.Font.Type == FontType.Type3)
            {
                fm[0][0] *= 100; fm[1][1] *= 100;
            }
            else if (s.Font.AverageWidth > 160)
            {
                fm[0][0] *= 1000; fm[1][1] *= 1000;
            }

            // Tfs is the font size and Th the horizontal scaling in percent: Th 100 leaves x
            // unchanged and Th 50 halves it.
            fm[0][0] *= s.TextState.Tfs * (s.TextState.Th / 100);
            fm[1][1] *= s.TextState.Tfs;
            fm *= sStart.newCopy();
            double height = getFontPx(s);
            double aw = (sEnd[2][0] - sStart[2][0]) * coordinatescalex, ah = (sEnd[2][1] - sStart[2][1]) * coordinatescaley;
            // Run length in pixels along its own direction: a run from (0,0) to (30,40) at scale 1
            // is 50px wide whatever its angle.
            double width = Math.Sqrt((Math.Pow(aw, 2)) + (Math.Pow(ah, 2)));
            int deg = fm.RotationAnglei;
            string result = "";
            // Render mode 3 is invisible text in PDF; such text is kept in the output but made
            // fully transparent.
            if (s.TextState.Tr == 3) { result += "opacity:0;filter:alpha(opacity=0);"; }
            result += getRotationCSS(deg, width, height);
            if (z) { result += "z-index:1;"; }
            return result;
        }

        /// <summary>
        /// Reads the URI scheme as everything before the first ':', dropping whitespace and control
        /// characters and lowercasing letters. Returns true for javascript, vbscript and data.
        /// Example: a URI starting with a space, then 'Java', a tab and 'Script:' gives
        /// 'javascript' and true. A URI with no colon uses its whole text as the scheme.
        /// </summary>
        private static bool IsScriptUri(string uri)
        {
            StringBuilder scheme = new StringBuilder();
            foreach (char c in uri)
            {
                if (c == ':') break;
                if (!char.IsWhiteSpace(c) && !char.IsControl(c)) scheme.Append(char.ToLowerInvariant(c));
            }
            string s = scheme.ToString();
            return s == "javascript" || s == "vbscript" || s == "data";
        }

        private static string ToScriptString(string s)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in s)
            {
                if (c == '\\' || c == '\'' || c == '"' || c == '<' || c == '>' || c == '&' || c < ' ' || c == '\u2028' || c == '\u2029')
                {
                    sb.Append("\\u").Append(((int)c).ToString("x4"));
                }
                else
                {
                    sb.Append(c);
                }
            }
            return sb.ToString();
        }

    }
}
