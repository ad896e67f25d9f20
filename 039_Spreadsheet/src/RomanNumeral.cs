/*
 * Formats an integer as a lower-case Roman numeral, with an upper-case variant that uses the
 * invariant culture. GetString emits each table digit greedily, then adds a subtractive pair where
 * one fits.
 */
using System;
using System.Text;
using System.Globalization;

internal class RomanNumeral
{
    internal class RomanDigit
    {
        public char Symbol;
        public int Value;
        /// <summary>
        /// Set only for i, x and c, the symbols allowed to stand before a larger one.
        /// </summary>
        public bool CanPrecede;

        internal RomanDigit(char digit, int value, bool pre)
        {
            Symbol = digit;
            Value = value;
            CanPrecede = pre;
        }
    }

    private static RomanDigit[] Digits = new RomanDigit[] {
        new RomanDigit('m', 1000, false), new RomanDigit('d', 500, false), new RomanDigit('c', 100, true),
        new RomanDigit('l', 50, false), new RomanDigit('x', 10, true), new RomanDigit('v', 5, false),
        new RomanDigit('i', 1, true), };

    public static string GetString(int index)
    {
        StringBuilder builder = new StringBuilder();

        // Negative values get a leading minus and are formatted by magnitude; zero gives an empty
        // string.
        if (index < 0)
        {
            builder.Append('-');
            index = -index;
        }

        // Above 3000 the thousands are written recursively between bars, so 4500 becomes "|iv|d".
        if (index > 3000)
        {
            builder.Append('|').Append(GetString(index / 1000)).Append('|');
            index -= (index / 1000) * 1000;
        }

        for (int i = 0; i < Digits.Length; i++)
        {
            RomanDigit rd = Digits[i];
            while (index >= rd.Value)
            {
                builder.Append(rd.Symbol);
                index -= rd.Value;
            }
            // When something is left after rd, the nearest following digit that can precede is
            // tried: 9 at x finds i, and 9 + 1 >= 10 gives "ix", while 9 at c finds x and 19 < 100
            // skips. The last digit i always empties the remainder, so the search never runs past
            // the end of the table.
            if (index > 0)
            {
                int l;

                for (l = i; !Digits[++l].CanPrecede; ) ;

                if (index + Digits[l].Value >= rd.Value)
                {
                    builder.Append(Digits[l].Symbol).Append(rd.Symbol);
                    index -= (rd.Value - Digits[l].Value);
                }
            }
        }

        return builder.ToString();
    }

    public static string GetLowerCaseString(int index)
    {
        return GetString(index);
    }

    public static string GetUpperCaseString(int index)
    {
        return GetString(index).ToUpper(CultureInfo.InvariantCulture);
    }

    public static string GetString(int index, bool lowercase)
    {
        if (lowercase)
        {
            return GetLowerCaseString(index);
        }
        else
        {
            return GetUpperCaseString(index);
        }
    }
}
