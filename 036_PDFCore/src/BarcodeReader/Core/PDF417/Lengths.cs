/*
 * Records the lengths of eight alternating runs of samples, starting with a black run, and turns
 * them into sums of neighbouring runs. Samples go through AddModule, then Finish must succeed
 * before ToE is read.
 */
namespace BarcodeReader.Core.PDF417
{
    internal class Lengths
    {
        /// <summary>
        /// Closed run lengths in order of arrival; entry 7 is written only by Finish.
        /// </summary>
        public int[] lengths;
        public int nBlock;
        public bool processingBlack;
        public int n;
        public float blackLevel;
        public float whiteLevel;

        public Lengths(float blackLevel, float whiteLevel)
        {
            lengths = new int[8];
            processingBlack = true;
            n = 1;

            this.blackLevel = blackLevel;
            this.whiteLevel = whiteLevel;
        }

        public Lengths(Lengths l)
        {
            // Only the array reference is copied, so this object and the source write into the
            // same run lengths.
            lengths = l.lengths;
            nBlock = l.nBlock;
            processingBlack = l.processingBlack;
            n = l.n;
            blackLevel = l.blackLevel;
            whiteLevel = l.whiteLevel;
        }

        /// <summary>
        /// In the black state a sample below blackLevel closes the run, and in the white state a
        /// sample above whiteLevel does. That sample starts the next run with n = 1. After eight
        /// runs, samples are ignored.
        /// </summary>
        public void AddModule(float g)
        {
            if (nBlock < 8)
            {
                if ((g < blackLevel && processingBlack)
                    || (g > whiteLevel && !processingBlack))
                {
                    lengths[nBlock++] = n;
                    n = 1;
                    processingBlack = !processingBlack;
                    return;
                }

                n++;
            }
        }

        /// <summary>
        /// Succeeds only with exactly seven closed runs; the open run becomes the eighth.
        /// </summary>
        public bool Finish()
        {
            if (nBlock != 7)
            {
                return false;
            }

            lengths[7] = n;
            return true;
        }

        public int[] ToE()
        {
            int[] array = new int[8];

            for (int i = 0; i < 8; i++)
            {
                // Cyclic pair sums: lengths {2,1,1,1,1,1,1,2} give {3,2,2,2,2,2,3,4}.
                array[i] = lengths[i] + lengths[(i + 1) % 8];
            }

            return array;
        }
    }
}
