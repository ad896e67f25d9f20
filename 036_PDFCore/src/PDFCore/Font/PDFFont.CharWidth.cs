using System;

namespace PDFCore.Font
{
    internal partial class PDFFont
    {
        public double getCharWidth(char c)
        {
            return getCharWidth(new char[] { c });
        }
    }
}
