/*
 * Holds inclusive-looking minimum and maximum bounds for each colour channel. The constructor sets
 * red and green to 100–200 and both blue bounds to 0.
 */
namespace Bytescout.BarCodeReader.Internal.Almerix.Finder2
{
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
            minRed = 100;
            maxRed = 200;

            minGreen = 100;
            maxGreen = 200;

            minBlue = 0;
            maxBlue = 0;
        }
    }
}
