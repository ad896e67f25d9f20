/*
 * Signature of a QR data decoder that reads a bit stream; index is passed by ref so the callee can
 * move it.
 */
namespace BarcodeReader.Core.QR
{
    using System.Collections;

    using BarcodeReader.Core.Common;

    internal delegate ABarCodeData Decoder(int version, BitArray dataStream, ref int index);
}
