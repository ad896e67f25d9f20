/*
 * Decodes an object stream and splits off the header of object ids and offsets, whose byte length
 * comes from the dictionary's First value. It then serves each contained object's text by id. The
 * constructor does all the parsing; Contains and the indexer only read the resulting offsetIndex
 * and the trimmed Data.
 */
using PDFCore.Utils;
using System;
using System.Text;

namespace PDFCore
{
    class PDFObjectStm : PDFObject
    {
        private string[] offsetIndex = new string[0];
        private string offsets;
        public PDFObjectStm(int offset, int obid, PDFDictionary dict, byte[] dat, PDFDocument doc)
            : base(offset, obid, dict, dat)
        {
            this.Data = PDFObjectDecoder.ByteDecoder(this,doc);
            // On empty data or this three-byte prefix, the constructor stops with offsetIndex
            // still empty, so every lookup finds nothing.
            if (Data.Length == 0 || (Data.Length >= 3 && Data[0] == 0x42 && Data[1] == 0x54 && Data[2] == 0x0A)) return;

            
            int lengthOfOffsetSection = dict.First;
            // If First is out of range, the index is cleared and Data keeps its full decoded
            // contents.
            if (lengthOfOffsetSection < 0 || lengthOfOffsetSection > Data.Length)
            {
                offsets = "";
                offsetIndex = new string[0];
                return;
            }
            // For example, 100 decoded bytes with First 20 give a 20-byte header and 80 bytes of
            // object data; the header offsets count from the start of that data.
            byte[] rest = new byte[Data.Length - lengthOfOffsetSection];
            byte[] offsetSection = new byte[lengthOfOffsetSection];
            Array.Copy(Data, lengthOfOffsetSection, rest, 0, rest.Length);
            Array.Copy(Data, offsetSection, lengthOfOffsetSection);
            this.Data = rest;

            string offbuffer = Encoding.ASCII.GetString(offsetSection).Trim();
            offsets = offbuffer;
            // The tokens alternate id and offset: "12 0 13 45" gives ["12","0","13","45"].
            offsetIndex = offbuffer.Split(new char[] { ' ', '\n' }, StringSplitOptions.RemoveEmptyEntries);
        }

        public bool Contains(string objid)
        {
            // Stepping by two compares only the id tokens.
            for (int i = 0; i < offsetIndex.Length; i += 2)
                if (offsetIndex[i] == objid) return true;
            return false;
        }

        public string this[string objid]
        {
            get
            {
                int offset = 0;
                int length = 0;
                // Each length is the next pair's offset minus this one, and the last entry runs to
                // the end. With "12 0 13 45" and 80 data bytes, id 12 gives offset 0 and length
                // 45, and id 13 gives offset 45 and length 35. An unknown id gives length 0 and so
                // an empty string.
                for (int i = 0; i + 1 < offsetIndex.Length; i += 2)
                    if (offsetIndex[i] == objid)
                    {
                        offset = PDFUtils.IntParseFast(offsetIndex[i + 1]);
                        if (offset < 0 || offset > Data.Length)
                        {
                            offset = 0;
                            length = 0;
                            break;
                        }
                        if (i + 3 >= offsetIndex.Length)
                        {
                            length = Data.Length - offset;
                            break;
                        }
                        else
                        {
                            length = PDFUtils.IntParseFast(offsetIndex[i + 3]) - offset;
                            if (length < 0 || length > Data.Length - offset)
                                length = Data.Length - offset;
                            break;
                        }
                    }
                byte[] ret = new byte[length];
                Array.Copy(Data, offset, ret, 0, length);
                // Code page 1252 maps each byte to exactly one character.
                return Encoding.GetEncoding(1252).GetString(ret);
            }
        }
    }
}
