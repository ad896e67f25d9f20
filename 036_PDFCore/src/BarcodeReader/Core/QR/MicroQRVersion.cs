/*
 * Micro QR versions start at 41, so M1 through M4 take the values 41 to 44.
 */
namespace BarcodeReader.Core.QR
{
    internal enum MicroQRVersion
    {
        M1 = 41,
        M2,
        M3,
        M4
    }
}
