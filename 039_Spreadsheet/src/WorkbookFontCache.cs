/*
 * Keeps one shared instance per distinct font and maps each font to its position in the amhy list.
 * Add hands back the stored equal font, or appends a new one. After more than 200 new fonts it
 * prunes: every font's ahay count is zeroed, then raised once for each column, row and cell that
 * points to it. Fonts left at zero are dropped, and FontIndices is rebuilt so indices match list
 * positions.
 */
using System;


internal class WorkbookFontCache : SpreadsheetFontListBase {
    int addedSinceCleanup;
    Bytescout.Spreadsheet.Workbook workbook;
    public WorkbookFontCache(Bytescout.Spreadsheet.Workbook workbook) => this.workbook = workbook;
    public Bytescout.Spreadsheet.SpreadsheetFont Add(Bytescout.Spreadsheet.SpreadsheetFont font) {
        // An equal font already stored is returned, so callers share that instance.
        if (FontIndices.ContainsKey(font)) return (Bytescout.Spreadsheet.SpreadsheetFont) amhy[(int) FontIndices[font]];
        FontIndices.Add(font, amhy.Count);
        amhy.Add(font);
        addedSinceCleanup++;
        if (addedSinceCleanup > 200) {
            RemoveUnusedFonts();
            addedSinceCleanup = 0;
            // The new font is not yet used by any cell, so pruning removes it; it is appended
            // again here.
            if (!FontIndices.ContainsKey(font)) {
                FontIndices.Add(font, amhy.Count);
                amhy.Add(font);
            }
        }
        return font;
    }
    public void ClearFonts() {
        amhy.Clear();
        FontIndices.Clear();
    }
    void RemoveUnusedFonts() {
        for (int i = 0; i < amhy.Count; i++) {
            Bytescout.Spreadsheet.SpreadsheetFont font = (Bytescout.Spreadsheet.SpreadsheetFont) amhy[i];
            font.ahay = 0;
        }
        for (int sheet = 0; sheet < workbook.Worksheets.Count; sheet++) {
            for (int column = 0; column < workbook.Worksheets[sheet].Columns.agsp.auxa; column++) workbook.Worksheets[sheet].Columns[column].agsc.ahay++;
            for (int row = 0; row < workbook.Worksheets[sheet].Rows.agyc.auxc; row++) {
                workbook.Worksheets[sheet].Rows[row].agxg.ahay++;
                for (int cell = 0; cell < workbook.Worksheets[sheet].Rows[row].cells.auuz; cell++) workbook.Worksheets[sheet].Rows[row].cells[cell].cellFont.ahay++;
            }
        }
        // Going downward keeps the remaining positions valid during RemoveAt; index 0, the default
        // font, is never removed.
        for (int index = amhy.Count - 1; index > 0; index--) if (((Bytescout.Spreadsheet.SpreadsheetFont) amhy[index]).ahay == 0) amhy.RemoveAt(index);
        FontIndices.Clear();
        for (int index = 0; index < amhy.Count; index++) FontIndices.Add((Bytescout.Spreadsheet.SpreadsheetFont) amhy[index], index);
    }
    public Bytescout.Spreadsheet.SpreadsheetFont DefaultFont {
        // At least one font must already be stored.
        get => (Bytescout.Spreadsheet.SpreadsheetFont) amhy[0];
        set {
            if (amhy.Count > 0) {
                // The old default's key is removed first so its stale index 0 is not left in the
                // map.
                FontIndices.Remove(amhy[0]);
                amhy[0] = value;
                FontIndices[value] = 0;
            } else Add(value);
        }
    }
}
