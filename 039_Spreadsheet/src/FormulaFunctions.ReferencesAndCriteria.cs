/*
 * Implements a set of worksheet functions: a sum of element-wise products, indexing into
 * references and arrays, resolving text to cell values, names or formulas, text search,
 * conditional sums and counts, blank counting, text conversion and value ranking. Each public
 * function takes the evaluated arguments and the calling cell, throws BuiltInFuncException on a
 * wrong argument count, and otherwise returns a value or a FORMULAERROR. SumIf and CountIf share
 * one criteria path: ParseCriteria splits a criterion into an operator and an operand once, then
 * MatchesCriteria tests every cell against that pair. IndexRef hands ranges to SliceReference, and
 * Indirect hands text to ResolveReference.
 */
using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.BaseClasses;
using Bytescout.Spreadsheet.BasicClasses;
using Bytescout.Spreadsheet.Constants;
using Bytescout.Spreadsheet.Exporting.Text;
using Bytescout.Spreadsheet.Fonts;
using Bytescout.Spreadsheet.Helpers;
using Bytescout.Spreadsheet.PageSetup;
using Bytescout.Spreadsheet.RedBlackTrees;
using Bytescout.Spreadsheet.Shapes;
using System;
using System.Collections;
using System.Xml.XPath;

internal partial class FormulaFunctions
{
	/// <summary>
	/// Turns every argument into a numeric matrix and returns the sum of their element-wise
	/// products; for example {1,2} and {3,4} give 1*3 + 2*4 = 11. A conversion error is returned at
	/// once, and any argument that is not a matrix gives #VALUE!.
	/// </summary>
	public static object SumProduct(object[] a, Cell b)
	{
		double[][,] array;
		if (a.Length < 1)
		{
			throw new BuiltInFuncException(ResourceStrings.NotEnoughArguments);
		}
		else
		{
			array = new double[a.Length][,];
		}
		object obj = ToNumberMatrix(a[0]);
		if (obj is FORMULAERROR)
		{
			return obj;
		}
		if (obj is double[,])
		{
			array[0] = (double[,])obj;
		}
		else
		{
			return FORMULAERROR.VALUE;
		}
		int i;
		for (i = 1; i < a.Length; i++)
		{
			obj = ToNumberMatrix(a[i]);
			if (obj is FORMULAERROR)
			{
				return obj;
			}
			if (obj is double[,])
			{
				array[i] = (double[,])obj;
				// Each matrix is compared with the one before it, so by the end all matrices have
				// the same shape; a mismatch gives #VALUE!.
				if (array[i - 1].GetLength(0) != array[i].GetLength(0)
					|| array[i - 1].GetLength(1) != array[i].GetLength(1))
				{
					return FORMULAERROR.VALUE;
				}
			}
			else
			{
				return FORMULAERROR.VALUE;
			}
		}
		// The running products are built up in this copy, so the converted first matrix itself is
		// left unchanged.
		double[,] array2 = new double[array[0].GetLength(0), array[0].GetLength(1)];
		for (int j = 0; j < array[0].GetLength(0); j++)
		{
			for (int k = 0; k < array[0].GetLength(1); k++)
			{
				array2[j, k] = array[0][j, k];
			}
		}
		object obj2 = 0.0;
		for (int l = 0; l < array2.GetLength(0); l++)
		{
			for (int m = 0; m < array2.GetLength(1); m++)
			{
				for (int n = 1; n < array.Length; n++)
				{
					array2[l, m] = array2[l, m] * array[n][l, m];
				}
				obj2 = (double)obj2 + array2[l, m];
			}
		}
		return obj2;
	}

	/// <summary>
	/// Arguments are the source, a 1-based row, a 1-based column and, for unions, a 1-based area
	/// number. Rows and columns become zero-based, and -1 stands for "whole row or column". Because
	/// of the decrement, an explicit 0 also becomes -1 and means the same as leaving the argument
	/// out.
	/// </summary>
	public static object IndexRef(object[] a, Cell b)
	{
		if (a.Length < 1)
		{
			throw new BuiltInFuncException(ResourceStrings.NotEnoughArguments);
		}
		if (a.Length > 4)
		{
			throw new BuiltInFuncException(ResourceStrings.TooManyArguments);
		}
		if (!(a[0] is FormulaToken) && !(a[0] is ArrayList))
		{
			return FORMULAERROR.VALUE;
		}
		int num3 = -1;
		int num4 = -1;
		if (a.Length > 1)
		{
			object value = CoerceToNumber(a[1], b);
			if (value is FORMULAERROR || !NumericHelpers.IsInteger((double)value))
			{
				return FORMULAERROR.VALUE;
			}
			num3 = Convert.ToInt32(value);
			if (num3 < 0)
			{
				return FORMULAERROR.VALUE;
			}
			num3--;
		}
		if (a.Length > 2)
		{
			object value = CoerceToNumber(a[2], b);
			// The column goes through the same checks as the row: it must be a whole, non-negative
			// number.
			if (value is FORMULAERROR || !NumericHelpers.IsInteger((double)value))
			{
				return FORMULAERROR.VALUE;
			}
			num4 = Convert.ToInt32(value);
			if (num4 < 0)
			{
				return FORMULAERROR.VALUE;
			}
			num4--;
		}
		if (!(a[0] is FormulaToken))
		{
			return FORMULAERROR.VALUE;
		}
		FormulaToken token = (FormulaToken)a[0];
		switch (token.TokenType)
		{
			// The fourth argument picks which area of the union is sliced; it defaults to the
			// first. An area number past the end of the operand list gives #REF!.
			case TokenKind2.Union:
				{
					int num5 = 0;
					if (a.Length > 3)
					{
						object value = CoerceToNumber(a[3], b);
						if (value is FORMULAERROR || !NumericHelpers.IsInteger((double)value))
						{
							return FORMULAERROR.VALUE;
						}
						num5 = Convert.ToInt32(value);
						if (num5 < 0)
						{
							return FORMULAERROR.VALUE;
						}
						num5--;
					}
					UnionListToken unionList = (UnionListToken)a[0];
					if (unionList.Operands == null || num5 > unionList.Operands.Count - 1)
					{
						return FORMULAERROR.REF;
					}
					return SliceReference(unionList.Operands[num5], num3, num4);
				}
			case TokenKind2.Area:
			case TokenKind2.Area3d:
			case TokenKind2.AreaV:
			case TokenKind2.Area3dV:
			case TokenKind2.AreaA:
			case TokenKind2.Area3dA:
				return SliceReference(token, num3, num4);
			case TokenKind2.Ref:
			case TokenKind2.Ref3d:
			case TokenKind2.RefV:
			case TokenKind2.Ref3dV:
			case TokenKind2.RefA:
			case TokenKind2.Ref3dA:
				// A single-cell reference is returned unchanged, whatever row and column were
				// passed.
				return token;
			case TokenKind2.Array:
			case TokenKind2.ArrayV:
			case TokenKind2.ArrayA:
				{
					ArrayValue arrayValue = (ArrayValue)a[0];
					object[,] array = (object[,])arrayValue.GetValue();
					// For a one-row array with only a row index given, that index is used as the
					// column. For example, INDEX({10,20,30},2) gives num3 = 1, which becomes num4
					// = 1 with num3 = 0, and the result is 20.
					if (array.GetLength(0) == 1 && a.Length < 3)
					{
						num4 = num3;
						num3 = 0;
					}
					if (num3 < 0 && num4 < 0)
					{
						return arrayValue;
					}
					if (num3 >= array.GetLength(0) || num4 >= array.GetLength(1))
					{
						return FORMULAERROR.REF;
					}
					// When only a column is chosen, that column's values are returned laid out as
					// a single row, 1 by the number of source rows.
					if (num3 < 0)
					{
						int num6 = array.GetLength(0);
						object[,] array2 = new object[1, num6];
						for (int i = 0; i < num6; i++)
						{
							array2[0, i] = array[i, num4];
						}
						return new ArrayValue(array2);
					}
					// When only a row is chosen, that row is copied into a new 1-by-columns array;
					// a one-row source is returned as it is.
					if (num4 < 0)
					{
						if (array.GetLength(0) == 1)
						{
							return arrayValue;
						}
						int num7 = array.GetLength(1);
						object[,] array3 = new object[1, num7];
						for (int j = 0; j < num7; j++)
						{
							array3[0, j] = array[num3, j];
						}
						return new ArrayValue(array3);
					}
					return array[num3, num4];
				}
		}
		return FORMULAERROR.VALUE;
	}

	/// <summary>
	/// Narrows a range to one row, one column or one cell. b and c are zero-based row and column
	/// offsets from the range's top-left corner, and a negative offset means the whole extent.
	/// Other kinds of input that reach the end give null.
	/// </summary>
	private static object SliceReference(object a, int b, int c)
	{
		if (b < 0 && c < 0)
		{
			return a;
		}
		uint num = 0u;
		uint num2 = 0u;
		uint num3 = 0u;
		uint num4 = 0u;
		if (a is AbsoluteRangeReference)
		{
			AbsoluteRangeReference range = (AbsoluteRangeReference)a;
			num = range.FirstRow;
			num2 = range.LastRow;
			num3 = range.FirstColumn;
			num4 = range.LastColumn;
		}
		else if (a is MultiSheetRange)
		{
			MultiSheetRange multiRange = (MultiSheetRange)a;
			num = multiRange.FirstRow;
			num2 = multiRange.LastRow;
			num3 = multiRange.FirstColumn;
			num4 = multiRange.LastColumn;
		}
		// For a one-row range with only a row offset, that offset is taken as the column. For
		// example, B5:F5 with b = 2 and c = -1 becomes b = 0 and c = 2, which selects D5.
		if (num2 - num == 0u && c < 0)
		{
			c = b;
			b = 0;
		}
		// Offsets past the last row or column give #REF!. Negative offsets pass this check because
		// they mean "whole".
		if (b > (long)(num2 - num) || c > (long)(num4 - num3))
		{
			return FORMULAERROR.REF;
		}
		// Whole column: the range's first and last column are set to the chosen column, and the
		// same range object is returned.
		if (b < 0)
		{
			if (a is AbsoluteRangeReference)
			{
				AbsoluteRangeReference range2 = (AbsoluteRangeReference)a;
				range2.FirstColumn = (uint)((long)num3 + c);
				range2.LastColumn = (uint)((long)num3 + c);
				return range2;
			}
			if (a is MultiSheetRange)
			{
				MultiSheetRange multiRange2 = (MultiSheetRange)a;
				multiRange2.FirstColumn = (uint)((long)num3 + c);
				multiRange2.LastColumn = (uint)((long)num3 + c);
				return multiRange2;
			}
		}
		// Whole row: the first and last row are both set to the chosen row.
		if (c < 0)
		{
			if (a is AbsoluteRangeReference)
			{
				AbsoluteRangeReference range3 = (AbsoluteRangeReference)a;
				range3.FirstRow = (uint)((long)num + b);
				range3.LastRow = (uint)((long)num + b);
				return range3;
			}
			if (a is MultiSheetRange)
			{
				MultiSheetRange multiRange3 = (MultiSheetRange)a;
				multiRange3.FirstRow = (uint)((long)num + b);
				multiRange3.LastRow = (uint)((long)num + b);
				return multiRange3;
			}
		}
		// Both offsets given: a single-cell token is built on the range's sheet, and its cached
		// value is read straight from that cell.
		if (a is AbsoluteRangeReference)
		{
			CellRefToken cellRef = new CellRefToken();
			cellRef.Row = (uint)((long)num + b);
			cellRef.Column = (uint)((long)num3 + c);
			cellRef.Sheet = ((AbsoluteRangeReference)a).Sheet;
			cellRef.cachedValue = cellRef.Sheet[(int)cellRef.Row, (int)cellRef.Column].Value;
			return cellRef;
		}
		if (a is MultiSheetRange)
		{
			// For a multi-sheet range, the resulting 3D reference takes its value from the first
			// sheet in its list.
			Area3DRef areaRef = new Area3DRef();
			areaRef.SheetReference = ((MultiSheetRange)a).SheetReference;
			areaRef.Sheets = ((MultiSheetRange)a).Sheets;
			areaRef.Row = (uint)((long)num + b);
			areaRef.Column = (uint)((long)num3 + c);
			areaRef.SetValue(areaRef.Sheets[0][(int)areaRef.Row, (int)areaRef.Column].Value);
			return areaRef;
		}
		return null;
	}

	/// <summary>
	/// The optional second argument must be true. A false flag throws an exception rather than
	/// returning an error value. The first argument supplies the text to resolve: either a string
	/// token, the contents of a referenced cell, or a plain string.
	/// </summary>
	public static object Indirect(object[] a, Cell b)
	{
		if (a.Length < 1)
		{
			throw new BuiltInFuncException(ResourceStrings.NotEnoughArguments);
		}
		if (a.Length > 2)
		{
			throw new BuiltInFuncException(ResourceStrings.TooManyArguments);
		}
		bool flag = true;
		if (a.Length > 1)
		{
			if (!TryGetBooleanValue(a[1], out flag))
			{
				return FORMULAERROR.VALUE;
			}
		}
		if (!flag)
		{
			throw new SpreadsheetFormulaException(ResourceStrings.Text08);
		}
		if (a[0] is FormulaToken)
		{
			FormulaToken token = (FormulaToken)a[0];
			switch (token.TokenType)
			{
				case TokenKind2.Str:
					{
						string text3 = ((ScalarWrapper)a[0]).GetValue().ToString();
						return ResolveReference(text3, b);
					}
				case TokenKind2.Ref:
				case TokenKind2.RefV:
				case TokenKind2.RefA:
					{
						CellRefToken cellRef = (CellRefToken)a[0];
						// The row and column of the reference are read on the calling cell's
						// worksheet, not on the reference's own sheet, and the cell's value is
						// used as text.
						string text = b.ParentWorksheet[(int)cellRef.Row, (int)cellRef.Column].Value.ToString();
						return ResolveReference(text, b);
					}
				case TokenKind2.Ref3d:
				case TokenKind2.Ref3dV:
				case TokenKind2.Ref3dA:
					{
						Area3DRef areaRef = (Area3DRef)a[0];
						string text2 = FormulaParser.ResolveSheetCellValue(areaRef, b).ToString();
						return ResolveReference(text2, b);
					}

				default:
					return FORMULAERROR.VALUE;
			}
		}
		if (a[0] is string)
		{
			return ResolveReference((string)a[0], b);
		}
		return FORMULAERROR.VALUE;
	}

	/// <summary>
	/// Tries three readings in order. First a cell address, which returns that cell's value on the
	/// calling sheet. Next a defined name, whose stored tokens are evaluated; a name with no tokens
	/// gives #NAME?. Last, the text is parsed and evaluated as a formula, and any exception during
	/// that gives #VALUE!.
	/// </summary>
	private static object ResolveReference(string a, Cell b)
	{
		CellAddress cellAddress;
		if (SpreadsheetUtils.TryGetCellAddress(a, out cellAddress))
		{
			return b.ParentWorksheet[cellAddress.Row, cellAddress.Column].Value;
		}
		int num = b.ParentWorksheet.ParentWorkbook.Names.IndexOf(a);
		DefinedName definedName;
		if (num > -1)
		{
			definedName = b.ParentWorksheet.ParentWorkbook.Names[num];
			if (definedName.Tokens != null && definedName.Tokens.Count > 0)
			{
				return FormulaParser.EvaluateTokens(definedName.Tokens, b);
			}
			return FORMULAERROR.NAME;
		}
		try
		{
			TokenList a2 = FormulaParser.ParseTokens(a, b.ParentWorksheet.ParentWorkbook);
			return FormulaParser.EvaluateTokens(a2, b);
		}
		catch (Exception)
		{
			return FORMULAERROR.VALUE;
		}
	}

	/// <summary>
	/// The first argument is the text to find and the second is the text to search in. The optional
	/// third argument is a 1-based start position, truncated to an integer, and values below 1 give
	/// #VALUE!. Coercion errors are passed back unchanged.
	/// </summary>
	public static object FindText(object[] a, Cell b)
	{
		if (a.Length < 2)
		{
			throw new BuiltInFuncException(ResourceStrings.NotEnoughArguments);
		}
		if (a.Length > 3)
		{
			throw new BuiltInFuncException(ResourceStrings.TooManyArguments);
		}
		object value = CoerceToString(a[1]);
		object value2 = CoerceToString(a[0]);
		object obj = null;
		if (a.Length == 3)
		{
			obj = CoerceToNumber(a[2], b);
		}
		int num = 0;
		string text;
		if (value is string)
		{
			text = (value as string);
		}
		else
		{
			return value;
		}
		string value3;
		if (value2 is string)
		{
			value3 = (value2 as string);
		}
		else
		{
			return value2;
		}
		if (a.Length == 3)
		{
			if (obj is double)
			{
				num = (int)Convert.ToDouble(obj);
				if (num < 1)
				{
					return FORMULAERROR.VALUE;
				}
				num--;
			}
			else
			{
				return obj;
			}
		}
		// Finding an empty string returns the start position itself.
		if (value3 == "")
		{
			return num + 1;
		}
		// The search is case-sensitive. For example, FIND("b","abcb",3) gives num = 2, IndexOf
		// returns 3, and the result is 4.
		int num2 = text.IndexOf(value3, num);
		if (num2 < 0)
		{
			return FORMULAERROR.VALUE;
		}
		return num2 + 1;
	}

	/// <summary>
	/// Arguments are the criteria range, the criterion and an optional sum range. Cells that match
	/// add either their own numeric value or the value at the same position in the sum range.
	/// Values that cannot be read as numbers are skipped.
	/// </summary>
	public static object SumIf(object[] a, Cell b)
	{
		if (a.Length < 2)
		{
			throw new BuiltInFuncException(ResourceStrings.NotEnoughArguments);
		}
		if (a.Length > 3)
		{
			throw new BuiltInFuncException(ResourceStrings.TooManyArguments);
		}
		object[,] array = ToArrayValues(a[0]);
		object a2 = GetScalarValue(a[1]);
		object[,] array2 = null;
		if (a.Length == 3)
		{
			array2 = ToArrayValues(a[2]);
			// A sum range smaller than the criteria range is rebuilt from its own top-left corner,
			// using the criteria range's row and column counts, so the loop below can index it at
			// every criteria position.
			if (array.GetLength(0) > array2.GetLength(0) || array.GetLength(1) > array2.GetLength(1))
			{
				if (a[2] is CellRefToken || a[2] is AbsoluteRangeReference)
				{
					AbsoluteRangeReference range = new AbsoluteRangeReference();
					if (a[2] is CellRefToken)
					{
						range.FirstRow = ((CellRefToken)a[2]).Row;
						range.FirstColumn = ((CellRefToken)a[2]).Column;
						range.Sheet = ((CellRefToken)a[2]).Sheet;
						range.LastRow = (uint)((long)range.FirstRow + array.GetLength(0));
						range.LastColumn = (uint)((long)range.FirstColumn + array.GetLength(1));
					}
					else
					{
						range.FirstRow = ((AbsoluteRangeReference)a[2]).FirstRow;
						range.FirstColumn = ((AbsoluteRangeReference)a[2]).FirstColumn;
						range.Sheet = ((AbsoluteRangeReference)a[2]).Sheet;
						range.LastRow = (uint)((long)range.FirstRow + array.GetLength(0));
						range.LastColumn = (uint)((long)range.FirstColumn + array.GetLength(1));
					}
					array2 = ToArrayValues(range);
				}
				else
				{
					// Only single-sheet or multi-sheet references can be rebuilt this way; any
					// other too-small sum argument gives #VALUE!.
					if (!(a[2] is Area3DRef) && !(a[2] is MultiSheetRange))
					{
						return FORMULAERROR.VALUE;
					}
					MultiSheetRange multiRange = new MultiSheetRange();
					if (a[2] is Area3DRef)
					{
						multiRange.FirstRow = ((Area3DRef)a[2]).Row;
						multiRange.FirstColumn = ((Area3DRef)a[2]).Column;
						multiRange.Sheets = ((Area3DRef)a[2]).Sheets;
						multiRange.LastRow = (uint)((long)multiRange.FirstRow + array.GetLength(0));
						multiRange.LastColumn = (uint)((long)multiRange.FirstColumn + array.GetLength(1));
					}
					else
					{
						multiRange.FirstRow = ((MultiSheetRange)a[2]).FirstRow;
						multiRange.FirstColumn = ((MultiSheetRange)a[2]).FirstColumn;
						multiRange.Sheets = ((MultiSheetRange)a[2]).Sheets;
						multiRange.LastRow = (uint)((long)multiRange.FirstRow + array.GetLength(0));
						multiRange.LastColumn = (uint)((long)multiRange.FirstColumn + array.GetLength(1));
					}
					array2 = ToArrayValues(multiRange);
				}
			}
		}
		object obj;
		// The criterion is parsed once, before the loop, and not again for each cell.
		string text = ParseCriteria(a2, out obj);
		double num = 0.0;
		for (int i = 0; i < array.GetLength(0); i++)
		{
			for (int j = 0; j < array.GetLength(1); j++)
			{
				if (MatchesCriteria(array[i, j], obj, text))
				{
					if (array2 == null)
					{
						double num2;
						if (TryGetDouble(array[i, j], out num2))
						{
							num += num2;
						}
					}
					else
					{
						double num2;
						if (TryGetDouble(array2[i, j], out num2))
						{
							num += num2;
						}
					}
				}
			}
		}
		return num;
	}

	/// <summary>
	/// Unlike SumIf, the criterion comes first here and the range second. The count is returned as
	/// a double.
	/// </summary>
	public static object CountIf(object[] a, Cell b)
	{
		if (a.Length != 2)
		{
			throw new BuiltInFuncException(string.Format(ResourceStrings.WrongArgumentCount, 2));
		}
		object[,] array = ToArrayValues(a[1]);
		object a2 = GetScalarValue(a[0]);
		object obj;
		string text = ParseCriteria(a2, out obj);
		uint num = 0u;
		for (int i = 0; i < array.GetLength(0); i++)
		{
			for (int j = 0; j < array.GetLength(1); j++)
			{
				if (MatchesCriteria(array[i, j], obj, text))
				{
					num += 1u;
				}
			}
		}
		return Convert.ToDouble(num);
	}

	/// <summary>
	/// Splits a criterion into an operator (the return value) and an operand (b). Two-character
	/// operators are tested before one-character ones, so "&gt;=5" is not read as "&gt;" followed
	/// by "=5". A criterion with no operator means "=".
	/// </summary>
	internal static string ParseCriteria(object a, out object b)
	{
		if (a is string)
		{
			string text = (string)a;
			string result;
			if (text.StartsWith("<>"))
			{
				b = text.Substring(2);
				result = "<>";
			}
			else if (text.StartsWith(">="))
			{
				b = text.Substring(2);
				result = ">=";
			}
			else if (text.StartsWith("<="))
			{
				b = text.Substring(2);
				result = "<=";
			}
			else if (text.StartsWith(">"))
			{
				b = text.Substring(1);
				result = ">";
			}
			else if (text.StartsWith("<"))
			{
				b = text.Substring(1);
				result = "<";
			}
			else
			{
				if (text.StartsWith("="))
				{
					b = text.Substring(1);
					result = "=";
				}
				else
				{
					b = text;
					result = "=";
				}
			}
			double value;
			// The operand is parsed as a double using the current culture. If that fails, "" is
			// returned and b keeps the operand text, which marks a text criterion. For example,
			// ">=10" gives ">=" with 10.0, while "apple" gives "" with "apple". Any operator in
			// front of non-numeric text is dropped.
			if (double.TryParse((string)b, out value))
			{
				b = value;
				return result;
			}
			return "";
		}
		// A non-string criterion that reads as a number means equality with that number; anything
		// else gives a null operand and "".
		double num;
		if (TryGetDouble(a, out num))
		{
			b = num;
			return "=";
		}
		b = null;
		return "";
	}

	/// <summary>
	/// Counts the collected values that are null or the empty string. Errors from collecting are
	/// returned as they are, and a result that is not an array gives #VALUE!.
	/// </summary>
	public static object CountBlank(object[] a, Cell b)
	{
		if (a.Length != 1)
		{
			throw new BuiltInFuncException(string.Format(ResourceStrings.WrongArgumentCount, 1));
		}
		object obj = CollectValues(a[0]);
		if (obj is FORMULAERROR)
		{
			return obj;
		}
		if (!(obj is Array))
		{
			return FORMULAERROR.VALUE;
		}
		object[] array = (object[])obj;
		double num = 0.0;
		for (int i = 0; i < array.Length; i++)
		{
			if (array[i] == null)
			{
				num += 1.0;
			}
			else if (array[i] is string && array[i] as string == "")
			{
				num += 1.0;
			}
		}
		return num;
	}

	/// <summary>
	/// An empty cell is treated as an empty string. A numeric criterion is compared only with cells
	/// that read as numbers. A text criterion is compared only with string cells, using
	/// culture-aware ordering for &lt; and &gt; and exact equality for = and &lt;&gt;. Any other
	/// pairing, or an unknown operator, does not match.
	/// </summary>
	public static bool MatchesCriteria(object a, object b, string c)
	{
		if (a == null)
		{
			a = string.Empty;
		}
		double value;
		if (SpreadsheetUtils.IsNumber(b) && TryGetDouble(a, out value))
		{
			double num = (double)b;
			string text = c;
			if (text != null)
			{
				if (text == "<>")
				{
					if (num != value)
					{
						return true;
					}
					return false;
				}
				if (text == ">")
				{
					if (value > num)
					{
						return true;
					}
					return false;
				}
				if (text == "<")
				{
					if (value < num)
					{
						return true;
					}
					return false;
				}
				if (text == ">=")
				{
					if (value >= num)
					{
						return true;
					}
					return false;
				}
				if (text == "<=")
				{
					if (value <= num)
					{
						return true;
					}
					return false;
				}
				if (text == "=")
				{
					if (value == num)
					{
						return true;
					}
					return false;
				}
			}
		}
		else if (a is string && b is string)
		{
			string strA = (string)a;
			string strB = (string)b;
			string text2 = c;
			if (text2 != null)
			{
				if (text2 == "<")
				{
					if (string.Compare(strA, strB) < 0)
					{
						return true;
					}
					return false;
				}
				if (text2 == "=")
				{
					if (strA == strB)
					{
						return true;
					}
					return false;
				}
				if (text2 == ">=")
				{
					if (string.Compare(strA, strB) >= 0)
					{
						return true;
					}
					return false;
				}
				// The empty operator, which ParseCriteria gives to every text criterion, counts a
				// match when FindPosition returns a positive integer for the criterion within the
				// cell text.
				if (text2 == "")
				{
					object obj = FindPosition(strA, strB, 0);
					if (obj is int && (int)obj > 0)
					{
						return true;
					}
					return false;
				}
				if (text2 == ">")
				{
					if (string.Compare(strA, strB) > 0)
					{
						return true;
					}
					return false;
				}
				if (text2 == "<=")
				{
					if (string.Compare(strA, strB) <= 0)
					{
						return true;
					}
					return false;
				}
				if (text2 == "<>")
				{
					if (strA != strB)
					{
						return true;
					}
					return false;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Converts the second argument when two are given, and the first otherwise. Scalar wrappers
	/// are unwrapped first, and a null value becomes an empty string.
	/// </summary>
	public static object ToText(object[] a, Cell b)
	{
		if (a.Length < 1)
		{
			throw new BuiltInFuncException(ResourceStrings.NotEnoughArguments);
		}
		if (a.Length > 2)
		{
			throw new BuiltInFuncException(ResourceStrings.TooManyArguments);
		}
		object obj = null;
		if (a.Length == 1)
		{
			obj = a[0];
		}
		else
		{
			obj = a[1];
		}
		string result = "";
		if (obj is ScalarWrapper)
		{
			result = Convert.ToString(((ScalarWrapper)obj).GetValue());
		}
		else
		{
			result = Convert.ToString(obj);
		}
		return result;
	}

	/// <summary>
	/// Returns the 1-based rank of a number among the collected numbers. An order of 0, which is
	/// the default, ranks from the largest value; any other order ranks from the smallest. A value
	/// that is not present gives #N/A.
	/// </summary>
	public static object LookupPosition(object[] a, Cell b)
	{
		if (a.Length < 2)
		{
			throw new BuiltInFuncException(ResourceStrings.NotEnoughArguments);
		}
		if (a.Length > 3)
		{
			throw new BuiltInFuncException(ResourceStrings.TooManyArguments);
		}
		object obj = CoerceToNumber(a[0], b);
		if (obj is FORMULAERROR)
		{
			return obj;
		}
		if (!(obj is double))
		{
			return FORMULAERROR.VALUE;
		}
		double num = Convert.ToDouble(obj);
		obj = CollectNumbers(a[1]);
		if (obj is FORMULAERROR)
		{
			return obj;
		}
		if (!(obj is double[]))
		{
			return FORMULAERROR.VALUE;
		}
		double[] array = (double[])obj;
		double num2 = 0.0;
		if (a.Length == 3)
		{
			obj = CoerceToNumber(a[2], b);
			if (obj is FORMULAERROR)
			{
				return obj;
			}
			if (!(obj is double))
			{
				return FORMULAERROR.VALUE;
			}
			num2 = Convert.ToDouble(obj);
		}
		// After the ascending sort, ranking from the largest takes the last matching index and
		// counts it back from the end. For {5,1,3} and value 3, the sorted list is {1,3,5},
		// LastIndexOf gives 1, and 3-1-1 = 1, so the result is 2. With duplicates such as {5,5,1}
		// and value 5, the result is 1, so tied values share the best rank.
		Array.Sort(array);
		int num3;
		if (num2 == 0.0)
		{
			num3 = Array.LastIndexOf(array, num);
			if (num3 > -1)
			{
				num3 = array.Length - 1 - num3;
			}
		}
		else
		{
			num3 = Array.IndexOf(array, num);
		}
		if (num3 <= -1)
		{
			return FORMULAERROR.NA;
		}
		return num3 + 1;
	}
}
