/*
 * Scans formula token streams and works out what they refer to: cells, defined-name indices, rows
 * and columns. The streams come either as a parsed TokenList or as a raw byte buffer whose first
 * two bytes hold the token-stream length. The collectors work in two phases. The token loop only
 * records single cells, names, rows and columns, and it stores plain areas as de-duplicated
 * ranges. A second pass then expands each stored range into cells. The byte-based variants also
 * follow MemArea tokens into the extra data stored after the token stream, recursing through
 * GetReferencedCellsFromBytes. The same file finds the single sheet a formula points at, and
 * evaluates a formula for a cell, resolving shared formulas and turning reference results into
 * plain values.
 */
using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.BaseClasses;
using Bytescout.Spreadsheet.Constants;
using Bytescout.Spreadsheet.Structures;
using System;
using System.Collections;

internal partial class FormulaParser
{
	/// <summary>
	/// Fills four out collections from a parsed token list. Cells are added directly for single
	/// references and after the loop for areas. Names only gets indices that exist in
	/// workbook.Names, have non-null Tokens and aren't already listed, so it holds each index once,
	/// in first-seen order.
	/// </summary>
	public static void CollectTokenReferences(TokenList tokens, Workbook workbook, Worksheet worksheet, out CellSet cells, out IntList names, out RowSet rows, out ColumnSet columns)
	{
		// All outputs are created before the loop, so an empty token list yields four empty
		// collections rather than nulls.
		cells = new CellSet();
		names = new IntList();
		rows = new RowSet();
		columns = new ColumnSet();
		// Areas are gathered here with AddUnique and expanded only after the loop, so two
		// identical area tokens add their cells once.
		CellsRangeList ranges = new CellsRangeList();
		ReferenceList sheetRanges = new ReferenceList();
		for (int i = 0; i < tokens.Count; i++)
		{
			FormulaToken token = tokens[i];
			TokenClass tokenClass = token.ExtraInfo;
			// Only operand- and reference-class tokens can point at cells or names; operators and
			// other classes are skipped.
			if (tokenClass != TokenClass.Operand && tokenClass != TokenClass.Reference)
			{
				continue;
			}
			switch (token.Kind)
			{
			case TokenKind2.Name:
			case TokenKind2.NameV:
			case TokenKind2.NameA:
			{
				ushort nameIndex = ((NameToken2)token).NameIndex;
				// The bounds check comes first, so an out-of-range index never reaches the Names
				// indexer.
				if (nameIndex < workbook.Names.Count && workbook.Names[nameIndex].Tokens != null && names.IndexOf(nameIndex) < 0)
				{
					names.Add(nameIndex);
				}
				break;
			}
			case TokenKind2.Ref:
			case TokenKind2.RefV:
			case TokenKind2.RefA:
			{
				CellRefToken cellRef = (CellRefToken)token;
				cells.Add(worksheet[(int)cellRef.Row, (int)cellRef.Column]);
				break;
			}
			case TokenKind2.Area:
			case TokenKind2.AreaV:
			case TokenKind2.AreaA:
			{
				AbsoluteRangeReference range = (AbsoluteRangeReference)token;
				// An area spanning rows 0 through 65535 is stored as columns rather than cells.
				// For example, rows 0–65535 over columns 2–3 adds columns 2 and 3 and no cells.
				if (range.FirstRow == 0 && range.LastRow == 65535)
				{
					for (int column = (int)range.FirstColumn; column <= range.LastColumn; column++)
					{
						columns.Add(worksheet.Columns[column]);
					}
				}
				// Likewise, an area spanning columns 0 through 256 adds each of its rows to the
				// row set.
				if (range.FirstColumn == 0 && range.LastColumn == 256)
				{
					for (int row = (int)range.FirstRow; row <= range.LastRow; row++)
					{
						rows.Add(worksheet.Rows[row]);
					}
				}
				// Only an area that matches neither pattern above becomes a cell range. An area
				// that matches both adds rows and columns but no cells.
				if ((range.FirstRow != 0 || range.LastRow != 65535) && (range.FirstColumn != 0 || range.LastColumn != 256))
				{
					ranges.AddUnique(new CellsRange((int)range.FirstRow, (int)range.LastRow, (int)range.FirstColumn, (int)range.LastColumn));
				}
				break;
			}
			case TokenKind2.MemArea:
			case TokenKind2.MemAreaV:
			case TokenKind2.MemAreaA:
			{
				break;
			}
			case TokenKind2.NameX:
			case TokenKind2.NameXV:
			case TokenKind2.NameXA:
			{
				// For these tokens the SpanToken's FirstCell serves as the extern-sheet index that
				// selects the supporting book, and LastCell is the name index. The name is added
				// only when that book's Kind is AddinFunction.
				SupBookRecord supBook = workbook.SupBooks[workbook.ExternSheets.GetSupBookIndex(((SpanToken)token).FirstCell)];
				if (supBook.Kind == NameKind.AddinFunction)
				{
					ushort nameIndex = ((SpanToken)token).LastCell;
					if (nameIndex < workbook.Names.Count && workbook.Names[nameIndex].Tokens != null && names.IndexOf(nameIndex) < 0)
					{
						names.Add(nameIndex);
					}
				}
				break;
			}
			case TokenKind2.Ref3d:
			case TokenKind2.Ref3dV:
			case TokenKind2.Ref3dA:
			{
				Area3DRef reference = (Area3DRef)token;
				// This case and the one after resolve through worksheet.ParentWorkbook rather than
				// the workbook argument, so the two are expected to be the same workbook.
				int supBookIndex = worksheet.ParentWorkbook.ExternSheets.GetSupBookIndex(reference.ExternSheetIndex);
				if (worksheet.ParentWorkbook.SupBooks[supBookIndex].Kind == NameKind.AddinFunction)
				{
					// The same row and column are taken on every sheet from the first to the last
					// sheet of the extern-sheet entry. Sheet numbers at or past Worksheets.Count
					// are skipped without error.
					for (int sheet = worksheet.ParentWorkbook.ExternSheets.GetFirstSheet(reference.ExternSheetIndex); sheet <= worksheet.ParentWorkbook.ExternSheets.GetLastSheet(reference.ExternSheetIndex); sheet++)
					{
						if (sheet < worksheet.ParentWorkbook.Worksheets.Count)
						{
							cells.Add(worksheet.ParentWorkbook.Worksheets[sheet][(int)reference.Row, (int)reference.Column]);
						}
					}
				}
				break;
			}
			case TokenKind2.Area3d:
			case TokenKind2.Area3dV:
			case TokenKind2.Area3dA:
			{
				MultiSheetRange range = (MultiSheetRange)token;
				int supBookIndex = workbook.ExternSheets.GetSupBookIndex(range.ExternSheetIndex);
				if (workbook.SupBooks[supBookIndex].Kind == NameKind.AddinFunction)
				{
					// The same row, column and cell rules as for plain areas apply, but on each
					// sheet in the extern-sheet entry's span.
					if (range.FirstRow == 0 && range.LastRow == 65535)
					{
						for (int sheet = workbook.ExternSheets.GetFirstSheet(range.ExternSheetIndex); sheet <= workbook.ExternSheets.GetLastSheet(range.ExternSheetIndex); sheet++)
						{
							for (int column = (int)range.FirstColumn; column <= range.LastColumn; column++)
							{
								if (sheet < workbook.Worksheets.Count)
								{
									columns.Add(workbook.Worksheets[sheet].Columns[column]);
								}
							}
						}
					}
					if (range.FirstColumn == 0 && range.LastColumn == 256)
					{
						for (int sheet = workbook.ExternSheets.GetFirstSheet(range.ExternSheetIndex); sheet <= workbook.ExternSheets.GetLastSheet(range.ExternSheetIndex); sheet++)
						{
							for (int row = (int)range.FirstRow; row <= range.LastRow; row++)
							{
								if (sheet < workbook.Worksheets.Count)
								{
									rows.Add(workbook.Worksheets[sheet].Rows[row]);
								}
							}
						}
					}
					if ((range.FirstRow != 0 || range.LastRow != 65535) && (range.FirstColumn != 0 || range.LastColumn != 256))
					{
						// The sheet span is stored with the range, so the expansion pass can
						// revisit every sheet. AddUnique keeps identical multi-sheet ranges from
						// expanding twice.
						SheetCellsRange sheetRange = new SheetCellsRange(workbook.ExternSheets.GetFirstSheet(range.ExternSheetIndex), workbook.ExternSheets.GetLastSheet(range.ExternSheetIndex), (int)range.FirstRow, (int)range.LastRow, (int)range.FirstColumn, (int)range.LastColumn);
						sheetRanges.AddUnique(sheetRange);
					}
				}
				break;
			}
			}
		}
		// Expansion pass: each stored range is walked row by row, column by column. For example,
		// rows 1–2 and columns 0–1 adds four cells.
		int rangeIndex = 0;
		while (rangeIndex < ranges.Count)
		{
			for (int row = ranges[rangeIndex].FirstRow; row <= ranges[rangeIndex].LastRow; row++)
			{
				for (int column = ranges[rangeIndex].FirstColumn; column <= ranges[rangeIndex].LastColumn; column++)
				{
					cells.Add(worksheet[row, column]);
				}
			}
			rangeIndex++;
		}
		// Multi-sheet ranges expand over sheet, row and column. The sheet-count check sits in the
		// innermost loop, so sheets past the end add nothing.
		int sheetRangeIndex = 0;
		while (sheetRangeIndex < sheetRanges.Count)
		{
			for (int sheet = sheetRanges[sheetRangeIndex].FirstSheet; sheet <= sheetRanges[sheetRangeIndex].LastSheet; sheet++)
			{
				for (int row = sheetRanges[sheetRangeIndex].Range.FirstRow; row <= sheetRanges[sheetRangeIndex].Range.LastRow; row++)
				{
					for (int column = sheetRanges[sheetRangeIndex].Range.FirstColumn; column <= sheetRanges[sheetRangeIndex].Range.LastColumn; column++)
					{
						if (sheet < worksheet.ParentWorkbook.Worksheets.Count)
						{
							cells.Add(worksheet.ParentWorkbook.Worksheets[sheet][row, column]);
						}
					}
				}
			}
			sheetRangeIndex++;
		}
	}

	/// <summary>
	/// Does the same collection as CollectTokenReferences, but decodes tokens straight from raw
	/// formula bytes. It also reads MemArea data, which is where this variant differs.
	/// </summary>
	public static void CollectRawTokenReferences(byte[] data, Workbook workbook, Worksheet worksheet, out CellSet cells, out IntList names, out RowSet rows, out ColumnSet columns)
	{
		cells = new CellSet();
		names = new IntList();
		rows = new RowSet();
		columns = new ColumnSet();
		// Layout: bytes 0–1 hold the token-stream length, tokens start at offset 2, and extra data
		// begins right after them. For example, a length of 7 puts the tokens in bytes 2–8 and the
		// extra data from byte 9.
		ushort position = 2;
		ushort end = (ushort)(BitConverter.ToUInt16(data, 0) + position);
		ushort extraPosition = end;
		CellsRangeList ranges = new CellsRangeList();
		ReferenceList sheetRanges = new ReferenceList();
		// position advances by each token's Size, so every token must report its full encoded
		// length. Otherwise the next Create call would start mid-token.
		while (position < end)
		{
			FormulaToken token = FormulaToken.Create(data, position);
			TokenClass tokenClass = token.ExtraInfo;
			if (tokenClass == TokenClass.Operand || tokenClass == TokenClass.Reference)
			{
				switch (token.Kind)
				{
				case TokenKind2.Name:
				case TokenKind2.NameV:
				case TokenKind2.NameA:
				{
					ushort nameIndex = ((NameToken2)token).NameIndex;
					if (nameIndex < workbook.Names.Count && workbook.Names[nameIndex].Tokens != null && names.IndexOf(nameIndex) < 0)
					{
						names.Add(nameIndex);
					}
					break;
				}
				case TokenKind2.Ref:
				case TokenKind2.RefV:
				case TokenKind2.RefA:
				{
					CellRefToken cellRef = (CellRefToken)token;
					cells.Add(worksheet[(int)cellRef.Row, (int)cellRef.Column]);
					break;
				}
				case TokenKind2.Area:
				case TokenKind2.AreaV:
				case TokenKind2.AreaA:
				{
					AbsoluteRangeReference range = (AbsoluteRangeReference)token;
					if (range.FirstRow == 0 && range.LastRow == 65535)
					{
						for (int column = (int)range.FirstColumn; column <= range.LastColumn; column++)
						{
							columns.Add(worksheet.Columns[column]);
						}
					}
					if (range.FirstColumn == 0 && range.LastColumn == 256)
					{
						for (int row = (int)range.FirstRow; row <= range.LastRow; row++)
						{
							rows.Add(worksheet.Rows[row]);
						}
					}
					if ((range.FirstRow != 0 || range.LastRow != 65535) && (range.FirstColumn != 0 || range.LastColumn != 256))
					{
						CellsRange cellsRange = new CellsRange((int)range.FirstRow, (int)range.LastRow, (int)range.FirstColumn, (int)range.LastColumn);
						ranges.AddUnique(cellsRange);
					}
					break;
				}
				case TokenKind2.MemArea:
				case TokenKind2.MemAreaV:
				case TokenKind2.MemAreaA:
				{
					// Each MemArea token owns a ByteSize-long block in the extra data. The block
					// is copied out and parsed recursively, and that call reads the block's first
					// two bytes as its own stream length. Start records where the block began.
					SharedFormulaToken sharedToken = (SharedFormulaToken)token;
					sharedToken.Start = extraPosition;
					ushort byteSize = sharedToken.ByteSize;
					byte[] value = new byte[(int)byteSize];
					Array.Copy(data, (int)extraPosition, value, 0, (int)byteSize);
					CellSet innerCells = GetReferencedCellsFromBytes(value, worksheet);
					// Only cells come back from the nested block. Names, rows and columns inside
					// it aren't gathered into the other outputs.
					cells.AddRange(innerCells);
					// Moving extraPosition on means the MemArea tokens consume their blocks in
					// order, one after another.
					extraPosition += byteSize;
					break;
				}
				case TokenKind2.NameX:
				case TokenKind2.NameXV:
				case TokenKind2.NameXA:
				{
					SupBookRecord supBook = workbook.SupBooks[workbook.ExternSheets.GetSupBookIndex(((SpanToken)token).FirstCell)];
					if (supBook.Kind == NameKind.AddinFunction)
					{
						ushort nameIndex = ((SpanToken)token).LastCell;
						if (nameIndex < workbook.Names.Count && workbook.Names[nameIndex].Tokens != null && names.IndexOf(nameIndex) < 0)
						{
							names.Add(nameIndex);
						}
					}
					break;
				}
				case TokenKind2.Ref3d:
				case TokenKind2.Ref3dV:
				case TokenKind2.Ref3dA:
				{
					Area3DRef reference = (Area3DRef)token;
					int supBookIndex = worksheet.ParentWorkbook.ExternSheets.GetSupBookIndex(reference.ExternSheetIndex);
					if (worksheet.ParentWorkbook.SupBooks[supBookIndex].Kind == NameKind.AddinFunction)
					{
						for (int sheet = worksheet.ParentWorkbook.ExternSheets.GetFirstSheet(reference.ExternSheetIndex); sheet <= worksheet.ParentWorkbook.ExternSheets.GetLastSheet(reference.ExternSheetIndex); sheet++)
						{
							if (sheet < worksheet.ParentWorkbook.Worksheets.Count)
							{
								cells.Add(worksheet.ParentWorkbook.Worksheets[sheet][(int)reference.Row, (int)reference.Column]);
							}
						}
					}
					break;
				}
				case TokenKind2.Area3d:
				case TokenKind2.Area3dV:
				case TokenKind2.Area3dA:
				{
					MultiSheetRange range = (MultiSheetRange)token;
					int supBookIndex = workbook.ExternSheets.GetSupBookIndex(range.ExternSheetIndex);
					if (workbook.SupBooks[supBookIndex].Kind == NameKind.AddinFunction)
					{
						if (range.FirstRow == 0 && range.LastRow == 65535)
						{
							for (int sheet = workbook.ExternSheets.GetFirstSheet(range.ExternSheetIndex); sheet <= workbook.ExternSheets.GetLastSheet(range.ExternSheetIndex); sheet++)
							{
								for (int column = (int)range.FirstColumn; column <= range.LastColumn; column++)
								{
									if (sheet < workbook.Worksheets.Count)
									{
										columns.Add(workbook.Worksheets[sheet].Columns[column]);
									}
								}
							}
						}
						if (range.FirstColumn == 0 && range.LastColumn == 256)
						{
							for (int sheet = workbook.ExternSheets.GetFirstSheet(range.ExternSheetIndex); sheet <= workbook.ExternSheets.GetLastSheet(range.ExternSheetIndex); sheet++)
							{
								for (int row = (int)range.FirstRow; row <= range.LastRow; row++)
								{
									if (sheet < workbook.Worksheets.Count)
									{
										rows.Add(workbook.Worksheets[sheet].Rows[row]);
									}
								}
							}
						}
						if ((range.FirstRow != 0 || range.LastRow != 65535) && (range.FirstColumn != 0 || range.LastColumn != 256))
						{
							SheetCellsRange sheetRange = new SheetCellsRange(workbook.ExternSheets.GetFirstSheet(range.ExternSheetIndex), workbook.ExternSheets.GetLastSheet(range.ExternSheetIndex), (int)range.FirstRow, (int)range.LastRow, (int)range.FirstColumn, (int)range.LastColumn);
							sheetRanges.AddUnique(sheetRange);
						}
					}
					break;
				}
				}
			}
			// This runs for skipped token classes too, so every token is stepped over whether or
			// not it was examined.
			position += token.Size;
		}
		int rangeIndex = 0;
		while (rangeIndex < ranges.Count)
		{
			for (int row = ranges[rangeIndex].FirstRow; row <= ranges[rangeIndex].LastRow; row++)
			{
				for (int column = ranges[rangeIndex].FirstColumn; column <= ranges[rangeIndex].LastColumn; column++)
				{
					cells.Add(worksheet[row, column]);
				}
			}
			rangeIndex++;
		}
		int sheetRangeIndex = 0;
		while (sheetRangeIndex < sheetRanges.Count)
		{
			for (int sheet = sheetRanges[sheetRangeIndex].FirstSheet; sheet <= sheetRanges[sheetRangeIndex].LastSheet; sheet++)
			{
				for (int row = sheetRanges[sheetRangeIndex].Range.FirstRow; row <= sheetRanges[sheetRangeIndex].Range.LastRow; row++)
				{
					for (int column = sheetRanges[sheetRangeIndex].Range.FirstColumn; column <= sheetRanges[sheetRangeIndex].Range.LastColumn; column++)
					{
						if (sheet < worksheet.ParentWorkbook.Worksheets.Count)
						{
							cells.Add(worksheet.ParentWorkbook.Worksheets[sheet][row, column]);
						}
					}
				}
			}
			sheetRangeIndex++;
		}
	}

	/// <summary>
	/// Returns cells only. Areas are expanded straight into the set as they are met, and areas
	/// matching the row or column span patterns are left out instead of being recorded. Names and
	/// MemArea tokens add nothing.
	/// </summary>
	public static CellSet GetReferencedCells(TokenList tokens, Worksheet worksheet)
	{
		CellSet cells = new CellSet();
		for (int i = 0; i < tokens.Count; i++)
		{
			FormulaToken token = tokens[i];
			TokenClass tokenClass = token.ExtraInfo;
			if (tokenClass != TokenClass.Operand && tokenClass != TokenClass.Reference)
			{
				continue;
			}
			switch (token.Kind)
			{
			case TokenKind2.Ref:
			case TokenKind2.RefV:
			case TokenKind2.RefA:
			{
				CellRefToken cellRef = (CellRefToken)token;
				cells.Add(worksheet[(int)cellRef.Row, (int)cellRef.Column]);
				break;
			}
			case TokenKind2.Area:
			case TokenKind2.AreaV:
			case TokenKind2.AreaA:
			{
				AbsoluteRangeReference range = (AbsoluteRangeReference)token;
				// An area is expanded only when it spans neither rows 0–65535 nor columns 0–256.
				if ((range.FirstRow != 0 || range.LastRow != 65535) && (range.FirstColumn != 0 || range.LastColumn != 256))
				{
					for (int row = (int)range.FirstRow; row <= range.LastRow; row++)
					{
						for (int column = (int)range.FirstColumn; column <= range.LastColumn; column++)
						{
							cells.Add(worksheet[row, column]);
						}
					}
				}
				break;
			}
			case TokenKind2.MemArea:
			case TokenKind2.MemAreaV:
			case TokenKind2.MemAreaA:
			{
				break;
			}
			case TokenKind2.Ref3d:
			case TokenKind2.Ref3dV:
			case TokenKind2.Ref3dA:
			{
				Area3DRef reference = (Area3DRef)token;
				int supBookIndex = worksheet.ParentWorkbook.ExternSheets.GetSupBookIndex(reference.ExternSheetIndex);
				if (worksheet.ParentWorkbook.SupBooks[supBookIndex].Kind == NameKind.AddinFunction)
				{
					for (int sheet = worksheet.ParentWorkbook.ExternSheets.GetFirstSheet(reference.ExternSheetIndex); sheet <= worksheet.ParentWorkbook.ExternSheets.GetLastSheet(reference.ExternSheetIndex); sheet++)
					{
						if (sheet < worksheet.ParentWorkbook.Worksheets.Count)
						{
							cells.Add(worksheet.ParentWorkbook.Worksheets[sheet][(int)reference.Row, (int)reference.Column]);
						}
					}
				}
				break;
			}
			case TokenKind2.Area3d:
			case TokenKind2.Area3dV:
			case TokenKind2.Area3dA:
			{
				MultiSheetRange range = (MultiSheetRange)token;
				// A multi-sheet area matching either span pattern is dropped before its supporting
				// book is looked up.
				if ((range.FirstRow == 0 && range.LastRow == 65535) || (range.FirstColumn == 0 && range.LastColumn == 256))
				{
					break;
				}
				int supBookIndex = worksheet.ParentWorkbook.ExternSheets.GetSupBookIndex(range.ExternSheetIndex);
				// Besides the AddinFunction check, ranges whose rows span 0–1048575 or whose
				// columns span 0–255 are also left unexpanded.
				if (worksheet.ParentWorkbook.SupBooks[supBookIndex].Kind == NameKind.AddinFunction && (range.FirstRow != 0 || range.LastRow != 1048575) && (range.FirstColumn != 0 || range.LastColumn != 255))
				{
					for (int sheet = worksheet.ParentWorkbook.ExternSheets.GetFirstSheet(range.ExternSheetIndex); sheet <= worksheet.ParentWorkbook.ExternSheets.GetLastSheet(range.ExternSheetIndex); sheet++)
					{
						for (int row = (int)range.FirstRow; row <= range.LastRow; row++)
						{
							for (int column = (int)range.FirstColumn; column <= range.LastColumn; column++)
							{
								if (sheet < worksheet.ParentWorkbook.Worksheets.Count)
								{
									cells.Add(worksheet.ParentWorkbook.Worksheets[sheet][row, column]);
								}
							}
						}
					}
				}
				break;
			}
			}
		}
		return cells;
	}

	/// <summary>
	/// Byte-buffer counterpart of GetReferencedCells, using the same length-prefixed layout.
	/// MemArea tokens recurse into their extra-data blocks, and the nested results are merged into
	/// the same set.
	/// </summary>
	public static CellSet GetReferencedCellsFromBytes(byte[] data, Worksheet worksheet)
	{
		CellSet cells = new CellSet();
		ushort position = 2;
		ushort end = (ushort)(BitConverter.ToUInt16(data, 0) + position);
		ushort extraPosition = end;
		while (position < end)
		{
			FormulaToken token = FormulaToken.Create(data, position);
			TokenClass tokenClass = token.ExtraInfo;
			if (tokenClass == TokenClass.Operand || tokenClass == TokenClass.Reference)
			{
				switch (token.Kind)
				{
				case TokenKind2.Ref:
				case TokenKind2.RefV:
				case TokenKind2.RefA:
				{
					CellRefToken cellRef = (CellRefToken)token;
					cells.Add(worksheet[(int)cellRef.Row, (int)cellRef.Column]);
					break;
				}
				case TokenKind2.Area:
				case TokenKind2.AreaV:
				case TokenKind2.AreaA:
				{
					AbsoluteRangeReference range = (AbsoluteRangeReference)token;
					if ((range.FirstRow != 0 || range.LastRow != 65535) && (range.FirstColumn != 0 || range.LastColumn != 256))
					{
						for (int row = (int)range.FirstRow; row <= range.LastRow; row++)
						{
							for (int column = (int)range.FirstColumn; column <= range.LastColumn; column++)
							{
								cells.Add(worksheet[row, column]);
							}
						}
					}
					break;
				}
				case TokenKind2.MemArea:
				case TokenKind2.MemAreaV:
				case TokenKind2.MemAreaA:
				{
					SharedFormulaToken sharedToken = (SharedFormulaToken)token;
					sharedToken.Start = extraPosition;
					ushort byteSize = sharedToken.ByteSize;
					byte[] value = new byte[(int)byteSize];
					Array.Copy(data, (int)extraPosition, value, 0, (int)byteSize);
					// The recursion ends once a block holds no further MemArea tokens. Each level
					// reads its own prefix and extra area.
					CellSet innerCells = GetReferencedCellsFromBytes(value, worksheet);
					cells.AddRange(innerCells);
					extraPosition += byteSize;
					break;
				}
				case TokenKind2.Ref3d:
				case TokenKind2.Ref3dV:
				case TokenKind2.Ref3dA:
				{
					Area3DRef reference = (Area3DRef)token;
					int supBookIndex = worksheet.ParentWorkbook.ExternSheets.GetSupBookIndex(reference.ExternSheetIndex);
					if (worksheet.ParentWorkbook.SupBooks[supBookIndex].Kind == NameKind.AddinFunction)
					{
						for (int sheet = worksheet.ParentWorkbook.ExternSheets.GetFirstSheet(reference.ExternSheetIndex); sheet <= worksheet.ParentWorkbook.ExternSheets.GetLastSheet(reference.ExternSheetIndex); sheet++)
						{
							if (sheet < worksheet.ParentWorkbook.Worksheets.Count)
							{
								cells.Add(worksheet.ParentWorkbook.Worksheets[sheet][(int)reference.Row, (int)reference.Column]);
							}
						}
					}
					break;
				}
				case TokenKind2.Area3d:
				case TokenKind2.Area3dV:
				case TokenKind2.Area3dA:
				{
					MultiSheetRange range = (MultiSheetRange)token;
					if ((range.FirstRow == 0 && range.LastRow == 65535) || (range.FirstColumn == 0 && range.LastColumn == 256))
					{
						break;
					}
					int supBookIndex = worksheet.ParentWorkbook.ExternSheets.GetSupBookIndex(range.ExternSheetIndex);
					if (worksheet.ParentWorkbook.SupBooks[supBookIndex].Kind == NameKind.AddinFunction)
					{
						for (int sheet = worksheet.ParentWorkbook.ExternSheets.GetFirstSheet(range.ExternSheetIndex); sheet <= worksheet.ParentWorkbook.ExternSheets.GetLastSheet(range.ExternSheetIndex); sheet++)
						{
							for (int row = (int)range.FirstRow; row <= range.LastRow; row++)
							{
								for (int column = (int)range.FirstColumn; column <= range.LastColumn; column++)
								{
									if (sheet < worksheet.ParentWorkbook.Worksheets.Count)
									{
										cells.Add(worksheet.ParentWorkbook.Worksheets[sheet][row, column]);
									}
								}
							}
						}
					}
					break;
				}
				}
			}
			position += token.Size;
		}
		return cells;
	}

	/// <summary>
	/// Returns one plus the sheet index that every AddinFunction-kind 3D reference points at. It
	/// returns 0 if such a reference spans several sheets or disagrees with an earlier one, and
	/// also when there are none at all (−1 + 1). For example, two references to sheet 2 give 3,
	/// while references to sheets 2 and 4 give 0.
	/// </summary>
	public static uint GetSingleSheetIndex(TokenList tokens, Workbook workbook)
	{
		int sheetIndex = -1;
		for (int i = 0; i < tokens.Length; i++)
		{
			FormulaToken token = tokens[i];
			TokenClass tokenClass = token.ExtraInfo;
			if (tokenClass != TokenClass.Operand && tokenClass != TokenClass.Reference)
			{
				continue;
			}
			switch (token.Kind)
			{
			case TokenKind2.Ref3d:
			case TokenKind2.Ref3dV:
			case TokenKind2.Ref3dA:
			{
				Area3DRef reference = (Area3DRef)token;
				int supBookIndex = workbook.ExternSheets.GetSupBookIndex(reference.ExternSheetIndex);
				if (workbook.SupBooks[supBookIndex].Kind == NameKind.AddinFunction)
				{
					// The first matching reference fixes sheetIndex. Later ones must name the same
					// single sheet, or the method returns 0 at once.
					if (workbook.ExternSheets.GetFirstSheet(reference.ExternSheetIndex) == workbook.ExternSheets.GetLastSheet(reference.ExternSheetIndex) && (sheetIndex == -1 || sheetIndex == workbook.ExternSheets.GetFirstSheet(reference.ExternSheetIndex)))
					{
						sheetIndex = workbook.ExternSheets.GetFirstSheet(reference.ExternSheetIndex);
						// This break leaves the switch, not the loop, so scanning goes on to the
						// next token.
						break;
					}
					return 0u;
				}
				break;
			}
			case TokenKind2.Area3d:
			case TokenKind2.Area3dV:
			case TokenKind2.Area3dA:
			{
				MultiSheetRange range = (MultiSheetRange)token;
				int supBookIndex = workbook.ExternSheets.GetSupBookIndex(range.ExternSheetIndex);
				if (workbook.SupBooks[supBookIndex].Kind == NameKind.AddinFunction)
				{
					if (workbook.ExternSheets.GetFirstSheet(range.ExternSheetIndex) == workbook.ExternSheets.GetLastSheet(range.ExternSheetIndex) && (sheetIndex == -1 || sheetIndex == workbook.ExternSheets.GetFirstSheet(range.ExternSheetIndex)))
					{
						sheetIndex = workbook.ExternSheets.GetFirstSheet(range.ExternSheetIndex);
						break;
					}
					return 0u;
				}
				break;
			}
			}
		}
		return (uint)(sheetIndex + 1);
	}

	/// <summary>
	/// Byte-buffer counterpart of GetSingleSheetIndex, with the same result rules. Only the main
	/// token stream is scanned, and MemArea extra data isn't read.
	/// </summary>
	public static uint GetSingleSheetIndexFromBytes(byte[] data, Workbook workbook)
	{
		ushort position = 2;
		ushort end = (ushort)(BitConverter.ToUInt16(data, 0) + position);
		int sheetIndex = -1;
		while (position < end)
		{
			FormulaToken token = FormulaToken.Create(data, position);
			TokenClass tokenClass = token.ExtraInfo;
			if (tokenClass == TokenClass.Operand || tokenClass == TokenClass.Reference)
			{
				switch (token.Kind)
				{
				case TokenKind2.Ref3d:
				case TokenKind2.Ref3dV:
				case TokenKind2.Ref3dA:
				{
					Area3DRef reference = (Area3DRef)token;
					int supBookIndex = workbook.ExternSheets.GetSupBookIndex(reference.ExternSheetIndex);
					if (workbook.SupBooks[supBookIndex].Kind == NameKind.AddinFunction)
					{
						if (workbook.ExternSheets.GetFirstSheet(reference.ExternSheetIndex) == workbook.ExternSheets.GetLastSheet(reference.ExternSheetIndex) && (sheetIndex == -1 || sheetIndex == workbook.ExternSheets.GetFirstSheet(reference.ExternSheetIndex)))
						{
							sheetIndex = workbook.ExternSheets.GetFirstSheet(reference.ExternSheetIndex);
							break;
						}
						return 0u;
					}
					break;
				}
				case TokenKind2.Area3d:
				case TokenKind2.Area3dV:
				case TokenKind2.Area3dA:
				{
					MultiSheetRange range = (MultiSheetRange)token;
					int supBookIndex = workbook.ExternSheets.GetSupBookIndex(range.ExternSheetIndex);
					if (workbook.SupBooks[supBookIndex].Kind == NameKind.AddinFunction)
					{
						if (workbook.ExternSheets.GetFirstSheet(range.ExternSheetIndex) == workbook.ExternSheets.GetLastSheet(range.ExternSheetIndex) && (sheetIndex == -1 || sheetIndex == workbook.ExternSheets.GetFirstSheet(range.ExternSheetIndex)))
						{
							sheetIndex = workbook.ExternSheets.GetFirstSheet(range.ExternSheetIndex);
							break;
						}
						return 0u;
					}
					break;
				}
				}
			}
			// Advancing by Size keeps decoding aligned even for tokens that no case handles.
			position += token.Size;
		}
		return (uint)(sheetIndex + 1);
	}

	/// <summary>
	/// Reads the value behind a 3D cell reference. With an AddinFunction-kind supporting book, the
	/// value comes from the first sheet of the extern-sheet entry. With a VbaFunction-kind book,
	/// the token's own GetValue is returned. Any other kind, or an IndexOutOfRangeException on the
	/// way, gives null.
	/// </summary>
	internal static object ResolveSheetCellValue(Area3DRef reference, Cell cell)
	{
		try
		{
			ushort externSheetIndex = reference.ExternSheetIndex;
			int supBookIndex = cell.ParentWorksheet.ParentWorkbook.ExternSheets.GetSupBookIndex(externSheetIndex);
			if (cell.ParentWorksheet.ParentWorkbook.SupBooks[supBookIndex].Kind == NameKind.AddinFunction)
			{
				return cell.ParentWorksheet.ParentWorkbook.Worksheets[cell.ParentWorksheet.ParentWorkbook.ExternSheets.GetFirstSheet(externSheetIndex)][(int)reference.Row, (int)reference.Column].Value;
			}
			if (cell.ParentWorksheet.ParentWorkbook.SupBooks[supBookIndex].Kind == NameKind.VbaFunction)
			{
				return reference.GetValue();
			}
		}
		catch (IndexOutOfRangeException)
		{
			return null;
		}
		return null;
	}

	/// <summary>
	/// The stack argument isn't used; the result is whatever the operator's Evaluate returns for
	/// both operands and the cell.
	/// </summary>
	internal static object InvokeFunction(OperatorToken function, Stack stack, object left, object right, Cell cell)
	{
		return function.Evaluate(left, right, cell);
	}

	/// <summary>
	/// Evaluates a formula for a cell and reduces the result to a single value. Null becomes 0.
	/// Arrays and ranges are cut down to one element, either by shared-formula offset or by
	/// matching the cell's row or column. Cell references are read.
	/// </summary>
	public static object EvaluateFormula(TokenList tokens, Cell cell)
	{
		bool isShared = false;
		int rowOffset = 0;
		int columnOffset = 0;
		TokenList formulaTokens;
		// A leading ReferenceToken is taken as a pointer to a shared formula, keyed by
		// "FirstIndex,SecondIndex" in the sheet's SharedFormulas. An unknown key returns null
		// before any evaluation.
		if (tokens[0] is ReferenceToken && (cell.Flags & 8) != 1)
		{
			ReferenceToken reference = (ReferenceToken)tokens[0];
			uint firstIndex = reference.FirstIndex;
			uint secondIndex = reference.SecondIndex;
			if (!cell.ParentWorksheet.SharedFormulas.Contains(firstIndex.ToString() + "," + secondIndex.ToString()))
			{
				return null;
			}
			formulaTokens = ParseTokens(cell.ParentWorksheet.SharedFormulas[firstIndex.ToString() + "," + secondIndex.ToString()].Data, cell.ParentWorksheet.ParentWorkbook, null);
			// Offsets measure how far this cell lies from the shared formula's anchor. For
			// example, an anchor of 4,2 evaluated at row 6, column 3 gives offsets 2 and 1, which
			// later pick the matching element.
			rowOffset = (int)(cell.RowIndex - firstIndex);
			columnOffset = (int)(cell.ColIndex - secondIndex);
			isShared = true;
		}
		else
		{
			formulaTokens = tokens;
		}
		object result;
		try
		{
			result = EvaluateTokens(formulaTokens, cell);
		}
		catch (Exception ex)
		{
			// When the alrs handler is set, it receives the cell and the exception, and the cell's
			// current Value is returned in place of a result. Without a handler the exception
			// propagates unchanged.
			if (alrs != null)
			{
				alrs(cell, new ExceptionEventArgs(ex));
				return cell.Value;
			}
			throw;
		}
		if (result == null)
		{
			return 0;
		}
		// For a shared formula the array element at the cell's offset is taken; otherwise the
		// top-left element [0, 0] is returned.
		if (result is ArrayValue)
		{
			if (isShared)
			{
				return (((ArrayValue)result).GetValue() as object[,])[rowOffset, columnOffset];
			}
			return (((ArrayValue)result).GetValue() as object[,])[0, 0];
		}
		if (result is AbsoluteRangeReference)
		{
			AbsoluteRangeReference range = (AbsoluteRangeReference)result;
			if (isShared)
			{
				// For a shared formula the value is read from range.Values at the range start plus
				// the cell's offsets.
				return range.Values[(int)(range.FirstRow + rowOffset), (int)(range.FirstColumn + columnOffset)];
			}
			CellAddress address = cell.GetAddress();
			// A single-column range yields the value in the formula cell's own row, if that row
			// lies inside it. For example, column 3 over rows 1–10 read from row 5 returns the
			// value at row 5, column 3.
			if (range.LastColumn - range.FirstColumn == 0 && address.Row >= range.FirstRow && address.Row <= range.LastRow)
			{
				return cell.ParentWorksheet[address.Row, (int)range.FirstColumn].Value;
			}
			// A single-row range likewise uses the formula cell's column when it falls inside the
			// range.
			if (range.LastRow - range.FirstRow == 0 && address.Column >= range.FirstColumn && address.Column <= range.LastColumn)
			{
				return cell.ParentWorksheet[(int)range.FirstRow, address.Column].Value;
			}
			// A range that matches neither single-row nor single-column placement evaluates to a
			// #VALUE error.
			return FORMULAERROR.VALUE;
		}
		if (result is MultiSheetRange)
		{
			MultiSheetRange range = (MultiSheetRange)result;
			int supBookIndex = cell.ParentWorksheet.ParentWorkbook.ExternSheets.GetSupBookIndex(range.ExternSheetIndex);
			if (cell.ParentWorksheet.ParentWorkbook.SupBooks[supBookIndex].Kind == NameKind.AddinFunction)
			{
				// Only the first sheet of the extern-sheet entry is used, even when the entry
				// spans several sheets.
				Worksheet worksheet = cell.ParentWorksheet.ParentWorkbook.Worksheets[cell.ParentWorksheet.ParentWorkbook.ExternSheets.GetFirstSheet(range.ExternSheetIndex)];
				if (isShared)
				{
					return worksheet[(int)(range.FirstRow + rowOffset), (int)(range.FirstColumn + columnOffset)];
				}
				CellAddress address = cell.GetAddress();
				if (range.LastColumn - range.FirstColumn == 0 && address.Row >= range.FirstRow && address.Row <= range.LastRow)
				{
					return worksheet[address.Row, (int)range.FirstColumn].Value;
				}
				if (range.LastRow - range.FirstRow == 0 && address.Column >= range.FirstColumn && address.Column <= range.LastColumn)
				{
					return worksheet[(int)range.FirstRow, address.Column].Value;
				}
				return FORMULAERROR.VALUE;
			}
			// For a VbaFunction-kind book, the file at WorkbookPath is loaded into a new
			// Spreadsheet on every evaluation. The parent's registration settings are copied to it
			// beforehand, and the same placement rules are then applied to the loaded sheet.
			if (cell.ParentWorksheet.ParentWorkbook.SupBooks[supBookIndex].Kind == NameKind.VbaFunction)
			{
				SupBookRecord supBook = cell.ParentWorksheet.ParentWorkbook.SupBooks[supBookIndex];
				Spreadsheet spreadsheet = new Spreadsheet();
				spreadsheet.RegistrationName = cell.ParentWorksheet.ParentWorkbook.ParentSpreadsheet.RegistrationName;
				spreadsheet.RegistrationKey = cell.ParentWorksheet.ParentWorkbook.ParentSpreadsheet.RegistrationKey;
				spreadsheet.LoadFromFile(supBook.WorkbookPath);
				Workbook externalWorkbook = spreadsheet.InnerWorkbook;
				// The sheet number comes from this workbook's extern-sheet table but is used as an
				// index into the loaded workbook's Worksheets.
				Worksheet externalWorksheet = externalWorkbook.Worksheets[cell.ParentWorksheet.ParentWorkbook.ExternSheets.GetFirstSheet(range.ExternSheetIndex)];
				if (isShared)
				{
					return externalWorksheet[(int)(range.FirstRow + rowOffset), (int)(range.FirstColumn + columnOffset)];
				}
				CellAddress address = cell.GetAddress();
				if (range.LastColumn - range.FirstColumn == 0 && address.Row >= range.FirstRow && address.Row <= range.LastRow)
				{
					return externalWorksheet[address.Row, (int)range.FirstColumn].Value;
				}
				if (range.LastRow - range.FirstRow == 0 && address.Column >= range.FirstColumn && address.Column <= range.LastColumn)
				{
					return externalWorksheet[(int)range.FirstRow, address.Column].Value;
				}
				return FORMULAERROR.VALUE;
			}
			// Any other supporting-book kind returns the range token itself, unresolved.
			return result;
		}
		if (result is CellRefToken)
		{
			CellRefToken cellRef = (CellRefToken)result;
			// A plain cell reference is read from the formula cell's own sheet, and an empty cell
			// counts as 0.
			object cellValue = cell.ParentWorksheet[(int)cellRef.Row, (int)cellRef.Column].Value;
			if (cellValue == null)
			{
				return 0;
			}
			return cellValue;
		}
		if (result is Area3DRef)
		{
			Area3DRef reference = (Area3DRef)result;
			// ResolveSheetCellValue returns null for failed lookups and unhandled book kinds, and
			// those cases become 0 here.
			object referenceValue = ResolveSheetCellValue(reference, cell);
			if (referenceValue == null)
			{
				return 0;
			}
			return referenceValue;
		}
		if (result is OperandToken)
		{
			// Remaining operand tokens give their literal value; anything else is returned as
			// evaluated.
			return ((OperandToken)result).GetValue();
		}
		return result;
	}
}
