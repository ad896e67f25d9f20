/*
 * Converts between library style values and the text and numbers of spreadsheet XML: colors,
 * alignments, pattern styles, booleans, chart positions, cell and range addresses, column widths
 * and drawing units. Colors go through a 0–255 hue/lightness/saturation model: ReadColorElement
 * takes a base color from the first attribute of a color element, and AdjustBrightness applies an
 * optional second-attribute shift by calling ColorToHsl, changing lightness and calling
 * HslToColor. Enum-to-text writers look values up in parallel static arrays filled once by the
 * static constructor, while most parsers use switch expressions or chains of string comparisons.
 * ParseSystemColor keeps a lazily built dictionary in LookupTables.LookupTable27 that every later
 * call reuses.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Xml;
using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.BaseClasses;
using Charts = Bytescout.Spreadsheet.Charts;
using Constants = Bytescout.Spreadsheet.Constants;
using OpenXML = Bytescout.Spreadsheet.OpenXML;

internal class XlsxStyleConverter
{
	/// <summary>
	/// Hue, lightness, saturation and RGB channels in this class all use a 0–255 scale; the
	/// conversion methods write the 255 bound and its fractions (42.5, 85, 127.5, 170) as literals
	/// rather than through these constants.
	/// </summary>
	private const double HlsMax = 255.0;

	private const double RgbMax = 255.0;

	private const double HueUndefined = 170.0;

	/// <summary>
	/// PatternStyles and PatternStyleNames are parallel arrays: the name at index i is written for
	/// the style at index i, so both must keep the same length and order.
	/// </summary>
	private static Constants.PatternStyle[] PatternStyles;

	private static string[] PatternStyleNames;

	private static Constants.AlignmentHorizontal[] HorizontalAlignments;

	private static string[] HorizontalAlignmentNames;

	private static Constants.AlignmentVertical[] VerticalAlignments;

	private static string[] VerticalAlignmentNames;

	/// <summary>
	/// Fills the three pairs of parallel lookup arrays once, before any static member is used; each
	/// enum array must stay index-aligned with its names array.
	/// </summary>
	static XlsxStyleConverter()
	{
		PatternStyles = new Constants.PatternStyle[19]
		{
			Constants.PatternStyle.None,
			Constants.PatternStyle.Solid,
			Constants.PatternStyle.Gray75,
			Constants.PatternStyle.Gray50,
			Constants.PatternStyle.Gray25,
			Constants.PatternStyle.Gray16,
			Constants.PatternStyle.Gray8,
			Constants.PatternStyle.Horizontal,
			Constants.PatternStyle.Vertical,
			Constants.PatternStyle.Down,
			Constants.PatternStyle.Up,
			Constants.PatternStyle.Checker,
			Constants.PatternStyle.CrissCross,
			Constants.PatternStyle.LightHorizontal,
			Constants.PatternStyle.LightVertical,
			Constants.PatternStyle.LightDown,
			Constants.PatternStyle.LightUp,
			Constants.PatternStyle.Grid,
			Constants.PatternStyle.SemiGray75
		};
		// Entry 0 is the fallback that PatternStyleToString returns for any style missing from
		// PatternStyles; TickMarkToString returns the same string for TickMark.None.
		PatternStyleNames = new string[19]
		{
			StringDecoder.Decode("ı", 62779),
			StringDecoder.Decode("ŏ", 61471),
			StringDecoder.Decode("Ʉ", 63522),
			StringDecoder.Decode("ǒ", 61256),
			StringDecoder.Decode("ɑ", 58987),
			StringDecoder.Decode("Ʌ", 60322),
			StringDecoder.Decode("ȯ", 59443),
			StringDecoder.Decode("Ɍ", 62450),
			StringDecoder.Decode("ȒȒ", 59784),
			StringDecoder.Decode("Ƀ", 63705),
			StringDecoder.Decode("ȉ", 63407),
			StringDecoder.Decode("Ƀ", 59813),
			StringDecoder.Decode("ɌȖ", 59766),
			StringDecoder.Decode("ȕ", 63610),
			StringDecoder.Decode("ƍ", 60200),
			StringDecoder.Decode("ǒȓ", 62378),
			StringDecoder.Decode("ƌ", 61516),
			StringDecoder.Decode("ɂ", 60279),
			StringDecoder.Decode("Ʉʋ", 58847)
		};
		HorizontalAlignments = new Constants.AlignmentHorizontal[8]
		{
			Constants.AlignmentHorizontal.Centered,
			Constants.AlignmentHorizontal.CenteredSelect,
			Constants.AlignmentHorizontal.Distributed,
			Constants.AlignmentHorizontal.Filled,
			Constants.AlignmentHorizontal.General,
			Constants.AlignmentHorizontal.Justified,
			Constants.AlignmentHorizontal.Left,
			Constants.AlignmentHorizontal.Right
		};
		// Entry 0 is the name for Centered and also the fallback in HorizontalAlignmentToString;
		// the Distributed entry is built from the same Decode call as the vertical Distributed
		// name, so both yield the same text.
		HorizontalAlignmentNames = new string[8]
		{
			StringDecoder.Decode("Ȝʽ", 61941),
			StringDecoder.Decode("Ȟʼʉ", 63224),
			StringDecoder.Decode("ȝʽƀ", 59463),
			StringDecoder.Decode("ʿƃǁ", 63477),
			StringDecoder.Decode("ɾǝ", 62701),
			StringDecoder.Decode("Ȟɵȁ", 62643),
			StringDecoder.Decode("Ƚȼȁ", 62614),
			StringDecoder.Decode("Ⱦʼʈ", 63680)
		};
		VerticalAlignments = new Constants.AlignmentVertical[5]
		{
			Constants.AlignmentVertical.Bottom,
			Constants.AlignmentVertical.Centered,
			Constants.AlignmentVertical.Distributed,
			Constants.AlignmentVertical.Justified,
			Constants.AlignmentVertical.Top
		};
		// Order matches VerticalAlignments: Bottom, Centered, Distributed, Justified, Top; entry 0
		// (Bottom) is the fallback for unknown values.
		VerticalAlignmentNames = new string[5] { StringDecoder.Decode("Ǒȸ", 61353), StringDecoder.Decode("Ȝʽ", 61941), StringDecoder.Decode("ȝʽƀ", 59463), StringDecoder.Decode("ʿƃǁ", 62643), StringDecoder.Decode("ȵƐ", 60430) };
	}

	/// <summary>
	/// A non-negative hsdoubleValue moves lightness toward 255 by that fraction, and a negative one
	/// scales lightness toward 0; hue and saturation are left unchanged.
	/// </summary>
	public static Color AdjustBrightness(Color c0, double hsdoubleValue)
	{
		ColorToHsl(c0, out var h, out var l, out var s);
		if (hsdoubleValue >= 0.0)
		{
			// Simplifies to l*(1-t) + 255*t; for l = 100 and t = 0.5 this is 50 + 127.5 = 177.5,
			// truncated to 177.
			l = (int)(l * (1.0 - hsdoubleValue) + (255.0 - 255.0 * (1.0 - hsdoubleValue)));
		}
		else
		{
			// For l = 100 and t = -0.25 the result is 100 * 0.75 = 75; a value of -1 gives black
			// lightness 0.
			l = (int)((double)l * (1.0 + hsdoubleValue));
		}
		return HslToColor(h, l, s);
	}

	/// <summary>
	/// The out parameters are, in order, hue, lightness and saturation, all on 0–255; for pure red
	/// (255, 0, 0) it returns hue 0, lightness 128 and saturation about 255.
	/// </summary>
	public static void ColorToHsl(Color c, out double doubleValue, out double h, out double s)
	{
		double r = c.R;
		double g = c.G;
		double b = c.B;
		double hk = Math.Max(Math.Max(r, g), b);
		double min = Math.Min(Math.Min(r, g), b);
		// (max + min) / 2 plus 0.5 for rounding, since (max + min) * 255 / 510 is their average.
		double lightness = ((hk + min) * 255.0 + 255.0) / 510.0;
		h = lightness;
		// Grey input (max equals min) has no hue; both hue and saturation are set to 0, which also
		// avoids dividing by max - min below.
		if (Math.Abs(hk - min) < double.Epsilon)
		{
			s = 0.0;
			doubleValue = 0.0;
			return;
		}
		// Saturation divides the channel spread by max + min for darker colors and by 510 - max -
		// min for lighter ones, so it stays within about 0–255 in both halves.
		s = ((!(h <= 127.5)) ? ((hk - min) * 255.0 + 0.5) / (510.0 - hk - min) : ((hk - min) * 255.0 + 0.5) / (hk + min));
		// Each delta measures how far a channel is below the maximum, scaled so a full spread
		// equals 42.5, one sixth of the 0–255 hue circle.
		double redDelta = ((hk - r) * 42.5 + 0.5) / (hk - min);
		double greenDelta = ((hk - g) * 42.5 + 0.5) / (hk - min);
		double blueDelta = ((hk - b) * 42.5 + 0.5) / (hk - min);
		// The hue sector is chosen by which channel is largest: red is centred at 0, green at 85
		// and blue at 170; when two channels tie, red wins over green and green over blue.
		if (Math.Abs(r - hk) < double.Epsilon)
		{
			doubleValue = blueDelta - greenDelta;
		}
		else if (Math.Abs(g - hk) < double.Epsilon)
		{
			doubleValue = 85.0 + redDelta - blueDelta;
		}
		else
		{
			doubleValue = 170.0 + greenDelta - redDelta;
		}
		// Wraps hue back into 0–255, since the red branch can go negative and the other branches
		// can overshoot.
		if (doubleValue < 0.0)
		{
			doubleValue += 255.0;
		}
		if (doubleValue > 255.0)
		{
			doubleValue -= 255.0;
		}
	}

	/// <summary>
	/// Inverse of ColorToHsl, taking hue, lightness and saturation on 0–255; each channel is
	/// rounded to the nearest integer before Color.FromArgb.
	/// </summary>
	public static Color HslToColor(double h, double l, double s)
	{
		double red;
		double green;
		double blue;
		if (s != 0.0)
		{
			double m2;
			if (l <= 127.5)
			{
				// m2 is the upper bound of the channel range; below mid-lightness it grows with
				// saturation from l, above it blends toward 255.
				m2 = (l * (255.0 + s) + 0.5) / 255.0;
			}
			else
			{
				m2 = l + s - (l * s + 0.5) / 255.0;
			}
			// m1, the lower bound, mirrors m2 around l, so the channel values average to the
			// requested lightness.
			double m1 = 2.0 * l - m2;
			red = (HueToChannel(m1, m2, h + 85.0) * 255.0 + 0.5) / 255.0;
			green = (HueToChannel(m1, m2, h) * 255.0 + 0.5) / 255.0;
			blue = (HueToChannel(m1, m2, h - 85.0) * 255.0 + 0.5) / 255.0;
		}
		else
		{
			// With zero saturation every channel equals the lightness, giving a grey.
			red = l * 255.0 / 255.0;
			green = red;
			blue = red;
		}
		// Color.FromArgb throws ArgumentException if a rounded channel falls outside 0–255, so
		// inputs are expected on the 0–255 scale.
		return Color.FromArgb((int)(red + 0.5), (int)(green + 0.5), (int)(blue + 0.5));
	}

	/// <summary>
	/// Maps a hue position on the 0–255 circle to a channel value between m1 and m2: a rising ramp
	/// up to 42.5, a plateau at m2 up to 127.5, a falling ramp up to 170 and m1 for the rest.
	/// </summary>
	private static double HueToChannel(double m1, double m2, double hsh)
	{
		// Only a single wrap is applied, which covers the offsets of plus or minus 85 that
		// HslToColor adds to hues within 0–255.
		if (hsh < 0.0)
		{
			hsh += 255.0;
		}
		if (hsh > 255.0)
		{
			hsh -= 255.0;
		}
		// The 0.5 added before dividing rounds the ramp like the other integer-style steps in this
		// class.
		if (hsh < 42.5)
		{
			return m1 + ((m2 - m1) * hsh + 0.5) / 42.5;
		}
		if (hsh < 127.5)
		{
			return m2;
		}
		if (hsh < 170.0)
		{
			return m1 + ((m2 - m1) * (170.0 - hsh) + 0.5) / 42.5;
		}
		return m1;
	}

	/// <summary>
	/// Looks the name up in a shared dictionary and returns the matching system color; a null or
	/// unknown name throws OpenXMLParserException.
	/// </summary>
	public static Color ParseSystemColor(string s)
	{
		if (s != null)
		{
			// The dictionary is built on the first call with a non-null name and stored in
			// LookupTables.LookupTable27, so later calls only do the lookup.
			if (LookupTables.LookupTable27 == null)
			{
				Dictionary<string, int> dictionary = new Dictionary<string, int>(30);
				dictionary.Add(StringDecoder.Decode("ģ˧˰˜ͯ˵˧˵˟", 61744), 0);
				dictionary.Add(StringDecoder.Decode("ƮǛǔ", 58052), 1);
				dictionary.Add(StringDecoder.Decode("ΌΏ˄ͷ˵˰˯͇z̉͒͌̅͒΋͈ͱι", 62998), 2);
				dictionary.Add(StringDecoder.Decode("˼˧˵Ψ˜͈˶˟ͻ˳͕͖˸Ϋφͤɦϑ", 63737), 3);
				dictionary.Add(StringDecoder.Decode("˼˧˵˰՚˽˸ΰ˔˴̂˸ͺ˲Ϊ͎͐̇̑", 60903), 4);
				dictionary.Add(StringDecoder.Decode("˼˧˵͇˲ΥΰΛΙΒΏ̧̭̼̊΀΁", 59091), 5);
				dictionary.Add(StringDecoder.Decode("̌̏ˍ́ΎΜ˔̂ͰΓͮѕ͇˷Ѕ̆̐Ͱ", 61682), 6);
				dictionary.Add(StringDecoder.Decode("ƒɠˇƠƟƟƎƟ͸̴̚ƅƗ", 59393), 7);
				dictionary.Add(StringDecoder.Decode("Ȑ˄ˍϽͷ˯˿ϥ˸͗ν˵ήϞ͈˶", 60373), 8);
				dictionary.Add(StringDecoder.Decode("̖̇˕μ˯ͱ̥ˆͅΓ͔ѝ͈˷ϠΓ˶", 60462), 9);
				dictionary.Add(StringDecoder.Decode("˼˧˵͇˲ΥˬϲΎ˯̧̭̼̊΀΁", 60205), 10);
				dictionary.Add(StringDecoder.Decode("ȡȗ̗ȝ˳˺˶̲˲ͮń̝ɾȗʌ", 58220), 11);
				dictionary.Add(StringDecoder.Decode("ŕŔ̑̃ȝ˶͌̓̌ɾȗʌɢɀɁ", 63117), 12);
				dictionary.Add(StringDecoder.Decode("ŕ̈́ɚʏ͔͍˵˺ͮʏ˼˴˶ͤ˩˲ͻάșɁ", 61116), 13);
				dictionary.Add(StringDecoder.Decode("ŕ̈́ɚʏ˴ͷͶͿͺΚɵ̶ȉȗɞʈɑ", 62587), 14);
				dictionary.Add(StringDecoder.Decode("ȨɎʍˀ˕˳͋̆ΚΫ̓˨̿̆̆̐", 60748), 15);
				dictionary.Add(StringDecoder.Decode("м˯˵˰͎ͤ˼͈ʺʴșȝβĝȳȀ", 60172), 16);
				dictionary.Add(StringDecoder.Decode("ǍǗǑǓϨϾϨϿ͉͢ˮʇ˵", 60087), 17);
				dictionary.Add(StringDecoder.Decode("˴͏̈́ͷ౼͔͔̿పϥͳͫа", 57492), 18);
				dictionary.Add(StringDecoder.Decode("ȧȤűȥŞʙ˲̵ʬʦʪʝɑɑʣɦ", 60122), 19);
				dictionary.Add(StringDecoder.Decode("ћѕ͕Ѧ́̊͒ɉɓɵɳɨɻɮɸ", 60733), 20);
				dictionary.Add(StringDecoder.Decode("ˊˑˍॆ͓ͩͯͷ̜Ψͧͯ̅˰̎", 60311), 21);
				dictionary.Add(StringDecoder.Decode("Šēǀȫɭͨ͛ͩȳ͌ͤˠ˸ʽƖ", 60752), 22);
				dictionary.Add(StringDecoder.Decode("͔˶̗ͰǕ˘ͯͷ̲˲ͮň̝ɾȗʌ", 59503), 23);
				dictionary.Add(StringDecoder.Decode("ˈ˕͔ͨ̀̑̀˘ˑ˴˵Τʷɧɡɴɦʿʺɢ", 59829), 24);
				dictionary.Add(StringDecoder.Decode("Ȝϑ͚Ѯ̎̃̇áʗɭʸʥʢʡʤʽʰ", 58688), 25);
				dictionary.Add(StringDecoder.Decode("ҞѺϕϤ̐̓Ιά΋ήĜɧĬħį", 59016), 26);
				dictionary.Add(StringDecoder.Decode("ˍ˘ͬ˰ϪͬΪ̳ͮͯ̏ͼͫ΋̾˷̰", 58384), 27);
				dictionary.Add(StringDecoder.Decode("˔˖̥͎̿ͦʳͳ̵˯̻ͶͶͻǓѾ˵˺̿", 60095), 28);
				dictionary.Add(StringDecoder.Decode("˔˖̥͎̿ͦʳͳ̵˯̻ͶͶͻǑ΅ȫɵʪʤͽθ", 63306), 29);
				LookupTables.LookupTable27 = dictionary;
			}
			// Several indexes map to the same system color, for example 0 and 8, and 11, 12 and
			// 24; the dictionary index only selects a switch case.
			if (LookupTables.LookupTable27.TryGetValue(s, out var index))
			{
				switch (index)
				{
				case 0:
					return SystemColors.ControlDark;
				case 1:
					return SystemColors.ControlLight;
				case 2:
					return SystemColors.ActiveBorder;
				case 3:
					return SystemColors.ActiveCaption;
				case 4:
					return SystemColors.AppWorkspace;
				case 5:
					return SystemColors.Desktop;
				case 6:
					return SystemColors.Control;
				case 7:
					return SystemColors.ControlLightLight;
				case 8:
					return SystemColors.ControlDark;
				case 9:
					return SystemColors.ActiveCaption;
				case 10:
					return SystemColors.InactiveCaption;
				case 11:
				case 12:
					return SystemColors.Menu;
				case 13:
				case 14:
					return SystemColors.ControlText;
				case 15:
					return SystemColors.GrayText;
				case 16:
					return SystemColors.Highlight;
				case 17:
					return SystemColors.HighlightText;
				case 18:
					return SystemColors.HotTrack;
				case 19:
					return SystemColors.InactiveBorder;
				case 20:
					return SystemColors.InactiveCaption;
				case 21:
					return SystemColors.InactiveCaptionText;
				case 22:
					return SystemColors.Info;
				case 23:
					return SystemColors.InfoText;
				case 24:
					return SystemColors.Menu;
				case 25:
					return SystemColors.MenuText;
				case 26:
					return SystemColors.ScrollBar;
				case 27:
					return SystemColors.Window;
				case 28:
					return SystemColors.WindowFrame;
				case 29:
					return SystemColors.WindowText;
				}
			}
		}
		// Reached both for null input and for names missing from the dictionary.
		throw new OpenXMLParserException(StringDecoder.Decode("ȝʽƀ̨̯̯ʼɵ˭˭̉˪˨̰˪˼Ϋ̬˽˷˪̇", 59166));
	}

	/// <summary>
	/// Matches after lowercasing, so any letter case is accepted; unknown names give Color.White,
	/// and a null argument throws NullReferenceException at ToLower.
	/// </summary>
	public static Color ParseNamedColor(string s)
	{
		switch (s.ToLower())
		{
		case "aliceblue":
			return Color.AliceBlue;
		case "antiquewhite":
			return Color.AntiqueWhite;
		case "aqua":
			return Color.Aqua;
		case "aquamarine":
			return Color.Aquamarine;
		case "azure":
			return Color.Azure;
		case "beige":
			return Color.Beige;
		case "bisque":
			return Color.Bisque;
		case "black":
			return Color.Black;
		case "blanchedalmond":
			return Color.BlanchedAlmond;
		case "blue":
			return Color.Blue;
		case "blueviolet":
			return Color.BlueViolet;
		case "brown":
			return Color.Brown;
		case "burlywood":
			return Color.BurlyWood;
		case "cadetblue":
			return Color.CadetBlue;
		case "chartreuse":
			return Color.Chartreuse;
		case "chocolate":
			return Color.Chocolate;
		case "coral":
			return Color.Coral;
		case "cornflowerblue":
			return Color.CornflowerBlue;
		case "cornsilk":
			return Color.Cornsilk;
		case "crimson":
			return Color.Crimson;
		case "cyan":
			return Color.Cyan;
		case "darkblue":
			return Color.DarkBlue;
		case "darkcyan":
			return Color.DarkCyan;
		case "darkgoldenrod":
			return Color.DarkGoldenrod;
		case "darkgray":
			return Color.DarkGray;
		case "darkgreen":
			return Color.DarkGreen;
		case "darkkhaki":
			return Color.DarkKhaki;
		case "darkmagenta":
			return Color.DarkMagenta;
		case "darkolivegreen":
			return Color.DarkOliveGreen;
		case "darkorange":
			return Color.DarkOrange;
		case "darkorchid":
			return Color.DarkOrchid;
		case "darkred":
			return Color.DarkRed;
		case "darksalmon":
			return Color.DarkSalmon;
		case "darkseagreen":
			return Color.DarkSeaGreen;
		case "darkslateblue":
			return Color.DarkSlateBlue;
		case "darkslategray":
			return Color.DarkSlateGray;
		case "darkturquoise":
			return Color.DarkTurquoise;
		case "darkviolet":
			return Color.DarkViolet;
		case "deeppink":
			return Color.DeepPink;
		case "deepskyblue":
			return Color.DeepSkyBlue;
		case "dimgray":
			return Color.DimGray;
		case "dodgerblue":
			return Color.DodgerBlue;
		case "firebrick":
			return Color.Firebrick;
		case "floralwhite":
			return Color.FloralWhite;
		case "forestgreen":
			return Color.ForestGreen;
		case "fuchsia":
			return Color.Fuchsia;
		case "gainsboro":
			return Color.Gainsboro;
		case "ghostwhite":
			return Color.GhostWhite;
		case "gold":
			return Color.Gold;
		case "goldenrod":
			return Color.Goldenrod;
		case "gray":
			return Color.Gray;
		case "green":
			return Color.Green;
		case "greenyellow":
			return Color.GreenYellow;
		case "honeydew":
			return Color.Honeydew;
		case "hotpink":
			return Color.HotPink;
		case "indianred":
			return Color.IndianRed;
		case "indigo":
			return Color.Indigo;
		case "ivory":
			return Color.Ivory;
		case "khaki":
			return Color.Khaki;
		case "lavender":
			return Color.Lavender;
		case "lavenderblush":
			return Color.LavenderBlush;
		case "lawngreen":
			return Color.LawnGreen;
		case "lemonchiffon":
			return Color.LemonChiffon;
		case "lightblue":
			return Color.LightBlue;
		case "lightcoral":
			return Color.LightCoral;
		case "lightcyan":
			return Color.LightCyan;
		case "lightgoldenrodyellow":
			return Color.LightGoldenrodYellow;
		case "lightgray":
			return Color.LightGray;
		case "lightgreen":
			return Color.LightGreen;
		case "lightpink":
			return Color.LightPink;
		case "lightsalmon":
			return Color.LightSalmon;
		case "lightseagreen":
			return Color.LightSeaGreen;
		case "lightskyblue":
			return Color.LightSkyBlue;
		case "lightslategray":
			return Color.LightSlateGray;
		case "lightsteelblue":
			return Color.LightSteelBlue;
		case "lightyellow":
			return Color.LightYellow;
		case "lime":
			return Color.Lime;
		case "limegreen":
			return Color.LimeGreen;
		case "linen":
			return Color.Linen;
		case "magenta":
			return Color.Magenta;
		case "maroon":
			return Color.Maroon;
		case "mediumaquamarine":
			return Color.MediumAquamarine;
		case "mediumblue":
			return Color.MediumBlue;
		case "mediumorchid":
			return Color.MediumOrchid;
		case "mediumpurple":
			return Color.MediumPurple;
		case "mediumseagreen":
			return Color.MediumSeaGreen;
		case "mediumslateblue":
			return Color.MediumSlateBlue;
		case "mediumspringgreen":
			return Color.MediumSpringGreen;
		case "mediumturquoise":
			return Color.MediumTurquoise;
		case "mediumvioletred":
			return Color.MediumVioletRed;
		case "midnightblue":
			return Color.MidnightBlue;
		case "mintcream":
			return Color.MintCream;
		case "mistyrose":
			return Color.MistyRose;
		case "moccasin":
			return Color.Moccasin;
		case "navajowhite":
			return Color.NavajoWhite;
		case "navy":
			return Color.Navy;
		case "oldlace":
			return Color.OldLace;
		case "olive":
			return Color.Olive;
		case "olivedrab":
			return Color.OliveDrab;
		case "orange":
			return Color.Orange;
		case "orangered":
			return Color.OrangeRed;
		case "orchid":
			return Color.Orchid;
		case "palegoldenrod":
			return Color.PaleGoldenrod;
		case "palegreen":
			return Color.PaleGreen;
		case "paleturquoise":
			return Color.PaleTurquoise;
		case "palevioletred":
			return Color.PaleVioletRed;
		case "papayawhip":
			return Color.PapayaWhip;
		case "peachpuff":
			return Color.PeachPuff;
		case "peru":
			return Color.Peru;
		case "pink":
			return Color.Pink;
		case "plum":
			return Color.Plum;
		case "powderblue":
			return Color.PowderBlue;
		case "purple":
			return Color.Purple;
		case "red":
			return Color.Red;
		case "rosybrown":
			return Color.RosyBrown;
		case "royalblue":
			return Color.RoyalBlue;
		case "saddlebrown":
			return Color.SaddleBrown;
		case "salmon":
			return Color.Salmon;
		case "sandybrown":
			return Color.SandyBrown;
		case "seagreen":
			return Color.SeaGreen;
		case "seashell":
			return Color.SeaShell;
		case "sienna":
			return Color.Sienna;
		case "silver":
			return Color.Silver;
		case "skyblue":
			return Color.SkyBlue;
		case "slateblue":
			return Color.SlateBlue;
		case "slategray":
			return Color.SlateGray;
		case "snow":
			return Color.Snow;
		case "springgreen":
			return Color.SpringGreen;
		case "steelblue":
			return Color.SteelBlue;
		case "tan":
			return Color.Tan;
		case "teal":
			return Color.Teal;
		case "thistle":
			return Color.Thistle;
		case "tomato":
			return Color.Tomato;
		case "transparent":
			return Color.Transparent;
		case "turquoise":
			return Color.Turquoise;
		case "violet":
			return Color.Violet;
		case "wheat":
			return Color.Wheat;
		case "white":
			return Color.White;
		case "whitesmoke":
			return Color.WhiteSmoke;
		case "yellow":
			return Color.Yellow;
		case "yellowgreen":
			return Color.YellowGreen;
		}
		// Unknown names fall back to white instead of throwing, unlike ParseSystemColor.
		return Color.White;
	}

	/// <summary>
	/// Reads the color from the first attribute of the current element and an optional brightness
	/// shift from the second, so attribute order matters; the reader is left positioned on the
	/// element.
	/// </summary>
	public static Color ReadColorElement(XmlReader xr, NamedColorList UserPallette, Color[] IndexedColors)
	{
		// Returned unchanged when the element has no attributes, when the first attribute is not
		// one of the three handled names, or when an indexed color is out of range;
		// WriteColorAttribute writes this color in a special form.
		Color result = SystemColors.WindowText;
		if (xr.AttributeCount > 0)
		{
			// Only attribute 0 is inspected, so a color attribute that is not first is ignored.
			xr.MoveToAttribute(0);
			switch (xr.Name)
			{
			case "rgb":
				// Color.FromArgb(int) takes the top byte as alpha, so an eight-digit value such as
				// FF0000FF gives opaque blue and a six-digit one gives alpha 0.
				result = Color.FromArgb(int.Parse(xr.Value, NumberStyles.HexNumber));
				break;
			case "indexed":
			{
				// Without a custom indexed table the index goes to the built-in palette lookup.
				if (IndexedColors == null)
				{
					result = Bytescout.Spreadsheet.Constants.XLSPallette.ColorFromIndex(ushort.Parse(xr.Value), true);
					break;
				}
				ushort colorIndex = ushort.Parse(xr.Value);
				// An index past the end of the custom table keeps the default color instead of
				// throwing.
				if (colorIndex < IndexedColors.Length)
				{
					result = IndexedColors[colorIndex];
				}
				break;
			}
			// Theme colors need a user palette; without one the default color stays.
			case "theme":
				if (UserPallette != null)
				{
					result = UserPallette[ushort.Parse(xr.Value)].Color;
				}
				break;
			}
			xr.MoveToElement();
			// The second attribute counts only if it has the expected name; its number is parsed
			// with a fixed culture's number format, so the decimal separator does not depend on
			// the machine.
			if (xr.AttributeCount > 1)
			{
				xr.MoveToAttribute(1);
				if (xr.Name == StringDecoder.Decode("˦˝ɮ˱̠̞̻̙̞̿", 60651))
				{
					double brightness = double.Parse(xr.Value, new CultureInfo(StringDecoder.Decode("ȁǍȀǏǃ˱", 61917)).NumberFormat);
					result = AdjustBrightness(result, brightness);
				}
				xr.MoveToElement();
			}
		}
		return result;
	}

	/// <summary>
	/// Linear search of the parallel arrays; a value not in HorizontalAlignments gets entry 0, the
	/// Centered name.
	/// </summary>
	public static string HorizontalAlignmentToString(Constants.AlignmentHorizontal ah)
	{
		for (int i = 0; i < HorizontalAlignments.Length; i++)
		{
			if (ah == HorizontalAlignments[i])
			{
				return HorizontalAlignmentNames[i];
			}
		}
		return HorizontalAlignmentNames[0];
	}

	/// <summary>
	/// Matching is case-sensitive; any other text, including empty, gives General.
	/// </summary>
	public static Constants.AlignmentHorizontal ParseHorizontalAlignment(string hst)
	{
		return hst switch
		{
			"center" => Constants.AlignmentHorizontal.Centered, 
			"centerContinuous" => Constants.AlignmentHorizontal.CenteredSelect, 
			"distributed" => Constants.AlignmentHorizontal.Distributed, 
			"fill" => Constants.AlignmentHorizontal.Filled, 
			"general" => Constants.AlignmentHorizontal.General, 
			"justify" => Constants.AlignmentHorizontal.Justified, 
			"left" => Constants.AlignmentHorizontal.Left, 
			"right" => Constants.AlignmentHorizontal.Right, 
			_ => Constants.AlignmentHorizontal.General, 
		};
	}

	/// <summary>
	/// Linear search of the parallel arrays; a value not in VerticalAlignments gets the Bottom name
	/// at entry 0.
	/// </summary>
	public static string VerticalAlignmentToString(Constants.AlignmentVertical av)
	{
		for (int i = 0; i < VerticalAlignments.Length; i++)
		{
			if (av == VerticalAlignments[i])
			{
				return VerticalAlignmentNames[i];
			}
		}
		return VerticalAlignmentNames[0];
	}

	/// <summary>
	/// The Centered, Distributed, Justified and Top checks use the same Decode calls as
	/// VerticalAlignmentNames, so those names parse back to their values.
	/// </summary>
	public static Constants.AlignmentVertical ParseVerticalAlignment(string vst)
	{
		if (vst == StringDecoder.Decode("ȸǓ", 61353))
		{
			return Constants.AlignmentVertical.Bottom;
		}
		if (vst == StringDecoder.Decode("Ȝʽ", 61941))
		{
			return Constants.AlignmentVertical.Centered;
		}
		if (vst == StringDecoder.Decode("ȝʽƀ", 59463))
		{
			return Constants.AlignmentVertical.Distributed;
		}
		if (vst == StringDecoder.Decode("ʿƃǁ", 62643))
		{
			return Constants.AlignmentVertical.Justified;
		}
		if (vst == StringDecoder.Decode("ȵƐ", 60430))
		{
			return Constants.AlignmentVertical.Top;
		}
		// Any unmatched text, including empty, gives Bottom.
		return Constants.AlignmentVertical.Bottom;
	}

	/// <summary>
	/// Case-sensitive; unknown text gives Context.
	/// </summary>
	public static Constants.ReadingOrder ParseReadingOrder(string value)
	{
		return value switch
		{
			"Context" => Constants.ReadingOrder.Context, 
			"LeftToRight" => Constants.ReadingOrder.LeftToRight, 
			"RightToLeft" => Constants.ReadingOrder.RightToLeft, 
			_ => Constants.ReadingOrder.Context, 
		};
	}

	/// <summary>
	/// Integer division of the enum's byte value by 64, so byte values 0–63 give "0", 64–127 give
	/// "1" and 128–191 give "2".
	/// </summary>
	public static string ReadingOrderToString(Constants.ReadingOrder ro)
	{
		return ((byte)ro / 64).ToString();
	}

	/// <summary>
	/// Trims and lowercases first, so " OneCell " matches; other text throws InvalidCastException.
	/// </summary>
	public static OpenXML.Types.AnchorEditType ParseAnchorEditType(string s)
	{
		switch (s.Trim().ToLower())
		{
		case "absolute":
			return OpenXML.Types.AnchorEditType.absolute;
		case "onecell":
			return OpenXML.Types.AnchorEditType.oneCell;
		case "twocell":
			return OpenXML.Types.AnchorEditType.twoCell;
		default:
			throw new InvalidCastException();
		}
	}

	/// <summary>
	/// Accepts only true or false in any case after trimming; "1" and "0" throw here, unlike
	/// ParseBooleanValue.
	/// </summary>
	public static bool ParseBoolean(string s)
	{
		switch (s.Trim().ToLower())
		{
		case "true":
			return true;
		case "false":
			return false;
		default:
			throw new InvalidCastException();
		}
	}

	/// <summary>
	/// Like ParseBoolean but also accepts "1" and "0"; anything else throws InvalidCastException.
	/// </summary>
	public static bool ParseBooleanValue(string s)
	{
		switch (s.Trim().ToLower())
		{
		case "true":
		case "1":
			return true;
		case "false":
		case "0":
			return false;
		default:
			throw new InvalidCastException();
		}
	}

	/// <summary>
	/// Maps trimmed, lowercased keyword text to WeekdayKind members; unrecognised text throws
	/// InvalidCastException.
	/// </summary>
	public static WeekdayKind ParseNumberFormatId(string s)
	{
		switch (s.Trim().ToLower())
		{
		case "out_of_range":
			return WeekdayKind.OutOfRange;
		case "calc_error":
			return WeekdayKind.CalcError;
		case "missing_args":
			return WeekdayKind.MissingArgs;
		case "na":
			return WeekdayKind.NotAvailable;
		case "name":
			return WeekdayKind.Name;
		case "null":
			return WeekdayKind.Null;
		case "num":
			return WeekdayKind.Number;
		case "ref":
			return WeekdayKind.Reference;
		case "spill":
			return WeekdayKind.Spill;
		case "unsupported_version":
			return WeekdayKind.UnsupportedVersion;
		case "value":
			return WeekdayKind.Value;
		default:
			throw new InvalidCastException();
		}
	}

	/// <summary>
	/// Scales h by 1/6000 and then 1/360 into a fraction of a full turn, and s and l by 1/100000
	/// into 0–1, then runs the standard hue-to-channel ramps.
	/// </summary>
	public static Color ColorFromHslIntegers(uint h, uint s, uint l)
	{
		// All-zero input returns Black directly, the same color the formula would give for zero
		// lightness.
		if (h == 0 && s == 0 && l == 0)
		{
			return Color.Black;
		}
		double h2 = h / 6000.0 / 360.0;
		double s2 = s / 100000.0;
		double l2 = l / 100000.0;
		// For h 0, s 100000 and l 50000: l2 = 0.5, so q = 0.5 + 1 - 0.5 = 1 and p = 0; the red
		// position 1/3 lands on q, green 0 on p, and blue 2/3 on p, giving (255, 0, 0).
		double q = ((l2 < 0.5) ? (l2 * (1.0 + s2)) : (l2 + s2 - l2 * s2));
		double p = 2.0 * l2 - q;
		double[] array = new double[3]
		{
			h2 + 0.3333333333333333,
			h2,
			h2 - 0.3333333333333333
		};
		double[] channels = new double[3];
		for (int i = 0; i < 3; i++)
		{
			if (array[i] < 0.0)
			{
				array[i] += 1.0;
			}
			if (array[i] > 1.0)
			{
				array[i] -= 1.0;
			}
			// The four branches are the rising ramp below 1/6, the plateau at q below 1/2, the
			// falling ramp below 2/3 and p above that.
			if (6.0 * array[i] < 1.0)
			{
				channels[i] = p + (q - p) * array[i] * 6.0;
			}
			else if (2.0 * array[i] < 1.0)
			{
				channels[i] = q;
			}
			else if (3.0 * array[i] < 2.0)
			{
				channels[i] = p + (q - p) * (0.6666666666666666 - array[i]) * 6.0;
			}
			else
			{
				channels[i] = p;
			}
		}
		// Channels are truncated, not rounded, so 0.999 * 255 gives 254.
		return Color.FromArgb((int)(255.0 * channels[0]), (int)(255.0 * channels[1]), (int)(255.0 * channels[2]));
	}

	/// <summary>
	/// Expects exactly six hex digits in red-green-blue order and gives an opaque color; any other
	/// length returns Color.Empty, and non-hex digits throw FormatException.
	/// </summary>
	public static Color ParseHexColor(string s)
	{
		if (s.Length != 6)
		{
			return Color.Empty;
		}
		string s2 = s.Substring(0, 2);
		string s3 = s.Substring(2, 2);
		string s4 = s.Substring(4, 2);
		int red = int.Parse(s2, NumberStyles.HexNumber);
		int green = int.Parse(s3, NumberStyles.HexNumber);
		int blue = int.Parse(s4, NumberStyles.HexNumber);
		return Color.FromArgb(red, green, blue);
	}

	/// <summary>
	/// Joins a relative link onto MasterPath, removing one trailing directory of MasterPath for
	/// each parent prefix at the start of link; MasterPath is expected to end with '/'.
	/// </summary>
	public static string CombineRelativePath(string MasterPath, string link)
	{
		// A one-character leading prefix is dropped before and after each parent step, so the next
		// prefix can be matched.
		if (link.StartsWith(StringDecoder.Decode("̖̇", 63265)))
		{
			link = link.Substring(1);
		}
		// For MasterPath "a/b/c/" one pass cuts to "a/b/c" and then to "a/b/"; MasterPath must
		// still contain a '/' at each pass, otherwise Substring(0, -1) throws.
		while (link.StartsWith(StringDecoder.Decode("Нт", 59264)))
		{
			MasterPath = MasterPath.Substring(0, MasterPath.LastIndexOf('/'));
			int lastSlash = MasterPath.LastIndexOf('/');
			if (lastSlash != -1)
			{
				MasterPath = MasterPath.Substring(0, lastSlash + 1);
			}
			else
			{
				MasterPath = "";
			}
			link = link.Substring(2);
			if (link.StartsWith(StringDecoder.Decode("̖̇", 63265)))
			{
				link = link.Substring(1);
			}
		}
		return MasterPath + link;
	}

	/// <summary>
	/// Copies every font of the workbook's font cache, in cache order, into a new FontTable.
	/// </summary>
	public static FontTable CollectFonts(Spreadsheet ss)
	{
		FontCache fonts = ss.Workbook.fonts;
		FontTable m = new FontTable();
		for (int i = 0; i < fonts.Count; i++)
		{
			SpreadsheetFont font = fonts[i];
			m.AddFont(font);
		}
		return m;
	}

	/// <summary>
	/// The row number is written exactly as passed, with no +1, unlike FormatRangeAddress.
	/// </summary>
	public static string FormatCellAddress(int column, int row)
	{
		return FormatColumnAddress(column, row.ToString());
	}

	/// <summary>
	/// Turns a zero-based column index into letters and appends Str: 0 gives "A", 25 "Z", 26 "AA",
	/// 701 "ZZ", 702 "AAA" and 18277 "ZZZ".
	/// </summary>
	public static string FormatColumnAddress(int iIndex, string Str)
	{
		string result = "";
		if (iIndex < 26)
		{
			return result + (char)(iIndex + 65) + Str;
		}
		// Two-letter range: after subtracting 26, index 675 splits into first letter 675 / 26 = 25
		// and second 675 % 26 = 25, giving "ZZ".
		if (iIndex < 702)
		{
			iIndex -= 26;
			int secondLetter = iIndex % 26;
			iIndex /= 26;
			result = result + (char)(iIndex + 65) + (char)(secondLetter + 65) + Str;
		}
		else if (iIndex < 18278)
		{
			// Three-letter range: the remainder modulo 676 (26 * 26) supplies the last two letters
			// and the quotient the first.
			iIndex -= 702;
			int lastTwoLetters = iIndex % 676;
			iIndex /= 676;
			result = result + (char)(iIndex + 65);
			result = result + (char)(lastTwoLetters / 26 + 65) + (char)(lastTwoLetters % 26 + 65) + Str;
		}
		else
		{
			// Indexes of 18278 and above get no column letters; only Str is returned.
			result += Str;
		}
		return result;
	}

	/// <summary>
	/// Converts a width in characters to a whole value using the workbook's default column width;
	/// for ws 10 and default 7, 128/7 ≈ 18.29 is truncated to 18, and (2560 + 18) / 256 * 7 ≈ 70.49
	/// truncates to 70.
	/// </summary>
	public static uint ToExcelColumnWidth(double ws, Worksheet sheet)
	{
		return (uint)MathHelper.Truncate((256.0 * ws + MathHelper.Truncate(128.0 / sheet.parentWorkbook.defaultColumnWidth)) / 256.0 * sheet.parentWorkbook.defaultColumnWidth);
	}

	/// <summary>
	/// Inverse of ToExcelColumnWidth, rounded to two decimals by adding 0.5 before truncating: 70
	/// with default width 7 gives 10 * 100 + 0.5 = 1000.5, truncated to 1000, then 10.0.
	/// </summary>
	public static double FromExcelColumnWidth(uint iw, Worksheet sheet)
	{
		return MathHelper.Truncate(iw / sheet.parentWorkbook.defaultColumnWidth * 100.0 + 0.5) / 100.0;
	}

	/// <summary>
	/// Adds 1 to each stored row index, so row 0 is written as 1, and joins the two corner
	/// addresses with a fixed separator.
	/// </summary>
	public static string FormatRangeAddress(CellRangeAddress cra)
	{
		string result = "";
		result += FormatColumnAddress(cra.FirstColumn, (cra.FirstRow + 1).ToString());
		result += StringDecoder.Decode("ƃ", 62833);
		return result + FormatColumnAddress(cra.LastColumn, (cra.LastRow + 1).ToString());
	}

	/// <summary>
	/// Lowercases only the first character with the invariant culture; an empty string throws
	/// IndexOutOfRangeException.
	/// </summary>
	public static string ToCamelCase(string s)
	{
		return char.ToLower(s[0], CultureInfo.InvariantCulture) + s.Substring(1);
	}

	/// <summary>
	/// Concatenates alpha, red, green and blue, each formatted with the same format string, alpha
	/// first.
	/// </summary>
	public static string ColorToArgbHex(Color cvr)
	{
		return cvr.A.ToString(StringDecoder.Decode("Нр", 59965)) + cvr.R.ToString(StringDecoder.Decode("Нр", 59965)) + cvr.G.ToString(StringDecoder.Decode("Нр", 59965)) + cvr.B.ToString(StringDecoder.Decode("Нр", 59965));
	}

	/// <summary>
	/// Same as ColorToArgbHex without the alpha component.
	/// </summary>
	public static string ColorToRgbHex(Color cvr)
	{
		return cvr.R.ToString(StringDecoder.Decode("Нр", 59965)) + cvr.G.ToString(StringDecoder.Decode("Нр", 59965)) + cvr.B.ToString(StringDecoder.Decode("Нр", 59965));
	}

	/// <summary>
	/// Returns one of two fixed strings for true and false.
	/// </summary>
	public static string BooleanToXml(bool hst)
	{
		if (hst)
		{
			return StringDecoder.Decode("˵˯͇z̉͒͌̅͒΋͈ͱι", 62568);
		}
		return StringDecoder.Decode("ˍ˘ͬ˰ϪͬΪ̳ͮͯ̏ͼͫ΋̾˷̰", 59224);
	}

	/// <summary>
	/// Writes a complete color element around the attribute produced by WriteColorAttribute.
	/// </summary>
	public static void WriteColorElement(Color cvr, XmlWriter xw)
	{
		xw.WriteStartElement(StringDecoder.Decode("ȜȞʽǀȹǂƄƀ", 57879));
		WriteColorAttribute(cvr, xw);
		xw.WriteEndElement();
	}

	/// <summary>
	/// Equality with SystemColors.WindowText also compares the known-color identity, so only that
	/// system color takes the special branch; a plain ARGB color with the same value is written as
	/// hex.
	/// </summary>
	public static void WriteColorAttribute(Color cvr, XmlWriter xw)
	{
		// WindowText is also the default that ReadColorElement returns for an element with no
		// attributes.
		if (cvr == SystemColors.WindowText)
		{
			xw.WriteAttributeString(StringDecoder.Decode("ȝȞʽǀȹƀʿƃǁ", 58256), StringDecoder.Decode("ȜȞʽ", 62391));
		}
		else
		{
			xw.WriteAttributeString(StringDecoder.Decode("ȜȞʽǀȹƀ", 61110), ColorToArgbHex(cvr));
		}
	}

	/// <summary>
	/// Linear search of the parallel arrays; unlisted styles get entry 0, the None name.
	/// </summary>
	public static string PatternStyleToString(Constants.PatternStyle ps)
	{
		for (int i = 0; i < PatternStyles.Length; i++)
		{
			if (ps == PatternStyles[i])
			{
				return PatternStyleNames[i];
			}
		}
		return PatternStyleNames[0];
	}

	/// <summary>
	/// Case-sensitive; unknown text gives None.
	/// </summary>
	public static Constants.FontUnderlineStyle ParseUnderlineStyle(string id)
	{
		return id switch
		{
			"double" => Constants.FontUnderlineStyle.Double, 
			"doubleAccounting" => Constants.FontUnderlineStyle.DoubleAccounting, 
			"none" => Constants.FontUnderlineStyle.None, 
			"single" => Constants.FontUnderlineStyle.Single, 
			"singleAccounting" => Constants.FontUnderlineStyle.SingleAccounting, 
			_ => Constants.FontUnderlineStyle.None, 
		};
	}

	/// <summary>
	/// Superscript and subscript are recognised by exact comparison; everything else, including
	/// empty, gives baseline.
	/// </summary>
	public static OpenXML.Types.VerticalAlignRun ParseVerticalAlignRun(string s)
	{
		if (s == StringDecoder.Decode("ʵ˧˷̻̜̳̈́Ϋͥ", 61293))
		{
			return OpenXML.Types.VerticalAlignRun.baseline;
		}
		if (s == StringDecoder.Decode("˵˷˶̜̈̕Ͱ̓̓ͼͯʰͪ˲̨", 60070))
		{
			return OpenXML.Types.VerticalAlignRun.superscript;
		}
		if (s == StringDecoder.Decode("ʿʹˮ̸̖̝ͼͯʰˣ͊͊", 61790))
		{
			return OpenXML.Types.VerticalAlignRun.subscript;
		}
		return OpenXML.Types.VerticalAlignRun.baseline;
	}

	/// <summary>
	/// Encodes the image as PNG into memory and returns a fixed type string with the bytes; the
	/// stream is disposed when the method exits.
	/// </summary>
	public static void SaveImageAsPng(Image i, out string type, out byte[] data)
	{
		System.Drawing.Imaging.ImageFormat format = System.Drawing.Imaging.ImageFormat.Png;
		type = StringDecoder.Decode("Ю̄ѓ", 58224);
		using MemoryStream memoryStream = new MemoryStream();
		i.Save(memoryStream, format);
		data = memoryStream.ToArray();
	}

	/// <summary>
	/// Compares the lowercased text with three names; anything else, including empty, gives Align3.
	/// </summary>
	public static AlignmentKind ParseFormulaKind(string v)
	{
		string value = v.ToLower();
		if (value == StringDecoder.Decode("˰̤ͱͰͰ˱", 59425))
		{
			return AlignmentKind.Shared;
		}
		if (value == StringDecoder.Decode("ʼˮ˰̨ͪ˭", 57756))
		{
			return AlignmentKind.Array;
		}
		if (value == StringDecoder.Decode("ʿ˴̸͈˸̰ͨ", 58968))
		{
			return AlignmentKind.Normal;
		}
		return AlignmentKind.Align3;
	}

	/// <summary>
	/// True only for an attribute that exists and has at least one character; null attributes give
	/// false rather than throwing.
	/// </summary>
	public static bool HasNonEmptyValue(XmlAttribute x)
	{
		if (x != null && x.Value != null && x.Value.Length > 0)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Bottom, Left, Right and Top return the same strings as in AxisPositionToString; values
	/// without a case throw InvalidCastException.
	/// </summary>
	public static string LegendPositionToString(Charts.LegendPosition lp)
	{
		switch (lp)
		{
		case Charts.LegendPosition.Bottom:
			return StringDecoder.Decode("Ǻǭȸȸ̜", 61302);
		case Charts.LegendPosition.Left:
			return StringDecoder.Decode("Ǻǭȸȸˢ", 60441);
		case Charts.LegendPosition.Right:
			return StringDecoder.Decode("Ǻǭȸȸ", 62553);
		case Charts.LegendPosition.Top:
			return StringDecoder.Decode("Ǻǭȸȸ˟", 63637);
		case Charts.LegendPosition.TopRight:
			return StringDecoder.Decode("ȼǑȥ˟̣", 57922);
		default:
			throw new InvalidCastException();
		}
	}

	/// <summary>
	/// Values without a case throw InvalidCastException.
	/// </summary>
	public static string AxisPositionToString(Charts.AxisPosition ap)
	{
		switch (ap)
		{
		case Charts.AxisPosition.Bottom:
			return StringDecoder.Decode("Ǻǭȸȸ̜", 61302);
		case Charts.AxisPosition.Left:
			return StringDecoder.Decode("Ǻǭȸȸˢ", 60441);
		case Charts.AxisPosition.Right:
			return StringDecoder.Decode("Ǻǭȸȸ", 62553);
		case Charts.AxisPosition.Top:
			return StringDecoder.Decode("Ǻǭȸȸ˟", 63637);
		default:
			throw new InvalidCastException();
		}
	}

	/// <summary>
	/// None returns the same string as the first entry of PatternStyleNames; values without a case
	/// throw InvalidCastException.
	/// </summary>
	public static string TickMarkToString(Charts.TickMark tm)
	{
		switch (tm)
		{
		case Charts.TickMark.Cross:
			return StringDecoder.Decode("̍˹ͥͳͺͷͮ˰̖̖", 59996);
		case Charts.TickMark.Inside:
			return StringDecoder.Decode("ʳʺʿ˕ʹʻʼ̐̐", 59545);
		case Charts.TickMark.None:
			return StringDecoder.Decode("ı", 62779);
		case Charts.TickMark.Outside:
			return StringDecoder.Decode("ϣͧʾ̞͞ˮ̧̧̧̧", 61662);
		default:
			throw new InvalidCastException();
		}
	}

	/// <summary>
	/// Left and Right reuse the strings written for legend and axis positions; other values throw
	/// InvalidCastException.
	/// </summary>
	public static string LabelAlignmentToString(Charts.LabelAlignment la)
	{
		switch (la)
		{
		case Charts.LabelAlignment.Center:
			return StringDecoder.Decode("ϖϗϖ̳̤̞ͦͦͻ", 63094);
		case Charts.LabelAlignment.Left:
			return StringDecoder.Decode("Ǻǭȸȸˢ", 60441);
		case Charts.LabelAlignment.Right:
			return StringDecoder.Decode("Ǻǭȸȸ", 62553);
		default:
			throw new InvalidCastException();
		}
	}

	/// <summary>
	/// string.Format fills indexes 0–4 of a fixed pattern with the sheet name, left column name,
	/// top row, right column name and bottom row, adding 1 to each zero-based row index.
	/// </summary>
	public static string FormatRangeReference(Range r)
	{
		string result = StringDecoder.Decode("ͫ˰̰̰ʽ˜̗̿̏ͻ˳ͨ̃͏ͯ", 62974);
		object[] array = new object[5];
		array[0] = r.OwnerSheet.Name;
		array[1] = CellConversionHelper.ToColumnName(r.LeftColumnIndex);
		array[2] = r.TopRowIndex + 1;
		array[3] = CellConversionHelper.ToColumnName(r.RightColumnIndex);
		array[4] = r.BottomRowIndex + 1;
		return string.Format(result, array);
	}

	/// <summary>
	/// 9525 units per pixel, so 10 gives 95250; large inputs overflow int.
	/// </summary>
	public static int PixelsToEmu(int points)
	{
		return points * 9525;
	}

	/// <summary>
	/// 12700 units per point, truncated, so 1.5 gives 19050.
	/// </summary>
	public static int PointsToEmu(double numer)
	{
		return (int)(numer * 12700.0);
	}

	/// <summary>
	/// Splits an address such as "b12" into letters and digits: clnumint receives 12 - 1 = 11 and
	/// clstringint the value CellConversionHelper.FromColumnName gives for "B".
	/// </summary>
	public static void ParseCellReference(string child, out int clnumint, out int clstringint)
	{
		int i;
		// Scans to the first digit; every character before it is taken as the column part,
		// whatever it is.
		for (i = 0; i < child.Length && !char.IsDigit(child, i); i++)
		{
		}
		string cln = child.Substring(0, i).ToUpper();
		string str = child.Substring(i);
		// A reference without letters, such as "12", or without digits, such as "AB", throws
		// SpreadsheetReferenceException that includes the input.
		if (str.Length < 1 || cln.Length < 1)
		{
			throw new SpreadsheetReferenceException(ErrorMessages.cja + StringDecoder.Decode("ȀȖȈȞ˾˨˨˰˺̤̝͉˪̡̏̒Ϊʾ̓", 59403) + child + StringDecoder.Decode("ɯɘʚ̊̊ͣ͞ʵ˯̏˫̴̳̖ͭ͗̏͢", 57833));
		}
		// Text after the first digit must be all digits, so "A1B" makes int.Parse throw
		// FormatException.
		clnumint = int.Parse(str) - 1;
		clstringint = CellConversionHelper.FromColumnName(cln);
	}
}
