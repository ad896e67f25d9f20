/*
 * Finds quadrangles formed by pairs of roughly perpendicular line segments. BuildShapes builds the
 * dark-pixel mask and traces segments. It then indexes each segment and its partner by start point
 * in a grid of 10-pixel cells. For every segment, in comparer order, it looks up segments starting
 * near its end, and near its start through its partner. Subclasses decide through AreCompatible
 * and BuildPolygon whether a pair qualifies and where its sides lie. A candidate that overlaps an
 * earlier one is dropped, and each survivor is labelled by HasAlternatingRuns.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Collections;
using System.Drawing.Drawing2D;
internal abstract class ShapeDetectorBase : RecognizerBase
    {
        /// <summary>
        /// Accepted candidates in acceptance order. Each BuildShapes call recreates the list, and
        /// the overlap check reads it.
        /// </summary>
        protected LinkedList<ShapeCandidate> shapes;
        /// <summary>
        /// Built at the start of BuildShapes. TryFindCorners, HasAlternatingRuns and IsClearPath
        /// read it, so they only work during or after that call.
        /// </summary>
        protected Grid mask;
        protected int minPointCount, maxPointCount;
        /// <summary>
        /// Passed to FindSegments as its first two arguments.
        /// </summary>
        protected int minLength=5,maxSegments=5000;
        /// <summary>
        /// A point counts as touching another segment only if it is closer than this to that
        /// segment's start.
        /// </summary>
        protected int maxDistance=20;
        /// <summary>
        /// Grid cell side in pixels. A lookup finds every segment whose start is less than one cell
        /// away on each axis, so some starts within maxDistance can fall outside the lookup.
        /// </summary>
        private  const int CellSize=10;
        /// <summary>
        /// When true, BuildQuad rejects quadrangles whose corners fail IsClearPath.
        /// </summary>
        public bool VerifyCorners = true;
        public ShapeDetectorBase():base()
        {
            this.Mode = TracerMode.Default;
        }


        protected virtual bool IsValidPolygon(Point[] points)
        {
            return true;
        }

        protected override ContourResult[] BuildShapes()
        {
            // Columns and rows are truncated, but SegmentGrid allocates one extra of each.
            // Example: width 95 gives 9 columns with indices 0 to 9, and x=94 maps to cell 9.
            this.mask = new Grid(this.Source);
            int columns = this.mask.Width / CellSize;
            int rows = this.mask.Height / CellSize;

            SegmentTracer tracer = new SegmentTracer(this.Source);
            tracer.Tolerance = 0.001f;
            LinkedList<Segment> segments = tracer.FindSegments(this.minLength, this.maxSegments, true, true);

            // Matching runs over a sorted copy so that segments are handled in SegmentComparer
            // order. The grid is filled from the unsorted list, and its contents are the same
            // either way.
            ArrayList sorted = new ArrayList(segments);
            sorted.Sort(new SegmentComparer());
            SegmentGrid grid = new SegmentGrid(columns, rows, CellSize);

            foreach (Segment segment in segments)
            {
                grid.AddSegment(segment, tracer);
            }

            this.shapes=new LinkedList<ShapeCandidate>();
            foreach (Segment segment in sorted)
            {
                // Each segment is tried at both ends: its end point with the segment itself, and
                // its start point with its partner from the tracer.
                this.MatchSegment((GridPoint)segment.End, segment, grid);
                this.MatchSegment((GridPoint)segment.Start, tracer.GetPartner(segment), grid);
            }

            ArrayList results=new ArrayList();
            foreach (ShapeCandidate candidate in this.shapes)
            {
                results.Add(candidate.Result);
            }

            return (ContourResult[]) results.ToArray(typeof(ContourResult));
        }

        /// <summary>
        /// Tests every segment indexed near point against segment and adds an accepted,
        /// non-overlapping quadrangle to shapes.
        /// </summary>
        private void MatchSegment(GridPoint point, Segment segment, SegmentGrid grid)
        {
            foreach (Segment other in grid.GetCell((Point)point))
            {
                if (segment != other)
                {
                    // The summed Deviation of both segments must stay under 0.1.
                    float deviation = segment.Deviation + other.Deviation;
                    float limit = 0.1f;
                    if (deviation < limit)
                    {
                        if (this.AreCompatible(other, segment))
                        {
                            GridPoint start = (GridPoint)other.Start;
                            GridPoint end = (GridPoint)other.End;
                            Direction offset = point - start;
                            float startDistance = offset.Length;
                            offset = point - end;
                            float endDistance = offset.Length;
                            // The point must be nearer to other's start than to its end, and
                            // closer than maxDistance, so other leaves from the shared corner.
                            if (startDistance < endDistance && startDistance < maxDistance)
                            {
                                // Math.Sin works in radians, and a sine near 1 means a turn of
                                // about 90 degrees in one sense only. Example: segment at pi/2 and
                                // other at 0 gives sin(pi/2)=1, which is accepted; the reverse
                                // order gives -1, which is skipped.
                                float angle = segment.Angle - other.Angle;
                                float sine = (float)(Math.Sin(angle));
                                if (FloatMath.AreClose(sine, 1f, 0.1f))
                                {
                                    // BuildPolygon takes segment first, while AreCompatible above
                                    // received other first.
                                    Point[] polygon = this.BuildPolygon(segment, other);
                                    if (polygon != null)
                                    {
                                        ContourResult result = new ContourResult();
                                        result.Kind = ShapeKind.Quadrangle;
                                        result.Points = polygon;
                                        byte[] types = new byte[] {(byte)PathPointType.Start, (byte)(PathPointType.Start | PathPointType.Line), (byte)(PathPointType.Start | PathPointType.Line), (byte)(PathPointType.Start | PathPointType.Line), (byte)(PathPointType.Start | PathPointType.Line)};
                                        GraphicsPath path = new GraphicsPath(result.Points,types);
                                        result.Bounds = Rectangle.Round(path.GetBounds());
                                        ShapeCandidate candidate = new ShapeCandidate(result);
                                        bool duplicate = false;

                                        // The first accepted candidate claims its area, and any
                                        // later candidate overlapping it is discarded.
                                        foreach (ShapeCandidate existing in this.shapes)
                                        {
                                            if (candidate.Overlaps(existing))
                                            {
                                                duplicate = true;
                                                break;
                                            }
                                        }

                                        if (!duplicate)
                                        {
                                            // The label is one of two string-table entries, chosen
                                            // by the result of HasAlternatingRuns.
                                            result.Label = this.HasAlternatingRuns(polygon) ? StringTable.Get("",61737) : StringTable.Get("",61743);
                                            this.shapes.AddLast(candidate);
                                        }

                                    }
                                }
                            }

                        }
                    }
                }
            }

        }

        /// <summary>
        /// The base version rejects every pair; detectors override this to accept pairs.
        /// </summary>
        protected virtual bool AreCompatible(Segment a, Segment b)
        {
            return false;
        }

        /// <summary>
        /// Overrides return the closed corner list, or null to reject the pair.
        /// </summary>
        protected virtual Point[] BuildPolygon(Segment a, Segment b)
        {

            return null;
        }

        /// <summary>
        /// Searches for a mostly dark side parallel to direction. For offsets j from 'from' up to
        /// 'to' in steps of 1, it walks a line of the given length from origin+step*j and returns
        /// the first line with fewer than length/5 light pixels. Example: with length 50, a line
        /// with at most 9 light pixels is accepted. On failure both outputs stay Empty.
        /// </summary>
        protected bool TryFindCorners(GridPoint origin, float length, float from, float to, Vector direction, Vector step, out FloatPoint first, out FloatPoint second)
        {
            first = second = FloatPoint.Empty;
            for (float j = from; j <= to; j++)
            {
                // The offsets keep the fractional part of from, for example 34.3, 35.3 and so on,
                // and stop once they pass to.
                GridPoint start = (GridPoint)((FloatPoint) origin + step*j);
                GridPoint end = (GridPoint)((FloatPoint) start + direction*length);
                LineWalker walker = new LineWalker(start, end);

                int gaps = 0;
                while (!walker.IsDone())
                {
                    if (!this.mask.IsDark(walker.Current))
                    {
                        gaps++;
                    }
                    walker.Advance();
                }

                if (gaps < length/5)
                {
                    first = (FloatPoint)start;
                    second = (FloatPoint)end;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Sweeps lines parallel to the corner 0 to corner 1 side, starting from each point of the
        /// corner 0 to corner 3 edge. It counts the lines that contain dark runs beyond the leading
        /// edge, and returns true when at most two such lines are found.
        /// </summary>
        protected bool HasAlternatingRuns(Point[] points)
        {
            GridPoint origin = (GridPoint)points[0];
            GridPoint corner = (GridPoint)points[3];
            GridPoint across = (GridPoint)points[1];
            Direction span = across - origin;

            // Light gaps shorter than a tenth of the side length, rounded up, are treated as part
            // of the edge. Example: side 95 gives 10.
            int minRun =  Convert.ToInt32(Math.Ceiling(span.Length / 10f));

            int marked = 0;
            LineWalker edge = new LineWalker(origin, corner);
            while (!edge.IsDone())
            {
                GridPoint target = edge.Current + span;
                LineWalker line = new LineWalker(edge.Current, target);
                int skipped = 0;
                // Skips the light pixels before the first dark one.
                while (!line.IsDone() && !this.mask.IsDark(line.Current))
                {
                    line.Advance();
                    skipped++;
                }

                // If that light lead-in is short, the dark band that follows is taken to be the
                // edge itself and is skipped as well.
                if (skipped < minRun)
                {
                    while (!line.IsDone() && this.mask.IsDark(line.Current))
                    {
                        line.Advance();
                    }
                }

                bool dark = false;
                int total = 0;
                int run = 0;
                int lastRun = 0;
                // Each change of state starts a new run at 0 without counting the changing pixel,
                // so a run holds one less than its pixel count. The length of a dark run is added
                // only when it ends in light.
                while (!line.IsDone())
                {
                    if (this.mask.IsDark(line.Current) != dark)
                    {
                        if (dark)
                        {
                            total += run;
                            lastRun = run;
                        }
                        run = 0;
                        dark = !dark;
                    }
                    else
                    {
                        run++;
                    }

                    line.Advance();
                }

                // A short trailing light run takes the last dark run back out of the total. A dark
                // run still open at the end of the line was never added.
                if (!dark && run < minRun)
                {
                    total -= lastRun;
                }

                if (total > 0)
                {
                    marked++;
                }

                edge.Advance();
            }

            return marked <= 2;
        }

        /// <summary>
        /// Builds the corners from four lines: ab meets ef and gi, and cd meets gi and ef, giving
        /// the corners in order around the shape. The result is closed by repeating the first
        /// corner.
        /// </summary>
        protected Point[] BuildQuad(FloatPoint a, FloatPoint b, FloatPoint c, FloatPoint d, FloatPoint e, FloatPoint f, FloatPoint g, FloatPoint i)
        {
            CurvePath first = new CurvePath(a, b);
            CurvePath second =  new CurvePath(c, d);
            CurvePath third = new CurvePath(e, f);
            CurvePath fourth =  new CurvePath(g, i);
            FloatPoint p1 = first.Intersect(third);
            FloatPoint p2 = first.Intersect(fourth);
            FloatPoint p3 = second.Intersect(fourth);
            FloatPoint p4 =  second.Intersect(third);

            if (this.VerifyCorners)
            {
                if (this.IsClearPath(new FloatPoint[] {p1, p2, p3, p4}))
                {
                    return new Point[] {(Point) p1, (Point) p2, (Point) p3, (Point) p4, (Point) p1};
                }
                return null;
            }

            return new Point[]{(Point) p1, (Point) p2, (Point) p3, (Point) p4, (Point) p1};
        }


        /// <summary>
        /// For each side, one walker starts at each end and points outward along that side's line,
        /// away from the other end. Up to 10 times it checks all eight walker positions: it
        /// succeeds as soon as none of them is dark, and otherwise advances every walker by one
        /// step.
        /// </summary>
        protected bool IsClearPath(FloatPoint[] corners)
        {
            LineWalker[] walkers = new LineWalker[2*4]; 
            for(int c=0;c<4;c++)
            {
                FloatPoint current=corners[c];
                FloatPoint next = corners[((c + 1) % 4)];
                walkers[2*c] = new LineWalker(current, current - next);
                walkers[2*c + 1] = new LineWalker(next, next - current);
            }
            for (int attempt = 0; attempt < 10; attempt++)
            {
                bool clear = true;
                int index;

                for (index = 0; index < 2*4 && clear; index++)
                {
                    if (this.mask.IsDark(walkers[index].Current))
                    {
                        clear = false;
                    }
                }

                if (clear)
                {
                    return true;
                }
                
                for (int k = 0; k < 2*4; k++)
                {
                    walkers[k].Advance();
                }

                
            }

            return false;
        }

        public int MinLength
        {
            set { minLength = value; }
            get { return minLength; }
        }

        public int MaxSegments
        {
            set { maxSegments = value; }
            get { return maxSegments; }
        }

        public int MaxDistance
        {
            set { maxDistance = value; }
            get { return maxDistance; }
        }
        /// <summary>
        /// Buckets segments by start point. Each segment goes into its start cell and the eight
        /// cells around it, so GetCell on a point returns the segments starting within one cell of
        /// that point on each axis.
        /// </summary>
        private class SegmentGrid
        {   private int columns;
            private int rows;
            private int cellSize;
            public LinkedList<Segment> segments;
            private ArrayList[][] cells;

            public SegmentGrid(int a,int b,int c)
            {
                columns = a;
                rows = b;
                cellSize = c;
                // The extra column and row give coordinates in the truncated border strip a cell.
                cells = new ArrayList[a+1][];
                for(int x=0;x<=a;x++)
                {
                    cells[x]=new ArrayList[b+1];
                    for (int y = 0; y <= b; y++)
                    {
                        cells[x][y] = new ArrayList();
                    }
                }
                this.segments=new LinkedList<Segment>();
            }
            public void AddToCell(int column,int row,Segment segment)
            {
                // Neighbour cells that fall outside the grid are skipped.
                if (column >= 0)
                {
                    if (column <= this.columns)
                    {
                        if (row >= 0)
                        {
                            if (row <= this.rows)
                            {
                                this.cells[column][row].Add(segment);
                            }
                        }
                    }
                }
            }

            public ArrayList GetCell(Point point)
            {
                // The point must lie inside the image, because negative or oversized coordinates
                // index outside the arrays here.
                return this.cells[point.X/this.cellSize][ point.Y/this.cellSize];
            }

            private void AddAround(Segment segment)
            {
                GridPoint start = (GridPoint) segment.Start;
                int column = (int) (start.X/this.cellSize);
                int row = (int) (start.Y/this.cellSize);


                for (int e = -1; e <= 1; e++)
                {
                    for (int f = -1; f <= 1; f++)
                    {
                        AddToCell(column + e, row + f, segment);
                    }
                }


                this.segments.AddLast(segment);

            }

            public void AddSegment(Segment segment,SegmentTracer tracer)
            {
                this.AddAround(segment);
                // The partner is indexed by its own start point, which lets the start-side lookup
                // in MatchSegment find it.
                Segment partner = tracer.GetPartner(segment);
                this.AddAround(partner);
            }
        }
    }
