/*
 * Evaluates a formula's token stream in reverse Polish order on a stack and resolves the sheet and
 * workbook references its tokens carry. EvaluateFormula walks the tokens one by one. It pushes
 * operands and resolved references, pops values for operators and functions, and follows the IF
 * and skip jumps; the value left on top is the result. ParseReference turns a sheet-name text and
 * a cell text into a multi-sheet range token, reusing or appending ExternSheet entries and
 * external-book records of the workbook. FindSheetRangeIndex, FindExternalLink,
 * ResolveExternalRange and AddRangeCells do the lookups and cache external cells for it. Both
 * paths may load another workbook file from disk to read its sheets.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.BaseClasses;
using Bytescout.Spreadsheet.Constants;

	internal partial class FormulaParser
	{
		/// <summary>
		/// Runs the token stream of rpn against the caller's worksheet and returns the value left
		/// on the stack, or an error value returned early by some reference and jump cases. Nested
		/// defined names recurse through EvaluateTokens.
		/// </summary>
		public static object EvaluateFormula(byte[] rpn, Bytescout.Spreadsheet.Cell caller)
		{
			// Holds operands and partial results; operators and functions pop their inputs from it
			// and push their result.
			Stack myStack = new Stack();
			// The first two bytes of rpn hold the byte length of the token stream, so tokens start
			// at offset 2.
			ushort index = 2;
			// End of the token stream. Extra data, such as array constants, follows it. For
			// example, a stored length of 7 puts the tokens at bytes 2 to 8 and the end at 9.
			ushort sizeNextRec = (ushort) (BitConverter.ToUInt16(rpn, 0) + index);
			// Walks the extra data after the tokens. Each array token consumes its part in token
			// order, so array tokens must be read in the order they appear.
			ushort dataIndex = sizeNextRec;

			while (index < sizeNextRec)
			{
				// Builds the token at the current offset; index is moved past it by ptg.Size at
				// the end of the loop body.
				FormulaToken ptg = FormulaToken.Create(rpn, index);

				switch (ptg.ExtraInfo)
				{
					#region PtgOperand

					case TokenClass.Operand:
						switch (ptg.SubType)
						{
							case TokenKind2.Array:
							case TokenKind2.ArrayV:
							case TokenKind2.ArrayA:
								{
									var ptgArray = ((ArrayValue)ptg);
									// The array reads its values from the trailing data at
									// dataIndex, using the workbook locale.
									ptgArray.Init(dataIndex, caller.Worksheet.Workbook.Locale);
									// Advances past this array's data so the next array token
									// starts at its own values.
									dataIndex += ptgArray.ByteSize;
									myStack.Push(ptgArray);
									break;
								}
							default:
								myStack.Push((ValueToken)ptg);
								break;
						}
						break;

					#endregion

					#region PtgName

					case TokenClass.Reference:
						switch (ptg.SubType)
						{
							case TokenKind2.Name:
							case TokenKind2.NameV:
							case TokenKind2.NameA:
								{
									// A defined name with a formula is evaluated recursively and
									// its value pushed; otherwise the name text itself is pushed.
									DefinedName definedName = caller.Worksheet.Workbook.Names[(int)((NameToken2) ptg).NameIndex];
									if (definedName.RefersToFormula != null)
										myStack.Push(EvaluateTokens(definedName.RefersToFormula, caller));
									else
										myStack.Push(definedName.Name);
									break;
								}
							case TokenKind2.NameX:
							case TokenKind2.NameXV:
							case TokenKind2.NameXA:
								{
									SpanToken ptgNameX = (SpanToken) ptg;
									// The token's FirstCell selects an ExternSheet entry, whose
									// first value indexes the external-book list; LastCell selects
									// a name within that book.
									SupBookRecord exSheet = caller.Worksheet.Workbook.ExternalWorkbooks[caller.Worksheet.Workbook.ExternSheet.GetFirstValue(ptgNameX.FirstCell)];
									if (exSheet.Kind == NameKind.AddInFuncNames)
									{
										var sheet = exSheet.GetNameRecord(ptgNameX.LastCell);
										// An add-in function name pushes its name text; nothing is
										// pushed when the record is missing or of another type.
										if (sheet != null && sheet is DefinedNameRecord)
											myStack.Push(((DefinedNameRecord) sheet).Name);
									}
									else if (exSheet.Kind == NameKind.RegisteredNames)
									{
										string bookName = exSheet.WorkbookPath;
										int lastIndexBackSlash = bookName.LastIndexOf('\\');
										if (lastIndexBackSlash >= 0)
											bookName = bookName.Replace("\u0003\u0003", "\\");
										else
											bookName = bookName.Replace('\u0003', '|');
										string[] bookNames = bookName.Split('|');
										string fileName;
										// The second '|'-separated part is used as the file name
										// when it is non-empty; otherwise the whole rewritten path
										// is used. Surrounding single quotes are then trimmed.
										if (bookNames[1] != null && bookNames[1] != "")
											fileName = bookNames[1];
										else
											fileName = bookName;
										fileName = fileName.Trim('\'');

										var sheet = exSheet.GetNameRecord(ptgNameX.LastCell);
										string sheetName = "";
										if (sheet != null && sheet is DefinedNameRecord)
											sheetName = ((DefinedNameRecord) sheet).Name;
										// Trimming removes only leading and trailing '!'
										// characters, so an inner '!' still separates the sheet
										// part from the cell part below.
										sheetName = sheetName.Trim('!');

										// An empty file name or sheet text yields the #NAME error
										// value instead of a lookup.
										if (fileName != null && fileName.Length > 0 && sheetName.Length > 0)
										{
											// The other book is read only when the MSExcelVersion
											// flag is set and the file exists; otherwise the
											// caller's current value is pushed, which keeps its
											// last result.
											if (caller.Worksheet.Workbook.MSExcelVersion && File.Exists(fileName))
											{
												Bytescout.Spreadsheet.Spreadsheet sp = new Bytescout.Spreadsheet.Spreadsheet();
												// The loader gets the registration settings of this
												// workbook before loading the file.
												sp.RegistrationName = caller.Worksheet.Workbook.ThisWorkbook.RegistrationName;
												sp.RegistrationKey = caller.Worksheet.Workbook.ThisWorkbook.RegistrationKey;
												sp.LoadFromFile(fileName);
												Bytescout.Spreadsheet.Workbook sheets = sp.LoadedWorkbook;

												// Splits at the last '!': for "Sheet1!A1" the sheet
												// part is "Sheet1" and the cell part is "A1".
												string shName = sheetName.Substring(0, sheetName.LastIndexOf('!'));
												string refersTo = sheetName.Substring(sheetName.LastIndexOf('!') + 1);
												int pij = shName.IndexOf(':');

												FormulaToken refToken;
												// A ':' in the sheet part after any '[' marks a
												// sheet span, and a ':' in the cell part marks a
												// cell range; both go through ParseReference as a
												// bracketed book reference. A single cell is read
												// from the loaded book. When the text has no '[',
												// IndexOf returns -1, so any ':' in the sheet part
												// qualifies.
												if ((pij > -1 && pij > shName.IndexOf('[')) || refersTo.IndexOf(':') > -1)
													refToken = ParseReference("[" + fileName + "]" + shName, refersTo, caller.Worksheet.Workbook);
												else
													refToken = ParseExternalCellReference(shName, refersTo, sheets);
												myStack.Push(refToken);
											}
											else
												myStack.Push(caller.Value);
										}
										else
											myStack.Push(FORMULAERROR.NAME);
									}
									else if (exSheet.Kind == NameKind.ExternalWorkbook)
									{
										StringBuilder result = new StringBuilder();
										// A path ending in ".xls", in any letter case, stops
										// evaluation. It throws when the options ask for
										// exceptions or alrs is set; otherwise the #NAME error
										// value is returned at once, discarding the stack.
										if (exSheet.WorkbookPath.Substring(exSheet.WorkbookPath.Length - 4).ToLower() == ".xls")
										{
											if (caller.Worksheet.Workbook.ThisWorkbook.Options.ThrowExceptionOnCalculateError || alrs != null)
												throw new FormulaCalculationException("Formula includes unexported functions defined with VBA");
											else
												return FORMULAERROR.NAME;
										}
										result.Append(exSheet.WorkbookPath);
										result.Append(".");
										// Builds "path.name", or "[path]sheet.name" when the
										// record has a sheet index above 0. For example, "C.xls."
										// becomes "[C.xls." and then "[C.xls].", and the sheet
										// name goes in before the final dot.
										DefinedNameRecord record = exSheet.GetNameRecord(ptgNameX.LastCell);
										if (record != null)
										{
											int index1 = record.SheetIndex;
											if (index1 > 0)
											{
												result.Insert(0, "[");
												result.Insert(result.Length - 1, "]");
												// SheetIndex counts from 1 here, so index1 - 1 picks
												// the sheet name.
												result.Insert(result.Length - 1, exSheet.GetName(index1 - 1));
											}
											result.Append(record.Name);
										}
										// The StringBuilder itself is pushed, not its string.
										myStack.Push(result);
									}
									break;
								}

							case TokenKind2.Ref3d:
							case TokenKind2.Ref3dV:
							case TokenKind2.Ref3dA:
								{
									Area3DRef ref3d = (Area3DRef) ptg;
									try
									{
										Bytescout.Spreadsheet.Workbook workbook = caller.Worksheet.Workbook;
										// The ExternSheet entry gives the book index as its first
										// value and the first and last sheet indices as its second
										// and third values.
										int bookIndex = workbook.ExternSheet.GetFirstValue(ref3d.ExternSheetIndex);
										if (workbook.ExternalWorkbooks[bookIndex].Kind == NameKind.LocalSheet)
										{
											WorksheetList list = new WorksheetList();
											// For a local sheet span, each worksheet from the
											// first index through the last, inclusive, is
											// collected from this workbook.
											for (int index1 = workbook.ExternSheet.GetSecondValue(ref3d.ExternSheetIndex); index1 <= workbook.ExternSheet.GetThirdValue(ref3d.ExternSheetIndex); index1++)
												list.Add(workbook.Worksheets[index1]);
											ref3d.Sheets = list.ToArray();
										}
										else if (workbook.ExternalWorkbooks[bookIndex].Kind == NameKind.ExternalWorkbook)
										{
											SupBookRecord exBook = workbook.ExternalWorkbooks[bookIndex];
											string fileName = exBook.ResolveSheetName(workbook.FilePath);
											// When the external file exists and the MSExcelVersion
											// flag is set, the real sheets are loaded and found by
											// name. Otherwise, placeholder worksheets are filled
											// from the cached rows kept in the book record.
											if (workbook.MSExcelVersion && File.Exists(fileName))
											{
												Bytescout.Spreadsheet.Spreadsheet sp = new Bytescout.Spreadsheet.Spreadsheet();
												sp.RegistrationName = workbook.ThisWorkbook.RegistrationName;
												sp.RegistrationKey = workbook.ThisWorkbook.RegistrationKey;
												sp.LoadFromFile(fileName);
												WorksheetList list = new WorksheetList();
												for (int index1 = workbook.ExternSheet.GetSecondValue(ref3d.ExternSheetIndex); index1 <= workbook.ExternSheet.GetThirdValue(ref3d.ExternSheetIndex); index1++)
													list.Add(sp.Workbook.Worksheets[exBook.GetName(index1)]);
												ref3d.Sheets = list.ToArray();
											}
											else
											{
												WorksheetList ws = new WorksheetList();
												for (int index1 = workbook.ExternSheet.GetSecondValue(ref3d.ExternSheetIndex); index1 <= workbook.ExternSheet.GetThirdValue(ref3d.ExternSheetIndex); index1++)
												{
													ws.Add(new Worksheet(exBook.GetName(index1), workbook));
													RecordSet shArr = exBook.Sheets.GetSheetArray(index1);
													for (int arrIndex = 0; arrIndex < shArr.Count; arrIndex++)
														if (ref3d.Row == shArr[arrIndex].RowIndex && ref3d.Column >= shArr[arrIndex].LastColumn && ref3d.Column <= shArr[arrIndex].FirstColumn)
															ws[ws.ItemCount - 1].Cell((int)ref3d.Row, (int)ref3d.Column).Value = shArr[arrIndex].ReadCellValue((int)ref3d.Column);
												}
												ref3d.Sheets = ws.ToArray();
											}
										}

										// The value is read from the first sheet in the span only,
										// at the token's row and column.
										Cell cell = ref3d.Sheets[0][(int)ref3d.Row, (int)ref3d.Column];

										// Formula cells are recalculated first so the value read
										// is current.
										if (cell.CellType == CellType.FORMULA)
											cell.Calculate();

										ref3d.SetValue(cell.Value);

										myStack.Push(ref3d);
									}
									catch (IndexOutOfRangeException)
									{
										myStack.Push(FORMULAERROR.REF);
									}
									break;
								}

							case TokenKind2.Area3d:
							case TokenKind2.Area3dV:
							case TokenKind2.Area3dA:
								{
									// Resolves sheets the same way as the single-cell case, but no
									// value is read here. The area token carries its sheets, and
									// the consumer reads the cells.
									MultiSheetRange area3d = (MultiSheetRange) ptg;
									try
									{
										Bytescout.Spreadsheet.Workbook workbook = caller.Worksheet.Workbook;
										int bookIndex = workbook.ExternSheet.GetFirstValue(area3d.ExternSheetIndex);
										if (workbook.ExternalWorkbooks[bookIndex].Kind == NameKind.LocalSheet)
										{
											WorksheetList list = new WorksheetList();
											for (int index1 = workbook.ExternSheet.GetSecondValue(area3d.ExternSheetIndex); index1 <= workbook.ExternSheet.GetThirdValue(area3d.ExternSheetIndex); index1++)
												list.Add(workbook.Worksheets[index1]);
											area3d.Sheets = list.ToArray();
										}
										else if (workbook.ExternalWorkbooks[bookIndex].Kind == NameKind.ExternalWorkbook)
										{
											SupBookRecord exBook = workbook.ExternalWorkbooks[bookIndex];
											string fileName = exBook.ResolveSheetName(workbook.FilePath);
											if (workbook.MSExcelVersion && File.Exists(fileName))
											{
												Bytescout.Spreadsheet.Spreadsheet sp = new Bytescout.Spreadsheet.Spreadsheet();
												sp.RegistrationName = workbook.ThisWorkbook.RegistrationName;
												sp.RegistrationKey = workbook.ThisWorkbook.RegistrationKey;
												sp.LoadFromFile(fileName);
												WorksheetList list = new WorksheetList();
												for (int index1 = workbook.ExternSheet.GetSecondValue(area3d.ExternSheetIndex); index1 <= workbook.ExternSheet.GetThirdValue(area3d.ExternSheetIndex); index1++)
													list.Add(sp.Workbook.Worksheets[exBook.GetName(index1)]);
												area3d.Sheets = list.ToArray();
											}
											else
											{
												WorksheetList ws = new WorksheetList();
												int firstSheet = workbook.ExternSheet.GetSecondValue(area3d.ExternSheetIndex);
												for (int index1 = firstSheet; index1 <= workbook.ExternSheet.GetThirdValue(area3d.ExternSheetIndex); index1++)
												{
													ws.Add(new Worksheet(exBook.GetName(index1), workbook));
													// Cached sheet arrays are indexed from 0 relative to
													// the first sheet of the span, so index1 -
													// firstSheet selects the array.
													RecordSet shArr = exBook.Sheets.GetSheetArray(index1 - firstSheet);
													for (int arrIndex = 0; arrIndex < shArr.Count; arrIndex++)
														if (area3d.FirstRow <= shArr[arrIndex].RowIndex && area3d.LastRow >= shArr[arrIndex].RowIndex)
														{
															for (int index2 = shArr[arrIndex].LastColumn; index2 <= shArr[arrIndex].FirstColumn; index2++)
																if (area3d.FirstColumn <= index2 && area3d.LastColumn >= index2)
																	ws[ws.ItemCount - 1].Cell((int)shArr[arrIndex].RowIndex, index2).Value = shArr[arrIndex].ReadCellValue(index2);
														}
												}
												area3d.Sheets = ws.ToArray();
											}
										}

										myStack.Push(area3d);
									}
									catch (IndexOutOfRangeException)
									{
										myStack.Push(FORMULAERROR.REF);
									}
									break;
								}

							case TokenKind2.RefErr3d:
							case TokenKind2.RefErr3dV:
							case TokenKind2.RefErr3dA:
								// These error tokens push their stored value.
								myStack.Push(((ErrorToken2) ptg).GetValue());
								break;

							case TokenKind2.AreaErr:
							case TokenKind2.AreaErrV:
							case TokenKind2.AreaErrA:
								myStack.Push(((BinaryOperandToken) ptg).GetValue());
								break;

							case TokenKind2.AreaErr3d:
							case TokenKind2.AreaErr3dV:
							case TokenKind2.AreaErr3dA:
								myStack.Push(((BooleanToken) ptg).GetValue());
								break;

							case TokenKind2.Area:
							case TokenKind2.AreaV:
							case TokenKind2.AreaA:
								{
									AbsoluteRangeReference area = (AbsoluteRangeReference) ptg;
									// A 2-D area is bound to the caller's worksheet; its cells are
									// not read here.
									area.Sheet = caller.Worksheet;
									myStack.Push(area);
									break;
								}

							case TokenKind2.RefErr:
							case TokenKind2.RefErrV:
							case TokenKind2.RefErrA:
								// A deleted single-cell reference ends evaluation with #REF at
								// once, whatever is still on the stack.
								return FORMULAERROR.REF;

							case TokenKind2.Ref:
							case TokenKind2.RefV:
							case TokenKind2.RefA:
								{
									CellRefToken cellRef = (CellRefToken) ptg;
									cellRef.Sheet = caller.Worksheet;
									// The cell's value is captured when the token is pushed, from
									// the caller's worksheet at the token's row and column.
									cellRef.cachedValue = caller.Worksheet[(int)cellRef.Row, (int)cellRef.Column].Value;
									myStack.Push(cellRef);
									break;
								}
						}
						break;

					#endregion

					#region PtgBinOperand

					case TokenClass.Binary:
						// The top of the stack is the second operand in reverse Polish order, so x
						// is the right operand and y the left one.
						object x = myStack.Pop();
						object y = myStack.Pop();
						// An error operand is passed through unchanged, the right one checked
						// first, and the operator is not invoked.
						if (x is FORMULAERROR)
							myStack.Push(x);
						else if (y is FORMULAERROR)
							myStack.Push(y);
						else
							myStack.Push(InvokeFunction((OperatorToken) ptg, myStack, x, y, caller));
						break;

					#endregion

					#region PtgUnOperand

					case TokenClass.Unary:
						// Pops a single operand and pushes the operator's result.
						myStack.Push(((ptg as UnaryOperatorToken)).Calculate(myStack.Pop()));
						break;

					#endregion

					#region PtgFunc

					case TokenClass.Function:
						{
							switch (ptg.SubType)
							{
								case TokenKind2.Func:
								case TokenKind2.FuncV:
								case TokenKind2.FuncA:
									// A fixed-argument function is identified by the token's word
									// value and takes its arguments from the stack.
									myStack.Push(FormulaFunctions.CallFunction(((UInt16Token) ptg).WordValue, myStack, caller));
									break;
								case TokenKind2.FuncVar:
								case TokenKind2.FuncVarV:
								case TokenKind2.FuncVarA:
									ReferenceFlagToken funcVarToken = (ReferenceFlagToken) ptg;
									// For a variable-argument function, RowNumber and Flags go to
									// EvaluateFunctionCall, which pops what it needs.
									myStack.Push(FormulaFunctions.EvaluateFunctionCall(funcVarToken.RowNumber, funcVarToken.Flags, myStack, caller));
									break;
							}

							break;
						}
					#endregion

					#region PtgAttr

					case TokenClass.Attr:
						TokenKind2 dataType = ptg.SubType;
						switch (dataType)
						{
							case TokenKind2.Attr:
								switch (((ConditionalJumpToken) ptg).Flags)
								{
									case 0x02: // tAttrIf
										object cond = myStack.Pop();
										// An operand token is reduced to its value before the
										// test.
										cond = cond is OperandToken ? ((OperandToken)cond).GetValue() : cond;
										if (cond is FORMULAERROR)
										{
											// The error is the value of the IF: the skip that ends the true branch jumps past it.
											myStack.Push(cond);
											// Moves to the token reached by the IF's stored
											// offset, reads it as a jump, and advances past the
											// distance it holds plus one. The loop's final step
											// then adds that token's own size.
											index += ((ConditionalJumpToken)ptg).GetInfo(2);
											ptg = FormulaToken.Create(rpn, index);
											index += (ushort) (((ConditionalJumpToken)ptg).GetInfo(2) + 1);
											break;
										}
										// On a false condition the true branch is jumped over. On
										// true, nothing moves, so the true branch runs next and
										// the skip after it jumps over the false branch.
										if (!Convert.ToBoolean(cond))
										{
											index += ((ConditionalJumpToken)ptg).GetInfo(2);
											// Looks at the token just past the jump target. When
											// it is a ReferenceFlagToken with RowNumber 1, false
											// and 0 are pushed for the token after the jump to
											// consume.
											FormulaToken attrIf = FormulaToken.Create(rpn, (ushort) (index + ptg.Size));
											if ((attrIf is ReferenceFlagToken) && ((ReferenceFlagToken)attrIf).RowNumber == 1)
											{
												myStack.Push(false);
												myStack.Push(0);
											}
										}
										break;
									case 0x08:
										// Jumps forward by the stored offset plus one; the loop
										// then also adds this token's size.
										index += (ushort) (((ConditionalJumpToken)ptg).GetInfo(2) + 1);
										break;
									case 0x10: //AttrSum
										// The AttrSum form calls function 4 on the values on the
										// stack.
										myStack.Push(FormulaFunctions.CallFunction(4, myStack, caller));
										break;
								}
								break;
						}
						break;
					#endregion
				}

				// Every token that did not return or jump advances by its own size; jumps above
				// have already moved index to their target.
				index += ptg.Size;
			}
			// The top of the stack is the result. Stack.Pop throws InvalidOperationException when
			// the stream left nothing on it.
			return myStack.Pop();
		}

		/// <summary>
		/// Linear scan; returns true on the first match and false for an empty array.
		/// </summary>
		private static bool ContainsChar(char c, char[] arr)
		{
			for (int index = 0; index < arr.Length; index++)
				if (c == arr[index])
					return true;
			return false;
		}

		/// <summary>
		/// Finds the first local-sheet book record and stores its index in cSheet1. It then stores
		/// in cRef1 the ExternSheet entry that points to that book with exactly this first and last
		/// sheet. Either value stays -1 when not found, and book records after the first local one
		/// are never examined.
		/// </summary>
		private static void FindSheetRangeIndex(ushort sheetNamePage1, ushort sheetNamePage2, Workbook book, out int cRef1, out int cSheet1)
		{
			cRef1 = -1;
			cSheet1 = -1;
			for (int index = 0; index < book.ExternalWorkbooks.Count; index++)
			{
				if (book.ExternalWorkbooks[index].Kind == NameKind.LocalSheet)
				{
					cSheet1 = index;
					for (ushort cIndex = 0; cIndex < book.ExternSheet.EntryCount; cIndex++)
						if (book.ExternSheet.GetFirstValue(cIndex) == index &&
						    book.ExternSheet.GetSecondValue(cIndex) == sheetNamePage1 &&
						    book.ExternSheet.GetThirdValue(cIndex) == sheetNamePage2)
						{
							cRef1 = cIndex;
							return;
						}
					return;
				}
			}
		}

		/// <summary>
		/// Looks up the external book and entry for fileName, then merges the requested cells into
		/// that book's cached data whenever the book is known, even when a matching entry already
		/// exists.
		/// </summary>
		private static void ResolveExternalRange(string fileName, CellRangeAddress addr, ushort sheetNamePage1, ushort sheetNamePage2, Bytescout.Spreadsheet.Workbook workBook, Bytescout.Spreadsheet.Workbook remoteWB
			, out int cRef1, out int cSheet1)
		{
			FindExternalLink(fileName, sheetNamePage1, sheetNamePage2, workBook, remoteWB, out cRef1, out cSheet1);

			if (cSheet1 > -1)
				AddRangeCells(workBook.ExternalWorkbooks[cSheet1], sheetNamePage1, sheetNamePage2, addr, remoteWB);
		}

		/// <summary>
		/// Matches an external book record by exact WorkbookPath. The loop goes on after a match,
		/// so the last matching book sets cSheet1, while cRef1 keeps the entry from the first book
		/// that had one.
		/// </summary>
		private static void FindExternalLink(string fileName, ushort sheetNamePage1, ushort sheetNamePage2, Workbook baseBook, Workbook externBook, out int cRef1, out int cSheet1)
		{
			cRef1 = -1;
			cSheet1 = -1;
			for (int index = 0; index < baseBook.ExternalWorkbooks.Count; index++)
			{
				if (baseBook.ExternalWorkbooks[index].Kind == NameKind.ExternalWorkbook && baseBook.ExternalWorkbooks[index].WorkbookPath == fileName)
				{
					cSheet1 = index;
					for (ushort cIndex = 0; cIndex < baseBook.ExternSheet.EntryCount; cIndex++)
						if (baseBook.ExternSheet.GetFirstValue(cIndex) == index &&
						    baseBook.ExternSheet.GetSecondValue(cIndex) == sheetNamePage1 &&
						    baseBook.ExternSheet.GetThirdValue(cIndex) == sheetNamePage2)
						{
							cRef1 = cIndex;
							break;
						}
				}
			}
		}

		/// <summary>
		/// For each sheet index from startSheet through lastSheet, widens or adds cached row
		/// records so they cover the rows and columns of srcSheet, taking values from the matching
		/// worksheet of wb.
		/// </summary>
		private static void AddRangeCells(SupBookRecord dstWorkBook, ushort startSheet, ushort lastSheet, CellRangeAddress srcSheet, Workbook wb)
		{
			bool findSheet;
			for (int index = startSheet; index <= lastSheet; index++)
			{
				findSheet = false;
				for (int arInd = 0; arInd < dstWorkBook.Sheets.Count; arInd++)
				{
					RecordSet sheetRows = dstWorkBook.Sheets.GetSheetArray(arInd);
					// A cached sheet array matches when its record's PayloadSize equals the sheet
					// index.
					if (sheetRows.Record.PayloadSize == index)
					{
						findSheet = true;
						for (int rowIndex = srcSheet.FirstRow; rowIndex <= srcSheet.LastRow; rowIndex++)
						{
							bool findRow = false;
							for (int cellIndex = 0; cellIndex < sheetRows.Count; cellIndex++)
							{
								ArrayValuesRecord sheet = sheetRows[cellIndex];
								if (sheet.RowIndex == rowIndex)	// если строка есть и в том и в другом File
								{
									findRow = true;
									if (sheet.LastColumn > srcSheet.FirstColumn || sheet.FirstColumn < srcSheet.LastColumn) // есть добавочные ячейки
									{
										// расширить ряд
										int indexFirstCell = sheet.LastColumn < srcSheet.FirstColumn ? sheet.LastColumn : srcSheet.FirstColumn;
										// The new record spans the smaller start and the larger
										// end. For example, a cached LastColumn 2 and FirstColumn
										// 5 against a range of columns 1 to 3 gives 1 to 5.
										int indexLastCell = sheet.FirstColumn > srcSheet.LastColumn ? sheet.FirstColumn : srcSheet.LastColumn;
										// The old record is replaced at the same position, so row
										// order in the array is kept.
										sheetRows.RemoveItem(cellIndex);
										sheetRows.InsertItem(cellIndex, 
											new ArrayValuesRecord((byte)indexFirstCell, (byte)indexLastCell, (ushort)rowIndex, wb.Worksheets[index]));
									}
									break;
								}
							}
							if (!findRow)	// если строки нет,то добавляем ее
								sheetRows.AddItem(new ArrayValuesRecord((byte)srcSheet.FirstColumn, (byte)srcSheet.LastColumn, (ushort)rowIndex, wb.Worksheets[index]));
						}
						break;
					}
				}
				if (!findSheet)	// нет массива, добавляем целиком
				{
					// The new sheet record stores the row count of the range and the sheet index;
					// one row record per row follows, appended to that last sheet.
					dstWorkBook.AddSheet(new SheetInfoRecord2((short) (srcSheet.LastRow - srcSheet.FirstRow + 1), (ushort) index));
					for (int rowIndex = srcSheet.FirstRow; rowIndex <= srcSheet.LastRow; rowIndex++)
						dstWorkBook.AddTokenToLastSheet(new ArrayValuesRecord((byte)srcSheet.FirstColumn, (byte)srcSheet.LastColumn, (ushort)rowIndex, 
							wb.Worksheets[index]));
				}
			}
		}

		/// <summary>
		/// Returns a MultiSheetRange for refers on the sheets named in sheetName. Text with '['
		/// names a book either by number (1-based into ExternalWorkbooks) or by file path; text
		/// without it names local sheets. The method may append ExternSheet entries and book
		/// records to workBook, creating the ExternSheet table if it is null.
		/// </summary>
		internal static FormulaToken ParseReference(string sheetName, string refers, Bytescout.Spreadsheet.Workbook workBook)
		{
			if (sheetName.IndexOf('[') > -1)
			{
				// Only the first quote is removed from each part. For "'[Book.xls]Data'" the file
				// becomes "'[Book.xls", then "'Book.xls", then "Book.xls", and the sheet becomes
				// "Data'", then "Data".
				string fileName = sheetName.Substring(0, sheetName.IndexOf(']'));
				sheetName = sheetName.Substring(sheetName.IndexOf(']') + 1);
				
				if (sheetName.IndexOf('\'') > -1) sheetName = sheetName.Remove(sheetName.IndexOf('\''), 1);

				fileName = fileName.Remove(fileName.IndexOf('['), 1);
				
				int fWmSh = fileName.IndexOf('\'');
				if(fWmSh > -1) fileName = fileName.Remove(fileName.IndexOf('\''), 1);

				ushort fIndex;
				ushort lIndex;
				int cRef;
				int index = 0;
				bool isN = false;
				try
				{
					// A text that parses as a whole number is a 1-based book index; for example,
					// "[1]Sheet2" selects ExternalWorkbooks[0].
					index = int.Parse(fileName);
					isN = true;
				}
				catch
				{
					isN = false;
				}

				if (isN)
				{
					fileName = workBook.ExternalWorkbooks[index - 1].WorkbookPath;
					
					// 0xffff stays as the sheet index when a name is not found in the book.
					fIndex = 0xffff;
					lIndex = 0xffff;
					cRef = -1;
					if (sheetName.IndexOf(':') > -1)
					{
						string stN = sheetName.Substring(0, sheetName.IndexOf(':'));
						string sfN = sheetName.Substring(sheetName.IndexOf(':') + 1);

						// For "First:Last", each end is matched by name against the book's sheets,
						// and the last match for each name wins.
						for (ushort sIndex = 0; sIndex < workBook.ExternalWorkbooks[index - 1].SheetCount; sIndex++)
						{
							if (stN == workBook.ExternalWorkbooks[index - 1].GetName(sIndex)) fIndex = sIndex;
							if (sfN == workBook.ExternalWorkbooks[index - 1].GetName(sIndex)) lIndex = sIndex;
						}
					}
					else
					{
						for (ushort sIndex = 0; sIndex < workBook.ExternalWorkbooks[index - 1].SheetCount; sIndex++)
							if (sheetName == workBook.ExternalWorkbooks[index - 1].GetName(sIndex))
							{
								fIndex = sIndex;
								lIndex = sIndex;
								break;
							}
					}

					// An existing entry with the same book and sheet span is reused, so repeated
					// references do not grow the table.
					if(workBook.ExternSheet != null)
						for (ushort refIndex = 0; refIndex < workBook.ExternSheet.EntryCount; refIndex++)
							if (workBook.ExternSheet.GetFirstValue(refIndex) == index - 1 && workBook.ExternSheet.GetSecondValue(refIndex) == fIndex && workBook.ExternSheet.GetThirdValue(refIndex) == lIndex)
							{
								cRef = refIndex;
								break;
							}

					if (cRef > -1)
					{
						return new MultiSheetRange((ushort) cRef, CellRangeAddress.GetCellRangeAddress(refers));
					}
					else
					{
						if (workBook.ExternSheet == null)
							workBook.ExternSheet = new ExternSheetTable();

						// A new entry is appended, and its position, EntryCount - 1, becomes the
						// token's index.
						workBook.ExternSheet.AddEntry((ushort) (index - 1), fIndex, lIndex);
						return new MultiSheetRange((ushort) (workBook.ExternSheet.EntryCount - 1),
							CellRangeAddress.GetCellRangeAddress(refers));
					}

				}

				//File reference
				else
				{
					Bytescout.Spreadsheet.Spreadsheet sp = new Bytescout.Spreadsheet.Spreadsheet();
					sp.RegistrationName = workBook.ThisWorkbook.RegistrationName;
					sp.RegistrationKey = workBook.ThisWorkbook.RegistrationKey;
					// The file is loaded to find its sheet indices by name, using this workbook's
					// registration settings.
					sp.LoadFromFile(fileName);

					ushort firstIndex, lastIndex;
					if (sheetName.IndexOf(':') > -1)	//Diapason
					{
						firstIndex = sp.Workbook.Worksheets.IndexOf(sheetName.Substring(0, sheetName.IndexOf(':')));
						lastIndex = sp.Workbook.Worksheets.IndexOf(sheetName.Substring(sheetName.IndexOf(':') + 1));
					}
					else
					{
						firstIndex = sp.Workbook.Worksheets.IndexOf(sheetName);
						lastIndex = firstIndex;
					}

					int cSheet;
					// Besides finding the link, this merges the range's cells into the cached data
					// of an already known book.
					ResolveExternalRange(fileName, CellRangeAddress.GetCellRangeAddress(refers), firstIndex, lastIndex, workBook, sp.Workbook, out cRef, out cSheet);
					if (cRef > -1)
					{
						return new MultiSheetRange((ushort)cRef, CellRangeAddress.GetCellRangeAddress(refers));
					}
					else if (cSheet > -1)
					{
						// The book is known but has no entry for this sheet span, so one is
						// appended.
						workBook.ExternSheet.AddEntry((ushort)cSheet, firstIndex, lastIndex);
						return new MultiSheetRange((ushort)(workBook.ExternSheet.EntryCount - 1), CellRangeAddress.GetCellRangeAddress(refers));
					}
					else	//Щитаем что это первая ссылка на данный файл
					{
						// The file is new to this workbook: a book record is built with one cached
						// sheet per sheet index and one row record per row of the range, then
						// linked through a new ExternSheet entry.
						SupBookRecord tmp = new SupBookRecord(fileName, sp.Workbook);
						CellRangeAddress cellRange = CellRangeAddress.GetCellRangeAddress(refers);
						for (int index1 = firstIndex; index1 <= lastIndex; index1++)
						{
							tmp.AddSheet(new SheetInfoRecord2((short) (cellRange.LastRow - cellRange.FirstRow + 1), (ushort) index1));
							for (int rowIndex = cellRange.FirstRow; rowIndex <= cellRange.LastRow; rowIndex++)
								tmp.AddTokenToLastSheet(new ArrayValuesRecord((byte) cellRange.FirstColumn, (byte) cellRange.LastColumn, (ushort) rowIndex, sp.Workbook.Worksheets[index1]));
						}
						workBook.ExternalWorkbooks.Add(tmp);
						if (workBook.ExternSheet == null)
							workBook.ExternSheet = new ExternSheetTable();
						workBook.ExternSheet.AddEntry((ushort)(workBook.ExternalWorkbooks.Count - 1), firstIndex, lastIndex);
						return new MultiSheetRange((ushort) (workBook.ExternSheet.EntryCount - 1), CellRangeAddress.GetCellRangeAddress(refers));
					}
				}
			}
			else
			{
				ushort firstIndex, lastIndex;
				int pIs = sheetName.IndexOf(':');
				int fIs = sheetName.IndexOf('!');
				if (pIs > -1)	//Diapason
				{
					if (fIs > -1)	//Diapason in different files
					{
						// Sheet text holding both '!' and ':' carries a cell between them. For
						// "Sheet1!B2:Sheet3" with refers "C5", the sheets are "Sheet1" and
						// "Sheet3", and refers becomes "B2:C5".
						string tmp1 = sheetName.Substring(0, fIs);
						string tmp2 = sheetName.Substring(pIs + 1);
						string tmp3 = sheetName.Substring(fIs + 1, pIs - fIs - 1);
						if (refers.IndexOf(':') == -1)
						{
							refers = tmp3 + ":" + refers;
						}
						firstIndex = workBook.Worksheets.IndexOf(tmp1);
						lastIndex = workBook.Worksheets.IndexOf(tmp2);
					}
					else
					{
						firstIndex = workBook.Worksheets.IndexOf(sheetName.Substring(0, pIs));
						lastIndex = workBook.Worksheets.IndexOf(sheetName.Substring(pIs + 1));
					}
				}
				else
				{
					firstIndex = workBook.Worksheets.IndexOf(sheetName);
					lastIndex = firstIndex;
				}

				int cRef;
				int cSheet;
				// Local sheets are looked up through the first local-sheet book record only.
				FindSheetRangeIndex(firstIndex, lastIndex, workBook, out cRef, out cSheet);
				CellRangeAddress rAddr;
				if (refers.IndexOf(':') > -1)
					rAddr = CellRangeAddress.GetCellRangeAddress(refers);
				else
					rAddr = CellRangeAddress.GetCellRangeAddress(refers + ":" + refers);

				if (cRef > -1)
				{
					return new MultiSheetRange((ushort) cRef, rAddr);
				}
				else
				{
					if (cSheet > -1)
					{
						workBook.ExternSheet.AddEntry((ushort) cSheet, firstIndex, lastIndex);
						return new MultiSheetRange((ushort) (workBook.ExternSheet.EntryCount - 1), rAddr);
					}
					else //Щитаем что это первая ссылка на данный лист в workBook
					{
						// No local-sheet book record exists yet, so one is added with this
						// workbook's sheet count before its entry is appended.
						workBook.ExternalWorkbooks.Add(new SupBookRecord((ushort) workBook.Worksheets.Count));
						if (workBook.ExternSheet == null)
							workBook.ExternSheet = new ExternSheetTable();
						workBook.ExternSheet.AddEntry((ushort)(workBook.ExternalWorkbooks.Count - 1), firstIndex, lastIndex);
						return new MultiSheetRange((ushort) (workBook.ExternSheet.EntryCount - 1), rAddr);
					}
				}
			}
		}
	}
