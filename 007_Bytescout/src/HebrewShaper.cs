/// <summary>
/// Converts a run of Hebrew text to presentation form: each letter absorbs the point marks that
/// follow it into one precomposed character, and the run's last letter becomes its final form when
/// it has one. ShapeHebrew copies the requested slice and passes it to Shape. Shape walks the slice
/// holding two Glyph objects: current stays open so that later marks can merge into it through
/// CombineMark, and previous waits one step before AppendGlyph writes it out. A merged character
/// adds nothing to the output, so the result is never longer than the input. IsCantillationMark,
/// IsNiqqudMark, IsHebrewPresentationLetter and IsHebrewOrPresentationForm are public range tests
/// that the shaping path does not call.
/// </summary>
class HebrewShaper
{
	/// <summary>
	/// One output slot. Character is '\0' while the slot is empty. FormCount is 2 when the slot
	/// began as a letter with a final form.
	/// </summary>
	private class Glyph
	{
		internal char Character;

		internal int FormCount = 1;
	}

	private const char YodWithHiriq = '\ufb1d';

	private const char ShinWithShinDot = '\ufb2a';

	private const char ShinWithSinDot = '\ufb2b';

	private const char ShinWithDageshAndShinDot = '\ufb2c';

	private const char ShinWithDageshAndSinDot = '\ufb2d';

	private const char AlefWithPatah = '\ufb2e';

	private const char AlefWithQamats = '\ufb2f';

	private const char AlefWithMapiq = '\ufb30';

	private const char BetWithDagesh = '\ufb31';

	private const char GimelWithDagesh = '\ufb32';

	private const char DaletWithDagesh = '\ufb33';

	private const char HeWithMapiq = '\ufb34';

	private const char VavWithDagesh = '\ufb35';

	private const char ZayinWithDagesh = '\ufb36';

	private const char TetWithDagesh = '\ufb38';

	private const char YodWithDagesh = '\ufb39';

	private const char FinalKafWithDagesh = '\ufb3a';

	private const char KafWithDagesh = '\ufb3b';

	private const char LamedWithDagesh = '\ufb3c';

	private const char MemWithDagesh = '\ufb3e';

	private const char NunWithDagesh = '\ufb40';

	private const char SamekhWithDagesh = '\ufb41';

	private const char FinalPeWithDagesh = '\ufb43';

	private const char PeWithDagesh = '\ufb44';

	private const char TsadiWithDagesh = '\ufb46';

	private const char QofWithDagesh = '\ufb47';

	private const char ReshWithDagesh = '\ufb48';

	private const char ShinWithDagesh = '\ufb49';

	private const char TavWithDagesh = '\ufb4a';

	private const char VavWithHolam = '\ufb4b';

	private const char BetWithRafe = '\ufb4c';

	private const char KafWithRafe = '\ufb4d';

	private const char PeWithRafe = '\ufb4e';

	private const char AlefLamed = '\ufb4f';

	private const char Hiriq = '\u05b4';

	private const char Patah = '\u05b7';

	private const char Qamats = '\u05b8';

	private const char Holam = '\u05b9';

	private const char Dagesh = '\u05bc';

	/// <summary>
	/// Mapiq has the same code point as Dagesh, so the Dagesh case in CombineMark is what gives
	/// Alef and He their mapiq forms.
	/// </summary>
	private const char Mapiq = '\u05bc';

	private const char Rafe = '\u05bf';

	private const char ShinDot = '\u05c1';

	private const char SinDot = '\u05c2';

	private const char Alef = '\u05d0';

	private const char Bet = '\u05d1';

	private const char Gimel = '\u05d2';

	private const char Dalet = '\u05d3';

	private const char He = '\u05d4';

	private const char Vav = '\u05d5';

	private const char Zayin = '\u05d6';

	private const char Het = '\u05d7';

	private const char Tet = '\u05d8';

	private const char Yod = '\u05d9';

	private const char FinalKaf = '\u05da';

	private const char Kaf = '\u05db';

	private const char Lamed = '\u05dc';

	private const char FinalMem = '\u05dd';

	private const char Mem = '\u05de';

	private const char FinalNun = '\u05df';

	private const char Nun = '\u05e0';

	private const char Samekh = '\u05e1';

	private const char Ayin = '\u05e2';

	private const char FinalPe = '\u05e3';

	private const char Pe = '\u05e4';

	private const char FinalTsadi = '\u05e5';

	private const char Tsadi = '\u05e6';

	private const char Qof = '\u05e7';

	private const char Resh = '\u05e8';

	private const char Shin = '\u05e9';

	private const char Tav = '\u05ea';

	public static bool IsCantillationMark(char c)
	{
		return c >= '\u0591' && c <= '\u05af';
	}

	public static bool IsNiqqudMark(char c)
	{
		// True for the point range U+05B0 to U+05C7 minus four listed code points, and also for
		// U+FB1E.
		return c >= '\u05b0' && c <= '\u05c7' && c != '\u05be' && c != '\u05c0' && c != '\u05c3' && c != '\u05c6' || c == '\ufb1e';
	}

	public static bool IsHebrewLetter(char c)
	{
		return c >= Alef && c <= Tav;
	}

	public static bool IsHebrewPresentationLetter(char c)
	{
		return c >= '\ufb21' && c <= '\ufb28';
	}

	public static bool IsHebrewOrPresentationForm(char c)
	{
		return c >= '\u0590' && c <= '\u05ff' || c >= '\ufb1d' && c <= '\ufb4f';
	}

	/// <summary>
	/// Subtracts shift from the code point of the five letters that have a final form; each final
	/// form sits one below its base letter, for example Kaf U+05DB minus 1 gives FinalKaf U+05DA.
	/// With shift 0 the letter comes back unchanged, and every other character, including
	/// precomposed forms, passes through as it is.
	/// </summary>
	private static char ToFinalForm(char c, int shift)
	{
		if (IsHebrewLetter(c))
		{
			switch (c)
			{
			case Pe:
			case Kaf:
			case Mem:
			case Nun:
			case Tsadi:
				return (char)(c - shift);
			}
		}
		return c;
	}

	/// <summary>
	/// Returns 2 for the same five letters that ToFinalForm converts and 1 for every other
	/// character.
	/// </summary>
	private static int GetFormCount(char c)
	{
		if (IsHebrewLetter(c))
		{
			switch (c)
			{
			case Pe:
			case Kaf:
			case Mem:
			case Nun:
			case Tsadi:
				return 2;
			}
		}
		return 1;
	}

	/// <summary>
	/// Merges mark into the glyph's character in place. Returns 0 when nothing merged: the glyph is
	/// empty, the mark is unknown, or the letter has no precomposed form for that mark. Otherwise
	/// returns how many source characters the glyph now covers. Shape only tests the result for 0.
	/// </summary>
	private static int CombineMark(char mark, Glyph glyph)
	{
		int result = 0;
		// An empty glyph, as at the start of Shape, absorbs nothing, so the first character always
		// opens a new glyph.
		if (glyph.Character == '\0')
		{
			return 0;
		}
		switch (mark)
		{
		case Hiriq:
			if (glyph.Character == Yod)
			{
				glyph.Character = YodWithHiriq;
				result = 2;
			}
			break;
		case Patah:
			if (glyph.Character == Alef)
			{
				glyph.Character = AlefWithPatah;
				result = 2;
			}
			break;
		case Qamats:
			if (glyph.Character == Alef)
			{
				glyph.Character = AlefWithQamats;
				result = 2;
			}
			break;
		case Holam:
			if (glyph.Character == Vav)
			{
				glyph.Character = VavWithHolam;
				result = 2;
			}
			break;
		case Dagesh:
			switch (glyph.Character)
			{
			case Alef:
				glyph.Character = AlefWithMapiq;
				result = 2;
				break;
			case He:
				glyph.Character = HeWithMapiq;
				result = 2;
				break;
			case Bet:
				glyph.Character = BetWithDagesh;
				result = 2;
				break;
			case Gimel:
				glyph.Character = GimelWithDagesh;
				result = 2;
				break;
			case Dalet:
				glyph.Character = DaletWithDagesh;
				result = 2;
				break;
			case Vav:
				glyph.Character = VavWithDagesh;
				result = 2;
				break;
			case Zayin:
				glyph.Character = ZayinWithDagesh;
				result = 2;
				break;
			case Tet:
				glyph.Character = TetWithDagesh;
				result = 2;
				break;
			case Yod:
				glyph.Character = YodWithDagesh;
				result = 2;
				break;
			case FinalKaf:
				glyph.Character = FinalKafWithDagesh;
				result = 2;
				break;
			case Kaf:
				glyph.Character = KafWithDagesh;
				result = 2;
				break;
			case Lamed:
				glyph.Character = LamedWithDagesh;
				result = 2;
				break;
			case Mem:
				glyph.Character = MemWithDagesh;
				result = 2;
				break;
			case Nun:
				glyph.Character = NunWithDagesh;
				result = 2;
				break;
			case Samekh:
				glyph.Character = SamekhWithDagesh;
				result = 2;
				break;
			case FinalPe:
				glyph.Character = FinalPeWithDagesh;
				result = 2;
				break;
			case Pe:
				glyph.Character = PeWithDagesh;
				result = 2;
				break;
			case Tsadi:
				glyph.Character = TsadiWithDagesh;
				result = 2;
				break;
			case Qof:
				glyph.Character = QofWithDagesh;
				result = 2;
				break;
			case Resh:
				glyph.Character = ReshWithDagesh;
				result = 2;
				break;
			case Shin:
				glyph.Character = ShinWithDagesh;
				result = 2;
				break;
			case Tav:
				glyph.Character = TavWithDagesh;
				result = 2;
				break;
			}
			break;
		case ShinDot:
			switch (glyph.Character)
			{
			case Shin:
				glyph.Character = ShinWithShinDot;
				result = 2;
				break;
			// Reached only when Dagesh merged first. Shin, Dagesh, ShinDot therefore end as one
			// character covering three inputs. With ShinDot before Dagesh, the Dagesh finds no
			// case for ShinWithShinDot and starts its own glyph.
			case ShinWithDagesh:
				glyph.Character = ShinWithDageshAndShinDot;
				result = 3;
				break;
			}
			break;
		case SinDot:
			switch (glyph.Character)
			{
			case Shin:
				glyph.Character = ShinWithSinDot;
				result = 2;
				break;
			case ShinWithDagesh:
				glyph.Character = ShinWithDageshAndSinDot;
				result = 3;
				break;
			}
			break;
		case Rafe:
			switch (glyph.Character)
			{
			case Bet:
				glyph.Character = BetWithRafe;
				result = 2;
				break;
			case Kaf:
				glyph.Character = KafWithRafe;
				result = 2;
				break;
			case Pe:
				glyph.Character = PeWithRafe;
				result = 2;
				break;
			}
			break;
		// Here mark is the next letter rather than a point: an Alef followed by a Lamed becomes
		// the single AlefLamed ligature.
		case Lamed:
			if (glyph.Character == Alef)
			{
				glyph.Character = AlefLamed;
				result = 2;
			}
			break;
		}
		return result;
	}

	private static void AppendGlyph(System.Text.StringBuilder result, Glyph glyph, int options)
	{
		if (glyph.Character != 0)
		{
			result.Append(glyph.Character);
		}
	}

	private static void Shape(char[] chars, System.Text.StringBuilder result, int options)
	{
		int index = 0;
		// previous starts empty, so the first AppendGlyph call writes nothing.
		Glyph previous = new Glyph();
		Glyph current = new Glyph();
		while (index < chars.Length)
		{
			char c = chars[index++];
			// Each character is first offered to the open glyph. If it merges, the glyph stays
			// open for further marks and the character produces no new output.
			int combined = CombineMark(c, current);
			if (combined == 0)
			{
				int formCount = GetFormCount(c);
				int shift = 0;
				// With shift 0 this leaves the character unchanged, so letters inside the run keep
				// their base form.
				current.Character = ToFinalForm(current.Character, shift);
				// Writing previous before shifting current into its place keeps output in input
				// order and lags one glyph behind.
				AppendGlyph(result, previous, options);
				previous = current;
				current = new Glyph();
				current.Character = c;
				current.FormCount = formCount;
			}
		}
		// Only the glyph still open at the end is converted. If a Dagesh or Rafe already merged
		// into it, ToFinalForm sees a precomposed character and leaves it alone. For example, a
		// trailing Nun U+05E0 becomes FinalNun U+05DF.
		if (current.FormCount == 2)
		{
			int shift = 1;
			current.Character = ToFinalForm(current.Character, shift);
		}
		// Flushes both pending glyphs in order. On empty input both are empty and nothing is
		// written.
		AppendGlyph(result, previous, options);
		AppendGlyph(result, current, options);
	}

	/// <summary>
	/// Shapes source from start for length characters and writes the result into destination at
	/// destinationStart. Returns the count written, which drops below length whenever marks merged;
	/// it is 0 for length 0.
	/// </summary>
	public static int ShapeHebrew(char[] source, int start, int length, char[] destination, int destinationStart, int destinationLength, int options)
	{
		char[] chars = new char[length];
		// The copy walks backwards but stores each character at its own offset, so chars keeps the
		// slice in its original order.
		int index = start + length - 1;
		while (index >= start)
		{
			chars[index - start] = source[index];
			index--;
		}
		System.Text.StringBuilder result = new System.Text.StringBuilder(length);
		Shape(chars, result, options);
		// StringBuilder.CopyTo throws if destination has too little room after destinationStart.
		result.CopyTo(0, destination, destinationStart, result.Length);
		return result.Length;
	}
}
