/*
 * Lets a component report whether it can be run in parallel.
 */
namespace BarcodeReader.Core
{
    internal interface IParallelSupporting
    {
        bool IsParallelSupported { get; }
    }
}
