/*
 * Builds a QR symbol matrix from text. Encode prepares QrEncodingData, and InterleavedCodewords
 * splits its codewords into Reed-Solomon blocks and hands them out interleaved. ModuleWalker
 * places each bit along the zigzag path into the version's template matrix. ChooseBestMask then
 * tries all eight masks, writes the format bits for each and keeps the lowest-penalty result. Each
 * module is a byte: bit 0 marks dark, and bit 128 marks a reserved cell that the walker skips and
 * masking copies unchanged.
 */
using System;
using System.Runtime.CompilerServices;
using Bytescout.BarCode;
using Bytescout.BarCode.Internal;

class QrCode
{
	private const int PenaltyN1 = 3;
	private const int PenaltyN2 = 3;

	private const int PenaltyN3 = 40;

	private const int PenaltyN4 = 10;

	private int moduleCount;

	/// <summary>
	/// Row-major module bytes, ModuleCount squared in length.
	/// </summary>
	private byte[] modules;

	public int ModuleCount {
		get {
			return moduleCount;
		}
	}

	/// <summary>
	/// Reads the module at row * ModuleCount + column; callers test bit 0 for dark.
	/// </summary>
	[IndexerName("Module")]
	public byte this[int pos] {
		get {
			return modules[pos];
		}
	}

	/// <summary>
	/// Mask -1 makes GenerateApproximateFit score all eight masks instead of forcing one.
	/// </summary>
	private static QrCode GenerateApproximate(QrEncodingData data)
	{
		return GenerateApproximateFit(data, -1);
	}

	/// <summary>
	/// Returns null when jzl rejects the content for the chosen segment type; otherwise the mask
	/// always comes from ChooseBestMask.
	/// </summary>
	public static QrCode Encode(string content, int eccSize, QRErrorCorrectionLevel ecLevel, QREncodeHint hint, bool multiByte, bool forceV7)
	{
		QrSegmentType segmentType = QrSegmentType.Automatic;
		if (hint == QREncodeHint.Speed) {
			segmentType = QrSegmentType.Binary;
		}
		QrEncodingData encodingData = new QrEncodingData(eccSize, ecLevel);
		if (forceV7) {
			encodingData.jyl = true;
		}
		if (!encodingData.jzl(content, segmentType, multiByte)) {
			return null;
		}
		return GenerateApproximate(encodingData);
	}

	/// <summary>
	/// A mask from 0 to 7 forces that mask, and any negative value selects the lowest-penalty one.
	/// Out-of-range version or level values, or a Blocks array left null by the codeword split,
	/// raise BarcodeException.
	/// </summary>
	private static QrCode GenerateApproximateFit(QrEncodingData data, int mask)
	{
		int version = data.jyi;
		if (version < 0 || version > 40) {
			throw new BarcodeException(KeyTables.Instance.GetString("QRCodeVersionBug"));
		}
		QRErrorCorrectionLevel level = data.jyj;
		if ((int)level < 0 || (int)level > 3) {
			throw new BarcodeException(KeyTables.Instance.GetString("QRCodeECCBug"));
		}
		QrCode.InterleavedCodewords codewords = new QrCode.InterleavedCodewords(data);
		if (codewords.Blocks == null) {
			throw new BarcodeException(KeyTables.Instance.GetString("QRCodeNullVersionBug"));
		}
		int symbolVersion = codewords.Version;
		int width = QrTables.kat(symbolVersion);
		// The walker writes data bits directly into this template array, so the masking step
		// afterwards reads the filled template.
		byte[] initialMatrix = QrTables.kbi(symbolVersion);
		QrCode.ModuleWalker walker = new QrCode.ModuleWalker(width, initialMatrix);
		// Data codewords come first, then check codewords, each written most significant bit first
		// over eight modules; 3 is dark and 2 light, both with bit 128 clear so that masking
		// applies to them.
		for (int i = 0; i < codewords.DataCodewordCount + codewords.ExtraCodewords; i++) {
			byte codeword = codewords.NextCodeword();
			byte bit = 128;
			for (int j = 0; j < 8; j++) {
				int position = walker.NextModulePosition();
				if ((bit & codeword) != 0) {
					walker[position] = 3;
				} else {
					walker[position] = 2;
				}
				bit = (byte)(bit >> 1);
			}
		}
		// Modules left after the codewords, counted by kau for this version, are set light.
		int remainderBits = QrTables.kau(symbolVersion);
		for (int k = 0; k < remainderBits; k++) {
			walker[walker.NextModulePosition()] = 2;
		}
		byte[] array = null;
		if (mask < 0) {
			array = ChooseBestMask(width, initialMatrix, data.jyj);
		} else {
			array = GenerateMaskedMatrix(width, initialMatrix, mask);
			// A forced mask needs its format bits written here, whereas ChooseBestMask writes them
			// for each candidate itself.
			WriteFormatInfo(width, array, mask, data.jyj);
		}
		return new QrCode(width, array);
	}

	/// <summary>
	/// Writes the 15 low bits of kbh(mask, level), least significant first, each into two cells.
	/// Bits 0-7 run right to left along the end of row 8 and down column 8 at rows 0-5, 7 and 8,
	/// skipping row 6. Bits 8-14 run down the last seven rows of column 8 and into row 8 at column
	/// 7, then columns 5 down to 0, skipping column 6. Dark cells become 133 and light 132, both
	/// reserved. The return value is twice the dark-bit count, since each bit lands in two cells.
	/// </summary>
	private static int WriteFormatInfo(int matrixWidth, byte[] Matrix, int mask, QRErrorCorrectionLevel level)
	{
		int formatInfo = QrTables.kbh(mask, level);
		int darkCount = 0;
		for (int j = 0; j < 8; j++) {
			if ((formatInfo & 1) != 0) {
				darkCount += 2;
				Matrix[matrixWidth * 8 + matrixWidth - 1 - j] = 133;
			} else {
				Matrix[matrixWidth * 8 + matrixWidth - 1 - j] = 132;
			}
			if (j < 6) {
				Matrix[matrixWidth * j + 8] = Matrix[matrixWidth * 8 + matrixWidth - 1 - j];
			} else {
				Matrix[matrixWidth * (j + 1) + 8] = Matrix[matrixWidth * 8 + matrixWidth - 1 - j];
			}
			formatInfo >>= 1;
		}
		for (int i = 0; i < 7; i++) {
			if ((formatInfo & 1) != 0) {
				darkCount += 2;
				Matrix[matrixWidth * (matrixWidth - 7 + i) + 8] = 133;
			} else {
				Matrix[matrixWidth * (matrixWidth - 7 + i) + 8] = 132;
			}
			if (i == 0) {
				Matrix[matrixWidth * 8 + 7] = Matrix[matrixWidth * (matrixWidth - 7 + i) + 8];
			} else {
				Matrix[matrixWidth * 8 + 6 - i] = Matrix[matrixWidth * (matrixWidth - 7 + i) + 8];
			}
			formatInfo >>= 1;
		}
		return darkCount;
	}

	private QrCode(int width, byte[] matrix)
	{
		moduleCount = width;
		modules = matrix;
	}

	public static byte[] GenerateMaskedMatrix(int matrixWidth, byte[] Matrix, int mask)
	{
		// A mask outside 0 to 7 leaves this new array all zero.
		byte[] array = new byte[matrixWidth * matrixWidth];
		switch (mask) {
		case 0:
			ApplyMask0(matrixWidth, Matrix, array);
			break;
		case 1:
			ApplyMask1(matrixWidth, Matrix, array);
			break;
		case 2:
			ApplyMask2(matrixWidth, Matrix, array);
			break;
		case 3:
			ApplyMask3(matrixWidth, Matrix, array);
			break;
		case 4:
			ApplyMask4(matrixWidth, Matrix, array);
			break;
		case 5:
			ApplyMask5(matrixWidth, Matrix, array);
			break;
		case 6:
			ApplyMask6(matrixWidth, Matrix, array);
			break;
		case 7:
			ApplyMask7(matrixWidth, Matrix, array);
			break;
		}
		return array;
	}

	public static byte[] ChooseBestMask(int matrixWidth, byte[] Matrix, QRErrorCorrectionLevel level)
	{
		byte[] best = null;
		int bestPenalty = int.MaxValue;
		for (int i = 0; i < 8; i++) {
			byte[] candidate = new byte[matrixWidth * matrixWidth];
			int darkCount;
			switch (i) {
			case 0:
				darkCount = ApplyMask0(matrixWidth, Matrix, candidate);
				break;
			case 1:
				darkCount = ApplyMask1(matrixWidth, Matrix, candidate);
				break;
			case 2:
				darkCount = ApplyMask2(matrixWidth, Matrix, candidate);
				break;
			case 3:
				darkCount = ApplyMask3(matrixWidth, Matrix, candidate);
				break;
			case 4:
				darkCount = ApplyMask4(matrixWidth, Matrix, candidate);
				break;
			case 5:
				darkCount = ApplyMask5(matrixWidth, Matrix, candidate);
				break;
			case 6:
				darkCount = ApplyMask6(matrixWidth, Matrix, candidate);
				break;
			case 7:
				darkCount = ApplyMask7(matrixWidth, Matrix, candidate);
				break;
			default:
				darkCount = 0;
				break;
			}
			darkCount += WriteFormatInfo(matrixWidth, candidate, i, level);
			// Turns the dark count into a whole, truncated percentage, and each full 5 points away
			// from 50 costs 10. For a 21-module symbol with 265 dark cells, 26500 / 441 = 60 and
			// |60 - 50| / 5 = 2, so the cost is 20.
			darkCount = 100 * darkCount / (matrixWidth * matrixWidth);
			int penalty = Math.Abs(darkCount - 50) / 5 * 10;
			penalty += ComputePenalty(matrixWidth, candidate);
			// The strict comparison keeps the lowest-numbered mask on a tie; since bestPenalty
			// starts at int.MaxValue, mask 0 is always taken first and the result is never null.
			if (penalty < bestPenalty) {
				bestPenalty = penalty;
				best = candidate;
			}
		}
		return best;
	}

	/// <summary>
	/// Adds the 2x2 block rule over rows, then the run rules over every row and then every column.
	/// runs holds alternating run lengths that begin with a light run; when a line starts dark,
	/// runs[0] is -1, so odd indices are always dark runs and even indices light. The 178 slots
	/// allow lines of up to 177 modules plus that marker.
	/// </summary>
	private static int ComputePenalty(int matrixWidth, byte[] Matrix)
	{
		int penalty = 0;
		int pos = 0;
		int[] runs = new int[178];
		int row = 0;
		while (row < matrixWidth) {
			int runCount = 0;
			runs[0] = 1;
			for (int j = 0; j < matrixWidth; j++) {
				// Adds 3 when the 2x2 square ending at this module is all dark (AND of bit 0) or
				// all light (OR of bit 0 is 0). The check runs only in the row pass, so each
				// square counts once.
				if (j > 0 && row > 0 && ((int)(Matrix[pos - matrixWidth - 1] & Matrix[pos - matrixWidth] & Matrix[pos - 1] & Matrix[pos]) & 1 | (int)((Matrix[pos - matrixWidth - 1] | Matrix[pos - matrixWidth] | Matrix[pos - 1] | Matrix[pos]) ^ 1) & 1) != 0) {
					penalty += 3;
				}
				// A dark first module records the -1 marker and opens a dark run at index 1.
				if (j == 0 && (Matrix[pos] & 1) != 0) {
					runs[0] = -1;
					runCount = 1;
					runs[runCount] = 1;
				} else if (j > 0) {
					// Bit 0 differs from the left neighbour, so a new run starts; otherwise the
					// current run grows.
					if (((Matrix[pos] ^ Matrix[pos - 1]) & 1) != 0) {
						runCount++;
						runs[runCount] = 1;
					} else {
						runs[runCount]++;
					}
				}
				pos++;
			}
			// runCount + 1 entries are in use, the marker included.
			penalty += ComputeRunPenalty(runCount + 1, runs);
			row++;
		}
		int column = 0;
		while (column < matrixWidth) {
			int runCount = 0;
			runs[0] = 1;
			pos = column;
			for (int k = 0; k < matrixWidth; k++) {
				if (k == 0 && (Matrix[pos] & 1) != 0) {
					runs[0] = -1;
					runCount = 1;
					runs[runCount] = 1;
				} else if (k > 0) {
					// The column pass compares each module with the one above it.
					if (((Matrix[pos] ^ Matrix[pos - matrixWidth]) & 1) != 0) {
						runCount++;
						runs[runCount] = 1;
					} else {
						runs[runCount]++;
					}
				}
				pos += matrixWidth;
			}
			penalty += ComputeRunPenalty(runCount + 1, runs);
			column++;
		}
		return penalty;
	}

	/// <summary>
	/// Each run of 5 or more adds 3 plus 1 per extra module, so a run of 7 adds 5. A dark run at
	/// odd index i of length 3u whose four neighbours each equal u forms a 1:1:3:1:1 pattern. It
	/// adds 40 when the light run before it is the -1 marker or at least 4u long, or when the run
	/// after it is absent or at least 4u long. For example, runs 4,1,1,3,1,1,2 at i = 3 give u = 1
	/// and runs[0] = 4, so 40 is added.
	/// </summary>
	private static int ComputeRunPenalty(int arrayOffset, int[] patArray)
	{
		int penalty = 0;
		int i = 0;
		while (i < arrayOffset) {
			if (patArray[i] >= 5) {
				penalty += 3 + (patArray[i] - 5);
			}
			if ((i & 1) != 0 && i >= 3 && i < arrayOffset - 2 && patArray[i] % 3 == 0) {
				int unit = patArray[i] / 3;
				if (patArray[i - 2] == unit && patArray[i - 1] == unit && patArray[i + 1] == unit && patArray[i + 2] == unit && (patArray[i - 3] < 0 || patArray[i - 3] >= 4 * unit || (i + 3 >= arrayOffset || patArray[i + 3] >= 4 * unit))) {
					penalty += 40;
				}
			}
			i++;
		}
		return penalty;
	}

	/// <summary>
	/// Copies reserved modules (bit 128) unchanged and flips bit 0 of every other module where the
	/// mask formula gives 0. For example, mask 0 flips cells whose row + column is even, and mask 2
	/// flips columns 0, 3, 6 and so on. Returns the dark count of the whole output, reserved cells
	/// included.
	/// </summary>
	private static int ApplyMask(int matrixWidth, byte[] Matrix, byte[] outputMatrix, int maskInput)
	{
		int darkCount = 0;
		int source = 0;
		int target = 0;
		int row = 0;
		while (row < matrixWidth) {
			int column = 0;
			while (column < matrixWidth) {
				if ((Matrix[source] & 128) != 0) {
					outputMatrix[target] = Matrix[source];
				} else {
					int maskValue = 0;
					switch (maskInput) {
					case 0:
						// The + operator binds tighter than &, so this reads (column + row) & 1.
						maskValue = (column + row & 1);
						break;
					case 1:
						maskValue = (row & 1);
						break;
					case 2:
						maskValue = column % 3;
						break;
					case 3:
						maskValue = (column + row) % 3;
						break;
					case 4:
						maskValue = (row / 2 + column / 3 & 1);
						break;
					case 5:
						maskValue = ((column * row & 1) + column * row % 3);
						break;
					case 6:
						maskValue = ((column * row & 1) + column * row % 3 & 1);
						break;
					case 7:
						maskValue = (column * row % 3 + (column + row & 1) & 1);
						break;
					}
					if (maskValue == 0) {
						outputMatrix[target] = (byte)(Matrix[source] ^ 1);
					} else {
						outputMatrix[target] = (byte)(Matrix[source] ^ 0);
					}
				}
				darkCount += outputMatrix[target] & 1;
				source++;
				target++;
				column++;
			}
			row++;
		}
		return darkCount;
	}

	private static int ApplyMask0(int matrixWidth, byte[] Matrix, byte[] outputMatrix)
	{
		return ApplyMask(matrixWidth, Matrix, outputMatrix, 0);
	}

	private static int ApplyMask1(int matrixWidth, byte[] Matrix, byte[] outputMatrix)
	{
		return ApplyMask(matrixWidth, Matrix, outputMatrix, 1);
	}

	private static int ApplyMask2(int matrixWidth, byte[] Matrix, byte[] outputMatrix)
	{
		return ApplyMask(matrixWidth, Matrix, outputMatrix, 2);
	}

	private static int ApplyMask3(int matrixWidth, byte[] Matrix, byte[] outputMatrix)
	{
		return ApplyMask(matrixWidth, Matrix, outputMatrix, 3);
	}

	private static int ApplyMask4(int matrixWidth, byte[] Matrix, byte[] outputMatrix)
	{
		return ApplyMask(matrixWidth, Matrix, outputMatrix, 4);
	}

	private static int ApplyMask5(int matrixWidth, byte[] Matrix, byte[] outputMatrix)
	{
		return ApplyMask(matrixWidth, Matrix, outputMatrix, 5);
	}

	private static int ApplyMask6(int matrixWidth, byte[] Matrix, byte[] outputMatrix)
	{
		return ApplyMask(matrixWidth, Matrix, outputMatrix, 6);
	}

	private static int ApplyMask7(int matrixWidth, byte[] Matrix, byte[] outputMatrix)
	{
		return ApplyMask(matrixWidth, Matrix, outputMatrix, 7);
	}

	private class ErrorCorrectedBlock
	{
		/// <summary>
		/// Copies dataLength bytes from offset into Data and passes Data, together with a fresh
		/// eccLength-byte Ecc array, to the encoder's kaf. The encoder's last constructor argument
		/// is 255 minus the block's total length.
		/// </summary>
		public void EncodeBlock(byte[] source, int offset, int dataLength, int eccLength)
		{
			byte[] data = new byte[dataLength];
			this.Data = data;
			Array.Copy(source, offset, this.Data, 0, dataLength);
			ReedSolomonEncoder encoder = new ReedSolomonEncoder(8, 285, 0, 1, eccLength, 255 - dataLength - eccLength);
			this.Ecc = new byte[eccLength];
			encoder.kaf(this.Data, this.Ecc);
		}

		public byte[] Data;

		public byte[] Ecc;
	}

	private class InterleavedCodewords
	{
		/// <summary>
		/// Splits jyo's codewords back to back from offset 0: first kaz blocks of kba data bytes
		/// with kbb check bytes, then kbc blocks of kbd data bytes with kbe check bytes. If jyo
		/// returns null, the constructor stops early and Blocks stays null, which
		/// GenerateApproximateFit treats as an error.
		/// </summary>
		public InterleavedCodewords(QrEncodingData data)
		{
			this.codewords = data.jyo();
			if (this.codewords == null) {
				return;
			}
			int[] blockInfo = QrTables.kax(data.jyi, data.jyj);
			this.Version = data.jyi;
			this.Blocks = new ErrorCorrectedBlock[QrTables.kay(blockInfo)];
			for (int i = 0; i < this.Blocks.Length; i++) {
				this.Blocks[i] = new ErrorCorrectedBlock();
			}
			int offset = 0;
			int blockIndex = 0;
			for (int j = 0; j < QrTables.kaz(blockInfo); j++) {
				this.Blocks[blockIndex].EncodeBlock(this.codewords, offset, QrTables.kba(blockInfo), QrTables.kbb(blockInfo));
				offset += QrTables.kba(blockInfo);
				blockIndex++;
			}
			int k = 0;
			while (k < QrTables.kbc(blockInfo)) {
				this.Blocks[blockIndex].EncodeBlock(this.codewords, offset, QrTables.kbd(blockInfo), QrTables.kbe(blockInfo));
				offset += QrTables.kbd(blockInfo);
				blockIndex++;
				k++;
			}
			this.firstGroupBlocks = QrTables.kaz(blockInfo);
			this.DataCodewordCount = QrTables.kaz(blockInfo) * QrTables.kba(blockInfo) + QrTables.kbc(blockInfo) * QrTables.kbd(blockInfo);
			// Counts kbb check bytes for every block.
			this.ExtraCodewords = QrTables.kay(blockInfo) * QrTables.kbb(blockInfo);
		}

		/// <summary>
		/// Returns bytes column-wise across the n blocks: data byte p / n of block p % n, then the
		/// check bytes in the same way, then 0 once both are used up. Past the end of the
		/// first-group data, the block number shifts beyond the first group. With two 15-byte and
		/// two 16-byte blocks, p = 60 gives index 15 of block 0 + 2, and p = 61 gives block 3.
		/// </summary>
		public byte NextCodeword()
		{
			if (this.position < this.DataCodewordCount) {
				int block = this.position % this.Blocks.Length;
				int index = this.position / this.Blocks.Length;
				if (index >= this.Blocks[0].Data.Length) {
					block += this.firstGroupBlocks;
				}
				this.position++;
				return this.Blocks[block].Data[index];
			}
			if (this.position < this.DataCodewordCount + this.ExtraCodewords) {
				int eccBlock = (this.position - this.DataCodewordCount) % this.Blocks.Length;
				int eccIndex = (this.position - this.DataCodewordCount) / this.Blocks.Length;
				this.position++;
				return this.Blocks[eccBlock].Ecc[eccIndex];
			}
			return 0;
		}

		public int Version;

		public ErrorCorrectedBlock[] Blocks;

		public int DataCodewordCount;

		public int ExtraCodewords;

		private byte[] codewords;

		private int position;

		private int firstGroupBlocks;
	}

	/// <summary>
	/// Walks two-column strips from the right edge, alternating between the right and left cell and
	/// moving up, then down, strip by strip.
	/// </summary>
	private class ModuleWalker
	{
		public ModuleWalker(int width, byte[] matrix)
		{
			this.size = width;
			this.matrix = matrix;
			this.column = (width - 1);
			this.row = (width - 1);
			this.direction = -1;
		}

		[IndexerName("Cell")]
		public byte this[int pos] {
			get {
				return this.matrix[pos];
			}
			set {
				this.matrix[pos] = value;
			}
		}

		/// <summary>
		/// The first call returns the bottom-right cell; after that, the steps alternate between
		/// moving one column left and moving back right while advancing one row along direction.
		/// </summary>
		public int NextModulePosition()
		{
			if (!this.started) {
				this.started = true;
				return this.row * this.size + this.column;
			}
			if (this.advanceRow) {
				this.column++;
				this.row += this.direction;
			} else {
				this.column--;
			}
			this.advanceRow = !this.advanceRow;
			// Crossing the top or bottom edge moves two columns left and reverses direction.
			// Landing on column 6 shifts one more column left and sets row to 9 on the upward
			// turn, or moves it 8 rows up on the downward turn.
			if (this.direction < 0) {
				if (this.row < 0) {
					this.row = 0;
					this.column -= 2;
					this.direction = 1;
					if (this.column == 6) {
						this.column--;
						this.row = 9;
					}
				}
			} else if (this.row == this.size) {
				this.row = this.size - 1;
				this.column -= 2;
				this.direction = -1;
				if (this.column == 6) {
					this.column--;
					this.row -= 8;
				}
			}
			// Running off the left edge throws, so codeword and remainder counts must not exceed
			// the free cells.
			if (this.column < 0 || this.row < 0) {
				throw new BarcodeException(StringDecoder.DecodeString("", 63496));
			}
			// Reserved cells are skipped by recursing until a free cell is found.
			if ((this.matrix[this.row * this.size + this.column] & 128) != 0) {
				return this.NextModulePosition();
			}
			return this.row * this.size + this.column;
		}

		private int size;

		private byte[] matrix;

		private int column;

		private int row;

		private int direction;

		private bool advanceRow;

		private bool started;
	}
}
