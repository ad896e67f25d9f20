/*
 * Finds stacked barcode symbols in a binary image and returns each one as a closed outline with
 * its decoded text. Analyze scans every rowStep-th row, and when searchAll is set every column
 * too, joining runs that continue from line to line into edges. An edge that ends and spans enough
 * lines goes to ProcessEdge, which traces the edge's ends, looks across for a matching opposite
 * edge and calls TryDecodeAt. TryDecodeAt votes on the symbol's size from scan lines, then tries
 * four decoders in turn and records the first success as a CurveCandidate. Analyze creates all
 * shared state, so the private methods need it to have run first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

/// <summary>
/// Pdf417Scanner scanning class
/// </summary>
internal class StrokeRecognizer : RecognizerBase
{
    /// <summary>
    /// Stride between scanned lines in both passes of Analyze; 1 visits every row and column, 2
    /// would visit every other one.
    /// </summary>
    protected int rowStep = 1; // scan every the number row
    /// <summary>
    /// A closed edge is processed only when edge.Row minus edge.bcmr exceeds this value, so with 2
    /// the difference must be at least 3.
    /// </summary>
    protected int minElementLength = 2; // length of an element
    /// <summary>
    /// Passed to FloatMath.bcab with the near/far edge height ratio and 1 when deciding whether a
    /// found opposite edge matches the first one.
    /// </summary>
    protected float sizeTolerance = 0.2f;
    /// <summary>
    /// Get current decoding type
    /// </summary>
    public override ShapeKind GetKind()
    {
        // Same kind that Analyze stamps on every ContourResult it builds.
        return ShapeKind.azml;
    }

    /// <summary>
    /// Pdf417Scanning begins
    /// </summary>
    protected override ContourResult[] BuildResults()
    {
        // recalc window size
        imageWidth = Image.Width;
        // Both loops in Analyze are bounded by these fields, so they must be refreshed from the
        // current Image before it runs; nothing else sets them.
        imageHeight = Image.Height;
        // analize
        return Analyze();
    }

    /// <summary>
    /// imageHeight bounds the row pass and imageWidth the column pass.
    /// </summary>
    private int imageWidth; // current window size
    private int imageHeight; //  current window size

    /// <summary>
    /// Built from Image at the start of every Analyze; IntersectionFinder, Probe and the grid.bciy
    /// pixel reads in the profile methods all read through it.
    /// </summary>
    private Grid grid; // binary scanner object
    /// <summary>
    /// One walker serves both passes; ScanRow and ScanColumn call Begin with each new line before
    /// asking it for cells.
    /// </summary>
    private PathWalker pathWalker; // horizontal scan object
    /// <summary>
    /// ProcessEdge uses forwardSearcher when edge.bcmo is 0 and backwardSearcher otherwise.
    /// </summary>
    private EdgeSearcher forwardSearcher; // diagonal scan objects
    private EdgeSearcher backwardSearcher; // diagonal scan objects

    /// <summary>
    /// When true, Analyze runs the column pass after the row pass; IsActive reads and writes it.
    /// </summary>
    private bool searchAll = true; // whether to search barcodes in all matches

    public bool IsActive
    {
        get { return searchAll; }
        set { searchAll = value; }
    }

    /// <summary>
    /// Rebuilt by each Analyze; bako in TryDecodeAt and bakp in the decoders turn measured element
    /// widths into codeword values for a given Step.
    /// </summary>
    private Codebook codebook;

    /// <summary>
    /// Pdf417Scanner analize
    /// </summary>
    private ContourResult[] Analyze()
    {
        // Every list, walker and searcher is recreated here, so candidates and edges from an
        // earlier run never carry into this one.
        grid = new Grid(Image);
        pathWalker = new ForwardPathWalker(RecognizerConfig.bakt, true, true, 2, -1f, -1f);
        forwardSearcher = new EdgeSearcher(Image, RecognizerConfig.baku, true, 2);
        backwardSearcher = new EdgeSearcher(Image, RecognizerConfig.bakv, false, 2);

        foundCandidates = new LinkedList<CurveCandidate>();
        acceptedCandidates = new LinkedList<CurveCandidate>();

        activeEdges = new LinkedList<Edge>();
        closedEdges = new LinkedList<Edge>();

        // The same codebook serves every lookup in this run.
        codebook = new Codebook(StringTable.bfya("", 60320), 0x11);

        for (int j = 0; j < imageHeight; j += rowStep)
        {
            // A positive bmug caps how many candidates are collected; once reached, the remaining
            // lines are skipped. Zero or less means no cap.
            if (bmug > 0 && foundCandidates.Count >= bmug) break;

            // if no scan aborted begin analisis lines from j to j + indent
            BitRow row = Image.GetRow(j);
            // ScanRow both grows edges and processes the ones that close on this row, so
            // candidates can be found mid-pass.
            ScanRow(j, row);
            // Abort is checked after every line; the exception leaves BuildResults without
            // returning a partial list.
            if (IsAborted()) throw new AbortException();
        }

        // Edges still open after the last row were never closed by Edge.TakeCompleted, so they are
        // processed here; unlike ScanRow, no minElementLength check applies.
        foreach (Edge2 edge in activeEdges)
        {
            ProcessEdge(edge, true);
            if (IsAborted()) throw new AbortException();
        }

        if (searchAll)
        {
            // Row edges are dropped so that column runs cannot be matched against them.
            activeEdges.Clear();
            for (int j = 0; j < imageWidth; j += rowStep)
            {
                if (bmug > 0 && foundCandidates.Count >= bmug) break;

                // if no scan was aborted begin analisis lines from j to j + indent
                BitRow column = Image.GetColumn(j);
                ScanColumn(j, column);
                if (IsAborted()) throw new AbortException();
            }

            // Same flush for edges still open after the last column, traced with fromLeft false.
            foreach (Edge2 edge in activeEdges)
            {
                ProcessEdge(edge, false);
                if (IsAborted()) throw new AbortException();
            }
        }

        ArrayList al = new ArrayList();

        // Each candidate becomes one result; acceptedCandidates holds the same objects and serves
        // only the overlap check in ProcessEdge.
        foreach (CurveCandidate candidate in foundCandidates)
        {
            ContourResult result = new ContourResult();
            result.Kind = ShapeKind.azml;
            // Text is the concatenated ToString of each Annotation2; a candidate with null
            // Annotations yields an empty string.
            string val = "";
            if (candidate.Annotations != null)
            {
                foreach (Annotation2 digit in candidate.Annotations)
                {
                    val += digit.ToString();
                }
            }
            result.Text = val;
            // Five points: BottomLeft is repeated at the end so the outline closes.
            result.Points = new System.Drawing.Point[]{ 
                (System.Drawing.Point)candidate.BottomLeft,
                (System.Drawing.Point)candidate.BottomRight,
                (System.Drawing.Point)candidate.TopRight,
                (System.Drawing.Point)candidate.TopLeft,
                (System.Drawing.Point)candidate.BottomLeft
            };
            result.Color = System.Drawing.Color.Blue;
            // GraphicsPath point types: 0 starts the figure and each 1 draws a line to the next
            // point; the path is used only to compute the rounded bounding rectangle.
            byte[] types = new byte[] { 0, 1, 1, 1, 1 };
            System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath(result.Points, types);
            result.Bounds = System.Drawing.Rectangle.Round(path.GetBounds());
            result.Confidence = candidate.Confidence;
            al.Add(result);
        }

        // Yields an empty array when no candidate was found.
        return (ContourResult[])al.ToArray(typeof(ContourResult));
    }

    /// <summary>
    /// Both lists receive the same candidate in TryDecodeAt; foundCandidates is what Analyze
    /// reports and what the bmug cap counts, and acceptedCandidates is what ProcessEdge checks for
    /// overlap.
    /// </summary>
    private LinkedList<CurveCandidate> foundCandidates; // bar codes found
    private LinkedList<CurveCandidate> acceptedCandidates; // bar codes found

    /// <summary>
    /// activeEdges holds runs still growing; closedEdges holds those that Edge.TakeCompleted
    /// removed at the latest line.
    /// </summary>
    private LinkedList<Edge> activeEdges; // found elements
    private LinkedList<Edge> closedEdges; // found elements

    /// <summary>
    /// Find left line postion for PDF417
    /// </summary>
    private void ScanRow(int row, BitRow bits)
    {
        // Each run the walker yields becomes a probe Edge for this row; LinkedList.Find matches by
        // the Edge type's own equality, so that decides whether a run continues an existing edge.
        pathWalker.Begin(bits);
        for (Cell cell = pathWalker.Next(); cell != null; cell = pathWalker.Next())
        {
            int x1 = pathWalker.Start;
            int y1 = row;

            int x2 = pathWalker.End;
            int y2 = row;

            GridPoint start = new GridPoint(x1, y1);
            GridPoint end = new GridPoint(x2, y2);
            Edge probe = new Edge(cell, start.X, end.X, row);
            LinkedListNode<Edge> node = activeEdges.Find(probe);
            if (node != null)
            {
                // The matched edge was already extended on this same row, so the second run is
                // dropped and an edge grows by at most one run per line.
                if (node.Value.Row == row) continue;
                Edge2 existing = (Edge2)node.Value;
                existing.Extend(start.X, end.X, row);
            }
            else
            {
                Edge2 created = new Edge2(cell, start.X, end.X, row);
                activeEdges.AddLast(created);
            }
        }

        // Edges that did not continue on this row are removed from activeEdges and returned.
        closedEdges = Edge.TakeCompleted(activeEdges, row);

        foreach (Edge closed in closedEdges)
        {
            Edge2 edge = (Edge2)closed;
            // Short edges are ignored here; only longer ones are traced as possible symbol edges.
            if (edge.Row - edge.bcmr > minElementLength)
            {
                ProcessEdge(edge, true);
            }
        }
    }

    /// <summary>
    /// Find right line postion for PDF417
    /// </summary>
    private void ScanColumn(int column, BitRow bits)
    {
        // Mirror of ScanRow for a column: the column index takes the place of the row and the
        // run's Y range takes the place of its X range.
        pathWalker.Begin(bits);
        for (Cell cell = pathWalker.Next(); cell != null; cell = pathWalker.Next())
        {
            int x1 = column;
            int y1 = pathWalker.Start;

            int x2 = column;
            int y2 = pathWalker.End;

            GridPoint start = new GridPoint(x1, y1);
            GridPoint end = new GridPoint(x2, y2);
            Edge probe = new Edge(cell, start.Y, end.Y, column);
            LinkedListNode<Edge> node = activeEdges.Find(probe);
            if (node != null)
            {
                // At most one run per column extends a given edge.
                if (node.Value.Row == column) continue;
                Edge2 existing = (Edge2)node.Value;
                existing.Extend(start.Y, end.Y, column);
            }
            else
            {
                Edge2 created = new Edge2(cell, start.Y, end.Y, column);
                activeEdges.AddLast(created);
            }
        }

        // As in ScanRow, closed edges leave activeEdges and are filtered by length before tracing.
        closedEdges = Edge.TakeCompleted(activeEdges, column);

        foreach (Edge closed in closedEdges)
        {
            Edge2 edge = (Edge2)closed;
            if (edge.Row - edge.bcmr > minElementLength)
            {
                ProcessEdge(edge, false);
            }
        }
    }

    /// <summary>
    /// Process PDF417 line
    /// </summary>
    private void ProcessEdge(Edge2 edge, bool fromLeft)
    {
        // Traces the edge to its top and bottom ends, looks across the image for a matching
        // opposite edge, and hands the pair to TryDecodeAt; when bcmo is 0 and no pair decodes, it
        // falls back to a fixed-width guess. It returns early if the edge lies inside an accepted
        // candidate or its ends cannot be traced.
        GridPoint nearPoint;
        GridPoint farPoint;
        // fromLeft == true - scanning from the left, otherwise from right
        // nearPoint - cross-point with the near border
        edge.bcmw(out nearPoint, out farPoint);

        if (!fromLeft)
        {
            // Column edges hold the column where row edges hold the row, so the coordinates are
            // swapped back into image X and Y.
            nearPoint = new GridPoint(nearPoint.Y, nearPoint.X);
        }

        GridPoint checkPoint = nearPoint;
            
        if (fromLeft)
        {
            // The check point is moved bcmy pixels along the scan direction, X for rows and Y for
            // columns, away from the edge start.
            checkPoint.X += (int)edge.bcmy();
        }
        else
        {
            checkPoint.Y += (int)edge.bcmy();
        }

        // process line row from checkPoint on
        bool covered = false;
        // If any accepted candidate's bcug says it holds the check point, this edge belongs to a
        // symbol already decoded and is skipped.
        foreach (CurveCandidate candidate in acceptedCandidates)
        {
            if (candidate.bcug(checkPoint))
            {
                covered = true;
                break;
            }
        }
        
        // point belongs to another found row
        if (covered) return;

        float moduleSize = RecognizerConfig.bakx(edge.bcmy());

        IntersectionFinder finder = new IntersectionFinder(grid);
        // Tracing starts at nearPoint; the direction is (-1,0) for row edges and (0,-1) for column
        // edges.
        finder.Trace(nearPoint, fromLeft ? new Direction(-1, 0) : new Direction(0, -1), moduleSize, true);

        // move to the found pdf417 border
        FloatPoint top = finder.bcdi();
        FloatPoint bottom = finder.bcdk();

        // Without both ends there is no edge line to work from, so even the fallback decode is
        // skipped.
        if (top.IsUndefined || bottom.IsUndefined)
        {
            return;
        }

        // direction is the unit vector from bottom to top; rotating (x,y) to (-y,x) gives its
        // perpendicular. For direction (0,-1) the perpendicular is (1,0), pointing toward larger
        // X.
        Vector direction = top - bottom;
        direction = direction.Unit;
        Vector perpendicular;
        perpendicular = new Vector(-direction.Y, direction.X);
        // Only the midpoint of the traced edge is used as a start for the cross search.
        FloatPoint[] starts = { top * 0.5f + bottom * 0.5f };
        foreach (FloatPoint start in starts)
        {
            // move by perpendicular from found line point to find the second point        
            LineWalker walker = new LineWalker(start, perpendicular);
            EdgeSearcher searcher = null;
            if (edge.bcmo == 0)
            {
                searcher = forwardSearcher;
            }
            else
            {
                searcher = backwardSearcher;
            }            
            searcher.bcnv(walker, false, -1);
            // Each step of bcnw that does not return -1 is a candidate opposite edge, and both
            // attempts below are tried for it.
            while (searcher.bcnw() != -1)
            {
                for (int attempt = 0; attempt < 2; attempt++)
                {
                    FloatPoint otherTop;
                    FloatPoint otherBottom;
                    if (attempt == 0)
                    {
                        // The point the searcher reports is taken from bmyu when bcmo is 0 and
                        // from bmyv otherwise.
                        GridPoint scanPoint = (edge.bcmo == 0) ? searcher.bmyu : searcher.bmyv;
                        Console.WriteLine("scan (" + scanPoint.ToString());

                        // sameFinder is the same object as finder, so this trace replaces the ends
                        // finder reports; top and bottom were already copied into locals.
                        IntersectionFinder sameFinder = finder;
                        GridPoint scanStart = scanPoint;
                        sameFinder.Trace(scanStart, fromLeft ? new Direction(-1, 0) : new Direction(0, -1), moduleSize, edge.bcmo == 0);

                        otherTop = finder.bcdi();
                        otherBottom = finder.bcdk();

                        if (edge.bcmo == 0)
                        {
                            // The new ends are pushed further out by the distance between bmyv and
                            // bmyu, along the line from the first edge's ends; with a 4-pixel gap
                            // each end moves 4 pixels further from top and bottom.
                            float shift = (searcher.bmyv - searcher.bmyu).Length;
                            otherTop += (otherTop - top).Unit * shift;
                            otherBottom += (otherBottom - bottom).Unit * shift;
                        }
                    }
                    else
                    {
                        // Second attempt: probe a few modules past the search hit. With moduleSize
                        // 2 this is 7 pixels along the perpendicular from bmyu, or 8 pixels back
                        // from bmyv.
                        FloatPoint probePoint = (edge.bcmo == 0) ? (FloatPoint)searcher.bmyu + perpendicular * (moduleSize * 3.5f) :
                            (FloatPoint)searcher.bmyv - perpendicular * (moduleSize * 4f);

                        FloatPoint leftTop;
                        FloatPoint leftBottom;
                        FloatPoint rightTop;
                        FloatPoint rightBottom;
                        // bcdq reports a left and a right pair of ends; the left pair is used when
                        // bcmo is 0 and the right pair otherwise.
                        finder.bcdq((GridPoint)probePoint, fromLeft ? new Direction(-1, 0) : new Direction(0, -1), moduleSize, true, out leftTop, out leftBottom, out rightTop, out rightBottom);

                        if (edge.bcmo == 0)
                        {                            
                            float shift = (searcher.bmyv - searcher.bmyu).Length;
                            otherTop = leftTop + (leftTop - top).Unit * shift; // just to skip first point
                            otherBottom = leftBottom + (leftBottom - bottom).Unit * shift; // just to skip first point
                        }
                        else
                        {
                            otherTop = rightTop;
                            otherBottom = rightBottom;
                        }
                    }

                    // The two edge lengths must agree, judged by bcab on their ratio against 1
                    // with sizeTolerance; for heights 60 and 55 the ratio is about 1.09. A zero
                    // otherHeight gives an infinite ratio rather than an exception.
                    float height = (top - bottom).Length;
                    float otherHeight = (otherTop - otherBottom).Length;                    

                    if (FloatMath.bcab(height / otherHeight, 1, sizeTolerance))
                    {
                        if (edge.bcmo == 0) 
                        {                            
                            System.Console.WriteLine(StringTable.bfya("", 61279), top, bottom, otherTop, otherBottom);
                            if (TryDecodeAt(top, bottom, otherTop, otherBottom, moduleSize, true)) 
                            {                                
                                return;
                            }
                        }
                        else
                        {
                            // The perpendicular is reset to point from top toward otherTop, and
                            // top and bottom step back one pixel against it; these changes stay in
                            // effect for later hits of this loop.
                            perpendicular = (otherTop - top).Unit;
                            top -= perpendicular;
                            bottom -= perpendicular;
                            System.Console.WriteLine(StringTable.bfya("", 61279), top, bottom, otherTop, otherBottom);
                            // Arguments go in reversed: the other edge becomes the start side, and
                            // each pair's bottom is passed as its top, so decoding runs from the
                            // far edge back toward this one.
                            if (TryDecodeAt(otherBottom, otherTop, bottom, top, moduleSize, true)) 
                            {                                
                                return;
                            }
                        }                        
                    }
                }
            }
        }        

        if (edge.bcmo == 0)
        {
            // Fallback with no confirmed opposite edge: assume one 100 pixels along the
            // perpendicular; rightFound false makes TryDecodeAt size the candidate from the row
            // count instead.
            TryDecodeAt(top, bottom, top + perpendicular * 100f, bottom + perpendicular * 100f, moduleSize, false);
        }
    }

    /// <summary>
    /// Sweeps scan lines from the top ends toward the bottom ends in half-module steps. Each line
    /// must first match the RecognizerConfig.bakw pattern; the group after it is decoded, and its
    /// value is voted into a table chosen by Step. From the winning votes it derives a row count,
    /// the columns argument and the ecLevel argument for the decoders, then tries the decoders and
    /// stores the first success.
    /// </summary>
    private bool TryDecodeAt(FloatPoint topStart, FloatPoint bottomStart, FloatPoint topEnd, FloatPoint bottomEnd, float moduleSize, bool rightFound)
    {
        Vector p1p2 = topStart - bottomStart;
        Vector leftDir;
        leftDir = p1p2.Unit;
        Vector perpendicular = new Vector(-leftDir.Y, leftDir.X);

        Vector p3p4 = topEnd - bottomEnd;
        Vector rightDir = p3p4.Unit;
        float length = p1p2.Length;

        // Starting half a module in keeps the first scan line off the exact end points.
        float offset = moduleSize / 2;
        bool found = false;

        // ht1 collects code % 30 for Step 0, ht2 and ht4 split code % 30 into % 3 and / 3 for Step
        // 3, and ht3 collects code % 30 for Step 6; each cnt counts the votes in its table.
        Hashtable ht1 = new Hashtable();
        Hashtable ht2 = new Hashtable();
        Hashtable ht3 = new Hashtable();
        Hashtable ht4 = new Hashtable();

        int cnt1 = 0;
        int cnt2 = 0;
        int cnt3 = 0;
        int cnt4 = 0;

        // Histogram of per-line module widths; SortedList keeps the keys ascending for MedianKey.
        SortedList<float, int> widths = new SortedList<float, int>();
        
        int scannedLines = 0;

        int margin = 3;        
        // Vote threshold: each counter must exceed the larger of 3 and edge length / moduleSize /
        // 6. A 120-pixel edge with moduleSize 2 gives 10.
        int mh = Math.Max(margin, (int)((p1p2).Length / moduleSize / 6)); // about 6px
        while (!found && offset < length)
        {
            // Each edge is followed by its own direction, so both ends of the scan line move
            // toward the bottom pair even when the edges are not parallel.
            FloatPoint p1 = topStart - leftDir * offset;
            FloatPoint p3 = topEnd - rightDir * offset;

            Probe ya = new Probe(grid, p1, p3, 8, true, rightFound, moduleSize);
            
            // The position before reading is kept so that the width of the first group can be
            // measured.
            GridPoint j1f = ya.Current;
            float[] elements = ya.bany();                                    

            if (elements != null && MatchesPattern(elements, RecognizerConfig.bakw))
            {
                // calc width of the module
                Vector w = ya.Current - j1f;

                // The first group is taken to span 17 modules; 34 pixels gives a module width of
                // 2.
                float vv = w.Length / 17;

                if (widths.ContainsKey(vv)) widths[vv]++;
                else widths.Add(vv, 1);
                scannedLines++;

                // The second read returns the group that follows the matched one.
                float[] codeWidths = ya.bany();
                if (codeWidths != null)
                {
                    // Step values come from rounded element differences, with 9 added so that
                    // differences down to -9 stay non-negative under %. Rounded widths 3,1,_,_,2,1
                    // give (3-1+2-1+9)%9 = 3.
                    int Step1 = (int)(Math.Round(codeWidths[0]) - Math.Round(codeWidths[1]) + Math.Round(codeWidths[4]) - Math.Round(codeWidths[5]) + 9) % 9;
                    int Step2 = (int)(Math.Round(codeWidths[0] - codeWidths[2] + codeWidths[4] - codeWidths[6] + 9)) % 9;

                    // Step1 is kept when it is 0, 3 or 6; otherwise the Step2 estimate is used.
                    int Step = Step1 % 3 == 0 ? Step1 : Step2;
                    int code = codebook.bako(Step, codeWidths);
                    if (code != -1)
                    {
                        if (Step == 0)
                        {
                            IncrementCount(ht1, code % 30);                          
                            cnt1++;
                        }
                        else if (Step == 3)
                        {
                            // For code 127: 127 % 30 = 7, so ht2 gets 1 and ht4 gets 2.
                            IncrementCount(ht2, code % 30 % 3);                            
                            IncrementCount(ht4, code % 30 / 3);
                            cnt2++;
                            cnt4++;
                        }
                        else if (Step == 6)
                        {                            
                            IncrementCount(ht3, code % 30);                            
                            cnt3++;
                        }
                        
                        // Scanning stops once all four tables have more than mh votes, or when
                        // offset reaches the edge length.
                        found = cnt1 > mh && cnt2 > mh && cnt3 > mh && cnt4 > mh;
                    }
                }
            }

            offset += moduleSize / 2;
        }
        // Every table needs at least one vote, or no size can be derived and nothing is decoded.
        if (cnt1 > 0 && cnt2 > 0 && cnt3 > 0 && cnt4 > 0)
        {
            int bs = MostFrequent(ht3);
            // The second most frequent Step 6 value is kept as a second row-count guess; when ht3
            // has only one key this returns -1, giving 0, which the loop skips.
            int bs2 = MostFrequentExcept(ht3, bs);
            int[] bsarr = { bs + 1, bs2 + 1 };

            // Highest ht1 vote times 3, plus the highest ht2 vote, plus 1; it is passed to the
            // decoders as their columns argument. Votes 4 and 2 give 15.
            int keycode = MostFrequent(ht1) * 3 + MostFrequent(ht2) % 3 + 1;
            int code44 = MostFrequent(ht4);
            // Median of the per-line module widths, passed to the decoders as their module width.
            float weight = MedianKey(widths, scannedLines);
            
            foreach (int rows in bsarr)
            {
                if (rows <= 0) continue;
                
                CurveCandidate r;
                if (rightFound)
                {
                    // With a measured opposite edge, its ends become the candidate's corners
                    // directly.
                    r = new CurveCandidate(bottomStart, bottomEnd, topStart, topEnd);
                }
                else
                {
                    // Without one, the width is set to 17 × (4 + rows) modules; with rows 5 and
                    // moduleSize 2 that is 306 pixels along the perpendicular.
                    Vector span = perpendicular * 17f * (4f + rows) * moduleSize;
                    r = new CurveCandidate(bottomStart, bottomStart + span, topStart, topStart + span);
                }

                // try mode 0 at first
                float s = 0;
                int[] codewords = null;

                // Decoders are tried in a fixed order, and the first to return codewords wins; its
                // score becomes the candidate's confidence.
                if (codewords == null)
                    codewords = DecodeByColumns(r, weight, keycode, rows, code44, rightFound, out s);

                if (codewords == null)
                    codewords = DecodeByProfile(r, weight, keycode, rows, code44, out s);

                if (codewords == null)
                    codewords = DecodeByGrid(r, weight, keycode, rows, code44, out s);

                if (codewords == null)
                    codewords = DecodeSimple(r, weight, keycode, rows, code44, rightFound, out s);

                if (codewords == null)
                    continue;

                // ToAnnotations rejects codeword arrays whose leading length does not fit.
                Annotation2[] cw = ToAnnotations(codewords);

                if (cw == null) continue;

                r.Annotations = cw;
                r.Confidence = s;
                foundCandidates.AddLast(r);
                acceptedCandidates.AddLast(r);
                // The first rows guess that decodes ends the search; the second is not tried.
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Sum of squared differences over the expected pattern's length must stay below 2. One element
    /// off by 1 and one off by 0.5 gives 1.25 and passes; two off by 1 gives 2 and fails. measured
    /// must be at least as long as expected.
    /// </summary>
    private bool MatchesPattern(float[] measured, int[] expected)
    {
        float sum = 0;
        for (int i = 0; i < expected.Length; i++)
        {
            float diff = (measured[i] - expected[i]);
            sum += diff * diff;
        }
        return sum < 2;
    }

    /// <summary>
    /// Walks keys in ascending order, adding their counts until the sum passes half of total.
    /// Counts {1.9:2, 2.0:5, 2.1:1} with total 8 reach 7 &gt; 4 at 2.0. Returns 0 only when no key
    /// gets there, such as on an empty list.
    /// </summary>
    private float MedianKey(SortedList<float, int> counts, int total)
    {
        int sum = 0;
        foreach (float f in counts.Keys)
        {
            sum += counts[f];
            if (sum > total / 2) return f;
        }
        return 0;
    }

    /// <summary>
    /// Counts are stored as boxed ints, so each update reads, unboxes and writes back.
    /// </summary>
    private void IncrementCount(Hashtable table, int key)
    {
        if (table.ContainsKey(key))
        {
            table[key] = (int)table[key] + 1;
        }
        else
        {
            table[key] = 1;
        }
    }

    /// <summary>
    /// Returns the key with the highest count, or -1 when the table is empty. A tie keeps the first
    /// key in Hashtable enumeration order, which is not sorted.
    /// </summary>
    private int MostFrequent(Hashtable table)
    {
        if (table.Count == 0) return -1;
        int best = 0;
        int result = -1;
        foreach (int key in table.Keys)
        {
            if ((int)table[key] > best)
            {
                best = (int)table[key];
                result = key;
            }
        }
        return result;
    }

    /// <summary>
    /// Same as MostFrequent but ignores the key skip; -1 when skip is the only key.
    /// </summary>
    private int MostFrequentExcept(Hashtable table, int skip)
    {
        if (table.Count == 0) return -1;
        int best = 0;
        int result = -1;
        foreach (int key in table.Keys)
        {
            if ((int)table[key] > best && key != skip)
            {
                best = (int)table[key];
                result = key;
            }
        }
        return result;
    }

    /// <summary>
    /// Returns -1 when another key ties the top count, so an ambiguous cell counts as missing.
    /// {5:3, 9:3} gives -1.
    /// </summary>
    private int UniqueMostFrequent(Hashtable table)
    {
        int best = MostFrequent(table);
        if (best == -1) return -1;
        int count = (int)table[best];
        foreach (int key in table.Keys)
        {
            if (key != best && (int)table[key] == count) return -1;
        }
        return best;
    }

    /// <summary>
    /// Splits the candidate along its left edge into columns bands and reads each band from its
    /// left side to its right side. Points are placed with the CurveMapper when dewarp is set,
    /// otherwise by stepping 17 modules. Codewords go into a columns × rows buffer, missing cells
    /// are listed, and bamr decides whether the buffer is accepted. It tries every pairing of the
    /// three baoa settings with the three band offsets until one succeeds.
    /// </summary>
    private int[] DecodeByColumns(CurveCandidate candidate, float moduleWidth, int columns, int rows, int ecLevel, bool dewarp, out float score)
    {
        score = 0;
        // 2 << ecLevel gives 8 for ecLevel 2; if that exceeds the number of cells the method gives
        // up.
        int buffer = 2 << ecLevel;

        int width = columns * rows;

        if (buffer > width) return null;

        AssignmentSolver frm = new AssignmentSolver();
        float[] advances = { 0.6f, 0.4f, 0.5f }; // counter for corrected version
        for (int advanceIdx = 0; advanceIdx < advances.Length; advanceIdx++)
        {
            int[] bufferd = new int[columns * rows];

            // The mapper spans (rows + 4) × 17 + 2 units one way and columns the other; rows 5
            // gives 155.
            CurveMapper dewarper = new CurveMapper((rows + 4) * 17 + 2, columns, candidate.TopLeft, candidate.BottomLeft,
                candidate.TopRight, candidate.BottomRight, true);

            // Per-band steps along the left and the right edge; a band's scan line joins the same
            // fraction of each edge.
            Vector topstep = (candidate.BottomLeft - candidate.TopLeft) / columns;
            Vector bottomstep = (candidate.BottomRight - candidate.TopRight) / columns;

            float[] advs = { 0.5f, 0.3f, 0.7f }; // basic version - multiplier 1

            for (int step = 0; step < advs.Length; step++)
            {
                // The buffer is reset for each offset so that reads from different offsets never
                // mix.
                for (int pos = 0; pos < bufferd.Length; pos++) bufferd[pos] = -1;

                float adv = advs[step];

                for (int X = 0; X < columns; X++)
                {
                    FloatPoint a01 = candidate.TopLeft + topstep * (X + adv);
                    FloatPoint a23 = candidate.TopRight + bottomstep * (X + adv);

                    Probe csr = new Probe(grid, a01, a23, 8, true, false, moduleWidth);

                    FloatPoint p = a01;
                    // bans snaps the start to a nearby point; when it returns Empty the unsnapped
                    // point is used.
                    GridPoint j1freal = csr.bans(p);
                    if (j1freal == GridPoint.Empty) j1freal = (GridPoint)p;

                    Vector a123 = (a23 - a01).Unit;
                    float stepSize = moduleWidth * 17;

                    // The first two steps only position the reader; codewords are taken from Y = 2
                    // onward, so each band fills cells X × rows through X × rows + rows - 1.
                    for (int Y = 0; Y < rows + 2; Y++)
                    {
                        p = dewarp ? dewarper.bcgj((Y + 1) * 17 + 0.5f, X + adv) : (FloatPoint)j1freal + a123 * stepSize;
                        GridPoint j1freal2 = csr.bans(p);

                        if (j1freal2 == GridPoint.Empty) j1freal2 = (GridPoint)p;

                        if (Y > 1)
                        {
                            LinkedList<int[]> visible = csr.baoa(j1freal, j1freal2, advances[advanceIdx]);

                            int foundAtPos = -1;
                            float best_diff = float.MaxValue;

                            foreach (int[] pVisible in visible)
                            {
                                float[] elements = new float[8];
                                for (int i = 0; i < 8; i++) elements[i] = pVisible[i];

                                float diff;
                                // The Step passed to bakp cycles by band: bands 0, 1, 2, 3 use 0,
                                // 3, 6, 0.
                                int codeword = codebook.bakp(X % 3 * 3, elements, out diff);

                                if (codeword != -1 && diff < best_diff)
                                {
                                    best_diff = diff;
                                    foundAtPos = codeword;
                                    // The first pattern bakp accepts is taken.
                                    break;
                                }
                            }
                            if (foundAtPos != -1)
                            {
                                bufferd[X * rows + Y - 2] = foundAtPos;

                                // Without dewarping, the next step reuses the spacing that just
                                // produced a codeword, following gradual changes in module size.
                                if (!dewarp) stepSize = (j1freal2 - j1freal).Length;
                            }
                        }
                        j1freal = j1freal2;
                    }
                }

                List<int> missing = new List<int>();
                for (int i = 0; i < bufferd.Length; i++)
                {
                    if (bufferd[i] == -1) missing.Add(i);
                }
                int[] missarr = new int[missing.Count];
                missing.CopyTo(missarr, 0);
                // On success bamr's bamp holds the codewords and score is set; otherwise the next
                // offset is tried.
                if (frm.bamr(bufferd, missarr, buffer, out score))
                    return frm.bamp;
            }
        }
        return null;
    }

    /// <summary>
    /// Reads cells between consecutive BuildGrid points, probing each band at three offsets. seqno
    /// tracks which band each probe stream really belongs to, and moves it one band left or right
    /// when a neighbouring Step matches. Votes from all three baoa settings add up in seg before
    /// UniqueMostFrequent picks each cell.
    /// </summary>
    private int[] DecodeByGrid(CurveCandidate candidate, float moduleWidth, int columns, int rows, int ecLevel, out float score)
    {
        score = 0;

        int buffer = 2 << ecLevel;
        int width = columns * rows;
        if (buffer > width) return null;

        AssignmentSolver frm = new AssignmentSolver();

        GridPoint[][] rrb = BuildGrid(candidate, moduleWidth, columns, rows);
        Vector a123 = (candidate.BottomLeft - candidate.TopLeft) / columns;

        Probe csr = new Probe(grid, (FloatPoint)GridPoint.Empty, (FloatPoint)GridPoint.Empty, 8, true, false, moduleWidth);
        Hashtable[] seg = new Hashtable[columns * rows];
        for (int i = 0; i < seg.Length; i++) seg[i] = new Hashtable();
        float[] advs = { 0.6f, 0.4f, 0.5f };
        for (int advance = 0; advance < advs.Length; advance++)
        {
            // seqno holds three streams per band (offsets 0, +0.3, -0.3), and each starts at its
            // own band index: entries 0 to 2 start at 0, entries 3 to 5 at 1.
            int[] seqno = new int[columns * 3];
            for (int i = 0; i < seqno.Length; i++) seqno[i] = i / 3;
            for (int Y = 1; Y < rows + 2; Y++)
            {
                for (int X = 0; X < columns; X++)
                {
                    float[] adv = { 0, 0.3f, -0.3f };
                    for (int bb = 0; bb < adv.Length; bb++)
                    {
                        GridPoint cur1 = Snap(rrb[X][Y], a123, adv[bb]);
                        GridPoint cur2 = Snap(rrb[X][Y + 1], a123, adv[bb]);

                        int seq = X * 3 + bb;

                        LinkedList<int[]> visible = csr.baoa(cur1, cur2, advs[advance]);
                        int bpos = -1;
                        int sout = -1;
                        foreach (int[] pattern in visible)
                        {
                            float[] pl = new float[8];
                            for (int i = 0; i < 8; i++) pl[i] = pattern[i];

                            float diff;
                            sout = seqno[seq] % 3;
                            int code = codebook.bakp(sout * 3, pl, out diff);

                            // When both retries run, the Steps are tried in the order own, next
                            // (band moves right), previous (band moves left); seqno 4 tries 1,
                            // then 2, then 0.
                            if (code == -1 && seqno[seq] < columns - 1)
                            {
                                sout = (sout + 1) % 3;
                                code = codebook.bakp(sout * 3, pl, out diff);
                                if (code != -1) seqno[seq]++; // move 1 to right
                            }

                            if (code == -1 && seqno[seq] > 0)
                            {
                                sout = (sout + 1) % 3;
                                code = codebook.bakp(sout * 3, pl, out diff);
                                if (code != -1) seqno[seq]--; // move 1 to left
                            }

                            if (code != -1)
                            {
                                bpos = code;
                                break;
                            }
                        }

                        if (bpos != -1)
                        {
                            if (Y == 1)
                            {
                                // The Y = 1 read fixes the stream's band from the codeword itself:
                                // bpos 95 with sout 1 gives 95 / 30 × 3 + 1 = 10.
                                seqno[seq] = bpos / 30 * 3 + sout;
                            }
                            else
                            {
                                int sp = seqno[seq] * rows + Y - 2;
                                // A stream pushed past the last band would index beyond seg, so
                                // such votes are dropped.
                                if (sp < seg.Length)
                                {
                                    Hashtable wa = seg[seqno[seq] * rows + Y - 2];
                                    if (!wa.ContainsKey(bpos)) wa.Add(bpos, 1);
                                    else wa[bpos] = (int)wa[bpos] + 1;
                                }
                            }
                        }
                    }
                }
            }

            LinkedList<int> missing = new LinkedList<int>();
            int[] bufferd = new int[seg.Length];
            for (int i = 0; i < seg.Length; i++)
            {
                int kv = UniqueMostFrequent(seg[i]);
                if (kv == -1)
                {
                    missing.AddLast(i);
                    bufferd[i] = -1;
                }
                else bufferd[i] = kv;
            }
            int[] missarr = new int[missing.Count];
            missing.CopyTo(missarr, 0);

            if (frm.bamr(bufferd, missarr, buffer, out score))
            {
                return frm.bamp;
            }
        }
        return null;
    }

    /// <summary>
    /// Single pass of the DecodeByGrid voting, but the points come from BuildProfileGrid, which
    /// also replaces moduleWidth with a measured value. Each end is snapped with bans when that
    /// finds a point, and only one stream per band (seq = X × 3) is used.
    /// </summary>
    private int[] DecodeByProfile(CurveCandidate candidate, float moduleWidth, int columns, int rows, int ecLevel, out float score)
    {
        score = 0;

        int buffer = 2 << ecLevel;
        int width = columns * rows;

        if (buffer > width) return null;

        AssignmentSolver frm = new AssignmentSolver();

        GridPoint[][] rrb = BuildProfileGrid(candidate, ref moduleWidth, columns, rows);

        Probe csr = new Probe(grid, (FloatPoint)GridPoint.Empty, (FloatPoint)GridPoint.Empty, 8, true, false, moduleWidth);
        Hashtable[] seg = new Hashtable[columns * rows];
        for (int i = 0; i < seg.Length; i++) seg[i] = new Hashtable();

        int[] seqno = new int[columns * 3];
        for (int i = 0; i < seqno.Length; i++) seqno[i] = i / 3;
        for (int Y = 1; Y < rows + 2; Y++)
        {
            for (int X = 0; X < columns; X++)
            {
                GridPoint cur1 = rrb[X][Y];
                GridPoint cur2 = rrb[X][Y + 1];

                int seq = X * 3;

                // bans returning Empty means no snap point was found, so the grid point is kept.
                GridPoint kk = csr.bans((FloatPoint)cur1);
                if (kk != GridPoint.Empty) cur1 = kk;
                kk = csr.bans((FloatPoint)cur2);
                if (kk != GridPoint.Empty) cur2 = kk;

                LinkedList<int[]> visible = csr.baoa(cur1, cur2, 0.5f);
                int bpos = -1;
                int sout = -1;
                foreach (int[] pattern in visible)
                {
                    float[] pl = new float[8];
                    for (int i = 0; i < 8; i++) pl[i] = pattern[i];

                    float diff;
                    sout = seqno[seq] % 3;
                    int code = codebook.bakp(sout * 3, pl, out diff);

                    if (code == -1 && seqno[seq] < columns - 1)
                    {
                        sout = (sout + 1) % 3;
                        code = codebook.bakp(sout * 3, pl, out diff);
                        if (code != -1) seqno[seq]++; // move 1 to right
                    }

                    if (code == -1 && seqno[seq] > 0)
                    {
                        sout = (sout + 1) % 3;
                        code = codebook.bakp(sout * 3, pl, out diff);
                        if (code != -1)
                            seqno[seq]--; // move 1 to left
                    }

                    if (code != -1)
                    {
                        bpos = code;
                        break;
                    }
                }

                if (bpos != -1)
                {
                    if (Y == 1)
                    {
                        seqno[seq] = bpos / 30 * 3 + sout;
                    }
                    else
                    {
                        // Out-of-range band indexes are skipped, as in DecodeByGrid.
                        int sp = seqno[seq] * rows + Y - 2;
                        if (sp < seg.Length)
                        {
                            Hashtable wa = seg[seqno[seq] * rows + Y - 2];
                            if (!wa.ContainsKey(bpos)) wa.Add(bpos, 1);
                            else wa[bpos] = (int)wa[bpos] + 1;
                        }
                    }
                }

            }
        }

        LinkedList<int> missing = new LinkedList<int>();
        int[] bufferd = new int[seg.Length];
        for (int i = 0; i < seg.Length; i++)
        {
            int kv = UniqueMostFrequent(seg[i]);
            if (kv == -1)
            {
                missing.AddLast(i);
                bufferd[i] = -1;
            }
            else bufferd[i] = kv;
        }
        int[] missarr = new int[missing.Count];
        missing.CopyTo(missarr, 0);

        if (frm.bamr(bufferd, missarr, buffer, out score))
            return frm.bamp;
        return null;
    }

    /// <summary>
    /// One pass of the DecodeByColumns reading, with the band offset fixed at 0.5 and baob instead
    /// of baoa; missing cells are still handed to bamr.
    /// </summary>
    private int[] DecodeSimple(CurveCandidate candidate, float moduleWidth, int columns, int rows, int ecLevel, bool dewarp, out float score)
    {
        score = 0;

        int buffer = 2 << ecLevel;

        int width = columns * rows;

        if (buffer > width) return null;

        AssignmentSolver dwarper = new AssignmentSolver();

        int[] seg = new int[columns * rows];
        for (int i = 0; i < seg.Length; i++) seg[i] = -1;
        CurveMapper dewarper = new CurveMapper((rows + 4) * 17 + 2, columns, candidate.TopLeft, candidate.BottomLeft,
            candidate.TopRight, candidate.BottomRight, true);

        Vector topstep = (candidate.BottomLeft - candidate.TopLeft) / columns;
        Vector bottomstep = (candidate.BottomRight - candidate.TopRight) / columns;

        float adv = 0.5f;

        for (int X = 0; X < columns; X++)
        {
            FloatPoint a01 = candidate.TopLeft + topstep * (X + adv);
            FloatPoint a23 = candidate.TopRight + bottomstep * (X + adv);

            Probe csr = new Probe(grid, a01, a23, 8, true, false, moduleWidth);

            FloatPoint p = a01;
            GridPoint j1freal = csr.bans(p);
            if (j1freal == GridPoint.Empty) j1freal = (GridPoint)p;

            Vector a123 = (a23 - a01).Unit;

            float stepsize = moduleWidth * 17;
            for (int Y = 0; Y < rows + 2; Y++)
            {
                p = dewarp ? dewarper.bcgj((Y + 1) * 17 + 0.5f, X + adv) : (FloatPoint)j1freal + a123 * stepsize;
                GridPoint j1freal2 = csr.bans(p);

                if (j1freal2 == GridPoint.Empty) j1freal2 = (GridPoint)p;

                if (Y > 1)
                {
                    LinkedList<int[]> visible = csr.baob(j1freal, j1freal2);

                    int bpos = -1;
                    float best_diff = float.MaxValue;

                    foreach (int[] p1 in visible)
                    {
                        float[] pl = new float[8];
                        for (int i = 0; i < 8; i++) pl[i] = p1[i];

                        float diff;
                        int code = codebook.bakp(X % 3 * 3, pl, out diff);
                        if (code != -1 && diff < best_diff)
                        {
                            best_diff = diff;
                            bpos = code;
                            break;
                        }
                    }
                    if (bpos != -1)
                    {
                        // Same layout as DecodeByColumns: band X owns cells X × rows through X ×
                        // rows + rows - 1.
                        seg[X * rows + Y - 2] = bpos;

                        if (!dewarp) stepsize = (j1freal2 - j1freal).Length;
                    }
                }

                j1freal = j1freal2;
            }
        }
        List<int> missing = new List<int>();
        for (int x = 0; x < seg.Length; x++)
        {
            if (seg[x] == -1) missing.Add(x);
        }
        int[] missarr = new int[missing.Count];
        missing.CopyTo(missarr, 0);
        // On success bamr's bamp is the result and score is filled.
        if (dwarper.bamr(seg, missarr, buffer, out score))
        {
            return dwarper.bamp;
        }

        return null;
    }

    // PDF417Scanner stuff

    private GridPoint Snap(GridPoint origin, Vector step, float factor)
    {
        // A zero factor returns origin unchanged; otherwise the point from the loop's final pass,
        // adv 9, is returned.
        GridPoint result = origin;
        if (factor == 0) return result;
        for (int adv = 1; adv < 10; adv++)
        {
            result = (GridPoint)((FloatPoint)origin + step * (factor * adv));
        }
        return result;
    }

    /// <summary>
    /// Puts a probe on the middle of each band and reads rows + 4 groups in step across all bands.
    /// After each read, every band's bmux / moduleWidth is rounded, and the most common value among
    /// those below total + 24 becomes the agreed position. Bands that disagree are placed at that
    /// position along their own bmuy instead. Row 0 of each band holds its start point.
    /// </summary>
    private GridPoint[][] BuildGrid(CurveCandidate candidate, float moduleWidth, int columns, int rows)
    {
        GridPoint[][] points = new GridPoint[columns][];

        Vector topstep = (candidate.BottomLeft - candidate.TopLeft) / columns;
        Vector bottomstep = (candidate.BottomRight - candidate.TopRight) / columns;

        Probe[] probes = new Probe[columns];
        float[][] elements = new float[columns][];

        for (int i = 0; i < columns; i++)
        {
            FloatPoint p1 = candidate.TopLeft + topstep * (i + (float)0.5);
            FloatPoint p2 = candidate.TopRight + bottomstep * (i + (float)0.5);

            probes[i] = new Probe(grid, p1,
                    p2, 8, true, false, moduleWidth);

            points[i] = new GridPoint[rows + 1 + 4]; // + stop bar + ind4
            points[i][0] = (GridPoint)p1;
        }

        Hashtable ht = new Hashtable();

        float total = 0;
        float step = moduleWidth;
        for (int Y = 0; Y < rows + 4; Y++)
        {
            ht.Clear();
            for (int i = 0; i < columns; i++)
            {
                elements[i] = probes[i].bany();
                // With step 2, bmux values 34, 35, 36 and 50 give 17, 18, 18 and 25 (17.5 rounds
                // away from zero). With total 0 the 25 is past the limit, so 18 wins with two
                // votes.
                int dd = (int)Math.Round((float)(probes[i].bmux / step), MidpointRounding.AwayFromZero);
                if (dd < total + 3 * 8)
                {
                    if (!ht.ContainsKey(dd)) ht.Add(dd, 1);
                    else ht[dd] = (int)ht[dd] + 1;
                }
            }

            int bs = MostFrequent(ht);
            for (int i = 0; i < columns; i++)
            {
                int dd = (int)Math.Round((float)(probes[i].bmux / step), MidpointRounding.AwayFromZero);
                if (dd == bs) points[i][Y + 1] = probes[i].Current;
                else points[i][Y + 1] = (GridPoint)((FloatPoint)points[i][0] + probes[i].bmuy * (step * bs));
            }
            // total keeps the last agreed position, so the next read can be at most 24 steps
            // beyond it.
            total = bs;
        }

        return points;
    }

    /// <summary>
    /// Builds the point grid from transition profiles: FindRowPositions gives rows + 5 fractions
    /// along the scan direction, and for each one FindColumnPositions gives a fraction per band.
    /// Each grid point comes from FloatPoint.azvj on the band's end points and the row fraction.
    /// moduleWidth is replaced by the mean of the gaps between consecutive points divided by 17,
    /// from k = 2 on, when any were measured.
    /// </summary>
    private GridPoint[][] BuildProfileGrid(CurveCandidate candidate, ref float moduleWidth, int columns, int rows)
    {
        GridPoint[][] points = new GridPoint[columns][];

        Vector topstep = candidate.BottomLeft - candidate.TopLeft;
        Vector bottomstep = candidate.BottomRight - candidate.TopRight;

        float[] j4 = FindRowPositions(candidate, rows);

        float avgstep = 0;
        int sc = 0;

        for (int i = 0; i < columns; i++)
        {
            points[i] = new GridPoint[rows + 1 + 4]; // + stop bar + ind4
        }

        for (int k = 0; k < j4.Length; k++)
        {
            float step = 0;
            // The last row has no successor, so it reuses the gap to the previous row.
            if (k < (j4.Length - 1)) step = j4[k + 1] - j4[k];
            else step = j4[k] - j4[k - 1];

            float[] rs = FindColumnPositions(candidate, j4[k], step, columns);
            for (int i = 0; i < columns; i++)
            {

                float pc = rs[i];

                FloatPoint p1 = candidate.TopLeft + topstep * pc;
                FloatPoint p2 = candidate.TopRight + bottomstep * pc;

                points[i][k] = (GridPoint)FloatPoint.azvj(p1, p2, j4[k]);

                if (k > 1)
                {
                    // Gaps of 34 and 36 pixels give 2 and about 2.12, averaging about 2.06.
                    avgstep += (points[i][k] - points[i][k - 1]).Length / 17;
                    sc++;
                }
            }
        }

        if (sc > 0) moduleWidth = avgstep / sc;

        return points;
    }



    /// <summary>
    /// Builds a transition profile between the candidate's two long sides, sampled over the strip
    /// from start to start + span. Each colour change along a sample line adds a small triangle of
    /// weight 1, 2/3 and 1/3 around its bin. For each band it then picks the bin with the lowest
    /// weight near the band's nominal centre and returns positions as fractions of the profile
    /// width.
    /// </summary>
    private float[] FindColumnPositions(CurveCandidate candidate, float start, float span, int columns)
    {
        float[] positions = new float[columns];

        FloatPoint p1st = FloatPoint.azvj(candidate.TopLeft, candidate.TopRight, start);
        FloatPoint p2st = FloatPoint.azvj(candidate.TopLeft, candidate.TopRight, start + span);
        FloatPoint p1 = FloatPoint.azvj(candidate.BottomLeft, candidate.BottomRight, start);
        FloatPoint p2 = FloatPoint.azvj(candidate.BottomLeft, candidate.BottomRight, start + span);

        Vector tt = p1 - p1st;
        Vector tb = p2st - p1st;

        Vector lc = p2 - p1;

        int width = (int)Math.Round(tt.Length);
        float[] rex = new float[width];

        int ww = (int)Math.Round(tb.Length);

        // ww sample lines are spread evenly over the strip, excluding its two edges.
        for (int x = 0; x < ww; x++)
        {
            FloatPoint p1a = p1st + tb * (x + 1) / (ww + 1);
            FloatPoint p2a = p1 + lc * (x + 1) / (ww + 1);

            LineWalker walker = new LineWalker((GridPoint)p1a, (GridPoint)p2a);

            int vectors = walker.bmxi;

            bool last = false;
            while (!walker.bbzq())
            {
                bool current = grid.bciy(walker.Current.X, walker.Current.Y);
                if (last != current)
                {
                    int positionInImg = width * (vectors - walker.bmxi) / vectors; // get distance to the top border
                    // adding impulse
                    for (int b2 = positionInImg - 2; b2 <= positionInImg + 2; b2++)
                    {
                        if (b2 < 0 || b2 >= width) continue;
                        rex[b2] += 1f - Math.Abs(b2 - positionInImg) / 3f;
                    }
                }
                last = current;
                walker.bbzr();
            }

        }

        // Width 120 with 4 columns gives radius 5, so column 1, centred at bin 45, searches bins
        // 40 to 50. A radius of 0 keeps the nominal centre.
        int radius = (int)Math.Round(1f * width / columns / 6f);
        for (int k = 0; k < columns; k++)
        {
            float position = (k + (float)0.5) / columns;
            float best = float.MaxValue;
            int center = (int)Math.Round(width * position);
            if (radius > 0)
            {
                for (int n = center - radius; n <= center + radius; n++)
                {
                    if (n < 0 || n >= width) continue;
                    if (rex[n] < best)
                    {
                        best = rex[n];
                        position = 1f * n / width;
                    }
                }
            }

            positions[k] = position;
        }

        return positions;

    }

    /// <summary>
    /// Builds a profile of off-to-on transitions along lines across the candidate, sampled every
    /// second pixel. It returns rows + 5 fractions, each at the busiest bin near an evenly spaced
    /// nominal position.
    /// </summary>
    private float[] FindRowPositions(CurveCandidate candidate, int rows)
    {
        Vector top = candidate.BottomLeft - candidate.TopLeft;
        Vector bottom = candidate.BottomRight - candidate.TopRight;
        Vector left = candidate.TopRight - candidate.TopLeft;
        int lc = (int)left.Length;
        Vector right = candidate.BottomLeft - candidate.TopLeft;

        int rc = (int)right.Length;


        // The profile uses twice as many bins as the left vector is long, so each bin is about
        // half a pixel.
        int[] rex = new int[lc * 2];
        int width = rex.Length;
        for (int x = 0; x < rc; x += 2) // step
        {
            float k = 1.0f * x / rc;
            FloatPoint p1 = candidate.TopLeft + top * k;
            FloatPoint p2 = candidate.TopRight + bottom * k;

            LineWalker walker = new LineWalker((GridPoint)p1, (GridPoint)p2);
            int vectors = walker.bmxi;
            bool last = false;
            while (!walker.bbzq())
            {
                bool current = grid.bciy(walker.Current.X, walker.Current.Y);
                if (!last)
                {
                    if (current)
                    {
                        // Each off-to-on change adds 1 to its bin and to both neighbours.
                        int positionInImg = width * (vectors - walker.bmxi) / vectors; // get distance to the top border
                        // adding impulse
                        for (int b2 = positionInImg - 1; b2 <= positionInImg + 1; b2++)
                        {
                            if (b2 < 0 || b2 >= width) continue;
                            rex[b2]++;
                        }
                    }
                }
                last = current;
                walker.bbzr();
            }
        }

        float[] positions = new float[rows + 5];

        // Width 200 with rows 6: 200 / 10 = 20, and 20 / 7 truncates to 2, so position 3 searches
        // bins 58 to 62.
        int radius = (int)(width / (rows + 4) / 7.0f);

        for (int i = 0; i <= rows + 4; i++)
        {
            int k = (int)(width * i / (rows + 4));
            int best = 0;
            float bestIndex = 0;
            for (int n = k - radius; n <= k + radius; n++)
            {
                if (n < 0 || n >= width) continue;
                if (rex[n] > best)
                {
                    best = rex[n];
                    bestIndex = n;
                }
            }
            // If every bin in the window is 0, the position falls back to 0.
            positions[i] = bestIndex / width;
        }
        return positions;
    }

    /// <summary>
    /// Writes each codeword followed by a string-table separator to the console on one line.
    /// </summary>
    private void DumpCodewords(int[] codewords)
    {
        StringBuilder builder = new StringBuilder();
        for (int i = 0; i < codewords.Length; i++)
        {
            builder = builder.Append(codewords[i].ToString() + StringTable.bfya("", 63059));
        }
        System.Console.WriteLine(builder.ToString());
    }


    /// <summary>
    /// The first codeword counts itself plus the data that follows. For codewords[0] = 5 with 12
    /// values, entries 1 to 4 go on to CodeConverter.baks. A length below 1, or one not shorter
    /// than the array, returns null.
    /// </summary>
    private Annotation2[] ToAnnotations(int[] codewords)
    {
        int length = codewords[0] - 1;
        int count = length;
        int total = codewords.Length;
        if (count >= total) return null;
        if (length < 1) return null;
        int[] data = new int[length];
        System.Array.Copy(codewords, 1, data, 0, length);
        return CodeConverter.baks(data,
            bmuj, 900);
    }

    
}
