internal partial class FormulaParser
{
    /// <summary>
    /// Turns formula text into a postfix token list with a shunting-yard scan. Each character
    /// either extends the operand text in buffer or ends it: the operand is parsed and emitted, and
    /// operators, parentheses and function tokens wait on the operators stack. argumentCounts holds
    /// one counter per open function call. The method can change the workbook: an unknown function
    /// name adds a defined name or an add-in name record before its token is emitted. A failed
    /// parse, unterminated quote or brace, or wrong fixed argument count throws
    /// SpreadsheetFormulaException.
    /// </summary>
    public static TokenList ParseTokens(string formula, Bytescout.Spreadsheet.Workbook workbook)
    {
        // Only the first character of the locale's list separator is used, so a multi-character
        // separator is matched by its first character alone.
        char separator = workbook.Locale.TextInfo.ListSeparator[0];
        // The locale separator is appended to the fixed ArgumentSeparators so the break test below
        // treats it like any operator character.
        char[] separators = new char[ArgumentSeparators.Length + 1];
        ArgumentSeparators.CopyTo(separators, 0);
        separators[ArgumentSeparators.Length] = separator;
        // These three flags decide what a separator means when no operand text is pending: a union
        // operator, or an argument break right after a function call or grouping parenthesis.
        bool separatorPending = false;
        bool afterFunctionCall = false;
        bool afterGroupingParenthesis = false;
        // Starts true so a '+' or '-' at the very start of the formula becomes a unary operator.
        bool lastWasOperator = true;
        OperatorStack operators = new OperatorStack();
        TokenList tokens = new TokenList();
        // One byte per open function call, so a count above 255 wraps around.
        ByteStack argumentCounts = new ByteStack();
        // Set when a function call opens and cleared when its first argument's first character or
        // token is counted, so the first argument is counted exactly once.
        bool expectingFirstArgument = false;
        System.Text.StringBuilder buffer = new System.Text.StringBuilder();
        // The loop index is also moved inside the body by multi-character constructs (arrays,
        // error literals, two-character operators, brackets and quotes), so position can already
        // be past a construct when the break test runs.
        for (int position = 0; position < formula.Length; position++)
        {
            switch (formula[position])
            {
                // An array constant must begin a fresh operand and have at least one character
                // after the brace. Its text between the braces, without them, is parsed as one
                // ArrayValue; for example "{1,2}" gives the text "1,2".
                case '{':
                    if (buffer.Length > 0 || position + 1 >= formula.Length)
                        throw new Bytescout.Spreadsheet.SpreadsheetFormulaException(StringTable3.GetString("", 61141));
                    position++;
                    while (formula[position] != '}')
                    {
                        buffer.Append(formula[position]);
                        position++;
                        if (position >= formula.Length)
                            throw new Bytescout.Spreadsheet.SpreadsheetFormulaException(StringTable3.GetString("", 61141));
                    }
                    // Leaves position on the character after '}', which the break test below
                    // handles in this same iteration.
                    position++;
                    tokens.Add(new ArrayValue(ParseArrayConstant(buffer.ToString(), workbook)));
                    // An array that opens a function's argument list counts as that call's first
                    // argument.
                    if (expectingFirstArgument && argumentCounts.Count > 0)
                    {
                        byte argumentCount = argumentCounts.Pop();
                        argumentCount++;
                        argumentCounts.Push(argumentCount);
                        expectingFirstArgument = false;
                    }
                    buffer.Remove(0, buffer.Length);
                    break;
                // Error literals are matched against each known error text below DefaultErrorCode,
                // and the first exact match is copied into buffer. If nothing matches, nothing is
                // consumed here and '#' is treated as an ordinary character further down.
                case '#':
                    if (position + 1 >= formula.Length)
                        throw new Bytescout.Spreadsheet.SpreadsheetFormulaException(StringTable3.GetString("", 61141));
                    for (byte errorIndex = 0; errorIndex < FormulaErrorConverter.DefaultErrorCode; errorIndex++)
                    {
                        string errorText = FormulaErrorConverter.IndexToText(errorIndex);
                        if (position + errorText.Length <= formula.Length)
                        {
                            string candidate = formula.Substring(position, errorText.Length);
                            if (candidate == errorText)
                            {
                                // One particular error text gets a longer look-ahead. If the next
                                // errorText.Length + 1 characters equal a second table string, a
                                // replacement text goes into buffer and all of it is skipped. For
                                // a four-character error text, that checks five more characters
                                // and skips nine.
                                if (candidate == StringTable3.GetString("", 60154))
                                {
                                    // The length guard ensures that Substring has errorText.Length
                                    // + 1 characters available after the first match.
                                    if (formula.Length > position + 2 * errorText.Length && formula.Substring(position + errorText.Length, errorText.Length + 1) == StringTable3.GetString("", 59646))
                                    {
                                        buffer.Append(StringTable3.GetString("", 58465));
                                        position += 2 * errorText.Length + 1;
                                    }
                                    else
                                    {
                                        buffer.Append(errorText);
                                        position += errorText.Length;
                                    }
                                }
                                else
                                {
                                    buffer.Append(errorText);
                                    position += errorText.Length;
                                }
                                // Stops at the first matching error text, so the order of the
                                // error indices decides which text wins when one is a prefix of
                                // another.
                                break;
                            }
                        }
                    }
                    break;
            }
            // A character ends the current operand in three cases: it is in the separator set; it
            // is '[' ; or it is ':' right after an absolute or multi-sheet range token while
            // buffer lacks a certain text. Any other character is gathered into buffer in the else
            // branch below.
            if (position < formula.Length && (ContainsChar(formula[position], separators) || (formula[position] == ':' && tokens != null && tokens.Count > 0 && (tokens[tokens.Count - 1] is AbsoluteRangeReference || tokens[tokens.Count - 1] is MultiSheetRange) && buffer.ToString().IndexOf(StringTable3.GetString("", 61819)) < 0) || formula[position] == '['))
            {
                // Stays null for a separator used as an argument break and for '[' , so those
                // reach only the operand flush below.
                TokenBase pendingOperator = null;
                switch (formula[position])
                {
                    case '+':
                        // '+' is binary after operand text, right after ')', or when the previous
                        // break was not an operator; otherwise it is unary. For example, "2+3"
                        // gives AddOperator, and a leading "+3" gives UnaryPlusOperator.
                        if (buffer.Length > 0 || (position > 0 && formula[position - 1] == ')') || !lastWasOperator) pendingOperator = new AddOperator(); else pendingOperator = new UnaryPlusOperator();
                        break;
                    case '-':
                        // Also treats '-' as binary after ") " (a closing parenthesis and one
                        // space). This matters because lastWasOperator is set true after ')' as
                        // well, so a minus in "(1) -2" would otherwise come out unary.
                        if (buffer.Length > 0 || (position > 1 && (formula[position - 1] == ')' || (formula[position - 1] == ' ' && formula[position - 2] == ')'))) || !lastWasOperator) pendingOperator = new SubtractOperator(); else pendingOperator = new UnaryMinusOperator();
                        break;
                    case '*':
                        pendingOperator = new MultiplyOperator();
                        break;
                    case '/':
                        pendingOperator = new DivideOperator();
                        break;
                    case '^':
                        pendingOperator = new PowerOperator();
                        break;
                    case '&':
                        pendingOperator = new ConcatToken();
                        break;
                    case '=':
                        pendingOperator = new LooseEqualOperator();
                        break;
                    case '<':
                        // '<' reads the next character to form a two-character operator and then
                        // consumes it with position++.
                        switch (formula[position + 1])
                        {
                            case '=':
                                pendingOperator = new GreaterOrEqualOperator();
                                position++;
                                break;
                            case '>':
                                pendingOperator = new NotEqualOperator();
                                position++;
                                break;
                            default:
                                pendingOperator = new GreaterThanOperator();
                                break;
                        }
                        break;
                    case '>':
                        // '>' likewise consumes a following '=' as part of one operator.
                        if (formula[position + 1] == '=')
                        {
                            pendingOperator = new LessOrEqualOperator();
                            position++;
                        }
                        else pendingOperator = new LessThanOperator();
                        break;
                    case '%':
                        pendingOperator = new PercentToken();
                        break;
                    // The tokens for '(' and ')' are told apart below by their Kind, not by their
                    // class.
                    case '(':
                        pendingOperator = new ConstantZeroOperator();
                        break;
                    case ')':
                        pendingOperator = new ConstantOneOperator();
                        break;
                    case ':':
                        pendingOperator = new RangeUnionToken();
                        break;
                    default:
                        // A separator with no pending operand is either a union operator or an
                        // argument break; with a pending operand it ends an argument.
                        if (formula[position] == separator)
                        {
                            if (buffer.Length == 0)
                            {
                                if (!separatorPending && !afterFunctionCall && !afterGroupingParenthesis) pendingOperator = new UnionListToken();
                                else
                                {
                                    // Emits every operator above the innermost open parenthesis so
                                    // the finished argument's postfix code is complete before the
                                    // next argument starts.
                                    if (operators.Contains(TokenKind2.OpenParenthesis))
                                        while (operators.Peek().Kind != TokenKind2.OpenParenthesis) tokens.Add(operators.Pop());
                                    // Two separators in a row mean an empty argument, so an
                                    // IntegerToken of zero fills its place.
                                    if (formula[position - 1] == separator) tokens.Add(new IntegerToken((short)0));
                                    separatorPending = false;
                                    afterFunctionCall = false;
                                    afterGroupingParenthesis = false;
                                    // An argument break adds one to the innermost call's argument
                                    // count.
                                    if (argumentCounts.Count > 0)
                                    {
                                        byte argumentCount = argumentCounts.Pop();
                                        argumentCount++;
                                        argumentCounts.Push(argumentCount);
                                    }
                                }
                            }
                            else if (operators.Count == 0)
                            {
                                FormulaToken parsedOperand;
                                if (TryParseOperand(buffer.ToString(), workbook, out parsedOperand)) tokens.Add(parsedOperand);
                                else throw new Bytescout.Spreadsheet.SpreadsheetFormulaException(StringTable3.GetString("", 62530));
                                buffer.Remove(0, buffer.Length);
                            }
                            else
                            {
                                // If an open parenthesis is already on top, this loop does not run
                                // and buffer is left for the operand flush below. For "F(1,2)":
                                // '1' sets the count to 1, the ',' raises it to 2 here, and ')'
                                // then finds 2 waiting.
                                while (operators.Peek().Kind != TokenKind2.OpenParenthesis)
                                {
                                    // The pending operand is emitted before the first operator
                                    // pops, which keeps operands ahead of their operators in
                                    // postfix order.
                                    if (buffer.Length > 0)
                                    {
                                        FormulaToken nestedOperand;
                                        if (TryParseOperand(buffer.ToString(), workbook, out nestedOperand)) tokens.Add(nestedOperand);
                                        else throw new Bytescout.Spreadsheet.SpreadsheetFormulaException(StringTable3.GetString("", 62530));
                                        buffer.Remove(0, buffer.Length);
                                    }
                                    tokens.Add(operators.Pop());
                                }
                                if (argumentCounts.Count > 0)
                                {
                                    byte argumentCount = argumentCounts.Pop();
                                    argumentCount++;
                                    argumentCounts.Push(argumentCount);
                                }
                                else if (expectingFirstArgument)
                                    throw new Bytescout.Spreadsheet.SpreadsheetFormulaException(StringTable3.GetString("", 61141));
                            }
                        }
                        else if (formula[position] == '[')
                        {
                            // '[' after a known table name starts a structured reference. The
                            // bracket text is scanned to its matching ']' by nesting depth and
                            // emitted with the name as one StringPair.
                            if (workbook.Tables != null && workbook.Tables.Count > 0)
                            {
                                int tableIndex = -1;
                                string tableName = buffer.ToString();
                                for (int index = 0; index < workbook.Tables.Count; index++)
                                {
                                    if (tableName == workbook.Tables[index].Name)
                                    {
                                        tableIndex = index;
                                        break;
                                    }
                                }
                                if (tableIndex > -1)
                                {
                                    int depth = 1;
                                    int length = 1;
                                    // Depth counting handles nested brackets. For "[x]", length
                                    // goes from 1 to 3, and the substring is the whole "[x]" with
                                    // its closing bracket.
                                    while (depth > 0 && position + length < formula.Length)
                                    {
                                        switch (formula[position + length])
                                        {
                                            case '[':
                                                depth++;
                                                break;
                                            case ']':
                                                depth--;
                                                break;
                                        }
                                        length++;
                                    }
                                    // Without a matching ']' , nothing is emitted and buffer is
                                    // kept. The same happens when no table name matches.
                                    if (depth == 0)
                                    {
                                        tokens.Add(new StringPair(buffer.ToString(), formula.Substring(position, length)));
                                        buffer.Remove(0, buffer.Length);
                                        // Leaves position on the closing ']' so the loop increment
                                        // moves past it.
                                        position += length - 1;
                                    }
                                }
                            }
                            else if (workbook.ExternSheets != null && workbook.ExternSheets.EntryCount > 0 && workbook.SupBooks != null && buffer.Length == 0)
                            {
                                int offset = 1;
                                string indexText = "";
                                while (position + offset < formula.Length && formula[position + offset] != ']')
                                {
                                    indexText += formula[position + offset].ToString();
                                    offset++;
                                }
                                ushort sheetIndex;
                                // Only a value that parses as an unsigned 16-bit number is
                                // rewritten into buffer between two table strings. For
                                // "[2]Sheet1!A1" the index text is "2", position moves to ']' ,
                                // and scanning continues with 'S'.
                                if (ushort.TryParse(indexText, out sheetIndex))
                                {
                                    buffer.Append(string.Concat(StringTable3.GetString("", 57442), indexText, StringTable3.GetString("", 60680)));
                                    position += offset;
                                    // continue skips the operand flush and the lastWasOperator
                                    // update, so the rewritten text stays in buffer and joins the
                                    // characters that follow.
                                    continue;
                                }
                            }
                            else
                            {
                                // When neither tables nor the external-sheet form apply, '[' is
                                // kept as literal operand text.
                                buffer.Append(formula[position]);
                                continue;
                            }
                        }
                        break;
                }
                // Pending operand text is flushed here. If the current character is '(' , the text
                // is a function name; otherwise it is an ordinary operand.
                if (buffer.Length > 0)
                {
                    if (pendingOperator != null && pendingOperator.Kind == TokenKind2.OpenParenthesis)
                    {
                        // The name is upper-cased before lookup, both for the built-in table and
                        // for the add-in and defined-name paths below.
                        string functionName = buffer.ToString().ToUpper();
                        int functionIndex = IndexOfFunctionName(functionName);
                        if (functionIndex > -1)
                        {
                            // Functions with a fixed number of arguments go on the stack as
                            // UInt16Token, and their count is checked at ')' . Variable-arity
                            // functions use ReferenceFlagToken, which receives the count as Flags.
                            if (FormulaFunctions.Functions[functionIndex].MinArgs == FormulaFunctions.Functions[functionIndex].MaxArgs) operators.Push(new UInt16Token((ushort)functionIndex));
                            else
                            {
                                operators.Push(new ReferenceFlagToken((ushort)functionIndex));
                            }
                            // Starts this call's counter at zero; the first argument raises it
                            // through expectingFirstArgument.
                            argumentCounts.Push(0);
                            expectingFirstArgument = true;
                        }
                        else
                        {
                            // A name not in the built-in table is looked up first in the
                            // workbook's function group and then in the global add-in list.
                            bool isAddIn = false;
                            if (FunctionLibrary.FunctionGroups.ContainsKey(workbook.FunctionGroupKey))
                            {
                                System.Collections.SortedList group = (System.Collections.SortedList)FunctionLibrary.FunctionGroups[workbook.FunctionGroupKey];
                                isAddIn = group.ContainsKey(functionName);
                            }
                            if (!isAddIn) isAddIn = FunctionLibrary.AddInFunctionNames.ContainsKey(functionName);
                            if (isAddIn)
                            {
                                // The first add-in used creates one add-in supporting-book record
                                // and an external-sheet entry pointing at it. AddInSupBookIndex
                                // stores that entry's index for reuse by later add-in names.
                                if (workbook.AddInSupBookIndex == -1)
                                {
                                    SupBookRecord supBook = new SupBookRecord(NameKind.AddIn);
                                    supBook.AddNameRecord(new DefinedNameRecord(functionName));
                                    workbook.SupBooks.Add(supBook);
                                    if (workbook.ExternSheets == null) workbook.ExternSheets = new ExternSheetTable();
                                    workbook.ExternSheets.AddEntry((ushort)(workbook.SupBooks.Count - 1), 65534, 65534);
                                    workbook.AddInSupBookIndex = workbook.ExternSheets.EntryCount - 1;
                                    // Name indexes in SpanToken are 1-based; the first add-in name
                                    // is therefore index 1.
                                    tokens.Add(new SpanToken((ushort)workbook.AddInSupBookIndex, 1));
                                }
                                else
                                {
                                    SupBookRecord supBook = workbook.SupBooks[workbook.ExternSheets.GetFirstValue((ushort)workbook.AddInSupBookIndex)];
                                    int nameIndex = -1;
                                    for (int index = 0; index < supBook.NameRecords.Count; index++)
                                    {
                                        if (supBook.NameRecords[index].Name == functionName)
                                        {
                                            // Stored as index + 1 to keep the 1-based numbering of
                                            // add-in names.
                                            nameIndex = index + 1;
                                            break;
                                        }
                                    }
                                    if (nameIndex == -1)
                                    {
                                        supBook.AddNameRecord(new DefinedNameRecord(functionName));
                                        // After the add, Count equals the new record's 1-based
                                        // index.
                                        nameIndex = supBook.NameRecords.Count;
                                    }
                                    tokens.Add(new SpanToken((ushort)workbook.AddInSupBookIndex, (ushort)nameIndex));
                                }
                            }
                            else
                            {
                                // A name that is neither built-in nor an add-in becomes a workbook
                                // defined name, created on first use. NameToken2 carries its
                                // 1-based position in workbook.Names.
                                int definedNameIndex = workbook.Names.IndexOf(functionName);
                                if (definedNameIndex == -1)
                                {
                                    workbook.Names.Add(new Bytescout.Spreadsheet.DefinedName(functionName, workbook));
                                    definedNameIndex = workbook.Names.Count - 1;
                                }
                                tokens.Add(new NameToken2((ushort)(definedNameIndex + 1)));
                            }
                            // The call then uses the generic function index 255. The name token
                            // just emitted counts as an argument, so the counter starts at 1:
                            // "MYFN(a,b)" ends with Flags 3.
                            operators.Push(new ReferenceFlagToken((ushort)255));
                            argumentCounts.Push(1);
                            expectingFirstArgument = true;
                        }
                    }
                    else
                    {
                        FormulaToken operandToken;
                        // TryParseOperand decides what the text is, such as a number, string,
                        // reference or name. Text it rejects throws.
                        if (TryParseOperand(buffer.ToString(), workbook, out operandToken)) tokens.Add(operandToken);
                        else throw new Bytescout.Spreadsheet.SpreadsheetFormulaException(StringTable3.GetString("", 62530));
                        // Counts this operand as the first argument when a call has just opened
                        // and no character of the argument was counted yet.
                        if (expectingFirstArgument && argumentCounts.Count > 0)
                        {
                            byte argumentCount = argumentCounts.Pop();
                            argumentCount++;
                            argumentCounts.Push(argumentCount);
                            expectingFirstArgument = false;
                        }
                    }
                    buffer.Remove(0, buffer.Length);
                }
                if (pendingOperator != null)
                {
                    // An opening parenthesis always goes onto the stack and waits for its ')' .
                    if (pendingOperator.Kind == TokenKind2.OpenParenthesis)
                    {
                        operators.Push(pendingOperator);
                        // The check looks at the parenthesis token just pushed, since Peek returns
                        // it.
                        if (!(operators.Peek() is ShortValueToken)) afterGroupingParenthesis = true;
                    }
                    else if (pendingOperator.Kind == TokenKind2.CloseParenthesis)
                    {
                        // A separator right before ')' marks a trailing empty argument, which gets
                        // a zero IntegerToken.
                        if (formula[position - 1] == separator)
                        {
                            tokens.Add(new IntegerToken((short)0));
                        }
                        while (operators.Peek().Kind != TokenKind2.OpenParenthesis) tokens.Add(operators.Pop());
                        // Discards the matching open parenthesis; parentheses never reach the
                        // output.
                        operators.Pop();
                        if (operators.Count > 0 && operators.Peek() is ShortValueToken)
                        {
                            // A fixed-arity function needs exactly MinArgs arguments. With MinArgs
                            // 1, "F(A1)" passes and "F(A1,B1)" throws. The counter is popped in
                            // the comparison, whether it matches or not.
                            if (operators.Peek() is UInt16Token)
                            {
                                UInt16Token functionToken = operators.Pop() as UInt16Token;
                                if (FormulaFunctions.Functions[functionToken.WordValue].MinArgs == argumentCounts.Pop())
                                {
                                    tokens.Add(functionToken);
                                    expectingFirstArgument = false;
                                }
                                else throw new Bytescout.Spreadsheet.SpreadsheetFormulaException(StringTable3.GetString("", 58598));
                            }
                            else
                            {
                                ReferenceFlagToken functionToken = operators.Pop() as ReferenceFlagToken;
                                // A variable-arity call stores its counted arguments in Flags
                                // before it is emitted after its arguments.
                                functionToken.Flags = argumentCounts.Pop();
                                tokens.Add(functionToken);
                            }
                            // Marks that a separator directly after the call is an argument break,
                            // not a union operator.
                            if (position < formula.Length - 1 && formula[position + 1] == separator) afterFunctionCall = true;
                        }
                        else tokens.Add(new EmptyArgumentToken());
                    }
                    else
                    {
                        while (operators.Count > 0 && ((operators.Peek() is OperatorToken && pendingOperator.paramCount <= operators.Peek().paramCount) || (operators.Peek() is UnaryOperatorToken && pendingOperator.paramCount < operators.Peek().paramCount)) && pendingOperator.Kind != TokenKind2.OpenParenthesis) tokens.Add(operators.Pop());
                        // The loop just above uses paramCount as the ranking. It pops binary
                        // operators of equal or higher rank, which makes them left-associative,
                        // and unary ones only of strictly higher rank. "1-2-3" therefore becomes 1
                        // 2 - 3 -.
                        operators.Push(pendingOperator);
                    }
                }
                // Every break character except a space sets lastWasOperator, ')' included. That is
                // why '+' and '-' check for ')' separately.
                if (formula[position] != ' ') lastWasOperator = true;
            }
            else if (position < formula.Length)
            {
                // Quoted text is copied through to its closing quote, so separators inside quotes
                // do not break the operand. An unterminated quote throws.
                buffer.Append(formula[position]);
                switch (formula[position])
                {
                    case '\'':
                        do
                        {
                            position++;
                            if (position >= formula.Length)
                                throw new Bytescout.Spreadsheet.SpreadsheetFormulaException(StringTable3.GetString("", 61141));
                            buffer.Append(formula[position]);
                        } while (formula[position] != '\'');
                        break;
                    case '"':
                        do
                        {
                            position++;
                            if (position >= formula.Length)
                                throw new Bytescout.Spreadsheet.SpreadsheetFormulaException(StringTable3.GetString("", 61141));
                            buffer.Append(formula[position]);
                        } while (formula[position] != '"');
                        break;
                }
                // The first character of a call's first argument raises the counter, which makes
                // counts equal separators plus one.
                if (expectingFirstArgument && argumentCounts.Count > 0)
                {
                    byte argumentCount = argumentCounts.Pop();
                    argumentCount++;
                    argumentCounts.Push(argumentCount);
                    expectingFirstArgument = false;
                }
                lastWasOperator = false;
            }
        }
        // Text left at the end of the formula is the last operand and must parse.
        if (buffer.Length > 0)
        {
            FormulaToken lastOperand;
            if (TryParseOperand(buffer.ToString(), workbook, out lastOperand)) tokens.Add(lastOperand);
            else throw new Bytescout.Spreadsheet.SpreadsheetFormulaException(StringTable3.GetString("", 62530));
        }
        while (operators.Count > 0) tokens.Add(operators.Pop());
        // Area and array tokens take their value form only when they are the final token, which is
        // the whole formula's result. In any other position they take their reference or array
        // form.
        for (int index = 0; index < tokens.Count; index++)
        {
            if (tokens[index] is AbsoluteRangeReference)
            {
                if (index == tokens.Count - 1) tokens[index].TokenType = TokenKind2.AreaValue; else tokens[index].TokenType = TokenKind2.AreaReference;
            }
            if (tokens[index] is ArrayValue)
            {
                if (index == tokens.Count - 1) tokens[index].TokenType = TokenKind2.ArrayValue; else tokens[index].TokenType = TokenKind2.ArrayArray;
            }
        }
        return tokens;
    }

    /// <summary>
    /// Compiles formula text to bytes with the same shunting-yard scan as ParseTokens, with some
    /// differences. Array constant data is serialized apart from the tokens, function names are
    /// looked up as typed, and '[' and empty arguments get no special handling. The result is a
    /// two-byte length, then each postfix token's bytes, then the array data.
    /// </summary>
    public static byte[] CompileFormula(string formula, Bytescout.Spreadsheet.Workbook workbook)
    {
        // The separator set is built as in ParseTokens: the fixed operator characters plus the
        // locale's first list-separator character.
        char separator = workbook.Locale.TextInfo.ListSeparator[0];
        char[] separators = new char[ArgumentSeparators.Length + 1];
        ArgumentSeparators.CopyTo(separators, 0);
        separators[ArgumentSeparators.Length] = separator;
        bool separatorPending = false;
        bool afterFunctionCall = false;
        bool afterGroupingParenthesis = false;
        OperatorStack operators = new OperatorStack();
        TokenList tokens = new TokenList();
        ByteList formulaBytes = new ByteList();
        // Collects the data of every array constant in the order met; it is appended after the
        // token bytes at the end.
        ByteList arrayBytes = new ByteList();
        // Holds one byte-sized argument counter per open function call, so counts above 255 wrap.
        ByteStack argumentCounts = new ByteStack();
        bool expectingFirstArgument = false;
        System.Text.StringBuilder buffer = new System.Text.StringBuilder();
        for (int position = 0; position < formula.Length; position++)
        {
            switch (formula[position])
            {
                // The brace text is serialized straight into arrayBytes. The ArrayValue token
                // added here carries no data and only marks the array's place in the token stream.
                case '{':
                    if (buffer.Length > 0 || position + 1 >= formula.Length)
                        throw new Bytescout.Spreadsheet.SpreadsheetFormulaException(StringTable3.GetString("", 62414));
                    position++;
                    while (formula[position] != '}')
                    {
                        buffer.Append(formula[position]);
                        position++;
                        if (position >= formula.Length)
                            throw new Bytescout.Spreadsheet.SpreadsheetFormulaException(StringTable3.GetString("", 62414));
                    }
                    position++;
                    arrayBytes.AddRange(SerializeArray(buffer.ToString(), workbook));
                    tokens.Add(new ArrayValue());
                    // An array opening a function's argument list counts as its first argument.
                    if (expectingFirstArgument && argumentCounts.Count > 0)
                    {
                        byte argumentCount = argumentCounts.Pop();
                        argumentCount++;
                        argumentCounts.Push(argumentCount);
                        expectingFirstArgument = false;
                    }
                    buffer.Remove(0, buffer.Length);
                    break;
                // Error literals are matched and copied into buffer as in ParseTokens, using this
                // method's own string-table entries for the special look-ahead case.
                case '#':
                    if (position + 1 >= formula.Length)
                        throw new Bytescout.Spreadsheet.SpreadsheetFormulaException(StringTable3.GetString("", 62414));
                    for (byte errorIndex = 0; errorIndex < FormulaErrorConverter.DefaultErrorCode; errorIndex++)
                    {
                        string errorText = FormulaErrorConverter.IndexToText(errorIndex);
                        if (position + errorText.Length <= formula.Length)
                        {
                            string candidate = formula.Substring(position, errorText.Length);
                            if (candidate == errorText)
                            {
                                if (candidate == StringTable3.GetString("", 61578))
                                {
                                    if (formula.Length > position + 2 * errorText.Length && formula.Substring(position + errorText.Length, errorText.Length + 1) == StringTable3.GetString("", 61248))
                                    {
                                        buffer.Append(StringTable3.GetString("", 57454));
                                        position += 2 * errorText.Length + 1;
                                    }
                                    else
                                    {
                                        buffer.Append(errorText);
                                        position += errorText.Length;
                                    }
                                }
                                else
                                {
                                    buffer.Append(errorText);
                                    position += errorText.Length;
                                }
                                break;
                            }
                        }
                    }
                    break;
            }
            // This break test has no '[' case, so brackets reach buffer as ordinary characters.
            if (position < formula.Length && (ContainsChar(formula[position], separators) || (formula[position] == ':' && tokens != null && tokens.Count > 0 && (tokens[tokens.Count - 1] is AbsoluteRangeReference || tokens[tokens.Count - 1] is MultiSheetRange) && buffer.ToString().IndexOf(StringTable3.GetString("", 61506)) < 0)))
            {
                TokenBase pendingOperator = null;
                switch (formula[position])
                {
                    case '+':
                        // With no lastWasOperator flag here, '+' and '-' are binary only after
                        // operand text or directly after ')' ; anywhere else they are unary.
                        if (buffer.Length > 0 || (position > 0 && formula[position - 1] == ')')) pendingOperator = new AddOperator(); else pendingOperator = new UnaryPlusOperator();
                        break;
                    case '-':
                        if (buffer.Length > 0 || (position > 0 && formula[position - 1] == ')')) pendingOperator = new SubtractOperator(); else pendingOperator = new UnaryMinusOperator();
                        break;
                    case '*':
                        pendingOperator = new MultiplyOperator();
                        break;
                    case '/':
                        pendingOperator = new DivideOperator();
                        break;
                    case '^':
                        pendingOperator = new PowerOperator();
                        break;
                    case '&':
                        pendingOperator = new ConcatToken();
                        break;
                    case '=':
                        pendingOperator = new LooseEqualOperator();
                        break;
                    case '<':
                        switch (formula[position + 1])
                        {
                            case '=':
                                pendingOperator = new GreaterOrEqualOperator();
                                position++;
                                break;
                            case '>':
                                pendingOperator = new NotEqualOperator();
                                position++;
                                break;
                            default:
                                pendingOperator = new GreaterThanOperator();
                                break;
                        }
                        break;
                    case '>':
                        if (formula[position + 1] == '=')
                        {
                            pendingOperator = new LessOrEqualOperator();
                            position++;
                        }
                        else pendingOperator = new LessThanOperator();
                        break;
                    case '%':
                        pendingOperator = new PercentToken();
                        break;
                    case '(':
                        pendingOperator = new ConstantZeroOperator();
                        break;
                    case ')':
                        pendingOperator = new ConstantOneOperator();
                        break;
                    case ':':
                        pendingOperator = new RangeUnionToken();
                        break;
                    default:
                        // The separator is handled as in ParseTokens, except that no zero
                        // placeholder is emitted for consecutive separators.
                        if (formula[position] == separator)
                        {
                            if (buffer.Length == 0)
                            {
                                if (!separatorPending && !afterFunctionCall && !afterGroupingParenthesis) pendingOperator = new UnionListToken();
                                else
                                {
                                    // Emits the operators inside the current parenthesis before
                                    // the argument count goes up.
                                    if (operators.Contains(TokenKind2.OpenParenthesis))
                                        while (operators.Peek().Kind != TokenKind2.OpenParenthesis) tokens.Add(operators.Pop());
                                    separatorPending = false;
                                    afterFunctionCall = false;
                                    afterGroupingParenthesis = false;
                                    if (argumentCounts.Count > 0)
                                    {
                                        byte argumentCount = argumentCounts.Pop();
                                        argumentCount++;
                                        argumentCounts.Push(argumentCount);
                                    }
                                }
                            }
                            else if (operators.Count == 0)
                            {
                                FormulaToken parsedOperand;
                                if (TryParseOperand(buffer.ToString(), workbook, out parsedOperand)) tokens.Add(parsedOperand);
                                else throw new Bytescout.Spreadsheet.SpreadsheetFormulaException(StringTable3.GetString("", 59973));
                                buffer.Remove(0, buffer.Length);
                            }
                            else
                            {
                                // If an open parenthesis is already on top, the pending operand is
                                // left for the flush below, and the counter still goes up here.
                                while (operators.Peek().Kind != TokenKind2.OpenParenthesis)
                                {
                                    if (buffer.Length > 0)
                                    {
                                        FormulaToken nestedOperand;
                                        if (TryParseOperand(buffer.ToString(), workbook, out nestedOperand)) tokens.Add(nestedOperand);
                                        else throw new Bytescout.Spreadsheet.SpreadsheetFormulaException(StringTable3.GetString("", 59973));
                                        buffer.Remove(0, buffer.Length);
                                    }
                                    tokens.Add(operators.Pop());
                                }
                                if (argumentCounts.Count > 0)
                                {
                                    byte argumentCount = argumentCounts.Pop();
                                    argumentCount++;
                                    argumentCounts.Push(argumentCount);
                                }
                                else if (expectingFirstArgument)
                                    throw new Bytescout.Spreadsheet.SpreadsheetFormulaException(StringTable3.GetString("", 62414));
                            }
                        }
                        break;
                }
                if (buffer.Length > 0)
                {
                    if (pendingOperator != null && pendingOperator.Kind == TokenKind2.OpenParenthesis)
                    {
                        // No case conversion is applied here, so the lookups receive the name
                        // exactly as written in the formula.
                        string functionName = buffer.ToString();
                        int functionIndex = IndexOfFunctionName(functionName);
                        if (functionIndex > -1)
                        {
                            // Fixed-arity functions are checked against MinArgs at ')' ;
                            // variable-arity ones store their count in Flags.
                            if (FormulaFunctions.Functions[functionIndex].MinArgs == FormulaFunctions.Functions[functionIndex].MaxArgs) operators.Push(new UInt16Token((ushort)functionIndex));
                            else
                            {
                                operators.Push(new ReferenceFlagToken((ushort)functionIndex));
                            }
                            argumentCounts.Push(0);
                            expectingFirstArgument = true;
                        }
                        else
                        {
                            bool isAddIn = false;
                            if (FunctionLibrary.FunctionGroups.ContainsKey(workbook.FunctionGroupKey))
                            {
                                System.Collections.SortedList group = (System.Collections.SortedList)FunctionLibrary.FunctionGroups[workbook.FunctionGroupKey];
                                isAddIn = group.ContainsKey(functionName);
                            }
                            if (!isAddIn) isAddIn = FunctionLibrary.AddInFunctionNames.ContainsKey(functionName);
                            if (isAddIn)
                            {
                                // The first add-in creates the shared add-in supporting book and
                                // external-sheet entry; later add-ins reuse AddInSupBookIndex.
                                if (workbook.AddInSupBookIndex == -1)
                                {
                                    SupBookRecord supBook = new SupBookRecord(NameKind.AddIn);
                                    supBook.AddNameRecord(new DefinedNameRecord(functionName));
                                    workbook.SupBooks.Add(supBook);
                                    if (workbook.ExternSheets == null) workbook.ExternSheets = new ExternSheetTable();
                                    workbook.ExternSheets.AddEntry((ushort)(workbook.SupBooks.Count - 1), 65534, 65534);
                                    workbook.AddInSupBookIndex = workbook.ExternSheets.EntryCount - 1;
                                    tokens.Add(new SpanToken((ushort)workbook.AddInSupBookIndex, 1));
                                }
                                else
                                {
                                    SupBookRecord supBook = workbook.SupBooks[workbook.ExternSheets.GetFirstValue((ushort)workbook.AddInSupBookIndex)];
                                    int nameIndex = -1;
                                    for (int index = 0; index < supBook.NameRecords.Count; index++)
                                    {
                                        if (supBook.NameRecords[index].Name == functionName)
                                        {
                                            // Add-in name indexes are 1-based, so the match at
                                            // position 0 yields 1.
                                            nameIndex = index + 1;
                                            break;
                                        }
                                    }
                                    if (nameIndex == -1)
                                    {
                                        // buffer still holds functionName here, so the stored
                                        // record name matches the one searched above.
                                        supBook.AddNameRecord(new DefinedNameRecord(buffer.ToString()));
                                        nameIndex = supBook.NameRecords.Count;
                                    }
                                    tokens.Add(new SpanToken((ushort)workbook.AddInSupBookIndex, (ushort)nameIndex));
                                }
                            }
                            else
                            {
                                // Unknown non-add-in names become workbook defined names,
                                // referenced by their 1-based position.
                                int definedNameIndex = workbook.Names.IndexOf(functionName);
                                if (definedNameIndex == -1)
                                {
                                    workbook.Names.Add(new Bytescout.Spreadsheet.DefinedName(functionName, workbook));
                                    definedNameIndex = workbook.Names.Count - 1;
                                }
                                tokens.Add(new NameToken2((ushort)(definedNameIndex + 1)));
                            }
                            // Generic index 255 with the counter starting at 1, because the
                            // preceding name token counts as an argument.
                            operators.Push(new ReferenceFlagToken((ushort)255));
                            argumentCounts.Push(1);
                            expectingFirstArgument = true;
                        }
                    }
                    else
                    {
                        FormulaToken operandToken;
                        // Operand text that TryParseOperand rejects throws.
                        if (TryParseOperand(buffer.ToString(), workbook, out operandToken)) tokens.Add(operandToken);
                        else throw new Bytescout.Spreadsheet.SpreadsheetFormulaException(StringTable3.GetString("", 59973));
                        if (expectingFirstArgument && argumentCounts.Count > 0)
                        {
                            byte argumentCount = argumentCounts.Pop();
                            argumentCount++;
                            argumentCounts.Push(argumentCount);
                            expectingFirstArgument = false;
                        }
                    }
                    buffer.Remove(0, buffer.Length);
                }
                if (pendingOperator != null)
                {
                    // Opening parentheses go onto the stack; the flag is set according to the
                    // parenthesis token itself.
                    if (pendingOperator.Kind == TokenKind2.OpenParenthesis)
                    {
                        operators.Push(pendingOperator);
                        if (!(operators.Peek() is ShortValueToken)) afterGroupingParenthesis = true;
                    }
                    else if (pendingOperator.Kind == TokenKind2.CloseParenthesis)
                    {
                        while (operators.Peek().Kind != TokenKind2.OpenParenthesis) tokens.Add(operators.Pop());
                        // Discards the matched open parenthesis after its inner operators are
                        // emitted. A ')' right after a separator adds no zero token here.
                        operators.Pop();
                        if (operators.Count > 0 && operators.Peek() is ShortValueToken)
                        {
                            if (operators.Peek() is UInt16Token)
                            {
                                UInt16Token functionToken = operators.Pop() as UInt16Token;
                                // Throws when the number of arguments differs from the fixed-arity
                                // function's MinArgs; the counter is popped either way.
                                if (FormulaFunctions.Functions[functionToken.WordValue].MinArgs == argumentCounts.Pop())
                                {
                                    tokens.Add(functionToken);
                                    expectingFirstArgument = false;
                                }
                                else throw new Bytescout.Spreadsheet.SpreadsheetFormulaException(StringTable3.GetString("", 58761));
                            }
                            else
                            {
                                ReferenceFlagToken functionToken = operators.Pop() as ReferenceFlagToken;
                                functionToken.Flags = argumentCounts.Pop();
                                tokens.Add(functionToken);
                            }
                            // A separator right after a call is then read as an argument break.
                            if (position < formula.Length - 1 && formula[position + 1] == separator) afterFunctionCall = true;
                        }
                        else tokens.Add(new EmptyArgumentToken());
                    }
                    else
                    {
                        while (operators.Count > 0 && ((operators.Peek() is OperatorToken && pendingOperator.paramCount <= operators.Peek().paramCount) || (operators.Peek() is UnaryOperatorToken && pendingOperator.paramCount < operators.Peek().paramCount)) && pendingOperator.Kind != TokenKind2.OpenParenthesis) tokens.Add(operators.Pop());
                        // The loop above pops operators of higher rank, or equal rank for binary
                        // ones, before this operator is stacked.
                        operators.Push(pendingOperator);
                    }
                }
            }
            else if (position < formula.Length)
            {
                // Quoted text is copied whole so its separators stay inside one operand; an
                // unterminated quote throws.
                buffer.Append(formula[position]);
                switch (formula[position])
                {
                    case '\'':
                        do
                        {
                            position++;
                            if (position >= formula.Length)
                                throw new Bytescout.Spreadsheet.SpreadsheetFormulaException(StringTable3.GetString("", 62414));
                            buffer.Append(formula[position]);
                        } while (formula[position] != '\'');
                        break;
                    case '"':
                        do
                        {
                            position++;
                            if (position >= formula.Length)
                                throw new Bytescout.Spreadsheet.SpreadsheetFormulaException(StringTable3.GetString("", 62414));
                            buffer.Append(formula[position]);
                        } while (formula[position] != '"');
                        break;
                }
                // Counts the first character of a call's first argument.
                if (expectingFirstArgument && argumentCounts.Count > 0)
                {
                    byte argumentCount = argumentCounts.Pop();
                    argumentCount++;
                    argumentCounts.Push(argumentCount);
                    expectingFirstArgument = false;
                }
            }
        }
        // Trailing operand text is parsed last and must be valid.
        if (buffer.Length > 0)
        {
            FormulaToken lastOperand;
            if (TryParseOperand(buffer.ToString(), workbook, out lastOperand)) tokens.Add(lastOperand);
            else throw new Bytescout.Spreadsheet.SpreadsheetFormulaException(StringTable3.GetString("", 59973));
        }
        while (operators.Count > 0) tokens.Add(operators.Pop());
        // Area and array tokens take their value form only when they are the final token, as in
        // ParseTokens.
        for (int index = 0; index < tokens.Count; index++)
        {
            if (tokens[index] is AbsoluteRangeReference)
            {
                if (index == tokens.Count - 1) tokens[index].TokenType = TokenKind2.AreaValue; else tokens[index].TokenType = TokenKind2.AreaReference;
            }
            if (tokens[index] is ArrayValue)
            {
                if (index == tokens.Count - 1) tokens[index].TokenType = TokenKind2.ArrayValue; else tokens[index].TokenType = TokenKind2.ArrayArray;
            }
        }
        // Token bytes are written in postfix order, and the ArrayValue placeholders' data comes
        // later from arrayBytes.
        for (int index = 0; index < tokens.Count; index++) formulaBytes.AppendList(tokens[index].ToByteList());
        byte[] lengthBytes = new byte[2];
        // The length prefix counts only the token bytes, not the array data appended after. For 7
        // token bytes, BitConverter gives 07 00 on a little-endian machine.
        System.BitConverter.GetBytes((ushort)formulaBytes.Count).CopyTo(lengthBytes, 0);
        formulaBytes.InsertRange(0, lengthBytes);
        // Array data follows the token stream in the same order as the ArrayValue tokens that
        // refer to it.
        formulaBytes.AppendList(arrayBytes);
        return formulaBytes.ToArray();
    }
}
