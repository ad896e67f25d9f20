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
            System.Drawing.FontStyle style = System.Drawing.FontStyle.Regular;
            if (x.FontWeight.ToOpenTypeWeight() >= FontWeights.Bold.ToOpenTypeWeight())
                style |= System.Drawing.FontStyle.Bold;
            if (x.FontStyle != FontStyles.Normal)
                style |= System.Drawing.FontStyle.Italic;
            // WPF sizes are in 1/96 inch, GDI+ sizes here in points
            return new System.Drawing.Font(x.FontFamily.Source, (float)(x.FontSize * 72 / 96), style, System.Drawing.GraphicsUnit.Point);
        }

        internal static BarcodeFont FromDrawingFont(System.Drawing.Font x)
        {
            BarcodeFont font = new BarcodeFont();
            font.FontFamily = new FontFamily(x.FontFamily.Name);
            font.FontSize = x.SizeInPoints * 96 / 72;
            font.FontWeight = x.Bold ? FontWeights.Bold : FontWeights.Normal;
            font.FontStyle = x.Italic ? FontStyles.Italic : FontStyles.Normal;
            return font;
        }
    }
}
