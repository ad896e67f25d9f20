/*
 * Declares four values, Even, Odd, Last and None, in that order.
 */
namespace BarcodeReader.Core.GS1DataBar
{
    internal enum MinBars
    {
        Even,
        Odd,
        Last,
        None,
    }
}
