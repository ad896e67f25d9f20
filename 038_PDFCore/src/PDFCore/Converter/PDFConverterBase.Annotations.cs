/*
 * Turns a page's annotations and form widgets into text and rendering snapshots, and holds the
 * page-geometry and parse-caching members those paths use. ParseAnnotations joins control text
 * with ParseAnnotationText. ParseAnnotationText walks the annots array and, depending on the
 * Extract* flags, emits titles, contents, rich text through RCReader, and appearance-stream text
 * through parseAP. parseAP and Parse both run PDFContentStreamParser over content streams and pass
 * processEmbeddedForm as the callback, so nested form XObjects are parsed by a fresh converter
 * with the flags Parse stored. Width, Height and the extraction-area methods share the bounding
 * box fields, and Width and Height cache their first result.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using PDFCore.Filters;
using PDFCore.Graphics;
using PDFCore.Rendering;
using PDFCore.Utils;
using PDFCore.Font;

namespace PDFCore.Converter
{
    #region Base extractor object

    internal partial class PDFConverterBase : IDisposable
    {
        /// <summary>
        /// Pulls the visible text out of an appearance dictionary (/AP). Each entry is resolved. A
        /// form XObject, or anything with /BBox, is parsed directly. A dictionary of appearance
        /// states is walked instead, and every state whose key does not occur in filterbyKeys is
        /// parsed. Returns an empty string for null or empty input, and puts a CRLF after each
        /// entry once the builder holds text.
        /// </summary>
        protected string parseAP(string ap, string filterbyKeys)
        {
            if (String.IsNullOrEmpty(ap))
            {
                return "";
            }

            // Both sides of the filter test are upper-cased, so matching ignores case. The test is
            // a substring search, so with filterbyKeys "/OFF" a state named "/Off" is skipped, and
            // so is any key whose text occurs inside the filter string.
            filterbyKeys = filterbyKeys.ToUpper();

            StringBuilder sb = new StringBuilder();
            PDFDictionary item_dict = null;

            item_dict = doc.getDictionaryFromString(ap);
            // Entries are visited in the dictionary's enumeration order; the break statements
            // below stop the walk early on /N and /D.
            foreach (DictionaryEntry de in item_dict)
            {
                string subitem = item_dict[(string)de.Key];
                PDFDictionary subitem_dict = null;
                subitem_dict = doc.getDictionaryFromString(subitem);
                // A stream with /Subtype /Form or a /BBox is treated as one appearance; otherwise
                // the value is read as a dictionary of named appearance states.
                if (subitem_dict.IsSubtype("/Form") || subitem_dict["/BBox"] != null)
                {
                    // The parser and context receive the converter's rotation, page size, bounding
                    // box and coordinate scale, the same values Parse gives the page parser, so
                    // appearance text is placed in the page's coordinate space.
                    PDFContentStreamParser p = new PDFContentStreamParser(unknownchar, ExtractTcSpace, AutoRotateAngle, OriginalWidth, OriginalHeight, Height, boundingx0, boundingx1, boundingy0, boundingy1, coordinatescalex, coordinatescaley, ExtraOffset);
                    // Fonts come from the appearance's own resources first; when getFonts returns
                    // null, the page dictionary's fonts are used instead.
                    List<PDFFont> fonts = PDFContentStreamParser.getFonts(subitem_dict, ref doc, unknownchar);
                    if (fonts == null)
                    {
                        fonts = PDFContentStreamParser.getFonts(dict, ref doc, unknownchar);
                    }
                    PDFRenderingContext context = new PDFRenderingContext(ref doc, unknownchar, fonts, AutoRotateAngle, OriginalWidth, OriginalHeight, Height, ExtraOffset, boundingx0, boundingx1, boundingy0, boundingy1, coordinatescalex, coordinatescaley, true);

                    if (subitem_dict["/Resources"] != null)
                    {
                        string ss = subitem_dict["/Resources"];

                        PDFDictionary resources = null;
                        int resources_id = 0;

                        // A /Resources value of three space-separated tokens with an integer
                        // first, such as "12 0 R", is fetched by object number. Any other value,
                        // including an inline dictionary, is parsed in place.
                        if (ss.Split(' ').Length == 3)
                        {
                            if (PDFUtils.TryIntParseFast(ss.Split(' ')[0], ref resources_id))
                            {
                                resources = doc.getDictionaryFromID(resources_id);
                            }
                            else
                            {
                                resources = new PDFDictionary(subitem_dict["/Resources"]);
                            }
                        }
                        else
                        {
                            resources = new PDFDictionary(subitem_dict["/Resources"]);
                        }
                        // Graphics states, patterns and shadings are set on the context only when
                        // the resources name them; otherwise those context members keep whatever
                        // the constructor gave them.
                        if (resources["/ExtGState"] != null)
                        {
                            context.graphicsstates = PDFUtils.nameList(resources["/ExtGState"], ref doc);
                        }
                        if (resources["/Pattern"] != null)
                        {
                            context.patterns = PDFUtils.nameList(resources["/Pattern"], ref doc);
                        }
                        if (resources["/Shading"] != null)
                        {
                            context.shadings = PDFUtils.nameList(resources["/Shading"], ref doc);
                        }
                    }

                    List<PDFObject> maskimagelist = new List<PDFObject>();
                    List<PDFObject> imglist = new List<PDFObject>();
                    // Colour spaces follow the same fallback as fonts: the appearance's own list,
                    // else the page's.
                    List<string> colorspaceslist = PDFContentStreamParser.getColorspaces(subitem_dict, doc);
                    if (colorspaceslist == null)
                    {
                        colorspaceslist = PDFContentStreamParser.getColorspaces(dict, doc);
                    }
                    PDFContentStreamParser.buildimageformList(ref subitem_dict, ref doc, out maskimagelist, out imglist);

                    // The object number is the first token of the entry value, so this path reads
                    // the value as an indirect reference like "15 0 R". If decoding yields null,
                    // the parser gets an empty stream and produces nothing to append.
                    PDFObject opobj = doc.getObjectFromID(PDFUtils.IntParseFast(subitem.Split(' ')[0]));
                    var objstr = new MemoryStream(PDFObjectDecoder.ByteDecoder(opobj, doc) ?? new byte[0]);
                    List<PDFRenderingSnapshot> tmpobjects = p.parse(ref objstr, ref fonts, ref context, ref imglist, ref maskimagelist, ref colorspaceslist, ref doc, decodeimages: true, processembeddedform: new PDFContentStreamParser.EmbeddedFormProcessingCallback(processEmbeddedForm));
                    // Walks backwards so RemoveAt does not shift entries not yet visited.
                    // Snapshots whose content is "8" in the base-14 /ZaDb font are dropped before
                    // the text is built.
                    for (int i = tmpobjects.Count - 1; i >= 0; i--)
                    {
                        PDFRenderingSnapshot o = tmpobjects[i];
                        if ((o.Content == "8") && o.Font.isBase14Font && o.Font.Name == "/ZaDb")
                        {
                            o = null;
                            tmpobjects.RemoveAt(i);
                        }
                    }

                    // parseText turns the remaining snapshots into a string, which is appended
                    // even when it is empty.
                    string txt = parseText(tmpobjects);
                    sb.Append(txt);

                    // Once the normal appearance (/N) yields text the loop ends, so the other
                    // appearances of the same annotation are not added. The down appearance (/D)
                    // ends the loop whether or not it produced text.
                    if (txt.Length > 0)
                    {                       
                        if ((string)de.Key == "/N")
                        {
                            break;
                        }
                    }

                    if ((string)de.Key == "/D")
                    {
                        break;
                    }
                }
                else
                {
                    // State-dictionary path: each state's value is resolved by the object number
                    // in its first token, and only form XObjects are parsed.
                    foreach (DictionaryEntry k in subitem_dict)
                    {
                        // IndexOf returns -1 when the key is absent from filterbyKeys, so only
                        // unfiltered states pass.
                        if (filterbyKeys.IndexOf(k.Key.ToString().ToUpper()) <= - 1)
                        {
                            string v = subitem_dict[(string)k.Key];
                            PDFDictionary d = doc.getDictionaryFromID(PDFUtils.IntParseFast(v.Split(' ')[0]));
                            if (d.IsSubtype("/Form"))
                            {
                                PDFContentStreamParser p = new PDFContentStreamParser(unknownchar, ExtractTcSpace, AutoRotateAngle, OriginalWidth, OriginalHeight, Height, boundingx0, boundingx1, boundingy0, boundingy1, coordinatescalex, coordinatescaley, ExtraOffset);
                                List<PDFFont> fonts = PDFContentStreamParser.getFonts(d, ref doc, unknownchar);
                                if (fonts == null)
                                {
                                    fonts = PDFContentStreamParser.getFonts(dict,  ref doc, unknownchar);
                                }
                                PDFRenderingContext context = new PDFRenderingContext(ref doc, unknownchar, fonts, AutoRotateAngle, OriginalWidth, OriginalHeight, Height, ExtraOffset, boundingx0, boundingx1, boundingy0, boundingy1, coordinatescalex, coordinatescaley, true);

                                List<PDFObject> maskimagelist = new List<PDFObject>();
                                List<PDFObject> imglist = new List<PDFObject>();
                                List<string> colorspaceslist = PDFContentStreamParser.getColorspaces(d, doc);
                                if (colorspaceslist == null)
                                {
                                    colorspaceslist = PDFContentStreamParser.getColorspaces(dict, doc);
                                }
                                PDFContentStreamParser.buildimageformList(ref d, ref doc, out maskimagelist, out imglist);

                                PDFObject opobj = doc.getObjectFromID(PDFUtils.IntParseFast(v.Split(' ')[0]));
                                // Unlike the direct form path, a state whose stream decodes to
                                // null is skipped entirely.
                                byte[] objdata = PDFObjectDecoder.ByteDecoder(opobj, doc);
                                if (objdata != null)
                                {
                                    var objstr = new MemoryStream(objdata);
                                    List<PDFRenderingSnapshot> tmpobjects = p.parse(ref objstr, ref fonts, ref context, ref imglist, ref maskimagelist, ref colorspaceslist, ref doc, decodeimages: true, processembeddedform: new PDFContentStreamParser.EmbeddedFormProcessingCallback(processEmbeddedForm));
                                    for (int i = tmpobjects.Count - 1; i >= 0; i--)
                                    {
                                        PDFRenderingSnapshot o = tmpobjects[i];
                                        if ((o.Content == "8") && o.Font.isBase14Font && o.Font.Name == "/ZaDb")
                                        {
                                            o = null;
                                            tmpobjects.RemoveAt(i);
                                        }
                                    }

                                    string txt = parseText(tmpobjects);
                                    sb.Append(txt);

                                    // Here break leaves only the loop over states; the outer loop
                                    // over appearance entries carries on.
                                    if (txt.Length > 0)
                                    {
                                        if ((string)de.Key == "/N")
                                        {
                                            break;
                                        }
                                    }
                                    if ((string)de.Key == "/D")
                                    {
                                        break;
                                    }
                                }
                            }
                            // Each unfiltered state is followed by CRLF, unless EndsWithCRLF
                            // reports one already there, so text from two states lands on separate
                            // lines.
                            if (sb.Length > 0) { if (!sb.EndsWithCRLF()) { sb.Append("\r\n"); } }
                        }
                    }                   
                }
                
                if (sb.Length > 0) { if (!sb.EndsWithCRLF()) { sb.Append("\r\n"); } }

            }
            return sb.ToString();
        }


        /// <summary>
        /// Converts an annotation's /RC rich-text value into plain text. An indirect "n g R" value
        /// is expanded first, and a literal "(...)" string is decoded with CR and LF removed. Then
        /// runs of spaces are shrunk and every &lt;...&gt; tag is dropped, with a CRLF after each
        /// closing paragraph tag. Example: "&lt;p&gt;Hello&lt;/p&gt;&lt;p&gt;World&lt;/p&gt;" gives
        /// "Hello\r\nWorld\r\n".
        /// </summary>
        private string RCReader(string s)
        {
            StringBuilder sb = new StringBuilder();
            bool descriptor = false;
            string[] spl = s.Split(' ');
            if (spl.Length == 3)
            {
                if (spl[2] == "R")
                {
                    s = doc.ExpandObject(PDFUtils.IntParseFast(spl[0]));
                }
            }

            //extract only text
            if (PDFUtils.StartsWith(s, '('))
            {
                s = doc.StringReader(s).Replace("\r", "").Replace("\n", "").Trim();
            }

            s = PDFUtils.ShrinkContinuousSpaces(s);
            // Spaces just inside angle brackets are removed so that tag names collected in buff match
            // the short forms tested below. Example: "< /p >" becomes "</p>".
            s = s.Replace("< ", "<").Replace(" >", ">");
            string buff = "";
            // A two-state scanner: outside a tag, characters are copied to the output; inside a
            // tag, they are gathered into buff until '>' closes it. Any text after a '<' that
            // never closes is dropped.
            for (int i = 0; i < s.Length; i++)
            {
                if (!descriptor)
                {
                    if (s[i] == '<')
                    {
                        buff = "";
                        descriptor = true;
                    } else
                    {
                        sb.Append(s[i]);
                    }

                } else
                {
                    if (s[i] == '>')
                    {
                        // Closing a tag ends tag mode. The paragraph-end spellings tested below
                        // each add one line break, unless the text already ends with one; every
                        // other tag vanishes without a trace.
                        descriptor = false;

                        //also, xhtml tags
                        if ((buff == "/p" || buff == "/ p" || buff == "p /") && !sb.EndsWithCRLF())
                        {
                            sb.Append("\r\n");
                        }
                    } else
                    {
                        buff += s[i];
                    }
                }
            }

            return sb.ToString();
            
        }

        /// <summary>
        /// Builds the annotation section of the extracted text. Markup annotations (text, line,
        /// shape, polygon and text-markup subtypes) and stamps print a header, then title, contents
        /// and appearance text as their Extract* flags allow. Link annotations without /Dest print
        /// the URI of their action. After each annotation, a CRLF is ensured once the builder holds
        /// text.
        /// </summary>
        protected virtual string ParseAnnotationText()
        {
            StringBuilder sb = new StringBuilder();

            foreach (PDFDictionary annot in annots)
            {
                if (annot.IsSubtype("/Text") ||
                    annot.IsSubtype("/Line") ||
                    annot.IsSubtype("/Square") ||
                    annot.IsSubtype("/Circle") ||
                    annot.IsSubtype("/Polygon") ||
                    annot.IsSubtype("/PolyLine") ||
                    annot.IsSubtype("/Highlight") ||
                    annot.IsSubtype("/Underline") ||
                    annot.IsSubtype("/Squiggly") ||
                    annot.IsSubtype("/StrikeOut"))
                {

                    // The header is written when any of the three flags is set, even if the
                    // annotation then supplies no title, contents or appearance, so a bare
                    // "[Annotation]" line can appear.
                    if (ExtractAnnotationTitles || ExtractAnnotations || ExtractAnnotationActions)
                    {
                        sb.Append("[Annotation]");
                    }
                    if (annot["/T"] != null && ExtractAnnotationTitles)
                    {
                        sb.Append(" ");
                        sb.Append(doc.StringReader(annot["/T"]));
                    }
                    // /Contents wins over /RC: rich text is read only when plain contents are
                    // absent.
                    if (annot["/Contents"] != null && ExtractAnnotations)
                    {
                        sb.Append("\r\n");
                        sb.Append(doc.StringReader(annot["/Contents"]));
                    } else if (annot["/RC"] != null && ExtractAnnotations)
                    {
                        sb.Append("\r\n");
                        sb.Append(RCReader(annot["/RC"]));
                    }
                    if (annot["/AP"] != null && ExtractAnnotationActions)
                    {
                        sb.Append("\r\n");
                        sb.Append(parseAP(annot["/AP"]));
                    }
                } else if (annot.IsSubtype("/Link") && annot["/Dest"] == null)
                {
                    if (annot["/A"] != null && ExtractLinkAnnotations)
                    {
                        string a = annot["/A"];
                        PDFDictionary actiond = null;
                        // The /A value is either an inline "<<...>>" dictionary or an indirect
                        // reference whose first token is the object number.
                        if (PDFUtils.StartsWith(a, "<<"))
                        {
                            actiond = new PDFDictionary(a);
                        }
                        else
                        {
                            actiond = doc.getDictionaryFromID(PDFUtils.IntParseFast(a.Split(' ')[0]));
                        }
                        // Only actions with a /URI produce a [Link] entry. Other actions add
                        // nothing here, though the appearance below is still read when
                        // ExtractLinkAnnotationActions is set.
                        if (actiond["/URI"] != null)
                        {
                            sb.Append("[Link]");
                            if (ExtractLinkAnnotationTitles && annot["/T"] != null)
                            {
                                sb.Append(" ");
                                sb.Append(doc.StringReader(annot["/T"]));
                            }
                            sb.Append("\r\n");
                            sb.Append(doc.StringReader(actiond["/URI"]));
                        }
                    }
                    if (annot["/AP"] != null && ExtractLinkAnnotationActions)
                    {
                        sb.Append("\r\n");
                        sb.Append(parseAP(annot["/AP"]));
                    }
                } else if (annot.IsSubtype("/Stamp"))
                {
                    if (ExtractAnnotationTitles || ExtractAnnotations || ExtractAnnotationActions)
                    {
                        sb.Append("[Stamp]");
                    }
                    if (annot["/T"] != null && ExtractAnnotationTitles)
                    {
                        sb.Append(" ");
                        sb.Append(doc.StringReader(annot["/T"]));
                    }
                    if (annot["/Contents"] != null && ExtractAnnotations)
                    {
                        sb.Append("\r\n");
                        sb.Append(doc.StringReader(annot["/Contents"]));
                    }
                    else if (annot["/Name"] != null && ExtractAnnotations)
                    {
                        // Without /Contents, the stamp's /Name is made readable: the leading slash
                        // is removed and a space is put before each later capital, so
                        // "/NotApproved" becomes "Not Approved".
                        string s = annot["/Name"];
                        s = s.Substring(1);
                        sb.Append("\r\n");
                        sb.Append(s[0]);
                        for (int i = 1; i < s.Length; i++)
                        {
                            if (Char.IsUpper(s[i]))
                            {
                                sb.Append(" ");
                            }
                            sb.Append(s[i]);
                        }
                    }
                    if (annot["/AP"] != null && ExtractAnnotationActions)
                    {
                        sb.Append("\r\n");
                        sb.Append(parseAP(annot["/AP"]));
                    }
                }
                // Closes the annotation's output with CRLF so the next annotation starts on its
                // own line; no break is added while the builder is still empty.
                if (sb.Length > 0) { if (!sb.EndsWithCRLF()) { sb.Append("\r\n"); } }
            }


            return sb.ToString();
        }

        /// <summary>
        /// Returns form-control text followed by annotation text; image-type documents give an
        /// empty string without reading either.
        /// </summary>
        protected virtual string ParseAnnotations()
        {
            if (doc.DocumentType == DocumentType.Image)
            {
                return "";
            }

            return ParseControlText() + ParseAnnotationText();
        }

        /// <summary>
        /// Gets or sets value of flag UnwrapText. When this flage is true then paragraph wrapping
        /// (also known as soft line break or line wrapping) is avoided when it is possible.
        /// Based on location of text and constructs like tabulation, lists, and table area different
        /// paragraph wrapping characters are ignored. For example sentences in the middle of the long
        /// paragraphs can becoem one sentence with out wrapping. Short lines like table cell contents will
        /// not be unwrapped.
        /// The goal of UnwrapText feature is to reduce size of the extracted text file when it is used to
        /// submit data to ChatGPT or OpenAI.
        /// </summary>
        /// <value>Value of flag UnwrapText.</value>
        public bool UnwrapText
        {
            get
            {
                return _unwrapText;
            }
            set
            {
                _unwrapText = value;
            }
        }

        /// <summary>
        /// Gets width of the page before rotation.
        /// </summary>
        /// <value>Width of the page in user space coordinates (points).</value>
        public double OriginalWidth
        {
            get
            {
                return boundingx1 - boundingx0;
            }
        }

        /// <summary>
        /// Gets height of the page before rotation.
        /// </summary>
        /// <value>Height of the page in user space coordinates (points).</value>
        public double OriginalHeight
        {
            get
            {
                return boundingy1 - boundingy0;
            }
        }

        /// <summary>
        /// Gets width of the page after rotation using AutoRotateAngle angle value.
        /// </summary>
        /// <value>Width of the page in user space coordinates (points).</value>
        public double Width
        {
            get
            {
                // Gives the width of the page's box after rotating it by AutoRotateAngle: h·|sin
                // a| + w·|cos a|, rounded to two places when autoRotate is set. Example: a 612 by
                // 792 page at 90 degrees gives 792·1 + 612·0 = 792, and at 0 degrees stays 612.
                // The result is cached in Width_cached, so later changes to the box or angle do
                // not alter it. A cached value below double.Epsilon, such as zero, counts as not
                // yet computed.
                if (Width_cached < double.Epsilon)
                {
                    double r = boundingx1 - boundingx0;

                    if (autoRotate)
                    {
                        double ar = AutoRotateAngle * Math.PI / 180.0;
                        double h = boundingy1 - boundingy0;
                        r = h * Math.Abs(Math.Sin(ar)) + r * Math.Abs(Math.Cos(ar));

                        r = Math.Round(r, 2);
                    }
                    Width_cached = r;
                }
                return Width_cached;
            }
        }

        /// <summary>
        /// Gets height of the page after rotation using AutoRotateAngle angle value.
        /// </summary>
        /// <value>Hidth of the page in user space coordinates (points).</value>
        public double Height
        {
            get
            {
                // Same formula with the roles swapped: w·|sin a| + h·|cos a|. At 90 degrees a 612
                // by 792 page reports 612. Cached in Height_cached under the same below-epsilon
                // rule as Width.
                if (Height_cached < double.Epsilon)
                {
                    double r = boundingy1 - boundingy0;

                    if (autoRotate)
                    {
                        double ar = AutoRotateAngle * Math.PI / 180.0;
                        double w = boundingx1 - boundingx0;
                        r = w * Math.Abs(Math.Sin(ar)) + r * Math.Abs(Math.Cos(ar));

                        r = Math.Round(r, 2);
                    }
                    Height_cached = r;
                }

                return Height_cached;
            }
        }

        /// <summary>
        /// Sets clipping area for all tables, text, and vectors outside of rectangle
        /// of the area indicated by arguments.
        /// </summary>
        /// <param name="startX">Starting x coordinate of the rectangle of the clipping area.</param>
        /// <param name="startY">Starting y coordinate of the rectangle of the clipping area.</param>
        /// <param name="width">Width of the clipping area.</param>
        /// <param name="height">Height of the clipping area.</param>
        public void PageSetExtractionArea(double startX, double startY, double width, double height)
        {
            // Arguments are measured from the top of the page, so y is flipped into bottom-up PDF
            // space using Height. Example: with Height 792, startY 100 and height 200, the area
            // spans y 492 to 692. x is stored as given.
            extractionx0 = startX;
            extractiony0 = this.Height - startY - height;

            extractionx1 = startX + width;
            extractiony1 = this.Height - startY;

            return;
        }

        /// <summary>
        /// Sets clipping area for all tables, text, and vectors outside of rectangle
        /// of the area indicated by arguments.
        /// Note that all values are in PDF coordinates where origin is at Lower-Left corner of the page.
        /// </summary>
        /// <param name="x0">LLeft x coordinate of the rectangle of the clipping area.</param>
        /// <param name="y0">LLeft y coordinate of the rectangle of the clipping area.</param>
        /// <param name="x1">LRight x coordinate of the rectangle of the clipping area.</param>
        /// <param name="y1">LRight y coordinate of the rectangle of the clipping area.</param>
        internal void PageSetExtractionAreaInPDFCoordinates(double x0, double y0, double x1, double y1)
        {
            // Unlike PageSetExtractionArea, no flip and no Height lookup is applied; the four
            // values are stored exactly as passed.
            extractionx0 = x0;
            extractiony0 = y0;

            extractionx1 = x1;
            extractiony1 = y1;

            return;
        }

        /// <summary>
        /// Resets clipping area to cover the whole page. By default, the clipping area
        /// is the whole page. Call this method to clear all visible objects of the clipping area
        /// to cover the whole page.
        /// </summary>
        public void PageResetExtractionArea()
        {
            // The area starts at the bounding box origin and spans the rotated Width and Height,
            // so on a rotated page it covers the rotated extent rather than the raw box.
            extractionx0 = boundingx0;
            extractiony0 = boundingy0;
            extractionx1 = boundingx0 + this.Width;
            extractiony1 = this.Height + boundingy0;

            return;
        }

        public bool IsExtractingWholePage()
        {
            // True when the extraction area reaches or passes every edge of the area
            // PageResetExtractionArea would set, so an area larger than the page also counts as
            // whole.
            return extractionx0 <= boundingx0 && extractionx1 >= boundingx0 + this.Width && extractiony0 <= boundingy0 && extractiony1 >= boundingy0 + Height;
        }

        /// <summary>
        /// Start angle to rotate content of the page. The rotation angle is measured clockwise.
        /// </summary>
        /// <value>Starting angle for auto-rotation. Any value is applicable and legitimate.</value>
        public virtual int AutoRotateAngle
        {
            get
            {
                // Reads as 0 whenever AutoRotate is off, whatever angle was stored; otherwise the
                // stored angle is rounded to the nearest whole degree.
                if (!AutoRotate)
                {
                    return 0;
                }
                return (int)Math.Round(autoRotateAngle, 0);
            }

            set
            {
                // Setting the angle also turns AutoRotate on. The loops bring the angle into 0 to
                // 360 inclusive: -90 becomes 270 and 450 becomes 90, while 360 is kept as 360.
                autoRotateAngle = value;
                while (autoRotateAngle > 360)
                {
                    autoRotateAngle -= 360;
                }
                while (autoRotateAngle < 0)
                {
                    autoRotateAngle += 360;
                }
                AutoRotate = true;
            }
        }

        /// <summary>
        /// Backs the unknownchar value that every parser and rendering context built in this class
        /// receives.
        /// </summary>
        protected string Unknown
        {
            get
            {
                return unknownchar;
            }
            set
            {
                unknownchar = value;
            }

        }
        
        public int Id
        {
            get { return objid; }
        }

        public int Offset
        {
            get { return offset; }
        }

        public PDFDictionary Dictionary
        {
            get { return dict; }
        }

        /// <summary>
        /// Runs ParseObjects with the given flags and hands back the normalizedpageobjects field
        /// itself, so the caller holds the same list instance the converter keeps.
        /// </summary>
        public List<PDFRenderingSnapshot> NormalizedPageObjects(bool tcspace, bool sort, bool SeparateTextObjects)
        {
            ParseObjects(tcspace, sort, SeparateTextObjects);
            return (normalizedpageobjects);
        }

        /// <summary>
        /// Collects all table borders.
        /// </summary>
        /// <param name="useOMR">OCRMode.TableRecognitionBasedOnNativeTableMap or OCRMode.AlwaysTryOCR.</param>
        protected void collectAllTableBordersAndSeparators(bool useOMR)
        {
            // The one-argument form collects horizontal separators only.
            collectAllTableBordersAndSeparators(useOMR, true);

            return;
        }

        /// <summary>
        /// Collects all table borders.
        /// </summary>
        /// <param name="useOMR">OCRMode.TableRecognitionBasedOnNativeTableMap or OCRMode.AlwaysTryOCR.</param>
        protected void collectAllTableBordersAndSeparators(bool useOMR, bool horizontalOnly)
        {
            // Runs once per converter: once the list exists, later calls return at once, whatever
            // flags they pass.
            if (tableSeparatorRectangles != null)
            {
                return;
            }
            useOMR = false; //always native
            if (useOMR)
            {
                return;
            }

            tableSeparatorRectangles = new List<RectangleF>();
            // Only vector snapshots are examined. DrawVector is called with a null Graphics and
            // its flag set, and the rectangles it returns become separator candidates.
            for (int i = 0; i < normalizedpageobjects.Count; i++)
            {
                PDFRenderingSnapshot o = normalizedpageobjects[i];

                if (o.IsVector)
                {
                    System.Drawing.Graphics g = null;
                    RectangleF[] rs = DrawVector(ref o, ref g, true);
                    if ((rs != null) && rs.Length > 0)
                    {
                        foreach (RectangleF r in rs)
                        {
                            RectangleF x = r;

                            // Height is raised to at least 1 before the orientation test. A tiny
                            // 0.2 by 0.2 mark becomes 0.2 wide and 1 high, so it is dropped when
                            // horizontalOnly is set. A 200 by 0.3 line becomes 200 by 1 and is
                            // kept. Width is raised to 1 only for kept rectangles.
                            if (x.Height < 1f)
                            {
                                x.Height = 1f;
                            }

                            if (!horizontalOnly || !(x.Width < x.Height))
                            {
                                if (x.Width < 1f)
                                {
                                    x.Width = 1f;
                                }
                                tableSeparatorRectangles.Add(x);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds a converter for a form XObject by object number, carrying over the caller's
        /// coordinate scale and the target box taken from the form's /BBox.
        /// </summary>
        public static PDFConverterBase getEmbedddedForm(int formid, ref PDFDocument doc, double coordscalex, double coordscaley, double[] target)
        {
            return (new PDFConverterBase(formid, doc, coordscalex, coordscaley, target));
        }

        /// <summary>
        /// Callback given to PDFContentStreamParser for form XObjects met while parsing. The form
        /// is parsed by a separate converter, using the flags Parse last stored in saved_tcspace,
        /// saved_sortmiddle and saved_SeparateTextObjects. When a soft mask other than /None is
        /// supplied, the form named by the mask's /G entry is parsed too, and its snapshots follow
        /// the form's own in the returned array.
        /// </summary>
        internal virtual PDFRenderingSnapshot[] processEmbeddedForm(PDFContentStreamParser sender, PDFDictionary oDictionary, int oId, ref PDFDocument doc, string softmask)
        {
            string graphicgroup = oDictionary["/Group"];
            int groupid = 0;
            if (PDFUtils.isPDFObject(graphicgroup, out groupid))
            {
                doc.getDictionaryFromID(groupid);
            }
            else
            {
                new PDFDictionary(graphicgroup);
            }
            // The /BBox entry is read as a string and turned into a double array, which serves as
            // the target box; the mask branch below reads its first four entries.
            string bbox = doc.getObjectAsStringFromString(oDictionary["/BBox"]);
            double[] target = PDFUtils.PDFArrayToDoubleArray(bbox);

            List<PDFRenderingSnapshot> rl = new List<PDFRenderingSnapshot>();

            PDFConverterBase formconverter = getEmbedddedForm(oId, ref doc, this.coordinatescalex, this.coordinatescaley, target);
            var d = formconverter.Parse(saved_tcspace, saved_sortmiddle, saved_SeparateTextObjects);

            if (d != null)
            {
                rl.AddRange(d.ToArray());
            }

            // The mask is skipped when it is null or when its name is /None in any letter case.
            if (softmask != null && softmask.ToLower() != "/none")
            {
                int mid = 0;
                PDFDictionary ds = null;
                // The soft mask is either an indirect reference, resolved by object number, or an
                // inline dictionary.
                if (PDFUtils.isPDFObject(softmask, out mid))
                {
                    ds = doc.getDictionaryFromID(mid);
                }
                else
                {
                    ds = new PDFDictionary(softmask);
                }
                if (PDFUtils.isPDFObject(ds["/G"], out mid))
                {
                    formconverter = getEmbedddedForm(mid, ref doc, this.coordinatescalex, this.coordinatescaley, target);
                    // The mask form's bounding box is set from the target's two corners in min/max
                    // order, so a box written as [100 200 0 0] still gives x 0 to 100 and y 0 to
                    // 200. The extraction area is then reset to match before parsing.
                    formconverter.boundingx0 = Math.Min(target[0], target[2]);
                    formconverter.boundingx1 = Math.Max(target[0], target[2]);
                    formconverter.boundingy0 = Math.Min(target[1], target[3]);
                    formconverter.boundingy1 = Math.Max(target[1], target[3]);
                    formconverter.PageResetExtractionArea();

                    d = formconverter.Parse(saved_tcspace, saved_sortmiddle, saved_SeparateTextObjects);

                    if (d != null)
                    {
                        rl.AddRange(d.ToArray());
                    }

                    
                }
            }
            formconverter.Dispose();
            formconverter = null;
            return (rl.ToArray());
        }

        /// <summary>
        /// Produces the page's snapshot list. In the repaired-fonts-only OCR mode, or for image
        /// documents, the list is replaced by an empty one on every call. Otherwise the content
        /// stream is parsed only while parsedpageobjects is null, and the list is reused after
        /// that. Control snapshots from ParseControls are appended on every call.
        /// </summary>
        protected List<PDFRenderingSnapshot> Parse(bool tcspace, bool sortmiddle, bool SeparateTextObjects)
        {
            if ((OCRModeToUse == OCRMode.TextFromRepairedFontsOnly) || (doc.DocumentType == DocumentType.Image))
            {
                //clear all objects
                if (parsedpageobjects != null)
                {
                    parsedpageobjects.Clear();
                    parsedpageobjects = null;
                }
                parsedpageobjects = new List<PDFRenderingSnapshot>();
            }
            else if (parsedpageobjects == null)
            {
                PDFContentStreamParser p = new PDFContentStreamParser(unknownchar, tcspace, AutoRotateAngle, OriginalWidth, OriginalHeight, Height, boundingx0, boundingx1, boundingy0, boundingy1,coordinatescalex, coordinatescaley, ExtraOffset);
                // Forms are rasterized only when an image layer or a vector-image layer is
                // enabled.
                p.rasterizeforms = EnableImagesLayer || EnableVectorImagesLayer;
                // The flags are stored before p.Parse because processEmbeddedForm, which can run
                // during that parse, reads them for nested forms.
                saved_tcspace = tcspace;
                saved_sortmiddle = sortmiddle;
                saved_SeparateTextObjects = SeparateTextObjects;
                parsedpageobjects = p.Parse(ref dict, ref doc, true, new PDFContentStreamParser.EmbeddedFormProcessingCallback(processEmbeddedForm));
                // In the OCR modes that take text from images or vectors, every snapshot that is
                // not an image, vector or form image is removed.
                if ((this.OCRModeToUse == OCRMode.TextFromImagesAndVectorsAndRepairedFonts) || (this.OCRModeToUse == OCRMode.TextFromImagesAndVectorsAndRepairedFonts) || (OCRModeToUse == OCRMode.TextFromImagesAndRepairedFonts) || (OCRModeToUse == OCRMode.TextFromImagesOnly) || (OCRModeToUse == OCRMode.TextFromVectorsOnly) || (OCRModeToUse == OCRMode.TextFromImagesAndVectorsOnly))
                {
                    //delete all text
                    for (int i = parsedpageobjects.Count - 1; i >= 0; i--)
                    {
                        PDFRenderingSnapshot o = parsedpageobjects[i];
                        if (!o.IsImage && !o.IsVector && !o.isformimage)
                        {
                            parsedpageobjects.RemoveAt(i);
                            o = null;
                        }
                    }
                }
            }

            List<PDFRenderingSnapshot> tabc = null;
            // ParseControls returns null when the page has no annotations, in which case nothing
            // is appended.
            tabc = ParseControls(this.annots);
            if (tabc != null)
            {
                parsedpageobjects.AddRange(tabc);
                tabc.Clear();
                tabc = null;
            }

            return (parsedpageobjects);
        }

        /// <summary>
        /// Turns the /Widget annotations in the given array into control snapshots, and returns
        /// null for a null or empty array. Field type and flags are read from the widget first,
        /// then from its /Parent dictionary. Widgets with neither carrying /FT are ignored. Choice
        /// fields are skipped, text fields become text-field snapshots, and buttons are split into
        /// check box, push button and radio box.
        /// </summary>
        internal List<PDFRenderingSnapshot> ParseControls(PDFDictionary[] inAnnots)
        {
            if ((inAnnots == null) || (inAnnots.Length == 0))
            {
                return null;
            }

            List<PDFRenderingSnapshot> results = new List<PDFRenderingSnapshot>();

            foreach (PDFDictionary a in inAnnots)
            {
                if (a.IsSubtype("/Widget"))
                {
                    string Parent = a["/Parent"];
                    PDFDictionary Parentdict = null;
                    if (Parent != null)
                    {
                        Parentdict = doc.getDictionaryFromString(Parent);
                    }

                    if ((a["/FT"] != null) || ((Parentdict != null) && (Parentdict["/FT"] != null)))
                    {
                        // A choice type on either the widget or its parent skips the widget, even
                        // when the other names a different type.
                        if (a["/FT"] == "/Ch")
                        {
                            //Skip List Box For Time Being
                            continue;
                        }

                        if ((Parentdict != null) && Parentdict["/FT"] == "/Ch")
                        {
                            //Skip List Box For Time Being
                            continue;
                        }

                        if ((a["/FT"] == "/Tx") || ((Parentdict != null) && Parentdict["/FT"] == "/Tx"))
                        {
                            // Either source naming /Tx makes the widget a text field, and this
                            // test runs before the button test.
                            PDFRenderingSnapshot o = CreateControlObjectSnapshotFromDict(a, Parentdict, SnapshotSourceType.PDFControlTextField);
                            if (o != null)
                            {
                                results.Add(o);
                            }
                        }
                        else if ((a["/FT"] == "/Btn") || ((Parentdict != null) && Parentdict["/FT"] == "/Btn"))
                        {
                            string ParentFf = "";
                            if (a["/Ff"] != null)
                            {
                                ParentFf = a["/Ff"];
                            }
                            else if ((Parentdict != null) && Parentdict["/Ff"] != null)
                            {
                                ParentFf = Parentdict["/Ff"];
                            }

                            // v stays -1 when no /Ff is found or the value fails to parse, and a
                            // -1 sends the button down the check box path below.
                            int v = -1;
                            if (!String.IsNullOrEmpty(ParentFf))
                            {
                                try
                                {
                                    v = PDFUtils.IntParseFast(ParentFf);
                                }
                                catch
                                {
                                    v = -1;
                                }
                            }

                            // A button with a value or options on the widget or its parent, or one
                            // with no usable flags, is treated as a check box.
                            if ((a["/V"] != null) || (a["/Opt"] != null) || ((Parentdict != null) && ((Parentdict["/V"] != null) || (Parentdict["/Opt"] != null))) || (v == -1))
                            {
                                PDFRenderingSnapshot o = CreateControlObjectSnapshotFromDict(a, Parentdict, SnapshotSourceType.PDFControlCheckBox);

                                if (o != null)
                                {
                                    results.Add(o);
                                }
                            }
                            else
                            {
                                if (v > -1)
                                {
                                    // The mask is 1 << 16 because '-' binds tighter than '<<';
                                    // that is bit 17 in the PDF field-flag numbering, which counts
                                    // from 1. Example: Ff 65536 has that bit and becomes a push
                                    // button. Ff 49152, bits 15 and 14 only, does not, so it
                                    // becomes a radio box.
                                    if (((v > -1) && (v & (1 << 17 - 1)) != 0))
                                    {
                                        //addbutton
                                        PDFRenderingSnapshot o = CreateControlObjectSnapshotFromDict(a, Parentdict, SnapshotSourceType.PDFControlPushButton);
                                        results.Add(o);
                                    }
                                    else
                                    {
                                        //addradiobox
                                        PDFRenderingSnapshot o = CreateControlObjectSnapshotFromDict(a, Parentdict, SnapshotSourceType.PDFControlRadioBox);
                                        if (o != null)
                                        {
                                            results.Add(o);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return results;
        }
    }

    #endregion
}
