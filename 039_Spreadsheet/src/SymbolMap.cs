/*
 * Resolves a symbol name into a text run, using a static table from string keys to single
 * characters that is filled once when the type initializes. Get tries three things in order: the
 * table lookup, then reading the name as a numeric character code, then using the name as literal
 * text. A table hit is rendered in a new FontFace built from the caller's font. The numeric and
 * literal results keep the caller's font unchanged. GetCorrespondingSymbol does the table lookup
 * and reports a miss as '\0', which is why no entry may map to '\0'.
 */
using System;
using System.Collections;

/// <summary>
/// Maps symbol names to their characters.
/// </summary>
internal class SymbolMap
{
	/// <summary>
	/// Only the static constructor fills this table. Readonly fixes the reference, not the
	/// contents, so any code that can reach this public field can still add or replace entries
	/// through the indexer. Keys are strings and values are boxed chars, which is what the (char)
	/// unboxing in GetCorrespondingSymbol relies on.
	/// </summary>
	public static readonly Hashtable CharacterMap;

	#region Static Constructor

	/// <summary>
	/// The runtime runs this once, before the first use of CharacterMap, Get or
	/// GetCorrespondingSymbol, so callers never see a partly filled table. If any
	/// StringTable3.GetString call here throws, type initialization fails and every later use of
	/// the class raises TypeInitializationException.
	/// </summary>
	static SymbolMap()
	{
		// A Hashtable built without a comparer uses each key's own Equals and GetHashCode. For
		// strings that means an exact, case-sensitive, ordinal match, so a name only hits when it
		// equals the stored key character for character.
		CharacterMap = new Hashtable();
		// Entries are set through the indexer rather than Add. When two assignments use equal
		// keys, the later one replaces the earlier value instead of throwing ArgumentException, so
		// line order decides which character a repeated key keeps.
		CharacterMap[StringTable3.GetString("", 60311)] = 'ã';
		CharacterMap[StringTable3.GetString("", 57572)] = 'Ø';
		CharacterMap[StringTable3.GetString("", 61898)] = 'Ò';
		CharacterMap[StringTable3.GetString("", 61099)] = '±';
		CharacterMap[StringTable3.GetString("", 62063)] = '´';
		CharacterMap[StringTable3.GetString("", 61209)] = '¸';
		CharacterMap[StringTable3.GetString("", 62901)] = '¼';
		CharacterMap[StringTable3.GetString("", 60335)] = '¢';
		CharacterMap[StringTable3.GetString("", 59443)] = '²';
		CharacterMap[StringTable3.GetString("", 62153)] = '¤';
		CharacterMap[StringTable3.GetString("", 63459)] = 'ð';
		CharacterMap[StringTable3.GetString("", 61048)] = 'Á';
		CharacterMap[StringTable3.GetString("", 62439)] = 'Ã';
		CharacterMap[StringTable3.GetString("", 60281)] = 'Â';
		CharacterMap[StringTable3.GetString("", 61152)] = 'Ô';
		CharacterMap[StringTable3.GetString("", 58049)] = 'À';
		CharacterMap[StringTable3.GetString("", 62885)] = '¬';
		// The escape is U+00AD, the soft hyphen, which would be invisible if written as a literal
		// in source.
		CharacterMap[StringTable3.GetString("", 60975)] = '\u00AD';
		CharacterMap[StringTable3.GetString("", 62107)] = '®';
		CharacterMap[StringTable3.GetString("", 57434)] = '¯';
		CharacterMap[StringTable3.GetString("", 59487)] = '«';
		CharacterMap[StringTable3.GetString("", 59066)] = '¿';
		CharacterMap[StringTable3.GetString("", 60750)] = 'Ü';
		CharacterMap[StringTable3.GetString("", 61452)] = 'Ý';
		CharacterMap[StringTable3.GetString("", 59710)] = 'Þ';
		CharacterMap[StringTable3.GetString("", 63529)] = 'ß';
		CharacterMap[StringTable3.GetString("", 62032)] = 'Û';
		CharacterMap[StringTable3.GetString("", 62628)] = '"';
		CharacterMap[StringTable3.GetString("", 60488)] = '¶';
		CharacterMap[StringTable3.GetString("", 63717)] = '$';
		CharacterMap[StringTable3.GetString("", 61371)] = 'Æ';
		CharacterMap[StringTable3.GetString("", 62910)] = 'Ñ';
		CharacterMap[StringTable3.GetString("", 58460)] = 'Î';
		CharacterMap[StringTable3.GetString("", 63687)] = 'Ï';
		CharacterMap[StringTable3.GetString("", 62020)] = '\'';
		CharacterMap[StringTable3.GetString("", 59314)] = 'Õ';
		CharacterMap[StringTable3.GetString("", 61174)] = 'å';
		CharacterMap[StringTable3.GetString("", 63553)] = '-';
		CharacterMap[StringTable3.GetString("", 58449)] = '*';
		CharacterMap[StringTable3.GetString("", 61908)] = '·';
		CharacterMap[StringTable3.GetString("", 63478)] = 'Ö';
		CharacterMap[StringTable3.GetString("", 60771)] = 'µ';
		CharacterMap[StringTable3.GetString("", 61609)] = '¥';
		CharacterMap[StringTable3.GetString("", 58072)] = 'Ð';
		CharacterMap[StringTable3.GetString("", 58800)] = 'Ù';
		CharacterMap[StringTable3.GetString("", 58598)] = 'Ú';
		CharacterMap[StringTable3.GetString("", 63402)] = 'Ç';
		CharacterMap[StringTable3.GetString("", 62638)] = 'È';
		CharacterMap[StringTable3.GetString("", 61740)] = 'ò';
		CharacterMap[StringTable3.GetString("", 61174)] = '\\';
		CharacterMap[StringTable3.GetString("", 59685)] = '~';
		CharacterMap[StringTable3.GetString("", 58355)] = '@';
		CharacterMap[StringTable3.GetString("", 59025)] = '»';
		CharacterMap[StringTable3.GetString("", 59962)] = '¹';
		CharacterMap[StringTable3.GetString("", 57758)] = 'º';
		CharacterMap[StringTable3.GetString("", 58227)] = '£';
		CharacterMap[StringTable3.GetString("", 63697)] = '³';
		CharacterMap[StringTable3.GetString("", 61765)] = 'Ì';
		CharacterMap[StringTable3.GetString("", 58591)] = 'É';
		CharacterMap[StringTable3.GetString("", 60679)] = 'Ë';
		CharacterMap[StringTable3.GetString("", 61710)] = 'Í';
		CharacterMap[StringTable3.GetString("", 61357)] = 'Ê';
		CharacterMap[StringTable3.GetString("", 61722)] = 'Å';
		CharacterMap[StringTable3.GetString("", 62480)] = 'Ä';
		CharacterMap[StringTable3.GetString("", 62664)] = '^';
		CharacterMap[StringTable3.GetString("", 63692)] = '×';
		CharacterMap[StringTable3.GetString("", 63197)] = 'ó';
		CharacterMap[StringTable3.GetString("", 60102)] = 'õ';
		CharacterMap[StringTable3.GetString("", 62094)] = 'á';
		CharacterMap[StringTable3.GetString("", 58789)] = 'ñ';
		// Plain ASCII letters are values too. A name that maps to an ordinary letter still takes
		// the table path in Get, so it is drawn in the substituted FontFace rather than the
		// caller's font.
		CharacterMap[StringTable3.GetString("", 61773)] = 'A';
		CharacterMap[StringTable3.GetString("", 59505)] = 'B';
		CharacterMap[StringTable3.GetString("", 61709)] = 'G';
		CharacterMap[StringTable3.GetString("", 57701)] = 'D';
		CharacterMap[StringTable3.GetString("", 62166)] = 'E';
		CharacterMap[StringTable3.GetString("", 61522)] = 'Z';
		CharacterMap[StringTable3.GetString("", 62195)] = 'H';
		CharacterMap[StringTable3.GetString("", 59055)] = 'Q';
		CharacterMap[StringTable3.GetString("", 58594)] = 'I';
		CharacterMap[StringTable3.GetString("", 62261)] = 'K';
		CharacterMap[StringTable3.GetString("", 58605)] = 'L';
		CharacterMap[StringTable3.GetString("", 60117)] = 'M';
		CharacterMap[StringTable3.GetString("", 59813)] = 'N';
		CharacterMap[StringTable3.GetString("", 57490)] = 'X';
		CharacterMap[StringTable3.GetString("", 62496)] = 'O';
		CharacterMap[StringTable3.GetString("", 63374)] = 'P';
		CharacterMap[StringTable3.GetString("", 63044)] = 'R';
		CharacterMap[StringTable3.GetString("", 60302)] = 'S';
		CharacterMap[StringTable3.GetString("", 57531)] = 'T';
		CharacterMap[StringTable3.GetString("", 58283)] = 'U';
		CharacterMap[StringTable3.GetString("", 58885)] = 'F';
		CharacterMap[StringTable3.GetString("", 58942)] = 'C';
		CharacterMap[StringTable3.GetString("", 61736)] = 'Y';
		CharacterMap[StringTable3.GetString("", 62957)] = 'W';
		CharacterMap[StringTable3.GetString("", 61684)] = 'a';
		CharacterMap[StringTable3.GetString("", 60962)] = 'b';
		CharacterMap[StringTable3.GetString("", 61534)] = 'g';
		CharacterMap[StringTable3.GetString("", 59297)] = 'd';
		CharacterMap[StringTable3.GetString("", 61862)] = 'e';
		CharacterMap[StringTable3.GetString("", 63666)] = 'z';
		CharacterMap[StringTable3.GetString("", 59825)] = 'h';
		CharacterMap[StringTable3.GetString("", 57907)] = 'q';
		CharacterMap[StringTable3.GetString("", 59400)] = 'i';
		CharacterMap[StringTable3.GetString("", 59112)] = 'k';
		CharacterMap[StringTable3.GetString("", 59869)] = 'l';
		CharacterMap[StringTable3.GetString("", 58762)] = 'm';
		CharacterMap[StringTable3.GetString("", 57935)] = 'n';
		CharacterMap[StringTable3.GetString("", 59534)] = 'x';
		CharacterMap[StringTable3.GetString("", 60812)] = 'o';
		CharacterMap[StringTable3.GetString("", 63199)] = 'p';
		CharacterMap[StringTable3.GetString("", 63684)] = 'r';
		CharacterMap[StringTable3.GetString("", 61738)] = 'V';
		CharacterMap[StringTable3.GetString("", 62296)] = 's';
		CharacterMap[StringTable3.GetString("", 62840)] = 't';
		CharacterMap[StringTable3.GetString("", 60302)] = 'u';
		CharacterMap[StringTable3.GetString("", 62994)] = 'f';
		CharacterMap[StringTable3.GetString("", 61375)] = 'c';
		CharacterMap[StringTable3.GetString("", 59047)] = 'à';
		CharacterMap[StringTable3.GetString("", 58676)] = 'y';
		CharacterMap[StringTable3.GetString("", 62675)] = 'w';
		CharacterMap[StringTable3.GetString("", 60026)] = 'J';
		CharacterMap[StringTable3.GetString("", 59527)] = '¡';
		CharacterMap[StringTable3.GetString("", 58457)] = 'j';
		CharacterMap[StringTable3.GetString("", 58711)] = 'v';
		CharacterMap[StringTable3.GetString("", 60860)] = 'ª';
		CharacterMap[StringTable3.GetString("", 61743)] = '§';
		CharacterMap[StringTable3.GetString("", 61693)] = '©';
		CharacterMap[StringTable3.GetString("", 59370)] = '¨';
		// Characters repeat across entries ('A' was also assigned earlier), so the same character
		// can be stored under more than one key. A reverse lookup from character to name would
		// therefore not give a single answer.
		CharacterMap[StringTable3.GetString("", 62719)] = 'A';
		CharacterMap[StringTable3.GetString("", 59805)] = 'B';
		CharacterMap[StringTable3.GetString("", 57896)] = 'C';
		CharacterMap[StringTable3.GetString("", 61894)] = 'D';
		CharacterMap[StringTable3.GetString("", 59041)] = 'E';
		CharacterMap[StringTable3.GetString("", 61814)] = 'H';
		CharacterMap[StringTable3.GetString("", 59107)] = 'G';
		CharacterMap[StringTable3.GetString("", 59474)] = 'I';
		CharacterMap[StringTable3.GetString("", 63600)] = 'K';
		CharacterMap[StringTable3.GetString("", 61078)] = 'L';
		CharacterMap[StringTable3.GetString("", 58118)] = 'M';
		CharacterMap[StringTable3.GetString("", 58138)] = 'N';
		CharacterMap[StringTable3.GetString("", 63299)] = 'W';
		CharacterMap[StringTable3.GetString("", 60348)] = 'O';
		CharacterMap[StringTable3.GetString("", 61688)] = 'F';
		CharacterMap[StringTable3.GetString("", 58927)] = 'P';
		CharacterMap[StringTable3.GetString("", 57461)] = '²';
		CharacterMap[StringTable3.GetString("", 63135)] = 'Y';
		CharacterMap[StringTable3.GetString("", 60912)] = 'R';
		CharacterMap[StringTable3.GetString("", 63677)] = 'S';
		CharacterMap[StringTable3.GetString("", 57622)] = 'T';
		CharacterMap[StringTable3.GetString("", 59609)] = 'Q';
		CharacterMap[StringTable3.GetString("", 62321)] = 'U';
		CharacterMap[StringTable3.GetString("", 57732)] = 'X';
		CharacterMap[StringTable3.GetString("", 61010)] = 'Z';
		CharacterMap[StringTable3.GetString("", 57514)] = 'À';
		CharacterMap[StringTable3.GetString("", 61770)] = 'a';
		CharacterMap[StringTable3.GetString("", 58033)] = 'Ù';
		CharacterMap[StringTable3.GetString("", 57645)] = 'Ð';
		CharacterMap[StringTable3.GetString("", 61464)] = '»';
		CharacterMap[StringTable3.GetString("", 58416)] = 'b';
		CharacterMap[StringTable3.GetString("", 61853)] = 'Ç';
		CharacterMap[StringTable3.GetString("", 61893)] = 'c';
		CharacterMap[StringTable3.GetString("", 60722)] = '§';
		CharacterMap[StringTable3.GetString("", 60418)] = '@';
		CharacterMap[StringTable3.GetString("", 60934)] = 'Ó';
		CharacterMap[StringTable3.GetString("", 60662)] = '¿';
		CharacterMap[StringTable3.GetString("", 58419)] = 'È';
		CharacterMap[StringTable3.GetString("", 61304)] = 'ß';
		CharacterMap[StringTable3.GetString("", 60742)] = '¯';
		CharacterMap[StringTable3.GetString("", 62904)] = 'd';
		CharacterMap[StringTable3.GetString("", 59325)] = '¨';
		CharacterMap[StringTable3.GetString("", 58718)] = '¸';
		CharacterMap[StringTable3.GetString("", 57625)] = 'Æ';
		CharacterMap[StringTable3.GetString("", 61844)] = 'e';
		CharacterMap[StringTable3.GetString("", 60324)] = 'º';
		CharacterMap[StringTable3.GetString("", 62081)] = 'h';
		CharacterMap[StringTable3.GetString("", 60817)] = 'ð';
		CharacterMap[StringTable3.GetString("", 63419)] = '$';
		CharacterMap[StringTable3.GetString("", 63322)] = '"';
		CharacterMap[StringTable3.GetString("", 61744)] = '¤';
		CharacterMap[StringTable3.GetString("", 58648)] = 'g';
		CharacterMap[StringTable3.GetString("", 62502)] = '³';
		CharacterMap[StringTable3.GetString("", 58873)] = 'Û';
		CharacterMap[StringTable3.GetString("", 57679)] = '«';
		CharacterMap[StringTable3.GetString("", 61161)] = '©';
		CharacterMap[StringTable3.GetString("", 57965)] = '¼';
		CharacterMap[StringTable3.GetString("", 62534)] = '¾';
		CharacterMap[StringTable3.GetString("", 61548)] = 'Á';
		CharacterMap[StringTable3.GetString("", 63556)] = '¥';
		CharacterMap[StringTable3.GetString("", 62683)] = 'ò';
		CharacterMap[StringTable3.GetString("", 61647)] = 'i';
		CharacterMap[StringTable3.GetString("", 61980)] = 'Î';
		CharacterMap[StringTable3.GetString("", 63335)] = 'k';
		CharacterMap[StringTable3.GetString("", 59362)] = 'Ü';
		CharacterMap[StringTable3.GetString("", 63377)] = 'l';
		CharacterMap[StringTable3.GetString("", 61615)] = 'á';
		CharacterMap[StringTable3.GetString("", 59798)] = 'ï';
		CharacterMap[StringTable3.GetString("", 58905)] = 'ô';
		CharacterMap[StringTable3.GetString("", 62378)] = 'î';
		CharacterMap[StringTable3.GetString("", 58868)] = 'í';
		CharacterMap[StringTable3.GetString("", 61307)] = 'ì';
		CharacterMap[StringTable3.GetString("", 58541)] = 'ë';
		CharacterMap[StringTable3.GetString("", 62372)] = 'ê';
		CharacterMap[StringTable3.GetString("", 57660)] = 'é';
		CharacterMap[StringTable3.GetString("", 58081)] = 'è';
		CharacterMap[StringTable3.GetString("", 59402)] = 'ç';
		CharacterMap[StringTable3.GetString("", 59566)] = 'æ';
		CharacterMap[StringTable3.GetString("", 63320)] = 'þ';
		CharacterMap[StringTable3.GetString("", 61145)] = 'ý';
		CharacterMap[StringTable3.GetString("", 59155)] = 'ü';
		CharacterMap[StringTable3.GetString("", 57526)] = 'û';
		CharacterMap[StringTable3.GetString("", 63640)] = 'ú';
		CharacterMap[StringTable3.GetString("", 61957)] = 'ù';
		CharacterMap[StringTable3.GetString("", 59289)] = 'ø';
		CharacterMap[StringTable3.GetString("", 60427)] = '÷';
		CharacterMap[StringTable3.GetString("", 58701)] = 'ö';
		CharacterMap[StringTable3.GetString("", 62213)] = '¬';
		CharacterMap[StringTable3.GetString("", 62376)] = '£';
		CharacterMap[StringTable3.GetString("", 63720)] = '*';
		CharacterMap[StringTable3.GetString("", 60193)] = 'à';
		CharacterMap[StringTable3.GetString("", 60371)] = '-';
		CharacterMap[StringTable3.GetString("", 58626)] = 'm';
		CharacterMap[StringTable3.GetString("", 61350)] = 'Ñ';
		CharacterMap[StringTable3.GetString("", 57626)] = '¹';
		CharacterMap[StringTable3.GetString("", 62265)] = 'Ø';
		CharacterMap[StringTable3.GetString("", 62366)] = 'Ï';
		CharacterMap[StringTable3.GetString("", 58665)] = 'Ë';
		CharacterMap[StringTable3.GetString("", 60227)] = 'n';
		CharacterMap[StringTable3.GetString("", 58258)] = 'w';
		CharacterMap[StringTable3.GetString("", 58859)] = 'o';
		CharacterMap[StringTable3.GetString("", 63452)] = 'Å';
		CharacterMap[StringTable3.GetString("", 59585)] = 'Ú';
		CharacterMap[StringTable3.GetString("", 57945)] = 'Ä';
		CharacterMap[StringTable3.GetString("", 59331)] = '¶';
		CharacterMap[StringTable3.GetString("", 58430)] = '^';
		CharacterMap[StringTable3.GetString("", 61515)] = 'f';
		CharacterMap[StringTable3.GetString("", 59847)] = 'p';
		CharacterMap[StringTable3.GetString("", 59966)] = 'v';
		CharacterMap[StringTable3.GetString("", 59497)] = '±';
		CharacterMap[StringTable3.GetString("", 61850)] = '¢';
		CharacterMap[StringTable3.GetString("", 57940)] = 'Õ';
		CharacterMap[StringTable3.GetString("", 59361)] = 'µ';
		CharacterMap[StringTable3.GetString("", 57510)] = 'y';
		CharacterMap[StringTable3.GetString("", 58741)] = 'Þ';
		CharacterMap[StringTable3.GetString("", 58235)] = 'Ö';
		CharacterMap[StringTable3.GetString("", 58383)] = '`';
		CharacterMap[StringTable3.GetString("", 61516)] = 'ñ';
		CharacterMap[StringTable3.GetString("", 60084)] = '®';
		CharacterMap[StringTable3.GetString("", 61656)] = 'Â';
		CharacterMap[StringTable3.GetString("", 62109)] = 'Ò';
		CharacterMap[StringTable3.GetString("", 60688)] = 'r';
		CharacterMap[StringTable3.GetString("", 62098)] = '×';
		CharacterMap[StringTable3.GetString("", 62757)] = 's';
		CharacterMap[StringTable3.GetString("", 62964)] = 'V';
		CharacterMap[StringTable3.GetString("", 61459)] = '~';
		CharacterMap[StringTable3.GetString("", 60635)] = 'ª';
		CharacterMap[StringTable3.GetString("", 59778)] = 'Ì';
		CharacterMap[StringTable3.GetString("", 61273)] = 'Í';
		CharacterMap[StringTable3.GetString("", 62491)] = 'å';
		CharacterMap[StringTable3.GetString("", 59554)] = 'É';
		CharacterMap[StringTable3.GetString("", 59244)] = 'Ê';
		CharacterMap[StringTable3.GetString("", 59846)] = 't';
		CharacterMap[StringTable3.GetString("", 63579)] = '\\';
		CharacterMap[StringTable3.GetString("", 61295)] = 'q';
		CharacterMap[StringTable3.GetString("", 57781)] = 'J';
		CharacterMap[StringTable3.GetString("", 62895)] = '´';
		CharacterMap[StringTable3.GetString("", 63134)] = 'Ô';
		CharacterMap[StringTable3.GetString("", 57465)] = 'Ý';
		CharacterMap[StringTable3.GetString("", 59487)] = '\u00AD';
		CharacterMap[StringTable3.GetString("", 57348)] = '¡';
		CharacterMap[StringTable3.GetString("", 61950)] = 'u';
		CharacterMap[StringTable3.GetString("", 60360)] = '½';
		CharacterMap[StringTable3.GetString("", 58816)] = 'Ã';
		CharacterMap[StringTable3.GetString("", 61240)] = 'x';
		// This is the final entry. No value anywhere in the table is '\0', which keeps the '\0'
		// miss result of GetCorrespondingSymbol unambiguous. An entry added with '\0' as its value
		// would be indistinguishable from a missing name.
		CharacterMap[StringTable3.GetString("", 57493)] = 'z';
	}

	#endregion

	#region Methods

	/// <summary>
	/// Returns a single run for the name e, giving the table priority over numeric parsing. A table
	/// hit yields its character in a substituted face. A name such as "65" that is not a key yields
	/// 'A' in the caller's font. Any other text comes back unchanged in the caller's font. A
	/// numeric string that is also a key therefore resolves through the table, not as a code.
	/// </summary>
	public static TextRun Get(string e, FontFace font)
	{
		// Hashtable.ContainsKey throws ArgumentNullException for a null key. This call sits
		// outside the try block, so Get(null) passes that exception on to the caller instead of
		// reaching the literal fallback.
		char ch = GetCorrespondingSymbol(e);
		
		// The '\0' test is the only signal that the name was found, which relies on the table
		// never storing '\0' as a value.
		if (ch != '\0')
		{
			// The first constructor argument is fixed at 3, and aqov, aqox and aqoz are read from
			// the caller's font and passed in that order. The caller's FontFace is only read,
			// never returned on this path. A null font throws NullReferenceException here, but
			// only for names that hit the table.
			FontFace f = new FontFace(3, font.aqov, font.aqox, font.aqoz);
			// The run holds exactly one character, the mapped symbol, as a one-character string.
			return (new TextRun(ch.ToString(), f));
		}

		// Every exception raised inside this block is swallowed and control moves to the literal
		// fallback. That includes FormatException for non-numeric text, OverflowException for
		// numbers outside the int range, and anything thrown by the TextRun constructor on the
		// next lines, in which case a second TextRun is then attempted below.
		try
		{
			// int.Parse follows the current culture and accepts surrounding whitespace and a
			// leading sign. In the default unchecked context, the cast to ushort keeps only the
			// low 16 bits. For example, "65601" becomes 65601 − 65536 = 65, and "-1" becomes
			// 65535, so no in-range int is rejected at this step.
			ushort i = (ushort) int.Parse(e);
			// The ushort becomes the UTF-16 code unit of the same value, so 65 gives 'A' and 0
			// gives '\0'. Any value from 0 to 65535 is accepted, including surrogate code units
			// that stand alone in the resulting string.
			char c = (char) i;
			// A numeric name keeps the caller's font untouched, unlike a table hit, which switches
			// to the substituted face.
			return new TextRun(c.ToString(), font);
		}
		catch (Exception)
		{
		}		
		// Reached when the name is neither a key nor parseable as an int, for example "alpha". The
		// original text is returned as is, possibly several characters long, in the caller's font.
		return new TextRun(e, font);
	}

	// gets corresponding special symbol of letter
	public static char GetCorrespondingSymbol(string name)
	{
		// The lookup runs in two steps, ContainsKey and then the indexer. The cast unboxes the
		// stored object, so an entry added elsewhere with a value that is not a char would throw
		// InvalidCastException here. An absent name returns '\0' rather than throwing.
		return (CharacterMap.ContainsKey(name) ? ((char)CharacterMap[name]) : '\0');
	}
	#endregion

}
