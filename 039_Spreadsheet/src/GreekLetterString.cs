using System;
using System.Globalization;

internal class GreekLetterString {
    /// <summary>
    /// Gives a character based on its index, using all 24*2 greek letters.
    /// </summary>
    /// <param name="index">Index of the character.</param>
    /// <returns>String based on the unicode greek table.</returns>
    public static string GetString(int index) {
        // Lower case is the default.
        return GetString(index, true);
    }

    /// <summary>
    /// Gives a lowercase character based on its index, using all 24 greek letters.
    /// </summary>
    /// <param name="index">Index of the character. Using 0 returns "".</param>
    /// <returns>String based on the unicode greek table.</returns>
    public static string GetLowerCaseString(int index) {
        return GetString(index);
    }

    /// <summary>
    /// Gives a uppercase character based on its index, using all 24 greek letters.
    /// </summary>
    /// <param name="index">Index of the character. Using 0 returns "".</param>
    /// <returns>String based on the unicode greek table.</returns>
    public static string GetUpperCaseString(int index) {
        // Upper case comes from converting the lowercase label with the invariant culture, so the
        // result never depends on the current locale.
        return GetString(index).ToUpper(CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Gives a character based on its index, using all 24*2 greek letters.
    /// </summary>
    /// <param name="index">Index of the character. Using 0 returns "".</param>
    /// <returns>String based on the unicode greek table.</returns>
    public static string GetString(int index, bool lowercase) {
        if (index >= 1)
            do {
                index--;    // We remove 1 because a is the first letter not aa.
                int length = 1;
                // Calculation of the length of the array containing the string.
                {
                    int offset = 0;
                    int num_iter = 24;
                    // Finds how many letters the label needs: 24 one-letter labels come first,
                    // then 576 two-letter ones, and so on.
                    while (!(index < num_iter + offset)) {
                        length++;
                        offset += num_iter;
                        num_iter *= 24;
                    }
                    // For example, 25 becomes 24 after the decrement, needs two letters, and drops
                    // to 0 here, which gives alpha alpha.
                    index -= offset; // We remove the precedent iteration length.
                }

                char[] letter = new char[length];

                // We construct the string. One char by one.
                while (--length >= 0) {
                    // Each position is a digit in base 24, filled from the right, so the last
                    // letter changes fastest.
                    letter[length] = (char)(index % 24);
                    // Digits above 16 move up one code point, leaving the 18th slot of the block
                    // unused, so both cases map to the same 24 letters.
                    if (letter[length] > 16) letter[length]++;
                    letter[length] += (char)(lowercase ? 0x03B1 : 0x0391);

                    // Greek is in unicode and the index system is continue so we need to translate the bloc.
                    letter[length] = aui.GetCorrespondingSymbol(letter[length]);

                    index /= 24;
                }

                return new string(letter); // Return after converting the array into a string.
            } while (false);
        return "";
    }
}
