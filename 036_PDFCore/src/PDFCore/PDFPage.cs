/*
 * Wraps a page object and, when built from an object number, collects the object numbers of the
 * XObjects in its resources. The resources come from the page's own /Resources entry, or else from
 * the first ancestor along the /Parent chain that has one. Each value is either an inline
 * dictionary starting with '<' or a reference resolved through the document. The constructor
 * taking only a document sets nothing else, so Dictionary and XObjects stay null.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using PDFCore;

namespace PDFCore
{
    class PDFPage
    {
        int offset;
        int objid;
        PDFDictionary dict;
        PDFDocument doc;


        /// <summary>
        /// Object numbers of the resource XObjects, filled once by the constructor.
        /// </summary>
        int[] xobjects;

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

        public PDFPage(int objectID, PDFDocument doc)
        {
            offset = doc.getOffsetFromID(objectID);
                
            objid = objectID;

            this.doc = doc;

            dict = doc.getDictionaryFromID(objid);

            // readXObjects reads dict and doc, so both must be assigned before this call.
            xobjects = readXObjects();
        }

        public PDFPage(PDFDocument doc)
        {
            this.doc = doc;
        }

        public int[] XObjects
        {
            get { return xobjects; }
        }

        protected int[] readXObjects()
        {
            List<int> objectids = new List<int>();

            PDFDictionary res = null;
            // The page's own /Resources entry wins; the parent chain is searched only when it is
            // absent.
            if (dict["/Resources"] != null)
            {
                string resids = dict["/Resources"];
                 // A value not starting with '<' is treated as a reference, and getObjectID
                 // extracts its object number.
                 if (!Utils.PDFUtils.StartsWith(resids, '<'))
            {
                    int resid = Utils.PDFUtils.getObjectID(resids);
                    res = doc.getDictionaryFromID(resid);
                }
                else
                {
                    res = new PDFDictionary(dict["/Resources"]);
                }

            }

            else 
                if (dict["/Parent"] != null)
            {
                String parent = dict["/Parent"];

                PDFDictionary pdict =null;
                // A parent chain that comes back to a node already seen ends the search.
                HashSet<int> visited = new HashSet<int>();
                // HashSet.Add returns false for an object number already seen; a chain 5 → 7 → 5
                // stops after checking 7.
                while (visited.Add(Utils.PDFUtils.getObjectID(parent)))
                {
                    pdict = getParent(parent);
                    if (pdict["/Resources"] != null)
                    {
                        string st = pdict["/Resources"];
                        if (!Utils.PDFUtils.StartsWith(st, '<'))
                        {
                            int obj = Utils.PDFUtils.getObjectID(st);
                            res = doc.getDictionaryFromID(obj);
                        }
                        else
                        {
                            res = new PDFDictionary(pdict["/Resources"]);
                        }
                        

                        break;
                    }

                    // Reaching a node with no /Parent and no /Resources leaves res null, so the
                    // result is an empty array.
                    if (pdict["/Parent"] == null)
                        break;
                    else
                        parent = pdict["/Parent"];
                }

            }

            if (res != null && res["/XObject"] != null )
            {
                string s =res["/XObject"];
                PDFDictionary xobj = null;
                if (!Utils.PDFUtils.StartsWith(s, '<'))
                {
                    int resId = Utils.PDFUtils.getObjectID(s);
                    xobj = doc.getDictionaryFromID(resId);
                }
                else
                {
                    xobj = new PDFDictionary(s);
                }
                   


                // Only the values are kept, each turned into an object number; the XObject names
                // are dropped.
                foreach (DictionaryEntry xitem in xobj)
                    objectids.Add(Utils.PDFUtils.getObjectID((string)xitem.Value));
            }

            return objectids.ToArray();
        }

        /// <summary>
        /// Resolves a parent reference string to that object's dictionary through the document.
        /// </summary>
        protected PDFDictionary getParent(String s)
        {
            int parid = Utils.PDFUtils.getObjectID(s);
            return doc.getDictionaryFromID(parid);
        }

        private void dw(String s)
        {
        }

    }
}
