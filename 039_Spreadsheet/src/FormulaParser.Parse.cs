/*
 * Turns a formula string into a list of tokens and then into a byte image. Parse scans the text
 * one character at a time. Operand text builds up in a buffer, and operators wait on a stack.
 * Operands go straight into the output list, and operators move to it when precedence or brackets
 * require. A second stack holds one argument counter for each open function call. Array constants,
 * quoted text and error literals are consumed as whole units. SerializeTokens then writes each
 * token's bytes after a 16-bit length, followed by the data of any array constants.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;

using Bytescout.Spreadsheet;

internal partial class FormulaParser {
    /// <summary>
    /// The workbook supplies the locale list separator and the function group. It also receives
    /// side effects: new defined names, and a supporting-book entry plus an external sheet entry
    /// the first time an add-in function is named.
    /// </summary>
    public static TokenList Parse(string formula, Workbook workbook) {
        // Only the first character of the locale separator counts, so a multi-character separator
        // is matched by its first character alone.
        char listSeparator = workbook.Locale.TextInfo.ListSeparator[0];
        char[] delim = new char[ArgumentSeparators.Length + 1];
        ArgumentSeparators.CopyTo(delim, 0);
        delim[ArgumentSeparators.Length] = listSeparator;

        // These three flags decide whether a list separator with an empty buffer starts a new
        // argument or becomes a union operator. In the shown code, only operatorReferenced and
        // sumOperatorExpected are ever set to true.
        bool necessaryValue = false;
        bool sumOperatorExpected = false;
        bool operatorReferenced = false;
        // Holds pending operators, the opening-bracket tokens, and the function tokens pushed just
        // below each bracket.
        OperatorStack theOperands = new OperatorStack();
        // Despite its name, this list receives tokens in output order: operands as they are read,
        // and operators as they are popped.
        TokenList infixNotationList = new TokenList();
        ByteList version5Names = new ByteList();
        ByteList version8Names = new ByteList();
        // Holds one argument count for each open function call. The innermost call is on top, and
        // its count is popped when the matching closing bracket arrives.
        ByteStack formulaFmla = new ByteStack();
        // When true, the current call has not yet counted its first argument. The next operand
        // that starts bumps the counter once and clears this flag, so an empty call keeps its
        // count of zero.
        bool length = false;
        StringBuilder str = new StringBuilder();

        for (int index = 0; index < formula.Length; index++) {
            switch (formula[index]) {
                // An array constant must begin a fresh operand and cannot be the last character.
                // Everything up to the closing brace becomes one ArrayValue token.
                case '{':
                    if (str.Length > 0 || index + 1 >= formula.Length)
                        throw new SpreadsheetFormulaException(StringTable3.GetString("", 63303));
                    index++;

                    // Reaching the end of the text before a closing brace throws, so an
                    // unterminated constant never reads past the string.
                    while (formula[index] != '}') {
                        str.Append(formula[index]);
                        index++;

                        if (index >= formula.Length)
                            throw new SpreadsheetFormulaException(StringTable3.GetString("", 63303));
                    }
                    // This moves past the closing brace. The character after it is still handled
                    // by the delimiter logic later in this same iteration, so it is not skipped.
                    index++;

                    // The serialized array data goes into a side list. The output list gets only a
                    // placeholder token.
                    version8Names.AddRange(SerializeArray(str.ToString(), workbook));
                    infixNotationList.Add(new ArrayValue());

                    // An array constant as the first operand inside a call counts as that call's
                    // first argument.
                    if (length && formulaFmla.Count > 0) {
                        byte index3 = formulaFmla.Pop();
                        index3++;
                        formulaFmla.Push(index3);
                        length = false;
                    }
                    str.Remove(0, str.Length);
                    break;
                // Tries each error code index from zero up to the default code and takes the first
                // error text that matches at this position. The matched text goes into the operand
                // buffer, and the index moves past it. If nothing matches, the '#' is later
                // appended as a plain character.
                case '#':
                    if (index + 1 >= formula.Length)
                        throw new SpreadsheetFormulaException(StringTable3.GetString("", 63303));

                    for (byte index5 = (byte)0; index5 < FormulaErrorConverter.DefaultErrorCode; index5++) {
                        string errorText = FormulaErrorConverter.IndexToText(index5);
                        if (index + errorText.Length <= formula.Length) {
                            string candidate = formula.Substring(index, errorText.Length);
                            if (candidate == errorText) {
                                if (candidate == "#N/A") {
                                    if (formula.Length > (index + 2 * errorText.Length) && formula.Substring(index + errorText.Length, errorText.Length + 1) == "(") {
                                        str.Append("NA()");
                                        index += 2 * errorText.Length + 1;
                                    } else {
                                        str.Append(errorText);
                                        index += errorText.Length;
                                    }
                                } else {
                                    str.Append(errorText);
                                    index += errorText.Length;
                                }
                                break;
                            }
                        }
                    }
                    break;
            }

            // A character starts an operator when it is one of the delimiters. A colon also
            // counts, but only right after a range or multi-sheet range token, and only while the
            // buffer holds no sheet qualifier '!'.
            if (index < formula.Length && (ContainsChar(formula[index], delim) || (formula[index] == ':' && infixNotationList != null && infixNotationList.TokenCount > 0 && (infixNotationList[(infixNotationList.TokenCount - 1)] is AbsoluteRangeReference || infixNotationList[(infixNotationList.TokenCount - 1)] is MultiSheetRange) && str.ToString().IndexOf("!") < 0))) {
                TokenBase argumentOperator = null;

                switch (formula[index]) {
                    // A plus or minus is binary when an operand is buffered or the previous
                    // character is a closing bracket. Otherwise it is unary. For example, "A1-B1"
                    // yields subtraction, while "-A1" or "(-2)" yields unary minus.
                    case '+':
                        if (str.Length > 0 || (index > 0 && formula[index - 1] == ')'))
                            argumentOperator = new AddOperator();
                        else
                            argumentOperator = new UnaryPlusOperator();
                        break;
                    case '-':
                        if (str.Length > 0 || (index > 0 && formula[index - 1] == ')'))
                            argumentOperator = new SubtractOperator();
                        else
                            argumentOperator = new UnaryMinusOperator();
                        break;
                    case '*':
                        argumentOperator = new MultiplyOperator();
                        break;
                    case '/':
                        argumentOperator = new DivideOperator();
                        break;
                    case '^':
                        argumentOperator = new PowerOperator();
                        break;
                    case '&':
                        argumentOperator = new ConcatToken();
                        break;
                    case '=':
                        argumentOperator = new LooseEqualOperator();
                        break;
                    case '<':
                        switch (formula[index + 1]) {
                            case '=':
                                argumentOperator = new GreaterOrEqualOperator();
                                index++;
                                break;
                            case '>':
                                argumentOperator = new NotEqualOperator();
                                index++;
                                break;
                            default:
                                argumentOperator = new GreaterThanOperator();
                                break;
                        }
                        break;
                    case '>':
                        if (formula[index + 1] == '=') {
                            argumentOperator = new LessOrEqualOperator();
                            index++;
                        } else
                            argumentOperator = new LessThanOperator();
                        break;
                    case '%':
                        argumentOperator = new PercentToken();
                        break;
                    // The token made for an opening bracket acts as the bracket marker on the
                    // stack. The token for a closing bracket is the one that unwinds to it.
                    case '(':
                        argumentOperator = new ConstantZeroOperator();
                        break;
                    case ')':
                        argumentOperator = new ConstantOneOperator();
                        break;
                    // A range colon becomes a binary operator token and follows the same
                    // precedence handling as arithmetic.
                    case ':':
                        argumentOperator = new RangeUnionToken();
                        break;
                    default:
                        // A list separator either ends an argument, or becomes a union operator
                        // when nothing marks it as an argument boundary.
                        if (formula[index] == listSeparator) {
                            if (str.Length == 0) {
                                // With an empty buffer and a pending boundary flag, such as just
                                // after "f(x)" inside an outer call, operators back to the bracket
                                // are flushed and the call's counter grows by one.
                                if (necessaryValue || operatorReferenced || sumOperatorExpected)
                                {
                                    if (theOperands.Contains(TokenKind2.argumentsListOperator))
                                        while (theOperands.Peek().Kind != TokenKind2.argumentsListOperator)
                                            infixNotationList.Add(theOperands.Pop());

                                    necessaryValue = false;
                                    operatorReferenced = false;
                                    sumOperatorExpected = false;

                                    if (formulaFmla.Count > 0)
                                    {
                                        byte index2 = formulaFmla.Pop();
                                        index2++;
                                        formulaFmla.Push(index2);
                                    }
                                }
                                else
                                    argumentOperator = new UnionListToken();
                            } else if (theOperands.Count == 0) {
                                // With no operators pending at all, the buffered text is parsed as
                                // a plain operand. The separator itself produces no token.
                                FormulaToken infix;
                                if (TryParseOperand(str.ToString(), workbook, out infix))
                                    infixNotationList.Add(infix);
                                else
                                    throw new SpreadsheetFormulaException(StringTable3.GetString("", 59075));
                                str.Remove(0, str.Length);
                            } else {
                                // Inside a bracket, the buffered operand is emitted before the
                                // first popped operator, so it comes ahead of the operators that
                                // apply to it. The loop stops at the bracket and leaves it on the
                                // stack.
                                while (theOperands.Peek().Kind != TokenKind2.argumentsListOperator) {
                                    if (str.Length > 0) {
                                        FormulaToken infix;
                                        if (TryParseOperand(str.ToString(), workbook, out infix))
                                            infixNotationList.Add(infix);
                                        else
                                            throw new SpreadsheetFormulaException(StringTable3.GetString("", 59075));
                                        str.Remove(0, str.Length);
                                    }
                                    infixNotationList.Add(theOperands.Pop());
                                }

                                // Each separator inside a call adds one argument. If the first
                                // argument is still marked pending but no counter exists, the
                                // formula is rejected.
                                if (formulaFmla.Count > 0) {
                                    byte index2 = formulaFmla.Pop();
                                    index2++;
                                    formulaFmla.Push(index2);
                                } else if (length)
                                    throw new SpreadsheetFormulaException(StringTable3.GetString("", 63303));
                            }
                        }
                        break;
                }

                // Buffered text goes out before the current operator is handled. If an opening
                // bracket follows it, the text is a function name rather than an operand.
                if (str.Length > 0) {
                    if (argumentOperator != null && argumentOperator.Kind == TokenKind2.argumentsListOperator) {
                        string functionName = str.ToString();
                        // A built-in function is found by name. If its minimum and maximum
                        // argument counts are equal, it gets a token for a fixed count. Otherwise
                        // it gets a token whose flags later hold the actual count.
                        int index2 = IndexOfFunctionName(functionName);
                        if (index2 > -1) {
                            if (FormulaFunctions.Functions[index2].MinArguments == FormulaFunctions.Functions[index2].MaxArguments)
                                theOperands.Push(new UInt16Token((ushort)index2));
                            else {
                                theOperands.Push(new ReferenceFlagToken((ushort)index2));
                            }

                            // The counter starts at zero, and the first operand that follows
                            // raises it to one.
                            formulaFmla.Push(0);
                            length = true;
                        } else {
                            // A name that is not built in is looked up in the workbook's function
                            // group first, then among the add-in functions.
                            bool isFound = false;
                            if (FunctionLibrary.FunctionGroups.ContainsKey(workbook.FunctionGroupKey)) {
                                SortedList names = (SortedList)FunctionLibrary.FunctionGroups[workbook.FunctionGroupKey];
                                isFound = names.ContainsKey(functionName);
                            }

                            if (!isFound)
                                isFound = FunctionLibrary.AddInFunctions.ContainsKey(functionName);

                            if (isFound) {
                                // The first add-in use registers a supporting book of the add-in
                                // kind holding this name. It creates the external sheet table if
                                // needed and adds an entry with both sheet values set to 65534.
                                // That entry's index is stored in the workbook and reused later.
                                if (workbook.AddInSupBookIndex == -1) {
                                    SupBookRecord bookSheetNames = new SupBookRecord(NameKind.AddIn);
                                    bookSheetNames.AddNameRecord(new DefinedNameRecord(functionName));
                                    workbook.SupBooks.Add(bookSheetNames);

                                    if (workbook.ExternSheets == null)
                                        workbook.ExternSheets = new ExternSheetTable();

                                    workbook.ExternSheets.AddEntry((ushort)(workbook.SupBooks.ItemCount - 1), 65534, 65534);
                                    workbook.AddInSupBookIndex = (int)(workbook.ExternSheets.EntryCount - 1);

                                    infixNotationList.Add(new SpanToken((ushort)workbook.AddInSupBookIndex, 1));
                                } else {
                                    // Later add-in uses find the supporting book through the
                                    // stored external entry. The name is looked up there with a
                                    // one-based position, and it is appended if absent, so each
                                    // name is stored once.
                                    SupBookRecord bookSheetNames = workbook.SupBooks[workbook.ExternSheets.GetFirstValue((ushort)workbook.AddInSupBookIndex)];
                                    int index3 = -1;

                                    for (int index4 = 0; index4 < bookSheetNames.NameRecords.ItemCount; index4++)
                                        if (bookSheetNames.NameRecords[index4].Name == functionName) {
                                            index3 = index4 + 1;
                                            break;
                                        }

                                    if (index3 == -1) {
                                        bookSheetNames.AddNameRecord(new DefinedNameRecord(str.ToString()));
                                        index3 = bookSheetNames.NameRecords.ItemCount;
                                    }

                                    infixNotationList.Add(new SpanToken((ushort)workbook.AddInSupBookIndex, (ushort)index3));
                                }
                            } else {
                                // Any other unknown function name becomes a workbook defined name,
                                // created on first use. The name token holds its one-based index.
                                int name = workbook.Names.IndexOf(functionName);

                                if (name == -1) {
                                    workbook.Names.Add(new DefinedName(functionName, workbook));
                                    name = workbook.Names.Count - 1;
                                }

                                infixNotationList.Add(new NameToken2((ushort)(name + 1)));
                            }
                            // Non-built-in calls are pushed with function index 255, and their
                            // counter starts at one, because the name token emitted above fills
                            // the first slot. For example, a call MYFUNC(A1) ends with a count of
                            // two.
                            theOperands.Push(new ReferenceFlagToken((ushort)255));
                            formulaFmla.Push(1);
                            length = true;
                        }
                    } else {
                        // A buffered operand before an operator is parsed here. Text that parses
                        // as no operand throws a formula exception.
                        FormulaToken infix;
                        if (TryParseOperand(str.ToString(), workbook, out infix))
                            infixNotationList.Add(infix);
                        else
                            throw new SpreadsheetFormulaException(StringTable3.GetString("", 59075));

                        // An operand that is the first thing inside a call counts as its first
                        // argument, but only once per call.
                        if (length && formulaFmla.Count > 0) {
                            byte index3 = formulaFmla.Pop();
                            index3++;
                            formulaFmla.Push(index3);
                            length = false;
                        }
                    }
                    str.Remove(0, str.Length);
                }

                // Opening-bracket tokens are pushed as barriers. The closing token unwinds to its
                // bracket. Every other token is treated as a binary or unary operator.
                if (argumentOperator != null) {
                    if (argumentOperator.Kind == TokenKind2.argumentsListOperator) {
                        theOperands.Push(argumentOperator);
                        if (!(theOperands.Peek() is ShortValueToken))
                            operatorReferenced = true;
                    } else if (argumentOperator.Kind == TokenKind2.operatorMarker) {
                        // Pops every operator above the matching bracket into the output, then
                        // discards the bracket itself.
                        while (theOperands.Peek().Kind != TokenKind2.argumentsListOperator)
                            infixNotationList.Add(theOperands.Pop());

                        theOperands.Pop();

                        // If a function token sits under the bracket, its count is settled here. A
                        // fixed-count function must have exactly its minimum number of arguments,
                        // or the formula is rejected.
                        if (theOperands.Count > 0 && theOperands.Peek() is ShortValueToken) {
                            if (theOperands.Peek() is UInt16Token) {
                                UInt16Token function = theOperands.Pop() as UInt16Token;

                                if (FormulaFunctions.Functions[function.WordValue].MinArguments == formulaFmla.Pop()) {
                                    infixNotationList.Add(function);
                                    length = false;
                                } else
                                    throw new SpreadsheetFormulaException(StringTable3.GetString("", 62809));
                            } else {
                                // A variable-count call stores the counted arguments in its token
                                // flags.
                                ReferenceFlagToken udf = theOperands.Pop() as ReferenceFlagToken;
                                udf.Flags = formulaFmla.Pop();
                                infixNotationList.Add(udf);
                            }

                            // If a separator comes right after the call's closing bracket, that
                            // separator is marked as ending an argument of the outer call rather
                            // than as a union.
                            if (index < formula.Length - 1 && formula[index + 1] == listSeparator)
                                sumOperatorExpected = true;
                        } else
                            infixNotationList.Add(new EmptyArgumentToken());
                    } else {
                        // paramCount serves as precedence here. Binary operators of equal or
                        // higher precedence are popped first, which makes binary operators
                        // left-associative. Unary operators are popped only when their precedence
                        // is strictly higher.
                        while (theOperands.Count > 0 && ((theOperands.Peek() is OperatorToken && argumentOperator.paramCount <= theOperands.Peek().paramCount) || (theOperands.Peek() is UnaryOperatorToken && argumentOperator.paramCount < theOperands.Peek().paramCount)) && argumentOperator.Kind != TokenKind2.argumentsListOperator)
                            infixNotationList.Add(theOperands.Pop());

                        theOperands.Push(argumentOperator);
                    }
                }
            } else if (index < formula.Length) {
                // Ordinary characters build up in the operand buffer.
                str.Append(formula[index]);

                switch (formula[index]) {
                    // Quoted sheet names and string literals are copied whole, including both
                    // quotes, so separators or operators inside them are never split. An
                    // unterminated quote throws.
                    case '\'':
                        do {
                            index++;
                            if (index >= formula.Length)
                                throw new SpreadsheetFormulaException(StringTable3.GetString("", 63303));
                            str.Append(formula[index]);
                        } while (formula[index] != '\'');
                        break;
                    case '"':
                        do {
                            index++;
                            if (index >= formula.Length)
                                throw new SpreadsheetFormulaException(StringTable3.GetString("", 63303));
                            str.Append(formula[index]);
                        } while (formula[index] != '"');
                        break;
                }

                // The first character of an operand inside a freshly opened call counts as that
                // call's first argument.
                if (length && formulaFmla.Count > 0) {
                    byte index2 = formulaFmla.Pop();
                    index2++;
                    formulaFmla.Push(index2);
                    length = false;
                }
            }
        }

        // Text still buffered at the end is the last operand.
        if (str.Length > 0) {
            FormulaToken infix;
            if (TryParseOperand(str.ToString(), workbook, out infix))
                infixNotationList.Add(infix);
            else
                throw new SpreadsheetFormulaException(StringTable3.GetString("", 59075));
        }

        // Remaining operators are emitted from the top of the stack down, which finishes the
        // postfix order.
        while (theOperands.Count > 0)
            infixNotationList.Add(theOperands.Pop());

        // Sets the token class of range and array tokens. The token in the last position gets the
        // array-class variant, and every other one gets the previous-class variant.
        for (int index = 0; index < infixNotationList.TokenCount; index++) {
            if (infixNotationList[index] is AbsoluteRangeReference) {
                if (index == infixNotationList.TokenCount - 1)
                    infixNotationList[index].TokenType = TokenKind2.valueInClassArray;
                else
                    infixNotationList[index].TokenType = TokenKind2.valueInPreviousClass;
            }

            if (infixNotationList[index] is ArrayValue) {
                if (index == infixNotationList.TokenCount - 1)
                    infixNotationList[index].TokenType = TokenKind2.valueArrayInClassArray;
                else
                    infixNotationList[index].TokenType = TokenKind2.valueArrayPreviousClass;
            }
        }

        return infixNotationList;
    }

    /// <summary>
    /// The output starts with the RPN byte length, followed by the RPN bytes and then all array
    /// constant data in token order.
    /// </summary>
    public static byte[] SerializeTokens(TokenList tokens) {
        ByteList rpnBytes = new ByteList();
        ByteList arrayBytes = new ByteList();

        // Array tokens add their token bytes to the RPN stream and their values to a separate
        // stream, so the constants end up after all the RPN data.
        for (int index = 0; index < tokens.TokenCount; index++) {
            TokenKind2 taL = tokens[index].TokenType;

            switch (taL) {
                case TokenKind2.valueArrayPreviousClass:
                case TokenKind2.valueArrayInClassArray:
                case TokenKind2.valueArrayReferenceClass:
                    ArrayValue tokenValue = (ArrayValue)tokens[index];

                    rpnBytes.AppendList(tokenValue.ToByteList());
                    arrayBytes.AddRange(SerializeArrayConstant(tokenValue.Values));
                    break;
                default:
                    rpnBytes.AppendList(tokens[index].ToByteList());
                    break;
            }
        }

        // The length covers only the RPN bytes, not the array data. It is written in the machine's
        // byte order, and the ushort cast keeps only the low 16 bits.
        byte[] result = new byte[2];
        BitConverter.GetBytes((ushort)rpnBytes.Count).CopyTo(result, 0);
        rpnBytes.InsertRange(0, result);
        rpnBytes.AppendList(arrayBytes);

        return rpnBytes.ToArray();
    }
}
