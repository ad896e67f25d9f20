/*
 * Evaluates several worksheet functions over already-evaluated formula arguments, each given the
 * argument array and the cell being calculated. A wrong argument count throws
 * BuiltInFuncException, while bad values come back as FORMULAERROR results rather than exceptions.
 * The reference function picks a cell, row or column inside an area, array or union by 1-based
 * position, passing areas on to OffsetReference. The text-to-reference function resolves addresses
 * or defined names through ResolveReference. The conditional sum parses its criterion once with
 * ParseCriteria and then tests every range cell with MatchesCriteria.
 */
using Bytescout.Spreadsheet.BaseClasses;
using Bytescout.Spreadsheet.Constants;
using System;
using System.Text;
internal partial class FormulaFunctions
{
	public static object Offset (object[] args, Bytescout.Spreadsheet.Cell cell)
	{
		// Accepts one to four arguments: the reference, then optional row, column and area
		// numbers.
		if (args.Length < 1)
		{
			throw new Bytescout.Spreadsheet.BuiltInFuncException(ErrorMessages.NotEnoughArguments);
		}
		if (args.Length > 4)
		{
			throw new Bytescout.Spreadsheet.BuiltInFuncException(ErrorMessages.TooManyArguments);
		}
		if (!(args[0] is BiffRecord) && !(args[0] is System.Collections.ArrayList))
		{
			return Bytescout.Spreadsheet.Constants.FORMULAERROR.VALUE;
		}
		// -1 means "no row or column chosen", so the whole dimension is kept.
		int row = -1;
		int column = -1;
		if (args.Length > 1)
		{
			object rowValue = CoerceToNumber(args[1], cell);
			// The row must be a whole number; 2.5 or an error value gives #VALUE!.
			if (rowValue is Bytescout.Spreadsheet.Constants.FORMULAERROR || !MathHelper.IsWhole((double)rowValue))
			{
				return Bytescout.Spreadsheet.Constants.FORMULAERROR.VALUE;
			}
			row = System.Convert.ToInt32(rowValue);
			if (row < 0)
			{
				return Bytescout.Spreadsheet.Constants.FORMULAERROR.VALUE;
			}
			// Turns the 1-based argument into a 0-based index. An argument of 0 becomes -1, the
			// same as omitting it, so 0 selects the whole dimension.
			row--;
		}
		if (args.Length > 2)
		{
			object columnValue = CoerceToNumber(args[2], cell);
			if (columnValue is Bytescout.Spreadsheet.Constants.FORMULAERROR || !MathHelper.IsWhole((double)columnValue))
			{
				return Bytescout.Spreadsheet.Constants.FORMULAERROR.VALUE;
			}
			column = System.Convert.ToInt32(columnValue);
			if (column < 0)
			{
				return Bytescout.Spreadsheet.Constants.FORMULAERROR.VALUE;
			}
			column--;
		}
		// An ArrayList passes the type check above but is not a BiffRecord, so it ends here with
		// #VALUE!.
		BiffRecord record = args[0] as BiffRecord;
		if (record == null)
		{
			return Bytescout.Spreadsheet.Constants.FORMULAERROR.VALUE;
		}
		switch (record.Type)
		{
		case EventCode.Union:
		{
			// With no area argument, the first reference of the union is used.
			int area = 0;
			if (args.Length > 3)
			{
				object areaValue = CoerceToNumber(args[3], cell);
				if (areaValue is Bytescout.Spreadsheet.Constants.FORMULAERROR || !MathHelper.IsWhole((double)areaValue))
				{
					return Bytescout.Spreadsheet.Constants.FORMULAERROR.VALUE;
				}
				area = System.Convert.ToInt32(areaValue);
				if (area < 0)
				{
					return Bytescout.Spreadsheet.Constants.FORMULAERROR.VALUE;
				}
				// Area 1 becomes index 0; an argument of 0 becomes -1 and fails the bounds check
				// below with #REF!.
				area--;
			}
			ReferenceUnion union = (ReferenceUnion)args[0];
			if (union.References == null || area < 0 || area > union.References.Count - 1)
			{
				return Bytescout.Spreadsheet.Constants.FORMULAERROR.REF;
			}
			return OffsetReference(union.References[area], row, column);
		}
		case EventCode.Array:
		case EventCode.ArrayV:
		case EventCode.ArrayA:
		{
			ArrayPtg array = (ArrayPtg)args[0];
			object[,] values = (object[,])array.GetValue();
			// A one-row array given only a row number treats that number as a column. For example,
			// {10,20,30} with 2 gives row 1, which becomes column 1 and returns 20.
			if (values.GetLength(0) == 1 && args.Length < 3)
			{
				column = row;
				row = 0;
			}
			if (row < 0 && column < 0)
			{
				return array;
			}
			if (row >= values.GetLength(0) || column >= values.GetLength(1))
			{
				return Bytescout.Spreadsheet.Constants.FORMULAERROR.REF;
			}
			// A chosen column with no row: its values are copied into a 1-by-n array, so the
			// column comes back laid out as a row.
			if (row < 0)
			{
				int rowCount = values.GetLength(0);
				object[,] columnValues = new object[1, rowCount];
				for (int index = 0; index < rowCount; index++)
				{
					columnValues[0, index] = values[index, column];
				}
				return new ArrayPtg(columnValues);
			}
			if (column < 0)
			{
				// A one-row array already is the requested row.
				if (values.GetLength(0) == 1)
				{
					return array;
				}
				int columnCount = values.GetLength(1);
				object[,] rowValues = new object[1, columnCount];
				for (int index = 0; index < columnCount; index++)
				{
					rowValues[0, index] = values[row, index];
				}
				return new ArrayPtg(rowValues);
			}
			return values[row, column];
		}
		case EventCode.Ref:
		case EventCode.RefV:
		case EventCode.RefA:
		case EventCode.Ref3d:
		case EventCode.Ref3dV:
		case EventCode.Ref3dA:
			// A single-cell reference has nothing to choose from, so it is returned unchanged
			// whatever the numbers.
			return record;
		case EventCode.Area:
		case EventCode.AreaV:
		case EventCode.AreaA:
		case EventCode.Area3d:
		case EventCode.Area3dV:
		case EventCode.Area3dA:
			return OffsetReference(record, row, column);
		default:
			return Bytescout.Spreadsheet.Constants.FORMULAERROR.VALUE;
		}
	}
	/// <summary>
	/// Narrows an area reference to a row, a column or one cell, using 0-based offsets from its
	/// top-left corner, where -1 keeps the whole dimension. Area3DPtg and ExternArea3DPtg are read;
	/// any other type keeps zero bounds and reaches the final null.
	/// </summary>
	private static object OffsetReference (object reference, int rowOffset, int columnOffset)
	{
		if (rowOffset < 0 && columnOffset < 0)
		{
			return reference;
		}
		uint firstRow = 0;
		uint lastRow = 0;
		uint firstColumn = 0;
		uint lastColumn = 0;
		if (reference is Area3DPtg)
		{
			Area3DPtg area = (Area3DPtg)reference;
			firstRow = area.FirstRow;
			lastRow = area.LastRow;
			firstColumn = area.FirstColumn;
			lastColumn = area.LastColumn;
		}
		else if (reference is ExternArea3DPtg)
		{
			ExternArea3DPtg externArea = (ExternArea3DPtg)reference;
			firstRow = externArea.FirstRow;
			lastRow = externArea.LastRow;
			firstColumn = externArea.FirstColumn;
			lastColumn = externArea.LastColumn;
		}
		// In a one-row area the single number picks a column, matching the array case in Offset.
		if (lastRow - firstRow == 0 && columnOffset < 0)
		{
			columnOffset = rowOffset;
			rowOffset = 0;
		}
		// An offset past the last row or column gives #REF!. For example, B2:D5 spans rows 1 to 4,
		// so rowOffset may be 0 to 3.
		if (rowOffset > lastRow - firstRow || columnOffset > lastColumn - firstColumn)
		{
			return Bytescout.Spreadsheet.Constants.FORMULAERROR.REF;
		}
		// Only a column was chosen, so the area keeps its rows and is narrowed to that one column.
		if (rowOffset < 0)
		{
			if (reference is Area3DPtg)
			{
				Area3DPtg area = (Area3DPtg)reference;
				area.FirstColumn = (uint)(firstColumn + columnOffset);
				area.LastColumn = (uint)(firstColumn + columnOffset);
				return area;
			}
			if (reference is ExternArea3DPtg)
			{
				ExternArea3DPtg externArea = (ExternArea3DPtg)reference;
				externArea.FirstColumn = (uint)(firstColumn + columnOffset);
				externArea.LastColumn = (uint)(firstColumn + columnOffset);
				return externArea;
			}
		}
		// Only a row was chosen, so the area keeps its columns and is narrowed to that one row.
		if (columnOffset < 0)
		{
			if (reference is Area3DPtg)
			{
				Area3DPtg area = (Area3DPtg)reference;
				area.FirstRow = (uint)(firstRow + rowOffset);
				area.LastRow = (uint)(firstRow + rowOffset);
				return area;
			}
			if (reference is ExternArea3DPtg)
			{
				ExternArea3DPtg externArea = (ExternArea3DPtg)reference;
				externArea.FirstRow = (uint)(firstRow + rowOffset);
				externArea.LastRow = (uint)(firstRow + rowOffset);
				return externArea;
			}
		}
		// Both offsets were chosen, so a single-cell reference is built. Its value is read now and
		// cached. For B2:D5 with row 2 and column 3, offsets 1 and 2 give row 2, column 3, which
		// is D3.
		if (reference is Area3DPtg)
		{
			CellReference cellReference = new CellReference();
			cellReference.Row = (uint)(firstRow + rowOffset);
			cellReference.Column = (uint)(firstColumn + columnOffset);
			cellReference.Sheet = ((Area3DPtg)reference).Sheet;
			cellReference.cachedValue = cellReference.Sheet[(int)cellReference.Row, (int)cellReference.Column].Value;
			return cellReference;
		}
		if (reference is ExternArea3DPtg)
		{
			AreaReference areaReference = new AreaReference();
			areaReference.SheetIndex = ((ExternArea3DPtg)reference).SheetIndex;
			areaReference.Sheets = ((ExternArea3DPtg)reference).Sheets;
			areaReference.FirstRow = (uint)(firstRow + rowOffset);
			areaReference.FirstColumn = (uint)(firstColumn + columnOffset);
			// The cached value comes from the first sheet in Sheets.
			areaReference.SetCachedValue(areaReference.Sheets[0][(int)areaReference.FirstRow, (int)areaReference.FirstColumn].Value);
			return areaReference;
		}
		return null;
	}
	public static object Indirect (object[] args, Bytescout.Spreadsheet.Cell cell)
	{
		if (args.Length < 1)
		{
			throw new Bytescout.Spreadsheet.BuiltInFuncException(ErrorMessages.NotEnoughArguments);
		}
		if (args.Length > 2)
		{
			throw new Bytescout.Spreadsheet.BuiltInFuncException(ErrorMessages.TooManyArguments);
		}
		// The second argument selects A1 style and defaults to true; any value that is not a
		// boolean condition gives #VALUE!.
		bool a1Style = true;
		if (args.Length > 1)
		{
			bool style;
			if (!EvaluateCondition(args[1], out style))
			{
				return Bytescout.Spreadsheet.Constants.FORMULAERROR.VALUE;
			}
			a1Style = style;
		}
		if (!a1Style)
		{
			// Only A1-style text can be resolved, so a false style flag is rejected with an
			// exception rather than an error value.
			throw new Bytescout.Spreadsheet.SpreadsheetFormulaException(ErrorMessages.UnsupportedReferenceStyle);
		}
		if (args[0] is BiffRecord)
		{
			BiffRecord record = (BiffRecord)args[0];
			switch (record.Type)
			{
			case EventCode.Ref:
			case EventCode.RefV:
			case EventCode.RefA:
			{
				// For a same-sheet reference, the text in the referenced cell of the calculating
				// worksheet is used as the address.
				CellReference reference = (CellReference)args[0];
				string text = cell.worksheet[(int)reference.Row, (int)reference.Column].Value.ToString();
				return ResolveReference(text, cell);
			}
			case EventCode.Ref3d:
			case EventCode.Ref3dV:
			case EventCode.Ref3dA:
			{
				AreaReference area = (AreaReference)args[0];
				// For a 3-D reference, FormulaCompiler supplies the value that holds the address
				// text.
				string text = FormulaCompiler.ResolveReferenceValue(area, cell).ToString();
				return ResolveReference(text, cell);
			}
			case EventCode.Str:
			{
				string text = ((StringToken)args[0]).GetValue().ToString();
				return ResolveReference(text, cell);
			}
			default:
				return Bytescout.Spreadsheet.Constants.FORMULAERROR.VALUE;
			}
		}
		if (args[0] is string)
		{
			return ResolveReference((string)args[0], cell);
		}
		return Bytescout.Spreadsheet.Constants.FORMULAERROR.VALUE;
	}
	/// <summary>
	/// Tries the text first as a cell address on the calculating cell's worksheet and returns that
	/// cell's value. Otherwise it looks the text up as a defined name and evaluates the name's
	/// formula tokens in the context of the same cell. A missing name gives #VALUE!; a name with no
	/// formula bytes gives #NAME?.
	/// </summary>
	private static object ResolveReference (string reference, Bytescout.Spreadsheet.Cell cell)
	{
		Bytescout.Spreadsheet.BaseClasses.CellAddress address;
		if (CellConversionHelper.TryGetCellAddress(reference, out address))
		{
			return cell.worksheet[address.Row, address.Column].Value;
		}
		int index = cell.worksheet.parentWorkbook.Names.IndexOf(reference);
		if (index <= -1)
		{
			return Bytescout.Spreadsheet.Constants.FORMULAERROR.VALUE;
		}
		Bytescout.Spreadsheet.DefinedName name = cell.worksheet.parentWorkbook.Names[index];
		if (name.FormulaBytes != null && name.FormulaBytes.Length > 0)
		{
			return FormulaCompiler.EvaluateTokens(name.FormulaBytes, cell);
		}
		return Bytescout.Spreadsheet.Constants.FORMULAERROR.NAME;
	}
	public static object Find (object[] args, Bytescout.Spreadsheet.Cell cell)
	{
		if (args.Length < 2)
		{
			throw new Bytescout.Spreadsheet.BuiltInFuncException(ErrorMessages.NotEnoughArguments);
		}
		if (args.Length > 3)
		{
			throw new Bytescout.Spreadsheet.BuiltInFuncException(ErrorMessages.TooManyArguments);
		}
		// Both texts are converted before either is checked, and a non-string result such as an
		// error is returned as it stands. The searched text is checked first, so its error wins
		// over the sought text's.
		object withinValue = ToTextValue(args[1]);
		object findValue = ToTextValue(args[0]);
		object startValue = null;
		if (args.Length == 3)
		{
			startValue = CoerceToNumber(args[2], cell);
		}
		string withinText;
		string findText;
		int start = 0;
		if (withinValue is string)
		{
			withinText = (withinValue as string);
		}
		else
		{
			return withinValue;
		}
		if (findValue is string)
		{
			findText = (findValue as string);
		}
		else
		{
			return findValue;
		}
		if (args.Length == 3)
		{
			if (!(startValue is double))
			{
				return startValue;
			}
			// The start position is truncated, so 2.7 becomes 2; anything below 1 gives #VALUE!.
			start = (int)System.Convert.ToDouble(startValue);
			if (start < 1)
			{
				return Bytescout.Spreadsheet.Constants.FORMULAERROR.VALUE;
			}
			start--;
		}
		// Empty search text matches at the start position itself: start 3 returns 3.
		if (findText == "")
		{
			return start + 1;
		}
		// A start equal to the text length is allowed through and simply finds nothing.
		if (start > withinText.Length)
		{
			return Bytescout.Spreadsheet.Constants.FORMULAERROR.VALUE;
		}
		// The search is case-sensitive and returns a 1-based position. "lo" in "hello" is found at
		// index 3 and reported as 4.
		int position = withinText.IndexOf(findText, start);
		if (position < 0)
		{
			return Bytescout.Spreadsheet.Constants.FORMULAERROR.VALUE;
		}
		return position + 1;
	}
	public static object SumIf (object[] args, Bytescout.Spreadsheet.Cell cell)
	{
		if (args.Length < 2)
		{
			throw new Bytescout.Spreadsheet.BuiltInFuncException(ErrorMessages.NotEnoughArguments);
		}
		if (args.Length > 3)
		{
			throw new Bytescout.Spreadsheet.BuiltInFuncException(ErrorMessages.TooManyArguments);
		}
		object[,] range = ToValueArray(args[0]);
		object criteria = UnwrapNumber(args[1]);
		object[,] sumRange = null;
		if (args.Length == 3)
		{
			sumRange = ToValueArray(args[2]);
			// When the sum range is smaller than the tested range, it is rebuilt from its own
			// top-left corner using the tested range's row and column counts, so every position in
			// range has a value to add.
			if (range.GetLength(0) > sumRange.GetLength(0) || range.GetLength(1) > sumRange.GetLength(1))
			{
				if (args[2] is CellReference || args[2] is Area3DPtg)
				{
					Area3DPtg area = new Area3DPtg();
					if (args[2] is CellReference)
					{
						area.FirstRow = ((CellReference)args[2]).Row;
						area.FirstColumn = ((CellReference)args[2]).Column;
						area.Sheet = ((CellReference)args[2]).Sheet;
						area.LastRow = (uint)(area.FirstRow + range.GetLength(0));
						area.LastColumn = (uint)(area.FirstColumn + range.GetLength(1));
					}
					else
					{
						area.FirstRow = ((Area3DPtg)args[2]).FirstRow;
						area.FirstColumn = ((Area3DPtg)args[2]).FirstColumn;
						area.Sheet = ((Area3DPtg)args[2]).Sheet;
						area.LastRow = (uint)(area.FirstRow + range.GetLength(0));
						area.LastColumn = (uint)(area.FirstColumn + range.GetLength(1));
					}
					sumRange = ToValueArray(area);
				}
				else if (args[2] is AreaReference || args[2] is ExternArea3DPtg)
				{
					ExternArea3DPtg externArea = new ExternArea3DPtg();
					if (args[2] is AreaReference)
					{
						externArea.FirstRow = ((AreaReference)args[2]).FirstRow;
						externArea.FirstColumn = ((AreaReference)args[2]).FirstColumn;
						externArea.Sheets = ((AreaReference)args[2]).Sheets;
						externArea.LastRow = (uint)(externArea.FirstRow + range.GetLength(0));
						externArea.LastColumn = (uint)(externArea.FirstColumn + range.GetLength(1));
					}
					else
					{
						externArea.FirstRow = ((ExternArea3DPtg)args[2]).FirstRow;
						externArea.FirstColumn = ((ExternArea3DPtg)args[2]).FirstColumn;
						externArea.Sheets = ((ExternArea3DPtg)args[2]).Sheets;
						externArea.LastRow = (uint)(externArea.FirstRow + range.GetLength(0));
						externArea.LastColumn = (uint)(externArea.FirstColumn + range.GetLength(1));
					}
					sumRange = ToValueArray(externArea);
				}
				else
				{
					// A sum range of any other kind cannot be extended, so the result is #VALUE!.
					return Bytescout.Spreadsheet.Constants.FORMULAERROR.VALUE;
				}
			}
		}
		object criterion;
		string operation = ParseCriteria(criteria, out criterion);
		double sum = 0.0;
		// Each cell that matches adds the number at the same position of the sum range, or its own
		// value when there is no sum range. Values that are not numeric are skipped, and any extra
		// sum-range cells are never read.
		for (int row = 0; row < range.GetLength(0); row++)
		{
			for (int column = 0; column < range.GetLength(1); column++)
			{
				if (!MatchesCriteria(range[row, column], criterion, operation))
				{
					continue;
				}
				double number;
				if (sumRange == null)
				{
					if (TryConvertToDouble(range[row, column], out number))
					{
						sum += number;
					}
				}
				else if (TryConvertToDouble(sumRange[row, column], out number))
				{
					sum += number;
				}
			}
		}
		return sum;
	}
	/// <summary>
	/// Splits a criterion into an operator and a comparison value. Two-character operators are
	/// tested before "&lt;" and "&gt;" so that "&lt;=" is not read as "&lt;", and text with no
	/// operator means "=". When the remainder is numeric the value becomes a double: "&gt;=5" gives
	/// "&gt;=" and 5.0. Otherwise the operator is dropped and "" is returned with the remainder as
	/// text, so "&gt;abc" gives "" and "abc". A number criterion gives "="; any other non-string
	/// gives "" and null.
	/// </summary>
	private static string ParseCriteria (object criteria, out object value)
	{
		string text = criteria as string;
		if (text != null)
		{
			string operation;
			if (text.StartsWith("<>"))
			{
				value = text.Substring(2);
				operation = "<>";
			}
			else if (text.StartsWith("<="))
			{
				value = text.Substring(2);
				operation = "<=";
			}
			else if (text.StartsWith(">="))
			{
				value = text.Substring(2);
				operation = ">=";
			}
			else if (text.StartsWith("<"))
			{
				value = text.Substring(1);
				operation = "<";
			}
			else if (text.StartsWith(">"))
			{
				value = text.Substring(1);
				operation = ">";
			}
			else if (text.StartsWith("="))
			{
				value = text.Substring(1);
				operation = "=";
			}
			else
			{
				value = text;
				operation = "=";
			}
			double number;
			if (TryConvertToDouble(value, out number))
			{
				value = number;
				return operation;
			}
			return "";
		}
		double criteriaNumber;
		if (TryConvertToDouble(criteria, out criteriaNumber))
		{
			value = criteriaNumber;
			return "=";
		}
		value = null;
		return "";
	}
	/// <summary>
	/// A missing cell value counts as empty text. Numeric criteria compare numerically, but only
	/// against values that convert to a double. Otherwise both sides must be strings, and a number
	/// criterion meeting text therefore never matches. String comparisons use string.Compare, which
	/// is culture-sensitive.
	/// </summary>
	public static bool MatchesCriteria (object value, object criterion, string operation)
	{
		if (value == null)
		{
			value = string.Empty;
		}
		if (CellConversionHelper.IsNumeric(criterion))
		{
			double number;
			if (TryConvertToDouble(value, out number))
			{
				double criterionNumber = (double)criterion;
				switch (operation)
				{
				case "=":
					return number == criterionNumber;
				case ">":
					return number > criterionNumber;
				case "<":
					return number < criterionNumber;
				case ">=":
					return number >= criterionNumber;
				case "<=":
					return number <= criterionNumber;
				case "<>":
					return number != criterionNumber;
				default:
					return false;
				}
			}
		}
		if (!(value is string) || !(criterion is string))
		{
			return false;
		}
		string text = (string)value;
		string criterionText = (string)criterion;
		switch (operation)
		{
		case "=":
			return text == criterionText;
		case ">":
			return string.Compare(text, criterionText) > 0;
		case "<":
			return string.Compare(text, criterionText) < 0;
		case ">=":
			return string.Compare(text, criterionText) >= 0;
		case "<=":
			return string.Compare(text, criterionText) <= 0;
		case "<>":
			return text != criterionText;
		// The empty operator, which ParseCriteria produces for non-numeric text, runs a pattern
		// search, and any position above 0 counts as a match.
		case "":
		{
			object position = MatchSearchPosition(text, criterionText, 0);
			return position is int && (int)position > 0;
		}
		default:
			return false;
		}
	}
	public static object Trim2 (object[] args, Bytescout.Spreadsheet.Cell cell)
	{
		if (args.Length != 1)
		{
			throw new Bytescout.Spreadsheet.BuiltInFuncException(string.Format(ErrorMessages.ArgumentCountMismatch, 1));
		}
		// Anything that does not resolve to text is passed back: error values themselves, anything
		// else as the original argument.
		object value = ResolveText(args[0]);
		string text = value as string;
		if (text == null)
		{
			if (value is Bytescout.Spreadsheet.Constants.FORMULAERROR)
			{
				return value;
			}
			return args[0];
		}
		// Trim removes leading and trailing whitespace, then the loop keeps the first space of
		// each inner run and skips the rest, so "  a   b " becomes "a b". Because trimmed text
		// never ends in a space, index + 1 always points inside the string when the current
		// character is a space.
		string trimmed = text.Trim();
		System.Text.StringBuilder result = new System.Text.StringBuilder(trimmed.Length);
		for (int index = 0; index < trimmed.Length; index++)
		{
			result.Append(trimmed[index]);
			if (trimmed[index] == ' ')
			{
				while (trimmed[index + 1] == ' ')
				{
					index++;
				}
			}
		}
		return result.ToString();
	}
}
