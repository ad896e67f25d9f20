internal partial class FormulaParser {
    /// <summary>
    /// Resolves a sheet-qualified cell operand into a token. A bracketed book part is handled three
    /// ways. "[0]" looks the cell text up among the workbook's own defined names. "[n]" for n above
    /// zero searches link record n-1 in workbook.externalSheets. Any other book text is loaded as a
    /// file. Without brackets, the sheet is looked up among local worksheets. Each path either
    /// reuses a matching workbook.referenceTable entry or appends one, so the returned token's
    /// first argument is always an index into that table.
    /// </summary>
    internal static FormulaToken ParseExternalCellReference(string sheetReference, string cellReference, Bytescout.Spreadsheet.Workbook workbook) {
        if (sheetReference.IndexOf('[') > -1) {
            // The book and sheet parts are split at the first ']'. For "'[Book.xls]Sheet1'" this
            // gives sheet "Sheet1'", which becomes "Sheet1" after the first quote is removed. The
            // book part becomes "'[Book.xls", then "'Book.xls", then "Book.xls". Only the first
            // occurrence of each quote or bracket is removed.
            string sheetName = sheetReference.Substring(sheetReference.IndexOf(']') + 1);
            if (sheetName.IndexOf('\'') > -1) sheetName = sheetName.Remove(sheetName.IndexOf('\''), 1);
            string bookName = sheetReference.Substring(0, sheetReference.IndexOf(']'));
            bookName = bookName.Remove(bookName.IndexOf('['), 1);
            if (bookName.IndexOf('\'') > -1) bookName = bookName.Remove(bookName.IndexOf('\''), 1);
            ushort firstSheet, lastSheet;
            int entryIndex;
            int bookIndex = 0;
            bool isBookIndex = false;
            // A numeric book part such as "[2]" means an already known link (index 2 selects
            // externalSheets[1]). A name such as "[Book.xls]" makes int.Parse throw, and that
            // sends control to the file-loading branch.
            try {
                bookIndex = int.Parse(bookName);
                isBookIndex = true;
            } catch {
                isBookIndex = false;
            }
            if (isBookIndex) {
                // Book index 0 accepts only a defined name of this workbook. The token stores the
                // 1-based position, so the first name in workbook.Names becomes 1. A text that
                // parses as a cell address falls through to FormulaReferenceException, and an
                // unknown name raises SpreadsheetReferenceException.
                if (bookIndex == 0) {
                    Bytescout.Spreadsheet.BaseClasses.CellAddress address;
                    if (!SpreadsheetUtils.TryGetCellAddress(cellReference, out address)) {
                        int definedNameIndex = workbook.Names.IndexOf(cellReference);
                        if (definedNameIndex > -1) {
                            return new NameToken2((ushort)(definedNameIndex + 1));
                        }
                        throw new Bytescout.Spreadsheet.SpreadsheetReferenceException(string.Format(StringTable3.GetString("", 58915), (object)cellReference));
                    }
                    throw new Bytescout.Spreadsheet.FormulaReferenceException();
                }
                // 65535 stays in both sheet values when no sheet name in the link record matches.
                // Entries are then looked up or added with that value.
                firstSheet = 65535;
                lastSheet = 65535;
                entryIndex = -1;
                // With no sheet part, the cell text is matched against the names held in link
                // record bookIndex-1. The entry used is the one whose first value is that link and
                // whose second and third values are both 65534. The resulting SpanToken pairs that
                // entry with the 1-based name position.
                if (sheetName == "") {
                    SupBookRecord supBook = workbook.externalSheets[bookIndex - 1];
                    for (ushort nameIndex = 0; nameIndex < supBook.ajed.auvz; nameIndex++) {
                        cellReference = cellReference.Trim(new char[]{'\''});
                        if (supBook.GetNameRecord(nameIndex).augm == cellReference) {
                            if (workbook.referenceTable == null) workbook.referenceTable = new ExternSheetTable();
                            for (ushort entry = 0; entry < workbook.referenceTable.EntryCount; entry++) {
                                if (workbook.referenceTable.GetFirstValue(entry) == bookIndex - 1 && workbook.referenceTable.GetSecondValue(entry) == 65534 && workbook.referenceTable.GetThirdValue(entry) == 65534) {
                                    entryIndex = entry;
                                    break;
                                }
                            }
                            // An existing entry is reused so that repeated references to the same
                            // external name share one table row. Otherwise a row is appended, and
                            // its index is EntryCount-1 right after AddEntry.
                            if (entryIndex > -1) {
                                return new SpanToken((ushort)entryIndex, (ushort)(nameIndex + 1));
                            }
                            workbook.referenceTable.AddEntry((ushort)(bookIndex - 1), 65534, 65534);
                            return new SpanToken((ushort)(workbook.referenceTable.EntryCount - 1), (ushort)(nameIndex + 1));
                        }
                    }
                    // Reached when no name in the link record equals the cell text, or when the
                    // record holds no names.
                    throw new Bytescout.Spreadsheet.FormulaReferenceException();
                }
                // For a range such as "S1:S3", the loop does not break. The last sheet whose name
                // equals each end wins, and an end that matches no sheet keeps 65535.
                if (sheetName.IndexOf(':') > -1) {
                    string firstName = sheetName.Substring(0, sheetName.IndexOf(':'));
                    string lastName = sheetName.Substring(sheetName.IndexOf(':') + 1);
                    for (ushort sheet = 0; sheet < workbook.externalSheets[bookIndex - 1].SheetCount; sheet++) {
                        if (firstName == workbook.externalSheets[bookIndex - 1].GetName(sheet)) firstSheet = sheet;
                        if (lastName == workbook.externalSheets[bookIndex - 1].GetName(sheet)) lastSheet = sheet;
                    }
                } else {
                    for (ushort sheet = 0; sheet < workbook.externalSheets[bookIndex - 1].SheetCount; sheet++) {
                        if (sheetName == workbook.externalSheets[bookIndex - 1].GetName(sheet)) {
                            firstSheet = sheet;
                            lastSheet = sheet;
                            break;
                        }
                    }
                }
                if (workbook.referenceTable == null) workbook.referenceTable = new ExternSheetTable();
                // The table is searched for an entry with the same link and the same first and
                // last sheet. This avoids duplicate rows for the same 3-D reference.
                for (ushort entry = 0; entry < workbook.referenceTable.EntryCount; entry++) {
                    if (workbook.referenceTable.GetFirstValue(entry) == bookIndex - 1 && workbook.referenceTable.GetSecondValue(entry) == firstSheet && workbook.referenceTable.GetThirdValue(entry) == lastSheet) {
                        entryIndex = entry;
                        break;
                    }
                }
                if (entryIndex > -1) {
                    return new Area3DRef((ushort)entryIndex, Bytescout.Spreadsheet.BaseClasses.CellAddress.GetCellAddress(cellReference));
                }
                workbook.referenceTable.AddEntry((ushort)(bookIndex - 1), firstSheet, lastSheet);
                Bytescout.Spreadsheet.BaseClasses.CellAddress cellAddress;
                // On this path the cell text is first read with CellAddress.amdr. GetCellAddress
                // is the fallback when that throws, so the GetCellAddress exceptions are the ones
                // the caller sees.
                try {
                    cellAddress = Bytescout.Spreadsheet.BaseClasses.CellAddress.amdr(cellReference);
                } catch (System.Exception) {
                    cellAddress = Bytescout.Spreadsheet.BaseClasses.CellAddress.GetCellAddress(cellReference);
                }
                return new Area3DRef((ushort)(workbook.referenceTable.EntryCount - 1), cellAddress);
            }
            // A book part that is not a number is treated as a file path. The file is loaded into
            // a separate Spreadsheet, which is given the registration values from workbook.ahcg
            // before loading. Sheet positions come from that document's worksheet list.
            Bytescout.Spreadsheet.Spreadsheet externalDocument = new Bytescout.Spreadsheet.Spreadsheet();
            externalDocument.RegistrationName = workbook.ahcg.RegistrationName;
            externalDocument.RegistrationKey = workbook.ahcg.RegistrationKey;
            externalDocument.LoadFromFile(bookName);
            if (sheetName.IndexOf(':') > -1) {
                firstSheet = externalDocument.Workbook.Worksheets.IndexOf(sheetName.Substring(0, sheetName.IndexOf(':')));
                lastSheet = externalDocument.Workbook.Worksheets.IndexOf(sheetName.Substring(sheetName.IndexOf(':') + 1));
            } else {
                firstSheet = externalDocument.Workbook.Worksheets.IndexOf(sheetName);
                lastSheet = firstSheet;
            }
            int externalIndex;
            // ResolveExternalRange reports an existing table entry and an existing link index
            // through its out values. The code here treats -1 in each as not found: an entry is
            // reused first, then a link gets a new entry, and only when both are missing is a new
            // link record built.
            ResolveExternalRange(bookName, Bytescout.Spreadsheet.BaseClasses.CellRangeAddress.GetCellRangeAddress(cellReference), firstSheet, lastSheet, workbook, externalDocument.Workbook, out entryIndex, out externalIndex);
            if (entryIndex > -1) {
                return new Area3DRef((ushort)entryIndex, Bytescout.Spreadsheet.BaseClasses.CellAddress.GetCellAddress(cellReference));
            }
            if (externalIndex > -1) {
                workbook.referenceTable.AddEntry((ushort)externalIndex, firstSheet, lastSheet);
                return new Area3DRef((ushort)(workbook.referenceTable.EntryCount - 1), Bytescout.Spreadsheet.BaseClasses.CellAddress.GetCellAddress(cellReference));
            }
            // A new link record is built from the loaded workbook. For every sheet from firstSheet
            // to lastSheet inclusive, it gets a sheet record and an ArrayValuesRecord. That record
            // is built from the target cell's column (given twice) and row together with that
            // worksheet. The column is cast to byte.
            SupBookRecord newSupBook = new SupBookRecord(bookName, externalDocument.Workbook);
            Bytescout.Spreadsheet.BaseClasses.CellAddress targetAddress = Bytescout.Spreadsheet.BaseClasses.CellAddress.GetCellAddress(cellReference);
            for (int sheetIndex = firstSheet; sheetIndex <= lastSheet; sheetIndex++) {
                newSupBook.AddSheet(new SheetInfoRecord2((short)1, (ushort)sheetIndex));
                newSupBook.AddTokenToLastSheet(new ArrayValuesRecord((byte)targetAddress.Column, (byte)targetAddress.Column, (ushort)targetAddress.Row, externalDocument.Workbook.Worksheets[sheetIndex]));
            }
            // The record must be added before AddEntry, because the entry's link value is
            // externalSheets.Count-1, which is the index of the record just added.
            workbook.externalSheets.Add(newSupBook);
            if (workbook.referenceTable == null) workbook.referenceTable = new ExternSheetTable();
            workbook.referenceTable.AddEntry((ushort)(workbook.externalSheets.Count - 1), firstSheet, lastSheet);
            return new Area3DRef((ushort)(workbook.referenceTable.EntryCount - 1), Bytescout.Spreadsheet.BaseClasses.CellAddress.GetCellAddress(cellReference));
        }
        // Unbracketed path: the sheet part, with surrounding single quotes trimmed, is looked up
        // among this workbook's worksheets. It serves as both the first and the last sheet.
        int foundIndex, linkIndex;
        ushort localSheet = workbook.Worksheets.IndexOf(sheetReference.Trim('\''));
        Bytescout.Spreadsheet.BaseClasses.CellAddress localAddress;
        // Text that is not a cell address is resolved as a defined name of this workbook (1-based
        // token index). An unknown name raises DefinedNameException.
        if (!SpreadsheetUtils.TryGetCellAddress(cellReference, out localAddress)) {
            int definedNameIndex = workbook.Names.IndexOf(cellReference);
            if (definedNameIndex > -1) {
                return new NameToken2((ushort)(definedNameIndex + 1));
            }
            throw new Bytescout.Spreadsheet.DefinedNameException(string.Format(StringTable3.GetString("", 58915), (object)cellReference));
        }
        // FindSheetRangeIndex reports, through its out values, a table entry already covering this
        // sheet and a link index to reuse. Each is checked against -1 in that order.
        FindSheetRangeIndex(localSheet, localSheet, workbook, out foundIndex, out linkIndex);
        if (foundIndex > -1) {
            return new Area3DRef((ushort)foundIndex, localAddress);
        }
        if (linkIndex > -1) {
            workbook.referenceTable.AddEntry((ushort)linkIndex, localSheet, localSheet);
            return new Area3DRef((ushort)(workbook.referenceTable.EntryCount - 1), localAddress);
        }
        // When no link exists, a new SupBookRecord is created from the current worksheet count and
        // added. It is then referenced by a new table entry.
        workbook.externalSheets.Add(new SupBookRecord((ushort)workbook.Worksheets.Count));
        if (workbook.referenceTable == null) workbook.referenceTable = new ExternSheetTable();
        workbook.referenceTable.AddEntry((ushort)(workbook.externalSheets.Count - 1), localSheet, localSheet);
        return new Area3DRef((ushort)(workbook.referenceTable.EntryCount - 1), localAddress);
    }
    /// <summary>
    /// Resolves a sheet reference with no cell part into an ErrorToken2 holding a
    /// workbook.referenceTable index. The book and sheet parsing follows
    /// ParseExternalCellReference, but book index 0 gets no special case and no link record is
    /// given sheet or cell records.
    /// </summary>
    internal static FormulaToken ParseExternalSheetReference(string sheetReference, Bytescout.Spreadsheet.Workbook workbook) {
        if (sheetReference.IndexOf('[') > -1) {
            string sheetName = sheetReference.Substring(sheetReference.IndexOf(']') + 1);
            if (sheetName.IndexOf('\'') > -1) sheetName = sheetName.Remove(sheetName.IndexOf('\''), 1);
            string bookName = sheetReference.Substring(0, sheetReference.IndexOf(']'));
            bookName = bookName.Remove(bookName.IndexOf('['), 1);
            if (bookName.IndexOf('\'') > -1) bookName = bookName.Remove(bookName.IndexOf('\''), 1);
            ushort firstSheet, lastSheet;
            int entryIndex;
            int bookIndex = 0;
            bool isBookIndex = false;
            try {
                bookIndex = int.Parse(bookName);
                isBookIndex = true;
            } catch {
                isBookIndex = false;
            }
            if (isBookIndex) {
                firstSheet = 65535;
                lastSheet = 65535;
                entryIndex = -1;
                if (sheetName.IndexOf(':') > -1) {
                    string firstName = sheetName.Substring(0, sheetName.IndexOf(':'));
                    string lastName = sheetName.Substring(sheetName.IndexOf(':') + 1);
                    // "[n]S1:S3" takes the last match for each end, and "[n]S1" stops at the first
                    // match. Unmatched ends stay 65535 and are still looked up and entered into
                    // the table.
                    for (ushort sheet = 0; sheet < workbook.externalSheets[bookIndex - 1].SheetCount; sheet++) {
                        if (firstName == workbook.externalSheets[bookIndex - 1].GetName(sheet)) firstSheet = sheet;
                        if (lastName == workbook.externalSheets[bookIndex - 1].GetName(sheet)) lastSheet = sheet;
                    }
                } else {
                    for (ushort sheet = 0; sheet < workbook.externalSheets[bookIndex - 1].SheetCount; sheet++) {
                        if (sheetName == workbook.externalSheets[bookIndex - 1].GetName(sheet)) {
                            firstSheet = sheet;
                            lastSheet = sheet;
                            break;
                        }
                    }
                }
                if (workbook.referenceTable == null) workbook.referenceTable = new ExternSheetTable();
                for (ushort entry = 0; entry < workbook.referenceTable.EntryCount; entry++) {
                    if (workbook.referenceTable.GetFirstValue(entry) == bookIndex - 1 && workbook.referenceTable.GetSecondValue(entry) == firstSheet && workbook.referenceTable.GetThirdValue(entry) == lastSheet) {
                        entryIndex = entry;
                        break;
                    }
                }
                if (entryIndex > -1) {
                    return new ErrorToken2((ushort)entryIndex);
                }
                workbook.referenceTable.AddEntry((ushort)(bookIndex - 1), firstSheet, lastSheet);
                return new ErrorToken2((ushort)(workbook.referenceTable.EntryCount - 1));
            }
            // A file book part is loaded just to find sheet positions. FindExternalLink then
            // reports an existing entry or link, with -1 meaning none, and the same reuse order
            // applies as for cell references.
            Bytescout.Spreadsheet.Spreadsheet externalDocument = new Bytescout.Spreadsheet.Spreadsheet();
            externalDocument.RegistrationName = workbook.ahcg.RegistrationName;
            externalDocument.RegistrationKey = workbook.ahcg.RegistrationKey;
            externalDocument.LoadFromFile(bookName);
            if (sheetName.IndexOf(':') > -1) {
                firstSheet = externalDocument.Workbook.Worksheets.IndexOf(sheetName.Substring(0, sheetName.IndexOf(':')));
                lastSheet = externalDocument.Workbook.Worksheets.IndexOf(sheetName.Substring(sheetName.IndexOf(':') + 1));
            } else {
                firstSheet = externalDocument.Workbook.Worksheets.IndexOf(sheetName);
                lastSheet = firstSheet;
            }
            int externalIndex;
            FindExternalLink(bookName, firstSheet, lastSheet, workbook, externalDocument.Workbook, out entryIndex, out externalIndex);
            if (entryIndex > -1) {
                return new ErrorToken2((ushort)entryIndex);
            }
            if (externalIndex > -1) {
                workbook.referenceTable.AddEntry((ushort)externalIndex, firstSheet, lastSheet);
                return new ErrorToken2((ushort)(workbook.referenceTable.EntryCount - 1));
            }
            // Here the new link record is built from the loaded workbook only. Unlike the cell
            // case, no per-sheet records are added before it is appended.
            SupBookRecord newSupBook = new SupBookRecord(bookName, externalDocument.Workbook);
            workbook.externalSheets.Add(newSupBook);
            if (workbook.referenceTable == null) workbook.referenceTable = new ExternSheetTable();
            workbook.referenceTable.AddEntry((ushort)(workbook.externalSheets.Count - 1), firstSheet, lastSheet);
            return new ErrorToken2((ushort)(workbook.referenceTable.EntryCount - 1));
        }
        // Local sheet: the same index is used for the first and last sheet. Any entry or link
        // reported by FindSheetRangeIndex is reused before a new link record is created.
        int foundIndex, linkIndex;
        ushort localSheet = workbook.Worksheets.IndexOf(sheetReference.Trim('\''));
        FindSheetRangeIndex(localSheet, localSheet, workbook, out foundIndex, out linkIndex);
        if (foundIndex > -1) {
            return new ErrorToken2((ushort)foundIndex);
        }
        if (linkIndex > -1) {
            workbook.referenceTable.AddEntry((ushort)linkIndex, localSheet, localSheet);
            return new ErrorToken2((ushort)(workbook.referenceTable.EntryCount - 1));
        }
        workbook.externalSheets.Add(new SupBookRecord((ushort)workbook.Worksheets.Count));
        if (workbook.referenceTable == null) workbook.referenceTable = new ExternSheetTable();
        workbook.referenceTable.AddEntry((ushort)(workbook.externalSheets.Count - 1), localSheet, localSheet);
        return new ErrorToken2((ushort)(workbook.referenceTable.EntryCount - 1));
    }
    /// <summary>
    /// Parses with the current culture first, then retries with the fixed culture named by a
    /// string-table entry. A text that neither culture accepts raises SpreadsheetFormulaException,
    /// so callers never see the raw FormatException.
    /// </summary>
    private static double ParseNumber(string text) {
        try {
            return double.Parse(text);
        } catch (System.Exception) {
            try {
                return double.Parse(text, (System.IFormatProvider)new System.Globalization.CultureInfo(StringTable3.GetString("", 58620)).NumberFormat);
            } catch (System.Exception) {
                throw new Bytescout.Spreadsheet.SpreadsheetFormulaException(StringTable3.GetString("", 57750));
            }
        }
    }
    /// <summary>
    /// Converts one operand into a token and returns false only in two cases. One is an '#' text
    /// shorter than four characters. The other is a text that fails every check below, including
    /// cell-address parsing, while alrr is false. Each check runs in a fixed order, so an earlier
    /// one wins: a defined name equal to the text is taken before any digit or cell-address
    /// reading.
    /// </summary>
    private static bool TryParseOperand(string text, Bytescout.Spreadsheet.Workbook workbook, out FormulaToken token) {
        token = null;
        // text[0] and text[Length-1] require a non-empty operand. A one-character '"' also counts
        // as quoted, and Substring(1, -1) then throws.
        bool isQuoted = text[0] == '"' && text[text.Length - 1] == '"';
        if (isQuoted) {
            token = new ScalarWrapper(text.Substring(1, text.Length - 2));
            return true;
        }
        if (text[0] == '#') {
            if (text.Length < 4) {
                return false;
            }
            // Every error text with an index below DefaultErrorCode is compared exactly. An '#'
            // text that matches none of them, and not the extra string-table entry either, is not
            // rejected here. It falls through to the reference and name checks below.
            for (byte errorIndex = 0; errorIndex < FormulaErrorConverter.DefaultErrorCode; errorIndex++) {
                string errorText = FormulaErrorConverter.IndexToText(errorIndex);
                if (text == errorText) {
                    token = new ErrorToken(FormulaErrorConverter.TextToFormulaErrorCode(errorText));
                    return true;
                }
            }
            if (text == StringTable3.GetString("", 60636)) {
                token = new BinaryOperandToken();
                return true;
            }
        }
        // The presence of '!' is tested with its first position. The sheet and cell parts are
        // later split at the last '!', so a '!' inside a sheet name stays in the sheet part.
        int bangIndex = text.IndexOf('!');
        if (bangIndex > -1) {
            string tail = text.Substring(bangIndex);
            // The tail starts at the first '!' and includes it. When its upper-case form equals
            // the string-table entry, the operand names a whole sheet rather than a cell.
            if (tail.ToUpper() == StringTable3.GetString("", 59033)) {
                token = ParseExternalSheetReference(text.Substring(0, bangIndex), workbook);
                return true;
            }
            string sheetPart = text.Substring(0, text.LastIndexOf('!'));
            string cellPart = text.Substring(text.LastIndexOf('!') + 1);
            cellPart = cellPart.Replace(StringTable3.GetString("", 63233), "");
            int colonIndex = sheetPart.IndexOf(':');
            // A colon in the sheet part counts as a sheet range only if it comes after the first
            // '['. With no '[' at all, any colon counts. In "'C:\[b.xls]S'!A1" the colon at
            // position 2 precedes '[' at 4, so it is read as a drive and the operand is a single
            // external cell. A colon in the cell part always makes it an area.
            if ((colonIndex > -1 && colonIndex > sheetPart.IndexOf('[')) || cellPart.IndexOf(':') > -1) {
                token = ParseReference(sheetPart, cellPart, workbook);
                return true;
            }
            token = ParseExternalCellReference(sheetPart, cellPart, workbook);
            return true;
        }
        // Without '!', any colon means a local range such as "A1:B2". Parse errors from
        // GetCellRangeAddress are not caught here.
        if (text.IndexOf(':') > -1) {
            token = new AbsoluteRangeReference(Bytescout.Spreadsheet.BaseClasses.CellRangeAddress.GetCellRangeAddress(text));
            return true;
        }
        if (text.ToUpper() == StringTable3.GetString("", 62027)) {
            token = new BoolToken(false);
            return true;
        }
        if (text.ToUpper() == StringTable3.GetString("", 62431)) {
            token = new BoolToken(true);
            return true;
        }
        int nameIndex = workbook.Names.IndexOf(text);
        if (nameIndex > -1) {
            token = new NameToken2((ushort)(nameIndex + 1));
            return true;
        }
        // Digit-led text tries a 16-bit integer first. "40000" overflows short and "1.5" is not an
        // integer, so both become NumberToken through ParseNumber. That call throws
        // SpreadsheetFormulaException if neither culture accepts the text.
        if (char.IsDigit(text, 0)) {
            try {
                token = new IntegerToken(short.Parse(text));
            } catch (System.Exception) {
                token = new NumberToken(ParseNumber(text));
            }
            return true;
        }
        // As a last resort the text is read as a cell address. When that throws and alrr is set,
        // the text is added to workbook.Names as a new defined name, and a NameToken2 is returned
        // for it.
        try {
            token = new CellRefToken(Bytescout.Spreadsheet.BaseClasses.CellAddress.GetCellAddress(text));
            return true;
        } catch (System.Exception) {
            if (alrr) {
                workbook.Names.Add(new Bytescout.Spreadsheet.DefinedName(text, workbook));
                token = new NameToken2((ushort)(workbook.Names.Count + 1));
                return true;
            }
            return false;
        }
    }
    /// <summary>
    /// Classifies an operand without building workbook references. value receives the parsed
    /// string, error code, bool, number or reference token where one is known; Array and the two
    /// external reference kinds leave it null. The checks mirror TryParseOperand, but failures
    /// return Invalid instead of throwing.
    /// </summary>
    private static FormulaParser.OperandKind ClassifyOperand(string text, out object value) {
        value = null;
        switch (text[0]) {
        case '"':
            if (text[text.Length - 1] == '"') {
                value = text.Substring(1, text.Length - 2);
                return FormulaParser.OperandKind.String;
            }
            return FormulaParser.OperandKind.Invalid;
        case '{':
            if (text[text.Length - 1] == '}') {
                return FormulaParser.OperandKind.Array;
            }
            return FormulaParser.OperandKind.Invalid;
        case '#':
            // Any code other than 255 from TextToFormulaErrorCode is accepted as an error
            // constant.
            byte errorCode = FormulaErrorConverter.TextToFormulaErrorCode(text);
            if (errorCode != 255) {
                value = errorCode;
                return FormulaParser.OperandKind.Error;
            }
            return FormulaParser.OperandKind.Invalid;
        // Only an exact match of the upper-cased text with the string-table entry is Boolean.
        // Other 'F' or 'T' texts break out and are tried as references, so "F5" becomes a cell
        // reference.
        case 'F':
        case 'f':
            if (text.ToUpper() == StringTable3.GetString("", 62948)) {
                value = false;
                return FormulaParser.OperandKind.Boolean;
            }
            break;
        case 'T':
        case 't':
            if (text.ToUpper() == StringTable3.GetString("", 58392)) {
                value = true;
                return FormulaParser.OperandKind.Boolean;
            }
            break;
        default:
            // Digit-led text tries short, then the current culture, then the fixed culture. "12"
            // gives Integer, while "70000" and "2.5" give Number. A digit-led text that none of
            // these accept is Invalid without reaching the reference checks.
            if (char.IsDigit(text, 0)) {
                try {
                    value = short.Parse(text);
                } catch (System.Exception) {
                    try {
                        value = double.Parse(text);
                    } catch (System.Exception) {
                        try {
                            value = double.Parse(text, (System.IFormatProvider)new System.Globalization.CultureInfo(StringTable3.GetString("", 62368)).NumberFormat);
                        } catch (System.Exception) {
                            return FormulaParser.OperandKind.Invalid;
                        }
                    }
                    return FormulaParser.OperandKind.Number;
                }
                return FormulaParser.OperandKind.Integer;
            }
            break;
        }
        // Splits at the last '!' and applies the same colon-after-'[' rule as TryParseOperand to
        // tell an external area from an external single cell.
        if (text.IndexOf('!') > -1) {
            string sheetPart = text.Substring(0, text.LastIndexOf('!'));
            string cellPart = text.Substring(text.LastIndexOf('!') + 1);
            int colonIndex = sheetPart.IndexOf(':');
            if ((colonIndex > -1 && colonIndex > sheetPart.IndexOf('[')) || cellPart.IndexOf(':') > -1) {
                return FormulaParser.OperandKind.ExternalAreaReference;
            }
            return FormulaParser.OperandKind.ExternalCellReference;
        }
        if (text.IndexOf(':') > -1) {
            try {
                value = new AbsoluteRangeReference(Bytescout.Spreadsheet.BaseClasses.CellRangeAddress.GetCellRangeAddress(text));
                return FormulaParser.OperandKind.AreaReference;
            } catch (System.Exception) {
                return FormulaParser.OperandKind.Invalid;
            }
        }
        try {
            value = new CellRefToken(Bytescout.Spreadsheet.BaseClasses.CellAddress.GetCellAddress(text));
            return FormulaParser.OperandKind.CellReference;
        } catch (System.Exception) {
            return FormulaParser.OperandKind.Invalid;
        }
    }
    /// <summary>
    /// Parses one array item into a string, bool, error value or double. Any text that is not
    /// exactly one of these raises SpreadsheetFormulaException, so a cell reference inside an array
    /// constant is rejected. Numbers go through ParseNumber and always come back as double.
    /// </summary>
    internal static object ParseConstant(string text) {
        switch (text[0]) {
        case '"':
            if (text[text.Length - 1] == '"') {
                return text.Substring(1, text.Length - 2);
            }
            throw new Bytescout.Spreadsheet.SpreadsheetFormulaException(StringTable3.GetString("", 62078));
        case 'F':
        case 'f':
            if (text.ToUpper() == StringTable3.GetString("", 57774)) {
                return false;
            }
            throw new Bytescout.Spreadsheet.SpreadsheetFormulaException(StringTable3.GetString("", 62078));
        case 'T':
        case 't':
            if (text.ToUpper() == StringTable3.GetString("", 59729)) {
                return true;
            }
            throw new Bytescout.Spreadsheet.SpreadsheetFormulaException(StringTable3.GetString("", 62078));
        case '#':
            return FormulaErrorConverter.ParseFormulaError(text);
        default:
            return ParseNumber(text);
        }
    }
    /// <summary>
    /// Builds a rectangular array from the text between braces, using the workbook locale's
    /// separators. The outer split on the alvy characters gives rows, and each row is split on the
    /// alvz characters into items. SplitNonEmpty with false drops empty pieces.
    /// </summary>
    private static object[,] ParseArrayConstant(string text, Bytescout.Spreadsheet.Workbook workbook) {
        LocaleSeparators separators = ArrayValue.alwe(workbook.Locale);
        string[] rows = SpreadsheetUtils.SplitNonEmpty(text, separators.alvy.ToCharArray(), false);
        object[][] values = new object[rows.Length][];
        for (int row = 0; row < rows.Length; row++) {
            string[] items = SpreadsheetUtils.SplitNonEmpty(rows[row], separators.alvz.ToCharArray(), false);
            values[row] = new object[items.Length];
            for (int column = 0; column < items.Length; column++) {
                values[row][column] = ParseConstant(items[column]);
            }
        }
        // The width is the longest row. Shorter rows are padded with null, so rows "1;2" and "3"
        // give a 2 by 2 array with [1,1] null.
        int columnCount = values[0].Length;
        for (int row = 1; row < values.Length; row++) {
            if (columnCount < values[row].Length) columnCount = values[row].Length;
        }
        object[,] result = new object[values.Length, columnCount];
        for (int row = 0; row < values.Length; row++) {
            for (int column = 0; column < columnCount; column++) {
                if (column < values[row].Length) result[row, column] = values[row][column]; else result[row, column] = null;
            }
        }
        return result;
    }
    /// <summary>
    /// Writes each value as a one-byte tag followed by its data. Strings use tag 2 and then their
    /// wide-string encoding, bools tag 4, errors tag 16 and numbers tag 1. Bool and error values
    /// are padded with seven zero bytes, so they take nine bytes, the same as a tag and an
    /// eight-byte double. Any value that is not a string, bool or FORMULAERROR is cast to double.
    /// </summary>
    private static byte[] SerializeArrayConstant(object[,] values) {
        ByteList bytes = new ByteList();
        ushort rowCount = (ushort)values.GetLength(0);
        // The column count is stored in one byte and the row count in two, so widths above 256 and
        // heights above 65536 wrap when cast.
        byte columnCount = (byte)values.GetLength(1);
        for (int row = 0; row < rowCount; row++) {
            for (int column = 0; column < columnCount; column++) {
                object value = values[row, column];
                if (value is string) {
                    string text = (string)value;
                    bytes.Add(2);
                    bytes.AddRange(StringCodec.EncodeWideString(text));
                } else if (value is bool) {
                    bool flag = (bool)value;
                    bytes.Add(4);
                    if (flag) bytes.Add(1); else bytes.Add(0);
                    bytes.AddRange(new byte[7]);
                } else if (value is Bytescout.Spreadsheet.Constants.FORMULAERROR) {
                    byte errorCode = (byte)(Bytescout.Spreadsheet.Constants.FORMULAERROR)value;
                    bytes.Add(16);
                    bytes.Add(errorCode);
                    bytes.AddRange(new byte[7]);
                } else {
                    double number = (double)value;
                    bytes.Add(1);
                    bytes.AddRange(System.BitConverter.GetBytes(number));
                }
            }
        }
        // The header is inserted after the body, and the row count goes in first so that the
        // column byte inserted at 0 lands before it. For 2 rows by 3 columns the bytes begin 02,
        // then 01 00 (row count minus one, in BitConverter byte order).
        bytes.InsertRange(0, System.BitConverter.GetBytes((ushort)(rowCount - 1)));
        bytes.Insert(0, (byte)(columnCount - 1));
        return bytes.ToArray();
    }
    /// <summary>
    /// Encodes one array item in the same tagged layout as SerializeArrayConstant, directly from
    /// its text. For example, "TRUE" (when it equals the string-table entry) becomes 04 01 followed
    /// by seven zeros. Unquoted text, non-matching 'F'/'T' words and unknown error texts raise
    /// SpreadsheetFormulaException, and numbers go through ParseNumber.
    /// </summary>
    internal static byte[] SerializeConstant(string text) {
        ByteList bytes = new ByteList();
        switch (text[0]) {
        case '"':
            if (text[text.Length - 1] == '"') {
                string content = text.Substring(1, text.Length - 2);
                bytes.Add(2);
                bytes.AddRange(StringCodec.EncodeWideString(content));
            } else throw new Bytescout.Spreadsheet.SpreadsheetFormulaException(StringTable3.GetString("", 58783));
            break;
        case 'F':
        case 'f':
            if (text.ToUpper() == StringTable3.GetString("", 59589)) {
                bytes.Add(4);
                bytes.Add(0);
                bytes.AddRange(new byte[7]);
            } else throw new Bytescout.Spreadsheet.SpreadsheetFormulaException(StringTable3.GetString("", 58783));
            break;
        case 'T':
        case 't':
            if (text.ToUpper() == StringTable3.GetString("", 59420)) {
                bytes.Add(4);
                bytes.Add(1);
                bytes.AddRange(new byte[7]);
            } else throw new Bytescout.Spreadsheet.SpreadsheetFormulaException(StringTable3.GetString("", 58783));
            break;
        case '#':
            byte errorCode = FormulaErrorConverter.TextToFormulaErrorCode(text);
            if (errorCode != 255) {
                bytes.Add(16);
                bytes.Add(errorCode);
                bytes.AddRange(new byte[7]);
            } else throw new Bytescout.Spreadsheet.SpreadsheetFormulaException(StringTable3.GetString("", 58783));
            break;
        default:
            double number = ParseNumber(text);
            bytes.Add(1);
            bytes.AddRange(System.BitConverter.GetBytes(number));
            break;
        }
        return bytes.ToArray();
    }
    /// <summary>
    /// Serializes an array constant straight from text. The items are written row by row with
    /// SerializeConstant, then prefixed with the last column index (one byte) and the last row
    /// index (two bytes).
    /// </summary>
    private static byte[] SerializeArray(string text, Bytescout.Spreadsheet.Workbook workbook) {
        ByteList bytes = new ByteList();
        byte lastColumn = 0;
        LocaleSeparators separators = ArrayValue.alwe(workbook.Locale);
        string[] rows = SpreadsheetUtils.SplitNonEmpty(text, separators.alvy.ToCharArray(), false);
        for (int row = 0; row < rows.Length; row++) {
            string[] items = SpreadsheetUtils.SplitNonEmpty(rows[row], separators.alvz.ToCharArray(), false);
            // lastColumn is overwritten for every row, so the header stores the item count of the
            // final row minus one.
            lastColumn = (byte)(items.Length - 1);
            for (int column = 0; column < items.Length; column++) {
                bytes.AddRange(SerializeConstant(items[column]));
            }
        }
        ushort lastRow = (ushort)(rows.Length - 1);
        bytes.InsertRange(0, System.BitConverter.GetBytes(lastRow));
        bytes.Insert(0, lastColumn);
        return bytes.ToArray();
    }
    /// <summary>
    /// Removes spaces outside quotes and keeps those inside. Single and double quotes are tracked
    /// separately and toggled by each occurrence, so "SUM( A1, 'My Sheet'!B2 )" becomes "SUM(A1,'My
    /// Sheet'!B2)". The quote characters themselves are always kept.
    /// </summary>
    public static string StripUnquotedSpaces(string text) {
        System.Text.StringBuilder builder = new System.Text.StringBuilder();
        bool inSingleQuotes = false;
        bool inDoubleQuotes = false;
        for (int index = 0; index < text.Length; index++) {
            switch (text[index]) {
            case ' ':
                // Non-short-circuit OR over two bools gives the same result as ||.
                if (inSingleQuotes | inDoubleQuotes) builder.Append(text[index]);
                break;
            case '\'':
                inSingleQuotes = !inSingleQuotes;
                builder.Append(text[index]);
                break;
            case '"':
                inDoubleQuotes = !inDoubleQuotes;
                builder.Append(text[index]);
                break;
            default:
                builder.Append(text[index]);
                break;
            }
        }
        return builder.ToString();
    }
    /// <summary>
    /// Sets alrr for the duration of one ParseTokens call so that unknown identifiers are added as
    /// defined names. The earlier value is restored in finally, which keeps it correct when parsing
    /// throws or when these calls are nested.
    /// </summary>
    public static TokenList ParseFormulaCreatingNames(string formula, Bytescout.Spreadsheet.Workbook workbook) {
        bool previous = alrr;
        alrr = true;
        try {
            return ParseTokens(formula, workbook);
        } finally {
            alrr = previous;
        }
    }
    /// <summary>
    /// Same save-set-restore pattern as ParseFormulaCreatingNames, wrapped around CompileFormula so
    /// that unknown identifiers become defined names while the bytes are produced.
    /// </summary>
    public static byte[] CompileFormulaCreatingNames(string formula, Bytescout.Spreadsheet.Workbook workbook) {
        bool previous = alrr;
        alrr = true;
        try {
            return CompileFormula(formula, workbook);
        } finally {
            alrr = previous;
        }
    }
}
