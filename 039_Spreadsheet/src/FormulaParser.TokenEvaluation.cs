internal partial class FormulaParser
{
	/// <summary>
	/// Evaluates a cell's formula bytes and reduces the result to one value. EvaluateFormula does
	/// the work, and the result type picks how it is turned into a plain value. If evaluation
	/// throws and the alrs handler is set, the exception goes to that handler and the cell's
	/// current Value is returned; without a handler, the exception propagates.
	/// </summary>
	public static object ResolveReference(byte[] formulaData, Bytescout.Spreadsheet.Cell cell)
	{
		// The token that decides the path is read from byte offset 2 of formulaData.
		ushort position = 2;
		bool hasOffset = false;
		int rowOffset = 0;
		int columnOffset = 0;
		byte[] data;
		// When the byte at offset 2 is 1, the bytes are read as a ReferenceToken whose two indexes
		// name an anchor position. The formula actually evaluated is the one stored in the
		// worksheet's ahfi under a key built from those two indexes. Any other byte means the
		// cell's own bytes are evaluated.
		if (formulaData[position] == 1 && !((cell.atiy & 8) == 1))
		{
			ReferenceToken reference = (ReferenceToken)FormulaToken.Create(formulaData, position);
			uint firstIndex = reference.FirstIndex;
			uint secondIndex = reference.SecondIndex;
			// With no entry under the key, null is returned rather than 0, so a missing stored
			// formula is told apart from an empty result.
			if (!cell.worksheet.ahfi.allt(firstIndex + StringTable3.GetString("", 57874) + secondIndex))
			{
				return null;
			}
			data = cell.worksheet.ahfi[firstIndex + StringTable3.GetString("", 57874) + secondIndex].auev;
			// The offsets give the cell's distance from the anchor. For example, a cell at row 7,
			// column 3 with FirstIndex 5 and SecondIndex 2 gets rowOffset 2 and columnOffset 1,
			// which later pick the matching element of an array or range result.
			rowOffset = (int)(cell.RowIndex - firstIndex);
			columnOffset = (int)(cell.ColIndex - secondIndex);
			hasOffset = true;
		}
		else
		{
			data = formulaData;
		}
		object result;
		try
		{
			result = EvaluateFormula(data, cell);
		}
		catch (System.Exception exception)
		{
			if (alrs != null)
			{
				alrs(cell, new Bytescout.Spreadsheet.ExceptionEventArgs(exception));
				return cell.Value;
			}
			throw;
		}
		// An empty result counts as 0, like the cell-reference branches below.
		if (result == null)
		{
			return 0;
		}
		// An array result gives one element: the one at the cell's offset for a shared anchor,
		// otherwise the top-left element.
		if (result is ArrayValue)
		{
			if (hasOffset)
			{
				return (((ArrayValue)result).GetValue() as object[,])[rowOffset, columnOffset];
			}
			return (((ArrayValue)result).GetValue() as object[,])[0, 0];
		}
		if (result is AbsoluteRangeReference)
		{
			AbsoluteRangeReference range = (AbsoluteRangeReference)result;
			// For a shared anchor, the range is shifted by the same offsets, and the worksheet
			// indexer result is returned as it is.
			if (hasOffset)
			{
				return range.Sheet[(int)(range.FirstRow + rowOffset), (int)(range.FirstColumn + columnOffset)];
			}
			Bytescout.Spreadsheet.BaseClasses.CellAddress address = cell.GetAddress();
			// Without an anchor this is implicit intersection. A one-column range whose rows
			// include the cell's row gives the value in that row, and a one-row range gives the
			// value in the cell's column. For example, a one-column range over rows 2 to 10 and a
			// cell in row 5 give that column's row-5 value. Any other shape gives #VALUE.
			if (range.LastColumn - range.FirstColumn == 0u && address.Row >= range.FirstRow && address.Row <= range.LastRow)
			{
				return cell.worksheet[(int)address.Row, (int)range.FirstColumn].Value;
			}
			if (range.LastRow - range.FirstRow == 0u && address.Column >= range.FirstColumn && address.Column <= range.LastColumn)
			{
				return cell.worksheet[(int)range.FirstRow, (int)address.Column].Value;
			}
			return Bytescout.Spreadsheet.Constants.FORMULAERROR.VALUE;
		}
		if (result is MultiSheetRange)
		{
			MultiSheetRange multiRange = (MultiSheetRange)result;
			// ajaq turns the range's SheetIndex into an index into externalSheets, and ajar turns
			// it into a worksheet index. The kind of the selected entry decides whether the sheet
			// is in this workbook or in another file.
			int supBookIndex = cell.worksheet.parentWorkbook.referenceTable.ajaq(multiRange.SheetIndex);
			if (cell.worksheet.parentWorkbook.externalSheets[supBookIndex].Kind == NameKind.Internal)
			{
				Bytescout.Spreadsheet.Worksheet worksheet = cell.worksheet.parentWorkbook.Worksheets[cell.worksheet.parentWorkbook.referenceTable.ajar(multiRange.SheetIndex)];
				if (hasOffset)
				{
					return worksheet[(int)(multiRange.FirstRow + rowOffset), (int)(multiRange.FirstColumn + columnOffset)];
				}
				Bytescout.Spreadsheet.BaseClasses.CellAddress address2 = cell.GetAddress();
				if (multiRange.LastColumn - multiRange.FirstColumn == 0u && address2.Row >= multiRange.FirstRow && address2.Row <= multiRange.LastRow)
				{
					return worksheet[address2.Row, (int)multiRange.FirstColumn].Value;
				}
				if (multiRange.LastRow - multiRange.FirstRow == 0u && address2.Column >= multiRange.FirstColumn && address2.Column <= multiRange.LastColumn)
				{
					return worksheet[(int)multiRange.FirstRow, address2.Column].Value;
				}
				return Bytescout.Spreadsheet.Constants.FORMULAERROR.VALUE;
			}
			// For an external book, the file at WorkbookPath is loaded into a new Spreadsheet
			// carrying this workbook's registration values, each time this branch runs. The same
			// offset and intersection rules then apply to the loaded sheet.
			if (cell.worksheet.parentWorkbook.externalSheets[supBookIndex].Kind == NameKind.External)
			{
				SupBookRecord supBook = cell.worksheet.parentWorkbook.externalSheets[supBookIndex];
				Bytescout.Spreadsheet.Spreadsheet spreadsheet = new Bytescout.Spreadsheet.Spreadsheet();
				spreadsheet.RegistrationName = cell.worksheet.parentWorkbook.ahcg.RegistrationName;
				spreadsheet.RegistrationKey = cell.worksheet.parentWorkbook.ahcg.RegistrationKey;
				spreadsheet.LoadFromFile(supBook.WorkbookPath);
				Bytescout.Spreadsheet.Workbook workbook = spreadsheet.agzo;
				Bytescout.Spreadsheet.Worksheet worksheet2 = workbook.Worksheets[cell.worksheet.parentWorkbook.referenceTable.ajar(multiRange.SheetIndex)];
				if (hasOffset)
				{
					return worksheet2[(int)(multiRange.FirstRow + rowOffset), (int)(multiRange.FirstColumn + columnOffset)];
				}
				Bytescout.Spreadsheet.BaseClasses.CellAddress address3 = cell.GetAddress();
				if (multiRange.LastColumn - multiRange.FirstColumn == 0u && address3.Row >= multiRange.FirstRow && address3.Row <= multiRange.LastRow)
				{
					return worksheet2[address3.Row, (int)multiRange.FirstColumn].Value;
				}
				if (multiRange.LastRow - multiRange.FirstRow == 0u && address3.Column >= multiRange.FirstColumn && address3.Column <= multiRange.LastColumn)
				{
					return worksheet2[(int)multiRange.FirstRow, address3.Column].Value;
				}
				return Bytescout.Spreadsheet.Constants.FORMULAERROR.VALUE;
			}
			// Entries of any other kind leave the range unresolved and return it as it is.
			return result;
		}
		if (result is CellRefToken)
		{
			// A plain cell reference is re-read from the current worksheet, so the value is the
			// one current after evaluation, not one cached earlier.
			result = cell.worksheet[(int)((CellRefToken)result).Row, (int)((CellRefToken)result).Column].Value;
			if (result == null)
			{
				return 0;
			}
			return result;
		}
		if (result is Area3DRef)
		{
			result = ResolveSheetCellValue((Area3DRef)result, cell);
			if (result == null)
			{
				return 0;
			}
			return result;
		}
		// Any remaining operand token is unwrapped to its value, while non-token results pass
		// through as they are.
		if (result is OperandToken)
		{
			return ((OperandToken)result).GetValue();
		}
		return result;
	}

	/// <summary>
	/// Runs a token list as a postfix program over one stack. Constants and operands push items,
	/// operators and functions pop their arguments and push a result, and control tokens can move
	/// the index forward to skip tokens. The value is the top item after the last token. Some cases
	/// return an error constant at once, dropping whatever is on the stack. Defined names recurse
	/// into this method with the same cell.
	/// </summary>
	public static object EvaluateTokens(TokenList tokens, Bytescout.Spreadsheet.Cell cell)
	{
		System.Collections.Stack stack = new System.Collections.Stack();
		for (int index = 0; index < tokens.auvt; index++)
		{
			FormulaToken token = tokens[index];
			TokenClass tokenClass = token.ExtraInfo;
			switch (tokenClass)
			{
			// Constants are pushed as token objects, not raw values; later consumers unwrap them,
			// as ResolveReference does with OperandToken.
			case TokenClass.Constant:
				switch (token.alux)
				{
				case TokenKind2.Array:
				case TokenKind2.ArrayV:
				case TokenKind2.ArrayA:
				{
					ArrayValue arrayValue = (ArrayValue)token;
					stack.Push(arrayValue);
					break;
				}
				default:
					stack.Push((ValueToken)token);
					break;
				}
				break;
			case TokenClass.Operand:
				switch (token.alux)
				{
				// A defined name is looked up by NameIndex. If its text starts with the looked-up
				// prefix, the text after its first six characters is pushed. Otherwise a name with
				// a parsed token list atic is evaluated recursively, and any other name pushes its
				// own text.
				case TokenKind2.Name:
				case TokenKind2.NameV:
				case TokenKind2.NameA:
				{
					Bytescout.Spreadsheet.DefinedName definedName = cell.worksheet.parentWorkbook.Names[(int)((NameToken2)token).NameIndex];
					int prefixIndex = definedName.Name.IndexOf(StringTable3.GetString("", 58262));
					if (prefixIndex == 0)
					{
						stack.Push(definedName.Name.Substring(6));
					}
					else if (definedName.atic != null)
					{
						stack.Push(EvaluateTokens(definedName.atic, cell));
					}
					else
					{
						stack.Push(definedName.Name);
					}
					break;
				}
				case TokenKind2.NameX:
				case TokenKind2.NameXV:
				case TokenKind2.NameXA:
				{
					// FirstCell selects the supporting book through ajaq, and LastCell selects the
					// name record inside that book.
					SpanToken nameToken = (SpanToken)token;
					SupBookRecord supBook = cell.worksheet.parentWorkbook.externalSheets[cell.worksheet.parentWorkbook.referenceTable.ajaq(nameToken.FirstCell)];
					// For an add-in book, the record's name is pushed only when the record is a
					// DefinedNameRecord.
					if (supBook.Kind == NameKind.AddIn)
					{
						RecordBase record = supBook.GetNameRecord(nameToken.LastCell);
						if (record != null && record is DefinedNameRecord)
						{
							stack.Push(((DefinedNameRecord)record).Name);
						}
					}
					else if (supBook.Kind == NameKind.Link)
					{
						string linkText = supBook.WorkbookPath;
						int separatorIndex = linkText.LastIndexOf('\\');
						if (separatorIndex >= 0)
						{
							linkText = linkText.Replace(StringTable3.GetString("", 60783), StringTable3.GetString("", 60245));
						}
						else
						{
							linkText = linkText.Replace('\u0003', '|');
						}
						string[] parts = linkText.Split(new char[1] { '|' });
						string filePath;
						if (parts.Length > 1 && parts[1] != null && parts[1] != "")
						{
							filePath = parts[1];
						}
						else
						{
							filePath = linkText;
						}
						filePath = filePath.Trim(new char[1] { '\'' });
						RecordBase linkRecord = supBook.GetNameRecord(nameToken.LastCell);
						string itemName = "";
						if (linkRecord != null && linkRecord is DefinedNameRecord)
						{
							itemName = ((DefinedNameRecord)linkRecord).Name;
						}
						itemName = itemName.Trim(new char[1] { '!' });
						// Both a path and an item name are needed; without them the name evaluates
						// to #NAME.
						if (filePath != null && filePath.Length > 0 && itemName.Length > 0)
						{
							// The linked file is opened only when the workbook's ahbi flag is set
							// and the file exists. Otherwise the cell's current value is pushed,
							// so the cell keeps what it already held.
							if (cell.worksheet.parentWorkbook.ahbi && System.IO.File.Exists(filePath))
							{
								Bytescout.Spreadsheet.Spreadsheet spreadsheet = new Bytescout.Spreadsheet.Spreadsheet();
								spreadsheet.RegistrationName = cell.worksheet.parentWorkbook.ahcg.RegistrationName;
								spreadsheet.RegistrationKey = cell.worksheet.parentWorkbook.ahcg.RegistrationKey;
								spreadsheet.LoadFromFile(filePath);
								Bytescout.Spreadsheet.Workbook linkedWorkbook = spreadsheet.agzo;
								// The item is split at its last '!' into a sheet part and a cell
								// part.
								string sheetPart = itemName.Substring(0, itemName.LastIndexOf('!'));
								string cellPart = itemName.Substring(itemName.LastIndexOf('!') + 1);
								int colonIndex = sheetPart.IndexOf(':');
								FormulaToken parsed;
								// The test holds when the sheet part has a colon after any '[', or
								// when the cell part has a colon. For example, "Sheet1!A1:B2" goes
								// to ParseReference with a built path-and-sheet string, while a
								// single cell is parsed against the loaded workbook.
								if (!(colonIndex <= -1 || colonIndex <= sheetPart.IndexOf('[')) || cellPart.IndexOf(':') > -1)
								{
									parsed = ParseReference(StringTable3.GetString("", 59818) + filePath + StringTable3.GetString("", 58333) + sheetPart, cellPart, cell.worksheet.parentWorkbook);
								}
								else
								{
									parsed = ParseExternalCellReference(sheetPart, cellPart, linkedWorkbook);
								}
								stack.Push(parsed);
							}
							else
							{
								stack.Push(cell.Value);
							}
						}
						else
						{
							stack.Push(Bytescout.Spreadsheet.Constants.FORMULAERROR.NAME);
						}
					}
					else if (supBook.Kind == NameKind.External)
					{
						System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
						// A workbook path ending in the looked-up four-character suffix, compared
						// in lower case, cannot be resolved. Without a handler and with
						// ThrowExceptionOnCalculateError off, the whole formula returns #NAME;
						// otherwise a FormulaCalculationException is thrown.
						if (supBook.WorkbookPath.Substring(supBook.WorkbookPath.Length - 4).ToLower() == StringTable3.GetString("", 61697))
						{
							if (!cell.worksheet.parentWorkbook.ahcg.Options.ThrowExceptionOnCalculateError && alrs == null)
							{
								return Bytescout.Spreadsheet.Constants.FORMULAERROR.NAME;
							}
							throw new Bytescout.Spreadsheet.FormulaCalculationException(StringTable3.GetString("", 59370));
						}
						stringBuilder.Append(supBook.WorkbookPath);
						stringBuilder.Append(StringTable3.GetString("", 63678));
						DefinedNameRecord nameRecord = supBook.GetNameRecord(nameToken.LastCell);
						if (nameRecord != null)
						{
							int sheetIndex = nameRecord.SheetIndex;
							// A positive SheetIndex adds a sheet qualifier. A prefix goes in
							// front, and a separator and the sheet name go before the last
							// character. GetName is given SheetIndex minus one.
							if (sheetIndex > 0)
							{
								stringBuilder.Insert(0, StringTable3.GetString("", 59818));
								stringBuilder.Insert(stringBuilder.Length - 1, StringTable3.GetString("", 58333));
								stringBuilder.Insert(stringBuilder.Length - 1, supBook.GetName(sheetIndex - 1));
							}
							stringBuilder.Append(nameRecord.Name);
						}
						// The StringBuilder itself is pushed, not a string.
						stack.Push(stringBuilder);
					}
					break;
				}
				case TokenKind2.Ref3d:
				case TokenKind2.Ref3dV:
				case TokenKind2.Ref3dA:
				{
					// The sheet span comes from the reference table: ajaq picks the supporting
					// book, and ajar to ajat inclusive give the sheet indexes. The sheets and the
					// read value are stored on the token object itself, so a later run of the same
					// list overwrites them.
					Area3DRef reference3D = (Area3DRef)token;
					try
					{
						int supBookIndex = cell.worksheet.parentWorkbook.referenceTable.ajaq(reference3D.auzu);
						WorksheetList sheets;
						if (cell.worksheet.parentWorkbook.externalSheets[supBookIndex].Kind == NameKind.Internal)
						{
							sheets = new WorksheetList();
							for (int i = cell.worksheet.parentWorkbook.referenceTable.ajar(reference3D.auzu); i <= cell.worksheet.parentWorkbook.referenceTable.ajat(reference3D.auzu); i++)
							{
								sheets.Add(cell.worksheet.parentWorkbook.Worksheets[i]);
							}
							reference3D.Sheets = sheets.allq();
						}
						else if (cell.worksheet.parentWorkbook.externalSheets[supBookIndex].Kind == NameKind.External)
						{
							SupBookRecord externalBook = cell.worksheet.parentWorkbook.externalSheets[supBookIndex];
							string externalPath = externalBook.ResolveSheetName(cell.worksheet.parentWorkbook.ahbh);
							// An external book is loaded from disk only when ahbi is set and the
							// file exists. Its sheets are then looked up by the names the
							// supporting book records.
							if (cell.worksheet.parentWorkbook.ahbi && System.IO.File.Exists(externalPath))
							{
								Bytescout.Spreadsheet.Spreadsheet externalSpreadsheet = new Bytescout.Spreadsheet.Spreadsheet();
								externalSpreadsheet.RegistrationName = cell.worksheet.parentWorkbook.ahcg.RegistrationName;
								externalSpreadsheet.RegistrationKey = cell.worksheet.parentWorkbook.ahcg.RegistrationKey;
								externalSpreadsheet.LoadFromFile(externalPath);
								sheets = new WorksheetList();
								for (int j = cell.worksheet.parentWorkbook.referenceTable.ajar(reference3D.auzu); j <= cell.worksheet.parentWorkbook.referenceTable.ajat(reference3D.auzu); j++)
								{
									sheets.Add(externalSpreadsheet.Workbook.Worksheets[externalBook.GetName(j)]);
								}
								reference3D.Sheets = sheets.allq();
							}
							else
							{
								// Otherwise placeholder worksheets are built from the cached rows
								// in ajee.aley(k). Only the one referenced cell is filled, and
								// only when a cached row has the reference's row and its column
								// span aufs to aufr includes the column.
								sheets = new WorksheetList();
								for (int k = cell.worksheet.parentWorkbook.referenceTable.ajar(reference3D.auzu); k <= cell.worksheet.parentWorkbook.referenceTable.ajat(reference3D.auzu); k++)
								{
									sheets.Add(new Bytescout.Spreadsheet.Worksheet(externalBook.GetName(k), cell.worksheet.parentWorkbook));
									RecordSet cachedRows = externalBook.ajee.aley(k);
									for (int l = 0; l < cachedRows.Count; l++)
									{
										if (reference3D.Row == cachedRows[l].auft && reference3D.Column >= cachedRows[l].aufs && reference3D.Column <= cachedRows[l].aufr)
										{
											sheets[sheets.auww - 1].Cell((int)reference3D.Row, (int)reference3D.Column).Value = cachedRows[l].aizl((int)reference3D.Column);
										}
									}
								}
								reference3D.Sheets = sheets.allq();
							}
						}
						// The value is taken from the first sheet of the span. That cell is
						// calculated first when it holds a formula, so a stale result is not used.
						Bytescout.Spreadsheet.Cell referencedCell = reference3D.Sheets[0][(int)reference3D.Row, (int)reference3D.Column];
						if (referencedCell.cellKind == Bytescout.Spreadsheet.Constants.CellType.FORMULA)
						{
							referencedCell.Calculate();
						}
						reference3D.alxz(referencedCell.Value);
						stack.Push(reference3D);
					}
					catch (System.IndexOutOfRangeException)
					{
						stack.Push(Bytescout.Spreadsheet.Constants.FORMULAERROR.REF);
					}
					break;
				}
				case TokenKind2.Area3d:
				case TokenKind2.Area3dV:
				case TokenKind2.Area3dA:
				{
					// Resolved like Ref3d, except that no value is read: the range is pushed with
					// its sheets attached, and consumers read cells later.
					MultiSheetRange multiRange = (MultiSheetRange)token;
					try
					{
						int supBookIndex2 = cell.worksheet.parentWorkbook.referenceTable.ajaq(multiRange.SheetIndex);
						WorksheetList rangeSheets;
						if (cell.worksheet.parentWorkbook.externalSheets[supBookIndex2].Kind == NameKind.Internal)
						{
							rangeSheets = new WorksheetList();
							for (int m = cell.worksheet.parentWorkbook.referenceTable.ajar(multiRange.SheetIndex); m <= cell.worksheet.parentWorkbook.referenceTable.ajat(multiRange.SheetIndex); m++)
							{
								rangeSheets.Add(cell.worksheet.parentWorkbook.Worksheets[m]);
							}
							multiRange.Sheets = rangeSheets.allq();
						}
						else if (cell.worksheet.parentWorkbook.externalSheets[supBookIndex2].Kind == NameKind.External)
						{
							SupBookRecord rangeBook = cell.worksheet.parentWorkbook.externalSheets[supBookIndex2];
							string rangePath = rangeBook.ResolveSheetName(cell.worksheet.parentWorkbook.ahbh);
							if (cell.worksheet.parentWorkbook.ahbi && System.IO.File.Exists(rangePath))
							{
								Bytescout.Spreadsheet.Spreadsheet rangeSpreadsheet = new Bytescout.Spreadsheet.Spreadsheet();
								rangeSpreadsheet.RegistrationName = cell.worksheet.parentWorkbook.ahcg.RegistrationName;
								rangeSpreadsheet.RegistrationKey = cell.worksheet.parentWorkbook.ahcg.RegistrationKey;
								rangeSpreadsheet.LoadFromFile(rangePath);
								rangeSheets = new WorksheetList();
								for (int n = cell.worksheet.parentWorkbook.referenceTable.ajar(multiRange.SheetIndex); n <= cell.worksheet.parentWorkbook.referenceTable.ajat(multiRange.SheetIndex); n++)
								{
									rangeSheets.Add(rangeSpreadsheet.Workbook.Worksheets[rangeBook.GetName(n)]);
								}
								multiRange.Sheets = rangeSheets.allq();
							}
							else
							{
								rangeSheets = new WorksheetList();
								for (int sheetIndex = cell.worksheet.parentWorkbook.referenceTable.ajar(multiRange.SheetIndex); sheetIndex <= cell.worksheet.parentWorkbook.referenceTable.ajat(multiRange.SheetIndex); sheetIndex++)
								{
									rangeSheets.Add(new Bytescout.Spreadsheet.Worksheet(rangeBook.GetName(sheetIndex), cell.worksheet.parentWorkbook));
									RecordSet rangeRows = rangeBook.ajee.aley(sheetIndex);
									for (int rowIndex = 0; rowIndex < rangeRows.Count; rowIndex++)
									{
										// Every cached cell inside the range bounds is copied. For
										// example, with rows 2 to 4 and columns 1 to 3, a cached
										// row 3 spanning columns 0 to 5 fills columns 1, 2 and 3.
										if (multiRange.FirstRow <= rangeRows[rowIndex].auft && multiRange.LastRow >= rangeRows[rowIndex].auft)
										{
											for (int column = rangeRows[rowIndex].aufs; column <= rangeRows[rowIndex].aufr; column++)
											{
												if (multiRange.FirstColumn <= column && multiRange.LastColumn >= column)
												{
													rangeSheets[rangeSheets.auww - 1].Cell((int)rangeRows[rowIndex].auft, column).Value = rangeRows[rowIndex].aizl(column);
												}
											}
										}
									}
								}
								multiRange.Sheets = rangeSheets.allq();
							}
						}
						stack.Push(multiRange);
					}
					catch (System.IndexOutOfRangeException)
					{
						stack.Push(Bytescout.Spreadsheet.Constants.FORMULAERROR.REF);
					}
					break;
				}
				// The error-type tokens push the value their token type gives.
				case TokenKind2.RefErr3d:
				case TokenKind2.RefErr3dV:
				case TokenKind2.RefErr3dA:
					stack.Push(((ErrorToken2)token).GetValue());
					break;
				case TokenKind2.AreaErr:
				case TokenKind2.AreaErrV:
				case TokenKind2.AreaErrA:
					stack.Push(((BinaryOperandToken)token).GetValue());
					break;
				case TokenKind2.AreaErr3d:
				case TokenKind2.AreaErr3dV:
				case TokenKind2.AreaErr3dA:
					stack.Push(((BooleanToken)token).GetValue());
					break;
				case TokenKind2.Area:
				case TokenKind2.AreaV:
				case TokenKind2.AreaA:
				{
					// A local range is bound to the current worksheet so it can be read later.
					AbsoluteRangeReference range = (AbsoluteRangeReference)token;
					range.Sheet = cell.worksheet;
					stack.Push(range);
					break;
				}
				case TokenKind2.RefErr:
				case TokenKind2.RefErrV:
				case TokenKind2.RefErrA:
					// A broken reference ends the whole evaluation with #REF, dropping anything on
					// the stack.
					return Bytescout.Spreadsheet.Constants.FORMULAERROR.REF;
				case TokenKind2.Ref:
				case TokenKind2.RefV:
				case TokenKind2.RefA:
				{
					CellRefToken cellRef = (CellRefToken)token;
					cellRef.Sheet = cell.worksheet;
					// The referenced value is cached on the token at push time.
					cellRef.cachedValue = cell.worksheet[(int)cellRef.Row, (int)cellRef.Column].Value;
					stack.Push(cellRef);
					break;
				}
				case TokenKind2.TableRef:
				{
					// The table is the first entry in ahby whose Name equals the token's first
					// string. The second string holds an optional row specifier and a column
					// specifier, separated by a comma.
					StringPair tableReference = (StringPair)token;
					string tableName = tableReference.First;
					ExternalReference table = null;
					for (int i = 0; i < cell.worksheet.parentWorkbook.ahby.Count; i++)
					{
						if (cell.worksheet.parentWorkbook.ahby[i].Name == tableName)
						{
							table = cell.worksheet.parentWorkbook.ahby[i];
							break;
						}
					}
					if (table != null)
					{
						string[] specifiers = tableReference.Second.Split(',');
						// For "[x],[Price]", the row specifier is "x" and the column specifier
						// "[Price]". For "[Price]" alone, the row specifier is empty.
						string rowSpecifier = ((specifiers.Length == 1) ? "" : specifiers[0].Trim(new char[2] { '[', ']' }));
						string columnSpecifier = ((specifiers.Length != 1) ? specifiers[1] : specifiers[0]);
						int row = -1;
						// Only a row specifier equal to the looked-up string selects the formula
						// cell's row; otherwise the row stays -1.
						if (rowSpecifier == StringTable3.GetString("", 60718))
						{
							row = cell.RowIndex;
						}
						if (columnSpecifier.IndexOf(':') > 0)
						{
							string[] columnNames = columnSpecifier.Split(':');
							string firstColumnName = columnNames[0].Trim(new char[2] { '[', ']' });
							string lastColumnName = columnNames[1].Trim(new char[2] { '[', ']' });
							int firstColumn = -1;
							int lastColumn = -1;
							// Column positions in athi are one-based, and the range converts them
							// to zero-based. Later duplicates of a name overwrite earlier matches.
							for (int i = 0; i < table.athi.Count; i++)
							{
								if (firstColumnName == table.athi[i].Name)
								{
									firstColumn = table.athi[i].athk;
								}
								if (lastColumnName == table.athi[i].Name)
								{
									lastColumn = table.athi[i].athk;
								}
							}
							if (firstColumn > 0 && lastColumn > 0)
							{
								AbsoluteRangeReference columnsRange = new AbsoluteRangeReference(new Bytescout.Spreadsheet.BaseClasses.CellRangeAddress(row, row, firstColumn - 1, lastColumn - 1));
								columnsRange.Sheet = cell.worksheet;
								stack.Push(columnsRange);
								break;
							}
						}
						else
						{
							string columnName = columnSpecifier.Trim(new char[2] { '[', ']' });
							int column = -1;
							for (int i = 0; i < table.athi.Count; i++)
							{
								if (columnName == table.athi[i].Name)
								{
									column = table.athi[i].athk;
									break;
								}
							}
							// A single column with a selected row gives one cell reference, with
							// its value cached like a Ref token.
							if (column > 0 && row > -1)
							{
								CellRefToken columnCell = new CellRefToken(new Bytescout.Spreadsheet.BaseClasses.CellAddress(row, column - 1));
								columnCell.Sheet = cell.worksheet;
								columnCell.cachedValue = cell.worksheet[(int)columnCell.Row, (int)columnCell.Column].Value;
								stack.Push(columnCell);
								break;
							}
							// With no row specifier, a single column gives the rows from 0 up to
							// one before the formula cell's RowIndex.
							if (column > 0 && rowSpecifier == "")
							{
								AbsoluteRangeReference columnRange = new AbsoluteRangeReference(new Bytescout.Spreadsheet.BaseClasses.CellRangeAddress(0, cell.RowIndex - 1, column - 1, column - 1));
								columnRange.Sheet = cell.worksheet;
								stack.Push(columnRange);
								break;
							}
						}
					}
					// Each successful table branch breaks out of the switch before this point.
					// Anything unresolved, including an unknown table or column, ends the formula
					// with #REF.
					return Bytescout.Spreadsheet.Constants.FORMULAERROR.REF;
				}
				}
				break;
			case TokenClass.BinaryOperator:
			{
				// The first pop gives the operand pushed last, the right-hand one in postfix
				// order. An error in either operand is pushed in place of the result, and the
				// right-hand error wins when both are errors.
				object first = stack.Pop();
				object second = stack.Pop();
				if (first is Bytescout.Spreadsheet.Constants.FORMULAERROR)
				{
					stack.Push(first);
				}
				else if (second is Bytescout.Spreadsheet.Constants.FORMULAERROR)
				{
					stack.Push(second);
				}
				else
				{
					// The operator also receives the stack, so InvokeFunction can reach items
					// below the two operands.
					stack.Push(InvokeFunction((OperatorToken)token, stack, first, second, cell));
				}
				break;
			}
			case TokenClass.UnaryOperator:
				stack.Push((token as UnaryOperatorToken).Evaluate(stack.Pop()));
				break;
			case TokenClass.Function:
				switch (token.alux)
				{
				case TokenKind2.Func:
				case TokenKind2.FuncV:
				case TokenKind2.FuncA:
					// Fixed-argument functions are identified by WordValue. Variable-argument
					// functions pass RowNumber and Flags. In both cases the called code pops its
					// own arguments from the stack.
					stack.Push(FormulaFunctions.CallFunction(((UInt16Token)token).WordValue, stack, cell));
					break;
				case TokenKind2.FuncVar:
				case TokenKind2.FuncVarV:
				case TokenKind2.FuncVarA:
				{
					ReferenceFlagToken functionToken = (ReferenceFlagToken)token;
					stack.Push(FormulaFunctions.EvaluateFunctionCall(functionToken.RowNumber, functionToken.Flags, stack, cell));
					break;
				}
				}
				break;
			case TokenClass.Control:
				if (token.alux == TokenKind2.Attr)
				{
					switch (((ConditionalJumpToken)token).auza)
					{
					case 2:
					{
						// An operand token used as the condition is unwrapped to its value before
						// the test.
						object condition = stack.Pop();
						condition = ((condition is OperandToken operand) ? operand.GetValue() : condition);
						if (condition is Bytescout.Spreadsheet.Constants.FORMULAERROR)
						{
							// The error stands as the condition, and the IF function gives it as its value.
							stack.Push(condition);
						}
						else if (!System.Convert.ToBoolean(condition))
						{
							// On a false condition, auzb moves the index to a target token, which
							// the loop's increment then steps past. A variable-argument function
							// target with RowNumber 1 gets both false and 0 pushed; any other
							// target gets false alone.
							index += ((ConditionalJumpToken)token).auzb;
							FormulaToken target = tokens[index];
							if (target is ReferenceFlagToken && ((ReferenceFlagToken)target).RowNumber == 1)
							{
								stack.Push(false);
								stack.Push(0);
							}
							else
							{
								stack.Push(false);
							}
						}
						else
						{
							stack.Push(true);
						}
						break;
					}
					case 8:
						// An unconditional jump skips auzb tokens plus the one the loop's
						// increment steps past.
						index += ((ConditionalJumpToken)token).auzb;
						break;
					case 16:
						// This attribute calls function id 4 on the current stack and pushes its
						// result.
						stack.Push(FormulaFunctions.CallFunction(4, stack, cell));
						break;
					}
				}
				break;
			}
		}
		// Only the top item is returned, and any items left below it are discarded.
		return stack.Pop();
	}
}
