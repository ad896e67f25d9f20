/*
 * Loads a page's dictionary by object id and collects the object ids of the XObjects listed in its
 * resources. The resources come from the page itself or, if it has none, from the nearest ancestor
 * along the /Parent chain that has them. Both inline dictionaries and indirect references are
 * handled. The document-only constructor leaves dict and xobjects null.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PDFCore
{
    class PDFPage
    {
        private int offset;
        private int objid;
        private PDFDictionary dict;
        private PDFDocument doc;
        private int[] xobjects;

        public int Id { get { return objid; } }
        public int Offset{ get {return offset; } }

        public PDFDictionary Dictionary { get { return dict; } }

        public PDFPage(int objectID,PDFDocument doc)
        {
            
            offset = doc.getOffsetFromID(objectID);
            objid = objectID;
            this.doc = doc;
            
            dict = doc.getDictionaryFromID(objid);
            // This call must come after dict is assigned, because readXObjects reads it.
            xobjects = readXObjects();
 
        }
        public PDFPage(PDFDocument doc)
        {
            this.doc = doc;
        }
        public int[] XObjects { get {
            return xobjects;
        
        } }
        /// <summary>
        /// Returns an empty array when no resources, or no /XObject entry in them, are found.
        /// </summary>
        protected int[] readXObjects()
        {
            List<int> ids = new List<int>();
            PDFDictionary resdic = null;
            if (dict["/Resources"] != null)
            {
                string resources = dict["/Resources"];
                // A value that does not start with '<' is treated as a reference such as "5 0 R",
                // and only its first token is used as the object id.
                if (!Utils.PDFUtils.StartsWith(resources, '<'))
                {
                    int id = Utils.PDFUtils.IntParseFast(resources.Split(' ')[0]);

                    resdic = doc.getDictionaryFromID(id);

                }
                else
                {
                    resdic = new PDFDictionary(dict["/Resources"]);
                }
            }
            else if (dict["/Parent"] != null)
            {
                string parent = dict["/Parent"];
                PDFDictionary parentdic = null;
                // Walks up the parents until one has /Resources or the chain ends; an inherited
                // /Resources found this way stops the search.
                while (true)
                {
                    parentdic = getParent(parent);
                    if (parentdic["/Resources"] != null)
                    {
                        string resources = parentdic["/Resources"];
                        if (!Utils.PDFUtils.StartsWith(resources, '<'))
                        {
                            int id = Utils.PDFUtils.IntParseFast(resources.Split(' ')[0]);

                            resdic = doc.getDictionaryFromID(id);

                        }
                        else
                        {
                            resdic = new PDFDictionary(parentdic["/Resources"]);
                        }
                        break;
                    }
                    if (parentdic["/Parent"] == null)
                        break;
                    parent = parentdic["/Parent"];
                }
            }

            if (resdic != null && resdic["/XObject"] != null)
            {
                string xo = resdic["/XObject"];
                PDFDictionary xodic =null;
                if (!Utils.PDFUtils.StartsWith(xo, '<'))
                {
                    int id = Utils.PDFUtils.IntParseFast(xo.Split(' ')[0]);

                    xodic = doc.getDictionaryFromID(id);

                }
                else
                {
                    xodic = new PDFDictionary(xo);
                }
                // Each entry value is read as a reference such as "7 0 R", and its first token is
                // kept. Ids are added in enumeration order without removing repeats.
                foreach (System.Collections.DictionaryEntry d in xodic)
                {
                    ids.Add(Utils.PDFUtils.IntParseFast( ((string)d.Value).Split(' ')[0]));
                }
            }
            
            return ids.ToArray();
        }
        /// <summary>
        /// Parses the object id from a reference string and loads that object's dictionary.
        /// </summary>
        protected PDFDictionary getParent(string s)
        {
            int v = Utils.PDFUtils.IntParseFast(s.Split(' ')[0]);
            return doc.getDictionaryFromID(v);
        }

        private void dw(string s)
        {
            System.Diagnostics.Debug.WriteLine(s);
        }

    }
}
