/// <summary>
/// Rewrites a flat string into a bracketed form by scanning it left to right against a fixed,
/// ordered rule table. At each position the first rule whose prefix matches has that prefix written
/// inside parentheses, followed by the characters its parts take. A fixed-length part takes exactly
/// its length, and a variable part takes up to its maximum. Any part stops early at the next '|'
/// after the prefix. Characters where no rule matches are not copied, and the only state between
/// calls is the static Rules table.
/// </summary>
internal class BarcodeEncoder {
	/// <summary>
	/// The cursor position only moves forward. An empty text returns an empty string, and a null
	/// text fails on text.Length with a NullReferenceException.
	/// </summary>
	internal static string Encode (string text) {
		System.Text.StringBuilder result = new System.Text.StringBuilder ();
		int position = 0;
		while (position < text.Length) {
			// Rules are tried in array order and the loop breaks on the first match, so earlier
			// entries win. A rule with a shorter prefix placed before a longer prefix that starts
			// the same way would keep the longer one from ever matching.
			for (int ruleIndex = 0; ruleIndex < Rules.Length; ruleIndex++) {
				int prefixLength = Rules[ruleIndex].Prefix.Length, remaining = text.Length - position;
				// Skipping prefixes longer than the rest of the text keeps the Substring call on
				// the next test from reading past the end, which would throw
				// ArgumentOutOfRangeException.
				if (prefixLength > remaining) {
					continue;
				}
				if (Rules[ruleIndex].Prefix == text.Substring (position, Rules[ruleIndex].Prefix.Length)) {
					result.Append ('(');
					// The prefix is written in parentheses and the cursor moves by PrefixLength.
					// The match test above compares Prefix.Length characters.
					result.Append (text.Substring (position, Rules[ruleIndex].PrefixLength));
					result.Append (')');
					position += Rules[ruleIndex].PrefixLength;

					// The separator index is found once per matched rule. Every part of that rule
					// is clipped against this same index, and -1 means no later '|' exists, so
					// nothing is clipped.
					int separator = text.IndexOf ('|', position);
					for (int part = 0; part < Rules[ruleIndex].PartCount; part++) {
						// Equal minimum and maximum mark a fixed-length part. Example with a
						// prefix "XY" and one fixed part of 6 on "XY1234|...": position is 2, the
						// separator is at 6, and 6 - 2 = 4 < 6, so only "1234" is taken, giving
						// "(XY)1234".
						if (Rules[ruleIndex].GetPart (part).MinLength == Rules[ruleIndex].GetPart (part).MaxLength) {
							// The length check counts all remaining text, including anything past
							// the separator, so the clipping below can still shorten the part
							// after this check passes.
							if (Rules[ruleIndex].GetPart (part).MinLength > text.Length - position) {
								throw new Bytescout.BarCode.BarcodeException (StringDecoder.DecodeString (@"QRCode expressions problem: there is invalid characters set parameter in regular expression ", 63021));

							}
							int fixedCount = Rules[ruleIndex].GetPart (part).MinLength;
							// Clipping at the separator leaves the cursor on the '|' itself. A
							// later part of the same rule then has nothing left before the
							// separator.
							if (separator > -1 && separator - position < fixedCount) {
								fixedCount = separator - position;
							}
							result.Append (text.Substring (position, fixedCount));

							position += fixedCount;
						} else if (text.Length - position > Rules[ruleIndex].GetPart (part).MaxLength) {

							// More than the maximum remains, so the part takes its maximum. For
							// example, a part of 1 to 20 with 25 characters left and no separator
							// takes 20 and leaves 5 for the next rule match.
							int maxCount = Rules[ruleIndex].GetPart (part).MaxLength;
							if (separator > -1 && separator - position < maxCount) {
								maxCount = separator - position;
							}
							result.Append (text.Substring (position, maxCount));
							position += maxCount;
						} else {
							// At most the maximum remains, so the part takes everything left, up
							// to the separator if there is one. A part of 1 to 20 with 10
							// characters left takes all 10.
							int restCount = text.Length - position;
							if (separator > -1 && separator - position < restCount) {
								restCount = separator - position;
							}
							result.Append (text.Substring (position, restCount));
							position += restCount;
						}
					}

					// The decrement cancels the increment at the end of the outer loop, so
					// scanning resumes exactly at the first character this rule did not consume.
					position--;
					break;
				}
			}
			// When no rule matched, this increment skips the current character without copying it.
			// A '|' left after a part is passed over this way, unless some prefix begins with it.
			position++;
		}

		// The result holds only the bracketed prefixes and the text their parts took. Unmatched
		// characters do not appear.
		return result.ToString ();
	}

	/// <summary>
	/// Table order is match priority for Encode. Each prefix string is produced by
	/// StringDecoder.DecodeString when the class is initialised, and each entry's remaining
	/// arguments set the prefix length and the part limits read through PartCount and GetPart.
	/// </summary>
	private static EncodingRule[] Rules = new EncodingRule[] {
		new EncodingRule (StringDecoder.DecodeString ("", 61987), 2, QrEcLevel.Numeric, 18),
		new EncodingRule (StringDecoder.DecodeString ("", 58732), 2, QrEcLevel.Numeric, 14),
		new EncodingRule (StringDecoder.DecodeString ("", 61535), 2, QrEcLevel.Numeric, 14),
		new EncodingRule (StringDecoder.DecodeString ("", 58819), 2, QrEcLevel.Alphanumeric, 1, 20),
		new EncodingRule (StringDecoder.DecodeString ("", 59604), 2, QrEcLevel.Numeric, 6),
		new EncodingRule (StringDecoder.DecodeString ("", 57813), 2, QrEcLevel.Numeric, 6),
		new EncodingRule (StringDecoder.DecodeString ("", 60296), 2, QrEcLevel.Numeric, 6),
		new EncodingRule (StringDecoder.DecodeString ("", 61675), 2, QrEcLevel.Numeric, 6),
		new EncodingRule (StringDecoder.DecodeString ("", 62854), 2, QrEcLevel.Numeric, 6),
		new EncodingRule (StringDecoder.DecodeString ("", 59686), 2, QrEcLevel.Numeric, 2),
		new EncodingRule (StringDecoder.DecodeString ("", 57955), 2, QrEcLevel.Alphanumeric, 1, 20),
		new EncodingRule (StringDecoder.DecodeString ("", 62968), 2, QrEcLevel.Alphanumeric, 1, 29),
		new EncodingRule (StringDecoder.DecodeString ("", 61346), 3, QrEcLevel.Alphanumeric, 1, 30),
		new EncodingRule (StringDecoder.DecodeString ("", 61944), 3, QrEcLevel.Alphanumeric, 1, 30),
		new EncodingRule (StringDecoder.DecodeString ("", 60628), 3, QrEcLevel.Numeric, 1, 6),
		new EncodingRule (StringDecoder.DecodeString ("", 57521), 3, QrEcLevel.Alphanumeric, 1, 30),
		new EncodingRule (StringDecoder.DecodeString ("", 62103), 3, QrEcLevel.Alphanumeric, 1, 30),
		new EncodingRule (StringDecoder.DecodeString ("", 60671), 3, QrEcLevel.Numeric, 13, QrEcLevel.Alphanumeric, 1, 17),
		new EncodingRule (StringDecoder.DecodeString ("", 58708), 3, QrEcLevel.Alphanumeric, 1, 20),
		new EncodingRule (StringDecoder.DecodeString ("", 62615), 2, QrEcLevel.Numeric, 1, 8),
		new EncodingRule (StringDecoder.DecodeString ("", 62534), 4, QrEcLevel.Numeric, 6),
		new EncodingRule (StringDecoder.DecodeString ("", 59095), 4, QrEcLevel.Numeric, 6),
		new EncodingRule (StringDecoder.DecodeString ("", 58551), 4, QrEcLevel.Numeric, 6),
		new EncodingRule (StringDecoder.DecodeString ("", 61809), 4, QrEcLevel.Numeric, 6),
		new EncodingRule (StringDecoder.DecodeString ("", 63571), 4, QrEcLevel.Numeric, 6),
		new EncodingRule (StringDecoder.DecodeString ("", 60063), 4, QrEcLevel.Numeric, 6),
		new EncodingRule (StringDecoder.DecodeString ("", 62561), 4, QrEcLevel.Numeric, 6),
		new EncodingRule (StringDecoder.DecodeString ("", 63274), 4, QrEcLevel.Numeric, 6),
		new EncodingRule (StringDecoder.DecodeString ("", 58438), 4, QrEcLevel.Numeric, 6),
		new EncodingRule (StringDecoder.DecodeString ("", 58392), 4, QrEcLevel.Numeric, 6),
		new EncodingRule (StringDecoder.DecodeString ("", 59926), 4, QrEcLevel.Numeric, 6),
		new EncodingRule (StringDecoder.DecodeString ("", 58873), 4, QrEcLevel.Numeric, 6),
		new EncodingRule (StringDecoder.DecodeString ("", 60232), 4, QrEcLevel.Numeric, 6),
		new EncodingRule (StringDecoder.DecodeString ("", 60811), 4, QrEcLevel.Numeric, 6),
		new EncodingRule (StringDecoder.DecodeString ("", 62492), 4, QrEcLevel.Numeric, 6),
		new EncodingRule (StringDecoder.DecodeString ("", 63576), 4, QrEcLevel.Numeric, 6),
		new EncodingRule (StringDecoder.DecodeString ("", 63503), 4, QrEcLevel.Numeric, 6),
		new EncodingRule (StringDecoder.DecodeString ("", 62815), 4, QrEcLevel.Numeric, 6),
		new EncodingRule (StringDecoder.DecodeString ("", 62392), 4, QrEcLevel.Numeric, 6),
		new EncodingRule (StringDecoder.DecodeString ("", 62395), 4, QrEcLevel.Numeric, 6),
		new EncodingRule (StringDecoder.DecodeString ("", 60341), 4, QrEcLevel.Numeric, 6),
		new EncodingRule (StringDecoder.DecodeString ("", 61673), 4, QrEcLevel.Numeric, 6),
		new EncodingRule (StringDecoder.DecodeString ("", 58031), 4, QrEcLevel.Numeric, 6),
		new EncodingRule (StringDecoder.DecodeString ("", 61270), 4, QrEcLevel.Numeric, 6),
		new EncodingRule (StringDecoder.DecodeString ("", 60801), 4, QrEcLevel.Numeric, 6),
		new EncodingRule (StringDecoder.DecodeString ("", 60974), 4, QrEcLevel.Numeric, 6),
		new EncodingRule (StringDecoder.DecodeString ("", 60699), 2, QrEcLevel.Numeric, 1, 8),
		new EncodingRule (StringDecoder.DecodeString ("", 57499), 4, QrEcLevel.Numeric, 1, 15),
		new EncodingRule (StringDecoder.DecodeString ("", 62344), 4, QrEcLevel.Numeric, 4, 18),
		new EncodingRule (StringDecoder.DecodeString ("", 60074), 4, QrEcLevel.Numeric, 1, 15),
		new EncodingRule (StringDecoder.DecodeString ("", 59588), 4, QrEcLevel.Numeric, 4, 18),
		new EncodingRule (StringDecoder.DecodeString ("", 61736), 3, QrEcLevel.Alphanumeric, 1, 30),
		new EncodingRule (StringDecoder.DecodeString ("", 62164), 3, QrEcLevel.Alphanumeric, 1, 30),
		new EncodingRule (StringDecoder.DecodeString ("", 57530), 3, QrEcLevel.Numeric, 17),
		new EncodingRule (StringDecoder.DecodeString ("", 61572), 3, QrEcLevel.Alphanumeric, 1, 30),
		new EncodingRule (StringDecoder.DecodeString ("", 61376), 3, QrEcLevel.Numeric, 13),
		new EncodingRule (StringDecoder.DecodeString ("", 60033), 3, QrEcLevel.Numeric, 13),
		new EncodingRule (StringDecoder.DecodeString ("", 58829), 3, QrEcLevel.Numeric, 13),
		new EncodingRule (StringDecoder.DecodeString ("", 60113), 3, QrEcLevel.Numeric, 13),
		new EncodingRule (StringDecoder.DecodeString ("", 61441), 3, QrEcLevel.Numeric, 13),
		new EncodingRule (StringDecoder.DecodeString ("", 59910), 3, QrEcLevel.Numeric, 13),
		new EncodingRule (StringDecoder.DecodeString ("", 60670), 3, QrEcLevel.Alphanumeric, 1, 20),
		new EncodingRule (StringDecoder.DecodeString ("", 63303), 3, QrEcLevel.Numeric, 4, 12),
		new EncodingRule (StringDecoder.DecodeString ("", 59318), 3, QrEcLevel.Numeric, 3),
		new EncodingRule (StringDecoder.DecodeString ("", 58228), 3, QrEcLevel.Numeric, 4, 15),
		new EncodingRule (StringDecoder.DecodeString ("", 58656), 3, QrEcLevel.Numeric, 3),
		new EncodingRule (StringDecoder.DecodeString ("", 58504), 3, QrEcLevel.Numeric, 3),
		new EncodingRule (StringDecoder.DecodeString ("", 62716), 3, QrEcLevel.Numeric, 3),
		new EncodingRule (StringDecoder.DecodeString ("", 61196), 4, QrEcLevel.Numeric, 13),
		new EncodingRule (StringDecoder.DecodeString ("", 59005), 4, QrEcLevel.Alphanumeric, 1, 30),
		new EncodingRule (StringDecoder.DecodeString ("", 58375), 4, QrEcLevel.Numeric, 10),
		new EncodingRule (StringDecoder.DecodeString ("", 58941), 4, QrEcLevel.Numeric, 1, 4),
		new EncodingRule (StringDecoder.DecodeString ("", 62577), 4, QrEcLevel.Numeric, 3, QrEcLevel.Alphanumeric, 1, 27),
		new EncodingRule (StringDecoder.DecodeString ("", 60290), 4, QrEcLevel.Numeric, 14),
		new EncodingRule (StringDecoder.DecodeString ("", 63057), 4, QrEcLevel.Alphanumeric, 1, 20),
		new EncodingRule (StringDecoder.DecodeString ("", 60323), 4, QrEcLevel.Numeric, 14, QrEcLevel.Alphanumeric, 1, 16),
		new EncodingRule (StringDecoder.DecodeString ("", 60972), 4, QrEcLevel.Alphanumeric, 1, 30),
		new EncodingRule (StringDecoder.DecodeString ("", 57788), 4, QrEcLevel.Numeric, 6),
		new EncodingRule (StringDecoder.DecodeString ("", 61822), 4, QrEcLevel.Numeric, 18),
		new EncodingRule (StringDecoder.DecodeString ("", 59599), 4, QrEcLevel.Alphanumeric, 1, 30),
		new EncodingRule (StringDecoder.DecodeString ("", 57539), 4, QrEcLevel.Numeric, 9, 12),
		new EncodingRule (StringDecoder.DecodeString ("", 57346), 4, QrEcLevel.Numeric, 18),
		new EncodingRule (StringDecoder.DecodeString ("", 60659), 4, QrEcLevel.Alphanumeric, 1, 25),
		new EncodingRule (StringDecoder.DecodeString ("", 57614), 4, QrEcLevel.Numeric, 6),
		new EncodingRule (StringDecoder.DecodeString ("", 59942), 4, QrEcLevel.Numeric, 10),
		new EncodingRule (StringDecoder.DecodeString ("", 57532), 4, QrEcLevel.Numeric, 2),
		new EncodingRule (StringDecoder.DecodeString ("", 63526), 4, QrEcLevel.Alphanumeric, 1, 70),
		new EncodingRule (StringDecoder.DecodeString ("", 58643), 4, QrEcLevel.Alphanumeric, 1, 70),
		new EncodingRule (StringDecoder.DecodeString ("", 59463), 2, QrEcLevel.Alphanumeric, 1, 30)
	};
}
