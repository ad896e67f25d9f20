/*
 * Converts spreadsheet model values to and from the text and numbers used in Open XML spreadsheet
 * and drawing markup: colors, alignments, fill patterns, border and underline styles, reading
 * order, anchors, chart enums, cell references, column widths and EMU sizes. Colors read from an
 * XmlReader go through ReadColor, which takes the source from the first attribute and, when the
 * second attribute is a tint, passes the color through AdjustLuminance, which converts to HSL with
 * ToHsl and back with FromHsl, all on a 0–255 scale. Writing goes the other way through
 * WriteColorAttribute, ToArgbHex and the paired enum and name arrays. The class shares only static
 * lookup arrays, which no method here changes, so calls can come in any order.
 */
using Bytescout.Spreadsheet;
using System;
using System.Drawing;
using System.Xml;
using System.Globalization;
using Bytescout.Spreadsheet.Constants;
using Bytescout.Spreadsheet.Charts;
using System.Drawing.Imaging;
using System.IO;
using Bytescout.Spreadsheet.BaseClasses;
using Bytescout.Spreadsheet.OpenXML.Types;

/// <summary>
/// Stateless helper class; every member is static.
/// </summary>
internal class StyleConverter
{
	#region Readonly & Static Fields

	/// <summary>
	/// Full range of the 0–255 hue scale used by ToHsl, FromHsl and HueToRgb.
	/// </summary>
	private const double HueScale = 255d;
	/// <summary>
	/// Full range of the 0–255 luminance scale used by the same HSL methods.
	/// </summary>
	private const double LuminanceScale = 255d;
	/// <summary>
	/// Two thirds of 255, the hue where the blue sector starts on the 0–255 hue scale.
	/// </summary>
	private const double TwoThirdsHue = 170d;
	/// <summary>
	/// Parallel to PatternStyleNames: the entry at index i is written as the name at the same
	/// index, so both arrays must keep the same order and length (19 each). Index 0 is the fallback
	/// for unlisted styles.
	/// </summary>
	private static PatternStyle[] PatternStyles =
	{
		PatternStyle.None,
		PatternStyle.Solid,
		PatternStyle.Gray75,
		PatternStyle.Gray50,
		PatternStyle.Gray25,
		PatternStyle.Gray16,
		PatternStyle.Gray8,
		PatternStyle.Horizontal,
		PatternStyle.Vertical,
		PatternStyle.Down,
		PatternStyle.Up,
		PatternStyle.Checker,
		PatternStyle.CrissCross,
		PatternStyle.LightHorizontal,
		PatternStyle.LightVertical,
		PatternStyle.LightDown,
		PatternStyle.LightUp,
		PatternStyle.Grid,
		PatternStyle.SemiGray75
	};
	/// <summary>
	/// Open XML patternType names, matched to PatternStyles by position; for example Gray50 at
	/// index 3 is written as "darkGray".
	/// </summary>
	private static string[] PatternStyleNames = new string[]{
		"none",
		"solid",
		"mediumGray",
		"darkGray",
		"lightGray",
		"gray125",
		"gray0625",
		"darkHorizontal",
		"darkVertical",
		"darkDown",
		"darkUp",
		"darkGrid",
		"darkTrellis",
		"lightHorizontal",
		"lightVertical",
		"lightDown",
		"lightUp",
		"lightGrid",
		"lightTrellis"
	};
	/// <summary>
	/// Parallel to HorizontalAlignmentNames (8 entries each); HorizontalAlignmentToString relies on
	/// matching positions.
	/// </summary>
	private static AlignmentHorizontal[] HorizontalAlignments =
	{
		AlignmentHorizontal.Centered,
		AlignmentHorizontal.CenteredSelect,
		AlignmentHorizontal.Distributed,
		AlignmentHorizontal.Filled,
		AlignmentHorizontal.General,
		AlignmentHorizontal.Justified,
		AlignmentHorizontal.Left,
		AlignmentHorizontal.Right
	};
	/// <summary>
	/// Index 0, "center", is also what HorizontalAlignmentToString returns for a value missing from
	/// HorizontalAlignments.
	/// </summary>
	private static string[] HorizontalAlignmentNames =
	{
		"center",
		"centerContinuous",
		"distributed",
		"fill",
		"general",
		"justify",
		"left",
		"right",
	};
	/// <summary>
	/// Parallel to VerticalAlignmentNames (5 entries each); order must match.
	/// </summary>
	private static AlignmentVertical[] VerticalAlignments =
	{
		AlignmentVertical.Bottom,
		AlignmentVertical.Centered,
		AlignmentVertical.Distributed,
		AlignmentVertical.Justified,
		AlignmentVertical.Top
	};
	/// <summary>
	/// Index 0, "bottom", is the fallback in VerticalAlignmentToString.
	/// </summary>
	private static string[] VerticalAlignmentNames =
	{
		"bottom",
		"center",
		"distributed",
		"justify",
		"top",
	};

	#endregion

	#region Methods

	/// <summary>
	/// Applies an Open XML tint to a color by scaling only its HSL luminance; hue and saturation
	/// come back unchanged from ToHsl.
	/// </summary>
	public static Color AdjustLuminance(Color color, double tint)
	{
		double hue, luminance, saturation;
		ToHsl(color, out hue, out luminance, out saturation);
		// A negative tint darkens toward 0: with luminance 200 and tint -0.25 the result is 200 *
		// 0.75 = 150.
		if (tint < 0)
		{
			luminance = (int)(luminance * (1.0 + tint));
		}
		else
		{
			// A positive tint lightens toward 255: L*(1-t) + 255*t, so luminance 200 with tint 0.5
			// gives 100 + 127.5 = 227.5, truncated to 227 by the int cast.
			luminance = (int)(luminance * (1.0 - tint) + (255.0 - 255.0 * (1.0 - tint)));
		}

		return FromHsl(hue, luminance, saturation);
	}

	/// <summary>
	/// Converts RGB to HSL with all three outputs on a 0–255 scale rather than degrees and
	/// fractions, with +0.5 terms for rounding, so the results feed straight into FromHsl.
	/// </summary>
	public static void ToHsl(Color color, out double hue, out double luminance, out double saturation)
	{
		double red = color.R;
		double green = color.G;
		double blue = color.B;

		double max = Math.Max(Math.Max(red, green), blue);
		double min = Math.Min(Math.Min(red, green), blue);
		// Roughly the midpoint of max and min rescaled: pure red (255,0,0) gives (255*255 + 255) /
		// 510 = 128.
		luminance = ((max + min) * 255 + 255) / 510;
		// Equal channels mean a gray with no hue; returning here also prevents the divisions by
		// (max - min) below.
		if (Math.Abs(max - min) < Double.Epsilon)
		{
			saturation = 0;
			hue = 0;
			return;
		}
		// The saturation denominator depends on which half of the lightness range the color is in,
		// as in the usual HSL formula.
		if (luminance <= 255 / 2d)
			saturation = ((max - min) * 255 + 0.5) / (max + min);
		else
			saturation = ((max - min) * 255 + 0.5) / (2 * 255 - max - min);

		// Each delta measures how far a channel is below the maximum, scaled to one sixth of the
		// hue range (42.5).
		double deltaRed = ((max - red) * (255 / 6d) + 0.5) / (max - min);
		double deltaGreen = ((max - green) * (255 / 6d) + 0.5) / (max - min);
		double deltaBlue = ((max - blue) * (255 / 6d) + 0.5) / (max - min);
		// The channel at the maximum picks the sector: red starts at 0, green at 85 (255/3) and
		// blue at 170 (2*255/3).
		if (Math.Abs(red - max) < Double.Epsilon)
			hue = deltaBlue - deltaGreen;
		else if (Math.Abs(green - max) < Double.Epsilon)
			hue = (255 / 3d) + deltaRed - deltaBlue;
		else
			hue = (2 * 255 / 3d) + deltaGreen - deltaRed;
		// Wraps the hue back into 0–255; for example a negative hue from a red-dominant color with
		// more blue than green gains 255.
		if (hue < 0)
			hue = hue + 255;
		if (hue > 255)
			hue = hue - 255;
	}

	/// <summary>
	/// Inverse of ToHsl on the same 0–255 scales; the channels must land in 0–255 or Color.FromArgb
	/// throws ArgumentException.
	/// </summary>
	public static Color FromHsl(double hue, double luminance, double saturation)
	{
		double red, green, blue;
		// Zero saturation is a gray: all three channels equal the luminance, so luminance 128
		// gives (128,128,128).
		if (saturation == 0)
		{
			red = luminance * 255 / 255;
			green = luminance * 255 / 255;
			blue = luminance * 255 / 255;
		}
		else
		{
			double m1, m2;
			// m2 is the upper bound of the channel ramp and m1 the lower bound, mirrored around
			// the luminance; the formula switches at the middle of the range.
			if (luminance <= 255 / 2d)
				m2 = (luminance * (255 + saturation) + 0.5) / 255;
			else
				m2 = luminance + saturation - (luminance * saturation + 0.5) / 255;
			m1 = 2 * luminance - m2;
			// Red, green and blue sample the same hue curve shifted by +85, 0 and -85, a third of
			// the hue range each.
			red = (HueToRgb(m1, m2, hue + (255 / 3d)) * 255 + 0.5) / 255;
			green = (HueToRgb(m1, m2, hue) * 255 + 0.5) / 255;
			blue = (HueToRgb(m1, m2, hue - (255 / 3d)) * 255 + 0.5) / 255;
		}

		// Adding 0.5 before the int cast rounds to the nearest channel value instead of
		// truncating.
		return Color.FromArgb((int)(red + 0.5), (int)(green + 0.5), (int)(blue + 0.5));
	}
	/// <summary>
	/// Evaluates the piecewise-linear HSL channel curve for one hue on the 0–255 scale: rising from
	/// m1 to m2 over the first sixth (0–42.5), flat at m2 up to 127.5, falling back to m1 up to
	/// 170, then m1.
	/// </summary>
	private static double HueToRgb(double m1, double m2, double hue)
	{
		// FromHsl's ±85 shifts move a hue at most one full range out, so one wrap each way is
		// enough.
		if (hue < 0)
			hue = hue + 255;
		if (hue > 255)
			hue = hue - 255;
		if (hue < (255 / 6d))
			return m1 + ((m2 - m1) * hue + 0.5) / (255 / 6d);
		else if (hue < (255 / 2d))
			return m2;
		else if (hue < (2 * 255 / 3d))
			return m1 + ((m2 - m1) * ((2 * 255 / 3d) - hue) + 0.5) / (255 / 6d);
		else
			return m1;
	}

	/// <summary>
	/// Maps a system color name to the matching SystemColors value by exact, case-sensitive
	/// comparison with strings held in StringTable3; the first match in this order wins.
	/// </summary>
	public static Color ParseSystemColor(string name)
	{
		if (name == StringTable3.GetString("", 57546)) return SystemColors.ControlDark;
		if (name == StringTable3.GetString("", 60182)) return SystemColors.ControlLight;
		if (name == StringTable3.GetString("", 60607)) return SystemColors.ActiveBorder;
		if (name == StringTable3.GetString("", 57811)) return SystemColors.ActiveCaption;
		if (name == StringTable3.GetString("", 58857)) return SystemColors.AppWorkspace;
		if (name == StringTable3.GetString("", 62687)) return SystemColors.Desktop;
		if (name == StringTable3.GetString("", 57503)) return SystemColors.ButtonFace;
		if (name == StringTable3.GetString("", 57698)) return SystemColors.ButtonHighlight;
		if (name == StringTable3.GetString("", 60126)) return SystemColors.ButtonShadow;
		if (name == StringTable3.GetString("", 59155)) return SystemColors.GradientActiveCaption;
		if (name == StringTable3.GetString("", 58526)) return SystemColors.GradientInactiveCaption;
		if (name == StringTable3.GetString("", 58026)) return SystemColors.MenuBar;
		if (name == StringTable3.GetString("", 63105)) return SystemColors.MenuHighlight;
		if (name == StringTable3.GetString("", 58857)) return SystemColors.ControlText;
		if (name == StringTable3.GetString("", 61798)) return SystemColors.ControlText;
		if (name == StringTable3.GetString("", 58849)) return SystemColors.GrayText;
		if (name == StringTable3.GetString("", 59550)) return SystemColors.Highlight;
		if (name == StringTable3.GetString("", 62509)) return SystemColors.HighlightText;
		if (name == StringTable3.GetString("", 59215)) return SystemColors.HotTrack;
		if (name == StringTable3.GetString("", 60405)) return SystemColors.InactiveBorder;
		if (name == StringTable3.GetString("", 61726)) return SystemColors.InactiveCaption;
		if (name == StringTable3.GetString("", 61974)) return SystemColors.InactiveCaptionText;
		if (name == StringTable3.GetString("", 60136)) return SystemColors.Info;
		if (name == StringTable3.GetString("", 59358)) return SystemColors.InfoText;
		if (name == StringTable3.GetString("", 57757)) return SystemColors.Menu;
		if (name == StringTable3.GetString("", 60085)) return SystemColors.MenuText;
		if (name == StringTable3.GetString("", 60825)) return SystemColors.ScrollBar;
		if (name == StringTable3.GetString("", 58799)) return SystemColors.Window;
		if (name == StringTable3.GetString("", 57900)) return SystemColors.WindowFrame;
		if (name == StringTable3.GetString("", 59552)) return SystemColors.WindowText;
		// A name with no match is an error, unlike ParseNamedColor, which falls back to white.
		throw new OpenXMLParserException(StringTable3.GetString("", 61088));
	}

	/// <summary>
	/// Looks a color name up case-insensitively against the standard named colors; a null name
	/// throws NullReferenceException at ToLower.
	/// </summary>
	public static Color ParseNamedColor(string name)
	{
		string lowerName = name.ToLower();

		switch (lowerName)
		{
			case "aliceblue": return Color.AliceBlue;
			case "antiquewhite": return Color.AntiqueWhite;
			case "aqua": return Color.Aqua;
			case "aquamarine": return Color.Aquamarine;
			case "azure": return Color.Azure;
			case "beige": return Color.Beige;
			case "bisque": return Color.Bisque;
			case "black": return Color.Black;
			case "blanchedalmond": return Color.BlanchedAlmond;
			case "blue": return Color.Blue;
			case "blueviolet": return Color.BlueViolet;
			case "brown": return Color.Brown;
			case "burlywood": return Color.BurlyWood;
			case "cadetblue": return Color.CadetBlue;
			case "chartreuse": return Color.Chartreuse;
			case "chocolate": return Color.Chocolate;
			case "coral": return Color.Coral;
			case "cornflowerblue": return Color.CornflowerBlue;
			case "cornsilk": return Color.Cornsilk;
			case "crimson": return Color.Crimson;
			case "cyan": return Color.Cyan;
			case "darkblue": return Color.DarkBlue;
			case "darkcyan": return Color.DarkCyan;
			case "darkgoldenrod": return Color.DarkGoldenrod;
			case "darkgray": return Color.DarkGray;
			case "darkgreen": return Color.DarkGreen;
			case "darkkhaki": return Color.DarkKhaki;
			case "darkmagenta": return Color.DarkMagenta;
			case "darkolivegreen": return Color.DarkOliveGreen;
			case "darkorange": return Color.DarkOrange;
			case "darkorchid": return Color.DarkOrchid;
			case "darkred": return Color.DarkRed;
			case "darksalmon": return Color.DarkSalmon;
			case "darkseagreen": return Color.DarkSeaGreen;
			case "darkslateblue": return Color.DarkSlateBlue;
			case "darkslategray": return Color.DarkSlateGray;
			case "darkturquoise": return Color.DarkTurquoise;
			case "darkviolet": return Color.DarkViolet;
			case "deeppink": return Color.DeepPink;
			case "deepskyblue": return Color.DeepSkyBlue;
			case "dimgray": return Color.DimGray;
			case "dodgerblue": return Color.DodgerBlue;
			case "firebrick": return Color.Firebrick;
			case "floralwhite": return Color.FloralWhite;
			case "forestgreen": return Color.ForestGreen;
			case "fuchsia": return Color.Fuchsia;
			case "gainsboro": return Color.Gainsboro;
			case "ghostwhite": return Color.GhostWhite;
			case "gold": return Color.Gold;
			case "goldenrod": return Color.Goldenrod;
			case "gray": return Color.Gray;
			case "green": return Color.Green;
			case "greenyellow": return Color.GreenYellow;
			case "honeydew": return Color.Honeydew;
			case "hotpink": return Color.HotPink;
			case "indianred": return Color.IndianRed;
			case "indigo": return Color.Indigo;
			case "ivory": return Color.Ivory;
			case "khaki": return Color.Khaki;
			case "lavender": return Color.Lavender;
			case "lavenderblush": return Color.LavenderBlush;
			case "lawngreen": return Color.LawnGreen;
			case "lemonchiffon": return Color.LemonChiffon;
			case "lightblue": return Color.LightBlue;
			case "lightcoral": return Color.LightCoral;
			case "lightcyan": return Color.LightCyan;
			case "lightgoldenrodyellow": return Color.LightGoldenrodYellow;
			case "lightgray": return Color.LightGray;
			case "lightgreen": return Color.LightGreen;
			case "lightpink": return Color.LightPink;
			case "lightsalmon": return Color.LightSalmon;
			case "lightseagreen": return Color.LightSeaGreen;
			case "lightskyblue": return Color.LightSkyBlue;
			case "lightslategray": return Color.LightSlateGray;
			case "lightsteelblue": return Color.LightSteelBlue;
			case "lightyellow": return Color.LightYellow;
			case "lime": return Color.Lime;
			case "limegreen": return Color.LimeGreen;
			case "linen": return Color.Linen;
			case "magenta": return Color.Magenta;
			case "maroon": return Color.Maroon;
			case "mediumaquamarine": return Color.MediumAquamarine;
			case "mediumblue": return Color.MediumBlue;
			case "mediumorchid": return Color.MediumOrchid;
			case "mediumpurple": return Color.MediumPurple;
			case "mediumseagreen": return Color.MediumSeaGreen;
			case "mediumslateblue": return Color.MediumSlateBlue;
			case "mediumspringgreen": return Color.MediumSpringGreen;
			case "mediumturquoise": return Color.MediumTurquoise;
			case "mediumvioletred": return Color.MediumVioletRed;
			case "midnightblue": return Color.MidnightBlue;
			case "mintcream": return Color.MintCream;
			case "mistyrose": return Color.MistyRose;
			case "moccasin": return Color.Moccasin;
			case "navajowhite": return Color.NavajoWhite;
			case "navy": return Color.Navy;
			case "oldlace": return Color.OldLace;
			case "olive": return Color.Olive;
			case "olivedrab": return Color.OliveDrab;
			case "orange": return Color.Orange;
			case "orangered": return Color.OrangeRed;
			case "orchid": return Color.Orchid;
			case "palegoldenrod": return Color.PaleGoldenrod;
			case "palegreen": return Color.PaleGreen;
			case "paleturquoise": return Color.PaleTurquoise;
			case "palevioletred": return Color.PaleVioletRed;
			case "papayawhip": return Color.PapayaWhip;
			case "peachpuff": return Color.PeachPuff;
			case "peru": return Color.Peru;
			case "pink": return Color.Pink;
			case "plum": return Color.Plum;
			case "powderblue": return Color.PowderBlue;
			case "purple": return Color.Purple;
			case "red": return Color.Red;
			case "rosybrown": return Color.RosyBrown;
			case "royalblue": return Color.RoyalBlue;
			case "saddlebrown": return Color.SaddleBrown;
			case "salmon": return Color.Salmon;
			case "sandybrown": return Color.SandyBrown;
			case "seagreen": return Color.SeaGreen;
			case "seashell": return Color.SeaShell;
			case "sienna": return Color.Sienna;
			case "silver": return Color.Silver;
			case "skyblue": return Color.SkyBlue;
			case "slateblue": return Color.SlateBlue;
			case "slategray": return Color.SlateGray;
			case "snow": return Color.Snow;
			case "springgreen": return Color.SpringGreen;
			case "steelblue": return Color.SteelBlue;
			case "tan": return Color.Tan;
			case "teal": return Color.Teal;
			case "thistle": return Color.Thistle;
			case "tomato": return Color.Tomato;
			case "transparent": return Color.Transparent;
			case "turquoise": return Color.Turquoise;
			case "violet": return Color.Violet;
			case "wheat": return Color.Wheat;
			case "white": return Color.White;
			case "whitesmoke": return Color.WhiteSmoke;
			case "yellow": return Color.Yellow;
			case "yellowgreen": return Color.YellowGreen;
		}
		// Unknown names are not an error: they give white.
		return Color.White;
	}

	/// <summary>
	/// Reads a color element's attributes: the first attribute picks the source (rgb, indexed or
	/// theme) and a second attribute named tint adjusts its luminance. SystemColors.WindowText is
	/// the result when there are no attributes, the name is not handled, a theme is given without
	/// themeColors, or an index lies outside the palette.
	/// </summary>
	public static Color ReadColor(XmlReader reader, EntryList themeColors, Color[] palette)
	{
		Color color = SystemColors.WindowText;
		if (reader.AttributeCount > 0)
		{
			// Only attribute 0 is checked for the source, so the attribute order in the markup
			// matters.
			reader.MoveToAttribute(0);
			switch (reader.Name)
			{
				case "rgb":
					// The hex text holds alpha first, so "FF00FF00" is opaque green; Int32.Parse
					// yields a negative number for alpha above 7F, which FromArgb(int) still reads
					// as packed ARGB.
					color = Color.FromArgb(Int32.Parse(reader.Value, NumberStyles.HexNumber));
					break;
				case "indexed":
					// Without a palette the index goes to XLSPallette.amyz; with one, an index at
					// or beyond its length leaves the default color.
					if (palette == null)
						color = XLSPallette.amyz(UInt16.Parse(reader.Value), true);
					else
					{
						UInt16 index = UInt16.Parse(reader.Value);
						if (index < palette.Length)
							color = palette[index];
					}
					break;
				case "theme":
					if (themeColors != null)
						color = themeColors[UInt16.Parse(reader.Value)].aunl;
					break;
				// A tint in first position has no color to act on and is ignored.
				case "tint":
					break;
			}
			// Returning the reader to the element after each attribute visit leaves it where the
			// caller expects.
			reader.MoveToElement();
			if (reader.AttributeCount > 1)
			{
				reader.MoveToAttribute(1);
				// A tint is applied only in second position; one in third or later position is
				// never read.
				if (reader.Name == "tint")
				{
					// Invariant culture so "-0.25" parses with a dot whatever the current culture.
					double tint = double.Parse(reader.Value, NumberFormatInfo.InvariantInfo);
					color = AdjustLuminance(color, tint);
				}
				reader.MoveToElement();
			}
		}
		return color;
	}

	/// <summary>
	/// Linear search of the parallel arrays; unlisted values give "center".
	/// </summary>
	public static string HorizontalAlignmentToString(AlignmentHorizontal alignment)
	{
		for (int i = 0; i < HorizontalAlignments.Length; ++i)
		{
			if (alignment == HorizontalAlignments[i])
				return HorizontalAlignmentNames[i];
		}
		return HorizontalAlignmentNames[0];
	}

	/// <summary>
	/// Exact, case-sensitive match of the Open XML names; any other string gives
	/// default(AlignmentHorizontal), the enum's zero value.
	/// </summary>
	public static AlignmentHorizontal ParseHorizontalAlignment(string value)
	{
		AlignmentHorizontal alignment = default(AlignmentHorizontal);
		switch (value)
		{
			case "center":
				alignment = AlignmentHorizontal.Centered;
				break;
			case "centerContinuous":
				alignment = AlignmentHorizontal.CenteredSelect;
				break;
			case "distributed":
				alignment = AlignmentHorizontal.Distributed;
				break;
			case "fill":
				alignment = AlignmentHorizontal.Filled;
				break;
			case "general":
				alignment = AlignmentHorizontal.General;
				break;
			case "justify":
				alignment = AlignmentHorizontal.Justified;
				break;
			case "left":
				alignment = AlignmentHorizontal.Left;
				break;
			case "right":
				alignment = AlignmentHorizontal.Right;
				break;
		}
		return alignment;
	}
	/// <summary>
	/// Same lookup as HorizontalAlignmentToString; unlisted values give "bottom".
	/// </summary>
	public static string VerticalAlignmentToString(AlignmentVertical alignment)
	{
		for (int i = 0; i < VerticalAlignments.Length; ++i)
		{
			if (alignment == VerticalAlignments[i])
				return VerticalAlignmentNames[i];
		}
		return VerticalAlignmentNames[0];
	}

	/// <summary>
	/// Unknown strings, including null, fall through to Bottom.
	/// </summary>
	public static AlignmentVertical ParseVerticalAlignment(string value)
	{
		AlignmentVertical alignment = AlignmentVertical.Bottom;
		switch (value)
		{
			case "bottom":
				alignment = AlignmentVertical.Bottom;
				break;
			case "center":
				alignment = AlignmentVertical.Centered;
				break;
			case "distributed":
				alignment = AlignmentVertical.Distributed;
				break;
			case "justify":
				alignment = AlignmentVertical.Justified;
				break;
			case "top":
				alignment = AlignmentVertical.Top;
				break;
		}
		return alignment;
	}

	/// <summary>
	/// Maps the numeric text "0", "1", "2"; anything else is treated as Context.
	/// </summary>
	public static ReadingOrder ParseReadingOrder(string value)
	{
		ReadingOrder order = ReadingOrder.Context;
		switch (value)
		{
			case "0":
				order = ReadingOrder.Context;
				break;
			case "1":
				order = ReadingOrder.LeftToRight;
				break;
			case "2":
				order = ReadingOrder.RightToLeft;
				break;
		}
		return order;
	}

	/// <summary>
	/// Integer division of the underlying byte by 64: an underlying 128 writes "2", and any value
	/// below 64 writes "0".
	/// </summary>
	public static string ReadingOrderToString(ReadingOrder order)
	{
		return ((byte)order / 64).ToString();
	}

	/// <summary>
	/// Trimmed and case-insensitive, so " OneCell " matches; unknown text throws
	/// InvalidCastException.
	/// </summary>
	public static AnchorEditType ParseAnchorEditType(string value)
	{
		switch (value.Trim().ToLower())
		{
			case "absolute": return AnchorEditType.absolute;
			case "onecell": return AnchorEditType.oneCell;
			case "twocell": return AnchorEditType.twoCell;
		}
		throw new InvalidCastException();
	}

	/// <summary>
	/// Accepts "true"/"false" in any case and "1"/"0", after trimming; anything else throws
	/// InvalidCastException rather than defaulting.
	/// </summary>
	public static bool ParseFlag(string value)
	{
		switch (value.Trim().ToLower())
		{
			case "false": return false;
			case "true": return true;
			case "1": return true;
			case "0": return false;
		}
		throw new InvalidCastException();
	}

	/// <summary>
	/// Trims and lowercases the input, then compares it with border style names held in
	/// StringTable3; unmatched text throws InvalidCastException.
	/// </summary>
	public static ValueKind ParseBorderStyle(string value)
	{
		string lowerValue = value.Trim().ToLower();
		if (lowerValue == StringTable3.GetString("", 62632)) return ValueKind.None;
		if (lowerValue == StringTable3.GetString("", 58134)) return ValueKind.Thin;
		if (lowerValue == StringTable3.GetString("", 62950)) return ValueKind.Medium;
		if (lowerValue == StringTable3.GetString("", 63630)) return ValueKind.Dashed;
		if (lowerValue == StringTable3.GetString("", 62765)) return ValueKind.Dotted;
		if (lowerValue == StringTable3.GetString("", 62047)) return ValueKind.Thick;
		if (lowerValue == StringTable3.GetString("", 61531)) return ValueKind.Double;
		if (lowerValue == StringTable3.GetString("", 63548)) return ValueKind.Hair;
		if (lowerValue == StringTable3.GetString("", 60328)) return ValueKind.MediumDashed;
		if (lowerValue == StringTable3.GetString("", 63592)) return ValueKind.DashDot;
		if (lowerValue == StringTable3.GetString("", 57832)) return ValueKind.MediumDashDot;
		throw new InvalidCastException();
	}

	/// <summary>
	/// Converts integer HSL with saturation and luminance in units of 1/100000 (100000 = 1.0) and
	/// hue divided by 6000 and then by 360 to give a fraction of the circle, so hue 1080000 gives
	/// 0.5.
	/// </summary>
	public static Color FromScaledHsl(UInt32 hue, UInt32 saturation, UInt32 luminance)
	{
		// Zero luminance is black whatever the hue and saturation.
		if (luminance == 0)
			return Color.Black;
		double h = hue / 6000.0 / 360.0;
		double s = saturation / 100000.0;
		double l = luminance / 100000.0;
		// Gray shortcut with truncation: luminance 50000 gives 255 * 0.5 = 127.5, cast to 127.
		if (saturation == 0)
			return Color.FromArgb((int)(255 * l), (int)(255 * l), (int)(255 * l));

		double[] rgb = new double[3];
		// Offsets of +1/3, 0 and -1/3 select red, green and blue on the hue circle, wrapped into
		// 0–1 in the loop.
		double[] t = { h + (1.0 / 3.0), h, h - (1.0 / 3.0) };
		double q = l < 0.5 ? l * (1.0 + s) : l + s - l * s;
		double p = 2.0 * l - q;
		// Worked case: hue 0, saturation 100000, luminance 50000 give q = 1 and p = 0; red (t =
		// 1/3) takes q, green (t = 0) takes p, blue (t wrapped to 2/3) takes p, so the result is
		// (255,0,0).
		for (int i = 0; i < 3; ++i)
		{
			if (t[i] < 0)
				t[i] += 1;
			if (t[i] > 1)
				t[i] -= 1;

			if (6 * t[i] < 1)
				rgb[i] = p + (q - p) * t[i] * 6;
			else if (2 * t[i] < 1)
				rgb[i] = q;
			else if (3 * t[i] < 2)
				rgb[i] = p + (q - p) * ((2.0 / 3.0) - t[i]) * 6;
			else
				rgb[i] = p;
		}
		// Channels are truncated, not rounded; inputs above 100000 can push a channel past 255 and
		// make FromArgb throw.
		return Color.FromArgb((int)(255 * rgb[0]), (int)(255 * rgb[1]), (int)(255 * rgb[2]));
	}

	/// <summary>
	/// Parses exactly six hex digits as RRGGBB with alpha 255, for example "1E90FF" gives
	/// (30,144,255); any other length gives Color.Empty, and non-hex digits throw FormatException.
	/// </summary>
	public static Color ParseHexColor(string hex)
	{
		if (hex.Length != 6)
			return Color.Empty;

		string redText = hex.Substring(0, 2);
		string greenText = hex.Substring(2, 2);
		string blueText = hex.Substring(4, 2);
		int red = Int32.Parse(redText, NumberStyles.HexNumber);
		int green = Int32.Parse(greenText, NumberStyles.HexNumber);
		int blue = Int32.Parse(blueText, NumberStyles.HexNumber);
		return Color.FromArgb(red, green, blue);
	}

	/// <summary>
	/// Resolves a relative package path against a base folder path that ends with '/'. Example:
	/// base "xl/worksheets/" and "../media/image1.png": the trailing slash is cut, then everything
	/// after the previous '/', giving "xl/"; the relative part becomes "media/image1.png", so the
	/// result is "xl/media/image1.png".
	/// </summary>
	public static string CombineRelativePath(string basePath, string relativePath)
	{
		// A leading slash is dropped, so "/x" is also appended to basePath rather than treated as
		// rooted.
		if (relativePath.StartsWith("/"))
			relativePath = relativePath.Substring(1);
		while (relativePath.StartsWith("../"))
		{
			// A basePath with no '/' makes LastIndexOf return -1 and Substring throw
			// ArgumentOutOfRangeException.
			basePath = basePath.Substring(0, basePath.LastIndexOf('/'));
			int slashIndex = basePath.LastIndexOf('/');
			if (slashIndex != -1)
				basePath = basePath.Substring(0, slashIndex + 1);
			else
				basePath = "";
			// Removes only "..", leaving the slash, which the next check strips.
			relativePath = relativePath.Substring(2);
			if (relativePath.StartsWith("/"))
				relativePath = relativePath.Substring(1);
		}

		return basePath + relativePath;
	}

	/// <summary>
	/// Copies the workbook's cached fonts into a new table in index order, so table positions match
	/// font indexes.
	/// </summary>
	public static SpreadsheetFontTable GetFonts(Spreadsheet spreadsheet)
	{
		WorkbookFontCache fonts = spreadsheet.Workbook.fonts;
		SpreadsheetFontTable result = new SpreadsheetFontTable();
		for (int i = 0; i < fonts.FontCount; ++i)
			result.Add(fonts[i]);
		return result;
	}

	/// <summary>
	/// The row is written as given with no +1, so callers pass a 1-based row number.
	/// </summary>
	public static string CellReference(int column, int row)
	{
		return ReferenceFromParts(column, row.ToString());
	}

	public static string ReferenceFromParts(int column, string row)
	{
		string result = SpreadsheetUtils.ColumnIndexToName(column);
		return result + row;
	}

	/// <summary>
	/// Converts a width into integer units: 256 * width plus the truncated 128 / ahcf, divided by
	/// 256, times ahcf, truncated. For example, if ahcf is 7, width 10 gives (2560 + 18) / 256 * 7
	/// = 70.49, stored as 70.
	/// </summary>
	public static uint ToColumnWidthUnits(double width, Worksheet worksheet)
	{
		return (uint)NumericHelpers.Truncate((256d * width + NumericHelpers.Truncate(128d / worksheet.parentWorkbook.ahcf)) / 256d * worksheet.parentWorkbook.ahcf);
	}

	/// <summary>
	/// Divides by ahcf and rounds to two decimals by adding 0.5 to the hundredths before
	/// truncating; with ahcf 7, 70 gives 10.00.
	/// </summary>
	public static double FromColumnWidthUnits(uint width, Worksheet worksheet)
	{
		return (NumericHelpers.Truncate((((double)width) / worksheet.parentWorkbook.ahcf) * 100d + 0.5d)) / 100d;
	}

	/// <summary>
	/// Builds an "first:last" reference with no sheet name or $ signs; the stored rows are 0-based,
	/// hence the +1.
	/// </summary>
	public static string FormatRangeAddress(CellRangeAddress address)
	{
		string result = "";
		result += StyleConverter.CellReference(address.FirstColumn, address.FirstRow + 1);
		result += ":";
		result += StyleConverter.CellReference(address.LastColumn, address.LastRow + 1);
		return result;
	}

	/// <summary>
	/// Lowercases only the first character, culture-independently; an empty string throws
	/// IndexOutOfRangeException at text[0].
	/// </summary>
	public static string ToCamelCase(string text)
	{
		return Char.ToLower(text[0], CultureInfo.InvariantCulture) + text.Substring(1);
	}

	/// <summary>
	/// Eight uppercase hex digits with alpha first, for example Color.Red gives "FFFF0000", the
	/// same layout the rgb branch of ReadColor parses.
	/// </summary>
	public static string ToArgbHex(Color color)
	{
		return color.A.ToString("X2") + color.R.ToString("X2") + color.G.ToString("X2") + color.B.ToString("X2");
	}

	/// <summary>
	/// Six digits without alpha, the form ParseHexColor accepts.
	/// </summary>
	public static string ToRgbHex(Color color)
	{
		return color.R.ToString("X2") + color.G.ToString("X2") + color.B.ToString("X2");
	}

	/// <summary>
	/// Writes the "1"/"0" form, which ParseFlag reads back.
	/// </summary>
	public static string BoolToXmlFlag(bool value)
	{
		switch (value)
		{
			case true:
				return "1";
			default:
				return "0";
		}
	}

	/// <summary>
	/// The element name is always bgColor, whatever the color is used for.
	/// </summary>
	public static void WriteColorElement(Color color, XmlWriter writer)
	{
		writer.WriteStartElement("bgColor");
		WriteColorAttribute(color, writer);
		writer.WriteEndElement();
	}

	/// <summary>
	/// SystemColors.WindowText, the default ReadColor returns, is written as indexed 64 instead of
	/// rgb. Color equality also compares the known-color state, so a color built from the same ARGB
	/// numbers does not match here and is written as rgb.
	/// </summary>
	public static void WriteColorAttribute(Color color, XmlWriter writer)
	{
		if (color != SystemColors.WindowText)
		{
			writer.WriteAttributeString("rgb", ToArgbHex(color));
		}
		else
		{
			// On reading, index 64 goes to XLSPallette.amyz without a palette, or stays WindowText
			// when the palette has 64 or fewer entries.
			writer.WriteAttributeString("indexed", "64");
		}
	}

	/// <summary>
	/// Linear search over the parallel pattern arrays; unlisted styles are written as "none".
	/// </summary>
	public static string PatternStyleToString(PatternStyle style)
	{
		for (int i = 0; i < PatternStyles.Length; ++i)
		{
			if (style == PatternStyles[i])
				return PatternStyleNames[i];
		}
		return PatternStyleNames[0];
	}


	/// <summary>
	/// Exact, case-sensitive match; any other string gives default(FontUnderlineStyle), the enum's
	/// zero value.
	/// </summary>
	public static FontUnderlineStyle ParseUnderlineStyle(string value)
	{
		FontUnderlineStyle style = default(FontUnderlineStyle);
		switch (value)
		{
			case "double":
				style = FontUnderlineStyle.Double;
				break;
			case "doubleAccounting":
				style = FontUnderlineStyle.DoubleAccounting;
				break;
			case "none":
				style = FontUnderlineStyle.None;
				break;
			case "single":
				style = FontUnderlineStyle.Single;
				break;
			case "singleAccounting":
				style = FontUnderlineStyle.SingleAccounting;
				break;
		}
		return style;
	}

	/// <summary>
	/// Exact match of the three names; any other string gives the enum's zero value.
	/// </summary>
	public static VerticalAlignRun ParseVerticalAlignRun(string value)
	{
		VerticalAlignRun alignRun = default(VerticalAlignRun);
		switch (value)
		{
			case "baseline":
				alignRun = VerticalAlignRun.baseline;
				break;
			case "subscript":
				alignRun = VerticalAlignRun.subscript;
				break;
			case "superscript":
				alignRun = VerticalAlignRun.superscript;
				break;
		}
		return alignRun;
	}

	/// <summary>
	/// JPEG images stay JPEG; every other raw format is re-encoded as PNG, and contentType always
	/// matches the format actually saved.
	/// </summary>
	public static void ImageToBytes(Image image, out string contentType, out byte[] data)
	{
		ImageFormat format = ImageFormat.Png;
		contentType = "image/png";
		if (image.RawFormat.Equals(ImageFormat.Jpeg))
		{
			format = ImageFormat.Jpeg;
			contentType = "image/jpeg";
		}
		using (MemoryStream stream = new MemoryStream())
		{
			// Saving re-encodes even JPEG images, so the bytes need not equal the source file's.
			image.Save(stream, format);
			data = stream.ToArray();
		}
	}

	/// <summary>
	/// Case-insensitive match of three names; anything else gives cqk.none, and a null value throws
	/// NullReferenceException at ToLower.
	/// </summary>
	public static cqk ParseCellKind(string value)
	{
		cqk kind = cqk.none;
		switch (value.ToLower())
		{
			case "autofit":
				kind = cqk.autofit;
				break;
			case "padding":
				kind = cqk.padding;
				break;
			case "landing":
				kind = cqk.landing;
				break;
		}
		return kind;
	}

	/// <summary>
	/// True only for a non-null attribute whose value has at least one character; whitespace counts
	/// as a value.
	/// </summary>
	public static bool HasNonEmptyValue(XmlAttribute attribute)
	{
		if (attribute != null && attribute.Value != null && (attribute.Value).Length > 0)
			return true;
		return false;
	}

	/// <summary>
	/// Writes the short chart position codes; a value not listed throws InvalidCastException.
	/// </summary>
	public static string LegendPositionToString(LegendPosition position)
	{
		switch (position)
		{
			case LegendPosition.Bottom: return "b";
			case LegendPosition.Left: return "l";
			case LegendPosition.Right: return "r";
			case LegendPosition.Top: return "t";
			case LegendPosition.TopRight: return "tr";
		}
		throw new InvalidCastException();
	}

	/// <summary>
	/// Same codes as the legend, without "tr"; unlisted positions throw InvalidCastException.
	/// </summary>
	public static string AxisPositionToString(AxisPosition position)
	{
		switch (position)
		{
			case AxisPosition.Bottom: return "b";
			case AxisPosition.Left: return "l";
			case AxisPosition.Right: return "r";
			case AxisPosition.Top: return "t";
		}
		throw new InvalidCastException();
	}
	/// <summary>
	/// Tick mark names as written in chart markup; unlisted values throw InvalidCastException.
	/// </summary>
	public static string TickMarkToString(TickMark tickMark)
	{
		switch (tickMark)
		{
			case TickMark.Cross: return "cross";
			case TickMark.Inside: return "in";
			case TickMark.None: return "none";
			case TickMark.Outside: return "out";
		}
		throw new InvalidCastException();
	}
	/// <summary>
	/// Center is written as "ctr", not "center"; unlisted values throw InvalidCastException.
	/// </summary>
	public static string LabelAlignmentToString(LabelAlignment alignment)
	{
		switch (alignment)
		{
			case LabelAlignment.Center: return "ctr";
			case LabelAlignment.Left: return "l";
			case LabelAlignment.Right: return "r";
		}
		throw new InvalidCastException();
	}

	/// <summary>
	/// Builds an absolute reference of the form Name!$Col$Row:$Col$Row from range.atkl.Name, with
	/// 0-based rows written 1-based; the sheet name goes in as is, without quotes.
	/// </summary>
	public static string FormatSheetRange(Bytescout.Spreadsheet.Range range)
	{
		string result = String.Format("{0}!${1}${2}:${3}${4}", range.atkl.Name, SpreadsheetUtils.ColumnIndexToName(range.LeftColumnIndex),
			range.TopRowIndex + 1, SpreadsheetUtils.ColumnIndexToName(range.RightColumnIndex), range.BottomRowIndex + 1);
		return result;
	}



	/// <summary>
	/// 9525 EMU per pixel at 96 DPI (914400 EMU per inch / 96), so 100 pixels give 952500; the int
	/// product overflows past about 225000 pixels.
	/// </summary>
	public static int PixelsToEmu(int pixels)
	{
		return pixels * 9525;
	}
	/// <summary>
	/// 12700 EMU per point (914400 / 72), truncated, so 1.5 points give 19050.
	/// </summary>
	public static int PointsToEmu(double points)
	{
		return (int)(points * 12700);
	}

	/// <summary>
	/// Splits a reference at its first digit: "b12" gives column part "B" (uppercased) and row part
	/// "12", so row becomes the 0-based 11 and column comes from ColumnNameToIndex. Text after the
	/// first digit must be digits only, or Int32.Parse throws FormatException.
	/// </summary>
	public static void ParseCellReference(string reference, out int row, out int column)
	{
		int index;
		int digitIndex = -1;
		// find the first digit, where the row part starts
		for (index = 0; index < reference.Length; index++)
			if (Char.IsDigit(reference, index))
			{
				digitIndex = index;
				break;
			}
		// With no digit the whole text is the column part and the row part is empty, which the
		// next check rejects.
		if (digitIndex < 0)
			digitIndex = reference.Length;
		string columnPart = reference.Substring(0, digitIndex).ToUpper();
		string rowPart = reference.Substring(digitIndex);
		// A missing column or row part throws SpreadsheetReferenceException with the reference
		// quoted in the message.
		if (rowPart.Length < 1 || columnPart.Length < 1)
			throw new SpreadsheetReferenceException(ResourceStrings.ahin + ": \"" +
				reference + "\"");
		row = Int32.Parse(rowPart) - 1;
		column = SpreadsheetUtils.ColumnNameToIndex(columnPart);
	}
	#endregion
}
