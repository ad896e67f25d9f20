namespace BarcodeReader.Core.QR
{
    /// <summary>
    /// DetectionOnly follows H, so L through H keep the values 0 to 3.
    /// </summary>
    internal enum ErrorCorrectionLevel
    { //  L (7%),  M (15%), Q (25%), H (30%).
        L, M, Q, H, DetectionOnly
    }
}
