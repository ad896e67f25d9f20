/*
 * The constructor decodes the stream body through ByteDecoder and splits it at the dictionary's
 * First value. The part before First is a header of whitespace-separated number/offset pairs, and
 * the part after it holds the object bodies. The indexer finds an object number among those pairs
 * and cuts out that object's bytes, using the following pair's offset as the end. It removes FE FF
 * pairs and zero bytes, then returns the rest as Windows-1252 text.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace PDFCore
{
    class PDFObjectStm : PDFObject
    {
        string offsets;
        public string[] offsetIndex = new string[0];

        public PDFObjectStm(int offset, int obid, PDFDictionary dict, byte[] dat, PDFDocument doc)
            : base(offset, obid, dict, dat)
        {
            Data = PDFCore.Utils.PDFObjectDecoder.ByteDecoder(this, doc);

            // Empty data, or data starting with "BT" and a line feed, is kept whole with an empty
            // index, so every lookup returns an empty string.
            if ((Data.Length == 0) || ((Data.Length >= 3) && (Data[0] == 'B') && (Data[1] == 'T') && (Data[2] == 0xA)))
                return;

            // First is clamped into the data range; for example, First 40 on 30 bytes gives 30, so
            // everything becomes header and no body bytes remain.
            int first = Math.Max(0, Math.Min(dict.First, Data.Length));

            byte[] stmdat = new byte[Data.Length - first];
            byte[] index = new byte[first];

            Array.Copy(Data, first, stmdat, 0, stmdat.Length);
            Array.Copy(Data, index, first);

            // From here on, Data holds only the bodies, and the header offsets count from its
            // start.
            this.Data = stmdat;

            String stmidx = Encoding.ASCII.GetString(index).Trim();
            this.offsets = stmidx;
            char[] seps = new char[] { ' ', '\n', '\r' };
            // For example, the header "10 0 11 52" becomes ["10","0","11","52"], with object
            // numbers at even positions.
            offsetIndex = stmidx.Split(seps, StringSplitOptions.RemoveEmptyEntries);
        }

        public bool Contains(String objid)
        {
            // Stepping by two compares object numbers only, never offsets.
            for (int i = 0; i < offsetIndex.Length; i += 2)
                if (offsetIndex[i] == objid)
                    return true;
            return false;
        }

        public string this[String objid]
        {
            get{
                int objoff = 0;

                int objlen = 0;

                for (int i = 0; i < offsetIndex.Length; i += 2)
                {
                    if (offsetIndex[i] == objid && i + 1 < offsetIndex.Length)
                    {
                        objoff = Utils.PDFUtils.IntParseFast(offsetIndex[i + 1]);
                        if (objoff < 0 || objoff > Data.Length)
                            objoff = Data.Length;
                        if (i + 3 < offsetIndex.Length)
                        {
                            // The length runs up to the next object's offset; with pairs "10 0 11
                            // 52", object 10 gets 52 bytes. The last object runs to the end of
                            // Data.
                            objlen = Utils.PDFUtils.IntParseFast(offsetIndex[i + 3]) - objoff;
                        }
                        else
                        {
                            objlen = Data.Length - objoff;
                        }
                        // A negative or overlong length is cut to the bytes left. An object number
                        // that is not found leaves offset and length at 0, giving an empty string.
                        if (objlen < 0 || objlen > Data.Length - objoff)
                            objlen = Data.Length - objoff;
                        break;
                    }
                }

                byte[] retobj = new byte[objlen];
                Array.Copy(Data, objoff, retobj, 0, objlen);





                List<byte> data = new List<byte>(retobj);

                //cycle backwards through the array deleting \xFE\xFF pairs and \x0 bytes
                for (int i = objlen - 1; i > 0; i--)
                {
                    // Walking backwards keeps indexes in retobj matching those in data, since
                    // removals only shift later positions. The loop stops at index 1, so byte 0 is
                    // never removed.
                    if ((retobj[i] == 0xff) && (retobj[i - 1] == 0xfe))
                    {
                        data.RemoveAt(i);
                        i--;
                        data.RemoveAt(i);
                    }
                    else if (retobj[i] == 0x0)
                    {
                        data.RemoveAt(i);
                    }
                }

                // Code page 1252 turns each remaining byte into exactly one character.
                return Encoding.GetEncoding(1252).GetString(data.ToArray());

            }
        }


    }
}
