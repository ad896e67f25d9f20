/*
 * Finds connected groups of set pixels in a binary image, filters them by size, aspect and value
 * changes, and fits four-cornered shapes around candidate edges. RegionLabeler.Select scans rows
 * top to bottom, gives each set pixel a Region, merges regions that meet within the gap distance,
 * then filters the survivors. Region keeps a bounding box, a pixel count and optionally its
 * points, and can count value changes inside its box. ScanlineProjector gathers point extents
 * along and across a direction and maps output pixels back into image space. EdgePair's static
 * methods trace edges between given points, intersect them into four corners and keep the shape
 * only when side lengths and the corner angle pass tolerances.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
internal class RegionLabeler
{
    /// <summary>
    /// How far, in pixels and in rows, a set pixel may be from a labelled one and still join its
    /// region; it also sets how many earlier rows are kept.
    /// </summary>
    private int gap;
    private int minSize;
    private int maxSize;
    private int maxTransitions;
    private float minAspect;
    private float maxAspect;
    /// <summary>
    /// When true, each Region also stores every point added to it, not only its box and count.
    /// </summary>
    private bool keepRuns;
    private int width;
    private int height;
    /// <summary>
    /// Indexed by label; a slot becomes null once its region has been merged into another, so later
    /// code must skip nulls.
    /// </summary>
    private System.Collections.ArrayList regions;
    /// <summary>
    /// Labels of the last gap rows, most recent at index 0; -1 marks a background pixel.
    /// </summary>
    private int[][] previousRows;
    private int[] currentRow;
    public RegionLabeler(int gap, int minSize, int maxSize, int maxTransitions, float minAspect, float maxAspect, bool keepRuns)
    {
        this.minSize = minSize;
        this.maxSize = maxSize;
        this.gap = gap;
        this.maxTransitions = maxTransitions;
        previousRows = new int[gap][];
        this.minAspect = minAspect;
        this.maxAspect = maxAspect;
        this.keepRuns = keepRuns;
    }
    /// <summary>
    /// Each call resets the row buffers and region list, so one labeler can be reused on images of
    /// different widths.
    /// </summary>
    public System.Collections.ArrayList Select(BinaryImage image)
    {
        width = image.Width;
        height = image.Height;
        for (int row = 0; row < gap; row++)
        {
            previousRows[row] = new int[width];
            for (int x = 0; x < width; x++)
            {
                previousRows[row][x] = -1;
            }
        }
        currentRow = new int[width];
        regions = new System.Collections.ArrayList();
        for (int y = 0; y < height; y++)
        {
            ProcessRow(y, image.GetRow(y));
        }
        // Filtering: at least one side must exceed minSize, both sides must stay below maxSize,
        // the aspect test must pass, and FillRatio must stay under maxTransitions.
        System.Collections.ArrayList result = new System.Collections.ArrayList();
        foreach (Region region in regions)
        {
            if (region != null)
            {
                bool square = (region.Width == region.Height);
                float wideRatio = (float)(region.Width) / (float)(region.Height);
                float tallRatio = (float)(region.Height) / (float)(region.Width);
                if (region.Width > minSize || region.Height > minSize)
                {
                    if (region.Width < maxSize && region.Height < maxSize)
                    {
                        bool accepted = false;
                        // A maxAspect of about zero means no upper bound: only the shorter side
                        // over the longer must exceed minAspect, e.g. 10 by 20 gives 0.5, which
                        // passes for a minAspect of 0.3.
                        if (maxAspect < float.Epsilon)
                        {
                            accepted = (region.Width <= region.Height && (float)(region.Width) / (float)(region.Height) > minAspect || region.Width >= region.Height && (float)(region.Height) / (float)(region.Width) > minAspect) && region.FillRatio(image, maxTransitions) < maxTransitions;
                        }
                        else
                        {
                            // Since | binds tighter than && in C#, each "ratio > bound | square"
                            // lets a square box pass that bound outright; otherwise the wide or
                            // tall ratio must lie between minAspect and maxAspect.
                            accepted = ((region.Width > region.Height | square) && wideRatio > minAspect | square || (region.Width < region.Height | square) && tallRatio > minAspect | square) && ((region.Width > region.Height | square) && wideRatio < maxAspect | square || (region.Height > region.Width | square) && tallRatio < maxAspect | square) && region.FillRatio(image, maxTransitions) < maxTransitions;
                        }
                        if (accepted)
                        {
                            result.Add(region);
                        }
                    }
                }
            }
        }
        return result;
    }
    /// <summary>
    /// Labels one row: a set pixel first takes the label of the nearest labelled pixel up to gap
    /// columns to its left, then checks every kept earlier row within gap columns either side,
    /// merging any other label it meets into its own.
    /// </summary>
    private void ProcessRow(int y, BitRow row)
    {
        int[] recycled;
        for (int x = 0; x < width; x++)
        {
            int label = -1;
            if (row[x])
            {
                // Only pixels left of x are read here, and those were already written for this
                // row, so stale values in the recycled buffer are never seen.
                for (int left = x - 1; left >= x - gap && left >= 0; left--)
                {
                    if (currentRow[left] != -1)
                    {
                        label = currentRow[left];
                        ((Region)regions[label]).Add(x, y);
                        break;
                    }
                }
                for (int rowIndex = 0; rowIndex < gap; rowIndex++)
                {
                    for (int neighbour = x - gap; neighbour <= x + gap; neighbour++)
                    {
                        if (neighbour >= 0 && neighbour < width)
                        {
                            int other = previousRows[rowIndex][neighbour];
                            if (other != -1)
                            {
                                if (label == -1)
                                {
                                    label = other;
                                    ((Region)regions[label]).Add(x, y);
                                }
                                else if (label != other)
                                {
                                    ((Region)regions[label]).MergeFrom(((Region)regions[other]));
                                    // The absorbed region's label is rewritten to the surviving
                                    // one in all kept rows and in the part of this row already
                                    // done, so no stored label points at the null slot.
                                    regions[other] = null;
                                    for (int r = 0; r < gap; r++)
                                    {
                                        for (int c = 0; c < width; c++)
                                        {
                                            if (previousRows[r][c] == other)
                                            {
                                                previousRows[r][c] = label;
                                            }
                                        }
                                    }
                                    for (int p = 0; p < x; p++)
                                    {
                                        if (currentRow[p] == other)
                                        {
                                            currentRow[p] = label;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // No neighbour found: a new region starts here; its constructor counts this pixel,
                // so Add is not called for it.
                if (label == -1)
                {
                    label = regions.Count;
                    regions.Add(new Region(new GridPoint(x, y), keepRuns));
                }
            }
            // Every column is written, background as -1, which fully overwrites the recycled
            // buffer before any later read.
            currentRow[x] = label;
        }
        // Rotates the row history without allocating: the oldest row's array becomes the next
        // current row and this row moves to index 0.
        recycled = previousRows[gap - 1];
        for (int q = gap - 1; q > 0; q--)
        {
            previousRows[q] = previousRows[q - 1];
        }
        previousRows[0] = currentRow;
        currentRow = recycled;
    }
}
/// <summary>
/// Instances sort by Score through CompareTo, highest first.
/// </summary>
internal class Region : IComparable
{
    private bool isSelected;
    private int left;
    private int right;
    private int top;
    private int bottom;
    private float score;
    /// <summary>
    /// Number of pixels added, including the starting pixel, summed across merges.
    /// </summary>
    private int runCount;
    private System.Collections.Generic.LinkedList<GridPoint> runs;
    public Region(GridPoint start, bool keepRuns)
    {
        left = right = start.X;
        top = bottom = start.Y;
        runCount = 1;
        if (keepRuns)
        {
            runs = new System.Collections.Generic.LinkedList<GridPoint>();
            runs.AddLast(start);
        }
    }
    /// <summary>
    /// Top is never lowered here because rows are added in increasing y, so only bottom can grow;
    /// MergeFrom does check top since a merged region may have started higher.
    /// </summary>
    public void Add(int x, int y)
    {
        if (left > x)
        {
            left = x;
        }
        if (right < x)
        {
            right = x;
        }
        if (bottom < y)
        {
            bottom = y;
        }
        runCount++;
        if (runs != null)
        {
            runs.AddLast(new GridPoint(x, y));
        }
    }
    public void MergeFrom(Region other)
    {
        if (left > other.left)
        {
            left = other.left;
        }
        if (right < other.right)
        {
            right = other.right;
        }
        if (top > other.top)
        {
            top = other.top;
        }
        if (bottom < other.bottom)
        {
            bottom = other.bottom;
        }
        // Points are copied only when both regions keep lists; a region without a list still gains
        // the count.
        runCount += other.runCount;
        if (runs != null)
        {
            if (other.runs != null)
            {
                foreach (GridPoint point in other.runs)
                {
                    runs.AddLast(point);
                }
            }
        }
    }
    /// <summary>
    /// Returns the bounding box grown by one pixel on each side as a closed five-point outline
    /// whose last point repeats the first.
    /// </summary>
    public System.Drawing.Point[] ToPolygon()
    {
        return new System.Drawing.Point[]{new System.Drawing.Point(left - 1, top - 1), new System.Drawing.Point(right + 1, top - 1), new System.Drawing.Point(right + 1, bottom + 1), new System.Drawing.Point(left - 1, bottom + 1), new System.Drawing.Point(left - 1, top - 1)};
    }
    /// <summary>
    /// Counts value changes along each row of the box, then along each column, and returns their
    /// average per 100 rows and per 100 columns; once either count passes maxPercent percent of the
    /// box height it returns maxPercent at once, which Select then rejects.
    /// </summary>
    public int FillRatio(BinaryImage image, int maxPercent)
    {
        int rowTransitions = 0;
        // For example maxPercent 80 and a height of 10 give a limit of 8; the same limit is used
        // for row and column counts.
        int limit = maxPercent * (bottom - top + 1) / 100;
        int y;
        for (y = top; y <= bottom; y++)
        {
            BitRow line = image.GetRow(y);
            bool current = line[left];
            int x;
            for (x = left + 1; x <= right; x++)
            {
                if (line[x] != current)
                {
                    rowTransitions++;
                    if (rowTransitions > limit)
                    {
                        return maxPercent;
                    }
                    current = !current;
                }
            }
        }
        int columnTransitions = 0;
        for (int column = left; column <= right; column++)
        {
            BitRow line = image.GetColumn(column);
            bool current = line[top];
            for (int row = top + 1; row <= bottom; row++)
            {
                if (line[row] != current)
                {
                    columnTransitions++;
                    if (columnTransitions > limit)
                    {
                        return maxPercent;
                    }
                    current = !current;
                }
            }
        }
        // For example height 10, width 20, 4 row changes and 6 column changes: 4*100/10 = 40,
        // 6*100/20 = 30, and (40 + 30) / 2 = 35.
        return (rowTransitions * 100 / (bottom - top + 1) + columnTransitions * 100 / (right - left + 1)) / 2;
    }
    public System.Drawing.Rectangle ToRectangle()
    {
        return new System.Drawing.Rectangle(left, top, right - left + 1, bottom - top + 1);
    }
    /// <summary>
    /// Inverse of ToRectangle: the stored right and bottom are inclusive pixel coordinates.
    /// </summary>
    public void SetRectangle(System.Drawing.Rectangle rectangle)
    {
        left = rectangle.X;
        top = rectangle.Y;
        right = rectangle.X + rectangle.Width - 1;
        Bottom = rectangle.Y + rectangle.Height - 1;
    }
    public int Left
    {
        get
        {
            return left;
        }
        set
        {
            left = value;
        }
    }
    public int Right
    {
        get
        {
            return right;
        }
        set
        {
            right = value;
        }
    }
    public int Top
    {
        get
        {
            return top;
        }
        set
        {
            top = value;
        }
    }
    public int Bottom
    {
        get
        {
            return bottom;
        }
        set
        {
            bottom = value;
        }
    }
    public int Width
    {
        get
        {
            return right - left + 1;
        }
    }
    public int Height
    {
        get
        {
            return bottom - top + 1;
        }
    }
    public bool IsSelected
    {
        get
        {
            return isSelected;
        }
        set
        {
            isSelected = value;
        }
    }
    public float Score
    {
        get
        {
            return score;
        }
        set
        {
            score = value;
        }
    }
    public int RunCount
    {
        get
        {
            return runCount;
        }
    }
    public System.Drawing.Point Center
    {
        get
        {
            // Integer midpoint of the inclusive bounds, e.g. left 2 and right 5 give 3.
            return new System.Drawing.Point((left + right) / 2, (top + bottom) / 2);
        }
    }
    public FloatPoint CenterF
    {
        get
        {
            // Adding one treats pixels as unit squares, e.g. pixels 2 to 5 span 2 to 6 and give
            // 4.0.
            return new FloatPoint((left + right + 1) / 2f, (top + bottom + 1) / 2f);
        }
    }
    public System.Drawing.Point TopLeft
    {
        get
        {
            return new System.Drawing.Point(left, top);
        }
    }
    public System.Drawing.Point BottomLeft
    {
        get
        {
            return new System.Drawing.Point(left, bottom);
        }
    }
    public System.Drawing.Point TopRight
    {
        get
        {
            return new System.Drawing.Point(right, top);
        }
    }
    public System.Drawing.Point BottomRight
    {
        get
        {
            return new System.Drawing.Point(right, bottom);
        }
    }
    public System.Collections.Generic.LinkedList<GridPoint> Runs
    {
        get
        {
            return runs;
        }
    }
    public float DistanceTo(Region other)
    {
        System.Drawing.Point theirs = other.Center;
        System.Drawing.Point mine = Center;
        return (float)System.Math.Sqrt((mine.X - theirs.X) * (mine.X - theirs.X) + (mine.Y - theirs.Y) * (mine.Y - theirs.Y));
    }
    /// <summary>
    /// Sorts by descending score; the difference is scaled by 10 and truncated, so scores less than
    /// 0.1 apart compare as equal.
    /// </summary>
    public int CompareTo(object o)
    {
        Region other = (Region)o;
        return ((int)((other.score - score) * 10f));
    }
    public override string ToString()
    {
        return "p: " + score.ToString() + "; x: " + Left.ToString() + "; y: " + Top.ToString() + ";";
    }
}
/// <summary>
/// Extend must be fed all points before PixelToPoint is first called, because that call caches the
/// pixel origin from the extents at that moment.
/// </summary>
internal class ScanlineProjector
{
    private float margin;
    private FloatPoint origin;
    private Vector axis;
    private Vector normal;
    private float minAlong;
    private float maxAlong;
    private float minAcross;
    private float maxAcross;
    /// <summary>
    /// True until the first Extend call, so the first point sets all four extents instead of being
    /// compared with zero.
    /// </summary>
    private bool first;
    private bool pixelOriginReady;
    private FloatPoint pixelOrigin;
    public ScanlineProjector(GridPoint origin, Direction direction, float margin)
    {
        this.margin = margin;
        this.origin = ((FloatPoint)(origin));
        axis = ((Vector)(direction)) / direction.Length;
        normal = axis.bmtp;
        first = true;
    }
    /// <summary>
    /// Two-dimensional cross product of the offset with the unit axis, which gives the signed
    /// distance of the point from the line through origin along the axis.
    /// </summary>
    public float Cross(FloatPoint point)
    {
        Vector offset = point - origin;
        return offset.X * axis.Y - offset.Y * axis.X;
    }
    public float CrossRange()
    {
        return maxAcross - minAcross;
    }
    /// <summary>
    /// Projects the point onto the axis and across it, widens this projector's own extents, and
    /// also widens the caller's max and min with the across value so one pair can span several
    /// projectors.
    /// </summary>
    public void Extend(GridPoint point, ref float max, ref float min)
    {
        Vector offset = ((FloatPoint)(point)) - origin;
        float along = offset * axis;
        if (along < minAlong || first)
        {
            minAlong = along;
        }
        if (along > maxAlong || first)
        {
            maxAlong = along;
        }
        float across = offset.X * axis.Y - offset.Y * axis.X;
        if (across < minAcross || first)
        {
            minAcross = across;
        }
        if (across > maxAcross || first)
        {
            maxAcross = across;
        }
        if (across < min)
        {
            min = across;
        }
        if (across > max)
        {
            max = across;
        }
        first = false;
    }
    public float Area()
    {
        // Adding one to each extent counts the end pixels, so a single point gives an area of 1.
        return (float)((maxAlong - minAlong + 1f) * (maxAcross - minAcross + 1f));
    }
    public System.Drawing.Rectangle Bounds()
    {
        // The along size gets 4 margins, two at each end, matching the 2 margins PixelToPoint
        // steps back from minAlong.
        return new System.Drawing.Rectangle(0, 0, ((int)(maxAlong - minAlong + 4f * margin)) + 1, ((int)(maxAcross - minAcross)) + 1);
    }
    public FloatPoint PixelToPoint(int x, int y)
    {
        if (!pixelOriginReady)
        {
            // Starts 2 margins before the lowest along value at the highest across value, plus
            // half a pixel so samples fall on pixel centres; output x then steps along the axis
            // and y steps back against the normal.
            pixelOrigin = origin + axis * (minAlong - margin * 2f) + normal * maxAcross + new FloatPoint(0.5f, 0.5f);
            pixelOriginReady = true;
        }
        return pixelOrigin + axis * ((float)(x)) - normal * ((float)(y));
    }
    /// <summary>
    /// Returns a closed five-point outline with one margin added at each end along the axis and no
    /// margin across it.
    /// </summary>
    public System.Drawing.Point[] Corners()
    {
        Vector upper = normal * maxAcross;
        Vector lower = normal * minAcross;
        FloatPoint start = origin + axis * (minAlong - margin);
        FloatPoint startUpper = start + upper;
        FloatPoint startLower = start + lower;
        FloatPoint end = origin + axis * (maxAlong + margin);
        FloatPoint endUpper = end + upper;
        FloatPoint endLower = end + lower;
        return new System.Drawing.Point[]{((System.Drawing.Point)(startUpper)), ((System.Drawing.Point)(startLower)), ((System.Drawing.Point)(endLower)), ((System.Drawing.Point)(endUpper)), ((System.Drawing.Point)(startUpper))};
    }
}
internal class EdgePair : CurveCandidate
{
    /// <summary>
    /// Tolerances set in the static constructor: 0.3, 0.3, 0.25 and 0.3.
    /// </summary>
    protected static readonly float RatioEpsilon;
    protected static readonly float MinSideRatio;
    protected static readonly float CosineEpsilon;
    protected static readonly float AspectEpsilon;
    public float LengthX;
    public float LengthY;
    public Vector AxisX;
    public Vector AxisY;
    public float StepX;
    public float StepY;
    public Vector ScaledAxisX;
    public Vector ScaledAxisY;
    public EdgePair(EdgePair other) : base(((CurveCandidate)(other)))
    {
        LengthX = other.LengthX;
        LengthY = other.LengthY;
        AxisX = other.AxisX;
        AxisY = other.AxisY;
        StepX = other.StepX;
        StepY = other.StepY;
        ScaledAxisX = other.ScaledAxisX;
        ScaledAxisY = other.ScaledAxisY;
    }
    /// <summary>
    /// Walks runs along one image column near seed, keeps runs whose span-to-height ratio
    /// FloatMath.bcab accepts against 1 within RatioEpsilon, and picks the one whose walker.bmzb is
    /// closest to start.Y; with no such run the result is false and both outputs stay Empty.
    /// </summary>
    public static bool TryFindIntersection(Grid grid, GridPoint start, GridPoint end, GridPoint seed, PathWalker walker, Parameters parameters, out GridPoint top, out GridPoint bottom)
    {
        GridPoint upper = seed;
        GridPoint lower = seed;
        top = bottom = GridPoint.Empty;
        int span = end.X - start.X;
        // For spans of 350 or more, and only when parameters.bacq() is true, the column is moved
        // left by one seventh of the span.
        BitRow column = span < 350 || !parameters.bacq() ? grid.bciw(seed.X) : grid.bciw(seed.X - span / 7);
        span = ((int)(span * parameters.bacn())) + 1;
        // The search window is seed.Y plus or minus the scaled span; only the lower end is clamped
        // at zero.
        int from = seed.Y - span;
        if (from < 0)
        {
            from = 0;
        }
        int to = seed.Y + span;
        // A run length below 1 after integer division is passed as -1.
        int minRun = span / parameters.bacp() / 3;
        walker.Begin(column, from, to, 1, minRun > 0 ? minRun : -1);
        int best = int.MaxValue;
        while (walker.Next() != null)
        {
            upper.Y = walker.Start;
            lower.Y = walker.End;
            float width = end.X - start.X;
            float height = lower.Y - upper.Y;
            if (FloatMath.bcab(width / height, 1f, RatioEpsilon))
            {
                int offset = walker.bmzb - start.Y;
                if (offset < 0)
                {
                    offset = -offset;
                }
                if (offset < best)
                {
                    best = offset;
                    top = upper;
                    bottom = lower;
                }
            }
        }
        // Succeeds only if the best offset is within the span divided by parameters.baco().
        return best <= (end.X - start.X) / parameters.baco();
    }
    /// <summary>
    /// Traces one edge from first to second and another from third to fourth, using steps picked
    /// from the edge's orientation and point order, intersects their ends into four corners, and
    /// builds a pair only when every side is at least 6 long, the sides pass the length tests and
    /// the angle is near square.
    /// </summary>
    public static EdgePair FromCorners(Grid grid, GridPoint first, GridPoint second, GridPoint third, GridPoint fourth, Parameters parameters)
    {
        Direction side = second - first;
        bool horizontal = side.IsHorizontal();
        Direction firstStep, secondStep;
        if (horizontal)
        {
            if (first.X < second.X)
            {
                firstStep = new Direction(-1, 0);
                secondStep = new Direction(0, -1);
            }
            else
            {
                firstStep = new Direction(1, 0);
                secondStep = new Direction(0, 1);
            }
        }
        else
        {
            if (first.Y < second.Y)
            {
                firstStep = new Direction(0, -1);
                secondStep = new Direction(1, 0);
            }
            else
            {
                firstStep = new Direction(0, 1);
                secondStep = new Direction(0, -1);
            }
        }
        IntersectionFinder finder = new IntersectionFinder(grid);
        // Trace step length is the side length divided by parameters.bacp(); both traces share it
        // and the inverted flag read at first.
        float step = side.Length / parameters.bacp();
        bool inverted = grid.bchs(first);
        PathBuilder3 firstPath = finder.bcdo(first, second, firstStep, step, inverted);
        PathBuilder3 secondPath = finder.bcdo(third, fourth, secondStep, step, inverted);
        FloatPoint corner0;
        FloatPoint corner1;
        FloatPoint corner2;
        FloatPoint corner3;
        IntersectCorners(firstPath, secondPath, out corner0, out corner1, out corner2, out corner3);
        if (corner0.IsUndefined || corner1.IsUndefined || corner2.IsUndefined || corner3.IsUndefined)
        {
            return null;
        }
        // corner0 and corner1 share one traced line and corner0 and corner2 the other, so edgeU
        // and edgeV are the two sides meeting at corner0, and corner3 is the far corner.
        Vector edgeU = corner1 - corner0;
        Vector edgeV = corner2 - corner0;
        float lengthV = edgeV.Length;
        float lengthU = edgeU.Length;
        Vector opposite = corner1 - corner3;
        float oppositeU = opposite.Length;
        opposite = corner2 - corner3;
        float oppositeV = opposite.Length;
        // For example lengthU 40 gives a tolerance of 12 for each side against the side opposite
        // it, and 36 for the two sides at corner0 against each other.
        float tolerance = lengthU * MinSideRatio;
        if (lengthV >= 6f && lengthU >= 6f && oppositeU >= 6f && oppositeV >= 6f && FloatMath.bcab(lengthV, oppositeU, tolerance) && FloatMath.bcab(lengthU, oppositeV, tolerance) && FloatMath.bcab(lengthU, lengthV, tolerance * 3f))
        {
            // Dot product over the product of lengths is the cosine of the corner angle, which is
            // near zero when the sides are near perpendicular.
            float cosine = edgeU * edgeV / (lengthU * lengthV);
            if (FloatMath.bcab(cosine, 0f, CosineEpsilon))
            {
                EdgePair pair = parameters.bacr(grid, corner0, corner1, corner2, corner3);
                return pair;
            }
        }
        return null;
    }
    /// <summary>
    /// Each corner is where one end path of the first trace crosses one end path of the second.
    /// </summary>
    private static void IntersectCorners(PathBuilder3 first, PathBuilder3 second, out FloatPoint corner0, out FloatPoint corner1, out FloatPoint corner2, out FloatPoint corner3)
    {
        CurvePath firstStart = first.bnae;
        CurvePath firstEnd = first.bnaf;
        CurvePath secondStart = second.bnae;
        CurvePath secondEnd = second.bnaf;
        corner0 = firstStart.Intersect(secondEnd);
        corner1 = secondEnd.Intersect(firstEnd);
        corner2 = firstStart.Intersect(secondStart);
        corner3 = secondStart.Intersect(firstEnd);
    }
    /// <summary>
    /// Searches across the start–end segment near its middle for a second segment of similar
    /// length, and returns the first pair that FromCorners accepts from the two segments.
    /// </summary>
    public static EdgePair FitSegment(Grid grid, GridPoint start, GridPoint end, EdgeSearcher searcher, Parameters parameters)
    {
        GridPoint middle = (start + end) / 2;
        Direction side = end - start;
        // The cross vector comes from side's azug and azuf, each scaled by 3/4 with integer
        // division, and sets how far either side of middle the search line reaches.
        int normalX = side.azug * 3 / 4;
        int normalY = -side.azuf * 3 / 4;
        Direction normal = new Direction(normalX, normalY);
        // For sides longer than 50, and only when parameters.bacq() is true, the middle is moved
        // back along the side by side divided by parameters.bacp().
        if (side.Length > 50f && parameters.bacq())
        {
            middle = (GridPoint)((FloatPoint)(middle) - side / (float)(parameters.bacp()));
        }
        LineWalker line = new LineWalker(middle + normal, middle - normal);
        int minRun = (int)(side.Length) / parameters.bacp() / 3;
        searcher.bcnv(line, true, minRun > 0 ? minRun : -1);
        while (searcher.bcnw() != -1)
        {
            GridPoint first = searcher.bmyu;
            GridPoint second = searcher.bmyv;
            Direction span = end - start;
            float expected = span.Length;
            span = second - first;
            float found = span.Length;
            // The length ratio is passed to FloatMath.bcab with 1 and AspectEpsilon; segments it
            // rejects are skipped without tracing.
            if (FloatMath.bcab(expected / found, 1f, AspectEpsilon))
            {
                EdgePair pair = FromCorners(grid, start, end, first, second, parameters);
                if (pair != null)
                {
                    return pair;
                }
            }
        }
        return null;
    }
    /// <summary>
    /// Traces from start with a leftward step, takes the traced path's unit bcwz() vector, searches
    /// along it through corner, and returns the first FitSegment result whose bcug(corner) is true.
    /// </summary>
    public static EdgePair FitCorners(Grid grid, GridPoint start, GridPoint end, GridPoint corner, EdgeSearcher cornerSearcher, EdgeSearcher sideSearcher, Parameters parameters)
    {
        Direction side = end - start;
        Direction step = new Direction(-1, 0);
        float length = side.Length / parameters.bacp();
        bool inverted = grid.bchs(start);
        IntersectionFinder finder = new IntersectionFinder(grid);
        finder.Trace(start, step, length, inverted);
        Vector normal = finder.GetPath().bcwz().Unit;
        float projection = normal * ((Vector)(step));
        // The vector is flipped so its projection on the step is not positive, and the projection
        // is then kept as a positive value for the scale below.
        if (projection > 0f)
        {
            normal *= -1f;
        }
        else
        {
            projection = -projection;
        }
        // Dividing by the projection lengthens the search line when the vector is far from the
        // step, e.g. a side length of 40 and a projection of 0.5 give a reach of 60 each way.
        float scale = side.Length * 0.75f / projection;
        cornerSearcher.bcnv(new LineWalker((GridPoint)((FloatPoint)(corner) - normal * scale), (GridPoint)((FloatPoint)(corner) + normal * scale)), true, 0);
        while (cornerSearcher.bcnw() != -1)
        {
            GridPoint first = cornerSearcher.bmyu;
            GridPoint second = cornerSearcher.bmyv;
            EdgePair pair = FitSegment(grid, first, second, sideSearcher, parameters);
            if (pair != null)
            {
                if (pair.bcug(corner))
                {
                    return pair;
                }
            }
        }
        return null;
    }
    static EdgePair()
    {
        RatioEpsilon = 0.3f;
        MinSideRatio = 0.3f;
        CosineEpsilon = 0.25f;
        AspectEpsilon = 0.3f;
    }
    /// <summary>
    /// Sizes come from averaging opposite sides, and each step is one of cells equal divisions,
    /// e.g. a LengthX of 42 with 21 cells gives a StepX of 2.
    /// </summary>
    public EdgePair(FloatPoint first, FloatPoint second, FloatPoint third, FloatPoint fourth, int cells) : base(first, second, third, fourth)
    {
        LengthX = ((first - second).Length + (third - fourth).Length) / 2f;
        LengthY = ((first - third).Length + (second - fourth).Length) / 2f;
        AxisX = (second - first).Unit;
        AxisY = (first - third).Unit;
        StepX = LengthX / cells;
        StepY = LengthY / cells;
        ScaledAxisX = AxisX * StepX;
        ScaledAxisY = AxisY * StepY;
    }
    /// <summary>
    /// The mean of the midpoints of the bottom and top edges, which equals the mean of the four
    /// corners.
    /// </summary>
    public FloatPoint Center()
    {
        FloatPoint center = ((BottomLeft + BottomRight) / 2f + (TopLeft + TopRight) / 2f) / 2f;
        return center;
    }
    /// <summary>
    /// Relabels the shape a quarter turn: corners move one place around, sizes and steps swap, and
    /// the new X axis is the old Y axis negated while the new Y axis is the old X axis, for unit
    /// and scaled axes alike.
    /// </summary>
    public void Rotate()
    {
        FloatPoint saved = BottomLeft;
        BottomLeft = BottomRight;
        BottomRight = TopRight;
        TopRight = TopLeft;
        TopLeft = saved;
        float length = LengthX;
        LengthX = LengthY;
        LengthY = length;
        Vector axis = AxisX;
        AxisX = AxisY * -1f;
        AxisY = axis;
        float step = StepX;
        StepX = StepY;
        StepY = step;
        axis = ScaledAxisX;
        ScaledAxisX = ScaledAxisY * -1f;
        ScaledAxisY = axis;
    }
}
