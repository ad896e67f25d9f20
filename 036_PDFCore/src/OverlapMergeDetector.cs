/*
 * Builds wider regions from the pairs that the primary region detector reports. For each pair it
 * walks along the line between the pair's two points, and at each step it sends a perpendicular
 * probe through a dark run and then a light gap, recording how far the probe got. Consecutive
 * steps whose probe length reaches MinRunLength form a band. Each band becomes a four-corner
 * outline whose depth is the smallest probe length inside it. A band that lies end to end with an
 * earlier outline, with mostly light pixels between them, absorbs that outline. Outlines shorter
 * than minSteps are dropped at the end.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Collections;
using System.Drawing.Drawing2D;


internal class OverlapMergeDetector : PrimaryRegionDetector
    {
        /// <summary>
        /// A step belongs to a band only if its probe covered at least this many pixels; a shorter
        /// probe ends the band.
        /// </summary>
        private int minRun = 20;
        /// <summary>
        /// Cap on the total probe length in the light-gap phase, and the starting depth of a band
        /// before the minimum over its interior is taken.
        /// </summary>
        private int maxGap = 40;

        public int MinRunLength
        {
            set { minRun = value; }
            get { return minRun; }
        }

        public int MaxGapLength
        {
            set { maxGap = value; }
            get { return maxGap; }
        }

        public override ShapeKind GetShapeKind()
        {
                return ShapeKind.MergedRegion;
        }

        /// <summary>
        /// Results built by TraceRun over all base regions. TraceRun also reads and removes earlier
        /// entries, so the list is recreated before the first call.
        /// </summary>
        private ArrayList merged;

        protected override ContourResult[] BuildRegions()
        {
                // The base call also creates this.mask, which TraceRun and IsMostlyClear read, so
                // it must run first.
                ContourResult[] found=base.BuildRegions();
                this.merged=new ArrayList();
                for (int b = 0; b < found.Length; b++)
                {
                    ContourResult region = found[b];

                    this.TraceRun((GridPoint) region.Points[0], (GridPoint) region.Points[1]);
                }

                // Walks backwards so that RemoveAt does not shift entries that have not been
                // visited yet. Length is measured from corner 0 to corner 1, along the traced
                // direction.
                int c = this.merged.Count - 1;

                while (c >= 0)
                {
                    ContourResult d = (ContourResult) this.merged[c];
                    GridPoint first = (GridPoint) d.Points[0], second = (GridPoint) d.Points[1];
                    int length = (int) Math.Round((second - first).Length);
                    if (length < this.minSteps)
                    {
                        this.merged.RemoveAt(c);
                    }
                    c--;
                }


                return (ContourResult[]) this.merged.ToArray(typeof(ContourResult));
        }

        /// <summary>
        /// Splits the trace from a to b into bands of long probes and adds one outline per band to
        /// merged, absorbing adjacent earlier outlines.
        /// </summary>
        private void TraceRun(GridPoint a, GridPoint b)
        {
            Vector c = (Vector) (b - a);
            // d is perpendicular to the trace. The across walker is created once and moved to each
            // trace step by Reset.
            Vector d = c.Perpendicular;
            LineWalker across =  new LineWalker((FloatPoint) a, d);

            LineWalker along = new LineWalker(a, b);
            GridPoint[] starts = new GridPoint[along.Count + 1];
            int[] lengths = new int[along.Count + 1];
            int o = 0;
            while (!along.IsDone())
            {
                int p = 0;
                starts[o] = along.Current;

                // Advancing once makes the probe start one pixel off the trace line.
                across.Reset(along.Current);
                across.Advance();

                // First phase: follow dark pixels, at most minSteps of them. The probe stops early
                // if it leaves the mask.
                while (this.mask.Contains(across.Current) && this.mask.IsDark(across.Current) && p < this.minSteps)
                {
                    across.Advance();
                    p++;
                }

                // Second phase: continue through light pixels while the running count p stays
                // below maxGap, so p never exceeds maxGap.
                while (this.mask.Contains(across.Current) && !this.mask.IsDark(across.Current) && p < this.maxGap)
                {
                    across.Advance();
                    p++;
                }

                lengths[o] = p;

                along.Advance();
                
                o++;
            }


            // q is the first step of the current band, s is its depth and t is the scan index. t
            // runs one past the end so that the last band is closed too.
            int q = 0, s = this.maxGap, t = 0;
            while (t <= lengths.Length)
            {
                if (t == lengths.Length || lengths[t] < this.minRun)
                {
                    if (t > q)
                    {
                        s = this.maxGap;
                        // The depth is the minimum probe length over the band's interior, skipping
                        // minSteps steps at each end. If the band has no interior, s stays at
                        // maxGap. Example: with q=0, t=20 and minSteps=5, steps 5 to 14 are
                        // examined.
                        for (int y = q + this.minSteps; y < t - this.minSteps; y++)
                        {
                            if (s > lengths[y])
                            {
                                s = lengths[y];
                            }
                        }

                        // Offset from the trace side to the far side of the band. The corners run
                        // start, end, end shifted, start shifted.
                        Direction v = (Direction) (d*s);

                        GridPoint[] w = new GridPoint[]
                            {
                                starts[q], starts[t - 1], starts[t - 1] + v, starts[q] + v
                            };

                        // Scans earlier outlines from the end so that removals are safe. The loop
                        // continues with the updated corners, so one pass can absorb outlines on
                        // both ends.
                        for (int z = this.merged.Count - 1; z >= 0; z--)
                        {
                            ContourResult existing = (ContourResult) this.merged[z];
                            GridPoint first = (GridPoint) existing.Points[0], second = (GridPoint) existing.Points[1], third = (GridPoint) existing.Points[2];
                            // The earlier outline ends within minSteps of this band's start and
                            // the strip between them is mostly light, so this band takes over its
                            // start corner.
                            if ((int) (w[0] - second).Length < this.minSteps && this.IsMostlyClear(w[0], second, d, s))
                            {
                                // The merged depth is the smaller of the two depths. For an
                                // earlier outline, its depth is the length of its side from corner
                                // 1 to corner 2.
                                float height = (third - second).Length;
                                float limited = s > height ? height : s;
                                v = (Direction) (d*limited);
                                s = (int) limited;
                                w[0] = (GridPoint) existing.Points[0];
                                w[2] = w[1] + v;
                                w[3] = w[0] + v;
                                this.merged.RemoveAt(z);
                            }
                            else if ((int) (w[1] - first).Length < this.minSteps && this.IsMostlyClear(w[1], first, d, s))
                            {
                                float height = (third - second).Length;
                                float limited = s > height ? height : s;
                                v = (Direction) (d*limited);
                                s = (int) limited;
                                w[1] = (GridPoint) existing.Points[1];
                                w[2] = w[1] + v;
                                w[3] = w[0] + v;
                                this.merged.RemoveAt(z);
                            }
                        }

                        ContourResult result = new ContourResult();
                        result.Kind = ShapeKind.MergedRegion;
                        result.Label=StringTable.Get("",59879);
                        // Repeating corner 0 as the fifth point closes the outline. The bounds are
                        // taken from the path of these points.
                        result.Points = new Point[] {(Point) w[0], (Point) w[1], (Point) w[2], (Point) w[3], (Point) w[0]};
                        result.Color = Color.Blue;
                        byte[] types = new byte[]
                            {
                                (byte) PathPointType.Start, (byte) (PathPointType.Start | PathPointType.Line),
                                (byte) (PathPointType.Start | PathPointType.Line),
                                (byte) (PathPointType.Start | PathPointType.Line),
                                (byte) (PathPointType.Start | PathPointType.Line)
                            };
                        GraphicsPath path = new GraphicsPath(result.Points, types);
                        result.Bounds = Rectangle.Round(path.GetBounds());
                        this.merged.Add(result);
                    }
                    // The next band starts after the step that broke this one.
                    q = t + 1;
                }

                t++;
            }
        }

        /// <summary>
        /// Counts the dark pixels in the strip swept by walking from a to b and probing d pixels
        /// along c at each step. It returns true when that count is below d/2, a threshold set only
        /// by the depth and not by the strip's length.
        /// </summary>
        private bool IsMostlyClear(GridPoint a, GridPoint b, Vector c, int d)
        {
            int dark = 0;
            LineWalker along = new LineWalker(a, b);
            LineWalker across = new LineWalker((FloatPoint) along.Current, c);
            while (!along.IsDone())
            {
                across.Reset(along.Current);
                for (int i = 0; i < d; i++)
                {
                    if (this.mask.IsDark(across.Current))
                    {
                        dark++;
                    }

                    across.Advance();
                }

                along.Advance();
            }

            return dark < d/2;
        }
    }
