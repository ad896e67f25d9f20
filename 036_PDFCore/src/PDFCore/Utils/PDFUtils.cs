using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using PDFCore.Font;

namespace PDFCore.Utils
{
    /// <summary>
    /// Shared helpers of the engine: parsing of PDF tokens, search in memory streams, geometry,
    /// text and HTML output, and system access.
    /// </summary>
    internal static class PDFUtils
    {
        internal enum ImageType
        {
            None,
            bmp,
            emf,
            gif,
            jpg,
            png,
            tif
        }

        [Flags]
        internal enum VectorOperator
        {
            None = 0,
            Stroke = 1,
            FillEvenOdd = 2,
            FillZero = 4
        }

        /// <summary>
        /// Font descriptor /Flags bits.
        /// </summary>
        [Flags]
        internal enum FontFlag
        {
            FixedPitch = 1,
            Serif = 1 << 1,
            Symbolic = 1 << 2,
            Script = 1 << 3,
            Nonsymbolic = 1 << 5,
            Italic = 1 << 6,
            AllCap = 1 << 16,
            SmallCap = 1 << 17,
            ForceBold = 1 << 18
        }

        private static readonly Encoding latin = Encoding.GetEncoding(28591);
        private static readonly char[] whitespace = new char[] { ' ', '\r', '\n', '\t', '\f', '\0' };

        #region numbers

        internal static float FloatParse(string s)
        {
            if (string.IsNullOrEmpty(s))
                return 0;
            s = s.Trim();
            int end = 0;
            while (end < s.Length && ("+-.0123456789eE".IndexOf(s[end]) >= 0))
                end++;
            if (end < s.Length)
                s = s.Substring(0, end);
            // "--5" and "5-" style slips of broken writers are read as far as they make sense
            if (s.StartsWith("--"))
                s = s.Substring(1);
            float d;
            if (float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                return d;
            int minus = s.IndexOf('-', 1);
            if (minus > 0 && float.TryParse(s.Substring(0, minus), NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                return d;
            return 0;
        }

        internal static bool IsFloat(string s)
        {
            double d;
            return !string.IsNullOrEmpty(s) && double.TryParse(s.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out d);
        }

        internal static double FloatRound(double d)
        {
            return Math.Round(d, 0);
        }

        /// <summary>
        /// Reads the integer at the start of s (sign and digits); a fraction is cut off. 0 if none.
        /// </summary>
        internal static int IntParseFast(this string s)
        {
            int value = 0;
            TryIntParseFast(s, ref value);
            return value;
        }

        internal static bool TryIntParseFast(string s)
        {
            int value = 0;
            return TryIntParseFast(s, ref value);
        }

        /// <summary>
        /// Reads the integer at the start of s into value; false (value kept) when there is none.
        /// </summary>
        internal static bool TryIntParseFast(string s, ref int value)
        {
            if (s == null)
                return false;
            int i = 0;
            while (i < s.Length && Array.IndexOf(whitespace, s[i]) >= 0)
                i++;
            bool negative = false;
            if (i < s.Length && (s[i] == '-' || s[i] == '+'))
            {
                negative = s[i] == '-';
                i++;
            }
            int start = i;
            long result = 0;
            while (i < s.Length && s[i] >= '0' && s[i] <= '9')
            {
                result = result * 10 + (s[i] - '0');
                if (result > int.MaxValue)
                    result = int.MaxValue;
                i++;
            }
            if (i == start)
                return false;
            value = (int)(negative ? -result : result);
            return true;
        }

        internal static int HexToInt(string s)
        {
            return int.Parse(s.Trim(), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
        }

        internal static byte[] HexToBytes(string s)
        {
            StringBuilder hex = new StringBuilder(s.Length);
            foreach (char c in s)
                if (Uri.IsHexDigit(c))
                    hex.Append(c);
            if (hex.Length % 2 != 0)
                hex.Append('0');
            byte[] result = new byte[hex.Length / 2];
            for (int i = 0; i < result.Length; i++)
                result[i] = (byte)((HexValue(hex[2 * i]) << 4) | HexValue(hex[2 * i + 1]));
            return result;
        }

        private static int HexValue(char c)
        {
            if (c <= '9')
                return c - '0';
            return (char.ToUpperInvariant(c) - 'A') + 10;
        }

        internal static void ExchangeValues<T>(ref T a, ref T b)
        {
            T t = a;
            a = b;
            b = t;
        }

        internal static int FindIndexOfValueInArray(int value, int[] array)
        {
            return array == null ? -1 : Array.IndexOf(array, value);
        }

        internal static bool HasFlag(PDFFont font, FontFlag flag)
        {
            return (font.fontflags & (int)flag) == (int)flag;
        }

        #endregion

        #region geometry

        internal static double Deg2Rad(double degrees)
        {
            return degrees * Math.PI / 180.0;
        }

        internal static float Rad2Deg(double radians)
        {
            return (float)(radians * 180.0 / Math.PI);
        }

        internal static double Sind(double degrees)
        {
            return Math.Round(Math.Sin(Deg2Rad(degrees)), 12);
        }

        internal static double Cosd(double degrees)
        {
            return Math.Round(Math.Cos(Deg2Rad(degrees)), 12);
        }

        /// <summary>
        /// A coordinate rounded to whole units (pixels), for comparing and placing.
        /// </summary>
        internal static int PDFCoordinateRound(double d)
        {
            return (int)Math.Round(d);
        }

        internal static ComparisionWithToleranceResult CompareWithTolerance(double x1, double x2, double tolerance)
        {
            if (Math.Abs(x1 - x2) <= tolerance)
                return ComparisionWithToleranceResult.EqualWithTolerance;
            return x1 > x2 ? ComparisionWithToleranceResult.X1GreaterThanX2 : ComparisionWithToleranceResult.X1LesserThanX2;
        }

        internal static ComparisionWithToleranceResult CompareWithToleranceInPercents(double x1, double x2, double percents)
        {
            double tolerance = Math.Max(Math.Abs(x1), Math.Abs(x2)) * percents / 100.0;
            return CompareWithTolerance(x1, x2, tolerance);
        }

        /// <summary>
        /// Share (0..100) of segment 1 that lies inside segment 2.
        /// </summary>
        internal static int HowMuchLine1BelongsToLine2(double line1Start, double line1End, double line2Start, double line2End)
        {
            if (line1Start > line1End) ExchangeValues(ref line1Start, ref line1End);
            if (line2Start > line2End) ExchangeValues(ref line2Start, ref line2End);
            double length = line1End - line1Start;
            double overlap = Math.Min(line1End, line2End) - Math.Max(line1Start, line2Start);
            if (overlap <= 0)
                return 0;
            if (length <= 0)
                return 100;
            return (int)Math.Round(overlap * 100.0 / length);
        }

        /// <summary>
        /// Share (0..100) of the overlap of two segments, measured on the shorter one, or on the
        /// longer one when byLonger is set.
        /// </summary>
        internal static double HowMuchLineBelongsToEachOther(double line1Start, double line1End, double line2Start, double line2End, bool byLonger = false)
        {
            if (line1Start > line1End) ExchangeValues(ref line1Start, ref line1End);
            if (line2Start > line2End) ExchangeValues(ref line2Start, ref line2End);
            double overlap = Math.Min(line1End, line2End) - Math.Max(line1Start, line2Start);
            if (overlap <= 0)
                return 0;
            double length1 = line1End - line1Start;
            double length2 = line2End - line2Start;
            double basis = byLonger ? Math.Max(length1, length2) : Math.Min(length1, length2);
            if (basis <= 0)
                return 100;
            return overlap * 100.0 / basis;
        }

        internal static double HowMuchRectangle1IntersectsWithRectangle2ByWidth(CellDimensions rect1, CellDimensions rect2)
        {
            return HowMuchLine1BelongsToLine2(rect1.Left, rect1.Right, rect2.Left, rect2.Right);
        }

        internal static double HowMuchRectangle1IntersectsWithRectangle2ByHeight(CellDimensions rect1, CellDimensions rect2)
        {
            return HowMuchLine1BelongsToLine2(rect1.Top, rect1.Bottom, rect2.Top, rect2.Bottom);
        }

        internal static double HowMuchRectangle1IntersectsWithRectangle2ByWidth(RectangleF rect1, RectangleF rect2)
        {
            return HowMuchLine1BelongsToLine2(rect1.Left, rect1.Right, rect2.Left, rect2.Right);
        }

        internal static double HowMuchRectangle1IntersectsWithRectangle2ByHeight(RectangleF rect1, RectangleF rect2)
        {
            return HowMuchLine1BelongsToLine2(rect1.Top, rect1.Bottom, rect2.Top, rect2.Bottom);
        }

        internal static CellDimensions GetBoundingRectFromRow(List<CellDimensions> row)
        {
            CellDimensions result = null;
            foreach (CellDimensions cell in row)
            {
                result = result == null ? cell.Clone() : result.InflateToLargest(cell);
            }
            return result ?? new CellDimensions();
        }

        internal static CellDimensions BoundingRectangleForArrayOfRows(List<List<CellDimensions>> rows)
        {
            CellDimensions result = null;
            foreach (List<CellDimensions> row in rows)
            {
                if (row.Count == 0)
                    continue;
                CellDimensions rowRect = GetBoundingRectFromRow(row);
                result = result == null ? rowRect : result.InflateToLargest(rowRect);
            }
            return result ?? new CellDimensions();
        }

        /// <summary>
        /// Reads "[x0 y0 x1 y1]" and gives left, bottom, width and height.
        /// </summary>
        internal static double[] ReadPDFRectangle(string rect)
        {
            double[] a = PDFArrayToDoubleArray(rect);
            double[] result = new double[4];
            if (a.Length < 4)
                return result;
            result[0] = Math.Min(a[0], a[2]);
            result[1] = Math.Min(a[1], a[3]);
            result[2] = Math.Abs(a[2] - a[0]);
            result[3] = Math.Abs(a[3] - a[1]);
            return result;
        }

        #endregion

        #region strings

        internal static bool StartsWith(this string s, char c)
        {
            return !string.IsNullOrEmpty(s) && s[0] == c;
        }

        internal static bool StartsWith(string s, string value)
        {
            return s != null && s.StartsWith(value, StringComparison.Ordinal);
        }

        internal static bool StartsWith(this StringBuilder sb, char c)
        {
            return sb.Length > 0 && sb[0] == c;
        }

        internal static bool StartsWith(this StringBuilder sb, string value)
        {
            if (sb.Length < value.Length)
                return false;
            for (int i = 0; i < value.Length; i++)
                if (sb[i] != value[i])
                    return false;
            return true;
        }

        internal static bool EndsWith(this string s, char c)
        {
            return !string.IsNullOrEmpty(s) && s[s.Length - 1] == c;
        }

        /// <summary>
        /// EndsWith, looking past trailing whitespace when ignoreTrailingSpaces is set.
        /// </summary>
        internal static bool EndsWith(string s, char c, bool ignoreTrailingSpaces)
        {
            return EndsWith(ignoreTrailingSpaces && s != null ? s.TrimEnd() : s, c);
        }

        internal static bool EndsWith(string s, string value)
        {
            return s != null && s.EndsWith(value, StringComparison.Ordinal);
        }

        internal static bool EndsWith(this StringBuilder sb, char c)
        {
            return sb.Length > 0 && sb[sb.Length - 1] == c;
        }

        internal static bool EndsWith(this StringBuilder sb, string value)
        {
            int offset = sb.Length - value.Length;
            if (offset < 0)
                return false;
            for (int i = 0; i < value.Length; i++)
                if (sb[offset + i] != value[i])
                    return false;
            return true;
        }

        internal static bool EndsWithCRLF(this string s)
        {
            return s != null && (s.EndsWith("\n") || s.EndsWith("\r"));
        }

        internal static bool EndsWithCRLF(this StringBuilder sb)
        {
            return sb.Length > 0 && (sb[sb.Length - 1] == '\n' || sb[sb.Length - 1] == '\r');
        }

        internal static int CountLeadingChars(this StringBuilder sb, char c)
        {
            int i = 0;
            while (i < sb.Length && sb[i] == c)
                i++;
            return i;
        }

        internal static int CountTrailingChars(this StringBuilder sb, char c)
        {
            int i = 0;
            while (i < sb.Length && sb[sb.Length - 1 - i] == c)
                i++;
            return i;
        }

        /// <summary>
        /// True when the content-stream text ends with the operator cmd as a token of its own.
        /// </summary>
        internal static bool EndsWithCommand(string s, string cmd)
        {
            if (s == null || !s.EndsWith(cmd, StringComparison.Ordinal))
                return false;
            if (s.Length == cmd.Length)
                return true;
            char before = s[s.Length - cmd.Length - 1];
            return Array.IndexOf(whitespace, before) >= 0 || before == ']' || before == ')' || before == '>';
        }

        internal static bool EndsWithCommand(StringBuilder sb, string cmd)
        {
            int start = Math.Max(0, sb.Length - cmd.Length - 1);
            return EndsWithCommand(sb.ToString(start, sb.Length - start), cmd);
        }

        internal static int FastIndexOf(string s, string value)
        {
            return s.IndexOf(value, StringComparison.Ordinal);
        }

        internal static string[] SplitStringIntoTokens(string s)
        {
            return s.Split(whitespace, StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>
        /// Puts spaces around delimiters so that a split on whitespace gives PDF tokens.
        /// </summary>
        internal static string NormalizeStringBeforeTokenizing(string s)
        {
            StringBuilder sb = new StringBuilder(s.Length + 16);
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '[' || c == ']')
                    sb.Append(' ').Append(c).Append(' ');
                else if (c == '/' && i > 0 && Array.IndexOf(whitespace, s[i - 1]) < 0 && s[i - 1] != '[')
                    sb.Append(' ').Append(c);
                else
                    sb.Append(c);
            }
            return sb.ToString();
        }

        internal static string ShrinkContinuousSpaces(this string s)
        {
            return Regex.Replace(s, " {2,}", " ");
        }

        internal static string ShrinkContinuousNewLines(string s)
        {
            return Regex.Replace(s, "[\r\n]+", "\n");
        }

        internal static string ShrinkContinuousSpacesAndNewLines(string s)
        {
            return Regex.Replace(s, "[ \t\r\n\f]+", " ");
        }

        internal static string RemoveDoubleSpaces(string s)
        {
            return ShrinkContinuousSpaces(s);
        }

        /// <summary>
        /// Removes %-comments outside of literal strings.
        /// </summary>
        internal static string ShrinkPDFComments(string s)
        {
            if (s.IndexOf('%') < 0)
                return s;
            StringBuilder sb = new StringBuilder(s.Length);
            int depth = 0;
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (depth > 0)
                {
                    if (c == '\\' && i + 1 < s.Length) { sb.Append(c).Append(s[++i]); continue; }
                    if (c == '(') depth++;
                    if (c == ')') depth--;
                    sb.Append(c);
                    continue;
                }
                if (c == '(') depth++;
                if (c == '%')
                {
                    while (i < s.Length && s[i] != '\r' && s[i] != '\n')
                        i++;
                    sb.Append(' ');
                    continue;
                }
                sb.Append(c);
            }
            return sb.ToString();
        }

        internal static string StripSquareBrackets(string s)
        {
            s = s.Trim();
            if (s.StartsWith("[") && s.EndsWith("]"))
                return s.Substring(1, s.Length - 2).Trim();
            return s;
        }

        internal static string StripAngleBrackets(string s)
        {
            s = s.Trim();
            if (s.StartsWith("<") && s.EndsWith(">"))
                return s.Substring(1, s.Length - 2).Trim();
            return s;
        }

        internal static bool isDictionary(string s)
        {
            return s != null && s.TrimStart().StartsWith("<<", StringComparison.Ordinal);
        }

        /// <summary>
        /// True for an indirect reference "N G R"; id is N.
        /// </summary>
        internal static bool isPDFObject(string s)
        {
            int id;
            return isPDFObject(s, out id);
        }

        internal static bool isPDFObject(string s, out int id)
        {
            id = -1;
            if (s == null)
                return false;
            string[] parts = SplitStringIntoTokens(s);
            if (parts.Length != 3 || parts[2] != "R")
                return false;
            int gen = 0;
            return TryIntParseFast(parts[1], ref gen) && TryIntParseFast(parts[0], ref id);
        }

        /// <summary>
        /// The object number of a reference "N G R" (or a bare number); -1 if there is none.
        /// </summary>
        internal static int getObjectID(string s)
        {
            int id = -1;
            if (s == null || !TryIntParseFast(s.Trim().TrimStart('['), ref id))
                return -1;
            return id;
        }

        internal static object[] GetObjectsArray(string s)
        {
            List<object> result = new List<object>();
            string[] tokens = SplitStringIntoTokens(StripSquareBrackets(s));
            for (int i = 0; i + 2 < tokens.Length; i += 3)
                if (tokens[i + 2] == "R")
                    result.Add(IntParseFast(tokens[i]));
            return result.ToArray();
        }

        internal static List<PDFObjectReference> CreatePDFObjectReferencesArrayFromString(string s, PDFDocument doc)
        {
            List<PDFObjectReference> result = new List<PDFObjectReference>();
            foreach (object id in GetObjectsArray(s))
                result.Add(new PDFObjectReference() { ObjectID = (int)id });
            return result;
        }

        internal static double[] PDFArrayToDoubleArray(string s)
        {
            string[] tokens = SplitStringIntoTokens(NormalizeStringBeforeTokenizing(s ?? "").Replace("[", " ").Replace("]", " "));
            double[] result = new double[tokens.Length];
            for (int i = 0; i < tokens.Length; i++)
                result[i] = FloatParse(tokens[i]);
            return result;
        }

        internal static float[] PDFArrayToFloatArray(string s)
        {
            double[] d = PDFArrayToDoubleArray(s);
            float[] result = new float[d.Length];
            for (int i = 0; i < d.Length; i++)
                result[i] = (float)d[i];
            return result;
        }

        internal static int[] PDFArrayToIntArray(string s)
        {
            double[] d = PDFArrayToDoubleArray(s);
            int[] result = new int[d.Length];
            for (int i = 0; i < d.Length; i++)
                result[i] = (int)d[i];
            return result;
        }

        /// <summary>
        /// Splits an array of strings and names into its items (strings keep their brackets).
        /// </summary>
        internal static string[] PDFArrayToStringArray(string s)
        {
            List<string> result = new List<string>();
            s = StripSquareBrackets(s);
            int i = 0;
            while (i < s.Length)
            {
                char c = s[i];
                if (Array.IndexOf(whitespace, c) >= 0) { i++; continue; }
                int start = i;
                if (c == '(')
                {
                    int depth = 0;
                    for (; i < s.Length; i++)
                    {
                        if (s[i] == '\\') { i++; continue; }
                        if (s[i] == '(') depth++;
                        if (s[i] == ')' && --depth == 0) { i++; break; }
                    }
                }
                else if (c == '<')
                {
                    i = s.IndexOf('>', i);
                    i = i < 0 ? s.Length : i + 1;
                }
                else
                {
                    i++;
                    while (i < s.Length && Array.IndexOf(whitespace, s[i]) < 0 && s[i] != '(' && s[i] != '<' && s[i] != '/')
                        i++;
                }
                result.Add(s.Substring(start, i - start));
            }
            return result.ToArray();
        }

        /// <summary>
        /// Cuts the first "&lt;&lt;...&gt;&gt;" out of s; inlined gets it, or null when there is none.
        /// </summary>
        internal static string findAndCutInlineDictionary(string s, out string inlined)
        {
            inlined = null;
            int start = s.IndexOf("<<", StringComparison.Ordinal);
            if (start < 0)
                return s;
            int depth = 0;
            for (int i = start; i < s.Length - 1; i++)
            {
                if (s[i] == '<' && s[i + 1] == '<') { depth++; i++; continue; }
                if (s[i] == '>' && s[i + 1] == '>')
                {
                    depth--;
                    i++;
                    if (depth == 0)
                    {
                        inlined = s.Substring(start, i + 1 - start);
                        return s.Substring(0, start) + " " + s.Substring(i + 1);
                    }
                }
            }
            return s;
        }

        /// <summary>
        /// Finds the first "[...]" in s; false when there is none.
        /// </summary>
        internal static bool findAndCutInlineArray(string s, out string array)
        {
            array = null;
            int start = s.IndexOf('[');
            if (start < 0)
                return false;
            int depth = 0;
            for (int i = start; i < s.Length; i++)
            {
                if (s[i] == '[') depth++;
                if (s[i] == ']' && --depth == 0)
                {
                    array = s.Substring(start, i + 1 - start);
                    return true;
                }
            }
            return false;
        }

        internal static PDFDictionary[] getPDFDictionaryArray(string s, PDFDocument doc)
        {
            List<PDFDictionary> result = new List<PDFDictionary>();
            string inlined;
            s = findAndCutInlineDictionary(s, out inlined);
            while (inlined != null)
            {
                result.Add(new PDFDictionary(inlined));
                s = findAndCutInlineDictionary(s, out inlined);
            }
            foreach (object id in GetObjectsArray(s))
                result.Add(doc.getDictionaryFromID((int)id));
            return result.ToArray();
        }

        /// <summary>
        /// The entries of a resource dictionary (given inline or by reference) as name -> value.
        /// </summary>
        internal static Hashtable nameList(string s, ref PDFDocument doc)
        {
            Hashtable result = new Hashtable();
            if (string.IsNullOrEmpty(s))
                return result;
            PDFDictionary d = doc.getDictionaryFromString(s);
            if (d != null)
                foreach (DictionaryEntry e in d)
                    result[e.Key] = e.Value;
            return result;
        }

        /// <summary>
        /// Device colour space of an ICCBased stream dictionary, from its /Alternate or /N.
        /// </summary>
        internal static string resolveICCColorSpace(PDFDictionary dict)
        {
            if (dict["/Alternate"] != null && dict["/Alternate"].StartsWith("/Device"))
                return dict["/Alternate"];
            switch (IntParseFast(dict["/N"] ?? "3"))
            {
                case 1: return "/DeviceGray";
                case 4: return "/DeviceCMYK";
                default: return "/DeviceRGB";
            }
        }

        internal static string NormalizeColorSpaceString(string s)
        {
            return ShrinkContinuousSpacesAndNewLines(s).Replace("[ ", "[").Replace(" ]", "]").Trim();
        }

        /// <summary>
        /// Decodes "#xx" escapes of a name.
        /// </summary>
        internal static string DecodeHexEncodedString(string s)
        {
            if (s == null || s.IndexOf('#') < 0)
                return s;
            StringBuilder sb = new StringBuilder(s.Length);
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '#' && i + 2 < s.Length && Uri.IsHexDigit(s[i + 1]) && Uri.IsHexDigit(s[i + 2]))
                {
                    sb.Append((char)((HexValue(s[i + 1]) << 4) | HexValue(s[i + 2])));
                    i += 2;
                }
                else
                    sb.Append(s[i]);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Reads weight and width from a multiple-master instance name such as "/MyriadMM_400_600_".
        /// </summary>
        internal static void MMType1NameParse(string name, out int weight, out int width)
        {
            weight = 400;
            width = 500;
            if (name == null)
                return;
            string[] parts = name.Split(new char[] { '_' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length > 1) TryIntParseFast(parts[1], ref weight);
            if (parts.Length > 2) TryIntParseFast(parts[2], ref width);
        }

        internal static byte[] StringtoBytes(string s)
        {
            byte[] result = new byte[s.Length];
            for (int i = 0; i < s.Length; i++)
                result[i] = (byte)s[i];
            return result;
        }

        internal static string BytestoString(byte[] b)
        {
            return b == null ? string.Empty : latin.GetString(b);
        }

        internal static string replaceLowOrderASCII(string s)
        {
            if (s == null)
                return s;
            StringBuilder sb = new StringBuilder(s.Length);
            foreach (char c in s)
                sb.Append(c < ' ' && c != '\r' && c != '\n' && c != '\t' ? ' ' : c);
            return sb.ToString();
        }

        internal static void replaceLowOrderASCII(StringBuilder sb)
        {
            for (int i = 0; i < sb.Length; i++)
                if (sb[i] < ' ' && sb[i] != '\r' && sb[i] != '\n' && sb[i] != '\t')
                    sb[i] = ' ';
        }

        internal static string ContentCleanedFromControlChars(string s)
        {
            StringBuilder sb = new StringBuilder(s.Length);
            foreach (char c in s)
                if (!char.IsControl(c) || c == '\r' || c == '\n' || c == '\t')
                    sb.Append(c);
            return sb.ToString();
        }

        internal static bool CheckIfStringContainsSpacesOnly(string s)
        {
            if (s == null)
                return true;
            foreach (char c in s)
                if (!char.IsWhiteSpace(c))
                    return false;
            return true;
        }

        internal static bool IsValidCharForWord(char c, string punctuationMarks)
        {
            return !char.IsWhiteSpace(c) && (punctuationMarks == null || punctuationMarks.IndexOf(c) < 0);
        }

        internal static int FindWordStart(string s, int index, string punctuationMarks)
        {
            while (index > 0 && IsValidCharForWord(s[index - 1], punctuationMarks))
                index--;
            return index;
        }

        internal static int FindWordEnd(string s, int index, string punctuationMarks)
        {
            while (index < s.Length && IsValidCharForWord(s[index], punctuationMarks))
                index++;
            return index;
        }

        /// <summary>
        /// Index of a hyphen that ends the text (before trailing line breaks), or -1.
        /// </summary>
        internal static int FindIndexOfTrailingHyphen(StringBuilder s)
        {
            int i = s.Length - 1;
            while (i >= 0 && (s[i] == '\r' || s[i] == '\n' || s[i] == ' '))
                i--;
            return i > 0 && s[i] == '-' ? i : -1;
        }

        internal static string ReverseArabicHebrewWordsIfAny(string s)
        {
            if (string.IsNullOrEmpty(s) || !Regex.IsMatch(s, "[\u0590-\u06FF]"))
                return s;
            string[] words = s.Split(' ');
            for (int i = 0; i < words.Length; i++)
            {
                if (Regex.IsMatch(words[i], "[\u0590-\u06FF]"))
                {
                    char[] chars = words[i].ToCharArray();
                    Array.Reverse(chars);
                    words[i] = new string(chars);
                }
            }
            return string.Join(" ", words);
        }

        /// <summary>
        /// Adds a piece of text to the output. A new line (newLine, or newRow for a layout row)
        /// starts with a line break, or with a space when it continues the paragraph; a word
        /// hyphenated at the end of the previous line is joined when autoRemoveHyphens is set.
        /// Otherwise a space is put before the text when addSpace is set.
        /// </summary>
        internal static void OutputTextAddElement(ref StringBuilder result, string text, bool sameParagraph, bool autoRemoveHyphens, string punctuationMarks, bool newLine, bool addSpace)
        {
            OutputTextAddElement(ref result, text, sameParagraph, autoRemoveHyphens, false, punctuationMarks, newLine, addSpace);
        }

        internal static void OutputTextAddElement(ref StringBuilder result, string text, bool sameParagraph, bool autoRemoveHyphens, bool newRow, string punctuationMarks, bool newLine, bool addSpace)
        {
            if (result.Length > 0)
            {
                if (newLine || newRow)
                {
                    int hyphen = FindIndexOfTrailingHyphen(result);
                    if (autoRemoveHyphens && hyphen > 0 && IsValidCharForWord(result[hyphen - 1], punctuationMarks))
                    {
                        result.Length = hyphen;
                        text = text.TrimStart();
                    }
                    else if (sameParagraph)
                    {
                        if (!EndsWith(result, ' '))
                            result.Append(' ');
                    }
                    else if (!result.EndsWithCRLF())
                        result.Append("\r\n");
                }
                else if (addSpace && !EndsWith(result, ' '))
                    result.Append(' ');
            }
            result.Append(text);
        }

        #endregion

        #region HTML

        internal static string ToHTMLUnicode(string s)
        {
            if (s == null)
                return string.Empty;
            StringBuilder sb = new StringBuilder(s.Length + 16);
            foreach (char c in s)
            {
                switch (c)
                {
                    case '<': sb.Append("&lt;"); break;
                    case '>': sb.Append("&gt;"); break;
                    case '&': sb.Append("&amp;"); break;
                    case '"': sb.Append("&quot;"); break;
                    default:
                        if (c > 127 || (c < 32 && c != '\r' && c != '\n' && c != '\t'))
                            sb.Append("&#").Append((int)c).Append(';');
                        else
                            sb.Append(c);
                        break;
                }
            }
            return sb.ToString();
        }

        internal static string Linkify(string s)
        {
            return Regex.Replace(s, @"\b((https?|ftp)://[^\s<>""']+|www\.[^\s<>""']+)", m =>
            {
                string url = m.Value.StartsWith("www.") ? "http://" + m.Value : m.Value;
                return "<a href=\"" + url + "\">" + m.Value + "</a>";
            });
        }

        internal static string PrepareFileName(string s)
        {
            if (string.IsNullOrEmpty(s))
                return string.Empty;
            foreach (char c in Path.GetInvalidFileNameChars())
                s = s.Replace(c, '_');
            return s;
        }

        #endregion

        #region memory streams

        private static byte[] Bytes(MemoryStream ms)
        {
            return ms.GetBuffer();
        }

        internal static MemoryStream msSubstring(MemoryStream ms, int start)
        {
            return msSubstring(ms, start, (int)ms.Length - start);
        }

        internal static MemoryStream msSubstring(MemoryStream ms, int start, int length)
        {
            MemoryStream result = new MemoryStream();
            if (length > 0)
                result.Write(Bytes(ms), start, length);
            result.Position = 0;
            return result;
        }

        internal static int msIndexof(ref MemoryStream ms, string value)
        {
            return IndexOf(Bytes(ms), (int)ms.Length, value, 0);
        }

        internal static int msIndexof(ref MemoryStream ms, string value, int start)
        {
            return IndexOf(Bytes(ms), (int)ms.Length, value, Math.Max(0, start));
        }

        internal static int msLastindexof(ref MemoryStream ms, string value)
        {
            byte[] data = Bytes(ms);
            for (int i = (int)ms.Length - value.Length; i >= 0; i--)
                if (MatchAt(data, i, value))
                    return i;
            return -1;
        }

        internal static bool msStartswith(ref MemoryStream ms, string value)
        {
            return ms.Length >= value.Length && MatchAt(Bytes(ms), 0, value);
        }

        internal static bool msEndswith(ref MemoryStream ms, string value)
        {
            return ms.Length >= value.Length && MatchAt(Bytes(ms), (int)ms.Length - value.Length, value);
        }

        private static bool MatchAt(byte[] data, int at, string value)
        {
            for (int j = 0; j < value.Length; j++)
                if (data[at + j] != (byte)value[j])
                    return false;
            return true;
        }

        internal static int IndexOf(byte[] data, int length, string value, int start)
        {
            for (int i = start; i <= length - value.Length; i++)
                if (MatchAt(data, i, value))
                    return i;
            return -1;
        }

        internal static void CopyStream(Stream input, Stream output)
        {
            input.Seek(0, SeekOrigin.Begin);
            input.CopyTo(output);
        }

        #endregion

        #region system

        internal static void DisposeBitmap<T>(ref T image) where T : Image
        {
            if (image != null)
                image.Dispose();
            image = null;
        }

        internal static void SetupGraphicsHighQuality(Graphics g)
        {
            g.SmoothingMode = SmoothingMode.HighQuality;
            g.InterpolationMode = InterpolationMode.HighQualityBicubic;
            g.PixelOffsetMode = PixelOffsetMode.HighQuality;
            g.CompositingQuality = CompositingQuality.HighQuality;
            g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
        }

        internal static ImageCodecInfo GetEncoderInfo(string mimeType)
        {
            foreach (ImageCodecInfo codec in ImageCodecInfo.GetImageEncoders())
                if (codec.MimeType == mimeType)
                    return codec;
            return null;
        }

        /// <summary>
        /// Crops the transparent border of an image; p is the top-left corner kept. Null when the
        /// image is empty.
        /// </summary>
        internal static Image AutoCrop(Bitmap bmp, out Point p)
        {
            p = Point.Empty;
            int left = bmp.Width, top = bmp.Height, right = -1, bottom = -1;
            for (int y = 0; y < bmp.Height; y++)
                for (int x = 0; x < bmp.Width; x++)
                    if (bmp.GetPixel(x, y).A != 0)
                    {
                        if (x < left) left = x;
                        if (x > right) right = x;
                        if (y < top) top = y;
                        if (y > bottom) bottom = y;
                    }
            if (right < 0)
                return null;
            p = new Point(left, top);
            return bmp.Clone(new Rectangle(left, top, right - left + 1, bottom - top + 1), bmp.PixelFormat);
        }

        internal static byte[] LoadResourceFile(string name)
        {
            using (Stream s = Assembly.GetExecutingAssembly().GetManifestResourceStream(name))
            {
                if (s == null)
                    return null;
                MemoryStream ms = new MemoryStream();
                s.CopyTo(ms);
                return ms.ToArray();
            }
        }

        /// <summary>
        /// The file of an installed font matching the family name and style (fontconfig's
        /// fc-match), or "" when none is found.
        /// </summary>
        internal static string GetSystemFontFileName(string name, bool bold, bool italic)
        {
            try
            {
                string pattern = (name ?? "").TrimStart('/');
                int plus = pattern.IndexOf('+');
                if (plus == 6)
                    pattern = pattern.Substring(7);
                pattern = pattern.Split(',', '-')[0];
                if (bold) pattern += ":bold";
                if (italic) pattern += ":italic";
                ProcessStartInfo psi = new ProcessStartInfo("fc-match", "-f \"%{file}\" \"" + pattern.Replace("\"", "") + "\"");
                psi.UseShellExecute = false;
                psi.RedirectStandardOutput = true;
                psi.CreateNoWindow = true;
                using (Process process = Process.Start(psi))
                {
                    string file = process.StandardOutput.ReadToEnd().Trim();
                    process.WaitForExit();
                    return File.Exists(file) ? file : "";
                }
            }
            catch (Exception)
            {
                return "";
            }
        }

        #endregion
    }
}
