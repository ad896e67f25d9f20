using System;
using System.Collections.Generic;
using System.IO;
using PDFCore.Font;

namespace PDFCore.Rendering
{
    internal partial class PDFContentStreamParser
    {
        /// <summary>
        /// Parses a content stream without a map of its source objects.
        /// </summary>
        public List<PDFRenderingSnapshot> parse(ref MemoryStream contents, ref List<PDFFont> fonts,
                                                ref PDFRenderingContext renderingContext, ref List<PDFObject> Images,
                                                ref List<PDFObject> Forms, ref List<string> ColorSpaces, ref PDFDocument doc,
                                                Boolean fontdecode, Boolean parsecontrol = false, EmbeddedFormProcessingCallback callback = null)
        {
            return parse(ref contents, ref fonts, ref renderingContext, ref Images, ref Forms, ref ColorSpaces, ref doc, fontdecode, parsecontrol, callback, null);
        }

        /// <summary>
        /// Parses a page (or form) from the given matrix and colours, keeping vectors.
        /// </summary>
        public List<PDFRenderingSnapshot> Parse(ref PDFDictionary page, ref PDFDocument doc, bool fontdecode, PDFMatrix ctm, object scn, object SCN)
        {
            return Parse(ref page, ref doc, fontdecode, ctm, scn, SCN, false, null);
        }
    }
}
