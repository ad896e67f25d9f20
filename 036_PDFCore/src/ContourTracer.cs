/*
 * Scans an image row by row for pdf417 candidates and turns each candidate that no earlier one
 * covers into a ContourResult with a closed corner polygon, bounds, text and confidence.
 * BuildShapes caches the image size and calls TraceCandidates, which runs ScanRows and, if
 * MergeEnabled is set and that scan reports a change, rescans the mirrored image and maps the new
 * corners back. All tracers share one candidate list and one grid. Results are sorted by position
 * and can be merged by segment.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;

internal class ContourTracer : RecognizerBase
{
	public override ShapeKind GetShapeKind()
	{
		return ShapeKind.pdf417;
	}

	/// <summary>
	/// The size must be cached before tracing because ScanRows takes its row count from height.
	/// </summary>
	protected override ContourResult[] BuildShapes()
	{
		this.width = this.Image.Width;
		this.height = this.Image.Height;
		return this.TraceCandidates();
	}

	public bool GroupByIndex
	{
		get
		{
			return this.groupByIndex;
		}
		set
		{
			this.groupByIndex = value;
		}
	}

	public bool MergeEnabled
	{
		get
		{
			return this.mergeEnabled;
		}
		set
		{
			this.mergeEnabled = value;
		}
	}

	private ContourResult[] TraceCandidates()
	{
		this.grid = new Grid(this.Image);
		this.candidates = new LinkedList<CurveCandidate>();
		BitRow[] rows = new BitRow[this.height];
		for (int j = 0; j < this.height; j += this.stepLength)
		{
			rows[j] = this.Image.GetRow(j);
		}
		bool changed;
		this.ScanRows(rows, out changed);
		if (this.mergeEnabled && changed)
		{
			// Rows are reversed and the image mirrored for a second pass, and the candidates
			// already found are flagged so their coordinates stay as they are.
			for (int l = 0; l < rows.Length; l++)
			{
				rows[l].Reverse();
			}
			this.Image.Mirror();
			foreach (CurveCandidate candidate in this.candidates)
			{
				candidate.KeepCoordinates = true;
			}
			this.ScanRows(rows, out changed);
			// Unflagged candidates came from the mirrored pass, so their corners are mapped back
			// to the original frame, and the flags are then cleared.
			foreach (CurveCandidate candidate2 in this.candidates)
			{
				if (!candidate2.KeepCoordinates)
				{
					candidate2.TopLeft = this.MirrorX(candidate2.TopLeft, this.grid.Width);
					candidate2.TopRight = this.MirrorX(candidate2.TopRight, this.grid.Width);
					candidate2.BottomLeft = this.MirrorX(candidate2.BottomLeft, this.grid.Width);
					candidate2.BottomRight = this.MirrorX(candidate2.BottomRight, this.grid.Width);
				}
				else
				{
					candidate2.KeepCoordinates = false;
				}
			}
		}
		List<ContourResult> list = new List<ContourResult>();
		foreach (CurveCandidate candidate3 in this.candidates)
		{
			if (!this.IsCovered(candidate3))
			{
				ContourResult result = new ContourResult();
				result.Kind = ShapeKind.pdf417;
				StringBuilder stringBuilder = new StringBuilder();
				if (candidate3.Annotations != null)
				{
					foreach (Annotation2 annotation in candidate3.Annotations)
					{
						string text = annotation.ToString();
						stringBuilder.Append(text);
						// The index is read from character 6 up to the second marker, and the
						// count from four characters past that marker up to the third.
						if (text.StartsWith(StringTable.Get("", 62693)))
						{
							int indexEnd = text.IndexOf(StringTable.Get("", 62189));
							int countEnd = text.IndexOf(StringTable.Get("", 58325));
							result.SegmentIndex = Convert.ToInt32(text.Substring(6, indexEnd - 6));
							result.SegmentCount = Convert.ToInt32(text.Substring(indexEnd + 4, countEnd - (indexEnd + 4)));
						}
					}
				}
				result.Text = stringBuilder.ToString();
				result.Color = Color.Blue;
				// TopLeft is repeated to close the polygon, and in the path types 0 starts the
				// figure while each 1 draws a line to the next point.
				result.Points = new Point[]
				{
					(Point)candidate3.TopLeft,
					(Point)candidate3.TopRight,
					(Point)candidate3.BottomRight,
					(Point)candidate3.BottomLeft,
					(Point)candidate3.TopLeft
				};
				byte[] types = new byte[]
				{
					0,
					1,
					1,
					1,
					1
				};
				System.Drawing.Drawing2D.GraphicsPath graphicsPath = new System.Drawing.Drawing2D.GraphicsPath(result.Points, types);
				result.Bounds = Rectangle.Round(graphicsPath.GetBounds());
				result.Confidence = candidate3.Confidence;
				list.Add(result);
			}
		}
		// Sorts by the Y of the first point, then by its X, so (5,10) comes before (2,20), which
		// comes before (8,20).
		list.Sort(delegate(ContourResult a, ContourResult b)
		{
			Point first = a.Points[0];
			Point second = b.Points[0];
			int comparison = first.Y.CompareTo(second.Y);
			if (comparison == 0)
			{
				comparison = first.X.CompareTo(second.X);
			}
			return comparison;
		});
		// Results with SegmentCount -1 pass through unchanged. Others fill a 1-based slot of their
		// group, where a duplicate index replaces the earlier result and an out-of-range index is
		// dropped.
		if (this.groupByIndex)
		{
			List<ContourResult> list2 = new List<ContourResult>();
			SortedDictionary<int, ContourResult[]> sortedDictionary = new SortedDictionary<int, ContourResult[]>();
			foreach (ContourResult result2 in list)
			{
				if (result2.SegmentCount != -1)
				{
					if (!sortedDictionary.ContainsKey(result2.SegmentCount))
					{
						sortedDictionary.Add(result2.SegmentCount, new ContourResult[result2.SegmentCount]);
					}
					if (result2.SegmentIndex >= 1 && result2.SegmentIndex <= result2.SegmentCount)
					{
						sortedDictionary[result2.SegmentCount][result2.SegmentIndex - 1] = result2;
					}
				}
				else
				{
					list2.Add(result2);
				}
			}
			foreach (ContourResult[] segments in sortedDictionary.Values)
			{
				bool complete = true;
				foreach (ContourResult result3 in segments)
				{
					if (result3 == null)
					{
						complete = false;
					}
				}
				if (complete)
				{
					// A complete group merges into one result: the text after each part's marker
					// is joined in index order, the box spans every part's points, and the
					// confidences multiply, so 0.9 and 0.8 give 0.72.
					ContourResult merged = new ContourResult();
					int minX = int.MaxValue;
					int minY = int.MaxValue;
					int maxX = int.MinValue;
					int maxY = int.MinValue;
					merged.Text = "";
					merged.Confidence = 1f;
					foreach (ContourResult part in segments)
					{
						int markerIndex = part.Text.IndexOf(StringTable.Get("", 58325));
						merged.Text += part.Text.Substring(markerIndex + 9);
						this.ExtendBounds(part.Points, ref minX, ref minY, ref maxX, ref maxY);
						merged.Confidence *= part.Confidence;
					}
					merged.Points = new Point[]
					{
						new Point(minX, minY),
						new Point(maxX, minY),
						new Point(maxX, maxY),
						new Point(minX, maxY),
						new Point(minX, minY)
					};
					merged.Color = Color.Blue;
					list2.Add(merged);
				}
				else
				{
					foreach (ContourResult result5 in segments)
					{
						if (result5 != null)
						{
							list2.Add(result5);
						}
					}
				}
			}
			list = list2;
		}
		return list.ToArray();
	}

	/// <summary>
	/// Each range gets its own CurveTracer over the shared grid, image and candidate list, and
	/// settings are passed only when they differ from the defaults.
	/// </summary>
	private void ScanRows(BitRow[] rows, out bool changed)
	{
		bool found = false;
		bool useParallel = this.Image.UseParallel;
		// A height of 10 with step 3 gives 3 rows to scan: 0, 3 and 6.
		int rowCount = this.height / this.stepLength;
		int num2 = 30;
		int num3 = -1;
		if (!useParallel)
		{
			num3 = 1;
			num2 = int.MaxValue;
		}
		Parallel.For(0, rowCount, num3, num2, delegate(Parallel.Range range)
		{
			CurveTracer tracer = new CurveTracer(this.grid, this.Image, this.candidates, (this.DefaultSettings != this.Settings) ? this.Settings : null);
			// Each range starts up to 5 rows early, clamped at 0, so neighbouring ranges overlap.
			// A MaxCandidates of zero or less means no limit.
			for (int i = Math.Max(0, range.Start - 5); i < range.End; i++)
			{
				if (this.MaxCandidates <= 0 || this.candidates.Count < this.MaxCandidates)
				{
					int row = i * this.stepLength;
					tracer.AddScanSegments(row, rows[row]);
				}
				if (this.IsAborted())
				{
					break;
				}
			}
			if (tracer.IsDegenerate)
			{
				found = true;
			}
		});
		// The abort is raised only after every range has ended, and each range also stops on its
		// own abort check.
		if (this.IsAborted())
		{
			throw new AbortException();
		}
		changed = found;
	}

	/// <summary>
	/// Only candidates listed before this one are checked for containing its TopLeft-to-BottomRight
	/// midpoint, and reaching the candidate itself returns false.
	/// </summary>
	private bool IsCovered(CurveCandidate candidate)
	{
		for (LinkedListNode<CurveCandidate> linkedListNode = this.candidates.First; linkedListNode != null; linkedListNode = linkedListNode.Next)
		{
			if (linkedListNode.Value == candidate)
			{
				return false;
			}
			if (linkedListNode.Value.Contains((GridPoint)((candidate.TopLeft + candidate.BottomRight) / 2f)))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// With a grid width of 100, X 10 becomes 89 and X 89 becomes 10.
	/// </summary>
	private FloatPoint MirrorX(FloatPoint point, int gridWidth)
	{
		point.X = (float)gridWidth - point.X - 1f;
		return point;
	}

	private void ExtendBounds(Point[] points, ref int minX, ref int minY, ref int maxX, ref int maxY)
	{
		foreach (Point point in points)
		{
			int num = minX;
			int x = point.X;
			if (num > x)
			{
				minX = point.X;
			}
			if (minY > point.Y)
			{
				minY = point.Y;
			}
			if (maxX < point.X)
			{
				maxX = point.X;
			}
			if (maxY < point.Y)
			{
				maxY = point.Y;
			}
		}
	}

	private int width;

	private int height;

	private bool groupByIndex;

	private Grid grid;

	private LinkedList<CurveCandidate> candidates;

	private bool mergeEnabled = true;

	protected int stepLength = 1;
}
