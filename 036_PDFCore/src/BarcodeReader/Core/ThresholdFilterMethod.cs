/*
 * Eleven threshold filter choices; WholeImage is set to zero, so default(ThresholdFilterMethod) is
 * WholeImage and the others follow in order.
 */
namespace BarcodeReader.Core
{
    using Bytescout.BarCodeReader;

    internal enum ThresholdFilterMethod
    {
        WholeImage = 0,
        Block,
        BlockOld,
        BlockSmoothed,
        BlockMedian,
        BlockGrid,
        Threshold,
        None,
        Rotated,
        Enhancing,
        ThresholdEx,
    }
}
