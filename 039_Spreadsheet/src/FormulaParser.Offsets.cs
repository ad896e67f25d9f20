/*
 * Shifts and rewrites formula references, in both the compiled byte form and the text form, and
 * turns sheet-qualified reference strings into tokens backed by the workbook's external-sheet and
 * reference tables. The byte paths walk a two-byte length prefix followed by tokens that
 * FormulaToken.Create decodes, advancing by each token's Size. The text path splits the formula on
 * the delimiter set built in the static constructor and uses ClassifyOperand to find references.
 * The Resolve methods share one lookup-or-append step on wb.referenceTable, whose entry index
 * becomes the index stored in the returned token.
 */
using System;
using System.Globalization;
using System.Text;
using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.BaseClasses;

internal partial class FormulaParser
{
	/// <summary>
	/// Kinds that ClassifyOperand reports for an operand; OffsetFormulaText sets Function itself
	/// when '(' follows the operand and rewrites only CellReference and AreaReference, leaving
	/// every other kind unchanged.
	/// </summary>
	private enum OperandKind
	{
		Unknown = 0,
		Number = 1,
		Text = 2,
		Boolean = 3,
		Error = 4,
		Array = 5,
		CellReference = 6,
		NamedRange = 7,
		AreaReference = 8,
		Formula = 9,
		Function = 10,
		Operator = 11,
		Separator = 12
	}

	internal enum ValueKind
	{
		Option0 = 0,
		Option1 = 1,
		Option2 = 2,
		Option3 = 3,
		Option4 = 4,
		Option5 = 5,
		Option6 = 6,
		Option7 = 7
	}

	/// <summary>
	/// Compiles the formula under a temporarily replaced workbook locale and returns the bytes that
	/// CompileFormula produced.
	/// </summary>
	public static byte[] CompileFormulaBytes(string Source, Workbook Workbook)
	{
		ByteList bytes = new ByteList();
		CultureInfo locale = Workbook.Locale;
		try
		{
			// The swap is visible to anything that reads Workbook.Locale while CompileFormula
			// runs.
			Workbook.Locale = new CultureInfo(StringTable3.GetString("", 57416));
			bytes.AddRange(CompileFormula(Source, Workbook));
		}
		finally
		{
			// Runs even when CompileFormula throws, so the caller's locale always comes back.
			Workbook.Locale = locale;
		}
		return bytes.ToArray();
	}

	/// <summary>
	/// Adds iDx to every relative row and iDy to every relative column of the RefN and AreaN token
	/// families, and leaves all other tokens as they are.
	/// </summary>
	public static byte[] OffsetFormulaBytes(byte[] buf, uint iDx, uint iDy)
	{
		// The tokens are created over the clone, so the direct byte writes below land in the
		// returned array and not in buf.
		byte[] array = (byte[])buf.Clone();
		// The first two bytes hold the token byte count: a count of 7 gives end 9, so tokens are
		// read from position 2 through 8.
		ushort end = (ushort)(BitConverter.ToUInt16(buf, 0) + 2);
		ushort position = 2;
		while (position < end)
		{
			FormulaToken token = FormulaToken.Create(array, position);
			switch (token.tokenType)
			{
			case TokenKind2.RefN:
			case TokenKind2.RefNV:
			case TokenKind2.RefNA:
			{
				CellRefValueToken cellToken = (CellRefValueToken)token;
				// The row wraps once at 65536: row 65530 plus 10 gives 65540, which becomes 4.
				// Columns wrap at 256 in the same way, so 250 plus 10 gives 4.
				if (cellToken.RowRelative)
				{
					cellToken.Row += iDx;
					if (cellToken.Row > 65535u)
					{
						cellToken.Row -= 65536u;
					}
				}
				if (cellToken.ColumnRelative)
				{
					cellToken.Column += iDy;
					if (cellToken.Column > 255u)
					{
						cellToken.Column -= 256u;
					}
				}
				switch (token.tokenType)
				{
				case TokenKind2.RefN:
					// After shifting, the token's type byte is overwritten with a fixed code
					// chosen per variant; the three codes differ by 32, and the area codes below
					// follow the same pattern one higher.
					array[position] = 36;
					break;
				case TokenKind2.RefNV:
					array[position] = 68;
					break;
				case TokenKind2.RefNA:
					array[position] = 100;
					break;
				}
				break;
			}
			case TokenKind2.AreaN:
			case TokenKind2.AreaNV:
			case TokenKind2.AreaNA:
			{
				cvh areaToken = (cvh)token;
				if (areaToken.FirstRowRelative)
				{
					areaToken.FirstRow += iDx;
					if (areaToken.FirstRow > 65535u)
					{
						areaToken.FirstRow -= 65536u;
					}
				}
				if (areaToken.FirstColumnRelative)
				{
					areaToken.FirstColumn += iDy;
					if (areaToken.FirstColumn > 255u)
					{
						areaToken.FirstColumn -= 256u;
					}
				}
				if (areaToken.LastRowRelative)
				{
					areaToken.LastRow += iDx;
					if (areaToken.LastRow > 65535u)
					{
						areaToken.LastRow -= 65536u;
					}
				}
				if (areaToken.LastColumnRelative)
				{
					areaToken.LastColumn += iDy;
					if (areaToken.LastColumn > 255u)
					{
						areaToken.LastColumn -= 256u;
					}
				}
				switch (token.tokenType)
				{
				case TokenKind2.AreaN:
					array[position] = 37;
					break;
				case TokenKind2.AreaNV:
					array[position] = 69;
					break;
				case TokenKind2.AreaNA:
					array[position] = 101;
					break;
				}
				break;
			}
			}
			// Base tokens of an unrecognised type have Size 1, so the walk still moves forward one
			// byte for them.
			position += token.Size;
		}
		return array;
	}

	/// <summary>
	/// Shifts relative cell and area references inside formula text by splicing new reference text
	/// in place of the old. Rows get iDx and columns get iDy, with no wrap at the sheet limits,
	/// unlike OffsetFormulaBytes.
	/// </summary>
	public static string OffsetFormulaText(string formula, uint iDx, uint iDy)
	{
		string text = StripUnquotedSpaces(formula);
		// The delimiters are the alrt characters plus ','; a run of non-delimiter characters
		// collects in stringBuilder as the current operand.
		char[] array = new char[alrt.Length + 1];
		alrt.CopyTo(array, 0);
		array[alrt.Length] = ',';
		StringBuilder stringBuilder = new StringBuilder();
		int index = 0;
		while (index < text.Length)
		{
			// A single leading '+' is dropped, so "+A1" is scanned as "A1".
			if (index == 0 && text[index] == '+')
			{
				index++;
			}
			switch (text[index])
			{
			// String literals, array constants and error literals are jumped over whole. They
			// throw if operand text is pending or if the opening character is the last one, and
			// they clear the buffer so nothing inside them is shifted.
			case '"':
				if (stringBuilder.Length > 0 || !(index + 1 < text.Length))
				{
					throw new SpreadsheetFormulaException(StringTable3.GetString("", 62344));
				}
				index++;
				while (text[index] != '"')
				{
					index++;
					if (!(index < text.Length))
					{
						throw new SpreadsheetFormulaException(StringTable3.GetString("", 62344));
					}
				}
				index++;
				stringBuilder.Remove(0, stringBuilder.Length);
				break;
			case '{':
				if (stringBuilder.Length > 0 || !(index + 1 < text.Length))
				{
					throw new SpreadsheetFormulaException(StringTable3.GetString("", 62344));
				}
				index++;
				while (text[index] != '}')
				{
					index++;
					if (!(index < text.Length))
					{
						throw new SpreadsheetFormulaException(StringTable3.GetString("", 62344));
					}
				}
				index++;
				stringBuilder.Remove(0, stringBuilder.Length);
				break;
			case '#':
				if (stringBuilder.Length > 0 || !(index + 1 < text.Length))
				{
					throw new SpreadsheetFormulaException(StringTable3.GetString("", 62344));
				}
				// Tries each error text for codes below DefaultErrorCode against the text at
				// index. The first match moves past it and the break skips the throw. Reaching the
				// last code without a match throws.
				for (byte code = 0; code < FormulaErrorConverter.DefaultErrorCode; code++)
				{
					string errorText = FormulaErrorConverter.IndexToText(code);
					if (index + errorText.Length <= text.Length)
					{
						string candidate = text.Substring(index, errorText.Length);
						if (candidate == errorText)
						{
							index += errorText.Length;
							break;
						}
					}
					if (code == FormulaErrorConverter.DefaultErrorCode - 1)
					{
						throw new SpreadsheetFormulaException(StringTable3.GetString("", 62344));
					}
				}
				stringBuilder.Remove(0, stringBuilder.Length);
				break;
			}
			// A delimiter with pending operand text ends the operand; index still points at that
			// delimiter here.
			if (index < text.Length && ContainsChar(text[index], array) && stringBuilder.Length > 0)
			{
				string operand = stringBuilder.ToString();
				OperandKind kind;
				object value;
				// An operand followed directly by '(' is a function name and is never rewritten.
				if (index < text.Length && text[index] == '(')
				{
					kind = OperandKind.Function;
					value = null;
				}
				else
				{
					kind = ClassifyOperand(operand, out value);
				}
				switch (kind)
				{
				case OperandKind.CellReference:
				{
					if (value is CellRefToken)
					{
						CellRefToken cellRef = (CellRefToken)value;
						if (cellRef.RowRelative)
						{
							cellRef.Row += iDx;
						}
						if (cellRef.ColumnRelative)
						{
							cellRef.Column += iDy;
						}
						// Splices the shifted text in and moves index by the length change so it
						// lands on the same delimiter. Shifting "A9+1" by one row replaces "A9"
						// with "A10", and index goes from 2 to 3, which is still the '+'.
						text = text.Remove(index - operand.Length, operand.Length);
						text = text.Insert(index - operand.Length, cellRef.ToString());
						index += cellRef.ToString().Length - operand.Length;
					}
					break;
				}
				case OperandKind.AreaReference:
				{
					if (value is AbsoluteRangeReference)
					{
						AbsoluteRangeReference range = (AbsoluteRangeReference)value;
						if (range.FirstRowRelative)
						{
							range.FirstRow += iDx;
						}
						if (range.FirstColumnRelative)
						{
							range.FirstColumn += iDy;
						}
						if (range.LastRowRelative)
						{
							range.LastRow += iDx;
						}
						if (range.LastColumnRelative)
						{
							range.LastColumn += iDy;
						}
						text = text.Remove(index - operand.Length, operand.Length);
						text = text.Insert(index - operand.Length, range.ToString());
						index += range.ToString().Length - operand.Length;
					}
					break;
				}
				}
				// Steps over the second character of "<>", "<=" and ">=" together with the first.
				if (index < text.Length - 1 && ((text[index] == '<' && (text[index + 1] == '>' || text[index + 1] == '=')) || (text[index] == '>' && text[index + 1] == '=')))
				{
					index++;
				}
				stringBuilder.Remove(0, stringBuilder.Length);
			}
			else if (index < text.Length && (stringBuilder.Length != 0 || !ContainsChar(text[index], array)))
			{
				// Characters are appended only while an operand is open or when they are not
				// delimiters, so leading delimiters never start an operand.
				stringBuilder.Append(text[index]);
			}
			index++;
		}
		// An operand that runs to the end of the text has no closing delimiter, so it is
		// classified here, without the function check.
		if (stringBuilder.Length > 0)
		{
			string lastOperand = stringBuilder.ToString();
			object lastValue;
			switch (ClassifyOperand(lastOperand, out lastValue))
			{
			case OperandKind.CellReference:
			{
				if (lastValue is CellRefToken)
				{
					CellRefToken lastCell = (CellRefToken)lastValue;
					if (lastCell.RowRelative)
					{
						lastCell.Row += iDx;
					}
					if (lastCell.ColumnRelative)
					{
						lastCell.Column += iDy;
					}
					// The old operand is cut from the end and the shifted text is appended in its
					// place; when the operand was the whole text, it is inserted at 0.
					text = text.Remove(text.Length - lastOperand.Length, lastOperand.Length);
					if (text.Length > 0)
					{
						text = text.Insert(text.Length, lastCell.ToString());
					}
					else
					{
						text = text.Insert(0, lastCell.ToString());
					}
				}
				break;
			}
			case OperandKind.AreaReference:
			{
				if (lastValue is AbsoluteRangeReference)
				{
					// Each of the four range corners moves only if its own relative flag is set,
					// so "$A1:B2" keeps column A fixed while B moves.
					AbsoluteRangeReference lastRange = (AbsoluteRangeReference)lastValue;
					if (lastRange.FirstRowRelative)
					{
						lastRange.FirstRow += iDx;
					}
					if (lastRange.FirstColumnRelative)
					{
						lastRange.FirstColumn += iDy;
					}
					if (lastRange.LastRowRelative)
					{
						lastRange.LastRow += iDx;
					}
					if (lastRange.LastColumnRelative)
					{
						lastRange.LastColumn += iDy;
					}
					text = text.Remove(text.Length - lastOperand.Length, lastOperand.Length);
					if (text.Length > 0)
					{
						text = text.Insert(text.Length - lastOperand.Length, lastRange.ToString());
					}
					else
					{
						text = text.Insert(0, lastRange.ToString());
					}
				}
				break;
			}
			}
		}
		return text;
	}

	/// <summary>
	/// Shifts relative parts of Ref, Area, Ref3D and Area3D tokens in the list that alie returns,
	/// and leaves the RefN and AreaN families to OffsetFormulaBytes. The offsets are signed here.
	/// </summary>
	public static TokenList OffsetTokens(TokenList oldformula, int iDx, int iDy)
	{
		TokenList tokens = oldformula.alie();
		for (int i = 0; i < tokens.auvt; i++)
		{
			FormulaToken token = tokens[i];
			switch (token.tokenType)
			{
			case TokenKind2.Ref:
			case TokenKind2.RefV:
			case TokenKind2.RefA:
			{
				CellRefToken cellRef = (CellRefToken)token;
				if (cellRef.RowRelative)
				{
					// Widening to long lets a negative int offset be added to the uint row: 5 plus
					// -2 gives 3 before the result is cast back to uint.
					cellRef.Row = (uint)((long)cellRef.Row + (long)iDx);
				}
				if (cellRef.ColumnRelative)
				{
					cellRef.Column = (uint)((long)cellRef.Column + (long)iDy);
				}
				break;
			}
			case TokenKind2.Ref3D:
			case TokenKind2.Ref3DV:
			case TokenKind2.Ref3DA:
			{
				Area3DRef sheetRef = (Area3DRef)token;
				if (sheetRef.RowRelative)
				{
					sheetRef.Row = (uint)((long)sheetRef.Row + (long)iDx);
				}
				if (sheetRef.ColumnRelative)
				{
					sheetRef.Column = (uint)((long)sheetRef.Column + (long)iDy);
				}
				break;
			}
			case TokenKind2.Area:
			case TokenKind2.AreaV:
			case TokenKind2.AreaA:
			{
				AbsoluteRangeReference range = (AbsoluteRangeReference)token;
				if (range.FirstRowRelative)
				{
					range.FirstRow = (uint)((long)range.FirstRow + (long)iDx);
				}
				if (range.FirstColumnRelative)
				{
					range.FirstColumn = (uint)((long)range.FirstColumn + (long)iDy);
				}
				if (range.LastRowRelative)
				{
					range.LastRow = (uint)((long)range.LastRow + (long)iDx);
				}
				if (range.LastColumnRelative)
				{
					range.LastColumn = (uint)((long)range.LastColumn + (long)iDy);
				}
				break;
			}
			case TokenKind2.Area3D:
			case TokenKind2.Area3DV:
			case TokenKind2.Area3DA:
			{
				MultiSheetRange sheetRange = (MultiSheetRange)token;
				if (sheetRange.FirstRowRelative)
				{
					sheetRange.FirstRow = (uint)((long)sheetRange.FirstRow + (long)iDx);
				}
				if (sheetRange.FirstColumnRelative)
				{
					sheetRange.FirstColumn = (uint)((long)sheetRange.FirstColumn + (long)iDy);
				}
				if (sheetRange.LastRowRelative)
				{
					sheetRange.LastRow = (uint)((long)sheetRange.LastRow + (long)iDx);
				}
				if (sheetRange.LastColumnRelative)
				{
					sheetRange.LastColumn = (uint)((long)sheetRange.LastColumn + (long)iDy);
				}
				break;
			}
			}
		}
		return tokens;
	}

	/// <summary>
	/// Resolves a "[book]sheet" or "[book]first:last" prefix and a range address into a 3D area
	/// token. Any sheetname without '[' is rejected.
	/// </summary>
	internal static FormulaToken ResolveAreaReference(string sheetname, string refname, Workbook wb)
	{
		if (sheetname.IndexOf('[') <= -1)
		{
			throw new SpreadsheetReferenceException(string.Format(StringTable3.GetString("", 59230), sheetname));
		}
		// For "'[2]Data'", the sheet part "Data'" loses its first apostrophe and becomes "Data".
		// The book part "'[2" loses '[' and then the apostrophe, leaving "2". Only the first
		// apostrophe in each part is removed.
		string sheet = sheetname.Substring(sheetname.IndexOf(']') + 1);
		if (sheet.IndexOf('\'') > -1)
		{
			sheet = sheet.Remove(sheet.IndexOf('\''), 1);
		}
		string text = sheetname.Substring(0, sheetname.IndexOf(']'));
		text = text.Remove(text.IndexOf('['), 1);
		if (text.IndexOf('\'') > -1)
		{
			text = text.Remove(text.IndexOf('\''), 1);
		}
		int bookIndex;
		try
		{
			// A numeric book part is used directly as the index. Otherwise the bare catch falls
			// back to a backwards search of externalSheets on auiw, which leaves -1 when nothing
			// matches.
			bookIndex = int.Parse(text);
		}
		catch
		{
			bookIndex = wb.externalSheets.Count - 1;
			while (bookIndex > -1 && text != wb.externalSheets[bookIndex].auiw)
			{
				bookIndex--;
			}
		}
		if (bookIndex > -1)
		{
			// The sheet indexes stay 65535 when no sheet name matches.
			ushort firstSheet = 65535;
			ushort lastSheet = 65535;
			// For "first:last", both names are compared against every sheet, and a later match
			// overwrites an earlier one.
			if (sheet.IndexOf(':') > -1)
			{
				string firstName = sheet.Substring(0, sheet.IndexOf(':'));
				string lastName = sheet.Substring(sheet.IndexOf(':') + 1);
				for (ushort j = 0; j < wb.externalSheets[bookIndex - 1].auiy; j++)
				{
					if (firstName == wb.externalSheets[bookIndex - 1].ajen(j))
					{
						firstSheet = j;
					}
					if (lastName == wb.externalSheets[bookIndex - 1].ajen(j))
					{
						lastSheet = j;
					}
				}
			}
			else
			{
				// For a single sheet, the first matching name sets both ends and stops the search.
				for (ushort j = 0; j < wb.externalSheets[bookIndex].auiy; j++)
				{
					if (sheet == wb.externalSheets[bookIndex].ajen(j))
					{
						firstSheet = j;
						lastSheet = j;
						break;
					}
				}
			}
			// The reference table is created on first use, so the lookup below works on an empty
			// table.
			if (wb.referenceTable == null)
			{
				wb.referenceTable = new ExternSheetTable();
			}
			int entry = -1;
			// Entries are keyed by the triple (book, first sheet, last sheet); an existing match
			// is reused and only a new triple is appended, taking the last index.
			for (ushort j = 0; j < wb.referenceTable.EntryCount; j++)
			{
				if (wb.referenceTable.GetFirstValue(j) == bookIndex && wb.referenceTable.GetSecondValue(j) == firstSheet && wb.referenceTable.GetThirdValue(j) == lastSheet)
				{
					entry = j;
					break;
				}
			}
			if (entry <= -1)
			{
				wb.referenceTable.AddEntry((ushort)bookIndex, firstSheet, lastSheet);
				entry = wb.referenceTable.EntryCount - 1;
			}
			// The token stores the table entry index, not the book or sheet indexes.
			return new MultiSheetRange((ushort)entry, CellRangeAddress.GetCellRangeAddress(refname));
		}
		throw new SpreadsheetReferenceException(string.Format(StringTable3.GetString("", 59308), sheetname));
	}

	/// <summary>
	/// Registers refName as a defined name on the external book whose auiw equals sheetname, and
	/// returns an error reference token tied to that book's table entry. An unmatched book throws.
	/// </summary>
	internal static FormulaToken ResolveErrorReference(string sheetname, string refName, Workbook wb)
	{
		int sheetIndex = wb.externalSheets.Count - 1;
		while (sheetIndex > -1 && sheetname != wb.externalSheets[sheetIndex].auiw)
		{
			sheetIndex--;
		}
		if (sheetIndex > -1)
		{
			// The name record is built with a fixed two-byte payload and flag 0.
			wb.externalSheets[sheetIndex].ajep(new DefinedNameRecord(refName, new byte[]
			{
				28,
				23
			}, 0));
			if (wb.referenceTable == null)
			{
				wb.referenceTable = new ExternSheetTable();
			}
			int entry = -1;
			for (ushort j = 0; j < wb.referenceTable.EntryCount; j++)
			{
				// Here the entry is keyed by the book index with 65534 in both sheet positions, so
				// it stays separate from the ordinary sheet entries made by the other Resolve
				// methods.
				if (wb.referenceTable.GetFirstValue(j) == sheetIndex && wb.referenceTable.GetSecondValue(j) == 65534 && wb.referenceTable.GetThirdValue(j) == 65534)
				{
					entry = j;
					break;
				}
			}
			if (entry <= -1)
			{
				wb.referenceTable.AddEntry((ushort)sheetIndex, 65534, 65534);
				entry = wb.referenceTable.EntryCount - 1;
			}
			return new ErrorToken2((ushort)entry);
		}
		throw new SpreadsheetReferenceException(string.Format(StringTable3.GetString("", 62381), sheetname));
	}

	/// <summary>
	/// Same prefix parsing and table lookup as ResolveAreaReference, but refname is read as a
	/// single cell and an Area3DRef is returned.
	/// </summary>
	internal static FormulaToken ResolveCellReference(string sheetname, string refname, Workbook wb)
	{
		if (sheetname.IndexOf('[') <= -1)
		{
			throw new SpreadsheetReferenceException(string.Format(StringTable3.GetString("", 57690), sheetname));
		}
		string sheet = sheetname.Substring(sheetname.IndexOf(']') + 1);
		if (sheet.IndexOf('\'') > -1)
		{
			sheet = sheet.Remove(sheet.IndexOf('\''), 1);
		}
		string text = sheetname.Substring(0, sheetname.IndexOf(']'));
		text = text.Remove(text.IndexOf('['), 1);
		if (text.IndexOf('\'') > -1)
		{
			text = text.Remove(text.IndexOf('\''), 1);
		}
		int bookIndex;
		try
		{
			bookIndex = int.Parse(text);
		}
		catch
		{
			bookIndex = wb.externalSheets.Count - 1;
			while (bookIndex > -1 && text != wb.externalSheets[bookIndex].auiw)
			{
				bookIndex--;
			}
		}
		if (bookIndex > -1)
		{
			ushort firstSheet = 65535;
			ushort lastSheet = 65535;
			if (sheet.IndexOf(':') > -1)
			{
				string firstName = sheet.Substring(0, sheet.IndexOf(':'));
				string lastName = sheet.Substring(sheet.IndexOf(':') + 1);
				for (ushort j = 0; j < wb.externalSheets[bookIndex - 1].auiy; j++)
				{
					if (firstName == wb.externalSheets[bookIndex - 1].ajen(j))
					{
						firstSheet = j;
					}
					if (lastName == wb.externalSheets[bookIndex - 1].ajen(j))
					{
						lastSheet = j;
					}
				}
			}
			else
			{
				for (ushort j = 0; j < wb.externalSheets[bookIndex].auiy; j++)
				{
					if (sheet == wb.externalSheets[bookIndex].ajen(j))
					{
						firstSheet = j;
						lastSheet = j;
						break;
					}
				}
			}
			if (wb.referenceTable == null)
			{
				wb.referenceTable = new ExternSheetTable();
			}
			int entry = -1;
			for (ushort j = 0; j < wb.referenceTable.EntryCount; j++)
			{
				if (wb.referenceTable.GetFirstValue(j) == bookIndex && wb.referenceTable.GetSecondValue(j) == firstSheet && wb.referenceTable.GetThirdValue(j) == lastSheet)
				{
					entry = j;
					break;
				}
			}
			if (entry <= -1)
			{
				wb.referenceTable.AddEntry((ushort)bookIndex, firstSheet, lastSheet);
				entry = wb.referenceTable.EntryCount - 1;
			}
			return new Area3DRef((ushort)entry, CellAddress.GetCellAddress(refname));
		}
		throw new SpreadsheetReferenceException(string.Format(StringTable3.GetString("", 58193), sheetname));
	}

	/// <summary>
	/// Compiles a lone cell or range reference, with or without a sheet prefix, into token bytes.
	/// An empty string throws on the first index.
	/// </summary>
	internal static byte[] CompileReferenceBytes(string cellformula, Workbook Workbook)
	{
		if (cellformula[0] == '=')
		{
			cellformula = cellformula.Substring(1);
		}
		if (cellformula.IndexOf('!') > -1)
		{
			// Splits on the last '!', so "[1]Sheet1!A1:B2" gives sheetname "[1]Sheet1" and
			// reference "A1:B2".
			string sheetname = cellformula.Substring(0, cellformula.LastIndexOf('!'));
			string text = cellformula.Substring(cellformula.LastIndexOf('!') + 1);
			int colon = sheetname.IndexOf(':');
			// A colon after '[' in the prefix, as in "[1]S1:S3!A1", or a colon in the reference
			// chooses the area path; otherwise the reference is resolved as one cell.
			if ((colon > -1 && colon > sheetname.IndexOf('[')) || text.IndexOf(':') > -1)
			{
				return ResolveAreaReference(sheetname, text, Workbook).ToBytes();
			}
			return ResolveCellReference(sheetname, text, Workbook).ToBytes();
		}
		else
		{
			// Without '!', a colon means a local range token and anything else a local cell token.
			if (cellformula.IndexOf(':') > -1)
			{
				AbsoluteRangeReference range = new AbsoluteRangeReference(CellRangeAddress.GetCellRangeAddress(cellformula));
				return range.ToBytes();
			}
			CellRefToken cellRef = new CellRefToken(CellAddress.GetCellAddress(cellformula));
			return cellRef.ToBytes();
		}
	}

	/// <summary>
	/// Walks the length-prefixed tokens like OffsetFormulaBytes, but emits text only for
	/// reference-class and range-class tokens. Operators, constants and other tokens add nothing,
	/// so the result is the concatenated reference texts.
	/// </summary>
	public static string DecompileFormula(byte[] rgce, StringList extrn)
	{
		StringBuilder stringBuilder = new StringBuilder();
		ushort i = 2;
		ushort end = (ushort)(BitConverter.ToUInt16(rgce, 0) + i);
		while (i < end)
		{
			FormulaToken token = FormulaToken.Create(rgce, i);
			switch (token.ExtraInfo)
			{
			case TokenClass.Reference:
			case TokenClass.Range:
				switch (token.tokenType)
				{
				case TokenKind2.Ref:
				case TokenKind2.RefV:
				case TokenKind2.RefA:
				{
					CellRefToken cellRef = (CellRefToken)token;
					stringBuilder.Append(cellRef.ToString());
					break;
				}
				case TokenKind2.Area:
				case TokenKind2.AreaV:
				case TokenKind2.AreaA:
				{
					AbsoluteRangeReference range = (AbsoluteRangeReference)token;
					stringBuilder.Append(range);
					break;
				}
				case TokenKind2.Ref3D:
				case TokenKind2.Ref3DV:
				case TokenKind2.Ref3DA:
				{
					Area3DRef sheetRef = (Area3DRef)token;
					// 3D references are written as a fixed prefix, the extrn entry at the token's
					// index, a fixed separator, and then the cell or range text.
					stringBuilder.Append(StringTable3.GetString("", 61510));
					stringBuilder.Append(extrn[sheetRef.auzu]);
					stringBuilder.Append(StringTable3.GetString("", 62306));
					stringBuilder.Append(sheetRef.ToString());
					break;
				}
				case TokenKind2.Area3D:
				case TokenKind2.Area3DV:
				case TokenKind2.Area3DA:
				{
					MultiSheetRange sheetRange = (MultiSheetRange)token;
					stringBuilder.Append(StringTable3.GetString("", 61510));
					stringBuilder.Append(extrn[sheetRange.SheetIndex]);
					stringBuilder.Append(StringTable3.GetString("", 62306));
					stringBuilder.Append(sheetRange.ToString());
					break;
				}
				}
				break;
			}
			i += token.Size;
		}
		return stringBuilder.ToString();
	}

	/// <summary>
	/// Fills the delimiter sets once, before any static member of the class is used.
	/// </summary>
	static FormulaParser()
	{
		alrr = false;
		alrt = new char[]
		{
			'+',
			'-',
			'%',
			'*',
			'/',
			'^',
			'&',
			'<',
			'=',
			'>',
			' ',
			':',
			';',
			'(',
			')'
		};
		// Same characters as alrt but without ':', so a colon does not split arguments.
		ArgumentSeparators = new char[]
		{
			'+',
			'-',
			'%',
			'*',
			'/',
			'^',
			'&',
			'<',
			'=',
			'>',
			' ',
			';',
			'(',
			')'
		};
	}
}
