/*
 * Turns the token stream of a binary spreadsheet formula back into formula text, either from a
 * TokenList such as ParseTokens builds or straight from the raw bytes. Both text builders walk the
 * tokens in postfix order: operands push their text onto a PrefixedStack, and operators, functions
 * and parentheses pop their operands and push the combined text, so the entry left at the end is
 * the formula. The raw form starts with a two-byte length of the token area, and the extra data of
 * array, memory-area and memory-error tokens follows that area, consumed through a second cursor
 * in token order. Attribute tokens carry spacing that is held in px and sx until the next function
 * or parenthesis uses it. Passing an exporter rewrites sheet references through
 * QuoteSheetReference and keeps argument separators fixed instead of following the workbook
 * locale.
 */
using System;
using System.Text;
using System.Globalization;
using Bytescout.Spreadsheet;

/// <summary>
/// BIFF formula utility
/// </summary>
internal partial class FormulaParser
{
	#region Fields

	/// <summary>
	/// Is handler assigned
	/// </summary>
	private static bool _isHandlerAssigned;

	private static char[] _cells;
	private static char[] ArgumentSeparators;

	#endregion

	#region Events

	/// <summary>
	/// Calcs error handler
	/// </summary>
	public static event CalcErrorHandler CalcError;

	#endregion

	/// <summary>
	/// Linear search with ordinal, case-sensitive string equality; returns the first matching
	/// index, so with duplicate names the earliest entry wins, and -1 when nothing matches.
	/// </summary>
	private static int IndexOfFunctionName(string functionName)
	{
		for (int i = 0; i < FormulaFunctions.Functions.Length; i++)
			if (functionName == FormulaFunctions.Functions[i].Name)
				return i;

		return -1;
	}

	/// <summary>
	/// The worksheet supplies the workbook and the cell values read for extended tokens; with no
	/// exporter, constants and separators follow the workbook locale and sheet names are used as
	/// they stand.
	/// </summary>
	public static string GetCellFormula(TokenList tokens, Cell cell)
	{
		return DecompileTokens(tokens, cell.ParentWorksheet, null);
	}

	public static string GetCellFormulaFromBytes(byte[] formula, Cell cell)
	{
		return DecompileBytes(formula, cell.ParentWorksheet, null);
	}

	public static string GetWorksheetFormula(TokenList tokens, Worksheet worksheet)
	{
		return DecompileTokens(tokens, worksheet, null);
	}

	public static string GetWorksheetFormulaFromBytes(byte[] formula, Worksheet worksheet)
	{
		return DecompileBytes(formula, worksheet, null);
	}

	/// <summary>
	/// Builds text from an already parsed TokenList, so trailing data such as array values must
	/// already be loaded into the tokens; no byte cursor is kept here.
	/// </summary>
	public static string DecompileTokens(TokenList tokens, Worksheet worksheet, WorkbookExporter exporter)
	{
		Workbook workbook = worksheet.ParentWorkbook;
		bool exporting = exporter != null;

		// Exporting fixes number formatting to the invariant culture so output does not depend on
		// the workbook locale.
		CultureInfo culture = exporting ? CultureInfo.InvariantCulture : workbook.Locale;

		// Entries are strings, StringBuilders or tokens, and every consumer calls ToString on what
		// it pops, so all three mix freely.
		PrefixedStack stack = new PrefixedStack();

		FormulaToken elem;

		// px and sx hold spacing from an attribute token until the next function or parenthesis;
		// each is reset to empty once used, so it applies to one construct only.
		String px = "", sx = "";

		for (int i = 0; i < tokens.Count; i++)
		{
			elem = tokens[i];

			switch (elem.ExtraInfo)
			{
				case TokenClass.Operand:
				case TokenClass.Constant:
					switch (elem.Id)
					{
						#region Extended

						case TokenKind2.Extended:
							{
								RecordHeader2 header = (RecordHeader2)elem;
								// Codes 2, 3 and 7 read a cell with header.Length in the row
								// position and LowByte in the column position, the same order
								// GetRow and GetColumn fill below; any code not listed pushes
								// nothing.
								switch (header.Code)
								{
									case 1:
										stack.Push(FormulaErrorConverter.FormulaErrorToText(29));
										break;
									case 2:
									case 3:
									case 7:
										stack.Push(worksheet[header.Length, header.LowByte].ValueAsString);
										break;
									case 13:
									case 15:
										{
											// Codes 13 and 15 join the displayed values of every
											// cell the ArrayToken lists, with a separator between
											// items but not after the last: three cells give v0,
											// sep, v1, sep, v2, and zero cells push an empty
											// string.
											ArrayToken a = (ArrayToken)elem;

											StringBuilder arg = new StringBuilder();

											for (ushort j = 0; j < a.CellCount; j++)
											{
												arg.Append(worksheet[a.GetRow(j), a.GetColumn(j)].ValueAsString);

												if (j < a.CellCount - 1)
													arg.Append(StringTable3.GetString("", 57915));
											}

											stack.Push(arg.ToString());
											break;
										}
								}
								break;
							}

						#endregion

						#region Name

						case TokenKind2.Name:
						case TokenKind2.NameV:
						case TokenKind2.NameA:
							// NameIndex is used directly as the position in workbook.Names, unlike
							// the internal NameX branch below, which reads one entry further on.
							stack.Push(workbook.Names[((NameToken2)elem).NameIndex].Name);
							break;

						#endregion

						#region Array

						case TokenKind2.Array:
						case TokenKind2.ArrayV:
						case TokenKind2.ArrayA:
							// The token itself is pushed; whoever pops it converts it, and only
							// the final drain uses the culture-aware ToString(culture).
							stack.Push(elem);
							break;

						#endregion

						#region MemArea

						// Memory-area and memory-error tokens add no text and leave the stack as
						// it is.
						case TokenKind2.MemArea:
						case TokenKind2.MemAreaV:
						case TokenKind2.MemAreaA:
							break;

						#endregion

						#region MemErr

						case TokenKind2.MemErr:
						case TokenKind2.MemErrV:
						case TokenKind2.MemErrA:
							break;

						#endregion

						#region NameX

						case TokenKind2.NameX:
						case TokenKind2.NameXV:
						case TokenKind2.NameXA:
							{
								StringBuilder sbName = new StringBuilder();
								SpanToken span = (SpanToken)elem;
								// FirstCell is resolved through ExternSheet to a SupBook, and that
								// SupBook's kind decides the text form; LastCell picks the name
								// record inside it.
								SupBookRecord supBook = workbook.SupBooks[workbook.ExternSheet.GetSupBookIndex(span.FirstCell)];

								if (supBook.Kind == NameKind.AddIn)
								{
									// For add-ins only the defined name is emitted, and nothing at
									// all when the record is missing or not a DefinedNameRecord.
									RecordBase record = supBook.GetNameRecord(span.LastCell);
									if (record != null && record is DefinedNameRecord)
										sbName.Append(((DefinedNameRecord)record).Name);
								}
								else if (supBook.Kind == NameKind.External)
								{
									sbName.Append(supBook.WorkbookPath);
									sbName.Append(StringTable3.GetString("", 62556));

									RecordBase record = supBook.GetNameRecord(span.LastCell);
									if (record != null && record is DefinedNameRecord)
									{
										int sheetIndex = ((DefinedNameRecord)record).SheetIndex;
										// Insert at Length - 1 lands before the last character
										// already built: with path P and a one-character separator
										// S, inserting M at 0 gives MPS, the next insert gives
										// MPXS, and the sheet name N then gives MPXNS. SheetIndex
										// is one-based here, hence GetName(sheetIndex - 1).
										if (sheetIndex > 0)
										{
											sbName.Insert(0, StringTable3.GetString("", 57516));
											sbName.Insert(sbName.Length - 1, StringTable3.GetString("", 59896));
											sbName.Insert(sbName.Length - 1, supBook.GetName(sheetIndex - 1));
										}
										sbName.Append(((DefinedNameRecord)record).Name);
									}
								}
								else if (supBook.Kind == NameKind.Internal)
								{
									// The guard nameIndex < Count - 1 keeps nameIndex + 1 inside
									// Names; with 4 names, index 2 reads entry 3 and index 3
									// yields empty text.
									int nameIndex = span.FirstCell;
									if (nameIndex < workbook.Names.Count - 1)
										sbName.Append(workbook.Names[nameIndex + 1].Name);
									else
										sbName.Append("");
								}
								else
								{
									// This branch covers every kind other than add-in, external
									// and internal; only DDE/OLE also gets its display name first,
									// and all of them get the defined name wrapped between two
									// copies of the same text.
									if (supBook.Kind == NameKind.DdeOle)
									{
										sbName.Append(supBook.DisplayName);
										int slashPos = sbName.ToString().LastIndexOf('\\');
										if (slashPos >= 0)
										{
											sbName.Replace(StringTable3.GetString("", 58183), StringTable3.GetString("", 60065));
											sbName.Append(StringTable3.GetString("", 57692));
										}
										else
										{
											sbName.Replace('\u0003', '|');
											sbName.Append(StringTable3.GetString("", 62556));
										}
									}

									sbName.Append(StringTable3.GetString("", 60057));
									RecordBase record = supBook.GetNameRecord(span.LastCell);
									if (record != null && record is DefinedNameRecord)
										sbName.Append(((DefinedNameRecord)record).Name);
									sbName.Append(StringTable3.GetString("", 60057));
								}

								stack.Push(sbName);
								break;
							}

						#endregion

						#region Ref3d

						case TokenKind2.Ref3d:
						case TokenKind2.Ref3dV:
						case TokenKind2.Ref3dA:
							{
								StringBuilder sb = new StringBuilder();
								string tempStr = workbook.GetSheetReference(((Area3DRef)elem).SheetIndex);
								// When the sheet text equals this fixed comparison string, the
								// sheet text alone is pushed and the token's own text is dropped,
								// whether or not exporting.
								if (tempStr == StringTable3.GetString("nf^ci@f5iR", 62669))
									stack.Push(tempStr);
								else
								{
									// Only exported references go through QuoteSheetReference;
									// on-screen text keeps the sheet reference as the workbook
									// returns it.
									if (exporting)
										sb.Append(QuoteSheetReference(tempStr, exporter));
									else
										sb.Append(tempStr);
									sb.Append(elem.ToString());
									stack.Push(sb);
								}
								break;
							}

						#endregion

						#region Area3d

						case TokenKind2.Area3d:
						case TokenKind2.Area3dV:
						case TokenKind2.Area3dA:
							{
								StringBuilder sb = new StringBuilder();
								string tempStr = workbook.GetSheetReference(((MultiSheetRange)elem).SheetIndex);
								if (exporting)
									sb.Append(QuoteSheetReference(tempStr, exporter));
								else
									sb.Append(tempStr);
								// Here the token text is dropped only when exporting and the sheet
								// text matches the comparison string; in every other case sheet
								// text and token text are joined.
								if (!(tempStr == StringTable3.GetString("nf^ci@f5iR", 62669) && exporting))
									sb.Append(elem.ToString());
								stack.Push(sb);
								break;
							}

						#endregion

						#region RefErr3d

						case TokenKind2.RefErr3d:
						case TokenKind2.RefErr3dV:
						case TokenKind2.RefErr3dA:
							{
								StringBuilder sb = new StringBuilder();
								// RefErr3d always takes the plain sheet prefix, never quoted, in
								// both modes.
								sb.Append(workbook.GetSheetReference(((ErrorToken2)elem).SheetIndex));
								sb.Append(elem.ToString());
								stack.Push(sb);
								break;
							}

						#endregion

						#region AreaErr3d

						case TokenKind2.AreaErr3d:
						case TokenKind2.AreaErr3dV:
						case TokenKind2.AreaErr3dA:
							{
								StringBuilder sb = new StringBuilder();
								// AreaErr3d omits the sheet prefix when exporting, so only the
								// token text goes out.
								if (!exporting)
									sb.Append(workbook.GetSheetReference(((BooleanToken)elem).SheetIndex));
								sb.Append(elem.ToString());
								stack.Push(sb);
								break;
							}

						#endregion

						#region MemFunc

						case TokenKind2.MemFunc:
						case TokenKind2.MemFuncV:
						case TokenKind2.MemFuncA:
							break;

						#endregion

						#region CallInNativeDll

						case TokenKind2.CallInNativeDll:
							stack.Push(elem.ToString());
							break;

						#endregion

						default:
							// All remaining operands and constants use the selected culture, so
							// numbers print in the workbook locale or, when exporting,
							// invariantly.
							stack.Push(elem.ToString(culture));
							break;
					}
					break;

				case TokenClass.BinaryOperator:
					{
						StringBuilder arg = new StringBuilder();
						// Pushing the operator first lets the three pops produce left, operator,
						// right: with A and B on the stack and +, the pops give "+", then "+B",
						// and inserting A at the front gives "A+B".
						stack.Push(elem);
						arg.Append(stack.Pop().ToString());
						arg.Append(stack.Pop().ToString());
						arg.Insert(0, stack.Pop().ToString());
						stack.Push(arg);
						break;
					}

				case TokenClass.UnaryOperator:
					{
						StringBuilder arg = new StringBuilder();
						// Percent pushes a fixed suffix and pops it straight back, then inserts
						// the operand in front of it, so the operand comes first; other unary
						// operators put their text before the operand.
						if (elem is PercentToken)
						{
							stack.Push(StringTable3.GetString("", 60446));
							arg.Append(stack.Pop().ToString());
							arg.Insert(0, stack.Pop().ToString());
						}
						else
						{
							arg.Append(elem.ToString());
							// The count check lets a unary token on an empty stack emit just its
							// operator text instead of failing on Pop.
							if (stack.Count > 0)
								arg.Append(stack.Pop().ToString());
						}
						stack.Push(arg);
						break;
					}

				case TokenClass.Function:
					switch (elem.Id)
					{
						case TokenKind2.Func:
						case TokenKind2.FuncV:
						case TokenKind2.FuncA:
							{
								StringBuilder arg = new StringBuilder();
								// WordValue indexes FormulaFunctions.Functions, and that entry's
								// fixed ArgumentCount says how many operands to pop.
								int functionIndex = ((UInt16Token)elem).WordValue;

								for (int j = 0; j < FormulaFunctions.Functions[functionIndex].ArgumentCount; j++)
								{
									// Operands are popped last first and each is inserted at the
									// front, so the original order comes back: with x and y
									// stacked, j = 0 gives sep,y and j = 1 gives x,sep,y.
									arg.Insert(0, stack.Pop().ToString());
									if (j < FormulaFunctions.Functions[functionIndex].ArgumentCount - 1)
										arg.Insert(0, StringTable3.GetString("", 57753));
								}

								// Inserting the opening text, then px, then the name at position 0
								// yields name, px, opening text, arguments; sx is then appended
								// before the closing text.
								arg.Insert(0, StringTable3.GetString("", 63086));

								if (px != "")
								{
									arg.Insert(0, px);
									px = "";
								}

								arg.Insert(0, FormulaFunctions.Functions[functionIndex].Name);

								if (sx != "")
								{
									arg.Append(sx);
									sx = "";
								}

								arg.Append(StringTable3.GetString("", 58972));
								stack.Push(arg);
								break;
							}

						case TokenKind2.FuncVar:
						case TokenKind2.FuncVarV:
						case TokenKind2.FuncVarA:
							{
								StringBuilder arg = new StringBuilder();
								ReferenceFlagToken funcVar = (ReferenceFlagToken)elem;
								// Flags gives the number of stacked operands; when RowNumber is
								// 255 one of them is the function name, pushed before the
								// arguments, so it is subtracted here and popped after the
								// arguments below.
								int argumentCount = funcVar.Flags;
								argumentCount -= funcVar.RowNumber == 255 ? 1 : 0;

								for (int j = 0; j < argumentCount; j++)
								{
									arg.Insert(0, stack.Pop().ToString());
									if (j < argumentCount - 1)
									{
										// Fixed-argument calls always use a fixed separator;
										// variable-argument calls use the locale's ListSeparator
										// unless exporting.
										if (exporting)
											arg.Insert(0, StringTable3.GetString("", 57753));
										else
											arg.Insert(0, workbook.Locale.TextInfo.ListSeparator);
									}
								}

								arg.Insert(0, StringTable3.GetString("", 63086));

								if (px != "")
								{
									arg.Insert(0, px);
									px = "";
								}

								if (funcVar.RowNumber == 255)
									arg.Insert(0, stack.Pop().ToString());
								else
									arg.Insert(0, FormulaFunctions.Functions[funcVar.RowNumber].Name);

								if (sx != "")
								{
									arg.Append(sx);
									sx = "";
								}

								arg.Append(StringTable3.GetString("", 58972));
								stack.Push(arg);
								break;
							}
					}
					break;

				case TokenClass.Control:
					switch (elem.Id)
					{
						case TokenKind2.Paren:
							{
								StringBuilder arg = new StringBuilder();

								// A parenthesis wraps exactly one popped operand, with px placed
								// before the opening text and sx before the closing text.
								if (px != "")
								{
									arg.Append(px);
									px = "";
								}

								arg.Append(StringTable3.GetString("", 63086));
								arg.Append(stack.Pop().ToString());

								if (sx != "")
								{
									arg.Append(sx);
									sx = "";
								}

								arg.Append(StringTable3.GetString("", 58972));
								stack.Push(arg);
								break;
							}

						case TokenKind2.Attr:
							ConditionalJumpToken attr = (ConditionalJumpToken)elem;
							// Option 16 wraps one operand between a fixed prefix and the closing
							// text; 64 and 65 set spacing; any other option value changes nothing.
							switch (attr.Options)
							{
								case 16: // 0x10
									{
										StringBuilder arg = new StringBuilder();
										arg.Append(StringTable3.GetString("", 60460));
										arg.Append(stack.Pop().ToString());
										arg.Append(StringTable3.GetString("", 58972));
										stack.Push(arg);
										break;
									}
								case 64: // 0x40
								case 65: // 0x41
									{
										StringBuilder arg = new StringBuilder();
										byte data = attr.GetByte(3);
										char ch = (attr.GetByte(2) % 2 == 0) ? ' ' : '\u0008';
										for (int j = 0; j < data; j++)
											arg.Append(ch);

										switch (attr.GetByte(2))
										{
											case 0:
											case 1:
												stack.Prefix = arg.ToString();
												break;
											case 2:
											case 3:
												px = arg.ToString();
												break;
											case 4:
											case 5:
												sx = arg.ToString();
												break;
										}
										break;
									}
							}
							break;
					}
					break;
			}
		}

		// Every leftover entry is popped and inserted at the front, so the bottom of the stack
		// comes first; tokens still on the stack are printed with the culture. An empty stack
		// returns a fixed string instead.
		if (stack.Count > 0)
		{
			StringBuilder trimmedResult = new StringBuilder();

			while (stack.Count > 0)
			{
				object popItem = stack.Pop();
				if (popItem is FormulaToken)
				{
					FormulaToken popItemElement = (FormulaToken)popItem;
					trimmedResult.Insert(0, popItemElement.ToString(culture));
				}
				else
				{
					trimmedResult.Insert(0, popItem.ToString());
				}
			}

			return StringTable3.GetString("", 63014) + trimmedResult.ToString();
		}
		else
			return StringTable3.GetString("", 58393);
	}

	/// <summary>
	/// Converts the raw bytes into a TokenList, loading trailing data into the tokens that need it,
	/// so the list can later be turned into text without the bytes.
	/// </summary>
	public static TokenList ParseTokens(byte[] formula, Workbook workbook, WorkbookExporter exporter)
	{
		TokenList tokens = new TokenList();

		ushort shift = 2;

		// The first two bytes give the token-area length; adding the two-byte header gives its
		// end. A length of 5 makes cb 7, so tokens are read from offset 2 up to 6 and trailing
		// data from 7. The ushort cast wraps, so a length of 65534 or 65535 makes cb 0 or 1 and no
		// token is read.
		ushort cb = (ushort)(BitConverter.ToUInt16(formula, 0) + shift);
		// li starts right after the token area and moves forward by each trailing block's size, so
		// the blocks must be read in the same order as their tokens.
		ushort li = cb;

		for (; shift < cb; )
		{
			FormulaToken fu = FormulaToken.Create(formula, shift);

			switch (fu.ExtraInfo)
			{
				case TokenClass.Operand:
				case TokenClass.Constant:
					switch (fu.Id)
					{
						#region Extended

						case TokenKind2.Extended:
							{
								RecordHeader2 header = (RecordHeader2)fu;
								switch (header.Code)
								{
									case 1:
									case 2:
									case 3:
									case 7:
										tokens.Add(header);
										break;
									case 13:
									case 15:
										// The array token is read at li, not at shift, and li then
										// skips its Size so the next trailing block begins after
										// it.
										ArrayToken arrayToken = new ArrayToken(formula, li);
										li += arrayToken.Size;
										tokens.Add(arrayToken);
										break;
								}
								break;
							}

						#endregion

						#region Name

						case TokenKind2.Name:
						case TokenKind2.NameV:
						case TokenKind2.NameA:
							tokens.Add((NameToken2)fu);
							break;

						#endregion

						#region Array

						case TokenKind2.Array:
						case TokenKind2.ArrayV:
						case TokenKind2.ArrayA:
							((ArrayValue)fu).ReadValue(li, workbook.Locale);
							li += ((ArrayValue)fu).ValueSize;

							tokens.Add((ArrayValue)fu);
							break;

						#endregion

						#region MemArea

						case TokenKind2.MemArea:
						case TokenKind2.MemAreaV:
						case TokenKind2.MemAreaA:
							((SharedFormulaToken)fu).Start = li;
							li += ((SharedFormulaToken)fu).ByteSize;

							tokens.Add((SharedFormulaToken)fu);
							break;

						#endregion

						#region MemErr

						case TokenKind2.MemErr:
						case TokenKind2.MemErrV:
						case TokenKind2.MemErrA:
							((ErrorLiteralToken)fu).Position = li;
							li += ((ErrorLiteralToken)fu).Length;

							tokens.Add((ErrorLiteralToken)fu);
							break;

						#endregion

						#region NameX

						case TokenKind2.NameX:
						case TokenKind2.NameXV:
						case TokenKind2.NameXA:
							tokens.Add((SpanToken)fu);
							break;

						#endregion

						#region Ref3d

						case TokenKind2.Ref3d:
						case TokenKind2.Ref3dV:
						case TokenKind2.Ref3dA:
							tokens.Add((Area3DRef)fu);
							break;

						#endregion

						#region Area3d

						case TokenKind2.Area3d:
						case TokenKind2.Area3dV:
						case TokenKind2.Area3dA:
							tokens.Add((MultiSheetRange)fu);
							break;

						#endregion

						#region RefErr3d

						case TokenKind2.RefErr3d:
						case TokenKind2.RefErr3dV:
						case TokenKind2.RefErr3dA:
							tokens.Add((ErrorToken2)fu);
							break;

						#endregion

						#region AreaErr3d

						case TokenKind2.AreaErr3d:
						case TokenKind2.AreaErr3dV:
						case TokenKind2.AreaErr3dA:
							tokens.Add((BooleanToken)fu);
							break;

						#endregion

						#region MemFunc

						case TokenKind2.MemFunc:
						case TokenKind2.MemFuncV:
						case TokenKind2.MemFuncA:
							break;

						#endregion

						default:
							tokens.Add(fu);
							break;
					}
					break;

				case TokenClass.BinaryOperator:
					tokens.Add(fu);
					break;

				case TokenClass.UnaryOperator:
					tokens.Add(fu);
					break;

				case TokenClass.Function:
					switch (fu.Id)
					{
						case TokenKind2.Func:
						case TokenKind2.FuncV:
						case TokenKind2.FuncA:
							tokens.Add((UInt16Token)fu);
							break;
						case TokenKind2.FuncVar:
						case TokenKind2.FuncVarV:
						case TokenKind2.FuncVarA:
							tokens.Add((ReferenceFlagToken)fu);
							break;
					}
					break;

				case TokenClass.Control:
					switch (fu.Id)
					{
						case TokenKind2.Exp:
							tokens.Add((ReferenceToken)fu);
							break;
						case TokenKind2.Paren:
							tokens.Add(fu);
							break;
						case TokenKind2.Attr:
							tokens.Add((ConditionalJumpToken)fu);
							break;
					}
					break;
			}

			// shift advances by the token's own size, so the next token begins right after it; a
			// token class or function or control id not handled above is read and skipped.
			shift += fu.Size;
		}

		return tokens;
	}

	public static string DecompileBytes(byte[] formula, Worksheet worksheet, WorkbookExporter exporter)
	{
		Workbook workbook = worksheet.ParentWorkbook;
		bool exporting = exporter != null;

		CultureInfo culture = workbook.Locale;

		PrefixedStack stack = new PrefixedStack();

		FormulaToken elem;

		ushort shift = 2;

		ushort cb = (ushort)(BitConverter.ToUInt16(formula, 0) + shift);
		ushort li = cb;

		String px = "", sx = "";

		for (; shift < cb; )
		{
			elem = FormulaToken.Create(formula, shift);

			switch (elem.ExtraInfo)
			{
				case TokenClass.Operand:
				case TokenClass.Constant:
					switch (elem.Id)
					{
						#region Extended

						case TokenKind2.Extended:
							{
								RecordHeader2 header = (RecordHeader2)elem;
								switch (header.Code)
								{
									case 1:
										stack.Push(FormulaErrorConverter.FormulaErrorToText(29));
										break;
									case 2:
									case 3:
									case 7:
										stack.Push(worksheet[header.Length, header.LowByte].ValueAsString);
										break;
									case 13:
									case 15:
										{
											// The array token is read at li and li advanced past
											// it before the cell values are joined, keeping later
											// trailing blocks aligned.
											ArrayToken a = new ArrayToken(formula, li);
											li += a.Size;

											StringBuilder arg = new StringBuilder();

											for (ushort j = 0; j < a.CellCount; j++)
											{
												arg.Append(worksheet[a.GetRow(j), a.GetColumn(j)].ValueAsString);

												if (j < a.CellCount - 1)
													arg.Append(StringTable3.GetString("", 62269));
											}

											stack.Push(arg.ToString());
											break;
										}
								}
								break;
							}

						#endregion

						#region Name

						case TokenKind2.Name:
						case TokenKind2.NameV:
						case TokenKind2.NameA:
							stack.Push(workbook.Names[((NameToken2)elem).NameIndex].Name);
							break;

						#endregion

						#region Array

						case TokenKind2.Array:
						case TokenKind2.ArrayV:
						case TokenKind2.ArrayA:
							((ArrayValue)elem).ReadValue(li, workbook.Locale);
							li += ((ArrayValue)elem).ValueSize;

							stack.Push(elem);
							break;

						#endregion

						#region MemArea

						case TokenKind2.MemArea:
						case TokenKind2.MemAreaV:
						case TokenKind2.MemAreaA:
							((SharedFormulaToken)elem).Start = li;
							li += ((SharedFormulaToken)elem).ByteSize;
							break;

						#endregion

						#region MemErr

						case TokenKind2.MemErr:
						case TokenKind2.MemErrV:
						case TokenKind2.MemErrA:
							((ErrorLiteralToken)elem).Position = li;
							li += ((ErrorLiteralToken)elem).Length;
							break;

						#endregion

						#region NameX

						case TokenKind2.NameX:
						case TokenKind2.NameXV:
						case TokenKind2.NameXA:
							{
								StringBuilder sbName = new StringBuilder();
								SpanToken span = (SpanToken)elem;
								SupBookRecord supBook = workbook.SupBooks[workbook.ExternSheet.GetSupBookIndex(span.FirstCell)];

								if (supBook.Kind == NameKind.AddIn)
								{
									RecordBase record = supBook.GetNameRecord(span.LastCell);
									if (record != null && record is DefinedNameRecord)
										sbName.Append(((DefinedNameRecord)record).Name);
								}
								else if (supBook.Kind == NameKind.External)
								{
									sbName.Append(supBook.WorkbookPath);
									sbName.Append(StringTable3.GetString("", 59050));

									RecordBase record = supBook.GetNameRecord(span.LastCell);
									if (record != null && record is DefinedNameRecord)
									{
										int sheetIndex = ((DefinedNameRecord)record).SheetIndex;
										if (sheetIndex > 0)
										{
											sbName.Insert(0, StringTable3.GetString("", 60584));
											sbName.Insert(sbName.Length - 1, StringTable3.GetString("", 63339));
											sbName.Insert(sbName.Length - 1, supBook.GetName(sheetIndex - 1));
										}
										sbName.Append(((DefinedNameRecord)record).Name);
									}
								}
								else
								{
									if (supBook.Kind == NameKind.DdeOle)
									{
										sbName.Append(supBook.DisplayName);
										int slashPos = sbName.ToString().LastIndexOf('\\');
										if (slashPos >= 0)
										{
											sbName.Replace(StringTable3.GetString("", 60545), StringTable3.GetString("", 58793));
											sbName.Append(StringTable3.GetString("", 58367));
										}
										else
										{
											sbName.Replace('\u0003', '|');
											sbName.Append(StringTable3.GetString("", 59050));
										}
									}

									sbName.Append(StringTable3.GetString("", 59209));
									RecordBase record = supBook.GetNameRecord(span.LastCell);
									if (record != null && record is DefinedNameRecord)
										sbName.Append(((DefinedNameRecord)record).Name);
									sbName.Append(StringTable3.GetString("", 59209));
								}

								stack.Push(sbName);
								break;
							}

						#endregion

						#region Ref3d

						case TokenKind2.Ref3d:
						case TokenKind2.Ref3dV:
						case TokenKind2.Ref3dA:
							{
								StringBuilder sb = new StringBuilder();
								string tempStr = workbook.GetSheetReference(((Area3DRef)elem).SheetIndex);
								// Unlike the token-list form, the sheet text is never compared
								// here, so sheet text and token text are always joined.
								if (exporting)
									sb.Append(QuoteSheetReference(tempStr, exporter));
								else
									sb.Append(tempStr);
								sb.Append(elem.ToString());
								stack.Push(sb);
								break;
							}

						#endregion

						#region Area3d

						case TokenKind2.Area3d:
						case TokenKind2.Area3dV:
						case TokenKind2.Area3dA:
							{
								StringBuilder sb = new StringBuilder();
								string tempStr = workbook.GetSheetReference(((MultiSheetRange)elem).SheetIndex);
								if (exporting)
									sb.Append(QuoteSheetReference(tempStr, exporter));
								else
									sb.Append(tempStr);
								if (!(tempStr == StringTable3.GetString("", 62765) && exporting))
									sb.Append(elem.ToString());
								stack.Push(sb);
								break;
							}

						#endregion

						#region RefErr3d

						case TokenKind2.RefErr3d:
						case TokenKind2.RefErr3dV:
						case TokenKind2.RefErr3dA:
							{
								StringBuilder sb = new StringBuilder();
								sb.Append(workbook.GetSheetReference(((ErrorToken2)elem).SheetIndex));
								sb.Append(elem.ToString());
								stack.Push(sb);
								break;
							}

						#endregion

						#region AreaErr3d

						case TokenKind2.AreaErr3d:
						case TokenKind2.AreaErr3dV:
						case TokenKind2.AreaErr3dA:
							{
								StringBuilder sb = new StringBuilder();
								if (!exporting)
									sb.Append(workbook.GetSheetReference(((BooleanToken)elem).SheetIndex));
								sb.Append(elem.ToString());
								stack.Push(sb);
								break;
							}

						#endregion

						#region MemFunc

						case TokenKind2.MemFunc:
						case TokenKind2.MemFuncV:
						case TokenKind2.MemFuncA:
							break;

						#endregion

						default:
							stack.Push(elem.ToString(culture));
							break;
					}
					break;

				case TokenClass.BinaryOperator:
					{
						StringBuilder arg = new StringBuilder();
						stack.Push(elem);
						arg.Append(stack.Pop().ToString());
						arg.Append(stack.Pop().ToString());
						arg.Insert(0, stack.Pop().ToString());
						stack.Push(arg);
						break;
					}

				case TokenClass.UnaryOperator:
					{
						StringBuilder arg = new StringBuilder();
						if (elem is PercentToken)
						{
							stack.Push(StringTable3.GetString("gl]it[2i@f5iR^", 61096));
							arg.Append(stack.Pop().ToString());
							arg.Insert(0, stack.Pop().ToString());
						}
						else
							arg.Append(elem.ToString() + stack.Pop().ToString());
						stack.Push(arg);
						break;
					}

				case TokenClass.Function:
					switch (elem.Id)
					{
						case TokenKind2.Func:
						case TokenKind2.FuncV:
						case TokenKind2.FuncA:
							{
								StringBuilder arg = new StringBuilder();
								int functionIndex = ((UInt16Token)elem).WordValue;

								for (int j = 0; j < FormulaFunctions.Functions[functionIndex].ArgumentCount; j++)
								{
									arg.Insert(0, stack.Pop().ToString());
									if (j < FormulaFunctions.Functions[functionIndex].ArgumentCount - 1)
										arg.Insert(0, StringTable3.GetString("", 62205));
								}

								arg.Insert(0, StringTable3.GetString("", 59869));

								if (px != "")
								{
									arg.Insert(0, px);
									px = "";
								}

								arg.Insert(0, FormulaFunctions.Functions[functionIndex].Name);

								if (sx != "")
								{
									arg.Append(sx);
									sx = "";
								}

								arg.Append(StringTable3.GetString("", 59335));
								stack.Push(arg);
								break;
							}

						case TokenKind2.FuncVar:
						case TokenKind2.FuncVarV:
						case TokenKind2.FuncVarA:
							{
								StringBuilder arg = new StringBuilder();
								ReferenceFlagToken funcVar = (ReferenceFlagToken)elem;
								int argumentCount = funcVar.Flags;
								argumentCount -= funcVar.RowNumber == 255 ? 1 : 0;

								for (int j = 0; j < argumentCount; j++)
								{
									arg.Insert(0, stack.Pop().ToString());
									if (j < argumentCount - 1)
									{
										if (exporting)
											arg.Insert(0, StringTable3.GetString("", 62205));
										else
											arg.Insert(0, workbook.Locale.TextInfo.ListSeparator);
									}
								}

								arg.Insert(0, StringTable3.GetString("", 59869));

								if (px != "")
								{
									arg.Insert(0, px);
									px = "";
								}

								if (funcVar.RowNumber == 255)
									arg.Insert(0, stack.Pop().ToString());
								else
									arg.Insert(0, FormulaFunctions.Functions[funcVar.RowNumber].Name);

								if (sx != "")
								{
									arg.Append(sx);
									sx = "";
								}

								arg.Append(StringTable3.GetString("", 59335));
								stack.Push(arg);
								break;
							}
					}
					break;

				case TokenClass.Control:
					switch (elem.Id)
					{
						case TokenKind2.Paren:
							{
								StringBuilder arg = new StringBuilder();

								if (px != "")
								{
									arg.Append(px);
									px = "";
								}

								arg.Append(StringTable3.GetString("", 59869));
								arg.Append(stack.Pop().ToString());

								if (sx != "")
								{
									arg.Append(sx);
									sx = "";
								}

								arg.Append(StringTable3.GetString("", 59335));
								stack.Push(arg);
								break;
							}

						case TokenKind2.Attr:
							ConditionalJumpToken attr = (ConditionalJumpToken)elem;
							switch (attr.Options)
							{
								case 16: // 0x10
									{
										StringBuilder arg = new StringBuilder();
										arg.Append(StringTable3.GetString("", 57991));
										arg.Append(stack.Pop().ToString());
										arg.Append(StringTable3.GetString("", 59335));
										stack.Push(arg);
										break;
									}
								case 64: // 0x40
								case 65: // 0x41
									{
										StringBuilder arg = new StringBuilder();
										byte data = attr.GetByte(3);
										char ch = (attr.GetByte(2) % 2 == 0) ? ' ' : '\u0008';
										for (int j = 0; j < data; j++)
											arg.Append(ch);

										switch (attr.GetByte(2))
										{
											case 0:
											case 1:
												stack.Prefix = arg.ToString();
												break;
											case 2:
											case 3:
												px = arg.ToString();
												break;
											case 4:
											case 5:
												sx = arg.ToString();
												break;
										}
										break;
									}
							}
							break;
					}
					break;
			}

			shift += elem.Size;
		}

		// Only the top entry is returned; anything below it on the stack is left out of the text.
		if (stack.Count > 0)
			return StringTable3.GetString("", 61121) + stack.Pop().ToString();
		else
			return StringTable3.GetString("", 58930);
	}

	/// <summary>
	/// An empty input returns an empty string. Otherwise every occurrence of a fixed string is
	/// removed first, and a ']' splits the text into a bracketed part and the sheet part after the
	/// last ']'.
	/// </summary>
	private static string QuoteSheetReference(string str, WorkbookExporter exporter)
	{
		StringBuilder res = new StringBuilder();
		if (str.Length > 0)
		{
			str = str.Replace(StringTable3.GetString("", 59344), "");

			int mockPos = str.LastIndexOf(']');
			if (mockPos > -1)
			{
				res.Append(str.Substring(mockPos + 1));
				// The part before ']' is cleaned of a marker string and looked up as a drawing
				// target; a hit becomes the marker, the one-based position and a closing string,
				// so index 0 becomes 1, while a miss keeps the cleaned text.
				str = str.Substring(0, mockPos).Replace(StringTable3.GetString("cf^yi@f5iR", 62734), "");
				int index = exporter.IndexOfDrawingTarget(str);
				if (index > -1)
				{
					index++;
					res.Insert(0, StringTable3.GetString("cf^yi@f5iR", 62734) + index.ToString() + StringTable3.GetString("", 58140));
				}
				else
					res.Insert(0, str);
			}
			else
				res.Append(str);

			string result = res.ToString();
			// Wrapping happens only when there is a space after the first character and the text
			// ends with '!'; the '!' is cut off and the text placed between two fixed strings, so
			// a space at position 0 alone does not trigger it.
			if (result.IndexOf(' ') > 0 && result[result.Length - 1] == '!')
				result = StringTable3.GetString("", 59344) + result.Substring(0, result.Length - 1) + StringTable3.GetString("", 61052);

			return result;
		}

		return string.Empty;
	}
}
