/*
 * Extracts text and structured data from a page's annotations and keeps the page geometry and
 * extraction area used by the converter. ParseAnnotations puts control text before the output of
 * ParseAnnotationText. ParseAnnotationText walks the annots collection by subtype and appends
 * titles, contents, rich text through RCReader, link URIs and appearance-stream text through
 * parseAP. parseAP uses parseFormIntoSnapshotsList to run the content stream parser over form
 * XObjects, then joins the snapshots with parseText. Parse runs the page content parser and keeps
 * its snapshots in parsedpageobjects, and it saves the options that processEmbeddedForm reuses
 * when the parser calls back for nested forms.
 */
using System;
using System.Text;
using System.Collections;
using PDFCore.Rendering;
using PDFCore.Utils;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

namespace PDFCore.Converter
{
    internal partial class PDFConverterBase : IDisposable
    {
        #region parsing

        /// <summary>
        /// 
        /// </summary>
        /// <param name="ap">it can be a dictionary reference,a dictionary or another stream</param>
        /// <param name="filterbyKeys">a list of nested key in normalized uppercase, to avoid parsing things we dont need</param>
        /// <returns></returns>
        protected string parseAP(string ap, string filterbyKeys)
        {
            // A null or empty appearance entry yields an empty string before filterbyKeys is
            // touched, so filterbyKeys may only be null on this path.
            if (string.IsNullOrEmpty(ap))
                return "";

            // Upper-cased so that the substring test in parseFormIntoSnapshotsList, which also
            // upper-cases each key, matches keys regardless of case.
            filterbyKeys = filterbyKeys.ToUpper();

            StringBuilder result = new StringBuilder();
            PDFDictionary apdict = null;

            // The appearance value is resolved into a dictionary whose entries, such as /N or /D,
            // each hold either one form or a sub-dictionary of forms.
            apdict = doc.getDictionaryFromString(ap);
            foreach (DictionaryEntry entry in apdict)
            {
                // The entry's raw value, a reference or inline content, is handed to
                // parseFormIntoSnapshotsList, which returns one snapshot list per form it manages
                // to parse.
                string dst = apdict[(string)entry.Key];

                List<List<PDFRenderingSnapshot>> entrysnapshots = parseFormIntoSnapshotsList(dst, filterbyKeys);
                bool breakall = false;
                foreach (List<PDFRenderingSnapshot> snapshots in entrysnapshots)
                {
                    // Walks backward so that RemoveAt does not shift indices that have not been
                    // visited yet.
                    for (int i = snapshots.Count - 1; i >= 0; i--)
                    {
                        PDFRenderingSnapshot p = snapshots[i];
                        // Snapshots whose content is exactly "8" drawn in the base-14 font /ZaDb
                        // are dropped before the text is built, so that glyph never reaches the
                        // output.
                        if (p.Content == "8" && p.Font.isBase14Font && p.Font.Name == "/ZaDb")
                        {
                            p = null;
                            snapshots.RemoveAt(i);
                        }
                    }
                    string text = parseText(snapshots);


                    result.Append(text);
                    // All further entries are skipped once a non-empty /N result has been
                    // appended, or as soon as a /D entry's first snapshot list has been processed,
                    // whatever its text.
                    if (text.Length > 0 && (string)entry.Key == "/N" || (string)entry.Key == "/D")
                    {
                        breakall = true;
                        break;
                    }
                }
                if (breakall)
                    break;

                // Output from separate entries is split by a line break, added only when there is
                // text and it does not already end with one.
                if (result.Length > 0 && !PDFUtils.EndsWithCRLF(result))
                    result.AppendLine();
            }
            return result.ToString();

        }

        /// <summary>
        /// Has two paths. When dst is itself a form (subtype /Form or has a /BBox), that form is
        /// parsed directly. Otherwise dst is treated as a dictionary of named forms, and each entry
        /// not named in filterbyKeys is parsed. A decoded stream that yields no bytes adds no list,
        /// so the result can be empty.
        /// </summary>
        private List<List<PDFRenderingSnapshot>> parseFormIntoSnapshotsList(string dst, string filterbyKeys)
        {
            List<List<PDFRenderingSnapshot>> result = new List<List<PDFRenderingSnapshot>>();

            PDFDictionary formdic = null;
            formdic = doc.getDictionaryFromString(dst);

            if (formdic.IsSubtype("/Form") || formdic["/BBox"] != null)
            {
                // The parser gets this page's rotation, bounding box and scale, so snapshot
                // coordinates from the appearance match those of the page content.
                PDFContentStreamParser parser = new PDFContentStreamParser(unknownchar, ExtractTcSpace, AutoRotateAngle, OriginalWidth, OriginalHeight, Height, boundingx0, boundingx1, boundingy0, boundingy1, coordinatescalex, coordinatescaley, ExtraOffset);
                List<PDFCore.Font.PDFFont> fonts = PDFContentStreamParser.getFonts(formdic, ref doc, unknownchar);
                // When the form declares no fonts, the page dictionary's fonts are used instead.
                if (fonts == null)
                    fonts = PDFContentStreamParser.getFonts(dict, ref doc, unknownchar);
                PDFRenderingContext renderingContext = new PDFRenderingContext(ref doc, unknownchar, fonts, AutoRotateAngle, OriginalWidth, OriginalHeight, Height, ExtraOffset, boundingx0, boundingx1, boundingy0, boundingy1, coordinatescalex, coordinatescaley, true);
                // to parse forms inside form's resources

                if (formdic["/Resources"] != null)
                {
                    string rsrc = formdic["/Resources"];
                    PDFDictionary resourcesdict = null;
                    int resourceid = 0;
                    // Three space-separated tokens starting with an integer are read as an
                    // indirect reference such as "7 0 R". Any other value is parsed as an inline
                    // dictionary.
                    if (rsrc.Split(' ').Length == 3 && PDFCore.Utils.PDFUtils.TryIntParseFast(rsrc.Split(' ')[0], ref resourceid))
                    {
                        resourcesdict = doc.getDictionaryFromID(resourceid);
                    }
                    else
                    {
                        resourcesdict = new PDFDictionary(formdic["/Resources"]);
                    }
                    // Graphics states, patterns and shadings are loaded into the rendering context
                    // so that operators in the form that name them can resolve.
                    if (resourcesdict["/ExtGState"] != null)
                        renderingContext.graphicsstates = PDFUtils.nameList(resourcesdict["/ExtGState"], ref doc);
                    if (resourcesdict["/Pattern"] != null)
                        renderingContext.patterns = PDFUtils.nameList(resourcesdict["/Pattern"], ref doc);
                    if (resourcesdict["/Shading"] != null)
                        renderingContext.shadings = PDFUtils.nameList(resourcesdict["/Shading"], ref doc);
                }

                // to parse alko forms inside the xobjects section
                List<PDFObject> imageforms = new List<PDFObject>(); //every element correspond to another (xobject's dictionary; image's bitmap decoded)
                List<PDFObject> vectorforms = new List<PDFObject>(); //every element correspond to another ( a dictionary of the xobject and other resources)

                List<string> colorspaces = PDFContentStreamParser.getColorspaces(formdic, doc);
                if (colorspaces == null)
                    colorspaces = PDFContentStreamParser.getColorspaces(dict, doc);

                // Fills vectorforms and imageforms from the form's XObjects through out
                // parameters, replacing the empty lists created above.
                PDFContentStreamParser.buildimageformList(ref formdic, ref doc, out vectorforms, out imageforms);

                // The stream is fetched by the integer in the first token of dst, so this path
                // expects dst to be an indirect reference such as "12 0 R".
                PDFObject iobj = doc.getObjectFromID(PDFCore.Utils.PDFUtils.IntParseFast(dst.Split(new char[] { ' ' })[0]));
                byte[] buf = PDFCore.Utils.PDFObjectDecoder.ByteDecoder(iobj, doc);
                if (buf != null)
                {
                    MemoryStream stream = new MemoryStream(buf);
                    // Control parsing is off here. Nested forms met in the stream go through
                    // processEmbeddedForm.
                    List<PDFRenderingSnapshot> internalsnapshots = parser.parse(ref stream, ref fonts, ref renderingContext, ref imageforms, ref vectorforms, ref colorspaces, ref doc, true, parsecontrol: false, callback: processEmbeddedForm);
                    result.Add(internalsnapshots);
                }
            }
            else
            {
                foreach (DictionaryEntry entry in formdic)
                {
                    // Keys whose upper-cased name appears anywhere in filterbyKeys are skipped.
                    // For example, a filter of "/D /R" skips /D and /R and parses /N.
                    if (filterbyKeys.IndexOf(entry.Key.ToString().ToUpper()) > -1)
                        continue;
                    string entrydst = formdic[(string)entry.Key];
                    // Each remaining entry must be an indirect reference. Referenced objects that
                    // are not forms are passed over without adding a list.
                    PDFDictionary xobjectdict = doc.getDictionaryFromID(PDFUtils.IntParseFast(entrydst.Split(new char[] { ' ' })[0]));
                    if (xobjectdict.IsSubtype("/Form"))
                    {
                        PDFContentStreamParser parser = new PDFContentStreamParser(unknownchar, ExtractTcSpace, AutoRotateAngle, OriginalWidth, OriginalHeight, Height, boundingx0, boundingx1, boundingy0, boundingy1, coordinatescalex, coordinatescaley, ExtraOffset);
                        List<PDFCore.Font.PDFFont> fonts = PDFContentStreamParser.getFonts(xobjectdict, ref doc, unknownchar);
                        if (fonts == null)
                            fonts = PDFContentStreamParser.getFonts(dict, ref doc, unknownchar);

                        PDFRenderingContext renderingContext = new PDFRenderingContext(ref doc, unknownchar, fonts, AutoRotateAngle, OriginalWidth, OriginalHeight, Height, ExtraOffset, boundingx0, boundingx1, boundingy0, boundingy1, coordinatescalex, coordinatescaley, true);

                        // to parse alko forms inside the xobjects section
                        List<PDFObject> imageforms = new List<PDFObject>(); //every element correspond to another (xobject's dictionary; image's bitmap decoded)
                        List<PDFObject> vectorforms = new List<PDFObject>(); //every element correspond to another ( a dictionary of the xobject and other resources)

                        List<string> colorspaces = PDFContentStreamParser.getColorspaces(xobjectdict, doc);
                        if (colorspaces == null)
                            colorspaces = PDFContentStreamParser.getColorspaces(dict, doc);

                        PDFContentStreamParser.buildimageformList(ref xobjectdict, ref doc, out vectorforms, out imageforms);

                        PDFObject iobj = doc.getObjectFromID(PDFCore.Utils.PDFUtils.IntParseFast(entrydst.Split(new char[] { ' ' })[0]));
                        byte[] buf = PDFCore.Utils.PDFObjectDecoder.ByteDecoder(iobj, doc);
                        if (buf != null)
                        {
                            MemoryStream stream = new MemoryStream(buf);
                            List<PDFRenderingSnapshot> internalsnapshots = parser.parse(ref stream, ref fonts, ref renderingContext, ref imageforms, ref vectorforms, ref colorspaces, ref doc, true, parsecontrol: false, callback: processEmbeddedForm);
                            result.Add(internalsnapshots);
                        }
                    }
                }
            }

            return result;
        }


        /// <summary>
        /// Turns a rich-text /RC value into plain text. Markup tags are dropped, and a /p tag
        /// becomes a line break.
        /// </summary>
        private string RCReader(string s)
        {
            StringBuilder sb = new StringBuilder();

            bool isparam = false;

            string[] parts = s.Split(' ');

            // A value of the form "id gen R" is replaced by the expanded content of that object.
            if (parts.Length == 3 && parts[2] == "R")
            {
                s = doc.ExpandObject(parts[0].IntParseFast());
            }

            if (PDFUtils.StartsWith(s, '('))
            {
                // Line breaks from the source are removed so that only paragraph tags produce them
                // in the result.
                s = doc.StringReader(s).Replace("\r", "").Replace("\n", "").Trim();
            }
            s = s.ShrinkContinuousSpaces();
            // Spaces just inside angle brackets are removed so that tag names such as "/p" compare
            // exactly. Text between tags keeps its spaces.
            s = s.Replace("< ", "<").Replace(" >", ">");
            string param = "";
            // A small state machine. A '<' outside a tag starts collecting a tag name, and the
            // matching '>' ends it. Characters outside tags are copied as they are. For example,
            // "<p>Hi</p><p>There</p>" yields "Hi", a line break, "There" and a line break, because
            // each closing /p appends one only if the text does not already end with one.
            for (int i = 0; i < s.Length; i++)
            {
                if (!isparam && s[i] == '<')
                {
                    param = "";
                    isparam = true;
                }
                else if (isparam)
                {
                    if (s[i] == '>')
                    {
                        isparam = false;
                        if ((param == "/p" || param == "/ p" || param == "p /") && !PDFUtils.EndsWithCRLF(sb))
                            sb.AppendLine();
                    }
                    else
                        param += s[i].ToString();
                }
                else
                    sb.Append(s[i]);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Builds a plain-text block from the page's annotations when ExtractAnnotations is set.
        /// Markup subtypes, links without /Dest and stamps are handled, and all other subtypes add
        /// nothing.
        /// </summary>
        protected virtual string ParseAnnotationText()
        {
            StringBuilder result = new StringBuilder();

            if (ExtractAnnotations)
            {
                foreach (PDFDictionary annot in annots)
                {
                    if (annot.IsSubtype("/Text") || annot.IsSubtype("/Line") || annot.IsSubtype("/Square") || annot.IsSubtype("/Circle") || annot.IsSubtype("/Polygon") || annot.IsSubtype("/PolyLine") || annot.IsSubtype("/Highlight") || annot.IsSubtype("/Underline") || annot.IsSubtype("/Squiggly") || annot.IsSubtype("/StrikeOut"))
                    {
                        // The "[Annotation]" header is written only when titles or actions are
                        // requested. /Contents or /RC text below is appended regardless of those
                        // two flags.
                        if (ExtractAnnotationTitles || ExtractAnnotationActions)
                            result.Append("[Annotation]");

                        if (annot["/T"] != null && ExtractAnnotationTitles)
                        {
                            result.Append(" ");
                            result.Append(doc.StringReader(annot["/T"]));
                        }

                        // /Contents takes priority. /RC rich text is used only when /Contents is
                        // missing.
                        if (annot["/Contents"] != null)
                        {
                            result.AppendLine();
                            result.Append(doc.StringReader(annot["/Contents"]));
                        }
                        else if (annot["/RC"] != null)
                        {
                            result.AppendLine();
                            result.Append(RCReader(annot["/RC"]));
                        }

                        // Appearance-stream text is added only when ExtractAnnotationActions is
                        // set, on its own line after the contents.
                        if (annot["/AP"] != null && ExtractAnnotationActions)
                        {
                            result.AppendLine();
                            result.Append(parseAP(annot["/AP"]));
                        }
                    }
                    else if (annot.IsSubtype("/Link") && annot["/Dest"] == null)
                    {
                        // Link annotations that carry /Dest never reach this branch. URI output
                        // also requires ExtractLinkAnnotations.
                        if (annot["/A"] != null && ExtractLinkAnnotations)
                        {
                            string actionstruct = annot["/A"];
                            PDFDictionary actiondictionary = null;
                            // An action value starting with "<<" is an inline dictionary.
                            // Otherwise its first token is taken as the object id.
                            if (PDFUtils.StartsWith(actionstruct, "<<"))
                            {
                                actiondictionary = new PDFDictionary(actionstruct);
                            }
                            else
                            {
                                actiondictionary = doc.getDictionaryFromID(PDFUtils.IntParseFast(actionstruct.Split(' ')[0]));
                            }

                            // Only actions with a /URI entry produce a "[Link]" block, followed by
                            // the decoded URI on its own line.
                            if (actiondictionary["/URI"] != null)
                            {
                                result.Append("[Link]");

                                if (ExtractLinkAnnotationTitles && annot["/T"] != null)
                                {
                                    result.Append(" ");
                                    result.Append(doc.StringReader(annot["/T"]));
                                }

                                result.AppendLine();
                                result.Append(doc.StringReader(actiondictionary["/URI"]));
                            }
                        }

                        // The link's appearance text depends on ExtractLinkAnnotationActions,
                        // separately from the /A handling above.
                        if (annot["/AP"] != null && ExtractLinkAnnotationActions)
                        {
                            result.AppendLine();
                            result.Append(parseAP(annot["/AP"]));
                        }
                    }
                    else if (annot.IsSubtype("/Stamp"))
                    {
                        if (ExtractAnnotationTitles || ExtractAnnotationActions)
                            result.Append("[Stamp]");

                        if (annot["/T"] != null && ExtractAnnotationTitles)
                        {
                            result.Append(" ");
                            result.Append(doc.StringReader(annot["/T"]));
                        }

                        if (annot["/Contents"] != null)
                        {
                            result.AppendLine();
                            result.Append(doc.StringReader(annot["/Contents"]));
                        }
                        else if (annot["/Name"] != null)
                        {
                            // Without /Contents, the stamp's name is shown instead. The leading
                            // slash is dropped, and a space goes before every upper-case letter
                            // after the first, so "/TopSecret" becomes "Top Secret".
                            string val = annot["/Name"];

                            val = val.Substring(1);

                            result.AppendLine();

                            result.Append(val[0]);
                            for (int j = 1; j < val.Length; j++)
                            {
                                if (char.IsUpper(val[j]))
                                    result.Append(" ");
                                result.Append(val[j]);
                            }
                        }

                        if (annot["/AP"] != null && ExtractAnnotationActions)
                        {
                            result.AppendLine();
                            result.Append(parseAP(annot["/AP"]));
                        }
                    }

                    // The output for every annotation ends on a line break, so the next annotation
                    // starts on a fresh line.
                    if (result.Length > 0 && !PDFUtils.EndsWithCRLF(result))
                        result.AppendLine();
                }
            }

            return result.ToString();
        }

        /// <summary>
        /// Image documents yield no annotation text. For other documents, control text comes first,
        /// followed by annotation text.
        /// </summary>
        protected virtual string ParseAnnotations()
        {
            if (doc.DocumentType == DocumentType.Image)
                return "";
            else
                return ParseControlText() + ParseAnnotationText();
        }

        /// <summary>
        /// Returns one AnnotationData per supported annotation, or an empty array when the page has
        /// no annots. This method does not check the Extract flags, puts /Stamp in the markup
        /// group, and includes links whenever /A is present, even if /Dest is set.
        /// </summary>
        public AnnotationData[] ParseAnnotationsData()
        {

            List<AnnotationData> result = new List<AnnotationData>();

            if (annots == null)
                return result.ToArray();

            foreach (PDFDictionary annot in annots)
            {
                if (annot.IsSubtype("/Text") || annot.IsSubtype("/Line") || annot.IsSubtype("/Square") || annot.IsSubtype("/Circle") || annot.IsSubtype("/Polygon") || annot.IsSubtype("/PolyLine") || annot.IsSubtype("/Highlight") || annot.IsSubtype("/Underline") || annot.IsSubtype("/Squiggly") || annot.IsSubtype("/StrikeOut") || annot.IsSubtype("/Stamp"))
                {
                    AnnotationData data = new AnnotationData();
                    // The type comes from /Subtype, or from /S as a fallback, with the leading
                    // slash removed, so "/Highlight" becomes "Highlight".
                    data.Type = annot["/Subtype"];
                    if (data.Type == null)
                        data.Type = annot["/S"];
                    if (data.Type != null)
                        data.Type = data.Type.Substring(1);
                    if (annot["/NM"] != null)
                    {
                        data.Name = doc.StringReader(annot["/NM"]);
                    }

                    if (annot["/T"] != null)
                    {
                        data.Title = doc.StringReader(annot["/T"]);
                    }

                    if (annot["/Contents"] != null)
                    {
                        data.Text = doc.StringReader(annot["/Contents"]);
                    }
                    else if (annot["/RC"] != null)
                    {
                        data.Text = RCReader(annot["/RC"]);
                    }

                    // Appearance text is used only when neither /Contents nor /RC gave any text.
                    if (string.IsNullOrEmpty(data.Text) && annot["/AP"] != null)
                    {
                        data.Text = parseAP(annot["/AP"]);
                    }

                    if (annot["/Rect"] != null)
                    {
                        // The four values from ReadRect go, in order, into the RectangleF's X, Y,
                        // Width and Height.
                        double[] rectangle = ReadRect(annot["/Rect"]);
                        data.Rectangle = new RectangleF((float)rectangle[0], (float)rectangle[1], (float)rectangle[2], (float)rectangle[3]);
                    }

                    result.Add(data);
                }
                else if (annot.IsSubtype("/Link") && annot["/A"] != null)
                {
                    AnnotationData data = new AnnotationData();
                    // Links get the fixed type "Link" instead of one read from the dictionary.
                    data.Type = "Link";

                    if (annot["/NM"] != null)
                    {
                        data.Name = doc.StringReader(annot["/NM"]);
                    }

                    string actionstruct = annot["/A"];
                    PDFDictionary actiondictionary = null;
                    if (PDFUtils.StartsWith(actionstruct, "<<"))
                    {
                        actiondictionary = new PDFDictionary(actionstruct);
                    }
                    else
                    {
                        actiondictionary = doc.getDictionaryFromID(PDFUtils.IntParseFast(actionstruct.Split(' ')[0]));
                    }

                    if (annot["/T"] != null)
                    {
                        data.Title = doc.StringReader(annot["/T"]);
                    }

                    // For URI actions, the link's text is the decoded URI. For other action types,
                    // it falls back to appearance text below.
                    if (actiondictionary["/URI"] != null)
                    {
                        data.Text = doc.StringReader(actiondictionary["/URI"]);
                    }

                    if (string.IsNullOrEmpty(data.Text) && annot["/AP"] != null)
                    {
                        data.Text = parseAP(annot["/AP"]);
                    }


                    if (annot["/Rect"] != null)
                    {
                        double[] rectangle = ReadRect(annot["/Rect"]);
                        data.Rectangle = new RectangleF((float)rectangle[0], (float)rectangle[1], (float)rectangle[2], (float)rectangle[3]);
                    }

                    result.Add(data);
                }
            }

            return result.ToArray();
        }

        #endregion

        #region properties

        public bool UnwrapText
        {
            get { return _unwrapText; }
            set { _unwrapText = value; }
        }


        /// <summary>
        /// Unrotated size of the bounding box. OriginalHeight below is computed the same way from
        /// the y bounds.
        /// </summary>
        public double OriginalWidth
        {
            get
            {
                return boundingx1 - boundingx0;
            }
        }

        public double OriginalHeight
        {
            get
            {
                return boundingy1 - boundingy0;
            }
        }

        /// <summary>
        /// Computed on first read and cached. A cached value below double.Epsilon counts as not yet
        /// computed, so the bounding box and angle must be set before the first read. With
        /// auto-rotation, the result is the width of the rotated box, |h·sin| + |w·cos|, rounded to
        /// two places. For example, w=612 and h=792 at 30° give 396 + 530.0075, which rounds to
        /// 926.01.
        /// </summary>
        public double Width
        {
            get
            {
                if (Width_cached < double.Epsilon)
                {
                    double result = boundingx1 - boundingx0;
                    if (autoRotate)
                    {
                        double rad = AutoRotateAngle * Math.PI / 180.0;
                        double normalheight = boundingy1 - boundingy0;
                        result = (normalheight * Math.Abs(Math.Sin(rad)) + result * Math.Abs(Math.Cos(rad)));
                        result = Math.Round(result, 2);
                    }

                    Width_cached = result;
                }

                return Width_cached;
            }
        }

        /// <summary>
        /// Same caching rule as Width, with the roles of the box's sides swapped: at 90°, a 612 by
        /// 792 box reports a Height of 612.
        /// </summary>
        public double Height
        {
            get
            {
                if (Height_cached < double.Epsilon)
                {

                    double result = boundingy1 - boundingy0;
                    if (autoRotate)
                    {
                        double rad = AutoRotateAngle * Math.PI / 180.0;
                        double normalwidth = boundingx1 - boundingx0;
                        result = (normalwidth * Math.Abs(Math.Sin(rad)) + result * Math.Abs(Math.Cos(rad)));
                        result = Math.Round(result, 2);
                    }

                    Height_cached = result;
                }

                return Height_cached;
            }
        }

        /// <summary>
        /// The page's crop box, or its media box (rotated Width by Height) when the crop box is ignored or not used.
        /// </summary>
        internal RectangleF ActualBox(bool ignoreCropBox)
        {
            // The crop box is stored as two corners and converted to origin plus size, so
            // [10,20,600,780] becomes (10,20,590,760).
            if (!ignoreCropBox && UseCropBox && cropbox != null && cropbox.Length == 4)
                return new RectangleF((float)cropbox[0], (float)cropbox[1], (float)(cropbox[2] - cropbox[0]), (float)(cropbox[3] - cropbox[1]));
            return new RectangleF((float)boundingx0, (float)boundingy0, (float)Width, (float)Height);
        }


        //startX e startY misurati dall'alto (da usare con estrattori di testo)
        //startX startY dal boundingpoint
        //coordinate assolute
        // illimitato anche nel caso di AutoRotate

        public void PageSetExtractionArea(double startX, double startY, double width, double height) //from top , unlimited in autoRotate
        {
            // startY is measured from the top of the page and converted to PDF's bottom-up y axis.
            // With a crop box [0,0,612,792], startY 100 and height 200 give y0 = 792-100-200 = 492
            // and y1 = 692.
            if (UseCropBox && cropbox != null && cropbox.Length == 4) //con tutta probabilità non supporta AutoRotate
            {
                extractionx0 = startX + cropbox[0];
                extractiony0 = cropbox[3] - startY - height;
                extractionx1 = startX + width + cropbox[0];
                extractiony1 = cropbox[3] - startY;
            }
            else
            {
                // Without a crop box, the rotated Height and the bounding origin are used, so the
                // area can extend beyond the unrotated box.
                extractionx0 = startX + boundingx0;
                extractiony0 = Height - startY - height + boundingy0;
                extractionx1 = startX + width + boundingx0;
                extractiony1 = Height - startY + boundingy0;
            }
        }

        /// <summary>
        /// The coordinates are already bottom-up. They are only shifted by the crop box origin when
        /// a crop box is used, and are otherwise taken as absolute.
        /// </summary>
        internal void PageSetExtractionAreaInPDFCoordinates(double x0, double y0, double x1, double y1)
        {
            if (UseCropBox && cropbox != null && cropbox.Length == 4) //con tutta probabilità non supporta AutoRotate
            {
                extractionx0 = x0 + cropbox[0];
                extractiony0 = y0 + cropbox[1];
                extractionx1 = x1 + cropbox[0];
                extractiony1 = y1 + cropbox[1];
            }
            else
            {
                extractionx0 = x0;
                extractiony0 = y0;
                extractionx1 = x1;
                extractiony1 = y1;
            }
        }

        /// <summary>
        /// Resets to the whole bounding box using the rotated Width and Height, then calls
        /// PageSetCropBox when a crop box is in use and the document is not an image.
        /// </summary>
        public void PageResetExtractionArea() //limited in autoRotate
        {
            extractionx0 = boundingx0;
            extractiony0 = boundingy0;
            extractionx1 = boundingx0 + Width;
            extractiony1 = Height + boundingy0;
            if (UseCropBox && doc.DocumentType != DocumentType.Image)
            {
                PageSetCropBox();
            }
        }

        /// <summary>
        /// True when every edge matches the full box within 0.00005, or when the area fully
        /// contains the box.
        /// </summary>
        public bool IsExtractingWholePage()
        {
            if (Math.Abs(extractionx0 - boundingx0) < 0.00005 && Math.Abs(extractionx1 - (boundingx0 + Width)) < 0.00005 && Math.Abs(extractiony0 - (boundingy0)) < 0.00005 && Math.Abs(extractiony1 - (boundingy0 + Height)) < 0.00005)
            {
                return true;
            }
            else if (extractionx0 <= boundingx0 && extractionx1 >= boundingx0 + Width && extractiony0 <= boundingy0 && extractiony1 >= boundingy0 + Height)
            {
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// The getter rounds the stored angle to an integer and returns 0 while AutoRotate is off.
        /// The setter brings the angle into 0..360, so 450 becomes 90 and -90 becomes 270, while
        /// 360 stays 360. Setting it also turns AutoRotate on.
        /// </summary>
        public virtual int AutoRotateAngle
        {
            get
            {

                return AutoRotate ? (int)Math.Round(autoRotateAngle, 0) : 0;
            }
            set
            {
                autoRotateAngle = (double)value;
                while (autoRotateAngle > 360)
                    autoRotateAngle -= 360;
                while (autoRotateAngle < 0)
                    autoRotateAngle += 360;
                AutoRotate = true;
            }
        }

        /// <summary>
        /// unknownchar is passed to every parser and rendering context created in this file.
        /// </summary>
        protected string Unknown
        {
            get { return unknownchar; }
            set { unknownchar = value; }
        }

        #endregion

        #region getter

        public int Id { get { return objid; } }

        public int Offset { get { return offset; } }

        public PDFDictionary Dictionary
        {
            get { return dict; }
        }

        /// <summary>
        /// The _normalizedPageObjects flag is true only while ParseObjects runs, and ParseObjects
        /// fills normalizedpageobjects during that call.
        /// </summary>
        public List<PDFRenderingSnapshot> NormalizedPageObjects(bool tcspace, bool sort, bool SeparateTextObjects)
        {
            _normalizedPageObjects = true;
            ParseObjects(tcspace, sort, SeparateTextObjects);
            _normalizedPageObjects = false;
            return normalizedpageobjects;
        }

        internal List<PDFRenderingSnapshot> NormalizedImageObjects { get => normalizedimageobjects; set => normalizedimageobjects = value; }
        #endregion

        /// <summary>
        /// Builds a separate converter for the object with id formid, using the caller's scale and
        /// the target box.
        /// </summary>
        public static PDFConverterBase getEmbedddedForm(int formid, ref PDFDocument doc, double coordscalex, double coordscaley, double[] target)
        {
            PDFConverterBase newpage = new PDFConverterBase(formid, doc, coordscalex, coordscaley, target);
            return newpage;
        }

        /// <summary>
        /// Used as the parser callback for nested forms. It parses form oId as its own page with
        /// the options saved by Parse. When the current graphics state has a soft mask other than
        /// /None, it also parses the mask's /G form, bounded by this form's /BBox. Snapshots from
        /// both are returned together.
        /// </summary>
        internal virtual PDFRenderingSnapshot[] processEmbeddedForm(PDFContentStreamParser sender, PDFDictionary oDictionary, int oId, ref PDFDocument doc, PDFRenderingContext renderingContext)
        {
            PDFDictionary group = null;

            string groups = oDictionary["/Group"];
            int id = 0;
            if (PDFUtils.isPDFObject(groups, out id))
            {
                group = doc.getDictionaryFromID(id);
            }
            else
            {
                group = new PDFDictionary(groups);
            }

            // /BBox may be an indirect reference, so it is resolved to its array text before being
            // turned into four numbers.
            string strbbox = doc.getObjectAsStringFromString(oDictionary["/BBox"]);

            double[] tlcoo = PDFUtils.PDFArrayToDoubleArray(strbbox);
            List<PDFRenderingSnapshot> all = new List<PDFRenderingSnapshot>();

            PDFConverterBase xobjectpage = getEmbedddedForm(oId, ref doc, coordinatescalex, coordinatescaley, tlcoo);
            // saved_tcspace, saved_sortmiddle and saved_SeparateTextObjects are assigned in Parse
            // before the content parser runs, which is when this callback fires.
            List<PDFRenderingSnapshot> xobjectsnapshots = xobjectpage.Parse(saved_tcspace, saved_sortmiddle, saved_SeparateTextObjects);
            if (xobjectsnapshots != null)
                all.AddRange(xobjectsnapshots.ToArray());

            if (renderingContext.graphicsstate.softmask != null && renderingContext.graphicsstate.softmask.ToLower() != "/none")
            {
                int sid = 0;
                PDFDictionary softmaskdictionary = null;
                if (PDFUtils.isPDFObject(renderingContext.graphicsstate.softmask, out sid))
                {
                    softmaskdictionary = doc.getDictionaryFromID(sid);
                }
                else
                {
                    // The soft mask is either an indirect reference or an inline dictionary, read
                    // the same way as /Group above.
                    softmaskdictionary = new PDFDictionary(renderingContext.graphicsstate.softmask);
                }

                if (PDFUtils.isPDFObject(softmaskdictionary["/G"], out sid))
                {
                    xobjectpage = getEmbedddedForm(sid, ref doc, coordinatescalex, coordinatescaley, tlcoo);
                    // The corners are ordered with Min and Max so that, for example, a BBox of
                    // [100 50 0 0] gives x 0..100 and y 0..50. The extraction area is then reset
                    // to match that box.
                    xobjectpage.boundingx0 = Math.Min(tlcoo[0], tlcoo[2]);
                    xobjectpage.boundingx1 = Math.Max(tlcoo[0], tlcoo[2]);
                    xobjectpage.boundingy0 = Math.Min(tlcoo[1], tlcoo[3]);
                    xobjectpage.boundingy1 = Math.Max(tlcoo[1], tlcoo[3]);
                    xobjectpage.PageResetExtractionArea();

                    xobjectsnapshots = xobjectpage.Parse(saved_tcspace, saved_sortmiddle, saved_SeparateTextObjects);
                    if (xobjectsnapshots != null)
                        all.AddRange(xobjectsnapshots.ToArray());
                }

            }

            xobjectpage.Dispose();
            xobjectpage = null;
            return all.ToArray();

        }

    internal List<PDFRenderingSnapshot> Parse(bool tcspace, bool sortmiddle, bool SeparateTextObjects)
        {
            // In TextFromRepairedFontsOnly mode, or for image documents, the page content is not
            // parsed. The list is replaced by an empty one on each call, so only control snapshots
            // and filters apply.
            if (OCRModeToUse == OCRMode.TextFromRepairedFontsOnly || doc.DocumentType == DocumentType.Image)
            {
                if (parsedpageobjects != null)
                {
                    parsedpageobjects.Clear();
                    parsedpageobjects = null;
                }

                parsedpageobjects = new List<PDFRenderingSnapshot>();
            }

            else if (parsedpageobjects == null)
            {
                // Otherwise the content stream is parsed only while parsedpageobjects is null.
                // Later calls reuse the stored snapshots.
                PDFContentStreamParser contentparser = new PDFContentStreamParser(unknownchar, tcspace, AutoRotateAngle, OriginalWidth, OriginalHeight, Height, boundingx0, boundingx1, boundingy0, boundingy1, coordinatescalex, coordinatescaley, ExtraOffset);

                // Each progress step reported by the parser is forwarded to
                // AddProgressAndCheckCancellation.
                contentparser.ProgressReport = new PDFContentStreamParser.ProgressReportCallback(step =>
                {
                    AddProgressAndCheckCancellation(1, 20);
                });

                // Forms are rasterized only when an image or vector layer is enabled.
                contentparser.rasterizeforms = (EnableImagesLayer || EnableVectorImagesLayer);
                // These options must be saved before the Parse call below, because
                // processEmbeddedForm reads them while that call is still running.
                saved_tcspace = tcspace;
                saved_sortmiddle = sortmiddle;
                saved_SeparateTextObjects = SeparateTextObjects;
                // Content groups of controls are parsed only in ContentGroups column detection
                // mode.
                bool parsecontrol = this.ColumnDetectionMode == ColumnDetectionMode.ContentGroups;
                parsedpageobjects = contentparser.Parse(ref dict, ref doc, true, parsecontrol: parsecontrol, callback: processEmbeddedForm);

                // In these OCR modes, only images, vectors and form images are kept, and all text
                // snapshots are removed.
                if (OCRModeToUse == OCRMode.TextFromImagesAndVectorsAndRepairedFonts || OCRModeToUse == OCRMode.TextFromImagesAndVectorsAndRepairedFonts || OCRModeToUse == OCRMode.TextFromImagesAndRepairedFonts || OCRModeToUse == OCRMode.TextFromImagesOnly || OCRModeToUse == OCRMode.TextFromVectorsOnly || OCRModeToUse == OCRMode.TextFromImagesAndVectorsOnly)
                {
                    for (int i = parsedpageobjects.Count - 1; i >= 0; i--)
                    {
                        PDFRenderingSnapshot p = parsedpageobjects[i];
                        if (p.IsImage || p.IsVector || p.isformimage)
                        {
                            //leave it
                        }
                        else
                        {
                            parsedpageobjects.RemoveAt(i);
                        }
                    }
                }

                // With a non-default code page, each text snapshot's content is decoded again from
                // its stored encodedbytes.
                if (TextEncodingCodePage != DEFAULT_TEXT_ENCODING_CODEPAGE)
                {
                    for (int i = parsedpageobjects.Count - 1; i >= 0; i--)
                    {
                        PDFRenderingSnapshot p = parsedpageobjects[i];
                        if (p.IsImage || p.IsVector || p.isformimage)
                        {
                            //leave it
                        }
                        else
                        {
                            if (p.IsControlSourceType)
                            {
                                // Control names are turned back into their raw bytes through
                                // Latin-1, so each char keeps its byte value, and re-decoded.
                                p.ControlName = Encoding.GetEncoding(TextEncodingCodePage).GetString(Encoding.GetEncoding(28591).GetBytes(p.ControlName));
                            }
                            p.Content = Encoding.GetEncoding(TextEncodingCodePage).GetString(p.encodedbytes.ToArray());
                        }
                    }
                }

                contentparser.ProgressReport = null;
            }

            // Control snapshots from ParseControls are appended after the page content on every
            // call, including calls that reuse stored content.
            List<PDFRenderingSnapshot> annotationsnapshots = ParseControls(annots);
            if (annotationsnapshots != null)
            {
                parsedpageobjects.AddRange(annotationsnapshots);
                annotationsnapshots.Clear();
                annotationsnapshots = null;
            }

            // Filters run last, so they also apply to control snapshots. Any snapshot that fails
            // CheckSnapshotAgainstFilters is removed, walking backward so removals do not shift
            // unvisited indices.
            if (Filters.Count > 0)
            {
                for (int i = parsedpageobjects.Count - 1; i >= 0; i--)
                {
                    PDFRenderingSnapshot snapshot = parsedpageobjects[i];

                    if (!CheckSnapshotAgainstFilters(snapshot))
                    {
                        parsedpageobjects.RemoveAt(i);
                        snapshot = null;
                    }
                }
            }

            return parsedpageobjects;
        }
    }
}
