/*
 * Keeps PDFFont objects in an ArrayList and adds a name indexer that scans linearly, compares
 * names case-sensitively, and returns the first match or null.
 */
using System.Collections;
namespace PDFCore.Font
{
    class PDFFontCollection : ArrayList
    {
        public PDFFont this[string name]
        {
            get
            {
                foreach (PDFFont font in this)
                    if (font.Name == name)
                        return font;
                return null;
            }
        }
    }
}
