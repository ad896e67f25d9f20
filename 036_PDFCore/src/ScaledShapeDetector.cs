/*
 * Quadrangle detector for pairs in which one segment lies near angle zero, meaning its cosine is
 * within 0.1 of 1. That segment is passed first to IsRatioMatch, which subclasses override; the
 * base version rejects every pair. BuildPolygon looks for the side opposite each segment at 0.8 to
 * 1.2 times the other segment's length and intersects the four side lines.
 */
using System;
using System.Diagnostics.SymbolStore;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.CompilerServices;

internal class ScaledShapeDetector:ShapeDetectorBase
    {
        public override ShapeKind GetShapeKind()
        {
            return ShapeKind.Quadrangle;
        }

        protected override bool AreCompatible(Segment a, Segment b)
        {
            // Only the first qualifying segment is used as the reference. If a qualifies, b is
            // never tried in that role, even if the ratio test fails.
            bool c = FloatMath.AreClose((float)(Math.Cos(a.Angle)), 1, 0.1f);
            if (c)
            {
                return this.IsRatioMatch(a, b);
            }
            else
            {
                if (FloatMath.AreClose((float)(Math.Cos(b.Angle)), 1, 0.1f))
                {
                    return this.IsRatioMatch(b, a);
                }
            }


            return false;
        }

        protected virtual bool IsRatioMatch(Segment a, Segment b)
        {
            return false;
        }

        protected override Point[] BuildPolygon(Segment a, Segment b)
        {
            float c = a.Length;
            float d = b.Length;

            Vector g = (Vector) ((GridPoint) a.End - (GridPoint) a.Start);
            Vector h = (Vector) ((GridPoint) b.End - (GridPoint) b.Start);
            g = g.Unit;
            h = h.Unit;
            FloatPoint i, k;
            // The side opposite a is sought from a's start, stepping along b's direction. The
            // second search starts at b's start and steps along -g.
            if (this.TryFindCorners((GridPoint) a.Start, c, d*0.8f, d*1.2f, g, h, out i, out k))
            {
                FloatPoint n, o;
                if (this.TryFindCorners((GridPoint) b.Start, d, c*0.8f, c*1.2f, h, -g, out n, out o))
                {
                    return this.BuildQuad((FloatPoint) a.Start, (FloatPoint) a.End, i, k, (FloatPoint) b.Start, (FloatPoint) b.End, n, o);
                }
            }


            return null;
        }
    }
