/// <summary>
/// Constants of the JPEG 2000 decoder: the context labels of the significance and sign coding
/// passes (ITU-T T.800 Annex D) and the lifting coefficients of the irreversible 9/7 wavelet
/// (Annex F).
/// </summary>
internal static class CodingTables
{
	internal const double Alpha = -1.586134342059924;

	internal const double Beta = -0.052980118572961;

	internal const double Gamma = 0.882911075530934;

	internal const double Delta = 0.443506852043971;

	internal const double LowPassScale = 1.230174104914001;

	internal const double HighPassScale = 1 / 1.230174104914001;

	/// <summary>
	/// Significance context by [horizontal, vertical, diagonal significant neighbours, band]; band 0
	/// is HL, 1 is LL and LH, 2 is HH.
	/// </summary>
	internal static readonly int[,,,] SignificanceContexts = BuildSignificanceContexts();

	/// <summary>
	/// Sign context [h, v, 0] and the bit to XOR with the decoded sign [h, v, 1], by the horizontal
	/// and vertical sign contributions offset by 2.
	/// </summary>
	internal static readonly int[,,] SignContexts = BuildSignContexts();

	private static int[,,,] BuildSignificanceContexts()
	{
		int[,,,] table = new int[3, 3, 5, 4];
		for (int h = 0; h < 3; h++)
		{
			for (int v = 0; v < 3; v++)
			{
				for (int d = 0; d < 5; d++)
				{
					table[h, v, d, 0] = LowLabel(v, h, d);
					table[h, v, d, 1] = LowLabel(h, v, d);
					table[h, v, d, 2] = DiagonalLabel(h + v, d);
					table[h, v, d, 3] = LowLabel(h, v, d);
				}
			}
		}
		return table;
	}

	private static int LowLabel(int h, int v, int d)
	{
		if (h == 2)
			return 8;
		if (h == 1)
			return v >= 1 ? 7 : d >= 1 ? 6 : 5;
		if (v == 2)
			return 4;
		if (v == 1)
			return 3;
		return d >= 2 ? 2 : d;
	}

	private static int DiagonalLabel(int hv, int d)
	{
		if (d >= 3)
			return 8;
		if (d == 2)
			return hv >= 1 ? 7 : 6;
		if (d == 1)
			return hv >= 2 ? 5 : hv == 1 ? 4 : 3;
		return hv >= 2 ? 2 : hv;
	}

	private static int[,,] BuildSignContexts()
	{
		int[,,] table = new int[5, 5, 2];
		for (int h = 0; h < 5; h++)
		{
			for (int v = 0; v < 5; v++)
			{
				int hc = System.Math.Sign(h - 2);
				int vc = System.Math.Sign(v - 2);
				int flip = 0;
				if (hc < 0 || (hc == 0 && vc < 0))
				{
					hc = -hc;
					vc = -vc;
					flip = 1;
				}
				table[h, v, 0] = hc == 0 ? (vc == 0 ? 9 : 10) : 12 + vc;
				table[h, v, 1] = flip;
			}
		}
		return table;
	}
}
