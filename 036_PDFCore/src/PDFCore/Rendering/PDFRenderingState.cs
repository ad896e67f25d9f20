/*
 * Holds text-related rendering settings as public fields, with horizontal scaling starting at 100
 * and font size and heights at 1. newCopy gives an independent duplicate, so a saved state does
 * not change when the working one is edited.
 */
using PDFCore.Imaging;

namespace PDFCore.Rendering
{
    class PDFRenderingState
    {
        public bool clearclippingtext = false;
        public bool horizontalmode = true;
        public double Tr = 0; //text rendering mode
        public double Tc = 0; //character spacing
        public double Tw = 0; //word spacing
        public double Th = 100; //hoizontal scaling
        public double Tl = 0; //text leading
        public double Ts = 0; //text rise
        public double Tfs = 1; //text font size
        public double FontHeight = 1;
        public double FontHeightD = 1;
        public int charcount=0;
        public double spacewidth=-1;
        /// <summary>
        /// Each field is copied by value. All fields are value types, so the copy shares nothing
        /// with the original.
        /// </summary>
        public PDFRenderingState newCopy()
        {
            PDFRenderingState a = new PDFRenderingState();
            a.clearclippingtext = clearclippingtext;
            a.horizontalmode = horizontalmode;
            a.FontHeightD = FontHeightD*1;
            a.Tr = Tr * 1;
            a.Tc = Tc * 1;
            a.Tw = Tw * 1;
            a.Th = Th * 1;
            a.Tl = Tl * 1;
            a.Ts = Ts * 1;
            a.Tfs = Tfs * 1;
            a.FontHeight = FontHeight * 1;
            a.charcount = charcount;
            a.spacewidth = spacewidth * 1;
            return a;
        }
    }
}
