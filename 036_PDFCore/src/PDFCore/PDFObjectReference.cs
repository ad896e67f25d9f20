/*
 * Holds an object number (-1 when unset), a name and an inline dictionary.
 */
using System;

namespace PDFCore
{
    class PDFObjectReference
    {
        public int ObjectID = -1;
        public String Name = "";
        public PDFDictionary dictInline;
    }
}
