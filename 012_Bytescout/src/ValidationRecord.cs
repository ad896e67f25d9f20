/*
 * Parses and builds validation records of type 446, converting them to and from Validation
 * objects. The payload is a 32-bit option word, four long strings, two formula blocks and a count
 * of 8-byte cell ranges. Because the strings and formulas vary in size, each field's offset is the
 * sum of all earlier sizes, recomputed on every property access. ReadValidation builds a
 * Validation from these getters and SerializeValidation writes the same layout, so the two must
 * change together.
 */
using System;
using System.Linq;
using System.Text;
using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.Constants;
using Bytescout.Spreadsheet.Structures;

//http://sc.openoffice.org/excelfileformat.pdf
//DV Data Validity

internal class ValidationRecord : BiffRecord2
{
    internal ValidationRecord(Byte[] data)
        : this(data, 0)
    {

    }
    internal ValidationRecord(Byte[] data, UInt32 pos)
       : base(data, pos)
    {

    }

    public Validation ReadValidation(Workbook wb)
    {
        // Alert style and operator are stored one below their enum values, hence + 1 here and - 1
        // in SerializeValidation; type and IME mode map directly.
        Validation ret = new Validation((XlDVType)ValidationType, (XlDVAlertStyle)(AlertStyle + 1), (XlFormatConditionOperator)(OperatorType + 1));

        ret.OwnerWorkbook = wb;
        ret.IgnoreBlank = IgnoreBlank;
        ret.InCellDropdown = InCellDropdown;
        ret.IMEMode = (XlIMEMode)ImeMode;
        ret.ShowInput = ShowInput;
        ret.ShowError = ShowError;

        ret.InputTitle = InputTitle;
        ret.ErrorTitle = ErrorTitle;
        ret.InputMessage = InputMessage;
        ret.ErrorMessage = ErrorMessage;

        // CellRangeCount is re-derived on each loop test by walking every string and formula size.
        CellRangeList cr = new CellRangeList(CellRangeCount);
        for (int i = 0; i < CellRangeCount; i++)
        {
            cr.Add(GetCellsRange(i));
        }

        ret.State = cr;

        // Needs at least one range: the first range's top row and left column are passed as the
        // anchor for relative references in both formulas.
        ret.CompiledFormula1 = FormulaCompiler.OffsetRelativeRefs(Formula1Bytes, (uint)cr[0].FirstRow, (uint)cr[0].FirstColumn);
        ret.CompiledFormula2 = FormulaCompiler.OffsetRelativeRefs(Formula2Bytes, (uint)cr[0].FirstRow, (uint)cr[0].FirstColumn);

        return ret;
    }

    /// <summary>
    /// Option Flags [bits 0-3]: data validation type
    /// </summary>
    public byte ValidationType
    {
        get { return (byte)(ReadUInt16(0) & 0x000F); }
    }
    //[bits 4-6]
    public ushort AlertStyle
    {
        get { return (ushort)((ReadUInt16(0) & 0x0070) >> 4); }
    }
    //[bit 7]
    public bool ReservedFlag
    {
        get { return (ReadUInt16(0) & 0x0080) == 0x0080; }
    }
    //[bit 8]
    public bool IgnoreBlank
    {
        get { return (ReadUInt16(0) & 0x0100) == 0x0100; }
    }
    //[bit 9]
    public bool InCellDropdown
    {
        get { return (ReadUInt16(0) & 0x0200) == 0x0200; }
    }
    //[bits 10-17]
    public ushort ImeMode
    {
        // IME mode spans both 16-bit halves, so the whole 32-bit word is masked; for example,
        // 0x00000C00 gives 3.
        get { return (ushort)((ReadUInt32(0) & 0x3FC00) >> 10); }
    }
    //[bit 18]
    public bool ShowInput
    {
        // The second 16-bit word holds option bits 16 to 31, so mask 0x04 is bit 18; below, 0x08
        // is bit 19 and 0xF0 covers bits 20 to 23.
        get { return (ReadUInt16(2) & 0x04) == 0x04; }
    }
    //[bit 19]
    public bool ShowError
    {
        get { return (ReadUInt16(2) & 0x08) == 0x08; }
    }
    //[bits 20-23]
    public ushort OperatorType
    {
        get { return (ushort)((ReadUInt16(2) & 0xF0) >> 4); }
    }

    //Input title
    public ushort InputTitleSize
    {
        get
        {
            // A long string is a 16-bit character count, a flag byte whose bit 0 means two bytes
            // per character, then the characters; a two-character string in two-byte form takes 2
            // * 2 + 3 = 7 bytes.
            ushort len = ReadUInt16(4);
            uint size = (ReadByte(6) & 1) == 1 ? len * 2u : len;
            return (ushort)(size + 3u);
        }
    }
    public string InputTitle { get { return StringCodec.ReadLongString(Data, base.DataOffset + 4); } }

    //Error title
    public ushort ErrorTitleSize
    {
        get
        {
            // Each later string starts where the earlier sizes end, so this reads the count and
            // flag byte just after the input title.
            ushort len = ReadUInt16(4 + InputTitleSize);
            uint size = (ReadByte(6 + InputTitleSize) & 1) == 1 ? len * 2u : len;
            return (ushort)(size + 3u);
        }
    }
    public string ErrorTitle { get { return StringCodec.ReadLongString(Data, base.DataOffset + 4 + InputTitleSize); } }

    //Input message
    public ushort InputMessageSize
    {
        get
        {
            ushort len = ReadUInt16(4 + InputTitleSize + ErrorTitleSize);
            uint size = (ReadByte(6 + InputTitleSize + ErrorTitleSize) & 1) == 1 ? len * 2u : len;
            return (ushort)(size + 3u);
        }
    }
    public string InputMessage { get { return StringCodec.ReadLongString(Data, base.DataOffset + 4 + InputTitleSize + ErrorTitleSize); } }

    //Error message
    public ushort ErrorMessageSize
    {
        get
        {
            ushort len = ReadUInt16(4 + InputTitleSize + ErrorTitleSize + InputMessageSize);
            uint size = (ReadByte(6 + InputTitleSize + ErrorTitleSize + InputMessageSize) & 1) == 1 ? len * 2u : len;
            return (ushort)(size + 3u);
        }
    }
    public string ErrorMessage { get { return StringCodec.ReadLongString(Data, base.DataOffset + 4 + InputTitleSize + ErrorTitleSize + InputMessageSize); } }

    //Length of the formula 1
    public ushort Formula1Size { get { return ReadUInt16(4 + InputTitleSize + ErrorTitleSize + InputMessageSize + ErrorMessageSize); } }

    public byte[] Formula1Bytes
    {
        get
        {
            // A formula block is a 16-bit length, two more bytes, then the tokens. The result
            // keeps the length but drops those two bytes, so a length of 3 yields 5 bytes.
            int start = 4 + InputTitleSize + ErrorTitleSize + InputMessageSize + ErrorMessageSize + 4;
            UInt32 len = Formula1Size;

            ByteWriter writer = new ByteWriter();
            writer.AddRange(BitConverter.GetBytes((ushort)len));
            writer.AddRange(ReadBytes(start, (int)len));

            return writer.ToArray();
        }
    }

    //Length of the formula 2
    public ushort Formula2Size { get { return ReadUInt16(4 + InputTitleSize + ErrorTitleSize + InputMessageSize + ErrorMessageSize + Formula1Size + 4); } }

    public byte[] Formula2Bytes
    {
        get
        {
            // Formula 2's block starts after formula 1's full 4 + Formula1Size bytes, so its
            // tokens begin 8 + Formula1Size past the strings.
            int start = 4 + InputTitleSize + ErrorTitleSize + InputMessageSize + ErrorMessageSize + Formula1Size + 8;
            UInt32 len = Formula2Size;

            ByteWriter writer = new ByteWriter();
            writer.AddRange(BitConverter.GetBytes((ushort)len));
            writer.AddRange(ReadBytes(start, (int)len));

            return writer.ToArray();
        }
    }

    //Number of cell ranges
    public UInt16 CellRangeCount { get { return ReadUInt16(4 + InputTitleSize + ErrorTitleSize + InputMessageSize + ErrorMessageSize + Formula1Size + Formula2Size + 8); } }

    public CellsRange GetCellsRange(int i)
    {
        // After the strings, both formula blocks and the 2-byte count, range i sits 8 * i bytes
        // further on and is read directly from Data at DataOffset plus that offset.
        int start = 4 + InputTitleSize + ErrorTitleSize + InputMessageSize + ErrorMessageSize + Formula1Size + Formula2Size + 10 + (i * 8);
        return new CellsRange(Data, base.DataOffset + start);
    }

    public static Byte[] SerializeValidation(Validation validation, Workbook workbook)
    {
        ByteWriter ret = new ByteWriter();

        //Option Flags
        int _tmp = (byte)validation.Type;

        //Validation style
        _tmp |= ((byte)validation.AlertStyle - 1) << 4;

        //IgnoreBlank
        if (validation.IgnoreBlank)
            _tmp |= 0x0100;

        //InCellDropdown
        if (validation.InCellDropdown)
            _tmp |= 0x0200;

        //IMEMode

        _tmp |= ((byte)validation.IMEMode << 10);
        if (validation.ShowInput) _tmp |= 0x40000;
        if (validation.ShowError) _tmp |= 0x80000;

        //Data Comparison Operator
        _tmp |= ((((byte)validation.Operator) - 1) << 20);

        // The resulting option word for Type 1, AlertStyle 1, IME mode 0 and Operator 1 with only
        // ShowError set is 0x00080001.
        ret.AddRange(BitConverter.GetBytes((uint)_tmp));

        //Strings
        string InputTitle, ErrorTitle, InputMessage, ErrorMessage;
        // Null or empty titles and messages become empty strings; titles are cut to 32 characters
        // and messages to 255.
        if (validation.InputTitle != null && validation.InputTitle != String.Empty)
        {
            if (validation.InputTitle.Length > 32) InputTitle = validation.InputTitle.Substring(0, 32);
            else InputTitle = validation.InputTitle;
        }
        else InputTitle = "";
        ret.AddRange(StringCodec.WriteLongString(InputTitle));//Input title

        if (validation.ErrorTitle != null && validation.ErrorTitle != String.Empty)
        {
            if (validation.ErrorTitle.Length > 32) ErrorTitle = validation.ErrorTitle.Substring(0, 32);
            else ErrorTitle = validation.ErrorTitle;
        }
        else ErrorTitle = "";
        ret.AddRange(StringCodec.WriteLongString(ErrorTitle));//Error title

        if (validation.InputMessage != null && validation.InputMessage != String.Empty)
        {
            if (validation.InputMessage.Length > 255) InputMessage = validation.InputMessage.Substring(0, 255);
            else InputMessage = validation.InputMessage;
        }
        else InputMessage = "";
        ret.AddRange(StringCodec.WriteLongString(InputMessage));//Input message

        if (validation.ErrorMessage != null && validation.ErrorMessage != String.Empty)
        {
            if (validation.ErrorMessage.Length > 255) ErrorMessage = validation.ErrorMessage.Substring(0, 255);
            else ErrorMessage = validation.ErrorMessage;
        }
        else ErrorMessage = "";
        ret.AddRange(StringCodec.WriteLongString(ErrorMessage));//Error message

        //Formula 1
        if (validation.CompiledFormula1 != null && validation.CompiledFormula1.Length > 0)
        {
            // CompiledFormula1 has the length-prefixed form that Formula1Bytes returns. Two zero
            // bytes are inserted after the length to rebuild the record's block, while a missing
            // formula is written as four bytes whose low 16-bit length is zero.
            ByteWriter ft1 = new ByteWriter();
            ft1.AddRange(validation.CompiledFormula1);
            ft1.InsertRange(2, new byte[2]);
            ret.AddRange(ft1.ToArray());
            ft1 = null;
        }
        else ret.AddRange(BitConverter.GetBytes((uint)2097152));

        //Formula 2
        if (validation.CompiledFormula2 != null && validation.CompiledFormula2.Length > 0)
        {
            ByteWriter ft2 = new ByteWriter();
            ft2.AddRange(validation.CompiledFormula2);
            ft2.InsertRange(2, new byte[2]);
            ret.AddRange(ft2.ToArray());
            ft2 = null;
        }
        else ret.AddRange(BitConverter.GetBytes((uint)2097152));


        // The range count and each range as ToBinaryWide produces it close the payload, in the
        // order CellRangeCount and GetCellsRange expect.
        ret.AddRange(BitConverter.GetBytes((UInt16)validation.State.Count));

        for (int i = 0; i < validation.State.Count; i++)
        {
            ret.AddRange(validation.State[i].ToBinaryWide());
        }

        // The length is measured before both prefixes, so it covers only the payload; the type,
        // inserted last at 0, ends up first.
        ret.InsertRange(0, BitConverter.GetBytes((UInt16)ret.Length));
        ret.InsertRange(0, BitConverter.GetBytes((UInt16)446));
        return ret.ToArray();
    }
}
