/*
 * Builds a four-corner MaxiCode region from six pattern points. Points arrive one at a time
 * through Add, which also sums their quality. ScanRegion needs all six and treats the opposite
 * pairs (0,3), (1,4) and (2,5) as three axes, each split into 12 steps. Starting from point 0 or
 * 3, it walks 16 steps along these axes with Track. At each step, Track snaps to the nearby spot
 * whose seven sampled modules score highest in GetQuality.
 */
namespace BarcodeReader.Core.MaxiCode
{
    using System;
    using BarcodeReader.Core.Common;

    /// <summary>
    /// Six aligned pattern points together with their accumulated quality.
    /// </summary>
    class MaxiCodeAlignedPatterns
    {
        /// <summary>
        /// Sum of the q values passed to Add.
        /// </summary>
        public float quality;
        public MyPointF[] points;
        /// <summary>
        /// Points are stored in call order, so a seventh Add call throws IndexOutOfRangeException.
        /// </summary>
        int n;  // the number of points added so far

        public MaxiCodeAlignedPatterns()
        {
            this.quality = 0f;
            this.points = new MyPointF[6];
            this.n = 0;
        }

        /// <summary>
        /// The centre comes first, then the eight neighbours. Track scales each offset by W * k
        /// before trying it.
        /// </summary>
        static MyVectorF[] offsets =
        {
            new MyVectorF(0, 0),
            new MyVectorF(1, 0),
            new MyVectorF(1, 1),
            new MyVectorF(0, 1),
            new MyVectorF(-1,1),
            new MyVectorF(-1,0),
            new MyVectorF(-1,-1),
            new MyVectorF(0, -1),
            new MyVectorF(1,-1),
        };

        public void Add(float q, MyPointF p)
        {
            this.quality += q;
            this.points[n++] = p;
        }

        public BarCodeRegion ScanRegion(ImageScaner scan, float trackCoef)
        {

            // One twelfth of the span from point 3 to point 0. For example, points at (124,100)
            // and (100,100) give dX = (2,0) and W = 2.
            MyVectorF dX = (this.points[0] - this.points[3]) / 12;
            // Perpendicular to dX and scaled by about 1.155, so a dX of length 3 gives a dY of
            // length about 3.46.
            MyVectorF dY = dX.Perpendicular * (2 / (float)Math.Sqrt(3f));

            MyVectorF dV = (this.points[1] - this.points[4]) / 12;
            MyVectorF dV2 = (this.points[2] - this.points[5]) / 12;

            float W = dX.Length;

            MyPointF point_top_right = this.points[0], point_bottom_right = this.points[3];
            MyPointF point_top_left = this.points[0], point_bottom_left = this.points[3];

            // Top corners start from point 0 and bottom corners from point 3. The left corners
            // walk along the negated diagonal axes.
            if (!this.Track(scan ,ref point_top_right, dV, dX, dV, dV2, W, 16, trackCoef))// top-right
                point_top_right = this.points[0] + dV * 16f;

            if (!this.Track(scan, ref point_bottom_right, dV2, dX, dV, dV2, W, 16, trackCoef))// bot-right
                point_bottom_right = this.points[3] + dV2 * 16f;

            if (!this.Track(scan, ref point_top_left, -dV2, dX, dV, dV2, W, 16, trackCoef))// top-left
                point_top_left = this.points[0] - dV2 * 16f;

            if (!this.Track(scan, ref point_bottom_left, -dV, dX, dV, dV2, W, 16, trackCoef))// bot-left
                point_bottom_left = this.points[3] - dV * 16f;

            // Grows the tracked corners outward by half a dY on each side. Along dX, the bottom
            // corners shift back half a module and the top corners shift forward 1.5 modules.
            return new BarCodeRegion(
                point_bottom_left - dX * 0.5f - dY * 0.5f,
                point_top_left + dX * 1.5f - dY * 0.5f,
                point_bottom_right - dX * 0.5f + dY * 0.5f,
                point_top_right + dX * 1.5f + dY * 0.5f);
        }

        // track along direction vd, snapping each step to the best nearby module position
        public bool Track(ImageScaner scan, ref MyPointF p, MyVectorF vd, MyVectorF vd0, MyVectorF vd60, MyVectorF vd120, float W, int nModules, float k)
        {
            for (int i = 0; i < nModules; i++)
            {
                // step
                p = p + vd;

                float bestQuality = 0f;
                MyVectorF bestOffset = offsets[0];

                // With W = 2 and k = 0.25, each candidate lies 0.5 units from the stepped point
                // along a grid direction.
                foreach (MyVectorF offset in offsets)
                {
                    float quality = this.GetQuality(scan, p + offset * (W * k), W, vd0, vd60, vd120);

                    // The comparison is strict, so ties keep the earlier offset and the centre
                    // wins when nothing beats it. If every score is zero, bestOffset stays the
                    // zero vector and p does not move.
                    if (quality > bestQuality)
                    {
                        bestQuality = quality;
                        bestOffset = offset * (W * k);
                    }
                }

                // The snap is applied before the next step, so corrections carry forward along the
                // whole walk.
                p += bestOffset;
            }

            return true;
        }

        /// <summary>
        /// Get quality data;
        /// </summary>
        /// <param name="scan">scaner</param>
        /// <param name="p">base pixel</param>
        /// <param name="W">width of a cell</param>
        /// <param name="vd0">first of the three neighbour directions</param>
        /// <param name="vd60">second of the three neighbour directions</param>
        /// <param name="vd120">third of the three neighbour directions</param>
        /// <returns>sum of squared contrast of the module and its six neighbours</returns>
        private float GetQuality(ImageScaner scan, MyPointF p, float W, MyVectorF vd0, MyVectorF vd60, MyVectorF vd120)
        {
            // Mirrors dark levels around 0.5, so 0.2 and 0.8 both score 0.8. Mid-grey samples give
            // the smallest values.
            var l0 = scan.getModuleGrayLevel(p, W);
            if (l0 < 0.5f)
                l0 = 1f - l0;


            var l1 = scan.getModuleGrayLevel(p + vd0, W);
            if (l1 < 0.5f)
                l1 = 1f - l1;
            var l2 = scan.getModuleGrayLevel(p + vd60, W);
            if (l2 < 0.5f)
                l2 = 1f - l2;
            var l3 = scan.getModuleGrayLevel(p + vd120, W);
            if (l3 < 0.5f)
                l3 = 1f - l3;

            var l1n = scan.getModuleGrayLevel(p - vd0, W);
            if (l1n < 0.5f)
                l1n = 1f - l1n;
            var l2n = scan.getModuleGrayLevel(p - vd60, W);
            if (l2n < 0.5f)
                l2n = 1f - l2n;
            var l3n = scan.getModuleGrayLevel(p - vd120, W);
            if (l3n < 0.5f)
                l3n = 1f - l3n;

            // Seven squared terms. If the levels lie in 0..1, the sum ranges from 1.75 (all
            // mid-grey) to 7 (all pure black or white).
            return l0 * l0 + l1 * l1 + l2 * l2 + l3 * l3 + l1n * l1n + l2n * l2n + l3n * l3n;
        }

    }

}
