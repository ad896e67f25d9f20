/*
 * Turns rows of a binary image into horizontal runs and joins matching runs from successive rows
 * into edges. When an edge is complete, it tries to find a quadrilateral around it, sample that
 * region into a bit matrix and decode the matrix. AddScanSegments takes one row at a time and
 * hands each finished edge to TraceEdge. TraceEdge samples the TriangleTrees built from the quad
 * in turn, trying histogram-based module edges, then anchor-grid mapping, then per-region solving;
 * with no trees it reads a small matrix after up to four quarter-turns. Decoded candidates go into
 * the caller's results list under a lock, and that list is checked first so a region already
 * covered by a result is not traced again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
#pragma warning disable 1591

internal class CurveTracer
{
    /// <summary>
    /// Sampled by every reading step in this class. TraceEdge also calls ClearSegment on it once
    /// corners are found, so its contents change while rows are still being scanned.
    /// </summary>
    private Grid grid;
    /// <summary>
    /// Each accepted quad and each decoded result is pushed to the front here, newest first.
    /// </summary>
    private LinkedList<CurveCandidate> candidates;
    /// <summary>
    /// Walks the runs of one row in AddScanSegments. traceWalker is built with the same settings
    /// and is the one passed to EdgePair when tracing.
    /// </summary>
    private PathWalker scanWalker;
    private PathWalker traceWalker;
    /// <summary>
    /// The four searchers are passed together to TriangleTree.Build. The primary pair starts from
    /// the first primary pattern with flag true, and the secondary pair from the first secondary
    /// pattern with flag false.
    /// </summary>
    private EdgeSearcher primarySearcher1;
    private EdgeSearcher primarySearcher2;
    private EdgeSearcher secondarySearcher1;
    private EdgeSearcher secondarySearcher2;
    /// <summary>
    /// Edges still open across rows. Each run of a new row is matched against them with
    /// LinkedList.Find, which uses Edge equality, and Edge.TakeCompleted removes the finished ones.
    /// </summary>
    private LinkedList<Edge> edges;
    private LinkedList<Edge> spareEdges;
    /// <summary>
    /// Owned by the caller and kept by reference. TraceEdge adds to it while holding a lock on the
    /// list itself, and IsCovered scans it to skip regions already decoded.
    /// </summary>
    private LinkedList<CurveCandidate> results;
    /// <summary>
    /// Assigned in Decode to text segments that carry no encoding of their own; when this is null,
    /// segments are left as decoded.
    /// </summary>
    private Encoding defaultEncoding;
    /// <summary>
    /// Starts false and is only ever set to true, by Decode when a failed matrix reports
    /// IsDegenerate, so once raised it stays raised for this tracer.
    /// </summary>
    private bool isDegenerate;

    /// <summary>
    /// The image goes only to the four edge searchers, while all later sampling goes through the
    /// grid.
    /// </summary>
    public CurveTracer(Grid grid, BinaryImage image, LinkedList<CurveCandidate> results, Encoding encoding)
    {
        this.grid = grid;
        this.results = results;
        defaultEncoding = encoding;
        edges = new LinkedList<Edge>();
        scanWalker = new ForwardPathWalker(Quad.PrimaryPatterns, true, true, 2, -1f, -1f);
        traceWalker = new ForwardPathWalker(Quad.PrimaryPatterns, true, true, 2, -1f, -1f);
        primarySearcher1 = new EdgeSearcher(image, Quad.PrimaryPatterns[0], true, 2);
        primarySearcher2 = new EdgeSearcher(image, Quad.PrimaryPatterns[0], true, 2);
        secondarySearcher1 = new EdgeSearcher(image, Quad.SecondaryPatterns[0], false, 2);
        secondarySearcher2 = new EdgeSearcher(image, Quad.SecondaryPatterns[0], false, 2);
        candidates = new LinkedList<CurveCandidate>();
    }

    public void AddScanSegments(int row, BitRow bits)
    {
        // Begins the walk over the whole row, from index 0 up to LastIndex + 1.
        scanWalker.Begin(bits, 0, bits.LastIndex + 1, 1, 0);
        while (scanWalker.Next() != null)
        {
            // Each run becomes a horizontal span on this row, bounded by the walker's current
            // start and end.
            GridPoint start = new GridPoint(scanWalker.Start, row);
            GridPoint end = new GridPoint(scanWalker.End, row);
            // The probe exists only for Find, so Edge's equality rule decides which open edge a
            // run attaches to.
            Edge probe = new Edge(null, start.X, end.X, row);
            LinkedListNode<Edge> node = edges.Find(probe);
            if (node != null)
            {
                // A match already at this row was created or extended earlier in the same row, so
                // this second run is dropped rather than extending the edge twice on one row.
                if (node.Value.Row == row)
                {
                    continue;
                }
                // Every entry in edges is created as Edge2 below, so this cast holds.
                Edge2 existing = (Edge2)node.Value;
                existing.Extend(start.X, end.X, row);
                continue;
            }
            // No open edge matched, so the run starts a new edge at this row.
            Edge2 created = new Edge2(null, start.X, end.X, row);
            edges.AddLast(created);
        }
        // Finished edges are taken out only after all of the row's runs have been merged or added.
        LinkedList<Edge> completed = Edge.TakeCompleted(edges, row);
        foreach (Edge edge in completed)
        {
            // The boolean result of TraceEdge is not used here.
            TraceEdge((Edge2)edge);
        }
    }

    /// <summary>
    /// Linear scan over all results; the first candidate whose Contains accepts the point ends it,
    /// so the cost grows with the number of decoded results.
    /// </summary>
    private bool IsCovered(GridPoint point)
    {
        for (LinkedListNode<CurveCandidate> node = results.First; node != null; node = node.Next)
        {
            if (node.Value.Contains(point))
            {
                return true;
            }
        }
        return false;
    }

    public bool IsDegenerate
    {
        get
        {
            return isDegenerate;
        }
        private set
        {
            isDegenerate = value;
        }
    }

    /// <summary>
    /// Handles one finished edge. It skips the edge if the edge's midpoint is already inside a
    /// result, finds two more corners and builds a quad. It then tries the trees built from that
    /// quad or, when there are none, the small-matrix read, and stores the first candidate that
    /// decodes.
    /// </summary>
    private bool TraceEdge(Edge2 edge)
    {
        GridPoint start;
        GridPoint end;
        edge.GetEnds(out start, out end);
        // The midpoint stands for the whole edge in the coverage test.
        GridPoint middle = (start + end) / 2;
        if (IsCovered(middle))
        {
            return false;
        }
        GridPoint corner1;
        GridPoint corner2;
        CurveFitParameters parameters = new CurveFitParameters();
        // The same parameters instance is passed on to FromCorners below, so both calls share it.
        if (!EdgePair.TryFindIntersection(grid, start, end, middle, traceWalker, parameters, out corner1, out corner2))
        {
            return false;
        }
        // The segment is cleared as soon as corners are found and before the quad is built, so it
        // stays cleared even when FromCorners yields no quad.
        grid.ClearSegment(start, end);
        Quad quad = (Quad)EdgePair.FromCorners(grid, start, end, corner1, corner2, parameters);
        if (quad == null)
        {
            return false;
        }
        // The quad is recorded before any sampling, whether or not a decode later succeeds.
        candidates.AddFirst(quad);
        // A null or empty list sends control to the small-matrix branch below.
        ArrayList trees = TriangleTree.Build(grid, primarySearcher1, primarySearcher2, secondarySearcher1, secondarySearcher2, quad);
        BitMatrix matrix = null;
        CurveCandidate best = null;
        if (trees != null && trees.Count > 0)
        {
            foreach (TriangleTree tree in trees)
            {
                // Boundaries are measured along TopLeft→TopRight while sweeping toward the bottom
                // side, and along TopRight→BottomRight while sweeping toward the left side. In
                // both cases one module is the secondary width or height divided by 7.
                int[] columns = FindModuleEdges(tree.TopLeft, tree.TopRight, tree.BottomLeft, tree.BottomRight, tree.SecondaryWidth / 7f, tree.SecondaryHeight / 7f);
                int[] rows = FindModuleEdges(tree.TopRight, tree.BottomRight, tree.TopLeft, tree.BottomLeft, tree.SecondaryHeight / 7f, tree.SecondaryWidth / 7f);
                // The subtraction is integer and the division float: 26 boundaries give (25 - 17)
                // / 4 = 2, and 27 give 2.25, which rounds to 2. The result is then clamped to
                // 1..44.
                int version = (int)Math.Round((double)((columns.Length - 1 - 17) / 4f));
                if (version < 1)
                {
                    version = 1;
                }
                else if (version > 44)
                {
                    version = 44;
                }
                matrix = new BitMatrix(version);
                // When both directions found the same number of boundaries and it matches the
                // matrix, the measured boundaries are used directly. Equal counts with a
                // mismatched size skip straight to the anchor-grid attempt.
                if (columns.Length == rows.Length)
                {
                    if (matrix.Size == columns.Length - 1)
                    {
                        SampleCells(tree, matrix, columns, rows);
                        CurveCandidate sampled = Decode(matrix, tree);
                        // The first tree whose sample decodes ends the loop, so later trees are
                        // not tried.
                        if (sampled != null && (best == null || best.Confidence < sampled.Confidence))
                        {
                            best = sampled;
                            break;
                        }
                    }
                }
                else
                {
                    // The counts disagree, so boundaries are searched again with exactly
                    // matrix.Size gaps in each direction, which makes both arrays the same length.
                    columns = FindModuleEdgesFixed(tree.TopLeft, tree.TopRight, tree.BottomLeft, tree.BottomRight, tree.SecondaryWidth / 7f, tree.SecondaryHeight / 7f, matrix.Size);
                    rows = FindModuleEdgesFixed(tree.TopRight, tree.BottomRight, tree.TopLeft, tree.BottomLeft, tree.SecondaryHeight / 7f, tree.SecondaryWidth / 7f, matrix.Size);
                    SampleCells(tree, matrix, columns, rows);
                    CurveCandidate resampled = Decode(matrix, tree);
                    if (resampled != null)
                    {
                        if (best == null || best.Confidence < resampled.Confidence)
                        {
                            best = resampled;
                            break;
                        }
                    }
                }

                // Reached when histogram sampling did not decode. The matrix is rebuilt from the
                // tree's anchors, replacing the one sampled above.
                matrix = BuildAnchorGrid(tree);
                if (matrix != null)
                {
                    SampleByMapping(matrix, tree);
                    CurveCandidate mapped = Decode(matrix, tree);
                    if (mapped != null)
                    {
                        if (best == null || best.Confidence < mapped.Confidence)
                        {
                            best = mapped;
                            break;
                        }
                    }
                    // Solving is the last try for this tree. It reuses the anchor matrix and
                    // returns false when there are no alignment positions, which skips the decode.
                    if (SampleBySolving(matrix, tree))
                    {
                        mapped = Decode(matrix, tree);
                        if (mapped != null)
                        {
                            if (best == null || best.Confidence < mapped.Confidence)
                            {
                                best = mapped;
                                break;
                            }
                        }
                    }
                }
            }
        }
        else
        {
            // With no trees, up to four reads are attempted, rotating the quad's axes between
            // attempts.
            for (int turn = 0; turn < 4; turn++)
            {
                // The loop stops at the first matrix read even if Decode returns null, and
                // AlignToCorner reshapes the quad either way.
                matrix = ReadSmallMatrix(grid, quad);
                if (matrix != null)
                {
                    best = Decode(matrix, quad);
                    AlignToCorner(quad, matrix);
                    break;
                }
                // Both axes turn by 1.5707964, which is pi/2, before the next read.
                quad.AxisX = quad.AxisX.Rotate(1.5707964f);
                quad.AxisY = quad.AxisY.Rotate(1.5707964f);
            }
        }
        if (best == null)
        {
            return false;
        }
        // The list is shared with the caller, so the insert is done under its lock.
        lock (results)
        {
            results.AddFirst(best);
        }
        candidates.AddFirst(best);
        return false;
    }

    /// <summary>
    /// Moves the quad onto a parallelogram sized from the matrix. The corner lying furthest along
    /// the negative AxisX + AxisY diagonal becomes BottomLeft, and the other corners are placed
    /// along AxisX and AxisY from it, scaled by the matrix size times the scaled axis lengths.
    /// </summary>
    private void AlignToCorner(Quad quad, BitMatrix matrix)
    {
        FloatPoint[] corners = new FloatPoint[] { quad.TopLeft, quad.TopRight, quad.BottomLeft, quad.BottomRight };
        Vector diagonal = quad.AxisX + quad.AxisY;
        // A reference point 100000 units out along the negative diagonal makes the nearest corner
        // the most extreme one in that direction. Strict less-than keeps the earlier corner in
        // array order on ties, starting from TopLeft.
        FloatPoint far = new FloatPoint(-diagonal.X, -diagonal.Y) * 100000f;
        float nearest = float.MaxValue;
        FloatPoint origin = quad.TopLeft;
        foreach (FloatPoint corner in corners)
        {
            float distance = (corner - far).LengthSquared;
            if (distance < nearest)
            {
                origin = corner;
                nearest = distance;
            }
        }
        // For example, a scaled X axis of length 3 and a matrix of size 43 give a width of 129.
        float width = quad.ScaledAxisX.Length * matrix.Size;
        float height = quad.ScaledAxisY.Length * matrix.Size;
        FloatPoint across = new FloatPoint(quad.AxisX.X * width, quad.AxisX.Y * width);
        FloatPoint down = new FloatPoint(quad.AxisY.X * height, quad.AxisY.Y * height);
        // BottomLeft stays at the chosen corner, TopLeft and BottomRight lie one side away from
        // it, and TopRight lies both sides away.
        FloatPoint topLeft = origin + down;
        FloatPoint topRight = origin + down + across;
        FloatPoint bottomLeft = origin;
        FloatPoint bottomRight = origin + across;
        quad.SetCorners(topLeft, topRight, bottomLeft, bottomRight);
    }

    /// <summary>
    /// Samples each cell at the midpoint between consecutive boundaries. It interpolates first down
    /// the left and right sides by the row ratio, then across between those two points by the
    /// column ratio. Both boundary arrays need at least matrix.Size + 1 entries.
    /// </summary>
    private void SampleCells(TriangleTree tree, BitMatrix matrix, int[] columns, int[] rows)
    {
        FloatPoint topLeft = tree.TopLeft;
        FloatPoint topRight = tree.TopRight;
        FloatPoint bottomLeft = tree.BottomLeft;
        FloatPoint bottomRight = tree.BottomRight;
        // The top-right corner is shifted one unit in Y and the bottom-left one unit in X before
        // the side vectors are built.
        topRight.Y++;
        bottomLeft.X--;
        Vector leftSide = bottomLeft - topLeft;
        Vector rightSide = bottomRight - topRight;
        // Boundaries are bin indices, but only ratios of their differences are used, so the bin
        // scale cancels. For example, rows 0, 5, 10 with a span of 10 put row 0 at (0 + 5) / 2 /
        // 10 = 0.25 of the way down.
        int rowSpan = rows[rows.Length - 1] - rows[0];
        int columnSpan = columns[columns.Length - 1] - columns[0];
        for (int row = 0; row < matrix.Size; row++)
        {
            float rowRatio = ((rows[row] + rows[row + 1]) / 2f - rows[0]) / rowSpan;
            FloatPoint left = topLeft + leftSide * rowRatio;
            FloatPoint right = topRight + rightSide * rowRatio;
            for (int column = 0; column < matrix.Size; column++)
            {
                float columnRatio = ((columns[column] + columns[column + 1]) / 2f - columns[0]) / columnSpan;
                FloatPoint point = left * (1f - columnRatio) + right * columnRatio;
                bool black = grid.IsBlackAt(point, 0f);
                // Rows are written bottom-up, so sample row 0 lands in the matrix's last row.
                matrix.Cells[matrix.Size - 1 - row][column] = black;
            }
        }
    }

    /// <summary>
    /// Finds module boundaries along the start→end direction. Scan lines run parallel between the
    /// start-end side and the farStart-farEnd side, and each colour change along a line is counted
    /// into a histogram of 5 bins per module. Histogram peaks become boundaries, and wide gaps
    /// between peaks are filled evenly. The returned values are bin indices, not image coordinates.
    /// </summary>
    private int[] FindModuleEdges(FloatPoint start, FloatPoint end, FloatPoint farStart, FloatPoint farEnd, float acrossModule, float alongModule)
    {
        Vector startSide = farStart - start;
        Vector endSide = farEnd - end;
        Vector acrossVector = end - start;
        float across = acrossVector.Length;
        Vector alongVector = farStart - start;
        float along = alongVector.Length;

        // The number of lines follows the far side's length in modules, and the bin count follows
        // the near side's. For example, along = across = 210 with both module sizes 6 gives 35
        // lines spaced 1/35 apart and (35 + 1) * 5 = 180 bins.
        int lineCount = (int)Math.Round((double)(along / alongModule));
        int moduleCount = (int)Math.Round((double)(across / acrossModule));
        float step = 1f / lineCount;
        int resolution = 5;
        int binCount = (moduleCount + 1) * resolution;
        int[] weights = new int[binCount];

        // Both ends are pushed out by half a module, so changes at the outer boundaries fall
        // inside the line; the bin count has room for one module more than the side measures.
        Vector direction = (end - start).Normalized;
        start -= direction * (acrossModule / 2f);
        end += direction * (acrossModule / 2f);

        // Lines sit at the middle of each strip, at ratios step/2, 3·step/2 and so on up to 1.
        for (float ratio = step / 2f; ratio <= 1f; ratio += step)
        {
            FloatPoint lineStart = start + startSide * ratio;
            FloatPoint lineEnd = end + endSide * ratio;
            LineWalker walker = new LineWalker((GridPoint)lineStart, (GridPoint)lineEnd);
            Vector line = lineEnd - lineStart;
            float lineLength = line.Length;
            // Only changes of colour are counted; the colour at the line's first point sets the
            // starting state.
            bool black = grid.IsBlack(walker.Current);
            while (!walker.IsDone())
            {
                if (black != grid.IsBlack(walker.Current))
                {
                    // A change is placed by its travelled distance as a fraction of the line
                    // length. With 180 bins, a change halfway along goes to bin 90.
                    Vector travelled = walker.Position - lineStart;
                    float fraction = travelled.Length / lineLength;
                    int bin = (int)Math.Round((double)(fraction * binCount));
                    // Rounding and the extended ends can push the bin past either end, so it is
                    // clamped into 0..binCount-1.
                    if (bin < 0)
                    {
                        bin = 0;
                    }
                    else if (bin >= binCount)
                    {
                        bin = binCount - 1;
                    }
                    weights[bin]++;
                    black = !black;
                }
                walker.Advance();
            }
        }

        LinkedList<int> peaks = new LinkedList<int>();
        for (int bin = 0; bin < weights.Length; bin++)
        {
            if (IsPeak(weights, bin))
            {
                peaks.AddLast(bin);
            }
        }

        int[] positions = new int[peaks.Count];
        peaks.CopyTo(positions, 0);
        // The filters run in a fixed order: first weak peaks against the strongest, then pairs
        // without a deep enough valley between them, then peaks closer than resolution / 2, which
        // is 2 in integer arithmetic.
        positions = DropWeakPeaks(weights, positions);
        positions = MergeShallowPeaks(weights, positions);
        positions = DropClosePeaks(weights, positions, resolution / 2);
        LinkedList<int> filled = new LinkedList<int>();
        for (int index = 0; index < positions.Length; index++)
        {
            if (index > 0)
            {
                int previous = positions[index - 1];
                int gap = positions[index] - previous;
                float modules = (float)gap / resolution;
                // A gap over 1.7 modules is split evenly. A gap of 15 bins is 3 modules, so
                // boundaries are inserted at previous + 5 and previous + 10. A gap of 8 bins is
                // 1.6 modules and is left alone.
                if (modules > 1.7f)
                {
                    int count = (int)Math.Round((double)modules);
                    float spacing = (float)gap / count;
                    for (int part = 1; part < count; part++)
                    {
                        filled.AddLast(previous + (int)Math.Round((double)(part * spacing)));
                    }
                }
            }
            filled.AddLast(positions[index]);
        }
        int[] result = new int[filled.Count];
        filled.CopyTo(result, 0);
        return result;
    }

    /// <summary>
    /// Builds the same colour-change histogram as FindModuleEdges, but returns exactly count + 1
    /// boundaries. They are spaced evenly between the outermost peaks, and each inner one is
    /// snapped to a nearby peak.
    /// </summary>
    private int[] FindModuleEdgesFixed(
            FloatPoint start, FloatPoint end, FloatPoint farStart, FloatPoint farEnd, float acrossModule, float alongModule,
            int count)
    {
        Vector startSide = farStart - start;
        Vector endSide = farEnd - end;
        Vector acrossVector = end - start;
        float across = acrossVector.Length;
        Vector alongVector = farStart - start;
        float along = alongVector.Length;

        int lineCount = (int)Math.Round((double)(along / alongModule));
        int moduleCount = (int)Math.Round((double)(across / acrossModule));
        float step = 1f / lineCount;
        int resolution = 5;
        int binCount = (moduleCount + 1) * resolution;
        int[] weights = new int[binCount];

        Vector direction = (end - start).Normalized;
        start -= direction * (acrossModule / 2f);
        end += direction * (acrossModule / 2f);

        for (float ratio = step / 2f; ratio <= 1f; ratio += step)
        {
            FloatPoint lineStart = start + startSide * ratio;
            FloatPoint lineEnd = end + endSide * ratio;
            LineWalker walker = new LineWalker((GridPoint)lineStart, (GridPoint)lineEnd);
            Vector line = lineEnd - lineStart;
            float lineLength = line.Length;
            bool black = grid.IsBlack(walker.Current);
            while (!walker.IsDone())
            {
                if (black != grid.IsBlack(walker.Current))
                {
                    Vector travelled = walker.Position - lineStart;
                    float fraction = travelled.Length / lineLength;
                    int bin = (int)Math.Round((double)(fraction * binCount));
                    if (bin < 0)
                    {
                        bin = 0;
                    }
                    else if (bin >= binCount)
                    {
                        bin = binCount - 1;
                    }
                    weights[bin]++;
                    black = !black;
                }
                walker.Advance();
            }
        }

        int[] positions = new int[count + 1];
        // The outer boundaries are the first peaks found walking inward, at most resolution bins,
        // from either end of the histogram.
        positions[0] = FindPeak(weights, 0, 1, resolution);
        positions[count] = FindPeak(weights, weights.Length - 1, -1, resolution);

        // For example, outer peaks at 3 and 213 with count 42 give a spacing of 5, so the first
        // inner guess is 8.
        float spacing = (float)(positions[count] - positions[0]) / (float)count;
        float expected = positions[0];
        for (int index = 1; index < count; index++)
        {
            expected += spacing;
            int center = (int)Math.Round((double)expected);
            // From the rounded guess, the backward walk starts one bin below it and the forward
            // walk at the guess itself, each covering at most resolution bins.
            int before = FindPeak(weights, center, -1, resolution);
            int after = FindPeak(weights, center, 1, resolution);
            // If the backward peak lies within 2 bins of the boundary just placed, it is treated
            // as that same boundary and the forward peak is used instead.
            if (before - positions[index - 1] < resolution / 2)
            {
                positions[index] = after;
                continue;
            }
            // Otherwise the nearer peak wins, and equal distances choose the forward peak.
            if (center - before < after - center)
            {
                positions[index] = before;
                continue;
            }
            positions[index] = after;
        }
        return positions;
    }

    // walks from the origin in the given direction for at most limit steps and stops at the first peak or the array's end
    private int FindPeak(int[] weights, int origin, int step, int limit)
    {
        // A backward walk starts one step from the origin, so a peak exactly at the origin is
        // found only by a forward walk. When no peak is met, the result is origin + limit * step;
        // for example, origin 40, step -1 and limit 5 give 35.
        int count = step < 0 ? 1 : 0;
        int position = origin + count * step;
        for (; count < limit; count++, position += step)
        {
            if (position < 0 || position >= weights.Length)
            {
                break;
            }
            if (IsPeak(weights, position))
            {
                break;
            }
        }
        return position;
    }

    // index in an ordered list where the value fits, or -1 if a neighbour lies within the tolerance
    private int FindInsertionIndex(ArrayList values, int value, int tolerance)
    {
        // An empty list returns 0 without any tolerance check.
        if (values.Count == 0)
        {
            return 0;
        }
        // Values must be ascending; the scan stops at the first value not below the new one.
        int index = 0;
        while (index < values.Count && (int)values[index] < value)
        {
            index++;
        }
        if (index > 0)
        {
            // Both neighbours are checked inclusively. With values 10 and 20 and tolerance 3, the
            // value 13 and the value 17 each give -1, while 14 gives index 1.
            int lower = value - (int)values[index - 1];
            if (lower <= tolerance)
            {
                return -1;
            }
        }
        if (index < values.Count)
        {
            int higher = (int)values[index] - value;
            if (higher <= tolerance)
            {
                return -1;
            }
        }
        return index;
    }

    // true if the value is higher than the nearest differing values on both sides
    private bool IsPeak(int[] weights, int index)
    {
        // Equal neighbours are skipped first, so a plateau is judged by the values just beyond it
        // and every bin of a high plateau counts as a peak. In [1, 3, 3, 2], indices 1 and 2 are
        // both peaks.
        int left = index - 1;
        while (left >= 0 && weights[index] == weights[left])
        {
            left--;
        }
        int right = index + 1;
        while (right < weights.Length && weights[index] == weights[right])
        {
            right++;
        }
        // There is no left check when the run reaches index 0, and a run that reaches the end
        // counts as higher on the right.
        if (left >= 0 && weights[index] <= weights[left])
        {
            return false;
        }
        if (right == weights.Length)
        {
            return true;
        }
        return weights[index] > weights[right];
    }

    // keeps only peaks whose weight exceeds a quarter of the strongest one
    private int[] DropWeakPeaks(int[] weights, int[] peaks)
    {
        // strongest holds a bin index, not a weight.
        int strongest = -1;
        for (int index = 0; index < peaks.Length; index++)
        {
            if (strongest == -1 || weights[peaks[index]] > weights[strongest])
            {
                strongest = peaks[index];
            }
        }
        // The threshold is an integer quarter that must be strictly exceeded. A strongest weight
        // of 10 gives a threshold of 2, so a weight of 2 is dropped and 3 is kept.
        int threshold = weights[strongest] / 4;
        LinkedList<int> kept = new LinkedList<int>();
        for (int index = 0; index < peaks.Length; index++)
        {
            if (weights[peaks[index]] > threshold)
            {
                kept.AddLast(peaks[index]);
            }
        }
        int[] result = new int[kept.Count];
        kept.CopyTo(result, 0);
        return result;
    }

    // removes the lower of two peaks whose separating valley is not deep enough
    private int[] MergeShallowPeaks(int[] weights, int[] peaks)
    {
        ArrayList kept = new ArrayList(peaks);
        ArrayList valleys = new ArrayList();
        // Each valley is the lowest weight from the left peak up to, but not including, the right
        // peak.
        for (int index = 0; index < peaks.Length - 1; index++)
        {
            int lowest = peaks[index];
            for (int bin = peaks[index] + 1; bin < peaks[index + 1]; bin++)
            {
                if (weights[bin] < weights[lowest])
                {
                    lowest = bin;
                }
            }
            valleys.Add(weights[lowest]);
        }
        bool done = false;
        // Each pass restarts from the left and merges only the first qualifying pair, repeating
        // until no pair qualifies.
        while (!done)
        {
            int merge = -1;
            for (int index = 0; index < valleys.Count && merge == -1; index++)
            {
                int leftPeak = weights[(int)kept[index]];
                int rightPeak = weights[(int)kept[index + 1]];
                int valley = (int)valleys[index];
                // The thirds are integer. Peaks of 9 and 12 with a valley of 4 merge, because 4 >
                // 9 / 3 = 3.
                if (valley > leftPeak / 3 || valley > rightPeak / 3)
                {
                    merge = index;
                }
            }
            if (merge != -1)
            {
                int leftWeight = weights[(int)kept[merge]];
                int rightWeight = weights[(int)kept[merge + 1]];
                // The lower peak is removed, and on a tie the right one goes.
                if (leftWeight < rightWeight)
                {
                    kept.RemoveAt(merge);
                    // When a peak disappears, the two valleys on either side become one and keep
                    // the lower value.
                    if (merge > 0 && (int)valleys[merge] < (int)valleys[merge - 1])
                    {
                        valleys[merge - 1] = valleys[merge];
                    }
                    valleys.RemoveAt(merge);
                }
                else
                {
                    kept.RemoveAt(merge + 1);
                    if (merge + 1 < valleys.Count && (int)valleys[merge] < (int)valleys[merge + 1])
                    {
                        valleys[merge + 1] = valleys[merge];
                    }
                    valleys.RemoveAt(merge);
                }
            }
            else
            {
                done = true;
            }
        }
        int[] result = new int[kept.Count];
        kept.CopyTo(result, 0);
        return result;
    }

    // keeps the first peak and every following one that lies more than the minimum gap after its predecessor
    private int[] DropClosePeaks(int[] weights, int[] peaks, int minimumGap)
    {
        ArrayList kept = new ArrayList();
        kept.Add(peaks[0]);
        // The gap is measured from the previous input peak, even if that peak was dropped. With
        // minimumGap 2, peaks 10, 11, 12 keep only 10, while 10, 13, 14 keep 10 and 13. At least
        // one peak is required.
        for (int index = 1; index < peaks.Length; index++)
        {
            int gap = peaks[index] - peaks[index - 1];
            if (gap > minimumGap)
            {
                kept.Add(peaks[index]);
            }
        }
        int[] result = new int[kept.Count];
        kept.CopyTo(result, 0);
        return result;
    }

    /// <summary>
    /// Counts alternating cell pairs along a row and a column outside the quad to pick a size, then
    /// reads the whole matrix. It uses a CurveMapper centred on the quad with one seventh of each
    /// side as the cell step.
    /// </summary>
    private BitMatrix ReadSmallMatrix(Grid source, Quad quad)
    {
        bool[][] cells = new bool[1][];
        cells[0] = new bool[2];
        CurveMapper mapper = new CurveMapper(quad.Center(), quad.AxisX * quad.Width / 7f, quad.AxisY * quad.Height / 7f);
        int columns = 0;
        // Each step reads two cells at (4 + 2·columns, -3). Counting continues while the first
        // cell is false and the second true, for at most 5 pairs. An exception from ReadCells ends
        // the count where it stands.
        for (; columns < 5; columns++)
        {
            try
            {
                mapper.ReadCells(source, cells, new GridPoint(4 + 2 * columns, -3), new GridPoint(0, 0), 2, 1);
                if (cells[0][0])
                {
                    break;
                }
                if (!cells[0][1])
                {
                    break;
                }
            }
            catch (Exception)
            {
                break;
            }
        }
        cells = new bool[2][];
        cells[0] = new bool[1];
        cells[1] = new bool[1];
        int rows = 0;
        // The same count runs down the column at x = -3, with one cell above the other.
        for (; rows < 5; rows++)
        {
            try
            {
                mapper.ReadCells(source, cells, new GridPoint(-3, 4 + 2 * rows), new GridPoint(0, 0), 1, 2);
                if (cells[0][0] || !cells[1][0])
                {
                    break;
                }
            }
            catch (Exception)
            {
                break;
            }
        }
        // The smaller count must be 2 to 5, so the argument 39 + timing is 41 to 44. For example,
        // counts 3 and 4 give timing 3 and BitMatrix(42).
        int timing = Math.Min(columns, rows);
        if (timing < 2 || timing > 5)
        {
            return null;
        }
        BitMatrix matrix = new BitMatrix(39 + timing);
        int height = matrix.Cells.Length;
        int width = height > 0 ? matrix.Cells[0].Length : 0;
        // The full read starts at cell (-3, -3), the same origin both counts were taken from.
        mapper.ReadCells(source, matrix.Cells, new GridPoint(-3, -3), new GridPoint(0, 0), width, height);
        return matrix;
    }

    /// <summary>
    /// Estimates a size from the tree and builds an empty matrix. It then fills a square anchor
    /// grid, alignment count + 2 on each side, with points and step sizes. Anchors around the three
    /// finders are fixed, the top row and left column are blended, and the rest are predicted from
    /// neighbours and refined against the image where possible.
    /// </summary>
    private BitMatrix BuildAnchorGrid(TriangleTree tree)
    {
        // For example, a Span of 450 with ModuleWidth 10 gives (45 - 10) / 4 = 8.75, which rounds
        // to 9.
        int version = (int)Math.Round((double)((tree.Span / tree.ModuleWidth - 10f) / 4f));
        if (version < 1)
        {
            return null;
        }
        BitMatrix matrix;
        // Below 7 the estimate is used as is. From 7 up, FormatReader is asked; if it fails, an
        // estimate of exactly 7 becomes 6 and larger ones are kept.
        if (version < 7)
        {
            matrix = new BitMatrix(version);
        }
        else
        {
            int readVersion = FormatReader.ReadVersion(grid, tree);
            if (readVersion < 0)
            {
                if (version == 7)
                {
                    readVersion = 6;
                }
                else
                {
                    readVersion = version;
                }
            }
            if (readVersion > 40)
            {
                return null;
            }
            matrix = new BitMatrix(readVersion);
        }

        // Module sizes are recomputed from the distance between finder centres over Size - 7
        // modules; for example, 460 units at Size 53 gives 10.
        tree.ModuleWidth = (tree.CornerCenter - tree.RightCenter).Length / (matrix.Size - 7);
        tree.ModuleHeight = (tree.CornerCenter - tree.BottomCenter).Length / (matrix.Size - 7);

        // A null position list aborts. An empty one returns the matrix without any anchor grid, a
        // case SampleByMapping handles with a CellFitter.
        if (matrix.AlignmentPositions == null)
        {
            return null;
        }

        int count = matrix.AlignmentPositions.Length;
        // Each finder's axes are scaled to one module and used to step from finder centres to
        // anchor points.
        Vector cornerX = tree.CornerFinder.AxisX * tree.CornerFinder.Width / 7f;
        Vector cornerY = tree.CornerFinder.AxisY * tree.CornerFinder.Height / 7f;
        Vector bottomX = tree.BottomFinder.AxisX * tree.BottomFinder.Width / 7f;
        Vector bottomY = tree.BottomFinder.AxisY * tree.BottomFinder.Height / 7f;
        Vector rightX = tree.RightFinder.AxisX * tree.RightFinder.Width / 7f;
        Vector rightY = tree.RightFinder.AxisY * tree.RightFinder.Height / 7f;
        if (count == 0)
        {
            return matrix;
        }

        int size = count + 2;
        FloatPoint[][] anchors = matrix.AnchorPoints = new FloatPoint[size][];
        float[][] stepsX = matrix.StepXGrid = new float[size][];
        float[][] stepsY = matrix.StepYGrid = new float[size][];
        for (int row = 0; row < size; row++)
        {
            anchors[row] = new FloatPoint[size];
            stepsX[row] = new float[size];
            stepsY[row] = new float[size];
            for (int column = 0; column < size; column++)
            {
                anchors[row][column] = FloatPoint.Empty;
                stepsX[row][column] = 0f;
                stepsY[row][column] = 0f;
            }
        }

        // The corner finder supplies the anchors in rows and columns 0 and 1, placed 3.5 modules
        // before and 2.5 modules past its centre on each axis. All four take its step sizes.
        anchors[0][0] = tree.CornerCenter - cornerX * 3.5f - cornerY * 3.5f;
        anchors[0][1] = tree.CornerCenter + cornerX * 2.5f - cornerY * 3.5f;
        anchors[1][0] = tree.CornerCenter - cornerX * 3.5f + cornerY * 2.5f;
        anchors[1][1] = tree.CornerCenter + cornerX * 2.5f + cornerY * 2.5f;

        stepsX[0][0] = stepsX[0][1] = stepsX[1][0] = stepsX[1][1] = tree.CornerFinder.StepX;
        stepsY[0][0] = stepsY[0][1] = stepsY[1][0] = stepsY[1][1] = tree.CornerFinder.StepY;

        // The right finder fills rows 0 and 1 of the last column, and the bottom finder fills
        // columns 0 and 1 of the last row.
        anchors[0][size - 1] = tree.RightCenter + rightX * 3.5f - rightY * 3.5f;
        anchors[1][size - 1] = tree.RightCenter + rightX * 3.5f + rightY * 2.5f;

        stepsX[0][size - 1] = stepsX[1][size - 1] = tree.RightFinder.StepX;
        stepsY[0][size - 1] = stepsY[1][size - 1] = tree.RightFinder.StepY;

        anchors[size - 1][0] = tree.BottomCenter - bottomX * 3.5f + bottomY * 3.5f;
        anchors[size - 1][1] = tree.BottomCenter + bottomX * 2.5f + bottomY * 3.5f;

        stepsX[size - 1][0] = stepsX[size - 1][1] = tree.BottomFinder.StepX;
        stepsY[size - 1][0] = stepsY[size - 1][1] = tree.BottomFinder.StepY;

        // When the last alignment position is within 11 of the matrix size, the second-to-last
        // column and row are also placed from the right and bottom finders. For example, Size 45
        // with a last position of 38 gives a gap of 7 and an offset of 3.5.
        int lastGap = matrix.Size - matrix.AlignmentPositions[count - 1];
        if (lastGap <= 11)
        {
            float offset = lastGap - 3.5f;

            anchors[0][size - 2] = tree.RightCenter - rightX * offset - rightY * 3.5f;
            anchors[1][size - 2] = tree.RightCenter - rightX * offset + rightY * 2.5f;

            stepsX[0][size - 2] = stepsX[1][size - 2] = tree.RightFinder.StepX;
            stepsY[0][size - 2] = stepsY[1][size - 2] = tree.RightFinder.StepY;

            anchors[size - 2][0] = tree.BottomCenter - bottomX * 3.5f - bottomY * offset;
            anchors[size - 2][1] = tree.BottomCenter + bottomX * 2.5f - bottomY * offset;

            stepsX[size - 2][0] = stepsX[size - 2][1] = tree.BottomFinder.StepX;
            stepsY[size - 2][0] = stepsY[size - 2][1] = tree.BottomFinder.StepY;
        }

        // Each inner top-row anchor blends a prediction from the top-left anchor with one from the
        // top-right, weighted by squared fractions so the nearer end dominates. Position 11 of
        // Size 45 gives weights 0.5625 and 0.0625, taking about 90% from the start side. Step
        // sizes are blended the same way.
        for (int index = 1; index < count - 1; index++)
        {
            FloatPoint fromStart = anchors[0][0] + cornerX * (float)matrix.AlignmentPositions[index];
            FloatPoint fromEnd = anchors[0][size - 1] - rightX * (float)(matrix.Size - 1 - matrix.AlignmentPositions[index]);
            float endWeight = (float)matrix.AlignmentPositions[index] / (float)(matrix.Size - 1);
            float startWeight = 1f - endWeight;
            endWeight *= endWeight;
            startWeight *= startWeight;
            FloatPoint blended = (fromStart * startWeight + fromEnd * endWeight) / (startWeight + endWeight);
            anchors[0][1 + index] = blended;
            stepsX[0][1 + index] = (stepsX[0][0] * startWeight + stepsX[0][size - 1] * endWeight) / (startWeight + endWeight);
            stepsY[0][1 + index] = (stepsY[0][0] * startWeight + stepsY[0][size - 1] * endWeight) / (startWeight + endWeight);
        }
        // The same blend runs down the left column, using the corner and bottom finders.
        for (int index = 1; index < count - 1; index++)
        {
            FloatPoint fromStart = anchors[0][0] + cornerY * (float)matrix.AlignmentPositions[index];
            FloatPoint fromEnd = anchors[size - 1][0] - bottomY * (float)(matrix.Size - 1 - matrix.AlignmentPositions[index]);
            float endWeight = (float)matrix.AlignmentPositions[index] / (float)(matrix.Size - 1);
            float startWeight = 1f - endWeight;
            endWeight *= endWeight;
            startWeight *= startWeight;
            FloatPoint blended = (fromStart * startWeight + fromEnd * endWeight) / (startWeight + endWeight);
            anchors[1 + index][0] = blended;
            stepsX[1 + index][0] = (stepsX[0][0] * startWeight + stepsX[size - 1][0] * endWeight) / (startWeight + endWeight);
            stepsY[1 + index][0] = (stepsY[0][0] * startWeight + stepsY[size - 1][0] * endWeight) / (startWeight + endWeight);
        }

        // Row-major order ensures the anchors above and to the left are set before a gap is
        // filled.
        for (int row = 1; row < size; row++)
        {
            for (int column = 1; column < size; column++)
            {
                if (anchors[row][column].IsEmpty)
                {
                    FloatPoint estimate = (FloatPoint)GridPoint.Empty;
                    // The curve and ratio estimates need two set anchors above and two to the
                    // left, with both spacings over 15 units. Interior anchors then come from
                    // intersecting the two PathBuilder3 curves. Anchors in the last column or row
                    // are extrapolated by the ratio of the neighbouring column's or row's last two
                    // steps.
                    if (column > 1 && row > 1)
                    {
                        Vector verticalStep = anchors[row - 1][column] - anchors[row - 2][column];
                        Vector horizontalStep = anchors[row][column - 1] - anchors[row][column - 2];
                        if (verticalStep.Length > 15f && horizontalStep.Length > 15f)
                        {
                            if (column < size - 1 && row < size - 1)
                            {
                                PathBuilder3 verticalPath = new PathBuilder3(anchors[row - 2][column]);
                                verticalPath.Add(anchors[row - 2][column]);
                                verticalPath.Add(anchors[row - 1][column]);

                                PathBuilder3 horizontalPath = new PathBuilder3(anchors[row][column - 2]);
                                horizontalPath.Add(anchors[row][column - 2]);
                                horizontalPath.Add(anchors[row][column - 1]);

                                CurvePath verticalCurve = verticalPath.Path;
                                CurvePath horizontalCurve = horizontalPath.Path;
                                estimate = verticalCurve.Intersect(horizontalCurve);
                            }
                            else if (column < size - 1)
                            {
                                Vector previousStep = anchors[row - 1][column - 1] - anchors[row - 2][column - 1];
                                Vector lastStep = anchors[row][column - 1] - anchors[row - 1][column - 1];
                                Vector columnStep = anchors[row - 1][column] - anchors[row - 2][column];
                                float ratio = lastStep.Length / previousStep.Length;
                                estimate = anchors[row - 1][column] + columnStep * ratio;
                            }
                            else
                            {
                                Vector previousStep = anchors[row - 1][column - 1] - anchors[row - 1][column - 2];
                                Vector lastStep = anchors[row - 1][column] - anchors[row - 1][column - 1];
                                Vector rowStep = anchors[row][column - 1] - anchors[row][column - 2];
                                float ratio = lastStep.Length / previousStep.Length;
                                estimate = anchors[row][column - 1] + rowStep * ratio;
                            }
                        }
                    }
                    // Otherwise, or if no estimate was made, the parallelogram rule applies: the
                    // left neighbour plus the step from the upper-left anchor to the upper one.
                    if (estimate.IsEmpty)
                    {
                        estimate = anchors[row][column - 1] + (anchors[row - 1][column] - anchors[row - 1][column - 1]);
                    }
                    anchors[row][column] = estimate;
                    // Step sizes average the left and upper neighbours.
                    stepsX[row][column] = (stepsX[row][column - 1] + stepsX[row - 1][column]) / 2f;
                    stepsY[row][column] = (stepsY[row][column - 1] + stepsY[row - 1][column]) / 2f;
                    // Anchors off the last row and column are checked against the image. The nine
                    // probe offsets are tried in order until RefineCorner succeeds; if none does,
                    // the estimate stands.
                    if (column != size - 1 && row != size - 1)
                    {
                        FloatPoint approximate = estimate;
                        float searchSize = tree.ModuleWidth * 3f;
                        GridPoint[] offsets = new GridPoint[] { new GridPoint(0, 0), new GridPoint(1, 0), new GridPoint(-1, 0), new GridPoint(0, 1), new GridPoint(0, -1), new GridPoint(2, 0), new GridPoint(-2, 0), new GridPoint(0, 2), new GridPoint(0, -2) };
                        foreach (GridPoint offset in offsets)
                        {
                            float stepX, stepY;
                            if (RefineCorner(tree, approximate, offset, searchSize, out estimate, out stepX, out stepY))
                            {
                                // A refined anchor in row 1 or column 1 moves its row-0 or
                                // column-0 partner by the same shift.
                                if (row == 1)
                                {
                                    anchors[0][column] += estimate - approximate;
                                }
                                if (column == 1)
                                {
                                    anchors[row][0] += estimate - approximate;
                                }
                                anchors[row][column] = estimate;
                                break;
                            }
                        }
                    }
                }
            }
        }

        // tree.TopRight is overwritten with the anchor in the last row and column.
        tree.TopRight = anchors[size - 1][size - 1];
        return matrix;
    }

    /// <summary>
    /// With no alignment positions, the whole matrix is fitted by a CellFitter from the three
    /// finders. Otherwise each anchor-grid cell maps one rectangular band of matrix cells through a
    /// CurveMapper built on its four anchors. For example, positions 6 and 22 with Size 45 give
    /// bands 0–6, 6–22 and 22–45 in each direction.
    /// </summary>
    private bool SampleByMapping(BitMatrix matrix, TriangleTree tree)
    {
        int count = matrix.AlignmentPositions.Length;
        if (count == 0)
        {
            CellFitter fitter = new CellFitter(matrix.Size, matrix.Size, 7, tree.CornerFinder, tree.BottomFinder, tree.RightFinder);
            fitter.Fit(grid, matrix.Cells);
            return true;
        }
        int size = count + 2;
        int top = 0;
        // top and left carry each band's start over from the previous band's end, so the bands
        // tile the matrix without gaps.
        for (int row = 1; row < size; row++)
        {
            int bottom = row <= count ? matrix.AlignmentPositions[row - 1] : matrix.Size;
            int left = 0;
            for (int column = 1; column < size; column++)
            {
                int right = column <= count ? matrix.AlignmentPositions[column - 1] : matrix.Size;
                FloatPoint[][] anchors = matrix.AnchorPoints;
                CurveMapper mapper = new CurveMapper(
                        right - left, bottom - top,
                        anchors[row - 1][column - 1], anchors[row][column - 1], anchors[row - 1][column], anchors[row][column],
                        true);
                mapper.ReadRegion(grid, matrix.Cells, new GridPoint(0, 0), new GridPoint(left, top), right - left, bottom - top);
                left = right;
            }
            top = bottom;
        }
        return true;
    }

    /// <summary>
    /// Uses the same banding as SampleByMapping, but each band is filled by a ConvergenceSolver
    /// from its four anchors and their step sizes.
    /// </summary>
    private bool SampleBySolving(BitMatrix matrix, TriangleTree tree)
    {
        int count = matrix.AlignmentPositions.Length;
        // Returns false with no positions, because no anchor or step grids were built in that
        // case.
        if (count == 0)
        {
            return false;
        }
        // All cells are reset to false before any region is solved.
        for (int row = 0; row < matrix.Cells.Length; row++)
        {
            bool[] cells = matrix.Cells[row];
            for (int column = 0; column < matrix.Cells[row].Length; column++)
            {
                cells[column] = false;
            }
        }
        int size = count + 2;
        int top = 0;
        for (int row = 1; row < size; row++)
        {
            int bottom = row <= count ? matrix.AlignmentPositions[row - 1] : matrix.Size;
            int left = 0;
            for (int column = 1; column < size; column++)
            {
                int right = column <= count ? matrix.AlignmentPositions[column - 1] : matrix.Size;
                FloatPoint[][] anchors = matrix.AnchorPoints;
                float[][] stepsX = matrix.StepXGrid;
                float[][] stepsY = matrix.StepYGrid;
                ConvergenceSolver solver = new ConvergenceSolver(
                        right - left, bottom - top,
                        anchors[row - 1][column - 1], anchors[row][column - 1], anchors[row - 1][column], anchors[row][column],
                        stepsX[row - 1][column - 1], stepsX[row][column - 1], stepsX[row - 1][column], stepsX[row][column],
                        stepsY[row - 1][column - 1], stepsY[row][column - 1], stepsY[row - 1][column], stepsY[row][column]);
                solver.Solve(grid, matrix.Cells, new GridPoint(left, top));
                left = right;
            }
            top = bottom;
        }
        return true;
    }

    /// <summary>
    /// Probes the image near an approximate anchor and measures edge distances in the four tree
    /// directions. The result is accepted only when the measured box is close to square and close
    /// to searchSize. The corner is then placed a third of the way down and across from the
    /// top-left of that box.
    /// </summary>
    private bool RefineCorner(TriangleTree tree, FloatPoint approximate, GridPoint offset, float searchSize, out FloatPoint corner, out float stepX, out float stepY)
    {
        // The probe sits half a module plus half the offset along each tree direction. An offset
        // of (2, 0) moves 1.5 modules along X and half a module along Y.
        FloatPoint probe = approximate + tree.DirectionX * (tree.ModuleWidth * (0.5f + offset.X / 2f)) + tree.DirectionY * (tree.ModuleHeight * (0.5f + offset.Y / 2f));
        int probeX = (int)Math.Truncate((double)probe.X);
        int probeY = (int)Math.Truncate((double)probe.Y);
        GridPoint center = new GridPoint(probeX, probeY);
        // reach is a sixth of searchSize, rounded, minus one, and never negative; a searchSize of
        // 30 gives 5 - 1 = 4.
        int reach = (int)Math.Round((double)(searchSize / 3f / 2f)) - 1;
        if (reach < 0)
        {
            reach = 0;
        }
        FloatPoint top = grid.FindEdge((FloatPoint)center, -tree.DirectionY, reach);
        FloatPoint bottom = grid.FindEdge((FloatPoint)center, tree.DirectionY, reach);
        FloatPoint left = grid.FindEdge((FloatPoint)center, -tree.DirectionX, reach);
        FloatPoint right = grid.FindEdge((FloatPoint)center, tree.DirectionX, reach);
        Vector span = left - right;
        float width = span.Length;
        span = top - bottom;
        float height = span.Length;
        // The first check uses tolerance 0.3 for squareness and 0.2 for size. On failure, the
        // longer direction is re-probed from a point one sixth of the way across it, and only the
        // shorter measurement is redone.
        if (!FloatMath.IsClose(width / height, 1f, 0.3f) ||
            !FloatMath.IsClose(width / searchSize, 1f, 0.2f))
        {
            if (width > height)
            {
                probe = left * 0.8333333f + right * 0.16666667f;
                center = new GridPoint((int)Math.Truncate((double)probe.X), (int)Math.Truncate((double)probe.Y));
                top = grid.FindEdge((FloatPoint)center, -tree.DirectionY, reach);
                bottom = grid.FindEdge((FloatPoint)center, tree.DirectionY, reach);
                span = top - bottom;
                height = span.Length;
            }
            else
            {
                probe = top * 0.8333333f + bottom * 0.16666667f;
                center = new GridPoint((int)Math.Truncate((double)probe.X), (int)Math.Truncate((double)probe.Y));
                left = grid.FindEdge((FloatPoint)center, -tree.DirectionX, reach);
                right = grid.FindEdge((FloatPoint)center, tree.DirectionX, reach);
                span = left - right;
                width = span.Length;
            }
        }
        stepX = stepY = 0f;
        // Final acceptance uses the looser tolerances 0.4 and 0.3. On failure, the corner is
        // FloatPoint.Empty and both steps are zero.
        if (!FloatMath.IsClose(width / height, 1f, 0.4f) ||
            !FloatMath.IsClose(width / searchSize, 1f, 0.3f))
        {
            corner = FloatPoint.Empty;
            return false;
        }
        Vector vertical = bottom - top;
        // The probe becomes the centre of the integer pixel it was truncated into.
        probe = new FloatPoint(0.5f + center.X, 0.5f + center.Y);
        Vector horizontal = right - left;
        span = probe - top;
        float above = span.Length;
        span = probe - bottom;
        float below = span.Length;
        // ratio places the probe between the top and bottom edges; 6 above and 4 below gives 0.6.
        // The corner starts that fraction of the height back up from the left edge point, then
        // moves a third down and a third across.
        float ratio = above / (above + below);
        FloatPoint start = left - vertical * ratio;
        corner = start + vertical / 3f + horizontal / 3f;
        // Step sizes are a third of the measured width and height.
        stepX = width / 3f;
        stepY = height / 3f;
        return true;
    }

    /// <summary>
    /// On success, the candidate passed in is given Annotations and Confidence and returned, so
    /// repeated calls on the same tree overwrite earlier values. On failure, null is returned and
    /// the candidate is left unchanged.
    /// </summary>
    private CurveCandidate Decode(BitMatrix matrix, CurveCandidate candidate)
    {
        if (matrix != null)
        {
            float confidence;
            BitArray bits = ReadCodewords(matrix, out confidence);
            if (bits != null)
            {
                Annotation2[] segments = DecodeSegments(matrix, bits);
                if (segments != null)
                {
                    // The default encoding fills only TextChunk segments whose Encoding is null.
                    if (defaultEncoding != null)
                    {
                        foreach (Annotation2 segment in segments)
                        {
                            TextChunk text = segment as TextChunk;
                            if (text != null && text.Encoding == null)
                            {
                                text.Encoding = defaultEncoding;
                            }
                        }
                    }
                    candidate.Annotations = segments;
                    candidate.Confidence = confidence;
                    return candidate;
                }
            }
            // Only failed reads are checked for IsDegenerate.
            if (matrix.IsDegenerate)
            {
                IsDegenerate = true;
            }
        }
        return null;
    }

    private BitArray ReadCodewords(BitMatrix matrix, out float confidence)
    {
        // Confidence stays at 1 whenever null is returned before correction.
        confidence = 1f;
        if (!matrix.ReadFormat())
        {
            return null;
        }
        // The mask is removed in place, after the format has been read successfully.
        matrix.RemoveMask();
        // Each layout entry holds a block's data codeword count, then its correction codeword
        // count.
        int[][] layout = matrix.GetBlockLayout();
        int blockCount = layout.Length;
        int[][] blocks = new int[blockCount][];
        for (int block = 0; block < blockCount; block++)
        {
            blocks[block] = new int[layout[block][0] + layout[block][1]];
        }
        int[] filled = new int[blockCount];
        int current = 0, finished = 0;
        // Codewords are dealt round-robin across blocks. While data codewords remain, a block that
        // already has its data is skipped; after that, every block takes correction codewords in
        // turn. For example, blocks of 2 and 3 data with 5 data codewords take A, B, A, B, skip A,
        // B, and then from index 5 both take correction codewords.
        for (int index = 0; index < matrix.CodewordCount && finished < blockCount; )
        {
            if (filled[current] < layout[current][0] || index >= matrix.DataCodewordCount)
            {
                // The bound check stops a block from being written past its length, while filled
                // still advances.
                if (filled[current] < blocks[current].Length)
                {
                    blocks[current][filled[current]] = matrix.Codewords[index];
                }
                filled[current]++;
                index++;
            }
            else
            {
                finished++;
            }
            current = (current + 1) % blockCount;
        }
        // Skips are counted each time, and reaching the block count ends the read with null.
        if (finished >= blockCount)
        {
            return null;
        }
        float total = 0f, blockConfidence;
        for (int block = 0; block < blockCount; block++)
        {
            // Any block that fails correction rejects the whole matrix.
            BlockCorrector corrector = new BlockCorrector(blocks[block], layout[block][1], 8, 285, 0);
            corrector.Correct(out blockConfidence);
            if (!corrector.Succeeded)
            {
                return null;
            }
            total += blockConfidence;
            blocks[block] = corrector.Result;
        }
        // Confidence is the mean over blocks; for example, 0.8 and 1.0 give 0.9.
        confidence = total / blockCount;
        // Only the data codewords of each block are written, most significant bit first, block by
        // block; 5 data codewords give 40 bits.
        BitArray bits = new BitArray(matrix.DataCodewordCount * 8);
        int bit = 0;
        for (int block = 0; block < blockCount; block++)
        {
            for (int index = 0; index < layout[block][0]; index++)
            {
                for (int shift = 7; shift >= 0; shift--)
                {
                    bits[bit++] = (blocks[block][index] & (1 << shift)) != 0;
                }
            }
        }
        // Versions 41 and 43 drop the last 4 bits, so 40 bits become 36.
        if (matrix.Version == 41 || matrix.Version == 43)
        {
            bits.Length -= 4;
        }
        return bits;
    }

    private Annotation2[] DecodeSegments(BitMatrix matrix, BitArray bits)
    {
        ArrayList segments = new ArrayList();
        int position = 0;
        if (matrix.Version == 41)
        {
            ModeDecoders.DecodeFixed(41, bits, null, ref position);
            return null;
        }
        int modeWidth;
        Hashtable decoders;
        // The mode field width follows the version: 42 uses 1 bit, 43 uses 2, 44 uses 3 and every
        // other version 4, each with its own decoder table.
        switch (matrix.Version)
        {
            case 42:
                modeWidth = 1;
                decoders = ModeDecoders.Level1Decoders;
                break;
            case 43:
                modeWidth = 2;
                decoders = ModeDecoders.Level2Decoders;
                break;
            case 44:
                modeWidth = 3;
                decoders = ModeDecoders.Level3Decoders;
                break;
            default:
                modeWidth = 4;
                decoders = ModeDecoders.Level4Decoders;
                break;
        }
        Encoding segmentEncoding = null;
        // Reading stops at the end of the bits or where FormatReader reports a terminator for this
        // version.
        while (position < bits.Length && !FormatReader.IsTerminator(bits, position, matrix.Version))
        {
            int mode = FormatReader.ReadMode(bits, ref position, modeWidth);
            // A mode with no decoder is skipped after its mode bits, unless it is 0, which ends
            // reading.
            if (decoders.ContainsKey(mode))
            {
                ModeDecoder decoder = (ModeDecoder)decoders[mode];
                Annotation2 segment = decoder(matrix.Version, bits, segmentEncoding, ref position);
                if (segment != null)
                {
                    // A mode-7 segment's text picks the encoding for later segments. When it
                    // resolves, the segment itself is not kept; when it does not, the segment is
                    // kept and the encoding becomes null.
                    if (mode == 7)
                    {
                        segmentEncoding = EncodingResolver.Resolve(segment.ToString());
                        if (segmentEncoding == null)
                        {
                            segments.Add(segment);
                        }
                    }
                    else
                    {
                        segments.Add(segment);
                    }
                }
            }
            else if (mode == 0)
            {
                break;
            }
        }
        Annotation2[] result = new Annotation2[segments.Count];
        segments.CopyTo(result);
        return result;
    }

    /// <summary>
    /// Orders indices by descending weight. With weights[3] = 9 and weights[5] = 4, Compare(3, 5)
    /// gives -5, so index 3 sorts first.
    /// </summary>
    private class DescendingIndexComparer : IComparer<int>
    {
        private int[] weights;

        public DescendingIndexComparer(int[] weights)
        {
            this.weights = weights;
        }

        public int Compare(int x, int y)
        {
            return weights[y] - weights[x];
        }
    }
}
#pragma warning restore 1591
