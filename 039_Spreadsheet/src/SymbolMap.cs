using System;
using System.Collections;

/// <summary>
/// Maps symbol names to their characters.
/// </summary>
internal class SymbolMap
{
	public static readonly Hashtable CharacterMap;

	#region Static Constructor

	static SymbolMap()
	{
		CharacterMap = new Hashtable();
		CharacterMap[StringTable3.aorw("", 60311)] = 'ã';
		CharacterMap[StringTable3.aorw("", 57572)] = 'Ø';
		CharacterMap[StringTable3.aorw("", 61898)] = 'Ò';
		CharacterMap[StringTable3.aorw("", 61099)] = '±';
		CharacterMap[StringTable3.aorw("", 62063)] = '´';
		CharacterMap[StringTable3.aorw("", 61209)] = '¸';
		CharacterMap[StringTable3.aorw("", 62901)] = '¼';
		CharacterMap[StringTable3.aorw("", 60335)] = '¢';
		CharacterMap[StringTable3.aorw("", 59443)] = '²';
		CharacterMap[StringTable3.aorw("", 62153)] = '¤';
		CharacterMap[StringTable3.aorw("", 63459)] = 'ð';
		CharacterMap[StringTable3.aorw("", 61048)] = 'Á';
		CharacterMap[StringTable3.aorw("", 62439)] = 'Ã';
		CharacterMap[StringTable3.aorw("", 60281)] = 'Â';
		CharacterMap[StringTable3.aorw("", 61152)] = 'Ô';
		CharacterMap[StringTable3.aorw("", 58049)] = 'À';
		CharacterMap[StringTable3.aorw("", 62885)] = '¬';
		CharacterMap[StringTable3.aorw("", 60975)] = '\u00AD';
		CharacterMap[StringTable3.aorw("", 62107)] = '®';
		CharacterMap[StringTable3.aorw("", 57434)] = '¯';
		CharacterMap[StringTable3.aorw("", 59487)] = '«';
		CharacterMap[StringTable3.aorw("", 59066)] = '¿';
		CharacterMap[StringTable3.aorw("", 60750)] = 'Ü';
		CharacterMap[StringTable3.aorw("", 61452)] = 'Ý';
		CharacterMap[StringTable3.aorw("", 59710)] = 'Þ';
		CharacterMap[StringTable3.aorw("", 63529)] = 'ß';
		CharacterMap[StringTable3.aorw("", 62032)] = 'Û';
		CharacterMap[StringTable3.aorw("", 62628)] = '"';
		CharacterMap[StringTable3.aorw("", 60488)] = '¶';
		CharacterMap[StringTable3.aorw("", 63717)] = '$';
		CharacterMap[StringTable3.aorw("", 61371)] = 'Æ';
		CharacterMap[StringTable3.aorw("", 62910)] = 'Ñ';
		CharacterMap[StringTable3.aorw("", 58460)] = 'Î';
		CharacterMap[StringTable3.aorw("", 63687)] = 'Ï';
		CharacterMap[StringTable3.aorw("", 62020)] = '\'';
		CharacterMap[StringTable3.aorw("", 59314)] = 'Õ';
		CharacterMap[StringTable3.aorw("", 61174)] = 'å';
		CharacterMap[StringTable3.aorw("", 63553)] = '-';
		CharacterMap[StringTable3.aorw("", 58449)] = '*';
		CharacterMap[StringTable3.aorw("", 61908)] = '·';
		CharacterMap[StringTable3.aorw("", 63478)] = 'Ö';
		CharacterMap[StringTable3.aorw("", 60771)] = 'µ';
		CharacterMap[StringTable3.aorw("", 61609)] = '¥';
		CharacterMap[StringTable3.aorw("", 58072)] = 'Ð';
		CharacterMap[StringTable3.aorw("", 58800)] = 'Ù';
		CharacterMap[StringTable3.aorw("", 58598)] = 'Ú';
		CharacterMap[StringTable3.aorw("", 63402)] = 'Ç';
		CharacterMap[StringTable3.aorw("", 62638)] = 'È';
		CharacterMap[StringTable3.aorw("", 61740)] = 'ò';
		CharacterMap[StringTable3.aorw("", 61174)] = '\\';
		CharacterMap[StringTable3.aorw("", 59685)] = '~';
		CharacterMap[StringTable3.aorw("", 58355)] = '@';
		CharacterMap[StringTable3.aorw("", 59025)] = '»';
		CharacterMap[StringTable3.aorw("", 59962)] = '¹';
		CharacterMap[StringTable3.aorw("", 57758)] = 'º';
		CharacterMap[StringTable3.aorw("", 58227)] = '£';
		CharacterMap[StringTable3.aorw("", 63697)] = '³';
		CharacterMap[StringTable3.aorw("", 61765)] = 'Ì';
		CharacterMap[StringTable3.aorw("", 58591)] = 'É';
		CharacterMap[StringTable3.aorw("", 60679)] = 'Ë';
		CharacterMap[StringTable3.aorw("", 61710)] = 'Í';
		CharacterMap[StringTable3.aorw("", 61357)] = 'Ê';
		CharacterMap[StringTable3.aorw("", 61722)] = 'Å';
		CharacterMap[StringTable3.aorw("", 62480)] = 'Ä';
		CharacterMap[StringTable3.aorw("", 62664)] = '^';
		CharacterMap[StringTable3.aorw("", 63692)] = '×';
		CharacterMap[StringTable3.aorw("", 63197)] = 'ó';
		CharacterMap[StringTable3.aorw("", 60102)] = 'õ';
		CharacterMap[StringTable3.aorw("", 62094)] = 'á';
		CharacterMap[StringTable3.aorw("", 58789)] = 'ñ';
		CharacterMap[StringTable3.aorw("", 61773)] = 'A';
		CharacterMap[StringTable3.aorw("", 59505)] = 'B';
		CharacterMap[StringTable3.aorw("", 61709)] = 'G';
		CharacterMap[StringTable3.aorw("", 57701)] = 'D';
		CharacterMap[StringTable3.aorw("", 62166)] = 'E';
		CharacterMap[StringTable3.aorw("", 61522)] = 'Z';
		CharacterMap[StringTable3.aorw("", 62195)] = 'H';
		CharacterMap[StringTable3.aorw("", 59055)] = 'Q';
		CharacterMap[StringTable3.aorw("", 58594)] = 'I';
		CharacterMap[StringTable3.aorw("", 62261)] = 'K';
		CharacterMap[StringTable3.aorw("", 58605)] = 'L';
		CharacterMap[StringTable3.aorw("", 60117)] = 'M';
		CharacterMap[StringTable3.aorw("", 59813)] = 'N';
		CharacterMap[StringTable3.aorw("", 57490)] = 'X';
		CharacterMap[StringTable3.aorw("", 62496)] = 'O';
		CharacterMap[StringTable3.aorw("", 63374)] = 'P';
		CharacterMap[StringTable3.aorw("", 63044)] = 'R';
		CharacterMap[StringTable3.aorw("", 60302)] = 'S';
		CharacterMap[StringTable3.aorw("", 57531)] = 'T';
		CharacterMap[StringTable3.aorw("", 58283)] = 'U';
		CharacterMap[StringTable3.aorw("", 58885)] = 'F';
		CharacterMap[StringTable3.aorw("", 58942)] = 'C';
		CharacterMap[StringTable3.aorw("", 61736)] = 'Y';
		CharacterMap[StringTable3.aorw("", 62957)] = 'W';
		CharacterMap[StringTable3.aorw("", 61684)] = 'a';
		CharacterMap[StringTable3.aorw("", 60962)] = 'b';
		CharacterMap[StringTable3.aorw("", 61534)] = 'g';
		CharacterMap[StringTable3.aorw("", 59297)] = 'd';
		CharacterMap[StringTable3.aorw("", 61862)] = 'e';
		CharacterMap[StringTable3.aorw("", 63666)] = 'z';
		CharacterMap[StringTable3.aorw("", 59825)] = 'h';
		CharacterMap[StringTable3.aorw("", 57907)] = 'q';
		CharacterMap[StringTable3.aorw("", 59400)] = 'i';
		CharacterMap[StringTable3.aorw("", 59112)] = 'k';
		CharacterMap[StringTable3.aorw("", 59869)] = 'l';
		CharacterMap[StringTable3.aorw("", 58762)] = 'm';
		CharacterMap[StringTable3.aorw("", 57935)] = 'n';
		CharacterMap[StringTable3.aorw("", 59534)] = 'x';
		CharacterMap[StringTable3.aorw("", 60812)] = 'o';
		CharacterMap[StringTable3.aorw("", 63199)] = 'p';
		CharacterMap[StringTable3.aorw("", 63684)] = 'r';
		CharacterMap[StringTable3.aorw("", 61738)] = 'V';
		CharacterMap[StringTable3.aorw("", 62296)] = 's';
		CharacterMap[StringTable3.aorw("", 62840)] = 't';
		CharacterMap[StringTable3.aorw("", 60302)] = 'u';
		CharacterMap[StringTable3.aorw("", 62994)] = 'f';
		CharacterMap[StringTable3.aorw("", 61375)] = 'c';
		CharacterMap[StringTable3.aorw("", 59047)] = 'à';
		CharacterMap[StringTable3.aorw("", 58676)] = 'y';
		CharacterMap[StringTable3.aorw("", 62675)] = 'w';
		CharacterMap[StringTable3.aorw("", 60026)] = 'J';
		CharacterMap[StringTable3.aorw("", 59527)] = '¡';
		CharacterMap[StringTable3.aorw("", 58457)] = 'j';
		CharacterMap[StringTable3.aorw("", 58711)] = 'v';
		CharacterMap[StringTable3.aorw("", 60860)] = 'ª';
		CharacterMap[StringTable3.aorw("", 61743)] = '§';
		CharacterMap[StringTable3.aorw("", 61693)] = '©';
		CharacterMap[StringTable3.aorw("", 59370)] = '¨';
		CharacterMap[StringTable3.aorw("", 62719)] = 'A';
		CharacterMap[StringTable3.aorw("", 59805)] = 'B';
		CharacterMap[StringTable3.aorw("", 57896)] = 'C';
		CharacterMap[StringTable3.aorw("", 61894)] = 'D';
		CharacterMap[StringTable3.aorw("", 59041)] = 'E';
		CharacterMap[StringTable3.aorw("", 61814)] = 'H';
		CharacterMap[StringTable3.aorw("", 59107)] = 'G';
		CharacterMap[StringTable3.aorw("", 59474)] = 'I';
		CharacterMap[StringTable3.aorw("", 63600)] = 'K';
		CharacterMap[StringTable3.aorw("", 61078)] = 'L';
		CharacterMap[StringTable3.aorw("", 58118)] = 'M';
		CharacterMap[StringTable3.aorw("", 58138)] = 'N';
		CharacterMap[StringTable3.aorw("", 63299)] = 'W';
		CharacterMap[StringTable3.aorw("", 60348)] = 'O';
		CharacterMap[StringTable3.aorw("", 61688)] = 'F';
		CharacterMap[StringTable3.aorw("", 58927)] = 'P';
		CharacterMap[StringTable3.aorw("", 57461)] = '²';
		CharacterMap[StringTable3.aorw("", 63135)] = 'Y';
		CharacterMap[StringTable3.aorw("", 60912)] = 'R';
		CharacterMap[StringTable3.aorw("", 63677)] = 'S';
		CharacterMap[StringTable3.aorw("", 57622)] = 'T';
		CharacterMap[StringTable3.aorw("", 59609)] = 'Q';
		CharacterMap[StringTable3.aorw("", 62321)] = 'U';
		CharacterMap[StringTable3.aorw("", 57732)] = 'X';
		CharacterMap[StringTable3.aorw("", 61010)] = 'Z';
		CharacterMap[StringTable3.aorw("", 57514)] = 'À';
		CharacterMap[StringTable3.aorw("", 61770)] = 'a';
		CharacterMap[StringTable3.aorw("", 58033)] = 'Ù';
		CharacterMap[StringTable3.aorw("", 57645)] = 'Ð';
		CharacterMap[StringTable3.aorw("", 61464)] = '»';
		CharacterMap[StringTable3.aorw("", 58416)] = 'b';
		CharacterMap[StringTable3.aorw("", 61853)] = 'Ç';
		CharacterMap[StringTable3.aorw("", 61893)] = 'c';
		CharacterMap[StringTable3.aorw("", 60722)] = '§';
		CharacterMap[StringTable3.aorw("", 60418)] = '@';
		CharacterMap[StringTable3.aorw("", 60934)] = 'Ó';
		CharacterMap[StringTable3.aorw("", 60662)] = '¿';
		CharacterMap[StringTable3.aorw("", 58419)] = 'È';
		CharacterMap[StringTable3.aorw("", 61304)] = 'ß';
		CharacterMap[StringTable3.aorw("", 60742)] = '¯';
		CharacterMap[StringTable3.aorw("", 62904)] = 'd';
		CharacterMap[StringTable3.aorw("", 59325)] = '¨';
		CharacterMap[StringTable3.aorw("", 58718)] = '¸';
		CharacterMap[StringTable3.aorw("", 57625)] = 'Æ';
		CharacterMap[StringTable3.aorw("", 61844)] = 'e';
		CharacterMap[StringTable3.aorw("", 60324)] = 'º';
		CharacterMap[StringTable3.aorw("", 62081)] = 'h';
		CharacterMap[StringTable3.aorw("", 60817)] = 'ð';
		CharacterMap[StringTable3.aorw("", 63419)] = '$';
		CharacterMap[StringTable3.aorw("", 63322)] = '"';
		CharacterMap[StringTable3.aorw("", 61744)] = '¤';
		CharacterMap[StringTable3.aorw("", 58648)] = 'g';
		CharacterMap[StringTable3.aorw("", 62502)] = '³';
		CharacterMap[StringTable3.aorw("", 58873)] = 'Û';
		CharacterMap[StringTable3.aorw("", 57679)] = '«';
		CharacterMap[StringTable3.aorw("", 61161)] = '©';
		CharacterMap[StringTable3.aorw("", 57965)] = '¼';
		CharacterMap[StringTable3.aorw("", 62534)] = '¾';
		CharacterMap[StringTable3.aorw("", 61548)] = 'Á';
		CharacterMap[StringTable3.aorw("", 63556)] = '¥';
		CharacterMap[StringTable3.aorw("", 62683)] = 'ò';
		CharacterMap[StringTable3.aorw("", 61647)] = 'i';
		CharacterMap[StringTable3.aorw("", 61980)] = 'Î';
		CharacterMap[StringTable3.aorw("", 63335)] = 'k';
		CharacterMap[StringTable3.aorw("", 59362)] = 'Ü';
		CharacterMap[StringTable3.aorw("", 63377)] = 'l';
		CharacterMap[StringTable3.aorw("", 61615)] = 'á';
		CharacterMap[StringTable3.aorw("", 59798)] = 'ï';
		CharacterMap[StringTable3.aorw("", 58905)] = 'ô';
		CharacterMap[StringTable3.aorw("", 62378)] = 'î';
		CharacterMap[StringTable3.aorw("", 58868)] = 'í';
		CharacterMap[StringTable3.aorw("", 61307)] = 'ì';
		CharacterMap[StringTable3.aorw("", 58541)] = 'ë';
		CharacterMap[StringTable3.aorw("", 62372)] = 'ê';
		CharacterMap[StringTable3.aorw("", 57660)] = 'é';
		CharacterMap[StringTable3.aorw("", 58081)] = 'è';
		CharacterMap[StringTable3.aorw("", 59402)] = 'ç';
		CharacterMap[StringTable3.aorw("", 59566)] = 'æ';
		CharacterMap[StringTable3.aorw("", 63320)] = 'þ';
		CharacterMap[StringTable3.aorw("", 61145)] = 'ý';
		CharacterMap[StringTable3.aorw("", 59155)] = 'ü';
		CharacterMap[StringTable3.aorw("", 57526)] = 'û';
		CharacterMap[StringTable3.aorw("", 63640)] = 'ú';
		CharacterMap[StringTable3.aorw("", 61957)] = 'ù';
		CharacterMap[StringTable3.aorw("", 59289)] = 'ø';
		CharacterMap[StringTable3.aorw("", 60427)] = '÷';
		CharacterMap[StringTable3.aorw("", 58701)] = 'ö';
		CharacterMap[StringTable3.aorw("", 62213)] = '¬';
		CharacterMap[StringTable3.aorw("", 62376)] = '£';
		CharacterMap[StringTable3.aorw("", 63720)] = '*';
		CharacterMap[StringTable3.aorw("", 60193)] = 'à';
		CharacterMap[StringTable3.aorw("", 60371)] = '-';
		CharacterMap[StringTable3.aorw("", 58626)] = 'm';
		CharacterMap[StringTable3.aorw("", 61350)] = 'Ñ';
		CharacterMap[StringTable3.aorw("", 57626)] = '¹';
		CharacterMap[StringTable3.aorw("", 62265)] = 'Ø';
		CharacterMap[StringTable3.aorw("", 62366)] = 'Ï';
		CharacterMap[StringTable3.aorw("", 58665)] = 'Ë';
		CharacterMap[StringTable3.aorw("", 60227)] = 'n';
		CharacterMap[StringTable3.aorw("", 58258)] = 'w';
		CharacterMap[StringTable3.aorw("", 58859)] = 'o';
		CharacterMap[StringTable3.aorw("", 63452)] = 'Å';
		CharacterMap[StringTable3.aorw("", 59585)] = 'Ú';
		CharacterMap[StringTable3.aorw("", 57945)] = 'Ä';
		CharacterMap[StringTable3.aorw("", 59331)] = '¶';
		CharacterMap[StringTable3.aorw("", 58430)] = '^';
		CharacterMap[StringTable3.aorw("", 61515)] = 'f';
		CharacterMap[StringTable3.aorw("", 59847)] = 'p';
		CharacterMap[StringTable3.aorw("", 59966)] = 'v';
		CharacterMap[StringTable3.aorw("", 59497)] = '±';
		CharacterMap[StringTable3.aorw("", 61850)] = '¢';
		CharacterMap[StringTable3.aorw("", 57940)] = 'Õ';
		CharacterMap[StringTable3.aorw("", 59361)] = 'µ';
		CharacterMap[StringTable3.aorw("", 57510)] = 'y';
		CharacterMap[StringTable3.aorw("", 58741)] = 'Þ';
		CharacterMap[StringTable3.aorw("", 58235)] = 'Ö';
		CharacterMap[StringTable3.aorw("", 58383)] = '`';
		CharacterMap[StringTable3.aorw("", 61516)] = 'ñ';
		CharacterMap[StringTable3.aorw("", 60084)] = '®';
		CharacterMap[StringTable3.aorw("", 61656)] = 'Â';
		CharacterMap[StringTable3.aorw("", 62109)] = 'Ò';
		CharacterMap[StringTable3.aorw("", 60688)] = 'r';
		CharacterMap[StringTable3.aorw("", 62098)] = '×';
		CharacterMap[StringTable3.aorw("", 62757)] = 's';
		CharacterMap[StringTable3.aorw("", 62964)] = 'V';
		CharacterMap[StringTable3.aorw("", 61459)] = '~';
		CharacterMap[StringTable3.aorw("", 60635)] = 'ª';
		CharacterMap[StringTable3.aorw("", 59778)] = 'Ì';
		CharacterMap[StringTable3.aorw("", 61273)] = 'Í';
		CharacterMap[StringTable3.aorw("", 62491)] = 'å';
		CharacterMap[StringTable3.aorw("", 59554)] = 'É';
		CharacterMap[StringTable3.aorw("", 59244)] = 'Ê';
		CharacterMap[StringTable3.aorw("", 59846)] = 't';
		CharacterMap[StringTable3.aorw("", 63579)] = '\\';
		CharacterMap[StringTable3.aorw("", 61295)] = 'q';
		CharacterMap[StringTable3.aorw("", 57781)] = 'J';
		CharacterMap[StringTable3.aorw("", 62895)] = '´';
		CharacterMap[StringTable3.aorw("", 63134)] = 'Ô';
		CharacterMap[StringTable3.aorw("", 57465)] = 'Ý';
		CharacterMap[StringTable3.aorw("", 59487)] = '\u00AD';
		CharacterMap[StringTable3.aorw("", 57348)] = '¡';
		CharacterMap[StringTable3.aorw("", 61950)] = 'u';
		CharacterMap[StringTable3.aorw("", 60360)] = '½';
		CharacterMap[StringTable3.aorw("", 58816)] = 'Ã';
		CharacterMap[StringTable3.aorw("", 61240)] = 'x';
		CharacterMap[StringTable3.aorw("", 57493)] = 'z';
	}

	#endregion

	#region Methods

	public static TextRun Get(string e, FontFace font)
	{
		char ch = GetCorrespondingSymbol(e);
		
		if (ch != '\0')
		{
			FontFace f = new FontFace(3, font.aqov, font.aqox, font.aqoz);
			return (new TextRun(ch.ToString(), f));
		}

		try
		{
			ushort i = (ushort) int.Parse(e);
			char c = (char) i;
			return new TextRun(c.ToString(), font);
		}
		catch (Exception)
		{
		}		
		return new TextRun(e, font);
	}

	// gets corresponding special symbol of letter
	public static char GetCorrespondingSymbol(string name)
	{
		return (CharacterMap.ContainsKey(name) ? ((char)CharacterMap[name]) : '\0');
	}
	#endregion

}
