/*
 * Lays out a DataBar Limited barcode. BuildBarRectangles parses the encoded text as a number,
 * splits it by 2013571 into a left and a right value, and turns each value into fourteen
 * interleaved widths through GroupTable. A check pattern is chosen from the weighted sum of both
 * patterns modulo 89. The widths run left guard, left, check, right, right guard, and each
 * odd-indexed width becomes a bar rectangle. The BarHeight and NarrowBarWidth setters tie the
 * height to the module width.
 */
using System;
using System.Drawing;

/// <exclude />
internal class DataBarLimitedSymbology : BarcodeSymbology {
	private const int LimitedDivisor = 2013571;
	private const int PatternLength = 7;
	/// <summary>
	/// Same layout as the base outer table: upper bound, offset, columns 2 and 4 with the quotient
	/// widths, columns 3 and 5 with the remainder widths, and column 7 as the divisor.
	/// </summary>
	private static int[,] GroupTable = new int[,] { { 183063, 0, 17, 9, 6, 3, 6538, 28 }, { 820063, 183064, 13, 13, 5, 4, 875, 728 }, { 1000775, 820064, 9, 17, 3, 6, 28, 6454 }, { 1491020, 1000776, 15, 11, 5, 4, 2415, 203 }, { 1979844, 1491021, 11, 15, 4, 5, 203, 2408 }, { 1996938, 1979845, 19, 7, 8, 1, 17094, 1 }, { 2013570, 1996939, 7, 19, 1, 8, 1, 16632 } };
	/// <summary>
	/// Row 0 weights the left pattern and row 1 the right, with fourteen weights each.
	/// </summary>
	private static int[,] Weights = new int[,] { { 1, 3, 9, 27, 81, 65, 17, 51, 64, 14, 42, 37, 22, 66 }, { 20, 60, 2, 6, 18, 54, 73, 41, 34, 13, 39, 28, 84, 74 } };
	/// <summary>
	/// 89 entries, one for each checksum from 0 to 88.
	/// </summary>
	private static int[] CheckValueTable = new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19, 20, 21, 22, 23, 24, 25, 26, 27, 28, 29, 30, 31, 32, 33, 34, 35, 36, 37, 38, 39, 40, 41, 42, 43, 45, 52, 57, 63, 64, 65, 66, 73, 74, 75, 76, 77, 78, 79, 82, 126, 127, 128, 129, 130, 132, 141, 142, 143, 144, 145, 146, 210, 211, 212, 213, 214, 215, 216, 217, 220, 316, 317, 318, 319, 320, 322, 323, 326, 337 };
	private static int[] LeftGuard = new int[2] { 1, 1 };
	/// <summary>
	/// With the two left guard widths and three fourteen-width patterns, these give the 47 widths
	/// that BuildBarRectangles requires.
	/// </summary>
	private static int[] RightGuard = new int[] { 1, 1, 5 };
	public DataBarLimitedSymbology() : base(Bytescout.BarCode.Internal.TrueSymbologyType.GS1_DataBar_Limited) {
	}

	public DataBarLimitedSymbology(BarcodeSymbology a) : base(a, Bytescout.BarCode.Internal.TrueSymbologyType.GS1_DataBar_Limited) {
	}

	public override bool ValidateData(string a, bool b) {
		bool i = DataBarEncoder.IsValidGtin(a);
		while (true) {
			while (i) {
				// Skips the four-character prefix when it is present; the next digit must be 0 or
				// 1.
				int index = a.IndexOf(ResourceStrings.akef("", 63625)) == 0 ? 4 : 0;
				return (a[index] == '0' ? true : a[index] == '1');
			}
			return i;
		}
	}

	public override string EncodedData {
		set {
			bool a = ValidateData(value, false);
			while (true) {
				while (a) {
					// A prefixed value loses its first four characters before it is stored.
					if (value.IndexOf(ResourceStrings.akef("", 57985)) == 0) {
						base.EncodedData = value.Substring(4);
						return;
					}
					base.EncodedData = value;
					return;
				}
				throw new Bytescout.BarCode.BarcodeException(ResourceStrings.akef("", 62142) + GetAllowedCharsHint());
			}
		}

		get {
			return base.EncodedData;
		}
	}

	public override string GetAllowedCharsHint() {
		return ResourceStrings.akef("", 57645);
	}

	public override string GetEncodedText(bool a) {
		return DataBarEncoder.FormatGtin14(EncodedData, a);
	}

	protected override string GetCharPattern(char a) {
		return null;
	}

	protected override string GetDefaultData() {
		return ResourceStrings.akef("", 62920);
	}

	public override int BarHeight {
		set {
			// The height never drops below ten module widths: with a module width of 3, a request
			// of 20 becomes 30.
			if (value < 10 * NarrowBarWidth) {
				base.BarHeight = 10 * NarrowBarWidth;
				return;
			}
			base.BarHeight = value;
		}

		get {
			return base.BarHeight;
		}
	}

	public override int NarrowBarWidth {
		set {
			// Keeps the height-to-width ratio. A height of 30 at width 3 gives a ratio of 10, so
			// setting width 2 sets the height to 20, which then passes the BarHeight minimum.
			double ratio = (double)this.BarHeight / base.NarrowBarWidth;
			base.NarrowBarWidth = value;
			this.BarHeight = ((int)System.Math.Round(ratio * base.NarrowBarWidth));
		}

		get {
			return base.NarrowBarWidth;
		}
	}

	/// <summary>
	/// Same lookup as the base even pattern, but with seven widths per half. For a = 200000, row 1
	/// applies: 200000 − 183064 = 16936, so 16936 / 728 = 23 and 16936 % 728 = 192. Values above
	/// 2013570 throw.
	/// </summary>
	protected static int[] GetLeftPattern(int a) {
		for (int i = 0; i < GroupTable.GetLength(0); i++) {
			if (a <= GroupTable[i, 0]) {
				int offset = GroupTable[i, 1];
				int divisor = GroupTable[i, 7];
				int[] e = DataBarEncoder.ComputeWidths((a - offset) / divisor, GroupTable[i, 2], PatternLength, GroupTable[i, 4], true);
				int[] x = DataBarEncoder.ComputeWidths((a - offset) % divisor, GroupTable[i, 3], PatternLength, GroupTable[i, 5], false);
				if (e.Length != PatternLength || x.Length != PatternLength) {
					throw new Bytescout.BarCode.BarcodeException(ResourceStrings.akef("", 60869));
				}
				int[] f = new int[e.Length + x.Length];
				for (int j = 0; j < PatternLength; j++) {
					f[j * 2] = e[j];
					f[j * 2 + 1] = x[j];
				}
				return f;
			}
		}
		throw new Bytescout.BarCode.BarcodeException(ResourceStrings.akef("", 60869));
	}

	/// <summary>
	/// Splits the table value by 21 into two width sets, interleaves them and appends two widths of
	/// 1. With six-width results this gives fourteen widths. For index 44 the value 45 yields 2 and
	/// 3.
	/// </summary>
	protected static int[] BuildCheckPattern(int a) {
		int d = CheckValueTable[a];
		int[] b = DataBarEncoder.ComputeWidths(d / 21, 8, 6, 3, true);
		int[] i = DataBarEncoder.ComputeWidths(d % 21, 8, 6, 3, true);
		int[] o = new int[b.Length + i.Length + 2];
		for (int j = 0; j < b.Length; j++) {
			o[j * 2] = b[j];
			o[j * 2 + 1] = i[j];
		}
		o[o.Length - 2] = 1;
		o[o.Length - 1] = 1;
		return o;
	}

	/// <summary>
	/// Row a must be 0–2 and b may hold at most fourteen widths, otherwise a BarcodeException is
	/// thrown.
	/// </summary>
	protected static int ComputeWeightedSum(int a, int[] b) {
		int e = b.Length;
		if (e <= 14) {
			if (a <= 2) {
				int c = 0;
				for (int i = 0; i < b.Length; i++) {
					c += b[i] * Weights[a, i];
				}
				return c;
			}
			throw new Bytescout.BarCode.BarcodeException(ResourceStrings.akef("", 63741));
		}
		throw new Bytescout.BarCode.BarcodeException(ResourceStrings.akef("", 63590));
	}

	protected override Size BuildBarRectangles(Graphics a, Font b) {
		string text = this.GetEncodedText(false);
		// Example: 4027142 splits into a left value of 2 and a right value of 0.
		long value = long.Parse(text);
		int leftValue = (int)(value / LimitedDivisor);
		int rightValue = (int)(value % LimitedDivisor);
		int[] leftPattern = DataBarLimitedSymbology.GetLeftPattern(leftValue);
		int[] rightPattern = DataBarLimitedSymbology.GetLeftPattern(rightValue);
		// The left sum uses row 0 and the right sum row 1; the modulo keeps the index inside
		// CheckValueTable.
		int[] checkPattern = DataBarLimitedSymbology.BuildCheckPattern((DataBarLimitedSymbology.ComputeWeightedSum(0, leftPattern) + DataBarLimitedSymbology.ComputeWeightedSum(1, rightPattern)) % 89);
		CodewordList codewords = new CodewordList();
		DataBarEncoder.AppendPattern(codewords, LeftGuard, false);
		DataBarEncoder.AppendPattern(codewords, leftPattern, false);
		DataBarEncoder.AppendPattern(codewords, checkPattern, false);
		DataBarEncoder.AppendPattern(codewords, rightPattern, false);
		DataBarEncoder.AppendPattern(codewords, DataBarLimitedSymbology.RightGuard, false);
		// The expected count is 2 + 14 + 14 + 14 + 3; any other count means a pattern had the
		// wrong length.
		if (codewords.Count != 47) {
			throw new Bytescout.BarCode.BarcodeException(ResourceStrings.akef("", 57559));
		}
		Size result = default(Size);
		int x = 0;
		int y = 0;
		int barHeight = this.BarHeight;
		int moduleSize = this.NarrowBarWidth;
		Size size = this.MeasureCaption(a, b);
		// Bars extend half the caption height past BarHeight.
		int fullBarHeight = barHeight + size.Height / 2;
		for (int j = 0; j < codewords.Count; j++) {
			// Even indexes are spaces, starting with the first left guard width, so only odd
			// indexes draw bars, but every width advances x.
			if (j % 2 != 0) {
				this.barRectangles.Add(new Rectangle(x, y, moduleSize * codewords[j], fullBarHeight));
			}
			x += moduleSize * codewords[j];
		}
		// The width is the sum of all widths times the module size.
		result.Width = x;
		result.Height = this.BarHeight + size.Height / 2;
		return result;
	}
}
