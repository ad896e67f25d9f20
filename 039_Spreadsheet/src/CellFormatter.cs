/*
 * Turns a cell value and a spreadsheet-style number format string into display text. The public
 * entry points default to the en-US culture, and FormatSections picks one of up to four
 * semicolon-separated sections by the sign or type of the value. FormatValueWithCulture then
 * strips bracketed locale tags, padding characters and any '@' text placeholder, reads a leading
 * "[$...-hex]" prefix that may switch the culture, and sends the value on. Numbers whose format
 * holds date or time letters go to FormatDate, which converts the serial number to a DateTime and
 * rewrites the format into .NET custom date syntax. All other numbers go to FormatNumber, which
 * handles fractions, scientific notation and '?' digit placeholders.
 */
using System;
using System.Collections.Generic;
using Bytescout.Spreadsheet;

internal class CellFormatter
{
		/// <summary>
		/// Formats with the en-US culture and with the calDate flag off.
		/// </summary>
		public static string Format(object value, string format)
		{
		    return FormatWithFlag(value, format, false);
		}

        /// <summary>
        /// Same as Format, but the caller picks whether date serials get the 1462-day shift that
        /// FormatDate applies when calDate is set.
        /// </summary>
        public static string FormatWithFlag(object value, string format, bool calDate)
        {
            return FormatSections(value, format, calDate, new System.Globalization.CultureInfo("en-US"));
        }

        /// <summary>
        /// Picks the format section and routes to FormatValueWithCulture. An empty or null format
        /// returns value.ToString(), so value must not be null. Ints are widened to double first so
        /// the "value is double" tests below also cover them. For example, with format
        /// "0.00;(0.00)" and value -3, the second section receives 3 and yields "(3.00)".
        /// </summary>
        public static string FormatSections(object value, string format, bool calDate, System.Globalization.CultureInfo cultureInfo)
        {
            if (format == null || format == "")
            {
                return value.ToString();
            }
            else
            {
                if (value is int)
                {
                    double d = System.Convert.ToDouble(value);
                    value = d;
                }

                // A format with more than four sections matches no case and returns the empty
                // string below.
                string[] parts = format.Split(';');
                switch (parts.Length)
                {
                    // One section: every number uses it, and non-numbers fall back to ToString.
                    case 1:
                        if (value is double)
                            return FormatValueWithCulture(value, format, calDate, cultureInfo);
                        else
                            return value.ToString();
                    // Two sections: negative numbers use the second section with their sign
                    // removed, so that section supplies its own minus sign or brackets. Zero and
                    // positive numbers use the first section.
                    case 2:
                        if (value is double)
                        {
                            if((double)value < 0)
                                return FormatValueWithCulture(-(double)value, parts[1], calDate, cultureInfo);
                            else
                                return FormatValueWithCulture(value, parts[0], calDate, cultureInfo);
                        }
                        else
                            return value.ToString();
                    // Three sections: positive, negative (negated) and exactly zero each get their
                    // own section.
                    case 3:
                        if (value is double)
                        {
                            if ((double)value > 0)
                                return FormatValueWithCulture(value, parts[0], calDate, cultureInfo);
                            else if ((double)value < 0)
                                return FormatValueWithCulture(-(double)value, parts[1], calDate, cultureInfo);
                            else
                                return FormatValueWithCulture(value, parts[2], calDate, cultureInfo);
                        }
                        else
                            return value.ToString();
                    // Four sections: numbers are handled as in the three-section case, and any
                    // non-number goes through the fourth section, where '@' is replaced by the
                    // value's text.
                    case 4:
                        if (value is double || value is int)
                        {
                            if ((double)value > 0)
                                return FormatValueWithCulture(value, parts[0], calDate, cultureInfo);
                            else if ((double)value < 0)
                                return FormatValueWithCulture(-(double)value, parts[1], calDate, cultureInfo);
                            else
                                return FormatValueWithCulture(value, parts[2], calDate, cultureInfo);
                        }
                        else
                            return FormatValueWithCulture(value, parts[3], calDate, cultureInfo);
                }
                return "";
            }
        }

        /// <summary>
        /// Formats a single section with en-US and calDate off.
        /// </summary>
        private static string FormatValue(object b, string r)
        {
            return FormatValueWithFlag(b, r, false);
        }

		/// <summary>
		/// Formats a single section with en-US and the given calDate flag.
		/// </summary>
		private static string FormatValueWithFlag(object value, string format, bool calDate)
		{
		    return FormatValueWithCulture(value, format, calDate, new System.Globalization.CultureInfo("en-US"));
		}

        /// <summary>
        /// Formats one already chosen section. Steps run in a fixed order: tag removal, '_'/'*'
        /// stripping, '@' substitution, the "[$" prefix, then the date-or-number choice. Any text
        /// taken from a "[$" prefix is placed before the result.
        /// </summary>
        private static string FormatValueWithCulture(object value, string format, bool calDate, System.Globalization.CultureInfo cultureInfo)
        {
            // Works on a fresh culture built from the caller's LCID, so a "[$" prefix can replace
            // it without touching the caller's object.
            System.Globalization.CultureInfo cultureCurrent = new System.Globalization.CultureInfo(cultureInfo.LCID);
            // Each listed tag is cut out of the format wherever it occurs.
            string[] charsRemove = new string[] { "[$R-1405]", "[$-280C00]", "[$-404]", "[$-3404]", "[$-E0C00]", "[$-260C00]", "[$-240C00]", "[$-10404]" };
            string lowerFormat = format.ToLower(cultureInfo);
            foreach (string s in charsRemove)
            {
                // The first match is found in the lowercased copy and later matches in the format
                // itself, so each tag is removed repeatedly until none is left.
                int i = lowerFormat.IndexOf(s);
                while (i > -1)
                {
                    format = format.Remove(i, s.Length);
                    i = format.IndexOf(s);
                }
            }

            System.Text.StringBuilder str = new System.Text.StringBuilder();
            // Every '_' or '*' is dropped together with the character right after it, because i is
            // advanced past that character. For example "0_)" becomes "0".
            for (int i = 0; i < format.Length; i++)
            {
                if (format[i] != '_' && format[i] != '*')
                    str.Append(format[i]);
                else
                    i++;
            }
            format = str.ToString();

            // Only the first '@' is replaced with value.ToString(), and the result returns at once
            // without number or date formatting. For example "ID @" with value "A1" gives "ID A1".
            int index = format.IndexOf('@');
            if (index > -1)
            {
                System.Text.StringBuilder res = new System.Text.StringBuilder();
                res.Append(format.Substring(0, index));
                res.Append(value.ToString());
                res.Append(format.Substring(index + 1, format.Length - index - 1));
                return res.ToString();
            }

            string region = "";
            if (format.IndexOf("[$-x-sysdate]") == 0)
            {
                index = format.IndexOf(']', 1);
                if (index > -1 && format.Substring(1, index - 1).Trim() == "")
                {
                    format = format.Substring(index + 1);
                }
            }

            // The prefix "[$text-hex]" splits into region text and a hex ID. With "[$€-407]0.00",
            // the region is "€", "407" parses as 1031, a culture with ID 1031 is used, and "0.00"
            // remains. IDs below 256 get 1024 added, and the three IDs in the switch keep the
            // current culture.
            if (format.IndexOf("[$") == 0)
            {
                index = format.IndexOf('-');
                int indexEnd = format.IndexOf(']');
                // The '-' is searched across the whole format, so a '-' that sits only after the
                // ']' fails index < indexEnd and the else branch takes the whole bracket content
                // as region text.
                if (index > 1 && index < indexEnd)
                {
                    region = format.Substring(2, index - 2);
                    if (index == -1)
                        throw new SpreadsheetException("Invalid common language ID.");
                    string regionHex = format.Substring(index + 1, indexEnd - index - 1);
                    int regionInt = System.Convert.ToInt32(regionHex, 16) & 0xFFFF;
                    if (regionInt < 256)
                        regionInt += 1024;
                    switch (regionInt)
                    {
                        case 0xF400:
                        case 0xF800:
                        case 1024:
                            break;
                        default:
                            cultureCurrent = new System.Globalization.CultureInfo((ushort)regionInt);
                            break;
                    }
                    format = format.Substring(indexEnd + 1);
                }
                else if (indexEnd > 1)
                {
                    region = format.Substring(2, indexEnd - 2);
                    format = format.Substring(indexEnd + 1);
                }
                else
                    throw new SpreadsheetException("Invalid common language ID.");
            }

            // Any of these letters anywhere in a numeric format, including inside literal text,
            // sends the value to FormatDate.
            if (value is double && format.IndexOfAny(new char[] { 'D', 'M', 'Y', 'd', 'm', 'y', 'h', 's' }) > -1)
                return region + FormatDate((double)value, format, calDate, cultureCurrent);
            else if (value is double)
                    return region + FormatNumber((double)value, format, cultureCurrent);
            else
                return region + value.ToString();
        }

		/// <summary>
		/// Formats a number. "General" (any case) and fraction formats are handled first and return
		/// directly. Otherwise '?' is treated as '0' for .NET formatting, and the zeros it produces
		/// are then blanked to spaces so '?' pads with spaces.
		/// </summary>
		public static string FormatNumber(double value, string format, System.Globalization.CultureInfo cultureInfo)
		{
			if (format.ToUpper() == "GENERAL")
			{
				// "General" switches to six-significant-digit scientific form outside 1e-12..1e12
				// in absolute value (zero excluded). Otherwise it prints up to 11 decimals, e.g.
				// 1234.5 gives "1234.5".
				if ((Math.Abs(value) > 1000000000000 || Math.Abs(value) < 0.000000000001) && value != 0)
					return value.ToString("E5", cultureInfo);
				else
					return value.ToString("0.###########", cultureInfo);
			}
			else
			{
				int index = format.IndexOf('/');
				if (index > -1)
				{
					// Any value that SpreadsheetUtils.IsNonInteger does not flag is printed with
					// plain ToString instead of as a fraction.
					if (!SpreadsheetUtils.IsNonInteger(value))
						return value.ToString();

					index++;
					if (index < format.Length)
					{
                        // A fixed denominator after '/', e.g. "# ?/8" with 2.3: the whole part is
                        // 2, the numerator is Math.Round(0.3*8) = 2, giving "2 2/8".
                        if (System.Char.IsDigit(format[index]))
                        {
                            System.Text.StringBuilder sb = new System.Text.StringBuilder();
                            do
                            {
                                sb.Append(format[index]);
                                index++;
                            } while (index < format.Length && Char.IsDigit(format[index]));

                            int denominator = Int32.Parse(sb.ToString());
                            int integerPart = (int)Math.Floor((double)value);
                            int numerator = (int)Math.Round((value - integerPart) * denominator);
                            System.Text.StringBuilder sbRes = new System.Text.StringBuilder();
                            sbRes.Append(integerPart);
                            sbRes.Append(' ');
                            sbRes.Append(numerator);
                            sbRes.Append('/');
                            sbRes.Append(denominator);
                            return sbRes.ToString();
                        }
						else if (format[index] == '#' || format[index] == '0' || format[index] == '?')
						{
							// restriction becomes 10 to the power of the number of placeholder
							// digits after '/', so "?/?" allows denominators below 10 and "??/??"
							// below 100.
							int restriction = 1;
							do
							{
								restriction *= 10;
								index++;
							} while (index < format.Length && (format[index] == '#' || format[index] == '0' || format[index] == '?'));

							int num = 0;
							int nPointer = 0;
							int dPointer = 1;
							int denominator = 1;
							double minDiff = value;
							double diff;
							// Walks num/denominator toward the value, raising num while the
							// fraction is below the value and the denominator otherwise, and keeps
							// the closest pair. For 0.75 with "??/??" it passes 1/1 and 2/3 and
							// stops at 3/4 with diff 0, giving "0 3/4".
							do
							{
								if ((double)num / (double)denominator < value)
									num++;
								else
									denominator++;
								double fr = (double)num / (double)denominator;
								diff = Math.Abs(value - fr);
								if (diff < minDiff)
								{
									minDiff = diff;
									nPointer = num;
									dPointer = denominator;
								}
							} while (denominator < restriction && diff != 0);
							// The best improper fraction is split into whole part and remainder,
							// e.g. 7/4 becomes "1 3/4". The whole part is always printed, even
							// when it is 0.
							int integerPart = nPointer / dPointer;
							int numerator = nPointer % dPointer;
                            System.Text.StringBuilder sbRes = new System.Text.StringBuilder();
                            sbRes.Append(integerPart);
                            sbRes.Append(' ');
                            sbRes.Append(numerator);
                            sbRes.Append('/');
                            sbRes.Append(dPointer);
                            return sbRes.ToString();
						}
					}
				}
			}
			string numberFormat;
			if (format.IndexOf('?') > -1)
				numberFormat = format.Replace('?', '0');
			else
				numberFormat = format;

            // After the first 'E' or 'e', the first '#' becomes '0' and any later '#' is dropped,
            // so "0.00E+##" becomes "0.00E+0" and .NET still prints at least one exponent digit.
            int indexOfE = format.IndexOfAny(new char[] { 'E', 'e' });
            if (indexOfE > -1)
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                bool first = true;
                for (int i = 0; i < numberFormat.Length; i++)
                    if (!(i >= indexOfE) || numberFormat[i] != '#')
                        sb.Append(numberFormat[i]);
                    else if (first)
                    {
                        sb.Append('0');
                        first = false;
                    }
                numberFormat = sb.ToString();
            }

			string s = value.ToString(numberFormat, cultureInfo.NumberFormat);

            System.Text.StringBuilder result = new System.Text.StringBuilder();
			// Each of the three flags records whether '?' occurs in the integer, fraction or
			// exponent part of the format. When a flag is set, the zero padding in that part of
			// the output is turned into spaces.
			if (format.IndexOf('?') > -1)
			{
				bool bFoll = false, bPrec = false, bExp = false;

				int iDec = format.IndexOf('.');

                int iEE = format.IndexOfAny(new char[] { 'E', 'e' });

				// When the format has neither a point nor an exponent, the '?' can only be in the
				// integer part, so only leading zeros are blanked.
				if (iDec > -1)
				{
					bFoll = format.IndexOf('?', 0, iDec - 1) > -1;
					if (iEE > -1)
					{
						bPrec = format.IndexOf('?', iDec + 1, iEE - iDec - 1) > -1;
						bExp = format.IndexOf('?', iEE + 1) > -1;
					}
					else
						bPrec = format.IndexOf('?', iDec + 1) > -1;
				}
				else if (iEE > -1)
				{
					bFoll = format.IndexOf('?', 0, iEE - 1) > -1;
					bExp = format.IndexOf('?', iEE + 1) > -1;
				}
				else
					bFoll = true;

				int iPoint = s.IndexOf(cultureInfo.NumberFormat.NumberDecimalSeparator);
				int E = s.IndexOfAny(new char[] { 'E', 'e' });
				char[] chS = s.ToCharArray();

				// Leading zeros from the first digit onward become spaces, e.g. "??.??" with 1.5
				// formats as "01.50" and becomes " 1.50".
				if (bFoll)
				{
                    int start = s.IndexOfAny(new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9' });
                    if (start > -1)
                    {
                        for (int i = start; i < chS.Length; i++)
                            if (chS[i] == '0')
                                chS[i] = ' ';
                            else
                                break;
                    }
				}

				// Trailing zeros after the decimal separator, up to the exponent if any, become
				// spaces, so " 1.50" becomes " 1.5 " and the text keeps its width.
				if (bPrec && iPoint > -1)
				{
					int iStop = E > -1 ? E - 1 : chS.Length - 1;
                    for (int i = iStop; i > iPoint; i--)
                        if (chS[i] == '0')
                            chS[i] = ' ';
                        else
                            break;
				}

				// Leading zeros of the exponent become spaces, but the last character is never
				// blanked, so the exponent always shows at least one digit.
				if (bExp && E > -1)
				{
					for (int i = E + 1; i < chS.Length - 1; i++)
						if (chS[i] == '0')
							chS[i] = ' ';
						else
							break;
				}
                result.Append(chS);
			}
			else
				return s;
            return result.ToString();
		}

        /// <summary>
        /// Separator characters that may sit between minutes and an hour or second token in
        /// FormatDate without ending that group. Any other non-token character resets the tracking.
        /// </summary>
        private static char[] chDateRemove = new char[] { '$', '-', '+', '/', '(', ')', ':', '!', '^', '&', '\'', '~', '{', '}', '<', '>', '=', ' ' };

        /// <summary>
        /// Converts a date serial number to a DateTime and renders it with the format translated to
        /// .NET custom specifiers. Minutes are told apart from months, AM/PM markers are mapped,
        /// hour letters are doubled, and 'D' and 'Y' are lowercased.
        /// </summary>
        public static string FormatDate(double Value, string Format, bool calDate, System.Globalization.CultureInfo cultureInfo)
		{
            System.DateTime dt2;
            try
            {
                // With calDate the serial is moved 1462 days forward. Otherwise serials below 60
                // get one extra day and the rest are used unchanged.
                if (calDate)
                    dt2 = System.DateTime.FromOADate(Value + 1462.0);
                else
                {
                    if (Value < 60)
                        dt2 = System.DateTime.FromOADate(Value + 1);
                    else
                        dt2 = System.DateTime.FromOADate(Value);
                }
            }
            catch (System.ArgumentException A_5)
            {
                // Out-of-range serials rejected by FromOADate are rethrown as
                // IncorrectOLEAutomationDateException, which keeps the original exception as its
                // inner exception. Other exceptions pass through unchanged.
                throw new IncorrectOLEAutomationDateException(A_5.Message, A_5);
            }

		    catch
		    {
		        throw;
		    }

                var provider = cultureInfo.DateTimeFormat;
                // Every 'm' first becomes 'M', the .NET month letter. Runs that sit next to hours
                // or seconds are changed back to lowercase minutes below.
                string localFormat = Format.Replace('m', 'M');

                int index = localFormat.IndexOf('M');
                if (index > -1)
                {
                    bool h = false, s = false, m = false;
                    index = -1;
                    int lastIndex = -1;
                    // Tracks the first and last 'M' of the current group along with whether an 'h'
                    // or 's' occurred. For "h:mm" the group spans positions 2-3 and, since 'h' was
                    // seen, becomes "h:mm". For "mm/dd" the 'd' resets the group and the months
                    // stay "MM". For "mm:ss" the trailing check turns them into minutes.
                    for (int i = 0; i < localFormat.Length; i++)
                    {
                        switch (localFormat[i])
                        {
                            case 'h':
                                h = true;
                                break;
                            case 'M':
                                if (index == -1)
                                {
                                    index = i;
                                    lastIndex = i;
                                }
                                else
                                    lastIndex = i;
                                m = true;
                                break;
                            case 's':
                                s = true;
                                break;
                            default:
                                // When a group already qualifies, it is converted as soon as any
                                // non-token character is reached, and tracking restarts.
                                if (((h & m) && (index != -1)) || (((m & s) && (index != -1))))
                                {
                                    System.Text.StringBuilder sb = new System.Text.StringBuilder(localFormat);
                                    for (int k = index; k < lastIndex + 1; k++)
                                        sb[k] = 'm';
                                    localFormat = sb.ToString();
                                    h = false;
                                    m = false;
                                    s = false;
                                    index = -1;
                                    lastIndex = -1;
                                }
                                if (localFormat[i].ToString().LastIndexOfAny(chDateRemove) == -1)
                                {
                                    h = false;
                                    m = false;
                                    s = false;
                                    index = -1;
                                    lastIndex = -1;
                                }
                                break;
                        }
                    }
                    // Handles a qualifying group that runs to the end of the format, where no
                    // later character triggers the conversion inside the loop.
                    if (((h & m) && (index != -1)) || (((m & s) && (index != -1))))
                    {
                        System.Text.StringBuilder sb = new System.Text.StringBuilder(localFormat);
                        for (int k = index; k < lastIndex + 1; k++)
                            sb[k] = 'm';
                        localFormat = sb.ToString();
                    }
                }
                // "AM/PM" and "am/pm" map to the .NET "tt" designator and "A/P" maps to its
                // one-letter form "%t". Only the first matching spelling is tried.
                index = localFormat.IndexOf("AM/PM");
                if (index > -1)
                    localFormat = localFormat.Replace("AM/PM", "tt");
                else
                {
                    index = localFormat.IndexOf("am/pm");
                    if (index > -1)
                        localFormat = localFormat.Replace("am/pm", "tt");
                    else
                    {
                        index = localFormat.IndexOf("A/P");
                        if (index > -1)
                            localFormat = localFormat.Replace("A/P", "%t");
                    }
                }
                // Each 'h' is doubled into the .NET 12-hour two-digit specifier, e.g. "h:mm"
                // becomes "hh:mm". If only 'H' occurs, each 'H' becomes "hh" instead.
                index = localFormat.IndexOf("h");
                if (index == -1)
                {
                    index = localFormat.IndexOf("H");
                    if (index == -1)
                        localFormat = localFormat.Replace('h', 'H');
                    else
                        localFormat = localFormat.Replace("H", "hh");
                }
                else
                    localFormat = localFormat.Replace("h", "hh");

                // Handles a bracketed elapsed-time token. n counts the repeated letters and sets
                // the minimum digit width of the total. The total is measured from 1899-12-30 to
                // the converted date and floored, so 2.5 days gives 60 hours.
                index = localFormat.IndexOf("[h");
                if (index > -1 && index < localFormat.Length - 3)
                {
                    char ch1 = localFormat[index + 1];
                    if (ch1 == 'H' || ch1 == 'm' || ch1 == 's')
                    {
                        int n = 1;
                        for (int j = index + 2; j < localFormat.Length; j++)
                        {
                            if (localFormat[j] == ']')
                            {
                                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                                string sF;
                                System.DateTime originalDate = new System.DateTime(1899, 12, 30);
                                System.TimeSpan timeSpan = dt2.Subtract(originalDate);
                                switch (ch1)
                                {
                                    case 'H':
                                        if (index > 0)
                                        {
                                            sF = localFormat.Substring(0, index);
                                            sb.Append(dt2.ToString(sF, provider));
                                        }
                                        int totalH = (int)(Math.Floor(timeSpan.TotalHours));
                                        sb.Append(totalH.ToString(new string('0', n)));
                                        if ((index + n + 1) < localFormat.Length)
                                        {
                                            sF = localFormat.Substring(index + n + 2);
                                            sb.Append(dt2.ToString(sF, provider));
                                        }
                                        return sb.ToString();
                                    // For a minutes total, a prefix that already holds an hour
                                    // letter leaves the switch, and the format is rendered
                                    // normally below.
                                    case 'm':
                                        if (index > 0)
                                        {
                                            sF = localFormat.Substring(0, index);
                                            int iH = sF.IndexOfAny(new char[] { 'H', 'h' });
                                            if (iH > -1 && iH < index)
                                                break;
                                            sb.Append(dt2.ToString(sF, provider));
                                        }
                                        int totalM = (int)(Math.Floor(timeSpan.TotalMinutes));
                                        sb.Append(totalM.ToString(new string('0', n)));
                                        if ((index + n + 1) < localFormat.Length)
                                        {
                                            sF = localFormat.Substring(index + n + 2);
                                            sb.Append(dt2.ToString(sF, provider));
                                        }
                                        return sb.ToString();
                                    // For a seconds total, a prefix holding an hour or minute
                                    // letter likewise falls back to normal rendering, and nothing
                                    // after the bracket is printed.
                                    case 's':
                                        if (index > 0)
                                        {
                                            sF = localFormat.Substring(0, index);
                                            int iMH = sF.IndexOfAny(new char[] { 'H', 'h', 'm' });
                                            if (iMH > -1 && iMH < index)
                                                break;
                                            sb.Append(dt2.ToString(sF, provider));
                                        }
                                        int lastS = (int)(Math.Floor(timeSpan.TotalSeconds));
                                        sb.Append(lastS.ToString(new string('0', n)));
                                        return sb.ToString();
                                }
                                break;
                            }
                            if (localFormat[j] == ch1)
                                n++;
                            else
                                break;
                        }
                    }
                }
                // Uppercase day and year letters are lowered for .NET, so "YYYY-MM-DD" becomes
                // "yyyy-MM-dd" before the final ToString with the culture's date format.
                localFormat = localFormat.Replace('D', 'd');
                localFormat = localFormat.Replace('Y', 'y');
                return dt2.ToString(localFormat, provider);
		}
}
