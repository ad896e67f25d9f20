using System;
using System.Collections;
using System.Data;
using System.Globalization;
using Bytescout.Spreadsheet;
using Constants = Bytescout.Spreadsheet.Constants;

internal partial class FormulaFunctions {

    internal static object[] PopArguments(ushort b, Stack c, bool g)
    {
        // The ArrayList is preallocated to the count b. With b = 0 the result is an empty array
        // and the stack is left untouched. Popping more values than the stack holds throws
        // InvalidOperationException.
        ArrayList i = new ArrayList(b);
        for(int r = 0 ; r < b ; r ++)
            i.Add(c.Pop());

        if(g)
            i.Reverse();

        return i.ToArray();
    }

    public static object InvokeFunction(ushort b, Stack c, Cell g)
    {
        ArgumentSpec i = Entries[b];
            
        if(i.ArgType == null)
            throw new FuncNotSupportedException(String.Format(ErrorMessages.FunctionNotSupported, i.Name));
            
        // Only MinArgs values are popped, and they are not reversed, so the handler receives the
        // last operand first. This path suits functions with a fixed argument count.
        object[] r = PopArguments(i.MinArgs, c, false);
        return i.ArgType(r, g);            
    }

    public static object EvaluateFunctionCall(ushort b, ushort c, Stack g, Cell i)
    {
        switch(b)
        {                
		    case 255:        // macro-call
		        {
		            // Operands were pushed left to right, so popping gives them last first.
		            // Reversing restores written order. The count is c - 1 because the function
		            // name was pushed before the operands and sits below them on the stack.
		            object[] id = PopArguments((ushort)(c - 1), g, true);

					// Peek before Pop so that a non-string in the name slot throws without taking
					// anything off the stack.
					string s = g.Peek() as string;
					if(s == null)
						throw new SpreadsheetFormulaException();

					s = (string)g.Pop();

					// getting of function
					CellFunctionHandler x = null;
					// The handler table for the workbook's function kind is searched first, so a
					// name there overrides the same name in the primary handlers. The primary
					// table is consulted only when no kind-specific handler is found.
					if(SumFunctionRegistry.HandlerTablesByKind.ContainsKey(i.worksheet.parentWorkbook.addInFunctionsLocaleId))
					{
					    SortedList y = (SortedList)(SumFunctionRegistry.HandlerTablesByKind[i.worksheet.parentWorkbook.addInFunctionsLocaleId]);

					    if(y.ContainsKey(s))
					        x = (CellFunctionHandler)y[s];
					}

					if(x == null)
					{
					    if(SumFunctionRegistry.PrimaryHandlers.ContainsKey(s))
					        x = (CellFunctionHandler)SumFunctionRegistry.PrimaryHandlers[s];
					}

					// checking whether function exists
					if(x == null)
						throw new FuncNotSupportedException(String.Format(ErrorMessages.FunctionNotSupported, s));

					// and calling
					return x(id, i);
                }
		    default:
                {
					ArgumentSpec sup = Entries[b];

					if(sup.ArgType == null)
						throw new FuncNotSupportedException(String.Format(ErrorMessages.FunctionNotSupported, sup.Name));

					// Unlike InvokeFunction, the count comes from the caller (c) rather than
					// MinArgs, and the arguments are reversed into written order.
					object[] s = PopArguments(c, g, true);
					return sup.ArgType(s, i);
                }
        }
    }

    private static bool IsNumericCell(Cell b)
    {
        switch(b.cellKind)
        {
            case Constants.CellType.NUMBER:
            case Constants.CellType.RK:
                return true;
            default:
                break;
        }
        
        if(b.cellKind == Constants.CellType.FORMULA)
        {
			// A formula counts as numeric only when its cached result type is DOUBLE. Boolean,
			// string or error results are rejected.
			if(b.valueTypeCode == ((byte)Constants.ValueType.DOUBLE))
				return true;
        }

		return false;
    }

    internal static bool TryGetNumber(Cell b, out double c)
    {
        c = double.NaN;

        switch(b.cellKind)
        {
            case Constants.CellType.RK:
            case Constants.CellType.NUMBER:
                {
                    c = System.Convert.ToDouble(b.Value);
					return true;
                }
            case Constants.CellType.FORMULA:
                {
					if(b.valueTypeCode == ((byte)Constants.ValueType.DOUBLE))
					{
						c = System.Convert.ToDouble(b.FormulaResult);
						return true;
					}
                    else
                        break;
                }
        }

		return false;
    }

    internal static bool TryConvertToDouble(object b, out double c)
    {
        object g = UnwrapNumber(b);
        try 
        {
		    c = System.Convert.ToDouble(g);
		    return true;
        } catch
        {
            c = System.Double.NaN;
		    return false;
        }
    }

    private static bool TryParseNumericCell(Cell b, out double c)
    {
        c = double.NaN;

        switch(b.cellKind)
        {
            case Constants.CellType.NUMBER:
            case Constants.CellType.RK:
                {
                    c = System.Convert.ToDouble(b.Value);
					return true;
                }
            // Text cells are accepted when their content parses as a number, for example "12.5"
            // gives 12.5. Otherwise the method returns false with NaN and does not throw.
            case Constants.CellType.LABELSST:
            case Constants.CellType.LABEL:
                {
                    try
                    {
                        c = System.Convert.ToDouble(b.Value);
                        return true;
                    }
                    catch
                    {
                        return false;
                    }
                }
            case Constants.CellType.BOOLERR:
                {
                    // BOOLERR holds either a truth value or an error code. Only the truth value
                    // converts, TRUE to 1 and FALSE to 0.
                    if(b.Value is bool)
                    {
                        c = System.Convert.ToDouble(b.Value);
					    return true;
                    }

                    break;
                }
            case Constants.CellType.FORMULA:
                {
                    if(b.valueTypeCode == ((byte)Constants.ValueType.DOUBLE))
					{
						c = System.Convert.ToDouble(b.FormulaResult);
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

    private static bool TryGetBoolean(Cell b, out bool c)
    {
        // The out value is preset to true, but callers must rely only on the return value, because
        // on failure c stays true.
        c = true;

        switch(b.cellKind)            
        {
            case Constants.CellType.RK:
            case Constants.CellType.NUMBER:
                {
                    // Any nonzero number is TRUE, so -0.5 gives true and only 0.0 gives false.
                    if(System.Convert.ToDouble(b.Value) == 0.0)
                        c = false;
                    else
                        c = true;

					return true;
                }
            case Constants.CellType.BOOLERR:
                {
                    if(b.Value is bool)
                    {
                        c = System.Convert.ToBoolean(b.Value);
                        return true;
                    }

                    break;
                }
            case Constants.CellType.FORMULA:
                {
					if(b.valueTypeCode == ((byte)Constants.ValueType.BOOLERR))
					{
						c = System.Convert.ToBoolean(b.FormulaResult);
						return true;
					}
                    else if(b.valueTypeCode == ((byte)Constants.ValueType.DOUBLE))
                    {
                        if(System.Convert.ToDouble(b.FormulaResult) == 0.0)
                            c = false;
                        else
                            c = true;

                        return true;
                    }
                    else
                        break;
                }
        }

		return false;
    }

    private static bool TryGetString(Cell b, out string c)
    {
        // Blank cells count as the empty string and succeed. Numeric cells fail here, so callers
        // that need text from numbers must try TryGetNumber next.
        c = "";

        switch(b.cellKind)            
        {
            case Constants.CellType.LABELSST:
            case Constants.CellType.LABEL:
                {
                    c = System.Convert.ToString(b.Value);
					return true;
                }
            case Constants.CellType.BLANK:
                c = "";
                return true;
            case Constants.CellType.FORMULA:
                {
					if(b.valueTypeCode == ((byte)Constants.ValueType.STRING))
					{
						c = System.Convert.ToString(b.FormulaResult);
						return true;
					}
                    else
                        break;
                }
        }

		return false;
    }

    private static bool TryGetError(Cell b, out Constants.FORMULAERROR c)
    {
        c = default(Constants.FORMULAERROR);

        switch(b.cellKind)            
        {
            case Constants.CellType.BOOLERR:
                {
                    if(b.Value is Constants.FORMULAERROR)
                    {
                        c = (Constants.FORMULAERROR)b.Value;
					    return true;
					}                            

					break;
                }
            case Constants.CellType.FORMULA:
                {
					if(b.valueTypeCode == ((byte)Constants.ValueType.FORMULAERROR))
					{
						c = (Constants.FORMULAERROR)b.FormulaResult;
						return true;
					}
                    
                    break;
                }
        }

		return false;
    }

    internal static object CoerceToNumber(object b, Cell c)
    {
        double i = double.NaN;

        // A 3-D area cannot be reduced to a single number here, so it yields #VALUE!.
        if(b is Area3DPtg)
            return Constants.FORMULAERROR.VALUE;

        if(b is CellReference)
        {
            CellReference r = (CellReference)b;
            Constants.FORMULAERROR e;
            // The cell is tried as a number first. An error stored in the cell is passed through
            // unchanged, and anything else becomes #VALUE!.
            if(TryParseNumericCell(r.Sheet[r.Row, r.Column], out i))
                return i;
            else if(TryGetError(r.Sheet[r.Row, r.Column], out e))
                return e;
            else            
                return Constants.FORMULAERROR.VALUE;
        }
        else if(b is ArrayPtg)
		{
			// An array constant contributes only its top-left element [0,0].
			Object[,] s = (Object[,])((ArrayPtg)b).GetValue();
            if(CellConversionHelper.IsNumber(s[0,0]))
				return System.Convert.ToDouble(s[0,0]);
            else if(s[0,0] is bool)
                return System.Convert.ToDouble(s[0,0]);
            else if(s[0,0] is String)
            {
                try
                {
                    // This trial conversion only tests whether the text parses. A failure is
                    // mapped to #VALUE! instead of letting the exception escape.
                    System.Convert.ToDouble(s[0,0]);
                }
                catch
                {
                    return Constants.FORMULAERROR.VALUE;
                }

                return System.Convert.ToDouble(s[0,0]);
            }
            else
                return Constants.FORMULAERROR.VALUE;
        }
		else
		{
            if(b is ValueRecord)
                b = ((ValueRecord)b).GetValue();

            object x = b;

            // An error value at this point becomes NaN, not an error code.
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

    internal static bool TryParseDate(string b, out DateTime c)
    {
        DateTime g = DateTime.MinValue;
        c = g;

        IFormatProvider i = System.Globalization.CultureInfo.CurrentCulture;

        try
        {
            // Parsing uses the current culture, so the same text can parse differently on
            // different machines. NoCurrentDateDefault makes a time-only string fall on 0001-01-01
            // rather than today.
            c = DateTime.Parse(b, i, DateTimeStyles.NoCurrentDateDefault);
        }
        catch
        {
            return false;
        }

        return true;
    }

    internal static object CoerceToNumberOrDate(object b, Cell c)
    {
        double r = double.NaN;

        if(b is Area3DPtg || b is ExternArea3DPtg)
            return Constants.FORMULAERROR.VALUE;

        if(b is CellReference)
        {
            CellReference s = (CellReference)b;
            Cell x = s.Sheet[s.Row, s.Column];
            // Number parsing is tried before date parsing, so numeric text never goes through the
            // date parser. Text cells that fail both checks give #VALUE!.
            if(TryParseNumericCell(x, out r))
                return r;
            else if(x.cellKind == Constants.CellType.LABEL || x.cellKind == Constants.CellType.LABELSST)
            {
                DateTime i;

                if(TryParseDate(System.Convert.ToString(x.Value), out i))
                    return i.ToOADate();
            }
            return Constants.FORMULAERROR.VALUE;
        }
        else if(b is ArrayPtg)
        {
            Object[,] y = (Object[,])((ArrayPtg)b).GetValue();
            if(CellConversionHelper.IsNumber(y[0,0]))
				return System.Convert.ToDouble(y[0,0]);
            else if(y[0,0] is bool)
                return System.Convert.ToDouble(y[0,0]);
            else if(y[0,0] is String)
            {
                DateTime i;

                // A date reading takes priority over a plain number: text accepted by both is
                // returned as the OLE Automation date serial.
                if(TryParseDate(System.Convert.ToString(y[0,0]), out i))
                    return i.ToOADate();
                else
                {
                    try
                    {
                        System.Convert.ToDouble(y[0,0]);
                    }
                    catch
                    {
                        return Constants.FORMULAERROR.VALUE;
                    }

                    return System.Convert.ToDouble(y[0,0]);
                }
            }
            else
                return Constants.FORMULAERROR.VALUE;
        }
        else if(b is ValueRecord)
            b = ((ValueRecord)b).GetValue();

        object g = b;

        if(g is Constants.FORMULAERROR)
            return double.NaN;

        else if(g is string)
        {
            DateTime i;

            if(TryParseDate(System.Convert.ToString(g), out i))
                return i.ToOADate();

            else
            {                
                try
                {
				    System.Convert.ToDouble(g);
                }
                catch
                {
                    return Constants.FORMULAERROR.VALUE;
                }

			    return System.Convert.ToDouble(g);
            }
		}
		else
		{
            try
            {
				System.Convert.ToDouble(g);
            }
            catch
            {
                return Constants.FORMULAERROR.VALUE;
            }

			return System.Convert.ToDouble(g);
		}
    }

    private static object ResolveNumber(object b)
    {
        double r = double.NaN;

        if(b is CellReference)
        {
            CellReference s = (CellReference)b;
            Cell c = s.Sheet[s.Row, s.Column];
            if(TryGetNumber(c, out r))
                return r;
            else if(c.cellKind == Constants.CellType.BOOLERR || c.cellKind == Constants.CellType.FORMULA)
                return c.Value;
            else
                return Constants.FORMULAERROR.VALUE;
        }
        else if(b is Area3DPtg)
        {
            Area3DPtg i = (Area3DPtg)b;
            if(i.FirstRow != i.LastRow || i.FirstColumn != i.LastColumn)
                return Constants.FORMULAERROR.VALUE;

            // Only the first cell of the area is read.
            if(TryGetNumber(i.Sheet[i.FirstRow, i.FirstColumn], out r))
                return r;
            else
                return Constants.FORMULAERROR.VALUE;
        }
        else if(b is ArrayPtg)
        {
			Object[,] x = (Object[,])((ArrayPtg)b).GetValue();
            if(CellConversionHelper.IsNumber(x[0,0]))
				return System.Convert.ToDouble(x[0,0]);
            else
                return Constants.FORMULAERROR.VALUE;
        }
        else
        {
        	// gets value from expression or just value
			object y = b;			
			       if(y is ValueRecord)
			            y = ((ValueRecord)y).GetValue();

			if(y is double)
			    return y;

			if(y is Constants.FORMULAERROR)
			    return y;

			// The token types are checked on the original b, not on the unwrapped y. A double or
			// error coming out of a ValueRecord is returned before these checks.
			if(b is IntValuePtg)
			    return System.Convert.ToDouble(((IntValuePtg)b).GetValue());

		    if(b is NumberToken2)
		        return System.Convert.ToDouble(((NumberToken2)b).GetValue());

			if(b is StringToken)
			    return ((StringToken)b).GetValue();

            return Constants.FORMULAERROR.VALUE;
		}
    }

    private static object UnwrapNumber(object b)
    {
        if(b is CellReference)
        {
            CellReference r = (CellReference)b;
            return r.Sheet[r.Row, r.Column].Value;
        }
        else if(b is AreaReference)
        {
            AreaReference s = (AreaReference)b;
            // Only the first sheet and the top-left cell of the area are used.
            return s.Sheets[0][s.FirstRow, s.FirstColumn].Value;
        }
        else
        {
        	// gets value from expression or just value
			object y = b;			
			       if(y is ValueRecord)
			            y = ((ValueRecord)y).GetValue();

            object i = y;
            
            // An int is widened to double so that callers always receive a double for whole
            // numbers.
            if(i is int)
                return (double)((int)i);
			else if(i is double)
                return i;
            else if(i is string)
                return i;
            else if(i is Constants.FORMULAERROR)
                return i;

			if(b is IntValuePtg)
			    return System.Convert.ToDouble(((IntValuePtg)b).GetValue());

		    if(b is NumberToken2)
		        return System.Convert.ToDouble(((NumberToken2)b).GetValue());

			if(b is StringToken)
			    return ((StringToken)b).GetValue();

            return Constants.FORMULAERROR.VALUE;
        }
    }

    private static object ToTextValue(object b)
    {
        string i = "";
        double c = double.NaN;
        
        if(b is string)
            return b;

        if(b is CellReference)
        {
            CellReference r = (CellReference)b;
            Cell s = r.Sheet[r.Row, r.Column];
            // Conversion order is text, then number via double.ToString (current culture), then
            // the raw boolean or error value, then a recursive call on the formula's value.
            if(TryGetString(s, out i))
                return i;
            else if(TryGetNumber(s, out c))
                return c.ToString();
            else if(s.cellKind == Constants.CellType.BOOLERR)
                return s.Value;
            else if(s.cellKind == Constants.CellType.FORMULA)
            {
                return ToTextValue(s.Value);
            }
            else
                return Constants.FORMULAERROR.VALUE;
        }
        else if(b is AreaReference)
        {
            AreaReference x = (AreaReference)b;
            Cell y = x.Sheets[0][x.FirstRow, x.FirstColumn];
            if(TryGetString(y, out i))
                return i;
            else if(TryGetNumber(y, out c))
                return c.ToString();
            else if(y.cellKind == Constants.CellType.BOOLERR)
                return y.Value;
            else if(y.cellKind == Constants.CellType.FORMULA)
            {
                return ToTextValue(y.Value);
            }
            else
                return Constants.FORMULAERROR.VALUE;
        }
        else if(b is Area3DPtg || b is ExternArea3DPtg)
            return Constants.FORMULAERROR.VALUE;            
        else if (b is ArrayPtg)
		{
			Object[,] g = (Object[,])((ArrayPtg)b).GetValue();
			// Non-string array elements become the empty string, not an error.
			if(g[0,0] is string)
			    return System.Convert.ToString(g[0,0]);
			else
			    return "";
		}
        else
        {
        	// gets value from expression or just value
			object s = b;			
			       if(s is ValueRecord)
			            s = ((ValueRecord)s).GetValue();

            if(s is Constants.FORMULAERROR)
                return s;

			if(b is StringToken)
			    return System.Convert.ToString(((StringToken)b).GetValue());

			else if(b is ValuePtgBase)
			    return System.Convert.ToString(b);
        }

    	// Objects matching no branch end here as #NAME?.
    	return Constants.FORMULAERROR.NAME;
    }

    private static object ResolveText(object b)
    {
        string i = "";

        if(b is string)
            return b;
        else if(b is CellReference)
        {
            CellReference r = (CellReference)b;
            if(TryGetString(r.Sheet[r.Row, r.Column], out i))
                return i;
            else
                return b;
        }
        else if(b is AreaReference)
        {
            AreaReference s = (AreaReference)b;
            if(TryGetString(s.Sheets[0][s.FirstRow, s.FirstColumn], out i))
                return i;
            else
                return b;
        }
        else if(b is StringToken)
            return System.Convert.ToString(((StringToken)b).GetValue());
        else if(b is Area3DPtg || b is ExternArea3DPtg)
            return Constants.FORMULAERROR.VALUE;
        else
            return b;
    }
}
