/*
 * Implementers turn a grid of boolean samples into a string and report an out confidence.
 */
namespace BarcodeReader.Core.Common
{
    internal interface IDecoderAscDescBars
    {
        string Decode(bool[][] samples, out float confidence);
    }
}
