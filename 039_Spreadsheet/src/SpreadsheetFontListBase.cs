/*
 * Base storage for a font table: an ArrayList keeps fonts in insertion order for positional
 * access, and a Hashtable maps each font to its position.
 */
using System.Collections;
using System.Runtime.CompilerServices;
using Bytescout.Spreadsheet;

internal class SpreadsheetFontListBase
{
    [IndexerName("Item")]
    public SpreadsheetFont this[int index]
    {
        get
        {
            return (SpreadsheetFont)Fonts[index];
        }
    }

    public int FontCount
    {
        get
        {
            return Fonts.Count;
        }
    }

    protected ArrayList Fonts = new ArrayList();
    protected Hashtable FontIndices = new Hashtable();
}
