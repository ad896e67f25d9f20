/*
 * Turns a page's content streams into an ordered list of PDFRenderingSnapshot objects for text
 * runs, paths, images and form XObjects. Parse gathers the page's fonts, XObjects, colour spaces
 * and graphics-state resources, searching up the /Parent chain when the page has none of its own.
 * It joins all content streams into one MemoryStream and builds a PDFRenderingContext. parse then
 * loops on readLine, which cuts the stream into one operator plus its operands, and sends each
 * operator to the context, to colour-space lookup, to Do handling, which can recursively parse
 * forms, or to an inner BT...ET loop. readLine and parse share the readInBT flag and the
 * inline-image fields, and parse must clear readInBT once a text block ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using PDFCore.Font;
using PDFCore.Utils;

namespace PDFCore.Rendering
{
    internal partial class PDFContentStreamParser
    {
        /// <summary>
        /// Copied into the rendering context that Parse creates. It is not copied into the contexts
        /// built for form XObjects inside parse.
        /// </summary>
        public bool type3font;
        /// <summary>
        /// Replacement text for characters that cannot be mapped. It is passed unchanged into every
        /// PDFFont and PDFRenderingContext built by this class.
        /// </summary>
        private readonly string unknownchar;
        /// <summary>
        /// Set from the parseTCSpace constructor argument and copied into the ExtractTcSpace flag
        /// of the context created by Parse.
        /// </summary>
        private readonly bool tcspace;
        /// <summary>
        /// Becomes true when readLine returns a BeginText operator. While it is true, readLine
        /// skips its outside-block operator table and matches only the text-block table. parse sets
        /// it back to false after its inner text loop ends at ET or at the end of the stream.
        /// </summary>
        private bool readInBT;
        /// <summary>
        /// Entries have the form resource name followed by the resolved colour space, as built by
        /// getColorspaces. It stays null when the page has no reachable resources.
        /// </summary>
        private List<string> pageColorspaces;
        /// <summary>
        /// Fonts of the page handed to the most recent Parse call. getFonts returns null when no
        /// resources are found, and that null is stored here unchanged.
        /// </summary>
        private List<PDFFont> pageFonts;
        /// <summary>
        /// Image and form XObjects of the page, filled by buildimageformList during Parse. Each
        /// object's Name holds its resource key, which the Do handling in parse compares against.
        /// </summary>
        private List<PDFObject> pageImages;
        private List<PDFObject> pageForms;
        /// <summary>
        /// This value and the geometry fields up to scaley are fixed at construction and passed
        /// unchanged into every PDFRenderingContext the parser creates. AutoRotateAngle,
        /// OriginalWidth and OriginalHeight are also used with PageRotate when image snapshots are
        /// built.
        /// </summary>
        private readonly int AutoRotateAngle;
        private readonly double OriginalWidth;
        private readonly double OriginalHeight;
        private readonly double x0;
        private readonly double x1;
        private readonly double y0;
        private readonly double y1;
        private readonly double extraoff;
        private readonly double rotheight;
        private readonly double scalex;
        private readonly double scaley;
        /// <summary>
        /// Filled by readLine when it meets a BI operator, together with haveinlineimage. The next
        /// pass of the parse loop turns this object into a snapshot and clears the flag.
        /// </summary>
        private PDFObject inlineimage;
        private bool haveinlineimage;
        internal bool extractAnnotations;
        /// <summary>
        /// Keeps the context of the first Parse call that had no stored context. Later calls whose
        /// page defines no ExtGState borrow its graphicsstates table.
        /// </summary>
        internal PDFRenderingContext pageRenderingContext;
        /// <summary>
        /// Copied into the rendering context that Parse creates, the same way as type3font.
        /// </summary>
        internal bool notCurve;
        /// <summary>
        /// Returns the fonts of the last parsed page. The value is null before any Parse call, and
        /// also when that page had no resources.
        /// </summary>
        public List<PDFFont> Fonts
        {
            get { return pageFonts; }
        }
        public double coordinatescalex = 1;
        public double coordinatescaley = 1;
        /// <summary>
        /// When true, a form XObject whose dictionary has a /Group entry is handed to the
        /// form-processing callback instead of being parsed inline.
        /// </summary>
        public bool rasterizeforms = true;
        /// <summary>
        /// The callback receives the form dictionary, its object id and the current rendering
        /// context. It returns snapshots that parse positions by multiplying their Start with the
        /// current CTM. It may return null, which adds nothing.
        /// </summary>
        public delegate PDFRenderingSnapshot[] EmbeddedFormProcessingCallback(PDFContentStreamParser sender, PDFDictionary oDictionary, int oId, ref PDFDocument doc, PDFRenderingContext renderingContext);
        public delegate void ProgressReportCallback(double step);
        /// <summary>
        /// AddObject calls this with the running snapshot count each time that count reaches a
        /// multiple of 100.
        /// </summary>
        public ProgressReportCallback ProgressReport;
        /// <summary>
        /// Operator types that parse sends straight to the rendering context's ExecuteCommand while
        /// outside a text block. Other operator types outside BT are handled by parse itself
        /// (colour space, Do, marked content) or skipped.
        /// </summary>
        private Set<ContentOperators> OutSideTextBlockOperators;
        /// <summary>
        /// Counts the inline images seen by this parser instance. Each inline image gets a distinct
        /// name built from the document file name and this counter.
        /// </summary>
        private int inlineimagecount;

        /// <summary>
        /// Stores the page geometry and scaling values used for every rendering context, and fills
        /// the set of operators that parse executes directly outside text blocks.
        /// </summary>
        public PDFContentStreamParser(string unknown, bool parseTCSpace, int ara, double owidth, double oheight, double height, double bx0,
                                Double bx1, Double by0, Double by1, double sx, double sy, double exoff)
        {
            extraoff = exoff;
            rotheight = height;
            scalex = sx;
            scaley = sy;
            x0 = bx0;
            x1 = bx1;
            y0 = by0;
            y1 = by1;
            AutoRotateAngle = ara;
            OriginalWidth = owidth;
            OriginalHeight = oheight;
            tcspace = parseTCSpace;
            unknownchar = unknown;
            // Text-state operators such as TextFont, CharacterSpacing and TextLeading are in the
            // set as well. As a result, a font or spacing chosen before BT still takes effect in
            // the rendering context.
            OutSideTextBlockOperators = new Set<ContentOperators>();
            OutSideTextBlockOperators.Add(ContentOperators.LineTo);
            OutSideTextBlockOperators.Add(ContentOperators.MoveTo);
            OutSideTextBlockOperators.Add(ContentOperators.Transform);
            OutSideTextBlockOperators.Add(ContentOperators.SaveGraphicsState);
            OutSideTextBlockOperators.Add(ContentOperators.RestoreGraphicsState);
            OutSideTextBlockOperators.Add(ContentOperators.MiterLimit);
            OutSideTextBlockOperators.Add(ContentOperators.TextRenderingMode);
            OutSideTextBlockOperators.Add(ContentOperators.HorizontalScaling);
            OutSideTextBlockOperators.Add(ContentOperators.ColorForNonStroking);
            OutSideTextBlockOperators.Add(ContentOperators.ColorForNonStrokingEx);
            OutSideTextBlockOperators.Add(ContentOperators.ColorForStroking);
            OutSideTextBlockOperators.Add(ContentOperators.ColorForStrokingEx);
            OutSideTextBlockOperators.Add(ContentOperators.RGBColorSpaceForNonStroking);
            OutSideTextBlockOperators.Add(ContentOperators.RGBColorSpaceForStroking);
            OutSideTextBlockOperators.Add(ContentOperators.GrayColorSpaceForNonStroking);
            OutSideTextBlockOperators.Add(ContentOperators.GrayColorSpaceForStroking);
            OutSideTextBlockOperators.Add(ContentOperators.CMYKColorSpaceForNonStroking);
            OutSideTextBlockOperators.Add(ContentOperators.CMYKColorSpaceForStroking);
            OutSideTextBlockOperators.Add(ContentOperators.LineWidth);
            OutSideTextBlockOperators.Add(ContentOperators.GraphicsState);
            OutSideTextBlockOperators.Add(ContentOperators.LineDash);
            OutSideTextBlockOperators.Add(ContentOperators.LineJoin);
            OutSideTextBlockOperators.Add(ContentOperators.LineCap);
            OutSideTextBlockOperators.Add(ContentOperators.Rectangle);
            OutSideTextBlockOperators.Add(ContentOperators.BezierCurve);
            OutSideTextBlockOperators.Add(ContentOperators.BezierCurve2);
            OutSideTextBlockOperators.Add(ContentOperators.BezierCurve3);
            OutSideTextBlockOperators.Add(ContentOperators.FillPathNonZero);
            OutSideTextBlockOperators.Add(ContentOperators.FillPathEvenOdd);
            OutSideTextBlockOperators.Add(ContentOperators.FillStrokePathNonZero);
            OutSideTextBlockOperators.Add(ContentOperators.CloseStrokePath);
            OutSideTextBlockOperators.Add(ContentOperators.StrokePath);
            OutSideTextBlockOperators.Add(ContentOperators.CloseSubpath);
            OutSideTextBlockOperators.Add(ContentOperators.ClipPathNonZero);
            OutSideTextBlockOperators.Add(ContentOperators.EndPath);
            OutSideTextBlockOperators.Add(ContentOperators.CloseFillStrokePathNonZero);
            OutSideTextBlockOperators.Add(ContentOperators.CloseFillStrokePathEvenOdd);
            OutSideTextBlockOperators.Add(ContentOperators.FillStrokePathNonZero);
            OutSideTextBlockOperators.Add(ContentOperators.FillStrokePathEvenOdd);
            OutSideTextBlockOperators.Add(ContentOperators.ClipPathEvenOdd);
            OutSideTextBlockOperators.Add(ContentOperators.FlatnessTolerance);
            OutSideTextBlockOperators.Add(ContentOperators.RenderingIntent);
            OutSideTextBlockOperators.Add(ContentOperators.SetWidthForType3);
            OutSideTextBlockOperators.Add(ContentOperators.SetWidthAndBBoxForType3);
            OutSideTextBlockOperators.Add(ContentOperators.Shading);
            OutSideTextBlockOperators.Add(ContentOperators.TextFont);
            OutSideTextBlockOperators.Add(ContentOperators.WordSpacing);
            OutSideTextBlockOperators.Add(ContentOperators.CharacterSpacing);
            OutSideTextBlockOperators.Add(ContentOperators.TextLeading);
            OutSideTextBlockOperators.Add(ContentOperators.TextRise);
        }

        /// <summary>
        /// Resolves the dictionary's resources and splits its /XObject entries into forms and
        /// images. Resources are read from the dictionary itself or, when absent, from the nearest
        /// ancestor that has them. Both output lists are always created, so callers get empty lists
        /// rather than null when nothing is found.
        /// </summary>
        public static void buildimageformList(ref PDFDictionary dict, ref PDFDocument doc, out List<PDFObject> pageformsa, out List<PDFObject> pageimagesa)
        {
            pageformsa = new List<PDFObject>();
            pageimagesa = new List<PDFObject>();
            PDFDictionary resource = null;
            if (dict["/Resources"] != null)
            {
                string res = dict["/Resources"];
                // A value starting with '<' is an inline dictionary. Anything else is read as an
                // indirect reference such as "14 0 R" and fetched by object number.
                if (!PDFUtils.StartsWith(res, '<'))
                {
                    int resid = PDFUtils.getObjectID(res);
                    resource = doc.getDictionaryFromID(resid);
                }
                else
                {
                    resource = new PDFDictionary(dict["/Resources"]);
                }
            }
            else if (dict["/Parent"] != null)
            {
                PDFDictionary parent = null;
                string str = dict["/Parent"];
                // A parent chain that comes back to a node already seen ends the search.
                HashSet<int> visited = new HashSet<int>();
                while (visited.Add(PDFUtils.getObjectID(str)))
                {
                    parent = getParent(str, ref doc);
                    // The search stops at the first ancestor that has /Resources, so a nearer
                    // node's resources hide those of nodes further up.
                    if (parent["/Resources"] != null)
                    {
                        string res = parent["/Resources"];
                        if (!PDFUtils.StartsWith(res, '<'))
                        {
                            int parentid = PDFUtils.getObjectID(res);
                            resource = doc.getDictionaryFromID(parentid);
                        }
                        else
                        {
                            resource = new PDFDictionary(parent["/Resources"]);
                        }
                        break;
                    }
                    else if (parent["/Parent"] != null)
                    {
                        str = parent["/Parent"];
                    }
                    else
                    {
                        break;
                    }
                }
            }

            // Pages without resources, or resources without /XObject, leave both lists empty.
            if (resource != null && resource["/XObject"] != null)
            {
                string xobjs = resource["/XObject"];
                PDFDictionary x;
                if (!PDFUtils.StartsWith(xobjs, '<'))
                {
                    int xobjsid = PDFUtils.getObjectID(xobjs);
                    x = doc.getDictionaryFromID(xobjsid);
                }
                else
                {
                    x = new PDFDictionary(xobjs);
                }
                // Passing -1 as the parent id means no entry is skipped at the top level.
                addFormImageToList(ref doc, x, ref pageformsa, ref pageimagesa, -1);
            }
        }

        /// <summary>
        /// Fetches each XObject entry by object number and files it as a form or an image. The
        /// entry's key becomes the object's Name, which is how parse later matches the operand of a
        /// Do operator. Entries whose dictionary cannot be fetched are dropped.
        /// </summary>
        private static void addFormImageToList(ref PDFDocument doc, PDFDictionary xobjs, ref List<PDFObject> pageforms, ref List<PDFObject> pageimages, int parentID)
        {
            foreach (DictionaryEntry xobj in xobjs)
            {
                int xobjID = PDFUtils.getObjectID((string)xobj.Value);
                // In a recursive call for an image's mask, an entry pointing back to the image
                // itself is skipped, so a mask equal to its image is not added twice.
                if (parentID > -1 && parentID == xobjID)
                {
                    continue;
                }
                PDFDictionary curxobj = doc.getDictionaryFromID(xobjID);
                if (curxobj == null)
                {
                    continue;
                }
                if (curxobj.IsForm)
                {
                    PDFObject curform = doc.getObjectFromID(xobjID);
                    curform.Name = (string)xobj.Key;
                    pageforms.Add(curform);

                }
                else if (curxobj.IsImage)
                {
                    PDFObject curimg = doc.getObjectFromID(xobjID);
                    curimg.Name = (string)xobj.Key;
                    pageimages.Add(curimg);
                    // When an image's /Mask is a reference, it is wrapped in a one-entry
                    // dictionary and fed back through this method. The mask object is then added
                    // to the lists under the name "/Mask", with the image's id passed as parentID.
                    if (curxobj["/Mask"] != null && PDFUtils.isPDFObject(curxobj["/Mask"]))
                    {
                        var newdict = new PDFDictionary("<</Mask " + curxobj["/Mask"] + ">>");
                        addFormImageToList(ref doc, newdict, ref pageforms, ref pageimages, xobjID);
                    }
                }
            }
        }

        private static PDFDictionary getParent(String s, ref PDFDocument doc)
        {
            //not a dict, it must be a objectreference e.g. "14 0 R"
            int parentid = PDFUtils.getObjectID(s);
            return doc.getDictionaryFromID(parentid);
        }

        /// <summary>
        /// returns a list of colorspaces used by a page
        /// </summary>
        /// <param name="dict">page dictionary</param>
        /// <param name="doc">current document</param>
        /// <returns>list of colorspaces [listname][refname]</returns>
        public static List<string> getColorspaces(PDFDictionary dict, PDFDocument doc)
        {
            List<string> ColorSpaces = new List<string>();
            
            PDFDictionary resources = null;
            PDFDictionary parent = null;

            // Resources are found the same way as in buildimageformList: the page's own first,
            // then the nearest ancestor's, with a visited set guarding the parent walk.
            if (dict["/Resources"] != null)
            {
                string res = dict["/Resources"];
                if (PDFUtils.StartsWith(res, '<'))
                {
                    resources = new PDFDictionary(res);
                }
                else
                {
                    int resid = PDFUtils.getObjectID(res);
                    resources = doc.getDictionaryFromID(resid);
                }
            }
            else if (dict["/Parent"] != null)
            {
                string str = dict["/Parent"];
                // A parent chain that comes back to a node already seen ends the search.
                HashSet<int> visited = new HashSet<int>();
                while (visited.Add(PDFUtils.getObjectID(str)))
                {
                    parent = getParent(str, ref doc);
                    if (parent["/Resources"] != null)
                    {
                        string res = parent["/Resources"];
                        if (PDFUtils.StartsWith(res, '<'))
                        {
                            resources = new PDFDictionary(res);
                        }
                        else
                        {
                            int resid = PDFUtils.getObjectID(res);
                            resources = doc.getDictionaryFromID(resid);
                        }
                        break;
                    }
                    if (parent["/Parent"] != null)
                    {
                        str = parent["/Parent"];
                    }
                    else
                    {
                        break;
                    }
                }
            }

            if (resources == null)
            {
                return null;
            }

            if (resources["/ColorSpace"] != null)
            {
                //colorspace dict
                PDFDictionary ColorSpaceDict = null;

                //colorspace dict, flexible declaration
                string cstr = resources["/ColorSpace"];
                if (!PDFUtils.StartsWith(cstr, '<'))
                {
                    int rid = PDFUtils.getObjectID(cstr);
                    ColorSpaceDict = doc.getDictionaryFromID(rid);
                }
                else
                {
                    ColorSpaceDict = new PDFDictionary(resources["/ColorSpace"]);
                }

                // For each colour-space resource, the value is resolved to its colour-space text
                // (cstype), then to a normalised name (cstype2), and the two are combined with the
                // resource name.
                foreach (DictionaryEntry res in ColorSpaceDict)
                {
                    string colorref = (string)res.Value;
                    string cstype = "";
                    string resname = (string)res.Key;

                    var strings = colorref.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    // An indirect reference "n g R" is read from the file. A negative offset means
                    // the object is not at a file position, so the first object-stream table
                    // holding the number as a key supplies the text.
                    if (strings.Length == 3 && strings[2] == "R")
                    {
                        int rid = PDFUtils.IntParseFast(strings[0]);
                        int id = doc.getOffsetFromID(rid);
                        if (id < 0)
                        {
                            if (doc.objstmobjects.Any(x => x.Contains(rid.ToString(CultureInfo.InvariantCulture))))
                            {
                                cstype = doc.objstmobjects.First(x => x.Contains(rid.ToString(CultureInfo.InvariantCulture)))[rid.ToString(CultureInfo.InvariantCulture)];
                            }
                        }
                        else
                        {
                            PDFDictionary xdict = null;

                            doc.docstream.Seek(id, SeekOrigin.Begin);
                            cstype = doc.ReadObjectHeader(out rid, out xdict);
                            // When reading the object header yields no text, the object body is
                            // read instead.
                            if (cstype == null || cstype.Length == 0)
                            {
                                cstype = doc.ReadObjectBody(id);
                            }
                        }
                    }
                    else if (strings[0] == "[/ICCBased" && strings.Length == 4 && strings[3] == "R]")
                    {
                        int rid = PDFUtils.IntParseFast(strings[1]);
                        int id = doc.getOffsetFromID(rid);
                        if (id < 0)
                        {
                            if (doc.objstmobjects.Any(x => x.Contains(rid.ToString(CultureInfo.InvariantCulture))))
                            {
                                var res1 = doc.objstmobjects.First(x => x.Contains(rid.ToString(CultureInfo.InvariantCulture)))[rid.ToString(CultureInfo.InvariantCulture)];
                                var xdict = new PDFDictionary(res1);
                                cstype = PDFUtils.resolveICCColorSpace(xdict);
                            }
                        }
                        else
                        {
                            PDFDictionary dict1 = doc.getDictionaryFromID(rid);
                            cstype = PDFUtils.resolveICCColorSpace(dict1);
                        }
                    }
                    //[/Indexed /DeviceRGB 25 17 R]
                    else if (strings[0] == "[/Indexed")
                    {
                        cstype = colorref;
                    }
                    else
                    {
                        // For any other value, such as a plain name, the resource key itself is
                        // looked up next through findColorSpace.
                        cstype = (string)res.Key;
                    }

                    //[/Resource1 colorspace][colorspace ref one]
                    var dummyColorDict = new PDFDictionary("<</ColorSpace " + cstype + ">>");
                    var colDummyObj = new PDFObject(0, 0, dummyColorDict, null);
                    var cstype2 = doc.findColorSpace(ref colDummyObj);

                    // Separation spaces, and values that findColorSpace cannot resolve (empty
                    // result), keep the bracket-stripped raw text as their name.
                    cstype = PDFUtils.StripSquareBrackets(cstype);
                    if (PDFUtils.StartsWith(cstype, "/Sep") || cstype2.Length == 0)
                    {
                        cstype2 = cstype;
                    }

                    // An entry whose resolved name equals its resource name and is /CSpg or /CSp
                    // is left out of the list.
                    if (!(resname == cstype2 && (cstype2 == "/CSpg" || cstype2 == "/CSp")))
                    {
                        // When resolution only gave back the resource name, the raw value is
                        // appended instead. For example, /CS0 with value /DeviceRGB resolves to
                        // "/CS0" and is stored as "/CS0/DeviceRGB".
                        if (resname == cstype2)
                        {
                            resname += colorref;
                        }
                        else
                        {
                            resname += cstype2;
                        }
                        ColorSpaces.Add(resname);
                    }
                }
            }
            return ColorSpaces;
        }

        /// <summary>
        /// Builds a PDFFont for every entry of the resources' /Font dictionary, then runs the PDF/A
        /// font checks when the document asks for them. It returns null when no resources are found
        /// and an empty list when there is no /Font entry. parse relies on the null to fall back to
        /// the page fonts for forms.
        /// </summary>
        public static List<PDFFont> getFonts(PDFDictionary dict, ref PDFDocument doc, string unknownchar)
        {
            List<PDFFont> fonts = new List<PDFFont>();

            //fonts for this content stream
            PDFDictionary resources = null;
            PDFDictionary parent = null;

            // Resources are located with the same own-then-ancestor search used by the other
            // resource readers in this class.
            if (dict["/Resources"] != null)
            {
                string res = dict["/Resources"];
                if (PDFUtils.StartsWith(res, '<'))
                {
                    resources = new PDFDictionary(res);
                }
                else
                {
                    int resid = PDFUtils.getObjectID(res);
                    resources = doc.getDictionaryFromID(resid);
                }
            }
            else if (dict["/Parent"] != null)
            {
                string str = dict["/Parent"];
                // A parent chain that comes back to a node already seen ends the search.
                HashSet<int> visited = new HashSet<int>();
                while (visited.Add(PDFUtils.getObjectID(str)))
                {
                    //not a dict, it must be a objectreference e.g. "14 0 R"
                    parent = getParent(str, ref doc);
                    if (parent["/Resources"] != null)
                    {
                        string res = parent["/Resources"];
                        if (PDFUtils.StartsWith(res, '<'))
                        {
                            resources = new PDFDictionary(res);
                        }
                        else
                        {
                            int resid = PDFUtils.getObjectID(res);
                            resources = doc.getDictionaryFromID(resid);
                        }
                        break;
                    }
                    if (parent["/Parent"] != null)
                    {
                        str = parent["/Parent"];
                    }
                    else
                    {
                        break;
                    }
                }
            }

            if (resources == null)
            {
                return null;
            }

            if (resources["/Font"] != null)
            {
                //font dict
                PDFDictionary fontDict = null;

                //font dict, flexible declaration
                string fstr = resources["/Font"];
                if (!PDFUtils.StartsWith(fstr, '<'))
                {
                    int rid = PDFUtils.getObjectID(fstr);
                    fontDict = doc.getDictionaryFromID(rid);
                }
                else
                {
                    fontDict = new PDFDictionary(resources["/Font"]);
                }

                foreach (DictionaryEntry ftemp in fontDict)
                {
                    // A font given inline as a dictionary gets an object with offset and id 0. Its
                    // Name is not set from the resource key.
                    if (PDFUtils.StartsWith((string)ftemp.Value, "<<") && PDFUtils.EndsWith((string)ftemp.Value, ">>"))
                    {
                        //[/R25 <</Subtype /Type1 /Type /Font /BaseFont /Helvetica /Encoding /WinAnsiEncoding>>]
                        var newobj = new PDFObject(0, 0, new PDFDictionary((string)ftemp.Value), null);
                        var newfont = new PDFFont(newobj, doc, unknownchar);
                        fonts.Add(newfont);
                    }
                    else
                    {
                        int curid = PDFUtils.getObjectID((string)ftemp.Value);
                        int offset = doc.getOffsetFromID(curid);
                        // A negative offset sends the lookup to the object streams. A font found
                        // in none of them is left out of the list.
                        if (offset < 0)
                        {
                            if (doc.objstmobjects.Any(x => x.Contains(curid.ToString(CultureInfo.InvariantCulture))))
                            {
                                var s = doc.objstmobjects.First(x => x.Contains(curid.ToString(CultureInfo.InvariantCulture)))[curid.ToString(CultureInfo.InvariantCulture)];
                                var tmpFont = new PDFFont(new PDFObject(offset, curid, new PDFDictionary(s), null), doc, unknownchar);
                                tmpFont.Name = (string)ftemp.Key;
                                fonts.Add(tmpFont);
                            }
                        }
                        else
                        {
                            PDFFont tmpFont = new PDFFont(doc.getObjectFromOffset(offset), doc, unknownchar);
                            tmpFont.Name = (string)ftemp.Key;
                            fonts.Add(tmpFont);
                        }
                    }
                }
            }
            // Every failed check sets doc.PDFA to false and adds a message. The loop keeps going,
            // so one font can report several problems.
            if (doc.CheckPDFA)
            {
                for (int i = 0; i < fonts.Count; i++)
                {
                    // A CIDFontType2 font, used directly or as a descendant, must carry
                    // /CIDToGIDMap.
                    if ((fonts[i].Type == FontType.CIDFontType2 && !fonts[i].Dictionary.Contains("/CIDToGIDMap")) ||
                                (fonts[i].DescendantFont != null && fonts[i].DescendantFont.Type == FontType.CIDFontType2 && !fonts[i].DescendantFont.Dictionary.Contains("/CIDToGIDMap")))
                    {
                        doc.PDFA = false;
                        doc.PDFA_Errors_Add(PDFAErrorMsg.CIDFontType2WithoutCIDToGIDMap);
                    }
                    // For CID fonts without an embedded encoding object, only the /Identity-H and
                    // /Identity-V encodings are accepted. With an embedded CMap carrying /WMode,
                    // each /WMode line in the decoded stream is compared with the dictionary
                    // value. For example, a dictionary value 0 against a stream line "/WMode 1
                    // def" gives "1" as the second token and reports InconsistentWMode.
                    if ((fonts[i].Type == FontType.CIDFontType0 || fonts[i].Type == FontType.CIDFontType2) || (fonts[i].DescendantFont != null && 
                        (fonts[i].DescendantFont.Type == FontType.CIDFontType0 || fonts[i].DescendantFont.Type == FontType.CIDFontType2)))
                    {
                        if (fonts[i].encodingObj == null)
                        {
                            if ((fonts[i].Dictionary["/Encoding"] != "/Identity-H") && (fonts[i].Dictionary["/Encoding"] != "/Identity-V"))//it doesnt have to be always "identity-h"...
                            {
                                doc.PDFA = false;
                                doc.PDFA_Errors_Add(PDFAErrorMsg.CMapNotEmbedded);
                            }
                        }
                        else
                        {
                            if (fonts[i].encoding.Contains("/WMode"))
                            {
                                string cMapWmode = fonts[i].encoding["/WMode"];
                                string str = Encoding.ASCII.GetString(PDFObjectDecoder.ByteDecoder(fonts[i].encodingObj, doc));
                                var strA = str.Split(new[] { '\n' });
                                for (int k = 0; k < strA.Length; k++)
                                {
                                    if (strA[k].Contains("/WMode"))
                                    {
                                        string[] temparr = strA[k].Trim().Split(new[] { ' ' });
                                        if (cMapWmode != temparr[1])
                                        {
                                            doc.PDFA = false;
                                            doc.PDFA_Errors_Add(PDFAErrorMsg.InconsistentWMode);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Type0 and CID fonts count as not embedded when neither the font nor its
                    // descendant has data and the descriptor lacks all three FontFile keys. The
                    // error names the descriptor's /FontName, or the base font name when that is
                    // missing.
                    if (fonts[i].Type == FontType.Type0 || fonts[i].Type == FontType.CIDFontType0 || fonts[i].Type == FontType.CIDFontType2)
                    {
                        if (fonts[i].Data == null)
                        {
                            if (fonts[i].DescendantFont == null || fonts[i].DescendantFont.Data == null)
                            {
                                if (fonts[i].FontDescriptor == null || (!fonts[i].FontDescriptor.Contains("/FontFile") && !fonts[i].FontDescriptor.Contains("/FontFile2") && !fonts[i].FontDescriptor.Contains("/FontFile3")))
                                {
                                    doc.PDFA = false;
                                    string _fontName;
                                    if (fonts[i].FontDescriptor != null && fonts[i].FontDescriptor.Contains("/FontName"))
                                    {
                                        _fontName = fonts[i].FontDescriptor["/FontName"];
                                    }
                                    else
                                    {
                                        _fontName = fonts[i].BaseFontName;
                                    }
                                    doc.PDFA_Errors_Add(String.Format(PDFAErrorMsg.FontNotEmbedded, _fontName));
                                }
                            }
                        }
                    }
                    // A Type1 font whose descriptor has no /CharSet fails the check. A Type1 font
                    // without a descriptor is not reported here.
                    if (fonts[i].Type == FontType.Type1 && (fonts[i].FontDescriptor != null && !fonts[i].FontDescriptor.Contains("/CharSet")))
                    {
                        doc.PDFA = false;
                        doc.PDFA_Errors_Add(PDFAErrorMsg.FontType1CharSet);
                    }
                }
            }
            return fonts;
        }

        /// <summary>
        /// Decodes every content stream of the page and appends them into one MemoryStream. For
        /// each stream it records its object number, start offset and length in contentsObjMap. The
        /// stream is returned rewound to position 0, and it is empty when /Contents is missing.
        /// </summary>
        private MemoryStream getContents(PDFDictionary dict, ref PDFDocument doc, ref List<ContentObjMap> contentsObjMap)
        {
            var sw = new MemoryStream();
            string ContentsObjID = dict["/Contents"];

            if (ContentsObjID != null)
            {
                PDFObject ContentsObj = null;

                // A single reference is turned into array text so that one path below can handle
                // both forms. An object without a dictionary has its data read as the array text.
                // An object with /ObjectAsArray uses that value. Otherwise the reference is
                // wrapped in brackets.
                if (!PDFUtils.StartsWith(ContentsObjID, '['))
                {
                    //single stream in contents

                    int rid = PDFUtils.getObjectID(ContentsObjID);
                    ContentsObj = doc.getObjectFromID(rid);

                    if (ContentsObj.Dictionary == null)
                    {
                        ContentsObjID = PDFUtils.BytestoString(ContentsObj.Data);
                        ContentsObjID = PDFUtils.ShrinkContinuousSpacesAndNewLines(ContentsObjID).Trim();
                    }
                    else
                    {
                        //all streams were already merged into one single stream
                        if (ContentsObj.Dictionary["/ObjectAsArray"] != null)
                        {
                            ContentsObjID = ContentsObj.Dictionary["/ObjectAsArray"];
                        }
                        else
                        {
                            ContentsObjID = "[" + ContentsObjID + "]";
                        }
                    }
                }

                //multiple streams in contents
                var refs = PDFUtils.CreatePDFObjectReferencesArrayFromString(ContentsObjID, doc);

                foreach (var tempRef in refs)
                {
                    PDFObject tempStreamObj;

                    // The object already fetched for a single reference is reused instead of being
                    // looked up again.
                    if (ContentsObj != null && ContentsObj.Id == tempRef.ObjectID)
                    {
                        tempStreamObj = ContentsObj;
                    }
                    else
                    {
                        tempStreamObj = doc.getObjectFromID(tempRef.ObjectID);
                    }

                    // Streams with no data add nothing and get no map entry.
                    if (tempStreamObj.Data != null && tempStreamObj.Data.Length != 0)
                    {
                        var tempData = PDFObjectDecoder.ByteDecoder(tempStreamObj, doc);
                        // Offsets follow the merged stream. For example, two streams decoding to
                        // 120 and 80 bytes are recorded as starting at 0 and 120, which lets parse
                        // map a position back to its source stream.
                        var contentObjMap = new ContentObjMap(tempStreamObj.Id, (int)sw.Length, tempData.Length);
                        contentsObjMap.Add(contentObjMap);
                        sw.Write(tempData, 0, tempData.Length);
                    }
                }
            }
            sw.Seek(0, SeekOrigin.Begin);
            return sw;
        }

        /// <summary>
        /// Convenience overload with no initial CTM and no initial colours. Its parsecontrol
        /// argument is passed on as skipVectors.
        /// </summary>
        public List<PDFRenderingSnapshot> Parse(ref PDFDictionary page, ref PDFDocument doc, bool fontdecode, bool parsecontrol, EmbeddedFormProcessingCallback callback)
        {
            return Parse(ref page, ref doc, fontdecode, null, null, null, parsecontrol, callback);
        }

        /// <summary>
        /// Loads the page's fonts, XObjects and colour spaces into the instance fields and merges
        /// the content streams. It builds a fresh rendering context with the optional CTM and
        /// starting colours, then hands everything to parse. scn and SCN must be boxed Color
        /// values, because they are cast directly.
        /// </summary>
        public List<PDFRenderingSnapshot> Parse(ref PDFDictionary page, ref PDFDocument doc, bool fontdecode, PDFMatrix ctm, object scn, object SCN, bool skipVectors, EmbeddedFormProcessingCallback formprocessingcallback)
        {
            List<ContentObjMap> contentsObjMap = new List<ContentObjMap>();
            var sw = getContents(page, ref doc, ref contentsObjMap);

            pageFonts = getFonts(page, ref doc, unknownchar);
            pageForms = new List<PDFObject>();
            pageImages = new List<PDFObject>();
            buildimageformList(ref page, ref doc, out pageForms, out pageImages);
            pageColorspaces = getColorspaces(page, doc);

            var renderingContext = new PDFRenderingContext(ref doc, unknownchar, pageFonts, AutoRotateAngle, OriginalWidth, OriginalHeight, rotheight, extraoff, x0, x1, y0, y1, scalex, scaley, fontdecode);

            renderingContext.type3font = this.type3font;
            renderingContext.notCurve = this.notCurve;
            renderingContext.ExtractTcSpace = tcspace;

            if (ctm != null)
            {
                renderingContext.setCM(ctm);
            }

            //graphics state declaration found in this page
            if (page["/Resources"] != null)
            {
                string res = page["/Resources"];
                PDFDictionary resources = null;
                int rid = 0;
                // A three-token value with a numeric first token is read as an indirect reference
                // "n g R". Anything else is parsed as an inline dictionary.
                var strings = res.Split(new char[] { ' ' });
                if (strings.Length == 3 && PDFUtils.TryIntParseFast(strings[0], ref rid))
                {
                    resources = doc.getDictionaryFromID(rid);
                }
                else
                {
                    resources = new PDFDictionary(page["/Resources"]);
                }

                if (resources["/ExtGState"] != null)
                {
                    renderingContext.graphicsstates = PDFUtils.nameList(resources["/ExtGState"], ref doc);
                }
                if (resources["/Pattern"] != null)
                {
                    renderingContext.patterns = PDFUtils.nameList(resources["/Pattern"], ref doc);
                }
                if (resources["/Shading"] != null)
                {
                    renderingContext.shadings = PDFUtils.nameList(resources["/Shading"], ref doc);
                }
            }
            else if (page["/Parent"] != null)
            {
                int rid = PDFUtils.getObjectID(page["/Parent"]);
                var parent = doc.getDictionaryFromID(rid);

                //graphics state declaration found in the parent page
                if (parent["/Resources"] != null)
                {
                    string res = parent["/Resources"];
                    PDFDictionary resources = null;
                    int prid = 0;

                    if (res.Split(new char[] { ' ' }).Length == 3 && PDFUtils.TryIntParseFast(res.Split(new char[] { ' ' })[0], ref prid))
                    {
                        resources = doc.getDictionaryFromID(prid);
                    }
                    else
                    {
                        resources = new PDFDictionary(parent["/Resources"]);
                    }

                    if (resources["/ExtGState"] != null)
                    {
                        renderingContext.graphicsstates = PDFUtils.nameList(resources["/ExtGState"], ref doc);
                    }
                    if (resources["/Pattern"] != null)
                    {
                        renderingContext.patterns = PDFUtils.nameList(resources["/Pattern"], ref doc);
                    }
                    if (resources["/Shading"] != null)
                    {
                        renderingContext.shadings = PDFUtils.nameList(resources["/Shading"], ref doc);
                    }
                }
            }

            if (SCN != null)
            {
                renderingContext.graphicsstate.SCN = (Color)SCN;
            }
            if (scn != null)
            {
                renderingContext.graphicsstate.scn = (Color)scn;
            }

            // A page with no ExtGState of its own uses the table from the first stored context.
            // When no context is stored yet, this one becomes the stored context.
            if (renderingContext.graphicsstates == null && pageRenderingContext != null)
            {
                renderingContext.graphicsstates = pageRenderingContext.graphicsstates;
            } 
            else if (renderingContext != null && pageRenderingContext == null) 
            {
                pageRenderingContext = renderingContext;
            }

            // parse consumes the merged stream and closes it when it finishes normally.
            return parse(ref sw, ref pageFonts, ref renderingContext, ref pageImages,
                         ref pageForms, ref pageColorspaces, ref doc, fontdecode, skipVectors, formprocessingcallback, contentsObjMap);
        }

        /// <summary>
        /// Finds the ExtGState entry whose key equals name and applies it. An inline dictionary
        /// value is parsed directly; otherwise the value is resolved as a reference. An unknown
        /// name leaves an empty dictionary, so the state is not changed.
        /// </summary>
        public static void applyGState(ref PDFGraphicsState outstate, ref Hashtable states, ref PDFDocument doc, string name)
        {
            if (states == null)
            {
                //there are no graphics states defined, 8.4.4 Graphics State Parameter Dictionaries pg. 151 in spec. 
                return;
            }

            PDFDictionary s = new PDFDictionary("<<>>");
            foreach (DictionaryEntry te in states)
            {
                if (Equals(te.Key, name))
                {
                    if (PDFUtils.StartsWith((string)te.Value, "<<"))
                    {
                        s = new PDFDictionary((string)te.Value);
                        break;
                    }
                    s = doc.getDictionaryFromID(PDFUtils.getObjectID((string)te.Value));
                    break;
                }
            }

            applyGState(ref outstate, ref doc, s);
        }

        /// <summary>
        /// Copies each graphics-state key present in dict onto outstate; absent keys leave the
        /// current values untouched. Where two keys set the same field, the later one wins: /op
        /// after /OP, and /TR2 after /TR.
        /// </summary>
        public static void applyGState(ref PDFGraphicsState outstate, ref PDFDocument doc, PDFDictionary dict)
        {
            if (dict["/OP"] != null)
            {
                // The lower-cased value "true" starts with 't', so /OP true turns overprint on.
                // /OP also sets the non-stroking flag when /op is absent.
                outstate.OP = PDFUtils.StartsWith(dict["/OP"].ToLower(), 't');
                if (dict["/op"] == null)
                {
                    outstate.op = PDFUtils.StartsWith(dict["/OP"].ToLower(), 't');
                }
            }

            if (dict["/SMask"] != null)
            {
                outstate.softmask = dict["/SMask"];
            }

            if (dict["/op"] != null)
            {
                outstate.op = PDFUtils.StartsWith(dict["/op"].ToLower(), "true");
            }

            if (dict["/OPM"] != null)
            {
                outstate.OPM = PDFUtils.IntParseFast(dict["/OPM"]);
            }

            if (dict["/CA"] != null)
            {
                outstate.CA = PDFUtils.FloatParse(dict["/CA"]);
            }

            if (dict["/ca"] != null)
            {
                outstate.ca = PDFUtils.FloatParse(dict["/ca"]);
            }

            if (dict["/CA"] != null)
            {
                outstate.CA = PDFUtils.FloatParse(dict["/CA"]);
            }

            if (dict["/ca"] != null)
            {
                outstate.ca = PDFUtils.FloatParse(dict["/ca"]);
            }

            if (dict["/LW"] != null)
            {
                outstate.linewidth = PDFUtils.FloatParse(dict["/LW"]);
            }

            if (dict["/LC"] != null)
            {
                outstate.linecap = PDFUtils.IntParseFast(dict["/LC"]);
            }

            if (dict["/SA"] != null)
            {
                outstate.SA = PDFUtils.StartsWith(dict["/SA"].ToLower(), "true");
            }

            if (dict["/SM"] != null)
            {
                outstate.SM = PDFUtils.FloatParse(dict["/SM"]);
            }

            if (dict["/TR"] != null)
            {
                outstate.TR = dict["/TR"];
            }

            if (dict["/TR2"] != null)
            {
                outstate.TR = dict["/TR2"];
            }

            if (dict["/LJ"] != null)
            {
                outstate.linejoin = PDFUtils.IntParseFast(dict["/LJ"]);
            }

            if (dict["/ML"] != null)
            {
                outstate.miterlimit = PDFUtils.FloatParse(dict["/ML"]);
            }

            if (dict["/D"] != null)
            {
                //array looks like: [ [linedashes array] dash_phase]
                string tmparr = dict["/D"];
                // Example for /D "[[3 2] 1]". Stripping the outer brackets gives "[3 2] 1". The
                // text after the first ']' gives phase 1, and the inner text "3 2" gives the
                // dashes, so linedash is {3, 2, 1}. The last element always holds the phase, and
                // dash lengths of 0 are stored as 1.
                tmparr = tmparr.Substring(1, tmparr.Length - 2).Trim();
                double phase = PDFUtils.FloatParse(tmparr.Substring(tmparr.IndexOf("]", StringComparison.Ordinal) + 1).Trim());
                tmparr = tmparr.Substring(1, tmparr.IndexOf("]", StringComparison.Ordinal) - 1).Trim();
                string[] tmpdash = tmparr.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                outstate.linedash = new float[tmpdash.Length + 1];
                for (int i = 0; i < tmpdash.Length; i++)
                {
                    if (tmpdash[i] == "0")
                    {
                        tmpdash[i] = "1";
                    }
                    outstate.linedash[i] = PDFUtils.FloatParse(tmpdash[i]);
                }
                outstate.linedash[tmpdash.Length] = (float)phase;
            }

            if (dict["/BM"] != null)
            {
                try
                {
                    // "/Multiply" becomes "Multiply" before enum parsing. A name the enum does not
                    // know, or an array value, makes Enum.Parse throw, and the mode falls back to
                    // Normal.
                    outstate.BlendMode = (PDFBlendModes)Enum.Parse(typeof(PDFBlendModes), (dict["/BM"]).Substring(1));
                }
                catch (Exception)
                {
                    outstate.BlendMode = PDFBlendModes.Normal;
                }
            }
        }

        /// <summary>
        /// Main loop. Each pass handles the current operator and then reads the next, until
        /// readLine returns null at the end of the stream. The first UnknownOperator only exists to
        /// enter the loop. Any failure other than cancellation is rethrown as a PDFException
        /// carrying the operator text.
        /// </summary>
        public List<PDFRenderingSnapshot> parse(ref MemoryStream contents, ref List<PDFFont> fonts,
                                                ref PDFRenderingContext renderingContext, ref List<PDFObject> Images,
                                                ref List<PDFObject> Forms, ref List<string> ColorSpaces, ref PDFDocument doc,
                                                Boolean fontdecode,
                                                Boolean skipVectors, EmbeddedFormProcessingCallback formprocessingcallback, List<ContentObjMap> contentsObjMap)
        {
            var outputobjects = new List<PDFRenderingSnapshot>();

            // haveMarkedContent tracks an open BMC/BDC so that the matching EMC can clear the
            // pending vector path. lastPos and currPos enclose the byte range of the operator just
            // read, for ObjectInfo offsets.
            bool haveMarkedContent = false;
            long lastPos = 0;
            long currPos = 0;

            IPDFContentOperator readOp = new UnknownOperator();

            try
            {
                while (readOp != null)
                {
                    //inline image present
                    if (haveinlineimage)
                    {
                        haveinlineimage = false;
                        inlineimagecount++;
                        var newImage = new PDFRenderingSnapshot(renderingContext.getCM().newCopy(), inlineimage, doc.filename + ".inlineimage" + inlineimagecount + ".", renderingContext.textstate.newCopy(), renderingContext.graphicsstate.newCopy());
                        newImage.OriginalVisualOrderIndex = outputobjects.Count;
                        AddObject(outputobjects, newImage);
                        readOp = readLine(ref contents, ref ColorSpaces);
                        continue;
                    }
                    // An EMC closing a marked-content sequence discards the rendering context's
                    // current vector path.
                    if (haveMarkedContent && readOp.Type == ContentOperators.EndMarkedContentSequence)
                    {
                        haveMarkedContent = false;
                        renderingContext.vectorpath = null;
                    }
                    // MP and DP marked-content points are read and otherwise ignored.
                    if (readOp.Type != ContentOperators.MarkedContentPointWithProperties && readOp.Type != ContentOperators.MarkedContentPoint)
                    {
                        if (readOp.Type == ContentOperators.BeginMarkedContentSequence || readOp.Type == ContentOperators.BeginMarkedContentSequenceWithProperties)
                        {
                            haveMarkedContent = true;
                        }
                        else if (OutSideTextBlockOperators.Contains(readOp.Type))
                        {
                            // Runs of spaces and newlines are collapsed before execution, so
                            // ExecuteCommand sees single-spaced operand text.
                            readOp.Str = PDFUtils.ShrinkContinuousSpacesAndNewLines(readOp.Str).Trim();
                            try
                            {
                                var newPath = renderingContext.ExecuteCommand(readOp, fontdecode, skipVectors);
                                if (newPath != null)
                                {
                                    newPath.OriginalVisualOrderIndex = outputobjects.Count;
                                    AddObject(outputobjects, newPath);
                                }
                            }
                            catch (Exception e)
                            {
                                bool shouldThrow = true;
                                doc.OnParsingError(e.ToString(), ref shouldThrow);
                                if (shouldThrow)
                                {
                                    throw;
                                }
                            }
                        }
                        //color space
                        else if (readOp.Type == ContentOperators.ColorSpaceForNonStroking || readOp.Type == ContentOperators.ColorSpaceForStroking)
                        {
                            // The operand is taken from the last '/' up to the next space, so
                            // "/CS0 cs" gives "/CS0". /Pattern is stored as is. Other names are
                            // matched against the page list by "name/" or "name[" prefix:
                            // "/CS0/DeviceRGB" yields "/DeviceRGB". A name with no match leaves
                            // the colour space unchanged.
                            string tocs = readOp.Str.Substring(readOp.Str.LastIndexOf("/", StringComparison.Ordinal));
                            tocs = tocs.Substring(0, tocs.IndexOf(" ", StringComparison.Ordinal));
                            if (tocs == "/Pattern")
                            {
                                if (readOp.Type == ContentOperators.ColorSpaceForNonStroking)
                                {
                                    renderingContext.graphicsstate.ncolorspace = tocs;
                                }
                                else
                                {
                                    renderingContext.graphicsstate.colorspace = tocs;
                                }
                            }
                            else
                            {
                                foreach (string cs in ColorSpaces)
                                {
                                    if (cs.StartsWith(tocs + "/") || cs.StartsWith(tocs + "["))
                                    {
                                        //found the colorspace in a previously extracted colorspace list from this page using the resource name
                                        string colorspace = cs.Substring(tocs.Length);
                                        colorspace = colorspace.Substring(colorspace.IndexOf("/", StringComparison.Ordinal));
                                        colorspace = colorspace.Trim(new char[] { ']' });
                                        if (readOp.Type == ContentOperators.ColorSpaceForNonStroking)
                                        {
                                            renderingContext.graphicsstate.ncolorspace = colorspace;
                                            break;
                                        }
                                        renderingContext.graphicsstate.colorspace = colorspace;
                                        break;
                                    }
                                }
                            }
                        }
                        else if (readOp.Type == ContentOperators.DoXObject)
                        {
                            // The XObject name is the text before the last space, cut at its last
                            // '/', so "/Im1 Do" gives "/Im1". An operand without '/' gets "/Im"
                            // prepended.
                            string xref = readOp.Str.Substring(0, readOp.Str.LastIndexOf(" ", StringComparison.Ordinal)).Trim();
                            int tmpi = xref.LastIndexOf("/", StringComparison.Ordinal);
                            if (tmpi > -1)
                            {
                                xref = xref.Substring(tmpi);
                            }
                            else
                            {
                                xref = "/Im" + xref;
                            }

                            bool found = false;
                            //found reference to vector data inheritables.pdf, basiceqns.pdf
                            foreach (PDFObject formx in Forms)
                            {
                                string formname = formx.Name;
                                if (formname == xref)
                                {
                                    // With rasterizeforms set and a /Group entry, the form is
                                    // drawn only through the callback. If there is no callback
                                    // nothing is emitted, but the name still counts as found, so
                                    // no image lookup happens.
                                    if (rasterizeforms && formx.Dictionary["/Group"] != null)
                                    {
                                        if (formprocessingcallback != null)
                                        {
                                            var curgs = renderingContext.graphicsstate.newCopy();
                                            var paths = formprocessingcallback(this, formx.Dictionary, formx.Id, ref doc, renderingContext);
                                            if (paths != null)
                                            {
                                                int vorderInd = outputobjects.Count;
                                                foreach (PDFRenderingSnapshot path in paths)
                                                {
                                                    //securitychallenge.pdf (rendered over) form are apparently rendered in the same graphics context as from calling form
                                                    if (path.GraphicsState == null)
                                                    {
                                                        // Snapshots returned without a graphics state get a
                                                        // copy of the state at the Do. Each Start is then
                                                        // multiplied by the current CTM, and the order
                                                        // indices continue from the current output count.
                                                        path.GraphicsState = curgs.newCopy();
                                                    }
                                                    path.Start = path.Start * renderingContext.getCM();
                                                    path.OriginalVisualOrderIndex = vorderInd;
                                                    ++vorderInd;
                                                    AddObject(outputobjects, path);
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        //the renderingContext stays the same since the xobject is only painted with the current state, doesniceform.pdf
                                        var childFonts = getFonts(formx.Dictionary, ref doc, unknownchar);
                                        if (childFonts == null)
                                        {
                                            childFonts = pageFonts;
                                        }
                                        var newContext = new PDFRenderingContext(ref doc, unknownchar, childFonts, AutoRotateAngle, OriginalWidth, OriginalHeight, rotheight, extraoff, x0, x1, y0, y1, scalex, scaley, fontdecode);
                                        newContext.patterns = renderingContext.patterns;
                                        newContext.graphicsstate = renderingContext.graphicsstate.newCopy();
                                        if (formx.Dictionary["/Resources"] != null)
                                        {
                                            string res1 = formx.Dictionary["/Resources"];
                                            PDFDictionary resources1 = null;
                                            int rid1 = 0;
                                            string[] strings = res1.Split(new[] { ' ' });
                                            if (strings.Length == 3 && PDFUtils.TryIntParseFast(strings[0], ref rid1))
                                            {
                                                resources1 = doc.getDictionaryFromID(rid1);
                                            }
                                            else
                                            {
                                                resources1 = new PDFDictionary(formx.Dictionary["/Resources"]);
                                            }

                                            if (resources1["/ExtGState"] != null)
                                            {
                                                newContext.graphicsstates = PDFUtils.nameList(resources1["/ExtGState"], ref doc);
                                            }
                                            if (resources1["/Pattern"] != null)
                                            {
                                                newContext.patterns = PDFUtils.nameList(resources1["/Pattern"], ref doc);
                                            }
                                            if (resources1["/Shading"] != null)
                                            {
                                                newContext.shadings = PDFUtils.nameList(resources1["/Shading"], ref doc);
                                            }
                                        }

                                        //if this is the case, then apply the matrix to the coordinatesystem and parse as underlying content
                                        if (formx.Dictionary["/Matrix"] != null)
                                        {
                                            newContext.setCM(renderingContext.getCM());
                                            //modify Trans.df and XPressionChanges.pdf
                                            string strmatrix = formx.Dictionary["/Matrix"];
                                            strmatrix = strmatrix.Substring(1, strmatrix.Length - 2).Trim();
                                            strmatrix += " cm";
                                            IPDFContentOperator matrixtrans = new Transform();
                                            matrixtrans.Str = strmatrix;
                                            newContext.ExecuteCommand(matrixtrans, false, false);
                                        }
                                        else
                                        {
                                            newContext.setCM(renderingContext.getCM());
                                        }
                                        PDFDictionary xformxdict = formx.Dictionary;

                                        // Forms without data emit nothing. Colour spaces come from
                                        // the form's resources, or from the page list when the
                                        // form has none, and images and forms come from the form's
                                        // own /XObject.
                                        if (formx.Data != null)
                                        {
                                            List<PDFObject> tempImages = new List<PDFObject>();
                                            List<PDFObject> tempForms = new List<PDFObject>();
                                            var tempColorspaces = getColorspaces(formx.Dictionary, doc);
                                            if (tempColorspaces == null)
                                            {
                                                tempColorspaces = pageColorspaces;
                                            }
                                            buildimageformList(ref xformxdict, ref doc, out tempForms, out tempImages);
                                            var mem = new MemoryStream(PDFObjectDecoder.ByteDecoder(formx, doc));
                                            // The recursive call passes null for the offset map,
                                            // so snapshots from inside a form carry no
                                            // content-stream offsets. Vector output is not skipped
                                            // there, whatever the caller asked for.
                                            var parsedpaths = parse(ref mem, ref childFonts, ref newContext, ref tempImages,
                                                                  ref tempForms, ref tempColorspaces, ref doc, fontdecode, false, formprocessingcallback, null);
                                            // Order indices are assigned to every returned
                                            // snapshot, but only those that have a graphics state
                                            // are added to the output.
                                            int vorderInd = outputobjects.Count;

                                            foreach (PDFRenderingSnapshot path in parsedpaths)
                                            {
                                                path.OriginalVisualOrderIndex = vorderInd;
                                                ++vorderInd;
                                            }

                                            for (int i = 0; i < parsedpaths.Count; i++)
                                            {
                                                if (parsedpaths[i].GraphicsState != null)
                                                {
                                                    //xobjects are applied with the graphicstate it is used in and the ones defined and makes changes
                                                    //in either dict unto itself buttoncup.pdf
                                                    parsedpaths[i].GraphicsState.CA *= renderingContext.graphicsstate.CA;
                                                    parsedpaths[i].GraphicsState.ca *= renderingContext.graphicsstate.ca;

                                                    AddObject(outputobjects, parsedpaths[i]);
                                                }
                                            }
                                            mem.Close();
                                        }
                                    }
                                    found = true;
                                    break;
                                }
                            }
                            if (!found)
                            {
                                foreach (PDFObject imgx in Images)
                                {
#region 'image output'
                                    string imgname = imgx.Name;
                                    if (imgname == xref)
                                    {
                                        // The image snapshot uses the CTM rotated for the page,
                                        // plus copies of the current text and graphics state.
                                        var newImage = new PDFRenderingSnapshot(renderingContext.getCM().PageRotate(OriginalWidth, OriginalHeight, AutoRotateAngle), imgx.Id, xref, renderingContext.textstate.newCopy(), renderingContext.graphicsstate.newCopy());
                                        if (contentsObjMap != null)
                                        {
                                            // The source stream is the map entry whose range
                                            // contains lastPos. For example, with object 7 at
                                            // [0,120) and object 9 at [120,200), lastPos 150 and
                                            // currPos 165 give object 9 with offsets 30 to 45.
                                            for (int i = 0; i < contentsObjMap.Count; ++i)
                                            {
                                                if (lastPos >= contentsObjMap[i].OffsetStart && lastPos < contentsObjMap[i].OffsetStop)
                                                {
                                                    newImage.ObjectInfo.ContentStreamObjNo = contentsObjMap[i].ContentStreamObjNo;
                                                    newImage.ObjectInfo.OffsetStart = (int)(lastPos) - contentsObjMap[i].OffsetStart;
                                                    newImage.ObjectInfo.OffsetStop = (int)(currPos) - contentsObjMap[i].OffsetStart;
                                                    break;
                                                }
                                            }
                                        }

                                        newImage.OriginalVisualOrderIndex = outputobjects.Count;
                                        AddObject(outputobjects, newImage);

                                        found = true;

                                        // A /Mask given as a reference adds a second snapshot
                                        // named "/Mask" right after the image. It has the same
                                        // transform, and its order index is left unset.
                                        if ((imgx.Dictionary["/Mask"] != null) && PDFUtils.getObjectID(imgx.Dictionary["/Mask"]) > 0)
                                        {
                                            int tmpid = PDFUtils.getObjectID(imgx.Dictionary["/Mask"]);
                                            PDFObject mask = doc.getObjectFromID(tmpid);
                                            //ris notation; not really anything we can do with it since no source code is provided, therefore neither a need to
                                            //create an image out of it
                                            AddObject(outputobjects, new PDFRenderingSnapshot(renderingContext.getCM().PageRotate(OriginalWidth, OriginalHeight, AutoRotateAngle), mask.Id, "/Mask", renderingContext.textstate.newCopy(), renderingContext.graphicsstate.newCopy()));
                                        }
                                        break;
                                    }
#endregion
                                }
                            }
                        }
                        else
                        {
#region 'text output'
                            // Operators not handled above and not a BT are dropped. The read
                            // happens here and continue skips the read at the bottom of the loop.
                            if (readOp.Type != ContentOperators.BeginText)
                            {
                                readOp = readLine(ref contents, ref ColorSpaces);
                                continue;
                            }
                            //reset text matrices text-line matrix and text matrix
                            renderingContext.reInit();
                            // Positions are taken around every read inside the block, so each text
                            // snapshot can be mapped to its source stream and byte range.
                            lastPos = contents.Position;
                            readOp = readLine(ref contents, ref ColorSpaces);
                            currPos = contents.Position;
                            if (readOp != null && readOp.Str != null)
                            {
                                readOp.Str = PDFUtils.ShrinkContinuousSpacesAndNewLines(readOp.Str).Trim();
                            }
                            // leftOverText holds a pending ActualText replacement and
                            // containsActualText marks that one was seen. leftOverWidth adds up
                            // extra text-matrix advances made for tab replacements, so they can be
                            // undone later.
                            string leftOverText = "";
                            bool containsActualText = false;
                            double leftOverWidth = 0.0;
                            // Text operators run until ET. A stream that ends inside a block also
                            // ends the loop, because readLine returns null.
                            while (readOp != null && readOp.Type != ContentOperators.EndText)
                            {
                                // Same colour-space resolution as outside text blocks. The
                                // difference is that the matched remainder is passed through
                                // StripSquareBrackets instead of being cut at its first '/'.
                                if (readOp.Type == ContentOperators.ColorSpaceForNonStroking || readOp.Type == ContentOperators.ColorSpaceForStroking)
                                {
                                    string tocs = readOp.Str.Substring(readOp.Str.LastIndexOf("/", StringComparison.Ordinal));
                                    tocs = tocs.Substring(0, tocs.IndexOf(" ", StringComparison.Ordinal));
                                    if (tocs == "/Pattern")
                                    {
                                        if (readOp.Type == ContentOperators.ColorSpaceForNonStroking)
                                        {
                                            renderingContext.graphicsstate.ncolorspace = tocs;
                                        }
                                        else
                                        {
                                            renderingContext.graphicsstate.colorspace = tocs;
                                        }
                                    }
                                    else
                                    {
                                        foreach (string cs in ColorSpaces)
                                        {
                                            if (cs.StartsWith(tocs + "/") || cs.StartsWith(tocs + "["))
                                            {
                                                //found the colorspace in a previously extracted colorspace list from this page using the resource name
                                                string colorspace = PDFUtils.StripSquareBrackets(cs.Substring(tocs.Length));
                                                if (readOp.Type == ContentOperators.ColorSpaceForNonStroking)
                                                {
                                                    renderingContext.graphicsstate.ncolorspace = colorspace;
                                                    break;
                                                }
                                                renderingContext.graphicsstate.colorspace = colorspace;
                                                break;
                                            }
                                        }
                                    }
                                }
                                else if (PDFUtils.StartsWith(readOp.Str, "/Span"))
                                {
                                    int Ai = readOp.Str.IndexOf("/ActualText");
                                    if (Ai > -1)
                                    {
                                        containsActualText = true;
                                        string Atext = readOp.Str.Substring(Ai + 11);
                                        if (Atext.IndexOf("(") > -1 && Atext.IndexOf(")") > 0)
                                        {
                                            Atext = Atext.Substring(0, Atext.IndexOf(")"));
                                            string[] tt = Atext.Split(new[] { '\\' });
                                            StringBuilder ss = new StringBuilder();
                                            for (int j = 3; j < tt.Length; j++)
                                            {
                                                // A three-character piece is an octal code and
                                                // becomes that character. A longer piece contributes
                                                // only its last character.
                                                if (tt[j].Length == 3)
                                                {
                                                    int ic = System.Convert.ToInt32(tt[j], 8);
                                                    ss.Append((char)ic);
                                                }
                                                else
                                                {
                                                    ss.Append(tt[j][tt[j].Length - 1]);
                                                }
                                            }
                                            leftOverText = ss.ToString();
                                        }
                                        else if (Atext.IndexOf("<") > -1 && Atext.IndexOf(">") > 0)
                                        {
                                            Atext = Atext.Substring(1, Atext.IndexOf(">") - 1);
                                            if (Atext.IndexOf("FEFF", StringComparison.InvariantCultureIgnoreCase) == 0)
                                            {
                                                int i = Atext.IndexOf("FFFD", StringComparison.InvariantCultureIgnoreCase);
                                                i = i == -1 ? Atext.Length : i;
                                                Atext = Atext.Substring(4, i - 4);
                                                byte[] bb = PDFUtils.HexToBytes(Atext);
                                                leftOverText = Encoding.BigEndianUnicode.GetString(bb);
                                            }
                                            else if (Atext.IndexOf("FFFE", StringComparison.InvariantCultureIgnoreCase) == 0)
                                            {
                                                int i = Atext.IndexOf("FFFD", StringComparison.InvariantCultureIgnoreCase);
                                                i = i == -1 ? Atext.Length : i;
                                                Atext = Atext.Substring(4, i - 4);
                                                byte[] bb = PDFUtils.HexToBytes(Atext);
                                                leftOverText = Encoding.Unicode.GetString(bb);
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // All other text-block operators go to the rendering context.
                                    // Only those that show text return a snapshot.
                                    var newText = renderingContext.ExecuteCommand(readOp, fontdecode, false);
                                    if (newText != null)
                                    {
                                        if (contentsObjMap != null)
                                        {
                                            for (int i = 0; i < contentsObjMap.Count; ++i)
                                            {
                                                if (lastPos >= contentsObjMap[i].OffsetStart && lastPos < contentsObjMap[i].OffsetStop)
                                                {
                                                    newText.ObjectInfo.ContentStreamObjNo = contentsObjMap[i].ContentStreamObjNo;
                                                    newText.ObjectInfo.OffsetStart = (int)(lastPos) - contentsObjMap[i].OffsetStart;
                                                    newText.ObjectInfo.OffsetStop = (int)(currPos) - contentsObjMap[i].OffsetStart;
                                                    break;
                                                }
                                            }
                                        }

                                        // Once a replacement has been used up, the text matrix is
                                        // moved back by the total extra advance from tab
                                        // substitutions, and the ActualText state is cleared.
                                        if (leftOverText == "" && containsActualText)
                                        {
                                            containsActualText = false;
                                            renderingContext.textMatrix = renderingContext.textMatrix.updateMatrix(-leftOverWidth);
                                            leftOverWidth = 0;
                                        }
                                        // The replacement applies only when its length equals the
                                        // shown text. For a shown space replaced by a tab with
                                        // nonzero Tc, the matrix advances by Tc*Th/100 instead;
                                        // for example, Tc 2 and Th 100 advance it by 2. A
                                        // replacement of a different length is dropped.
                                        if (leftOverText != "" && newText.Content.Length == leftOverText.Length) /* span-actualtext.pdf */
                                        {
                                            /*dealing with wordspaces */
                                            if (newText.Content == " " && leftOverText == "\t")
                                            {
                                                /* might need other spaces apart from \t */
                                                if (newText.TextState.Tc != 0)
                                                {
                                                    double th = newText.TextState.Tc * newText.TextState.Th / 100.0;
                                                    renderingContext.textMatrix = renderingContext.textMatrix.updateMatrix(th);
                                                    leftOverWidth += th;
                                                }
                                            }
                                            else
                                            {
                                                newText.Content = leftOverText;
                                            }
                                            leftOverText = "";
                                            newText.OriginalVisualOrderIndex = outputobjects.Count;
                                        }
                                        else if (leftOverText != "" && newText.Content.Length > 0)
                                        {
                                            /* claim: COS spec says it might have no semantic meaning */
                                            leftOverText = "";
                                        }
                                        newText.OriginalVisualOrderIndex = outputobjects.Count;
                                        AddObject(outputobjects, newText);
                                    }
                                }
                                lastPos = contents.Position;
                                readOp = readLine(ref contents, ref ColorSpaces);
                                currPos = contents.Position;
                                if (readOp != null && readOp.Str != null)
                                {
                                    // Later operators in the block have only their newline runs
                                    // collapsed before execution.
                                    readOp.Str = PDFUtils.ShrinkContinuousNewLines(readOp.Str).Trim();
                                }
                            }
                            // Clearing the flag puts readLine back to matching the outside-block
                            // operator table.
                            readInBT = false;
#endregion
                        }
                    }

                    // lastPos and currPos enclose the next operator, for the image offset mapping
                    // used on the next pass.
                    lastPos = contents.Position;
                    readOp = readLine(ref contents, ref ColorSpaces);
                    currPos = contents.Position;
                }
            }
            catch (CancellationException)
            {
                throw;
            }
            catch (Exception e)
            {
                string errmsg = "Failed during extraction, line value = \"" + readOp + "\", (" + e.Message + "|" + e.InnerException +
                                ")\r\n" + e.StackTrace + "\r\n";
                throw new PDFException(errmsg);
            }

            // The stream is closed only when the loop finishes. After a failure, closing is left
            // to the exception path.
            contents.Close();

            return outputobjects;
        }

        /// <summary>
        /// Adds the snapshot and reports progress at each multiple of 100 snapshots, for example at
        /// 100 and 200, but not at 150.
        /// </summary>
        void AddObject(IList list, PDFRenderingSnapshot snapshot)
        {
            list.Add(snapshot);
            if (ProgressReport != null)
            {
                if (list.Count % 100 == 0)
                {
                    ProgressReport(list.Count);
                }
            }
        }

        /// <summary>
        /// reads a "line" of content operators from the memorystream containing the contents
        /// </summary>
        /// <param name="contents">memorystream with the contents</param>
        /// <param name="ColorSpaces">a list of colorspaces available on this page</param>
        /// <returns>one code string</returns>
        private IPDFContentOperator readLine(ref MemoryStream contents, ref List<string> ColorSpaces)
        {
            IPDFContentOperator str = null;

            if (contents.Position >= contents.Length)
            {
                return null;
            }

            // When only one byte is left and it is a space, CR or LF, there is no operator to
            // read.
            if (contents.Position == contents.Length - 1)
            {
                byte rb = (byte)contents.ReadByte();
                if (rb == 32 || rb == 13 || rb == 10)
                {
                    return null;
                }
                contents.Seek(-1, SeekOrigin.Current);
            }
            var res = new StringBuilder();

            var lastchar = (char)32;
            // bracketdepth counts open '(' string literals and argbracket counts open '[' arrays.
            // Operators are matched only when both are zero, so in "[(Tj) -20 (b)] TJ" only the
            // final TJ ends the token.
            int bracketdepth = 0;
            int argbracket = 0;
            int bc = contents.ReadByte();

            while (true)
            {
                if (bc == -1)
                {
                    return null;
                }

                var b = (byte)bc;
                var c = Convert.ToChar(b);
                // A '%' outside a string starts a comment that runs to the end of the line and is
                // not appended. The CR or LF that ends it is handled in the next pass like any
                // control byte.
                if (b == 37 && bracketdepth == 0) //skip comment
                {
                    bc = contents.ReadByte();
                    while (bc != 13 && bc != 10)
                    {
                        bc = contents.ReadByte();
                        if (bc == -1)
                        {
                            return null;
                        }
                    }
                    continue;
                }

                if (bracketdepth == 0)
                {
                    if (c == '[')
                    {
                        argbracket++;
                    }
                    else if (c == ']')
                    {
                        argbracket--;
                    }
                    else if (c == '(')
                    {
                        bracketdepth++;
                    }

                    // Line feeds and other control bytes become a single space. A CR followed by
                    // LF also becomes one space, because the LF is consumed with it.
                    if (c == '\n')
                    {
                        res.Append(' ');
                    }
                    else if (b >= 0 && b < 32) //do not append unprintable data
                    {
                        if (contents.Position < contents.Length)
                        {
                            var nc = Convert.ToChar(contents.ReadByte());
                            if (nc != '\n')
                            {
                                contents.Seek(-1, SeekOrigin.Current);
                            }
                        }
                        res.Append(' ');
                    }
                    else
                    {
                        res.Append(c);
                    }

                    //Name Formatting; equivalent to: \s*\/ \S*\/S*
                    if (c == '/')
                    {
                        for (var nc = Convert.ToChar(contents.ReadByte()); nc != ']' && nc != '[' && nc != '>' && nc != ' ' && nc != '\r' && nc != '\n' && contents.Position < contents.Length; nc = Convert.ToChar(contents.ReadByte()))
                        {
                            res.Append(nc);
                        }
                        contents.Seek(-1, SeekOrigin.Current);
                    }
                }
                else
                {
                    //inside a string literal: escape sequences and unprintable characters are written as octal codes
                    if (lastchar == '\\')
                    {
                        if (c == ')')
                        {
                            res.Append("\\051");
                        }
                        else if (c == '(')
                        {
                            res.Append("\\050");
                        }
                        else if (c == 't')
                        {
                            res.Append("\\011");
                        }
                        else if (c == 'b')
                        {
                            res.Append("\\010");
                        }
                        else if (c == 'f')
                        {
                            res.Append("\\014");
                        }
                        else if (c == 'r')
                        {
                            res.Append("\\015");
                        }
                        else if (c == 'n')
                        {
                            res.Append("\\012");
                        }
                        else if (c == '\\')
                        {
                            res.Append("\\134");
                        }
                        else if (c != '\n' && c != '\r')
                        {
                            res.Append("\\").Append(c);
                        }
                        lastchar = ' ';
                        bc = contents.ReadByte();
                        continue;
                    }
                    // Unescaped parentheses nest, so "(a(b)c)" stays a single string.
                    if (c == ')')
                    {
                        bracketdepth--;
                    }
                    else if (c == '(')
                    {
                        bracketdepth++;
                    }
                    else if (c == '\\')
                    {
                        lastchar = '\\';
                        bc = contents.ReadByte();
                        continue;
                    }
                    // Bytes outside printable ASCII are written as their octal code. For example,
                    // byte 10 becomes "\012" and byte 200 becomes "\310".
                    if (c < ' ' || c > '~')
                    {
                        res.Append(string.Format("\\{0:000}", int.Parse(Convert.ToString((int)c, 8))));
                    }
                    else
                    {
                        res.Append(c);
                    }
                }

                // The outside-block table below always ends in a break or a continue, so the
                // text-block table that follows it only runs while readInBT is set.
                if (bracketdepth == 0 && argbracket == 0)
                {
                    var ss = res.ToString();
                    if (!readInBT)
                    {
                        if (PDFUtils.EndsWithCommand(ss, "BT"))
                        {
                            readInBT = true;
                            str = new BeginText();
                            break;
                        }
                        if (PDFUtils.EndsWithCommand(ss, "BI"))
                        {
                            // BI counts only as a whole token, or when the character before it is
                            // whitespace, a control character or punctuation. The image is read at
                            // once, and Str is left empty because the builder is reset.
                            if (ss.Length == 2 || ss.Length > 2 && (Char.IsWhiteSpace(ss[ss.Length - 2]) || Char.IsControl(ss[ss.Length - 2]) || !Char.IsLetterOrDigit(ss[ss.Length - 2])))
                            {
                                inlineimage = getInlineImage(ref contents, ref ColorSpaces);
                                haveinlineimage = true;
                                res = new StringBuilder();
                                str = new BeginInlineImage();
                                break;
                            }
                        }
                        // Matching happens after every byte, so "c" must peek at the next byte to
                        // tell the curve "c" from "cm" and "cs".
                        if (PDFUtils.EndsWithCommand(ss, "c"))
                        {
                            #region 'BezierCurveOperator'
                            char nc = Convert.ToChar(contents.ReadByte());
                            if(nc == 'm'){
                                str = new Transform();
                                res.Append(nc);
                            } else if (nc == 's') {
                                str = new ColorSpaceForNonStroking();
                                res.Append(nc);
                            } else {
                                contents.Seek(-1, SeekOrigin.Current);
                                str = new BezierCurve();
                            }
                            #endregion
                            break;
                        }
                        // These operators take no operands, so the token must be exactly the
                        // letter, followed by whitespace or the end of the stream. Otherwise the
                        // peeked byte is read again as part of the token, so "sh" or "sc" can
                        // still be matched.
                        if (String.Compare(ss, "h", StringComparison.Ordinal) == 0 || String.Compare(ss, "S", StringComparison.Ordinal) == 0 || String.Compare(ss, "n", StringComparison.Ordinal) == 0 || String.Compare(ss, "s", StringComparison.Ordinal) == 0 || String.Compare(ss, "F", StringComparison.Ordinal) == 0)
                        {
                            char nc;

                            bool eof = false;
                            if (contents.Position < contents.Length)
                            {
                                nc = Convert.ToChar(contents.ReadByte());
                            }
                            else
                            {
                                //this is an EOF condition, hence this bool switch
                                nc = '\n';
                                eof = true;
                            }
                            if ((nc == ' ') || (nc == '\r') || (nc == '\n'))
                            {
                                switch (ss[0])
                                {
                                    case 'h':
                                        str = new CloseSubpath();
                                        break;
                                    case 'S':
                                        str = new StrokePath();
                                        break;
                                    case 'n':
                                        str = new EndPath();
                                        break;
                                    case 's':
                                        str = new CloseStrokePath();
                                        break;
                                    case 'F':
                                        str = new FillPathNonZero();
                                        break;
                                }
                                if (eof)
                                {
                                    break;
                                }
                                contents.Seek(-1, SeekOrigin.Current);
                                break;
                            }
                            contents.Seek(-1, SeekOrigin.Current);
                            bc = contents.ReadByte();
                            continue;
                        }
                        // These letters are followed by whitespace, or by '*' for the even-odd
                        // variants. For example, "f*" gives FillPathEvenOdd with Str "f*", and "W
                        // n" gives the clip first and then the end-path operator.
                        if (String.Compare(ss, "f", StringComparison.Ordinal) == 0 || String.Compare(ss, "b", StringComparison.Ordinal) == 0 ||
                            String.Compare(ss, "B", StringComparison.Ordinal) == 0 || String.Compare(ss, "W", StringComparison.Ordinal) == 0)
                        {
                            char nc;

                            bool eof = false;
                            if (contents.Position < contents.Length)
                            {
                                nc = Convert.ToChar(contents.ReadByte());
                            }
                            else
                            {
                                //this is an EOF condition, hence this bool switch
                                nc = '\n';
                                eof = true;
                            }
                            if ((nc == ' ') || (nc == '\r') || (nc == '\n'))
                            {
                                switch (ss[0])
                                {
                                    case 'b':
                                        str = new CloseFillStrokePathNonZero();
                                        break;
                                    case 'B':
                                        str = new FillStrokePathNonZero();
                                        break;
                                    case 'W':
                                        str = new ClipPathNonZero();
                                        break;
                                    case 'f':
                                        str = new FillPathNonZero();
                                        break;
                                }
                                if (eof)
                                {
                                    break;
                                }
                                contents.Seek(-1, SeekOrigin.Current);
                                break;
                            }

                            if (nc == '*')
                            {
                                switch (ss[0])
                                {
                                    case 'b':
                                        str = new CloseFillStrokePathEvenOdd();
                                        break;
                                    case 'B':
                                        str = new FillStrokePathEvenOdd();
                                        break;
                                    case 'W':
                                        str = new ClipPathEvenOdd();
                                        break;
                                    case 'f':
                                        str = new FillPathEvenOdd();
                                        break;
                                }
                                res.Append(nc);
                                break;
                            }
                            contents.Seek(-1, SeekOrigin.Current);
                            bc = contents.ReadByte();
                            continue;
                        }
                        if (PDFUtils.EndsWithCommand(ss, "l"))
                        {
                            str = new LineTo();
                            break;
                        }
                        if (PDFUtils.EndsWithCommand(ss, "m"))
                        {
                            str = new MoveTo();
                            break;
                        }
                        // "M" followed by whitespace is the miter limit, and "MP" is a
                        // marked-content point.
                        if (PDFUtils.EndsWithCommand(ss, "M"))
                        {
                            char nc = Convert.ToChar(contents.ReadByte());
                            if (nc == ' ' || nc == '\r' || nc == '\n')
                            {
                                contents.Seek(-1, SeekOrigin.Current);
                                str = new MiterLimit();
                                break;
                            }
                            if (nc == 'P')
                            {
                                str = new MarkedContentPoint();
                                res.Append(nc);
                                break;
                            }
                            contents.Seek(-1, SeekOrigin.Current);
                            bc = contents.ReadByte();
                            continue;
                        }
                        if (PDFUtils.EndsWithCommand(ss, "sh"))
                        {
                            str = new Shading();
                            break;
                        }
                        if (PDFUtils.EndsWithCommand(ss, "re"))
                        {
                            str = new RectangleTo();
                            break;
                        }
                        if (PDFUtils.EndsWithCommand(ss, "v"))
                        {
                            str = new BezierCurve2();
                            break;
                        }
                        if (PDFUtils.EndsWithCommand(ss, "y"))
                        {
                            str = new BezierCurve3();
                            break;
                        }
                        // "d" followed by whitespace is a line dash. "d0" and "d1" are the Type 3
                        // glyph width operators.
                        if (PDFUtils.EndsWithCommand(ss, "d"))
                        {
                            char nc = Convert.ToChar(contents.ReadByte());
                            if (nc == ' ' || nc == '\r' || nc == '\n')
                            {
                                contents.Seek(-1, SeekOrigin.Current);
                                str = new LineDash();
                                break;
                            }
                            if (nc == '0')
                            {
                                res.Append(nc);
                                str = new SetWidthForType3();
                                break;
                            }
                            if (nc == '1')
                            {
                                res.Append(nc);
                                str = new SetWidthAndBBoxForType3();
                                break;
                            }
                            contents.Seek(-1, SeekOrigin.Current);
                            bc = contents.ReadByte();
                            continue;
                        }
                        if (PDFUtils.EndsWithCommand(ss, "w"))
                        {
                            str = new LineWidth();
                            break;
                        }
                        if (PDFUtils.EndsWithCommand(ss, "J"))
                        {
                            str = new LineCapStyle();
                            break;
                        }
                        if (PDFUtils.EndsWithCommand(ss, "j"))
                        {
                            str = new LineJoinStyle();
                            break;
                        }
                        if (PDFUtils.EndsWithCommand(ss, "CS"))
                        {
                            str = new ColorSpaceForStroking();
                            break;
                        }
                        if (PDFUtils.EndsWithCommand(ss, "re"))
                        {
                            str = new RectangleTo();
                            break;
                        }
                        if (PDFUtils.EndsWithCommand(ss, "i"))
                        {
                            str = new FlatnessTolerance();
                            break;
                        }
                        if (PDFUtils.EndsWithCommand(ss, "ri"))
                        {
                            str = new RenderingIntent();
                            break;
                        }
                        if (PDFUtils.EndsWithCommand(ss, "q"))
                        {
                            str = new SaveGraphicsState();
                            break;
                        }
                        if (PDFUtils.EndsWithCommand(ss, "Q") || ss == "Q")
                        {
                            str = new RestoreGraphicsState();
                            break;
                        }
                        if (PDFUtils.EndsWithCommand(ss, "Do"))
                        {
                            str = new DoXObject();
                            break;
                        }
                        if (PDFUtils.EndsWithCommand(ss, "Tc"))
                        {
                            str = new CharacterSpacing();
                            break;
                        }
                        if (PDFUtils.EndsWithCommand(ss, "Tf"))
                        {
                            str = new TextFont();
                            break;
                        }
                        if (PDFUtils.EndsWithCommand(ss, "Tr"))
                        {
                            str = new TextRenderingMode();
                            break;
                        }
                        if (PDFUtils.EndsWithCommand(ss, "Tw"))
                        {
                            str = new WordSpacing();
                            break;
                        }
                        if (PDFUtils.EndsWithCommand(ss, "Tz"))
                        {
                            str = new HorizontalScaling();
                            break;
                        }
                        if (PDFUtils.EndsWithCommand(ss, "TL"))
                        {
                            str = new TextLeading();
                            break;
                        }
                        // A whitespace byte after "SC" or "sc" selects the plain colour operator,
                        // and "SCN" or "scn" selects the extended one. Any other byte is read
                        // again as part of the token.
                        if (PDFUtils.EndsWithCommand(ss, "SC"))
                        {
                            char nc = Convert.ToChar(contents.ReadByte());
                            if (nc == ' ' || nc == '\r' || nc == '\n')
                            {
                                str = new ColorForStroking();
                                break;
                            }
                            if (nc == 'N')
                            {
                                res.Append('N');
                                str = new ColorForStrokingEx();
                                break;
                            }
                            contents.Seek(-1, SeekOrigin.Current);
                            bc = contents.ReadByte();
                            continue;
                        }
                        if (PDFUtils.EndsWithCommand(ss, "sc"))
                        {
                            char nc = Convert.ToChar(contents.ReadByte());
                            if (nc == ' ' || nc == '\r' || nc == '\n')
                            {
                                str = new ColorForNonStroking();
                                break;
                            }
                            if (nc == 'n')
                            {
                                res.Append('n');
                                str = new ColorForNonStrokingEx();
                                break;
                            }
                            contents.Seek(-1, SeekOrigin.Current);
                            bc = contents.ReadByte();
                            continue;
                        }
                        if (PDFUtils.EndsWithCommand(ss, "RG"))
                        {
                            str = new RGBColorSpaceForStroking();
                            break;
                        }
                        if (PDFUtils.EndsWithCommand(ss, "rg"))
                        {
                            str = new RGBColorSpaceForNonStroking();
                            break;
                        }
                        if (PDFUtils.EndsWithCommand(ss, "K"))
                        {
                            str = new CMYKColorSpaceForStroking();
                            break;
                        }
                        if (PDFUtils.EndsWithCommand(ss, "k"))
                        {
                            str = new CMYKColorSpaceForNonStroking();
                            break;
                        }
                        // "g" followed by "s" is a graphics-state operator; otherwise it is the
                        // gray fill colour. At the end of the stream it is returned as gray at
                        // once, with its Str left unset.
                        if (PDFUtils.EndsWithCommand(ss, "g"))
                        {
                            bc = contents.ReadByte();
                            if (bc == -1)
                            {
                                str = new GrayColorSpaceForNonStroking();
                                return str;
                            }
                            var nc = Convert.ToChar(bc);
                            if (nc == 's')
                            {
                                str = new GraphicsState();
                                res.Append(nc);
                                break;
                            }
                            str = new GrayColorSpaceForNonStroking();
                            contents.Seek(-1, SeekOrigin.Current);
                            break;
                        }
                        if (PDFUtils.EndsWithCommand(ss, "G"))
                        {
                            bc = contents.ReadByte();
                            if (bc == -1)
                            {
                                str = new GrayColorSpaceForStroking();
                                return str;
                            }
                            var nc = Convert.ToChar(bc);
                            if (nc == 'S')
                            {
                                res.Append(nc);
                                break;
                            }
                            str = new GrayColorSpaceForStroking();
                            contents.Seek(-1, SeekOrigin.Current);
                            break;
                        }
                        if (PDFUtils.EndsWithCommand(ss, "BMC"))
                        {
                            str = new BeginMarkedContentSequence();
                            break;
                        }
                        if (PDFUtils.EndsWithCommand(ss, "BDC"))
                        {
                            str = new BeginMarkedContentSequenceWithProperties();
                            break;
                        }
                        // With nothing matched, the next byte is read and the token keeps growing.
                        if (!PDFUtils.EndsWithCommand(ss, "EMC"))
                        {
                            bc = contents.ReadByte();
                            continue;
                        }
                        str = new EndMarkedContentSequence();
                        break;
                    }
                    // Text-block operators. They are reached only while readInBT is true, and ET
                    // here ends the block.
                    if (PDFUtils.EndsWithCommand(ss, "ET"))
                    {
                        str = new EndText();
                        break;
                    }
                    if (PDFUtils.EndsWithCommand(ss, "Tm"))
                    {
                        str = new TextMatrix();
                        break;
                    }
                    if (PDFUtils.EndsWithCommand(ss, "Tj"))
                    {
                        str = new ShowText();
                        break;
                    }
                    if (PDFUtils.EndsWithCommand(ss, "TJ"))
                    {
                        str = new ShowTextStrings();
                        break;
                    }
                    if (PDFUtils.EndsWithCommand(ss, "Td"))
                    {
                        str = new MoveTextPos();
                        break;
                    }
                    if (PDFUtils.EndsWithCommand(ss, "TD"))
                    {
                        str = new MoveTextPosWithLeading();
                        break;
                    }
                    if (PDFUtils.EndsWithCommand(ss, "Tr"))
                    {
                        str = new TextRenderingMode();
                        break;
                    }
                    if (PDFUtils.EndsWithCommand(ss, "Tf"))
                    {
                        str = new TextFont();
                        break;
                    }
                    if (PDFUtils.EndsWith(ss, "T*"))
                    {
                        str = new MoveTextPosToNextLine();
                        break;
                    }
                    if (PDFUtils.EndsWithCommand(ss, "Tc"))
                    {
                        str = new CharacterSpacing();
                        break;
                    }
                    if (PDFUtils.EndsWithCommand(ss, "Tw"))
                    {
                        str = new WordSpacing();
                        break;
                    }
                    if (PDFUtils.EndsWithCommand(ss, "Tz"))
                    {
                        str = new HorizontalScaling();
                        break;
                    }
                    if (PDFUtils.EndsWithCommand(ss, "TL"))
                    {
                        str = new TextLeading();
                        break;
                    }
                    if (PDFUtils.EndsWithCommand(ss, "Ts"))
                    {
                        str = new TextRise();
                        break;
                    }
                    if (PDFUtils.EndsWithCommand(ss, "DP"))
                    {
                        str = new MarkedContentPointWithProperties();
                        break;
                    }
                    if (PDFUtils.EndsWithCommand(ss, "MP"))
                    {
                        str = new MarkedContentPoint();
                        break;
                    }
                    if (PDFUtils.EndsWithCommand(ss, "BMC"))
                    {
                        str = new BeginMarkedContentSequence();
                        break;
                    }
                    if (PDFUtils.EndsWithCommand(ss, "BDC"))
                    {
                        str = new BeginMarkedContentSequenceWithProperties();
                        break;
                    }
                    if (PDFUtils.EndsWithCommand(ss, "EMC"))
                    {
                        str = new EndMarkedContentSequence();
                        break;
                    }
                    if (PDFUtils.EndsWithCommand(ss, "SCN"))
                    {
                        str = new ColorForStrokingEx();
                        break;
                    }
                    if (PDFUtils.EndsWithCommand(ss, "scn"))
                    {
                        str = new ColorForNonStrokingEx();
                        break;
                    }
                    if (PDFUtils.EndsWithCommand(ss, "w"))
                    {
                        str = new LineWidth();
                        break;
                    }
                    if (PDFUtils.EndsWith(ss, "'"))
                    {
                        str = new ShowTextFromNewLine();
                        break;
                    }
                    if (PDFUtils.EndsWith(ss, "\""))
                    {
                        str = new ShowTextFromNewLineWithSpacing();
                        break;
                    }

                    // Inside text blocks, "c" uses the same one-byte lookahead to tell cm and cs
                    // from a curve.
                    if (PDFUtils.EndsWithCommand(ss, "c"))
                    {
                        char nc = Convert.ToChar(contents.ReadByte());
                        if (nc == 'm')
                        {
                            res.Append(nc);
                            str = new Transform();
                            break;
                        }
                        if (nc == 's')
                        {
                            res.Append(nc);
                            str = new ColorSpaceForNonStroking();
                            break;
                        }
                        contents.Seek(-1, SeekOrigin.Current);
                        str = new BezierCurve();
                        break;
                    }
                    if (PDFUtils.EndsWithCommand(ss, "CS"))
                    {
                        str = new ColorSpaceForStroking();
                        break;
                    }
                    if (PDFUtils.EndsWithCommand(ss, "SC"))
                    {
                        char nc = Convert.ToChar(contents.ReadByte());
                        if (nc == ' ' || nc == '\r' || nc == '\n')
                        {
                            str = new ColorForStroking();
                            break;
                        }
                        if (nc == 'N')
                        {
                            res.Append('N');
                            str = new ColorForStrokingEx();
                            break;
                        }
                        contents.Seek(-1, SeekOrigin.Current);
                    }
                    else if (PDFUtils.EndsWithCommand(ss, "sc"))
                    {
                        char nc = Convert.ToChar(contents.ReadByte());
                        if (nc == ' ' || nc == '\r' || nc == '\n')
                        {
                            str = new ColorForNonStroking();
                            break;
                        }
                        if (nc == 'n')
                        {
                            res.Append('n');
                            str = new ColorForNonStrokingEx();
                            break;
                        }
                        contents.Seek(-1, SeekOrigin.Current);
                    }
                    else
                    {
                        if (PDFUtils.EndsWithCommand(ss, "RG"))
                        {
                            str = new RGBColorSpaceForStroking();
                            break;
                        }
                        if (PDFUtils.EndsWithCommand(ss, "rg"))
                        {
                            str = new RGBColorSpaceForNonStroking();
                            break;
                        }
                        if (PDFUtils.EndsWithCommand(ss, "K"))
                        {
                            str = new CMYKColorSpaceForStroking();
                            break;
                        }
                        if (PDFUtils.EndsWithCommand(ss, "k"))
                        {
                            str = new CMYKColorSpaceForNonStroking();
                            break;
                        }
                        if (PDFUtils.EndsWithCommand(ss, "g"))
                        {
                            char nc = Convert.ToChar(contents.ReadByte());
                            if (nc == 's')
                            {
                                res.Append(nc);
                                str = new GraphicsState();
                                break;
                            }
                            str = new GrayColorSpaceForNonStroking();
                            contents.Seek(-1, SeekOrigin.Current);
                            break;
                        }
                        if (PDFUtils.EndsWithCommand(ss, "G"))
                        {
                            char nc = Convert.ToChar(contents.ReadByte());
                            if (nc == 'S')
                            {
                                res.Append(nc);
                                break;
                            }
                            str = new GrayColorSpaceForStroking();
                            contents.Seek(-1, SeekOrigin.Current);
                            break;
                        }
                    }
                }

                bc = contents.ReadByte();
            }

            // Whitespace after the operator is skipped, so the stream position, which parse uses
            // as lastPos, sits on the next token.
            while (contents.Position < contents.Length)
            {
                byte nextByte;
                do
                {
                    nextByte = (byte)contents.ReadByte();
                } while (nextByte == 32 || nextByte == 13 || nextByte == 10);
                contents.Seek(-1, SeekOrigin.Current);
                break;
            }
            
            str.Str = res.ToString().Trim();

            return str;
        }

        #region 'inline image reading'
        /// <summary>
        /// Reads an inline image that follows BI. It gathers the dictionary text up to ID, expands
        /// abbreviated keys and values to their full names and locates the data that ends at EI.
        /// The result is an object with id -1 whose data is the copied bytes. Unknown keys or
        /// filters throw.
        /// </summary>
        private PDFObject getInlineImage(ref MemoryStream contents, ref List<string> ColorSpaces)
        {
            var strb = new StringBuilder("<<");

            while (!PDFUtils.EndsWith(strb, "ID"))
            {
                int ib = contents.ReadByte();
                if (ib == -1)
                {
                    throw new PDFException("inline image data was not found, interrupting");
                }
                strb.Append(Convert.ToChar((byte)ib, CultureInfo.InvariantCulture));
            }
            // The trailing "ID" is removed, and the text is closed with ">>" so it parses as a
            // dictionary.
            strb.Remove(strb.Length - 2, 2);
            var dictstr = PDFUtils.ShrinkContinuousSpacesAndNewLines(strb + ">>");
            PDFDictionary outdict = new PDFDictionary(dictstr);
            // The colour space defaults to /DeviceGray when the image dictionary gives none.
            var newdict = new PDFDictionary("<</ColorSpace /DeviceGray>>");

            foreach (DictionaryEntry val in outdict)
            {
                string curkey = (String)val.Key;

                switch (curkey)
                {
                    case "/BitsPerComponent":
                    case "/BPC":
                        newdict.Add("/BitsPerComponent", val.Value);
                        break;

                    case "/ImageMask":
                    case "/IM":
                        newdict.Add("/ImageMask", val.Value);
                        break;

                    case "/Intent":
                        newdict.Add("/Intent", val.Value);
                        break;

                    case "/Interpolate":
                    case "/I":
                        newdict.Add("/Interpolate", val.Value);
                        break;

                    case "/Width":
                    case "/W":
                        newdict.Add("/Width", val.Value);
                        break;

                    case "/Height":
                    case "/H":
                        newdict.Add("/Height", val.Value);
                        break;

                    // Device abbreviations map to full names. A resource name is looked up in the
                    // page list, so "/CS0" with entry "/CS0/DeviceRGB" gives "/DeviceRGB". A name
                    // with no match keeps the DeviceGray default, and an Indexed array has its
                    // brackets trimmed.
                    case "/ColorSpace":
                    case "/CS":
                        curkey = (String)val.Value;
                        switch (curkey)
                        {
                            case "/DeviceGray":
                            case "/G":
                                newdict["/ColorSpace"] = "/DeviceGray";
                                break;

                            case "/DeviceRGB":
                            case "/RGB":
                                newdict["/ColorSpace"] = "/DeviceRGB";
                                break;

                            case "/DeviceCMYK":
                            case "/CMYK":
                                newdict["/ColorSpace"] = "/DeviceCMYK";
                                break;

                            default:
                                var curval = (String)val.Value;
                                if (PDFUtils.StartsWith(curval, "/"))
                                {
                                    foreach (string colorspace in ColorSpaces)
                                    {

                                        if (PDFUtils.StartsWith(colorspace, curval + "/") || PDFUtils.StartsWith(colorspace, curval + "["))
                                        {
                                            string outcspace = colorspace.Substring(curval.Length);
                                            newdict["/ColorSpace"] = outcspace;
                                            break;
                                        }
                                    }
                                    break;
                                }
                                if (PDFUtils.StartsWith(curval, "[/Indexed"))
                                {
                                    newdict["/ColorSpace"] = curval.Trim(new char[] { '[', ']' });
                                }
                                
                                if (newdict["/ColorSpace"] == null)
                                {
                                    throw new Exception("unknown colorspace in inline image");
                                }
                                break;
                        }
                        break;

                    case "/Decode":
                    case "/D":
                        newdict.Add("/Decode", val.Value);
                        break;

                    case "/DecodeParms":
                    case "/DP":
                        newdict.Add("/DecodeParms", val.Value);
                        break;

                    // Filter arrays are split at each '/' and rebuilt with full names. For
                    // example, "[/AHx/Fl]" becomes "[/ASCIIHexDecode/FlateDecode]", with no spaces
                    // between the names, and a single "/Fl" becomes "/FlateDecode".
                    case "/Filter":
                    case "/F":
                        var filter = (String)val.Value;
                        var filterbuilder = new StringBuilder();
                        if (PDFUtils.StartsWith(filter, '['))
                        {
                            filter = filter.Substring(1, filter.Length - 2).Trim();
                            filter = filter.Replace("/", " /").Trim();
                            filterbuilder.Append("[");
                        }
                        var farr = filter.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                        foreach (var f in farr)
                        {
                            switch (f)
                            {
                                case "/ASCIIHexDecode":
                                case "/AHx":
                                    filterbuilder.Append("/ASCIIHexDecode");
                                    break;

                                case "/ASCII85Decode":
                                case "/A85":
                                    filterbuilder.Append("/ASCII85Decode");
                                    break;

                                case "/LZWDecode":
                                case "/LZW":
                                    filterbuilder.Append("/LZWDecode");
                                    break;

                                case "/FlateDecode":
                                case "/Fl":
                                    filterbuilder.Append("/FlateDecode");
                                    break;

                                case "/RunLengthDecode":
                                case "/RL":
                                    filterbuilder.Append("/RunLengthDecode");
                                    break;

                                case "/CCITTFaxDecode":
                                case "/CCF":
                                    filterbuilder.Append("/CCITTFaxDecode");
                                    break;

                                case "/DCTDecode":
                                case "/DCT":
                                    filterbuilder.Append("/DCTDecode");
                                    break;

                                default:
                                    throw new Exception("unknown compression filter in inline image");
                            }
                        }
                        if (PDFUtils.StartsWith(filterbuilder, '['))
                        {
                            filterbuilder.Append("]");
                        }
                        newdict.Add("/Filter", filterbuilder.ToString());
                        break;
                    // Any given length is ignored. /Length is set later from the number of bytes
                    // actually copied.
                    case "/Length":
                    case "/L":
                        break;
                    default:
                        throw new Exception("unhandled inline image dictionary entry");
                }
            }

            // One separator after ID is skipped: a CR with an optional LF, or otherwise an
            // optional LF and then an optional space.
            if (Convert.ToChar((byte)contents.ReadByte()) != '\r')
            {
                contents.Seek(-1, SeekOrigin.Current);
                if (Convert.ToChar((byte)contents.ReadByte()) != '\n')
                {
                    contents.Seek(-1, SeekOrigin.Current);
                }
                if (Convert.ToChar((byte)contents.ReadByte()) != ' ')
                {
                    contents.Seek(-1, SeekOrigin.Current);
                }
            }
            else
            {
                if (Convert.ToChar((byte)contents.ReadByte()) != '\n')
                {
                    contents.Seek(-1, SeekOrigin.Current);
                }
            }


            var outstr = new MemoryStream();
            var strb1 = new StringBuilder();
            long streamLen = contents.Length;
            long startpos = contents.Position;
            long iiend = -1;
            bool found = true;
            // The end is searched in up to three passes. The first looks for EI followed by CR, LF
            // or space before the last three bytes. The second looks for EI followed by Q,
            // stepping back so that Q is read again as the next operator. The last scans to the
            // end of the stream.
            while (!PDFUtils.EndsWithCommand(strb1, "EI\r") && !PDFUtils.EndsWithCommand(strb1, "EI\n") && !PDFUtils.EndsWithCommand(strb1, "EI "))
            {
                if (contents.Position > streamLen - 3)
                {
                    found = false;
                    break;
                }
                byte bytr = (byte)contents.ReadByte();
                strb1.Append(Convert.ToChar(bytr));
            }
            if (!found)
            {
                strb1.Length = 0;
                contents.Position = startpos;
                found = true;
                while (!PDFUtils.EndsWith(strb1, "EI Q") && !PDFUtils.EndsWith(strb1, "EI\r\nQ") && !PDFUtils.EndsWith(strb1, "EI\nQ"))
                {
                    if (contents.Position > streamLen - 3)
                    {
                        found = false;
                        break;
                    }
                    byte bytr = (byte)contents.ReadByte();
                    strb1.Append(Convert.ToChar(bytr));
                }
                if (found)
                {
                    if (PDFUtils.EndsWith(strb1, "EI\r\nQ"))
                    {
                        contents.Seek(-3, SeekOrigin.Current);
                    }
                    else
                    {
                        contents.Seek(-2, SeekOrigin.Current);
                    }
                }
            }
            if (!found)
            {
                strb1.Length = 0;
                contents.Position = startpos;
                found = true;
                while (contents.Position < streamLen && !PDFUtils.EndsWith(strb1, "EI\r") && !PDFUtils.EndsWith(strb1, "EI "))
                {
                    byte bytr = (byte)contents.ReadByte();
                    strb1.Append(Convert.ToChar(bytr));
                }
            }
            strb1.Length = 0;
            strb1 = null;
            if (!found)
            {
                throw new PDFException("inline image ending was not found, interrupting");
            }
            // Walking back from the end marker to the nearest byte 73 (ASCII 'I') sets iiend to
            // that byte's position.
            byte currentbyte = 0;
            while (contents.Position > 0)
            {
                contents.Seek(-1, SeekOrigin.Current);
                currentbyte = (byte)contents.ReadByte();
                contents.Seek(-1, SeekOrigin.Current);
                if (currentbyte == 73)
                {
                    break;
                }
            }
            iiend = contents.Position;
            contents.Position = startpos;

            // Bytes from the data start through position iiend inclusive are copied. The stream is
            // left just after iiend, so readLine continues from there.
            while (contents.Position <= iiend && contents.Position < streamLen)
            {
                byte tmpb = (byte)contents.ReadByte();
                outstr.WriteByte(tmpb);
            }
            newdict.Add("/Length", ((int)outstr.Length).ToString(CultureInfo.InvariantCulture));
            // Inline images have no object number, so both offset and id are -1 and the data is
            // carried in the object itself.
            var ret = new PDFObject(-1, -1, newdict, outstr.ToArray());

            outstr.Close();
            outstr.Dispose();
            outstr = null;
            return ret;
        }
        #endregion
    }
}
