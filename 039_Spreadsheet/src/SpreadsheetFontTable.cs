using Bytescout.Spreadsheet;

internal class SpreadsheetFontTable : SpreadsheetFontListBase
{
    /// <summary>
    /// The font is always appended, but only its first occurrence is indexed.
    /// </summary>
    public void Add(SpreadsheetFont item)
    {
        Fonts.Add(item);

        if (FontIndices.ContainsKey(item))
        {
            // Already exists
            return;
        }

        FontIndices.Add(item, Fonts.Count - 1);
    }

    public ushort GetFontIndex(SpreadsheetFont font)
    {
        int index = -1;

        if (FontIndices.ContainsKey(font))
        {
            index = (int)FontIndices[font];
        }

        // Positions above 3 shift up by one to skip the reserved slot, so position 4 becomes 5.
        if (index > 3)
            index++;

        // An unknown font is appended as a copy, and its position, shifted past the reserved slot, is returned.
        if (index == -1)
        {
            Add(new SpreadsheetFont(font));
            index = Fonts.Count - 1;
            if (index > 3)
                index++;
        }

        return (ushort)index;
    }
}
