/*
 * Finds edge segments in a binary image and pairs them into corner candidates that are handed to a
 * detector. Trace sets length limits from the image size, then ExtractStrokes slides a three-line
 * window down the rows and then across the columns. In each window ScanSegments grows pending
 * segments from gradient crossings and files finished ones by length in segmentsByLength.
 * BuildResults pairs near-perpendicular segments whose ends are close, ConnectSegments intersects
 * lines traced from both to build a parallelogram, and TryAddSpan asks the sampler to detect a
 * shape in it, collecting hits in strokes. Reset must run before a scan because all these
 * collections are shared instance state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

internal class ContourTracer2 {

    /** Number of offset steps probed for each span */
    public int MaxProbeSteps {
        set { maxProbeSteps = value; }
        get { return maxProbeSteps; }
    }

    /** Probe offset as a fraction of the span side length */
    public float SpacingRatio {
        set { spacingRatio = value; }
        get { return spacingRatio; }
    }

    /// <summary>
    /// Counts ConnectSegments calls since the last Reset, including calls that return without
    /// adding a span.
    /// </summary>
    public int ConnectionCount {
        get { return connectionCount; }
    }

    #region Protected Members

    /// <summary>
    /// Only consulted when BuildResults runs with crossCheckIteration false; then at most
    /// MinSegmentCount - 1 segments are taken as first members of a pair, because each later one
    /// breaks out at once.
    /// </summary>
    internal int MinSegmentCount;
    /// <summary>
    /// When true, BuildResults walks the pixels between the chosen ends of a pair and keeps the
    /// pair only if a moderate share of them are marked.
    /// </summary>
    internal bool UseCoverageCheck;
    /// <summary>
    /// Multiplier on the longer segment's length that bounds how close the nearest ends of a pair
    /// must be.
    /// </summary>
    internal double ProximityFactor;

    /// <summary>
    /// Set to the image width by Trace; bounds the column pass.
    /// </summary>
    protected int crossLimit;
    /// <summary>
    /// Set to the image height by Trace; bounds the row pass.
    /// </summary>
    protected int levelLimit;
    /// <summary>
    /// Kept segment lengths must lie strictly between MinStrokeLength and MaxStrokeLength, both
    /// percentages of the shorter image side.
    /// </summary>
    protected int MinStrokeLength;
    protected int MaxStrokeLength;

    protected BinaryImage source;
    protected AztecDetector sampler;

    /// <summary>
    /// Defaults to 0, so unless set TryAddSpan makes a single Detect call on the unshifted corners.
    /// </summary>
    private int maxProbeSteps;
    /// <summary>
    /// With the default, each probe step moves the corners outward by 2.5% of the first side: a 200
    /// pixel side gives 5 pixels per step.
    /// </summary>
    private float spacingRatio = 0.025F;
    private int connectionCount; // connected segment pairs counter
    /**
     * Deadline for work
     */
    internal long deadline;

    /// <summary>
    /// Rebuilt from the source image by Reset; read by the coverage walk and handed to each
    /// IntersectionFinder.
    /// </summary>
    protected Grid occupancy;

    /// <summary>
    /// List of detected edges which are still being extended
    /// </summary>
    internal LinkedList<ContourSegment> pendingSegments;
    /// <summary>
    /// Dictionary where key is edge length, and the value is list of edges of that length
    /// </summary>
    internal Dictionary<int, LinkedList<ContourSegment>> segmentsByLength;

    /// <summary>
    /// The first pair of ends closer than this decides which ends define a pair's meeting point.
    /// </summary>
    internal double SnapDistance = 8;
    /// <summary>
    /// Only a positive value caps the number of candidates; the default -1 leaves it open.
    /// </summary>
    internal int MaxResults = -1;
    /// <summary>
    /// Distance between successive windows in the row and column passes.
    /// </summary>
    protected int Step = 1;
    /// <summary>
    /// Bounds on a partner's length divided by the current segment's length for two segments to be
    /// paired.
    /// </summary>
    protected float MinRatio = 0.6F;
    protected float MaxRatio = 6F;
    /// <summary>
    /// Tolerance passed with 0 to FloatMath.bcab for the cosine between two segments.
    /// </summary>
    protected float AngleEpsilon = 0.15F;
    /// <summary>
    /// Absolute lower bound on kept segment length, applied in addition to MinStrokeLength.
    /// </summary>
    protected int MinimumLength = 20;
    /// <summary>
    /// A new pair is connected only if no candidate here returns true from bcug for its meeting
    /// point.
    /// </summary>
    protected LinkedList<CurveCandidate> strokes;

    /// <returns>true if we exceeded the deadline</returns>
    protected bool IsTimedOut() {
        // A deadline of 0 never times out.
        return deadline != 0 && DateTime.Now.Ticks > deadline;
    }

    #endregion

    #region Public methods

    /// <summary>
    /// Derives stroke length limits as percentages of the shorter image side, then runs both
    /// passes. For a 400x300 image with topRange 10 and bottomRange 90 the side is 300, so kept
    /// segments must be longer than 30 and shorter than 270; the integer division truncates.
    /// </summary>
    public ContourResult[] Trace(BinaryImage image, AztecDetector detector, int topRange, int bottomRange) {
        source = image;
        sampler = detector;

        crossLimit = image.Width;
        levelLimit = image.Height;
        int height = crossLimit >= levelLimit ? levelLimit : crossLimit;

        MinStrokeLength = height * topRange / 100;
        MaxStrokeLength = height * bottomRange / 100;

        return ExtractStrokes();
    }

    /// <summary>
    /// Must run before each scan, since ExtractStrokes needs empty collections and occupancy must
    /// match the current source.
    /// </summary>
    protected void Reset() {
        occupancy = new Grid(source);
        pendingSegments = new LinkedList<ContourSegment>();
        segmentsByLength = new Dictionary<int, LinkedList<ContourSegment>>();
        strokes = new LinkedList<CurveCandidate>();

        connectionCount = 0;
    }

    #endregion

    internal virtual ContourResult[] ExtractStrokes() {
        Reset();

        #region First pass
        // The window holds lines x-2, x-1 and x, and ScanSegments works on the middle one, so the
        // first and last lines only ever serve as neighbours.
        BitRow lowerResult1 = source.GetRow(0);
        BitRow upperResult1 = source.GetRow(1);
        for (int x = 2; x < levelLimit; x += Step) {
            BitRow lastRow = source.GetRow(x);
            ScanSegments(x - 1, lowerResult1, upperResult1, lastRow, true);
            lowerResult1 = upperResult1;
            upperResult1 = lastRow;
        }
        // The deadline is checked only after a whole pass, so a pass in progress is never
        // interrupted.
        if (IsTimedOut()) {
            throw new AbortException();
        }
        #endregion

        #region second pass
        // Same sliding window over columns; horizontal false makes ScanSegments swap its
        // coordinates.
        BitRow lowerResult2 = source.GetColumn(0);
        BitRow upperResult2 = source.GetColumn(1);
        for (int x = 2; x < crossLimit; x += Step) {
            BitRow lastRow = source.GetColumn(x);
            ScanSegments(x - 1, lowerResult2, upperResult2, lastRow, false);
            lowerResult2 = upperResult2;
            upperResult2 = lastRow;
        }

        if (IsTimedOut()) {
            throw new AbortException();
        }
        #endregion
        // Passing true means MinSegmentCount does not limit the pairing.
        return BuildResults(segmentsByLength, true);
    }

    /// <summary>
    /// Pairs segments from length2Pair, longest lengths first, and turns each candidate produced by
    /// ConnectSegments into a ContourResult. Each segment i is tried against partners j of equal or
    /// greater length that pass the length ratio, angle, end proximity and optional coverage tests,
    /// and a pair is connected unless an existing candidate already claims its meeting point.
    /// </summary>
    internal virtual ContourResult[] BuildResults(Dictionary<int, LinkedList<ContourSegment>> length2Pair, bool crossCheckIteration) {
        #region Sorting
        int[] err = new int[length2Pair.Count];
        {
            Dictionary<int, LinkedList<ContourSegment>>.KeyCollection keys = length2Pair.Keys;
            // Sorting ascending and then reversing the same array leaves err in descending length
            // order; idx is only another reference to it.
            keys.CopyTo(err, 0);

            int[] idx = err;

            Array.Sort(idx);
            Array.Reverse(err);
        }

        int numChecked = 0;

        int z = 0;
        for (/* empty */; z < err.Length; z++) {
            // MaxResults is checked at each loop level because each break only leaves its own
            // loop.
            if (MaxResults > 0 && strokes.Count >= MaxResults) {
                break;
            }

            int len = err[z];
            foreach (ContourSegment i in length2Pair[len]) {
                numChecked++;
                if (!crossCheckIteration && numChecked >= MinSegmentCount) {
                    break;
                }

                // start with next set of lengths to the bottom
                for (int x = z; x >= 0; x--) {
                    if (MaxResults > 0 && strokes.Count >= MaxResults) {
                        break;
                    }

                    int checkedLen = err[x];

                    // Because err is descending, x runs from the current length back to the
                    // longest, so checkedLen is never below len and the ratio is at least 1. With
                    // the defaults, a 30 pixel segment pairs with partners up to 180 pixels.
                    float ratio = (float)checkedLen / (float)len;

                    if (ratio < MinRatio || ratio > MaxRatio) {
                        continue;
                    }

                    foreach (ContourSegment j in length2Pair[checkedLen]) {
                        Vector vec1 = (Vector)(i.Start - i.End);
                        Vector vec2 = (Vector)(j.Start - j.End);
                        // The normalized dot product is the cosine of the angle between the
                        // segments: 0 when perpendicular, plus or minus 1 when parallel. It goes
                        // to FloatMath.bcab with 0 and AngleEpsilon.
                        float angle = (vec1 * vec2) / vec1.Length / vec2.Length;

                        if (!FloatMath.bcab(angle, 0, AngleEpsilon)) {
                            continue;
                        }

                        double d1 = (i.Start - j.Start).Length;
                        double d2 = (i.Start - j.End).Length;
                        double d3 = (i.End - j.Start).Length;
                        double d4 = (i.End - j.End).Length;

                        double vlen1 = vec1.Length;
                        double vlen2 = vec2.Length;

                        double w = ProximityFactor;
                        // For lengths 100 and 80 with ProximityFactor 0.1 the limit is 10, and at
                        // least one of the four end distances must be under it.
                        double minSize = vlen1 > vlen2 ? vlen1 * w : vlen2 * w;

                        if (!(d1 < minSize || d2 < minSize || d3 < minSize || d4 < minSize)) {
                            continue;
                        }

                        GridPoint center = GridPoint.Empty;
                        GridPoint a1 = center, b1 = center, a2 = center;

                        #region find correspondence points
                        // The first of d1, d2 and d3 under SnapDistance chooses the meeting point
                        // a1 and the ends b1 and a2 used by the coverage walk; when none is, the
                        // Start/Start branch is used.
                        if (d1 < SnapDistance) {
                            a1 = (i.End + j.End) / 2;
                            b1 = i.End;
                            a2 = j.End;
                        } else if (d2 < SnapDistance) {
                            a1 = (i.End + j.Start) / 2;
                            b1 = i.End;
                            a2 = j.Start;
                        } else if (d3 < SnapDistance) {
                            a1 = (i.Start + j.End) / 2;
                            b1 = i.Start;
                            a2 = j.End;
                        } else {
                            a1 = (i.Start + j.Start) / 2;
                            b1 = i.Start;
                            a2 = j.Start;
                        }
                        #endregion

                        bool f = false;
                        if (UseCoverageCheck) {
                            float len1 = (i.End - i.Start).Length;
                            float len2 = (j.End - j.Start).Length;
                            if (len1 < len2) {
                                float d = len1;
                                len1 = len2;
                                len2 = d;
                            }
                            // Only pairs whose longer side is under four times the shorter are
                            // walked; more lopsided pairs pass without the walk.
                            if (len1 / len2 < 4) {
                                int pixelCount = 0;
                                int blackCount = 0;
                                // Counts the pixels on the straight line from b1 to a2, and how
                                // many of them occupancy.bchs reports true for.
                                for (LineWalker lineCells = new LineWalker(b1, a2); !lineCells.bbzq(); lineCells.bbzr()) {
                                    pixelCount++;
                                    if (occupancy.bchs(lineCells.Current)) {
                                        blackCount++;
                                    }
                                }

                                float ratioB = (float)blackCount / (float)pixelCount;
                                // Accepts a share strictly between 20% and 90%: for 50 pixels with
                                // 20 hits, 0.4 passes.
                                if (ratioB > 0.2F && ratioB < 0.9F) {
                                    f = true;
                                }
                            }
                            else {
                                f = true;
                            }

                        } else {
                            f = true;
                        }

                        if (!f) {
                            continue;
                        }

                        bool isNewPattern = true;
                        // A match against any one existing candidate is enough to skip this pair.
                        foreach (Object wantedVar in strokes) {
                            CurveCandidate pat = (CurveCandidate)wantedVar;
                            if (pat.bcug(a1)) {
                                isNewPattern = false;
                                break;
                            }
                        }
                        if (isNewPattern) {
                            ConnectSegments(i, j);
                            if (MaxResults > 0 && strokes.Count >= MaxResults) {
                                break;
                            }
                        }
                    }
                }
            }
        }
        #endregion
        #region Making patterns
        ArrayList resultPatterns = new ArrayList();

        if (strokes != null) {
            foreach (CurveCandidate pat in strokes) {
                ContourResult pattern = new ContourResult();
                pattern.Kind = ShapeKind.Aztec;
                pattern.Text = "";
                // Text concatenates the string form of each annotation; with none it stays empty.
                if (pat.Annotations != null) {
                    foreach (Annotation2 coord in pat.Annotations) {
                        pattern.Text += coord.ToString();
                    }
                }
                pattern.Color = Color.Blue;
                // making a closed loop
                pattern.Points = new Point[] {
                    (Point)pat.BottomLeft,
                    (Point)pat.BottomRight,
                    (Point)pat.TopRight,
                    (Point)pat.TopLeft,
                    (Point)pat.BottomLeft
                };

                // The five points close the quadrilateral by repeating BottomLeft, and the type
                // array marks the first as a start and the rest as lines, so GetBounds covers all
                // four corners.
                byte[] types = new byte[] { (byte)PathPointType.Start, (byte)PathPointType.Line, (byte)PathPointType.Line, (byte)PathPointType.Line, (byte)PathPointType.Line };
                GraphicsPath path = new GraphicsPath(pattern.Points, types);
                pattern.Bounds = Rectangle.Round(path.GetBounds());
                pattern.Confidence = pat.Confidence;

                // Keeps a candidate when its confidence is at least 0.001 or its text has two or
                // more characters.
                if (!(pat.Confidence < 0.001f) || pattern.Text.Length >= 2) {
                    resultPatterns.Add(pattern);
                }
            }
        }

        #endregion
        return ((ContourResult[])resultPatterns.ToArray(typeof(ContourResult)));
    }

    /// <summary>
    /// Traces a line through each segment's anchor point along a normal chosen by the segment's
    /// polarity and intersects the two traced paths. The intersection, together with the far end of
    /// each trace, gives three corners of a span. Returns without adding anything when a trace
    /// gives an invalid end or the paths have no defined intersection.
    /// </summary>
    internal virtual void ConnectSegments(ContourSegment first, ContourSegment second) {
        connectionCount++;

        IntersectionFinder lineScanner = new IntersectionFinder(occupancy);
        GridPoint intersect1 = first.GetAnchorPoint();

        Direction dir = first.Start - first.End;
        // A horizontal segment gets a vertical normal and a vertical one a horizontal normal;
        // polarity picks the sign.
        Direction normal = dir.IsHorizontal() ? new Direction(0, first.Polarity ? -1 : 1) : new Direction(first.Polarity ? -1 : 1, 0);
        lineScanner.Trace(intersect1, normal, 3, true);
        FloatPoint pos11 = lineScanner.GetStart(0);
        FloatPoint pos21 = lineScanner.GetEnd(0);
        // Shifts the end of the first trace by one unit against the Start minus End direction of
        // the segment.
        pos21 = pos21 - ((Vector)dir).Unit;

        if (pos11.IsInvalid || pos21.IsInvalid) {
            return;
        }

        CurvePath line1 = lineScanner.GetPath();

        IntersectionFinder lineScanner2 = new IntersectionFinder(occupancy);
        GridPoint intersect2 = second.GetAnchorPoint();

        dir = second.Start - second.End;
        normal = dir.IsHorizontal() ? new Direction(0, second.Polarity ? -1 : 1) : new Direction(second.Polarity ? -1 : 1, 0);
        lineScanner2.Trace(intersect2, normal, 3, true);
        FloatPoint pos12 = lineScanner2.GetStart(0);
        FloatPoint pos22 = lineScanner2.GetEnd(0);

        if (pos12.IsInvalid || pos22.IsInvalid) {
            return;
        }

        // Same one-unit shift as for the first trace, done here after the validity check.
        pos22 = pos22 - ((Vector)dir).Unit;

        CurvePath line2 = lineScanner2.GetPath();

        FloatPoint result = line1.Intersect(line2);

        if (result.IsUndefined) {
            return;
        }

        FloatPoint intersection1, intersection2;

        float distance11 = (pos11 - result).Length;
        float distance21 = (pos21 - result).Length;

        // Each side takes whichever trace end lies farther from the intersection.
        if (distance11 > distance21) {
            intersection1 = pos11;
        } else {
            intersection1 = pos21;
        }

        float distance12 = (pos12 - result).Length;
        float distance22 = (pos22 - result).Length;

        if (distance12 > distance22) {
            intersection2 = pos12;
        } else {
            intersection2 = pos22;
        }

        Vector intersect1AndResult = intersection1 - result;
        Vector intersect2AndResult = intersection2 - result;

        float crossProd = intersect1AndResult.X * intersect2AndResult.Y - intersect1AndResult.Y * intersect2AndResult.X;

        // Swapping when the cross product is positive gives the two corners a fixed turning order
        // around the intersection. Ends (10,0) and (0,10) around (0,0) give 100, so they swap.
        if (crossProd > 0) {
            FloatPoint swap;
            swap = intersection1;
            intersection1 = intersection2;
            intersection2 = swap;
        }

        // the corner opposite to the intersection point
        FloatPoint intersect = intersection2 + (intersection1 - result);

        // With the intersection at (0,0) and corners (0,10) and (10,0) after the swap, the fourth
        // corner is (10,10), completing a parallelogram.
        TryAddSpan(result, intersection1, intersection2, intersect);
    }

    /// <summary>
    /// Tries spans that grow outward from the fixed corner a. At step count, b moves along side1, c
    /// along side2 and d along both, each by count times the offset, for count from 0 to
    /// MaxProbeSteps inclusive. The first non-null result of sampler.Detect is appended to strokes
    /// and ends the search; false means every probe failed.
    /// </summary>
    protected virtual bool TryAddSpan(FloatPoint a, FloatPoint b, FloatPoint c, FloatPoint d) {
        Vector side1 = b - a;
        Vector side2 = c - a;
        // Both sides step by the same amount, taken from the length of side1.
        float offset = side1.Length * SpacingRatio;

        Vector side1Step = side1.Unit * offset;
        Vector side2Step = side2.Unit * offset;

        for (int count = 0; count <= MaxProbeSteps; count++) {
            FloatPoint A = a;
            FloatPoint B = b + side1Step * count;
            FloatPoint C = c + side2Step * count;
            FloatPoint D = d + (side1Step + side2Step) * count;

            CurveCandidate pattern = sampler.Detect(A, B, C, D);
            if (pattern == null) {
                continue;
            }
            strokes.AddLast(pattern);
            return true;
        }
        return false;
    }

    #region Utility methods

    /// <summary>
    /// Scans the middle line of a three-line window for value changes, measures a Sobel-style
    /// gradient around each one, and either extends the closest matching pending segment or starts
    /// a new one. Afterwards, segments whose End has fallen more than three lines behind, or all of
    /// them on the last line, leave pendingSegments and are filed by length.
    /// </summary>
    internal virtual void ScanSegments(int row, BitRow previousRow, BitRow currentRow, BitRow nextRow, bool horizontal) {
        bool lastValue = currentRow[1];

        // Stops before bmuk - 1 so that x + 1 stays within the line for the neighbourhood reads.
        for (int x = 2; x < currentRow.bmuk - 1; x++) {
            bool value = currentRow[x];

            // A crossing is a change in value between pixel x-1 and pixel x.
            bool crossing = lastValue ^ value;
            if (crossing) {
                if (value) {
                    // Centres the neighbourhood on the false pixel next to the change: x-1 for a
                    // rise, x for a fall.
                    x--;
                }

                int prevLeft = previousRow[x - 1] ? 1 : 0;
                int prevMid = previousRow[x] ? 1 : 0;
                int prevRight = previousRow[x + 1] ? 1 : 0;

                int curLeft = currentRow[x - 1] ? 1 : 0;
                int curRight = currentRow[x + 1] ? 1 : 0;

                int nextLeft = nextRow[x - 1] ? 1 : 0;
                int nextMid = nextRow[x] ? 1 : 0;
                int nextRight = nextRow[x + 1] ? 1 : 0;

                // Moves x onto the true pixel next to the change, which becomes the recorded
                // point; the later increment undoes the shift for a fall.
                if (value) {
                    x++;
                } else {
                    x--;
                }

                // dy weighs differences across the line and dx differences between the
                // neighbouring lines, with weights 1, 2, 1.
                int dy = prevRight + nextRight - prevLeft - nextLeft + 2 * (curRight - curLeft);
                int dx = nextLeft + nextRight - prevLeft - prevRight + 2 * (nextMid - prevMid);
                int diff = (dy > 0 ? dy : -dy) + (dx > 0 ? dx : -dx);

                // Drops neighbourhoods whose weighted differences total less than 2; a single
                // differing neighbour already reaches 2.
                if (diff >= 2) {
                    // Swapping the arguments with the pass keeps the angle in image axes, as the
                    // point's coordinates are swapped on the next line.
                    double angle = horizontal ? Math.Atan2(dx, dy) : Math.Atan2(dy, dx);

                    GridPoint p = horizontal ? new GridPoint(x, row) : new GridPoint(row, x);

                    int minDistance = int.MaxValue;
                    ContourSegment found = null;

                    // Ties keep the earlier pending segment because the comparison is strict.
                    foreach (ContourSegment i in pendingSegments) {
                        int distance = i.FindMatch(p, (float)angle, value, horizontal);
                        if (distance != -1 && distance < minDistance) {
                            minDistance = distance;
                            found = i;
                        }
                    }

                    if (found != null) {
                        found.Add(p, (float)angle);
                    } else {
                        pendingSegments.AddLast(new ContourSegment(p, (float)angle, value));
                    }
                }

                if (!value) {
                    x++;
                }
            }

            lastValue = value;
        } // end of looping row

        // Retired segments are gathered first because removing from pendingSegments while
        // enumerating it would throw.
        LinkedList<ContourSegment> tmp = new LinkedList<ContourSegment>();
        foreach (ContourSegment i in pendingSegments) {
            // The row pass compares row with occupancy.bmym - 2 and the column pass with bmyl - 2;
            // at that row every pending segment is retired.
            if (horizontal && (row == occupancy.bmym - 2 || i.End.Y < row - 3)) {
                tmp.AddLast(i);
            } else if (!horizontal && (row == occupancy.bmyl - 2 || i.End.X < row - 3)) {
                tmp.AddLast(i);
            }
        }
        foreach (ContourSegment i in tmp) {
            pendingSegments.Remove(i);

            // add to the length map
            int len = (int)(i.End - i.Start).Length;
            // A 35.7 pixel segment is keyed as 35 and kept only if 35 exceeds 20 and
            // MinStrokeLength and is below MaxStrokeLength.
            if (len > MinimumLength && len > MinStrokeLength && len < MaxStrokeLength) {
                if (segmentsByLength.ContainsKey(len) == false) {
                    segmentsByLength.Add(len, new LinkedList<ContourSegment>());
                }
                segmentsByLength[len].AddLast(i);
            }
        }
    }

    #endregion

    /**
     * An edge traced across consecutive scan lines.
     */
    internal class ContourSegment {
        /// <summary>
        /// Start is the first point and End the latest point added.
        /// </summary>
        public GridPoint Start;
        public GridPoint End;

        /// <summary>
        /// AverageAngle is AngleSum divided by the point count, in radians.
        /// </summary>
        public float AngleSum;
        public float AverageAngle;

        /// <summary>
        /// Pixel value at which this edge was found.
        /// </summary>
        public bool Polarity;

        /// <summary>
        /// Only points added after the first go into points; the starting point is kept only as
        /// Start.
        /// </summary>
        private LinkedList<GridPoint> points;
        private LinkedList<ContourSegment> children;
        private int pointCount;

        /// <summary>
        /// Leaves points and children null, so GetAnchorPoint falls back to the midpoint of Start
        /// and End.
        /// </summary>
        public ContourSegment(GridPoint start, GridPoint end) {
            Start = start;
            End = end;
        }

        /**
         * @param p
         *            the starting point of the line in terms of pixels
         */
        public ContourSegment(GridPoint p, float angle, bool polarity) {
            Start = End = p;
            AngleSum = AverageAngle = angle;
            pointCount = 1;
            Polarity = polarity;
            points = new LinkedList<GridPoint>();
            children = new LinkedList<ContourSegment>();
        }

        /**
         * Find if a point continues this line.
         *
         * @param p
         *            a pixel on the other line.
         * @param angle
         *            the angle at that pixel
         * @return the lateral distance when the point continues this line, -1 otherwise.
         */
        public int FindMatch(GridPoint p, float angle, bool polarity, bool horizontal) {
            // Returns -1 for a different polarity, for a point not strictly ahead of End along the
            // scan direction, for a lateral offset of 3 or more, or for an angle difference of 0.8
            // radians or more. Otherwise it returns the lateral offset, 0 to 2.
            if (this.Polarity != polarity) {
                return -1;
            }

            int advance = horizontal ? p.Y - this.End.Y : p.X - this.End.X;
            if (advance <= 0) {
                return -1;
            }

            int d1 = horizontal ? p.X - this.End.X : p.Y - this.End.Y;
            if (d1 < 0) {
                d1 = -d1;
            }
            if (d1 >= 3) {
                return -1;
            }

            float diff = this.AverageAngle - angle;
            if (diff < 0) {
                diff = -diff;
            }
            // Wraps the difference into 0..π: an average of 3.0 and an angle of -3.0 differ by
            // 6.0, which becomes about 0.28 and matches.
            if (diff > (float)Math.PI) {
                diff = (float)(2 * Math.PI) - diff;
            }
            if (diff < 0.8F) {
                return d1;
            }

            return -1;
        }

        public void Add(GridPoint p, float angle) {
            // keep the angle within PI of the average
            float angleDiff = this.AverageAngle - angle;
            // Unwraps the new angle to within π of the average before summing, so angles near ±π
            // do not cancel: with an average of 3.0, an angle of -3.0 becomes about 3.28.
            // AverageAngle can therefore move outside -π..π.
            if (angleDiff > (float)Math.PI) {
                angle += (float)(2 * Math.PI);
            } else if (angleDiff < -(float)Math.PI) {
                angle -= (float)(2 * Math.PI);
            }

            this.AngleSum += angle;
            this.pointCount++;
            this.AverageAngle = this.AngleSum / this.pointCount;

            this.End = p;
            this.points.AddLast(p);
        }

        /// <summary>
        /// Signed extent along the scan direction: Y for the row pass, X for the column pass.
        /// </summary>
        public int Length(bool isHorizontal) {
            return isHorizontal ? this.End.Y - this.Start.Y : this.End.X - this.Start.X;
        }

        public float GetLength() {
            return (End - Start).Length;
        }

        public void AddChild(ContourSegment child) {
            this.children.AddLast(child);
        }

        public LinkedList<ContourSegment> GetChildren() {
            return this.children;
        }

        /**
         * Adds as children all lines that can be connected to this line.
         */
        public void AddCompatible(LinkedList<ContourSegment> lines, bool isHorizontal, int minLength, double maxDistance) {
            // Every line for which MeasureGap does not return -1 becomes a child; duplicates are
            // not checked.
            foreach (ContourSegment i in lines) {
                ContourSegment lineToIterate = i;

                int distance = MeasureGap(lineToIterate, isHorizontal, minLength, maxDistance);
                if (distance == -1) continue;

                AddChild(lineToIterate);
            }
        }

        /**
         * Find if the next line is similar line that can be connected to this
         * line.
         *
         * The directions of the lines must be nearly parallel and the
         * two lines must not be too far away from each other.
         *
         * @return the gap between the lines when they can be connected, -1 otherwise.
         */
        public int MeasureGap(ContourSegment l2, bool isHorizontal, int minLength, double maxDistance) {
            // Rejects l2 when its extent is below minLength, then compares the lateral offset from
            // this Start to the End of l2 with maxDistance. For a segment with positive extent it
            // also passes the cosine of the angle between the two segments to FloatMath.bcab with
            // 1 and 0.2f, and rejects on false. On acceptance the lateral offset is returned.
            int l2Length = l2.Length(isHorizontal);
            if (minLength > l2Length) {
                return -1;
            }

            int d1 = (isHorizontal ? l2.End.X - this.Start.X : l2.End.Y - this.Start.Y);
            if (d1 < 0) {
                d1 = -d1;
            }

            int length = Length(isHorizontal);
            bool accept = d1 < maxDistance;

            // A segment with zero or negative extent skips the angle test.
            if (length > 0 && accept) {
                Vector v1 = (Vector)(this.End - this.Start);
                Vector v2 = (Vector)(l2.End - l2.Start);

                float angle = (v1 * v2) / v1.Length / v2.Length;
                if (!FloatMath.bcab(angle, 1, 0.2f)) {
                    accept = false;
                }
            }

            return accept ? d1 : -1;
        }

        /**
         * Extends the line through the closest connectable child, recursively.
         *
         * @param lines
         *            the list receiving the new line pieces.
         * @param isHorizontal
         *            true means the an horizontal line
         * @param minLength
         *            the minimum length of a line to be consider part of a pattern
         * @param maxDistance
         *            the maximum distance between lines that considered to be
         *            parts of a pattern.
         */
        public void Extend(GridPoint p, bool isHorizontal, int minLength, ref LinkedList<ContourSegment> lines, double maxDistance) {
            // Picks the child with the smallest gap, the first one on ties, appends a segment from
            // its Start to p, and continues from that child; recursion stops when no child is
            // accepted.
            ContourSegment found = null;
            int minDistance = Int32.MaxValue;
            foreach (ContourSegment i in this.children) {
                ContourSegment vec = i;
                int distance = MeasureGap(vec, isHorizontal, minLength, maxDistance);
                if (distance == -1 || distance >= minDistance) {
                    continue;
                }

                found = vec;
                minDistance = distance;
            }
            if (minDistance == Int32.MaxValue) {
                return;
            }

            ContourSegment next = new ContourSegment(found.Start, p);
            lines.AddLast(next);
            found.Extend(p, isHorizontal, minLength, ref lines, maxDistance);
        }

        /// <summary>
        /// Advances Count/2 times, so with four collected points it returns the second; segments
        /// from the two-point constructor use the midpoint of Start and End.
        /// </summary>
        public GridPoint GetAnchorPoint() {
            if (this.points != null && this.points.Count > 0) {
                LinkedList<GridPoint>.Enumerator iter = this.points.GetEnumerator();
                for (int j = 0; j < this.points.Count / 2; j++) {
                    iter.MoveNext();
                }
                return iter.Current;
            }
            return (this.Start + this.End) / 2;
        }

        public override string ToString() {
            return Start.ToString() + ": " + End.ToString();
        }
    }
}
