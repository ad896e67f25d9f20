/*
 * Turns a 1-based index into a spreadsheet-style letter label (1 → a, 26 → z, 27 → aa), with
 * lower- and upper-case variants that both go through GetString.
 */
using System;
using System.Globalization;

internal class ColumnLabel
{
    public static string GetString(int index)
    {
        if (index < 1)
        {
            throw new FormatException(StringTable3.GetString("", 57524));
        }
        
        index--;
        int stringLength = 1;
        int indexFactor = 0;
        int factor = 26;
        // Finds the label length: each extra letter adds 26 times as many labels, and indexFactor
        // counts all shorter labels; for index 27 (26 after the decrement) the loop gives length
        // 2, indexFactor 26 and stringIndex 0, hence "aa", while 28 gives stringIndex 1, hence
        // "ab".
        while (index >= (factor + indexFactor))
        {
            stringLength++;
            indexFactor += factor;
            factor *= 26;
        }
        int stringIndex = index - indexFactor;

        char[] chars = new char[stringLength];
        while (stringLength > 0)
        {
            chars[--stringLength] = (char)('a' + stringIndex % 26);
            stringIndex /= 26;
        }
        return new string(chars);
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
