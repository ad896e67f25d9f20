/*
 * Holds minimum and maximum integer bounds for the red, green and blue channels as public fields,
 * with defaults set by the constructor.
 */
namespace Bytescout.BarCodeReader.Internal.Barcelona.Datamatrix
{
    /// <summary>
    /// Класс используемый при работе алгоритмов распознавания штрих кодов
    /// </summary>
    public class ThresholdSettings
    {
        public int minRed;
        public int maxRed;
        public int minGreen;
        public int maxGreen;
        public int minBlue;
        public int maxBlue;

        public ThresholdSettings()
        {
            // Red and green default to the range 100 to 200, while blue's minimum and maximum both
            // start at 0.
            maxRed = 200;
            minRed = 100;
            maxGreen = 200;
            minGreen = 100;
            maxBlue = 0;
            minBlue = 0;
        }
    }
}
