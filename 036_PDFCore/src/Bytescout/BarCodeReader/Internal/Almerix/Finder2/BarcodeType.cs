/*
 * Tags the family of barcode found. OneD, PDF417, Datamatrix, Aztec and QRCode each use their own
 * bit (1, 2, 0x4, 0x8, 0x10), so DMQRAztec's sum equals their bitwise OR: 0x4 + 0x8 + 0x10 = 0x1C.
 */
namespace Bytescout.BarCodeReader.Internal.Almerix.Finder2
{
    public enum BarcodeType
    {
        Unknown = 0,
        OneD = 1,
        PDF417 = 2,
        Datamatrix = 0x4,
        Aztec = 0x8,
        QRCode = 0x10,
        DMQRAztec = Datamatrix + Aztec + QRCode,
    }
}
