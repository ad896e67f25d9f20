/*
 * Turns formula operands popped from an evaluation stack into the values that built-in and add-in
 * function handlers receive, and coerces those operands to numbers, dates, booleans, strings or
 * error codes. A call enters through InvokeFunction or EvaluateFunctionCall, which pop arguments
 * with PopArguments and pass them with the calling cell to a handler taken from Entries or from
 * SumFunctionRegistry. The Try* helpers read one cell by its cellKind, and for formula cells by
 * the type code of the cached result. The coercion methods build on these helpers to handle
 * references, array constants, value records and tokens, and they mostly report a failed coercion
 * as a FORMULAERROR value instead of throwing.
 */
using System;
using System.Collections;
using System.Data;
using System.Globalization;
using Bytescout.Spreadsheet;
using Constants = Bytescout.Spreadsheet.Constants;

internal partial class FormulaFunctions {

    /// <summary>
    /// Pops count values off the stack. Without reverse the array holds them with the last pushed
    /// first; with reverse it holds them in push order.
    /// </summary>
    internal static object[] PopArguments(ushort count, Stack stack, bool reverse)
    {
        // The ArrayList is preallocated to the count. With count = 0 the result is an empty array
        // and the stack is left untouched. Popping more values than the stack holds throws
        // InvalidOperationException.
        ArrayList arguments = new ArrayList(count);
        for(int index = 0 ; index < count ; index ++)
            arguments.Add(stack.Pop());

        if(reverse)
            arguments.Reverse();

        return arguments.ToArray();
    }

    /// <summary>
    /// Calls the handler for a fixed-arity function. Exactly MinArgs values are popped, whatever
    /// the formula held, and they are not reversed, so arguments[0] is the operand that was pushed
    /// last.
    /// </summary>
    public static object InvokeFunction(ushort functionId, Stack stack, Cell cell)
    {
        ArgumentSpec spec = Entries[functionId];
            
        // A spec with no handler delegate belongs to a function id that has an entry but cannot be
        // evaluated. The error message uses the spec's name.
        if(spec.ArgType == null)
            throw new FuncNotSupportedException(String.Format(ErrorMessages.FunctionNotSupported, spec.Name));
            
        object[] arguments = PopArguments(spec.MinArgs, stack, false);
        return spec.ArgType(arguments, cell);            
    }

    /// <summary>
    /// Evaluates a call whose operand count is recorded in the formula. Id 255 finds its handler by
    /// name at run time. Every other id goes through Entries as in InvokeFunction, but the argument
    /// count comes from the caller.
    /// </summary>
    public static object EvaluateFunctionCall(ushort functionId, ushort argumentCount, Stack stack, Cell cell)
    {
        switch(functionId)
        {                
		    case 255:        // macro-call
		        {
		            // Operands were pushed left to right, so popping gives them last first.
		            // Reversing restores written order. The count is argumentCount - 1 because the function
		            // name was pushed before the operands and sits below them on the stack.
		            object[] arguments = PopArguments((ushort)(argumentCount - 1), stack, true);

					// Peek leaves the stack unchanged, and a slot below the operands that is not a
					// string fails with SpreadsheetFormulaException. On an empty stack, Peek
					// itself throws InvalidOperationException.
					string functionName = stack.Peek() as string;
					if(functionName == null)
						throw new SpreadsheetFormulaException();

					functionName = (string)stack.Pop();

					// getting of function
					CellFunctionHandler handler = null;
					// The table keyed by the workbook's add-in locale id is searched first. If
					// both tables map the same name, the locale table's handler is the one used.
					if(SumFunctionRegistry.HandlerTablesByKind.ContainsKey(cell.worksheet.parentWorkbook.addInFunctionsLocaleId))
					{
					    SortedList handlers = (SortedList)(SumFunctionRegistry.HandlerTablesByKind[cell.worksheet.parentWorkbook.addInFunctionsLocaleId]);

					    if(handlers.ContainsKey(functionName))
					        handler = (CellFunctionHandler)handlers[functionName];
					}

					// The primary table is consulted only when no handler was found in the locale
					// table, either because that table is absent or because it lacks the name.
					if(handler == null)
					{
					    if(SumFunctionRegistry.PrimaryHandlers.ContainsKey(functionName))
					        handler = (CellFunctionHandler)SumFunctionRegistry.PrimaryHandlers[functionName];
					}

					// checking whether function exists
					if(handler == null)
						throw new FuncNotSupportedException(String.Format(ErrorMessages.FunctionNotSupported, functionName));

					// and calling
					return handler(arguments, cell);
                }
		    default:
                {
					// This is the same null-handler check as in InvokeFunction, with the same
					// exception.
					ArgumentSpec spec = Entries[functionId];

					if(spec.ArgType == null)
						throw new FuncNotSupportedException(String.Format(ErrorMessages.FunctionNotSupported, spec.Name));

					// Unlike InvokeFunction, the count comes from the caller (argumentCount) rather than
					// MinArgs, and the arguments are reversed into written order.
					object[] arguments = PopArguments(argumentCount, stack, true);
					return spec.ArgType(arguments, cell);
                }
        }
    }

    /// <summary>
    /// A cell counts as numeric when it stores a number (NUMBER or RK) or when it is a formula
    /// whose cached result type is DOUBLE. Text that looks like a number does not count.
    /// </summary>
    private static bool IsNumericCell(Cell cell)
    {
        switch(cell.cellKind)
        {
            case Constants.CellType.NUMBER:
            case Constants.CellType.RK:
                return true;
            default:
                break;
        }
        
        if(cell.cellKind == Constants.CellType.FORMULA)
        {
			if(cell.valueTypeCode == ((byte)Constants.ValueType.DOUBLE))
				return true;
        }

		return false;
    }

    internal static bool TryGetNumber(Cell cell, out double result)
    {
        result = double.NaN;

        switch(cell.cellKind)
        {
            case Constants.CellType.RK:
            case Constants.CellType.NUMBER:
                {
                    result = System.Convert.ToDouble(cell.Value);
					return true;
                }
            case Constants.CellType.FORMULA:
                {
					if(cell.valueTypeCode == ((byte)Constants.ValueType.DOUBLE))
					{
						result = System.Convert.ToDouble(cell.FormulaResult);
						return true;
					}
                    else
                        break;
                }
        }

		return false;
    }

    internal static bool TryConvertToDouble(object value, out double result)
    {
        // The unwrapping step is outside the try, so only the conversion itself is guarded.
        object number = UnwrapNumber(value);
        try 
        {
		    result = System.Convert.ToDouble(number);
		    return true;
        } catch
        {
            result = System.Double.NaN;
		    return false;
        }
    }

    /// <summary>
    /// Broader than TryGetNumber: a text cell is accepted when its text converts, and a boolean
    /// converts to 1 or 0. For example, a LABEL cell "12" gives 12.0, and a BOOLERR cell holding
    /// true gives 1.0.
    /// </summary>
    private static bool TryParseNumericCell(Cell cell, out double result)
    {
        result = double.NaN;

        switch(cell.cellKind)
        {
            case Constants.CellType.NUMBER:
            case Constants.CellType.RK:
                {
                    result = System.Convert.ToDouble(cell.Value);
					return true;
                }
            case Constants.CellType.LABELSST:
            case Constants.CellType.LABEL:
                {
                    try
                    {
                        result = System.Convert.ToDouble(cell.Value);
                        return true;
                    }
                    catch
                    {
                        return false;
                    }
                }
            case Constants.CellType.BOOLERR:
                {
                    // A BOOLERR cell holds either a bool or an error code. Only the bool case
                    // converts; an error falls through to false.
                    if(cell.Value is bool)
                    {
                        result = System.Convert.ToDouble(cell.Value);
					    return true;
                    }

                    break;
                }
            case Constants.CellType.FORMULA:
                {
                    // Only a cached DOUBLE result counts here. A formula whose result is text is
                    // not parsed, unlike a plain text cell.
                    if(cell.valueTypeCode == ((byte)Constants.ValueType.DOUBLE))
					{
						result = System.Convert.ToDouble(cell.FormulaResult);
						return true;
					}
                    else
                        return false;
                }
            default:
                break;
        }

		return false;
    }

    /// <summary>
    /// A number is false only when it is exactly 0.0, so 0.5 and -1 both give true. Text and blank
    /// cells return false.
    /// </summary>
    private static bool TryGetBoolean(Cell cell, out bool result)
    {
        // The out value is preset to true, but callers must rely only on the return value, because
        // on failure result stays true.
        result = true;

        switch(cell.cellKind)            
        {
            case Constants.CellType.RK:
            case Constants.CellType.NUMBER:
                {
                    if(System.Convert.ToDouble(cell.Value) == 0.0)
                        result = false;
                    else
                        result = true;

					return true;
                }
            case Constants.CellType.BOOLERR:
                {
                    if(cell.Value is bool)
                    {
                        result = System.Convert.ToBoolean(cell.Value);
                        return true;
                    }

                    break;
                }
            case Constants.CellType.FORMULA:
                {
					// A formula result is accepted when its cached type is BOOLERR or DOUBLE. The
					// DOUBLE case uses the same zero test as plain numbers.
					if(cell.valueTypeCode == ((byte)Constants.ValueType.BOOLERR))
					{
						result = System.Convert.ToBoolean(cell.FormulaResult);
						return true;
					}
                    else if(cell.valueTypeCode == ((byte)Constants.ValueType.DOUBLE))
                    {
                        if(System.Convert.ToDouble(cell.FormulaResult) == 0.0)
                            result = false;
                        else
                            result = true;

                        return true;
                    }
                    else
                        break;
                }
        }

		return false;
    }

    /// <summary>
    /// Text cells and STRING formula results give their text, and a BLANK cell counts as the empty
    /// string. Numbers are not turned into text here, so a numeric cell returns false.
    /// </summary>
    private static bool TryGetString(Cell cell, out string result)
    {
        result = "";

        switch(cell.cellKind)            
        {
            case Constants.CellType.LABELSST:
            case Constants.CellType.LABEL:
                {
                    result = System.Convert.ToString(cell.Value);
					return true;
                }
            case Constants.CellType.BLANK:
                result = "";
                return true;
            case Constants.CellType.FORMULA:
                {
					if(cell.valueTypeCode == ((byte)Constants.ValueType.STRING))
					{
						result = System.Convert.ToString(cell.FormulaResult);
						return true;
					}
                    else
                        break;
                }
        }

		return false;
    }

    /// <summary>
    /// An error code comes either from a BOOLERR cell whose Value is a FORMULAERROR or from a
    /// formula whose cached result type is FORMULAERROR. On false, result holds the enum's default.
    /// </summary>
    private static bool TryGetError(Cell cell, out Constants.FORMULAERROR result)
    {
        result = default(Constants.FORMULAERROR);

        switch(cell.cellKind)            
        {
            case Constants.CellType.BOOLERR:
                {
                    if(cell.Value is Constants.FORMULAERROR)
                    {
                        result = (Constants.FORMULAERROR)cell.Value;
					    return true;
					}                            

					break;
                }
            case Constants.CellType.FORMULA:
                {
					if(cell.valueTypeCode == ((byte)Constants.ValueType.FORMULAERROR))
					{
						result = (Constants.FORMULAERROR)cell.FormulaResult;
						return true;
					}
                    
                    break;
                }
        }

		return false;
    }

    /// <summary>
    /// Coerces one operand to a double or returns a FORMULAERROR. Only single values are used: a 3D
    /// area is rejected outright, and an array constant contributes just its top-left element.
    /// </summary>
    internal static object CoerceToNumber(object value, Cell cell)
    {
        double number = double.NaN;

        if(value is Area3DPtg)
            return Constants.FORMULAERROR.VALUE;

        if(value is CellReference)
        {
            CellReference reference = (CellReference)value;
            Constants.FORMULAERROR error;
            // A referenced cell is read as a number first, then checked for a stored error, which
            // is passed on unchanged. Anything else, such as text that does not convert or a blank
            // cell, becomes VALUE.
            if(TryParseNumericCell(reference.Sheet[reference.Row, reference.Column], out number))
                return number;
            else if(TryGetError(reference.Sheet[reference.Row, reference.Column], out error))
                return error;
            else            
                return Constants.FORMULAERROR.VALUE;
        }
        else if(value is ArrayPtg)
		{
			// For example, in the array constant {"4",5} only "4" is used, and it gives 4.0. A
			// boolean in the top-left position gives 1 or 0, and text that does not convert gives
			// VALUE.
			Object[,] values = (Object[,])((ArrayPtg)value).GetValue();
            if(CellConversionHelper.IsNumber(values[0,0]))
				return System.Convert.ToDouble(values[0,0]);
            else if(values[0,0] is bool)
                return System.Convert.ToDouble(values[0,0]);
            else if(values[0,0] is String)
            {
                try
                {
                    // The conversion is tried once only to detect failure, then repeated to
                    // produce the result.
                    System.Convert.ToDouble(values[0,0]);
                }
                catch
                {
                    return Constants.FORMULAERROR.VALUE;
                }

                return System.Convert.ToDouble(values[0,0]);
            }
            else
                return Constants.FORMULAERROR.VALUE;
        }
		else
		{
            if(value is ValueRecord)
                value = ((ValueRecord)value).GetValue();

            object x = value;

            // An error operand, including one unwrapped from a value record, comes back as NaN
            // rather than as the error code it carries.
            if(x is Constants.FORMULAERROR)
                return double.NaN;

            try
            {
				System.Convert.ToDouble(x);
            }
            catch
            {
                return Constants.FORMULAERROR.VALUE;
            }

			return System.Convert.ToDouble(x);
		}
	}

    /// <summary>
    /// Parses with the current culture. On failure, result stays DateTime.MinValue and the method
    /// returns false.
    /// </summary>
    internal static bool TryParseDate(string text, out DateTime result)
    {
        DateTime defaultDate = DateTime.MinValue;
        result = defaultDate;

        IFormatProvider culture = System.Globalization.CultureInfo.CurrentCulture;

        try
        {
            // NoCurrentDateDefault makes a time-only string keep DateTime's minimum date instead
            // of taking today's date.
            result = DateTime.Parse(text, culture, DateTimeStyles.NoCurrentDateDefault);
        }
        catch
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Works like CoerceToNumber, but text may also be read as a date, which is returned as an OLE
    /// Automation date serial through ToOADate. External 3D areas are rejected as well as 3D areas.
    /// </summary>
    internal static object CoerceToNumberOrDate(object value, Cell cell)
    {
        double number = double.NaN;

        if(value is Area3DPtg || value is ExternArea3DPtg)
            return Constants.FORMULAERROR.VALUE;

        if(value is CellReference)
        {
            CellReference reference = (CellReference)value;
            Cell referencedCell = reference.Sheet[reference.Row, reference.Column];
            // Text that converts as a number has already succeeded in TryParseNumericCell, so only
            // text that failed as a number is tried as a date here. Unlike in CoerceToNumber, a
            // stored error becomes VALUE.
            if(TryParseNumericCell(referencedCell, out number))
                return number;
            else if(referencedCell.cellKind == Constants.CellType.LABEL || referencedCell.cellKind == Constants.CellType.LABELSST)
            {
                DateTime date;

                if(TryParseDate(System.Convert.ToString(referencedCell.Value), out date))
                    return date.ToOADate();
            }
            return Constants.FORMULAERROR.VALUE;
        }
        else if(value is ArrayPtg)
        {
            Object[,] values = (Object[,])((ArrayPtg)value).GetValue();
            if(CellConversionHelper.IsNumber(values[0,0]))
				return System.Convert.ToDouble(values[0,0]);
            else if(values[0,0] is bool)
                return System.Convert.ToDouble(values[0,0]);
            else if(values[0,0] is String)
            {
                DateTime date;

                // For array-constant strings and plain strings, the date parse comes before the
                // number parse, so text that both parsers accept is returned as a date serial.
                // Referenced text cells are tried in the opposite order.
                if(TryParseDate(System.Convert.ToString(values[0,0]), out date))
                    return date.ToOADate();
                else
                {
                    try
                    {
                        System.Convert.ToDouble(values[0,0]);
                    }
                    catch
                    {
                        return Constants.FORMULAERROR.VALUE;
                    }

                    return System.Convert.ToDouble(values[0,0]);
                }
            }
            else
                return Constants.FORMULAERROR.VALUE;
        }
        else if(value is ValueRecord)
            value = ((ValueRecord)value).GetValue();

        // Plain values and unwrapped value records both reach this point, because references and
        // array constants have already returned above.
        object plainValue = value;

        // As in CoerceToNumber, an error value comes back as NaN.
        if(plainValue is Constants.FORMULAERROR)
            return double.NaN;

        else if(plainValue is string)
        {
            DateTime date;

            if(TryParseDate(System.Convert.ToString(plainValue), out date))
                return date.ToOADate();

            else
            {                
                try
                {
				    System.Convert.ToDouble(plainValue);
                }
                catch
                {
                    return Constants.FORMULAERROR.VALUE;
                }

			    return System.Convert.ToDouble(plainValue);
            }
		}
		else
		{
            try
            {
				System.Convert.ToDouble(plainValue);
            }
            catch
            {
                return Constants.FORMULAERROR.VALUE;
            }

			return System.Convert.ToDouble(plainValue);
		}
    }

    /// <summary>
    /// Resolves an operand to a number without parsing text. Text in a referenced cell becomes
    /// VALUE, yet a StringToken operand is returned as its string, so the result is not always a
    /// double or an error.
    /// </summary>
    private static object ResolveNumber(object value)
    {
        double number = double.NaN;

        if(value is CellReference)
        {
            CellReference reference = (CellReference)value;
            Cell referencedCell = reference.Sheet[reference.Row, reference.Column];
            // When the cell holds no number, BOOLERR cells and formula cells whose cached result
            // is not DOUBLE hand back their raw Value unchanged, for the caller to judge.
            if(TryGetNumber(referencedCell, out number))
                return number;
            else if(referencedCell.cellKind == Constants.CellType.BOOLERR || referencedCell.cellKind == Constants.CellType.FORMULA)
                return referencedCell.Value;
            else
                return Constants.FORMULAERROR.VALUE;
        }
        else if(value is Area3DPtg)
        {
            Area3DPtg area = (Area3DPtg)value;
            // Only a one-cell area is accepted. For example, an area whose first and last row and
            // column match resolves to that cell, while one spanning two rows returns VALUE.
            if(area.FirstRow != area.LastRow || area.FirstColumn != area.LastColumn)
                return Constants.FORMULAERROR.VALUE;

            if(TryGetNumber(area.Sheet[area.FirstRow, area.FirstColumn], out number))
                return number;
            else
                return Constants.FORMULAERROR.VALUE;
        }
        else if(value is ArrayPtg)
        {
			Object[,] values = (Object[,])((ArrayPtg)value).GetValue();
            // Unlike in CoerceToNumber, a boolean or text top-left element is rejected with VALUE.
            if(CellConversionHelper.IsNumber(values[0,0]))
				return System.Convert.ToDouble(values[0,0]);
            else
                return Constants.FORMULAERROR.VALUE;
        }
        else
        {
        	// gets value from expression or just value
			object plainValue = value;			
			       if(plainValue is ValueRecord)
			            plainValue = ((ValueRecord)plainValue).GetValue();

			if(plainValue is double)
			    return plainValue;

			if(plainValue is Constants.FORMULAERROR)
			    return plainValue;

			// The token types are checked on the original value, not on the unwrapped plainValue. A double or
			// error coming out of a ValueRecord is returned before these checks.
			if(value is IntValuePtg)
			    return System.Convert.ToDouble(((IntValuePtg)value).GetValue());

		    if(value is NumberToken2)
		        return System.Convert.ToDouble(((NumberToken2)value).GetValue());

			if(value is StringToken)
			    return ((StringToken)value).GetValue();

            return Constants.FORMULAERROR.VALUE;
		}
    }

    /// <summary>
    /// Returns the raw stored value of a referenced cell, or of the top-left cell of an area on its
    /// first sheet, or the plain value of a record or token with ints widened to double. Nothing is
    /// parsed here; conversion is left to TryConvertToDouble.
    /// </summary>
    private static object UnwrapNumber(object value)
    {
        if(value is CellReference)
        {
            CellReference reference = (CellReference)value;
            return reference.Sheet[reference.Row, reference.Column].Value;
        }
        else if(value is AreaReference)
        {
            AreaReference area = (AreaReference)value;
            return area.Sheets[0][area.FirstRow, area.FirstColumn].Value;
        }
        else
        {
        	// gets value from expression or just value
			object plainValue = value;			
			       if(plainValue is ValueRecord)
			            plainValue = ((ValueRecord)plainValue).GetValue();

            object unwrapped = plainValue;
            
            // For example, the int 3 becomes 3.0, while the string "3" is returned unchanged as
            // text.
            if(unwrapped is int)
                return (double)((int)unwrapped);
			else if(unwrapped is double)
                return unwrapped;
            else if(unwrapped is string)
                return unwrapped;
            else if(unwrapped is Constants.FORMULAERROR)
                return unwrapped;

			// Reached only when the unwrapped value is none of the four handled types. Anything
			// that is not a known token becomes VALUE.
			if(value is IntValuePtg)
			    return System.Convert.ToDouble(((IntValuePtg)value).GetValue());

		    if(value is NumberToken2)
		        return System.Convert.ToDouble(((NumberToken2)value).GetValue());

			if(value is StringToken)
			    return ((StringToken)value).GetValue();

            return Constants.FORMULAERROR.VALUE;
        }
    }

    /// <summary>
    /// Converts an operand to text. A referenced cell is tried as text first, then as a number
    /// formatted by double.ToString under the current culture, then as its raw boolean or error
    /// value. A formula cell is resolved again from its Value.
    /// </summary>
    private static object ToTextValue(object value)
    {
        string text = "";
        double number = double.NaN;
        
        if(value is string)
            return value;

        if(value is CellReference)
        {
            CellReference reference = (CellReference)value;
            Cell referencedCell = reference.Sheet[reference.Row, reference.Column];
            if(TryGetString(referencedCell, out text))
                return text;
            else if(TryGetNumber(referencedCell, out number))
                return number.ToString();
            else if(referencedCell.cellKind == Constants.CellType.BOOLERR)
                return referencedCell.Value;
            else if(referencedCell.cellKind == Constants.CellType.FORMULA)
            {
                // The formula cell's Value is passed back into this method as a plain value. This
                // branch is reached only when the cached result is neither STRING nor DOUBLE.
                return ToTextValue(referencedCell.Value);
            }
            else
                return Constants.FORMULAERROR.VALUE;
        }
        else if(value is AreaReference)
        {
            AreaReference area = (AreaReference)value;
            // An area uses the same order as a single reference, but only the top-left cell of its
            // first sheet is examined.
            Cell firstCell = area.Sheets[0][area.FirstRow, area.FirstColumn];
            if(TryGetString(firstCell, out text))
                return text;
            else if(TryGetNumber(firstCell, out number))
                return number.ToString();
            else if(firstCell.cellKind == Constants.CellType.BOOLERR)
                return firstCell.Value;
            else if(firstCell.cellKind == Constants.CellType.FORMULA)
            {
                return ToTextValue(firstCell.Value);
            }
            else
                return Constants.FORMULAERROR.VALUE;
        }
        else if(value is Area3DPtg || value is ExternArea3DPtg)
            return Constants.FORMULAERROR.VALUE;            
        else if (value is ArrayPtg)
		{
			Object[,] values = (Object[,])((ArrayPtg)value).GetValue();
			// An array constant whose top-left element is not text gives the empty string rather
			// than an error.
			if(values[0,0] is string)
			    return System.Convert.ToString(values[0,0]);
			else
			    return "";
		}
        else
        {
        	// gets value from expression or just value
			object plainValue = value;			
			       if(plainValue is ValueRecord)
			            plainValue = ((ValueRecord)plainValue).GetValue();

            if(plainValue is Constants.FORMULAERROR)
                return plainValue;

			if(value is StringToken)
			    return System.Convert.ToString(((StringToken)value).GetValue());

			else if(value is ValuePtgBase)
			    return System.Convert.ToString(value);
        }

    	// Any operand not matched above ends here as a NAME error rather than VALUE.
    	return Constants.FORMULAERROR.NAME;
    }

    /// <summary>
    /// Resolves an operand to text where possible and otherwise hands the operand back unchanged. A
    /// reference to a non-text cell returns the reference itself, not an error, so callers must
    /// check the type of the result; only 3D areas become VALUE.
    /// </summary>
    private static object ResolveText(object value)
    {
        string text = "";

        if(value is string)
            return value;
        else if(value is CellReference)
        {
            CellReference reference = (CellReference)value;
            if(TryGetString(reference.Sheet[reference.Row, reference.Column], out text))
                return text;
            else
                return value;
        }
        else if(value is AreaReference)
        {
            AreaReference area = (AreaReference)value;
            if(TryGetString(area.Sheets[0][area.FirstRow, area.FirstColumn], out text))
                return text;
            else
                return value;
        }
        else if(value is StringToken)
            return System.Convert.ToString(((StringToken)value).GetValue());
        else if(value is Area3DPtg || value is ExternArea3DPtg)
            return Constants.FORMULAERROR.VALUE;
        else
            return value;
    }
}
