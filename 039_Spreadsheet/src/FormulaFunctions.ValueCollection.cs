/*
 * Turns formula argument tokens (single-cell references, 3-D references, ranges, multi-sheet
 * ranges, inline arrays, unions and plain operands) into the shapes that worksheet functions
 * consume: a numeric matrix, a flat number array, a raw value array, a text list or one boolean.
 * Each helper checks the token's runtime type in a fixed order and reads cells through the sheet
 * indexer, casting row and column to int. The helpers differ mainly in their policy for empty
 * cells, text and errors. Some helpers substitute 0, some skip the value, some fail with a
 * FORMULAERROR, and some pass on the first error they meet. Every helper except
 * CollectDoubleArguments and TryGetBooleanValue returns object, so callers must test whether the
 * result is an array or a FORMULAERROR.
 */
using System;
using System.Collections;
using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.Constants;

partial class FormulaFunctions
{
/// <summary>
/// Returns a double[,] shaped like the referenced area, or a FORMULAERROR. Single cells, 3-D cells,
/// array items and scalars are strict: an empty cell, a null array item or a non-numeric scalar
/// gives #VALUE!. Range cells are lenient: empty or unreadable cells become 0, and only an error
/// stored in a cell stops the conversion.
/// </summary>
private static object ToNumberMatrix(object token)
{
if (token is CellRefToken)
{
// A single cell gives a 1x1 matrix. An empty cell or a non-number yields an error, so a text cell
// gives #VALUE! unless the cell itself holds an error.
double[,] matrix = new double[1, 1];
CellRefToken cellRef = (CellRefToken)token;
if (cellRef.Sheet[(int)cellRef.Row, (int)cellRef.Column].Value != null)
{
double number;
if (TryGetNumber(cellRef.Sheet[(int)cellRef.Row, (int)cellRef.Column], out number)) matrix[0, 0] = number;
else
{
FORMULAERROR error;
// The cell's own error, such as #DIV/0!, takes priority over the generic #VALUE!.
if (TryGetFormulaError(cellRef.Sheet[(int)cellRef.Row, (int)cellRef.Column], out error)) return error;
return FORMULAERROR.VALUE;
}
}
else return FORMULAERROR.VALUE;
return matrix;
}
if (token is Area3DRef)
{
Area3DRef areaRef = (Area3DRef)token;
// One column per sheet. For example, a 3-D reference over three sheets gives a 1x3 matrix, and the
// cell on the third sheet lands in [0, 2]. The first empty or non-numeric sheet cell aborts the
// whole conversion.
double[,] matrix = new double[1, areaRef.Sheets.Length];
for (int sheetIndex = 0; sheetIndex < areaRef.Sheets.Length; sheetIndex++)
{
if (areaRef.Sheets[sheetIndex][(int)areaRef.Row, (int)areaRef.Column].Value != null)
{
double number;
if (TryGetNumber(areaRef.Sheets[sheetIndex][(int)areaRef.Row, (int)areaRef.Column], out number)) matrix[0, sheetIndex] = number;
else
{
FORMULAERROR error;
if (TryGetFormulaError(areaRef.Sheets[sheetIndex][(int)areaRef.Row, (int)areaRef.Column], out error)) return error;
return FORMULAERROR.VALUE;
}
}
else return FORMULAERROR.VALUE;
}
return matrix;
}
if (token is AbsoluteRangeReference)
{
AbsoluteRangeReference range = (AbsoluteRangeReference)token;
// Both bounds are inclusive. Rows 2..4 and columns 1..2 give a 3x2 matrix, and cell (3, 2) is
// stored at [1, 1] by subtracting the first row and column.
double[,] matrix = new double[range.LastRow - range.FirstRow + 1, range.LastColumn - range.FirstColumn + 1];
for (int row = (int)range.FirstRow; row <= range.LastRow; row++)
for (int column = (int)range.FirstColumn; column <= range.LastColumn; column++)
{
if (range.Sheet[row, column].Value != null)
{
double number;
// This path uses TryGetDoubleLenient rather than TryGetNumber. A cell it rejects becomes 0 unless
// TryGetFormulaError finds an error there, and that error is returned at once.
if (TryGetDoubleLenient(range.Sheet[row, column], out number)) matrix[row - range.FirstRow, column - range.FirstColumn] = number;
else
{
FORMULAERROR error;
if (TryGetFormulaError(range.Sheet[row, column], out error)) return error;
matrix[row - range.FirstRow, column - range.FirstColumn] = 0;
}
}
else matrix[row - range.FirstRow, column - range.FirstColumn] = 0;
}
return matrix;
}
if (token is MultiSheetRange)
{
MultiSheetRange range = (MultiSheetRange)token;
// Only a multi-sheet range that covers exactly one sheet can be flattened into a 2-D matrix; more
// sheets give #VALUE!.
if (range.Sheets.Length > 1) return FORMULAERROR.VALUE;
double[,] matrix = new double[range.LastRow - range.FirstRow + 1, range.LastColumn - range.FirstColumn + 1];
for (int row = (int)range.FirstRow; row <= range.LastRow; row++)
for (int column = (int)range.FirstColumn; column <= range.LastColumn; column++)
{
if (range.Sheets[0][row, column].Value != null)
{
double number;
if (TryGetDoubleLenient(range.Sheets[0][row, column], out number)) matrix[row - range.FirstRow, column - range.FirstColumn] = number;
else
{
FORMULAERROR error;
if (TryGetFormulaError(range.Sheets[0][row, column], out error)) return error;
matrix[row - range.FirstRow, column - range.FirstColumn] = 0;
}
}
else matrix[row - range.FirstRow, column - range.FirstColumn] = 0;
}
return matrix;
}
if (token is ArrayValue)
{
object[,] items = (object[,])((ArrayValue)token).GetValue();
double[,] matrix = new double[items.GetLength(0), items.GetLength(1)];
for (int row = 0; row < items.GetLength(0); row++)
for (int column = 0; column < items.GetLength(1); column++)
{
// A null array item rejects the whole array, while a non-null non-numeric item such as text counts
// as 0.
if (items[row, column] != null)
{
if (SpreadsheetUtils.IsNumeric(items[row, column]))
matrix[row, column] = Convert.ToDouble(items[row, column]);
else
matrix[row, column] = 0;
}
else return FORMULAERROR.VALUE;
}
return matrix;
}
// Any other token is unwrapped if it is an OperandToken and otherwise used as the value itself.
// Only a numeric value gives a 1x1 matrix; null or text gives #VALUE!.
object scalar = token is OperandToken ? ((OperandToken)token).GetValue() : token;
if (scalar != null)
{
double[,] matrix = new double[1, 1];
if (SpreadsheetUtils.IsNumeric(scalar))
matrix[0, 0] = Convert.ToDouble(scalar);
else
return FORMULAERROR.VALUE;
return matrix;
}
return FORMULAERROR.VALUE;
}

/// <summary>
/// Flattens one reference token into a double[] in row-major order, or returns the first cell error
/// met. Empty cells contribute 0. Cells that hold neither a number nor an error are left out, so
/// the array can be shorter than the area. Tokens that are not references give an empty array.
/// </summary>
private static object CollectNumbers(object token)
{
double number;
FORMULAERROR error;
DoubleList numbers = new DoubleList();
if (token is CellRefToken)
{
CellRefToken cellRef = (CellRefToken)token;
if (cellRef.Sheet[(int)cellRef.Row, (int)cellRef.Column].Value != null)
{
// A cell that is neither a number nor an error adds nothing. By contrast, a truly empty cell adds
// 0.
if (TryGetNumber(cellRef.Sheet[(int)cellRef.Row, (int)cellRef.Column], out number)) numbers.Add(number);
else if (TryGetFormulaError(cellRef.Sheet[(int)cellRef.Row, (int)cellRef.Column], out error)) return error;
}
else numbers.Add(0);
}
else if (token is Area3DRef)
{
Area3DRef areaRef = (Area3DRef)token;
// Reads the same row and column on every sheet of the 3-D reference, in sheet order.
for (int sheetIndex = 0; sheetIndex < areaRef.Sheets.Length; sheetIndex++)
{
if (areaRef.Sheets[sheetIndex][(int)areaRef.Row, (int)areaRef.Column].Value != null)
{
if (TryGetNumber(areaRef.Sheets[sheetIndex][(int)areaRef.Row, (int)areaRef.Column], out number)) numbers.Add(number);
else if (TryGetFormulaError(areaRef.Sheets[sheetIndex][(int)areaRef.Row, (int)areaRef.Column], out error)) return error;
}
else numbers.Add(0);
}
}
else if (token is AbsoluteRangeReference)
{
AbsoluteRangeReference range = (AbsoluteRangeReference)token;
for (int row = (int)range.FirstRow; row <= range.LastRow; row++)
for (int column = (int)range.FirstColumn; column <= range.LastColumn; column++)
{
if (range.Sheet[row, column].Value != null)
{
if (TryGetDoubleLenient(range.Sheet[row, column], out number)) numbers.Add(number);
else if (TryGetFormulaError(range.Sheet[row, column], out error)) return error;
}
else numbers.Add(0);
}
}
else if (token is MultiSheetRange)
{
MultiSheetRange range = (MultiSheetRange)token;
// Only the first sheet is read here, even when the range spans several sheets.
for (int row = (int)range.FirstRow; row <= range.LastRow; row++)
for (int column = (int)range.FirstColumn; column <= range.LastColumn; column++)
{
if (range.Sheets[0][row, column].Value != null)
{
if (TryGetDoubleLenient(range.Sheets[0][row, column], out number)) numbers.Add(number);
else if (TryGetFormulaError(range.Sheets[0][row, column], out error)) return error;
}
else numbers.Add(0);
}
}
return numbers.ToArray();
}

/// <summary>
/// Collects raw cell or array values without conversion, and keeps empty cells as null entries so
/// that positions are preserved. The input must be one-dimensional: one cell, one row or one
/// column. Other token types give an empty array.
/// </summary>
private static object CollectValues(object token)
{
ArrayList values = new ArrayList();
if (token is CellRefToken)
{
CellRefToken cellRef = (CellRefToken)token;
if (cellRef.Sheet[(int)cellRef.Row, (int)cellRef.Column].Value != null)
{
values.Add(cellRef.Sheet[(int)cellRef.Row, (int)cellRef.Column].Value);
}
else values.Add(null);
}
else if (token is Area3DRef)
{
Area3DRef areaRef = (Area3DRef)token;
// A 3-D reference must resolve to a single sheet; more sheets give #VALUE!.
if (areaRef.Sheets.Length > 1) return FORMULAERROR.VALUE;
if (areaRef.Sheets[0][(int)areaRef.Row, (int)areaRef.Column].Value != null)
{
values.Add(areaRef.Sheets[0][(int)areaRef.Row, (int)areaRef.Column].Value);
}
else values.Add(null);
}
else if (token is AbsoluteRangeReference)
{
AbsoluteRangeReference range = (AbsoluteRangeReference)token;
// Rejects areas that span more than one row and more than one column. A1:A3 and B1:D1 pass, but
// A1:B3 gives #N/A.
if ((range.LastRow - range.FirstRow > 0) && (range.LastColumn - range.FirstColumn != 0)) return FORMULAERROR.NA;
for (int row = (int)range.FirstRow; row <= range.LastRow; row++)
for (int column = (int)range.FirstColumn; column <= range.LastColumn; column++)
{
if (range.Sheet[row, column].Value != null)
{
values.Add(range.Sheet[row, column].Value);
}
else values.Add(null);
}
}
else if (token is MultiSheetRange)
{
MultiSheetRange range = (MultiSheetRange)token;
if (range.Sheets.Length > 1) return FORMULAERROR.VALUE;
if ((range.LastRow - range.FirstRow > 0) && (range.LastColumn - range.FirstColumn != 0)) return FORMULAERROR.NA;
for (int row = (int)range.FirstRow; row <= range.LastRow; row++)
for (int column = (int)range.FirstColumn; column <= range.LastColumn; column++)
{
if (range.Sheets[0][row, column].Value != null)
{
values.Add(range.Sheets[0][row, column].Value);
}
else values.Add(null);
}
}
else if (token is ArrayValue)
{
object[,] items = (object[,])((ArrayValue)token).GetValue();
// Inline arrays follow the same one-dimensional rule: a 2x2 array gives #N/A, while 1xN and Nx1
// arrays pass and are read row by row.
if (items.GetLength(0) > 1 && items.GetLength(1) > 1) return FORMULAERROR.NA;
for (int row = 0; row < items.GetLength(0); row++)
for (int column = 0; column < items.GetLength(1); column++)
values.Add(items[row, column]);
}
return values.ToArray();
}

/// <summary>
/// Builds one value per argument from startIndex onward, for text-style functions. Each reference
/// contributes one cell value, and an ArrayValue contributes only its top-left item. Any error
/// value becomes #VALUE!, except a bare FORMULAERROR argument, which is passed on unchanged. Range
/// arguments are refused with #VALUE!.
/// </summary>
private static object CollectTextValues(object[] args, int startIndex)
{
ArrayList values = new ArrayList();
for (int i = startIndex; i < args.Length; i++)
{
if (args[i] is CellRefToken)
{
CellRefToken cellRef = (CellRefToken)args[i];
Cell cell = cellRef.Sheet[(int)cellRef.Row, (int)cellRef.Column];
if (cell.Value is FORMULAERROR) return FORMULAERROR.VALUE;
// Cell values are added as they are stored, not converted to strings; only the fallback branch
// below converts with Convert.ToString.
values.Add(cell.Value);
}
else if (args[i] is Area3DRef)
{
Area3DRef areaRef = (Area3DRef)args[i];
// Only the first sheet of a 3-D reference is consulted.
Cell cell = areaRef.Sheets[0][(int)areaRef.Row, (int)areaRef.Column];
if (cell.Value is FORMULAERROR) return FORMULAERROR.VALUE;
values.Add(cell.Value);
}
else if (args[i] is AbsoluteRangeReference || args[i] is MultiSheetRange) return FORMULAERROR.VALUE;
else if (args[i] is ArrayValue)
{
object[,] items = (object[,])((ArrayValue)args[i]).GetValue();
// The top-left item stands for the whole array; its other items are ignored.
if (items[0, 0] is FORMULAERROR) return FORMULAERROR.VALUE;
values.Add(items[0, 0]);
}
else if (args[i] is ScalarWrapper) values.Add(((ScalarWrapper)args[i]).GetValue());
else
{
if (args[i] is FORMULAERROR) return args[i];
values.Add(Convert.ToString(args[i]));
}
}
return values.ToArray();
}

/// <summary>
/// Gathers numbers from all arguments, starting at startIndex. Inside references, non-numeric cells
/// and error cells are silently skipped. For directly supplied values, an error is returned and a
/// value that cannot convert gives #VALUE!. Union operands are expanded by recursion, and any
/// failure inside a union aborts the whole call.
/// </summary>
private static object CollectNumericArguments(object[] args, int startIndex)
{
double number;
DoubleList numbers = new DoubleList();
for (int i = startIndex; i < args.Length; i++)
{
if (args[i] is UnionListToken)
{
// The union's operands are processed from index 0 by the same rules, and their numbers are
// appended in order.
object nested = CollectNumericArguments(((UnionListToken)args[i]).Operands.ToArray(), 0);
if (nested is double[]) numbers.AddRange((double[])nested);
else
{
if (nested is FORMULAERROR) return nested;
return FORMULAERROR.VALUE;
}
}
else if (args[i] is CellRefToken)
{
CellRefToken cellRef = (CellRefToken)args[i];
if (TryGetNumber(cellRef.Sheet[(int)cellRef.Row, (int)cellRef.Column], out number)) numbers.Add(number);
}
else if (args[i] is Area3DRef)
{
Area3DRef areaRef = (Area3DRef)args[i];
for (int sheetIndex = 0; sheetIndex < areaRef.Sheets.Length; sheetIndex++)
if (TryGetNumber(areaRef.Sheets[sheetIndex][(int)areaRef.Row, (int)areaRef.Column], out number)) numbers.Add(number);
}
else if (args[i] is AbsoluteRangeReference)
{
AbsoluteRangeReference range = (AbsoluteRangeReference)args[i];
for (int row = (int)range.FirstRow; row <= range.LastRow; row++)
for (int column = (int)range.FirstColumn; column <= range.LastColumn; column++)
if (TryGetNumber(range.Sheet[row, column], out number)) numbers.Add(number);
}
else if (args[i] is MultiSheetRange)
{
MultiSheetRange range = (MultiSheetRange)args[i];
// Unlike CollectNumbers, a multi-sheet range is walked sheet by sheet. Every row and column of
// each sheet is visited.
for (int sheetIndex = 0; sheetIndex < range.Sheets.Length; sheetIndex++)
for (int row = (int)range.FirstRow; row <= range.LastRow; row++)
for (int column = (int)range.FirstColumn; column <= range.LastColumn; column++)
if (TryGetNumber(range.Sheets[sheetIndex][row, column], out number)) numbers.Add(number);
}
else if (args[i] is ArrayValue)
{
object[,] items = (object[,])((ArrayValue)args[i]).GetValue();
for (int row = 0; row < items.GetLength(0); row++)
for (int column = 0; column < items.GetLength(1); column++)
if (SpreadsheetUtils.IsNumeric(items[row, column])) numbers.Add(Convert.ToDouble(items[row, column]));
}
else
{
object value = (args[i] is OperandToken ? ((OperandToken)args[i]).GetValue() : args[i]);
if (value is FORMULAERROR) return value;
try
{
Convert.ToDouble(value);
}
catch
{
return FORMULAERROR.VALUE;
}
numbers.Add(Convert.ToDouble(value));
}
}
return numbers.ToArray();
}

/// <summary>
/// Same gathering as CollectNumericArguments, but it never fails. Direct errors and unconvertible
/// values are skipped, and union tokens get no special handling. The result is always a double[],
/// possibly empty.
/// </summary>
private static double[] CollectDoubleArguments(object[] args, int startIndex)
{
double number;
DoubleList numbers = new DoubleList();
for (int i = startIndex; i < args.Length; i++)
{
if (args[i] is CellRefToken)
{
CellRefToken cellRef = (CellRefToken)args[i];
if (TryGetNumber(cellRef.Sheet[(int)cellRef.Row, (int)cellRef.Column], out number)) numbers.Add(number);
}
else if (args[i] is Area3DRef)
{
Area3DRef areaRef = (Area3DRef)args[i];
for (int sheetIndex = 0; sheetIndex < areaRef.Sheets.Length; sheetIndex++)
if (TryGetNumber(areaRef.Sheets[sheetIndex][(int)areaRef.Row, (int)areaRef.Column], out number)) numbers.Add(number);
}
else if (args[i] is AbsoluteRangeReference)
{
AbsoluteRangeReference range = (AbsoluteRangeReference)args[i];
for (int row = (int)range.FirstRow; row <= range.LastRow; row++)
for (int column = (int)range.FirstColumn; column <= range.LastColumn; column++)
if (TryGetNumber(range.Sheet[row, column], out number)) numbers.Add(number);
}
else if (args[i] is MultiSheetRange)
{
MultiSheetRange range = (MultiSheetRange)args[i];
for (int sheetIndex = 0; sheetIndex < range.Sheets.Length; sheetIndex++)
for (int row = (int)range.FirstRow; row <= range.LastRow; row++)
for (int column = (int)range.FirstColumn; column <= range.LastColumn; column++)
if (TryGetNumber(range.Sheets[sheetIndex][row, column], out number)) numbers.Add(number);
}
else if (args[i] is ArrayValue)
{
object[,] items = (object[,])((ArrayValue)args[i]).GetValue();
for (int row = 0; row < items.GetLength(0); row++)
for (int column = 0; column < items.GetLength(1); column++)
if (SpreadsheetUtils.IsNumeric(items[row, column])) numbers.Add(Convert.ToDouble(items[row, column]));
}
else
{
object value = (args[i] is OperandToken ? ((OperandToken)args[i]).GetValue() : args[i]);
if (value is FORMULAERROR) continue;
try
{
Convert.ToDouble(value);
}
catch
{
continue;
}
numbers.Add(Convert.ToDouble(value));
}
}
return numbers.ToArray();
}

/// <summary>
/// A stricter variant. A single-cell or 3-D reference still skips non-numbers. However, any cell in
/// a range or multi-sheet range that TryGetNumber rejects gives #VALUE! for the whole call. Among
/// direct values, an unconvertible one gives #VALUE!, but an error value is skipped.
/// </summary>
private static object CollectStrictNumbers(object[] args, int startIndex)
{
double number;
DoubleList numbers = new DoubleList();
for (int i = startIndex; i < args.Length; i++)
{
if (args[i] is CellRefToken)
{
CellRefToken cellRef = (CellRefToken)args[i];
if (TryGetNumber(cellRef.Sheet[(int)cellRef.Row, (int)cellRef.Column], out number)) numbers.Add(number);
}
else if (args[i] is Area3DRef)
{
Area3DRef areaRef = (Area3DRef)args[i];
for (int sheetIndex = 0; sheetIndex < areaRef.Sheets.Length; sheetIndex++)
if (TryGetNumber(areaRef.Sheets[sheetIndex][(int)areaRef.Row, (int)areaRef.Column], out number)) numbers.Add(number);
}
else if (args[i] is AbsoluteRangeReference)
{
AbsoluteRangeReference range = (AbsoluteRangeReference)args[i];
// The else binds to the inner if, so the first rejected cell in the loop returns #VALUE!
// immediately.
for (int row = (int)range.FirstRow; row <= range.LastRow; row++)
for (int column = (int)range.FirstColumn; column <= range.LastColumn; column++)
if (TryGetNumber(range.Sheet[row, column], out number)) numbers.Add(number);
else return FORMULAERROR.VALUE;
}
else if (args[i] is MultiSheetRange)
{
MultiSheetRange range = (MultiSheetRange)args[i];
for (int sheetIndex = 0; sheetIndex < range.Sheets.Length; sheetIndex++)
for (int row = (int)range.FirstRow; row <= range.LastRow; row++)
for (int column = (int)range.FirstColumn; column <= range.LastColumn; column++)
if (TryGetNumber(range.Sheets[sheetIndex][row, column], out number)) numbers.Add(number);
else return FORMULAERROR.VALUE;
}
else if (args[i] is ArrayValue)
{
object[,] items = (object[,])((ArrayValue)args[i]).GetValue();
for (int row = 0; row < items.GetLength(0); row++)
for (int column = 0; column < items.GetLength(1); column++)
if (SpreadsheetUtils.IsNumeric(items[row, column])) numbers.Add(Convert.ToDouble(items[row, column]));
}
else
{
object value = (args[i] is OperandToken ? ((OperandToken)args[i]).GetValue() : args[i]);
// A direct error value is ignored here, although an unconvertible non-error value still fails the
// call.
if (value is FORMULAERROR) continue;
try
{
Convert.ToDouble(value);
}
catch
{
return FORMULAERROR.VALUE;
}
numbers.Add(Convert.ToDouble(value));
}
}
return numbers.ToArray();
}

/// <summary>
/// Works like CollectNumericArguments, including the union recursion. The difference is that
/// non-numeric cells inside references are inspected for errors, and the first error found is
/// returned instead of being skipped. Other non-numeric cells, such as text, are still skipped.
/// </summary>
private static object CollectNumbersPropagatingErrors(object[] args, int startIndex)
{
double number;
DoubleList numbers = new DoubleList();
for (int i = startIndex; i < args.Length; i++)
{
if (args[i] is UnionListToken)
{
object nested = CollectNumbersPropagatingErrors(((UnionListToken)args[i]).Operands.ToArray(), 0);
if (nested is double[]) numbers.AddRange((double[])nested);
else
{
if (nested is FORMULAERROR) return nested;
return FORMULAERROR.VALUE;
}
}
else if (args[i] is CellRefToken)
{
CellRefToken cellRef = (CellRefToken)args[i];
if (TryGetNumber(cellRef.Sheet[(int)cellRef.Row, (int)cellRef.Column], out number)) numbers.Add(number);
else
{
// A BOOLERR record holds a boolean or an error. Its Value is returned only when it is an error,
// so a boolean cell is skipped.
if ((cellRef.Sheet[(int)cellRef.Row, (int)cellRef.Column].RecordType == CellType.BOOLERR) && (cellRef.Sheet[(int)cellRef.Row, (int)cellRef.Column].Value is FORMULAERROR)) return cellRef.Sheet[(int)cellRef.Row, (int)cellRef.Column].Value;
// A formula cell whose ResultType is 2 returns its stored ResultValue as the result of the whole
// call.
if ((cellRef.Sheet[(int)cellRef.Row, (int)cellRef.Column].RecordType == CellType.FORMULA) && (cellRef.Sheet[(int)cellRef.Row, (int)cellRef.Column].ResultType == 2))
return cellRef.Sheet[(int)cellRef.Row, (int)cellRef.Column].ResultValue;
}
}
else if (args[i] is Area3DRef)
{
Area3DRef areaRef = (Area3DRef)args[i];
for (int sheetIndex = 0; sheetIndex < areaRef.Sheets.Length; sheetIndex++)
if (TryGetNumber(areaRef.Sheets[sheetIndex][(int)areaRef.Row, (int)areaRef.Column], out number)) numbers.Add(number);
else
{
// The same two checks are applied to each sheet of the 3-D reference in turn.
if ((areaRef.Sheets[sheetIndex][(int)areaRef.Row, (int)areaRef.Column].RecordType == CellType.BOOLERR) && (areaRef.Sheets[sheetIndex][(int)areaRef.Row, (int)areaRef.Column].Value is FORMULAERROR)) return areaRef.Sheets[sheetIndex][(int)areaRef.Row, (int)areaRef.Column].Value;
if ((areaRef.Sheets[sheetIndex][(int)areaRef.Row, (int)areaRef.Column].RecordType == CellType.FORMULA) && (areaRef.Sheets[sheetIndex][(int)areaRef.Row, (int)areaRef.Column].ResultType == 2))
return areaRef.Sheets[sheetIndex][(int)areaRef.Row, (int)areaRef.Column].ResultValue;
}
}
else if (args[i] is AbsoluteRangeReference)
{
AbsoluteRangeReference range = (AbsoluteRangeReference)args[i];
for (int row = (int)range.FirstRow; row <= range.LastRow; row++)
for (int column = (int)range.FirstColumn; column <= range.LastColumn; column++)
if (TryGetNumber(range.Sheet[row, column], out number)) numbers.Add(number);
else
{
// The range is scanned in row-major order, so the first qualifying cell in that order decides the
// returned error.
if ((range.Sheet[row, column].RecordType == CellType.BOOLERR) && (range.Sheet[row, column].Value is FORMULAERROR)) return range.Sheet[row, column].Value;
if ((range.Sheet[row, column].RecordType == CellType.FORMULA) && (range.Sheet[row, column].ResultType == 2))
return range.Sheet[row, column].ResultValue;
}
}
else if (args[i] is MultiSheetRange)
{
MultiSheetRange range = (MultiSheetRange)args[i];
for (int sheetIndex = 0; sheetIndex < range.Sheets.Length; sheetIndex++)
for (int row = (int)range.FirstRow; row <= range.LastRow; row++)
for (int column = (int)range.FirstColumn; column <= range.LastColumn; column++)
if (TryGetNumber(range.Sheets[sheetIndex][row, column], out number)) numbers.Add(number);
else
{
if ((range.Sheets[sheetIndex][row, column].RecordType == CellType.BOOLERR) && (range.Sheets[sheetIndex][row, column].Value is FORMULAERROR)) return range.Sheets[sheetIndex][row, column].Value;
if ((range.Sheets[sheetIndex][row, column].RecordType == CellType.FORMULA) && (range.Sheets[sheetIndex][row, column].ResultType == 2))
return range.Sheets[sheetIndex][row, column].ResultValue;
}
}
else if (args[i] is ArrayValue)
{
object[,] items = (object[,])((ArrayValue)args[i]).GetValue();
for (int row = 0; row < items.GetLength(0); row++)
for (int column = 0; column < items.GetLength(1); column++)
if (SpreadsheetUtils.IsNumeric(items[row, column])) numbers.Add(Convert.ToDouble(items[row, column]));
}
else
{
// Direct values behave as in CollectNumericArguments: an error is returned as is, and a failed
// conversion gives #VALUE!.
object value = (args[i] is OperandToken ? ((OperandToken)args[i]).GetValue() : args[i]);
if (value is FORMULAERROR) return value;
try
{
Convert.ToDouble(value);
}
catch
{
return FORMULAERROR.VALUE;
}
numbers.Add(Convert.ToDouble(value));
}
}
return numbers.ToArray();
}

/// <summary>
/// Reads one logical value from a token. It returns false when no boolean can be derived, and true
/// with the value in result when one can. Every reference reads a single cell: the referenced cell,
/// or the top-left cell of a range on its first sheet.
/// </summary>
private static bool TryGetBooleanValue(object token, out bool result)
{
result = false;
if (token is CellRefToken)
{
CellRefToken cellRef = (CellRefToken)token;
if (TryGetBoolean(cellRef.Sheet[(int)cellRef.Row, (int)cellRef.Column], out result)) return true;
return false;
}
if (token is Area3DRef)
{
Area3DRef areaRef = (Area3DRef)token;
if (TryGetBoolean(areaRef.Sheets[0][(int)areaRef.Row, (int)areaRef.Column], out result)) return true;
return false;
}
if (token is AbsoluteRangeReference)
{
AbsoluteRangeReference range = (AbsoluteRangeReference)token;
// Only the range's first row and first column are read; the rest of the range is ignored.
if (TryGetBoolean(range.Sheet[(int)range.FirstRow, (int)range.FirstColumn], out result)) return true;
return false;
}
if (token is MultiSheetRange)
{
MultiSheetRange range = (MultiSheetRange)token;
if (TryGetBoolean(range.Sheets[0][(int)range.FirstRow, (int)range.FirstColumn], out result)) return true;
return false;
}
if (token is ArrayValue)
{
object[,] items = (object[,])((ArrayValue)token).GetValue();
// For an inline array the top-left item decides. A number is true when nonzero, and a bool is used
// as it is.
if (SpreadsheetUtils.IsNumeric(items[0, 0]))
{
if (Convert.ToDouble(items[0, 0]) == 0) result = false;
else result = true;
return true;
}
if (items[0, 0] is bool)
{
result = Convert.ToBoolean(items[0, 0]);
return true;
}
// Any other item, such as text, cannot be read as a boolean, so the method reports failure.
return false;
}
// For any other token, the value is unwrapped from OperandToken, and error values are refused
// before any conversion is attempted.
if (!(token is OperandToken ? ((OperandToken)token).GetValue() is FORMULAERROR :
token is FORMULAERROR))
{
try
{
if (Convert.ToDouble(token is OperandToken ? ((OperandToken)token).GetValue() :
token) == 0) result = false;
else result = true;
return true;
}
catch { }
}
return false;
}
}
