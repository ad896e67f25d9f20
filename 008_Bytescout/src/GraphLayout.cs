/*
 * Groups text cells into a grid and tidies it: it decides whether neighbouring rows of the grid
 * can be treated as one, merges them, derives column edge positions from groups of bands, splits a
 * row's bands along vertical segments, and reports bounding boxes. The grid is `rows`, a list of
 * CellRow; each CellRow is indexed by column and holds a Cell whose ItemIndex points into `cells`,
 * with -1 meaning an empty slot. A CellEntry's Index links it to another entry, so one slot can
 * chain to several items; ResolveAlias follows that chain to its end. CompactColumns reads
 * ConflictsBetween, HasConflict and IsRangeEmpty to decide which item indices to move up a row,
 * then deletes rows left empty. BuildBreaks and LayoutRow both use Band.Tag as a visited flag.
 * Dispose clears and nulls the shared collections, after which members that index `rows` or
 * `cells` throw.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

using File = System.IO.File;

internal partial class GraphLayout : IDisposable
{
    #region methods

    // firstSpan = span #1 index
    // secondSpan = span #2 index
    // fromRecord = rec from index
    // toRecord = rec to index
    // fromLine = byline from index
    // toLine = byline to index
    internal bool ConflictsBetween(int firstSpan, int secondSpan, int fromRecord, int toRecord, int fromLine, int toLine)
    {
        // Returns true only when at least one record pair was compared and none of the compared
        // pairs was judged a split. A range with nothing comparable returns false.
        bool result = false;
        int compared = 0;
        int conflicts = 0;
        int matches = 0;

        // The record range is inclusive at both ends. GetItem returns null for records past a
        // row's end, so an over-long range only skips those records.
        for (int record = fromRecord; record <= toRecord; record++)
        {
            CellEntry first = GetItem(firstSpan, record);
            CellEntry second = GetItem(secondSpan, record);

            /// <summary>
            /// A record that is empty in both spans is ignored. When only the first span is empty
            /// there, a nearby filled record of the first span stands in for it, so its band can
            /// still be compared.
            /// </summary>
            if (first != null || second != null)
            {
                if (first == null)
                {
                    first = FindNearestItem(firstSpan, record);
                    if (first == null)
                    {
                        continue;
                    }
                }
                Band firstBand = first.Target;

                // A record missing from the second span is neither compared nor counted. A second
                // span that is empty over the whole range therefore leaves compared at zero and
                // makes the result false.
                if (second != null)
                {
                    compared++;
                    Band secondBand = second.Target;

                    bool split = false;
                    // Obstacle test: a pair is split by an obstacle that overlaps either band
                    // horizontally, starts more than one unit below the first band's top, and
                    // starts or ends less than one unit below the second band's top. For example,
                    // with first.Top 100, second.Top 120 and obstacle.Top 110, 110-100 is 10 (more
                    // than 1) and 110-120 is -10 (less than 1), so the pair splits.
                    if (obstacles != null && checkObstacles)
                    {
                        foreach (Band obstacle in obstacles)
                        {
                            // split is reset for each obstacle, so after the loop it is true only
                            // if one obstacle caused the break.
                            split = false;
                            if (Geometry.Overlap(obstacle.Left, obstacle.Right, firstBand.Left, firstBand.Right) > 0 || Geometry.Overlap(obstacle.Left, obstacle.Right, secondBand.Left, secondBand.Right) > 0)
                            {
                                if ((obstacle.Top - firstBand.Top) > 1)
                                {
                                    split = (obstacle.Top - secondBand.Top) < 1 || (obstacle.Bottom - secondBand.Top) < 1;
                                }
                            }

                            // In rotated mode, an obstacle whose colour is a background colour of
                            // the sheet on the relevant side does not split. The colour is read as
                            // element 1 of the obstacle's object[] Tag, so every obstacle must
                            // carry such a Tag when isRotated is set.
                            if (split && isRotated)
                            {
                                Color color = (Color)((object[])obstacle.Tag)[1];
                                if ((obstacle.Top - firstBand.Top) > 1 && first.Sheet.HasBackColor(color))
                                {
                                    split = false;
                                }
                                if (split)
                                {
                                    if (((obstacle.Top - secondBand.Top) < 1) || ((obstacle.Bottom - secondBand.Top) < 1))
                                    {
                                        if (second.Sheet.HasBackColor(color))
                                        {
                                            split = false;
                                        }
                                    }
                                }
                            }
                            // Non-rotated fallback for obstacles taller than 5: the pair splits
                            // when one band overlaps the obstacle vertically by more than 30 and
                            // the other by less than 5. Overlaps of 40 and 2 split; 40 and 10 do
                            // not.
                            if (!split && !isRotated && obstacle.Height > 5)
                            {
                                double firstOverlap = Geometry.VerticalOverlap(firstBand, obstacle);
                                double secondOverlap = Geometry.VerticalOverlap(secondBand, obstacle);
                                split = ((firstOverlap > 30 && secondOverlap < 5) || (firstOverlap < 5 && secondOverlap > 30));
                            }
                            if (split)
                            {
                                break;
                            }
                        }
                    }
                    // The style checks run in this order, and each one runs only while no split
                    // has been found: font when there is a header row, underline when there is a
                    // footer, and background colour when rotated.
                    if (!split && hasHeaderRow)
                    {
                        split = !first.Sheet.SameFont(second.Sheet);
                    }
                    if (!split && hasFooter)
                    {
                        split = !first.Sheet.SameUnderline(second.Sheet);
                    }
                    if (!split && isRotated)
                    {
                        split = !first.Sheet.SameBackColor(second.Sheet);
                    }
                    if (!split)
                    {
                        matches++;
                    }
                    else
                    {
                        conflicts++;
                    }
                }
            }
        }

        if (conflicts == 0 && compared > 0 && matches == compared)
        {
            result = true;
        }
        return result;
    }
    // Summary:
    //     find a filled record of the span next to the given record
    //
    // Parameters:
    //   span:
    //     span index
    //
    //   record:
    //     record index
    //
    // Returns:
    //     the nearest filled record or null
    private CellEntry FindNearestItem(int span, int record)
    {
        // Tries record+1 first, then record-1, then scans the span from index 0 for its first
        // filled record. It returns null only when the span has no filled record at all. For
        // example, record 3 in a span of six tries 4, then 2, then 0 through 5.
        CellEntry found = null;
        // The bound keeps record+1 inside the span. GetItem bounds-checks as well.
        if (record < rows[span].Count - 1)
        {
            found = GetItem(span, record + 1);
        }
        if (found == null && record > 0)
        {
            found = GetItem(span, record - 1);
        }

        if (found != null)
        {
            return found;
        }

        for (int index = 0; index < rows[span].Count; index++)
        {
            found = GetItem(span, index);
            if (found != null)
            {
                break;
            }
        }
        return found;
    }
    // Summary:
    //     determine equality of two spans, whether this is one column
    //
    // Parameters:
    //   first:
    //     first span id
    //
    //   second:
    //     second span id
    //
    // Returns:
    //     true in case spans can be considered as one column
    internal bool HasConflict(int first, int second)
    {
        // A second row past the last row returns false without any comparison.
        if (second > CellRowCount - 1)
        {
            return false;
        }
        int firstCount = GetCellCount(first);
        int secondCount = GetCellCount(second);
        // The record range comes from the first row's cell count. Records beyond the second row's
        // end read as null there and are not compared.
        return ConflictsBetween(first, second, 0, firstCount - 1, 0, secondCount - 1);
    }
    // Summary:
    //      remove duplicate values from array
    private List<double> DistinctValues(List<double> values)
    {
        // Values below MinGap are dropped. A value is kept only when no value already kept
        // satisfies ValueHolder.Matches with it. Kept values stay in first-seen order, and each
        // value is checked against every kept value.
        List<double> result = new List<double>();
        double minimum = MinGap;
        for (int index = 0; index < values.Count; index++)
        {
            ValueHolder holder = new ValueHolder();
            holder.Value = values[index];
            if (!(holder.Value < minimum))
            {
                if (!result.Exists(new Predicate<double>(holder.Matches)))
                {
                    result.Add(holder.Value);
                }
            }
        }
        return result;
    }
    // Summary:
    //     Get bounding box of all cells in table
    public RectangleF ItemBounds
    {
        get
        {
            return anchorSegment.Bounds;
        }
    }
    // Summary:
    //     Get bounding box of all input rectangles
    public RectangleF VisibleBounds
    {
        get
        {
            return ComputeBounds(rawItems);
        }
    }
    // Summary:
    //     Get bounding box of all input text elements
    public RectangleF HiddenBounds
    {
        get
        {
            return ComputeBounds(cellItems);
        }
    }
    private RectangleF ComputeBounds(List<Grid> items)
    {
        // The extremes start inverted. With a null or empty list, or when GetItemBand returns null
        // for every item, the Band is built from MaxValue/MinValue and its Bounds describes that
        // inverted box rather than an empty rectangle.
        double left = double.MaxValue;
        double top = double.MaxValue;
        double right = double.MinValue;
        double bottom = double.MinValue;

        if (items != null)
        {
            foreach (Grid item in items)
            {
                // Items that have no band are skipped.
                Band band = GetItemBand(item, false);
                if (band != null)
                {
                    if (band.Left < left)
                    {
                        left = band.Left;
                    }
                    if (band.Right > right)
                    {
                        right = band.Right;
                    }
                    if (band.Top < top)
                    {
                        top = band.Top;
                    }
                    if (band.Bottom > bottom)
                    {
                        bottom = band.Bottom;
                    }
                }
            }
        }

        Band rect = new Band(left, top, right, bottom);

        return rect.Bounds;
    }
    // Summary:
    //      evaluate edges
    private double[] BuildBreaks(List<List<Band>> groups, bool expand, int anchorIndex)
    {
        // Produces edge positions from groups of bands; Role chooses which edges are emitted.
        // Bands tagged true are treated as already absorbed. Tags are set but never cleared here,
        // so bands must arrive with a null or false Tag unless they are meant to be pre-marked.
        List<double> edges = new List<double>();

        int tagged = 0;
        Direction direction = Direction.Any;

        // With multi-pass and an anchor, an anchor group in the upper half of the page (first top
        // below MaxGap + PageHeight/2) pre-tags groups anchor down to 0 and scans forward.
        // Otherwise it pre-tags anchor through the last group and scans backward. For example,
        // with five groups and anchor 2 in the top half, groups 0 to 2 are tagged and groups 3 and
        // 4 are scanned.
        if (UseMultiPass && anchorIndex >= 0)
        {
            if (groups[anchorIndex][0].Top < MaxGap + PageHeight / 2)
            {
                direction = Direction.Forward;
                for (int index = anchorIndex; index >= 0; index--)
                {
                    List<Band> group = groups[index];
                    foreach (Band band in group)
                    {
                        band.Tag = true;
                    }
                    tagged += group.Count;
                }
            }
            else
            {
                direction = Direction.Backward;
                for (int index = anchorIndex; index < groups.Count; index++)
                {
                    List<Band> group = groups[index];
                    foreach (Band band in group)
                    {
                        band.Tag = true;
                    }
                    tagged += group.Count;
                }
            }
        }

        List<Band> all = new List<Band>();

        //join all rectangles to one list and sort it
        {
            foreach (List<Band> group in groups)
            {
                foreach (Band band in group)
                {
                    all.Add(band);
                }
            }
            // Sorting with StartComparer fixes the order in which untagged bands are picked up at
            // the end of each pass.
            all.Sort(new StartComparer());
        }
        int total = all.Count;
        List<Band> current = null;
        // Without an anchor, the first sorted band seeds the walk and expand is forced on. At
        // least one band must exist, otherwise all[0] throws.
        if (anchorIndex < 0)
        {
            current = new List<Band>();
            Band first = all[0];
            first.Tag = true;
            current.Add(first);
            tagged++;
            expand = true;
        }
        else
        {
            // current is the anchor group's own list, so bands added later at the end of a pass
            // are also appended to that group inside groups.
            current = groups[anchorIndex];
        }
        int pass = 0;
        while (true)
        {
            int count = current.Count;
            for (int index = 0; index < count; index++)
            {
                Band band = current[index];
                // Without expand, the current bands are stretched across the line. The band at
                // index 0 only gets Left 0, each middle band gets Right one unit short of the next
                // band's Left, and the last band gets Right MaxValue.
                if (!expand)
                {
                    if (index == 0)
                    {
                        band.Left = 0;
                    }
                    else if (index < count - 1)
                    {
                        Band next = current[index + 1];
                        band.Right = next.Left - 1;
                    }
                    else
                    {
                        band.Right = double.MaxValue;
                    }
                }

                int start = 0;
                int stop = groups.Count;
                int step = 1;
                // Forward scans from the anchor upward to groups.Count. Backward scans down to,
                // and including, group 0.
                if (direction == Direction.Forward)
                {
                    start = anchorIndex;
                    step = 1;
                }
                else if (direction == Direction.Backward)
                {
                    start = anchorIndex;
                    stop = -1;
                    step = -1;
                }
                for (int groupIndex = start; groupIndex != stop; groupIndex += step)
                {
                    // The anchor group is never merged into itself.
                    if (anchorIndex < 0 || anchorIndex != groupIndex)
                    {
                        List<Band> group = groups[groupIndex];
                        for (int k = 0; k < group.Count; k++)
                        {
                            Band other = group[k];
                            // An untagged band that overlaps the current band by more than
                            // MergeDistance (measured both ways round) is absorbed and tagged.
                            // Each side of the current band moves halfway toward the other band's
                            // edge when that edge lies further out beyond tolerance*0.01. For
                            // example, band 100..200 absorbing 80..210 becomes 90..205.
                            if (other.Tag == null || !((bool)other.Tag))
                            {
                                double overlap = Geometry.OverlapArea(other, band);
                                double reverseOverlap = Geometry.OverlapArea(band, other);
                                if (overlap > MergeDistance || reverseOverlap > MergeDistance)
                                {
                                    if (Geometry.Compare(other.Left, band.Left, tolerance * 0.010) == CompareResult.Less)
                                    {
                                        band.Left = (band.Left + other.Left) / 2;
                                    }
                                    if (Geometry.Compare(other.Right, band.Right, tolerance * 0.010) == CompareResult.Greater)
                                    {
                                        band.Right = (band.Right + other.Right) / 2;
                                    }
                                    other.Tag = true;
                                    tagged++;
                                }
                            }
                        }
                    }
                }
                // The first band emits its Left, plus its Right for Right or Both. After that,
                // Left appends Left and Right appends Right. Both replaces the last edge with its
                // average against this Left, then appends Right. For example, bands 0..90 and
                // 110..200 under Both give [0,90], then [0,100,200].
                if (edges.Count == 0)
                {
                    edges.Add(band.Left);
                    if (Role == Anchor.Right || Role == Anchor.Both)
                    {
                        edges.Add(band.Right);
                    }
                }
                else
                {
                    switch (Role)
                    {
                        case Anchor.Left:
                            {
                                edges.Add(band.Left);
                                break;
                            }
                        case Anchor.Right:
                            {
                                edges.Add(band.Right);
                                break;
                            }
                        case Anchor.Both:
                            {
                                edges[edges.Count - 1] = (edges[edges.Count - 1] + band.Left) / 2;
                                edges.Add(band.Right);
                                break;
                            }
                    }
                }
            }
            // One pass only without expand; otherwise the walk stops when every band is tagged.
            // Each further pass walks the whole current list again, appending its edges again.
            if (!expand || tagged >= total)
            {
                break;
            }
            // The first untagged band in sorted order joins current, and the loop repeats so it
            // can absorb its own overlaps. The pass counter caps the loop.
            Band untagged = null;
            foreach (Band band in all)
            {
                if (band.Tag == null || !((bool)band.Tag))
                {
                    untagged = band;
                    break;
                }
            }
            if (untagged == null)
            {
                break;
            }
            untagged.Tag = true;
            tagged++;
            current.Add(untagged);
            pass++;
            if (pass >= 999999999)
            {
                break;
            }
        }
        return edges.ToArray();
    }
    // Summary:
    //     evaluate cell edges count
    private int CountDistinct(List<Band> bands)
    {
        // Counts the changes of Left along the list, starting from 0, using tolerance*0.01. A
        // first band at Left 0 is not counted. For example, Lefts 0, 10, 10, 25 give 2. The count
        // is meaningful only when the list is ordered by Left.
        int count = 0;
        double last = 0;
        for (int index = 0; index < bands.Count; index++)
        {
            double left = bands[index].Left;
            if (CompareResult.Equal != Geometry.Compare(left, last, tolerance * 0.010))
            {
                count++;
                last = left;
            }
        }
        return count;
    }
    // Summary:
    //     remove duplication of edge calls (usually in case when presence horisontal
    //     or vertical lines)
    private List<Band> LayoutRow(List<Band> bands, Band reference)
    {
        // Off and Manual detection return the input list unchanged.
        switch (Method)
        {
            case DetectionMode.Off:
            case DetectionMode.Manual:
                {
                    return bands;
                }
        }

        if (columnSegments == null || columnSegments.Count <= 0 || bands.Count <= 0)
        {
            return bands;
        }

        Band bounds = Geometry.BoundsOf(bands);
        // The row strip spans the page width from MinGap and takes its height from the bands'
        // vertical extent.
        Band row = new Band(MinGap, bounds.Top, MinGap + PageWidth, bounds.Bottom);

        List<Band> columns = new List<Band>();
        double left = row.Left;

        double minWidth = ComputeTolerance();
        // Each segment that intersects the row and overlaps it vertically by more than 60 closes a
        // column, running from the previous cut (initially row.Left) to the segment's Left. A
        // column narrower than minWidth is dropped, but the cut still advances to that segment.
        foreach (Band segment in columnSegments)
        {
            if (row.Intersects(segment))
            {
                // вертикальная длина пересечения
                if (Geometry.VerticalOverlap(row, segment) > 60)
                {
                    Band column = new Band(Math.Min(left, segment.Left), row.Top, Math.Max(left, segment.Left), row.Bottom);

                    left = segment.Left;
                    if (!(column.Width < minWidth))
                    {
                        columns.Add(column);
                    }
                }
            }
        }

        // The trailing column from the last cut to row.Right is added only when at least one
        // column was found and it is wider than minWidth.
        if (columns.Count > 0 && left < row.Right)
        {
            Band last = new Band(left, row.Top, row.Right, row.Bottom);
            if (last.Width > minWidth)
            {
                columns.Add(last);
            }
        }
        columns.Sort();

        // After sorting, each column's Right is snapped to the next column's Left, never below its
        // own Left.
        for (int i = 0; i < columns.Count - 1; i++)
        {
            columns[i].Right = Math.Max(columns[i].Left, columns[i + 1].Left);
        }
        int index = 0;
        // Columns that are too narrow or lie within their successor are removed. The last column
        // is not tested here.
        while (index < columns.Count - 1)
        {
            if (columns[index].Width < minWidth || columns[index].IsWithin(columns[index + 1]))
            {
                columns.RemoveAt(index);
                continue;
            }
            index++;
        }

        // next is the boundary that follows the first column. If that boundary is not clearly to
        // the right of reference.Left, the whole first column lies left of the reference and is
        // dropped. In either branch, the new first column is stretched left to reference.Left when
        // the reference's left edge falls inside it.
        if (columns.Count > 0)
        {
            double next = columns[0].Right;
            if (columns.Count > 1)
            {
                next = columns[1].Left;
            }

            if (CompareResult.Greater != Geometry.CompareNear(next, reference.Left, tolerance))
            {
                columns[0] = null;
                columns.RemoveAt(0);

                if (columns.Count > 0 && columns[0].Left < reference.Left && (columns.Count == 1 || columns[1].Right > reference.Left) && reference.Left < columns[0].Right)
                {
                    columns[0].Left = reference.Left;
                }
            }
            else
            {
                if (columns[0].Left < reference.Left)
                {
                    if (columns.Count == 1 || columns[1].Right > reference.Left)
                    {
                        if (columns[0].Right > reference.Left)
                        {
                            columns[0].Left = reference.Left;
                        }
                    }
                }
            }
            if (columns.Count > 0 && columns[0].Width < minWidth)
            {
                columns[0] = null;
                columns.RemoveAt(0);
            }
            // A trailing column that starts at or beyond the bands' right extent is removed, and
            // its Right is handed to the new last column.
            if (columns.Count > 0)
            {
                Band lastColumn = columns[columns.Count - 1];
                double lastLeft = lastColumn.Left;
                if (CompareResult.Less != Geometry.CompareNear(lastLeft, bounds.Right, tolerance))
                {
                    double lastRight = lastColumn.Right;
                    columns.RemoveAt(columns.Count - 1);
                    if (columns.Count > 0)
                    {
                        columns[columns.Count - 1].Right = lastRight;
                    }
                }
            }
        }

        // Gaps wider than 1.1 between columns are closed to exactly one unit.
        for (index = 0; index < columns.Count - 1; index++)
        {
            if (columns[index + 1].Left - 1.1 > columns[index].Right)
            {
                columns[index].Right = columns[index + 1].Left - 1;
            }
        }

        if (columns.Count == 0)
        {
            return bands;
        }
        // Tags are reset here to serve as used flags for the matching below. This overwrites any
        // Tag the caller had set.
        foreach (Band column in columns)
        {
            column.Tag = false;
        }
        foreach (Band band in bands)
        {
            band.Tag = false;
        }
        List<Band> result = new List<Band>();
        // Each column takes the first unused band it overlaps. If the column starts at or left of
        // the band, and the next band starts right of the column's Left, the two are unioned,
        // clipped at that next band's Left. If the band starts left of the column, the band's head
        // up to the column Left is kept, followed by a copy of the column. Otherwise the column
        // part before the band is kept if wider than minWidth, and that band stays unused.
        foreach (Band column in columns)
        {
            if (!(bool)column.Tag)
            {
                for (int k = 0; k < bands.Count; k++)
                {
                    Band band = bands[k];
                    if (!(bool)band.Tag)
                    {
                        Band following = (k < bands.Count - 1 ? bands[k + 1] : null);
                        if (Geometry.OverlapArea(column, band) > 0)
                        {
                            if (CompareResult.Greater != Geometry.Compare(column.Left, band.Left, tolerance * 0.010))
                            {
                                if (following == null || following.Left > column.Left)
                                {
                                    Band merged = column.Union(band);
                                    column.Tag = true;
                                    band.Tag = true;
                                    if (following != null && following.Left < merged.Right)
                                    {
                                        merged.Right = following.Left;
                                    }
                                    result.Add(merged);
                                    break;
                                }
                            }
                            if (band.Left < column.Left)
                            {
                                Band head = band.Clone();
                                head.Right = column.Left;
                                result.Add(head);
                                result.Add(column.Clone());
                                column.Tag = true;
                                band.Tag = true;
                                break;
                            }
                            if (band.Right >= column.Left)
                            {
                                Band part = column.Clone();
                                part.Right = band.Left;
                                if (part.Width > minWidth)
                                {
                                    result.Add(part);
                                    column.Tag = true;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }
        // Columns and bands left unused are copied into the result unchanged.
        foreach (Band column in columns)
        {
            if (!(bool)column.Tag)
            {
                result.Add(column.Clone());
            }
        }
        foreach (Band band in bands)
        {
            if (!(bool)band.Tag)
            {
                result.Add(band.Clone());
            }
        }

        // After sorting and merging, each result band's Right is set one unit short of the next
        // band's Left, so the bands tile without overlap.
        result.Sort(new OrderComparer());
        result = MergeAdjacent(result);
        for (index = 0; index < result.Count - 1; index++)
        {
            result[index].Right = result[index + 1].Left - 1;
        }
        return result;
    }
    private List<Band> MergeAdjacent(List<Band> bands)
    {
        // Works in place and returns the same list. A band inside its successor is removed. An
        // overlapping pair is replaced by its union in the second slot. The index does not advance
        // after a removal, so the merged band is then tested against the band after it.
        int index = 0;
        while (index < bands.Count - 1)
        {
            bool within = bands[index].IsWithin(bands[index + 1]);
            if (within)
            {
                bands.RemoveAt(index);
                continue;
            }

            bool overlaps = bands[index].Overlaps(bands[index + 1]);
            if (!overlaps)
            {
                index++;
                continue;
            }
            else
            {
                Band current = bands[index];
                Band next = bands[index + 1];
                next = next.Union(current);
                bands[index + 1] = next;

                bands.RemoveAt(index);
            }
        }
        return bands;
    }
    private void CompactColumns()
    {
        // A single row has nothing to compact.
        if (rows.Count == 1)
        {
            return;
        }
        LayoutMode mode = Level;
        // Simple mode repeats passes until a pass changes nothing. The empty-range flags are
        // computed once per pass for each adjacent pair and read by step. The row cursor current
        // only advances when the lower row was not removed, so after a removal the same upper row
        // meets the row that follows.
        if (mode == LayoutMode.Simple)
        {
            for (int pass = 0; pass < int.MaxValue; pass++)
            {
                int count = rows.Count;
                int current = 0;
                int flagIndex = 0;
                List<bool> emptyPairs = new List<bool>();
                for (int i = 0; i < count - 1; i++)
                {
                    emptyPairs.Add(IsRangeEmpty(i, i + 1));
                }

                if (emptyPairs.Count == 0)
                {
                    return;
                }
                bool changed = false;
                for (int step = 0; step < count - 1; step++)
                {
                    int next = current + 1;
                    bool removed = false;
                    if (emptyPairs[flagIndex++])
                    {
                        CellRow upper = rows[current];
                        CellRow lower = rows[next];

                        bool moved = false;
                        // Both rows are indexed with upper.Count, so adjacent rows must have the
                        // same column count. If the upper slot is empty, the lower item moves up.
                        // If both are filled, the end of the upper entry's alias chain is linked
                        // to the lower item, and the lower slot is emptied.
                        for (int column = 0; column < upper.Count; column++)
                        {
                            int upperIndex = upper[column].ItemIndex;
                            int lowerIndex = lower[column].ItemIndex;

                            if (upperIndex == -1)
                            {
                                if (lowerIndex != -1)
                                {
                                    upper[column].ItemIndex = lower[column].ItemIndex;
                                    lower[column].ItemIndex = -1;
                                    moved = true;
                                    changed = true;
                                }
                            }
                            else if (lowerIndex != -1)
                            {
                                CellEntry entry = cells[upperIndex];
                                if (entry.Index > -1)
                                {
                                    entry = ResolveAlias(entry);
                                }
                                entry.Index = lowerIndex;
                                lower[column].ItemIndex = -1;

                                moved = true;
                            }
                        }
                        if (moved)
                        {
                            changed = true;
                            rows[current] = upper;
                            rows[next] = lower;
                            removed = true;
                            // A lower row left with no filled cell is deleted, and count shrinks
                            // so the step loop does not run past the list.
                            foreach (Cell cell in lower)
                            {
                                if (cell.ItemIndex > -1)
                                {
                                    removed = false;
                                    break;
                                }
                            }
                            if (removed)
                            {
                                rows.RemoveAt(next);
                                count--;
                            }
                        }
                    }
                    if (!removed)
                    {
                        current++;
                    }
                }
                if (!changed)
                {
                    return;
                }
            }
            return;
        }

        if (mode == LayoutMode.Rows)
        {
            // Rows mode works column by column and repeats passes until nothing changes. For each
            // adjacent pair, compatible tests just this column's record, and joinable tests the
            // whole rows. Both flag lists are built before any move in this column.
            for (int pass = 0; pass < int.MaxValue; pass++)
            {
                bool changed = false;
                int columnCount = ColumnEdges.Count;
                for (int column = 0; column < columnCount; column++)
                {
                    int rowCount = CellRowCount;
                    List<bool> compatible = new List<bool>();
                    List<bool> joinable = new List<bool>();
                    for (int row = 0; row < rowCount - 1; row++)
                    {
                        compatible.Add(ConflictsBetween(row, row + 1, column, column, column, column));
                        joinable.Add(HasConflict(row, row + 1));
                    }
                    for (int row = 0; row < rowCount - 1; row++)
                    {
                        bool moved = false;
                        CellRow upper = rows[row];
                        CellRow lower = rows[row + 1];
                        int upperIndex = upper[column].ItemIndex;
                        int lowerIndex = lower[column].ItemIndex;
                        // An empty upper slot takes the lower item when the whole rows agree.
                        // Otherwise, column agreement either moves the item up or links it to the
                        // upper entry's chain end.
                        if (upperIndex == -1)
                        {
                            if (lowerIndex == -1)
                            {
                                continue;
                            }
                            if (joinable[row])
                            {
                                upper[column].ItemIndex = lower[column].ItemIndex;
                                lower[column].ItemIndex = -1;
                                moved = true;
                            }
                        }
                        if (!moved && compatible[row])
                        {
                            if (upperIndex == -1)
                            {
                                upper[column].ItemIndex = lower[column].ItemIndex;
                                lower[column].ItemIndex = -1;
                                moved = true;
                            }
                            else
                            {
                                CellEntry entry = cells[upperIndex];
                                if (entry.Index > -1)
                                {
                                    entry = ResolveAlias(entry);
                                }
                                entry.Index = lowerIndex;
                                lower[column].ItemIndex = -1;
                                moved = true;
                            }
                        }
                        if (moved)
                        {
                            rows[row] = upper;
                            rows[row + 1] = lower;
                            changed = true;
                        }
                    }
                }
                if (changed)
                {
                    // Fully empty rows are removed from the bottom up, so the remaining indices
                    // stay valid during the loop.
                    for (int row = CellRowCount - 1; row >= 0; row--)
                    {
                        CellRow candidate = rows[row];
                        bool empty = true;
                        foreach (Cell cell in candidate)
                        {
                            if (cell.ItemIndex > -1)
                            {
                                empty = false;
                                break;
                            }
                        }
                        if (empty)
                        {
                            rows.RemoveAt(row);
                        }
                    }
                }
                if (!changed)
                {
                    return;
                }
            }
            return;
        }

        if (mode == LayoutMode.Synchronized)
        {
            // Synchronized mode makes a single pass over flags computed beforehand. start marks
            // the first row of a run of joins, and target is that row, so a run of consecutive
            // joins all collect into it.
            List<bool> synchronous = new List<bool>();
            for (int row = 0; row < rows.Count - 1; row++)
            {
                synchronous.Add(IsRangeEmpty(row, row + 1));
            }

            if (synchronous.Count == 0)
            {
                return;
            }
            int start = -1;
            //For each span - try to unite it with synch span
            for (int row = 0; row < rows.Count - 1; row++)
            {
                if (synchronous[row])
                {
                    CellRow target = (start != -1 ? rows[start] : rows[row]);
                    CellRow current = rows[row];
                    CellRow next = rows[row + 1];
                    List<int> currentColumns = GetFilledColumns(current);
                    List<int> nextColumns = GetFilledColumns(next);
                    bool merged = current.IsMerged;
                    // A join needs the current row to fill more columns than the next row (or at
                    // least as many once the current row is merged), and to have every column the
                    // next row fills. An unmerged row with 6 or more filled columns is not joined
                    // when the difference is 2 or less: 7 against 5 is refused, 7 against 4 joins.
                    bool join = (merged ? currentColumns.Count >= nextColumns.Count : currentColumns.Count > nextColumns.Count);
                    if (join)
                    {
                        foreach (int column in nextColumns)
                        {
                            if (current[column].ItemIndex == -1)
                            {
                                join = false;
                                break;
                            }
                        }
                    }
                    if (join && !merged && currentColumns.Count >= 6 && currentColumns.Count - nextColumns.Count <= 2)
                    {
                        join = false;
                    }
                    // test for blckrect
                    if (join && hasFooter)
                    {
                        for (int k = 0; k < nextColumns.Count; k++)
                        {
                            int column = nextColumns[k];
                            CellEntry upper = cells[current[column].ItemIndex];
                            CellEntry lower = cells[next[column].ItemIndex];
                            if (upper.Sheet.Style.Id != lower.Sheet.Style.Id)
                            {
                                join = false;
                                break;
                            }
                        }
                    }
                    if (join)
                    {
                        if (start == -1)
                        {
                            start = row;
                        }
                        // The next row's items are linked onto the chain ends of the target row's
                        // entries. The next row is marked merged and is deleted after the loop,
                        // back to front.
                        for (int k = 0; k < nextColumns.Count; k++)
                        {
                            int column = nextColumns[k];
                            CellEntry entry = cells[target[column].ItemIndex];
                            if (entry.Index > -1)
                            {
                                entry = ResolveAlias(entry);
                            }
                            entry.Index = next[column].ItemIndex;
                        }
                        next.IsMerged = true;
                    }
                    else
                    {
                        start = -1;
                    }
                }
                else
                {
                    start = -1;
                }
            }
            for (int row = rows.Count - 1; row >= 0; row--)
            {
                if (rows[row].IsMerged)
                {
                    rows.RemoveAt(row);
                }
            }
        }
    }
    private CellEntry ResolveAlias(CellEntry entry)
    {
        // Follows Index links until an entry with Index -1 and returns that entry. The links must
        // not form a cycle, or the loop never ends.
        while (entry.Index > -1)
        {
            entry = cells[entry.Index];
        }
        return entry;
    }
    // Summary:
    //      remove empty records
    private void RemoveEmptyColumns()
    {
        // Removes only the leading empty rows. It stops at the first row with any filled cell, so
        // empty rows further down remain.
        int index = 0;
        while (index < rows.Count)
        {
            bool empty = true;
            foreach (Cell cell in rows[index])
            {
                if (cell.ItemIndex > -1)
                {
                    empty = false;
                    break;
                }
            }
            if (!empty)
            {
                break;
            }
            rows[index].Clear();
            rows.RemoveAt(index);
        }
    }
    // Summary:
    //     determine that column count doesn't change. Return column count
    private int CountGroups()
    {
        // count starts at -1, and the first item always opens a group, taking it to 0. The final
        // increment turns the last group index into a total. For example, items on lines A, A, B
        // give 2, and an empty list gives -1.
        int count = -1;
        CellEntry previous = null;
        int run = 0;
        List<CellEntry> items = GetOrderedItems(reverse);
        for (int index = 0; index < items.Count; index++)
        {
            CellEntry item = items[index];
            if (IsNewGroup(count, item, previous))
            {
                count++;
                run = 1;
            }
            else
            {
                run++;
            }

            previous = item;
        }
        if (run > 0)
        {
            count++;
        }
        return count;
    }
    // count column count by selected col index
    private int CountGroupsAt(int column)
    {
        // Counts the items in the 0-based group numbered column, in the same order CountGroups
        // uses. For example, lines A, A, B, B, B with column 1 give 3. Scanning stops once the
        // group index passes column+1.
        int group = -1;
        int count = 0;
        CellEntry previous = null;
        foreach (CellEntry item in GetOrderedItems(reverse))
        {
            if (group > column + 1)
            {
                break;
            }

            if (IsNewGroup(group, item, previous))
            {
                group++;
                if (column == group)
                {
                    count++;
                }
            }
            else if (column == group)
            {
                count++;
            }

            previous = item;
        }
        return count;
    }
    // Summary:
    //     Some tests for rows
    private bool IsNewGroup(int group, CellEntry item, CellEntry previous)
    {
        // The first item always starts a group. After that, a new group starts whenever the item's
        // sheet is not on the same line as the previous item's sheet.
        if (previous == null)
        {
            return true;
        }

        return !item.Sheet.OnSameLine(previous.Sheet);
    }
    // Summary:
    //      get element by index
    private CellEntry GetItemAt(int offset, int start)
    {
        List<CellEntry> items = GetOrderedItems(reverse);
        // Returns null past the end of the ordered list.
        int index = start + offset;
        if (index >= items.Count)
        {
            return null;
        }
        return items[index];
    }
    // Summary:
    //     get span record by indexes (first - index of span element, second - index
    //     of record)
    public CellEntry GetItem(int span, int record)
    {
        // Returns null when the span or record lies past the grid or the slot is empty (-1).
        // Otherwise it resolves the stored index through GetCellEntry.
        if (span > rows.Count - 1)
        {
            return null;
        }
        if (record > rows[span].Count - 1)
        {
            return null;
        }
        int index = GetItemIndex(span, record);
        if (index == -1)
        {
            return null;
        }
        return GetCellEntry(index);
    }
    // Summary:
    //     get index of byline by index of span and index of record
    private int GetItemIndex(int span, int record)
    {
        return rows[span][record].ItemIndex;
    }
    public bool IsBusy
    {
        get
        {
            return busy;
        }
        set
        {
            busy = value;
        }
    }
    // Summary:
    //      free resources
    public virtual void Dispose()
    {
        // Clears each collection before dropping it, so other holders of the same list instances
        // also see them emptied. Afterwards rows, cells and the other fields are null.
        if (Items != null)
        {
            Items.Clear();
        }
        if (cells != null)
        {
            cells.Clear();
        }

        if (rawItems != null)
        {
            rawItems.Clear();
        }
        if (extra != null)
        {
            extra.Clear();
        }
        if (obstacles != null)
        {
            obstacles.Clear();
            obstacles = null;
        }
        if (columnSegments != null)
        {
            columnSegments.Clear();
            columnSegments = null;
        }
        if (blockers != null)
        {
            blockers.Clear();
            blockers = null;
        }
        if (narrowSegments != null)
        {
            narrowSegments.Clear();
            narrowSegments = null;
        }

        if (dirty != null)
        {
            dirty.Clear();
        }
        if (columnGroups != null)
        {
            columnGroups.Clear();
        }
        if (ColumnEdges != null)
        {
            ColumnEdges.Clear();
        }
        Items = null;
        cells = null;
        rawItems = null;
        extra = null;
        dirty = null;
        columnGroups = null;

        if (rows != null)
        {
            rows.Clear();
            rows = null;
        }
        if (ColumnEdges != null)
        {
            ColumnEdges.Clear();
            ColumnEdges = null;
        }
        if (pending != null)
        {
            pending.Clear();
            pending = null;
        }
    }

    #region position

    public LineStyle Primary
    {
        get
        {
            return primary;
        }
        set
        {
            primary = value;
        }
    }
    /// <summary>
    /// Secondary and Tertiary read and write the bottomBorder and sideBorder fields respectively.
    /// </summary>
    public LineStyle Secondary
    {
        get
        {
            return bottomBorder;
        }
        set
        {
            bottomBorder = value;
        }
    }
    public LineStyle Tertiary
    {
        get
        {
            return sideBorder;
        }
        set
        {
            sideBorder = value;
        }
    }

    #endregion position
    public void SetFilePath(string path)
    {
        document.FilePath = path;
        // FileName keeps neither directory nor extension, so a path ending in report.pdf yields
        // report.
        document.FileName = Path.GetFileNameWithoutExtension(path);
    }
    public double Zoom
    {
        get
        {
            return zoom;
        }
        set
        {
            zoom = value;
            // Scale is recomputed on every set as zoom divided by PageWidth. For example, zoom 1.5
            // with PageWidth 600 gives 0.0025.
            Scale = zoom / PageWidth;
        }
    }

    #endregion methods
}
