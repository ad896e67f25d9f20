/*
 * Locates and decodes a symbol from four corner points on a Grid. Detect moves corner p1 along the
 * two side directions while the lines toward the other corners score well, then counts modules
 * along two sides with MeasureModuleSizes. DecodeWithAdjustment tries DecodeAt and, on failure,
 * moves corners and tries once more. DecodeAt picks codeword or bitstream mode from the far corner
 * cell, runs an AztecDecoder for each candidate layout from ebi.bbmx and returns the first whose
 * content parses into segments. With tryHarder the decode is repeated with the two sides swapped.
 */
using System;
using System.Collections;
using System.Collections.Generic;

internal class AztecDetector
{
	public AztecDetector(Grid grid, System.Text.Encoding coding, bool try_harder)
	{
		this.grid = grid;
		this.encoding = coding;
		this.tryHarder = try_harder;
	}

	/// <summary>
	/// p3 joins the sides toward p2 and p4, and p1 is the corner adjusted here; null on a
	/// degenerate direction (azvb), a side longer than both grid dimensions, or no successful
	/// decode.
	/// </summary>
	public CurveCandidate Detect(FloatPoint p3, FloatPoint p2, FloatPoint p4, FloatPoint p1)
	{
		FloatPoint corner = p1;
		Vector span = p2 - p3;
		Vector stepAlong = span.Unit;
		span = p4 - p3;
		Vector stepAcross = span.Unit;
		if (stepAlong.azvb() || stepAcross.azvb())
		{
			return null;
		}
		span = p2 - p3;
		int sideLength = (int)span.Length;
		if (sideLength > this.grid.bmyl && sideLength > this.grid.bmym)
		{
			return null;
		}
		// The pass budget is 15% of the side length, at least 5; e.g. a 40-pixel side gives 6 and
		// a 20-pixel side 5.
		int maxSteps = (int)(span.Length * 0.15f);
		if (maxSteps < 5)
		{
			maxSteps = 5;
		}
		int i = maxSteps;
		bool settled = false;
		while (!settled && i > 0)
		{
			settled = true;
			int states;
			int runLength;
			float coverage;
			// A pass steps the corner by one unit when bcjk scores the line toward p2 (then p4)
			// above 0.2 and bcis accepts the new point; a pass that moves nothing ends the loop.
			float alongScore = this.grid.bcjk(true, false, corner.azvk(), FloatMath.bbzy((GridPoint)corner, (GridPoint)p2), out states, out runLength, out coverage);
			if (alongScore > 0.2f && this.grid.bcis(corner + stepAlong))
			{
				corner += stepAlong;
				settled = false;
			}
			float acrossScore = this.grid.bcjk(true, false, corner.azvk(), FloatMath.bbzy((GridPoint)corner, (GridPoint)p4), out states, out runLength, out coverage);
			if (acrossScore > 0.2f && this.grid.bcis(corner + stepAcross))
			{
				corner += stepAcross;
				settled = false;
			}
			i--;
		}
		// When the counter reaches 0 the moved corner is dropped and p1 is used as given,
		// including when the last allowed pass was the one that settled.
		if (i == 0)
		{
			corner = p1;
		}
		float moduleWidth = 0f;
		float moduleHeight = 0f;
		if (!this.MeasureModuleSizes(p3, p2, p4, corner, stepAlong, stepAcross, ref moduleWidth, ref moduleHeight))
		{
			return null;
		}
		CurveCandidate candidate = this.DecodeWithAdjustment(p3, p2, p4, corner, stepAlong, stepAcross, moduleWidth, moduleHeight, maxSteps);
		if (candidate == null && this.tryHarder)
		{
			candidate = this.DecodeWithAdjustment(p3, p4, p2, corner, stepAcross, stepAlong, moduleHeight, moduleWidth, maxSteps);
		}
		return candidate;
	}

	/// <summary>
	/// Tries DecodeAt; on failure and modules under 5 pixels, retries once with p5 moved back by
	/// both steps. Otherwise p6, then p4, move by minus one step per pass while the line to p7
	/// scores above 0.8, up to max_dperp_fails passes each, before a final DecodeAt.
	/// </summary>
	private CurveCandidate DecodeWithAdjustment(FloatPoint p7, FloatPoint p6, FloatPoint p4, FloatPoint p5, Vector delta_par_tocent, Vector delta_perp2center, float width_square, float width_grid, int max_dperp_fails)
	{
		CurveCandidate candidate = this.DecodeAt(p7, p6, p4, p5, delta_par_tocent, delta_perp2center, width_square, width_grid);
		if (candidate != null)
		{
			return candidate;
		}
		Vector side = p6 - p7;
		// width_square is a module count, so this is pixels per module; e.g. a 100-pixel side with
		// 25 modules gives 4 and takes the short retry.
		float moduleCount = side.Length / width_square;
		if (moduleCount < 5f)
		{
			return this.DecodeAt(p7, p6, p4, p5 - delta_par_tocent - delta_perp2center, delta_par_tocent, delta_perp2center, width_square, width_grid);
		}
		bool settled = false;
		int i = max_dperp_fails;
		while (!settled && i > 0)
		{
			settled = true;
			int runLength;
			int states;
			float coverage;
			float score = this.grid.bcjk(true, false, p6.azvk(), FloatMath.bbzy((GridPoint)p6, (GridPoint)p7), out runLength, out states, out coverage);
			if (score > 0.8f && this.grid.bcis(p6 + delta_perp2center))
			{
				p6 -= delta_perp2center;
				settled = false;
			}
			i--;
		}
		i = max_dperp_fails;
		settled = false;
		while (!settled && i > 0)
		{
			settled = true;
			int runLength;
			int states;
			float coverage;
			float score = this.grid.bcjk(true, false, p4.azvk(), FloatMath.bbzy((GridPoint)p4, (GridPoint)p7), out runLength, out states, out coverage);
			if (score > 0.8f && this.grid.bcis(p4 + delta_par_tocent))
			{
				p4 -= delta_par_tocent;
				settled = false;
			}
			i--;
		}
		return this.DecodeAt(p7, p6, p4, p5, delta_par_tocent, delta_perp2center, width_square, width_grid);
	}

	/// <summary>
	/// Sets O_w to the module count along p3–p4 and O_h along p2–p4; false when either is 0, and
	/// both become their mean when bcaa accepts their ratio against 1.
	/// </summary>
	private bool MeasureModuleSizes(FloatPoint p1, FloatPoint p2, FloatPoint p3, FloatPoint p4, Vector delta1, Vector delta2, ref float O_w, ref float O_h)
	{
		O_w = this.EstimateModuleSize(p3, p4, delta2);
		if (O_w == 0f)
		{
			return false;
		}
		O_h = this.EstimateModuleSize(p2, p4, delta1);
		if (O_h == 0f)
		{
			return false;
		}
		if (FloatMath.bcaa(O_h / O_w, 1f))
		{
			float average = (O_w + O_h) / 2f;
			O_w = (O_h = average);
		}
		return true;
	}

	/// <summary>
	/// width and height are module counts, rounded to the mapper's columns and rows; bciy false at
	/// the far cell (columns − 1, rows − 1) selects codeword mode.
	/// </summary>
	private CurveCandidate DecodeAt(FloatPoint p1, FloatPoint p2, FloatPoint p3, FloatPoint p4, Vector delta1, Vector delta2, float width, float height)
	{
		int columns = (int)Math.Round((double)width);
		int rows = (int)Math.Round((double)height);
		CurveMapper mapper = new CurveMapper(columns, rows, p1, p3, p2, p4, true);
		FloatPoint farCorner = mapper.bcgi(columns - 1, rows - 1);
		GridPoint farModule = (GridPoint)farCorner;
		bool codewordMode = !this.grid.bciy(farModule.X, farModule.Y);
		foreach (ebi layout in ebi.bbmx(width, height, codewordMode))
		{
			CurveMapper[][] mappers = new CurveMapper[1][];
			mappers[0] = new CurveMapper[]
			{
				new CurveMapper(layout.bbmi, layout.bbmj, p1, p3, p2, p4, true)
			};
			AztecDecoder decoder = new AztecDecoder(this.grid, layout, mappers);
			// Integer cell sampling is tried first; measured module positions are used only when
			// it fails.
			EncodedChunk chunk = decoder.SampleGrid(false);
			if (chunk == null)
			{
				chunk = decoder.SampleGrid(true);
			}
			// Codeword mode also requires Values; Confidence takes the chunk's Score.
			if (chunk != null && (!codewordMode || chunk.Values != null))
			{
				Annotation2[] segments = null;
				if (codewordMode)
				{
					segments = DataBlockParser.ParseSegments(chunk.Values, this.encoding);
				}
				else
				{
					segments = DataBlockParser.BuildDataSegments(chunk.Bits, chunk.Length, chunk.Mode, chunk.Checksum, this.encoding);
				}
				if (segments != null)
				{
					return new CurveCandidate(p1, p2, p3, p4)
					{
						Annotations = segments,
						Confidence = chunk.Score
					};
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Probes up to 10 parallel lines, each shifted one delta2 further back, keeping one with more
	/// than 3 states, length × 2 / rundist above 8 and better coverage, score breaking ties; e.g.
	/// length 100 passes with rundist 20 (10) but not 25 (8). Returns that line's module count, or
	/// 0 if none qualified.
	/// </summary>
	private float EstimateModuleSize(FloatPoint center, FloatPoint backdir, Vector delta2)
	{
		int remaining = 10;
		FloatPoint bestStart = center;
		FloatPoint bestEnd = backdir;
		float length = (backdir - center).Length;
		int found = 0;
		float bestCoverage = 0f;
		float bestScore = 0f;
		while (remaining > 0 && found < 20)
		{
			int states;
			int rundist;
			float coverage;
			float score = this.grid.bcjk(true, true, (GridPoint)center, (GridPoint)backdir, out states, out rundist, out coverage);
			float ratio = length * 2f / (float)rundist;
			if (states > 3 && ratio > 8f && (coverage > bestCoverage || (coverage == bestCoverage && score > bestScore)))
			{
				bestCoverage = coverage;
				bestScore = score;
				bestStart = center;
				bestEnd = backdir;
				found++;
			}
			remaining--;
			center -= delta2;
			backdir -= delta2;
		}
		if (found != 0)
		{
			return this.MeasureRunLength((GridPoint)bestStart, (GridPoint)bestEnd);
		}
		return 0f;
	}

	/// <summary>
	/// Skips up to two pixels, then counts period lengths: each runs from the start of one stretch
	/// of the first pixel's bciy value to the start of the next, covering one run of each value;
	/// the trailing partial period is counted too.
	/// </summary>
	private float MeasureRunLength(GridPoint p_p1, GridPoint p_p2)
	{
		SortedDictionary<int, int> histogram = new SortedDictionary<int, int>();
		int totalSteps = 0;
		int runLength = 0;
		LineWalker walker = new LineWalker(p_p1, p_p2);
		if (!walker.bbzq())
		{
			walker.bbzr();
		}
		if (!walker.bbzq())
		{
			walker.bbzr();
		}
		if (!walker.bbzq())
		{
			bool current;
			bool first = current = this.grid.bciy(walker.Current.X, walker.Current.Y);
			while (!walker.bbzq())
			{
				bool value = this.grid.bciy(walker.Current.X, walker.Current.Y);
				if (value != current)
				{
					if (value == first)
					{
						if (histogram.ContainsKey(runLength))
						{
							histogram[runLength] = histogram[runLength] + 1;
						}
						else
						{
							histogram.Add(runLength, 1);
						}
						runLength = 0;
					}
					current = value;
				}
				runLength++;
				walker.bbzr();
				totalSteps++;
			}
		}
		if (runLength > 0)
		{
			if (histogram.ContainsKey(runLength))
			{
				histogram[runLength] = histogram[runLength] + 1;
			}
			else
			{
				histogram.Add(runLength, 1);
			}
		}
		// Keys ascend and only a higher count replaces mode, so ties keep the shortest length.
		int mode = -1;
		foreach (int key in histogram.Keys)
		{
			if (mode == -1 || histogram[key] > histogram[mode])
			{
				mode = key;
			}
		}
		ArrayList arrayList = new ArrayList(10);
		int modeCount = histogram[mode];
		foreach (int key in histogram.Keys)
		{
			if (histogram[key] == modeCount)
			{
				arrayList.Add(key);
			}
		}
		// Lengths sharing the top count reduce to their median, an even count averaging the two
		// middle ones by integer division; e.g. tied 6 and 9 give 7.
		if (arrayList.Count % 2 != 0)
		{
			mode = (int)arrayList[arrayList.Count / 2];
		}
		else
		{
			mode = ((int)arrayList[arrayList.Count / 2] + (int)arrayList[arrayList.Count / 2 - 1]) / 2;
		}
		float countMinus2 = 0f;
		float countMinus1 = 0f;
		float countMode = (float)modeCount;
		float countPlus1 = 0f;
		float countPlus2 = 0f;
		// Lengths ±1 join the weighted mean above 2, and ±2 above 10.
		if (mode > 2)
		{
			countMinus1 = (float)((!histogram.ContainsKey(mode - 1)) ? 0 : histogram[mode - 1]);
			countPlus1 = (float)((!histogram.ContainsKey(mode + 1)) ? 0 : histogram[mode + 1]);
			if (mode > 10)
			{
				countMinus2 = (float)((!histogram.ContainsKey(mode - 2)) ? 0 : histogram[mode - 2]);
				countPlus2 = (float)((!histogram.ContainsKey(mode + 2)) ? 0 : histogram[mode + 2]);
			}
		}
		float average = ((float)(mode - 2) * countMinus2 + (float)(mode - 1) * countMinus1 + (float)mode * countMode + (float)(mode + 1) * countPlus1 + (float)(mode + 2) * countPlus2) / (countMinus2 + countMinus1 + countMode + countPlus1 + countPlus2);
		// Half a period is one module, so the result counts modules: counts {8:3, 9:5, 10:2} give
		// (24 + 45 + 20) / 10 = 8.9, a 4.45-step module, and 89 steps yield 20 modules.
		average /= 2f;
		return (float)totalSteps / average;
	}

	private Grid grid;

	private System.Text.Encoding encoding;

	private bool tryHarder;

	private const int SearchDepth = 8;
}
