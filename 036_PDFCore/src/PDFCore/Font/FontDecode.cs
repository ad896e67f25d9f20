/*
 * Stores its own copy of a byte array with a character count and a literal flag; the
 * three-argument constructor calls the two-argument one first, then sets Literal.
 */
using System;
using PDFCore;

namespace PDFCore.Font
{
    class FontDecode
    {
        public FontDecode(byte[] ba, int cc, bool l) 
            : this(ba, cc)
        {
            Literal = l;
        }

        public FontDecode(byte[] ba, int cc)
 	        {
                if(ba==null)Bytes=null;
                else
                {
                    // Copying keeps later changes to the caller's array out of Bytes.
                    Bytes=new byte[ba.Length];
                    Array.Copy(ba,0,Bytes,0,ba.Length);
                }
                Charcount=cc;
            }
        public byte[] Bytes;
        public int Charcount;
        public bool Literal;
    }
}
