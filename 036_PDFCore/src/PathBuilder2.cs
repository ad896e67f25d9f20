/*
 * Finds straight edge segments in a binary image and pairs them into four-cornered spans.
 * ExtractStrokes runs ScanSegments over every Step-th line of rows and then of columns, using a
 * three-line window. ScanSegments marks edge pixels with a Sobel-style gradient, grows pending
 * segments from them, and moves finished ones into completedSegments and recentSegments. The
 * results are extended, grouped by integer length into segmentsByLength and passed to
 * BuildResults. ConnectSegments intersects two segments, first as straight lines and then along
 * traced outlines; TryConnect turns a usable corner into a parallelogram for TryAddSpan.
 */
using System;
using System.Collections.Generic;

internal class PathBuilder2 : ContourTracer2 {
    /// <summary>
    /// Holds the segments finished in the current pass; ExtractStrokes swaps in a new list before
    /// each pass and keeps the old one.
    /// </summary>
    private LinkedList<ContourSegment> completedSegments;
    /// <summary>
    /// Holds recently finished segments that new ones are linked against through AddCompatible; it
    /// is pruned once a segment's end is over 25 lines behind.
    /// </summary>
    private LinkedList<ContourSegment> recentSegments;
    internal double angleTolerance;

    internal override ContourResult[] ExtractStrokes() {
        Reset();
        recentSegments = new LinkedList<ContourSegment>();
        completedSegments = new LinkedList<ContourSegment>();
        BitRow previous = source.GetRow(0);
        BitRow current = source.GetRow(1);
        for (int row = 2; row < levelLimit; row += Step) {
            BitRow next = source.GetRow(row);
            ScanSegments(row - 1, previous, current, next, true);
            previous = current;
            current = next;
        }
        LinkedList<ContourSegment> horizontal = completedSegments;
        // The timeout is checked only between phases, so a pass already under way runs to its end
        // before AbortException is thrown.
        if (IsTimedOut()) {
            throw new AbortException();
        }
        recentSegments = new LinkedList<ContourSegment>();
        completedSegments = new LinkedList<ContourSegment>();
        previous = source.GetColumn(0);
        current = source.GetColumn(1);
        for (int column = 2; column < columnLimit; column += Step) {
            BitRow next = source.GetColumn(column);
            ScanSegments(column - 1, previous, current, next, false);
            previous = current;
            current = next;
        }
        LinkedList<ContourSegment> vertical = completedSegments;
        if (IsTimedOut()) {
            throw new AbortException();
        }
        segmentsByLength = new Dictionary<int, LinkedList<ContourSegment>>();
        GroupByLength(horizontal);
        GroupByLength(vertical);
        LinkedList<ContourSegment> extendedHorizontal = new LinkedList<ContourSegment>();
        foreach (ContourSegment segment in horizontal) {
            segment.Extend(segment.End, true, MinimumLength, ref extendedHorizontal, angleTolerance);
        }
        // Extended segments are grouped only when Extend produced fewer than twice as many as the
        // originals, for example under 20 for 10 horizontal ones. Otherwise the extended ones are
        // all left out.
        if (extendedHorizontal.Count < 2 * horizontal.Count) {
            GroupByLength(extendedHorizontal);
        }
        LinkedList<ContourSegment> extendedVertical = new LinkedList<ContourSegment>();
        foreach (ContourSegment segment in vertical) {
            segment.Extend(segment.End, false, MinimumLength, ref extendedVertical, angleTolerance);
        }
        if (extendedVertical.Count < 2 * vertical.Count) {
            GroupByLength(extendedVertical);
        }
        if (IsTimedOut()) {
            throw new AbortException();
        }
        return BuildResults(segmentsByLength, false);
    }

    /// <summary>
    /// Keys each segment by the length of End − Start truncated to an int, so a delta of (3, 4)
    /// goes under 5, and (1, 1), with length about 1.41, goes under 1.
    /// </summary>
    private void GroupByLength(LinkedList<ContourSegment> segments) {
        foreach (ContourSegment segment in segments) {
            Direction delta = segment.End - segment.Start;
            int length = (int)delta.Length;
            if (!segmentsByLength.ContainsKey(length)) {
                segmentsByLength.Add(length, new LinkedList<ContourSegment>());
            }
            segmentsByLength[length].AddLast(segment);
        }
    }

    /// <summary>
    /// Tries the two segments as straight lines through their endpoints first. Only if that gives
    /// no span are outlines traced around both and tried, and only when both traces return a path.
    /// </summary>
    internal override void ConnectSegments(ContourSegment first, ContourSegment second) {
        CurvePath firstPath, secondPath;
        BuildStraightPaths(first, second, out firstPath, out secondPath);
        bool connected = TryConnect(firstPath, (FloatPoint)first.Start, (FloatPoint)first.End, secondPath, (FloatPoint)second.Start, (FloatPoint)second.End);
        if (!connected) {
            FloatPoint firstStart, firstEnd, secondStart, secondEnd;
            TraceOutlines(first, second, out firstPath, out firstStart, out firstEnd, out secondPath, out secondStart, out secondEnd);
            if (firstPath != null && secondPath != null) {
                TryConnect(firstPath, firstStart, firstEnd, secondPath, secondStart, secondEnd);
            }
        }
    }

    /// <summary>
    /// Traces each segment from its anchor point along the normal of its axis, toward negative
    /// coordinates for dark segments and positive ones otherwise, and shifts the traced end one
    /// unit in the direction from Start to End. If the first trace gives an invalid point, both
    /// paths stay null; if the second does, only secondPath does.
    /// </summary>
    private void TraceOutlines(ContourSegment first, ContourSegment second, out CurvePath firstPath, out FloatPoint firstStart, out FloatPoint firstEnd, out CurvePath secondPath, out FloatPoint secondStart, out FloatPoint secondEnd) {
        firstPath = null;
        secondPath = null;
        firstStart = firstEnd = secondStart = secondEnd = FloatPoint.Invalid;
        IntersectionFinder firstFinder = new IntersectionFinder(occupancy);
        GridPoint firstAnchor = first.GetAnchorPoint();
        Direction axis = first.Start - first.End;
        Direction normal = axis.IsHorizontal() ? new Direction(0, first.IsDark ? -1 : 1) : new Direction(first.IsDark ? -1 : 1, 0);
        firstFinder.Trace(firstAnchor, normal, 3f, true);
        firstStart = firstFinder.GetStart();
        firstEnd = firstFinder.GetEnd();
        firstEnd = firstEnd - ((Vector)axis).Unit;
        if (firstStart.IsInvalid || firstEnd.IsInvalid) {
            return;
        }
        firstPath = firstFinder.GetPath();
        IntersectionFinder secondFinder = new IntersectionFinder(occupancy);
        GridPoint secondAnchor = second.GetAnchorPoint();
        axis = second.Start - second.End;
        normal = axis.IsHorizontal() ? new Direction(0, second.IsDark ? -1 : 1) : new Direction(second.IsDark ? -1 : 1, 0);
        secondFinder.Trace(secondAnchor, normal, 3f, true);
        secondStart = secondFinder.GetStart();
        secondEnd = secondFinder.GetEnd();
        if (secondStart.IsInvalid || secondEnd.IsInvalid) {
            return;
        }
        secondEnd = secondEnd - ((Vector)axis).Unit;
        secondPath = secondFinder.GetPath();
    }

    private void BuildStraightPaths(ContourSegment first, ContourSegment second, out CurvePath firstPath, out CurvePath secondPath) {
        firstPath = new CurvePath((FloatPoint)first.Start, (FloatPoint)first.End);
        secondPath = new CurvePath((FloatPoint)second.Start, (FloatPoint)second.End);
    }

    /// <summary>
    /// Rejects a missing corner, or one for which source.IsInside fails with (columnLimit +
    /// levelLimit) / 4 as its second argument (175 for limits 400 and 300). Then it keeps, from
    /// each segment, the endpoint farther from the corner.
    /// </summary>
    private bool TryConnect(CurvePath firstPath, FloatPoint firstStart, FloatPoint firstEnd, CurvePath secondPath, FloatPoint secondStart, FloatPoint secondEnd) {
        FloatPoint corner = firstPath.Intersect(secondPath);
        if (corner.IsUndefined) {
            return false;
        }
        if (!source.IsInside((GridPoint)corner, (columnLimit + levelLimit) / 4)) {
            return false;
        }
        Vector offset = firstStart - corner;
        float startDistance = offset.Length;
        offset = firstEnd - corner;
        float endDistance = offset.Length;
        FloatPoint firstFar = startDistance > endDistance ? firstStart : firstEnd;
        offset = secondStart - corner;
        startDistance = offset.Length;
        offset = secondEnd - corner;
        endDistance = offset.Length;
        FloatPoint secondFar = startDistance > endDistance ? secondStart : secondEnd;
        Vector firstArm = firstFar - corner;
        Vector secondArm = secondFar - corner;
        // The sign of the cross product gives the turning direction of the arms, and swapping when
        // it is positive fixes their order. With corner (0, 0), firstFar (10, 0) and secondFar (0,
        // 10), cross is 100, so they swap and opposite, the fourth parallelogram corner, becomes
        // (10, 0) + (0, 10) = (10, 10).
        float cross = firstArm.X * secondArm.Y - firstArm.Y * secondArm.X;
        if (cross > 0f) {
            FloatPoint swap = firstFar;
            firstFar = secondFar;
            secondFar = swap;
        }
        FloatPoint opposite = secondFar + (firstFar - corner);
        return TryAddSpan(corner, firstFar, secondFar, opposite);
    }

    internal override void ScanSegments(int line, BitRow previous, BitRow current, BitRow next, bool horizontal) {
        bool last = current[1];
        for (int position = 2; position < current.Size - 1; position++) {
            bool pixel = current[position];
            if (last ^ pixel) {
                // On a change to set, steps back one so the neighbourhood is always centred on the
                // unset pixel beside the edge; position is restored right after. Bounds 2 and Size
                // − 1 keep that neighbourhood inside the line.
                if (pixel) {
                    position--;
                }
                int topLeft = previous[position - 1] ? 1 : 0;
                int top = previous[position] ? 1 : 0;
                int topRight = previous[position + 1] ? 1 : 0;
                int left = current[position - 1] ? 1 : 0;
                int right = current[position + 1] ? 1 : 0;
                int bottomLeft = next[position - 1] ? 1 : 0;
                int bottom = next[position] ? 1 : 0;
                int bottomRight = next[position + 1] ? 1 : 0;
                if (pixel) {
                    position++;
                }
                // With only the right column set, gradientX is 1 + 1 + 2 = 4 and gradientY is 0,
                // which gives magnitude 4 and angle 0; magnitudes below 2 are ignored.
                int gradientX = topRight + bottomRight - topLeft - bottomLeft + 2 * (right - left);
                int gradientY = bottomLeft + bottomRight - topLeft - topRight + 2 * (bottom - top);
                int magnitude = (gradientX > 0 ? gradientX : -gradientX) + (gradientY > 0 ? gradientY : -gradientY);
                if (magnitude >= 2) {
                    // For columns, the atan2 arguments and the point coordinates swap, so angles
                    // are measured against the scan direction in both passes.
                    double angle = horizontal ? Math.Atan2(gradientY, gradientX) : Math.Atan2(gradientX, gradientY);
                    GridPoint point = horizontal ? new GridPoint(position, line) : new GridPoint(line, position);
                    int bestDistance = int.MaxValue;
                    ContourSegment match = null;
                    // FindMatch returns −1 for no match; the smallest other distance wins, and
                    // ties keep the earlier segment.
                    foreach (ContourSegment candidate in pendingSegments) {
                        int distance = candidate.FindMatch(point, (float)angle, pixel, horizontal);
                        if (distance != -1 && distance < bestDistance) {
                            bestDistance = distance;
                            match = candidate;
                        }
                    }
                    if (match != null) {
                        match.Add(point, (float)angle);
                    } else {
                        ContourSegment created = new ContourSegment(point, (float)angle, pixel);
                        pendingSegments.AddLast(created);
                        created.AddCompatible(recentSegments, horizontal, MinimumLength, angleTolerance);
                        created.AddCompatible(pendingSegments, horizontal, MinimumLength, angleTolerance);
                    }
                }
            }
            last = pixel;
        }
        // A pending segment is finished on line occupancy.Height − 2 (Width − 2 for columns) or
        // once its end is more than 3 lines behind. Segments are collected first because a
        // LinkedList cannot be changed while it is enumerated.
        LinkedList<ContourSegment> finished = new LinkedList<ContourSegment>();
        foreach (ContourSegment segment in pendingSegments) {
            if (horizontal && (line == occupancy.Height - 2 || segment.End.Y < line - 3) || !horizontal && (line == occupancy.Width - 2 || segment.End.X < line - 3)) {
                finished.AddLast(segment);
            }
        }
        foreach (ContourSegment segment in finished) {
            pendingSegments.Remove(segment);
            // Segments no longer than MinimumLength are dropped. Longer ones get a closing point
            // one line past End, with their average angle, before being recorded as both recent
            // and completed.
            if (segment.Length(horizontal) > MinimumLength) {
                GridPoint end = segment.End;
                if (horizontal) {
                    end.Y++;
                } else {
                    end.X++;
                }
                segment.Add(end, segment.AverageAngle);
                recentSegments.AddLast(segment);
                completedSegments.AddLast(segment);
            }
        }
        // Recent segments that end more than 25 lines back stop taking part in AddCompatible.
        LinkedList<ContourSegment> stale = new LinkedList<ContourSegment>();
        if (recentSegments != null) {
            foreach (ContourSegment segment in recentSegments) {
                if (horizontal && line - segment.End.Y > 25 || !horizontal && line - segment.End.X > 25) {
                    stale.AddLast(segment);
                }
            }
        }
        foreach (ContourSegment segment in stale) {
            recentSegments.Remove(segment);
        }
    }
}
