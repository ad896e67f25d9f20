using System;

namespace Bytescout.BarCodeReader
{
    /// <summary>
    /// Combine members with |. Bits 0x00000001 through 0x00800000 are all used, so a new member
    /// needs a higher bit. Values do not follow declaration order: PDF417 through Aztec sit at
    /// 0x800 to 0x4000, between Codabar and TriopticCode39. FindGS1DataBar is 0x3E0000, FindAll1D
    /// is 0x3E867F, FindAll2D is 0xC07800 and FindAll is 0xFEFE7F. FindEAN2, FindEAN5 and
    /// FindPatchCode are in none of the composites, so FindAll does not select them and they must
    /// be OR-ed in explicitly. FindMICR belongs to FindAll2D.
    /// </summary>
    [Flags]
    public enum SymbologyFilter : int
    {
        /// <summary>
        /// Do not find any symbology
        /// </summary>
        FindNone = 0,
        /// <summary>
        /// Find EAN8 symbology
        /// </summary>
        FindEAN8 = 0x00000001,
        /// <summary>
        /// Find EAN13 symbology
        /// </summary>
        FindEAN13 = 0x00000002,
        /// <summary>
        /// Find UPCE symbology
        /// </summary>
        FindUPCE = 0x00000004,
        /// <summary>
        /// Find UPCA symbology
        /// </summary>
        FindUPCA = 0x00000008,
        /// <summary>
        /// Find Interleaved 2OF5 symbology
        /// </summary>
        FindInterleaved2of5 = 0x00000010,
        /// <summary>
        /// Find Code39 symbology
        /// </summary>
        FindCode39 = 0x00000020,
        /// <summary>
        /// Find Code128 symbology
        /// </summary>
        FindCode128 = 0x00000040,
        /// <summary>
        /// Find EAN2 symbology
        /// </summary>
        FindEAN2 = 0x00000080,
        /// <summary>
        /// Find EAN5 symbology
        /// </summary>
        FindEAN5 = 0x00000100,
        /// <summary>
        /// Find GS1 symbology
        /// </summary>
        FindGS1 = 0x00000200,
        /// <summary>
        /// Find Codabar symbologies
        /// </summary>
        FindCodabar = 0x00000400,
        /// <summary>
        /// Find Triopticode39 symbology
        /// </summary>
        FindTriopticCode39 = 0x00008000,
        /// <summary>
        /// Find PatchCode symbology
        /// </summary>
        FindPatchCode = 0x00010000,
        /// <summary>
        /// Find GS1 DataBar  (Omnidirectional) symbology
        /// </summary>
        FindGS1DataBarOmnidirectional = 0x00020000,
        /// <summary>
        /// Find GS1 DataBar  (Expanded) symbology
        /// </summary>
        FindGS1DataBarExpanded = 0x00040000,
        /// <summary>
        /// Find GS1 DataBar  (Limited) symbology
        /// </summary>
        FindGS1DataBarLimited = 0x00080000,
        /// <summary>
        /// Find GS1 DataBar  (Stacked) symbology
        /// </summary>
        FindGS1DataBarStacked = 0x00100000,
        /// <summary>
        /// Find GS1 DataBar  (Expanded  Stacked) symbology
        /// </summary>
        FindGS1DataBarExpandedStacked = 0x00200000,
        /// <summary>
        /// Finds all GS1 DataBar symbologies(Omnidirectional, Expanded, Limited, Stacked, Expanded stacked)
        /// </summary>
        FindGS1DataBar = (FindGS1DataBarOmnidirectional | FindGS1DataBarExpanded | FindGS1DataBarLimited | FindGS1DataBarStacked | FindGS1DataBarExpandedStacked),
        /// <summary>
        /// Find PDF417 symbologyl
        /// </summary>
        FindPDF417 = 0x00000800,
        /// <summary>
        /// Find DataMatrix symbology
        /// </summary>
        FindDataMatrix = 0x00001000,
        /// <summary>
        /// Find QRCode symbology
        /// </summary>
        FindQRCode = 0x00002000,
        /// <summary>
        /// Find Aztec symbology
        /// </summary>
        FindAztec = 0x00004000,
        /// <summary>
        /// Find MaxiCode symbology
        /// </summary>
        FindMaxiCode = 0x00400000,
        /// <summary>
        /// Find MICR symbology
        /// </summary>
        FindMICR = 0x00800000,
        /// <summary>
        /// Finds all One-Dimension symbologies
        /// </summary>
        FindAll1D = FindEAN8 | FindEAN13 | FindUPCE | FindUPCA | FindInterleaved2of5 | FindCode39 | FindCode128 | FindGS1 | FindCodabar | FindTriopticCode39 | FindGS1DataBar,
        /// <summary>
        /// Find all Two-Dimension symbologies
        /// </summary>
        FindAll2D = FindPDF417 | FindDataMatrix | FindQRCode | FindAztec | FindMaxiCode | FindMICR,
        /// <summary>
        /// Finds all all symbologies
        /// </summary>
        FindAll = FindAll1D | FindAll2D
    }
}
