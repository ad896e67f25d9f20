/*
 * Ratio test for the scaled quadrangle detector. A pair matches only when the first segment is the
 * shorter one and the short-to-long ratio lies strictly between 0.5 and 0.8.
 */
using System.Drawing.Imaging;



internal class ShortRatioMatcher : ScaledShapeDetector
    {
        public override ShapeKind GetShapeKind()
        {
            return ShapeKind.Quadrangle;
        }

        protected override bool IsRatioMatch(Segment a, Segment b)
        {
            float c = a.Length;
            float d = b.Length;

            if (c < d)
            {
                // Example: lengths 60 and 100 give 0.6, a match; lengths 40 and 100 give 0.4,
                // which is rejected.
                float e = c/d;
                if (e > 0.5f)
                {
                    return e < 0.8f;
                }
            }


            return false;
        }
    }
