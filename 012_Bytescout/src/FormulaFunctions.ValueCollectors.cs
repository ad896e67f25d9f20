/*
 * Turns formula function arguments into flat value lists, number lists, numeric matrices or truth
 * values for the built-in functions. The argument kinds handled are single cell references,
 * AreaReference (of which only the first cell on each of its sheets is read), rectangular areas on
 * one sheet or on several extern sheets, inline arrays, and plain or ValueRecord-wrapped scalars.
 * Each collector tests these kinds in one fixed order and walks ranges row by row, column by
 * column, so output order follows the sheet layout. The collectors differ mainly in how they treat
 * empty cells, text and error values: some skip them, some substitute 0 or keep null, and some
 * stop and return a FORMULAERROR. CountNumbers, CountValues and IfFunction build on these
 * collectors or on the same ValueRecord unwrapping.
 */
using System;
using System.Collections;
using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.Constants;

internal partial class FormulaFunctions
{
    /// <summary>
    /// Gathers the values of args[start..] into one flat array, keeping text, booleans and
    /// FORMULAERROR values as they are; CountValues counts this array. Ranges contribute their
    /// cells in row-major order, and an extern 3D area repeats that walk for each of its sheets, so
    /// a 2x2 area on two sheets yields up to eight entries. A start at or past the end of args
    /// gives an empty array.
    /// </summary>
    private static object[] CollectValues(object[] args, int start)
    {
        ArrayList values = new ArrayList();
        for (int i = start; i < args.Length; i++)
        {
            // A single cell contributes its value only when it is not empty.
            CellReference reference = args[i] as CellReference;
            if (reference != null)
            {
                object value = reference.Sheet[(int)reference.Row, (int)reference.Column].Value;
                if (value != null)
                {
                    values.Add(value);
                }
                continue;
            }

            AreaReference areaReference = args[i] as AreaReference;
            if (areaReference != null)
            {
                // Only the cell at FirstRow/FirstColumn is read on each sheet, and its value is
                // added as is, null included, so this branch can put null entries into the result
                // that CountValues then counts.
                for (int sheet = 0; sheet < areaReference.Sheets.Length; sheet++)
                {
                    values.Add(areaReference.Sheets[sheet][(int)areaReference.FirstRow, (int)areaReference.FirstColumn].Value);
                }
                continue;
            }

            if (args[i] is Area3DPtg)
            {
                Area3DPtg area = (Area3DPtg)args[i];
                // Bounds are inclusive at both ends; empty cells are skipped rather than kept as
                // placeholders.
                for (int row = (int)area.FirstRow; row <= area.LastRow; row++)
                {
                    for (int column = (int)area.FirstColumn; column <= area.LastColumn; column++)
                    {
                        if (area.Sheet[row, column].Value != null)
                        {
                            values.Add(area.Sheet[row, column].Value);
                        }
                    }
                }
                continue;
            }

            if (args[i] is ExternArea3DPtg)
            {
                ExternArea3DPtg externArea = (ExternArea3DPtg)args[i];
                // The same row-major walk runs once per sheet, sheet by sheet, so values from the
                // first sheet all come before those of the second.
                for (int sheet = 0; sheet < externArea.Sheets.Length; sheet++)
                {
                    for (int row = (int)externArea.FirstRow; row <= externArea.LastRow; row++)
                    {
                        for (int column = (int)externArea.FirstColumn; column <= externArea.LastColumn; column++)
                        {
                            if (externArea.Sheets[sheet][row, column].Value != null)
                            {
                                values.Add(externArea.Sheets[sheet][row, column].Value);
                            }
                        }
                    }
                }
                continue;
            }

            if (args[i] is ArrayPtg)
            {
                // The array literal is read as a 2D object array; null elements are dropped.
                object[,] array = (object[,])((ArrayPtg)args[i]).GetValue();
                for (int row = 0; row < array.GetLength(0); row++)
                {
                    for (int column = 0; column < array.GetLength(1); column++)
                    {
                        if (array[row, column] != null)
                        {
                            values.Add(array[row, column]);
                        }
                    }
                }
                continue;
            }

            // Anything else is a scalar; a ValueRecord is unwrapped first, and a FORMULAERROR
            // value is kept like any other value.
            object item = args[i] is ValueRecord ? ((ValueRecord)args[i]).GetValue() : args[i];
            if (item != null)
            {
                values.Add(item);
            }
        }
        return values.ToArray();
    }

    /// <summary>
    /// Converts one argument into a double[,] for matrix-style functions, or returns a FORMULAERROR
    /// when it cannot; the result is boxed as object, so callers must test for FORMULAERROR before
    /// casting. The rules differ by kind: single cells and AreaReference sheets must hold a number
    /// (empty gives #VALUE!), rectangular areas turn empty and non-numeric cells into 0 but return
    /// the first error cell they meet, and arrays turn text into 0 but reject null elements.
    /// </summary>
    private static object ToNumberMatrix(object arg)
    {
        double number = double.NaN;
        FORMULAERROR error;
        // Default 1x1 buffer; the branches whose shape differs replace it.
        double[,] result = new double[1, 1];

        CellReference reference = arg as CellReference;
        if (reference != null)
        {
            // An empty single cell is #VALUE! here, not 0 as in FlattenToNumbers.
            if (reference.Sheet[(int)reference.Row, (int)reference.Column].Value == null)
            {
                return FORMULAERROR.VALUE;
            }
            if (TryGetNumber(reference.Sheet[(int)reference.Row, (int)reference.Column], out number))
            {
                result[0, 0] = number;
                return result;
            }
            // A cell holding an error passes that error through; any other non-number falls to
            // #VALUE!.
            if (TryGetError(reference.Sheet[(int)reference.Row, (int)reference.Column], out error))
            {
                return error;
            }
            return FORMULAERROR.VALUE;
        }

        if (arg is AreaReference)
        {
            AreaReference areaReference = (AreaReference)arg;
            // One row with one column per sheet: an AreaReference spanning three sheets gives a
            // 1x3 matrix whose entry [0, k] is the first cell of sheet k.
            result = new double[1, areaReference.Sheets.Length];
            for (int sheet = 0; sheet < areaReference.Sheets.Length; sheet++)
            {
                Cell cell = areaReference.Sheets[sheet][(int)areaReference.FirstRow, (int)areaReference.FirstColumn];
                if (cell.Value != null)
                {
                    if (TryGetNumber(cell, out number))
                    {
                        result[0, sheet] = number;
                    }
                    else
                    {
                        // Any sheet whose cell is not a number aborts the whole conversion, with
                        // the cell's own error when it has one.
                        if (TryGetError(cell, out error))
                        {
                            return error;
                        }
                        return FORMULAERROR.VALUE;
                    }
                }
                else
                {
                    return FORMULAERROR.VALUE;
                }
            }
            return result;
        }

        if (arg is Area3DPtg)
        {
            Area3DPtg area = (Area3DPtg)arg;
            // The size comes from the inclusive bounds: FirstRow 2 to LastRow 4 and FirstColumn 1
            // to LastColumn 1 give a 3x1 matrix, and sheet cell (3, 1) lands at result[1, 0].
            result = new double[area.LastRow - area.FirstRow + 1u, area.LastColumn - area.FirstColumn + 1u];
            for (int row = (int)area.FirstRow; row <= area.LastRow; row++)
            {
                for (int column = (int)area.FirstColumn; column <= area.LastColumn; column++)
                {
                    if (area.Sheet[row, column].Value != null)
                    {
                        // Area cells are read with TryParseNumericCell, whereas the single-cell
                        // and AreaReference branches use TryGetNumber.
                        if (TryParseNumericCell(area.Sheet[row, column], out number))
                        {
                            result[row - area.FirstRow, column - area.FirstColumn] = number;
                        }
                        else
                        {
                            // An error cell stops the walk and is returned; other non-numeric
                            // content counts as 0.
                            if (TryGetError(area.Sheet[row, column], out error))
                            {
                                return error;
                            }
                            result[row - area.FirstRow, column - area.FirstColumn] = 0d;
                        }
                    }
                    else
                    {
                        result[row - area.FirstRow, column - area.FirstColumn] = 0d;
                    }
                }
            }
            return result;
        }

        if (arg is ExternArea3DPtg)
        {
            ExternArea3DPtg externArea = (ExternArea3DPtg)arg;
            // Only a single-sheet extern area can become a matrix; more sheets give #VALUE! before
            // any cell is read.
            if (externArea.Sheets.Length > 1)
            {
                return FORMULAERROR.VALUE;
            }
            result = new double[externArea.LastRow - externArea.FirstRow + 1u, externArea.LastColumn - externArea.FirstColumn + 1u];
            for (int row = (int)externArea.FirstRow; row <= externArea.LastRow; row++)
            {
                for (int column = (int)externArea.FirstColumn; column <= externArea.LastColumn; column++)
                {
                    if (externArea.Sheets[0][row, column].Value != null)
                    {
                        if (TryParseNumericCell(externArea.Sheets[0][row, column], out number))
                        {
                            result[row - externArea.FirstRow, column - externArea.FirstColumn] = number;
                        }
                        else
                        {
                            if (TryGetError(externArea.Sheets[0][row, column], out error))
                            {
                                return error;
                            }
                            result[row - externArea.FirstRow, column - externArea.FirstColumn] = 0d;
                        }
                    }
                    else
                    {
                        result[row - externArea.FirstRow, column - externArea.FirstColumn] = 0d;
                    }
                }
            }
            return result;
        }

        if (arg is ArrayPtg)
        {
            object[,] array = (object[,])((ArrayPtg)arg).GetValue();
            // The matrix takes the array literal's own dimensions.
            result = new double[array.GetLength(0), array.GetLength(1)];
            for (int row = 0; row < array.GetLength(0); row++)
            {
                for (int column = 0; column < array.GetLength(1); column++)
                {
                    if (array[row, column] != null)
                    {
                        if (CellConversionHelper.IsNumeric(array[row, column]))
                        {
                            result[row, column] = Convert.ToDouble(array[row, column]);
                        }
                        else
                        {
                            // Non-numeric elements become 0, while a null element rejects the
                            // whole array with #VALUE!.
                            result[row, column] = 0d;
                        }
                    }
                    else
                    {
                        return FORMULAERROR.VALUE;
                    }
                }
            }
            return result;
        }

        // A plain or ValueRecord-wrapped scalar becomes a 1x1 matrix only when
        // CellConversionHelper.IsNumeric accepts it; null and non-numeric values both give
        // #VALUE!.
        object value = arg is ValueRecord ? ((ValueRecord)arg).GetValue() : arg;
        if (value != null)
        {
            result = new double[1, 1];
            if (CellConversionHelper.IsNumeric(value))
            {
                result[0, 0] = Convert.ToDouble(value);
                return result;
            }
            return FORMULAERROR.VALUE;
        }
        return FORMULAERROR.VALUE;
    }

    /// <summary>
    /// Flattens one argument into the array from NumberCollector.ToArray, or returns the first
    /// FORMULAERROR found in a cell. Empty cells become 0 and keep their place, error cells abort,
    /// and cells that are neither numbers nor errors are left out. Only reference and area kinds
    /// are handled; an ArrayPtg, a scalar or any other argument reaches the final return and yields
    /// an empty collection.
    /// </summary>
    private static object FlattenToNumbers(object arg)
    {
        double number = double.NaN;
        FORMULAERROR error;
        NumberCollector numbers = new NumberCollector();

        CellReference reference = arg as CellReference;
        if (reference != null)
        {
            // An empty single cell gives one 0 entry, so a single cell yields one entry when empty
            // or numeric and none when it holds text.
            if (reference.Sheet[(int)reference.Row, (int)reference.Column].Value == null)
            {
                numbers.Add(0d);
            }
            else if (TryGetNumber(reference.Sheet[(int)reference.Row, (int)reference.Column], out number))
            {
                numbers.Add(number);
            }
            else if (TryGetError(reference.Sheet[(int)reference.Row, (int)reference.Column], out error))
            {
                return error;
            }
            return numbers.ToArray();
        }

        AreaReference areaReference = arg as AreaReference;
        if (areaReference != null)
        {
            // Each sheet's first cell is one entry, in sheet order; an empty one adds 0.
            for (int sheet = 0; sheet < areaReference.Sheets.Length; sheet++)
            {
                Cell cell = areaReference.Sheets[sheet][(int)areaReference.FirstRow, (int)areaReference.FirstColumn];
                if (cell.Value != null)
                {
                    if (TryGetNumber(cell, out number))
                    {
                        numbers.Add(number);
                    }
                    else if (TryGetError(cell, out error))
                    {
                        return error;
                    }
                }
                else
                {
                    numbers.Add(0d);
                }
            }
            return numbers.ToArray();
        }

        if (arg is Area3DPtg)
        {
            Area3DPtg area = (Area3DPtg)arg;
            // Row-major walk: a 2x2 area holding 1, 2, empty, 4 yields 1, 2, 0, 4.
            for (int row = (int)area.FirstRow; row <= area.LastRow; row++)
            {
                for (int column = (int)area.FirstColumn; column <= area.LastColumn; column++)
                {
                    if (area.Sheet[row, column].Value != null)
                    {
                        if (TryParseNumericCell(area.Sheet[row, column], out number))
                        {
                            numbers.Add(number);
                        }
                        else if (TryGetError(area.Sheet[row, column], out error))
                        {
                            return error;
                        }
                    }
                    else
                    {
                        numbers.Add(0d);
                    }
                }
            }
            return numbers.ToArray();
        }

        if (arg is ExternArea3DPtg)
        {
            ExternArea3DPtg externArea = (ExternArea3DPtg)arg;
            // Only Sheets[0] is walked, so further sheets of the extern area are ignored here
            // rather than rejected as in ToNumberMatrix.
            for (int row = (int)externArea.FirstRow; row <= externArea.LastRow; row++)
            {
                for (int column = (int)externArea.FirstColumn; column <= externArea.LastColumn; column++)
                {
                    if (externArea.Sheets[0][row, column].Value == null)
                    {
                        numbers.Add(0d);
                    }
                    else if (TryParseNumericCell(externArea.Sheets[0][row, column], out number))
                    {
                        numbers.Add(number);
                    }
                    else if (TryGetError(externArea.Sheets[0][row, column], out error))
                    {
                        return error;
                    }
                }
            }
        }
        // Reached after the ExternArea3DPtg walk and also for any argument kind not matched above.
        return numbers.ToArray();
    }

    /// <summary>
    /// Produces the one-dimensional list of values that a lookup searches, keeping null for each
    /// empty cell so indexes match cell positions. Only vectors are accepted: a range or array with
    /// more than one row and more than one column returns #N/A, and a reference spanning several
    /// sheets returns #VALUE!. Any other argument kind, plain values included, returns an empty
    /// array.
    /// </summary>
    private static object CollectLookupValues(object arg)
    {
        ArrayList values = new ArrayList();

        CellReference reference = arg as CellReference;
        if (reference != null)
        {
            if (reference.Sheet[(int)reference.Row, (int)reference.Column].Value != null)
            {
                values.Add(reference.Sheet[(int)reference.Row, (int)reference.Column].Value);
            }
            else
            {
                // Null is kept as a placeholder instead of being skipped.
                values.Add(null);
            }
            return values.ToArray();
        }

        AreaReference areaReference = arg as AreaReference;
        if (areaReference != null)
        {
            // Several sheets cannot form one vector, so this is #VALUE!; with one sheet the result
            // holds that sheet's first cell.
            if (areaReference.Sheets.Length > 1)
            {
                return FORMULAERROR.VALUE;
            }
            if (areaReference.Sheets[0][(int)areaReference.FirstRow, (int)areaReference.FirstColumn].Value != null)
            {
                values.Add(areaReference.Sheets[0][(int)areaReference.FirstRow, (int)areaReference.FirstColumn].Value);
            }
            else
            {
                values.Add(null);
            }
            return values.ToArray();
        }

        if (arg is Area3DPtg)
        {
            Area3DPtg area = (Area3DPtg)arg;
            // The area is rejected only when both spans exceed one, so a 5x1 and a 1x5 area pass
            // while a 2x2 area gives #N/A; a single cell passes as a one-element vector.
            if (area.LastRow - area.FirstRow > 0u && area.LastColumn - area.FirstColumn > 0u)
            {
                return FORMULAERROR.NA;
            }
            for (int row = (int)area.FirstRow; row <= area.LastRow; row++)
            {
                for (int column = (int)area.FirstColumn; column <= area.LastColumn; column++)
                {
                    if (area.Sheet[row, column].Value != null)
                    {
                        values.Add(area.Sheet[row, column].Value);
                    }
                    else
                    {
                        values.Add(null);
                    }
                }
            }
            return values.ToArray();
        }

        if (arg is ExternArea3DPtg)
        {
            ExternArea3DPtg externArea = (ExternArea3DPtg)arg;
            if (externArea.Sheets.Length > 1)
            {
                return FORMULAERROR.VALUE;
            }
            // The sheet count is checked before the shape, so a multi-sheet 2D extern area reports
            // #VALUE! rather than #N/A.
            if (externArea.LastRow - externArea.FirstRow > 0u && externArea.LastColumn - externArea.FirstColumn > 0u)
            {
                return FORMULAERROR.NA;
            }
            for (int row = (int)externArea.FirstRow; row <= externArea.LastRow; row++)
            {
                for (int column = (int)externArea.FirstColumn; column <= externArea.LastColumn; column++)
                {
                    if (externArea.Sheets[0][row, column].Value != null)
                    {
                        values.Add(externArea.Sheets[0][row, column].Value);
                    }
                    else
                    {
                        values.Add(null);
                    }
                }
            }
            return values.ToArray();
        }

        if (arg is ArrayPtg)
        {
            object[,] array = (object[,])((ArrayPtg)arg).GetValue();
            // Same vector rule as for areas; unlike the other collectors, null elements are added
            // as well.
            if (array.GetLength(0) > 1 && array.GetLength(1) > 1)
            {
                return FORMULAERROR.NA;
            }
            for (int row = 0; row < array.GetLength(0); row++)
            {
                for (int column = 0; column < array.GetLength(1); column++)
                {
                    values.Add(array[row, column]);
                }
            }
        }
        return values.ToArray();
    }

    /// <summary>
    /// Lenient number gathering over args[start..]: every cell or element that yields a number is
    /// added and anything else is skipped, so text, empty cells and error cells never fail the
    /// call. CountNumbers uses the length of this result.
    /// </summary>
    private static double[] CollectNumericValues(object[] args, int start)
    {
        NumberCollector numbers = new NumberCollector();
        double number = double.NaN;
        for (int i = start; i < args.Length; i++)
        {
            CellReference reference = args[i] as CellReference;
            if (reference != null)
            {
                if (TryGetNumber(reference.Sheet[(int)reference.Row, (int)reference.Column], out number))
                {
                    numbers.Add(number);
                }
                continue;
            }

            AreaReference areaReference = args[i] as AreaReference;
            if (areaReference != null)
            {
                for (int sheet = 0; sheet < areaReference.Sheets.Length; sheet++)
                {
                    // Each sheet of the AreaReference adds at most one number, from its first
                    // cell.
                    if (TryGetNumber(areaReference.Sheets[sheet][(int)areaReference.FirstRow, (int)areaReference.FirstColumn], out number))
                    {
                        numbers.Add(number);
                    }
                }
                continue;
            }

            if (args[i] is Area3DPtg)
            {
                Area3DPtg area = (Area3DPtg)args[i];
                for (int row = (int)area.FirstRow; row <= area.LastRow; row++)
                {
                    for (int column = (int)area.FirstColumn; column <= area.LastColumn; column++)
                    {
                        if (TryGetNumber(area.Sheet[row, column], out number))
                        {
                            numbers.Add(number);
                        }
                    }
                }
                continue;
            }

            if (args[i] is ExternArea3DPtg)
            {
                ExternArea3DPtg externArea = (ExternArea3DPtg)args[i];
                for (int sheet = 0; sheet < externArea.Sheets.Length; sheet++)
                {
                    for (int row = (int)externArea.FirstRow; row <= externArea.LastRow; row++)
                    {
                        for (int column = (int)externArea.FirstColumn; column <= externArea.LastColumn; column++)
                        {
                            if (TryGetNumber(externArea.Sheets[sheet][row, column], out number))
                            {
                                numbers.Add(number);
                            }
                        }
                    }
                }
                continue;
            }

            if (args[i] is ArrayPtg)
            {
                object[,] array = (object[,])((ArrayPtg)args[i]).GetValue();
                for (int row = 0; row < array.GetLength(0); row++)
                {
                    for (int column = 0; column < array.GetLength(1); column++)
                    {
                        // Array elements are kept only when CellConversionHelper.IsNumeric accepts
                        // them.
                        if (CellConversionHelper.IsNumeric(array[row, column]))
                        {
                            numbers.Add(Convert.ToDouble(array[row, column]));
                        }
                    }
                }
                continue;
            }

            object value = args[i] is ValueRecord ? ((ValueRecord)args[i]).GetValue() : args[i];
            if (value is FORMULAERROR)
            {
                continue;
            }
            double converted;
            try
            {
                converted = Convert.ToDouble(value);
            }
            catch
            {
                continue;
            }
            numbers.Add(converted);
        }
        return numbers.ToArray();
    }

    private static object CollectNumericStrict(object[] args, int start)
    {
        NumberCollector numbers = new NumberCollector();
        double number = double.NaN;
        for (int i = start; i < args.Length; i++)
        {
            CellReference reference = args[i] as CellReference;
            if (reference != null)
            {
                if (TryGetNumber(reference.Sheet[(int)reference.Row, (int)reference.Column], out number))
                {
                    numbers.Add(number);
                }
                continue;
            }

            AreaReference areaReference = args[i] as AreaReference;
            if (areaReference != null)
            {
                for (int sheet = 0; sheet < areaReference.Sheets.Length; sheet++)
                {
                    if (TryGetNumber(areaReference.Sheets[sheet][(int)areaReference.FirstRow, (int)areaReference.FirstColumn], out number))
                    {
                        numbers.Add(number);
                    }
                }
                continue;
            }

            if (args[i] is Area3DPtg)
            {
                Area3DPtg area = (Area3DPtg)args[i];
                for (int row = (int)area.FirstRow; row <= area.LastRow; row++)
                {
                    for (int column = (int)area.FirstColumn; column <= area.LastColumn; column++)
                    {
                        if (TryGetNumber(area.Sheet[row, column], out number))
                        {
                            numbers.Add(number);
                        }
                        else
                        {
                            // Whatever TryGetNumber rejects inside a rectangular area ends the
                            // call, and the numbers already collected are dropped.
                            return FORMULAERROR.VALUE;
                        }
                    }
                }
                continue;
            }

            if (args[i] is ExternArea3DPtg)
            {
                ExternArea3DPtg externArea = (ExternArea3DPtg)args[i];
                for (int sheet = 0; sheet < externArea.Sheets.Length; sheet++)
                {
                    for (int row = (int)externArea.FirstRow; row <= externArea.LastRow; row++)
                    {
                        for (int column = (int)externArea.FirstColumn; column <= externArea.LastColumn; column++)
                        {
                            if (TryGetNumber(externArea.Sheets[sheet][row, column], out number))
                            {
                                numbers.Add(number);
                            }
                            else
                            {
                                return FORMULAERROR.VALUE;
                            }
                        }
                    }
                }
                continue;
            }

            if (args[i] is ArrayPtg)
            {
                object[,] array = (object[,])((ArrayPtg)args[i]).GetValue();
                for (int row = 0; row < array.GetLength(0); row++)
                {
                    for (int column = 0; column < array.GetLength(1); column++)
                    {
                        if (CellConversionHelper.IsNumeric(array[row, column]))
                        {
                            numbers.Add(Convert.ToDouble(array[row, column]));
                        }
                    }
                }
                continue;
            }

            object value = args[i] is ValueRecord ? ((ValueRecord)args[i]).GetValue() : args[i];
            // A scalar error value is skipped here instead of being returned.
            if (value is FORMULAERROR)
            {
                continue;
            }
            double converted;
            try
            {
                converted = Convert.ToDouble(value);
            }
            catch
            {
                return FORMULAERROR.VALUE;
            }
            numbers.Add(converted);
        }
        return numbers.ToArray();
    }

    /// <summary>
    /// Reads one argument as a condition: it returns true with the truth value in result when the
    /// argument can be interpreted, and false otherwise with result left false. Ranges are not
    /// checked for size; only their first cell is used (on the first sheet for multi-sheet kinds),
    /// and an array uses its [0, 0] element.
    /// </summary>
    private static bool EvaluateCondition(object arg, out bool result)
    {
        result = false;

        CellReference reference = arg as CellReference;
        if (reference != null)
        {
            return TryGetBoolean(reference.Sheet[(int)reference.Row, (int)reference.Column], out result);
        }

        AreaReference areaReference = arg as AreaReference;
        if (areaReference != null)
        {
            return TryGetBoolean(areaReference.Sheets[0][(int)areaReference.FirstRow, (int)areaReference.FirstColumn], out result);
        }

        if (arg is Area3DPtg)
        {
            Area3DPtg area = (Area3DPtg)arg;
            return TryGetBoolean(area.Sheet[(int)area.FirstRow, (int)area.FirstColumn], out result);
        }

        if (arg is ExternArea3DPtg)
        {
            ExternArea3DPtg externArea = (ExternArea3DPtg)arg;
            return TryGetBoolean(externArea.Sheets[0][(int)externArea.FirstRow, (int)externArea.FirstColumn], out result);
        }

        if (arg is ArrayPtg)
        {
            object[,] array = (object[,])((ArrayPtg)arg).GetValue();
            // Numbers are true when non-zero and booleans are taken as is; text or null in the
            // first element makes the condition unreadable.
            if (CellConversionHelper.IsNumeric(array[0, 0]))
            {
                result = Convert.ToDouble(array[0, 0]) != 0d;
                return true;
            }
            if (array[0, 0] is bool)
            {
                result = Convert.ToBoolean(array[0, 0]);
                return true;
            }
            return false;
        }

        object value = arg is ValueRecord ? ((ValueRecord)arg).GetValue() : arg;
        if (value is FORMULAERROR)
        {
            return false;
        }
        try
        {
            result = Convert.ToDouble(value) != 0d;
            return true;
        }
        catch
        {
            return false;
        }
    }

    private static bool[] CollectBooleans(object[] args, int start)
    {
        BoolList booleans = new BoolList();
        bool flag = false;
        for (int i = start; i < args.Length; i++)
        {
            CellReference reference = args[i] as CellReference;
            if (reference != null)
            {
                if (TryGetBoolean(reference.Sheet[(int)reference.Row, (int)reference.Column], out flag))
                {
                    booleans.Add(flag);
                }
                continue;
            }

            AreaReference areaReference = args[i] as AreaReference;
            if (areaReference != null)
            {
                // Each sheet of the AreaReference adds at most one value, from its first cell.
                for (int sheet = 0; sheet < areaReference.Sheets.Length; sheet++)
                {
                    if (TryGetBoolean(areaReference.Sheets[sheet][(int)areaReference.FirstRow, (int)areaReference.FirstColumn], out flag))
                    {
                        booleans.Add(flag);
                    }
                }
                continue;
            }

            if (args[i] is Area3DPtg)
            {
                Area3DPtg area = (Area3DPtg)args[i];
                for (int row = (int)area.FirstRow; row <= area.LastRow; row++)
                {
                    for (int column = (int)area.FirstColumn; column <= area.LastColumn; column++)
                    {
                        if (TryGetBoolean(area.Sheet[row, column], out flag))
                        {
                            booleans.Add(flag);
                        }
                    }
                }
                continue;
            }

            if (args[i] is ExternArea3DPtg)
            {
                ExternArea3DPtg externArea = (ExternArea3DPtg)args[i];
                for (int sheet = 0; sheet < externArea.Sheets.Length; sheet++)
                {
                    for (int row = (int)externArea.FirstRow; row <= externArea.LastRow; row++)
                    {
                        for (int column = (int)externArea.FirstColumn; column <= externArea.LastColumn; column++)
                        {
                            if (TryGetBoolean(externArea.Sheets[sheet][row, column], out flag))
                            {
                                booleans.Add(flag);
                            }
                        }
                    }
                }
                continue;
            }

            if (args[i] is ArrayPtg)
            {
                object[,] array = (object[,])((ArrayPtg)args[i]).GetValue();
                for (int row = 0; row < array.GetLength(0); row++)
                {
                    for (int column = 0; column < array.GetLength(1); column++)
                    {
                        if (CellConversionHelper.IsNumeric(array[row, column]))
                        {
                            booleans.Add(Convert.ToDouble(array[row, column]) != 0d);
                        }
                        else if (array[row, column] is bool)
                        {
                            booleans.Add(Convert.ToBoolean(array[row, column]));
                        }
                    }
                }
                continue;
            }

            // A ValueRecord is unwrapped first; error values are skipped rather than propagated.
            object value = args[i] is ValueRecord ? ((ValueRecord)args[i]).GetValue() : args[i];
            if (value is FORMULAERROR)
            {
                continue;
            }
            double converted;
            try
            {
                converted = Convert.ToDouble(value);
            }
            catch
            {
                continue;
            }
            // A scalar 2 adds true and a scalar 0 adds false.
            booleans.Add(converted != 0d);
        }
        return booleans.ToArray();
    }

    /// <summary>
    /// Counts the numbers that CollectNumericValues finds over all arguments; the cell parameter is
    /// not used. Example: a numeric cell, a text cell and a scalar 5 give 2.
    /// </summary>
    public static object CountNumbers(object[] args, Cell cell)
    {
        double[] numbers = CollectNumericValues(args, 0);
        return numbers.Length;
    }

    /// <summary>
    /// Counts the entries that CollectValues gathers over all arguments, so text and error values
    /// count and empty cells in areas do not; the cell parameter is not used.
    /// </summary>
    public static object CountValues(object[] args, Cell cell)
    {
        object[] values = CollectValues(args, 0);
        return values.Length;
    }

    /// <summary>
    /// Chooses between the second and third arguments by the first, and throws BuiltInFuncException
    /// unless there are two or three arguments. Only the condition and the chosen branch are
    /// unwrapped from ValueRecord; the other branch is never read.
    /// </summary>
    public static object IfFunction(object[] args, Cell cell)
    {
        if (args.Length < 2)
        {
            throw new BuiltInFuncException(ErrorMessages.TooFewArguments);
        }
        if (args.Length > 3)
        {
            throw new BuiltInFuncException(ErrorMessages.TooManyArguments);
        }

        object condition = args[0] is ValueRecord ? ((ValueRecord)args[0]).GetValue() : args[0];
        if (condition is FORMULAERROR)
        {
            // An error condition is returned as the result instead of choosing a branch.
            return condition;
        }
        // Convert.ToBoolean treats non-zero numbers as true, parses "True" and "False" strings and
        // turns null into false; other text throws out of this method.
        if (Convert.ToBoolean(condition))
        {
            // An omitted or empty chosen branch yields 0, not an empty value.
            if (args[1] == null || args[1] is NullValueToken)
            {
                return 0;
            }
            return args[1] is ValueRecord ? ((ValueRecord)args[1]).GetValue() : args[1];
        }

        // With no third argument, a false condition returns the boolean false.
        if (args.Length < 3)
        {
            return false;
        }
        if (args[2] == null || args[2] is NullValueToken)
        {
            return 0;
        }
        return args[2] is ValueRecord ? ((ValueRecord)args[2]).GetValue() : args[2];
    }
}
