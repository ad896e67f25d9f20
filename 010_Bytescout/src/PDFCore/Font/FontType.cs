/*
 * Internal enum of font kinds numbered from 0: Type0 is 0 and CIDFontType2 is 7.
 */
namespace PDFCore.Font
{
    internal enum FontType
    {
        Type0,
        Type1,
        MMType1,
        Type3,
        TrueType,
        Type1C,
        CIDFontType0,
        CIDFontType2
    }
}
