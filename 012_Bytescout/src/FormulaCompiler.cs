/*
 * Converts spreadsheet formulas between text and a length-prefixed postfix token byte stream, and
 * evaluates and inspects that stream. The stream begins with a two-byte token length, the tokens
 * follow, and data belonging to array and similar tokens sits after the tokens; every walker reads
 * that trailing data in order through a running data offset. Compilation scans the text with an
 * operator stack and an output list, and resolves sheet, book and name references by adding
 * entries to the workbook's external sheet records and reference table. Turning tokens back into
 * text and evaluating them both walk the stream with a stack, holding text pieces in one case and
 * values or reference tokens in the other. Other helpers collect the cells, rows, columns and
 * names a formula depends on, and shift relative references by row and column offsets.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Text;

using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.Constants;
using Bytescout.Spreadsheet.Structures;
using Bytescout.Spreadsheet.BaseClasses;

/// <summary>
/// Every member is static, so the name-creation flag and the error event below are shared by all
/// workbooks and all callers in the process.
/// </summary>
internal class FormulaCompiler
{
    /// <summary>
    /// Read only by TryParseOperand. When true, an operand that is not a cell address, number,
    /// boolean or known name is registered as a new defined name instead of making parsing fail.
    /// CompileFormulaCreatingNames sets it for the length of one compilation and then puts back the
    /// value it found.
    /// </summary>
    private static bool s_nameInFormulaAllowed = false;
    /// <summary>
    /// Raised by EvaluateFormula when token evaluation throws. Having a subscriber changes the
    /// outcome in two places: EvaluateFormula returns the cell's current value instead of
    /// rethrowing, and the external-name path in EvaluateTokens throws instead of returning an
    /// error value.
    /// </summary>
    public static event CalcErrorHandler CalcError;

    /// <summary>
    /// Linear search of the function table by exact, case-sensitive name. The returned position is
    /// the function code that CompileFormula stores in IntegerPtg or RefOffsetPtg and that
    /// evaluation uses to index the same table. With duplicate names the first entry wins; -1 means
    /// the name is not a built-in function.
    /// </summary>
    private static int GetFunctionCode(string function)
    {
        for (int i = 0; i < FormulaFunctions.Entries.Length; i++)
        {
            if (function == FormulaFunctions.Entries[i].Name)
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Full breaker set, used by OffsetFormulaText with ',' appended. It includes ':', so a text
    /// range like A1:B2 is split at the colon there.
    /// </summary>
    private static char[] s_formulaBreakers = new char[] {	'+', '-', '%', '*', '/', '^', //math operators
														  '&', 		   //string operator
														  '<', '=', '>', //comparison operators
														  ' ', ':',	';', '(', ')'};

    /// <summary>
    /// Breaker set for CompileFormula, which appends the workbook's list separator. ':' is missing
    /// on purpose: a colon normally stays inside the operand text, so "A1:B2" reaches
    /// TryParseOperand whole, and CompileFormula treats ':' as an operator only right after an area
    /// token.
    /// </summary>
    private static char[] s_formulaSubBreakers = new char[] {	'+', '-', '%', '*', '/', '^', //math operators
																'&', 		   //string operator
																'<', '=', '>', //comparison operators
																' ', ';', '(', ')'};


    /// <summary>
    /// Linear membership test over the given breaker array. The callers pass arrays built per call,
    /// so the list separator can vary with locale.
    /// </summary>
    private static bool IsFormulaBreaker(char character, char[] breakers)
    {
        for (int i = 0; i < breakers.Length; i++)
        {
            if (character == breakers[i])
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Uses the cell's own worksheet as the sheet context. No package is passed, so
    /// variable-argument calls use the locale list separator and 3-D references keep their plain
    /// sheet names.
    /// </summary>
    public static string DecompileCell(byte[] formulaBytes, Cell cell)
    {
        return DecompileTokens(formulaBytes, cell.worksheet, null);
    }

    /// <summary>
    /// Same as the cell overload but with an explicit sheet, for formulas that belong to a sheet
    /// rather than to one cell.
    /// </summary>
    public static string DecompileSheetFormula(byte[] formulaBytes, Worksheet activeWorksheet)
    {
        return DecompileTokens(formulaBytes, activeWorksheet, null);
    }

    /// <summary>
    /// Turns a token stream back into formula text with a stack of text pieces. Operand tokens push
    /// text; operator, function and parenthesis tokens pop their inputs and push the combined text.
    /// When package is non-null, 3-D references get a bracketed book index from
    /// BuildExternalBookPrefix and variable-argument calls use the fixed separator instead of the
    /// locale list separator.
    /// </summary>
    public static string DecompileTokens(byte[] formulaBytes, Worksheet activeWorksheet, WorkbookPackage package)
    {
        Workbook activeWorkbook = activeWorksheet.parentWorkbook;
        // A package is passed when writing for a package format; this flag picks the book-index
        // form of external names and the fixed argument separator below.
        bool useBookIndices = package != null;
        CultureInfo locale = activeWorkbook.Locale;
        StringConcatStack stack = new StringConcatStack();
        // The first two bytes hold the token length, which excludes the header itself. Example: a
        // header value of 10 gives formulaSize 12, so tokens occupy bytes 2 to 11 and trailing
        // data starts at byte 12.
        ushort formulaByteCount = 2;
        ushort formulaSize = (ushort)(BitConverter.ToUInt16(formulaBytes, 0) + formulaByteCount);
        // Trailing data starts right after the tokens; array, list and area-with-data tokens each
        // advance this offset by the bytes they own, in token order. Skipping an advance would
        // make every later token read the wrong data.
        ushort dataOffset = formulaSize;
        // Spaces collected from space attribute tokens wait here until the next function call or
        // parenthesis group uses them; each is cleared once used, so it applies to one construct
        // only.
        string spacesBefore = "";
        string spacesAfter = "";

        while (formulaByteCount < formulaSize)
        {
            // Builds a typed token from the bytes at this offset; token.Size at the end of the
            // loop moves to the next one, so every token class must report its full encoded
            // length.
            BiffRecord token = BiffRecord.Create(formulaBytes, formulaByteCount);
            switch (token.Options)
            {
                // Constants and operands share one path; the record type decides how the token is
                // written.
                case ViewKind.Constant:
                case ViewKind.Operand:
                    switch (token.recordType)
                    {
                        // These tokens mark a subexpression whose own tokens follow in the stream,
                        // so they add no text of their own.
                        case EventCode.MemFunc:
                        case EventCode.MemFuncV:
                        case EventCode.MemFuncA:
                            break;
                        // Extended tokens carry a subtype. Subtypes 4, 5, 6 and 14 add nothing, 1
                        // pushes error text number 29, 2, 3 and 7 push the value of the cell at
                        // (Reference, Level), and 13 and 15 read a list of cell positions from the
                        // trailing data. Any other subtype also adds nothing.
                        case EventCode.Extended:
                            {
                                FlagRecord flag = (FlagRecord)token;
                                switch (flag.Subtype)
                                {
                                    case 4:
                                    case 5:
                                    case 6:
                                    case 14:
                                        break;
                                    case 1:
                                        stack.Push(ErrorText.GetText(29));
                                        break;
                                    case 2:
                                    case 3:
                                    case 7:
                                        // The cell is read from the active worksheet, so the text
                                        // shows the cell's current value rather than a reference
                                        // to it.
                                        string cellText = activeWorksheet[(int)flag.Reference, (int)flag.Level].ValueAsString;
                                        stack.Push(cellText);
                                        break;
                                    case 13:
                                    case 15:
                                        // The list lives in the trailing data; advancing
                                        // dataOffset by its size keeps later array and list tokens
                                        // aligned with their own data.
                                        ExtendedRecord list = new ExtendedRecord(formulaBytes, dataOffset);
                                        dataOffset += list.Size;
                                        StringBuilder listText = new StringBuilder();
                                        for (ushort entry = 0; entry < list.EntryCount; entry++)
                                        {
                                            listText.Append(activeWorksheet[list.GetFirstValue(entry), list.GetSecondValue(entry)].ValueAsString);
                                            // The separator goes only between entries: three
                                            // entries give two separators and no trailing one.
                                            if (entry < list.EntryCount - 1)
                                            {
                                                listText.Append(StringDecoder.Decode(XorHelper.XorString("", 60007), 59670));
                                            }
                                        }
                                        stack.Push(listText.ToString());
                                        break;
                                }
                            }
                            break;
                        // The token's ExternalIndex is used directly as the position in the
                        // workbook's name list, and the name text is pushed as is.
                        case EventCode.Name:
                        case EventCode.NameV:
                        case EventCode.NameA:
                            {
                                string name = activeWorkbook.Names[((ExternalIndexToken)token).ExternalIndex].Name;
                                stack.Push(name);
                            }
                            break;
                        // The array reads its elements from the trailing data at the current
                        // offset, then the offset moves past its encoded size. The token object
                        // itself is pushed, so its ToString gives its text when an operator or the
                        // final result pops it.
                        case EventCode.Array:
                        case EventCode.ArrayV:
                        case EventCode.ArrayA:
                            ((ArrayPtg)token).ReadArray(dataOffset, activeWorkbook.Locale);
                            dataOffset += ((ArrayPtg)token).EncodedSize;
                            stack.Push(token);
                            break;
                        // The token records where its data starts and the offset skips that data;
                        // nothing is pushed because the tokens that follow supply the text of the
                        // expression.
                        case EventCode.MemArea:
                        case EventCode.MemAreaV:
                        case EventCode.MemAreaA:
                            ((NameToken)token).IndexOffset = dataOffset;
                            dataOffset += ((NameToken)token).DataOffset;
                            break;
                        // Like the area case above: the start of the token's data is recorded and
                        // the offset skips it, with no text pushed.
                        case EventCode.MemErr:
                        case EventCode.MemErrV:
                        case EventCode.MemErrA:
                            ((ErrorRecord)token).PendingValue = dataOffset;
                            dataOffset += ((ErrorRecord)token).StoredValue;
                            break;
                        // External names are written according to the kind of external sheet
                        // record the reference-table entry points at: an add-in name alone, an
                        // external book name built from the book text and the sheet name, or, for
                        // every other kind, the record text wrapped in decoded constants with the
                        // topic name.
                        case EventCode.NameX:
                        case EventCode.NameXV:
                        case EventCode.NameXA:
                            {
                                StringBuilder nameText = new StringBuilder();
                                IndexPairToken nameToken = (IndexPairToken)token;
                                // FirstIndex selects a reference-table entry and GetFirstOffset
                                // turns it into a position in externalSheets; LastIndex then
                                // selects the object record inside that external sheet.
                                SheetRecord externalSheet = activeWorkbook.externalSheets[activeWorkbook.referenceTable.GetFirstOffset(nameToken.FirstIndex)];
                                if (externalSheet.Kind == OptionFlags.AddIn)
                                {
                                    // A missing record or one of another type leaves the text
                                    // empty, and an empty piece is still pushed.
                                    BiffRecord2 addInRecord = externalSheet.GetFormat(nameToken.LastIndex);
                                    if (addInRecord != null && addInRecord is ObjectRecord)
                                    {
                                        nameText.Append(((ObjectRecord)addInRecord).ObjectName);
                                    }
                                }
                                else if (externalSheet.Kind == OptionFlags.External)
                                {
                                    // For external books the text starts with the book's raw text
                                    // followed by a decoded constant.
                                    nameText.Append(externalSheet.RawText);
                                    nameText.Append(StringDecoder.Decode(XorHelper.XorString("", 60617), 58604));
                                    BiffRecord2 externalRecord = externalSheet.GetFormat(nameToken.LastIndex);
                                    if (externalRecord != null && externalRecord is ObjectRecord)
                                    {
                                        // ObjectIndex is one-based with 0 meaning no sheet; a
                                        // positive value adds the sheet name at position
                                        // ObjectIndex - 1.
                                        int sheetIndex = ((ObjectRecord)externalRecord).ObjectIndex;
                                        if (sheetIndex > 0)
                                        {
                                            // One decoded constant goes at the front, then another
                                            // and the sheet name go before the final character of
                                            // the text built so far, which places the sheet name
                                            // just before that character.
                                            nameText.Insert(0, StringDecoder.Decode(XorHelper.XorString("", 58114), 63598));
                                            nameText.Insert(nameText.Length - 1, StringDecoder.Decode(XorHelper.XorString("", 58847), 61432));
                                            nameText.Insert(nameText.Length - 1, externalSheet.GetName(sheetIndex - 1));
                                        }
                                        nameText.Append(((ObjectRecord)externalRecord).ObjectName);
                                    }
                                }
                                else
                                {
                                    // Only DDE records add their text and an extra marker here;
                                    // any other kind that reaches this branch gets just the two
                                    // wrapping constants and the topic name.
                                    if (externalSheet.Kind == OptionFlags.Dde)
                                    {
                                        nameText.Append(externalSheet.Text);
                                        // Whether the text contains a backslash decides which
                                        // replacement is applied and which decoded constant is
                                        // appended.
                                        int slash = nameText.ToString().LastIndexOf('\\');
                                        if (slash >= 0)
                                        {
                                            nameText.Replace(StringDecoder.Decode(XorHelper.XorString("", 59074), 60811), StringDecoder.Decode(XorHelper.XorString("", 61398), 60605));
                                            nameText.Append(StringDecoder.Decode(XorHelper.XorString("", 61081), 59647));
                                        }
                                        else
                                        {
                                            nameText.Replace('\u0003', '|');
                                            nameText.Append(StringDecoder.Decode(XorHelper.XorString("", 60617), 58604));
                                        }
                                    }
                                    // The same decoded constant is written before and after the
                                    // topic name, so the topic is enclosed by it on both sides.
                                    nameText.Append(StringDecoder.Decode(XorHelper.XorString("", 58911), 62480));
                                    BiffRecord2 topicRecord = externalSheet.GetFormat(nameToken.LastIndex);
                                    if (topicRecord != null && topicRecord is ObjectRecord)
                                    {
                                        nameText.Append(((ObjectRecord)topicRecord).ObjectName);
                                    }
                                    nameText.Append(StringDecoder.Decode(XorHelper.XorString("", 58911), 62480));
                                }
                                // The StringBuilder itself is pushed; consumers call ToString on
                                // whatever they pop, so builders and strings can be mixed on the
                                // stack.
                                stack.Push(nameText);
                            }
                            break;
                        // Single-cell 3-D reference: the sheet name is built from the
                        // reference-table index, and the token's ToString adds the cell part.
                        case EventCode.Ref3d:
                        case EventCode.Ref3dV:
                        case EventCode.Ref3dA:
                            {
                                StringBuilder referenceText = new StringBuilder();
                                string sheetName = activeWorkbook.BuildReferenceName(((AreaReference)token).SheetIndex);
                                // With a package, the book part of the name is swapped for a
                                // bracketed one-based book number when the package knows the book.
                                if (useBookIndices)
                                {
                                    referenceText.Append(BuildExternalBookPrefix(sheetName, package));
                                }
                                else
                                {
                                    referenceText.Append(sheetName);
                                }
                                referenceText.Append(token.ToString());
                                stack.Push(referenceText);
                            }
                            break;
                        // 3-D area reference, written the same way as the single-cell case.
                        case EventCode.Area3d:
                        case EventCode.Area3dV:
                        case EventCode.Area3dA:
                            {
                                StringBuilder areaText = new StringBuilder();
                                string sheetName = activeWorkbook.BuildReferenceName(((ExternArea3DPtg)token).SheetIndex);
                                if (useBookIndices)
                                {
                                    areaText.Append(BuildExternalBookPrefix(sheetName, package));
                                }
                                else
                                {
                                    areaText.Append(sheetName);
                                }
                                // The area coordinates are left out only when a package is given
                                // and the sheet name equals the decoded constant; in every other
                                // case they are appended.
                                if (!(sheetName == StringDecoder.Decode(XorHelper.XorString("", 59041), 61856)) || !useBookIndices)
                                {
                                    areaText.Append(token.ToString());
                                }
                                stack.Push(areaText);
                            }
                            break;
                        // Deleted 3-D cell reference: the sheet name comes first and the token's
                        // own text follows.
                        case EventCode.RefErr3d:
                        case EventCode.RefErr3dV:
                        case EventCode.RefErr3dA:
                            {
                                StringBuilder errorText = new StringBuilder();
                                errorText.Append(activeWorkbook.BuildReferenceName(((ReferenceErrorWithIndexToken)token).Index));
                                errorText.Append(token.ToString());
                                stack.Push(errorText);
                            }
                            break;
                        // Deleted 3-D area reference; the sheet name is added only when no package
                        // is given, otherwise just the token's own text is written.
                        case EventCode.AreaErr3d:
                        case EventCode.AreaErr3dV:
                        case EventCode.AreaErr3dA:
                            {
                                StringBuilder areaErrorText = new StringBuilder();
                                if (!useBookIndices)
                                {
                                    areaErrorText.Append(activeWorkbook.BuildReferenceName(((ExternRefErrorPtg)token).ExternIndex));
                                }
                                areaErrorText.Append(token.ToString());
                                stack.Push(areaErrorText);
                            }
                            break;
                        // All other operands, such as numbers, strings, booleans and plain cell or
                        // area references, format themselves with the workbook locale.
                        default:
                            stack.Push(token.ToString(locale));
                            break;
                    }
                    break;
                // Binary operator: the stack holds [left, right]. The operator is pushed so it can
                // be popped first like any other piece, then right is appended and left is
                // inserted at the front, giving left, operator text, right.
                case ViewKind.Binary:
                    {
                        StringBuilder operation = new StringBuilder();
                        // Pushing and popping at once keeps the operator text on the same path as
                        // operand text through the stack, including any pending text the stack
                        // holds.
                        stack.Push(token);
                        operation.Append(stack.Pop().ToString());
                        operation.Append(stack.Pop().ToString());
                        operation.Insert(0, stack.Pop().ToString());
                        stack.Push(operation);
                    }
                    break;
                // Percent is written after its operand; every other unary operator is written
                // before it.
                case ViewKind.Unary:
                    {
                        StringBuilder unary = new StringBuilder();
                        // For percent, a decoded constant is pushed and popped, then the operand
                        // is popped and put in front, so the operand comes first and the constant
                        // follows.
                        if (token is PercentOperator)
                        {
                            stack.Push(StringDecoder.Decode(XorHelper.XorString("", 60606), 63586));
                            unary.Append(stack.Pop().ToString());
                            unary.Insert(0, stack.Pop().ToString());
                        }
                        else
                        {
                            // Prefix unary operators: the operator's text is joined directly to
                            // the popped operand.
                            unary.Append(token.ToString() + stack.Pop().ToString());
                        }
                        stack.Push(unary);
                    }
                    break;
                // Function tokens pop their arguments from the stack and push one call text made
                // of name, spaces, opening constant, arguments, spaces and closing constant.
                case ViewKind.Function:
                    switch (token.recordType)
                    {
                        case EventCode.Func:
                        case EventCode.FuncV:
                        case EventCode.FuncA:
                            {
                                // Fixed-argument functions take exactly MinArgs arguments from the
                                // table entry for the token's index.
                                StringBuilder call = new StringBuilder();
                                IntegerPtg function = (IntegerPtg)token;
                                // Arguments pop in reverse, so each is inserted at the front to
                                // restore their order. With stack [x, y] and two arguments: y is
                                // inserted, a separator goes before it, then x goes in front,
                                // giving x, separator, y.
                                for (int argument = 0; argument < FormulaFunctions.Entries[function.Index].MinArgs; argument++)
                                {
                                    call.Insert(0, stack.Pop().ToString());
                                    // No separator goes before the first argument, so n arguments
                                    // get n - 1 separators; a function with zero arguments gets
                                    // none.
                                    if (argument < FormulaFunctions.Entries[function.Index].MinArgs - 1)
                                    {
                                        // Fixed-argument calls always use this decoded constant as
                                        // separator, whatever the locale or package.
                                        call.Insert(0, StringDecoder.Decode(XorHelper.XorString("", 58957), 63109));
                                    }
                                }
                                // The opening constant goes in before the pending spaces and the
                                // name, so the final order is name, spaces, opening constant,
                                // arguments.
                                call.Insert(0, StringDecoder.Decode(XorHelper.XorString("", 61315), 61950));
                                if (spacesBefore != "")
                                {
                                    call.Insert(0, spacesBefore);
                                    spacesBefore = "";
                                }
                                call.Insert(0, FormulaFunctions.Entries[function.Index].Name);
                                if (spacesAfter != "")
                                {
                                    call.Append(spacesAfter);
                                    spacesAfter = "";
                                }
                                call.Append(StringDecoder.Decode(XorHelper.XorString("", 58344), 57833));
                                stack.Push(call);
                            }
                            break;
                        // Variable-argument calls store the argument count in Column and the
                        // function index in Row.
                        case EventCode.FuncVar:
                        case EventCode.FuncVarV:
                        case EventCode.FuncVarA:
                            {
                                StringBuilder call = new StringBuilder();
                                RefOffsetPtg function = (RefOffsetPtg)token;
                                // Row 255 means the function name is itself an operand that was
                                // pushed before the arguments and is counted in Column, so one is
                                // subtracted. Example: a user function called with two arguments
                                // has Column 3; the loop pops two arguments and the name is popped
                                // afterwards.
                                int argumentCount = function.Column;
                                argumentCount -= function.Row == 255 ? 1 : 0;
                                for (int argument = 0; argument < argumentCount; argument++)
                                {
                                    call.Insert(0, stack.Pop().ToString());
                                    if (argument < argumentCount - 1)
                                    {
                                        // With a package the fixed decoded separator is used;
                                        // otherwise the workbook locale's list separator, so the
                                        // text matches what CompileFormula accepts for that
                                        // locale.
                                        if (useBookIndices)
                                        {
                                            call.Insert(0, StringDecoder.Decode(XorHelper.XorString("", 58957), 63109));
                                        }
                                        else
                                        {
                                            call.Insert(0, activeWorkbook.Locale.TextInfo.ListSeparator);
                                        }
                                    }
                                }
                                call.Insert(0, StringDecoder.Decode(XorHelper.XorString("", 61315), 61950));
                                if (spacesBefore != "")
                                {
                                    call.Insert(0, spacesBefore);
                                    spacesBefore = "";
                                }
                                // With index 255 the name text is the operand that sits below the
                                // arguments, popped only after them; otherwise the name comes from
                                // the function table.
                                if (function.Row == 255)
                                {
                                    call.Insert(0, stack.Pop().ToString());
                                }
                                else
                                {
                                    call.Insert(0, FormulaFunctions.Entries[function.Row].Name);
                                }
                                if (spacesAfter != "")
                                {
                                    call.Append(spacesAfter);
                                    spacesAfter = "";
                                }
                                call.Append(StringDecoder.Decode(XorHelper.XorString("", 58344), 57833));
                                stack.Push(call);
                            }
                            break;
                    }
                    break;
                // Control tokens are parentheses and attributes; other control record types add no
                // text.
                case ViewKind.Control:
                    switch (token.recordType)
                    {
                        // Parenthesis group: pending spaces, opening constant, the popped inner
                        // text, trailing spaces, then the closing constant.
                        case EventCode.Paren:
                            {
                                StringBuilder group = new StringBuilder();
                                if (spacesBefore != "")
                                {
                                    group.Append(spacesBefore);
                                    spacesBefore = "";
                                }
                                group.Append(StringDecoder.Decode(XorHelper.XorString("", 61315), 61950));
                                group.Append(stack.Pop().ToString());
                                if (spacesAfter != "")
                                {
                                    group.Append(spacesAfter);
                                    spacesAfter = "";
                                }
                                group.Append(StringDecoder.Decode(XorHelper.XorString("", 58344), 57833));
                                stack.Push(group);
                            }
                            break;
                        // Attribute flags other than 16, 64 and 65 add nothing to the text; the
                        // function or operator tokens around them write the visible parts.
                        case EventCode.Attr:
                            {
                                AttrPtg attribute = (AttrPtg)token;
                                switch (attribute.Flags)
                                {
                                    // Flag 16 wraps the top of the stack in a decoded prefix and
                                    // the closing constant, as a one-argument call whose name is
                                    // not stored as a separate token.
                                    case 16:
                                        StringBuilder sum = new StringBuilder();
                                        sum.Append(StringDecoder.Decode(XorHelper.XorString("", 58670), 58232));
                                        sum.Append(stack.Pop().ToString());
                                        sum.Append(StringDecoder.Decode(XorHelper.XorString("", 58344), 57833));
                                        stack.Push(sum);
                                        break;
                                    // Space attributes: byte 3 is the repeat count and byte 2
                                    // selects the character and where the spaces go.
                                    case 64:
                                    case 65:
                                        byte spaceCount = attribute.GetByte(3);
                                        char spaceChar = attribute.GetByte(2) % 2 == 0 ? ' ' : '\u0008';
                                        StringBuilder spaces = new StringBuilder();
                                        for (int n = 0; n < spaceCount; n++)
                                        {
                                            spaces.Append(spaceChar);
                                        }
                                        // Values 0 and 1 hand the spaces to the stack's
                                        // pendingText, 2 and 3 keep them for before the next call
                                        // or group, 4 and 5 for after it. Any other value drops
                                        // them.
                                        switch (attribute.GetByte(2))
                                        {
                                            case 0:
                                            case 1:
                                                stack.pendingText = spaces.ToString();
                                                break;
                                            case 2:
                                            case 3:
                                                spacesBefore = spaces.ToString();
                                                break;
                                            case 4:
                                            case 5:
                                                spacesAfter = spaces.ToString();
                                                break;
                                        }
                                        break;
                                }
                            }
                            break;
                    }
                    break;
            }
            // Moves to the next token; trailing data is never reached here because the loop stops
            // at formulaSize.
            formulaByteCount += token.Size;
        }
        // The result is a decoded prefix followed by the top piece; any pieces left below the top
        // are ignored.
        if (stack.Count > 0)
        {
            return StringDecoder.Decode(XorHelper.XorString("", 59681), 62453) + stack.Pop().ToString();
        }
        else
        {
            // An empty stack, such as a stream with no tokens, gives a fixed decoded text instead
            // of an exception.
            return StringDecoder.Decode(XorHelper.XorString("", 63486), 63318);
        }
    }

    /// <summary>
    /// Replaces the bracketed book name in a sheet reference with a bracketed one-based book number
    /// known to the package. An empty reference gives an empty string, and a reference without ']'
    /// comes back unchanged.
    /// </summary>
    private static string BuildExternalBookPrefix(string reference, WorkbookPackage package)
    {
        StringBuilder result = new StringBuilder();
        if (reference.Length <= 0)
        {
            return string.Empty;
        }
        // Every occurrence of a decoded constant is removed before the last ']' is searched, so
        // the bracket is found in the stripped text.
        string text = reference.Replace(StringDecoder.Decode(XorHelper.XorString("", 58911), 62480), "");
        int bracket = text.LastIndexOf(']');
        if (bracket <= -1)
        {
            // Without a bracket the unstripped reference is returned, not the stripped text.
            result.Append(reference);
            return result.ToString();
        }
        // The text after the last ']' is the sheet part and is kept as the tail of the result.
        result.Append(text.Substring(bracket + 1));
        // The text before the bracket, with a second decoded constant removed, is the book name
        // looked up in the package.
        text = text.Substring(0, bracket).Replace(StringDecoder.Decode(XorHelper.XorString("", 58114), 63598), "");
        int drawingId = package.FindDrawingId(text);
        if (drawingId > -1)
        {
            // The package index is zero-based and written one-based. Example: an index of 0 gives
            // the number 1 between the two decoded constants.
            drawingId++;
            result.Insert(0, StringDecoder.Decode(XorHelper.XorString("", 58114), 63598) + drawingId.ToString() + StringDecoder.Decode(XorHelper.XorString("", 58847), 61432));
        }
        else
        {
            // An unknown book keeps its stripped name in front of the sheet part.
            result.Insert(0, text);
        }
        return result.ToString();
    }

    /// <summary>
    /// Finds what a formula depends on: single cells, defined names that have formulas, whole rows
    /// and whole columns. Bounded areas are stored first and expanded into cells after the scan;
    /// all four outputs are new collections.
    /// </summary>
    public static void CollectReferences(byte[] formulaBytes, Workbook workbook, Worksheet worksheet, out CellCollection cells, out IndexList names, out ParsedTokens rows, out ColumnList columns)
    {
        cells = new CellCollection();
        names = new IndexList();
        rows = new ParsedTokens();
        columns = new ColumnList();
        // Same stream layout as elsewhere: tokens after a two-byte length, trailing data after the
        // tokens.
        ushort formulaByteCount = 2;
        ushort formulaSize = (ushort)(BitConverter.ToUInt16(formulaBytes, 0) + formulaByteCount);
        ushort dataOffset = formulaSize;
        // Local areas and 3-D areas are kept apart because 3-D areas also carry a sheet range.
        CellRangeList ranges = new CellRangeList();
        ExternalRangeList externalRanges = new ExternalRangeList();

        while (formulaByteCount < formulaSize)
        {
            BiffRecord token = BiffRecord.Create(formulaBytes, formulaByteCount);
            ViewKind kind = token.Options;
            if (kind == ViewKind.Constant || kind == ViewKind.Operand)
            {
                switch (token.recordType)
                {
                    // A name is collected only if its index is in range, it has formula bytes, and
                    // it is not yet in the list; names without a formula cannot add dependencies.
                    case EventCode.Name:
                    case EventCode.NameV:
                    case EventCode.NameA:
                        {
                            ushort nameIndex = ((ExternalIndexToken)token).ExternalIndex;
                            if (nameIndex < workbook.Names.Count && workbook.Names[nameIndex].FormulaBytes != null && names.IndexOf(nameIndex) < 0)
                            {
                                names.Add(nameIndex);
                            }
                        }
                        break;
                    case EventCode.Ref:
                    case EventCode.RefV:
                    case EventCode.RefA:
                        {
                            CellReference reference = (CellReference)token;
                            // A plain reference always points at the formula's own worksheet.
                            cells.AddUnique(worksheet[(int)reference.Row, (int)reference.Column]);
                        }
                        break;
                    case EventCode.Area:
                    case EventCode.AreaV:
                    case EventCode.AreaA:
                        {
                            Area3DPtg area = (Area3DPtg)token;
                            // An area spanning rows 0 to 65535 is collected as columns, one entry
                            // per column from FirstColumn to LastColumn.
                            if (area.FirstRow == 0u && area.LastRow == 65535u)
                            {
                                for (int column = (int)area.FirstColumn; column <= area.LastColumn; column++)
                                {
                                    columns.AddUnique(worksheet.Columns[column]);
                                }
                            }
                            // An area spanning columns 0 to 256 is collected as rows, one entry
                            // per row. An area matching both tests is added both ways.
                            if (area.FirstColumn == 0u && area.LastColumn == 256u)
                            {
                                for (int row = (int)area.FirstRow; row <= area.LastRow; row++)
                                {
                                    rows.AddIfMissing(worksheet.Rows[row]);
                                }
                            }
                            // Only areas matching neither whole-row nor whole-column test are kept
                            // for expansion, so full columns are never expanded cell by cell.
                            if (!(area.FirstRow == 0u && area.LastRow == 65535u || area.FirstColumn == 0u && area.LastColumn == 256u))
                            {
                                ranges.AddUnique(new CellsRange((int)area.FirstRow, (int)area.LastRow, (int)area.FirstColumn, (int)area.LastColumn));
                            }
                        }
                        break;
                    case EventCode.MemArea:
                    case EventCode.MemAreaV:
                    case EventCode.MemAreaA:
                        {
                            ((NameToken)token).IndexOffset = dataOffset;
                            // The trailing data for this token is copied out and read as its own
                            // stream, which begins with its own two-byte length. Only cells come
                            // back from it; names, rows and columns inside it are not collected.
                            ushort length = ((NameToken)token).DataOffset;
                            byte[] data = new byte[length];
                            Array.Copy(formulaBytes, dataOffset, data, 0, length);
                            // Advancing the offset keeps later tokens with trailing data reading
                            // their own bytes.
                            dataOffset += length;
                            cells.AddRange(CollectCells(data, worksheet));
                        }
                        break;
                    case EventCode.NameX:
                    case EventCode.NameXV:
                    case EventCode.NameXA:
                        {
                            // External names count only when their record is internal to this
                            // workbook; LastIndex is then treated as a local name index and
                            // checked the same way as plain names.
                            SheetRecord externalSheet = workbook.externalSheets[workbook.referenceTable.GetFirstOffset(((IndexPairToken)token).FirstIndex)];
                            if (externalSheet.Kind != OptionFlags.Internal)
                            {
                                break;
                            }
                            ushort nameIndex = ((IndexPairToken)token).LastIndex;
                            if (nameIndex < workbook.Names.Count && workbook.Names[nameIndex].FormulaBytes != null && names.IndexOf(nameIndex) < 0)
                            {
                                names.Add(nameIndex);
                            }
                        }
                        break;
                    case EventCode.Ref3d:
                    case EventCode.Ref3dV:
                    case EventCode.Ref3dA:
                        {
                            AreaReference reference = (AreaReference)token;
                            // The reference-table entry gives the external sheet record through
                            // GetFirstOffset and the first and last worksheet through
                            // GetSecondOffset and GetThirdOffset.
                            int externSheet = worksheet.parentWorkbook.referenceTable.GetFirstOffset(reference.SheetIndex);
                            if (worksheet.parentWorkbook.externalSheets[externSheet].Kind != OptionFlags.Internal)
                            {
                                break;
                            }
                            for (int sheet = worksheet.parentWorkbook.referenceTable.GetSecondOffset(reference.SheetIndex); sheet <= worksheet.parentWorkbook.referenceTable.GetThirdOffset(reference.SheetIndex); sheet++)
                            {
                                // Sheets past the end of the workbook are skipped rather than
                                // causing an error.
                                if (sheet < worksheet.parentWorkbook.Worksheets.Count)
                                {
                                    // Only FirstRow and FirstColumn are used, so each sheet in the
                                    // range adds exactly one cell.
                                    cells.AddUnique(worksheet.parentWorkbook.Worksheets[sheet][(int)reference.FirstRow, (int)reference.FirstColumn]);
                                }
                            }
                        }
                        break;
                    case EventCode.Area3d:
                    case EventCode.Area3dV:
                    case EventCode.Area3dA:
                        {
                            ExternArea3DPtg externArea = (ExternArea3DPtg)token;
                            int externSheet = workbook.referenceTable.GetFirstOffset(externArea.SheetIndex);
                            // 3-D areas pointing at other books add nothing.
                            if (workbook.externalSheets[externSheet].Kind == OptionFlags.Internal)
                            {
                                // The same whole-column and whole-row tests as local areas,
                                // applied on every sheet of the range.
                                if (externArea.FirstRow == 0u && externArea.LastRow == 65535u)
                                {
                                    for (int sheet = workbook.referenceTable.GetSecondOffset(externArea.SheetIndex); sheet <= workbook.referenceTable.GetThirdOffset(externArea.SheetIndex); sheet++)
                                    {
                                        for (int column = (int)externArea.FirstColumn; column <= externArea.LastColumn; column++)
                                        {
                                            if (sheet < workbook.Worksheets.Count)
                                            {
                                                columns.AddUnique(workbook.Worksheets[sheet].Columns[column]);
                                            }
                                        }
                                    }
                                }
                                if (externArea.FirstColumn == 0u && externArea.LastColumn == 256u)
                                {
                                    for (int sheet = workbook.referenceTable.GetSecondOffset(externArea.SheetIndex); sheet <= workbook.referenceTable.GetThirdOffset(externArea.SheetIndex); sheet++)
                                    {
                                        for (int row = (int)externArea.FirstRow; row <= externArea.LastRow; row++)
                                        {
                                            if (sheet < workbook.Worksheets.Count)
                                            {
                                                rows.AddIfMissing(workbook.Worksheets[sheet].Rows[row]);
                                            }
                                        }
                                    }
                                }
                                // These two nested tests together mean: neither a full-height nor
                                // a full-width area, the same condition as the local case.
                                if (externArea.FirstRow != 0u || externArea.LastRow != 65535u)
                                {
                                    if (externArea.FirstColumn != 0u || externArea.LastColumn != 256u)
                                    {
                                        // Stores the sheet range and the cell range for expansion
                                        // after the scan.
                                        externalRanges.Add(new ExternalRange(workbook.referenceTable.GetSecondOffset(externArea.SheetIndex), workbook.referenceTable.GetThirdOffset(externArea.SheetIndex), (int)externArea.FirstRow, (int)externArea.LastRow, (int)externArea.FirstColumn, (int)externArea.LastColumn));
                                    }
                                }
                            }
                        }
                        break;
                }
            }
            formulaByteCount += token.Size;
        }

        // Each bounded local area becomes its cells. Example: rows 2 to 3 and columns 0 to 1 give
        // four cells; AddUnique keeps overlapping areas from adding a cell twice.
        for (int r = 0; r < ranges.Count; r++)
        {
            for (int row = ranges[r].FirstRow; row <= ranges[r].LastRow; row++)
            {
                for (int column = ranges[r].FirstColumn; column <= ranges[r].LastColumn; column++)
                {
                    cells.AddUnique(worksheet[row, column]);
                }
            }
        }
        // Each stored 3-D area becomes its cells on every sheet of its range; sheets past the end
        // of the workbook are skipped inside the innermost loop.
        for (int e = 0; e < externalRanges.Count; e++)
        {
            for (int sheet = externalRanges[e].firstSheet; sheet <= externalRanges[e].lastSheet; sheet++)
            {
                for (int row = externalRanges[e].cells.FirstRow; row <= externalRanges[e].cells.LastRow; row++)
                {
                    for (int column = externalRanges[e].cells.FirstColumn; column <= externalRanges[e].cells.LastColumn; column++)
                    {
                        if (sheet < worksheet.parentWorkbook.Worksheets.Count)
                        {
                            cells.AddUnique(worksheet.parentWorkbook.Worksheets[sheet][row, column]);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Cell-only version of CollectReferences. Whole-row and whole-column areas are skipped
    /// entirely instead of being listed, bounded areas are expanded right away, and tokens carrying
    /// their own stream are read recursively.
    /// </summary>
    public static CellCollection CollectCells(byte[] formulaBytes, Worksheet worksheet)
    {
        CellCollection cells = new CellCollection();
        ushort formulaByteCount = 2;
        ushort formulaSize = (ushort)(BitConverter.ToUInt16(formulaBytes, 0) + formulaByteCount);
        ushort dataOffset = formulaSize;

        while (formulaByteCount < formulaSize)
        {
            BiffRecord token = BiffRecord.Create(formulaBytes, formulaByteCount);
            ViewKind kind = token.Options;
            if (kind == ViewKind.Constant || kind == ViewKind.Operand)
            {
                switch (token.recordType)
                {
                    case EventCode.Ref:
                    case EventCode.RefV:
                    case EventCode.RefA:
                        {
                            CellReference reference = (CellReference)token;
                            cells.AddUnique(worksheet[(int)reference.Row, (int)reference.Column]);
                        }
                        break;
                    case EventCode.Area:
                    case EventCode.AreaV:
                    case EventCode.AreaA:
                        {
                            Area3DPtg area = (Area3DPtg)token;
                            // A full-height or full-width area ends this case through break, so it
                            // adds no cells at all.
                            if (area.FirstRow == 0u && area.LastRow == 65535u || area.FirstColumn == 0u && area.LastColumn == 256u)
                            {
                                break;
                            }
                            for (int row = (int)area.FirstRow; row <= area.LastRow; row++)
                            {
                                for (int column = (int)area.FirstColumn; column <= area.LastColumn; column++)
                                {
                                    cells.AddUnique(worksheet[row, column]);
                                }
                            }
                        }
                        break;
                    case EventCode.MemArea:
                    case EventCode.MemAreaV:
                    case EventCode.MemAreaA:
                        {
                            ((NameToken)token).IndexOffset = dataOffset;
                            ushort length = ((NameToken)token).DataOffset;
                            byte[] data = new byte[length];
                            Array.Copy(formulaBytes, dataOffset, data, 0, length);
                            dataOffset += length;
                            // The nested stream's cells are added to this collection; the nested
                            // call starts with its own empty collection.
                            cells.AddRange(CollectCells(data, worksheet));
                        }
                        break;
                    case EventCode.Ref3d:
                    case EventCode.Ref3dV:
                    case EventCode.Ref3dA:
                        {
                            AreaReference reference = (AreaReference)token;
                            int externSheet = worksheet.parentWorkbook.referenceTable.GetFirstOffset(reference.SheetIndex);
                            if (worksheet.parentWorkbook.externalSheets[externSheet].Kind != OptionFlags.Internal)
                            {
                                break;
                            }
                            for (int sheet = worksheet.parentWorkbook.referenceTable.GetSecondOffset(reference.SheetIndex); sheet <= worksheet.parentWorkbook.referenceTable.GetThirdOffset(reference.SheetIndex); sheet++)
                            {
                                if (sheet < worksheet.parentWorkbook.Worksheets.Count)
                                {
                                    cells.AddUnique(worksheet.parentWorkbook.Worksheets[sheet][(int)reference.FirstRow, (int)reference.FirstColumn]);
                                }
                            }
                        }
                        break;
                    case EventCode.Area3d:
                    case EventCode.Area3dV:
                    case EventCode.Area3dA:
                        {
                            ExternArea3DPtg externArea = (ExternArea3DPtg)token;
                            // Whole rows and columns are skipped before the sheet lookup; only
                            // bounded 3-D areas on internal sheets are expanded.
                            if (externArea.FirstRow == 0u && externArea.LastRow == 65535u || externArea.FirstColumn == 0u && externArea.LastColumn == 256u)
                            {
                                break;
                            }
                            int externSheet = worksheet.parentWorkbook.referenceTable.GetFirstOffset(externArea.SheetIndex);
                            if (worksheet.parentWorkbook.externalSheets[externSheet].Kind != OptionFlags.Internal)
                            {
                                break;
                            }
                            for (int sheet = worksheet.parentWorkbook.referenceTable.GetSecondOffset(externArea.SheetIndex); sheet <= worksheet.parentWorkbook.referenceTable.GetThirdOffset(externArea.SheetIndex); sheet++)
                            {
                                for (int row = (int)externArea.FirstRow; row <= externArea.LastRow; row++)
                                {
                                    for (int column = (int)externArea.FirstColumn; column <= externArea.LastColumn; column++)
                                    {
                                        if (sheet < worksheet.parentWorkbook.Worksheets.Count)
                                        {
                                            cells.AddUnique(worksheet.parentWorkbook.Worksheets[sheet][row, column]);
                                        }
                                    }
                                }
                            }
                        }
                        break;
                }
            }
            formulaByteCount += token.Size;
        }
        return cells;
    }

    /// <summary>
    /// Returns a one-based sheet number when every internal 3-D reference in the formula points at
    /// the same single sheet. Example: two references that both point at sheet 2 give 3. A
    /// reference spanning several sheets, or two references to different sheets, gives 0, and so
    /// does a formula with no internal 3-D reference, since sheet stays -1.
    /// </summary>
    public static uint GetSingleColumnIndex(byte[] formulaBytes, Workbook workbook)
    {
        ushort formulaByteCount = 2;
        ushort formulaSize = (ushort)(BitConverter.ToUInt16(formulaBytes, 0) + formulaByteCount);
        // -1 means no sheet seen yet; the first single-sheet reference fixes it and every later
        // one must match it.
        int sheet = -1;

        while (formulaByteCount < formulaSize)
        {
            BiffRecord token = BiffRecord.Create(formulaBytes, formulaByteCount);
            ViewKind kind = token.Options;
            if (kind == ViewKind.Constant || kind == ViewKind.Operand)
            {
                switch (token.recordType)
                {
                    case EventCode.Ref3d:
                    case EventCode.Ref3dV:
                    case EventCode.Ref3dA:
                        {
                            AreaReference reference = (AreaReference)token;
                            int externSheet = workbook.referenceTable.GetFirstOffset(reference.SheetIndex);
                            if (workbook.externalSheets[externSheet].Kind != OptionFlags.Internal)
                            {
                                // References to other books are skipped: this break leaves the
                                // switch, not the loop.
                                break;
                            }
                            // A single sheet has equal first and last offsets; any other case
                            // falls through to the return of 0.
                            if (workbook.referenceTable.GetSecondOffset(reference.SheetIndex) == workbook.referenceTable.GetThirdOffset(reference.SheetIndex))
                            {
                                if (sheet == -1 || sheet == workbook.referenceTable.GetSecondOffset(reference.SheetIndex))
                                {
                                    sheet = workbook.referenceTable.GetSecondOffset(reference.SheetIndex);
                                    // Leaves the switch and keeps scanning the stream.
                                    break;
                                }
                            }
                            return 0u;
                        }
                    case EventCode.Area3d:
                    case EventCode.Area3dV:
                    case EventCode.Area3dA:
                        {
                            ExternArea3DPtg externArea = (ExternArea3DPtg)token;
                            int externSheet = workbook.referenceTable.GetFirstOffset(externArea.SheetIndex);
                            if (workbook.externalSheets[externSheet].Kind != OptionFlags.Internal)
                            {
                                break;
                            }
                            if (workbook.referenceTable.GetSecondOffset(externArea.SheetIndex) == workbook.referenceTable.GetThirdOffset(externArea.SheetIndex))
                            {
                                if (sheet == -1 || sheet == workbook.referenceTable.GetSecondOffset(externArea.SheetIndex))
                                {
                                    sheet = workbook.referenceTable.GetSecondOffset(externArea.SheetIndex);
                                    break;
                                }
                            }
                            return 0u;
                        }
                }
            }
            formulaByteCount += token.Size;
        }
        // Adds one so that 0 can mean no single sheet.
        return (uint)(sheet + 1);
    }

    /// <summary>
    /// Gets the value behind a single-cell 3-D reference. Internal sheets are read directly;
    /// external references return the value cached on the token. Other record kinds, and an
    /// out-of-range index on any of the lookups, give null.
    /// </summary>
    internal static object ResolveReferenceValue(AreaReference reference, Cell cell)
    {
        ushort sheetIndex = reference.SheetIndex;
        try
        {
            int externSheet = cell.worksheet.parentWorkbook.referenceTable.GetFirstOffset(sheetIndex);
            if (cell.worksheet.parentWorkbook.externalSheets[externSheet].Kind == OptionFlags.Internal)
            {
                // Only the first sheet of the range and the first row and column are read.
                return cell.worksheet.parentWorkbook.Worksheets[cell.worksheet.parentWorkbook.referenceTable.GetSecondOffset(sheetIndex)][(int)reference.FirstRow, (int)reference.FirstColumn].Value;
            }
            if (cell.worksheet.parentWorkbook.externalSheets[externSheet].Kind == OptionFlags.External)
            {
                // For other books the value comes from the token, which EvaluateTokens fills
                // through SetCachedValue.
                return reference.GetValue();
            }
        }
        catch (IndexOutOfRangeException)
        {
            return null;
        }
        return null;
    }

    /// <summary>
    /// Hands both operands and the cell to the operator. In EvaluateTokens, first is the value
    /// popped first, which is the right-hand operand in postfix order, and second is the left-hand
    /// one.
    /// </summary>
    internal static object ApplyOperator(ComparisonToken operatorToken, Stack stack, object first, object second, Cell cell)
    {
        return operatorToken.Evaluate(first, second, cell);
    }

    /// <summary>
    /// Evaluates a cell's formula and turns a reference-shaped result into a plain value. Shared
    /// formulas are found through the anchor position stored in their first token, and this cell's
    /// row and column distance from that anchor selects the element or cell of an array or area
    /// result.
    /// </summary>
    public static object EvaluateFormula(byte[] formulaBytes, Cell cell)
    {
        ushort formulaByteCount = 2;
        bool shared = false;
        int rowOffset = 0;
        int columnOffset = 0;
        byte[] tokens;

        // When the first token byte is not 1, the bytes are evaluated as they are.
        if (formulaBytes[formulaByteCount] != 1 || (int)(cell.reservedFlags & 8u) == 1)
        {
            tokens = formulaBytes;
        }
        else
        {
            // Otherwise the first token holds the row and column of the shared formula's anchor
            // cell.
            ReferenceIndexPtg sharedReference = (ReferenceIndexPtg)BiffRecord.Create(formulaBytes, formulaByteCount);
            uint sharedRow = sharedReference.FirstValue;
            uint sharedColumn = sharedReference.SecondValue;
            // The stored shared formula is keyed by row, a decoded constant and column; without a
            // stored entry the result is null rather than an error.
            if (!cell.worksheet.rowFormats.ContainsKey(sharedRow.ToString() + StringDecoder.Decode(XorHelper.XorString("", 58957), 63109) + sharedColumn.ToString()))
            {
                return null;
            }
            tokens = cell.worksheet.rowFormats[sharedRow.ToString() + StringDecoder.Decode(XorHelper.XorString("", 58957), 63109) + sharedColumn.ToString()].Tail;
            // Offsets of this cell from the anchor. Example: anchor at row 4, cell at row 6, same
            // column gives rowOffset 2 and columnOffset 0.
            rowOffset = (int)(cell.RowIndex - sharedRow);
            columnOffset = (int)(cell.ColumnIndex - sharedColumn);
            shared = true;
        }

        object result;
        try
        {
            result = EvaluateTokens(tokens, cell);
        }
        catch (Exception ex)
        {
            if (CalcError != null)
            {
                CalcError(cell, new ExceptionEventArgs(ex));
                return cell.Value;
            }
            throw;
        }
        // A null result is shown as 0.
        if (result == null)
        {
            return 0;
        }

        Type resultType = result.GetType();
        // Exact type checks, so subclasses of these token types fall through to the later checks.
        if (resultType == typeof(ArrayPtg))
        {
            if (shared)
            {
                // A shared array result gives the element matching this cell's distance from the
                // anchor. Example: offsets (2, 0) give element [2, 0].
                return (((ArrayPtg)result).GetValue() as object[,])[rowOffset, columnOffset];
            }
            // A single cell gets the top-left element of an array result.
            return (((ArrayPtg)result).GetValue() as object[,])[0, 0];
        }
        if (resultType == typeof(Area3DPtg))
        {
            Area3DPtg area = (Area3DPtg)result;
            if (shared)
            {
                // For a shared formula the area is shifted by the cell's distance from the anchor,
                // and what the sheet indexer returns for that position is the result.
                return area.Sheet[(int)(area.FirstRow + rowOffset), (int)(area.FirstColumn + columnOffset)];
            }
            CellAddress address = cell.GetAddress();
            // A one-column area gives the value in the formula's own row when that row is inside
            // the area. Example: an area on column 1, rows 0 to 9, evaluated from row 4 gives the
            // value at row 4, column 1.
            if (area.LastColumn - area.FirstColumn == 0u && address.Row >= area.FirstRow && address.Row <= area.LastRow)
            {
                return cell.worksheet[address.Row, (int)area.FirstColumn].Value;
            }
            // A one-row area gives the value in the formula's own column when that column is
            // inside the area.
            if (area.LastRow - area.FirstRow == 0u && address.Column >= area.FirstColumn && address.Column <= area.LastColumn)
            {
                return cell.worksheet[(int)area.FirstRow, address.Column].Value;
            }
            // An area that neither test matches gives the VALUE error.
            return FORMULAERROR.VALUE;
        }
        if (resultType == typeof(ExternArea3DPtg))
        {
            ExternArea3DPtg externArea = (ExternArea3DPtg)result;
            int externSheet = cell.worksheet.parentWorkbook.referenceTable.GetFirstOffset(externArea.SheetIndex);
            Worksheet sheet;
            // Internal 3-D areas use the same rules as local areas, on the first sheet of the
            // range.
            if (cell.worksheet.parentWorkbook.externalSheets[externSheet].Kind == OptionFlags.Internal)
            {
                sheet = cell.worksheet.parentWorkbook.Worksheets[cell.worksheet.parentWorkbook.referenceTable.GetSecondOffset(externArea.SheetIndex)];
                if (shared)
                {
                    return sheet[(int)(externArea.FirstRow + rowOffset), (int)(externArea.FirstColumn + columnOffset)];
                }
                CellAddress address = cell.GetAddress();
                if (externArea.LastColumn - externArea.FirstColumn == 0u && address.Row >= externArea.FirstRow && address.Row <= externArea.LastRow)
                {
                    return sheet[address.Row, (int)externArea.FirstColumn].Value;
                }
                if (externArea.LastRow - externArea.FirstRow == 0u && address.Column >= externArea.FirstColumn && address.Column <= externArea.LastColumn)
                {
                    return sheet[(int)externArea.FirstRow, address.Column].Value;
                }
                return FORMULAERROR.VALUE;
            }
            // Record kinds other than internal and external return the token itself.
            if (cell.worksheet.parentWorkbook.externalSheets[externSheet].Kind != OptionFlags.External)
            {
                return result;
            }
            SheetRecord externalSheet = cell.worksheet.parentWorkbook.externalSheets[externSheet];
            // For another book the file named by the record's raw text is loaded into a new
            // document with this workbook's registration settings, and the sheet at the first
            // offset is used. The file is loaded on every such evaluation.
            Spreadsheet document = new Spreadsheet();
            document.RegistrationName = cell.worksheet.parentWorkbook.spreadsheet.GetRegistrationName();
            document.RegistrationKey = cell.worksheet.parentWorkbook.spreadsheet.GetRegistrationKey();
            document.LoadFromFile(externalSheet.RawText);
            Workbook externalWorkbook = document.activeWorkbook;
            sheet = externalWorkbook.Worksheets[cell.worksheet.parentWorkbook.referenceTable.GetSecondOffset(externArea.SheetIndex)];
            if (shared)
            {
                return sheet[(int)(externArea.FirstRow + rowOffset), (int)(externArea.FirstColumn + columnOffset)];
            }
            CellAddress externalAddress = cell.GetAddress();
            if (externArea.LastColumn - externArea.FirstColumn == 0u && externalAddress.Row >= externArea.FirstRow && externalAddress.Row <= externArea.LastRow)
            {
                return sheet[externalAddress.Row, (int)externArea.FirstColumn].Value;
            }
            if (externArea.LastRow - externArea.FirstRow == 0u && externalAddress.Column >= externArea.FirstColumn && externalAddress.Column <= externArea.LastColumn)
            {
                return sheet[(int)externArea.FirstRow, externalAddress.Column].Value;
            }
            return FORMULAERROR.VALUE;
        }
        // A plain reference result is read from the formula's own worksheet; an empty cell gives
        // 0.
        if (resultType == typeof(CellReference))
        {
            result = cell.worksheet[(int)((CellReference)result).Row, (int)((CellReference)result).Column].Value;
            if (result == null)
            {
                return 0;
            }
            return result;
        }
        // A single-cell 3-D result goes through ResolveReferenceValue; no value gives 0.
        if (resultType == typeof(AreaReference))
        {
            result = ResolveReferenceValue((AreaReference)result, cell);
            if (result == null)
            {
                return 0;
            }
            return result;
        }
        // Constant tokens give their stored value.
        if (result is ValueRecord)
        {
            return ((ValueRecord)result).GetValue();
        }
        return result;
    }

    /// <summary>
    /// Runs the postfix token stream on an object stack. Constants and references are pushed as
    /// tokens, operators and functions pop their inputs and push results, and attribute tokens move
    /// the read position for conditional branches. Defined names are evaluated by a recursive call
    /// on their own formula bytes with the same cell. The top of the stack is returned.
    /// </summary>
    public static object EvaluateTokens(byte[] formulaBytes, Cell cell)
    {
        Stack stack = new Stack();
        Workbook workbook = cell.worksheet.parentWorkbook;
        ushort formulaByteCount = 2;
        ushort formulaSize = (ushort)(BitConverter.ToUInt16(formulaBytes, 0) + formulaByteCount);
        // Trailing data starts after the tokens; array tokens read from here in order.
        ushort dataOffset = formulaSize;

        while (formulaByteCount < formulaSize)
        {
            BiffRecord token = BiffRecord.Create(formulaBytes, formulaByteCount);
            switch (token.Options)
            {
                case ViewKind.Constant:
                    {
                        EventCode code = token.recordType;
                        // Arrays read their elements from trailing data and advance the offset;
                        // every other constant is pushed as a ValuePtgBase token.
                        if (code == EventCode.Array || code == EventCode.ArrayV || code == EventCode.ArrayA)
                        {
                            ArrayPtg array = (ArrayPtg)token;
                            array.ReadArray(dataOffset, workbook.Locale);
                            dataOffset += array.EncodedSize;
                            stack.Push(array);
                        }
                        else
                        {
                            stack.Push((ValuePtgBase)token);
                        }
                    }
                    break;
                case ViewKind.Operand:
                    switch (token.recordType)
                    {
                        case EventCode.Name:
                        case EventCode.NameV:
                        case EventCode.NameA:
                            {
                                // The token's ExternalIndex is used directly as the name's
                                // position in the workbook's list.
                                DefinedName definedName = workbook.Names[((ExternalIndexToken)token).ExternalIndex];
                                // A name with a formula pushes the evaluated result of that
                                // formula; a name without one pushes its own text.
                                if (definedName.FormulaBytes != null)
                                {
                                    stack.Push(EvaluateTokens(definedName.FormulaBytes, cell));
                                    break;
                                }
                                stack.Push(definedName.Name);
                            }
                            break;
                        case EventCode.NameX:
                        case EventCode.NameXV:
                        case EventCode.NameXA:
                            {
                                IndexPairToken nameToken = (IndexPairToken)token;
                                SheetRecord externalSheet = workbook.externalSheets[workbook.referenceTable.GetFirstOffset(nameToken.FirstIndex)];
                                // Add-in names push their object name so the function that follows
                                // can find the add-in; a missing record pushes nothing.
                                if (externalSheet.Kind == OptionFlags.AddIn)
                                {
                                    BiffRecord2 addInRecord = externalSheet.GetFormat(nameToken.LastIndex);
                                    if (addInRecord == null || !(addInRecord is ObjectRecord))
                                    {
                                        break;
                                    }
                                    stack.Push(((ObjectRecord)addInRecord).ObjectName);
                                    break;
                                }
                                // DDE names: the link text gives a file name and the format record
                                // gives a topic, which together select a cell or range in another
                                // file.
                                if (externalSheet.Kind == OptionFlags.Dde)
                                {
                                    string link = externalSheet.RawText;
                                    int slash = link.LastIndexOf('\\');
                                    if (slash >= 0)
                                    {
                                        link = link.Replace(StringDecoder.Decode(XorHelper.XorString("", 59074), 60811), StringDecoder.Decode(XorHelper.XorString("", 61398), 60605));
                                    }
                                    else
                                    {
                                        link = link.Replace('\u0003', '|');
                                    }
                                    string[] linkParts = link.Split(new char[] { '|' });
                                    string fileName;
                                    // The file name is the second '|' part when it exists and is
                                    // not empty; otherwise the whole link text is used.
                                    // Surrounding single quotes are then trimmed.
                                    if (linkParts.Length > 1 && linkParts[1] != null && linkParts[1] != "")
                                    {
                                        fileName = linkParts[1];
                                    }
                                    else
                                    {
                                        fileName = link;
                                    }
                                    fileName = fileName.Trim(new char[] { '\'' });
                                    BiffRecord2 topicRecord = externalSheet.GetFormat(nameToken.LastIndex);
                                    string topic = "";
                                    if (topicRecord != null && topicRecord is ObjectRecord)
                                    {
                                        topic = ((ObjectRecord)topicRecord).ObjectName;
                                    }
                                    // Leading and trailing '!' are trimmed from the topic; its
                                    // last remaining '!' then separates the sheet part from the
                                    // cell part.
                                    topic = topic.Trim(new char[] { '!' });
                                    if (fileName != null && fileName.Length > 0 && topic.Length > 0)
                                    {
                                        // The other file is read only when external updating is
                                        // enabled and the file exists; otherwise the cell's
                                        // current value stands in for the link.
                                        if (workbook.ExternalReferenceUpdate2 && File.Exists(fileName))
                                        {
                                            Spreadsheet document = new Spreadsheet();
                                            document.RegistrationName = workbook.spreadsheet.GetRegistrationName();
                                            document.RegistrationKey = workbook.spreadsheet.GetRegistrationKey();
                                            document.LoadFromFile(fileName);
                                            Workbook externalWorkbook = document.activeWorkbook;
                                            string sheetPart = topic.Substring(0, topic.LastIndexOf('!'));
                                            string cellPart = topic.Substring(topic.LastIndexOf('!') + 1);
                                            int colon = sheetPart.IndexOf(':');
                                            BiffRecord linkedReference;
                                            // The same test as TryParseOperand: a ':' after any
                                            // '[' in the sheet part, or any ':' in the cell part,
                                            // means a range. Example: "Sheet1!A1:B2" takes the
                                            // range path and "Sheet1!A1" the single-cell path.
                                            if (colon > -1 && colon > sheetPart.IndexOf('[') || cellPart.IndexOf(':') > -1)
                                            {
                                                linkedReference = ParseFileReference("[" + fileName + "]" + sheetPart, cellPart, workbook);
                                            }
                                            else
                                            {
                                                linkedReference = ParseFileCellReference(sheetPart, cellPart, externalWorkbook);
                                            }
                                            stack.Push(linkedReference);
                                            break;
                                        }
                                        stack.Push(cell.Value);
                                        break;
                                    }
                                    // A missing file name or topic makes the name evaluate to the
                                    // NAME error.
                                    stack.Push(FORMULAERROR.NAME);
                                    break;
                                }
                                // Kinds other than add-in, DDE and external push nothing here.
                                if (externalSheet.Kind != OptionFlags.External)
                                {
                                    break;
                                }
                                StringBuilder externalName = new StringBuilder();
                                // Names in a book whose text ends with a specific four-character
                                // decoded suffix (compared in lower case) are not evaluated. The
                                // whole evaluation then throws when the option is set or CalcError
                                // has a subscriber, and otherwise returns the NAME error, dropping
                                // the rest of the stack.
                                if (externalSheet.RawText.Substring(externalSheet.RawText.Length - 4).ToLower() == StringDecoder.Decode(XorHelper.XorString("", 59873), 61976))
                                {
                                    if (workbook.spreadsheet.Options.ThrowExceptionOnCalculateError || CalcError != null)
                                    {
                                        throw new FormulaCalculationException(StringDecoder.Decode(XorHelper.XorString("", 58998), 62243));
                                    }
                                    return FORMULAERROR.NAME;
                                }
                                // Otherwise the name's text is built the same way as the
                                // external-name text in the token-to-text walk and pushed as a
                                // StringBuilder.
                                externalName.Append(externalSheet.RawText);
                                externalName.Append(StringDecoder.Decode(XorHelper.XorString("", 60617), 58604));
                                ObjectRecord nameRecord = externalSheet.GetFormat(nameToken.LastIndex);
                                if (nameRecord != null)
                                {
                                    int sheetIndex = nameRecord.ObjectIndex;
                                    if (sheetIndex > 0)
                                    {
                                        externalName.Insert(0, StringDecoder.Decode(XorHelper.XorString("", 58114), 63598));
                                        externalName.Insert(externalName.Length - 1, StringDecoder.Decode(XorHelper.XorString("", 58847), 61432));
                                        externalName.Insert(externalName.Length - 1, externalSheet.GetName(sheetIndex - 1));
                                    }
                                    externalName.Append(nameRecord.ObjectName);
                                }
                                stack.Push(externalName);
                            }
                            break;
                        case EventCode.Ref3d:
                        case EventCode.Ref3dV:
                        case EventCode.Ref3dA:
                            {
                                // The token collects the sheets it covers and a cached value; any
                                // out-of-range index while doing so turns it into the REF error.
                                AreaReference reference = (AreaReference)token;
                                try
                                {
                                    int externSheet = workbook.referenceTable.GetFirstOffset(reference.SheetIndex);
                                    if (workbook.externalSheets[externSheet].Kind == OptionFlags.Internal)
                                    {
                                        // Internal: the workbook's worksheets from the first to
                                        // the last offset of the reference-table entry.
                                        SheetList sheets = new SheetList();
                                        for (int sheet = workbook.referenceTable.GetSecondOffset(reference.SheetIndex); sheet <= workbook.referenceTable.GetThirdOffset(reference.SheetIndex); sheet++)
                                        {
                                            sheets.Add(workbook.Worksheets[sheet]);
                                        }
                                        reference.Sheets = sheets.ToArray();
                                    }
                                    else if (workbook.externalSheets[externSheet].Kind == OptionFlags.External)
                                    {
                                        SheetRecord externalSheet = workbook.externalSheets[externSheet];
                                        // The file name comes from the record through FindName
                                        // with the workbook's ThemeName.
                                        string fileName = externalSheet.FindName(workbook.ThemeName);
                                        // With updating enabled and the file present, the other
                                        // book is loaded and its sheets are found by the names
                                        // stored in the record.
                                        if (workbook.ExternalReferenceUpdate2 && File.Exists(fileName))
                                        {
                                            Spreadsheet document = new Spreadsheet();
                                            document.RegistrationName = workbook.spreadsheet.GetRegistrationName();
                                            document.RegistrationKey = workbook.spreadsheet.GetRegistrationKey();
                                            document.LoadFromFile(fileName);
                                            SheetList sheets = new SheetList();
                                            for (int sheet = workbook.referenceTable.GetSecondOffset(reference.SheetIndex); sheet <= workbook.referenceTable.GetThirdOffset(reference.SheetIndex); sheet++)
                                            {
                                                sheets.Add(document.Workbook.Worksheets[externalSheet.GetName(sheet)]);
                                            }
                                            reference.Sheets = sheets.ToArray();
                                        }
                                        else
                                        {
                                            // Otherwise placeholder worksheets are built from the
                                            // record's cached blocks: a block's Format is its row,
                                            // ColumnFlags to RowFlags is its column span, and
                                            // GetCellValue reads one column's value.
                                            SheetList sheets = new SheetList();
                                            for (int sheet = workbook.referenceTable.GetSecondOffset(reference.SheetIndex); sheet <= workbook.referenceTable.GetThirdOffset(reference.SheetIndex); sheet++)
                                            {
                                                sheets.Add(new Worksheet(externalSheet.GetName(sheet), workbook));
                                                RecordList blocks = externalSheet.extras.GetByIndex(sheet);
                                                for (int k = 0; k < blocks.Count; k++)
                                                {
                                                    // Only the block holding the reference's own row and
                                                    // column fills a value, so each placeholder sheet
                                                    // has just that one cell set.
                                                    if (reference.FirstRow == blocks[k].Format && reference.FirstColumn >= blocks[k].ColumnFlags && reference.FirstColumn <= blocks[k].RowFlags)
                                                    {
                                                        sheets[sheets.Count - 1].Cell((int)reference.FirstRow, (int)reference.FirstColumn).Value = blocks[k].GetCellValue((int)reference.FirstColumn);
                                                    }
                                                }
                                            }
                                            reference.Sheets = sheets.ToArray();
                                        }
                                    }
                                    // The value is read from the first sheet of the range; a
                                    // formula cell is calculated first so the cached value is
                                    // current.
                                    Cell target = reference.Sheets[0][(int)reference.FirstRow, (int)reference.FirstColumn];
                                    if (target.CellKind == CellType.FORMULA)
                                    {
                                        target.Calculate();
                                    }
                                    // The cached value is what ResolveReferenceValue returns for
                                    // other books, and the pushed token lets functions see the
                                    // reference itself.
                                    reference.SetCachedValue(target.Value);
                                    stack.Push(reference);
                                }
                                catch (IndexOutOfRangeException)
                                {
                                    stack.Push(FORMULAERROR.REF);
                                }
                            }
                            break;
                        case EventCode.Area3d:
                        case EventCode.Area3dV:
                        case EventCode.Area3dA:
                            {
                                ExternArea3DPtg externArea = (ExternArea3DPtg)token;
                                try
                                {
                                    int externSheet = workbook.referenceTable.GetFirstOffset(externArea.SheetIndex);
                                    if (workbook.externalSheets[externSheet].Kind == OptionFlags.Internal)
                                    {
                                        // 3-D areas get their sheets the same ways as single-cell
                                        // 3-D references.
                                        SheetList sheets = new SheetList();
                                        for (int sheet = workbook.referenceTable.GetSecondOffset(externArea.SheetIndex); sheet <= workbook.referenceTable.GetThirdOffset(externArea.SheetIndex); sheet++)
                                        {
                                            sheets.Add(workbook.Worksheets[sheet]);
                                        }
                                        externArea.Sheets = sheets.ToArray();
                                    }
                                    else if (workbook.externalSheets[externSheet].Kind == OptionFlags.External)
                                    {
                                        SheetRecord externalSheet = workbook.externalSheets[externSheet];
                                        string fileName = externalSheet.FindName(workbook.ThemeName);
                                        if (workbook.ExternalReferenceUpdate2 && File.Exists(fileName))
                                        {
                                            Spreadsheet document = new Spreadsheet();
                                            document.RegistrationName = workbook.spreadsheet.GetRegistrationName();
                                            document.RegistrationKey = workbook.spreadsheet.GetRegistrationKey();
                                            document.LoadFromFile(fileName);
                                            SheetList sheets = new SheetList();
                                            for (int sheet = workbook.referenceTable.GetSecondOffset(externArea.SheetIndex); sheet <= workbook.referenceTable.GetThirdOffset(externArea.SheetIndex); sheet++)
                                            {
                                                sheets.Add(document.Workbook.Worksheets[externalSheet.GetName(sheet)]);
                                            }
                                            externArea.Sheets = sheets.ToArray();
                                        }
                                        else
                                        {
                                            SheetList sheets = new SheetList();
                                            int firstSheet = workbook.referenceTable.GetSecondOffset(externArea.SheetIndex);
                                            for (int sheet = firstSheet; sheet <= workbook.referenceTable.GetThirdOffset(externArea.SheetIndex); sheet++)
                                            {
                                                sheets.Add(new Worksheet(externalSheet.GetName(sheet), workbook));
                                                // Block lists are indexed from the first sheet of
                                                // the range here, so the first sheet uses list 0.
                                                RecordList blocks = externalSheet.extras.GetByIndex(sheet - firstSheet);
                                                for (int k = 0; k < blocks.Count; k++)
                                                {
                                                    // Each cached block whose row lies inside the area
                                                    // fills every one of its columns that also lies
                                                    // inside the area.
                                                    if (externArea.FirstRow <= blocks[k].Format && externArea.LastRow >= blocks[k].Format)
                                                    {
                                                        for (int column = blocks[k].ColumnFlags; column <= blocks[k].RowFlags; column++)
                                                        {
                                                            if (externArea.FirstColumn <= column && externArea.LastColumn >= column)
                                                            {
                                                                sheets[sheets.Count - 1].Cell(blocks[k].Format, column).Value = blocks[k].GetCellValue(column);
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            externArea.Sheets = sheets.ToArray();
                                        }
                                    }
                                    // Unlike single-cell references, no value is cached; functions
                                    // and EvaluateFormula read the area through its sheets.
                                    stack.Push(externArea);
                                }
                                catch (IndexOutOfRangeException)
                                {
                                    stack.Push(FORMULAERROR.REF);
                                }
                            }
                            break;
                        case EventCode.RefErr3d:
                        case EventCode.RefErr3dV:
                        case EventCode.RefErr3dA:
                            // Deleted references push the value their token gives, so later
                            // operators see an error value.
                            stack.Push(((ReferenceErrorWithIndexToken)token).GetValue());
                            break;
                        case EventCode.AreaErr:
                        case EventCode.AreaErrV:
                        case EventCode.AreaErrA:
                            stack.Push(((RefErrorPtg)token).GetValue());
                            break;
                        case EventCode.AreaErr3d:
                        case EventCode.AreaErr3dV:
                        case EventCode.AreaErr3dA:
                            stack.Push(((ExternRefErrorPtg)token).GetValue());
                            break;
                        case EventCode.Area:
                        case EventCode.AreaV:
                        case EventCode.AreaA:
                            {
                                // Plain areas are tied to the formula's own worksheet before being
                                // pushed.
                                Area3DPtg area = (Area3DPtg)token;
                                area.Sheet = cell.worksheet;
                                stack.Push(area);
                            }
                            break;
                        case EventCode.RefErr:
                        case EventCode.RefErrV:
                        case EventCode.RefErrA:
                            // A deleted plain reference ends the whole evaluation with the REF
                            // error, whatever is on the stack.
                            return FORMULAERROR.REF;
                        case EventCode.Ref:
                        case EventCode.RefV:
                        case EventCode.RefA:
                            {
                                CellReference cellReference = (CellReference)token;
                                cellReference.Sheet = cell.worksheet;
                                // The current value of the referenced cell is cached on the token
                                // at push time.
                                cellReference.cachedValue = cell.worksheet[(int)cellReference.Row, (int)cellReference.Column].Value;
                                stack.Push(cellReference);
                            }
                            break;
                    }
                    break;
                case ViewKind.Binary:
                    {
                        // The right operand is popped first. Only operands that are FORMULAERROR
                        // values themselves are caught here, and when both are errors the right
                        // one's error is the result; reference tokens whose cells hold errors go
                        // on to the operator.
                        object first = stack.Pop();
                        object second = stack.Pop();
                        if (first is FORMULAERROR)
                        {
                            stack.Push(first);
                            break;
                        }
                        if (second is FORMULAERROR)
                        {
                            stack.Push(second);
                            break;
                        }
                        stack.Push(ApplyOperator((ComparisonToken)token, stack, first, second, cell));
                    }
                    break;
                case ViewKind.Unary:
                    // Unary operators pop one value and push their result.
                    stack.Push((token as UnaryOperator).Evaluate(stack.Pop()));
                    break;
                case ViewKind.Function:
                    switch (token.recordType)
                    {
                        case EventCode.Func:
                        case EventCode.FuncV:
                        case EventCode.FuncA:
                            // The function pops its own fixed number of arguments from the shared
                            // stack.
                            stack.Push(FormulaFunctions.InvokeFunction(((IntegerPtg)token).Index, stack, cell));
                            break;
                        case EventCode.FuncVar:
                        case EventCode.FuncVarV:
                        case EventCode.FuncVarA:
                            {
                                RefOffsetPtg call = (RefOffsetPtg)token;
                                // Row is the function index and Column the argument count, as set
                                // by CompileFormula.
                                stack.Push(FormulaFunctions.EvaluateFunctionCall(call.Row, call.Column, stack, cell));
                            }
                            break;
                    }
                    break;
                case ViewKind.Control:
                    // Only attribute tokens change evaluation; parenthesis tokens are skipped
                    // because postfix order already encodes grouping.
                    if (token.recordType != EventCode.Attr)
                    {
                        break;
                    }
                    switch (((AttrPtg)token).Flags)
                    {
                        case 8:
                            // Flag 8 jumps forward by the stored offset plus one; the token's own
                            // size is added at the end of the loop. The true branch of a condition
                            // ends with this token, so it jumps over the false branch.
                            formulaByteCount += (ushort)(((AttrPtg)token).GetUInt16(2) + 1);
                            break;
                        case 16:
                            // Flag 16 evaluates function 4 on the stack.
                            stack.Push(FormulaFunctions.InvokeFunction(4, stack, cell));
                            break;
                        // Flag 2 is a condition test: the condition is popped and unwrapped from a
                        // constant token.
                        case 2:
                            {
                                object condition = stack.Pop();
                                condition = condition is ValueRecord ? ((ValueRecord)condition).GetValue() : condition;
                                if (condition is FORMULAERROR)
                                {
                                    // The error is the value of the IF: the skip that ends the true branch jumps past it.
                                    stack.Push(condition);
                                    // The stored offset leads to the token at the end of the true
                                    // branch, read here as an attribute; its offset plus one is
                                    // then added as well, and that token's size is added at the
                                    // end of the loop.
                                    formulaByteCount += ((AttrPtg)token).GetUInt16(2);
                                    token = BiffRecord.Create(formulaBytes, formulaByteCount);
                                    formulaByteCount += (ushort)(((AttrPtg)token).GetUInt16(2) + 1);
                                    break;
                                }
                                // A true condition continues straight into the true branch.
                                if (Convert.ToBoolean(condition))
                                {
                                    break;
                                }
                                // A false condition jumps by the stored offset; with the token
                                // size added at the end of the loop, reading resumes at the token
                                // checked next.
                                formulaByteCount += ((AttrPtg)token).GetUInt16(2);
                                BiffRecord nextToken = BiffRecord.Create(formulaBytes, (ushort)(formulaByteCount + token.Size));
                                // When reading resumes at a variable-argument call with function
                                // index 1, false and 0 are pushed before that call runs.
                                if (nextToken is RefOffsetPtg && ((RefOffsetPtg)nextToken).Row == 1)
                                {
                                    stack.Push(false);
                                    stack.Push(0);
                                }
                            }
                            break;
                    }
                    break;
            }
            formulaByteCount += token.Size;
        }
        // The top of the stack is the result and anything below it is ignored; an empty stack
        // makes Stack.Pop throw InvalidOperationException.
        return stack.Pop();
    }

    /// <summary>
    /// Looks for a reference-table entry that points at this workbook's own sheets with the given
    /// first and last sheet. Only the first internal record is searched: it is returned as
    /// externalSheetIndex, and referenceIndex stays -1 if it has no matching entry. Both stay -1
    /// when there is no internal record.
    /// </summary>
    private static void FindLocalSheetReference(ushort firstSheet, ushort lastSheet, Workbook workbook, out int referenceIndex, out int externalSheetIndex)
    {
        externalSheetIndex = -1;
        referenceIndex = -1;
        for (int sheet = 0; sheet < workbook.externalSheets.Count; sheet++)
        {
            if (workbook.externalSheets[sheet].Kind != OptionFlags.Internal)
            {
                continue;
            }
            externalSheetIndex = sheet;
            for (ushort entry = 0; entry < workbook.referenceTable.EntryCount; entry++)
            {
                if (workbook.referenceTable.GetFirstOffset(entry) == sheet && workbook.referenceTable.GetSecondOffset(entry) == firstSheet && workbook.referenceTable.GetThirdOffset(entry) == lastSheet)
                {
                    referenceIndex = entry;
                    return;
                }
            }
            // Returns after the first internal record even without a match, so later internal
            // records are never searched.
            return;
        }
    }

    /// <summary>
    /// Finds the record and entry for another book, then copies the needed cells into that record's
    /// cache so the values exist without reopening the file.
    /// </summary>
    private static void FindExternalReferenceAndCache(string fileName, CellRangeAddress range, ushort firstSheet, ushort lastSheet, Workbook workbook, Workbook externalWorkbook, out int referenceIndex, out int externalSheetIndex)
    {
        FindExternalReference(fileName, firstSheet, lastSheet, workbook, externalWorkbook, out referenceIndex, out externalSheetIndex);
        if (externalSheetIndex > -1)
        {
            CacheExternalRange(workbook.externalSheets[externalSheetIndex], firstSheet, lastSheet, range, externalWorkbook);
        }
    }

    /// <summary>
    /// Looks for external records whose raw text equals fileName and entries that match the sheet
    /// range. The loop goes on after a match, so externalSheetIndex ends as the last matching
    /// record, and referenceIndex keeps the last matching entry found in any of them.
    /// </summary>
    private static void FindExternalReference(string fileName, ushort firstSheet, ushort lastSheet, Workbook workbook, Workbook externalWorkbook, out int referenceIndex, out int externalSheetIndex)
    {
        externalSheetIndex = -1;
        referenceIndex = -1;
        for (int sheet = 0; sheet < workbook.externalSheets.Count; sheet++)
        {
            if (workbook.externalSheets[sheet].Kind != OptionFlags.External)
            {
                continue;
            }
            if (!(workbook.externalSheets[sheet].RawText == fileName))
            {
                continue;
            }
            externalSheetIndex = sheet;
            for (ushort entry = 0; entry < workbook.referenceTable.EntryCount; entry++)
            {
                if (workbook.referenceTable.GetFirstOffset(entry) == sheet && workbook.referenceTable.GetSecondOffset(entry) == firstSheet && workbook.referenceTable.GetThirdOffset(entry) == lastSheet)
                {
                    referenceIndex = entry;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Makes sure the external record's cache holds every cell of range on each sheet from
    /// firstSheet to lastSheet, copying values from the loaded book. Block lists are matched to
    /// sheets by their header's Offset2; a sheet without one gets a new header and one block per
    /// row.
    /// </summary>
    private static void CacheExternalRange(SheetRecord externalSheet, ushort firstSheet, ushort lastSheet, CellRangeAddress range, Workbook externalWorkbook)
    {
        int sheet = firstSheet;
        while (sheet <= lastSheet)
        {
            bool sheetFound = false;
            for (int listIndex = 0; listIndex < externalSheet.extras.Count; listIndex++)
            {
                RecordList blocks = externalSheet.extras.GetByIndex(listIndex);
                // A list belongs to this sheet only if its header names the sheet.
                if (blocks.Header.Offset2 != sheet)
                {
                    continue;
                }
                sheetFound = true;
                for (int row = range.FirstRow; row <= range.LastRow; row++)
                {
                    bool rowFound = false;
                    for (int k = 0; k < blocks.Count; k++)
                    {
                        CellBlockRecord block = blocks[k];
                        // Each row has at most one block; Format holds its row number.
                        if (block.Format == row)
                        {
                            rowFound = true;
                            // A block that already covers the whole column span is kept as is.
                            if (block.ColumnFlags <= range.FirstColumn && block.RowFlags >= range.LastColumn)
                            {
                                break;
                            }
                            // Otherwise the block is replaced by one covering the union of both
                            // spans. Example: a block on columns 2 to 4 and a range on columns 3
                            // to 6 give a new block on columns 2 to 6, with values read from the
                            // loaded sheet.
                            int firstColumn = block.ColumnFlags < range.FirstColumn ? block.ColumnFlags : range.FirstColumn;
                            int lastColumn = block.RowFlags > range.LastColumn ? block.RowFlags : range.LastColumn;
                            blocks.RemoveEntry(k);
                            blocks.InsertEntry(k, new CellBlockRecord((byte)firstColumn, (byte)lastColumn, (ushort)row, externalWorkbook.Worksheets[sheet]));
                            break;
                        }
                    }
                    // Rows with no block get a new block for exactly the range's columns.
                    if (!rowFound)
                    {
                        blocks.AddEntry(new CellBlockRecord((byte)range.FirstColumn, (byte)range.LastColumn, (ushort)row, externalWorkbook.Worksheets[sheet]));
                    }
                }
                // Only the first list for a sheet is updated.
                break;
            }
            if (!sheetFound)
            {
                // The header stores how many rows follow. Example: rows 3 to 7 give a count of 5
                // and five blocks.
                externalSheet.AddStyle(new ListHeaderRecord((short)(range.LastRow - range.FirstRow + 1), (ushort)sheet));
                for (int row = range.FirstRow; row <= range.LastRow; row++)
                {
                    externalSheet.AddFragment(new CellBlockRecord((byte)range.FirstColumn, (byte)range.LastColumn, (ushort)row, externalWorkbook.Worksheets[sheet]));
                }
            }
            sheet++;
        }
    }

    /// <summary>
    /// Turns a sheet-qualified range into an ExternArea3DPtg, finding or adding the external sheet
    /// record and reference-table entry it needs. A bracketed number selects a linked book already
    /// listed, a bracketed path is loaded from disk, and a name without brackets is a sheet of this
    /// workbook.
    /// </summary>
    internal static BiffRecord ParseFileReference(string sheetName, string address, Workbook workbook)
    {
        if (sheetName.IndexOf('[') > -1)
        {
            // Example: "'[Book.xls]Data'" gives sheet part "Data'", whose first quote is then
            // removed, giving "Data", and book part "'[Book.xls", which loses '[' and then its
            // first quote, giving "Book.xls".
            string sheetPart = sheetName.Substring(sheetName.IndexOf(']') + 1);
            if (sheetPart.IndexOf('\'') > -1)
            {
                sheetPart = sheetPart.Remove(sheetPart.IndexOf('\''), 1);
            }
            string bookPart = sheetName.Substring(0, sheetName.IndexOf(']'));
            bookPart = bookPart.Remove(bookPart.IndexOf('['), 1);
            if (bookPart.IndexOf('\'') > -1)
            {
                bookPart = bookPart.Remove(bookPart.IndexOf('\''), 1);
            }
            ushort firstSheet;
            ushort lastSheet;
            int referenceIndex;
            int bookIndex = 0;
            bool isBookIndex = false;
            try
            {
                // A book part that parses as an integer is a one-based position in externalSheets;
                // any parse failure means a file path.
                bookIndex = int.Parse(bookPart);
                isBookIndex = true;
            }
            catch
            {
                isBookIndex = false;
            }
            if (isBookIndex)
            {
                bookPart = workbook.externalSheets[bookIndex - 1].RawText;
                // 65535 stays in place for any sheet name not found in the record's name list.
                firstSheet = 65535;
                lastSheet = 65535;
                referenceIndex = -1;
                if (sheetPart.IndexOf(':') > -1)
                {
                    string firstName = sheetPart.Substring(0, sheetPart.IndexOf(':'));
                    string lastName = sheetPart.Substring(sheetPart.IndexOf(':') + 1);
                    // For "First:Last" both ends are searched over the whole list; with duplicate
                    // names the last match wins.
                    for (ushort n = 0; n < workbook.externalSheets[bookIndex - 1].NameCount; n++)
                    {
                        if (firstName == workbook.externalSheets[bookIndex - 1].GetName(n))
                        {
                            firstSheet = n;
                        }
                        if (lastName == workbook.externalSheets[bookIndex - 1].GetName(n))
                        {
                            lastSheet = n;
                        }
                    }
                }
                else
                {
                    for (ushort n = 0; n < workbook.externalSheets[bookIndex - 1].NameCount; n++)
                    {
                        if (sheetPart == workbook.externalSheets[bookIndex - 1].GetName(n))
                        {
                            firstSheet = n;
                            lastSheet = n;
                            break;
                        }
                    }
                }
                // An existing entry for the same book and sheet range is reused; otherwise one is
                // appended and its index, EntryCount - 1, goes into the token.
                if (workbook.referenceTable != null)
                {
                    for (ushort entry = 0; entry < workbook.referenceTable.EntryCount; entry++)
                    {
                        if (workbook.referenceTable.GetFirstOffset(entry) == bookIndex - 1 && workbook.referenceTable.GetSecondOffset(entry) == firstSheet && workbook.referenceTable.GetThirdOffset(entry) == lastSheet)
                        {
                            referenceIndex = entry;
                            break;
                        }
                    }
                }
                if (referenceIndex > -1)
                {
                    return new ExternArea3DPtg((ushort)referenceIndex, CellRangeAddress.GetCellRangeAddress(address));
                }
                if (workbook.referenceTable == null)
                {
                    workbook.referenceTable = new IndexTable();
                }
                workbook.referenceTable.AppendEntry((ushort)(bookIndex - 1), firstSheet, lastSheet);
                return new ExternArea3DPtg((ushort)(workbook.referenceTable.EntryCount - 1), CellRangeAddress.GetCellRangeAddress(address));
            }
            // A path is opened as a separate document and its sheet indexes are looked up by name.
            Spreadsheet document = new Spreadsheet();
            document.RegistrationName = workbook.spreadsheet.GetRegistrationName();
            document.RegistrationKey = workbook.spreadsheet.GetRegistrationKey();
            document.LoadFromFile(bookPart);
            if (sheetPart.IndexOf(':') > -1)
            {
                firstSheet = document.Workbook.Worksheets.IndexOf(sheetPart.Substring(0, sheetPart.IndexOf(':')));
                lastSheet = document.Workbook.Worksheets.IndexOf(sheetPart.Substring(sheetPart.IndexOf(':') + 1));
            }
            else
            {
                firstSheet = document.Workbook.Worksheets.IndexOf(sheetPart);
                lastSheet = firstSheet;
            }
            int externalSheetIndex;
            // Also caches the range's cells in the matching record, so the values stay available
            // without the file.
            FindExternalReferenceAndCache(bookPart, CellRangeAddress.GetCellRangeAddress(address), firstSheet, lastSheet, workbook, document.Workbook, out referenceIndex, out externalSheetIndex);
            if (referenceIndex > -1)
            {
                return new ExternArea3DPtg((ushort)referenceIndex, CellRangeAddress.GetCellRangeAddress(address));
            }
            // The book is listed but not with this sheet range, so only a reference-table entry is
            // added.
            if (externalSheetIndex > -1)
            {
                workbook.referenceTable.AppendEntry((ushort)externalSheetIndex, firstSheet, lastSheet);
                return new ExternArea3DPtg((ushort)(workbook.referenceTable.EntryCount - 1), CellRangeAddress.GetCellRangeAddress(address));
            }
            // New book: a record is created with cached blocks for every sheet and row of the
            // range, then added to the workbook with a reference-table entry pointing at it.
            SheetRecord externalSheet = new SheetRecord(bookPart, document.Workbook);
            CellRangeAddress range = CellRangeAddress.GetCellRangeAddress(address);
            for (int sheet = firstSheet; sheet <= lastSheet; sheet++)
            {
                externalSheet.AddStyle(new ListHeaderRecord((short)(range.LastRow - range.FirstRow + 1), (ushort)sheet));
                for (int row = range.FirstRow; row <= range.LastRow; row++)
                {
                    externalSheet.AddFragment(new CellBlockRecord((byte)range.FirstColumn, (byte)range.LastColumn, (ushort)row, document.Workbook.Worksheets[sheet]));
                }
            }
            workbook.externalSheets.Add(externalSheet);
            if (workbook.referenceTable == null)
            {
                workbook.referenceTable = new IndexTable();
            }
            workbook.referenceTable.AppendEntry((ushort)(workbook.externalSheets.Count - 1), firstSheet, lastSheet);
            return new ExternArea3DPtg((ushort)(workbook.referenceTable.EntryCount - 1), CellRangeAddress.GetCellRangeAddress(address));
        }

        // No brackets: the sheet names are looked up in this workbook.
        ushort firstLocalSheet;
        ushort lastLocalSheet;
        if (sheetName.IndexOf(':') > -1)
        {
            firstLocalSheet = workbook.Worksheets.IndexOf(sheetName.Substring(0, sheetName.IndexOf(':')));
            lastLocalSheet = workbook.Worksheets.IndexOf(sheetName.Substring(sheetName.IndexOf(':') + 1));
        }
        else
        {
            firstLocalSheet = workbook.Worksheets.IndexOf(sheetName);
            lastLocalSheet = firstLocalSheet;
        }
        int localReference;
        int localExternalSheet;
        FindLocalSheetReference(firstLocalSheet, lastLocalSheet, workbook, out localReference, out localExternalSheet);
        CellRangeAddress localRange;
        // A single-cell address is made into a range by joining it to itself with a decoded
        // constant between the two copies.
        if (address.IndexOf(':') > -1)
        {
            localRange = CellRangeAddress.GetCellRangeAddress(address);
        }
        else
        {
            localRange = CellRangeAddress.GetCellRangeAddress(address + StringDecoder.Decode(XorHelper.XorString("", 59048), 62833) + address);
        }
        if (localReference > -1)
        {
            return new ExternArea3DPtg((ushort)localReference, localRange);
        }
        if (localExternalSheet > -1)
        {
            workbook.referenceTable.AppendEntry((ushort)localExternalSheet, firstLocalSheet, lastLocalSheet);
            return new ExternArea3DPtg((ushort)(workbook.referenceTable.EntryCount - 1), localRange);
        }
        // With no internal record yet, one is created holding the workbook's sheet count, and an
        // entry pointing at it is appended.
        workbook.externalSheets.Add(new SheetRecord((ushort)workbook.Worksheets.Count));
        if (workbook.referenceTable == null)
        {
            workbook.referenceTable = new IndexTable();
        }
        workbook.referenceTable.AppendEntry((ushort)(workbook.externalSheets.Count - 1), firstLocalSheet, lastLocalSheet);
        return new ExternArea3DPtg((ushort)(workbook.referenceTable.EntryCount - 1), localRange);
    }

    /// <summary>
    /// Single-cell counterpart of ParseFileReference returning AreaReference tokens; it can also
    /// return name tokens for book 0, for a link with an empty sheet part, and for local names.
    /// </summary>
    internal static BiffRecord ParseFileCellReference(string sheetName, string address, Workbook workbook)
    {
        if (sheetName.IndexOf('[') > -1)
        {
            string sheetPart = sheetName.Substring(sheetName.IndexOf(']') + 1);
            if (sheetPart.IndexOf('\'') > -1)
            {
                sheetPart = sheetPart.Remove(sheetPart.IndexOf('\''), 1);
            }
            string bookPart = sheetName.Substring(0, sheetName.IndexOf(']'));
            bookPart = bookPart.Remove(bookPart.IndexOf('['), 1);
            if (bookPart.IndexOf('\'') > -1)
            {
                bookPart = bookPart.Remove(bookPart.IndexOf('\''), 1);
            }
            ushort firstSheet;
            ushort lastSheet;
            int referenceIndex;
            int bookIndex = 0;
            bool isBookIndex = false;
            try
            {
                bookIndex = int.Parse(bookPart);
                isBookIndex = true;
            }
            catch
            {
                isBookIndex = false;
            }
            if (isBookIndex)
            {
                // Book 0 refers to this workbook's own names: a non-cell address must be a defined
                // name and becomes a name token with its index plus one. An unknown name throws
                // with a formatted message, and a cell address throws FormulaReferenceException.
                if (bookIndex == 0)
                {
                    CellAddress cellAddress;
                    bool isCellAddress = CellConversionHelper.TryGetCellAddress(address, out cellAddress);
                    if (!isCellAddress)
                    {
                        int nameIndex = workbook.Names.IndexOf(address);
                        if (nameIndex > -1)
                        {
                            return new ExternalIndexToken((ushort)(nameIndex + 1));
                        }
                        throw new SpreadsheetReferenceException(string.Format(StringDecoder.Decode(XorHelper.XorString("", 58504), 63723), address));
                    }
                    throw new FormulaReferenceException();
                }
                bookPart = workbook.externalSheets[bookIndex - 1].RawText;
                firstSheet = 65535;
                lastSheet = 65535;
                referenceIndex = -1;
                // An empty sheet part means the address names an object in the linked book's
                // format records. The match's position plus one goes into an IndexPairToken, with
                // a reference-table entry using 65534 for both sheet values; no match throws.
                if (sheetPart == "")
                {
                    SheetRecord externalSheet = workbook.externalSheets[bookIndex - 1];
                    for (ushort n = 0; n < externalSheet.formats.Count; n++)
                    {
                        // Surrounding single quotes are trimmed from the address before each
                        // comparison.
                        address = address.Trim(new char[] { '\'' });
                        if (externalSheet.GetFormat(n).ObjectName == address)
                        {
                            if (workbook.referenceTable == null)
                            {
                                workbook.referenceTable = new IndexTable();
                            }
                            for (ushort entry = 0; entry < workbook.referenceTable.EntryCount; entry++)
                            {
                                if (workbook.referenceTable.GetFirstOffset(entry) == bookIndex - 1 && workbook.referenceTable.GetSecondOffset(entry) == 65534 && workbook.referenceTable.GetThirdOffset(entry) == 65534)
                                {
                                    referenceIndex = entry;
                                    break;
                                }
                            }
                            if (referenceIndex > -1)
                            {
                                return new IndexPairToken((ushort)referenceIndex, (ushort)(n + 1));
                            }
                            workbook.referenceTable.AppendEntry((ushort)(bookIndex - 1), 65534, 65534);
                            return new IndexPairToken((ushort)(workbook.referenceTable.EntryCount - 1), (ushort)(n + 1));
                        }
                    }
                    throw new FormulaReferenceException();
                }
                if (sheetPart.IndexOf(':') > -1)
                {
                    string firstName = sheetPart.Substring(0, sheetPart.IndexOf(':'));
                    string lastName = sheetPart.Substring(sheetPart.IndexOf(':') + 1);
                    for (ushort n = 0; n < workbook.externalSheets[bookIndex - 1].NameCount; n++)
                    {
                        if (firstName == workbook.externalSheets[bookIndex - 1].GetName(n))
                        {
                            firstSheet = n;
                        }
                        if (lastName == workbook.externalSheets[bookIndex - 1].GetName(n))
                        {
                            lastSheet = n;
                        }
                    }
                }
                else
                {
                    for (ushort n = 0; n < workbook.externalSheets[bookIndex - 1].NameCount; n++)
                    {
                        if (sheetPart == workbook.externalSheets[bookIndex - 1].GetName(n))
                        {
                            firstSheet = n;
                            lastSheet = n;
                            break;
                        }
                    }
                }
                if (workbook.referenceTable == null)
                {
                    workbook.referenceTable = new IndexTable();
                }
                for (ushort entry = 0; entry < workbook.referenceTable.EntryCount; entry++)
                {
                    if (workbook.referenceTable.GetFirstOffset(entry) == bookIndex - 1 && workbook.referenceTable.GetSecondOffset(entry) == firstSheet && workbook.referenceTable.GetThirdOffset(entry) == lastSheet)
                    {
                        referenceIndex = entry;
                        break;
                    }
                }
                // An existing entry keeps the A1-style parse of the address.
                if (referenceIndex > -1)
                {
                    return new AreaReference((ushort)referenceIndex, CellAddress.GetCellAddress(address));
                }
                workbook.referenceTable.AppendEntry((ushort)(bookIndex - 1), firstSheet, lastSheet);
                CellAddress parsedAddress;
                // A newly added entry first tries an R1C1 parse and falls back to A1 style when
                // that throws.
                try
                {
                    parsedAddress = CellAddress.ParseR1C1Address(address);
                }
                catch (Exception)
                {
                    parsedAddress = CellAddress.GetCellAddress(address);
                }
                return new AreaReference((ushort)(workbook.referenceTable.EntryCount - 1), parsedAddress);
            }
            Spreadsheet document = new Spreadsheet();
            document.RegistrationName = workbook.spreadsheet.GetRegistrationName();
            document.RegistrationKey = workbook.spreadsheet.GetRegistrationKey();
            document.LoadFromFile(bookPart);
            if (sheetPart.IndexOf(':') > -1)
            {
                firstSheet = document.Workbook.Worksheets.IndexOf(sheetPart.Substring(0, sheetPart.IndexOf(':')));
                lastSheet = document.Workbook.Worksheets.IndexOf(sheetPart.Substring(sheetPart.IndexOf(':') + 1));
            }
            else
            {
                firstSheet = document.Workbook.Worksheets.IndexOf(sheetPart);
                lastSheet = firstSheet;
            }
            int externalSheetIndex;
            // The range cache is filled from the single cell, read as a range address.
            FindExternalReferenceAndCache(bookPart, CellRangeAddress.GetCellRangeAddress(address), firstSheet, lastSheet, workbook, document.Workbook, out referenceIndex, out externalSheetIndex);
            if (referenceIndex > -1)
            {
                return new AreaReference((ushort)referenceIndex, CellAddress.GetCellAddress(address));
            }
            if (externalSheetIndex > -1)
            {
                workbook.referenceTable.AppendEntry((ushort)externalSheetIndex, firstSheet, lastSheet);
                return new AreaReference((ushort)(workbook.referenceTable.EntryCount - 1), CellAddress.GetCellAddress(address));
            }
            SheetRecord newExternalSheet = new SheetRecord(bookPart, document.Workbook);
            CellAddress externalAddress = CellAddress.GetCellAddress(address);
            for (int sheet = firstSheet; sheet <= lastSheet; sheet++)
            {
                // Each sheet of a new record gets a one-row header and a block covering just the
                // cell's column.
                newExternalSheet.AddStyle(new ListHeaderRecord(1, (ushort)sheet));
                newExternalSheet.AddFragment(new CellBlockRecord((byte)externalAddress.Column, (byte)externalAddress.Column, (ushort)externalAddress.Row, document.Workbook.Worksheets[sheet]));
            }
            workbook.externalSheets.Add(newExternalSheet);
            if (workbook.referenceTable == null)
            {
                workbook.referenceTable = new IndexTable();
            }
            workbook.referenceTable.AppendEntry((ushort)(workbook.externalSheets.Count - 1), firstSheet, lastSheet);
            return new AreaReference((ushort)(workbook.referenceTable.EntryCount - 1), CellAddress.GetCellAddress(address));
        }

        // Local references trim surrounding single quotes from the sheet name before looking it
        // up.
        ushort localSheet = workbook.Worksheets.IndexOf(sheetName.Trim(new char[] { '\'' }));
        CellAddress localAddress;
        bool isLocalCellAddress = CellConversionHelper.TryGetCellAddress(address, out localAddress);
        // A text that is not a cell address must be a defined name; an unknown one throws
        // DefinedNameException.
        if (!isLocalCellAddress)
        {
            int definedNameIndex = workbook.Names.IndexOf(address);
            if (definedNameIndex > -1)
            {
                return new ExternalIndexToken((ushort)(definedNameIndex + 1));
            }
            throw new DefinedNameException(string.Format(StringDecoder.Decode(XorHelper.XorString("", 58504), 63723), address));
        }
        int localReference;
        int localExternalSheet;
        FindLocalSheetReference(localSheet, localSheet, workbook, out localReference, out localExternalSheet);
        if (localReference > -1)
        {
            return new AreaReference((ushort)localReference, localAddress);
        }
        if (localExternalSheet > -1)
        {
            workbook.referenceTable.AppendEntry((ushort)localExternalSheet, localSheet, localSheet);
            return new AreaReference((ushort)(workbook.referenceTable.EntryCount - 1), localAddress);
        }
        workbook.externalSheets.Add(new SheetRecord((ushort)workbook.Worksheets.Count));
        if (workbook.referenceTable == null)
        {
            workbook.referenceTable = new IndexTable();
        }
        workbook.referenceTable.AppendEntry((ushort)(workbook.externalSheets.Count - 1), localSheet, localSheet);
        return new AreaReference((ushort)(workbook.referenceTable.EntryCount - 1), localAddress);
    }

    /// <summary>
    /// Resolves only the sheet part of a reference and returns a token holding just the
    /// reference-table index. It follows the same three cases as ParseFileReference, but for a path
    /// no cells are cached.
    /// </summary>
    internal static BiffRecord ParseFileSheetReference(string sheetName, Workbook workbook)
    {
        if (sheetName.IndexOf('[') > -1)
        {
            string sheetPart = sheetName.Substring(sheetName.IndexOf(']') + 1);
            if (sheetPart.IndexOf('\'') > -1)
            {
                sheetPart = sheetPart.Remove(sheetPart.IndexOf('\''), 1);
            }
            string bookPart = sheetName.Substring(0, sheetName.IndexOf(']'));
            bookPart = bookPart.Remove(bookPart.IndexOf('['), 1);
            if (bookPart.IndexOf('\'') > -1)
            {
                bookPart = bookPart.Remove(bookPart.IndexOf('\''), 1);
            }
            ushort firstSheet;
            ushort lastSheet;
            int referenceIndex;
            int bookIndex = 0;
            bool isBookIndex = false;
            try
            {
                bookIndex = int.Parse(bookPart);
                isBookIndex = true;
            }
            catch
            {
                isBookIndex = false;
            }
            if (isBookIndex)
            {
                bookPart = workbook.externalSheets[bookIndex - 1].RawText;
                firstSheet = 65535;
                lastSheet = 65535;
                referenceIndex = -1;
                if (sheetPart.IndexOf(':') > -1)
                {
                    string firstName = sheetPart.Substring(0, sheetPart.IndexOf(':'));
                    string lastName = sheetPart.Substring(sheetPart.IndexOf(':') + 1);
                    for (ushort n = 0; n < workbook.externalSheets[bookIndex - 1].NameCount; n++)
                    {
                        if (firstName == workbook.externalSheets[bookIndex - 1].GetName(n))
                        {
                            firstSheet = n;
                        }
                        if (lastName == workbook.externalSheets[bookIndex - 1].GetName(n))
                        {
                            lastSheet = n;
                        }
                    }
                }
                else
                {
                    for (ushort n = 0; n < workbook.externalSheets[bookIndex - 1].NameCount; n++)
                    {
                        if (sheetPart == workbook.externalSheets[bookIndex - 1].GetName(n))
                        {
                            firstSheet = n;
                            lastSheet = n;
                            break;
                        }
                    }
                }
                if (workbook.referenceTable == null)
                {
                    workbook.referenceTable = new IndexTable();
                }
                for (ushort entry = 0; entry < workbook.referenceTable.EntryCount; entry++)
                {
                    if (workbook.referenceTable.GetFirstOffset(entry) == bookIndex - 1 && workbook.referenceTable.GetSecondOffset(entry) == firstSheet && workbook.referenceTable.GetThirdOffset(entry) == lastSheet)
                    {
                        referenceIndex = entry;
                        break;
                    }
                }
                if (referenceIndex > -1)
                {
                    return new ReferenceErrorWithIndexToken((ushort)referenceIndex);
                }
                workbook.referenceTable.AppendEntry((ushort)(bookIndex - 1), firstSheet, lastSheet);
                return new ReferenceErrorWithIndexToken((ushort)(workbook.referenceTable.EntryCount - 1));
            }
            Spreadsheet document = new Spreadsheet();
            document.RegistrationName = workbook.spreadsheet.GetRegistrationName();
            document.RegistrationKey = workbook.spreadsheet.GetRegistrationKey();
            document.LoadFromFile(bookPart);
            if (sheetPart.IndexOf(':') > -1)
            {
                firstSheet = document.Workbook.Worksheets.IndexOf(sheetPart.Substring(0, sheetPart.IndexOf(':')));
                lastSheet = document.Workbook.Worksheets.IndexOf(sheetPart.Substring(sheetPart.IndexOf(':') + 1));
            }
            else
            {
                firstSheet = document.Workbook.Worksheets.IndexOf(sheetPart);
                lastSheet = firstSheet;
            }
            int externalSheetIndex;
            FindExternalReference(bookPart, firstSheet, lastSheet, workbook, document.Workbook, out referenceIndex, out externalSheetIndex);
            if (referenceIndex > -1)
            {
                return new ReferenceErrorWithIndexToken((ushort)referenceIndex);
            }
            if (externalSheetIndex > -1)
            {
                workbook.referenceTable.AppendEntry((ushort)externalSheetIndex, firstSheet, lastSheet);
                return new ReferenceErrorWithIndexToken((ushort)(workbook.referenceTable.EntryCount - 1));
            }
            SheetRecord externalSheet = new SheetRecord(bookPart, document.Workbook);
            workbook.externalSheets.Add(externalSheet);
            if (workbook.referenceTable == null)
            {
                workbook.referenceTable = new IndexTable();
            }
            workbook.referenceTable.AppendEntry((ushort)(workbook.externalSheets.Count - 1), firstSheet, lastSheet);
            return new ReferenceErrorWithIndexToken((ushort)(workbook.referenceTable.EntryCount - 1));
        }

        ushort localSheet = workbook.Worksheets.IndexOf(sheetName.Trim(new char[] { '\'' }));
        int localReference;
        int localExternalSheet;
        FindLocalSheetReference(localSheet, localSheet, workbook, out localReference, out localExternalSheet);
        if (localReference > -1)
        {
            return new ReferenceErrorWithIndexToken((ushort)localReference);
        }
        if (localExternalSheet > -1)
        {
            workbook.referenceTable.AppendEntry((ushort)localExternalSheet, localSheet, localSheet);
            return new ReferenceErrorWithIndexToken((ushort)(workbook.referenceTable.EntryCount - 1));
        }
        workbook.externalSheets.Add(new SheetRecord((ushort)workbook.Worksheets.Count));
        if (workbook.referenceTable == null)
        {
            workbook.referenceTable = new IndexTable();
        }
        workbook.referenceTable.AppendEntry((ushort)(workbook.externalSheets.Count - 1), localSheet, localSheet);
        return new ReferenceErrorWithIndexToken((ushort)(workbook.referenceTable.EntryCount - 1));
    }

    /// <summary>
    /// Tries the current culture first, then en-US, so text written for either parses; when both
    /// fail a SpreadsheetFormulaException is thrown.
    /// </summary>
    private static double ParseDouble(string text)
    {
        try
        {
            return double.Parse(text);
        }
        catch (Exception)
        {
            try
            {
                return double.Parse(text, new CultureInfo("en-US").NumberFormat);
            }
            catch (Exception)
            {
                throw new SpreadsheetFormulaException(StringDecoder.Decode(XorHelper.XorString("", 63595), 58016));
            }
        }
    }

    /// <summary>
    /// Turns one operand's text into a token, trying in order: quoted string, error literal,
    /// sheet-qualified reference, local range, boolean, defined name, number, cell reference and
    /// finally a new name. The order matters, because a defined name is matched before numbers and
    /// cell addresses. Callers pass non-empty text.
    /// </summary>
    private static bool TryParseOperand(string text, Workbook workbook, ByteWriter extraData, out BiffRecord token)
    {
        token = null;
        // The surrounding quotes are dropped and the inner text becomes the string token.
        if (text[0] == '"' && text[text.Length - 1] == '"')
        {
            token = new StringToken(text.Substring(1, text.Length - 2));
            return true;
        }
        if (text[0] == '#')
        {
            // Texts starting with '#' and shorter than four characters are rejected at once.
            if (text.Length < 4)
            {
                return false;
            }
            for (byte e = 0; e < ErrorText.Count; e++)
            {
                string errorName = ErrorText.GetTextAt(e);
                if (text == errorName)
                {
                    // A text equal to one of the error names becomes an error token with that
                    // name's code.
                    token = new ErrorPtg(ErrorText.GetCode(errorName));
                    return true;
                }
            }
            // One more decoded text becomes a deleted-reference token; other '#' texts go on to
            // the checks below.
            if (text == StringDecoder.Decode(XorHelper.XorString("", 59624), 57352))
            {
                token = new RefErrorPtg();
                return true;
            }
        }
        int exclamation = text.IndexOf('!');
        if (exclamation > -1)
        {
            string tail = text.Substring(exclamation);
            // The part from '!' onwards, in upper case, equal to a decoded constant makes this a
            // sheet-only reference.
            if (tail.ToUpper() == StringDecoder.Decode(XorHelper.XorString("", 58193), 61399))
            {
                token = ParseFileSheetReference(text.Substring(0, exclamation), workbook);
                return true;
            }
            // The split is at the last '!', so a '!' inside a sheet name stays in the sheet part.
            string sheet = text.Substring(0, text.LastIndexOf('!'));
            string cellRange = text.Substring(text.LastIndexOf('!') + 1);
            // A decoded constant is removed from the cell part before it is parsed.
            cellRange = cellRange.Replace(StringDecoder.Decode(XorHelper.XorString("", 58911), 62480), "");
            int colon = sheet.IndexOf(':');
            // && binds tighter than ||: a range is a colon in the sheet part that comes after any
            // '[', or any colon in the cell part. Example: "Sheet1:Sheet3!A1" and
            // "[Book]Sheet1!A1:B2" are ranges, "[Book]Sheet1!A1" is a single cell.
            if (colon > -1 && colon > sheet.IndexOf('[') || cellRange.IndexOf(':') > -1)
            {
                token = ParseFileReference(sheet, cellRange, workbook);
                return true;
            }
            token = ParseFileCellReference(sheet, cellRange, workbook);
            return true;
        }
        if (text.IndexOf(':') > -1)
        {
            token = new Area3DPtg(CellRangeAddress.GetCellRangeAddress(text));
            return true;
        }
        if (text.ToUpper() == StringDecoder.Decode(XorHelper.XorString("", 59497), 63563))
        {
            token = new BoolPtg(false);
            return true;
        }
        if (text.ToUpper() == StringDecoder.Decode(XorHelper.XorString("", 58649), 61425))
        {
            token = new BoolPtg(true);
            return true;
        }
        // Names are stored in the token as index plus one.
        int nameIndex = workbook.Names.IndexOf(text);
        if (nameIndex > -1)
        {
            token = new ExternalIndexToken((ushort)(nameIndex + 1));
            return true;
        }
        if (char.IsDigit(text, 0))
        {
            // Integers that fit a short become compact integer tokens; others, such as "40000" or
            // "1.5", fall back to a double.
            try
            {
                token = new IntValuePtg(short.Parse(text));
                return true;
            }
            catch (Exception)
            {
                token = new NumberToken2(ParseDouble(text));
                return true;
            }
        }
        try
        {
            // Anything else must parse as a cell address.
            token = new CellReference(CellAddress.GetCellAddress(text));
            return true;
        }
        catch (Exception)
        {
            // With name creation enabled a failed address becomes a new defined name; otherwise
            // false makes the caller throw.
            if (s_nameInFormulaAllowed)
            {
                workbook.Names.AppendName(new DefinedName(text, workbook));
                token = new ExternalIndexToken((ushort)(workbook.Names.Count + 1));
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Classifies an operand's text for OffsetFormulaText without touching any workbook. Cell and
    /// range references come back as tokens that can be shifted; sheet-qualified references are
    /// only classified, with no token.
    /// </summary>
    private static OperandKind GetTokenFromPattern(string token, out object outToken)
    {
        outToken = null;
        switch (token[0])
        {
            case '"':
                if (token[token.Length - 1] == '"')
                {
                    outToken = token.Substring(1, token.Length - 2);
                    return OperandKind.Text;
                }
                return OperandKind.Invalid;
            case '#':
                // GetCode returns 255 for texts that are not error names.
                byte error = ErrorText.GetCode(token);
                if (error != 255)
                {
                    outToken = error;
                    return OperandKind.ErrorCode;
                }
                return OperandKind.Invalid;
            case '{':
                if (token[token.Length - 1] == '}')
                {
                    // Arrays are recognised by their braces but no token is built.
                    return OperandKind.Array;
                }
                return OperandKind.Invalid;
            case 'F':
            case 'f':
                if (token.ToUpper() == StringDecoder.Decode(XorHelper.XorString("", 59497), 63563))
                {
                    outToken = false;
                    return OperandKind.Boolean;
                }
                // A non-boolean text starting with F or T leaves the switch and is checked as a
                // reference, so "F5" becomes a cell reference.
                break;
            case 'T':
            case 't':
                if (token.ToUpper() == StringDecoder.Decode(XorHelper.XorString("", 58649), 61425))
                {
                    outToken = true;
                    return OperandKind.Boolean;
                }
                break;
            default:
                if (char.IsDigit(token, 0))
                {
                    // Numbers: short first, then double in the current culture, then in en-US; a
                    // digit-first text that parses in none of them is invalid.
                    try
                    {
                        outToken = short.Parse(token);
                        return OperandKind.Integer;
                    }
                    catch (Exception)
                    {
                        try
                        {
                            outToken = double.Parse(token);
                        }
                        catch (Exception)
                        {
                            try
                            {
                                outToken = double.Parse(token, new CultureInfo("en-US").NumberFormat);
                            }
                            catch (Exception)
                            {
                                return OperandKind.Invalid;
                            }
                        }
                        return OperandKind.Decimal;
                    }
                }
                break;
        }
        // Sheet-qualified texts use the same range test as TryParseOperand.
        if (token.IndexOf('!') > -1)
        {
            string sheet = token.Substring(0, token.LastIndexOf('!'));
            string cellRange = token.Substring(token.LastIndexOf('!') + 1);
            int colon = sheet.IndexOf(':');
            if (colon > -1 && colon > sheet.IndexOf('[') || cellRange.IndexOf(':') > -1)
            {
                return OperandKind.ExternalRef;
            }
            return OperandKind.SheetRef;
        }
        // Without a sheet, a colon means a local range; a bad range is invalid instead of
        // throwing.
        if (token.IndexOf(':') > -1)
        {
            try
            {
                outToken = new Area3DPtg(CellRangeAddress.GetCellRangeAddress(token));
                return OperandKind.RangeRef;
            }
            catch (Exception)
            {
                return OperandKind.Invalid;
            }
        }
        try
        {
            outToken = new CellReference(CellAddress.GetCellAddress(token));
            return OperandKind.CellRef;
        }
        catch (Exception)
        {
            return OperandKind.Invalid;
        }
    }

    /// <summary>
    /// Encodes one array element as a type byte and a payload: 2 and a short string for text, 16
    /// and an error code, 4 and 0 or 1 for booleans, 1 and an 8-byte double for numbers. Non-string
    /// elements are padded to nine bytes; an unrecognised text throws.
    /// </summary>
    internal static byte[] EncodeConstant(string text)
    {
        ByteWriter data = new ByteWriter();
        switch (text[0])
        {
            case '"':
                if (text[text.Length - 1] != '"')
                {
                    throw new SpreadsheetFormulaException(StringDecoder.Decode(XorHelper.XorString("", 63595), 58016));
                }
                string value = text.Substring(1, text.Length - 2);
                data.Add(2);
                data.AddRange(StringCodec.EncodeShortString(value));
                break;
            case '#':
                byte error = ErrorText.GetCode(text);
                if (error == 255)
                {
                    throw new SpreadsheetFormulaException(StringDecoder.Decode(XorHelper.XorString("", 63595), 58016));
                }
                data.Add(16);
                data.Add(error);
                // Seven zero bytes after the code keep error and boolean elements the same length
                // as numbers.
                data.AddRange(new byte[7]);
                break;
            case 'F':
            case 'f':
                if (text.ToUpper() == StringDecoder.Decode(XorHelper.XorString("", 59497), 63563))
                {
                    data.Add(4);
                    data.Add(0);
                    data.AddRange(new byte[7]);
                    break;
                }
                throw new SpreadsheetFormulaException(StringDecoder.Decode(XorHelper.XorString("", 63595), 58016));
            case 'T':
            case 't':
                if (text.ToUpper() == StringDecoder.Decode(XorHelper.XorString("", 58649), 61425))
                {
                    data.Add(4);
                    data.Add(1);
                    data.AddRange(new byte[7]);
                    break;
                }
                throw new SpreadsheetFormulaException(StringDecoder.Decode(XorHelper.XorString("", 63595), 58016));
            default:
                // Every other text is a number; ParseDouble throws when it is not one.
                double number = ParseDouble(text);
                data.Add(1);
                data.AddRange(BitConverter.GetBytes(number));
                break;
        }
        return data.ToArray();
    }

    /// <summary>
    /// Encodes the text between braces as array trailing data: one byte for columns minus one, two
    /// bytes for rows minus one, then every element in row order. Example: two rows of three values
    /// give header bytes 2, 1, 0 followed by six encoded constants.
    /// </summary>
    private static byte[] ParseArray(string token, Workbook wbook)
    {
        ByteWriter data = new ByteWriter();
        byte columnCount = 0;
        ArraySeparators separators = ArrayPtg.GetListSeparators(wbook.Locale);
        // The outer split uses the locale's ColumnSeparator and each part is then split by
        // RowSeparator.
        string[] rows = CellConversionHelper.SplitStrings(token, separators.ColumnSeparator.ToCharArray(), false);
        for (int row = 0; row < rows.Length; row++)
        {
            string[] values = CellConversionHelper.SplitStrings(rows[row], separators.RowSeparator.ToCharArray(), false);
            // The column count is taken from the last part split, so every row is expected to have
            // the same length.
            columnCount = (byte)(values.Length - 1);
            for (int value = 0; value < values.Length; value++)
            {
                data.AddRange(EncodeConstant(values[value]));
            }
        }
        ushort rowCount = (ushort)(rows.Length - 1);
        // The row count goes in first and the column byte is then inserted in front of it.
        data.InsertRange(0, BitConverter.GetBytes(rowCount));
        data.Insert(0, columnCount);
        return data.ToArray();
    }

    /// <summary>
    /// Removes spaces everywhere except inside double-quoted strings and single-quoted sheet names.
    /// Example: "SUM( A1 , 'My Sheet'!B2 )" becomes "SUM(A1,'My Sheet'!B2)".
    /// </summary>
    public static string UnquoteFormula(string formula)
    {
        StringBuilder resultStr = new StringBuilder();
        bool inSheetName = false;
        bool inFormulaString = false;
        for (int i = 0; i < formula.Length; i++)
        {
            switch (formula[i])
            {
                case ' ':
                    if (inSheetName || inFormulaString)
                    {
                        resultStr.Append(formula[i]);
                    }
                    break;
                case '!':
                    resultStr.Append(formula[i]);
                    break;
                case '"':
                    // Each quote character switches its mode; the quote itself is always kept.
                    inFormulaString = !inFormulaString;
                    resultStr.Append(formula[i]);
                    break;
                case '\'':
                    inSheetName = !inSheetName;
                    resultStr.Append(formula[i]);
                    break;
                default:
                    resultStr.Append(formula[i]);
                    break;
            }
        }
        return resultStr.ToString();
    }

    /// <summary>
    /// Compiles with name creation turned on, so unknown operand texts become new defined names,
    /// then puts the flag back.
    /// </summary>
    public static byte[] CompileFormulaCreatingNames(string formula, Workbook workbook)
    {
        bool previous = s_nameInFormulaAllowed;
        s_nameInFormulaAllowed = true;
        byte[] result = CompileFormula(formula, workbook);
        s_nameInFormulaAllowed = previous;
        return result;
    }

    /// <summary>
    /// Compiles formula text into the token byte stream with an operator stack and a postfix output
    /// list. Operand text collects in data until a breaker character; functions and groups are
    /// tracked on the operator stack, and argumentCounts holds one count per open call. Arrays go
    /// to extraData, which is appended after the tokens. Names, add-ins and external references may
    /// add entries to the workbook while compiling.
    /// </summary>
    public static byte[] CompileFormula(string formula, Workbook workbook)
    {
        // Only the first character of the locale's list separator is used; the separator is added
        // to the breakers for this call.
        char listSeparator = workbook.Locale.TextInfo.ListSeparator[0];
        char[] breakers = new char[s_formulaSubBreakers.Length + 1];
        s_formulaSubBreakers.CopyTo(breakers, 0);
        breakers[s_formulaSubBreakers.Length] = listSeparator;

        // These flags decide whether an empty list separator is an argument break or a reference
        // union.
        bool functionInFormula = false;
        bool areaInFormula = false;
        OperatorStack operators = new OperatorStack();
        OutputList output = new OutputList();
        ByteWriter result = new ByteWriter();
        ByteWriter extraData = new ByteWriter();
        ArgCounter argumentCounts = new ArgCounter();
        // True right after a call opens, until its first argument begins; the first operand then
        // raises the count to one.
        bool countPending = false;
        StringBuilder data = new StringBuilder();

        for (int i = 0; i < formula.Length; i++)
        {
            // Error literals are matched against the full list of error names at this position; a
            // match is copied into data whole and i moves past it. With no match, i stays put and
            // '#' is added to data as an ordinary character below.
            if (formula[i] == '#')
            {
                if (i + 1 >= formula.Length)
                {
                    throw new SpreadsheetFormulaException(StringDecoder.Decode(XorHelper.XorString("", 63595), 58016));
                }
                for (byte e = 0; e < ErrorText.Count; e++)
                {
                    string errorName = ErrorText.GetTextAt(e);
                    if (i + errorName.Length <= formula.Length)
                    {
                        string value = formula.Substring(i, errorName.Length);
                        if (value == errorName)
                        {
                            if (value == StringDecoder.Decode(XorHelper.XorString("", 59041), 61856))
                            {
                                // One error name followed by a specific decoded text of its length
                                // plus one is replaced by another decoded text, and i moves past
                                // both parts.
                                if (formula.Length > i + 2 * errorName.Length && formula.Substring(i + errorName.Length, errorName.Length + 1) == StringDecoder.Decode(XorHelper.XorString("", 60674), 63192))
                                {
                                    data.Append(StringDecoder.Decode(XorHelper.XorString("", 59624), 57352));
                                    i += 2 * errorName.Length + 1;
                                    break;
                                }
                                data.Append(errorName);
                                i += errorName.Length;
                                break;
                            }
                            data.Append(errorName);
                            i += errorName.Length;
                            break;
                        }
                    }
                }
            }
            else if (formula[i] == '{')
            {
                // An array must start an operand and must be closed; its text goes through
                // ParseArray into extraData.
                if (data.Length > 0 || i + 1 >= formula.Length)
                {
                    throw new SpreadsheetFormulaException(StringDecoder.Decode(XorHelper.XorString("", 63595), 58016));
                }
                i++;
                while (formula[i] != '}')
                {
                    data.Append(formula[i]);
                    i++;
                    if (i >= formula.Length)
                    {
                        throw new SpreadsheetFormulaException(StringDecoder.Decode(XorHelper.XorString("", 63595), 58016));
                    }
                }
                i++;
                extraData.AddRange(ParseArray(data.ToString(), workbook));
                // The output gets a placeholder token; its elements are in extraData, in the same
                // order arrays appear, which is the order evaluation reads them back.
                output.Add(new ArrayPtg());
                if (countPending && argumentCounts.Count > 0)
                {
                    byte count = argumentCounts.Pop();
                    count++;
                    argumentCounts.Push(count);
                    countPending = false;
                }
                data.Remove(0, data.Length);
            }

            if (i < formula.Length)
            {
                // ':' counts as an operator only right after an area token, so a later colon joins
                // areas while the colon in "A1:B2" stays part of the operand.
                if (IsFormulaBreaker(formula[i], breakers) || formula[i] == ':' && output != null && output.Count > 0 && (output[output.Count - 1] is Area3DPtg || output[output.Count - 1] is ExternArea3DPtg))
                {
                    ConstantToken t = null;
                    switch (formula[i])
                    {
                        case '+':
                            // '+' and '-' are binary when operand text is pending or the previous
                            // character is ')', and unary otherwise. Example: in "-A1" the minus
                            // is unary; in "A1-B1" and "(A1)-1" it is binary.
                            if (data.Length > 0 || i > 0 && formula[i - 1] == ')')
                            {
                                t = new AddToken();
                            }
                            else
                            {
                                t = new UnaryPlusOperator();
                            }
                            break;
                        case '-':
                            if (data.Length > 0 || i > 0 && formula[i - 1] == ')')
                            {
                                t = new SubtractToken();
                            }
                            else
                            {
                                t = new NegateOperator();
                            }
                            break;
                        case '*':
                            t = new MultiplyToken();
                            break;
                        case '/':
                            t = new DivideToken();
                            break;
                        case '^':
                            t = new PowerToken();
                            break;
                        case '&':
                            t = new ConcatPtg();
                            break;
                        case '=':
                            t = new EqualToken();
                            break;
                        case '<':
                            // A two-character comparison consumes its second character here.
                            switch (formula[i + 1])
                            {
                                case '=':
                                    t = new GreaterEqualToken();
                                    i++;
                                    break;
                                case '>':
                                    t = new NotEqualToken();
                                    i++;
                                    break;
                                default:
                                    t = new GreaterThanToken();
                                    break;
                            }
                            break;
                        case '>':
                            if (formula[i + 1] == '=')
                            {
                                t = new LessEqualToken();
                                i++;
                            }
                            else
                            {
                                t = new LessThanToken();
                            }
                            break;
                        case '%':
                            t = new PercentOperator();
                            break;
                        // '(' and ')' create marker tokens; the code below treats a token whose
                        // record type is OpenParen as an opener and one whose record type is
                        // CloseParen as a closer.
                        case '(':
                            t = new NumberToken();
                            break;
                        case ')':
                            t = new BooleanToken();
                            break;
                        case ':':
                            t = new RangeUnionOperator();
                            break;
                        default:
                            if (formula[i] == listSeparator)
                            {
                                // A separator with no pending text, such as one right after a ')',
                                // is a reference union at top level, or else an argument break
                                // that moves pending operators to the output.
                                if (data.Length == 0)
                                {
                                    if (!functionInFormula && !areaInFormula)
                                    {
                                        t = new ReferenceUnion();
                                    }
                                    else
                                    {
                                        if (operators.Contains(EventCode.OpenParen))
                                        {
                                            while (operators.Peek().recordType != EventCode.OpenParen)
                                            {
                                                output.Add(operators.Pop());
                                            }
                                        }
                                        functionInFormula = false;
                                        areaInFormula = false;
                                        if (argumentCounts.Count > 0)
                                        {
                                            byte count = argumentCounts.Pop();
                                            count++;
                                            argumentCounts.Push(count);
                                        }
                                    }
                                }
                                else
                                {
                                    // With no operators, a separator just flushes the pending
                                    // operand.
                                    if (operators.Count == 0)
                                    {
                                        BiffRecord operand;
                                        if (TryParseOperand(data.ToString(), workbook, extraData, out operand))
                                        {
                                            output.Add(operand);
                                        }
                                        else
                                        {
                                            throw new SpreadsheetFormulaException(StringDecoder.Decode(XorHelper.XorString("", 62782), 61620));
                                        }
                                        data.Remove(0, data.Length);
                                        break;
                                    }
                                    // Pending operand and operators above the innermost '(' go to
                                    // the output, then the open call's count goes up by one.
                                    while (operators.Peek().recordType != EventCode.OpenParen)
                                    {
                                        if (data.Length > 0)
                                        {
                                            BiffRecord argument;
                                            if (TryParseOperand(data.ToString(), workbook, extraData, out argument))
                                            {
                                                output.Add(argument);
                                            }
                                            else
                                            {
                                                throw new SpreadsheetFormulaException(StringDecoder.Decode(XorHelper.XorString("", 62782), 61620));
                                            }
                                            data.Remove(0, data.Length);
                                        }
                                        output.Add(operators.Pop());
                                    }
                                    if (argumentCounts.Count > 0)
                                    {
                                        byte count = argumentCounts.Pop();
                                        count++;
                                        argumentCounts.Push(count);
                                    }
                                    else if (countPending)
                                    {
                                        // A separator while a call waits for its first argument
                                        // but no count exists is rejected.
                                        throw new SpreadsheetFormulaException(StringDecoder.Decode(XorHelper.XorString("", 63595), 58016));
                                    }
                                }
                            }
                            break;
                    }

                    if (data.Length > 0)
                    {
                        // Text right before '(' is a function name.
                        if (t != null && t.recordType == EventCode.OpenParen)
                        {
                            string funcBounds = data.ToString();
                            int functionCode = GetFunctionCode(funcBounds);
                            if (functionCode > -1)
                            {
                                // Functions whose minimum and maximum argument counts are equal
                                // use the fixed-argument token; all others use the variable token,
                                // whose count is filled in at ')'.
                                if (FormulaFunctions.Entries[functionCode].MaxArgs == FormulaFunctions.Entries[functionCode].MinArgs)
                                {
                                    operators.Push(new IntegerPtg((ushort)functionCode));
                                }
                                else
                                {
                                    operators.Push(new RefOffsetPtg((ushort)functionCode));
                                }
                                argumentCounts.Push(0);
                                countPending = true;
                            }
                            else
                            {
                                // Unknown names are checked against the add-in tables, first the
                                // one for the workbook's add-in locale and then the primary table.
                                bool containsAddIn = false;
                                if (SumFunctionRegistry.HandlerTablesByKind.ContainsKey(workbook.addInFunctionsLocaleId))
                                {
                                    SortedList nameTable = (SortedList)SumFunctionRegistry.HandlerTablesByKind[workbook.addInFunctionsLocaleId];
                                    containsAddIn = nameTable.ContainsKey(funcBounds);
                                }
                                if (!containsAddIn)
                                {
                                    containsAddIn = SumFunctionRegistry.PrimaryHandlers.ContainsKey(funcBounds);
                                }
                                if (containsAddIn)
                                {
                                    // activeSheetIndex holds the reference-table entry of the
                                    // add-in record, with -1 for none yet. The first add-in
                                    // creates that record and entry; later add-ins reuse it.
                                    if (workbook.activeSheetIndex == -1)
                                    {
                                        SheetRecord addInSheet = new SheetRecord(OptionFlags.AddIn);
                                        addInSheet.AddFormat(new ObjectRecord(funcBounds));
                                        workbook.externalSheets.Add(addInSheet);
                                        if (workbook.referenceTable == null)
                                        {
                                            workbook.referenceTable = new IndexTable();
                                        }
                                        workbook.referenceTable.AppendEntry((ushort)(workbook.externalSheets.Count - 1), 65534, 65534);
                                        workbook.activeSheetIndex = workbook.referenceTable.EntryCount - 1;
                                        output.Add(new IndexPairToken((ushort)workbook.activeSheetIndex, 1));
                                    }
                                    else
                                    {
                                        SheetRecord addInSheet = workbook.externalSheets[workbook.referenceTable.GetFirstOffset((ushort)workbook.activeSheetIndex)];
                                        // Add-in names are found by their one-based position in
                                        // the record's formats and appended when missing.
                                        int p = -1;
                                        for (int n = 0; n < addInSheet.formats.Count; n++)
                                        {
                                            if (addInSheet.formats[n].ObjectName == funcBounds)
                                            {
                                                p = n + 1;
                                                break;
                                            }
                                        }
                                        if (p == -1)
                                        {
                                            addInSheet.AddFormat(new ObjectRecord(data.ToString()));
                                            p = addInSheet.formats.Count;
                                        }
                                        output.Add(new IndexPairToken((ushort)workbook.activeSheetIndex, (ushort)p));
                                    }
                                }
                                else
                                {
                                    // Names that are neither functions nor add-ins become defined
                                    // names, created when missing and stored as index plus one.
                                    int definedName = workbook.Names.IndexOf(funcBounds);
                                    if (definedName == -1)
                                    {
                                        workbook.Names.AppendName(new DefinedName(funcBounds, workbook));
                                        definedName = workbook.Names.Count - 1;
                                    }
                                    output.Add(new ExternalIndexToken((ushort)(definedName + 1)));
                                }
                                // Index 255 marks a call whose name is the operand just output;
                                // the count starts at one so that operand is included, which the
                                // token-to-text walk subtracts again.
                                operators.Push(new RefOffsetPtg(255));
                                argumentCounts.Push(1);
                                countPending = true;
                            }
                        }
                        else
                        {
                            BiffRecord operand;
                            if (TryParseOperand(data.ToString(), workbook, extraData, out operand))
                            {
                                output.Add(operand);
                            }
                            else
                            {
                                throw new SpreadsheetFormulaException(StringDecoder.Decode(XorHelper.XorString("", 62782), 61620));
                            }
                            // An operand is the first argument of a call that is waiting for one.
                            if (countPending && argumentCounts.Count > 0)
                            {
                                byte count = argumentCounts.Pop();
                                count++;
                                argumentCounts.Push(count);
                                countPending = false;
                            }
                        }
                        data.Remove(0, data.Length);
                    }

                    // A null t means a separator that was already handled above.
                    if (t == null)
                    {
                        continue;
                    }
                    if (t.recordType == EventCode.OpenParen)
                    {
                        operators.Push(t);
                        // The check looks at t, just pushed; when it is not an IntegerPtgBase,
                        // areaInFormula is set so a separator inside the group is handled as an
                        // argument break.
                        if (operators.Peek() is IntegerPtgBase)
                        {
                            continue;
                        }
                        areaInFormula = true;
                        continue;
                    }
                    if (t.recordType != EventCode.CloseParen)
                    {
                        // Pending operators go to the output while the top is a binary operator of
                        // equal or higher precedence, or a unary one of strictly higher
                        // precedence. Equal precedence pops, so "1-2-3" becomes 1 2 - 3 -,
                        // evaluated left to right.
                        while (operators.Count > 0 && ((operators.Peek() is ComparisonToken && t.Precedence <= operators.Peek().Precedence || operators.Peek() is UnaryOperator && t.Precedence < operators.Peek().Precedence) && t.recordType != EventCode.OpenParen))
                        {
                            output.Add(operators.Pop());
                        }
                        operators.Push(t);
                        continue;
                    }
                    // On ')' operators go to the output until the matching '(', which is then
                    // discarded.
                    while (operators.Peek().recordType != EventCode.OpenParen)
                    {
                        output.Add(operators.Pop());
                    }
                    operators.Pop();
                    if (operators.Count > 0 && operators.Peek() is IntegerPtgBase)
                    {
                        if (operators.Peek() is IntegerPtg)
                        {
                            IntegerPtg function = operators.Pop() as IntegerPtg;
                            // A fixed-argument function must get exactly MaxArgs arguments, or
                            // compilation fails.
                            if (FormulaFunctions.Entries[function.Index].MaxArgs == argumentCounts.Pop())
                            {
                                output.Add(function);
                                countPending = false;
                            }
                            else
                            {
                                throw new SpreadsheetFormulaException(StringDecoder.Decode(XorHelper.XorString("", 60010), 57563));
                            }
                        }
                        else
                        {
                            RefOffsetPtg function = operators.Pop() as RefOffsetPtg;
                            // The variable token's Column gets the counted arguments.
                            function.Column = argumentCounts.Pop();
                            output.Add(function);
                        }
                        // When the next character is the list separator, functionInFormula makes
                        // that separator an argument break of the enclosing call.
                        if (i >= formula.Length - 1 || formula[i + 1] != listSeparator)
                        {
                            continue;
                        }
                        functionInFormula = true;
                        continue;
                    }
                    // A group that is not a call puts a MissingArgumentToken into the output.
                    output.Add(new MissingArgumentToken());
                    continue;
                }
            }

            if (i < formula.Length)
            {
                data.Append(formula[i]);
                // Quoted strings and quoted sheet names are copied through their closing quote, so
                // breakers inside them stay part of the operand; a missing closing quote throws.
                if (formula[i] == '"')
                {
                    do
                    {
                        i++;
                        if (i >= formula.Length)
                        {
                            throw new SpreadsheetFormulaException(StringDecoder.Decode(XorHelper.XorString("", 63595), 58016));
                        }
                        data.Append(formula[i]);
                    } while (formula[i] != '"');
                }
                else if (formula[i] == '\'')
                {
                    do
                    {
                        i++;
                        if (i >= formula.Length)
                        {
                            throw new SpreadsheetFormulaException(StringDecoder.Decode(XorHelper.XorString("", 63595), 58016));
                        }
                        data.Append(formula[i]);
                    } while (formula[i] != '\'');
                }
                // The first character of an operand satisfies a call waiting for its first
                // argument.
                if (countPending && argumentCounts.Count > 0)
                {
                    byte count = argumentCounts.Pop();
                    count++;
                    argumentCounts.Push(count);
                    countPending = false;
                }
            }
        }

        if (data.Length > 0)
        {
            BiffRecord lastOperand;
            if (TryParseOperand(data.ToString(), workbook, extraData, out lastOperand))
            {
                output.Add(lastOperand);
            }
            else
            {
                throw new SpreadsheetFormulaException(StringDecoder.Decode(XorHelper.XorString("", 62782), 61620));
            }
        }
        // Operators still on the stack go to the output in stack order, so the one pushed last
        // comes out first.
        while (operators.Count > 0)
        {
            output.Add(operators.Pop());
        }
        // The last output token gets the V record type for areas and arrays, earlier ones the base
        // type for areas and the A type for arrays. Example: "A1:B2" alone is AreaV, while in a
        // call the area is followed by the function token and stays Area.
        for (int k = 0; k < output.Count; k++)
        {
            if (output[k] is Area3DPtg)
            {
                if (k == output.Count - 1)
                {
                    output[k].Type = EventCode.AreaV;
                }
                else
                {
                    output[k].Type = EventCode.Area;
                }
            }
            if (output[k] is ArrayPtg)
            {
                if (k == output.Count - 1)
                {
                    output[k].Type = EventCode.ArrayV;
                }
                else
                {
                    output[k].Type = EventCode.ArrayA;
                }
            }
        }
        for (int k = 0; k < output.Count; k++)
        {
            result.AppendBuffer(output[k].ToRecordBuffer());
        }
        // The length prefix counts only the tokens; array data goes after them, matching how every
        // reader finds trailing data.
        byte[] size = new byte[2];
        BitConverter.GetBytes((ushort)result.Length).CopyTo(size, 0);
        result.InsertRange(0, size);
        result.AppendBuffer(extraData);
        return result.ToArray();
    }

    /// <summary>
    /// Compiles with en-US as the locale, so the list separator, array separators and number
    /// parsing are fixed; the workbook's locale is put back even when compiling throws.
    /// </summary>
    public static byte[] CompileFormulaInvariant(string formula, Workbook workbook)
    {
        ByteWriter data = new ByteWriter();
        CultureInfo ci = workbook.Locale;
        workbook.Locale = new CultureInfo("en-US");
        try
        {
            data.AddRange(CompileFormula(formula, workbook));
        }
        finally
        {
            workbook.Locale = ci;
        }
        return data.ToArray();
    }

    /// <summary>
    /// Shifts relative RefN and AreaN tokens in a copy of the stream by row and column deltas,
    /// wrapping past the last row or column, and rewrites each one's type byte to the matching
    /// plain Ref or Area type. The input array is not written to.
    /// </summary>
    public static byte[] OffsetRelativeRefs(byte[] formulaBytes, uint rowDelta, uint columnDelta)
    {
        byte[] result = (byte[])formulaBytes.Clone();
        ushort count = (ushort)(BitConverter.ToUInt16(formulaBytes, 0) + 2);
        ushort i = 2;

        while (i < count)
        {
            BiffRecord tokenPrototype = BiffRecord.Create(result, i);
            switch (tokenPrototype.recordType)
            {
                case EventCode.RefN:
                case EventCode.RefNV:
                case EventCode.RefNA:
                    {
                        ExtendedCellReference refToken = (ExtendedCellReference)tokenPrototype;
                        if (refToken.IsRowRelative)
                        {
                            // Rows wrap once past 65535. Example: row 65535 plus 2 is 65537, which
                            // becomes 1; a delta of 65535 moves row 5 to 4, one row up.
                            refToken.Row += rowDelta;
                            if (refToken.Row > 65535u)
                            {
                                refToken.Row -= 65536u;
                            }
                        }
                        if (refToken.IsColumnRelative)
                        {
                            refToken.Column += columnDelta;
                            // Columns wrap once past 255 in the same way.
                            if (refToken.Column > 255u)
                            {
                                refToken.Column -= 256u;
                            }
                        }
                        switch (tokenPrototype.recordType)
                        {
                            case EventCode.RefN:
                                // The first byte of each token is its type, overwritten here in
                                // the copy.
                                result[i] = (byte)EventCode.Ref;
                                break;
                            case EventCode.RefNV:
                                result[i] = (byte)EventCode.RefV;
                                break;
                            case EventCode.RefNA:
                                result[i] = (byte)EventCode.RefA;
                                break;
                        }
                    }
                    break;
                case EventCode.AreaN:
                case EventCode.AreaNV:
                case EventCode.AreaNA:
                    {
                        DefaultArea3DPtg reference = (DefaultArea3DPtg)tokenPrototype;
                        if (reference.FirstRowRelative)
                        {
                            reference.FirstRow += rowDelta;
                            if (reference.FirstRow > 65535u)
                            {
                                reference.FirstRow -= 65536u;
                            }
                        }
                        if (reference.FirstColumnRelative)
                        {
                            reference.FirstColumn += columnDelta;
                            if (reference.FirstColumn > 255u)
                            {
                                reference.FirstColumn -= 256u;
                            }
                        }
                        if (reference.LastRowRelative)
                        {
                            reference.LastRow += rowDelta;
                            if (reference.LastRow > 65535u)
                            {
                                reference.LastRow -= 65536u;
                            }
                        }
                        if (reference.LastColumnRelative)
                        {
                            reference.LastColumn += columnDelta;
                            if (reference.LastColumn > 255u)
                            {
                                reference.LastColumn -= 256u;
                            }
                        }
                        EventCode code = tokenPrototype.recordType;
                        if (code == EventCode.AreaN)
                        {
                            result[i] = (byte)EventCode.Area;
                        }
                        else if (code == EventCode.AreaNV)
                        {
                            result[i] = (byte)EventCode.AreaV;
                        }
                        else if (code == EventCode.AreaNA)
                        {
                            result[i] = (byte)EventCode.AreaA;
                        }
                    }
                    break;
            }
            i += tokenPrototype.Size;
        }
        return result;
    }

    /// <summary>
    /// Shifts relative cell and range references inside formula text by whole rows and columns and
    /// returns the new text. Spaces are removed first, string, array and error literals are
    /// skipped, and function names and sheet-qualified references are left as they are. Each
    /// rewritten operand is replaced in place, and i is moved by the change in length.
    /// </summary>
    public static string OffsetFormulaText(string formulaStr, uint deltaRows, uint deltaColumns)
    {
        string formula = UnquoteFormula(formulaStr);
        // The separator is always ',', whatever the locale.
        char separator = ',';
        char[] localFormulaBreakers = new char[s_formulaBreakers.Length + 1];
        s_formulaBreakers.CopyTo(localFormulaBreakers, 0);
        localFormulaBreakers[s_formulaBreakers.Length] = separator;
        StringBuilder data = new StringBuilder();

        for (int i = 0; i < formula.Length; i++)
        {
            // A leading '+' is skipped.
            if (i == 0 && formula[i] == '+')
            {
                i++;
            }
            switch (formula[i])
            {
                case '"':
                    // Literals must start an operand; after skipping one, i points past its
                    // closing character and the buffer is cleared.
                    if (data.Length > 0 || i + 1 >= formula.Length)
                    {
                        throw new SpreadsheetFormulaException(StringDecoder.Decode(XorHelper.XorString("", 63595), 58016));
                    }
                    i++;
                    while (formula[i] != '"')
                    {
                        i++;
                        if (i >= formula.Length)
                        {
                            throw new SpreadsheetFormulaException(StringDecoder.Decode(XorHelper.XorString("", 63595), 58016));
                        }
                    }
                    i++;
                    data.Remove(0, data.Length);
                    break;
                case '{':
                    if (data.Length > 0 || i + 1 >= formula.Length)
                    {
                        throw new SpreadsheetFormulaException(StringDecoder.Decode(XorHelper.XorString("", 63595), 58016));
                    }
                    i++;
                    while (formula[i] != '}')
                    {
                        i++;
                        if (i >= formula.Length)
                        {
                            throw new SpreadsheetFormulaException(StringDecoder.Decode(XorHelper.XorString("", 63595), 58016));
                        }
                    }
                    i++;
                    data.Remove(0, data.Length);
                    break;
                case '#':
                    if (data.Length > 0 || i + 1 >= formula.Length)
                    {
                        throw new SpreadsheetFormulaException(StringDecoder.Decode(XorHelper.XorString("", 63595), 58016));
                    }
                    // The text must begin with one of the error names; if the last name in the
                    // list does not match either, the text is rejected.
                    for (byte e = 0; e < ErrorText.Count; e++)
                    {
                        string errorName = ErrorText.GetTextAt(e);
                        if (i + errorName.Length <= formula.Length)
                        {
                            string value = formula.Substring(i, errorName.Length);
                            if (value == errorName)
                            {
                                i += errorName.Length;
                                break;
                            }
                        }
                        if (e == ErrorText.Count - 1)
                        {
                            throw new SpreadsheetFormulaException(StringDecoder.Decode(XorHelper.XorString("", 63595), 58016));
                        }
                    }
                    data.Remove(0, data.Length);
                    break;
            }

            if (i < formula.Length && IsFormulaBreaker(formula[i], localFormulaBreakers) && data.Length > 0)
            {
                string tokenText = data.ToString();
                object token;
                OperandKind kind;
                // Text right before '(' is a function name and is left unchanged.
                if (i < formula.Length && formula[i] == '(')
                {
                    kind = OperandKind.FunctionCall;
                    token = null;
                }
                else
                {
                    kind = GetTokenFromPattern(tokenText, out token);
                }
                switch (kind)
                {
                    case OperandKind.CellRef:
                        if (token is CellReference)
                        {
                            CellReference cellReferenceToken = (CellReference)token;
                            if (cellReferenceToken.IsRowRelative)
                            {
                                cellReferenceToken.Row += deltaRows;
                            }
                            if (cellReferenceToken.IsColumnRelative)
                            {
                                cellReferenceToken.Column += deltaColumns;
                            }
                            // The old text is replaced in the formula, and i moves by the length
                            // difference so it still points at the breaker. Example: "A9+1"
                            // shifted one row becomes "A10+1", and i moves from 2 to 3.
                            formula = formula.Remove(i - tokenText.Length, tokenText.Length);
                            formula = formula.Insert(i - tokenText.Length, cellReferenceToken.ToString());
                            i += cellReferenceToken.ToString().Length - tokenText.Length;
                        }
                        break;
                    case OperandKind.RangeRef:
                        if (token is Area3DPtg)
                        {
                            Area3DPtg cellRangeReferenceToken = (Area3DPtg)token;
                            if (cellRangeReferenceToken.FirstRowRelative)
                            {
                                cellRangeReferenceToken.FirstRow += deltaRows;
                            }
                            if (cellRangeReferenceToken.FirstColumnRelative)
                            {
                                cellRangeReferenceToken.FirstColumn += deltaColumns;
                            }
                            if (cellRangeReferenceToken.LastRowRelative)
                            {
                                cellRangeReferenceToken.LastRow += deltaRows;
                            }
                            if (cellRangeReferenceToken.LastColumnRelative)
                            {
                                cellRangeReferenceToken.LastColumn += deltaColumns;
                            }
                            formula = formula.Remove(i - tokenText.Length, tokenText.Length);
                            formula = formula.Insert(i - tokenText.Length, cellRangeReferenceToken.ToString());
                            i += cellRangeReferenceToken.ToString().Length - tokenText.Length;
                        }
                        break;
                }
                // For a two-character comparison i moves past its first character so the second is
                // not read on its own.
                if (i < formula.Length - 1)
                {
                    if (formula[i] == '<' && (formula[i + 1] == '>' || formula[i + 1] == '=') || formula[i] == '>' && formula[i + 1] == '=')
                    {
                        i++;
                    }
                }
                data.Remove(0, data.Length);
            }
            else if (i < formula.Length)
            {
                // When the buffer is empty, ',', ';' and spaces are not stored; every other
                // character is appended.
                if (data.Length != 0 || formula[i] != ',' && formula[i] != ';' && formula[i] != ' ')
                {
                    data.Append(formula[i]);
                }
            }
        }

        // The last operand has no breaker after it and is handled here.
        if (data.Length > 0)
        {
            string lastText = data.ToString();
            object lastToken;
            OperandKind lastKind = GetTokenFromPattern(lastText, out lastToken);
            switch (lastKind)
            {
                case OperandKind.CellRef:
                    if (!(lastToken is CellReference))
                    {
                        break;
                    }
                    CellReference lastReference = (CellReference)lastToken;
                    // For the last operand every row and column part is shifted; the relative
                    // flags are not consulted here.
                    lastReference.Row += deltaRows;
                    lastReference.Column += deltaColumns;
                    // The operand is removed from the end of the formula and its shifted text put
                    // back there.
                    formula = formula.Remove(formula.Length - lastText.Length, lastText.Length);
                    if (formula.Length > 0)
                    {
                        formula = formula.Insert(formula.Length, lastReference.ToString());
                    }
                    else
                    {
                        formula = formula.Insert(0, lastReference.ToString());
                    }
                    break;
                case OperandKind.RangeRef:
                    if (!(lastToken is Area3DPtg))
                    {
                        break;
                    }
                    Area3DPtg lastRange = (Area3DPtg)lastToken;
                    lastRange.FirstRow += deltaRows;
                    lastRange.FirstColumn += deltaColumns;
                    lastRange.LastRow += deltaRows;
                    lastRange.LastColumn += deltaColumns;
                    formula = formula.Remove(formula.Length - lastText.Length, lastText.Length);
                    if (formula.Length > 0)
                    {
                        formula = formula.Insert(formula.Length, lastRange.ToString());
                    }
                    else
                    {
                        formula = formula.Insert(0, lastRange.ToString());
                    }
                    break;
            }
        }
        return formula;
    }

    /// <summary>
    /// Shifts relative parts of plain, 3-D, area and 3-D area reference tokens by signed deltas in
    /// a copy of the stream. Record types stay the same and values do not wrap; for 3-D single-cell
    /// references only the first row and column are shifted.
    /// </summary>
    public static byte[] OffsetRefTokens(byte[] formula, int rowDelta, int columnDelta)
    {
        byte[] result = (byte[])formula.Clone();
        ushort count = (ushort)(BitConverter.ToUInt16(formula, 0) + 2);
        ushort i = 2;

        while (i < count)
        {
            BiffRecord tokenPrototype = BiffRecord.Create(result, i);
            switch (tokenPrototype.recordType)
            {
                case EventCode.Ref:
                case EventCode.RefV:
                case EventCode.RefA:
                    {
                        CellReference refToken = (CellReference)tokenPrototype;
                        if (refToken.IsRowRelative)
                        {
                            // A negative delta larger than the row is cast to uint without a range
                            // check.
                            refToken.Row = (uint)(refToken.Row + rowDelta);
                        }
                        if (refToken.IsColumnRelative)
                        {
                            refToken.Column = (uint)(refToken.Column + columnDelta);
                        }
                    }
                    break;
                case EventCode.Ref3d:
                case EventCode.Ref3dV:
                case EventCode.Ref3dA:
                    {
                        AreaReference sheetReference = (AreaReference)tokenPrototype;
                        if (sheetReference.IsFirstRowRelative)
                        {
                            sheetReference.FirstRow = (uint)(sheetReference.FirstRow + rowDelta);
                        }
                        if (sheetReference.IsFirstColumnRelative)
                        {
                            sheetReference.FirstColumn = (uint)(sheetReference.FirstColumn + columnDelta);
                        }
                    }
                    break;
                case EventCode.Area:
                case EventCode.AreaV:
                case EventCode.AreaA:
                    {
                        Area3DPtg reference = (Area3DPtg)tokenPrototype;
                        if (reference.FirstRowRelative)
                        {
                            reference.FirstRow = (uint)(reference.FirstRow + rowDelta);
                        }
                        if (reference.FirstColumnRelative)
                        {
                            reference.FirstColumn = (uint)(reference.FirstColumn + columnDelta);
                        }
                        if (reference.LastRowRelative)
                        {
                            reference.LastRow = (uint)(reference.LastRow + rowDelta);
                        }
                        if (reference.LastColumnRelative)
                        {
                            reference.LastColumn = (uint)(reference.LastColumn + columnDelta);
                        }
                    }
                    break;
                case EventCode.Area3d:
                case EventCode.Area3dV:
                case EventCode.Area3dA:
                    {
                        ExternArea3DPtg externReference = (ExternArea3DPtg)tokenPrototype;
                        if (externReference.FirstRowRelative)
                        {
                            externReference.FirstRow = (uint)(externReference.FirstRow + rowDelta);
                        }
                        if (externReference.FirstColumnRelative)
                        {
                            externReference.FirstColumn = (uint)(externReference.FirstColumn + columnDelta);
                        }
                        if (externReference.LastRowRelative)
                        {
                            externReference.LastRow = (uint)(externReference.LastRow + rowDelta);
                        }
                        if (externReference.LastColumnRelative)
                        {
                            externReference.LastColumn = (uint)(externReference.LastColumn + columnDelta);
                        }
                    }
                    break;
            }
            i += tokenPrototype.Size;
        }
        return result;
    }

    /// <summary>
    /// Resolves "[book]sheet" text and a range address to an ExternArea3DPtg for a book already
    /// listed in externalSheets; text without '[' throws. A numeric book part is used directly as
    /// the record's position here, with no one subtracted, and a name is found by raw text,
    /// searching from the end.
    /// </summary>
    internal static BiffRecord ParseExternalCellRef(string sheetName, string address, Workbook workbook)
    {
        if (sheetName.IndexOf('[') <= -1)
        {
            throw new SpreadsheetReferenceException(string.Format(StringDecoder.Decode(XorHelper.XorString("", 57421), 58471), sheetName));
        }
        string sheetPart = sheetName.Substring(sheetName.IndexOf(']') + 1);
        if (sheetPart.IndexOf('\'') > -1)
        {
            sheetPart = sheetPart.Remove(sheetPart.IndexOf('\''), 1);
        }
        string bookPart = sheetName.Substring(0, sheetName.IndexOf(']'));
        bookPart = bookPart.Remove(bookPart.IndexOf('['), 1);
        // Only the first single quote of the book part is removed.
        int quote = bookPart.IndexOf('\'');
        if (quote > -1)
        {
            bookPart = bookPart.Remove(bookPart.IndexOf('\''), 1);
        }
        int bookIndex;
        try
        {
            bookIndex = int.Parse(bookPart);
        }
        catch
        {
            bookIndex = workbook.externalSheets.Count - 1;
            // The search runs from the end, so with duplicate raw texts the last record wins; no
            // match throws.
            while (bookIndex > -1 && bookPart != workbook.externalSheets[bookIndex].RawText)
            {
                bookIndex--;
            }
        }
        if (bookIndex <= -1)
        {
            throw new SpreadsheetReferenceException(string.Format(StringDecoder.Decode(XorHelper.XorString("", 62833), 61103), sheetName));
        }
        bookPart = workbook.externalSheets[bookIndex].RawText;
        ushort firstSheet = 65535;
        ushort lastSheet = 65535;
        int referenceIndex = -1;
        if (sheetPart.IndexOf(':') > -1)
        {
            string firstName = sheetPart.Substring(0, sheetPart.IndexOf(':'));
            string lastName = sheetPart.Substring(sheetPart.IndexOf(':') + 1);
            for (ushort n = 0; n < workbook.externalSheets[bookIndex - 1].NameCount; n++)
            {
                if (firstName == workbook.externalSheets[bookIndex - 1].GetName(n))
                {
                    firstSheet = n;
                }
                if (lastName == workbook.externalSheets[bookIndex - 1].GetName(n))
                {
                    lastSheet = n;
                }
            }
        }
        else
        {
            // A single sheet name is looked up in the record's name list; a name not found leaves
            // 65535 in both sheet values.
            for (ushort n = 0; n < workbook.externalSheets[bookIndex].NameCount; n++)
            {
                if (sheetPart == workbook.externalSheets[bookIndex].GetName(n))
                {
                    firstSheet = n;
                    lastSheet = n;
                    break;
                }
            }
        }
        if (workbook.referenceTable == null)
        {
            workbook.referenceTable = new IndexTable();
        }
        for (ushort entry = 0; entry < workbook.referenceTable.EntryCount; entry++)
        {
            if (workbook.referenceTable.GetFirstOffset(entry) == bookIndex && workbook.referenceTable.GetSecondOffset(entry) == firstSheet && workbook.referenceTable.GetThirdOffset(entry) == lastSheet)
            {
                referenceIndex = entry;
                break;
            }
        }
        // An existing entry for the book and sheets is reused, otherwise one is appended.
        if (referenceIndex > -1)
        {
            return new ExternArea3DPtg((ushort)referenceIndex, CellRangeAddress.GetCellRangeAddress(address));
        }
        workbook.referenceTable.AppendEntry((ushort)bookIndex, firstSheet, lastSheet);
        return new ExternArea3DPtg((ushort)(workbook.referenceTable.EntryCount - 1), CellRangeAddress.GetCellRangeAddress(address));
    }

    /// <summary>
    /// Adds an object record with the given name to the listed book with the matching raw text,
    /// then finds or adds that book's reference-table entry with 65534 in both sheet values. Every
    /// call adds a new object record, even for a name already present.
    /// </summary>
    internal static BiffRecord ResolveLocalReference(string bookName, string name, Workbook workbook)
    {
        // The search runs from the end, so the last record with that raw text wins; none throws.
        int index = workbook.externalSheets.Count - 1;
        while (index > -1 && bookName != workbook.externalSheets[index].RawText)
        {
            index--;
        }
        if (index <= -1)
        {
            throw new SpreadsheetReferenceException(string.Format(StringDecoder.Decode(XorHelper.XorString("", 62833), 61103), bookName));
        }
        SheetRecord externalSheet = workbook.externalSheets[index];
        externalSheet.AddFormat(new ObjectRecord(name, new byte[] { 28, 23 }, 0));
        if (workbook.referenceTable == null)
        {
            workbook.referenceTable = new IndexTable();
        }
        int referenceIndex = -1;
        for (ushort entry = 0; entry < workbook.referenceTable.EntryCount; entry++)
        {
            if (workbook.referenceTable.GetFirstOffset(entry) == index && workbook.referenceTable.GetSecondOffset(entry) == 65534 && workbook.referenceTable.GetThirdOffset(entry) == 65534)
            {
                referenceIndex = entry;
                break;
            }
        }
        if (referenceIndex > -1)
        {
            return new ReferenceErrorWithIndexToken((ushort)referenceIndex);
        }
        workbook.referenceTable.AppendEntry((ushort)index, 65534, 65534);
        return new ReferenceErrorWithIndexToken((ushort)(workbook.referenceTable.EntryCount - 1));
    }

    /// <summary>
    /// Single-cell counterpart of ParseExternalCellRef: the same book and sheet resolution,
    /// returning an AreaReference for the cell address.
    /// </summary>
    internal static BiffRecord ParseExternalAddressRef(string sheetName, string address, Workbook workbook)
    {
        if (sheetName.IndexOf('[') <= -1)
        {
            throw new SpreadsheetReferenceException(string.Format(StringDecoder.Decode(XorHelper.XorString("", 57421), 58471), sheetName));
        }
        string sheetPart = sheetName.Substring(sheetName.IndexOf(']') + 1);
        if (sheetPart.IndexOf('\'') > -1)
        {
            sheetPart = sheetPart.Remove(sheetPart.IndexOf('\''), 1);
        }
        string bookPart = sheetName.Substring(0, sheetName.IndexOf(']'));
        bookPart = bookPart.Remove(bookPart.IndexOf('['), 1);
        int quote = bookPart.IndexOf('\'');
        if (quote > -1)
        {
            bookPart = bookPart.Remove(bookPart.IndexOf('\''), 1);
        }
        int bookIndex;
        try
        {
            bookIndex = int.Parse(bookPart);
        }
        catch
        {
            bookIndex = workbook.externalSheets.Count - 1;
            while (bookIndex > -1 && bookPart != workbook.externalSheets[bookIndex].RawText)
            {
                bookIndex--;
            }
        }
        if (bookIndex <= -1)
        {
            throw new SpreadsheetReferenceException(string.Format(StringDecoder.Decode(XorHelper.XorString("", 62833), 61103), sheetName));
        }
        bookPart = workbook.externalSheets[bookIndex].RawText;
        ushort firstSheet = 65535;
        ushort lastSheet = 65535;
        int referenceIndex = -1;
        if (sheetPart.IndexOf(':') > -1)
        {
            string firstName = sheetPart.Substring(0, sheetPart.IndexOf(':'));
            string lastName = sheetPart.Substring(sheetPart.IndexOf(':') + 1);
            for (ushort n = 0; n < workbook.externalSheets[bookIndex - 1].NameCount; n++)
            {
                if (firstName == workbook.externalSheets[bookIndex - 1].GetName(n))
                {
                    firstSheet = n;
                }
                if (lastName == workbook.externalSheets[bookIndex - 1].GetName(n))
                {
                    lastSheet = n;
                }
            }
        }
        else
        {
            for (ushort n = 0; n < workbook.externalSheets[bookIndex].NameCount; n++)
            {
                if (sheetPart == workbook.externalSheets[bookIndex].GetName(n))
                {
                    firstSheet = n;
                    lastSheet = n;
                    break;
                }
            }
        }
        if (workbook.referenceTable == null)
        {
            workbook.referenceTable = new IndexTable();
        }
        for (ushort entry = 0; entry < workbook.referenceTable.EntryCount; entry++)
        {
            if (workbook.referenceTable.GetFirstOffset(entry) == bookIndex && workbook.referenceTable.GetSecondOffset(entry) == firstSheet && workbook.referenceTable.GetThirdOffset(entry) == lastSheet)
            {
                referenceIndex = entry;
                break;
            }
        }
        if (referenceIndex > -1)
        {
            return new AreaReference((ushort)referenceIndex, CellAddress.GetCellAddress(address));
        }
        workbook.referenceTable.AppendEntry((ushort)bookIndex, firstSheet, lastSheet);
        return new AreaReference((ushort)(workbook.referenceTable.EntryCount - 1), CellAddress.GetCellAddress(address));
    }

    /// <summary>
    /// Turns reference text, with or without a leading '=', into the bytes of one reference token.
    /// Sheet-qualified text goes through the two external parsers, using the same range test as
    /// TryParseOperand; otherwise it becomes a local range or cell reference.
    /// </summary>
    internal static byte[] ParseReferenceBytes(string reference, Workbook workbook)
    {
        if (reference[0] == '=')
        {
            reference = reference.Substring(1);
        }
        if (reference.IndexOf('!') > -1)
        {
            string sheet = reference.Substring(0, reference.LastIndexOf('!'));
            string cellRange = reference.Substring(reference.LastIndexOf('!') + 1);
            int colon = sheet.IndexOf(':');
            if (colon > -1 && colon > sheet.IndexOf('[') || cellRange.IndexOf(':') > -1)
            {
                return ParseExternalCellRef(sheet, cellRange, workbook).GetBytes();
            }
            return ParseExternalAddressRef(sheet, cellRange, workbook).GetBytes();
        }
        if (reference.IndexOf(':') > -1)
        {
            Area3DPtg area = new Area3DPtg(CellRangeAddress.GetCellRangeAddress(reference));
            return area.GetBytes();
        }
        CellReference cellReference = new CellReference(CellAddress.GetCellAddress(reference));
        return cellReference.GetBytes();
    }

    /// <summary>
    /// Writes only the reference tokens of a stream, joined with no operators or constants between
    /// them. For 3-D tokens the reference-table index is used directly as the position in
    /// sheetNames, wrapped in decoded constants.
    /// </summary>
    public static string DecompileFormulaText(byte[] formulaBytes, StringList sheetNames)
    {
        StringBuilder result = new StringBuilder();
        ushort formulaByteCount = 2;
        ushort formulaSize = (ushort)(BitConverter.ToUInt16(formulaBytes, 0) + formulaByteCount);

        while (formulaByteCount < formulaSize)
        {
            BiffRecord token = BiffRecord.Create(formulaBytes, formulaByteCount);
            ViewKind kind = token.Options;
            if (kind == ViewKind.Constant || kind == ViewKind.Operand)
            {
                switch (token.recordType)
                {
                    case EventCode.Ref:
                    case EventCode.RefV:
                    case EventCode.RefA:
                        {
                            CellReference reference = (CellReference)token;
                            result.Append(reference.ToString());
                        }
                        break;
                    case EventCode.Area:
                    case EventCode.AreaV:
                    case EventCode.AreaA:
                        {
                            Area3DPtg area = (Area3DPtg)token;
                            // The area is appended through its own ToString.
                            result.Append(area);
                        }
                        break;
                    case EventCode.Ref3d:
                    case EventCode.Ref3dV:
                    case EventCode.Ref3dA:
                        {
                            AreaReference sheetReference = (AreaReference)token;
                            result.Append(StringDecoder.Decode(XorHelper.XorString("", 58911), 62480));
                            result.Append(sheetNames[sheetReference.SheetIndex]);
                            result.Append(StringDecoder.Decode(XorHelper.XorString("", 61081), 59647));
                            result.Append(sheetReference.ToString());
                        }
                        break;
                    case EventCode.Area3d:
                    case EventCode.Area3dV:
                    case EventCode.Area3dA:
                        {
                            ExternArea3DPtg externArea = (ExternArea3DPtg)token;
                            result.Append(StringDecoder.Decode(XorHelper.XorString("", 58911), 62480));
                            result.Append(sheetNames[externArea.SheetIndex]);
                            result.Append(StringDecoder.Decode(XorHelper.XorString("", 61081), 59647));
                            result.Append(externArea.ToString());
                        }
                        break;
                }
            }
            formulaByteCount += token.Size;
        }
        return result.ToString();
    }

    /// <summary>
    /// Results of GetTokenFromPattern; OffsetFormulaText sets FunctionCall itself when the operand
    /// text is followed by '('.
    /// </summary>
    private enum OperandKind : int
    {
        Text = 0,
        ErrorCode = 1,
        Boolean = 2,
        Integer = 3,
        Decimal = 4,
        Array = 5,
        CellRef = 6,
        SheetRef = 7,
        RangeRef = 8,
        ExternalRef = 9,
        FunctionCall = 10,
        NameRef = 11,
        Invalid = 12,
    }

    /// <summary>
    /// The lower-case members are aliases that share the numeric values of the first six members,
    /// so each alias compares equal to its counterpart.
    /// </summary>
    internal enum ParseMode : int
    {
        Standard = 0,
        Alternate = 1,
        Extended = 2,
        Compact = 3,
        Legacy = 4,
        Fallback = 5,
        Strict = 6,
        Lenient = 7,
        normState = Standard,
        colState = Alternate,
        absoluteCol = Extended,
        rowState = Compact,
        absoluteRow = Legacy,
        rcColState = Fallback,
    }
}
