/*
 * Chooses whether 2D thresholding is adaptive or uses Otsu's global method.
 */
namespace Bytescout.BarCodeReader
{
    public enum TwoDThresholdFilterMethod
    {
        Adaptive,
        OTSU
    }
}
