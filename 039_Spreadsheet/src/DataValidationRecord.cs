/*
 * Converts between a data-validation record and the Validation object, in both directions.
 * ToValidation decodes the packed option word, the four variable-length strings, two
 * length-prefixed formulas and the list of cell ranges, then rebases the formulas on the first
 * range's top-left cell. BuildValidationBytes writes the same layout from a Validation. The ±1
 * enum shifts, the string blocks and the two padding bytes after each formula length must
 * therefore stay in step between the getters and the builder. Each variable field's offset is the
 * sum of the lengths of every field before it, so each getter re-reads all the earlier lengths on
 * every call.
 */
using System;
using Bytescout.Spreadsheet.Structures;

internal class DataValidationRecord : RecordBase {
    internal DataValidationRecord(byte[] container)
            : this(container, 0) {
    }

    internal DataValidationRecord(byte[] container, uint start)
            : base(container, start) {
    }

    public Bytescout.Spreadsheet.Validation ToValidation(Bytescout.Spreadsheet.Workbook book) {
        // The record stores alert style and operator zero-based while the enums are one-based,
        // hence the +1 here and the -1 in BuildValidationBytes.
        Bytescout.Spreadsheet.Validation obj = new Bytescout.Spreadsheet.Validation(
            (Bytescout.Spreadsheet.Constants.XlDVType)ValidationType,
            (Bytescout.Spreadsheet.Constants.XlDVAlertStyle)(AlertStyle + 1),
            (Bytescout.Spreadsheet.Constants.XlFormatConditionOperator)(Operator + 1));
        obj.Workbook = book;
        obj.IgnoreBlank = IgnoreBlank;
        obj.InCellDropdown = InCellDropdown;
        obj.IMEMode = (Bytescout.Spreadsheet.Constants.XlIMEMode)IMEMode;
        obj.ShowInput = ShowInput;
        obj.ShowError = ShowError;
        obj.InputTitle = InputTitle;
        obj.ErrorTitle = ErrorTitle;
        obj.InputMessage = InputMessage;
        obj.ErrorMessage = ErrorMessage;

        CellsRangeList areas = new CellsRangeList((int)RangeCount);
        for (int i = 0; i < RangeCount; i++) {
            areas.Add(GetCellsRange(i));
        }
        obj.Areas = areas;
        // The stored formulas are rebased to the first range's top-left cell, so at least one
        // range is required; areas[0] is read without a check.
        obj.CondBytes = FormulaParser.OffsetFormulaBytes(Formula1, (uint)areas[0].FirstRow, (uint)areas[0].FirstColumn);
        obj.CondBytes2 = FormulaParser.OffsetFormulaBytes(Formula2, (uint)areas[0].FirstRow, (uint)areas[0].FirstColumn);
        return obj;
    }

    public byte ValidationType {
        get {
            // The first option dword packs bits 0-3 type, bits 4-6 alert style, bit 7 strict, bit
            // 8 ignore blank, bit 9 in-cell dropdown, bits 10-17 IME mode, bit 18 show input, bit
            // 19 show error and bits 20-23 operator.
            return (byte)(ReadUInt16(0) & 15);
        }

    }

    public ushort AlertStyle {
        get {
            return (ushort)((ReadUInt16(0) & 112) >> 4);
        }

    }

    public bool IsStrict {
        get {
            return (ReadUInt16(0) & 128) == 128;
        }

    }

    public bool IgnoreBlank {
        get {
            return (ReadUInt16(0) & 256) == 256;
        }

    }

    public bool InCellDropdown {
        get {
            return (ReadUInt16(0) & 512) == 512;
        }

    }

    public ushort IMEMode {
        get {
            // 261120 is 0x3FC00, which selects bits 10 to 17 of the 32-bit word.
            return (ushort)((this.ReadUInt32(0) & 261120) >> 10);
        }
    }

    public bool ShowInput {
        get {
            // Bit 2 of the high word is bit 18 of the option dword, which matches 0x00040000 in
            // the builder.
            return (this.ReadUInt16(2) & 4) == 4;
        }
    }

    public bool ShowError {
        get {
            return (this.ReadUInt16(2) & 8) == 8;
        }
    }

    public ushort Operator {
        get {
            return (ushort)((this.ReadUInt16(2) & 240) >> 4);
        }
    }

    public ushort InputTitleLength {
        get {
            // Each string block is a 2-byte character count, then a flag byte whose bit 0 marks
            // two-byte characters, then the characters. For example, 5 one-byte characters span
            // 5+3 = 8 bytes, and 5 two-byte characters span 13.
            ushort l = ReadUInt16(4);
            if ((ReadByte(6) & 1) == 1) {
                return (ushort)((l * 2) + 3);
            }
            return (ushort)(l + 3);
        }
    }

    public string InputTitle {
        get {
            return StringCodec.ReadOptionalString(recordData, BodyOffset + 4);
        }
    }

    public ushort ErrorTitleLength {
        get {
            // This block starts where the input title block ends; each later length adds up every
            // block before it.
            ushort l = this.ReadUInt16(4 + this.InputTitleLength);
            if ((ReadByte(6 + this.InputTitleLength) & 1) == 1) {
                return (ushort)((l * 2) + 3);
            }
            return (ushort)(l + 3);
        }
    }

    public string ErrorTitle {
        get {
            return StringCodec.ReadOptionalString(recordData, BodyOffset + 4 + this.InputTitleLength);
        }
    }

    public ushort InputMessageLength {
        get {
            ushort l = this.ReadUInt16(4 + this.InputTitleLength + this.ErrorTitleLength);
            if ((ReadByte(6 + this.InputTitleLength + this.ErrorTitleLength) & 1) == 1) {
                return (ushort)((l * 2) + 3);
            }
            return (ushort)(l + 3);
        }
    }

    public string InputMessage {
        get {
            return StringCodec.ReadOptionalString(recordData, BodyOffset + 4 + this.InputTitleLength + this.ErrorTitleLength);
        }
    }

    public ushort ErrorMessageLength {
        get {
            ushort l = this.ReadUInt16(4 + this.InputTitleLength + this.ErrorTitleLength + this.InputMessageLength);
            if ((ReadByte(6 + this.InputTitleLength + this.ErrorTitleLength + this.InputMessageLength) & 1) == 1) {
                return (ushort)((l * 2) + 3);
            }
            return (ushort)(l + 3);
        }
    }

    public string ErrorMessage {
        get {
            return StringCodec.ReadOptionalString(recordData, BodyOffset + 4 + this.InputTitleLength + this.ErrorTitleLength + this.InputMessageLength);
        }
    }

    public ushort Formula1Length {
        get {
            // The length word sits right after the four string blocks.
            return this.ReadUInt16(4 + this.InputTitleLength + this.ErrorTitleLength + this.InputMessageLength + this.ErrorMessageLength);
        }
    }

    public byte[] Formula1 {
        get {
            // The formula data starts 4 bytes after the length word: the 2-byte length plus 2
            // skipped bytes, which are the same 2 bytes the builder inserts.
            int offset = 4 + this.InputTitleLength + this.ErrorTitleLength + this.InputMessageLength + this.ErrorMessageLength + 4;
            uint length = Formula1Length;
            ByteList x = new ByteList();
            // The result keeps a 2-byte length prefix, the same shape the builder later splits at
            // index 2.
            x.AddRange(BitConverter.GetBytes((ushort)length));
            x.AddRange(ReadBytes(offset, (int)length));
            return x.ToArray();
        }
    }

    public ushort Formula2Length {
        get {
            // Formula 1 takes its length plus 4 bytes (the length word and 2 skipped bytes), so
            // formula 2's length word follows at that point.
            return this.ReadUInt16(4 + this.InputTitleLength + this.ErrorTitleLength + this.InputMessageLength + this.ErrorMessageLength + this.Formula1Length + 4);
        }
    }

    public byte[] Formula2 {
        get {
            int offset = 4 + this.InputTitleLength + this.ErrorTitleLength + this.InputMessageLength + this.ErrorMessageLength + this.Formula1Length + 8;
            uint length = Formula2Length;
            ByteList x = new ByteList();
            x.AddRange(BitConverter.GetBytes((ushort)length));
            x.AddRange(ReadBytes(offset, (int)length));
            return x.ToArray();
        }
    }

    public ushort RangeCount {
        get {
            // The range count follows formula 2's data, which began 8 bytes plus formula 1's
            // length past the strings.
            int offset = 4 + this.InputTitleLength + this.ErrorTitleLength + this.InputMessageLength + this.ErrorMessageLength + this.Formula1Length + this.Formula2Length + 8;
            return ReadUInt16(offset);
        }
    }

    public CellsRange GetCellsRange(int index) {
        // Ranges start 2 bytes after the count and take 8 bytes each; for example, index 1 is at
        // the count's offset + 10.
        int offset = 4 + this.InputTitleLength + this.ErrorTitleLength + this.InputMessageLength + this.ErrorMessageLength + this.Formula1Length + this.Formula2Length + 10 + index * 8;
        return new CellsRange(recordData, BodyOffset + offset);
    }

    public static byte[] BuildValidationBytes(Bytescout.Spreadsheet.Validation obj, Bytescout.Spreadsheet.Workbook book) {
        ByteList x = new ByteList();

        // Builds the option dword in the layout the getters decode; bit 7, which IsStrict reads,
        // is left clear.
        int cond1 = (byte)(int)obj.Type;
        cond1 = cond1 | (((byte)(int)obj.AlertStyle - 1) << 4);
        if (obj.IgnoreBlank) cond1 = cond1 | 0x100;
        if (obj.InCellDropdown) cond1 = cond1 | 0x200;
        cond1 = cond1 | ((byte)(int)obj.IMEMode << 10);
        if (obj.ShowInput) cond1 |= 0x00040000;
        if (obj.ShowError) cond1 |= 0x00080000;
        // The operator is one-based in the enum and zero-based in bits 20-23.
        cond1 = cond1 | (((byte)(int)obj.Operator - 1) << 20);

        x.AddRange(BitConverter.GetBytes((uint)(cond1)));


        string title;
        // Null and empty strings both become an empty string block. Titles are cut to 32
        // characters and, below, messages are cut to 255.
        if (obj.InputTitle != null && obj.InputTitle != string.Empty)
        {
            if (obj.InputTitle.Length > 32)
                title = obj.InputTitle.Substring(0, 32);
            else
                title = obj.InputTitle;
        }
        else
            title = "";
        x.AddRange(StringCodec.EncodeLengthPrefixed(title));

        if (obj.ErrorTitle != null && obj.ErrorTitle != string.Empty)
        {
            if (obj.ErrorTitle.Length > 32)
                title = obj.ErrorTitle.Substring(0, 32);
            else
                title = obj.ErrorTitle;
        }
        else
            title = "";
        x.AddRange(StringCodec.EncodeLengthPrefixed(title));

        if (obj.InputMessage != null && obj.InputMessage != string.Empty)
        {
            if (obj.InputMessage.Length > 255)
                title = obj.InputMessage.Substring(0, 255);
            else
                title = obj.InputMessage;
        }
        else
            title = "";
        x.AddRange(StringCodec.EncodeLengthPrefixed(title));

        if (obj.ErrorMessage != null && obj.ErrorMessage != string.Empty)
        {
            if (obj.ErrorMessage.Length > 255)
                title = obj.ErrorMessage.Substring(0, 255);
            else
                title = obj.ErrorMessage;
        }
        else
            title = "";
        x.AddRange(StringCodec.EncodeLengthPrefixed(title));

        // The 2-byte length stays first and two zero bytes go after it, matching the 2 bytes the
        // Formula getters skip.
        if (obj.CondBytes != null && obj.CondBytes.Length != 0)
        {
            ByteList cr1 = new ByteList();
            cr1.AddRange(obj.CondBytes);
            cr1.InsertRange(2, new byte[2]);
            x.AddRange(cr1.ToArray());
        }
        else
            x.AddRange(BitConverter.GetBytes((uint)0x00200000));

        if (obj.CondBytes2 != null && obj.CondBytes2.Length != 0)
        {
            ByteList cr2 = new ByteList();
            cr2.AddRange(obj.CondBytes2);
            cr2.InsertRange(2, new byte[2]);
            x.AddRange(cr2.ToArray());
        }
        else
            x.AddRange(BitConverter.GetBytes((uint)0x00200000));

        // Writes the area count, then each range's bytes, which GetCellsRange reads back at an
        // 8-byte stride.
        x.AddRange(BitConverter.GetBytes((ushort)obj.Areas.Count));
        for (int i = 0; i < obj.Areas.Count; i++) {
            x.AddRange(obj.Areas[i].GetBytes());
        }

        // The size word measures only the body, because it is taken before the identifier word is
        // inserted in front of it.
        x.InsertRange(0, BitConverter.GetBytes((ushort)x.Count));

        x.InsertRange(0, BitConverter.GetBytes((ushort)446));

        return x.ToArray();
    }
}
