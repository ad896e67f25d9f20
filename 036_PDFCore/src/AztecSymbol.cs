/*
 * Holds one Aztec symbol's decoded mode information and the module matrix its data is sampled
 * into. CreateFull and CreateCompact read the corner orientation and mode message from a sampled
 * core. They error-correct the message and pass the decoded message length, layer count and raw
 * value to the private constructor, which looks up size, word size and bit capacity for the kind.
 * IsGridCell and GetRegionAt map module coordinates to grid lines and regions.
 */
using System;
using System.Text;

internal class AztecSymbol
{
	public readonly int Size;
	public readonly int MessageLength;
	public readonly int Payload;
	public readonly int BitCapacity;
	public readonly int WordSize;
	public readonly int LayerIndex;
	public readonly AztecKind Type;
	public readonly CurveMapper[][] Regions;
	public readonly GridPoint[][] Anchors;
	public readonly bool[][] Modules;
	public float Scale;

	private AztecSymbol(AztecKind thisType, int data, int groups, int numSymbols, float numDecodedErrors) {
		this.MessageLength = data;
		this.Payload = numSymbols;
		this.LayerIndex = groups;
		this.Type = thisType;

		// A Rune matches neither case, so Size stays 0 and Modules is empty.
		int size;
		switch (this.Type) {
			case AztecKind.Full:
				this.WordSize = AztecTables.FullWordSizes[this.LayerIndex];
				this.BitCapacity = AztecTables.FullBitCounts[this.LayerIndex];
				this.Size = AztecTables.FullSizes[this.LayerIndex];
				size = AztecTables.FullRegionCounts[this.LayerIndex];
				break;
			case AztecKind.Compact:
				this.WordSize = AztecTables.CompactWordSizes[this.LayerIndex];
				this.BitCapacity = AztecTables.CompactBitCounts[this.LayerIndex];
				this.Size = AztecTables.CompactSizes[this.LayerIndex];
				size = 1;
				break;
			default:
				size = 1;
				break;
		}

		this.Regions = new CurveMapper[size][];
		this.Anchors = new GridPoint[size][];
		for (var i = 0; i < size; i++) {
			this.Regions[i] = new CurveMapper[size];
			this.Anchors[i] = new GridPoint[size];
		}

		this.Modules = new bool[this.Size][];
		for (var i = 0; i < this.Size; i++) {
			this.Modules[i] = new bool[this.Size];
		}
	}

	public bool IsGridCell(GridPoint pos) {
		if (this.Type != AztecKind.Full) {
			return false;
		}
		// Grid lines lie every 16 modules from the center; for Size 37, whose center is 18,
		// columns 2, 18 and 34 count.
		return (pos.X - this.Size / 2) % 16 == 0
				|| (pos.Y - this.Size / 2) % 16 == 0;
	}

	/// <summary>
	/// With 3 regions (center 1), indices 0 and 1 both give offset 0 and index 2 gives 16.
	/// </summary>
	public GridPoint ToRegionOffset(int A, int B) {
		GridPoint offset = new GridPoint(0, 0);
		int center = this.Regions.Length / 2;
		if (A < center) {
			A++;
		}
		if (B < center) {
			B++;
		}
		offset.X += (A - center) * 16;
		offset.Y += (B - center) * 16;
		return offset;
	}

	public CurveMapper GetRegionAt(int x, int y) {
		var size = this.Regions.Length;
		if (size == 1) {
			return this.Regions[0][0];
		}
		var center = this.Size / 2;
		int superX, superY;
		superX = x - center;
		// Negative offsets take an extra -1 because integer division truncates; for Size 37 with 3
		// regions, x=10 gives 0-1+1 = region 0 and x=36 gives region 2.
		superX = superX < 0 ? superX / 16 - 1 : superX / 16;
		superX += size / 2;
		if (superX < 0) {
			superX = 0;
		}
		if (superX == this.Regions.Length) {
			superX--;
		}

		superY = y - center;
		superY = superY < 0 ? superY / 16 - 1 : superY / 16;
		superY += size / 2;
		if (superY < 0) {
			superY = 0;
		}
		if (superY == this.Regions.Length) {
			superY--;
		}

		return this.Regions[superY][superX];
	}

	public static AztecSymbol CreateCompact(bool[][] bits, AztecCandidate geometry) {
		AztecOrientation orientation = ReadOrientation(bits, 15);
		if (!orientation.IsValid) {
			return null;
		}
		orientation.Apply(geometry);
		int[] words = ReadModeWords(orientation, bits, 11, true);

		// Ten 4-bit words from 11 cells per side with the center skipped, six of them check words.
		BlockCorrector corrector = new BlockCorrector(words, 6, 4, AztecTables.Fields[4], 1);
		float correctionRate;

		corrector.Correct(out correctionRate);

		if (!corrector.Succeeded) {
			return null;
		}
		words = corrector.Words;
		// The four data words form 16 bits: the low 11 give message length minus one and the top 5
		// give layers minus one, so words 0,1,2,3 mean length 292 and 1 layer.
		ushort addressInfo = (ushort)(words[0] * 4096 + words[1] * 256 + words[2] * 16 + words[3]);
		int size = (addressInfo & 0x7ff) + 1;
		int groupsCount = (addressInfo >> 11) + 1;
		return new AztecSymbol(AztecKind.Full, size, groupsCount, addressInfo, correctionRate);
	}

	public static AztecSymbol CreateFull(bool[][] bits, AztecCandidate geometry) {
		AztecOrientation orientation = ReadOrientation(bits, 11);
		if (!orientation.IsValid) {
			return null;
		}
		int[] words = ReadModeWords(orientation, bits, 7, false);
		orientation.Apply(geometry);
		BlockCorrector corrector = new BlockCorrector(words, 5, 4, AztecTables.Fields[4], 1);
		float correctionRate;

		corrector.Correct(out correctionRate);
		if (!corrector.Succeeded) {
			// If correction fails, every word is XORed with 0xA and corrected again; success then
			// yields a Rune whose payload is the first two words.
			for (int i = 0; i < words.Length; i++) {
				words[i] ^= 0xA;
			}

			corrector = new BlockCorrector(words, 5, 4, AztecTables.Fields[4], 1);

			corrector.Correct(out correctionRate);

			if (!corrector.Succeeded) {
				return null;
			}
			byte runeByte = (byte)(words[0] * 16 + words[1]);
			return new AztecSymbol(AztecKind.Rune, 1, 0, runeByte, correctionRate);
		}
		words = corrector.Words;
		byte dataByte = (byte)(words[0] * 16 + words[1]);
		// Low 6 bits give message length minus one and the top 2 give layers minus one; words 5
		// and 3 make 0x53, so length 20 and 2 layers.
		int size = (dataByte & 0x3f) + 1;
		int numberGroups = (dataByte >> 6) + 1;
		return new AztecSymbol(AztecKind.Compact, size, numberGroups, dataByte, correctionRate);
	}

	/// <summary>
	/// Hands the three-module pattern at each of the four corners of the sample, with its corner
	/// position, to TryCorner.
	/// </summary>
	private static AztecOrientation ReadOrientation(bool[][] bits, int size) {
		AztecOrientation result = new AztecOrientation();
		result.TryCorner(new bool[] { bits[0][1], bits[0][0],
				bits[1][0] }, new GridPoint(0, 0));
		result.TryCorner(new bool[] { bits[size - 2][0],
				bits[size - 1][0], bits[size - 1][1] },
				new GridPoint(0, size - 1));
		result.TryCorner(new bool[] { bits[size - 1][size - 2],
				bits[size - 1][size - 1], bits[size - 2][size - 1] },
				new GridPoint(size - 1, size - 1));
		result.TryCorner(new bool[] { bits[1][size - 1], bits[0][size - 1],
				bits[0][size - 2] }, new GridPoint(size - 1, 0));
		return result;
	}

	private static int[] ReadModeWords(AztecOrientation corners, bool[][] bits, int size,
			bool skipCenter) {
		// Bits are stored from the end backward and packed four per word from the last word back,
		// lowest bit first, so the first module read becomes the high bit of word 0.
		int numBits = 4 * (size - (skipCenter ? 1 : 0));
		bool[] bitArray = new bool[numBits--];
		Direction step = corners.FirstDirection();
		GridPoint bitPosition = corners.Origin + step;
		for (var g = 0; g < 4; g++) {
			for (var i = 0; i < size; i++) {
				bitPosition += step;
				if (!skipCenter || i != size / 2) {
					bitArray[numBits--] = bits[bitPosition.Y][bitPosition.X];
				}
			}
			// After each side the walk jumps two cells past the corner, turns with NextDirection
			// and steps once onto the next side.
			bitPosition += 2 * step;
			step = corners.NextDirection(step);
			bitPosition += step;
		}
		int[] words = new int[bitArray.Length / 4];
		int bitIndex = 0;
		for (var n = words.Length - 1; n >= 0; n--) {
			for (var i = 0; i < 4; i++) {
				if (bitArray[bitIndex]) {
					words[n] |= 1 << i;
				}
				bitIndex++;
			}
		}
		return words;
	}
}
