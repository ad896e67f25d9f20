internal partial class FormulaFunctions
{
/// <summary>Convert array formula params to a boolean array</summary>
private static bool[] CollectBooleanArguments(
    object[] args,
    int startIndex) {
  // Collects a truth value for each usable argument from startIndex on. Results follow argument
  // order, and ranges are read row by row. Values that cannot be turned into a boolean are skipped
  // rather than counted as false. Error values are skipped too, so they do not reach the caller.
  BoolList values = new BoolList();
  for (int index = startIndex; index < args.Length; index++) {
    // A single cell reference is read from its own sheet; TryGetBoolean decides whether the cell's
    // content yields a value, and the cell is left out when it does not.
    if (args[index] is CellRefToken) {
      CellRefToken cellRef = (CellRefToken)args[index];
      bool cellValue;

      if (TryGetBoolean(cellRef.Sheet[(int)cellRef.Row, (int)cellRef.Column], out cellValue)) {
        values.Add(cellValue);
      }
    }
    else if (args[index] is Area3DRef) {
      // A 3D reference names one row and column across several sheets, so one cell is read from
      // each sheet, in the order of the Sheets array.
      Area3DRef area = (Area3DRef)args[index];
      for (int sheetIndex = 0; sheetIndex < area.Sheets.Length; sheetIndex++) {
        bool sheetValue;

        if (TryGetBoolean(area.Sheets[sheetIndex][(int)area.Row, (int)area.Column], out sheetValue)) {
          values.Add(sheetValue);
        }
      }
    }
    else if (args[index] is AbsoluteRangeReference) {
      AbsoluteRangeReference range = (AbsoluteRangeReference)args[index];
      // Both bounds are inclusive, so a range whose start equals its end still reads one row or
      // column.
      for (int row = (int)range.RowStart; row <= range.RowEnd; row++) {
        for (int column = (int)range.ColStart; column <= range.ColEnd; column++) {
          bool rangeValue;

          if (TryGetBoolean(range.Sheet[row, column], out rangeValue)) {
            values.Add(rangeValue);
          }
        }
      }
    }
    else if (args[index] is MultiSheetRange) {
      MultiSheetRange multiRange = (MultiSheetRange)args[index];
      // Sheets form the outer loop, so every cell of the first sheet comes before any cell of the
      // next sheet.
      for (int sheetIndex = 0; sheetIndex < multiRange.Sheets.Length; sheetIndex++) {
        for (int row = (int)multiRange.RowStart; row <= multiRange.RowEnd; row++) {
          for (int column = (int)multiRange.ColStart; column <= multiRange.ColEnd; column++) {
            bool multiValue;

            if (TryGetBoolean(multiRange.Sheets[sheetIndex][row, column], out multiValue)) {
              values.Add(multiValue);
            }
          }
        }
      }
    }
    else if (args[index] is ArrayValue) {
      // Inline array constants are converted here rather than through TryGetBoolean: a numeric
      // element maps to false for zero and true otherwise, a bool is kept, and any other element
      // (text, errors) is dropped. For example, {0, 5, "x", TRUE} gives false, true, true.
      object[,] array = (object[,])((ArrayValue)args[index]).GetValue();
      for (int row = 0; row < array.GetLength(0); row++) {
        for (int column = 0; column < array.GetLength(1); column++) {
          if (SpreadsheetUtils.IsNumeric(array[row, column])) {
            if (System.Convert.ToDouble(array[row, column]) == 0) {
              values.Add(false);
            }
            else {
              values.Add(true);
            }
          }
          else if (array[row, column] is bool) {
            values.Add(System.Convert.ToBoolean(array[row, column]));
          }
        }
      }
    }
    else {
      // Plain operand tokens are unwrapped to their value; anything else is tested as it stands.
      object operand = args[index] is OperandToken ? ((OperandToken)args[index]).GetValue() : args[index];

      if (operand is Bytescout.Spreadsheet.Constants.FORMULAERROR) {
        continue;
      }

      // The conversion is tried once only to find out whether the operand is numeric; a failure
      // skips the argument. Booleans convert to 1 or 0, and a null converts to 0, so both reach
      // the zero test below.
      try {
        System.Convert.ToDouble(operand); // if this fails, then we skip it (as per spec of these stat function
      }
      catch {
        continue; // if cant be parsed as double, skip param (doesnt count as 0)
      }

      if (System.Convert.ToDouble(operand) == 0) {
        values.Add(false);
      }
      else {
        values.Add(true);
      }
    }
  }

  return values.ToArray();
}
/// <summary>COUNT</summary>
public static object Count(
    object[] args,
    Bytescout.Spreadsheet.Cell
    cell) {
  // COUNT returns the number of values that CollectDoubleArguments keeps, so its rules on which
  // arguments count as numbers decide the result.
  double[] numbers = CollectDoubleArguments(args, 0);

  return numbers.Length;
}
/// <summary>COUNTA</summary>
public static object CountA(
    object[] args,
    Bytescout.Spreadsheet.Cell
    cell) {
  // COUNTA counts every element FlattenArguments produces from all arguments, whatever its type.
  object[] values = FlattenArguments(args, 0);
  return values.Length;
}
/// <summary>IF</summary>
public static object If(
    object[] args,
    Bytescout.Spreadsheet.Cell
    cell) {
  // IF accepts two or three arguments; any other count throws, so the indexes used below are
  // always in range.
  if (args.Length < 2) {
    throw new Bytescout.Spreadsheet.BuiltInFuncException(ResourceStrings.TooFewArguments);
  }

  if (args.Length > 3) {
    throw new Bytescout.Spreadsheet.BuiltInFuncException(ResourceStrings.TooManyArguments);
  }

  // The condition is unwrapped from its token if needed; an error value in the condition is
  // returned as the result instead of picking a branch.
  object condition = args[0] is OperandToken ? ((OperandToken)args[0]).GetValue() : args[0];

  if (condition is Bytescout.Spreadsheet.Constants.FORMULAERROR) {
    return condition;
  }

  // Convert.ToBoolean treats nonzero numbers as true and accepts the texts "True" and "False".
  // Other text throws a FormatException here, and it is not caught in this method.
  if (System.Convert.ToBoolean(condition)) {
    // An empty or null branch yields 0 rather than an empty value.
    if (args[1] == null || args[1] is EmptyToken) {
      return 0;
    }

    // Only OperandToken arguments are unwrapped; any other argument, such as a reference, is
    // returned as it is.
    return args[1] is OperandToken ? ((OperandToken)args[1]).GetValue() : args[1];
  }
  else {
    // With no third argument, a false condition yields false.
    if (args.Length < 3) {
      return false;
    }

    if (args[2] == null || args[2] is EmptyToken) {
      return 0;
    }

    return args[2] is OperandToken ? ((OperandToken)args[2]).GetValue() : args[2];
  }
}
/// <summary>ISNA</summary>
public static object IsNA(
    object[] args,
    Bytescout.Spreadsheet.Cell
    cell) {
  if (args.Length != 1) {
    throw new Bytescout.Spreadsheet.BuiltInFuncException(string.Format(ResourceStrings.WrongArgumentCount, 1));
  }

  // ISNA is true only for the NA error value; other errors and all non-error values give false.
  OperandToken operand = args[0] as OperandToken;
  object value = operand != null ? ((OperandToken)args[0]).GetValue() : args[0];

  if (value is Bytescout.Spreadsheet.Constants.FORMULAERROR &&
      (Bytescout.Spreadsheet.Constants.FORMULAERROR)value ==
      Bytescout.Spreadsheet.Constants.FORMULAERROR.NA) {
    return true;
  }
  else {
    return false;
  }
}
/// <summary>ISERROR</summary>
public static object IsError(
    object[] args,
    Bytescout.Spreadsheet.Cell
    cell) {
  if (args.Length != 1) {
    throw new Bytescout.Spreadsheet.BuiltInFuncException(string.Format(ResourceStrings.WrongArgumentCount, 1));
  }

  // ISERROR is true for every error value, NA included, and false for anything else.
  OperandToken operand = args[0] as OperandToken;
  object value = operand != null ? ((OperandToken)args[0]).GetValue() : args[0];

  if (value is Bytescout.Spreadsheet.Constants.FORMULAERROR) {
    return true;
  }
  else {
    return false;
  }
}
/// <summary>SUM</summary>
public static object Sum(
    object[] args,
    Bytescout.Spreadsheet.Cell
    cell) {
  if (args.Length < 1) {
    throw new Bytescout.Spreadsheet.BuiltInFuncException(ResourceStrings.TooFewArguments);
  }

  // CollectNumericArguments returns either an error value, which is passed on as the result, or
  // the array of numbers. With no numbers the sum stays 0.
  object collected = CollectNumericArguments(args, 0);

  if (collected is Bytescout.Spreadsheet.Constants.FORMULAERROR) {
    return collected;
  }

  double[] numbers = (double[])collected;
  double sum = 0;

  for (int i = 0; i < numbers.Length; i++) {
    sum += numbers[i];
  }

  return sum;
}
/// <summary>AVERAGE</summary>
public static object Average(
    object[] args,
    Bytescout.Spreadsheet.Cell
    cell) {
  if (args.Length < 1) {
    throw new Bytescout.Spreadsheet.BuiltInFuncException(ResourceStrings.TooFewArguments);
  }

  double sum = 0;
  // The same helper as SUM is used, so errors propagate the same way.
  object collected = CollectNumericArguments(args, 0);

  if (collected is Bytescout.Spreadsheet.Constants.FORMULAERROR) {
    return collected;
  }

  double[] numbers = (double[])collected;

  for (int i = 0; i < numbers.Length; i++) {
    sum += numbers[i];
  }

  // The result is the sum over the count of collected numbers; with none, 0 / 0 gives double.NaN.
  return (double)sum / numbers.Length;
}
/// <summary>MIN</summary>
public static object Min(
    object[] args,
    Bytescout.Spreadsheet.Cell
    cell) {
  if (args.Length < 1) {
    throw new Bytescout.Spreadsheet.BuiltInFuncException(ResourceStrings.TooFewArguments);
  }

  // CollectNumbersPropagatingErrors returns either the numbers or some other object, and that
  // object is returned unchanged as the result.
  object collected = CollectNumbersPropagatingErrors(args, 0);

  if (collected is double[]) {
    double[] numbers = (double[])collected;

    // With no numbers MIN gives 0, not an error.
    if (numbers.Length < 1) {
      return 0;
    }

    // The scan starts from the first element and keeps the smaller value; for {3, -1, 2} it keeps
    // 3, then -1, then -1.
    double min = numbers[0];

    for (int i = 1; i < numbers.Length; i++) {
      min = min > numbers[i] ? numbers[i] : min;
    }

    return min;
  }

  return collected;
}
/// <summary>MAX</summary>
public static object Max(
    object[] args,
    Bytescout.Spreadsheet.Cell
    cell) {
  if (args.Length < 1) {
    throw new Bytescout.Spreadsheet.BuiltInFuncException(ResourceStrings.TooFewArguments);
  }

  object collected = CollectNumbersPropagatingErrors(args, 0);

  if (collected is double[]) {
    double[] numbers = (double[])collected;

    // With no numbers MAX gives 0, not an error.
    if (numbers.Length < 1) {
      return 0;
    }

    // The scan starts from the first element and keeps the larger value; for {3, -1, 2} it keeps
    // 3, then 3, then 3.
    double max = numbers[0];

    for (int i = 1; i < numbers.Length; i++) {
      max = max < numbers[i] ? numbers[i] : max;
    }

    return max;
  }

  return collected;
}
/// <summary>ROW</summary>
public static object Row(
    object[] args,
    Bytescout.Spreadsheet.Cell
    cell) {
  if (args.Length > 1) {
    throw new Bytescout.Spreadsheet.BuiltInFuncException(ResourceStrings.TooManyArguments);
  }

  // Rows are stored zero-based, so every branch adds 1 to give the one-based row number. With no
  // argument, the formula cell's own row is used.
  if (args.Length == 0) {
    return (long)cell.GetAddress().Row + 1;
  }
  else if (args[0] is CellRefToken) {
    return ((CellRefToken)args[0]).Row + 1;
  }
  else if (args[0] is Area3DRef) {
    return ((Area3DRef)args[0]).Row + 1;
  }
  else if (args[0] is AbsoluteRangeReference || args[0] is MultiSheetRange) {
    // For a range argument the result depends on where the calling cell sits. When the cell holds
    // an array formula and bit 8 of InternalFlags is clear, the offset is the cell's row minus
    // FirstIndex of the first formula token.
    int offset = 0;

    if (cell.ContainsArrayFormula && ((cell.InternalFlags & 8) == 0)) {
      ReferenceToken reference = (ReferenceToken)cell.FormulaTokens[0];
      offset = (int)(cell.GetAddress().Row - reference.FirstIndex);
    }

    // The offset picks the matching row of the range. For example, a range over stored rows 4 to
    // 6, with a cell on row 11 and FirstIndex 10, gives an offset of 1 and a result of 4 + 1 + 1 =
    // 6. An offset that goes past RowEnd gives NA.
    if (((RangeRecordBase)args[0]).RowStart + offset <= ((RangeRecordBase)args[0]).RowEnd) {
      return ((RangeRecordBase)args[0]).RowStart + offset + 1;
    }
    else {
      return Bytescout.Spreadsheet.Constants.FORMULAERROR.NA;
    }
  }
  else {
    // Any argument that is not a cell, 3D or range reference gives NA.
    return Bytescout.Spreadsheet.Constants.FORMULAERROR.NA;
  }
}
/// <summary>COLUMN</summary>
public static object Column(
    object[] args,
    Bytescout.Spreadsheet.Cell
    cell) {
  if (args.Length > 1) {
    throw new Bytescout.Spreadsheet.BuiltInFuncException(ResourceStrings.TooManyArguments);
  }

  // Columns are stored zero-based, so every branch adds 1; with no argument the formula cell's own
  // column is used.
  if (args.Length == 0) {
    return cell.GetAddress().Column + 1;
  }
  else if (args[0] is CellRefToken) {
    return ((CellRefToken)args[0]).Column + 1;
  }
  else if (args[0] is Area3DRef) {
    return ((Area3DRef)args[0]).Column + 1;
  }
  else if (args[0] is AbsoluteRangeReference || args[0] is MultiSheetRange) {
    // The same rule as in ROW applies, but the offset is taken from the cell's column minus
    // SecondIndex of the first formula token.
    int offset = 0;

    if (cell.ContainsArrayFormula && ((cell.InternalFlags & 8) == 0)) {
      ReferenceToken reference = (ReferenceToken)cell.FormulaTokens[0];
      offset = (int)(cell.GetAddress().Column - reference.SecondIndex);
    }

    // For example, a range over stored columns 2 to 3, with a cell on column 5 and SecondIndex 4,
    // gives an offset of 1 and a result of 2 + 1 + 1 = 4. An offset that goes past ColEnd gives
    // NA.
    if (((RangeRecordBase)args[0]).ColStart + offset <= ((RangeRecordBase)args[0]).ColEnd) {
      return ((RangeRecordBase)args[0]).ColStart + offset + 1;
    }
    else {
      return Bytescout.Spreadsheet.Constants.FORMULAERROR.NA;
    }
  }
  else {
    return Bytescout.Spreadsheet.Constants.FORMULAERROR.NA;
  }
}
/// <summary>RAND</summary>
public static object Rand(
    object[] args,
    Bytescout.Spreadsheet.Cell
    cell) {
  // Any argument throws; without arguments the result is always NA.
  if (args.Length != 0) {
    throw new Bytescout.Spreadsheet.BuiltInFuncException(ResourceStrings.TooManyArguments);
  }

  return Bytescout.Spreadsheet.Constants.FORMULAERROR.NA; // not supported for now
}
/// <summary>NPV</summary>
public static object Npv(
    object[] args,
    Bytescout.Spreadsheet.Cell
    cell) {
  if (args.Length < 2) {
    throw new Bytescout.Spreadsheet.BuiltInFuncException(ResourceStrings.TooFewArguments);
  }

  double result = 0;
  // Cash flows are taken from the second argument on, and the first argument is the rate.
  double[] values = CollectDoubleArguments(args, 1);
  object rateValue = CoerceToNumber(args[0], cell);

  // When the rate coerces to a double, each flow i is discounted by (1 + rate)^(i + 1), so the
  // first flow is already one period out. For example, rate 0.1 with flows 110 and 121 gives 100 +
  // 100 = 200. A rate that is not a double is returned as the result.
  if (rateValue is double) {
    double rate = System.Convert.ToDouble(rateValue);

    for (int i = 0; i < values.Length; i++) {
      result += values[i] / System.Math.Pow(1 + rate, i + 1);
    }

    return result;
  }

  return rateValue;
}
/// <summary>STDEV</summary>
public static object StDev(
    object[] args,
    Bytescout.Spreadsheet.Cell
    cell) {
  if (args.Length < 1) {
    throw new Bytescout.Spreadsheet.BuiltInFuncException(ResourceStrings.TooFewArguments);
  }

  // This is the sample standard deviation: the mean first, then the sum of squared deviations
  // divided by n - 1. For {2, 4, 4, 4, 5, 5, 7, 9} the mean is 5, the squares add to 32, and the
  // result is sqrt(32 / 7) ≈ 2.138. With one number the result is 0 / 0, which is NaN.
  double[] numbers = CollectDoubleArguments(args, 0);
  double mean = 0;

  for (int i = 0; i < numbers.Length; i++) {
    mean += numbers[i];
  }

  mean /= numbers.Length;
  double squares = 0;

  for (int j = 0; j < numbers.Length; j++) {
    squares += System.Math.Pow(numbers[j] - mean, 2);
  }

  return System.Math.Sqrt(squares / (numbers.Length - 1));
}
/// <summary>STDEVP</summary>
public static object StDevP(
    object[] args,
    Bytescout.Spreadsheet.Cell
    cell) {
  if (args.Length < 1) {
    throw new Bytescout.Spreadsheet.BuiltInFuncException(ResourceStrings.TooFewArguments);
  }

  // This is the population form, with the same steps as STDEV but divided by n. The same eight
  // values give sqrt(32 / 8) = 2. With no numbers the result is NaN.
  double[] numbers = CollectDoubleArguments(args, 0);
  double mean = 0;

  for (int i = 0; i < numbers.Length; i++) {
    mean += numbers[i];
  }

  mean /= numbers.Length;
  double squares = 0;

  for (int j = 0; j < numbers.Length; j++) {
    squares += System.Math.Pow(numbers[j] - mean, 2);
  }

  return System.Math.Sqrt(squares / numbers.Length);
}
/// <summary>SIN</summary>
public static object Sin(
    object[] args,
    Bytescout.Spreadsheet.Cell
    cell) {
  if (args.Length != 1) {
    throw new Bytescout.Spreadsheet.BuiltInFuncException(string.Format(ResourceStrings.WrongArgumentCount, 1));
  }

  // In each single-argument math function, CoerceToNumber either yields a double or some other
  // object, and that object is returned unchanged as the result. Angles are taken in radians, as
  // System.Math expects.
  object value = CoerceToNumber(args[0], cell);

  if (value is double) {
    return System.Math.Sin(System.Convert.ToDouble(value));
  }
  else {
    return value;
  }
}
/// <summary>COS</summary>
public static object Cos(
    object[] args,
    Bytescout.Spreadsheet.Cell
    cell) {
  if (args.Length != 1) {
    throw new Bytescout.Spreadsheet.BuiltInFuncException(string.Format(ResourceStrings.WrongArgumentCount, 1));
  }

  object value = CoerceToNumber(args[0], cell);

  if (value is double) {
    return System.Math.Cos(System.Convert.ToDouble(value));
  }
  else {
    return value;
  }
}
/// <summary>TAN</summary>
public static object Tan(
    object[] args,
    Bytescout.Spreadsheet.Cell
    cell) {
  if (args.Length != 1) {
    throw new Bytescout.Spreadsheet.BuiltInFuncException(string.Format(ResourceStrings.WrongArgumentCount, 1));
  }

  object value = CoerceToNumber(args[0], cell);

  if (value is double) {
    return System.Math.Tan(System.Convert.ToDouble(value));
  }
  else {
    return value;
  }
}
/// <summary>ATAN</summary>
public static object Atan(
    object[] args,
    Bytescout.Spreadsheet.Cell
    cell) {
  if (args.Length != 1) {
    throw new Bytescout.Spreadsheet.BuiltInFuncException(string.Format(ResourceStrings.WrongArgumentCount, 1));
  }

  object value = CoerceToNumber(args[0], cell);

  if (value is double) {
    return System.Math.Atan(System.Convert.ToDouble(value));
  }
  else {
    return value;
  }
}
/// <summary>PI</summary>
public static object Pi(
    object[] args,
    Bytescout.Spreadsheet.Cell
    cell) {
  if (args.Length != 0) {
    throw new Bytescout.Spreadsheet.BuiltInFuncException(ResourceStrings.TooManyArguments);
  }

  return System.Math.PI;
}
/// <summary>SQRT</summary>
public static object Sqrt(
    object[] args,
    Bytescout.Spreadsheet.Cell
    cell) {
  if (args.Length != 1) {
    throw new Bytescout.Spreadsheet.BuiltInFuncException(string.Format(ResourceStrings.WrongArgumentCount, 1));
  }

  object value = CoerceToNumber(args[0], cell);

  if (value is double) {
    return System.Math.Sqrt(System.Convert.ToDouble(value));
  }
  else {
    return value;
  }
}
/// <summary>EXP</summary>
public static object Exp(
    object[] args,
    Bytescout.Spreadsheet.Cell
    cell) {
  if (args.Length != 1) {
    throw new Bytescout.Spreadsheet.BuiltInFuncException(string.Format(ResourceStrings.WrongArgumentCount, 1));
  }

  object value = CoerceToNumber(args[0], cell);

  if (value is double) {
    return System.Math.Exp(System.Convert.ToDouble(value));
  }
  else {
    return value;
  }
}
/// <summary>LN</summary>
public static object Ln(
    object[] args,
    Bytescout.Spreadsheet.Cell
    cell) {
  if (args.Length != 1) {
    throw new Bytescout.Spreadsheet.BuiltInFuncException(string.Format(ResourceStrings.WrongArgumentCount, 1));
  }

  object value = CoerceToNumber(args[0], cell);

  if (value is double) {
    // LN uses the natural logarithm, and LOG below uses base 10; neither takes a base argument.
    return System.Math.Log(System.Convert.ToDouble(value));
  }
  else {
    return value;
  }
}
/// <summary>LOG</summary>
public static object Log(
    object[] args,
    Bytescout.Spreadsheet.Cell
    cell) {
  if (args.Length != 1) {
    throw new Bytescout.Spreadsheet.BuiltInFuncException(string.Format(ResourceStrings.WrongArgumentCount, 1));
  }

  object value = CoerceToNumber(args[0], cell);

  if (value is double) {
    return System.Math.Log10(System.Convert.ToDouble(value));
  }
  else {
    return value;
  }
}
/// <summary>POWER</summary>
public static object Power(
    object[] args,
    Bytescout.Spreadsheet.Cell
    cell) {
  if (args.Length != 2) {
    throw new Bytescout.Spreadsheet.BuiltInFuncException(string.Format(ResourceStrings.WrongArgumentCount, 2));
  }

  // The first argument is used as the exponent and the second as the base. For example, args {2,
  // 3} give 3^2 = 9. A base that does not coerce is returned before the exponent is checked.
  object exponent = CoerceToNumber(args[0], cell);
  object number = CoerceToNumber(args[1], cell);

  if (number is double) {
    if (exponent is double) {
      return System.Math.Pow(System.Convert.ToDouble(number), System.Convert.ToDouble(exponent));
    }
    else {
      return exponent;
    }
  }
  else {
    return number;
  }
}
/// <summary>ABS</summary>
public static object Abs(
    object[] args,
    Bytescout.Spreadsheet.Cell
    cell) {
  if (args.Length != 1) {
    throw new Bytescout.Spreadsheet.BuiltInFuncException(string.Format(ResourceStrings.WrongArgumentCount, 1));
  }

  object value = CoerceToNumber(args[0], cell);

  if (value is double) {
    return System.Math.Abs(System.Convert.ToDouble(value));
  }
  else {
    return value;
  }
}
/// <summary>FLOOR</summary>
public static object Floor(
    object[] args,
    Bytescout.Spreadsheet.Cell
    cell) {
  if (args.Length != 1) {
    throw new Bytescout.Spreadsheet.BuiltInFuncException(string.Format(ResourceStrings.WrongArgumentCount, 1));
  }

  object value = CoerceToNumber(args[0], cell);

  if (value is double) {
    return System.Math.Floor(System.Convert.ToDouble(value));
  }
  else {
    return value;
  }
}
/// <summary>SIGN</summary>
public static object Sign(
    object[] args,
    Bytescout.Spreadsheet.Cell
    cell) {
  if (args.Length != 1) {
    throw new Bytescout.Spreadsheet.BuiltInFuncException(string.Format(ResourceStrings.WrongArgumentCount, 1));
  }

  object value = CoerceToNumber(args[0], cell);

  if (value is double) {
    return System.Math.Sign(System.Convert.ToDouble(value));
  }
  else {
    return value;
  }
}
/// <summary>ROUND</summary>
public static object Round(
    object[] args,
    Bytescout.Spreadsheet.Cell
    cell) {
  if (args.Length != 2) {
    throw new Bytescout.Spreadsheet.BuiltInFuncException(string.Format(ResourceStrings.WrongArgumentCount, 2));
  }

  // The first argument is the digit count and the second is the number to round. Convert.ToInt32
  // rounds a fractional count to the nearest even whole number, so 1.5 becomes 2.
  object digitsValue = CoerceToNumber(args[0], cell);
  object number = CoerceToNumber(args[1], cell);

  if (number is double && digitsValue is double) {
    int digits = System.Convert.ToInt32(digitsValue);   // how many digits after/before period (negative means before)

    // Math.Round without a MidpointRounding argument rounds halves to even, so 2.5 gives 2 and 3.5
    // gives 4; the positive-digit branch does the same at its digit. Math.Round(double, int)
    // throws when digits is above 15.
    if (digits == 0) {
      return System.Math.Round(System.Convert.ToDouble(number));
    }
    else if (digits < 0) {
      // Negative digits scale the number down, round it and scale it back. For example, 1234.5
      // with -2 digits gives 12.345, which rounds to 12 and becomes 1200.
      double scaled = System.Convert.ToDouble(number) / System.Math.Pow(10, -digits);
      return System.Math.Round(scaled) * System.Math.Pow(10, -digits);
    }
    else {
      return System.Math.Round(System.Convert.ToDouble(number), digits);
    }
  }
  else {
    return number;
  }
}
/// <summary>ROUNDDOWN</summary>
public static object RoundDown(
    object[] args,
    Bytescout.Spreadsheet.Cell
    cell) {
  if (args.Length != 2) {
    throw new Bytescout.Spreadsheet.BuiltInFuncException(string.Format(ResourceStrings.WrongArgumentCount, 2));
  }

  // The order matches ROUND: the first argument is the digit count and the second is the number.
  // The number is checked first, so its non-numeric value wins over that of the count.
  object digitsValue = CoerceToNumber(args[0], cell);
  object number = CoerceToNumber(args[1], cell);

  if (number is double) {
    if (digitsValue is double) {
      int digits = System.Convert.ToInt32(digitsValue);   // how many digits after/before period (negative means before)

      if (digits == 0) {
        // With zero digits this truncates toward zero. For example, -2.5 gives -2.
        return System.Math.Truncate(System.Convert.ToDouble(number));
      }

      // Scaling moves the cut to the units place. Floor is used for positive values and Ceiling
      // for the rest, so both move toward zero. For example, 3.14159 with 2 digits gives 314.159,
      // which becomes 314 and then about 3.14; 1234 with -1 digits gives 123.4, then 123, then
      // 1230.
      double scaled = System.Convert.ToDouble(number) * System.Math.Pow(10, digits);

      if (scaled > 0) {
        return System.Math.Floor(scaled) * System.Math.Pow(10, -digits);   // return number in original dimension and rounded to given digit
      }
      else {
        return System.Math.Ceiling(scaled) * System.Math.Pow(10, -digits);   // return number in original dimension and rounded to given digit
      }
    }
    else {
      return digitsValue;
    }
  }
  else {
    return number;
  }
}
/// <summary>ROUNDUP</summary>
public static object RoundUp(
    object[] args,
    Bytescout.Spreadsheet.Cell
    cell) {
  if (args.Length != 2) {
    throw new Bytescout.Spreadsheet.BuiltInFuncException(string.Format(ResourceStrings.WrongArgumentCount, 2));
  }

  object digitsValue = CoerceToNumber(args[0], cell);
  // The number is the second argument, as in ROUND, and it is checked before the digit count.
  object number = CoerceToNumber(args[1], cell);

  if (number is double) {
    if (digitsValue is double) {
      int digits = System.Convert.ToInt32(digitsValue);   // how many digits after/before period (negative means before)

      if (digits == 0) {
        // With zero digits this moves away from zero. For example, -2.5 gives -3.
        double whole = System.Convert.ToDouble(number);
        return whole > 0 ? System.Math.Ceiling(whole) : System.Math.Floor(whole);
      }

      // Ceiling for positive values and Floor for the rest move the scaled value away from zero.
      // For example, -3.141 with 1 digit gives -31.41, which becomes -32 and then -3.2. The result
      // is scaled back with a power of ten, so it can carry binary rounding noise.
      double scaled = System.Convert.ToDouble(number) * System.Math.Pow(10, digits);

      if (scaled > 0) {
        return System.Math.Ceiling(scaled) * System.Math.Pow(10, -digits);   // return number in original dimension and rounded to given digit
      }
      else {
        return System.Math.Floor(scaled) * System.Math.Pow(10, -digits);   // return number in original dimension and rounded to given digit
      }
    }
    else {
      return digitsValue;
    }
  }
  else {
    return number;
  }
}
}
