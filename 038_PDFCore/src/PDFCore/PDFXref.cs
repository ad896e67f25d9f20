/*
 * Holds one parsed cross-reference section: the entries as token arrays, the subsection headers,
 * the trailer, the type and the byte offset.
 */
using System;
using System.Collections.Generic;

namespace PDFCore
{
    class PDFXref
    {
        private List<string[]> xrefs;

        public List<string[]> Xrefs { get { return xrefs; } }
        public List<int> objIDs;

        // Subsections in case of table type xref
        private List<string[]> subsections;

        // Trailer
        private PDFDictionary trailer;

        // startxref in case of table type xref
        public string startxref;

        public enum XrefType { Stream, Table };

        public XrefType xreftype;

        public int offset;

        public PDFXref(int off)
        {
            offset = off;
            xrefs = new List<string[]>();
            subsections = new List<string[]>();
            objIDs = new List<int>();
        }

        public PDFDictionary Trailer { get { return trailer; } set { trailer = value; } }

        /// <summary>
        /// Splitting on single spaces turns "0000000017 00000 n" into three tokens, while repeated
        /// spaces produce empty tokens. The 0 appended to objIDs keeps its indices aligned with
        /// xrefs.
        /// </summary>
        public void AddXref(string s) { xrefs.Add(s.Split(' ')); objIDs.Add(0); }
        public void AddSubsection(string s) { subsections.Add(s.Split(' ')); }


    }
}
