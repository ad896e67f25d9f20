internal partial class JpegStream : BaseStreamFilter {
	/// <summary>
	/// Maps a position in zigzag order to its row-major index in an 8x8 block, so index 0 is the DC
	/// coefficient and, for example, zigzag index 2 lands at natural index 8 (row 1, column 0).
	/// </summary>
	private static readonly byte[] ZigZag;
	/// <summary>
	/// The IDCT constants are sines and cosines scaled by 4096 (12-bit fixed point); for example,
	/// cos(pi/16) times 4096 is about 4017.
	/// </summary>
	private const int Cos1 = 4017;
	private const int Sin1 = 799;
	private const int Cos3 = 3406;
	private const int Sin3 = 2276;
	private const int Cos6 = 1567;
	private const int Sin6 = 3784;
	private const int Sqrt2 = 5793;
	private const int HalfSqrt2 = 2896;
	/// <summary>
	/// YCbCr-to-RGB factors scaled by 65536, so 91881 is about 1.402 and 116130 about 1.772;
	/// DecodeMcuRow adds 32768 before the shift by 16 to round.
	/// </summary>
	private const int CrToRed = 91881;
	private const int CbToGreen = -22553;
	private const int CrToGreen = -46802;
	private const int CbToBlue = 116130;
	private const int ClampOffset = 256;
	/// <summary>
	/// Holds 768 entries, read at 256 + v: v from -256 to -1 gives 0, 0 to 255 gives v, and 256 to
	/// 511 gives 255.
	/// </summary>
	private static readonly byte[] ClampTable;
	private readonly System.IO.Stream input;
	private bool isProgressive;
	private bool isInterleaved;
	private int width;
	private int height;
	private int mcuWidth;
	private int mcuHeight;
	private int paddedWidth;
	private int paddedHeight;
	private FrameComponent[] components;
	private ScanInfo scan;
	private int componentCount;
	/// <summary>
	/// Comes from options.Flags and may be overwritten by an Adobe segment; -1 means ReadHeaders
	/// picks a value, 0 leaves samples as decoded, and any other value converts them from YCbCr.
	/// </summary>
	private int colorTransform;
	private bool forceTransform;
	private int restartInterval;
	private short[,] quantTables;
	private int quantTableCount;
	private HuffmanTable[] dcTables;
	private HuffmanTable[] acTables;
	private int dcTableCount;
	private int acTableCount;
	/// <summary>
	/// Indexed by component and line within the current MCU row; each holds paddedWidth bytes and
	/// is filled only for baseline interleaved images.
	/// </summary>
	private byte[,][] lineBuffers;
	/// <summary>
	/// Whole padded planes, one per component, used for progressive or non-interleaved scans; a
	/// sample sits at row * paddedWidth + column.
	/// </summary>
	private int[][] componentPlanes;
	private int currentComponent;
	private int currentColumn;
	private int currentRow;
	private int bufferRow;
	/// <summary>
	/// Counts down the MCUs left before the next restart marker; ResetDecoder reloads it from
	/// restartInterval.
	/// </summary>
	private int restartsLeft;
	/// <summary>
	/// Cycles through the restart marker codes 208 to 215 and wraps back to 208.
	/// </summary>
	private int expectedRestartMarker;
	/// <summary>
	/// Number of further blocks in the current band that are still covered by an end-of-band run in
	/// progressive decoding.
	/// </summary>
	private int eobRun;
	/// <summary>
	/// Holds the current entropy-coded byte; bitsLeft says how many of its low bits have not yet
	/// been consumed, taken most significant first.
	/// </summary>
	private int bitBuffer;
	private int bitsLeft;
	/// <summary>
	/// Parses all headers before returning, so a progressive or non-interleaved image is fully
	/// decoded here and a baseline one is ready to decode row by row on demand.
	/// </summary>
	internal JpegStream(System.IO.Stream stream, EncoderOptions options) {
		System.IO.Stream x = stream;
		input = x;
		colorTransform = options.Flags;
		this.mcuHeight = this.mcuWidth = 0;
		componentCount = 0;
		currentComponent = 0;
		this.currentColumn = this.currentRow = bufferRow = 0;
		scan = new ScanInfo();
		components = new FrameComponent[4];
		quantTables = new short[4, 64];
		dcTables = new HuffmanTable[4];
		acTables = new HuffmanTable[4];
		lineBuffers = new byte[4, 32][];
		componentPlanes = new int[4][];
		for(int o = 0; o < 4; o++) {
			dcTables[o] = new HuffmanTable();
			acTables[o] = new HuffmanTable();
		}
		ReadHeaders();
	}
	/// <summary>
	/// Fills the buffer one sample at a time; a short count is returned only when ReadByte reports
	/// the end of the image.
	/// </summary>
	public override int Read(byte[] buffer, int offset, int count) {
		int i = 0;
		while(i < count) {
			int b = ReadByte();
			if(b == -1) {
				return i;
			}
			buffer[i + offset] = (byte)b;
			i++;
		}
		return count;
	}
	public override int ReadByte() {
		return ReadNextSample();
	}
	/// <summary>
	/// Yields samples pixel by pixel, with components interleaved within each pixel (for example R,
	/// G, B, R, G, B), and returns -1 once currentRow reaches height.
	/// </summary>
	private int ReadNextSample() {
		if(currentRow >= height) {
			return -1;
		}
		int b;
		// Plane-based images were fully decoded up front, so this path only indexes into the
		// planes and skips the padding columns beyond width.
		if(isProgressive || !isInterleaved) {
			b = componentPlanes[currentComponent][currentRow * paddedWidth + currentColumn];
			if(++currentComponent == componentCount) {
				currentComponent = 0;
				if(++currentColumn == width) {
					currentColumn = 0;
					currentRow++;
				}
			}
			return b;
		}
		// bufferRow starts at mcuHeight, so the first call decodes an MCU row, and each later call
		// does so once all mcuHeight buffered lines have been emitted; a decode failure ends the
		// stream.
		if(bufferRow >= mcuHeight) {
			if(!DecodeMcuRow()) {
				currentRow = height;
				return -1;
			}
			currentComponent = 0;
			currentColumn = 0;
			bufferRow = 0;
		}
		b = lineBuffers[currentComponent, bufferRow][currentColumn];
		if(++currentComponent == componentCount) {
			currentComponent = 0;
			if(++currentColumn == width) {
				currentColumn = 0;
				currentRow++;
				bufferRow++;
				// After the last image row, one marker is read to consume the end-of-image marker;
				// its result is not checked.
				if(currentRow == height) {
					ReadEndMarker();
				}
			}
		}
		return b;
	}
	/// <summary>
	/// Decodes one horizontal strip of MCUs into lineBuffers, upsampling subsampled components to
	/// full MCU resolution, then converts colour in place for each MCU.
	/// </summary>
	private unsafe bool DecodeMcuRow() {
		int* block = stackalloc int[64];
		byte* pixels = stackalloc byte[64];
		int column = 0;
		while(column < width) {
			// With a restart interval, the next marker must be exactly the expected restart marker
			// before the MCU is decoded; predictors, the bit reader and the countdown are then
			// reset.
			if(restartInterval > 0 && restartsLeft == 0) {
				int marker = ReadMarker();
				if(marker != expectedRestartMarker) {
					return false;
				}
				if(++expectedRestartMarker == 216) {
					expectedRestartMarker = 208;
				}
				ResetDecoder();
			}
			for(int c = 0; c < componentCount; c++) {
				int horizontal = components[c].HorizontalSampling;
				int vertical = components[c].VerticalSampling;
				// stepX and stepY are the pixel span of one block of this component, and scaleX
				// and scaleY are its upsampling factors; for example, with mcuWidth 16, a
				// component with horizontal factor 1 has stepX 16 and scaleX 2, so one block is
				// stretched across the MCU.
				int stepX = mcuWidth / horizontal;
				int stepY = mcuHeight / vertical;
				int scaleX = stepX / 8;
				int scaleY = stepY / 8;
				for(int blockY = 0; blockY < mcuHeight; blockY += stepY) {
					for(int blockX = 0; blockX < mcuWidth; blockX += stepX) {
						// Components is an array of structs, so the predictor field is pinned in
						// place and updated through the pointer.
						fixed(int* predictor = &components[c].DcPredictor) {
							if(!DecodeBaselineBlock(dcTables[scan.DcTableIndices[c]], acTables[scan.AcTableIndices[c]], predictor, block)) {
								return false;
							}
						}
						fixed(short* quant = &quantTables[components[c].QuantTableIndex, 0]) {
							DequantizeAndTransform(quant, block, pixels);
						}
						// A scale of 1 by 1 copies the 8x8 pixels directly, 2 by 2 writes each
						// pixel into a 2x2 square, and any other pair falls through to the general
						// nested loop.
						if(scaleX == 1 && scaleY == 1) {
							int line = 0;
							int src = 0;
							while(line < 8) {
								fixed(byte* target = &lineBuffers[c, blockY + line][column + blockX]) {
									target[0] = pixels[src];
									target[1] = pixels[src + 1];
									target[2] = pixels[src + 2];
									target[3] = pixels[src + 3];
									target[4] = pixels[src + 4];
									target[5] = pixels[src + 5];
									target[6] = pixels[src + 6];
									target[7] = pixels[src + 7];
								}
								line++;
								src += 8;
							}
						} else if(scaleX == 2 && scaleY == 2) {
							int line = 0;
							int src = 0;
							// line advances by 2 for each source row, so the 8 rows of pixels fill
							// 16 output lines, each 16 pixels wide.
							while(line < 16) {
								fixed(byte* upper = &lineBuffers[c, blockY + line][column + blockX], lower = &lineBuffers[c, blockY + line + 1][column + blockX]) {
									lower[1] = lower[0] = upper[1] = upper[0] = pixels[src];
									lower[3] = lower[2] = upper[3] = upper[2] = pixels[src + 1];
									lower[5] = lower[4] = upper[5] = upper[4] = pixels[src + 2];
									lower[7] = lower[6] = upper[7] = upper[6] = pixels[src + 3];
									lower[9] = lower[8] = upper[9] = upper[8] = pixels[src + 4];
									lower[11] = lower[10] = upper[11] = upper[10] = pixels[src + 5];
									lower[13] = lower[12] = upper[13] = upper[12] = pixels[src + 6];
									lower[15] = lower[14] = upper[15] = upper[14] = pixels[src + 7];
								}
								line += 2;
								src += 8;
							}
						} else {
							int src = 0;
							int line = 0;
							int lineOffset = 0;
							while(line < 8) {
								int pixel = 0;
								int pixelOffset = 0;
								while(pixel < 8) {
									for(int dy = 0; dy < scaleY; dy++) {
										for(int dx = 0; dx < scaleX; dx++) {
											lineBuffers[c, blockY + lineOffset + dy][column + blockX + pixelOffset + dx] = pixels[src];
										}
									}
									src++;
									pixel++;
									pixelOffset += scaleX;
								}
								line++;
								lineOffset += scaleY;
							}
						}
					}
				}
			}
			// One MCU is complete, so the restart countdown drops by one whether or not restarts
			// are in use.
			restartsLeft--;
			if(colorTransform != 0) {
				// The standard YCbCr inverse uses fixed point; for example, Y 100 with Cr 138 (cr
				// 10) gives red (100*65536 + 918810 + 32768) >> 16 = 114, and ClampTable keeps
				// results in 0..255.
				if(componentCount == 3) {
					for(int row = 0; row < mcuHeight; row++) {
						for(int col = 0; col < mcuWidth; col++) {
							int luma = lineBuffers[0, row][column + col];
							int cb = lineBuffers[1, row][column + col] - 128;
							int cr = lineBuffers[2, row][column + col] - 128;
							int red = (luma << 16) + 91881 * cr + 32768 >> 16;
							lineBuffers[0, row][column + col] = ClampTable[256 + red];
							int green = (luma << 16) + -22553 * cb + -46802 * cr + 32768 >> 16;
							lineBuffers[1, row][column + col] = ClampTable[256 + green];
							int blue = (luma << 16) + 116130 * cb + 32768 >> 16;
							lineBuffers[2, row][column + col] = ClampTable[256 + blue];
						}
					}
				} else if(componentCount == 4) {
					for(int row = 0; row < mcuHeight; row++) {
						for(int col = 0; col < mcuWidth; col++) {
							int luma = lineBuffers[0, row][column + col];
							int cb = lineBuffers[1, row][column + col] - 128;
							int cr = lineBuffers[2, row][column + col] - 128;
							int red = (luma << 16) + 91881 * cr + 32768 >> 16;
							lineBuffers[0, row][column + col] = (byte)(255 - ClampTable[256 + red]);
							int green = (luma << 16) + -22553 * cb + -46802 * cr + 32768 >> 16;
							lineBuffers[1, row][column + col] = (byte)(255 - ClampTable[256 + green]);
							int blue = (luma << 16) + 116130 * cb + 32768 >> 16;
							lineBuffers[2, row][column + col] = (byte)(255 - ClampTable[256 + blue]);
						}
					}
				}
			}
			column += mcuWidth;
		}
		return true;
	}
	/// <summary>
	/// Resets the frame state, reads markers up to the first scan, derives the MCU size, and then
	/// either decodes all scans into planes or sets up line buffers for lazy baseline decoding.
	/// </summary>
	private void ReadHeaders() {
		this.isProgressive = (isInterleaved = false);
		this.height = (this.width = 0);
		componentCount = 0;
		quantTableCount = 0;
		dcTableCount = 0;
		acTableCount = 0;
		forceTransform = false;
		restartInterval = 0;
		// A header failure sets currentRow to height, so the first read returns -1.
		if(!ReadMarkers()) {
			currentRow = height;
			return;
		}
		if(componentCount == 1) {
			components[0].VerticalSampling = (components[0].HorizontalSampling = 1);
		}
		// The MCU size is 8 times the largest sampling factor on each axis; for example, factors
		// 2x2, 1x1 and 1x1 give a 16x16 MCU.
		mcuWidth = components[0].HorizontalSampling;
		mcuHeight = components[0].VerticalSampling;
		for(int j = 1; j < componentCount; j++) {
			if(components[j].HorizontalSampling > mcuWidth) {
				mcuWidth = components[j].HorizontalSampling;
			}
			if(components[j].VerticalSampling > mcuHeight) {
				mcuHeight = components[j].VerticalSampling;
			}
		}
		mcuWidth *= 8;
		mcuHeight *= 8;
		// When automatic, a three-component image is converted unless its component IDs are
		// exactly 82, 71 and 66; every other component count gets no transform.
		if(colorTransform == -1) {
			if(componentCount == 3) {
				if(forceTransform) {
					colorTransform = 1;
				} else if(components[0].Id == 82 && components[1].Id == 71 && components[2].Id == 66) {
					colorTransform = 0;
				} else {
					colorTransform = 1;
				}
			} else {
				colorTransform = 0;
			}
		}
		if(isProgressive || !isInterleaved) {
			// Rounds up to whole MCUs; for example, width 100 with mcuWidth 16 gives 112.
			paddedWidth = (width + mcuWidth - 1) / mcuWidth * mcuWidth;
			paddedHeight = (height + mcuHeight - 1) / mcuHeight * mcuHeight;
			// Rejects a zero or negative padded size, and any padded width whose square times four
			// would exceed int.MaxValue, before allocating planes.
			if(paddedWidth <= 0 || paddedHeight <= 0 || paddedWidth > 2147483647 / paddedWidth / 4) {
				currentRow = height;
				return;
			}
			for(int k = 0; k < componentCount; k++) {
				componentPlanes[k] = new int[paddedWidth * paddedHeight];
			}
			// Each scan needs a fresh restart sequence and bit state; ReadMarkers returns false at
			// the end-of-image marker or on error, which ends the loop.
			do {
				expectedRestartMarker = 208;
				ResetDecoder();
				DecodeProgressiveScan();
			} while(ReadMarkers());
			CompleteProgressiveDecoding();
			currentComponent = 0;
			currentColumn = 0;
			currentRow = 0;
			return;
		}
		for(int l = 0; l < componentCount; l++) {
			// Each component's factor must divide the largest one so the scale is a whole number;
			// for example, factors 3 and 2 give 3 % 2 = 1, and the image is rejected.
			if(mcuWidth / 8 % components[l].HorizontalSampling != 0 || mcuHeight / 8 % components[l].VerticalSampling != 0) {
				currentRow = height;
				return;
			}
		}
		paddedWidth = (width + mcuWidth - 1) / mcuWidth * mcuWidth;
		for(int l = 0; l < componentCount; l++) {
			for(int m = 0; m < mcuHeight; m++) {
				lineBuffers[l, m] = new byte[paddedWidth];
			}
		}
		currentComponent = 0;
		currentColumn = 0;
		currentRow = 0;
		// Setting bufferRow to mcuHeight makes the first ReadNextSample call decode the first MCU
		// row.
		bufferRow = mcuHeight;
		expectedRestartMarker = 208;
		ResetDecoder();
	}
	/// <summary>
	/// Decodes one sequential block into zigzag-free natural order: the DC difference is added to
	/// the predictor and stored at index 0, then the AC run/size symbols fill the rest. It returns
	/// false when the bit reader or the Huffman decoder fails.
	/// </summary>
	private unsafe bool DecodeBaselineBlock(HuffmanTable dcTable, HuffmanTable acTable, int* predictor, int* block) {
		int size = DecodeHuffman(dcTable);
		if(size == 9999) {
			return false;
		}
		int value;
		if(size > 0) {
			value = ReceiveExtend(size);
			if(value == 9999) {
				return false;
			}
		} else {
			value = 0;
		}
		*block = (*predictor += value);
		// ZigZag is a permutation of 0 to 63, so this clears every AC position before the
		// run-length symbols fill the nonzero ones.
		for(int j = 1; j < 64; j++) {
			block[ZigZag[j]] = 0;
		}
		int index = 1;
		while(index < 64) {
			int skip = 0;
			int symbol;
			// Symbol 240 stands for a run of 16 zeros; up to three of them are folded into skip
			// before a real symbol is handled.
			while((symbol = DecodeHuffman(acTable)) == 240 && skip < 48) {
				skip += 16;
			}
			if(symbol == 9999) {
				return false;
			}
			// Symbol 0 is end-of-block, so the remaining coefficients stay zero.
			if(symbol == 0) {
				break;
			}
			// The high nibble is the zero run and the low nibble the bit size; for example, 0x23
			// skips 2 zeros and reads a 3-bit value.
			skip += (symbol >> 4 & 15);
			size = (symbol & 15);
			value = ReceiveExtend(size);
			if(value == 9999) {
				return false;
			}
			index += skip;
			if(index < 64) {
				int position = ZigZag[index++];
				block[position] = value;
			}
		}
		return true;
	}
	/// <summary>
	/// Decodes one progressive block for the current spectral band, adding shifted DC, new AC
	/// values and one-bit refinements into block, which keeps its contents across scans.
	/// </summary>
	private unsafe bool DecodeProgressiveBlock(HuffmanTable dcTable, HuffmanTable acTable, int* predictor, int* block) {
		int index = scan.SpectralStart;
		int bit;
		int position;
		if(index == 0) {
			// A first DC scan adds the predicted difference shifted by SuccessiveLow; a later DC
			// scan adds only one more bit at that position.
			if(scan.SuccessiveHigh == 0) {
				int size;
				if((size = DecodeHuffman(dcTable)) == 9999) {
					return false;
				}
				int value;
				if(size > 0) {
					if((value = ReceiveExtend(size)) == 9999) {
						return false;
					}
				} else {
					value = 0;
				}
				*block += (*predictor += value) << scan.SuccessiveLow;
			} else {
				if((bit = ReadBit()) == -1) {
					return false;
				}
				*block += bit << scan.SuccessiveLow;
			}
			index++;
		}
		if(scan.SpectralEnd == 0) {
			return true;
		}
		// Inside an end-of-band run, no symbols are read for this block; each coefficient that is
		// already nonzero only receives a correction bit.
		if(eobRun > 0) {
			while(index <= scan.SpectralEnd) {
				position = ZigZag[index++];
				if(block[position] != 0) {
					if((bit = ReadBit()) == -1) {
						return false;
					}
					if(bit != 0) {
						block[position] += 1 << scan.SuccessiveLow;
					}
				}
			}
			eobRun--;
			return true;
		}
		while(index <= scan.SpectralEnd) {
			int symbol;
			if((symbol = DecodeHuffman(acTable)) == 9999) {
				return false;
			}
			if(symbol == 240) {
				int zeros = 0;
				while(zeros < 16 && index <= scan.SpectralEnd) {
					position = ZigZag[index++];
					if(block[position] == 0) {
						zeros++;
					} else {
						if((bit = ReadBit()) == -1) {
							return false;
						}
						if(bit != 0) {
							block[position] += 1 << scan.SuccessiveLow;
						}
					}
				}
				continue;
			}
			// The end-of-band symbol's high nibble r gives the run length as 2^r plus r extra
			// bits; for example, 0x20 followed by bits 01 gives 5 blocks, this one included.
			if((symbol & 15) == 0) {
				int runBits = symbol >> 4;
				eobRun = 0;
				for(int n = 0; n < runBits; n++) {
					if((bit = ReadBit()) == -1) {
						return false;
					}
					eobRun = eobRun << 1 | bit;
				}
				eobRun += 1 << runBits;
				while(index <= scan.SpectralEnd) {
					position = ZigZag[index++];
					if(block[position] != 0) {
						if((bit = ReadBit()) == -1) {
							return false;
						}
						if(bit != 0) {
							block[position] += 1 << scan.SuccessiveLow;
						}
					}
				}
				eobRun--;
				return true;
			}
			{
				// Steps over run zero coefficients, reading a refinement bit for each nonzero one
				// passed, then stores the new value at the landing position.
				int run = symbol >> 4 & 15;
				int size = symbol & 15;
				int value;
				if((value = ReceiveExtend(size)) == 9999) {
					return false;
				}
				position = 0;
				for(int n = 0; n <= run && index <= scan.SpectralEnd; n++) {
					position = ZigZag[index++];
					while(block[position] != 0 && index <= scan.SpectralEnd) {
						if((bit = ReadBit()) == -1) {
							return false;
						}
						if(bit != 0) {
							block[position] += 1 << scan.SuccessiveLow;
						}
						position = ZigZag[index++];
					}
				}
				block[position] = value << scan.SuccessiveLow;
			}
		}
		return true;
	}
	/// <summary>
	/// Multiplies each coefficient by its quantizer, runs an integer 8x8 inverse DCT in place
	/// (rows, then columns, with a shortcut when only the first entry is nonzero), and writes
	/// level-shifted, clamped bytes to pixels.
	/// </summary>
	private unsafe void DequantizeAndTransform(short* quant, int* block, byte* pixels) {
		for(int j = 0; j < 64; j++) {
			int* ptr = block + j;
			*ptr *= quant[j];
		}
		for(int j = 0; j < 64; j += 8) {
			int* row = block + j;
			if(row[1] == 0 && row[2] == 0 && row[3] == 0 && row[4] == 0 && row[5] == 0 && row[6] == 0 && row[7] == 0) {
				// A DC-only row becomes eight equal values; for example, a dequantized DC of 80
				// gives (5793*80 + 512) >> 10 = 453 for the whole row.
				int t = 5793 * *row + 512 >> 10;
				*row = t;
				row[1] = t;
				row[2] = t;
				row[3] = t;
				row[4] = t;
				row[5] = t;
				row[6] = t;
				row[7] = t;
			} else {
				int s0 = 5793 * *row + 128 >> 8;
				int s1 = 5793 * row[4] + 128 >> 8;
				int s2 = row[2];
				int s3 = row[6];
				int s4 = 2896 * (row[1] - row[7]) + 128 >> 8;
				int s5 = 2896 * (row[1] + row[7]) + 128 >> 8;
				int s6 = row[3] << 4;
				int s7 = row[5] << 4;
				// Each butterfly halves with rounding, so the row output has the same scale as the
				// shortcut path.
				int t = s0 - s1 + 1 >> 1;
				s0 = (s0 + s1 + 1 >> 1);
				s1 = t;
				t = (s2 * 3784 + s3 * 1567 + 128 >> 8);
				s2 = (s2 * 1567 - s3 * 3784 + 128 >> 8);
				s3 = t;
				t = s4 - s7 + 1 >> 1;
				s4 = (s4 + s7 + 1 >> 1);
				s7 = t;
				t = (s5 + s6 + 1 >> 1);
				s6 = (s5 - s6 + 1 >> 1);
				s5 = t;
				t = (s0 - s3 + 1 >> 1);
				s0 = (s0 + s3 + 1 >> 1);
				s3 = t;
				t = (s1 - s2 + 1 >> 1);
				s1 = (s1 + s2 + 1 >> 1);
				s2 = t;
				t = (s4 * 2276 + s5 * 3406 + 2048 >> 12);
				s4 = (s4 * 3406 - s5 * 2276 + 2048 >> 12);
				s5 = t;
				t = (s6 * 799 + s7 * 4017 + 2048 >> 12);
				s6 = (s6 * 4017 - s7 * 799 + 2048 >> 12);
				s7 = t;
				*row = s0 + s5;
				row[7] = s0 - s5;
				row[1] = s1 + s7;
				row[6] = s1 - s7;
				row[2] = s2 + s6;
				row[5] = s2 - s6;
				row[3] = s3 + s4;
				row[4] = s3 - s4;
			}
		}
		for(int j = 0; j < 8; j++) {
			int* col = block + j;
			if(col[8] == 0 && col[16] == 0 && col[24] == 0 && col[32] == 0 && col[40] == 0 && col[48] == 0 && col[56] == 0) {
				// Continuing the DC-only example, 453 gives (5793*453 + 8192) >> 14 = 160 for the
				// whole column.
				int t = (5793 * block[j] + 8192 >> 14);
				*col = t;
				col[8] = t;
				col[16] = t;
				col[24] = t;
				col[32] = t;
				col[40] = t;
				col[48] = t;
				col[56] = t;
			} else {
				int s0 = (5793 * *col + 2048 >> 12);
				int s1 = 5793 * col[32] + 2048 >> 12;
				int s2 = col[16];
				int s3 = col[48];
				int s4 = 2896 * (col[8] - col[56]) + 2048 >> 12;
				int s5 = 2896 * (col[8] + col[56]) + 2048 >> 12;
				int s6 = col[24];
				int s7 = col[40];
				int t = s0 - s1 + 1 >> 1;
				s0 = (s0 + s1 + 1 >> 1);
				s1 = t;
				t = (s2 * 3784 + s3 * 1567 + 2048 >> 12);
				s2 = (s2 * 1567 - s3 * 3784 + 2048 >> 12);
				s3 = t;
				t = s4 - s7 + 1 >> 1;
				s4 = (s4 + s7 + 1 >> 1);
				s7 = t;
				t = (s5 + s6 + 1 >> 1);
				s6 = (s5 - s6 + 1 >> 1);
				s5 = t;
				t = (s0 - s3 + 1 >> 1);
				s0 = (s0 + s3 + 1 >> 1);
				s3 = t;
				t = (s1 - s2 + 1 >> 1);
				s1 = (s1 + s2 + 1 >> 1);
				s2 = t;
				t = (s4 * 2276 + s5 * 3406 + 2048 >> 12);
				s4 = (s4 * 3406 - s5 * 2276 + 2048 >> 12);
				s5 = t;
				t = (s6 * 799 + s7 * 4017 + 2048 >> 12);
				s6 = (s6 * 4017 - s7 * 799 + 2048 >> 12);
				s7 = t;
				*col = s0 + s5;
				col[56] = s0 - s5;
				col[8] = s1 + s7;
				col[48] = s1 - s7;
				col[16] = s2 + s6;
				col[40] = s2 - s6;
				col[24] = s3 + s4;
				col[32] = s3 - s4;
			}
		}
		for(int j = 0; j < 64; j++) {
			// Adds 8 and shifts by 4 to rescale, while the offset 384 (256 plus 128) undoes the
			// level shift; the example value 160 gives 10, and ClampTable[394] is 138, which is
			// 80/8 + 128.
			pixels[j] = ClampTable[384 + (block[j] + 8 >> 4)];
		}
	}
	/// <summary>
	/// Reads bits one at a time into a canonical code; at each length, a code between FirstCodes
	/// and FirstCodes plus CodeCounts indexes Values through ValueOffsets. It returns 9999 on a
	/// read failure, on a code below the first code, or after 16 bits.
	/// </summary>
	private int DecodeHuffman(HuffmanTable table) {
		short code = 0;
		int length = 0;
		do {
			int bit = ReadBit();
			if(bit == -1) {
				return 9999;
			}
			code = (short)((code << 1) + bit);
			length++;
			if(code < table.FirstCodes[length]) {
				break;
			}
			if(code - table.FirstCodes[length] < table.CodeCounts[length]) {
				code -= table.FirstCodes[length];
				return table.Values[table.ValueOffsets[length] + code];
			}
		} while(length < 16);
		return 9999;
	}
	/// <summary>
	/// Reads size raw bits and maps values below half the range to negatives; for example, size 3
	/// with bits 010 gives 2, which becomes 2 - 7 = -5. It returns 9999 on a read failure.
	/// </summary>
	private int ReceiveExtend(int size) {
		int value = 0;
		for(int j = 0; j < size; j++) {
			int bit = ReadBit();
			if(bit == -1) {
				return 9999;
			}
			value = ((value << 1) + bit);
		}
		if(value < 1 << size - 1) {
			value -= (1 << size) - 1;
		}
		return value;
	}
	/// <summary>
	/// Called at the start of each scan and after every restart marker; dropping bitsLeft to 0
	/// discards any partial byte.
	/// </summary>
	private void ResetDecoder() {
		for(int i = 0; i < componentCount; i++) {
			components[i].DcPredictor = 0;
		}
		eobRun = 0;
		this.bitsLeft = 0;
		restartsLeft = restartInterval;
	}
	/// <summary>
	/// When the buffer is empty, the next byte is loaded; a 255 followed by fill bytes and 0 counts
	/// as a literal 255, while any other byte after a 255 ends the bit stream with -1.
	/// </summary>
	private int ReadBit() {
		if(bitsLeft == 0) {
			int value = input.ReadByte();
			if(value == -1) {
				return -1;
			}
			if(value == 255) {
				int next;
				do {
					next = input.ReadByte();
				} while(next == 255);
				if(next != 0) {
					return -1;
				}
			}
			this.bitBuffer = value;
			this.bitsLeft = 8;
		}
		int result = bitBuffer >> bitsLeft - 1 & 1;
		bitsLeft--;
		return result;
	}
	/// <summary>
	/// Processes segments until a scan header is read (true) or the end-of-image marker, end of
	/// stream or an unsupported marker is met (false); the JPEG marker codes 192 to 238 select the
	/// parsers.
	/// </summary>
	private bool ReadMarkers() {
		bool scanFound = false;
		while(!scanFound) {
			int marker = ReadMarker();
			switch(marker) {
			case -1:
				return false;
			case 192:
			case 193:
				if(!ReadBaselineFrame()) {
					return false;
				}
				break;
			case 194:
				if(!ReadProgressiveFrame()) {
					return false;
				}
				break;
			case 196:
				if(!ReadHuffmanTables()) {
					return false;
				}
				break;
			case 216:
				break;
			case 217:
				return false;
			case 218:
				if(!ReadScanHeader()) {
					return false;
				}
				scanFound = true;
				break;
			case 219:
				if(!ReadQuantizationTables()) {
					return false;
				}
				break;
			case 221:
				if(!ReadRestartInterval()) {
					return false;
				}
				break;
			case 224:
				if(!ReadJfifSegment()) {
					return false;
				}
				break;
			case 238:
				if(!ReadAdobeSegment()) {
					return false;
				}
				break;
			default:
				// Markers from 224 upward that have no parser (application and comment segments)
				// are skipped by their length; any unknown lower marker fails.
				if(marker < 224) {
					return false;
				}
				int length = ReadWord() - 2;
				for(int i = 0; i < length; i++) {
					input.ReadByte();
				}
				break;
			}
		}
		return true;
	}
	/// <summary>
	/// The first word is the segment length and is ignored; precision must be 8, there must be 1 to
	/// 4 components, sampling factors must be 1 to 4, and quantizer indices 0 to 3.
	/// </summary>
	private bool ReadBaselineFrame() {
		ReadWord();
		int precision = input.ReadByte();
		height = ReadWord();
		width = ReadWord();
		componentCount = input.ReadByte();
		if(componentCount <= 0 || componentCount > 4) {
			componentCount = 0;
			return false;
		}
		if(precision != 8) {
			return false;
		}
		for(int i = 0; i < componentCount; i++) {
			components[i].Id = input.ReadByte();
			int sampling = input.ReadByte();
			components[i].HorizontalSampling = (sampling >> 4 & 15);
			components[i].VerticalSampling = (sampling & 15);
			components[i].QuantTableIndex = input.ReadByte();
			if(components[i].HorizontalSampling < 1 || components[i].HorizontalSampling > 4 || components[i].VerticalSampling < 1 || components[i].VerticalSampling > 4) {
				return false;
			}
			if(components[i].QuantTableIndex < 0 || components[i].QuantTableIndex > 3) {
				return false;
			}
		}
		isProgressive = false;
		return true;
	}
	/// <summary>
	/// Reads the same layout and limits as ReadBaselineFrame and only marks the frame as
	/// progressive.
	/// </summary>
	private bool ReadProgressiveFrame() {
		ReadWord();
		int precision = input.ReadByte();
		height = ReadWord();
		width = ReadWord();
		componentCount = input.ReadByte();
		if(componentCount <= 0 || componentCount > 4) {
			componentCount = 0;
			return false;
		}
		if(precision != 8) {
			return false;
		}
		for(int i = 0; i < componentCount; i++) {
			components[i].Id = input.ReadByte();
			int sampling = input.ReadByte();
			components[i].HorizontalSampling = (sampling >> 4 & 15);
			components[i].VerticalSampling = (sampling & 15);
			components[i].QuantTableIndex = input.ReadByte();
			if(components[i].HorizontalSampling < 1 || components[i].HorizontalSampling > 4 || components[i].VerticalSampling < 1 || components[i].VerticalSampling > 4) {
				return false;
			}
			if(components[i].QuantTableIndex < 0 || components[i].QuantTableIndex > 3) {
				return false;
			}
		}
		isProgressive = true;
		return true;
	}
	private bool ReadScanHeader() {
		// After the count byte, the length must be 2 bytes per component plus 3; for example, 3
		// components need a length field of 12, which leaves 9.
		int length = ReadWord() - 2;
		scan.ComponentCount = input.ReadByte();
		if(scan.ComponentCount <= 0 || scan.ComponentCount > 4) {
			scan.ComponentCount = 0;
			return false;
		}
		length--;
		if(length != 2 * scan.ComponentCount + 3) {
			return false;
		}
		// A scan counts as interleaved only when it covers every frame component; otherwise
		// ReadHeaders takes the plane-based path.
		isInterleaved = (scan.ComponentCount == componentCount);
		for(int i = 0; i < componentCount; i++) {
			scan.ComponentPresent[i] = false;
		}
		for(int i = 0; i < scan.ComponentCount; i++) {
			int id = input.ReadByte();
			int index = 0;
			// Tries the component at the same position first, then searches by ID; an unknown ID
			// rejects the scan.
			if(id == components[i].Id) {
				index = i;
			} else {
				index = 0;
				while(index < componentCount && id != components[index].Id) {
					index++;
				}
				if(index == componentCount) {
					return false;
				}
			}
			scan.ComponentPresent[index] = true;
			int tables = input.ReadByte();
			scan.DcTableIndices[index] = (tables >> 4 & 15);
			scan.AcTableIndices[index] = (tables & 15);
		}
		scan.SpectralStart = input.ReadByte();
		scan.SpectralEnd = input.ReadByte();
		// A negative start can only come from end of stream; the band must lie within 0 to 63 and
		// start no later than it ends.
		if(scan.SpectralStart < 0 || scan.SpectralEnd > 63 || scan.SpectralStart > scan.SpectralEnd) {
			return false;
		}
		int approximation = input.ReadByte();
		scan.SuccessiveHigh = (approximation >> 4 & 15);
		scan.SuccessiveLow = (approximation & 15);
		return true;
	}
	/// <summary>
	/// Each table is a descriptor byte plus 64 entries of one byte (precision 0) or two bytes
	/// (precision 1), 65 or 129 bytes in all; ZigZag stores them in natural order to match the
	/// dequantized block.
	/// </summary>
	private bool ReadQuantizationTables() {
		int length = ReadWord() - 2;
		while(length > 0) {
			int info = input.ReadByte();
			int precision = info >> 4 & 15;
			int table = info & 15;
			if(precision > 1 || table >= 4) {
				return false;
			}
			if(table == quantTableCount) {
				quantTableCount = table + 1;
			}
			for(int i = 0; i < 64; i++) {
				if(precision != 0) {
					quantTables[table, ZigZag[i]] = (short)ReadWord();
				} else {
					quantTables[table, ZigZag[i]] = (short)input.ReadByte();
				}
			}
			if(precision != 0) {
				length -= 129;
			} else {
				length -= 65;
			}
		}
		return true;
	}
	/// <summary>
	/// Bit 4 of the descriptor selects an AC table and the low nibble its slot; 16 count bytes
	/// follow, then the symbols for that table.
	/// </summary>
	private bool ReadHuffmanTables() {
		int length = ReadWord() - 2;
		while(length > 0) {
			int info = input.ReadByte();
			length--;
			if((info & 15) >= 4) {
				return false;
			}
			HuffmanTable table;
			if((info & 16) != 0) {
				info &= 15;
				if(info >= acTableCount) {
					acTableCount = info + 1;
				}
				table = acTables[info];
			} else {
				info &= 15;
				if(info >= dcTableCount) {
					dcTableCount = info + 1;
				}
				table = dcTables[info];
			}
			byte total = 0;
			short code = 0;
			// Builds canonical first codes; for example, counts 0 for length 1 and 1 for length 2
			// give FirstCodes[2] = 0 and then FirstCodes[3] = (0 + 1) << 1 = 2.
			for(int i = 1; i <= 16; i++) {
				int count = input.ReadByte();
				table.ValueOffsets[i] = total;
				table.FirstCodes[i] = code;
				table.CodeCounts[i] = (short)count;
				total += (byte)count;
				code = (short)(code + count << 1);
			}
			length -= 16;
			for(int i = 0; i < total; i++) {
				table.Values[i] = (byte)input.ReadByte();
			}
			length -= total;
		}
		return true;
	}
	/// <summary>
	/// The segment length must be exactly 4, and a value of 0 leaves restarts disabled in
	/// DecodeMcuRow.
	/// </summary>
	private bool ReadRestartInterval() {
		int length = ReadWord();
		if(length != 4) {
			return false;
		}
		restartInterval = ReadWord();
		return true;
	}
	private bool ReadJfifSegment() {
		int length = ReadWord() - 2;
		// Only segments with at least 5 bytes are checked against the expected identifier; any
		// remaining bytes are skipped, and end of stream fails.
		if(length >= 5) {
			byte[] array = new byte[5];
			if(input.Read(array, 0, 5) != 5) {
				return false;
			}
			if(System.Text.Encoding.ASCII.GetString(array, 0, 5) != StringLookup.agku("", 62023)) {
				return false;
			}
			length -= 5;
		}
		for(; length > 0; length--) {
			if(input.ReadByte() == -1) {
				return false;
			}
		}
		return true;
	}
	/// <summary>
	/// The length word counts itself plus the 12 fixed bytes read here; only the first 5 are
	/// compared, byte 11 becomes colorTransform, and the rest of the segment is skipped.
	/// </summary>
	private bool ReadAdobeSegment() {
		int length = ReadWord();
		if(length < 14) {
			return false;
		}
		byte[] array = new byte[12];
		if(input.Read(array, 0, 12) != 12) {
			return false;
		}
		if(System.Text.Encoding.ASCII.GetString(array, 0, 5) != StringLookup.agku("", 60320)) {
			return false;
		}
		colorTransform = array[11];
		for(int i = 14; i < length; i++) {
			if(input.ReadByte() == -1) {
				return false;
			}
		}
		return true;
	}
	private bool ReadEndMarker() {
		int marker = ReadMarker();
		return marker == 217;
	}
	/// <summary>
	/// Skips to a 255 byte and past any fill 255s; a following 0 is stuffing, so the search goes
	/// on, and -1 comes back at end of stream.
	/// </summary>
	private int ReadMarker() {
		int value;
		while(true) {
			do {
				value = input.ReadByte();
			} while(value != 255 && value != -1);
			do {
				value = input.ReadByte();
			} while(value == 255);
			if(value != 0) {
				return value;
			}
		}
	}
	/// <summary>
	/// Reads a big-endian 16-bit value, or -1 if either byte is missing.
	/// </summary>
	private int ReadWord() {
		int high = input.ReadByte();
		if(high == -1) {
			return -1;
		}
		int low = input.ReadByte();
		if(low == -1) {
			return -1;
		}
		return (high << 8) + low;
	}
	static JpegStream() {
		ZigZag = new byte[]{
			0, 
			1, 
			8, 
			16, 
			9, 
			2, 
			3, 
			10, 
			17, 
			24, 
			32, 
			25, 
			18, 
			11, 
			4, 
			5, 
			12, 
			19, 
			26, 
			33, 
			40, 
			48, 
			41, 
			34, 
			27, 
			20, 
			13, 
			6, 
			7, 
			14, 
			21, 
			28, 
			35, 
			42, 
			49, 
			56, 
			57, 
			50, 
			43, 
			36, 
			29, 
			22, 
			15, 
			23, 
			30, 
			37, 
			44, 
			51, 
			58, 
			59, 
			52, 
			45, 
			38, 
			31, 
			39, 
			46, 
			53, 
			60, 
			61, 
			54, 
			47, 
			55, 
			62, 
			63
		};
		ClampTable = new byte[768];
		int offset = -256;
		while(offset < 0) {
			ClampTable[256 + offset] = 0;
			offset++;
		}
		for(int i = 0; i < 256; i++) {
			ClampTable[256 + i] = (byte)i;
		}
		for(int i = 256; i < 512; i++) {
			ClampTable[256 + i] = 255;
		}
	}
	private class ScanInfo {
		public int ComponentCount;
		public bool[] ComponentPresent = new bool[4];
		public int[] DcTableIndices = new int[4];
		public int[] AcTableIndices = new int[4];
		public int SpectralStart;
		public int SpectralEnd;
		public int SuccessiveHigh;
		public int SuccessiveLow;
		public ScanInfo() {
		}
	}
	/// <summary>
	/// The arrays indexed by code length use entries 1 to 16; entry 0 is unused.
	/// </summary>
	private class HuffmanTable {
		public byte[] ValueOffsets = new byte[17];
		public short[] FirstCodes = new short[17];
		public short[] CodeCounts = new short[17];
		public byte[] Values = new byte[256];
		public HuffmanTable() {
		}
	}
	private struct FrameComponent {
		public int Id;
		public int HorizontalSampling;
		public int VerticalSampling;
		public int QuantTableIndex;
		public int DcPredictor;
	}
}
