/*
 * Encodes a numeric string into the width patterns of a DataBar symbol. InitializeEncoding parses
 * the digits and splits the number into two pairs, then splits each pair into an outer and an
 * inner group value. Each value becomes eight interleaved widths through the group tables, and two
 * check patterns are derived from weighted sums of those widths. The results are written to the
 * shared static pattern fields rather than returned, so a caller must run InitializeEncoding
 * before reading them, and each call overwrites the previous set. Validation, check characters and
 * text formatting are delegated to DataBarEncoder.
 */
using System;

/// <exclude />
internal class DataBarBaseSymbology : BarcodeSymbology {
	private const int PairDivisor = 4537077;
	private const int GroupDivisor = 1597;
	private const int PatternLength = 4;
	/// <summary>
	/// Each row covers the values from column 1 up to column 0. GetEvenPattern passes columns 2 and
	/// 4 with the quotient widths and columns 3 and 5 with the remainder widths, and divides by
	/// column 7.
	/// </summary>
	private static int[,] OuterGroupTable = new int[,] { { 160, 0, 12, 4, 8, 1, 161, 1 }, { 960, 161, 10, 6, 6, 3, 80, 10 }, { 2014, 961, 8, 8, 4, 5, 31, 34 }, { 2714, 2015, 6, 10, 3, 6, 10, 70 }, { 2840, 2715, 4, 12, 1, 8, 1, 126 } };
	/// <summary>
	/// Same row layout as the outer table, except that GetOddPattern divides by column 6, sends the
	/// remainder with columns 2 and 4, and sends the quotient with columns 3 and 5.
	/// </summary>
	private static int[,] InnerGroupTable = new int[,] { { 335, 0, 5, 10, 2, 7, 4, 84 }, { 1035, 336, 7, 8, 4, 5, 20, 35 }, { 1515, 1036, 9, 6, 6, 3, 48, 10 }, { 1596, 1516, 11, 4, 8, 1, 81, 1 } };
	/// <summary>
	/// One row per stored pattern in the checksum; ComputeWeightedSum multiplies the i-th width by
	/// row entry i, so a pattern may hold at most eight widths.
	/// </summary>
	private static int[,] Weights = new int[,] { { 1, 3, 9, 27, 2, 6, 18, 54 }, { 4, 12, 36, 29, 8, 24, 72, 58 }, { 16, 48, 65, 37, 32, 17, 51, 74 }, { 64, 34, 23, 69, 49, 68, 46, 59 } };
	/// <summary>
	/// Nine entries, indexed by both the quotient and the remainder of the adjusted checksum
	/// divided by 9.
	/// </summary>
	private static int[][] CheckPatterns = new int[][] { new int[] { 3, 8, 2, 1, 1 }, new int[] { 3, 5, 5, 1, 1 }, new int[] { 3, 3, 7, 1, 1 }, new int[] { 3, 1, 9, 1, 1 }, new int[] { 2, 7, 4, 1, 1 }, new int[] { 2, 5, 6, 1, 1 }, new int[] { 2, 3, 8, 1, 1 }, new int[] { 1, 5, 7, 1, 1 }, new int[] { 1, 3, 9, 1, 1 } };
	protected static int[] GuardPattern = new int[2] { 1, 1 };
	/// <summary>
	/// These pattern fields stay null until InitializeEncoding has run.
	/// </summary>
	protected static int[] LeftEvenPatterns;
	protected static int[] RightOddPatterns;
	protected static int[] RightEvenPatterns;
	protected static int[] LeftOddPatterns;
	protected static int[] CheckPatternA;
	protected static int[] CheckPatternB;
	public DataBarBaseSymbology(Bytescout.BarCode.Internal.TrueSymbologyType a) : base(a) {
	}

	public DataBarBaseSymbology(BarcodeSymbology a, Bytescout.BarCode.Internal.TrueSymbologyType b) : base(a, b) {
	}

	public override bool ValidateData(string a, bool b) {
		return DataBarEncoder.IsValidGtin(a);
	}

	public override string EncodedData {
		set {
			bool a = ValidateData(value, false);
			while (true) {
				while (a) {
					// A value starting with the resource prefix loses its first four characters
					// before it is stored; any other valid value is stored unchanged.
					if (value.IndexOf(ResourceStrings.akef("", 60473)) == 0) {
						base.EncodedData = value.Substring(4);
						return;
					}
					base.EncodedData = value;
					return;
				}
				// Reached only when validation failed; the message ends with the
				// allowed-characters hint.
				throw new Bytescout.BarCode.BarcodeException(ResourceStrings.akef("", 58071) + GetAllowedCharsHint());
			}
		}

		get {
			return base.EncodedData;
		}
	}

	public override string GetAllowedCharsHint() {
		return ResourceStrings.akef("", 61106);
	}

	public override string GetEncodedText(bool a) {
		return DataBarEncoder.FormatGtin14(EncodedData, a);
	}

	/// <summary>
	/// No per-character patterns exist for this symbology; its widths come from the group tables.
	/// </summary>
	protected override string GetCharPattern(char a) {
		return null;
	}

	protected override string GetDefaultData() {
		return ResourceStrings.akef("", 58995);
	}

	protected virtual char GetCheckCharacter(string a) {
		return DataBarEncoder.ComputeCheckChar(a);
	}

	/// <summary>
	/// Picks the first row whose upper bound is at least the value, subtracts the row offset and
	/// splits the result by column 7. For a = 200, row 1 applies: 200 − 161 = 39, so 39 / 10 = 3
	/// feeds the first width set and 39 % 10 = 9 feeds the second. Quotient widths land at even
	/// indexes and remainder widths at odd ones. Values above 2840 match no row and throw.
	/// </summary>
	protected static int[] GetEvenPattern(int a) {
		for (int i = 0; i < OuterGroupTable.GetLength(0); i++) {
			if (a <= OuterGroupTable[i, 0]) {
				int offset = OuterGroupTable[i, 1];
				int divisor = OuterGroupTable[i, 7];
				int[] e = DataBarEncoder.ComputeWidths((a - offset) / divisor, OuterGroupTable[i, 2], PatternLength, OuterGroupTable[i, 4], true);
				int[] x = DataBarEncoder.ComputeWidths((a - offset) % divisor, OuterGroupTable[i, 3], PatternLength, OuterGroupTable[i, 5], false);
				// The interleave below assumes exactly four widths from each call.
				if (e.Length != PatternLength || x.Length != PatternLength) {
					throw new Bytescout.BarCode.BarcodeException(ResourceStrings.akef("", 59008));
				}
				int[] f = new int[e.Length + x.Length];
				for (int j = 0; j < PatternLength; j++) {
					f[j * 2] = e[j];
					f[j * 2 + 1] = x[j];
				}
				return f;
			}
		}
		throw new Bytescout.BarCode.BarcodeException(ResourceStrings.akef("", 59008));
	}

	/// <summary>
	/// Mirrors GetEvenPattern with the roles swapped: the remainder by column 6 fills even indexes
	/// and the quotient fills odd ones. For a = 500, row 1 applies: 500 − 336 = 164, so 164 % 20 =
	/// 4 and 164 / 20 = 8. Values above 1596 throw.
	/// </summary>
	protected static int[] GetOddPattern(int a) {
		for (int i = 0; i < InnerGroupTable.GetLength(0); i++) {
			if (a <= InnerGroupTable[i, 0]) {
				int offset = InnerGroupTable[i, 1];
				int b = InnerGroupTable[i, 2];
				int divisor = InnerGroupTable[i, 6];
				int[] e = DataBarEncoder.ComputeWidths((a - offset) % divisor, b, PatternLength, InnerGroupTable[i, 4], false);
				int[] x = DataBarEncoder.ComputeWidths((a - offset) / divisor, InnerGroupTable[i, 3], PatternLength, InnerGroupTable[i, 5], true);
				if (e.Length != PatternLength || x.Length != PatternLength) {
					throw new Bytescout.BarCode.BarcodeException(ResourceStrings.akef("", 63498));
				}
				int[] f = new int[e.Length + x.Length];
				for (int j = 0; j < PatternLength; j++) {
					f[j * 2] = e[j];
					f[j * 2 + 1] = x[j];
				}
				return f;
			}
		}
		throw new Bytescout.BarCode.BarcodeException(ResourceStrings.akef("", 63498));
	}

	/// <summary>
	/// Sums width times weight along Weights row a. Row a must be at most 3 and b may hold at most
	/// eight widths, otherwise a BarcodeException is thrown.
	/// </summary>
	protected static int ComputeWeightedSum(int a, int[] b) {
		int e = b.Length;
		if (e <= 8) {
			if (a <= 3) {
				int c = 0;
				for (int i = 0; i < b.Length; i++) {
					c += b[i] * Weights[a, i];
				}
				return c;
			}
			throw new Bytescout.BarCode.BarcodeException(ResourceStrings.akef("", 58041));
		}
		throw new Bytescout.BarCode.BarcodeException(ResourceStrings.akef("", 60084));
	}

	/// <summary>
	/// Divides the parsed number by 4537077 into a left and a right pair, then divides each pair by
	/// 1597 into an outer value for an even pattern and an inner value for an odd pattern. For 10,
	/// the left pair and both outer values are 0 and the right inner value is 10.
	/// </summary>
	protected static void InitializeEncoding(string a) {
		long value = long.Parse(a);
		int leftPair = (int)(value / PairDivisor);
		int rightPair = (int)(value % PairDivisor);
		int leftOuter = leftPair / GroupDivisor;
		int leftInner = leftPair % GroupDivisor;
		int rightOuter = rightPair / GroupDivisor;
		int rightInner = rightPair % GroupDivisor;
		DataBarBaseSymbology.LeftEvenPatterns = DataBarBaseSymbology.GetEvenPattern(leftOuter);
		// The left pair's inner value fills RightOddPatterns while the right pair's inner value
		// fills LeftOddPatterns; the checksum weights the patterns in this stored order.
		DataBarBaseSymbology.RightOddPatterns = DataBarBaseSymbology.GetOddPattern(leftInner);
		DataBarBaseSymbology.RightEvenPatterns = DataBarBaseSymbology.GetEvenPattern(rightOuter);
		int[] oddPattern = DataBarBaseSymbology.GetOddPattern(rightInner);
		DataBarBaseSymbology.LeftOddPatterns = oddPattern;
		// Each stored pattern gets its own weight row, 0 to 3.
		int checksum = DataBarBaseSymbology.ComputeWeightedSum(0, DataBarBaseSymbology.LeftEvenPatterns);
		checksum += DataBarBaseSymbology.ComputeWeightedSum(1, DataBarBaseSymbology.RightOddPatterns);
		checksum += DataBarBaseSymbology.ComputeWeightedSum(2, DataBarBaseSymbology.RightEvenPatterns);
		checksum += DataBarBaseSymbology.ComputeWeightedSum(3, DataBarBaseSymbology.LeftOddPatterns);
		// The modulo gives 0–78, and the two increments skip 8 and 72, stretching the range to
		// 0–80 so that both indexes stay within the nine CheckPatterns. For 75: 76, then 77,
		// giving A = 8 and B = 5.
		checksum %= 79;
		if (checksum >= 8) {
			checksum++;
		}
		if (checksum >= 72) {
			checksum++;
		}
		int checkIndexA = checksum / 9;
		int checkIndexB = checksum % 9;
		DataBarBaseSymbology.CheckPatternA = DataBarBaseSymbology.CheckPatterns[checkIndexA];
		DataBarBaseSymbology.CheckPatternB = DataBarBaseSymbology.CheckPatterns[checkIndexB];
	}
}
