using System.Windows.Media;
using System.Windows;
using System.Drawing.Text;

namespace Bytescout.BarCode.WPF
{
    /// <summary>
    /// Represents GDI+ logical font
    /// </summary>
    public class BarcodeFont
    {
        FontStyle fontStyle = FontStyles.Normal;
        /// <summary>
        /// Gets or sets style of a font
        /// </summary>
        public FontStyle FontStyle
        {
            get { return fontStyle; }
            set { fontStyle = value; }
        }

        double fontSize = 12;
        /// <summary>
        /// Gets or sets size of a font
        /// </summary>
        public double FontSize
        {
            get { return fontSize; }
            set { fontSize = value; }
        }

        FontStretch fontStretch = FontStretches.Normal;
        /// <summary>
        /// Gets stretch of a font (Normal, Condensed, or Extended). 
        /// </summary>
        public FontStretch FontStretch
        {
            get { return fontStretch; }
            set { fontStretch = value; }
        }

        FontWeight fontWeight = FontWeights.Normal;
        /// <summary>
        /// Gets or sets weight of a font
        /// </summary>
        public FontWeight FontWeight
        {
            get { return fontWeight; }
            set { fontWeight = value; }
        }

        FontFamily fontFamily = new FontFamily("Arial");
        /// <summary>
        /// Gets a font family.
        /// </summary>
        public FontFamily FontFamily
        {
            get { return fontFamily; }
            set { fontFamily = value; }
        }

        public BarcodeFont()
        {
        }


        // Provide conversions


        internal static System.Drawing.Font ToDrawingFont(BarcodeFont x)
        { 
            return null;
        }

        internal static BarcodeFont FromDrawingFont(System.Drawing.Font x)
        {
            return null;
        }
    }
}
