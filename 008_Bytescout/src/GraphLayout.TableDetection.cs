/*
 * Turns a page's stroked drawing elements and positioned text cells into a table grid.
 * BuildSegments sorts stroked rectangles into horizontal bands (obstacles, or blockers when at
 * least half the page tall) and vertical bands (columnSegments). It adds optional extra,
 * region-derived and evenly spaced synthetic lines, then drops duplicates and joins touching
 * pieces; once obstacles and columnSegments are both set, later calls return at once.
 * TryDetectTable groups cell bands into rows, derives column left edges by one of several
 * DetectionMode strategies, and fills cellRows with cell indexes. Placed-cell counts are checked
 * against cells.Count at three points, and a mismatch throws.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

internal partial class GraphLayout : IDisposable
{
	internal const double HalfStep = 0.5;

	/// <summary>
	/// Result grid of TryDetectTable: one CellRow per detected row, each slot holding a cell index
	/// or -1 for an empty position.
	/// </summary>
	private List<GraphLayout.CellRow> cellRows;

	/// <summary>
	/// Regions found by TableAnalyzer in BuildColumnRanges; reset to null at the start of every
	/// TryDetectTable call.
	/// </summary>
	internal List<TableRegion> textRegions;

	/// <summary>
	/// Horizontal bands shorter than half the page height, sorted by top after BuildSegments; also
	/// receives extraRowSegments, region lines and evenly spaced grid lines.
	/// </summary>
	internal List<Band> obstacles;

	/// <summary>
	/// Vertical bands narrower than half the page width, sorted by left; taller rectangles at least
	/// half the page wide contribute only their 1-unit left and right edges.
	/// </summary>
	internal List<Band> columnSegments;

	/// <summary>
	/// Wide rectangles at least half the page height, kept apart from obstacles and pruned but not
	/// joined.
	/// </summary>
	internal List<Band> blockers;

	internal List<Band> narrowSegments;

	/// <summary>
	/// Appended to obstacles before pruning and joining, so these bands pass the same filters as
	/// drawn lines.
	/// </summary>
	internal List<Band> extraRowSegments;

	/// <summary>
	/// Appended to columnSegments before pruning and joining, like extraRowSegments for rows.
	/// </summary>
	internal List<Band> extraColumnSegments;

	private bool hasPendingRefresh;

	public GraphLayout.ParseMode Mode;

	private double lastScale;

	private bool busy;

	public PageRotation Kind;

	public PageLayout Layout;

	public bool IsStrict;

	public int ColumnCount;

	public ArrayList Records;

	public float Tolerance;

	public string SourceName;

	public string Label;

	public bool ShowGrid;

	public bool UseRuling;

	public string Caption;

	private PageRotation pendingKind;

	private float pendingTolerance;

	public bool IsMerged;

	private double marginLeft;

	private double marginTop;

	private double marginRight;

	private double marginBottom;

	private List<Grid> pending;

	protected bool isDirty;

	internal const TextAlignment DefaultAlignment = TextAlignment.Left;

	internal const LayoutMode DefaultScan = LayoutMode.Plain;

	internal const DetectionMode DefaultMode = DetectionMode.Auto;

	internal const Direction DefaultFlags = Direction.TopToBottom;

	internal const int CodePage = 28591;

	internal const bool UseCache = false;

	internal const bool SkipEmpty = false;

	internal const bool KeepSpaces = false;

	internal const bool TrimText = true;

	internal const bool MergeLines = true;

	internal const bool DebugDump = false;

	internal const int MaxDepth = 8;

	public const float UnitScale = 1f;

	internal TextAlignment CurrentAlignment;

	internal bool Ready;

	public bool HasHeader;

	private LineStyle primary;

	private LineStyle bottomBorder;

	private LineStyle sideBorder;

	protected internal ExtractorKind Painter;

	public bool DetectUnderlineTextStyle;

	public bool DetectStrikeoutTextStyle;

	internal const int RowLimit = 50;

	public bool ForceCols;

	public bool UseHeaders;

	protected internal double Left;

	protected internal double Bottom;

	public double MinGap;

	public double MaxGap;

	public double MinWidth;

	public double MaxWidth;

	private bool isSorted;

	protected double OffsetX;

	protected double OffsetY;

	protected double PaddingX;

	protected double PaddingY;

	public LayoutMode Level;

	internal bool hasBorders;

	internal bool hasShading;

	internal bool hasHeaderRow;

	internal bool hasFooter;

	internal bool isRotated;

	internal DetectionMode Method;

	internal const Anchor DefaultRole = Anchor.None;

	internal Anchor Role;

	protected bool IsCancelled;

	private double lastError;

	protected int pageIndex;

	protected Document document;

	protected ColumnSpec primaryGrid;

	protected ColumnSpec[] grids;

	public List<Grid> Items;

	internal int rowCount;

	protected bool isRotatedPage;

	protected Geometry.ImageType ImageKindValue;

	protected double minScale;

	private double[] gapWidths;

	public bool KeepOriginalFontNames;

	public bool AllowStandalonePunctuation;

	internal bool HasRuling;

	private double baselineY;

	private double baselineX;

	protected List<Grid> dirty;

	protected List<Grid> rawItems;

	private List<Grid> lineItems;

	private List<Grid> cellItems;

	protected List<Grid> extra;

	private bool hasSplit;

	private bool hasMerge;

	protected List<CellEntry> cells;

	private List<List<Band>> columnGroups;

	internal int ColumnStart;

	internal int ColumnEnd;

	internal bool IncludeAll;

	protected List<LineBlock> blocks;

	protected DetectionMode activeMethod;

	public bool UseRegex;

	public RegexOptions RegexFlags;

	private bool isPatternCached;

	internal bool IsRestricted;

	private Regex splitPattern;

	internal const string QuoteChars = ".\"'“”";

	internal const char DecimalSeparator = '.';

	private StringBuilder textBuffer;

	private List<Glyph> glyphs;

	private StringBuilder lineBuffer;

	internal bool HasOverflow;

	private string sourceText;

	protected void BuildSegments(bool refresh, List<Grid> elements)
	{
		// Both lists are built together and then reused; set obstacles or columnSegments to null
		// to force a rebuild.
		List<Band> existing = this.obstacles;
		if (existing != null && this.columnSegments != null)
		{
			return;
		}
		double pageWidth = GraphLayout.PageWidth;
		double pageHeight = GraphLayout.PageHeight;
		// Half-page limits separate ordinary lines from frame-like shapes; Math.Max keeps them at
		// least 1 when the page size is tiny or zero.
		double halfWidth = Math.Max(1.0, pageWidth / 2.0);
		double halfHeight = Math.Max(1.0, pageHeight / 2.0);
		this.obstacles = new List<Band>();
		this.columnSegments = new List<Band>();
		this.blockers = new List<Band>();
		this.narrowSegments = new List<Band>();
		for (int i = 0; i < elements.Count; i++)
		{
			// Abort is checked once per 200 elements rather than for each one.
			if (i % 200 == 0)
			{
				this.CheckAbort();
			}
			Grid element = elements[i];
			if (element.IsVisible && element.IsStroked)
			{
				Graphics graphics = null;
				RectangleF[] rects = this.GetElementRects(ref element, ref graphics, true, null);
				if (rects != null && rects.Length != 0)
				{
					// An element under clip paths is dropped entirely when its union box, padded
					// to at least 0.1 on each side, lies within 1 unit of any clip path's bounds.
					if (element.State.ClipPaths != null && element.State.ClipPaths.Count > 0)
					{
						bool clipped = false;
						Band bounds = Geometry.UnionOfRects(rects);
						if (bounds.Height < 0.10000000149011612)
						{
							bounds.Height = 0.10000000149011612;
						}
						if (bounds.Width < 0.10000000149011612)
						{
							bounds.Width = 0.10000000149011612;
						}
						foreach (GraphicsPath path in element.State.ClipPaths)
						{
							if (Geometry.RectDistance(bounds.Rect, path.GetBounds()) < 1.0)
							{
								clipped = true;
								break;
							}
						}
						if (clipped)
						{
							continue;
						}
					}
					RectangleF[] segmentRects = rects;
					for (int j = 0; j < segmentRects.Length; j++)
					{
						RectangleF rect = segmentRects[j];
						bool inField = false;
						// On the listed rotated or flipped page kinds, a rectangle that fits
						// inside a checkbox field grown by 0.5 on each side is skipped, so
						// checkbox frames do not turn into rulings.
						if (this.Kind == PageRotation.Rotate90FlipX || this.Kind == PageRotation.Rotate180FlipX || this.Kind == PageRotation.Rotate270FlipX || this.Kind == PageRotation.Rotate90 || this.Kind == PageRotation.Rotate270 || this.Kind == PageRotation.Rotate90FlipY)
						{
							foreach (Grid field in elements)
							{
								if (field.FieldType == FormFieldType.CheckBox)
								{
									RectangleF fieldBounds = this.GetElementBand(field, false).Rect;
									fieldBounds.Inflate(0.5f, 0.5f);
									if (fieldBounds.Contains(rect))
									{
										inField = true;
										break;
									}
								}
							}
						}
						if (inField)
						{
							continue;
						}
						// Zero-thickness strokes are widened to 0.1 so hairlines still have area
						// for the length tests and joins below.
						Band segment = new Band(rect);
						if (segment.Height < 0.10000000149011612)
						{
							segment.Height = 0.10000000149011612;
						}
						if (segment.Width < 0.10000000149011612)
						{
							segment.Width = 0.10000000149011612;
						}
						// Tag slots: element index, stroke color, source element (null for
						// synthetic bands) and a false flag; the join passes read slots 1 and 2 by
						// position.
						segment.Tag = new object[]
						{
							element.Index,
							element.State.StrokeColor,
							element,
							false
						};
						// Example: a 612-wide page with ScalePercent 2 gives 12.24, so a 200×0.5
						// stroke counts as horizontal only, while a 200×200 box lands in both the
						// horizontal and the vertical lists.
						double threshold = this.ComputeTolerance();
						if (segment.Width > threshold)
						{
							if (segment.Height < halfHeight)
							{
								this.obstacles.Add(segment);
							}
							else
							{
								this.blockers.Add(segment);
							}
						}
						// In Analyzer mode columnSegments still gets extra and region bands below,
						// but none from drawn rectangles.
						if (segment.Height > threshold && this.Method != DetectionMode.Analyzer)
						{
							if (segment.Width < halfWidth)
							{
								this.columnSegments.Add(segment);
							}
							else
							{
								// A tall rectangle at least half the page wide is treated as a
								// frame: only 1-unit strips at its left and right edges are kept,
								// each with its own tag array.
								Band leftEdge = new Band(segment)
								{
									Width = 1.0,
									Tag = new object[]
									{
										element.Index,
										element.State.StrokeColor,
										element,
										false
									}
								};
								this.columnSegments.Add(leftEdge);
								Band rightEdge = new Band(segment);
								rightEdge.Left = rightEdge.Right - 1.0;
								rightEdge.Width = 1.0;
								rightEdge.Tag = new object[]
								{
									element.Index,
									element.State.StrokeColor,
									element,
									false
								};
								this.columnSegments.Add(rightEdge);
							}
						}
					}
				}
			}
		}
		if (this.extraRowSegments != null)
		{
			this.obstacles.AddRange(this.extraRowSegments);
		}
		if (this.extraColumnSegments != null)
		{
			this.columnSegments.AddRange(this.extraColumnSegments);
		}
		// Regions mode turns every rectangle of every split line into a 0.1-wide vertical band and
		// a 0.1-high horizontal band, tagged with index -1, black and no element, so the join
		// passes treat them as unclipped.
		if (this.Method == DetectionMode.Regions)
		{
			foreach (LineBlock block in RegionSplitter.Split(this, this.document, this.Left, this.Bottom, this.Right, this.Top, this.LastColumn, this.FirstColumn, this.ColumnStart, this.IncludeAll))
			{
				RectangleF[][] lines = block.Lines;
				for (int j = 0; j < lines.Length; j++)
				{
					RectangleF[] line = lines[j];
					for (int k = 0; k < line.Length; k++)
					{
						RectangleF rect = line[k];
						Band columnLine = new Band(rect);
						columnLine.Width = 0.1;
						columnLine.Tag = new object[]
						{
							-1,
							Color.Black,
							null,
							false
						};
						this.columnSegments.Add(columnLine);
						Band rowLine = new Band(rect);
						rowLine.Height = 0.1;
						rowLine.Tag = new object[]
						{
							-1,
							Color.Black,
							null,
							false
						};
						this.obstacles.Add(rowLine);
					}
				}
			}
		}
		this.CheckAbort();
		double minLength = this.ComputeTolerance();
		// Sorted by left, an entry is dropped if it spans the page (left at or below MinGap, right
		// at or past the page width) or duplicates its successor; the index stays put after a
		// removal so the new neighbour is compared next. The final entry has no successor and is
		// never removed here.
		if (this.columnSegments != null)
		{
			this.columnSegments.Sort(new ByLeftComparer());
			int index = 0;
			while (index < this.columnSegments.Count - 1)
			{
				Band candidate = this.columnSegments[index];
				if ((candidate.Left <= this.MinGap && candidate.Right >= pageWidth) || this.columnSegments[index].IsDuplicateOf(this.columnSegments[index + 1]))
				{
					this.columnSegments.RemoveAt(index);
				}
				else
				{
					index++;
				}
			}
		}
		// Example: pageHeight 792, Top 700, Bottom 100, GridOffset 10, GridStep 20 adds
		// 1-unit-tall bands at y = 102, 122, … 682, stopping before 692. GridStep is clamped to at
		// least 1 and written back to the static so the loop always advances.
		if (!double.IsNaN(GraphLayout.GridOffset) && !double.IsNaN(GraphLayout.GridStep))
		{
			GraphLayout.GridStep = Math.Max(1.0, GraphLayout.GridStep);
			for (double y = pageHeight - this.Top + GraphLayout.GridOffset; y < pageHeight - this.Bottom; y += GraphLayout.GridStep)
			{
				this.obstacles.Add(new Band(this.Left, y, this.Right, y + 1.0));
			}
		}
		this.CheckAbort();
		if (this.narrowSegments != null)
		{
			this.narrowSegments.Sort(new ByLeftComparer());
			int index = 0;
			while (index < this.narrowSegments.Count - 1)
			{
				Band candidate = this.narrowSegments[index];
				if ((candidate.Left <= this.MinGap && candidate.Right >= pageWidth) || this.narrowSegments[index].IsDuplicateOf(this.narrowSegments[index + 1]))
				{
					this.narrowSegments.RemoveAt(index);
				}
				else
				{
					index++;
				}
			}
		}
		// Same pruning for horizontal bands sorted by top: a band reaching from at or above MinGap
		// down to the page height is dropped.
		if (this.obstacles != null)
		{
			this.obstacles.Sort(new ByTopComparer());
			int index = 0;
			while (index < this.obstacles.Count - 1)
			{
				Band candidate = this.obstacles[index];
				if ((candidate.Top <= this.MinGap && candidate.Bottom >= pageHeight) || this.obstacles[index].IsDuplicateOf(this.obstacles[index + 1]))
				{
					this.obstacles.RemoveAt(index);
				}
				else
				{
					index++;
				}
			}
		}
		this.CheckAbort();
		if (this.blockers != null)
		{
			this.blockers.Sort(new ByTopComparer());
			int index = 0;
			while (index < this.blockers.Count - 1)
			{
				Band candidate = this.blockers[index];
				if ((candidate.Top <= this.MinGap && candidate.Bottom >= pageHeight) || this.blockers[index].IsDuplicateOf(this.blockers[index + 1]))
				{
					this.blockers.RemoveAt(index);
				}
				else
				{
					index++;
				}
			}
		}
		// Consecutive vertical pieces join when left and width agree within 1, the next Top is
		// within 1 of the current Bottom and stroke colors match; a piece from a clipped element
		// is never joined. Example: Left 100 with Bottom 40, then Left 100.4 with Top 40.5, become
		// one band.
		if (this.columnSegments != null)
		{
			this.columnSegments.Sort(new ByLeftComparer());
			List<Band> merged = new List<Band>();
			Band current = null;
			foreach (Band next in this.columnSegments)
			{
				if (current == null)
				{
					current = next;
				}
				else if (Geometry.CompareWithin(current.Left, next.Left, 1.0) == 0 && Math.Abs(current.Bottom - next.Top) < 1.0 && Geometry.CompareWithin(current.Width, next.Width, 1.0) == 0 && (Color)((object[])current.Tag)[1] == (Color)((object[])next.Tag)[1])
				{
					if (((Grid)((object[])current.Tag)[2] == null || ((Grid)((object[])current.Tag)[2]).State.ClipPaths == null) && ((Grid)((object[])next.Tag)[2] == null || ((Grid)((object[])next.Tag)[2]).State.ClipPaths == null))
					{
						current = current.Merge(next, false);
					}
					else
					{
						merged.Add(current);
						current = next;
					}
				}
				else
				{
					merged.Add(current);
					current = next;
				}
			}
			if (current != null)
			{
				merged.Add(current);
			}
			this.columnSegments.Clear();
			foreach (Band kept in merged)
			{
				// Joined vertical bands shorter than 5 units are discarded; horizontal bands below
				// use the ComputeTolerance length instead.
				if (kept.Height >= 5.0)
				{
					this.columnSegments.Add(kept);
				}
			}
			this.columnSegments.Sort(new ByLeftComparer());
		}
		this.CheckAbort();
		// Mirrored rule for horizontal pieces: top and height within 1, the next Left within 1 of
		// the current Right, same color, no clipped source; survivors must be at least minLength
		// wide.
		if (this.obstacles != null)
		{
			this.obstacles.Sort(new ByTopComparer());
			List<Band> merged = new List<Band>();
			Band current = null;
			foreach (Band next in this.obstacles)
			{
				if (current == null)
				{
					current = next;
				}
				else if (Geometry.CompareWithin(current.Top, next.Top, 1.0) == 0 && Math.Abs(current.Right - next.Left) < 1.0 && Geometry.CompareWithin(current.Height, next.Height, 1.0) == 0 && (Color)((object[])current.Tag)[1] == (Color)((object[])next.Tag)[1])
				{
					if (((Grid)((object[])current.Tag)[2] == null || ((Grid)((object[])current.Tag)[2]).State.ClipPaths == null) && ((Grid)((object[])next.Tag)[2] == null || ((Grid)((object[])next.Tag)[2]).State.ClipPaths == null))
					{
						current = current.Merge(next, false);
					}
					else
					{
						merged.Add(current);
						current = next;
					}
				}
				else
				{
					merged.Add(current);
					current = next;
				}
			}
			if (current != null)
			{
				merged.Add(current);
			}
			this.obstacles.Clear();
			foreach (Band kept in merged)
			{
				if (kept.Width >= minLength)
				{
					this.obstacles.Add(kept);
				}
			}
			this.obstacles.Sort(new ByTopComparer());
		}
		this.CheckAbort();
	}

	/// <summary>
	/// Turns each stroked entry of cellItems into bands, one per rectangle, enlarged to at least
	/// 1×1; unlike BuildSegments it checks neither visibility nor clip paths and does no
	/// classifying or joining.
	/// </summary>
	internal List<Band> CollectCells()
	{
		List<Band> list = new List<Band>();
		for (int i = 0; i < this.cellItems.Count; i++)
		{
			if (i % 200 == 0)
			{
				this.CheckAbort();
			}
			Grid element = this.cellItems[i];
			if (element.IsStroked)
			{
				Graphics graphics = null;
				RectangleF[] rects = this.GetElementRects(ref element, ref graphics, true, null);
				if (rects != null && rects.Length != 0)
				{
					for (int j = 0; j < rects.Length; j++)
					{
						Band band = new Band(rects[j]);
						if (band.Height < 1.0)
						{
							band.Height = 1.0;
						}
						if (band.Width < 1.0)
						{
							band.Width = 1.0;
						}
						list.Add(band);
					}
				}
			}
		}
		this.CheckAbort();
		return list;
	}

	/// <summary>
	/// Length threshold proportional to page width: PageWidth × ScalePercent / 100.
	/// </summary>
	private double ComputeTolerance()
	{
		return GraphLayout.PageWidth * (double)this.ScalePercent / 100.0;
	}

	/// <summary>
	/// Returns true when at least one column edge remains. The loop normally runs once; Analyzer
	/// mode with UseMultiPass goes round a second time after forcing Refresh, keeping regionEdges
	/// from the first pass.
	/// </summary>
	public bool TryDetectTable(bool skipCompact = false)
	{
		List<List<double>> regionEdges = null;
		bool retried = false;
		this.textRegions = null;
		while (true)
		{
			this.ColumnEdges.Clear();
			if (this.NeedsRefresh || retried)
			{
				this.Refresh();
			}
			// Each target band is narrowed in place by its sheet's leading and trailing offsets;
			// for horizontal text Right is clamped to the new Left so the width never goes
			// negative.
			List<CellEntry> entries = this.CollectEntries(this.reverse);
			for (int i = 0; i < entries.Count; i++)
			{
				CellEntry entry = entries[i];
				Band target = entry.Target;
				target.Entry = entry;
				if (i % 200 == 0)
				{
					// Progress moves from 60 toward 80 across entries; entry 100 of 500 reports 60
					// + 0.2 × 20 = 64.
					this.ReportProgress(60.0 + (float)i / (float)entries.Count * 100f * 0.2);
				}
				if (entry.Sheet.IsVertical)
				{
					target.Bottom += entry.Sheet.LeadingOffset();
					target.Top -= entry.Sheet.TrailingOffset();
				}
				else
				{
					double left = target.Left + entry.Sheet.LeadingOffset();
					double right = target.Right - entry.Sheet.TrailingOffset();
					target.Right = Math.Max(left, right);
					target.Left = left;
				}
			}
			int groupCount = this.CountGroups();
			// With no row groups the method fails before touching cellRows, which keeps any
			// earlier result.
			if (groupCount == 0)
			{
				return false;
			}
			List<List<Band>> rows = new List<List<Band>>();
			int total = 0;
			for (int i = 0; i < groupCount; i++)
			{
				int count = this.CountGroupsAt(i);
				List<Band> row = new List<Band>();
				for (int j = 0; j < count; j++)
				{
					// A missing cell band becomes an empty Band so each row keeps its group count.
					Band band = this.GetCellBand(i, j, total) ?? new Band();
					row.Add(band);
				}
				rows.Add(row);
				total += count;
			}
			if (total != this.cells.Count)
			{
				throw new Exception(string.Format("#1 check: Objects in tables ({0}) not matching total groups ({1})", total, this.cells.Count));
			}
			int columnCount = 0;
			List<List<Band>> layoutRows = null;
			List<int> partition = null;
			// With preset edges, layoutRows and partition stay null, so the column counts below
			// come out zero for Partitioned, Regions and Analyzer.
			if (this.presetEdges.Count > 0)
			{
				this.ColumnEdges.AddRange(this.presetEdges);
			}
			else
			{
				// Layout works on Clone() results held in new lists, leaving the lists in rows,
				// which drive placement, unchanged.
				layoutRows = new List<List<Band>>();
				foreach (List<Band> row in rows)
				{
					List<Band> copy = new List<Band>();
					foreach (Band band in row)
					{
						Band clone = band.Clone();
						copy.Add(clone);
					}
					layoutRows.Add(copy);
				}
				this.anchorSegment = Geometry.UnionOfRows(layoutRows);
				if (this.UseMultiPass)
				{
					// The backward scan with a strict comparison makes bestRow the last row with
					// the most distinct cells.
					int bestRow = -1;
					for (int r = 0; r < layoutRows.Count; r++)
					{
						List<Band> laid = layoutRows[r];
						laid = this.LayoutRow(laid, this.anchorSegment);
						layoutRows[r] = laid;
					}
					for (int r = layoutRows.Count - 1; r >= 0; r--)
					{
						List<Band> candidate = layoutRows[r];
						int distinct = this.CountDistinct(candidate);
						if (distinct != 0 && distinct > columnCount)
						{
							bestRow = r;
							columnCount = distinct;
						}
					}
					double maxRight = -1.7976931348623157E+308;
					double minLeft = 1.7976931348623157E+308;
					// Among rows with at least columnCount cells, a row wins when its
					// columnCount-th cell has a larger Right and a smaller Left than every earlier
					// pick; the first qualifying row always wins at first.
					if (columnCount > 0)
					{
						for (int r = 0; r < layoutRows.Count; r++)
						{
							List<Band> candidate = layoutRows[r];
							if (candidate.Count >= columnCount)
							{
								Band last = candidate[columnCount - 1];
								if (last.Right > maxRight && last.Left < minLeft)
								{
									bestRow = r;
									maxRight = last.Right;
									minLeft = last.Left;
								}
							}
						}
					}
					if (columnCount > 0)
					{
						if (this.Method == DetectionMode.Partitioned || this.Method == DetectionMode.Regions)
						{
							List<Band> best = layoutRows[bestRow];
							for (int k = 0; k < best.Count; k++)
							{
								Band band = best[k];
								this.ColumnEdges.Add(band.Left);
							}
							partition = this.ComputeRowPartition(layoutRows);
						}
						else if (this.Method == DetectionMode.Analyzer)
						{
							List<Band> best = layoutRows[bestRow];
							for (int k = 0; k < best.Count; k++)
							{
								Band band = best[k];
								this.ColumnEdges.Add(band.Left);
							}
							// First Analyzer pass builds per-row column lists from text analysis,
							// or ColumnEdges for every row when no region is found, then restarts
							// the loop; the second pass rebuilds them only if the group count
							// changed.
							if (!retried)
							{
								regionEdges = this.BuildColumnRanges(layoutRows);
								if (regionEdges == null)
								{
									regionEdges = new List<List<double>>();
									for (int m = 0; m < layoutRows.Count; m++)
									{
										regionEdges.Add(this.ColumnEdges);
									}
								}
								retried = true;
								continue;
							}
							if (groupCount != regionEdges.Count)
							{
								regionEdges = this.BuildColumnRanges(layoutRows);
								if (regionEdges == null)
								{
									regionEdges = new List<List<double>>();
									for (int m = 0; m < layoutRows.Count; m++)
									{
										regionEdges.Add(this.ColumnEdges);
									}
								}
								retried = false;
							}
						}
						else
						{
							List<double> breaks = this.BuildBreaks(layoutRows, true, bestRow);
							this.ColumnEdges.AddRange(breaks);
						}
					}
				}
				else
				{
					// Alignment pass: when cell k of one row starts left of cell k in another row
					// and either ends before it or overlaps its left part within MergeDistance, a
					// filler spanning this cell horizontally and that cell vertically is inserted
					// at k. Example: row A has cells at 10–40 and 60, row B one at 60; B gets a
					// 10–40 filler and its cell moves to column 1.
					for (int r = 0; r < layoutRows.Count; r++)
					{
						List<Band> laid = layoutRows[r];
						laid = this.LayoutRow(laid, this.anchorSegment);
						layoutRows[r] = laid;
					}
					for (int r = 0; r < layoutRows.Count; r++)
					{
						List<Band> source = layoutRows[r];
						for (int k = 0; k < source.Count; k++)
						{
							Band cell = source[k];
							for (int other = 0; other < layoutRows.Count; other++)
							{
								if (other != r)
								{
									List<Band> targetRow = layoutRows[other];
									if (targetRow.Count > k)
									{
										Band next = targetRow[k];
										if (cell.Left < next.Left && (cell.Right < next.Left || (cell.Right > next.Left && cell.Right < next.Right && Geometry.BandDistance(cell, next) < (double)this.MergeDistance)))
										{
											Band filler = new Band(new double[]
											{
												cell.Left,
												next.Top,
												cell.Right,
												next.Bottom
											});
											targetRow.Insert(k, filler);
										}
									}
								}
							}
						}
					}
					// Column count is the widest row after filling; each edge is the smallest Left
					// found at that index across rows.
					int widestRow = -1;
					int widest = 0;
					for (int r = 0; r < layoutRows.Count; r++)
					{
						List<Band> candidate = layoutRows[r];
						if (widest < candidate.Count)
						{
							widestRow = r;
							widest = candidate.Count;
						}
					}
					List<Band> widestCells = new List<Band>();
					if (widestRow > -1)
					{
						foreach (Band band in layoutRows[widestRow])
						{
							widestCells.Add(band);
						}
					}
					columnCount = widestCells.Count;
					for (int k = 0; k < columnCount; k++)
					{
						double minLeft = 1.7976931348623157E+308;
						foreach (List<Band> row in layoutRows)
						{
							if (k <= row.Count - 1 && row[k].Left < minLeft)
							{
								minLeft = row[k].Left;
							}
						}
						this.ColumnEdges.Add(minLeft);
					}
					layoutRows.Clear();
					widestCells.Clear();
				}
				this.ColumnEdges.Sort();
				this.ColumnEdges = this.DistinctValues(this.ColumnEdges);
			}
			// Column count per mode: the longest partition row, the longest region column list, or
			// the number of distinct edges.
			if (this.Method == DetectionMode.Partitioned || this.Method == DetectionMode.Regions)
			{
				columnCount = 0;
				if (partition != null)
				{
					foreach (int index in partition)
					{
						if (layoutRows[index].Count > columnCount)
						{
							columnCount = layoutRows[index].Count;
						}
					}
				}
			}
			else if (this.Method == DetectionMode.Analyzer)
			{
				columnCount = 0;
				if (regionEdges != null)
				{
					foreach (List<double> edges in regionEdges)
					{
						if (edges.Count > columnCount)
						{
							columnCount = edges.Count;
						}
					}
				}
			}
			else
			{
				columnCount = this.ColumnEdges.Count;
			}
			int rowTotal = rows.Count;
			int placed = 0;
			int cellTotal = 0;
			foreach (List<Band> row in rows)
			{
				cellTotal += row.Count;
			}
			if (cellTotal != this.cells.Count)
			{
				throw new Exception(string.Format("#2 check: Objects in tables ({0}) not matching total groups ({1})", cellTotal, this.cells.Count));
			}
			// FillMissing sizes rows by the detected column count; otherwise by the longest row of
			// cell bands.
			int maxColumns = 0;
			if (this.FillMissing)
			{
				maxColumns = columnCount;
			}
			else
			{
				foreach (List<Band> row in rows)
				{
					if (row.Count > maxColumns)
					{
						maxColumns = row.Count;
					}
				}
			}
			// Every row starts with maxColumns placeholder cells holding -1.
			this.cellRows = new List<GraphLayout.CellRow>(rowTotal);
			for (int r = 0; r < rowTotal; r++)
			{
				GraphLayout.CellRow cellRow = new GraphLayout.CellRow(maxColumns);
				for (int col = 0; col < maxColumns; col++)
				{
					cellRow.Add(new GraphLayout.Cell(-1, this));
				}
				this.cellRows.Add(cellRow);
			}
			for (int r = 0; r < rowTotal; r++)
			{
				int position = 0;
				int rowCells = rows[r].Count;
				List<double> edges;
				// Edges per row: the shared ColumnEdges for Basic and Auto or when no partition
				// exists, the partition row's left edges for Partitioned and Regions, and the
				// row's own regionEdges entry otherwise.
				if (this.Method == DetectionMode.Basic || this.Method == DetectionMode.Auto || ((this.Method == DetectionMode.Partitioned || this.Method == DetectionMode.Regions) && partition == null))
				{
					edges = this.ColumnEdges;
				}
				else if (this.Method == DetectionMode.Partitioned || this.Method == DetectionMode.Regions)
				{
					edges = new List<double>();
					foreach (Band band in layoutRows[partition[r]])
					{
						edges.Add(band.Left);
					}
				}
				else
				{
					edges = regionEdges[r];
				}
				int found = 0;
				for (int col = 0; col < maxColumns; col++)
				{
					// PlaceCell advances position through the row's cells; the loop stops once
					// position passes the last cell, leaving later slots at -1.
					int index = this.PlaceCell(r, col, placed, ref position, edges);
					this.cellRows[r][col].Index = index;
					if (index > -1)
					{
						found++;
					}
					if (position > rowCells - 1)
					{
						break;
					}
				}
				// Unplaced cells are appended: every row grows by the missing count so the grid
				// stays rectangular, then leftovers fill the new slots from the old width.
				// Example: maxColumns 3 and a 5-cell row with 3 placed adds 2 slots to all rows
				// and fills slots 3 and 4.
				if (found < rowCells)
				{
					int missing = rowCells - found;
					foreach (List<GraphLayout.Cell> cellRow in this.cellRows)
					{
						for (int col = 0; col < missing; col++)
						{
							cellRow.Add(new GraphLayout.Cell(-1, this));
						}
					}
					int slot = maxColumns;
					for (int col = found; col < rowCells; col++)
					{
						// 找到要放入的ID
						int index = this.PlaceCell(r, maxColumns, placed, ref position, edges);
						if (index != -1)
						{
							this.cellRows[r][slot++].Index = index;
							found++;
						}
					}
				}
				// placed is the running count of cells consumed by earlier rows and is passed to
				// PlaceCell for later rows.
				placed += found;
			}
			if (placed != this.cells.Count)
			{
				throw new Exception(string.Format("Number of scanned cells for table ({0}) not matching total groups ({1})", placed, this.cells.Count));
			}
			this.RemoveEmptyColumns();
			// Compaction runs only when skipCompact is false and Level is not Plain, after empty
			// columns are removed.
			if (!skipCompact)
			{
				if (this.Level != LayoutMode.Plain)
				{
					this.CompactColumns();
				}
			}
			rows.Clear();
			return this.ColumnEdges.Count > 0;
		}
	}

	/// <summary>
	/// Groups consecutive rows whose cell left edges mostly match. Each adjacent pair is scored as
	/// shared exact lefts over all distinct lefts, and a score below 0.5 starts a new group.
	/// Example: {10,50,90} and {10,50,120} give 2/4 and stay together; {10,50,90} and {10,200,300}
	/// give 1/5 and split. Each run of equal group numbers goes to AddSegmentRange, which fills
	/// plan.Rows. rows must not be empty, since the last row is read unconditionally.
	/// </summary>
	private List<int> ComputeRowPartition(List<List<Band>> rows)
	{
		GraphLayout.SegmentPlan plan = new GraphLayout.SegmentPlan();
		plan.Groups = new List<KeyValuePair<int, int>>();
		int group = 0;
		Dictionary<double, int> lefts = new Dictionary<double, int>();
		for (int i = 0; i < rows.Count - 1; i++)
		{
			lefts.Clear();
			List<Band> row = rows[i];
			List<Band> nextRow = rows[i + 1];
			foreach (Band band in row)
			{
				// Value 1 marks a left seen in one row; 2 marks a left seen in both.
				lefts[band.Left] = 1;
			}
			foreach (Band band in nextRow)
			{
				int seen;
				if (lefts.TryGetValue(band.Left, out seen))
				{
					lefts[band.Left] = 2;
				}
				else
				{
					lefts[band.Left] = 1;
				}
			}
			int shared = 0;
			foreach (KeyValuePair<double, int> pair in lefts)
			{
				if (pair.Value == 2)
				{
					shared++;
				}
			}
			plan.Groups.Add(new KeyValuePair<int, int>(group, row.Count));
			if ((double)shared / (double)lefts.Count < 0.5)
			{
				group++;
			}
		}
		plan.Groups.Add(new KeyValuePair<int, int>(group, rows[rows.Count - 1].Count));
		plan.Rows = new List<int>();
		int currentGroup = 0;
		int first = 0;
		int last = 0;
		// A run closes when the group number changes, and the last run closes on the final entry;
		// a single row yields the range 0–0.
		for (int i = 0; i < plan.Groups.Count; i++)
		{
			KeyValuePair<int, int> pair = plan.Groups[i];
			if (pair.Key != currentGroup)
			{
				currentGroup = pair.Key;
				last = i - 1;
				this.AddSegmentRange(first, last, ref plan);
				first = i;
			}
			if (i == plan.Groups.Count - 1)
			{
				this.AddSegmentRange(first, i, ref plan);
			}
		}
		return plan.Rows;
	}

	/// <summary>
	/// Feeds the visible, non-empty text of each cell entry to TableAnalyzer and maps its regions
	/// back onto rows. A cell's box is intersected with each clip path's bounds, and boxes smaller
	/// than 1×1 or reaching outside the page are left out. Returns null when no region is found,
	/// and the caller then falls back to ColumnEdges.
	/// </summary>
	private List<List<double>> BuildColumnRanges(List<List<Band>> rows)
	{
		List<TextCell> textCells = new List<TextCell>();
		for (int i = 0; i < rows.Count; i++)
		{
			List<Band> row = rows[i];
			foreach (Band band in row)
			{
				CellEntry entry = band.Entry;
				if (entry != null && !entry.Sheet.IsHidden)
				{
					RectangleF bounds = entry.Target.Rect;
					if (band.Element.State.ClipPaths != null && band.Element.State.ClipPaths.Count > 0)
					{
						foreach (GraphicsPath path in band.Element.State.ClipPaths)
						{
							bounds.Intersect(path.GetBounds());
						}
					}
					if (bounds.Width >= 1f && bounds.Height >= 1f)
					{
						string text = entry.Sheet.Text;
						if (!string.IsNullOrEmpty(text))
						{
							if (bounds.X >= 0f && bounds.Y >= 0f && bounds.Right <= GraphLayout.PageWidth && bounds.Bottom <= GraphLayout.PageHeight)
							{
								TextCell item = new TextCell
								{
									Text = text,
									Bounds = new RectangleF(bounds.Left, bounds.Top, bounds.Width, bounds.Height)
								};
								textCells.Add(item);
							}
						}
					}
				}
			}
		}
		TableAnalyzer analyzer = new TableAnalyzer(textCells);
		analyzer.Tolerance = 4f;
		analyzer.MergeColumns = true;
		analyzer.Analyze();
		if (analyzer.Regions.Count == 0)
		{
			return null;
		}
		this.textRegions = analyzer.Regions;
		int regionIndex = 0;
		TableRegion region = analyzer.Regions[regionIndex];
		List<List<double>> result = new List<List<double>>();
		// Regions are walked in step with rows: a row whose top exceeds the current region's
		// bottom moves on one region, and rows past the last region keep its columns; each row
		// gets its own list.
		for (int j = 0; j < rows.Count; j++)
		{
			if ((double)Geometry.UnionOfBands(rows[j]).Top > region.Bounds.Bottom)
			{
				if (regionIndex < analyzer.Regions.Count - 1)
				{
					regionIndex++;
					region = analyzer.Regions[regionIndex];
				}
			}
			result.Add(new List<double>(region.Columns));
		}
		return result;
	}

	/// <summary>
	/// Valid only after TryDetectTable has filled cellRows.
	/// </summary>
	internal int CellRowCount
	{
		get
		{
			return this.cellRows.Count;
		}
	}

	internal int GetCellCount(int row)
	{
		return this.cellRows[row].Count;
	}

	/// <summary>
	/// False when otherRow is past the last row or has more cells than row; otherwise returns
	/// ConflictsBetween over the full cell range of both rows.
	/// </summary>
	internal bool IsRangeEmpty(int row, int otherRow)
	{
		if (otherRow <= this.CellRowCount - 1)
		{
			int count = this.GetCellCount(row);
			int otherCount = this.GetCellCount(otherRow);
			if (otherCount > count)
			{
				return false;
			}
			return this.ConflictsBetween(row, otherRow, 0, count - 1, 0, otherCount - 1);
		}
		return false;
	}
}
