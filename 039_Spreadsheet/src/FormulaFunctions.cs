/*
 * Turns a formula's evaluation stack into calls to built-in or named functions, and converts each
 * kind of argument operand to a number, date serial, string, scalar or 2-D array.
 * EvaluateFunctionCall pops the arguments for a call and picks the target: a descriptor in alyi
 * for a numbered function, or, for index 255, a name looked up in the workbook's locale group,
 * then FunctionLibrary.alni, then the workbook callback. The coercion helpers read cells through
 * the Try* probes, which key on cellKind and, for formulas, on valueTypeCode. When a value cannot
 * be converted they mostly return FORMULAERROR values instead of throwing.
 */
using System;
using System.Collections;
using System.Globalization;
using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.Constants;

internal partial class FormulaFunctions
{
  /// <summary>
  /// Pops count items off the stack, so the first entry is the last item pushed. With reverse set,
  /// the array is restored to push order: pushes a, b, c give [c, b, a], then [a, b, c]. Popping
  /// more items than the stack holds throws from Stack.Pop.
  /// </summary>
  internal static object[] PopArguments(ushort count, Stack stack, bool reverse)
  {
    ArrayList arguments = new ArrayList(count);
    for (int index = 0; index < count; ++index)
    {
      object argument = stack.Pop();
      arguments.Add(argument);
    }
    if (reverse)
      arguments.Reverse();
    return arguments.ToArray();
  }

  /// <summary>
  /// Pops exactly the descriptor's MinArgs items without reversing them, so the delegate gets them
  /// in pop order (top of stack first). A descriptor whose Color is null is reported as an
  /// unsupported function by name.
  /// </summary>
  public static object CallFunction(ushort index, Stack stack, Cell cell)
  {
    FunctionDescriptor descriptor = alyi[index];
    if (descriptor.Color == null)
      throw new FuncNotSupportedException(string.Format(ResourceStrings.FunctionNotSupported, descriptor.Name));
    object[] arguments = PopArguments(descriptor.MinArgs, stack, false);
    return descriptor.Color(arguments, cell);
  }

  /// <summary>
  /// Index 255 marks a call by name: the name string sits on the stack below its arguments, so
  /// argumentCount counts the name as one item. Any other index selects a fixed descriptor, and all
  /// argumentCount items are arguments.
  /// </summary>
  public static object EvaluateFunctionCall(ushort index, ushort argumentCount, Stack stack, Cell cell)
  {
    object[] arguments;
    if (index == byte.MaxValue)
    {
      // Only the arguments are popped here and put back in push order; the name must then be the
      // next item, or the formula is rejected as malformed.
      arguments = PopArguments((ushort) (argumentCount - 1), stack, true);
      if (!(stack.Peek() is string))
        throw new SpreadsheetFormulaException();
      string name = (string) stack.Pop();
      CustomFunction function = null;
      // The locale-specific group takes priority, so a name in both tables resolves to the version
      // registered for the workbook's addInFunctionsLocaleId.
      if (FunctionLibrary.FunctionGroups.ContainsKey(cell.worksheet.parentWorkbook.addInFunctionsLocaleId))
      {
        SortedList group = (SortedList) FunctionLibrary.FunctionGroups[cell.worksheet.parentWorkbook.addInFunctionsLocaleId];
        if (group.ContainsKey(name))
          function = (CustomFunction) group[name];
      }
      if (function == null && FunctionLibrary.alni.ContainsKey(name))
        function = (CustomFunction) FunctionLibrary.alni[name];
      // The callback sees plain values, not reference tokens: ranges are expanded to cell values
      // and empty cells are dropped. It can decline by leaving handled false, and evaluation then
      // falls through to the not-supported error.
      if (function == null && cell.worksheet.parentWorkbook.ahcg.CustomFunctionsCallback != null)
      {
        bool handled = false;
        object[] values = FlattenArguments(arguments, 0);
        object result = cell.worksheet.parentWorkbook.ahcg.CustomFunctionsCallback(cell.worksheet, name, values, ref handled);
        if (handled)
          return result;
      }
      if (function == null)
        throw new FuncNotSupportedException(string.Format(ResourceStrings.FunctionNotSupported, name));
      return function(arguments, cell);
    }
    FunctionDescriptor descriptor = alyi[index];
    if (descriptor.Color == null)
      throw new FuncNotSupportedException(string.Format(ResourceStrings.FunctionNotSupported, descriptor.Name));
    arguments = PopArguments(argumentCount, stack, true);
    return descriptor.Color(arguments, cell);
  }

  private static bool IsNumericCell(Cell cell)
  {
    switch (cell.cellKind)
    {
      case CellType.NUMBER:
      case CellType.RK:
        return true;
      case CellType.FORMULA:
        return cell.valueTypeCode == 5;
      default:
        return false;
    }
  }

  /// <summary>
  /// Strict numeric read: number cells, and formula cells whose result is code 5. Text that looks
  /// numeric, booleans and blanks all fail, and value is left as NaN.
  /// </summary>
  internal static bool TryGetNumber(Cell cell, out double value)
  {
    value = double.NaN;
    switch (cell.cellKind)
    {
      case CellType.NUMBER:
      case CellType.RK:
        value = Convert.ToDouble(cell.Value);
        return true;
      case CellType.FORMULA:
        if (cell.valueTypeCode == 5)
        {
          value = Convert.ToDouble(cell.FormulaResult);
          return true;
        }
        return false;
      default:
        return false;
    }
  }

  internal static bool TryGetDouble(object argument, out double value)
  {
    object scalar = GetScalarValue(argument);
    if (scalar is string && ((string) scalar).Length == 0)
    {
      value = double.NaN;
      return false;
    }
    try
    {
      value = Convert.ToDouble(scalar);
      return true;
    }
    catch
    {
      value = double.NaN;
      return false;
    }
  }

  private static bool TryGetDoubleLenient(Cell cell, out double value)
  {
    value = double.NaN;
    switch (cell.cellKind)
    {
      case CellType.NUMBER:
      case CellType.RK:
        value = Convert.ToDouble(cell.Value);
        return true;
      case CellType.BOOLERR:
        if (cell.Value is bool)
        {
          value = Convert.ToDouble(cell.Value);
          return true;
        }
        return false;
      case CellType.FORMULA:
        if (cell.valueTypeCode == 5)
        {
          try
          {
            value = Convert.ToDouble(cell.FormulaResult);
            return true;
          }
          catch (Exception)
          {
            return false;
          }
        }
        return false;
      case CellType.LABELSST:
      case CellType.LABEL:
        try
        {
          value = Convert.ToDouble(cell.Value);
          return true;
        }
        catch
        {
          return false;
        }
      default:
        return false;
    }
  }

  /// <summary>
  /// value starts as true but is meaningful only when the method returns true. Numbers map to
  /// nonzero = true, so 0.0 gives false and -3 gives true. A formula counts if its result is code 1
  /// (boolean) or code 5 (numeric).
  /// </summary>
  private static bool TryGetBoolean(Cell cell, out bool value)
  {
    value = true;
    switch (cell.cellKind)
    {
      case CellType.NUMBER:
      case CellType.RK:
        value = Convert.ToDouble(cell.Value) != 0.0;
        return true;
      case CellType.BOOLERR:
        if (cell.Value is bool)
        {
          value = Convert.ToBoolean(cell.Value);
          return true;
        }
        return false;
      case CellType.FORMULA:
        switch (cell.valueTypeCode)
        {
          case 1:
            value = Convert.ToBoolean(cell.FormulaResult);
            return true;
          case 5:
            value = Convert.ToDouble(cell.FormulaResult) != 0.0;
            return true;
          default:
            return false;
        }
      default:
        return false;
    }
  }

  /// <summary>
  /// Blank cells succeed with an empty string, so callers treat an empty cell as "". Numbers and
  /// booleans fail here, and CoerceToString handles them afterwards.
  /// </summary>
  private static bool TryGetString(Cell cell, out string value)
  {
    value = "";
    switch (cell.cellKind)
    {
      case CellType.BLANK:
        value = "";
        return true;
      case CellType.LABELSST:
      case CellType.LABEL:
        value = Convert.ToString(cell.Value);
        return true;
      case CellType.FORMULA:
        if (cell.valueTypeCode == 0)
        {
          value = Convert.ToString(cell.FormulaResult);
          return true;
        }
        return false;
      default:
        return false;
    }
  }

  /// <summary>
  /// Finds an error value either as a cached formula result of code 2 or stored directly in a
  /// BOOLERR cell. A BOOLERR cell that holds a bool fails.
  /// </summary>
  private static bool TryGetFormulaError(Cell cell, out FORMULAERROR value)
  {
    value = default(FORMULAERROR);
    switch (cell.cellKind)
    {
      case CellType.FORMULA:
        if (cell.valueTypeCode == 2)
        {
          value = (FORMULAERROR) cell.FormulaResult;
          return true;
        }
        return false;
      case CellType.BOOLERR:
        if (cell.Value is FORMULAERROR)
        {
          value = (FORMULAERROR) cell.Value;
          return true;
        }
        return false;
      default:
        return false;
    }
  }

  /// <summary>
  /// Multi-cell ranges are always #VALUE! here. A cell reference uses the lenient read first, then
  /// passes on an error the cell holds; anything else, such as a blank or non-numeric text, reaches
  /// the final #VALUE!.
  /// </summary>
  internal static object CoerceToNumber(object argument, Cell cell)
  {
    double number;
    if (argument is AbsoluteRangeReference)
      return FORMULAERROR.VALUE;
    if (argument is CellRefToken)
    {
      CellRefToken reference = (CellRefToken) argument;
      Cell target = reference.Sheet[(int) reference.Row, (int) reference.Column];
      if (TryGetDoubleLenient(target, out number))
        return number;
      FORMULAERROR error;
      if (TryGetFormulaError(target, out error))
        return error;
    }
    else if (argument is ArrayValue)
    {
      // Only the top-left element of an array counts. A bool becomes 1 or 0, numeric text is
      // converted, and other text gives #VALUE!. An element that is none of these, such as null,
      // falls through to #VALUE!.
      object[,] values = (object[,]) ((ArrayValue) argument).GetValue();
      if (SpreadsheetUtils.IsNumber(values[0, 0]))
        return Convert.ToDouble(values[0, 0]);
      if (values[0, 0] is bool)
        return Convert.ToDouble(values[0, 0]);
      if (values[0, 0] is string)
      {
        try
        {
          Convert.ToDouble(values[0, 0]);
        }
        catch
        {
          return FORMULAERROR.VALUE;
        }
        return Convert.ToDouble(values[0, 0]);
      }
    }
    else
    {
      // A scalar error operand becomes NaN rather than being returned as an error, so callers must
      // look for NaN. Other values are test-converted first, so a failed conversion becomes
      // #VALUE! instead of an exception.
      object value = argument is OperandToken ? ((OperandToken) argument).GetValue() : argument;
      if (value is FORMULAERROR)
        return double.NaN;
      try
      {
        Convert.ToDouble(value);
      }
      catch
      {
        return FORMULAERROR.VALUE;
      }
      return Convert.ToDouble(value);
    }
    return FORMULAERROR.VALUE;
  }

  /// <summary>
  /// NoCurrentDateDefault makes a time-only string take the default date instead of today's date.
  /// On failure, result stays DateTime.MinValue and false is returned.
  /// </summary>
  internal static bool TryParseDate(string text, out DateTime result)
  {
    result = DateTime.MinValue;
    try
    {
      result = DateTime.Parse(text, CultureInfo.CurrentCulture, DateTimeStyles.NoCurrentDateDefault);
    }
    catch
    {
      return false;
    }
    return true;
  }

  /// <summary>
  /// Like CoerceToNumber, but text that DateTime.Parse accepts becomes a day serial through
  /// ToOADate. For cells, a numeric reading wins over date parsing. For array elements and scalars,
  /// date parsing is tried before numeric conversion.
  /// </summary>
  internal static object CoerceToOADate(object argument, Cell cell)
  {
    DateTime date;
    if (argument is CellRefToken)
    {
      CellRefToken reference = (CellRefToken) argument;
      Cell target = reference.Sheet[(int) reference.Row, (int) reference.Column];
      double number;
      if (TryGetDoubleLenient(target, out number))
        return number;
      if ((target.cellKind == CellType.LABEL || target.cellKind == CellType.LABELSST || target.Value is string) && TryParseDate(Convert.ToString(target.Value), out date))
        return date.ToOADate();
      // A formula cell with a zero NumericValue is recalculated first, so a result that has not
      // been computed yet is present before its value is parsed as a date.
      if (target.cellKind == CellType.FORMULA)
      {
        if (target.NumericValue == 0.0)
          target.Calculate();
        if (TryParseDate(Convert.ToString(target.Value), out date))
          return date.ToOADate();
      }
    }
    else if (argument is AbsoluteRangeReference || argument is MultiSheetRange)
      return FORMULAERROR.VALUE;
    else if (argument is ArrayValue)
    {
      object[,] values = (object[,]) ((ArrayValue) argument).GetValue();
      if (SpreadsheetUtils.IsNumber(values[0, 0]))
        return Convert.ToDouble(values[0, 0]);
      if (values[0, 0] is bool)
        return Convert.ToDouble(values[0, 0]);
      if (values[0, 0] is string)
      {
        if (TryParseDate(Convert.ToString(values[0, 0]), out date))
          return date.ToOADate();
        try
        {
          Convert.ToDouble(values[0, 0]);
        }
        catch
        {
          return FORMULAERROR.VALUE;
        }
        return Convert.ToDouble(values[0, 0]);
      }
    }
    else
    {
      object value = argument is OperandToken ? ((OperandToken) argument).GetValue() : argument;
      // As in CoerceToNumber, an error operand yields NaN, not the error itself.
      if (value is FORMULAERROR)
        return double.NaN;
      if (value is string && TryParseDate(Convert.ToString(value), out date))
        return date.ToOADate();
      try
      {
        Convert.ToDouble(value);
      }
      catch
      {
        return FORMULAERROR.VALUE;
      }
      return Convert.ToDouble(value);
    }
    return FORMULAERROR.VALUE;
  }

  /// <summary>
  /// Strict numeric coercion with no text or boolean parsing. A referenced cell that is not numeric
  /// but is BOOLERR or FORMULA returns its raw Value, which may be a bool, an error or text.
  /// Callers must therefore handle non-double results.
  /// </summary>
  private static object CoerceArgumentToNumber(object argument)
  {
    double number;
    if (argument is CellRefToken)
    {
      CellRefToken reference = (CellRefToken) argument;
      Cell target = reference.Sheet[(int) reference.Row, (int) reference.Column];
      if (TryGetNumber(target, out number))
        return number;
      if (target.cellKind == CellType.BOOLERR || target.cellKind == CellType.FORMULA)
        return target.Value;
    }
    else if (argument is AbsoluteRangeReference)
    {
      // When the range passes this shape test, only its top-left cell is read, and a non-numeric
      // top-left cell falls through to #VALUE!. Ranges that fail the test give #VALUE! at once.
      AbsoluteRangeReference range = (AbsoluteRangeReference) argument;
      if (range.FirstRow == range.LastRow || range.FirstColumn == range.LastRow)
      {
        if (TryGetNumber(range.Sheet[(int) range.FirstRow, (int) range.FirstColumn], out number))
          return number;
      }
      else
        return FORMULAERROR.VALUE;
    }
    else
    {
      if (argument is ArrayValue)
      {
        object[,] values = (object[,]) ((ArrayValue) argument).GetValue();
        if (SpreadsheetUtils.IsNumber(values[0, 0]))
          return Convert.ToDouble(values[0, 0]);
        return FORMULAERROR.VALUE;
      }
      // Doubles and error values pass through unchanged. Integer and number tokens are widened to
      // double. A ScalarWrapper's value is returned as is, without conversion.
      object value = argument is OperandToken ? ((OperandToken) argument).GetValue() : argument;
      if (value is double || value is FORMULAERROR)
        return value;
      if (argument is IntegerToken)
        return Convert.ToDouble(((IntegerToken) argument).GetValue());
      if (argument is NumberToken)
        return Convert.ToDouble(((NumberToken) argument).GetValue());
      if (argument is ScalarWrapper)
        return ((ScalarWrapper) argument).GetValue();
    }
    return FORMULAERROR.VALUE;
  }

  /// <summary>
  /// Reduces an operand to one value. A cell reference gives the cell's Value, an Area3DRef reads
  /// only its first sheet, and an int becomes a double, so 7 gives 7.0. Strings and errors pass
  /// through, and anything unrecognised becomes #VALUE!.
  /// </summary>
  internal static object GetScalarValue(object argument)
  {
    if (argument is CellRefToken)
    {
      CellRefToken reference = (CellRefToken) argument;
      return reference.Sheet[(int) reference.Row, (int) reference.Column].Value;
    }
    if (argument is Area3DRef)
    {
      Area3DRef reference = (Area3DRef) argument;
      return reference.Sheets[0][(int) reference.Row, (int) reference.Column].Value;
    }
    object value = argument is OperandToken ? ((OperandToken) argument).GetValue() : argument;
    if (value is int)
      return (double) (int) value;
    if (value is double || value is string || value is FORMULAERROR)
      return value;
    if (argument is IntegerToken)
      return Convert.ToDouble(((IntegerToken) argument).GetValue());
    if (argument is NumberToken)
      return Convert.ToDouble(((NumberToken) argument).GetValue());
    if (argument is ScalarWrapper)
      return ((ScalarWrapper) argument).GetValue();
    return FORMULAERROR.VALUE;
  }

  /// <summary>
  /// A range is copied into an array offset by its first row and column. For rows 3..5 and columns
  /// 1..2 the result is 3×2, and element [0,0] holds the cell at row 3, column 1. Empty cells stay
  /// as their Value, possibly null.
  /// </summary>
  internal static object[,] ToArrayValues(object argument)
  {
    if (argument is AbsoluteRangeReference)
    {
      AbsoluteRangeReference range = (AbsoluteRangeReference) argument;
      object[,] values = new object[(int) range.LastRow - (int) range.FirstRow + 1, (int) range.LastColumn - (int) range.FirstColumn + 1];
      for (int row = (int) range.FirstRow; row <= (int) range.LastRow; ++row)
      {
        for (int column = (int) range.FirstColumn; column <= (int) range.LastColumn; ++column)
          values[row - (int) range.FirstRow, column - (int) range.FirstColumn] = range.Sheet[row, column].Value;
      }
      return values;
    }
    // A multi-sheet range is read only from its first sheet. Its other sheets are ignored here.
    if (argument is MultiSheetRange)
    {
      MultiSheetRange range = (MultiSheetRange) argument;
      object[,] values = new object[(int) range.LastRow - (int) range.FirstRow + 1, (int) range.LastColumn - (int) range.FirstColumn + 1];
      for (int row = (int) range.FirstRow; row <= (int) range.LastRow; ++row)
      {
        for (int column = (int) range.FirstColumn; column <= (int) range.LastColumn; ++column)
          values[row - (int) range.FirstRow, column - (int) range.FirstColumn] = range.Sheets[0][row, column].Value;
      }
      return values;
    }
    if (argument is ArrayValue)
      return (object[,]) ((ArrayValue) argument).GetValue();
    // Operands that are not arrays or ranges give a 2×1 array filled with #VALUE!, so callers
    // always receive a two-dimensional array.
    return new object[2, 1]
    {
      {
        FORMULAERROR.VALUE
      },
      {
        FORMULAERROR.VALUE
      }
    };
  }

  /// <summary>
  /// Cell text is tried first, then numbers, which are formatted with the current culture, so 1.5
  /// may become "1,5". A BOOLERR cell returns its raw bool or error, not a string. A formula cell
  /// is coerced again through its Value.
  /// </summary>
  private static object CoerceToString(object argument)
  {
    double number;
    string text;
    if (argument is string)
      return argument;
    if (argument is CellRefToken)
    {
      CellRefToken reference = (CellRefToken) argument;
      Cell target = reference.Sheet[(int) reference.Row, (int) reference.Column];
      if (TryGetString(target, out text))
        return text;
      if (TryGetNumber(target, out number))
        return number.ToString();
      if (target.cellKind == CellType.BOOLERR)
        return target.Value;
      if (target.cellKind == CellType.FORMULA)
        return CoerceToString(target.Value);
      return FORMULAERROR.VALUE;
    }
    if (argument is Area3DRef)
    {
      Area3DRef reference = (Area3DRef) argument;
      Cell target = reference.Sheets[0][(int) reference.Row, (int) reference.Column];
      if (TryGetString(target, out text))
        return text;
      if (TryGetNumber(target, out number))
        return number.ToString();
      if (target.cellKind == CellType.BOOLERR)
        return target.Value;
      if (target.cellKind == CellType.FORMULA)
        return CoerceToString(target.Value);
      return FORMULAERROR.VALUE;
    }
    if (argument is AbsoluteRangeReference || argument is MultiSheetRange)
      return FORMULAERROR.VALUE;
    if (argument is ArrayValue)
    {
      // An array contributes its top-left element only if that element is text. Any other top-left
      // element gives an empty string, not an error.
      object[,] values = (object[,]) ((ArrayValue) argument).GetValue();
      if (values[0, 0] is string)
        return Convert.ToString(values[0, 0]);
      return "";
    }
    // Scalar errors pass through, wrapped scalars and value tokens are turned into text, and any
    // other operand is reported as #NAME?.
    object value = argument is OperandToken ? ((OperandToken) argument).GetValue() : argument;
    if (value is FORMULAERROR)
      return value;
    if (argument is ScalarWrapper)
      return Convert.ToString(((ScalarWrapper) argument).GetValue());
    if (argument is ValueToken)
      return Convert.ToString(argument);
    return FORMULAERROR.NAME;
  }

  /// <summary>
  /// Gives text only when a referenced cell holds text. Otherwise the original reference is
  /// returned unchanged, so the caller can still look at the cell or token itself. Multi-cell
  /// ranges become #VALUE!.
  /// </summary>
  private static object CoerceToTextOrValue(object argument)
  {
    string text;
    if (argument is CellRefToken)
    {
      CellRefToken reference = (CellRefToken) argument;
      Cell target = reference.Sheet[(int) reference.Row, (int) reference.Column];
      if (TryGetString(target, out text))
        return text;
      return argument;
    }
    if (argument is Area3DRef)
    {
      Area3DRef reference = (Area3DRef) argument;
      Cell target = reference.Sheets[0][(int) reference.Row, (int) reference.Column];
      if (TryGetString(target, out text))
        return text;
      return argument;
    }
    if (argument is ScalarWrapper)
      return Convert.ToString(((ScalarWrapper) argument).GetValue());
    if (argument is AbsoluteRangeReference || argument is MultiSheetRange)
      return FORMULAERROR.VALUE;
    return argument;
  }

  /// <summary>
  /// Expands references, ranges and arrays into one flat list of values, starting at startIndex so
  /// callers can skip leading arguments. Ranges are walked sheet by sheet, then row by row, so a
  /// range covering A1:B2 yields A1, B1, A2, B2.
  /// </summary>
  private static object[] FlattenArguments(object[] arguments, int startIndex)
  {
    ArrayList values = new ArrayList();
    for (int index = startIndex; index < arguments.Length; ++index)
    {
      if (arguments[index] is CellRefToken)
      {
        CellRefToken reference = (CellRefToken) arguments[index];
        if (reference.Sheet[(int) reference.Row, (int) reference.Column].Value != null)
          values.Add(reference.Sheet[(int) reference.Row, (int) reference.Column].Value);
      }
      else if (arguments[index] is Area3DRef)
      {
        Area3DRef reference = (Area3DRef) arguments[index];
        // Unlike the other branches, this adds every sheet's value, even a null one, so empty
        // cells are kept in the flat list.
        for (int sheet = 0; sheet < reference.Sheets.Length; ++sheet)
          values.Add(reference.Sheets[sheet][(int) reference.Row, (int) reference.Column].Value);
      }
      else if (arguments[index] is AbsoluteRangeReference)
      {
        AbsoluteRangeReference range = (AbsoluteRangeReference) arguments[index];
        for (int row = (int) range.FirstRow; row <= (int) range.LastRow; ++row)
        {
          for (int column = (int) range.FirstColumn; column <= (int) range.LastColumn; ++column)
          {
            if (range.Sheet[row, column].Value != null)
              values.Add(range.Sheet[row, column].Value);
          }
        }
      }
      else if (arguments[index] is MultiSheetRange)
      {
        MultiSheetRange range = (MultiSheetRange) arguments[index];
        for (int sheet = 0; sheet < range.Sheets.Length; ++sheet)
        {
          for (int row = (int) range.FirstRow; row <= (int) range.LastRow; ++row)
          {
            for (int column = (int) range.FirstColumn; column <= (int) range.LastColumn; ++column)
            {
              if (range.Sheets[sheet][row, column].Value != null)
                values.Add(range.Sheets[sheet][row, column].Value);
            }
          }
        }
      }
      else if (arguments[index] is ArrayValue)
      {
        object[,] array = (object[,]) ((ArrayValue) arguments[index]).GetValue();
        for (int row = 0; row < array.GetLength(0); ++row)
        {
          for (int column = 0; column < array.GetLength(1); ++column)
          {
            if (array[row, column] != null)
              values.Add(array[row, column]);
          }
        }
      }
      else
      {
        // A scalar operand is unwrapped to its value, and null values are skipped.
        object value = arguments[index] is OperandToken ? ((OperandToken) arguments[index]).GetValue() : arguments[index];
        if (value != null)
          values.Add(value);
      }
    }
    return values.ToArray();
  }
}
