/*
 * Chooses whether 1D thresholding uses the whole image or works block by block.
 */
namespace Bytescout.BarCodeReader
{
    public enum OneDThresholdFilterMethod
    {
        WholeImage,
        Block
    }
}
