/*
 * Turns a located symbol into decoded content. SampleGrid reads grid intensities at module
 * positions given by the first curve mapper and fills a boolean module matrix, then hands it to
 * one of two decoders chosen by the layout's Type. The codeword path places module bits into
 * codewords through an eby placement table and runs block error correction, retrying once with
 * every check block rotated by two. The bitstream path places modules into a bit array through
 * LookupTable, removes DataMask by XOR, corrects it with ebk and splits off a 30-bit header with
 * ReadModeMessage. The modules field is shared state, so SampleGrid must run before either
 * decoder.
 */
using System;
using System.Collections;

internal class AztecDecoder
{
	/// <summary>
	/// Keeps the grid, the layout part and the mapper rings for SampleGrid; the grid's bmym and
	/// bmyl are copied into gridHeight and gridWidth.
	/// </summary>
	public AztecDecoder(Grid grid, ebi part, CurveMapper[][] Rings)
	{
		this.grid = grid;
		this.gridHeight = grid.bmym;
		this.gridWidth = grid.bmyl;
		this.symbol = part;
		this.mappers = Rings;
	}

	/// <summary>
	/// Returns where each of width modules starts along p1→p2, in module units, by counting
	/// alternating runs; pixels before the first one bchs accepts are skipped, so the first counted
	/// run is of that kind.
	/// </summary>
	private float[] MeasureModulePositions(GridPoint p1, GridPoint p2, int width)
	{
		Direction span = p1 - p2;
		float moduleSize = span.Length / (float)width;
		// minRun is half the nominal module size in pixels; e.g. a 120-pixel span over 20 modules
		// gives 6 pixels per module and minRun 3.
		int minRun = (int)Math.Round((double)(moduleSize * 0.5f));
		LineWalker walker = new LineWalker(p1, p2);
		while (!walker.bbzq() && !this.grid.bchs(walker.Current))
		{
			walker.bbzr();
		}
		bool expectDark = true;
		bool pendingNoise = false;
		int runLength = 0;
		int runCount = 0;
		int steps = 0;
		int[] runs = new int[width];
		while (!walker.bbzq() && runCount < width)
		{
			steps++;
			// A change closes the current run only once it is at least minRun long; an earlier
			// change sets pendingNoise, the run keeps growing, and the next change is absorbed
			// too, so a blip shorter than half a module does not split a module.
			if (this.grid.bchs(walker.Current) ^ expectDark)
			{
				if (pendingNoise)
				{
					pendingNoise = false;
					runLength++;
				}
				else if (runLength >= minRun)
				{
					runs[runCount++] = runLength;
					// The pixel that caused the change starts the new run, hence 1 rather than 0.
					runLength = 1;
				}
				else
				{
					pendingNoise = true;
					runLength++;
				}
				expectDark = !expectDark;
			}
			else
			{
				runLength++;
			}
			walker.bbzr();
		}
		// Keeps the still-open run when the walk ended before width runs were closed.
		if (runCount < width && runLength > 0)
		{
			runs[runCount++] = runLength;
		}
		float totalSteps = (float)steps;
		float modules = (float)width;
		float[] positions = new float[width];
		// With fewer than width runs the measurement is not used and positions fall back to i /
		// width.
		if (runCount < width)
		{
			for (int i = 0; i < width; i++)
			{
				positions[i] = (float)i / (float)width;
			}
		}
		else
		{
			float offset = 0f;
			for (int j = 0; j < width; j++)
			{
				// Each position is the run's starting step scaled to modules: width 4 with runs 3,
				// 5, 4, 4 over 16 steps gives 0, 0.75, 2 and 3.
				positions[j] = modules * offset / totalSteps;
				offset += (float)runs[j];
			}
		}
		return positions;
	}

	/// <summary>
	/// Samples bbmp × bbmo tiles of bbmr × bbmq cells and returns the decoded chunk, or null when
	/// decoding fails or Type is neither Codewords nor Bitstream. With flag false cells are read at
	/// the mapper's integer cell positions (bcgi); with flag true, column and row starts are first
	/// measured along lines half a module inside the last row and column, and cells are read at
	/// those positions plus half a module.
	/// </summary>
	public EncodedChunk SampleGrid(bool flag)
	{
		// Rebuilt on every call, so a retry with the other flag starts from a fresh matrix.
		this.modules = new bool[this.symbol.bbml][];
		for (int i = 0; i < this.symbol.bbml; i++)
		{
			this.modules[i] = new bool[this.symbol.bbmk];
		}
		CurveMapper mapper = this.mappers[0][0];
		float[] columnPositions = null;
		float[] rowPositions = null;
		if (flag)
		{
			GridPoint p = (GridPoint)mapper.bcgj(0f, (float)this.symbol.bbmj - 0.5f);
			GridPoint p2 = (GridPoint)mapper.bcgj((float)this.symbol.bbmi, (float)this.symbol.bbmj - 0.5f);
			columnPositions = this.MeasureModulePositions(p, p2, this.symbol.bbmi);
			GridPoint p3 = (GridPoint)mapper.bcgj((float)this.symbol.bbmi - 0.5f, 0f);
			GridPoint p4 = (GridPoint)mapper.bcgj((float)this.symbol.bbmi - 0.5f, (float)this.symbol.bbmj);
			rowPositions = this.MeasureModulePositions(p3, p4, this.symbol.bbmj);
		}
		for (int j = 0; j < this.symbol.bbmp; j++)
		{
			for (int k = 0; k < this.symbol.bbmo; k++)
			{
				float[][] samples = new float[this.symbol.bbmr][];
				for (int l = 0; l < this.symbol.bbmr; l++)
				{
					GridPoint origin = new GridPoint(k * this.symbol.bbmq, j * this.symbol.bbmr);
					samples[l] = new float[this.symbol.bbmq];
					for (int m = 0; m < this.symbol.bbmq; m++)
					{
						FloatPoint point;
						if (flag)
						{
							point = mapper.bcgj(columnPositions[origin.X + m] + 0.5f, rowPositions[origin.Y + l] + 0.5f);
						}
						else
						{
							point = mapper.bcgi(origin.X + m, origin.Y + l);
						}
						// bcjd yields a float intensity; values below 0.5 are stored as true.
						float value = this.grid.bcjd(point, 0f);
						samples[l][m] = value;
					}
				}
				// Only inner cells are kept: each tile's one-cell frame is dropped, so a tile adds
				// (bbmr − 2) × (bbmq − 2) modules; e.g. tile j=1, k=0 with 10 × 10 cells writes
				// rows 8–15, columns 0–7.
				for (int n = 1; n < this.symbol.bbmr - 1; n++)
				{
					for (int column = 1; column < this.symbol.bbmq - 1; column++)
					{
						this.modules[j * (this.symbol.bbmr - 2) + n - 1][k * (this.symbol.bbmq - 2) + column - 1] = (samples[n][column] < 0.5f);
					}
				}
			}
		}
		if (this.symbol.Type == ebh.Codewords)
		{
			return this.DecodeCodewords();
		}
		if (this.symbol.Type == ebh.Bitstream)
		{
			return this.DecodeBitstream();
		}
		return null;
	}

	/// <summary>
	/// Builds bbmm codewords, corrects each data block with its check block, and returns only the
	/// first bbmn data codewords; null when no placement exists, correction fails or every data
	/// codeword is zero.
	/// </summary>
	private EncodedChunk DecodeCodewords()
	{
		eby placementTable = new eby();
		GridPoint[][] placement = placementTable.bbts(this.symbol.bbml, this.symbol.bbmk);
		if (placement == null)
		{
			return null;
		}
		EncodedChunk chunk = new EncodedChunk(new int[this.symbol.bbmm]);
		for (int i = 0; i < this.symbol.bbml; i++)
		{
			for (int j = 0; j < this.symbol.bbmk; j++)
			{
				// Cells flagged bmtt carry no bit; every other cell names a codeword index (X) and
				// bit position (Y), and its module value is ORed into that bit.
				if (!placement[i][j].bmtt)
				{
					int index = placement[i][j].X;
					int bit = placement[i][j].Y;
					byte value = (byte)(this.modules[i][j] ? 1 : 0);
					chunk.Values[index] |= value << bit;
				}
			}
		}
		int[][] dataBlocks = this.symbol.bbmv();
		int[][] eccBlocks = this.symbol.bbmw();
		float totalError = 0f;
		int correctedBlocks = 0;
		// Attempt 0 corrects the codewords as read; only when some block fails does attempt 1
		// rotate the check blocks and try again.
		for (int attempt = 0; attempt < 2; attempt++)
		{
			if (attempt == 1)
			{
				int blockLength = this.symbol.bbmt;
				// bbmt below 10 ends decoding with null instead of a retry.
				if (blockLength < 10)
				{
					return null;
				}
				int dataCount = this.symbol.bbmn;
				// Blocks follow the bbmn data codewords; e.g. bbmm 44, bbmn 24, bbmt 10 gives
				// blocks at 24 and 34, each moving its first two values to its end.
				int blockCount = (this.symbol.bbmm - dataCount) / blockLength;
				for (int l = 0; l < blockCount; l++)
				{
					int first = chunk.Values[dataCount + l * blockLength];
					int second = chunk.Values[dataCount + l * blockLength + 1];
					Array.Copy(chunk.Values, dataCount + l * blockLength + 2, chunk.Values, dataCount + l * blockLength, blockLength - 2);
					chunk.Values[dataCount + l * blockLength + blockLength - 2] = first;
					chunk.Values[dataCount + l * blockLength + blockLength - 1] = second;
				}
			}
			correctedBlocks = 0;
			for (int m = 0; m < dataBlocks.Length; m++)
			{
				int[] data = AztecDecoder.GatherIndices(chunk.Values, dataBlocks[m]);
				int[] ecc = AztecDecoder.GatherIndices(chunk.Values, eccBlocks[m]);
				int[] codewords = new int[data.Length + ecc.Length];
				Array.Copy(data, 0, codewords, 0, data.Length);
				Array.Copy(ecc, 0, codewords, data.Length, ecc.Length);
				// Codewords are data followed by check values, with ecc.Length check symbols; the
				// other arguments are passed as they stand.
				BlockCorrector corrector = new BlockCorrector(codewords, ecc.Length, 8, 301, 1);
				float error;
				corrector.bctp(out error);
				totalError += error;
				// One failing block discards the whole attempt: correctedBlocks drops to 0 and the
				// next attempt, if any, runs.
				if (!corrector.bmzu)
				{
					correctedBlocks = 0;
					break;
				}
				correctedBlocks++;
				ArrayUtil.bdcd(corrector.bmzt, chunk.Values, dataBlocks[m]);
			}
			if (correctedBlocks > 0)
			{
				break;
			}
		}
		if (correctedBlocks == 0)
		{
			return null;
		}
		// Score is the summed correction error divided by the number of data blocks.
		totalError /= (float)dataBlocks.Length;
		chunk.Score = totalError;
		int[] dataValues = new int[this.symbol.bbmn];
		Array.Copy(chunk.Values, 0, dataValues, 0, dataValues.Length);
		chunk.Values = dataValues;
		bool hasData = false;
		int[] values = chunk.Values;
		for (int n = 0; n < values.Length; n++)
		{
			if (values[n] != 0)
			{
				hasData = true;
			}
		}
		// An all-zero data area is treated as no symbol.
		if (!hasData)
		{
			return null;
		}
		return chunk;
	}

	/// <summary>
	/// Decodes (bbmi − 2) × (bbmj − 2) modules as a bit stream: LookupTable gives each module its
	/// bit position, the mask is removed, ebk corrects the bits and ReadModeMessage splits off the
	/// header. Returns null when no table fits this size, correction fails or the header is
	/// rejected.
	/// </summary>
	private EncodedChunk DecodeBitstream()
	{
		string s = StringTable.bfya("", 58752);
		LookupTable.Initialize(s);
		int columns = this.symbol.bbmi - 2;
		int rows = this.symbol.bbmj - 2;
		ushort[][] table = LookupTable.GetTable(rows, columns);
		if (table == null)
		{
			return null;
		}
		EncodedChunk chunk = new EncodedChunk();
		chunk.Bits = new BitArray(columns * rows);
		for (int i = 0; i < this.symbol.bbmj - 2; i++)
		{
			for (int j = 0; j < this.symbol.bbmi - 2; j++)
			{
				ushort position = table[i][j];
				chunk.Bits[(int)position] = this.modules[i][j];
			}
		}
		chunk.Bits = AztecDecoder.ApplyDataMask(chunk.Bits);
		ebk corrector = new ebk(chunk.Bits);
		corrector.bbnz();
		if (!corrector.bmww)
		{
			return null;
		}
		// This path has no error measure, so every successful decode scores 1.
		chunk.Score = 1f;
		// ReadModeMessage's three outputs land in Mode, Checksum and Length, in that order.
		chunk.Bits = AztecDecoder.ReadModeMessage(corrector.bmwx, out chunk.Mode, out chunk.Checksum, out chunk.Length);
		if (chunk.Bits == null)
		{
			return null;
		}
		return chunk;
	}

	/// <summary>
	/// Returns instr values in the order of indices; e.g. instr {7, 8, 9} with indices {2, 0} gives
	/// {9, 7}.
	/// </summary>
	public static int[] GatherIndices(int[] instr, int[] indices)
	{
		int[] array = new int[indices.Length];
		for (int i = 0; i < indices.Length; i++)
		{
			array[i] = instr[indices[i]];
		}
		return array;
	}

	/// <summary>
	/// XORs bits with DataMask cut or zero-padded to bits.Length; the copy leaves the shared mask
	/// unchanged, while bits itself is modified and returned, and bits past the mask's length keep
	/// their values.
	/// </summary>
	public static BitArray ApplyDataMask(BitArray bits)
	{
		BitArray bitArray = new BitArray(AztecDecoder.DataMask);
		bitArray.Length = bits.Length;
		return bits.Xor(bitArray);
	}

	/// <summary>
	/// Reads a 30-bit header and returns the bits after it, or null when info is shorter than 30
	/// bits or the level exceeds 5. Bits 0–4 are read most significant bit first; bits 5–20 and
	/// 21–29 least significant bit first.
	/// </summary>
	public static BitArray ReadModeMessage(BitArray info, out EncodingMode ec_level, out ushort data_columns, out int data_rows)
	{
		ec_level = default(EncodingMode);
		data_columns = 0;
		data_rows = 0;
		if (info.Length < 30)
		{
			return null;
		}
		int level = 0;
		for (int i = 0; i < 5; i++)
		{
			if (info[i])
			{
				// e.g. bits 0–4 = 0, 0, 1, 0, 1 give 4 + 1 = 5, the highest accepted level.
				level |= 1 << 4 - i;
			}
		}
		// Set before the range check, so callers get the raw value even when null is returned.
		ec_level = (EncodingMode)level;
		if (level < 0 || level > 5)
		{
			return null;
		}
		for (int j = 0; j < 16; j++)
		{
			if (info[j + 5])
			{
				// e.g. only bits 5 and 7 set give 1 + 4 = 5.
				data_columns |= (ushort)(1 << j);
			}
		}
		for (int k = 0; k < 9; k++)
		{
			if (info[k + 21])
			{
				data_rows |= 1 << k;
			}
		}
		return ArrayUtil.bdce(info, 30, info.Length - 30);
	}

	private ebi symbol;

	/// <summary>
	/// Only mappers[0][0] is read, in SampleGrid.
	/// </summary>
	private CurveMapper[][] mappers;

	/// <summary>
	/// Filled by SampleGrid and read by both decoders.
	/// </summary>
	private bool[][] modules;

	private int gridHeight;

	private int gridWidth;

	private Grid grid;

	/// <summary>
	/// Lists a 6 × 6 square shell by shell: for size k, column k in rows 0 to k − 1, then row k in
	/// columns 0 to k, so each prefix of n² entries covers an n × n square.
	/// </summary>
	public static readonly GridPoint[] CoordinateTable = new GridPoint[]
	{
		new GridPoint(0, 0),
		new GridPoint(1, 0),
		new GridPoint(0, 1),
		new GridPoint(1, 1),
		new GridPoint(2, 0),
		new GridPoint(2, 1),
		new GridPoint(0, 2),
		new GridPoint(1, 2),
		new GridPoint(2, 2),
		new GridPoint(3, 0),
		new GridPoint(3, 1),
		new GridPoint(3, 2),
		new GridPoint(0, 3),
		new GridPoint(1, 3),
		new GridPoint(2, 3),
		new GridPoint(3, 3),
		new GridPoint(4, 0),
		new GridPoint(4, 1),
		new GridPoint(4, 2),
		new GridPoint(4, 3),
		new GridPoint(0, 4),
		new GridPoint(1, 4),
		new GridPoint(2, 4),
		new GridPoint(3, 4),
		new GridPoint(4, 4),
		new GridPoint(5, 0),
		new GridPoint(5, 1),
		new GridPoint(5, 2),
		new GridPoint(5, 3),
		new GridPoint(5, 4),
		new GridPoint(0, 5),
		new GridPoint(1, 5),
		new GridPoint(2, 5),
		new GridPoint(3, 5),
		new GridPoint(4, 5),
		new GridPoint(5, 5)
	};

	private static readonly byte[] MaskBytes = new byte[]
	{
		5,
		byte.MaxValue,
		199,
		49,
		136,
		168,
		131,
		156,
		100,
		135,
		159,
		100,
		179,
		224,
		77,
		156,
		128,
		41,
		58,
		144,
		179,
		139,
		158,
		144,
		69,
		191,
		245,
		104,
		75,
		8,
		207,
		68,
		184,
		212,
		76,
		91,
		160,
		171,
		114,
		82,
		28,
		228,
		210,
		116,
		164,
		218,
		138,
		8,
		250,
		167,
		199,
		221,
		0,
		48,
		169,
		230,
		100,
		171,
		213,
		139,
		237,
		156,
		121,
		248,
		8,
		209,
		139,
		198,
		34,
		100,
		11,
		51,
		67,
		208,
		128,
		212,
		68,
		149,
		46,
		111,
		94,
		19,
		141,
		71,
		98,
		6,
		235,
		128,
		130,
		201,
		65,
		213,
		115,
		138,
		48,
		35,
		36,
		227,
		127,
		178,
		168,
		11,
		237,
		56,
		66,
		76,
		215,
		176,
		206,
		152,
		189,
		225,
		213,
		228,
		195,
		29,
		21,
		74,
		207,
		209,
		31,
		57,
		38,
		24,
		147,
		252,
		25,
		178,
		45,
		171,
		242,
		110,
		161,
		159,
		175,
		208,
		138,
		43,
		160,
		86,
		176,
		65,
		109,
		67,
		164,
		99,
		243,
		170,
		125,
		175,
		53,
		87,
		194,
		148,
		74,
		101,
		11,
		65,
		222,
		184,
		226,
		48,
		18,
		39,
		155,
		102,
		43,
		52,
		91,
		184,
		153,
		232,
		40,
		113,
		208,
		149,
		107,
		7,
		77,
		60,
		122,
		179,
		229,
		41,
		179,
		186,
		140,
		204,
		45,
		224,
		201,
		192,
		34,
		236,
		76,
		222,
		248,
		88,
		7,
		252,
		25,
		242,
		100,
		226,
		195,
		226,
		216,
		185,
		253,
		103,
		160,
		188,
		245,
		46,
		201,
		73,
		117,
		98,
		130,
		39,
		16,
		244,
		25,
		111,
		73,
		247,
		179,
		132,
		20,
		234,
		235,
		225,
		42,
		49,
		171,
		71,
		125,
		8,
		41,
		172,
		187,
		114,
		250,
		250,
		98,
		184,
		200,
		211,
		134,
		137,
		149,
		253,
		223,
		204,
		156,
		173,
		241,
		212,
		108,
		100,
		35,
		36,
		42,
		86,
		31,
		54,
		235,
		183,
		214,
		255,
		218,
		87,
		244,
		80,
		121,
		8,
		0
	};

	/// <summary>
	/// Built once by ArrayUtil.bdcc from MaskBytes; ApplyDataMask only XORs with a copy.
	/// </summary>
	private static readonly BitArray DataMask = new BitArray(ArrayUtil.bdcc(AztecDecoder.MaskBytes));
}
