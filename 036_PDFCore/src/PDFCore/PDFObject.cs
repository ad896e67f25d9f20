/*
 * Holds one parsed object: its byte offset, object number, dictionary, body bytes and an optional
 * name. The offset and number are fixed once constructed, while the dictionary, data and name can
 * be replaced afterwards.
 */
using System;
using System.Collections.Generic;


namespace PDFCore
{
    class PDFObject
    {
        int offset;
        int objid;
        PDFDictionary dictionary;

        /// <summary>
        /// Body bytes; a subclass may swap these for decoded content, as PDFObjectStm does.
        /// </summary>
        byte[] data;
        String name;
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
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
            set
            {
                dictionary = null;
                dictionary = value;
            }
        }

        public byte[] Data
        {
            get { return data; }
            set { data = value; }
        }

    }
}
