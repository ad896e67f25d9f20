/*
 * Keeps one shared instance per distinct SpreadsheetFont of a workbook, with fontIndexes mapping
 * each font to its slot in fonts. InternFont adds new fonts and, after more than 100 additions,
 * calls RemoveUnusedFonts. That pass counts references from every sheet's columns, rows and cells,
 * then drops unreferenced fonts except slot 0, the default.
 */
using Bytescout.Spreadsheet;
using System;

internal class FontCache : FontListBase
{
	private int addedSinceCleanup;

	private Workbook workbook;

	public SpreadsheetFont DefaultFont
	{
		get
		{
			return (SpreadsheetFont)fonts[0];
		}
		set
		{
			if (fonts.Count > 0)
			{
				// Replaces slot 0 and remaps fontIndexes so the new font maps to index 0.
				fontIndexes.Remove((SpreadsheetFont)fonts[0]);
				fonts[0] = value;
				fontIndexes[value] = 0;
			}
			else
			{
				InternFont(value);
			}
		}
	}

	public FontCache(Workbook owner)
	{
		workbook = owner;
	}

	public SpreadsheetFont InternFont(SpreadsheetFont font)
	{
		// An equal cached font wins: the stored instance is returned, not the argument.
		if (fontIndexes.ContainsKey(font))
		{
			return (SpreadsheetFont)fonts[(int)fontIndexes[font]];
		}
		fontIndexes.Add(font, fonts.Count);
		fonts.Add(font);
		addedSinceCleanup++;
		if (addedSinceCleanup > 100)
		{
			RemoveUnusedFonts();
			addedSinceCleanup = 0;
			// A new font that nothing references yet may have just been pruned, so it is appended
			// again.
			if (!fontIndexes.ContainsKey(font))
			{
				fontIndexes.Add(font, fonts.Count);
				fonts.Add(font);
			}
		}
		return font;
	}

	public void ClearCache()
	{
		fonts.Clear();
		fontIndexes.Clear();
	}

	private void RemoveUnusedFonts()
	{
		for (int i = 0; i < fonts.Count; i++)
		{
			SpreadsheetFont spreadsheetFont = (SpreadsheetFont)fonts[i];
			// reserved serves as a reference count, so it is reset before counting.
			spreadsheetFont.reserved = 0;
		}
		for (int j = 0; j < workbook.Worksheets.Count; j++)
		{
			for (int k = 0; k < workbook.Worksheets[j].Columns.columnList.Count; k++)
			{
				SpreadsheetFont spreadsheetFont2 = workbook.Worksheets[j].Columns[k].FontFormat;
				spreadsheetFont2.reserved = spreadsheetFont2.reserved + 1;
			}
			for (int l = 0; l < workbook.Worksheets[j].Rows.rowStore.Count; l++)
			{
				Row spreadsheetRow = workbook.Worksheets[j].Rows[l];
				SpreadsheetFont rowFont = spreadsheetRow.rowFont;
				rowFont.reserved = rowFont.reserved + 1;
				for (int m = 0; m < spreadsheetRow.cells.Count; m++)
				{
					SpreadsheetFont spreadsheetFont3 = spreadsheetRow.cells[m].cellFont;
					spreadsheetFont3.reserved = spreadsheetFont3.reserved + 1;
				}
			}
		}
		int n = fonts.Count - 1;
		// Runs backwards so removals don't shift slots not yet visited.
		while (n > 0)
		{
			if (((SpreadsheetFont)fonts[n]).reserved == 0)
			{
				fonts.RemoveAt(n);
			}
			n--;
		}
		// Removals shifted positions, so the map is rebuilt.
		fontIndexes.Clear();
		for (int index = 0; index < fonts.Count; index++)
		{
			fontIndexes.Add((SpreadsheetFont)fonts[index], index);
		}
	}
}
