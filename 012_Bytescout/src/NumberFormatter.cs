/*
 * Turns a cell value and a spreadsheet number-format string into display text, and keeps a table
 * of numeric format ids. FormatObjectWithCulture strips a fixed set of format tokens and the
 * '_'/'*' spacing pairs, substitutes the value at '@', and peels off a leading "[$prefix-locale]"
 * block. It then sends doubles to FormatDate when the remaining format holds a date/time letter,
 * and to FormatNumber otherwise. FormatNumber rewrites fraction, exponent and '?' placeholders
 * around .NET custom numeric formatting, while FormatDate turns a serial day number into a
 * DateTime and maps the format letters onto .NET date patterns. LocaleTable keeps built-in ids
 * below 164 and custom ids from 164 up in two sorted lists.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Text;
using Bytescout.Spreadsheet;

/// <exclude />
internal partial class NumberFormatter
{
	public NumberFormatter()
	{
	}

	/// <summary>
	/// In FormatDate's scan these characters do not end the current time group, so an M run
	/// separated from h or s only by them is still read as minutes.
	/// </summary>
	private static char[] formatLiteralChars = new char[] {'$', '-', '+', '/', '(', ')', ':', '!', '^', '&', '\'', '~', '{', '}', '<', '>', '=', ' '};

	/// <summary>
	/// Uses the 1900 date system and the en-US culture.
	/// </summary>
	public static string FormatValue(object value, string format)
	{
		return FormatValueWithFlag(value, format, false);
	}


	/// <exclude />
	public static string FormatValueWithFlag(object value, string format, bool date1904)
	{
		// A [$-xxx] locale inside the format can still replace this culture for the output.
		return FormatObjectWithCulture(value, format, date1904, new CultureInfo("en-US"));
	}

	private static string FormatObject(object value, string format)
	{
		return FormatObjectWithFlag(value, format, false);
	}
	
	
	private static string FormatObjectWithFlag(object value, string format, bool date1904)
	{
		return FormatObjectWithCulture(value, format, date1904, new CultureInfo("en-US"));
	}


	/// <summary>
	/// value must be non-null, because both the '@' path and the fallback call ToString on it.
	/// Values that are not doubles get only the prefix plus their ToString text.
	/// </summary>
	internal static string FormatObjectWithCulture(object value, string format, bool date1904, CultureInfo culture)
	{
		string result = format; 
		// outputCulture starts from the caller's LCID and is replaced only by a locale read from
		// the [$...] block.
		CultureInfo outputCulture = new CultureInfo(culture.LCID);
		string[] knownFormats = new string[]{
									   "General",
									   "Text",
									   "@",
									   "[$-F800]dddd\\,\\ mmmm\\ dd\\,\\ yyyy",
									   "[$-F400]h:mm:ss\\ AM/PM",
									   "0\\-00\\-00",
									   "[$-F800]dddd\\,\\ mmmm\\ dd\\,\\ yyyy",
									   "[$-F400]h:mm:ss\\ AM/PM"};
		string[] patterns = knownFormats;
		string lowered = result.ToLower(culture);
		int position = -1;
		// Each known pattern is removed wherever it is found. For example, "General" alone leaves
		// an empty format, so a double 1.5 reaches FormatNumber and prints through ToString("") as
		// 1.5.
		for(int index = 0;index < patterns.Length; index++)
		{
			position = lowered.IndexOf(patterns[index].ToLower(culture));
			while(position > -1)
			{
				result = result.Remove(position, patterns[index].Length);
				position = result.IndexOf(patterns[index]);
			}
		}
		StringBuilder cleaned = new StringBuilder();
		// '_' and '*' each take the next character as their argument, so both are dropped
		// together: "0_)" becomes "0".
		for(int index = 0;index < result.Length; index++)
		{
			if(result[index] == '_' || result[index] == '*')
			{
				index++;
			}
			else
			{
				cleaned.Append(result[index]);
			}
		}
		result = cleaned.ToString();
		// Only the first '@' is replaced, by value.ToString(). The rest of the format is kept as
		// literal text with no further processing.
		position = result.IndexOf('@');
		if(position > -1)
		{
			StringBuilder text = new StringBuilder();
			text.Append(result.Substring(0, position)); text.Append(value.ToString()); text.Append(result.Substring(position + 1, result.Length - position - 1));
			return(text.ToString());
		}
		string prefix = "";
		// Worked example: "[$USD-409]0.00" gives prefix "USD" and locale hex "409", and leaves
		// "0.00" as the format.
		if(result.IndexOf("[$") == 0)
		{
			position = result.IndexOf('-'); 
			int closing = result.IndexOf(']'); 
			// The '-' must fall inside the brackets. Otherwise the block is read as a bare prefix
			// such as "[$USD]", and a "[$" with no ']' after index 1 throws.
			if(position > 1 && position < closing)
			{
				prefix = result.Substring(2, position - 2);

				string localeHex = result.Substring(position + 1, closing - position - 1);
				// Only the low 16 bits are kept, and values below 0x100 get 0x400 added, so
				// "[$-9]" yields 0x409.
				int localeId = Convert.ToInt32(localeHex, 16) & 0xffff;
				if(localeId < 0x100)
					localeId += 0x400;

				// These three ids keep the caller's culture. Any other id builds a CultureInfo
				// from the number, which throws for ids the platform does not know.
				switch(localeId)
				{
					case 0xf800:
						break;
					case 0x400:
						break;
					case 0xf400:
						break;
					default:
						outputCulture = new CultureInfo((ushort)localeId);
						break;
				}
				result = result.Substring(closing + 1);
			}
			else if(closing > 1)
			{
				prefix = result.Substring(2, closing - 2);
				result = result.Substring(closing + 1);
			}
			else
			{
				throw new SpreadsheetException("invalid format");
			}
		}

		if(value is double)
		{
			// Any of these letters marks a date/time format, such as "h:mm" or "d-mmm". Formats
			// like "0.00" or "#,##0" go to FormatNumber.
			if(result.IndexOfAny(new char[] {'D', 'M', 'Y', 'd', 'm', 'y', 'h', 's'}) > -1)
				return prefix + FormatDate((double)value, result, date1904, outputCulture);
			else
				return prefix + FormatNumber((double)value, result, outputCulture);
		}

		return prefix + value.ToString();
	}

	/// <exclude />
	public static string FormatNumber(double value, string format, CultureInfo culture)
	{
		// The scientific format with two decimals drops to one decimal for nonzero magnitudes
		// below 1E-12 or above 1E+12. The match ignores case.
		if(format.ToUpper() == "0.00E+00")
		{
			double magnitude;
			magnitude = Math.Abs(value);
			if(magnitude < 1E-12 && value != 0.0)
				return value.ToString("0.0E+00", culture);

			magnitude = Math.Abs(value);
			if(magnitude > 1E+12)
				return value.ToString("0.0E+00", culture);

			return value.ToString("0.00E+00", culture);
		}

		// Only the first '/' is examined. The body runs once and either returns a fraction or
		// reaches the break, after which the format goes through ordinary numeric formatting.
		int position = format.IndexOf('/');
		while(position > -1)
		{
			// When CellConversionHelper.HasFractionalPart returns false, the value prints with
			// plain ToString and no fraction part.
			if(!CellConversionHelper.HasFractionalPart(value)) return value.ToString();
			position++;
			if(position < format.Length)
			{
				if(char.IsDigit(format[position]))
				{
					StringBuilder digits = new StringBuilder();
					do
					{
						digits.Append(format[position]);
						position++;
					}while(position < format.Length && char.IsDigit(format[position]));
					// Fixed denominator: "# ?/4" with 2.3 gives whole 2 and numerator
					// Math.Round(0.3 * 4) = 1, so the text is "2 1/4".
					int denominator = int.Parse(digits.ToString());
					int whole = (int)Math.Floor(value);
					int numerator = (int)Math.Round((value - whole) * denominator);
					StringBuilder fraction = new StringBuilder();
					fraction.Append(whole);
					fraction.Append(' ');
					fraction.Append(numerator);
					fraction.Append('/');
					fraction.Append(denominator);
					return fraction.ToString();
				}
				else if(format[position] == '#' || format[position] == '0' || format[position] == '?')
				{
					// limit is 10 raised to the number of placeholders: "?/?" gives 10 and "??/??"
					// gives 100, which bounds the denominator.
					int limit = 1;
					do
					{
						limit*=10;
						position++;
					}while(position < format.Length && (format[position] == '#' || format[position] == '0' || format[position] == '?'));
					int numerator = 0;
					int bestNumerator = 0;
					int denominator = 1;
					int bestDenominator = 1;
					// bestError starts as the distance of 0/1 from a positive value, so any closer
					// fraction replaces it.
					double bestError = value;
					double error;
					// The numerator grows while n/d is below the value, otherwise the denominator
					// grows, and the closest pair is kept. The walk stops on an exact match or
					// when d reaches limit; for 1.5 it visits 1/1, 2/1, 2/2 and then 3/2, which is
					// exact.
					do
					{
						if((numerator/(double)denominator) < value)
						{ 
							numerator++;
						}
						else
						{
							denominator++;
						}
						error = Math.Abs(value - (numerator/(double)denominator));
						if(error < bestError)
						{
							bestError = error;
							bestNumerator = numerator;
							bestDenominator = denominator;
						}
					}while(denominator < limit && error != 0.0);
					// The improper best fraction is split into a whole part and a remainder, so
					// 3/2 prints as "1 1/2".
					int whole = bestNumerator/bestDenominator;
					int remainder = bestNumerator%bestDenominator;
					StringBuilder fraction = new StringBuilder();
					fraction.Append(whole);
					fraction.Append(' ');
					fraction.Append(remainder);
					fraction.Append('/');
					fraction.Append(bestDenominator);
					return fraction.ToString();
				}
			}
			break;
		}
		string numberFormat;
		// .NET has no '?' placeholder, so '?' is formatted as '0' and the padding is recreated
		// below by blanking zeros.
		if(format.IndexOf('?') > -1)
		{
			numberFormat = format.Replace('?', '0');
		}
		else
		{
			numberFormat = format;
		}

		string upperFormat = format.ToUpper();
		int exponentIndex = upperFormat.IndexOf('E') > -1 ? upperFormat.IndexOf('E') : upperFormat.IndexOf('E');
		// Inside the exponent the first '#' becomes '0' and any later '#' is dropped, so
		// "##0.0E+##" is formatted as "##0.0E+0".
		if(exponentIndex > -1)
		{
			StringBuilder adjusted = new StringBuilder();
			bool firstPlaceholder = true;
			for(int index = 0;index < numberFormat.Length; index++)
			{
				if(index < exponentIndex || numberFormat[index] != '#')
					adjusted.Append(numberFormat[index]);
				else if(firstPlaceholder)
				{
					adjusted.Append('0');
					firstPlaceholder = false;
				}
			}
			numberFormat = adjusted.ToString();
		}

		string result = value.ToString(numberFormat, culture);
		StringBuilder output = new StringBuilder();
		// For formats with '?', this block works out which parts of the format used it, then
		// blanks the matching zeros in the formatted text.
		if(format.IndexOf('?') > -1)
		{
			bool padInteger = false;
			bool padFraction = false;

			bool padExponent = false;
			int decimalIndex = format.IndexOf('.');
			string upper = format.ToUpper();
			int formatExponent = upper.IndexOf('E') > -1 ? upper.IndexOf('E') : upper.IndexOf('E');
			if(decimalIndex > -1)
			{
                if ((decimalIndex - 1) > -1 && (format.Length - 1) > -1)
                padInteger = format.IndexOf('?', 0, decimalIndex - 1) > -1;

				if(formatExponent > -1)
				{
					padFraction = format.IndexOf('?', decimalIndex + 1, formatExponent - decimalIndex - 1) > -1;
					padExponent = format.IndexOf('?', formatExponent + 1) > -1;
				}
				else
				{
					padFraction = format.IndexOf('?', decimalIndex + 1) > -1;
				}
			}
			else if(formatExponent > -1)
			{
				padInteger = format.IndexOf('?', 0, formatExponent - 1) > -1;
				padExponent = format.IndexOf('?', formatExponent + 1) > -1;
			}
			else
			{
				// With neither '.' nor 'E', the whole format counts as integer digits.
				padInteger = true;
			}
			// The decimal separator is looked up in the culture's own form, because the formatted
			// text uses that culture.
			int separatorIndex = result.IndexOf(culture.NumberFormat.NumberDecimalSeparator);
			int resultExponent = result.IndexOf('E') > -1 ? result.IndexOf('E') : result.IndexOf('E');
			char[] chars = result.ToCharArray();
			// Zeros from the first digit onward become spaces until a nonzero digit. For example,
			// "??0" formats 5 as "005" and then "  5".
			if(padInteger)
			{
				int firstDigit = result.IndexOfAny(new char[] {'0', '1', '2', '3', '4', '5', '6', '7', '8', '9'});
				if(firstDigit > -1)
				{
					for(int index=firstDigit;index<chars.Length;index++)
					{
						if(chars[index] != '0')
							break;
						chars[index] = ' ';
					}
				}
			}
			// Trailing zeros after the separator, up to the exponent if there is one, become
			// spaces: "0.0??" turns 1.5 into "1.500" and then "1.5  ".
			if(padFraction && separatorIndex > -1)
			{
				int last = resultExponent > -1 ? resultExponent - 1 : chars.Length - 1;
				for(int index=last;index>separatorIndex;index--)
				{
					if(chars[index] != '0')
						break;
					chars[index] = ' ';
				}
			}

			// Zeros right after 'E' are blanked, and the last character is always kept.
			if(padExponent)
			{
				if(resultExponent > -1)
				{
					int index = resultExponent + 1;
					while(index < (chars.Length - 1))
					{
						if(chars[index] == '0')
						{
							chars[index] = ' ';
							index++;
						}
						else
							break;
					}
				}
			}
            
			output.Append(chars);
			
		}
		else
		{
			return result;
		}
		return output.ToString();
	}

	/// <exclude />
	public static string FormatDate(double value, string format, bool date1904, CultureInfo culture)
	{
		DateTime date;
		try
		{
			// 1904 serials move by 1462 days onto the OLE Automation scale, so serial 0 becomes
			// 1904-01-01.
			if(date1904)
			{
				date = DateTime.FromOADate(value+1462);
			}
			else
			{
				// 1900 serials below 60 are one day behind the OLE Automation count, so a day is
				// added: serial 1 becomes OA 2, which is 1900-01-01. From 60 on the numbers match,
				// with 61 being 1900-03-01.
				if(value < 60)
					date = DateTime.FromOADate(value+1);
				else
					date = DateTime.FromOADate(value);
			}
		}
		catch(ArgumentException ex)
		{
			// Out-of-range serials raise ArgumentException in FromOADate, which is rethrown as
			// IncorrectOLEAutomationDateException with the original as the inner exception.
			throw new IncorrectOLEAutomationDateException(ex.Message, ex);
		}
		catch(Exception)
		{
			throw;
		}
	    DateTimeFormatInfo dateFormat = culture.DateTimeFormat;

		// Every m becomes month M first. The scan below turns an M run back into minutes when it
		// shares a group with an h before it or an s after it.
		string dateTimeFormat = format.Replace('m', 'M');
		int position = dateTimeFormat.IndexOf('M'); 
		if(position > -1)
		{
			bool hasHour = false; 
			bool hasMonth = false; 
			bool hasSecond = false; 
			position = -1;
			int end = -1; 
			// A group lasts until a character that is not h, M, s or in formatLiteralChars. For
			// example, "h:mm:ss" returns to minutes, while "m/d/yyyy" keeps M because 'd' resets
			// the state.
			for(int index = 0 ; index < dateTimeFormat.Length ; index++)
			{
				switch(dateTimeFormat[index])
				{
					case 'h':
						hasHour = true;
						break;
					case 'M':
						if(position == -1)
						{
							position = index;
							end = index;
						}
						else
						{
							end = index;
						}
						hasMonth = true;
						break;
					case 's':
						hasSecond = true;
						break;
					default:
						// The run is converted at the first other character after it, once the
						// group has shown h or s. The state is then cleared so the next run is
						// judged on its own.
						if((hasHour && hasMonth && position != -1) || (hasMonth && hasSecond && position != -1))
						{
							StringBuilder minutes = new StringBuilder(dateTimeFormat);
							for(int l = position; l < (end + 1); l++)
							{
								minutes[l] = 'm';
							}
							dateTimeFormat = minutes.ToString();
							hasHour = false;
							hasMonth = false;
							hasSecond = false;
							position = -1;
							end = -1;
						}
						if(dateTimeFormat[index].ToString().LastIndexOfAny(formatLiteralChars) == -1)
						{
							hasHour = false;
							hasMonth = false;
							hasSecond = false;
							position = -1;
							end = -1;
						}
						break;
				}
			}
			// Handles a run that the format's end closes, as in "mm:ss", where only the trailing s
			// shows the run is minutes.
			if((hasHour && hasMonth && position != -1) || (hasMonth && hasSecond && position != -1))
			{
				StringBuilder minutes = new StringBuilder(dateTimeFormat);
				for(int l = position; l < (end + 1); l++)
				{
					minutes[l] = 'm';
				}
				dateTimeFormat = minutes.ToString();
			}
		}
		// Only the first of [h], [mm] and [ss] found is rewritten, searched in that order, and
		// every occurrence of that one is replaced.
		position = dateTimeFormat.IndexOf("[h]");
		if(position > -1)
		{
			dateTimeFormat = dateTimeFormat.Replace("[h]", "\x0048\x0048");
		}
		else
		{
			position = dateTimeFormat.IndexOf("[mm]");
			if(position > -1)
			{
				dateTimeFormat = dateTimeFormat.Replace("[mm]", "\x006D\x006D");
			}
			else
			{
				position = dateTimeFormat.IndexOf("[ss]");
				if(position > -1)
				{
					dateTimeFormat = dateTimeFormat.Replace("[ss]", "\x0073\x0073");
				}
			}
		}
		// Without a bracketed hour, every h becomes H. A bracketed hour instead gains one more
		// letter, so "[H]" becomes "[HH]".
		position = dateTimeFormat.IndexOf("[H");
		if(position == -1)
		{
			position = dateTimeFormat.IndexOf("[h");
			if(position == -1)
			{
				dateTimeFormat = dateTimeFormat.Replace('h', 'H');
			}
			else
			{
				dateTimeFormat = dateTimeFormat.Replace("[h", "[hh");
			}
		}
		else
		{
			dateTimeFormat = dateTimeFormat.Replace("[H", "[HH");
		}
		// The elapsed-time section is the first '[' with at least three characters after it,
		// holding a run of H, m or s closed by ']'. It prints the total hours, minutes or seconds
		// since 1899-12-30, floored and zero-padded to the run length.
		position = dateTimeFormat.IndexOf('[');
		if(position > -1 && position < (dateTimeFormat.Length - 3))
		{
			char unit = dateTimeFormat[position+1];
			switch(unit)
			{
				case 'H':
				case 'm':
				case 's':
					// count is the run length, so "[HH]" gives 2 and the number pattern "00".
					int count = 1;
					for(int index=position+2;index<dateTimeFormat.Length;index++)
					{
						if(dateTimeFormat[index] == ']')
						{
							StringBuilder elapsed = new StringBuilder();
							DateTime baseDate = new DateTime(1899, 12, 30);
							TimeSpan difference = date.Subtract(baseDate);
							switch(unit)
							{
								case 'H':
									if(position > 0)
									{
										// Text before the bracket is formatted as an ordinary date
										// pattern. Text after ']' starts at position + count + 2.
										String leadingFormat = dateTimeFormat.Substring(0, position);
										elapsed.Append(date.ToString(leadingFormat, dateFormat));
									}
									int hours = (int)Math.Floor(difference.TotalHours);
									elapsed.Append(hours.ToString(new String('0', count)));
									if((position + count + 1) < dateTimeFormat.Length)
									{
										String trailingFormat = dateTimeFormat.Substring(position + count + 2);
										elapsed.Append(date.ToString(trailingFormat, dateFormat));
									}
									return elapsed.ToString();
								case 'm':
									if(position > 0)
									{
										String leadingFormat = dateTimeFormat.Substring(0, position);
										// If an hour letter comes before [m..], the breaks leave
										// every loop and switch, and formatting continues as a
										// normal date pattern. [s..] does the same after an hour
										// or minute letter, and it appends no text after ']'.
										int hourIndex = leadingFormat.IndexOfAny(new char[] {'H', 'h'});
										if(hourIndex > -1 && hourIndex < position)
											break;
										elapsed.Append(date.ToString(leadingFormat, dateFormat));
									}
									int minutes = (int)Math.Floor(difference.TotalMinutes);
									elapsed.Append(minutes.ToString(new String('0', count)));
									if((position + count + 1) < dateTimeFormat.Length)
									{
										String trailingFormat = dateTimeFormat.Substring(position + count + 2);
										elapsed.Append(date.ToString(trailingFormat, dateFormat));
									}
									return elapsed.ToString();
								case 's':
									if(position > 0)
									{
										String leadingFormat = dateTimeFormat.Substring(0, position);
										int timeIndex = leadingFormat.IndexOfAny(new char[] {'H', 'h', 'm'});
										if(timeIndex > -1 && timeIndex < position)
											break;
										elapsed.Append(date.ToString(leadingFormat, dateFormat));
									}
									int seconds = (int)Math.Floor(difference.TotalSeconds);
									elapsed.Append(seconds.ToString(new String('0', count)));
									return elapsed.ToString();
							}
							break;
						}
						else if(dateTimeFormat[index] == unit)
						{
							count++;
						}
						else
							break;
					}
					break;
			}
		}
		// .NET date patterns use lowercase d and y, so the uppercase spreadsheet forms are folded
		// before the final ToString with the culture's DateTimeFormat.
		dateTimeFormat = dateTimeFormat.Replace('D', 'd');
		dateTimeFormat = dateTimeFormat.Replace('Y', 'y');
		return date.ToString(dateTimeFormat, dateFormat);
	}
}

/// <summary>
/// Pairs a format id with its format string, for use by LocaleTable.SetLocaleEntry.
/// </summary>
internal struct LocaleEntry
{
	/// <exclude/>
	public ushort LocaleId;
	/// <exclude/>
	public string LocaleName;
	
	/// <exclude/>
	public LocaleEntry(ushort localeId, string localeName)
	{
		LocaleId = localeId;
		LocaleName = localeName;
	}
}

/// <summary>
/// Maps ushort format ids to format strings: ids below 164 live in builtInFormats, 164 and up in
/// customFormats. Every key is passed as a ushort, which lets SortedList compare keys of a single
/// type.
/// </summary>
internal class LocaleTable
{
	SortedList builtInFormats = new SortedList();
	SortedList customFormats = new SortedList();
	
	public LocaleTable()
	{
		// Ids 0–22 and 37–49 are filled. Ids 23–36 and 50–163 are absent and read back as null.
		builtInFormats.Add((ushort)0, "General");
		builtInFormats.Add((ushort)1, "0");
		builtInFormats.Add((ushort)2, "0.00");
		builtInFormats.Add((ushort)3, "#,##0");
		builtInFormats.Add((ushort)4, "#,##0.00");
		builtInFormats.Add((ushort)5, "\"$\"#,##0_);(\"$\"#,##0)");
		builtInFormats.Add((ushort)6, "\"$\"#,##0_);[Red](\"$\"#,##0)");
		builtInFormats.Add((ushort)7, "\"$\"#,##0.00_);(\"$\"#,##0.00)");
		builtInFormats.Add((ushort)8, "\"$\"#,##0.00_);[Red](\"$\"#,##0.00)");
		builtInFormats.Add((ushort)9, "0%");
		builtInFormats.Add((ushort)10, "0.00%");
		builtInFormats.Add((ushort)11, "0.00E+00");
		builtInFormats.Add((ushort)12, "# ?/?");
		builtInFormats.Add((ushort)13, "# ??/??");
		builtInFormats.Add((ushort)14, "m/d/yyyy");
		builtInFormats.Add((ushort)15, "d-mmm-yy");
		builtInFormats.Add((ushort)16, "d-mmm");
		builtInFormats.Add((ushort)17, "mmm-yy");
		builtInFormats.Add((ushort)18, "h:mm AM/PM");
		builtInFormats.Add((ushort)19, "h:mm:ss AM/PM");
		builtInFormats.Add((ushort)20, "h:mm");
		builtInFormats.Add((ushort)21, "h:mm:ss");
		builtInFormats.Add((ushort)22, "m/d/yyyy h:mm");

		builtInFormats.Add((ushort)37, "#,##0_);(#,##0)");
		builtInFormats.Add((ushort)38, "#,##0_);[Red](#,##0)");
		builtInFormats.Add((ushort)39, "#,##0.00_);(#,##0.00)");
		builtInFormats.Add((ushort)40, "#,##0.00_);[Red](#,##0.00)");
		builtInFormats.Add((ushort)41, "_(* #,##0_);_(* \\(#,##0\\);_(* \"-\"_);_(@_)");
		builtInFormats.Add((ushort)42, "_(\"$\"* #,##0_);_(\"$\"* \\(#,##0\\);_(\"$\"* \"-\"_);_(@_)");
		builtInFormats.Add((ushort)43, "_(* #,##0.00_);_(* \\(#,##0.00\\);_(* \"-\"??_);_(@_)");
		builtInFormats.Add((ushort)44, "_(\"$\"* #,##0.00_);_(\"$\"* \\(#,##0.00\\);_(\"$\"* \"-\"??_);_(@_)");
		builtInFormats.Add((ushort)45, "mm:ss");
		builtInFormats.Add((ushort)46, "[h]:mm:ss");
		builtInFormats.Add((ushort)47, "mmss.0");
		builtInFormats.Add((ushort)48, "##0.0E+0");
		builtInFormats.Add((ushort)49, "@");

	}

	/// <summary>
	/// Replaces the whole custom list; the table then reads and writes that same SortedList
	/// instance.
	/// </summary>
	internal SortedList CustomLocaleTable
	{
		set
		{
			customFormats = value;
		}
	}

	/// <summary>
	/// Assigning through the indexer adds or overwrites, so a repeated id replaces its earlier
	/// format.
	/// </summary>
	internal void SetLocale(ushort id, string format)
	{ 
		if(id >= 164)
			customFormats[id] = format;
		else
			builtInFormats[id] = format; 
	}

	internal void SetLocaleEntry(LocaleEntry entry)
	{
		SetLocale(entry.LocaleId, entry.LocaleName);
	}
	
	internal void SetLocaleRecord(HeaderFooter record)
	{
		// The record's Level is used as the id and its Title as the format string.
		SetLocale(record.Level, record.Title);
	}

	/// <exclude />
	public ushort AddCustomLocale(string format)
	{
		// Reuses the existing id when an identical string is already registered. Otherwise it
		// takes one past the largest custom key, never below 164: keys {164, 165} give 166, and an
		// empty list gives 164.
		int index = customFormats.IndexOfValue(format);
		if(index > -1)
			return (ushort)customFormats.GetKey(index);

		ushort id;
		if(customFormats.Keys.Count > 0)
		{
			// SortedList keeps keys in ascending order, so the last key is the largest.
			id = (ushort)customFormats.GetKey(customFormats.Keys.Count - 1);
			if(id < 164)
				id = 164;
			else
				id++;
			while(customFormats.IndexOfKey(id) > -1)
				id++;
		}
		else
		{
			id = 164;
		}
		customFormats.Add(id, format);
		return id;
	}

	/// <exclude />
	public string GetLocaleFormat(ushort id)
	{
		// Id 14 returns the current culture's short date pattern instead of the stored "m/d/yyyy".
		// Other ids return the stored string, or null when the id is absent.
		DateTimeFormatInfo dateFormat = CultureInfo.CurrentCulture.DateTimeFormat;
		if(id < 164)
		{
			if(id == 14) return dateFormat.ShortDatePattern;
			return (string)builtInFormats[id];
		}
		return (string)customFormats[id];
	}

	/// <exclude />
	internal ushort GetLocaleIdAt(int index)
	{
		// index is a position in ascending id order, from 0 to CustomLocaleCount - 1. Together
		// with GetLocaleNameAt this walks the custom formats.
		return (ushort)customFormats.GetKey(index);
	}

	/// <exclude />
	internal string GetLocaleNameAt(int index)
	{
		return (string)customFormats.GetByIndex(index);
	}

	/// <exclude />
	internal bool HasLocale(ushort id)
	{
		// Looks only at the custom list, not the built-in one.
		return customFormats.ContainsKey(id);
	}

	/// <exclude />
	internal string GetCustomLocaleName(ushort id)
	{
		return (string)customFormats[id];
	}


	/// <exclude />
	internal int CustomLocaleCount
	{
		get
		{
			return customFormats.Count;
		}
	}
}
