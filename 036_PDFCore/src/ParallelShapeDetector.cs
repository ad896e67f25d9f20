/*
 * Quadrangle detector for segment pairs of similar length. A pair is compatible when its lengths
 * are close within a seventh of b's length. To build the polygon, it searches from each segment's
 * start for a mostly dark parallel side at distances from 0.7 to 1.3 times the longer length. It
 * then intersects the four side lines through BuildQuad. If either search fails, it returns null.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;


internal class ParallelShapeDetector : ShapeDetectorBase
{
        public override ShapeKind GetShapeKind()
        {
            return ShapeKind.Quadrangle;
        }

        protected override bool AreCompatible(Segment a, Segment b)
        {
            return FloatMath.AreClose(a.Length, b.Length, b.Length/7);
        }

        protected override Point[] BuildPolygon(Segment a, Segment b)
        {
            float c = a.Length;
            float d = b.Length;

            float e =  c > d ? c : d;
            Vector f = (Vector) ((GridPoint) a.End - (GridPoint) a.Start);
            Vector g = (Vector) ((GridPoint) b.End - (GridPoint) b.Start);
            f = f.Unit;
            g = g.Unit;
            FloatPoint i, k;
            if (this.TryFindCorners((GridPoint) a.Start, e, e*0.7f, e*1.3f, f, g, out i, out k))
            {
                FloatPoint n, o;
                if (this.TryFindCorners((GridPoint) b.Start, e, e*0.7f, e*1.3f, g, -f, out n, out o))
                {
                    return this.BuildQuad((FloatPoint) a.Start, (FloatPoint) a.End, i, k, (FloatPoint) b.Start, (FloatPoint) b.End, n, o);
                }
            }


            return null;
        }
    }
