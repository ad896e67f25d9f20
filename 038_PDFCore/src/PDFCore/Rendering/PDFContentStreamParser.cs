/*
 * Turns the content stream of a page, or of a form XObject drawn on it, into an ordered list of
 * PDFRenderingSnapshot objects. Parse first resolves the page's resources, either its own
 * /Resources or those inherited through its /Parent chain. From them it collects fonts, form and
 * image XObjects, and named color spaces. It then builds a PDFRenderingContext from the geometry
 * given to the constructor and hands everything to parse. parse pulls one operator with its
 * operands at a time from readLine, executes it on the context, and recurses into form XObjects
 * with a fresh context, treating BT/ET blocks and inline images specially. readLine and parse
 * share the readInBT, haveinlineimage and inlineimage fields: readLine sets them when it meets BT
 * or BI, and parse clears or consumes them on its next step, so the two must alternate in that
 * order.
 */
#region Using directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using PDFCore;
using PDFCore.Font;
using PDFCore.Rendering;
using PDFCore.Utils;

#endregion

namespace PDFCore.Rendering
{
	/// <summary>
	/// One instance holds one page's geometry and options; parse recurses on this same instance for
	/// nested forms, and the form callback is handed it too, so the tokenizer fields below are
	/// shared across those calls.
	/// </summary>
	internal class PDFContentStreamParser
	{
		/// <summary>
		/// The geometry arguments are only stored here and later forwarded unchanged to every
		/// PDFRenderingContext this instance creates, for the page and for each form it draws.
		/// unknown is passed to fonts and contexts, and parseTCSpace becomes the context's
		/// ExtractTcSpace.
		/// </summary>
		public PDFContentStreamParser (string unknown, bool parseTCSpace, int ara, double owidth, double oheight, double height, double bx0, double bx1, double by0, double by1, double sx, double sy, double exoff)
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
		}

		/// <summary>
		/// Copied onto the top-level context in Parse only; contexts built for nested form XObjects
		/// are created without it.
		/// </summary>
		public bool type3font = false;

		public double coordinatescalex = 1;
		public double coordinatescaley = 1;
		/// <summary>
		/// When true, forms that carry a /Group entry are handed to the form callback instead of
		/// being parsed inline; when false every form is parsed inline.
		/// </summary>
		public bool rasterizeforms = true;
		private string unknownchar = "?";
		private bool tcspace = false;

        /// <summary>
        /// Both output lists are always created, so callers get empty lists rather than null when
        /// there are no resources or no /XObject entry. Resources come from the dictionary's own
        /// /Resources, or else from the nearest ancestor in the /Parent chain that has one. A value
        /// not starting with '&lt;' is an indirect reference such as '5 0 R', whose first token is
        /// the object ID.
        /// </summary>
        public static void buildimageformList(ref PDFDictionary dict, ref PDFDocument doc, out List<PDFObject> pageformsa, out List<PDFObject> pageimagesa)
        {
            pageformsa = new List<PDFObject>();
            pageimagesa = new List<PDFObject>();
            PDFDictionary resources = null;
            if (dict["/Resources"] != null)
            {
                string resourcessrt = dict["/Resources"];
                if (!resourcessrt.StartsWith('<'))
                {
                    // For '5 0 R', Split gives '5', and the dictionary of object 5 is loaded.
                    int resourcessrtid = resourcessrt.Split(' ')[0].IntParseFast();
                    resources = doc.getDictionaryFromID(resourcessrtid);
                }
                else
                {
                    resources = new PDFDictionary(dict["/Resources"]);
                }
            }
            else if (dict["/Parent"] != null)
            {
                PDFDictionary parent = null;
                var parentstr = dict["/Parent"];
                // A parent chain that comes back to a node already seen ends the search.
                HashSet<int> visited = new HashSet<int>();
                // The reference's object ID is the key; the loop also stops at the first ancestor
                // that has /Resources, or at one with no /Parent.
                while (visited.Add(PDFUtils.getObjectID(parentstr)))
                {
                    parent = getParent(parentstr, ref doc);
                    if (parent["/Resources"] != null)
                    {
                        string resourcessrt = parent["/Resources"];
                        if (!resourcessrt.StartsWith('<'))
                        {
                            int resourcessrtid = resourcessrt.Split(' ')[0].IntParseFast();
                            resources = doc.getDictionaryFromID(resourcessrtid);
                        }
                        else
                        {
                            resources = new PDFDictionary(parent["/Resources"]);
                        }
                        break;
                    }
                    else if (parent["/Parent"] == null)
                    {
                        break;
                    }
                    else
                    {
                        parentstr = parent["/Parent"];
                    }
                }
            }

            // /XObject may itself be a reference or an inline dictionary; either way its entries
            // map resource names to object references.
            if (resources != null && resources["/XObject"] != null)
            {
                var xobject = resources["/XObject"];
                PDFDictionary xobjs = null;
                if (!xobject.StartsWith('<'))
                {
                    int xobjid = xobject.Split(' ')[0].IntParseFast();
                    xobjs = doc.getDictionaryFromID(xobjid);
                }
                else
                {
                    xobjs = new PDFDictionary(xobject);
                }

                addFormImageToList(ref doc, xobjs, ref pageformsa, ref pageimagesa);
            }
        }

        /// <summary>
        /// Classifies each name-to-reference entry by the dictionary it points to: forms go to
        /// pageforms and images to pageimages. Each PDFObject is tagged with its resource name (the
        /// key, e.g. '/Im1') so that Do operators in parse can match it by name. Entries whose
        /// object yields no dictionary are skipped.
        /// </summary>
        private static void addFormImageToList(ref PDFDocument doc, PDFDictionary xobjs, ref List<PDFObject> pageforms, ref List<PDFObject> pageimages)
        {
            foreach (DictionaryEntry entry in xobjs)
            {
                int oid = ((string)entry.Value).Split(' ')[0].IntParseFast();
                PDFDictionary tmp = doc.getDictionaryFromID(oid);
                if (tmp != null)
                {
                    if (tmp.IsForm)
                    {
                        var o = doc.getObjectFromID(oid);
                        o.Name = (string)entry.Key;
                        pageforms.Add(o);
                    }
                    else if (tmp.IsImage)
                    {
                        var o = doc.getObjectFromID(oid);
                        o.Name = (string)entry.Key;
                        pageimages.Add(o);

                        // The image's /Mask value is wrapped in a one-entry dictionary and fed
                        // back through this method, so a mask given as a reference is listed too,
                        // under the name '/Mask'. Example: /Im1 12 0 R with /Mask 13 0 R adds
                        // object 12 as '/Im1' and, if 13 is an image, object 13 as '/Mask'.
                        if (tmp["/Mask"] != null)
                        {
                            PDFDictionary maskdict = new PDFDictionary("<</Mask " + tmp["/Mask"] + ">>");
                            addFormImageToList(ref doc, maskdict, ref pageforms, ref pageimages);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Takes the object ID from a reference string like '3 0 R' and returns that object's
        /// dictionary.
        /// </summary>
        private static PDFDictionary getParent(string s, ref PDFDocument doc)
        {
            int parentid = s.Split(' ')[0].IntParseFast();
            return doc.getDictionaryFromID(parentid);
        }

		/// <summary>
		/// Null until Parse has run. It stays null when no resources are found on the page or along
		/// its /Parent chain, because getFonts returns null in that case.
		/// </summary>
		public List<PDFFont> Fonts { get { return pageFonts; } }

        /// <summary>
        /// Returns null when no resources are found, but an empty list when resources exist without
        /// /ColorSpace; parse relies on that null to give forms the page's list instead. Each
        /// result is the resource name followed directly by a description of its space, e.g.
        /// '/CS0/DeviceRGB'. The cs/CS handling in parse and getInlineImage later split such
        /// strings by that name prefix.
        /// </summary>
        public static List<string> getColorspaces(PDFDictionary dict, PDFDocument doc)
        {
            List<string> results = new List<string>();
            PDFDictionary resources = null;
            PDFDictionary parent = null;

            if (dict["/Resources"] != null)
            {
                string resourcesstr = dict["/Resources"];
                if (resourcesstr.StartsWith('<'))
                {
                    resources = new PDFDictionary(resourcesstr);
                }
                else
                {
                    int resourcesid = resourcesstr.Split(' ')[0].IntParseFast();
                    resources = doc.getDictionaryFromID(resourcesid);
                }
            }
            else if (dict["/Parent"] != null)
            {
                var parentstr = dict["/Parent"];
                // A parent chain that comes back to a node already seen ends the search.
                HashSet<int> visited = new HashSet<int>();
                while (visited.Add(PDFUtils.getObjectID(parentstr)))
                {
                    parent = getParent(parentstr, ref doc);
                    if (parent["/Resources"] != null)
                    {
                        string resourcesstr = parent["/Resources"];
                        if (resourcesstr.StartsWith('<'))
                        {
                            resources = new PDFDictionary(resourcesstr);
                            break;
                        }
                        else
                        {
                            int resourcesid = resourcesstr.Split(' ')[0].IntParseFast();
                            resources = doc.getDictionaryFromID(resourcesid);
                            break;
                        }
                    }
                    else if (parent["/Parent"] == null)
                    {
                        break;
                    }
                    else
                    {
                        parentstr = parent["/Parent"];
                    }
                }
            }

            if (resources == null) { return null; }

            if (resources["/ColorSpace"] != null)
            {
                PDFDictionary colorSpaces = null;
                var colorSpacesstr = resources["/ColorSpace"];
                if (!colorSpacesstr.StartsWith('<'))
                {
                    int colorSpacesid = colorSpacesstr.Split(' ')[0].IntParseFast();
                    colorSpaces = doc.getDictionaryFromID(colorSpacesid);
                }
                else
                {
                    colorSpaces = new PDFDictionary(resources["/ColorSpace"]);
                }
                foreach (DictionaryEntry entry in colorSpaces)
                {
                    string colorspacevalue = (string)entry.Value;
                    string colorspacedata = "";
                    string colorspacename = (string)entry.Key;
                    string[] arr = colorspacevalue.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

                    // A value of exactly three tokens ending in R is an indirect reference, whose
                    // object text must be read from the file.
                    if (arr.Length == 3 && arr[2] == "R")
                    {
                        int ObjectID = arr[0].IntParseFast();
                        int offset2 = doc.getOffsetFromID(ObjectID);
                        // A negative offset means the object has no file offset of its own and
                        // sits inside an object stream, so the object streams are searched by ID
                        // string; if none holds it, colorspacedata stays empty.
                        if (offset2 < 0)
                        {
                            foreach (PDFObjectStm current in doc.objstmobjects)
                            {
                                if (current.Contains(ObjectID.ToString(CultureInfo.InvariantCulture)))
                                {
                                    colorspacedata = current[ObjectID.ToString(CultureInfo.InvariantCulture)];
                                    break;
                                }
                            }
                        }
                        else
                        {
                            PDFDictionary dict2 = null;
                            // This seeks the shared doc.docstream, moving its position. The header
                            // text is used when present, otherwise the body read from the same
                            // offset.
                            doc.docstream.Seek((long)offset2, SeekOrigin.Begin);
                            colorspacedata = doc.ReadObjectHeader(out ObjectID, out dict2);
                            if (colorspacedata == null || colorspacedata.Length == 0)
                            {
                                colorspacedata = doc.ReadObjectBody(offset2);
                            }
                        }
                    }
                    else if (arr[0] == "[/Indexed")
                    {
                        colorspacedata = colorspacevalue;
                    }
                    else
                    {
                        // For any other direct value, the resource name itself, not the value, is
                        // what gets wrapped and resolved below.
                        colorspacedata = (string)entry.Key;
                    }

                    // findColorSpace works on objects, so the text is wrapped as the /ColorSpace
                    // entry of a throwaway object with ID 0.
                    PDFDictionary tmpdict = new PDFDictionary("<</ColorSpace " + colorspacedata + ">>");
                    PDFObject tmpobj = new PDFObject(0, 0, tmpdict, null);
                    string colorspaceconv = doc.findColorSpace(ref tmpobj);
                    // Strips one outer pair of brackets: '[/Separation /Spot /DeviceCMYK 9 0 R]'
                    // becomes '/Separation /Spot /DeviceCMYK 9 0 R'.
                    if (colorspacedata.StartsWith('['))
                    {
                        colorspacedata = colorspacedata.Substring(1, colorspacedata.Length - 2).Trim();
                    }
                    // Separation spaces, and anything findColorSpace gave an empty answer for, are
                    // described by their raw text instead.
                    if (colorspacedata.StartsWith("/Sep") || colorspaceconv.Length == 0)
                    {
                        colorspaceconv = colorspacedata;
                    }
                    // An entry whose name resolves to itself as '/CSpg' or '/CSp' is left out.
                    // Otherwise, a name that resolves to itself has the original value appended,
                    // and any other name has the resolved description appended. If findColorSpace
                    // returned '/DeviceRGB' for '/CS0', the stored string is '/CS0/DeviceRGB'.
                    if (!(colorspacename == colorspaceconv && (colorspaceconv == "/CSpg" || colorspaceconv == "/CSp")))
                    {
                        if (colorspacename == colorspaceconv)
                        {
                            colorspacename += colorspacevalue;
                        }
                        else
                        {
                            colorspacename += colorspaceconv;
                        }

                        results.Add(colorspacename);
                    }
                }
            }

            return results;
        }

        /// <summary>
        /// Resolves resources exactly as getColorspaces does and returns null when none are found,
        /// which parse uses to give a form the page's fonts. Each /Font entry becomes a PDFFont.
        /// When doc.CheckPDFA is set, the collected fonts are then checked, and every failed rule
        /// clears doc.PDFA and records a message.
        /// </summary>
        public static List<PDFFont> getFonts(PDFDictionary dict, ref PDFDocument doc, string unknownchar)
        {
            List<PDFFont> results = new List<PDFFont>();
            PDFDictionary resources = null;
            PDFDictionary parent = null;

            if (dict["/Resources"] != null)
            {
                string resourcesstr = dict["/Resources"];
                if (resourcesstr.StartsWith('<'))
                {
                    resources = new PDFDictionary(resourcesstr);
                }
                else
                {
                    int resourcesid = resourcesstr.Split(' ')[0].IntParseFast();
                    resources = doc.getDictionaryFromID(resourcesid);
                }
            }
            else if (dict["/Parent"] != null)
            {
                var parentstr = dict["/Parent"];
                // A parent chain that comes back to a node already seen ends the search.
                HashSet<int> visited = new HashSet<int>();
                while (visited.Add(PDFUtils.getObjectID(parentstr)))
                {
                    parent = getParent(parentstr, ref doc);
                    if (parent["/Resources"] != null)
                    {
                        string resourcesstr = parent["/Resources"];
                        if (resourcesstr.StartsWith('<'))
                        {
                            resources = new PDFDictionary(resourcesstr);
                            break;
                        }
                        else
                        {
                            int resourcesid = resourcesstr.Split(' ')[0].IntParseFast();
                            resources = doc.getDictionaryFromID(resourcesid);
                            break;
                        }
                    }
                    else if (parent["/Parent"] == null)
                    {
                        break;
                    }
                    else
                    {
                        parentstr = parent["/Parent"];
                    }
                }
            }

            if (resources == null) { return null; }

            if (resources["/Font"] != null)
            {
                PDFDictionary fonts = null;
                var fontsstr = resources["/Font"];
                if (!fontsstr.StartsWith('<'))
                {
                    int fontsid = fontsstr.Split(' ')[0].IntParseFast();
                    fonts = doc.getDictionaryFromID(fontsid);
                }
                else
                {
                    fonts = new PDFDictionary(resources["/Font"]);
                }
                foreach (DictionaryEntry entry in fonts)
                {
                    // An inline font dictionary becomes a PDFObject with ID 0, and no resource
                    // name is assigned to the font.
                    if (((string)entry.Value).StartsWith("<<") && ((string)entry.Value).EndsWith(">>"))
                    {
                        var fo = new PDFObject(0, 0, new PDFDictionary((string)entry.Value), null);
                        var f = new PDFFont(fo, doc, unknownchar);
                        results.Add(f);
                    }
                    else
                    {
                        int fontid = ((string)entry.Value).Split(' ')[0].IntParseFast();
                        int offset = doc.getOffsetFromID(fontid);
                        // A negative offset means the font lives in an object stream; the
                        // PDFObject built for it keeps that negative offset. If no object stream
                        // holds the ID, continue skips the entry, so that font is absent from the
                        // result.
                        if (offset < 0)
                        {
                            foreach (PDFObjectStm os in doc.objstmobjects)
                            {
                                if (os.Contains(fontid.ToString(CultureInfo.InvariantCulture)))
                                {
                                    string o2data = os[fontid.ToString(CultureInfo.InvariantCulture)];
                                    var d2 = new PDFDictionary(o2data);
                                    var r2 = new PDFFont(new PDFObject(fontid, offset, d2, null), doc, unknownchar);
                                    r2.Name = (string)entry.Key;
                                    results.Add(r2);
                                    break;
                                }
                            }
                            continue;
                        }
                        // A font at a file offset is loaded from there and tagged with its
                        // resource name, e.g. '/F1', the name Tf operands use.
                        var f = new PDFFont(doc.getObjectFromOffset(offset), doc, unknownchar);
                        f.Name = (string)entry.Key;
                        results.Add(f);
                    }
                }
            }

            #region checkPDFA
            if (doc.CheckPDFA)
            {

                // A font can fail several checks and add several messages, since the checks never
                // stop early.
                for (int i = 0; i < results.Count; i++)
                {
                    // A CIDFontType2 font, whether the font itself or its descendant, must carry
                    // /CIDToGIDMap.
                    if (results[i].Type == FontType.CIDFontType2 && !results[i].Dictionary.Contains("/CIDToGIDMap") ||
                       (results[i].DescendantFont != null && results[i].DescendantFont.Type == FontType.CIDFontType2 && !results[i].DescendantFont.Dictionary.Contains("/CIDToGIDMap")))
                    {
                        doc.PDFA = false;
                        doc.PDFA_Errors_Add(PDFAErrorMsg.CIDFontType2WithoutCIDToGIDMap);
                    }

                    // CID-keyed fonts (type 0 or type 2, directly or as a descendant) need an
                    // embedded CMap. If one exists and its dictionary names /WMode, that value
                    // must match what the CMap stream itself declares.
                    if (results[i].Type == FontType.CIDFontType0 || results[i].Type == FontType.CIDFontType2 ||
                       (results[i].DescendantFont != null && (results[i].DescendantFont.Type == FontType.CIDFontType0 || results[i].DescendantFont.Type == FontType.CIDFontType2)))
                    {
                        if (results[i].encodingObj == null) //no embedded encoding
                        {
                            doc.PDFA = false;
                            doc.PDFA_Errors_Add(PDFAErrorMsg.CMapNotEmbedded);
                        }
                        else if (results[i].encoding.Contains("/WMode"))
                        {
                            string wMode = results[i].encoding["/WMode"];

                            // The CMap stream is decoded and read as ASCII lines. On a line like
                            // '/WMode 1 def', the second space-separated token ('1') is compared
                            // with the dictionary value, so /WMode 0 in the dictionary against
                            // that line reports InconsistentWMode.
                            string streamData = System.Text.Encoding.ASCII.GetString(PDFObjectDecoder.ByteDecoder(results[i].encodingObj, doc));
                            string[] tmp = streamData.Split('\n');

                            for (int j = 0; j < tmp.Length; j++)
                            {
                                if (tmp[j].Contains("/WMode"))
                                {
                                    string[] tmp2 = tmp[j].Trim().Split(' ');

                                    if (wMode != tmp2[1])
                                    {
                                        doc.PDFA = false;
                                        doc.PDFA_Errors_Add(PDFAErrorMsg.InconsistentWMode);
                                    }
                                }
                            }
                        }
                    }

                    // Embedded font data may sit on the font or on its descendant; the font is
                    // reported only when both are missing. It is named by the descriptor's
                    // /FontName if present, else by BaseFontName.
                    if (results[i].Data == null)
                    {
                        if (results[i].DescendantFont == null || results[i].DescendantFont.Data == null)
                        {
                            doc.PDFA = false;

                            string fontName;
                            if (results[i].FontDescriptor != null && results[i].FontDescriptor.Contains("/FontName"))
                            {
                                fontName = results[i].FontDescriptor["/FontName"];
                            }
                            else
                            {
                                fontName = results[i].BaseFontName;
                            }

                            doc.PDFA_Errors_Add(string.Format(PDFAErrorMsg.FontNotEmbedded, fontName));
                        }
                    }

                    // A Type 1 font that has a descriptor must list /CharSet in it.
                    if (results[i].Type == FontType.Type1 && results[i].FontDescriptor != null && !results[i].FontDescriptor.Contains("/CharSet"))
                    {
                        doc.PDFA = false;
                        doc.PDFA_Errors_Add(PDFAErrorMsg.FontType1CharSet);
                    }
                }
            }
            #endregion

            return results;
        }

		/// <summary>
		/// Concatenates the decoded data of every stream named by /Contents into one MemoryStream,
		/// in the order listed, and rewinds it to 0. A missing /Contents yields an empty stream,
		/// which readLine reports as end of input at once.
		/// </summary>
		private MemoryStream getContents(PDFDictionary dict, ref PDFDocument doc)
		{
			MemoryStream contents = new MemoryStream();
			var objs = dict["/Contents"];
			if (objs != null)
			{
				PDFObject obj = null;
				// A single reference can point to three things. A plain array object with no
				// dictionary has raw bytes that are the array text. An object carrying
				// /ObjectAsArray supplies the array text there. Otherwise the object is a stream,
				// and its reference is wrapped as a one-element array.
				if (!objs.StartsWith('['))
				{
					int id = objs.Split(' ')[0].IntParseFast();
					obj = doc.getObjectFromID(id);

					if (obj.Dictionary == null)
					{
						objs = PDFUtils.BytestoString(obj.Data);
						objs = PDFUtils.ShrinkContinuousSpacesAndNewLines(objs).Trim();
					}
					else if (obj.Dictionary["/ObjectAsArray"] != null)
					{
						objs = obj.Dictionary["/ObjectAsArray"];
					}
					else
					{
						objs = "[" + objs + "]";
					}
				}

				if (objs.StartsWith('['))
				{
					objs = objs.Substring(1, objs.Length - 2).Trim();
				}

				// Tokens come in threes (ID, generation, R); for '4 0 R 9 0 R', i=0 reads 4 and
				// i=3 reads 9.
				string[] arr = objs.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
				for (int i = 0; i < arr.Length; i += 3)
				{
					int id2 = arr[i].IntParseFast();
					PDFObject o2;
					// Reuses the object already loaded above instead of fetching the same ID a
					// second time.
					if (obj != null && obj.Id == id2)
					{
						o2 = obj;
					}
					else
					{
						o2 = doc.getObjectFromID(id2);
					}
					// Objects with null or empty data contribute nothing to the stream.
					if (o2.Data != null && o2.Data.Length > 0)
					{
						byte[] arrdata = PDFObjectDecoder.ByteDecoder(o2, doc);
						contents.Write(arrdata, 0, arrdata.Length);
					}
				}
			}

			contents.Seek(0, SeekOrigin.Begin);
			return contents;
		}

		/// <summary>
		/// Invoked for form XObjects that have a /Group entry when rasterizeforms is true. It
		/// receives this parser, the form's dictionary and ID, and the current graphics state's
		/// softmask. Any snapshots it returns are appended in order; a null result adds nothing.
		/// </summary>
		public delegate PDFRenderingSnapshot[] EmbeddedFormProcessingCallback(
			PDFContentStreamParser sender,
			PDFDictionary oDictionary,
			int              oId,
			ref PDFDocument	   doc,
			string softmask);

		/// <summary>
		/// Page geometry from the constructor, forwarded to each rendering context; OriginalWidth,
		/// OriginalHeight and AutoRotateAngle also feed PageRotate for image snapshots.
		/// </summary>
		private int AutoRotateAngle = 0;
		private double OriginalWidth;
		private double OriginalHeight;

		private double x0;
		private double x1;
		private double y0;
		private double y1;
		private double extraoff;
		private double rotheight;
		private double scalex;
		private double scaley;

		/// <summary>
		/// Parses a page with no starting matrix and no preset stroke or fill colors.
		/// </summary>
		public List<PDFRenderingSnapshot> Parse(ref PDFDictionary page, ref PDFDocument doc, bool fontdecode, EmbeddedFormProcessingCallback formprocessingcallback)
		{
			return Parse(ref page, ref doc, fontdecode, null, null, null, formprocessingcallback);
		}

		/// <summary>
		/// Resources are gathered in a fixed order before parsing: contents, fonts, forms and
		/// images, then color spaces. pageFonts and pageColorspaces are stored on the instance
		/// because parse falls back to them for forms that declare none. ctm, when given, replaces
		/// the context's starting matrix. SCN and scn, when given, must be boxed Color values; they
		/// preset the stroke and fill colors.
		/// </summary>
		public List<PDFRenderingSnapshot> Parse(ref PDFDictionary page, ref PDFDocument doc, bool fontdecode, PDFMatrix ctm, object scn, object SCN, EmbeddedFormProcessingCallback formprocessingcallback)
		{
			MemoryStream contents = getContents(page, ref doc);
			pageFonts = getFonts(page, ref doc, unknownchar);

			// These empty lists are replaced at once by buildimageformList's out parameters.
			pageForms = new List<PDFObject>();
			pageImages = new List<PDFObject>();
			buildimageformList(ref page, ref doc, out pageForms, out pageImages);

            pageColorspaces = getColorspaces(page, doc);

			PDFRenderingContext rcontext = new PDFRenderingContext(ref doc, unknownchar, pageFonts, AutoRotateAngle, OriginalWidth, OriginalHeight, rotheight, extraoff, x0, x1, y0, y1, scalex, scaley, fontdecode);
			rcontext.type3font = type3font;
			rcontext.ExtractTcSpace = tcspace;
			if (ctm != null) { rcontext.setCM(ctm); }

			// Graphics states, patterns and shadings are read only from the page's own /Resources.
			// Unlike the lookups above, no /Parent chain is walked here, so these stay unset when
			// the page inherits its resources.
			if (page["/Resources"] != null)
			{
                string resourcesstr = page["/Resources"];
                PDFDictionary resources = null;
                int resourcesid = 0;
                // A value of three space-separated tokens whose first parses as an integer, like
                // '6 0 R', is a reference; anything else is parsed as an inline dictionary.
                if (resourcesstr.Split(' ').Length == 3 && resourcesstr.Split(' ')[0].TryIntParseFast(ref resourcesid))
                {
                    resources = doc.getDictionaryFromID(resourcesid);
                }
                else
                {
                    resources = new PDFDictionary(page["/Resources"]);
                }

				// Each resource subdictionary is stored on the context as the name table nameList
				// builds from it.
				if (resources["/ExtGState"] != null)
				{
					rcontext.graphicsstates = resources["/ExtGState"].nameList(ref doc);
				}
				if (resources["/Pattern"] != null)
				{
					rcontext.patterns = resources["/Pattern"].nameList(ref doc);
				}
				if (resources["/Shading"] != null)
				{
					rcontext.shadings = resources["/Shading"].nameList(ref doc);
				}
			}
			if (SCN != null) { rcontext.graphicsstate.SCN = (Color)SCN; }
			if (scn != null) { rcontext.graphicsstate.scn = (Color)scn; }
			return parse(ref contents, ref pageFonts, ref rcontext, ref pageImages, ref pageForms, ref pageColorspaces, ref doc, fontdecode, formprocessingcallback);
		}

    /// <summary>
    /// Looks up name in states, an ExtGState name table, and applies the dictionary found there. A
    /// null table leaves outstate untouched. A name that is not found applies the empty dictionary,
    /// which changes nothing. Values are either inline dictionaries or references whose first token
    /// is the object ID.
    /// </summary>
    public static void applyGState(ref PDFGraphicsState outstate, ref Hashtable states, ref PDFDocument doc, string name)
        {
            if (states == null) {return;}
            PDFDictionary results = new PDFDictionary("<<>>");
            foreach (DictionaryEntry entry in states)
            {
                if (object.Equals(entry.Key, name))
                {
                    if (((string)entry.Value).StartsWith("<<"))
                    {
                        results = new PDFDictionary((string)entry.Value);
                        break;
                    }
                    else
                    {
                        results = doc.getDictionaryFromID(((string)entry.Value).Split(' ')[0].IntParseFast());
                        break;
                    }
                }
            }

            applyGState(ref outstate, ref doc, results);
        }

        /// <summary>
        /// Copies each ExtGState entry that is present onto outstate and leaves absent ones
        /// unchanged; boolean entries are read from lowercased text.
        /// </summary>
        public static void applyGState(ref PDFGraphicsState outstate, ref PDFDocument doc, PDFDictionary dict)
        {
            if (dict["/OP"] != null)
            {
                // /OP also sets the fill-side op flag unless /op is given; /op is applied
                // afterwards and so wins. /OP only tests for a leading 't', while /op tests for
                // 'true'.
                outstate.OP = dict["/OP"].ToLower().StartsWith('t');
                if (dict["/op"] == null)
                {
                    outstate.op = dict["/OP"].ToLower().StartsWith('t');
                }
            }
            if (dict["/SMask"] != null)
            {
                outstate.softmask = dict["/SMask"];
            }
            if (dict["/op"] != null)
            {
                outstate.op = dict["/op"].ToLower().StartsWith("true");
            }
            if (dict["/OPM"] != null)
            {
                outstate.OPM = dict["/OPM"].IntParseFast();
            }
            if (dict["/CA"] != null)
            {
                outstate.CA = dict["/CA"].FloatParse();
            }
            if (dict["/ca"] != null)
            {
                outstate.ca = dict["/ca"].FloatParse();
            }
            if (dict["/CA"] != null)
            {
                outstate.CA = dict["/CA"].FloatParse();
            }
            if (dict["/ca"] != null)
            {
                outstate.ca = dict["/ca"].FloatParse();
            }
            if (dict["/LW"] != null)
            {
                outstate.linewidth = dict["/LW"].FloatParse();
            }
            if (dict["/LC"] != null)
            {
                outstate.linecap = dict["/LC"].IntParseFast();
            }
            if (dict["/SA"] != null)
            {
                outstate.SA = dict["/SA"].ToLower().StartsWith("true");
            }
            if (dict["/SM"] != null)
            {
                outstate.SM = dict["/SM"].FloatParse();
            }
            if (dict["/TR"] != null)
            {
                outstate.TR = dict["/TR"];
            }
            // /TR2 is applied after /TR, so when both exist the /TR2 value is the one kept.
            if (dict["/TR2"] != null)
            {
                outstate.TR = dict["/TR2"];
            }
            if (dict["/LJ"] != null)
            {
                outstate.linejoin = dict["/LJ"].IntParseFast();
            }
            if (dict["/ML"] != null)
            {
                outstate.miterlimit = dict["/ML"].FloatParse();
            }
            // /D holds [dashArray phase]. For '[[3 2] 0]', removing the outer brackets leaves '[3
            // 2] 0'. The text after the first ']' is the phase 0, and the text between '[' and
            // that ']' gives the dashes 3 and 2. linedash becomes {3, 2, 0}: the dash lengths
            // followed by the phase in the last slot.
            if (dict["/D"] != null)
            {
                string dumpdata = dict["/D"];
                dumpdata = dumpdata.Substring(1, dumpdata.Length - 2).Trim();
                double offset = (dumpdata.Substring(dumpdata.IndexOf("]", StringComparison.Ordinal) + 1).Trim()).FloatParse();
                dumpdata = dumpdata.Substring(1, dumpdata.IndexOf("]", StringComparison.Ordinal) - 1).Trim();
                string[] dasharray = dumpdata.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                outstate.linedash = new float[dasharray.Length + 1];
                for (int j = 0; j < dasharray.Length; j++)
                {
                    // Zero-length dash entries are stored as 1, so '[[0 2] 1]' gives {1, 2, 1}; an
                    // empty array '[[] 0]' gives the single-element {0}.
                    if (dasharray[j] == "0") { dasharray[j] = "1"; }
                    outstate.linedash[j] = dasharray[j].FloatParse();
                }
                outstate.linedash[dasharray.Length] = (float)offset;
            }
        }

		/// <summary>
		/// Each pass classifies the current line by its operator ending, acts on it, then reads the
		/// next line, until readLine returns null. Snapshots from ExecuteCommand get OriginalIndex
		/// set to their position in results. Any exception, including those getInlineImage throws
		/// for malformed inline images, is caught below, so the caller receives the snapshots
		/// collected so far. contents is closed on both paths.
		/// </summary>
		public List<PDFRenderingSnapshot> parse(ref MemoryStream contents, ref List<PDFFont> fonts, ref PDFRenderingContext renderingContext, ref List<PDFObject> Images, ref List<PDFObject> Forms, ref List<string> ColorSpaces, ref PDFDocument doc, bool fontdecode, EmbeddedFormProcessingCallback formprocessingcallback)
		{
			// The loop starts with an empty line, which matches no branch, so the first real line
			// comes from the readLine at the bottom of the loop.
			string line = "";
			List<PDFRenderingSnapshot> results = new List<PDFRenderingSnapshot>();

			try
			{
				while (line != null)
				{
                    // readLine raises this flag after reading an inline image's header and data,
                    // and the snapshot is made on the next pass with copies of the current matrix
                    // and states. inlineimagecount is incremented first, so the first image is
                    // named doc.filename + '.inlineimage1.'. The counter belongs to the instance
                    // and is not reset between calls.
                    if (haveinlineimage)
                    {
                        haveinlineimage = false;
                        inlineimagecount++;
                        PDFMatrix inlineimagecm = renderingContext.getCM().newCopy();
                        var rsin = new PDFRenderingSnapshot(inlineimagecm, inlineimage, doc.filename + ".inlineimage" + inlineimagecount + ".", renderingContext.textstate.newCopy(), renderingContext.graphicsstate.newCopy());
                        rsin.OriginalIndex = results.Count;
                        results.Add(rsin);
                        line = readLine(ref contents, ref ColorSpaces);
                        continue;
                    }
					// Path construction, matrix, save/restore, miter limit and horizontal scaling
					// lines are normalized to single spaces and executed; only a non-null return
					// adds a snapshot.
					if (line.EndsWith(" l") || line.EndsWith(" m") ||
						line.EndsWith(" cm") || line.EndsWith('q') ||
						line.EndsWith('Q') || line.EndsWith(" M") || line.EndsWith(" Tz"))
					{
						line = line.ShrinkContinuousSpacesAndNewLines().Trim();
						var tmps = renderingContext.ExecuteCommand(line, fontdecode);
						if (tmps != null)
						{
							tmps.OriginalIndex = results.Count;
							results.Add(tmps);
						}
					}
					else if (line.EndsWith(" scn") || line.EndsWith(" SCN") ||
							 line.EndsWith(" rg") || line.EndsWith(" RG") ||
							 line.EndsWith(" g") || line.EndsWith(" G") ||
							 line.EndsWith(" k") || line.EndsWith(" K") ||
							 line.EndsWith(" w") || line.EndsWith(" ca") ||
							 line.EndsWith(" CA") || line.EndsWith(" gs") ||
							 line.EndsWith(" d") || line.EndsWith(" j") ||
							 line.EndsWith(" J") || line.EndsWith(" re") ||
							 line.EndsWith(" c") || line.EndsWith(" v") || 
							 line.EndsWith(" y") || line == "f" ||
							 line == "F" || line == "f*" ||
							 line == "s" || line == "S" || line == "h" ||
							 line == "W" || line == "n" || line == "b" || 
							 line == "b*" || line == "B" || line == "B*" || 
							 line == "W*" || line.EndsWith(" i") ||
							 line.EndsWith(" ri") || line.EndsWith(" d0") || 
							 line.EndsWith(" d1") || line.EndsWith(" sh") || 
							 line.EndsWith(" Tf") || line.EndsWith(" Tw"))
					{

						// Color, line style, painting, clipping, shading and some text-state
						// operators take the same route. Whole-line matches such as 'f' or 'W*'
						// depend on readLine returning those operators as lines of their own.
						line = line.ShrinkContinuousSpacesAndNewLines().Trim();
						var tmps = renderingContext.ExecuteCommand(line, fontdecode);
						if (tmps != null)
						{
							tmps.OriginalIndex = results.Count;
							results.Add(tmps);
						}
					}
					else if (line.EndsWith(" cs") || line.EndsWith(" CS"))
					{
						// The operand is the text from the last '/' up to the next space, so '/CS0
						// cs' gives '/CS0'. A line with no '/' makes Substring throw, which ends
						// the parse through the catch below.
						string colorspace = line.Substring(line.LastIndexOf("/", StringComparison.Ordinal));
						colorspace = colorspace.Substring(0, colorspace.IndexOf(" ", StringComparison.Ordinal));
                        // ' cs' sets the fill space (ncolorspace) and ' CS' the stroke space
                        // (colorspace). /Pattern is stored as is. Other names are matched against
                        // ColorSpaces entries starting with the name plus '/' or '['. The part
                        // after the name is stored, trimmed to begin at its first '/', so with
                        // '/CS0/DeviceRGB' in the list, '/CS0 cs' sets ncolorspace to
                        // '/DeviceRGB'. An unmatched name leaves the state unchanged.
                        if (colorspace == "/Pattern")
                        {
                            if (line.EndsWith(" cs"))
                            {
                                renderingContext.graphicsstate.ncolorspace = colorspace;
                            }
                            else
                            {
                                renderingContext.graphicsstate.colorspace = colorspace;
                            }
                        }
                        else
                        {
                            foreach (string s in ColorSpaces)
                            {
                                if (s.StartsWith(colorspace + "/") || s.StartsWith(colorspace + "["))
                                {
                                    string colorspacesub = s.Substring(colorspace.Length);
                                    colorspacesub = colorspacesub.Substring(colorspacesub.IndexOf("/", StringComparison.Ordinal));
                                    if (line.EndsWith(" cs"))
                                    {
                                        renderingContext.graphicsstate.ncolorspace = colorspacesub;
                                    }
                                    else
                                    {
                                        renderingContext.graphicsstate.colorspace = colorspacesub;
                                    }
                                    break;
                                }
                            }
                        }
					}
					else if (line.EndsWith(" Do"))
					{
						// The XObject name is the token before ' Do', taken from its last '/', so
						// '/Fm1 Do' gives '/Fm1'. Forms are searched first and images only when no
						// form has that name; an unknown name emits nothing.
						string tmpname = line.Substring(0, line.LastIndexOf(" ", StringComparison.Ordinal)).Trim();
						tmpname = tmpname.Substring(tmpname.LastIndexOf("/", StringComparison.Ordinal));
						bool haveit = false;
						foreach (PDFObject tmp in Forms)
						{
                            string formname = tmp.Name;

                            if (formname == tmpname)
							{
								// A form with a transparency /Group goes to the callback when
								// rasterizeforms is set; when no callback was supplied, it
								// produces nothing.
								if (rasterizeforms && tmp.Dictionary["/Group"] != null)
								{
                                    if (formprocessingcallback != null)
                                    {
									var result3 = formprocessingcallback(this, tmp.Dictionary, tmp.Id, ref doc, renderingContext.graphicsstate.softmask);
									if (result3 != null)
									{
										results.AddRange(result3);
									}
                                    }
								}
								else
								{
									// Other forms are parsed inline with a new context that shares
									// the page geometry; fonts come from the form's own resources,
									// or are the page's fonts when the form has none.
									var nfonts = getFonts(tmp.Dictionary, ref doc, unknownchar);

									if (nfonts == null)
									{
										//no fonts in xobject, use page fonts
										nfonts = this.pageFonts;
									}

									PDFRenderingContext ncontext = new PDFRenderingContext(ref doc, unknownchar, nfonts, AutoRotateAngle, OriginalWidth, OriginalHeight, rotheight, extraoff, x0, x1, y0, y1, scalex, scaley, fontdecode);
                                    // Patterns default to the caller's and are replaced only when
                                    // the form lists its own; ExtGState and Shading are taken only
                                    // from the form.
                                    ncontext.patterns = renderingContext.patterns;

									if (tmp.Dictionary["/Resources"] != null)
									{
                                        string resourcesstr = tmp.Dictionary["/Resources"];
                                        PDFDictionary resources = null;
                                        int resourcesid = 0;
                                        if (resourcesstr.Split(' ').Length == 3 && resourcesstr.Split(' ')[0].TryIntParseFast(ref resourcesid))
                                        {
                                            resources = doc.getDictionaryFromID(resourcesid);
                                        }
                                        else
                                        {
                                            resources = new PDFDictionary(tmp.Dictionary["/Resources"]);
                                        }
										if (resources["/ExtGState"] != null)
										{
											ncontext.graphicsstates = resources["/ExtGState"].nameList(ref doc);
										}
										if (resources["/Pattern"] != null)
										{
											ncontext.patterns = resources["/Pattern"].nameList(ref doc);
										}
										if (resources["/Shading"] != null)
										{
											ncontext.shadings = resources["/Shading"].nameList(ref doc);
										}
									}

									// The new context starts from the caller's current matrix, and
									// the form's /Matrix is then applied through an ordinary cm
									// command: '[1 0 0 1 10 20]' becomes '1 0 0 1 10 20 cm'.
									if (tmp.Dictionary["/Matrix"] != null)
									{
										ncontext.setCM(renderingContext.getCM());
										string formatrix = tmp.Dictionary["/Matrix"];
										formatrix = formatrix.Substring(1, formatrix.Length - 2).Trim();
										formatrix += " cm";
										ncontext.ExecuteCommand(formatrix, false);
									}
									else
									{
										ncontext.setCM(renderingContext.getCM());
									}

									PDFDictionary fdict = tmp.Dictionary;

									// A form without stream data produces no snapshots.
									if (tmp.Data != null)
									{
										List<PDFObject> ObjectImages = new List<PDFObject>();
										List<PDFObject> ObjectForms = new List<PDFObject>();

										// When the form declares no color spaces, the page-level
										// list saved by Parse is used, not the ColorSpaces list
										// passed to this call.
										var nColorSpaces = getColorspaces(tmp.Dictionary, doc);
										if (nColorSpaces == null)
										{
											nColorSpaces = this.pageColorspaces;
										}


										buildimageformList(ref fdict, ref doc, out ObjectForms, out ObjectImages);

										// The recursive call runs on this same instance, so
										// readInBT and the inline-image fields are shared with the
										// outer call while the nested stream is read.
										MemoryStream tmpms = new MemoryStream(PDFObjectDecoder.ByteDecoder(tmp, doc));

										var result = parse(ref tmpms, ref nfonts, ref ncontext, ref ObjectImages, ref ObjectForms, ref nColorSpaces, ref doc, fontdecode, formprocessingcallback);

										// Opacity is combined by multiplication with the caller's:
										// outer ca 0.5 and inner ca 0.8 give 0.4. OriginalIndex
										// values set inside the nested call are positions within
										// the nested list.
										for (int j = 0; j < result.Count; j++)
										{
											if (result[j].GraphicsState != null)
											{
												result[j].GraphicsState.CA *= renderingContext.graphicsstate.CA;
												result[j].GraphicsState.ca *= renderingContext.graphicsstate.ca;
											}
										}

										results.AddRange(result.ToArray());
										tmpms.Close();
									}
								}

								haveit = true;
								break;
							}
						}
						if (!haveit)
						{
							foreach (PDFObject tmp in Images)
							{
                                string imagename = tmp.Name;

								if (imagename == tmpname)
								{
									// An image snapshot takes the current matrix adjusted by
									// PageRotate for the page's auto-rotation, the image's object
									// ID and its resource name.
									results.Add(new PDFRenderingSnapshot(renderingContext.getCM().PageRotate(OriginalWidth, OriginalHeight, AutoRotateAngle), tmp.Id, tmpname, renderingContext.textstate.newCopy(), renderingContext.graphicsstate.newCopy()));
									haveit = true;
									// A /Mask given as a reference rather than an array adds a
									// second snapshot for the mask object, named '/Mask', with the
									// same matrix and states.
									if (tmp.Dictionary["/Mask"] != null && !tmp.Dictionary["/Mask"].StartsWith('['))
									{
                                        string maskobjidstr = tmp.Dictionary["/Mask"];
                                        int maskobjid = maskobjidstr.Split(' ')[0].IntParseFast();
										var xo = doc.getObjectFromID(maskobjid);
										results.Add(new PDFRenderingSnapshot(renderingContext.getCM().PageRotate(OriginalWidth, OriginalHeight, AutoRotateAngle), xo.Id, "/Mask", renderingContext.textstate.newCopy(), renderingContext.graphicsstate.newCopy()));
									}
									break;
								}
							}
						}
					}
					else if (line.EndsWith("BT"))
					{
						// reInit is called at the start of each text object. Until a line ending
						// in ET or the end of input, every line except cs/CS goes straight to
						// ExecuteCommand, and the ET line itself is not executed. While readInBT
						// is true, readLine splits lines by the text-object rules.
						renderingContext.reInit();
						line = readLine(ref contents, ref ColorSpaces);
						// The first line is collapsed for both spaces and newlines; later lines
						// are collapsed only for newlines, so runs of spaces inside text operands
						// are kept.
						line = line.ShrinkContinuousSpacesAndNewLines().Trim();
						while (line != null && !line.EndsWith("ET"))
						{
							if (line.EndsWith(" cs") || line.EndsWith(" CS"))
							{
								string colorspace = line.Substring(line.LastIndexOf("/", StringComparison.Ordinal));
								colorspace = colorspace.Substring(0, colorspace.IndexOf(" ", StringComparison.Ordinal));
                                if (colorspace == "/Pattern")
                                {
                                    if (line.EndsWith(" cs"))
                                    {
                                        renderingContext.graphicsstate.ncolorspace = colorspace;
                                    }
                                    else
                                    {
                                        renderingContext.graphicsstate.colorspace = colorspace;
                                    }
                                }
                                else
                                {
                                    // Same lookup as outside text objects, but the stored value is
                                    // everything after the resource name, without being trimmed to
                                    // its first '/'.
                                    foreach (string s in ColorSpaces)
                                    {
                                        if (s.StartsWith(colorspace + "/") || s.StartsWith(colorspace + "["))
                                        {
                                            string colorspacesub = s.Substring(colorspace.Length);
                                            if (line.EndsWith(" cs"))
                                            {
                                                renderingContext.graphicsstate.ncolorspace = colorspacesub;
                                            }
                                            else
                                            {
                                                renderingContext.graphicsstate.colorspace = colorspacesub;
                                            }
                                            break;
                                        }
                                    }
                                }
							}
							else
							{
								var ret = renderingContext.ExecuteCommand(line, fontdecode);
								if (ret != null)
								{
									ret.OriginalIndex = results.Count;
									results.Add(ret);
								}
							}
							line = readLine(ref contents, ref ColorSpaces);
							if (line != null)
							{
								line = line.ShrinkContinuousNewLines().Trim();
							}
						}
						// readLine set readInBT when it returned BT; clearing it here puts
						// readLine back on the rules for page-level operators.
						readInBT = false;
					}
					line = readLine(ref contents, ref ColorSpaces);
				}
			}
			catch (Exception e)
			{
				// Logs the error and returns normally, leaving results with whatever was parsed
				// before the failure.
				Console.WriteLine("Failed during extraction (" + e.Message + "|" + e.InnerException + ")\r\n" + e.StackTrace + "\r\n");
			}
			contents.Close();
			return results;
		}

		/// <summary>
		/// Set by readLine when it returns a line ending in BT and cleared by parse after the
		/// matching ET; it selects which set of operator endings splits lines.
		/// </summary>
		bool readInBT = false;
        /// <summary>
        /// Page color-space list saved by Parse and used for forms that declare none; null when the
        /// page has no resources.
        /// </summary>
        List<string> pageColorspaces = null;

		#region PDFContentStreamParser variables

		/// <summary>
		/// Set by Parse; pageFonts is the fallback font list for forms without a /Font resource.
		/// </summary>
		private List<PDFFont> pageFonts = null;
		private List<PDFObject> pageImages = null;
		private List<PDFObject> pageForms = null;

		#endregion

        /// <summary>
        /// Reads bytes from contents and returns one operator with its operands as a trimmed
        /// string, or null once fewer than two unread bytes remain. Parenthesis depth (brackets)
        /// and square bracket depth are tracked, so nothing inside a string or array ends a line.
        /// Outside strings, comments are skipped and control bytes become spaces. Inside strings,
        /// escapes and non-printable bytes are rewritten as three-digit octal escapes. At depth
        /// zero, each byte is followed by a test of the text so far against operator endings, with
        /// the set of endings chosen by readInBT.
        /// </summary>
        private string readLine(ref MemoryStream contents, ref List<string> ColorSpaces)
        {
            if (contents.Position >= contents.Length - 1) { return null; }
            StringBuilder line = new StringBuilder();
            char lastcharacter = ' ';
            int brackets = 0;
            int squarebrackets = 0;
            int data = contents.ReadByte();

            while (true)
            {
                // Reaching the end of the stream mid-line returns whatever has been gathered.
                if (data == -1)
                {
                    return line.ToString().Trim();
                }

                byte b = (byte)data;
                char ch = Convert.ToChar(b);

                // A % outside a string starts a comment, and bytes are dropped up to CR or LF;
                // that terminator is then handled as the next byte and becomes a space.
                if (b == '%' && brackets == 0)
                {
                    data = contents.ReadByte();
                    while (data != '\r' && data != '\n')
                    {
                        data = contents.ReadByte();
                        if (data == -1)
                        {
                            return line.ToString().Trim();
                        }
                    }
                }
                else
                {
                    if (brackets == 0)
                    {
                        // Only the opening '(' is counted here. Inside a string, a further
                        // unescaped '(' is not counted, and the first unescaped ')' ends the
                        // string.
                        if (ch == '[')
                        {
                            squarebrackets++;
                        }
                        else if (ch == ']')
                        {
                            squarebrackets--;
                        }
                        else if (ch == '(')
                        {
                            brackets++;
                        }
                        if (ch == '\n')
                        {
                            line.Append(' ');
                        }
                        else if (b >= 0 && b < 32)
                        {
                            if (contents.Position < contents.Length && Convert.ToChar(contents.ReadByte()) != '\n')
                            {
                                contents.Seek(-1, SeekOrigin.Current);
                            }
                            line.Append(' ');
                        }
                        else
                        {
                            line.Append(ch);
                        }

                        // A name is copied whole, up to the next ], [, >, space, CR or LF, before
                        // any operator test runs. Inside a text object this keeps a name such as
                        // '/Tf1' from ending the line early as 'Tf'. The delimiter is pushed back
                        // for the next pass.
                        if (ch == '/')
                        {
                            var ch2 = Convert.ToChar(contents.ReadByte());
                            while (ch2 != ']' && ch2 != '[' && ch2 != '>' && ch2 != ' ' && ch2 != '\r' && ch2 != '\n' && contents.Position < contents.Length)
                            {
                                line.Append(ch2);
                                ch2 = Convert.ToChar(contents.ReadByte());
                            }
                            contents.Seek(-1, SeekOrigin.Current);
                        }
                    }
                    else
                    {
                        // After a backslash, the escapes \) \( \t \b \f \r \n and \\ become octal
                        // forms such as \051. A backslash followed by CR or LF is dropped together
                        // with that character. Any other character keeps its backslash, so an
                        // octal escape like \101 passes through unchanged.
                        if (lastcharacter == '\\')
                        {
                            if (ch == ')')
                            {
                                line.Append("\\051");
                            }
                            else if (ch == '(')
                            {
                                line.Append("\\050");
                            }
                            else if (ch == 't')
                            {
                                line.Append("\\011");
                            }
                            else if (ch == 'b')
                            {
                                line.Append("\\010");
                            }
                            else if (ch == 'f')
                            {
                                line.Append("\\014");
                            }
                            else if (ch == 'r')
                            {
                                line.Append("\\015");
                            }
                            else if (ch == 'n')
                            {
                                line.Append("\\012");
                            }
                            else if (ch == '\\')
                            {
                                line.Append("\\134");
                            }
                            else if (ch != '\n' && ch != '\r')
                            {
                                line.Append("\\").Append(ch);
                            }
                            lastcharacter = ' ';
                            data = contents.ReadByte();
                            continue;
                        }
                        else if (ch == ')')
                        {
                            brackets--;
                        }
                        else if (ch == '\\')
                        {
                            lastcharacter = '\\';
                            data = contents.ReadByte();
                            continue;
                        }
                        // Other string bytes below space or above '~' are written as octal, so
                        // byte 233 gives \351 and byte 9 gives \011; the closing ')' is appended
                        // like any printable character.
                        if (' ' > ch || ch > '~')
                        {
                            line.Append(string.Format("\\{0:000}", int.Parse(Convert.ToString((int)ch, 8))));
                        }
                        else { line.Append(ch); }
                    }

                    // Operator tests run only at depth zero, so '[(A) 120 (B)] TJ' stays one line.
                    if (brackets == 0 && squarebrackets == 0)
                    {
                        var s = line.ToString();
                        // Rules outside text objects. Several operators share a first letter, so
                        // after endings like ' c', ' g', ' G', ' d', ' SC' and ' sc' the next byte
                        // is peeked. It is either appended (' c' then 'm' gives ' cm') or pushed
                        // back with Seek(-1).
                        if (!readInBT)
                        {
                            // Returning a line that ends in BT sets readInBT, and parse then reads
                            // the text object under the other rule set.
                            if (s.EndsWith("BT"))
                            {
                                readInBT = true;
                                break;
                            }
                            else if (s.EndsWith("BI") && (s.Length == 2 || (s.Length > 2 && (Char.IsWhiteSpace(s[s.Length - 2]) || Char.IsControl(s[s.Length - 2]) || !Char.IsLetterOrDigit(s[s.Length - 2])))))
                            {
                                inlineimage = getInlineImage(ref contents, ref ColorSpaces);
                                haveinlineimage = true;
                                line = new StringBuilder();
                                break;
                            }
                            else if (s.EndsWith(" c"))
                            {
                                char p = Convert.ToChar(contents.ReadByte());
                                if (p == 'm' || p == 's' || p == 'a')
                                {
                                    line.Append(p);
                                }
                                else
                                {
                                    contents.Seek(-1, SeekOrigin.Current);
                                }
                                break;
                            }
                            else if (s == "h" || s == "S" || s == "n" || s == "s" || s == "F")
                            {
                                char p = Convert.ToChar(contents.ReadByte());
                                if (p == ' ' || p == '\r' || p == '\n')
                                {
                                    contents.Seek(-1, SeekOrigin.Current);
                                    break;
                                }
                                else
                                {
                                    contents.Seek(-1, SeekOrigin.Current);
                                }
                            }
                            else if (s == "f" || s == "b" || s == "B" || s == "W")
                            {
                                char p = Convert.ToChar(contents.ReadByte());
                                if (p == ' ' || p == '\r' || p == '\n')
                                {
                                    contents.Seek(-1, SeekOrigin.Current);
                                    break;
                                }
                                else if (p == '*')
                                {
                                    line.Append(p);
                                    break;
                                }
                                else
                                {
                                    contents.Seek(-1, SeekOrigin.Current);
                                }
                            }
                            else if (s.EndsWith(" l") || s.EndsWith(" m") || s.EndsWith(" M") || s.EndsWith(" sh") || s.EndsWith(" re") || s.EndsWith(" v") || s.EndsWith(" y"))
                            {
                                break;
                            }
                            else if (s.EndsWith(" d"))
                            {
                                char p = Convert.ToChar(contents.ReadByte());
                                if (p == ' ' || p == '\r' || p == '\n')
                                {
                                    contents.Seek(-1, SeekOrigin.Current);
                                    break;
                                }
                                else if (p == '0' || p == '1')
                                {
                                    line.Append(p);
                                    break;
                                }
                                else
                                {
                                    contents.Seek(-1, SeekOrigin.Current);
                                }
                            }
                            else if (s.EndsWith(" w") || s.EndsWith(" J") || s.EndsWith(" j") || s.EndsWith(" CS") || s.EndsWith(" re") || s.EndsWith(" i") || s.EndsWith(" ri") || s.EndsWith('q') || s.EndsWith(" Q") || s == "Q" || s.EndsWith(" Do") || s.EndsWith(" Tf") || s.EndsWith(" Tw") || s.EndsWith(" Tz"))
                            {
                                break;
                            }
                            else if (s.EndsWith(" SC"))
                            {
                                char p = Convert.ToChar(contents.ReadByte());
                                if (p == 'N')
                                {
                                    line.Append('N');
                                    break;
                                }
                                else if (p == ' ' || p == '\r' || p == '\n')
                                {
                                    line.Append('N');
                                    break;
                                }
                                else
                                {
                                    contents.Seek(-1, SeekOrigin.Current);
                                }
                            }
                            else if (s.EndsWith(" sc"))
                            {
                                char p = Convert.ToChar(contents.ReadByte());
                                if (p == 'n')
                                {
                                    line.Append('n');
                                    break;
                                }
                                else if (p == ' ' || p == '\r' || p == '\n')
                                {
                                    line.Append('n');
                                    break;
                                }
                                else
                                {
                                    contents.Seek(-1, SeekOrigin.Current);
                                }
                            }
                            else if (s.EndsWith(" RG") || s.EndsWith(" rg") || s.EndsWith(" K") || s.EndsWith(" k"))
                            {
                                break;
                            }
                            else if (s.EndsWith(" g"))
                            {
                                char p = Convert.ToChar(contents.ReadByte());
                                if (p == 's')
                                {
                                    line.Append(p);
                                }
                                else
                                {
                                    contents.Seek(-1, SeekOrigin.Current);
                                }
                                break;
                            }
                            else if (s.EndsWith(" G"))
                            {
                                char p = Convert.ToChar(contents.ReadByte());
                                if (p == 'S')
                                {
                                    line.Append(p);
                                }
                                else
                                {
                                    contents.Seek(-1, SeekOrigin.Current);
                                }
                                break;
                            }
                        }
                        else
                        {
                            if (s.EndsWith("ET") || s.EndsWith("Tm") || s.EndsWith("Tj") || s.EndsWith("TJ") ||
                                s.EndsWith("Td") || s.EndsWith("TD") || s.EndsWith("Tr") || s.EndsWith("Tf") ||
                                s.EndsWith("T*") || s.EndsWith("'") || s.EndsWith("\"") || s.EndsWith("Tc") ||
                                s.EndsWith("Tw") || s.EndsWith("Tz") || s.EndsWith("TL") || s.EndsWith("Ts") ||
                                s.EndsWith("BDC") || s.EndsWith("EMC") || s.EndsWith(" SCN") || s.EndsWith(" scn") ||
                                s.EndsWith(" w"))
                            {
                                break;
                            }
                            else if (s.EndsWith(" c"))
                            { 
                                char p = Convert.ToChar(contents.ReadByte());
                                if (p == 'm')
                                {
                                    line.Append(p);
                                }
                                else if (p == 's')
                                {
                                    line.Append(p);
                                }
                                else
                                {
                                    contents.Seek(-1, SeekOrigin.Current);
                                }
                                break;
                            }
                            else if (s.EndsWith(" CS"))
                            {
                                break;
                            }
                            else if (s.EndsWith(" SC"))
                            {
                                char p = Convert.ToChar(contents.ReadByte());
                                if (p == 'N' || p == ' ' || p == '\n' || p == '\r')
                                {
                                    line.Append('N');
                                    break;
                                }
                                else
                                {
                                    contents.Seek(-1, SeekOrigin.Current);
                                }
                            }
                            else if (s.EndsWith(" sc"))
                            {
                                char p = Convert.ToChar(contents.ReadByte());
                                if (p == 'n' || p == ' ' || p == '\n' || p == '\r')
                                {
                                    line.Append('n');
                                    break;
                                }
                                else
                                {
                                    contents.Seek(-1, SeekOrigin.Current);
                                }
                            }
                            else if (s.EndsWith(" rg") || s.EndsWith(" RG") || s.EndsWith(" k") || s.EndsWith(" K"))
                            {
                                break;
                            }
                            else if (s.EndsWith(" g"))
                            {
                                char p = Convert.ToChar(contents.ReadByte());
                                if (p == 's')
                                {
                                    line.Append(p);
                                }
                                else
                                {
                                    contents.Seek(-1, SeekOrigin.Current);
                                }
                                break;
                            }
                            else if (s.EndsWith(" G"))
                            {
                                char p = Convert.ToChar(contents.ReadByte());
                                if (p == 'S')
                                {
                                    line.Append(p);
                                }
                                else
                                {
                                    contents.Seek(-1, SeekOrigin.Current);
                                }
                                break;
                            }
                        }
                    }

                    data = contents.ReadByte();
                }
            }

            //removing WhiteSpaces
            byte d;
            // After a line ends, spaces, CR and LF are skipped and the first other byte is pushed
            // back, so the next call starts on a token; at end of stream the -1 from ReadByte
            // becomes 255, which stops the loop.
            do
            {
                d = (byte)contents.ReadByte();
            }
            while (d == 32 || d == 13 || d == 10);

            contents.Seek(-1, SeekOrigin.Current);
            return line.ToString().Trim();
        }

        /// <summary>
        /// Counts inline images across every parse run by this instance, for their snapshot names.
        /// </summary>
        private int inlineimagecount = 0;
        /// <summary>
        /// Passed from readLine to parse: set together when BI is read, and consumed on parse's
        /// next pass.
        /// </summary>
        private PDFObject inlineimage = null;
        private bool haveinlineimage = false;
        /// <summary>
        /// Called by readLine right after BI. Reads the header up to ID into a dictionary with full
        /// key names and skips the separator after ID. It then searches for EI to find where the
        /// binary data ends, and returns that data as a PDFObject with a /Length. Unknown keys or
        /// filters throw, which ends parsing through parse's catch.
        /// </summary>
        private PDFObject getInlineImage(ref MemoryStream contents, ref List<string> ColorSpaces)
        {
            StringBuilder sb = new StringBuilder("<<");
            while (!PDFUtils.EndsWith(sb, "ID"))
            {
                int headerbyte = contents.ReadByte();
                // Header bytes are gathered until they end in 'ID'; running out of input first
                // throws.
                if (headerbyte == -1) { throw new PDFException("inline image data was not found, interrupting"); }
                sb.Append( Convert.ToChar((byte)headerbyte, CultureInfo.InvariantCulture));
            }

            // Drops 'ID' and the byte before it. For 'BI /W 4 /H 4 /CS /G /BPC 8 ID' this leaves
            // '<< /W 4 /H 4 /CS /G /BPC 8', and '>>' is appended.
            sb.Remove(sb.Length - 3, 3);
            var data = sb.ToString() + ">>";
            data = PDFUtils.ShrinkContinuousSpacesAndNewLines(data);

            PDFDictionary raw = new PDFDictionary(data);
            // /ColorSpace starts as /DeviceGray, so an image without /CS is treated as gray, and
            // /CS entries overwrite that value rather than adding another.
            PDFDictionary processed = new PDFDictionary("<</ColorSpace /DeviceGray>>");

            foreach (DictionaryEntry de in raw)
            {
                string key = (string)de.Key;
                switch (key)
                {
                    case "/BitsPerComponent":
                    case "/BPC":
                        processed.Add("/BitsPerComponent", de.Value);
                        break;
                    case "/ImageMask":
                    case "/IM":
                        processed.Add("/ImageMask", de.Value);
                        break;
                    case "/Intent":
                        processed.Add("/Intent", de.Value);
                        break;
                    case "/Interpolate":
                    case "/I":
                        processed.Add("/Interpolate", de.Value);
                        break;
                    case "/Width":
                    case "/W":
                        processed.Add("/Width", de.Value);
                        break;
                    case "/Height":
                    case "/H":
                        processed.Add("/Height", de.Value);
                        break;
                    case "/ColorSpace":
                    case "/CS":
                        switch ((string)de.Value)
                        {
                            case "/DeviceGray":
                            case "/G":
                                processed["/ColorSpace"] = "/DeviceGray";
                                break;
                            case "/DeviceRGB":
                            case "/RGB":
                                processed["/ColorSpace"] = "/DeviceRGB";
                                break;
                            case "/DeviceCMYK":
                            case "/CMYK":
                                processed["/ColorSpace"] = "/DeviceCMYK";
                                break;
                            default:
                                // Any other name is looked up among the resource color spaces by
                                // prefix, as in parse, and the text after the name is used; when
                                // nothing matches, the value already in processed is kept.
                                string findin = (string)de.Value;
                                if (findin.StartsWith("/"))
                                {
                                    foreach (string s in ColorSpaces)
                                    {
                                        if (s.StartsWith(findin + "/") || s.StartsWith(findin + "["))
                                        {
                                            string colorspacesub = s.Substring(findin.Length);
                                            processed["/ColorSpace"] = colorspacesub;
                                            break;
                                        }
                                    }
                                }
                                if (processed["/ColorSpace"] == null) { throw new Exception("unknown colorspace in inline image"); }
                                break;
                        }
                        break;
                    case "/Decode":
                    case "/D":
                        processed.Add("/Decode", de.Value);
                        break;
                    case "/DecodeParms":
                    case "/DP":
                        processed.Add("/DecodeParms", de.Value);
                        break;
                    case "/Filter":
                    case "/F":
                        // Filters may be one name or an array. For an array the brackets are
                        // removed and a space is put before every '/', so '[/AHx/Fl]' splits into
                        // '/AHx' and '/Fl' and is rebuilt as '[/ASCIIHexDecode/FlateDecode]'.
                        string quickcomparison = (string)de.Value;
                        StringBuilder tmp = new StringBuilder();
                        if (quickcomparison.StartsWith('['))
                        {
                            quickcomparison = quickcomparison.Substring(1, quickcomparison.Length - 2).Trim();
                            quickcomparison = quickcomparison.Replace("/", " /").Trim();
                            tmp.Append("[");
                        }
                        foreach (string s in quickcomparison.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                        {
                            switch (s)
                            {
                                case "/ASCIIHexDecode":
                                case "/AHx":
                                    tmp.Append("/ASCIIHexDecode");
                                    break;
                                case "/ASCII85Decode":
                                case "/A85":
                                    tmp.Append("/ASCII85Decode");
                                    break;
                                case "/LZWDecode":
                                case "/LZW":
                                    tmp.Append("/LZWDecode");
                                    break;
                                case "/FlateDecode":
                                case "/Fl":
                                    tmp.Append("/FlateDecode");
                                    break;
                                case "/RunLengthDecode":
                                case "/RL":
                                    tmp.Append("/RunLengthDecode");
                                    break;
                                case "/CCITTFaxDecode":
                                case "/CCF":
                                    tmp.Append("/CCITTFaxDecode");
                                    break;
                                case "/DCTDecode":
                                case "/DCT":
                                    tmp.Append("/DCTDecode");
                                    break;
                                default:
                                    throw new Exception("unknown compression filter in inline image");
                            }
                        }
                        if (tmp.StartsWith('[')) { tmp.Append("]"); }
                        processed.Add("/Filter", tmp.ToString()) ;
                        break;
                    default:
                        // Any header key not listed above aborts the image with an exception.
                        throw new Exception("unhandled inline image dictionary entry");
                }
            }

            //read binary contents now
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
            else if (Convert.ToChar((byte)contents.ReadByte()) != '\n')
            {
                contents.Seek(-1, SeekOrigin.Current);
            }

            MemoryStream binary = new MemoryStream();
            StringBuilder efindersb = new StringBuilder();
            long msl = contents.Length;
            long startpos = contents.Position;
            long iiend = -1;
            bool foundend = true;
            // First pass: the data ends at EI framed by line breaks or followed by a space; the
            // scan gives up once fewer than three bytes remain.
            while (!PDFUtils.EndsWith(efindersb, "\r\nEI\r\n") && !PDFUtils.EndsWith(efindersb, "\nEI\r") && !PDFUtils.EndsWith(efindersb, "\nEI "))
            {
                if (contents.Position > msl - 3)
                {
                    foundend = false;
                    break;
                }
                byte currentb = (byte)contents.ReadByte();
                efindersb.Append(Convert.ToChar(currentb));
            }
            // Second pass from the data start: EI followed by Q. On a hit the position moves back
            // to just after 'EI': 2 bytes for 'EI Q' or 'EI\nQ', and 3 for 'EI\r\nQ'.
            if (!foundend) //try more strict end tag
            {
                efindersb.Length = 0;
                contents.Position = startpos;
                foundend = true;
                while (!PDFUtils.EndsWith(efindersb, "EI Q") && !PDFUtils.EndsWith(efindersb, "EI\r\nQ") && !PDFUtils.EndsWith(efindersb, "EI\nQ"))
                {
                    if (contents.Position > msl - 3)
                    {
                        foundend = false;
                        break;
                    }
                    byte currentb = (byte)contents.ReadByte();
                    efindersb.Append(Convert.ToChar(currentb));
                }
                if (foundend)
                {
                    if (PDFUtils.EndsWith(efindersb, "EI\r\nQ")) { contents.Seek(-3, SeekOrigin.Current); }
                    else { contents.Seek(-2, SeekOrigin.Current); }
                }
            }
            // Third pass: EI followed by CR or a space, or else the end of the stream.
            if (!foundend) //try even more loose
            {
                efindersb.Length = 0;
                contents.Position = startpos;
                foundend = true;
                while (contents.Position < msl && !PDFUtils.EndsWith(efindersb, "EI\r") && !PDFUtils.EndsWith(efindersb, "EI "))
                {
                    byte currentb = (byte)contents.ReadByte();
                    efindersb.Append(Convert.ToChar(currentb));
                }
            }

            efindersb.Length = 0;
            efindersb = null;
            if (!foundend) { throw new PDFException("inline image ending was not found, interrupting"); }
            byte lc = 0;
            // From where the search stopped, moves back until the byte at the position is 'I';
            // iiend is that position. For data ending in '\nEI ', the scan steps back over the
            // space and stops on the 'I' of EI.
            while (contents.Position > 0 && lc != (int)'I') { contents.Seek(-1, SeekOrigin.Current); lc = (byte)contents.ReadByte(); contents.Seek(-1, SeekOrigin.Current); }
            iiend = contents.Position;
            contents.Position = startpos;

            // Copies every byte from startpos through iiend inclusive and leaves the stream just
            // after iiend, where readLine carries on.
            while (contents.Position <= iiend && contents.Position < msl)
            {
                byte b = (byte)contents.ReadByte();
                binary.WriteByte(b);
            }

            // /Length records the copied byte count, and the object is created with ID and offset
            // -1.
            processed.Add("/Length", ((int)binary.Length).ToString(CultureInfo.InvariantCulture));
            var obj = new PDFObject(-1, -1, processed, binary.ToArray());

            binary.Close();
            binary.Dispose();
            binary = null;

            return obj;
        }

    }
}
