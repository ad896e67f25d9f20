/*
 * Locates Aztec symbols in a bitmap, decodes them and returns each as an outlined result with text
 * and a confidence score. Scan walks every StepSize-th row. ScanRow fits a candidate square around
 * each pattern run whose center sits near its midpoint. ReadSymbol then decodes the core's mode
 * message into an AztecSymbol and samples its module grid. ReadData and DecodeData extract,
 * correct and decode the data. The fields hold per-scan state that Scan rebuilds on each call, and
 * BuildElements must set height before Scan runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

internal class AztecCodeRenderer : RecognizerBase
{
	public override ShapeKind GetSymbolKind() {
		return ShapeKind.Aztec;
	}

	int height;

	protected int StepSize = 1;
	/// <summary>
	/// Fraction of a run's width by which its reported center may miss the run's midpoint in
	/// ScanRow.
	/// </summary>
	protected float Tolerance = 0.1f;
	/// <summary>
	/// Center offset, in pixels, below which a run is accepted even when it fails the Tolerance
	/// test.
	/// </summary>
	protected int MinimumGap = 2;

	Grid grid;
	/// <summary>
	/// Candidates that decoded successfully, newest first; these become the results.
	/// </summary>
	LinkedList<CurveCandidate> found;
	/// <summary>
	/// Every candidate already examined, whether or not it decoded; runs whose center falls inside
	/// one are skipped.
	/// </summary>
	LinkedList<CurveCandidate> checkedCandidates;
	PathWalker scanWalker;
	PathWalker crossWalker;
	EdgeSearcher firstSearcher;
	EdgeSearcher secondSearcher;
	LinkedList<Edge> edges;

	protected override ContourResult[] BuildElements() {
		this.height = this.Image.Height;
		return Scan();
	}

	ContourResult[] Scan() {
		this.grid = new Grid(this.Image);

		this.scanWalker = new ForwardPathWalker(AztecCandidate.Patterns, true, false, 2, -1f, -1f);
		this.crossWalker = new ForwardPathWalker(AztecCandidate.Patterns, true, false, 2, -1f, -1f);
		this.firstSearcher = new EdgeSearcher(this.Image, AztecCandidate.Patterns[0], false, 2);
		this.secondSearcher = new EdgeSearcher(this.Image, AztecCandidate.Patterns[0], false, 2);

		this.found = new LinkedList<CurveCandidate>();
		this.checkedCandidates = new LinkedList<CurveCandidate>();
		this.edges = new LinkedList<Edge>();
		for (int i = 0; i < this.height; i += this.StepSize) {
			// A MaxResults of zero or less means no limit; the check runs only between rows, so
			// one row can push the count past the limit.
			if (this.MaxResults > 0) {
				if (this.found.Count >= this.MaxResults) {
					break;
				}
			}

			if (this.IsAborted()) {
				throw new AbortException();
			}

			BitRow row = this.Image.GetRow(i);
			this.ScanRow(i, row);
		}

		ArrayList results = new ArrayList();
		foreach (CurveCandidate candidate in this.found) {
			ContourResult result = new ContourResult();

			string text = "";
			if (candidate.Segments != null) {
				foreach (Annotation2 segment in candidate.Segments) {
					text += segment.ToString();
				}
			}

			result.Kind = ShapeKind.Aztec;
			result.Text = text;

			// The first corner is repeated so the polygon closes, and the five point types below
			// must match these points one to one.
			result.Points = new Point[] {
				(Point)candidate.BottomLeft,
				(Point)candidate.BottomRight,
				(Point)candidate.TopRight,
				(Point)candidate.TopLeft,
				(Point)candidate.BottomLeft
			};

			result.OutlineColor = Color.Blue;

			byte[] types = { (byte)PathPointType.Start,
					(byte)PathPointType.Line,
					(byte)PathPointType.Line,
					(byte)PathPointType.Line,
					(byte)PathPointType.Line };

			GraphicsPath path = new GraphicsPath(result.Points, types);

			result.Bounds = Rectangle.Round(path.GetBounds());

			result.Confidence = candidate.Confidence;

			results.Add(result);
		}
		return (ContourResult[])results.ToArray(typeof(ContourResult));
	}

	void ScanRow(int row, BitRow line) {
		this.scanWalker.Begin(line);
		while (this.scanWalker.Next() != null) {
			GridPoint start = new GridPoint(this.scanWalker.StartX, row);
			GridPoint end = new GridPoint(this.scanWalker.EndX, row);
			GridPoint middle = new GridPoint(this.scanWalker.CenterX, start.Y);
			// Example: a run from x=100 to x=140 expects its center at 120; if the walker reports
			// 127, the offset is 7, more than 40*0.1=4 and not below MinimumGap, so the run is
			// skipped.
			int expected = (start.X + end.X) / 2;
			int offset = expected - middle.X;
			if (offset < 0) {
				offset = -offset;
			}
			if (!FloatMath.NearlyEqual(offset, 0f, (end.X - start.X) * this.Tolerance) && offset >= this.MinimumGap) {
				continue;
			}
			Edge edge = new Edge(null, start.X, end.X, start.Y);
			// An equal edge already tracked means this run was handled on an earlier row; the
			// stored value is replaced and nothing more is done.
			LinkedListNode<Edge> node = this.edges.Find(edge);
			if (node != null) {
				node.Value = edge;
				continue;
			}
			this.edges.AddLast(edge);
			bool known = false;
			// Runs inside an examined candidate's area are skipped, which keeps one symbol from
			// being fitted again on every row it spans.
			foreach (CurveCandidate previous in this.checkedCandidates) {
				if (previous.Contains(middle)) {
					known = true;
					break;
				}
			}
			if (known) {
				continue;
			}
			GridPoint first, second;
			AztecFinderSettings settings = new AztecFinderSettings();
			AztecCandidate candidate = null;
			if (!EdgePair.TryFindIntersection(this.grid, start, end, middle, this.crossWalker, settings, out first, out second)) {
				continue;
			}
			this.grid.MarkVisited(start, end);
			candidate = (AztecCandidate)EdgePair.FitCorners(this.grid, start, end, middle, this.firstSearcher, this.secondSearcher, settings);
			if (candidate == null) {
				continue;
			}
			// Recorded before decoding, so a candidate that later fails to decode still blocks
			// re-examination of its area.
			this.checkedCandidates.AddFirst(candidate);
			// ReadSymbol may replace the candidate with a refitted one, so the assignments below
			// go to the new object.
			AztecSymbol symbol = this.ReadSymbol(this.grid, ref candidate);
			if (symbol == null) {
				continue;
			}
			BitArray data = null;
			float score = 1;
			if (symbol.Type != AztecKind.Rune) {
				data = this.ReadData(symbol, out score);
			}
			Annotation2[] segments = this.DecodeData(symbol, data);
			if (segments == null) {
				continue;
			}
			candidate.Segments = segments;
			candidate.Confidence = score;
			// AddFirst leaves results in reverse order of discovery; the candidate is added to
			// checkedCandidates again because ReadSymbol may have replaced the one stored earlier.
			this.found.AddFirst(candidate);
			this.checkedCandidates.AddFirst(candidate);
		}
		Edge.Prune(this.edges, row);
	}

	/// <summary>
	/// Decodes the mode message from the sampled core, fills symbol.Modules and moves the
	/// candidate's corners to the sampled outline; returns null when neither core layout decodes.
	/// </summary>
	AztecSymbol ReadSymbol(Grid grid, ref AztecCandidate candidate) {
		bool[][] bits = ArrayUtil.CreateBoolMatrix(15, 15);

		// First try: a 7-cell mapper on the fitted corners, sampled 11x11 starting two cells
		// outside, the layout CreateFull reads.
		CurveMapper mapper = new CurveMapper(7, 7, candidate.TopLeft, candidate.BottomLeft, candidate.TopRight, candidate.BottomRight, true);
		mapper.Sample(grid, bits, new GridPoint(-2, -2), new GridPoint(0, 0), 11, 11);

		// Counts set modules around the border of the 11x11 sample, ten cells each along row 0,
		// column 10, row 10 and column 0; more than three sends the sample to CreateFull.
		int ringCount = 0;
		for (int i = 0; i < 10; i++) {
			if (bits[0][i]) {
				ringCount++;
			}
			if (bits[i][10]) {
				ringCount++;
			}
			if (bits[10][10 - i]) {
				ringCount++;
			}
			if (bits[10 - i][0]) {
				ringCount++;
			}
		}
		AztecSymbol symbol = null;
		if (ringCount > 3) {
			symbol = AztecSymbol.CreateFull(bits, candidate);
		}
		if (symbol == null) {
			// Cells two beyond each side of the 7-cell core, on its middle row and column, are
			// pushed outward with FindEdge to find the true outline for the 15x15 layout.
			GridPoint left = (GridPoint)mapper.MapCell(-2, 3);
			GridPoint right = (GridPoint)mapper.MapCell(8, 3);
			GridPoint top = (GridPoint)mapper.MapCell(3, -2);
			GridPoint bottom = (GridPoint)mapper.MapCell(3, 8);

			left = (GridPoint)grid.FindEdge((FloatPoint)left, new Vector(-1f, 0f), candidate.StepX, false);
			right = (GridPoint)grid.FindEdge((FloatPoint)right, new Vector(1f, 0f), candidate.StepX, false);
			top = (GridPoint)grid.FindEdge((FloatPoint)top, new Vector(0f, -1f), candidate.StepY, false);
			bottom = (GridPoint)grid.FindEdge((FloatPoint)bottom, new Vector(0f, 1f), candidate.StepY, false);
			AztecFrameSettings settings = new AztecFrameSettings();
			candidate = (AztecCandidate)EdgePair.FromCorners(grid, left, right, top, bottom, settings);
			if (candidate != null) {
				mapper = new CurveMapper(11, 11, candidate.TopLeft, candidate.BottomLeft, candidate.TopRight, candidate.BottomRight, true);
				mapper.Sample(grid, bits, new GridPoint(-2, -2), new GridPoint(0, 0), 15, 15);
				symbol = AztecSymbol.CreateCompact(bits, candidate);
			}
		}

		if (symbol == null) {
			return null;
		}

		if (symbol.Type == AztecKind.Rune) {
			return symbol;
		}

		int regionCount = symbol.Regions.Length;
		if (regionCount == 1) {
			// A one-region symbol is sampled directly around its center, and its corners are set
			// size/2 modules out, e.g. ±9.5 for Size 19.
			CurveMapper centerMapper = new CurveMapper(candidate.Center(), candidate.ScaledAxisX, candidate.ScaledAxisY);
			int size = symbol.Size;
			centerMapper.SampleAround(grid, symbol.Modules, new GridPoint(-size / 2, -size / 2),
					new GridPoint(0, 0), size, size);
			candidate.BottomLeft = centerMapper.MapPoint(-(float)size / 2.0f, size / 2.0f);
			candidate.BottomRight = centerMapper.MapPoint(size / 2.0f, size / 2.0f);
			candidate.TopLeft = centerMapper.MapPoint(-(float)size / 2.0f, -(float)size / 2.0f);
			candidate.TopRight = centerMapper.MapPoint(size / 2.0f, -(float)size / 2.0f);
			return symbol;
		}

		// Larger symbols are split into sections whose anchors lie 16 modules apart. Example: Size
		// 37 gives half=18, center=2, numSections=5, pos=2 and section indexes 0, 2, 18, 34, 36.
		int symbolSize = symbol.Size;
		int half = (symbolSize - 1) / 2;
		Vector rightUnit = candidate.ScaledAxisX;
		Vector upwardUnit = candidate.ScaledAxisY;
		int div = half / 16;
		int def = (half % 16) == 0 ? 0 : 1;
		int center = div + def;

		int numSections = center * 2 + 1;
		int[] surroundMappingIndexes = new int[numSections];
		FloatPoint[][] surroundUnitMapping = new FloatPoint[numSections][];
		surroundMappingIndexes[0] = 0;
		int pos = (symbolSize - 1 - (numSections - 3) * 16) / 2;
		for (int i = 0; i < numSections; i++) {
			if (i == 1) {
				surroundMappingIndexes[i] = pos;
			} else if (i > 1) {
				surroundMappingIndexes[i] = surroundMappingIndexes[i - 1] + 16;
			}
			surroundUnitMapping[i] = new FloatPoint[numSections];
			for (int j = 0; j < numSections; j++) {
				surroundUnitMapping[i][j] = FloatPoint.Empty;
			}
		}
		surroundMappingIndexes[numSections - 1] = surroundMappingIndexes[numSections - 2] + pos;

		GridPoint centerIndex = new GridPoint(center, center);
		FloatPoint centerPoint = surroundUnitMapping[center][center] = candidate.Center();
		float parallelStep = candidate.StepX;
		float perpendicularStep = candidate.StepY;

		CurveMapper coreMapper = new CurveMapper(11, 11, candidate.TopLeft, candidate.BottomLeft, candidate.TopRight, candidate.BottomRight, true);

		// The axes are traced first, starting just past the 11-cell core; FillQuadrant reads these
		// axis anchors, so this order is required.
		TraceAxis(centerPoint, coreMapper.MapCell(11, 5), rightUnit, upwardUnit, parallelStep, perpendicularStep, half, surroundUnitMapping, centerIndex, new Direction(1, 0));
		TraceAxis(centerPoint, coreMapper.MapCell(5, 11), upwardUnit, rightUnit, perpendicularStep, parallelStep, half, surroundUnitMapping, centerIndex, new Direction(0, 1));
		TraceAxis(centerPoint, coreMapper.MapCell(-1, 5), -rightUnit, upwardUnit, parallelStep, perpendicularStep, half, surroundUnitMapping, centerIndex, new Direction(-1, 0));
		TraceAxis(centerPoint, coreMapper.MapCell(5, -1), -upwardUnit, rightUnit, perpendicularStep, parallelStep, half, surroundUnitMapping, centerIndex, new Direction(0, -1));

		FillQuadrant(centerPoint, -rightUnit, -upwardUnit, parallelStep, perpendicularStep, center, surroundUnitMapping, centerIndex, new Direction(-1, -1));
		FillQuadrant(centerPoint, rightUnit, -upwardUnit, parallelStep, perpendicularStep, center, surroundUnitMapping, centerIndex, new Direction(-1, 1));
		FillQuadrant(centerPoint, -rightUnit, upwardUnit, parallelStep, perpendicularStep, center, surroundUnitMapping, centerIndex, new Direction(1, -1));
		FillQuadrant(centerPoint, rightUnit, upwardUnit, parallelStep, perpendicularStep, center, surroundUnitMapping, centerIndex, new Direction(1, 1));

		candidate.TopLeft = surroundUnitMapping[0][0] - rightUnit * 0.5f - upwardUnit * 0.5f;
		candidate.TopRight = surroundUnitMapping[0][numSections - 1] + rightUnit * 0.5f - upwardUnit * 0.5f;
		candidate.BottomLeft = surroundUnitMapping[numSections - 1][0] - rightUnit * 0.5f + upwardUnit * 0.5f;
		candidate.BottomRight = surroundUnitMapping[numSections - 1][numSections - 1] + rightUnit * 0.5f + upwardUnit * 0.5f;

		// Each block of four adjacent anchors spans one region; sampling cols+1 by rows+1 modules
		// makes neighbouring regions share their border rows and columns.
		for (int j = 1; j < numSections; j++) {
			for (int k = 1; k < numSections; k++) {
				int cols = surroundMappingIndexes[k] - surroundMappingIndexes[k - 1];
				int rows = surroundMappingIndexes[j] - surroundMappingIndexes[j - 1];
				CurveMapper regionMapper = new CurveMapper(cols, rows,
						surroundUnitMapping[j - 1][k - 1], surroundUnitMapping[j][k - 1],
						surroundUnitMapping[j - 1][k], surroundUnitMapping[j][k],
						false);
				regionMapper.Sample(grid, symbol.Modules, new GridPoint(0, 0),
						new GridPoint(surroundMappingIndexes[k - 1], surroundMappingIndexes[j - 1]), cols + 1, rows + 1);
			}
		}

		return symbol;
	}

	/// <summary>
	/// Walks outward from start along one axis, snapping each landing to the grid with Align,
	/// storing an anchor every 16 modules and one more at the final landing.
	/// </summary>
	private void TraceAxis(FloatPoint origin, FloatPoint start, Vector step, Vector side, float stepX, float stepY,
			int length, FloatPoint[][] surroundMappings, GridPoint index, Direction direction) {
		index += direction;
		FloatPoint pos = start + step;
		FloatPoint landingPos = pos;
		// start is cell 11 of the core mapper, six cells from its center cell 5, so counting
		// begins at 6.
		for (int i = 6; i < length; i++) {
			landingPos = this.grid.Align(pos, i % 2 != 0, stepX, stepY, step, side);
			// With half=18 an anchor is stored at i=15, 16 modules out, and the last landing at
			// i=17 goes to the next index, the symbol's edge.
			if ((i + 1) % 16 == 0) {
				surroundMappings[index.Y][index.X] = landingPos;
				index += direction;
			}
			// The step is reset to the average pitch from origin to the latest landing, so error
			// does not build up along long axes.
			step = step.Normalized * (landingPos - origin).Length / (float)(i + 1);
			pos = landingPos + step;
		}
		surroundMappings[index.Y][index.X] = landingPos;
	}

	/// <summary>
	/// Fills one quadrant outward from the axes: each new anchor completes the parallelogram of
	/// three already-set neighbours, so rows and columns must be visited in this order.
	/// </summary>
	private void FillQuadrant(FloatPoint origin, Vector horizontal, Vector vertical, float stepX, float stepY,
			int count, FloatPoint[][] surroundMappings, GridPoint index, Direction step) {
		for (int testY = 0; testY < count; testY++) {
			for (int i = 0; i < count; i++) {
				int xCoord = count + i * step.X;
				int yCoord = count + testY * step.Y;
				FloatPoint actualPos = surroundMappings[yCoord][xCoord + step.X]
						+ (surroundMappings[yCoord + step.Y][xCoord] - surroundMappings[yCoord][xCoord]);
				surroundMappings[yCoord + step.Y][xCoord + step.X] = actualPos;
				// Anchors on the quadrant's outer row or column keep the predicted position; only
				// inner ones are snapped with Align.
				if (i != count - 1 && testY != count - 1) {
					surroundMappings[yCoord + step.Y][xCoord + step.X] = this.grid.Align(actualPos, true, stepX, stepY, horizontal, vertical);
				}
			}
		}
	}

	/// <summary>
	/// Reads data bits from the outermost layer inward, two modules per step and skipping grid
	/// lines, then error-corrects the words and returns only the message part as bits, or null when
	/// correction fails.
	/// </summary>
	private BitArray ReadData(AztecSymbol symbol, out float score) {
		score = 1;
		if (symbol.Type == AztecKind.Rune) {
			return null;
		}
		BitArray bits = new BitArray(symbol.BitCapacity);
		int index = 0;
		GridPoint pos = new GridPoint(0, 0);
		Direction across = new Direction(1, 0);
		Direction along = new Direction(0, 1);
		// Each side of a layer has layer*4+extra steps; layer 1 of a Full symbol therefore has 16
		// steps, 32 bits.
		int extra = symbol.Type == AztecKind.Full ? 12 : 9;
		for (int layer = symbol.LayerIndex; layer > 0; layer--) {
			for (int side = 0; side < 4; side++) {
				for (int k = 0; k < layer * 4 + extra; k++) {
					if (index < bits.Count) {
						bits[index++] = symbol.Modules[pos.Y][pos.X];
						GridPoint next = pos + across;
						if (symbol.IsGridCell(next)) {
							next += across;
						}
						bits[index++] = symbol.Modules[next.Y][next.X];
						pos += along;
						if (symbol.IsGridCell(pos)) {
							pos += along;
						}
					}
				}
				pos += along;
				if (symbol.IsGridCell(pos)) {
					pos += along;
				}
				across = AztecTables.Rotate(across);
				along = AztecTables.Rotate(along);
			}
			for (int g = 0; g < 2; g++) {
				do {
					pos += new Direction(1, 1);
				} while (symbol.IsGridCell(pos));
			}
		}
		int[] words = AztecTables.ToWords(bits, symbol.WordSize, symbol.BitCapacity % symbol.WordSize);

		BlockCorrector corrector = new BlockCorrector(words, words.Length - symbol.MessageLength, symbol.WordSize,
				AztecTables.Fields[symbol.WordSize], 1);

		corrector.Correct(out score);

		if (!corrector.Succeeded) {
			return null;
		}
		if (corrector.Words.Length < symbol.MessageLength) {
			return null;
		}

		words = new int[symbol.MessageLength];
		System.Array.Copy(corrector.Words, words, symbol.MessageLength);

		bits = AztecTables.ToBits(words, symbol.WordSize);

		return bits;
	}

	/// <summary>
	/// A Rune becomes one byte taken from Payload; other kinds need data, and null data returns
	/// null so ScanRow skips the candidate.
	/// </summary>
	private Annotation2[] DecodeData(AztecSymbol symbol, BitArray data) {
		AztecKind kind = symbol.Type;
		if (kind == AztecKind.Rune) {
			return new Annotation2[] { new TextChunk(new byte[] { (byte)symbol.Payload }, this.TextEncoding) };
		} else if (data != null) {
			return AztecTextDecoder.DecodeSegments(data, this.TextEncoding);
		}
		return null;
	}
}
