/*
 * Holds one PDF object's byte offset, object ID, dictionary and raw data exactly as given to the
 * constructor. Offset, Id and Dictionary are fixed after construction, while Data and Name can be
 * replaced later.
 */
using System;
namespace PDFCore
{
    class PDFObject
    {
        private int offset; // Byte offset from start of the PDF
        private int objid;
        private PDFDictionary dictionary;
        /// <summary>
        /// Not set by the constructor, so Name is null until it is assigned.
        /// </summary>
        private String name;
        private byte[] data;
        
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public PDFObject(int off, int obid, PDFDictionary dict, byte[] dat)
        {
            offset = off;
            data = dat;
            dictionary = dict;
            objid = obid;
        }
        public int Offset
        {
            get { return offset; }
        }
        public int Id
        {
            get { return objid; }
        }
        public PDFDictionary Dictionary
        {
            get { return dictionary; }
        }
        public byte[] Data
        {
            get { return data; }
            set { data = value; }
        }
    }
}
