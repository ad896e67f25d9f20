/*
 * Represents an eleven-byte area reference that also carries a sheet index. It holds a code byte
 * and a 16-bit sheet index, followed by row and column words laid out as in Area3DPtg but two
 * bytes later. Bounds are cached in fields and mirrored into data by the setters, while relativity
 * flags are bits 15 and 14 of the column words and live only in the bytes. ToString prints a
 * single cell when both ends match and a range otherwise, and GetBytes rebuilds the token from the
 * cached bounds.
 */
using System;
using System.Text;
using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.Constants;
using Bytescout.Spreadsheet.BaseClasses;

class ExternArea3DPtg : AreaPtgBase
{
    /// <summary>
    /// Worksheets linked to this reference through Sheets; GetBytes and ToString do not read them.
    /// </summary>
    private Worksheet[] sheets;
    private uint firstRow, lastRow, firstColumn, lastColumn;
    /// <summary>
    /// Skips the two sheet-index bytes, and the column masks drop the flag bits, so 0x4005 loads as
    /// column 5.
    /// </summary>
    internal ExternArea3DPtg(byte[] buffer, ushort position) : base(buffer, position)
    {
        size = 11;
        firstRow = ReadUInt16(3);
        lastRow = ReadUInt16(5);
        firstColumn = ReadUInt16(7) & 0xFF;
        lastColumn = ReadUInt16(9) & 0xFF;
    }
    internal ExternArea3DPtg() : base(0x3B)
    {
        size = 11;
        data = new byte[size];
        data[0] = 0x3B;
    }
    /// <summary>
    /// Writes the sheet index at bytes 1–2, then sends each bound and flag through its setter so
    /// that data and the cached fields agree.
    /// </summary>
    internal ExternArea3DPtg(ushort sheetIndex, CellRangeAddress range) : base(0x3B)
    {
        size = 11;
        data = new byte[size];
        data[0] = 0x3B;
        BitConverter.GetBytes(sheetIndex).CopyTo(data, 1);
        FirstRow = (uint)range.FirstRow;
        LastRow = (uint)range.LastRow;
        FirstColumn = (uint)range.FirstColumn;
        LastColumn = (uint)range.LastColumn;
        FirstRowRelative = range.FirstRowRelative;
        LastRowRelative = range.LastRowRelative;
        FirstColumnRelative = range.FirstColumnRelative;
        LastColumnRelative = range.LastColumnRelative;
    }
    /// <summary>
    /// Read directly from bytes 1–2 on each call; no field caches it.
    /// </summary>
    public ushort SheetIndex { get { return (ushort)ReadUInt16(1); } }
    public override uint FirstRow
    {
        get { return firstRow; }
        set
        {
            firstRow = value;
            // Only the low 16 bits reach the bytes, while the cached field keeps the full value.
            BitConverter.GetBytes((ushort)value).CopyTo(data, offset + 3);
        }
    }
    public override uint LastRow
    {
        get { return lastRow; }
        set
        {
            lastRow = value;
            BitConverter.GetBytes((ushort)value).CopyTo(data, offset + 5);
        }
    }
    public override uint FirstColumn
    {
        get { return firstColumn; }
        set
        {
            firstColumn = value;
            // Adds the column to the kept flag byte, so the column must be 0–255; flags 0x8000
            // with column 10 give 0x800A.
            uint t = (ReadUInt16(7) & 0xFF00) + value;
            BitConverter.GetBytes((ushort)t).CopyTo(data, offset + 7);
        }
    }
    public override uint LastColumn
    {
        get { return lastColumn; }
        set
        {
            lastColumn = value;
            uint t = (ReadUInt16(9) & 0xFF00) + value;
            BitConverter.GetBytes((ushort)t).CopyTo(data, offset + 9);
        }
    }
    public override bool FirstRowRelative
    {
        get
        {
            // Bit 15 of the first-column word at bytes 7–8 marks the first row as relative.
            if ((ReadUInt16(7) & 0x8000) == 0x8000) return true;
            return false;
        }
        set
        {
            // Clears bit 15 and adds it back only for true, leaving the column byte and bit 14
            // unchanged.
            uint t = (ReadUInt16(7) & 0x7FFF) + (uint)(value ? 0x8000 : 0x0);
            BitConverter.GetBytes((ushort)t).CopyTo(data, offset + 7);
        }
    }
    public override bool LastRowRelative
    {
        get
        {
            if ((ReadUInt16(9) & 0x8000) == 0x8000) return true;
            return false;
        }
        set
        {
            uint t = (ReadUInt16(9) & 0x7FFF) + (uint)(value ? 0x8000 : 0x0);
            BitConverter.GetBytes((ushort)t).CopyTo(data, offset + 9);
        }
    }
    public override bool FirstColumnRelative
    {
        get
        {
            // Bit 14 of that same word marks the first column as relative.
            if ((ReadUInt16(7) & 0x4000) == 0x4000) return true;
            return false;
        }
        set
        {
            uint t = (ReadUInt16(7) & 0xBFFF) + (uint)(value ? 0x4000 : 0x0);
            BitConverter.GetBytes((ushort)t).CopyTo(data, offset + 7);
        }
    }
    public override bool LastColumnRelative
    {
        get
        {
            if ((ReadUInt16(9) & 0x4000) == 0x4000) return true;
            return false;
        }
        set
        {
            uint t = (ReadUInt16(9) & 0xBFFF) + (uint)(value ? 0x4000 : 0x0);
            BitConverter.GetBytes((ushort)t).CopyTo(data, offset + 9);
        }
    }
    public Worksheet[] Sheets { get { return sheets; } set { sheets = value; } }
    #region Methods

    internal override object GetValue()
    {
        return null;
    }

    /// <summary>
    /// Copies this token's eleven bytes, then overwrites rows and columns with the cached fields
    /// while keeping the sheet index and flags from data.
    /// </summary>
    public override byte[] GetBytes()
    {
        byte[] x = new byte[size];
        Buffer.BlockCopy(data, offset, x, 0, size);
        BitConverter.GetBytes((ushort)firstRow).CopyTo(x, 3);
        BitConverter.GetBytes((ushort)lastRow).CopyTo(x, 5);
        uint t = (ReadUInt16(7) & 0xFF00) + firstColumn;
        BitConverter.GetBytes((ushort)t).CopyTo(x, 7);
        t = (ReadUInt16(9) & 0xFF00) + lastColumn;
        BitConverter.GetBytes((ushort)t).CopyTo(x, 9);
        return x;
    }
    public override string ToString()
    {
        StringBuilder s = new StringBuilder();
        // A full row span of 0–65535, or a full column span of 0–255, removes that part from the
        // text.
        bool rows = FirstRow == 0 && LastRow == 65535;
        bool cols = FirstColumn == 0 && LastColumn == 255;
        if (!cols)
        {
            if (!FirstColumnRelative) s.Append(CellReference.CR);
            s.Append(CellConversionHelper.ToColumnName((int)FirstColumn));
        }
        if (!rows)
        {
            if (!FirstRowRelative) s.Append(CellReference.CR);
            s.Append((FirstRow + 1));
        }
        // When both ends share their position and relativity, the result stops after the first
        // cell's text, without CellRange.CB or a second end.
        if (FirstRow == LastRow && FirstRowRelative == LastRowRelative && FirstColumn == LastColumn && FirstColumnRelative == LastColumnRelative) return s.ToString();
        s.Append(CellRange.CB);
        if (!cols)
        {
            if (!LastColumnRelative) s.Append(CellReference.CR);
            s.Append(CellConversionHelper.ToColumnName((int)LastColumn));
        }
        if (!rows)
        {
            if (!LastRowRelative) s.Append(CellReference.CR);
            s.Append(LastRow + 1);
        }
        return s.ToString();
    }
    #endregion
}
