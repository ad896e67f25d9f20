/// <summary>
/// Scans every stepLength-th row of Image with a ForwardPathWalker matched against the seven-width
/// patterns, and merges each hit into an Edge2 that grows across rows when it equals an existing
/// entry. Edges that TakeCompleted returns for a row become four-corner CurveCandidates, labelled
/// from labels by bcmo, if they are tall enough, tall relative to their width, and pass IsClean.
/// After the scan, each candidate becomes a closed BarCode_QR ContourResult whose bounds come from
/// a GraphicsPath. IsAborted is polled once per row and once per completed edge.
/// </summary>
internal class StitchPlanner : RecognizerBase {
	/// <summary>
	/// Rebuilt from Image at the start of each BuildShapes call; CountOutside reads it, so IsClean
	/// depends on that call having set it first.
	/// </summary>
	protected Grid grid;
	public override ShapeKind GetElementKind() {
			return ShapeKind.BarCode_QR;
		}
		protected override ContourResult[] BuildShapes() {
			grid = new Grid(Image);
            float threshold = 0.5f;
            PathWalker walker = new ForwardPathWalker(patterns, true, true, 2, -1f, threshold);
            System.Collections.Generic.LinkedList<Edge> edges = new System.Collections.Generic.LinkedList<Edge>();
            System.Collections.Generic.LinkedList<Edge> closedEdges;
            System.Collections.Generic.LinkedList<CurveCandidate> shapes = new System.Collections.Generic.LinkedList<CurveCandidate>();
            // Only sampled rows are visited, so the rows an edge is extended on step by
            // stepLength, not by one.
            for(int row = 0; row < Image.Height; row += stepLength) {
                if (IsAborted()) {
                    throw new AbortException();
                }
                BitRow bits = Image.GetRow(row);
                walker.Begin(bits);
                Cell cell;
                while ((cell = walker.Next()) != null)
                {
                    GridPoint start = new GridPoint(walker.Start, row);
                    GridPoint end = new GridPoint(walker.End, row);
                    Edge probe = new Edge(cell, start.X, end.X, row);
                    // Find matches by Edge's equality, so a hit that equals an existing entry
                    // extends it instead of starting a new Edge2.
                    System.Collections.Generic.LinkedListNode<Edge> found = edges.Find(probe);
                    if (found != null) {
                        // An entry whose Row is already this row is not extended a second time by
                        // another hit on the same row.
                        if (found.Value.Row != row) {
                            Edge2 existing = (Edge2) found.Value;
                            existing.Extend(start.X, end.X, row);
                        }
                    } else {
                        Edge2 added = new Edge2(cell, start.X, end.X, row);
                        edges.AddLast(added);
                    }
                }
                // Only the edges TakeCompleted returns for this row are tested as candidates.
                closedEdges = Edge.TakeCompleted(edges, row);
                foreach(Edge edge in closedEdges) {
                    Edge2 closed = (Edge2) edge;
                    // Row minus bcmr must exceed minHeight, and that height divided by bcmq minus
                    // bcmp must exceed minAspect; a height of 12 over a width of 6 gives 2.0 and
                    // passes, while a width of 10 gives 1.2 and fails.
                    if(closed.Row - closed.bcmr > minHeight && (float)(closed.Row - closed.bcmr) / (float)(closed.bcmq - closed.bcmp) > minAspect && IsClean(closed)) {
                        CurveCandidate candidate = new CurveCandidate((FloatPoint)new GridPoint(closed.bcmp, closed.bcmr), (FloatPoint)new GridPoint(closed.bcmq, closed.bcmr), (FloatPoint)new GridPoint(closed.bcmj, closed.Row), (FloatPoint)new GridPoint(closed.bcmi, closed.Row));
                        candidate.Annotations = new Annotation2[] { new ByteSegment(labels[closed.bcmo]) };
                        shapes.AddLast(candidate);
                    }
                    if (IsAborted()) {
                        throw new AbortException();
                    }
                }
            }
            ContourResult[] results = new ContourResult[shapes.Count];
            int index = 0;
            foreach(CurveCandidate shape in shapes) {
                ContourResult result = new ContourResult();
                result.Kind = ShapeKind.BarCode_QR;
                // Repeating BottomLeft closes the outline; the five path types below must stay the
                // same length as these five points.
                result.Points = new System.Drawing.Point[] { (System.Drawing.Point)shape.BottomLeft, (System.Drawing.Point)shape.BottomRight, (System.Drawing.Point)shape.TopLeft, (System.Drawing.Point)shape.TopRight, (System.Drawing.Point)shape.BottomLeft };
                result.Color = System.Drawing.Color.Blue;
                System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath(result.Points, new byte[] { (byte)System.Drawing.Drawing2D.PathPointType.Start
                , (byte)System.Drawing.Drawing2D.PathPointType.Line
                , (byte)System.Drawing.Drawing2D.PathPointType.Line
                , (byte)System.Drawing.Drawing2D.PathPointType.Line
                , (byte)System.Drawing.Drawing2D.PathPointType.Line });
                result.Bounds = System.Drawing.Rectangle.Round(path.GetBounds());
                // Falls back to a fixed StringTable text when the candidate carries no
                // annotations.
                result.Text = shape.Annotations != null ? shape.Annotations[0].ToString() : StringTable.bfya("", 58357);
                result.Confidence = shape.Confidence;
                results[index++] = result;
            }
            return results;
		}

		private bool IsClean(Edge2 edge) {
            GridPoint first, second;
            edge.bcmx(out first, out second);
            float scale = spanScale;
            Direction span = second - first;
            // With spanScale 3 and a span length of 45, reach is 3 × 45 / 9 = 15; any result under
            // minReach is raised to 5.
            int reach = (int)(scale * span.Length / 9.0f);
            if (reach < minReach)
            {
                reach = minReach;
            }
            // The budget counts only bmys entries but is shared by both scans; 10 entries with
            // reach 15 give (int)22.5 = 22, and the check fails as soon as the running total
            // passes it.
            int limit = (int)(DensityFactor * edge.bmys.Count * reach);
            int total = 0;
            foreach (GridPoint left in edge.bmys)
            {
                if ((total = total + CountOutside(left, -1, reach)) > limit)
                {
                    return false;
                }
            }
            // Right-side points scan toward increasing X and keep adding to the same total.
            foreach (GridPoint right in edge.bmyt)
            {
                if ((total = total + CountOutside(right, 1, reach)) > limit)
                {
                    return false;
                }
            }
            return true;
		}
		
		private int CountOutside(GridPoint point, int step, int reach) {
            int count = 0;
			// Counting starts one step past the point, then stops after reach cells or as soon as
			// grid.bchr fails.
			point.X = point.X + step;
			while (grid.bchr(point) && reach > 0) {
				if (grid.bchs(point)) {
					count++;
				}
				point.X = point.X + step;
				reach--;
			}
			return count;
		}
		
		protected int minHeight = 2;
		protected float minAspect = 1.5f;
		protected float spanScale = 3.0f;
		protected int minReach = 5;
		protected float DensityFactor = 0.15f;
		protected System.Collections.Generic.LinkedList<CurveCandidate> candidates = new System.Collections.Generic.LinkedList<CurveCandidate>();
		private int[][] patterns = new int[][] { new int[]{2, 1, 2, 1, 1, 1, 1}, new int[]{2, 1, 1, 1, 1, 1, 2}, new int[]{2, 1, 1, 1, 2, 1, 1}, new int[]{1, 1, 2, 1, 2, 1, 1}, new int[]{1, 1, 2, 1, 1, 1, 2}, new int[]{1, 1, 1, 1, 2, 1, 2}};
		private string[] labels = new string[] { StringTable.bfya("", 61344), StringTable.bfya("", 62406), StringTable.bfya("", 61574), StringTable.bfya("", 62558), StringTable.bfya("", 58695), StringTable.bfya("", 63179)};
}
