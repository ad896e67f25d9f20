/*
 * Maps between System.Drawing colors and the numeric color indices of a spreadsheet palette, in
 * both directions. The static constructor sets the named color fields, builds the 66-entry
 * DefaultPalette and ExtendedPalette from them, and then wraps DefaultPalette in ColorMatcher. The
 * color-to-index methods first look for an exact hit: system colors get fixed codes, then a
 * matcher or ARGB match is tried. Only on a miss do they fall back to the palette entry with the
 * smallest sum of absolute red, green and blue differences. The index-to-color methods read the
 * arrays directly for indices below 66 and map a few higher codes to system colors or black.
 */
using Bytescout.Spreadsheet;
using System;
using System.Drawing;
namespace Bytescout.Spreadsheet.Constants
{
    public class XLSPallette
    {
        /// <summary>
        /// The named colors are assigned once in the static constructor. Color is a struct, so the
        /// palette arrays hold copies, and reassigning one of these fields later does not change
        /// either array.
        /// </summary>
        public static Color Black;
        public static Color White;
        public static Color Red;
        public static Color Lime;
        public static Color Blue;
        public static Color Yellow;
        public static Color Magenta;
        public static Color Aqua;
        public static Color Maroon;
        public static Color Green;
        public static Color Navy;
        public static Color Olive;
        public static Color Purple;
        public static Color Teal;
        public static Color Silver;
        public static Color Gray;
        public static Color Fuchsia;
        public static Color BlueViolet;
        public static Color Cherry2;
        public static Color Coral;
        public static Color CornFlower;
        public static Color DarkViolet;
        public static Color Ivory;
        public static Color LightTurquois;
        public static Color PastelSky;
        public static Color Sky;
        public static Color PaleGreen;
        public static Color LightYellow;
        public static Color PaleSky;
        public static Color Rose;
        public static Color Lilac;
        public static Color LightBrown;
        public static Color DarkSky;
        public static Color DarkTurquois;
        public static Color Grass;
        public static Color Gold;
        public static Color LightOrange;
        public static Color Orange;
        public static Color DarkBlueGrey2;
        public static Color Grey40;
        public static Color DarkBlueGrey;
        public static Color Emerald;
        public static Color DarkGreen;
        public static Color Olive2;
        public static Color Brown;
        public static Color Cherry;
        public static Color Indigo;
        public static Color Grey80;
        /// <summary>
        /// Has 66 entries. Indices 0–7 are eight basic colors, 8–15 repeat those same colors, 16–63
        /// are the remaining palette colors, 64 is SystemColors.WindowText and 65 is
        /// SystemColors.Window.
        /// </summary>
        internal static Color[] DefaultPalette;
        /// <summary>
        /// Has the same 66-entry layout and system colors at 64 and 65 as DefaultPalette, but
        /// several entries in 24–63 hold different RGB values; ColorFromIndex reads it when
        /// useDefault is false.
        /// </summary>
        internal static Color[] ExtendedPalette;

        /// <summary>
        /// Built over DefaultPalette; GetSystemColorIndex uses it for exact lookups before any
        /// distance search.
        /// </summary>
        internal static PaletteContext ColorMatcher;
        /// <summary>
        /// Holds no instance state; every member is static.
        /// </summary>
        public XLSPallette() { }
        
        
        static XLSPallette() {
            Black = Color.Black;
            White = Color.White;
            Red = Color.Red;
            Lime = Color.Lime;
            Blue = Color.Blue;
            Yellow = Color.Yellow;
            Magenta = Color.Magenta;
            Aqua = Color.Aqua;
            Maroon = Color.Maroon;
            Green = Color.Green;
            Navy = Color.Navy;
            Olive = Color.Olive;
            Purple = Color.Purple;
            Teal = Color.Teal;
            Silver = Color.Silver;
            Gray = Color.Gray;

            Fuchsia = Color.Fuchsia;
            // The three-argument FromArgb sets alpha to 255, so these colors are fully opaque like
            // the named ones above.
            BlueViolet = Color.FromArgb(0x99, 0x99, 0xff);
            Cherry2 = Color.FromArgb(0x99, 0x33, 0x66);
            Coral = Color.FromArgb(0xff, 0x80, 0x80);
            CornFlower = Color.FromArgb(0x00, 0x66, 0xcc);
            DarkViolet = Color.FromArgb(0x66, 0x00, 0x66);
            Ivory = Color.FromArgb(0xff, 0xff, 0xcc);
            LightTurquois = Color.FromArgb(0xcc, 0xff, 0xff);
            PastelSky = Color.FromArgb(0xcc, 0xcc, 0xff);
            Sky = Color.FromArgb(0x00, 0xcc, 0xff);
            PaleGreen = Color.FromArgb(0xcc, 0xff, 0xcc);
            LightYellow = Color.FromArgb(0xff, 0xff, 0x99);
            PaleSky = Color.FromArgb(0x99, 0xcc, 0xff);
            Rose = Color.FromArgb(0xff, 0x99, 0xcc);
            Lilac = Color.FromArgb(0xcc, 0x99, 0xff);
            LightBrown = Color.FromArgb(0xff, 0xcc, 0x99);
            DarkSky = Color.FromArgb(0x33, 0x66, 0xff);
            DarkTurquois = Color.FromArgb(0x33, 0xcc, 0xcc);
            Grass = Color.FromArgb(0x99, 0xcc, 0x00);
            Gold = Color.FromArgb(0xff, 0xcc, 0x00);
            LightOrange = Color.FromArgb(0xff, 0x99, 0x00);
            Orange = Color.FromArgb(0xff, 0x66, 0x00);
            DarkBlueGrey2 = Color.FromArgb(0x66, 0x66, 0x99);
            Grey40 = Color.FromArgb(0x96, 150, 150);
            DarkBlueGrey = Color.FromArgb(0, 0x33, 0x66);
            Emerald = Color.FromArgb(0x33, 0x99, 0x66);
            DarkGreen = Color.FromArgb(0x00, 0x33, 0x00);
            Olive2 = Color.FromArgb(0x33, 0x33, 0x00);
            Brown = Color.FromArgb(0x99, 0x33, 0x00);
            Cherry = Color.FromArgb(0x99, 0x33, 0x66);
            Indigo = Color.FromArgb(0x33, 0x33, 0x99);
            Grey80 = Color.FromArgb(0x33, 0x33, 0x33);

            // Built only after every named field is set; building it earlier would copy default
            // Color values instead.
            DefaultPalette = new Color[] { 
                Black,	White,	Red,	Lime,	Blue,	Yellow,	Magenta,	Color.Aqua,
				Color.Black,	Color.White,	Color.Red,	Color.Lime,	Color.Blue,	Color.Yellow,	Color.Magenta,	Color.Aqua,
				Color.Maroon,	Color.Green,	Color.Navy,	Color.Olive,	Color.Purple,	Color.Teal,	Color.Silver,	Color.Gray,
				BlueViolet,	Cherry2,	Ivory,	LightTurquois,	DarkViolet,	Coral,	CornFlower,	PastelSky,
				Color.Navy,	Color.Fuchsia,	Color.Yellow,	Color.Aqua,	Color.Purple,	Color.Maroon,	Color.Teal,	Color.Blue,
				Sky,	LightTurquois,	PaleGreen,	LightYellow,	PaleSky,	Rose,	Lilac,	LightBrown,
				DarkSky,	DarkTurquois,	Grass,	Gold,	LightOrange,	Orange,	DarkBlueGrey2,	Grey40,
				DarkBlueGrey,	Emerald,	DarkGreen,	Olive2,	Brown,	Cherry,	Indigo,	Grey80,
				
				SystemColors.WindowText,
				SystemColors.Window
			};
            ExtendedPalette = new Color[] { 
				Color.Black, Color.White, Color.Red, Color.Lime, Color.Blue, Color.Yellow, Color.Magenta, Color.Aqua, Color.Black, Color.White, Color.Red, Color.Lime, 
				Color.Blue, Color.Yellow, Color.Magenta, Color.Aqua, Color.Maroon, Color.Green, Navy, Olive, Color.Purple, Color.Teal, Color.Silver, Color.Gray, 

				Color.FromArgb(0x80, 0x80, 0xff), // 24
				Color.FromArgb(0x80, 0x20, 0x60), // 25
				Color.FromArgb(0xff, 0xff, 0xc0), // 26
				Color.FromArgb(0xa0, 0xe0, 0xf0), // 27
				Color.FromArgb(0x60, 0x00, 0x80), // 28
				Coral, // 29
				Color.FromArgb(0x00, 0x80, 0xc0), // 30
				Color.FromArgb(0xc0, 0xc0, 0xff), // 31
				Color.Navy, // 32
				Color.Fuchsia, // 33
				Color.Yellow, // 34
				Color.Aqua, // 35
				Color.Purple, // 36
				Color.Maroon, // 37
				Color.Teal, // 38
				Color.Blue, // 39
				Color.FromArgb(0x00, 0xCF, 0xFF), // 40
				Color.FromArgb(0x69, 0xFF, 0xFF), // 41
				Color.FromArgb(0xE0, 0xFF, 0xE0), // 42
				Color.FromArgb(0xFF, 0xFF, 0x80), // 43
				Color.FromArgb(0xA6, 0xCA, 0xF0), // 44
				Color.FromArgb(0xDD, 0x9C, 0xB3), // 45
				Color.FromArgb(0xB3, 0x8F, 0xEE), // 46
				Color.FromArgb(0xE3, 0xE3, 0xE3), // 47
				Color.FromArgb(0x2A, 0x6F, 0xF9), // 48
				Color.FromArgb(0x3F, 0xB8, 0xCD), // 49
				Color.FromArgb(0x48, 0x84, 0x36), // 50
				Color.FromArgb(0x95, 0x8C, 0x41), // 51
				Color.FromArgb(0x8E, 0x5E, 0x42), // 52
				Color.FromArgb(0xA0, 0x62, 0x7A), // 53
				Color.FromArgb(0x62, 0x4F, 0xAC), // 54
				Grey40, // 55
				Color.FromArgb(0x1D, 0x2F, 0xDE), // 56
				Color.FromArgb(0x28, 0x66, 0x76), // 57
				Color.FromArgb(0x00, 0x45, 0x00), // 58
				Color.FromArgb(0x45, 0x3E, 0x01), // 59
				Color.FromArgb(0x6A, 0x28, 0x13), // 60
				Color.FromArgb(0x85, 0x39, 0x6A), // 61
				Color.FromArgb(0x4A, 0x32, 0x85), // 62
				Color.FromArgb(0x42, 0x42, 0x42), // 63

				// System colors
				SystemColors.WindowText, // 64
				SystemColors.Window,  // 65
			};
            // Must run last, because the matcher needs the finished DefaultPalette.
            ColorMatcher = new PaletteContext(DefaultPalette);
        }

        /// <summary>
        /// Returns GetSystemColorIndex's result when it is non-negative; otherwise it returns the
        /// nearest DefaultPalette entry by RGB distance, ignoring alpha.
        /// </summary>
        public static byte Index(Color color) {
            int result = GetSystemColorIndex(color);
            if (result < 0) {
                // Starting above the largest possible distance of 765 guarantees that the first
                // compared entry is taken, so result is always set.
                int minDistance = 800; // 255+255+255=765
                // Starts at 8 so that basic colors resolve to the 8–15 copies rather than 0–7.
                // With the strict comparison, the lowest index wins a tie. For example, (250,0,0)
                // is 5 away from Red at 10. The loop also scans 64 and 65, whose RGB depends on
                // the system colors.
                for(byte x=8;x<DefaultPalette.Length;x++) {
                    int distance = Math.Abs(color.R - DefaultPalette[x].R) + Math.Abs(color.G - DefaultPalette[x].G) + Math.Abs(color.B - DefaultPalette[x].B);
                    if(minDistance > distance) {
                        minDistance = distance;
                        result = x;
                    }
                }
            }
            return (byte)result;
        }

        /// <summary>
        /// Resolves a color against a caller-supplied custom palette whose entry i stands for index
        /// i+8, with the eight basic colors as indices 0–7.
        /// </summary>
        public static byte Index(Color color, Color[] palette) {
            int result = FindPaletteIndex(color, palette);
            if (result == -1) {
                int minDistance = 800; // 255+255+255=765
                // The eight basic colors are compared first, so with the strict comparison they
                // win ties against custom palette entries.
                for(byte y=0; y<8; y++) {
                    int distance = Math.Abs(color.R - DefaultPalette[y].R) + Math.Abs(color.G - DefaultPalette[y].G) + Math.Abs(color.B - DefaultPalette[y].B);
                    if(minDistance > distance) {
                        minDistance = distance;
                        result = y;
                    }
                }
                // A custom entry at position y is reported as y+8, matching the offset
                // FindPaletteIndex uses for exact hits.
                for(byte y = 0; y < palette.Length; y++) {
                    int distance = Math.Abs(color.R - palette[y].R) + Math.Abs(color.G - palette[y].G) + Math.Abs(color.B - palette[y].B);
                    if(minDistance > distance) {
                        minDistance = distance;
                        result = y + 8;
                    }
                }
            }
            return (byte)result;
        }

        /// <summary>
        /// Tries FindMatcherIndex for an exact hit against the given matcher, and on -1 picks the
        /// nearest entry over the whole DefaultPalette.
        /// </summary>
        internal static byte FindNearestIndex(Color color, PaletteContext matcher) {
            int result = FindMatcherIndex(color, matcher);
            if (result == -1) {
                int minDistance = 800; // 255+255+255=765
                // Unlike Index, this search starts at 0 and returns the raw DefaultPalette
                // position.
                for(byte i=0;i<DefaultPalette.Length;i++) {
                    int distance = Math.Abs(color.R - DefaultPalette[i].R) + Math.Abs(color.G - DefaultPalette[i].G) + Math.Abs(color.B - DefaultPalette[i].B);
                    if(minDistance > distance) {
                        minDistance = distance;
                        result = i;
                    }
                }
            }
            return (byte)result;
        }
        
        /// <summary>
        /// Color's == compares name and known-color state as well as ARGB, so only
        /// SystemColors.WindowText or SystemColors.Window themselves produce 0x40 or 0x41, not
        /// plain colors with the same RGB.
        /// </summary>
        internal static int GetSystemColorIndex(Color color) {
            if (color == SystemColors.WindowText) return 0x40;
            else if (color == SystemColors.Window) return 0x41;
            else {
                int index = ColorMatcher.IndexOf(color);
                // A matcher hit in 0–7 is moved to 8–15, which holds the same colors in
                // DefaultPalette. Other values, including negative ones that callers treat as no
                // match, pass through unchanged.
                if (index > -1 && index < 8) return index + 8;
                else return index;
            }
        }
        
        /// <summary>
        /// Checks four system colors by identity, then looks for an exact ARGB match in the custom
        /// palette (returned as position+8), then in the eight basic colors (returned as is). It
        /// returns -1 when none matches.
        /// </summary>
        internal static int FindPaletteIndex(Color color, Color[] palette) {
            if (color == SystemColors.WindowText) return 0x40;
            else if (color == SystemColors.Window) return 0x41;
            else if (color == SystemColors.Info) return 0x50;
            else if (color == SystemColors.InfoText) return 0x51;
            for(byte i=0;i<palette.Length;i++) {
                // ToArgb compares only the packed alpha and RGB value, so a named color and an
                // unnamed color with the same components match here.
                if (color.ToArgb() == palette[i].ToArgb()) return i + 8;
            }
            for(byte i=0;i<8;i++) {
                if (color.ToArgb() == DefaultPalette[i].ToArgb()) return i;
            }
            return -1;
        }
        
        /// <summary>
        /// Works like FindPaletteIndex, except that the custom colors are searched through the
        /// matcher, whose hits are offset by 8.
        /// </summary>
        internal static int FindMatcherIndex(Color color, PaletteContext matcher) {
            if (color == SystemColors.WindowText) return 0x40;
            else if (color == SystemColors.Window) return 0x41;
            else if (color == SystemColors.Info) return 0x50;
            else if (color == SystemColors.InfoText) return 0x51;
            int index = matcher.IndexOf(color);
            if (index > -1) return index + 8;
            for(byte i=0;i<8;i++) {
                if (color.ToArgb() == DefaultPalette[i].ToArgb()) return i;
            }
            return -1;
        }
        
        /// <summary>
        /// Public lookup that always reads DefaultPalette.
        /// </summary>
        public static Color Colour(UInt16 Index) { return ColorFromIndex(Index, true); }
        
        /// <summary>
        /// Indices 0–65 read DefaultPalette or ExtendedPalette. Above that, a few codes map to
        /// system colors, and every other code yields black.
        /// </summary>
        internal static Color ColorFromIndex(UInt16 index, bool useDefault) {
            UInt16 s = index;
            if (s < DefaultPalette.Length) {
                if (useDefault) return DefaultPalette[index];
                else return ExtendedPalette[index];
            } else {
                // 0x40 and 0x41 never reach this switch, because they are below 66 and read the
                // arrays, which hold WindowText and Window at those positions.
                switch (s) {
                    case 0x4D: return SystemColors.WindowText;
                    case 0x4E: return SystemColors.Window;
                    case 0x4F: return Color.Black;
                    case 0x50: return SystemColors.Info;
                    case 0x51: return SystemColors.InfoText;
                    case 0x43: return SystemColors.Control;
                    case 0x7FFF: return SystemColors.WindowText;
                    default: return Color.Black;
                }
            }
        }
        
        /// <summary>
        /// Indices 8–63 read the custom palette at index-8, while 0–7, 64 and 65 read
        /// DefaultPalette. Codes from 66 up behave as in ColorFromIndex.
        /// </summary>
        internal static Color ColorFromPalette(UInt16 index, Color[] palette) {
            UInt16 s = index;
            if (s < DefaultPalette.Length) {
                // The custom palette must have at least index-7 entries; for example, index 63
                // reads palette[55].
                if (index >= 0x08 && index < 0x40) return palette[index - 0x08];
                else return DefaultPalette[index];
            } else {
                switch (s) {
                    case 0x4D: return SystemColors.WindowText;
                    case 0x4E: return SystemColors.Window;
                    case 0x4F: return Color.Black;
                    case 0x50: return SystemColors.Info;
                    case 0x51: return SystemColors.InfoText;
                    case 0x43: return SystemColors.Control;
                    case 0x7FFF: return SystemColors.WindowText;
                    default: return Color.Black;
                }
            }
        }
        
        /// <summary>
        /// Reads a signed index that is offset by 7 from DefaultPalette positions. 0 gives black,
        /// and -4105 and 57 give WindowText.
        /// </summary>
        internal static Color ColorFromShortIndex(Int16 index) {
            switch (index) {
                case 0:
                    return Color.Black;
                case -4105:
                case 57:
                    return SystemColors.WindowText;
            }
            // For example, 3 reads DefaultPalette[10], which is Red. Values from 59 up, where
            // index+7 reaches 66, give black.
            if ((index + 7) < DefaultPalette.Length) return DefaultPalette[index + 7];
            else return Color.Black;
        }
        
        /// <summary>
        /// Produces the 7-offset index that ColorFromShortIndex reads. WindowText and Window get
        /// the codes 0x4D and 0x4E, which ColorFromIndex maps back to them.
        /// </summary>
        internal static byte ToExcelIndex(Color color) {
            if (color == SystemColors.WindowText) return 0x4D;
            else if (color == SystemColors.Window) return 0x4E;
            else {
                int s = GetSystemColorIndex(color);
                // A negative or out-of-range lookup falls back to the nearest entry from 8 up, so
                // the result is at least 1.
                if (s < 0 || s >= DefaultPalette.Length) {
                    s = 0;
                    int minDistance = 800; // 255+255+255=765
                    for(byte i=8;i<DefaultPalette.Length;i++) {
                        int distance = Math.Abs(color.R - DefaultPalette[i].R) + Math.Abs(color.G - DefaultPalette[i].G) + Math.Abs(color.B - DefaultPalette[i].B);
                        if(minDistance > distance) {
                            minDistance = distance;
                            s = i;
                        }
                    }
                }
                // For example, a matcher hit at 2 becomes 10 in GetSystemColorIndex, and 10-7
                // returns 3, which ColorFromShortIndex turns back into DefaultPalette[10].
                return (byte)(s - 7);
            }
        }
    }
}
