/*
 * Six data formats for Data Matrix symbols of the NonECC200 kind.
 */
namespace BarcodeReader.Core.Datamatrix
{
    internal enum NonECC200DataFormat
    {
        Base11,
        Base27,
        Base41,
        Base37,
        ASCII,
        Base256,
    }
}
