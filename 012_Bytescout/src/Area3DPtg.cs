/*
 * Represents a nine-byte area reference token made of a code byte, two 16-bit row words and two
 * 16-bit column words. The low byte of each column word holds the column, and bits 15 and 14 flag
 * the row and the column as relative. Row and column values are cached in fields and also written
 * into data by each setter, while the relativity flags exist only in the bytes. GetBytes rebuilds
 * the token from the cached bounds plus the stored flags, and ToString renders the area as text.
 */
using System;
using System.Text;
using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.Constants;
using Bytescout.Spreadsheet.BaseClasses;

class Area3DPtg : AreaPtgBase
{
    /// <summary>
    /// Worksheet linked to this reference through Sheet; it is not part of the encoded bytes.
    /// </summary>
    private Worksheet sheet;
    /// <summary>
    /// Cached copies of the encoded bounds; the column fields keep only the low byte, so no flag
    /// bits reach them.
    /// </summary>
    private uint firstRow, lastRow, firstColumn, lastColumn;
    /// <summary>
    /// Reads the bounds from the bytes after the code byte; masking with 0xFF drops the relativity
    /// bits, so a stored word of 0xC003 loads as column 3.
    /// </summary>
    internal Area3DPtg(byte[] buffer, ushort position) : base(buffer, position)
    {
        size = 9;
        firstRow = ReadUInt16(1);
        lastRow = ReadUInt16(3);
        firstColumn = ReadUInt16(5) & 0xFF;
        lastColumn = ReadUInt16(7) & 0xFF;
    }
    internal Area3DPtg() : base(0x45)
    {
        size = 9;
        data = new byte[size];
        data[0] = 0x25;
    }
    internal Area3DPtg(byte[] reference) : base(0x45)
    {
        size = 9;
        data = new byte[size];
        data[0] = 0x25;
        // Places the reference bytes after the code byte, and then reads the bounds back from
        // them; data has nine bytes, so at most eight reference bytes fit.
        Array.Copy(reference, 0, data, 1, reference.Length);
        firstRow = ReadUInt16(1);
        lastRow = ReadUInt16(3);
        firstColumn = ReadUInt16(5) & 0xFF;
        lastColumn = ReadUInt16(7) & 0xFF;
    }
    /// <summary>
    /// Every bound and flag goes through its setter, which writes into data, so once all eight
    /// assignments finish the new bytes match the range.
    /// </summary>
    internal Area3DPtg(CellRangeAddress range) : base(0x45)
    {
        size = 9;
        data = new byte[size];
        data[0] = 0x25;
        FirstRow = (uint)range.FirstRow;
        LastRow = (uint)range.LastRow;
        FirstColumn = (uint)range.FirstColumn;
        LastColumn = (uint)range.LastColumn;
        FirstRowRelative = range.FirstRowRelative;
        LastRowRelative = range.LastRowRelative;
        FirstColumnRelative = range.FirstColumnRelative;
        LastColumnRelative = range.LastColumnRelative;
    }
    public override uint FirstRow
    {
        get { return firstRow; }
        set
        {
            firstRow = value;
            // Only the low 16 bits reach the bytes, while the cached field keeps the full value.
            BitConverter.GetBytes((ushort)value).CopyTo(data, offset + 1);
        }
    }
    public override uint LastRow
    {
        get { return lastRow; }
        set
        {
            lastRow = value;
            BitConverter.GetBytes((ushort)value).CopyTo(data, offset + 3);
        }
    }
    public override uint FirstColumn
    {
        get { return firstColumn; }
        set
        {
            firstColumn = value;
            // Keeps the flag byte and adds the column to it, so the column must be 0–255 or it
            // carries into the flag bits; for example, flags 0xC000 with column 3 give 0xC003.
            uint t = (ReadUInt16(5) & 0xFF00) + value;
            BitConverter.GetBytes((ushort)t).CopyTo(data, offset + 5);
        }
    }
    public override uint LastColumn
    {
        get { return lastColumn; }
        set
        {
            lastColumn = value;
            uint t = (ReadUInt16(7) & 0xFF00) + value;
            BitConverter.GetBytes((ushort)t).CopyTo(data, offset + 7);
        }
    }
    public override bool FirstRowRelative
    {
        get
        {
            // Bit 15 of the first-column word marks the first row as relative.
            if ((ReadUInt16(5) & 0x8000) == 0x8000) return true;
            return false;
        }
        set
        {
            // Clears bit 15 with 0x7FFF and adds it back only when value is true, leaving the
            // column byte and bit 14 unchanged.
            uint t = (ReadUInt16(5) & 0x7FFF) + (uint)(value ? 0x8000 : 0x0);
            BitConverter.GetBytes((ushort)t).CopyTo(data, offset + 5);
        }
    }
    public override bool LastRowRelative
    {
        get
        {
            if ((ReadUInt16(7) & 0x8000) == 0x8000) return true;
            return false;
        }
        set
        {
            uint t = (ReadUInt16(7) & 0x7FFF) + (uint)(value ? 0x8000 : 0x0);
            BitConverter.GetBytes((ushort)t).CopyTo(data, offset + 7);
        }
    }
    public override bool FirstColumnRelative
    {
        get
        {
            // Bit 14 of the same word marks the first column as relative.
            if ((ReadUInt16(5) & 0x4000) == 0x4000) return true;
            return false;
        }
        set
        {
            uint t = (ReadUInt16(5) & 0xBFFF) + (uint)(value ? 0x4000 : 0x0);
            BitConverter.GetBytes((ushort)t).CopyTo(data, offset + 5);
        }
    }
    public override bool LastColumnRelative
    {
        get
        {
            if ((ReadUInt16(7) & 0x4000) == 0x4000) return true;
            return false;
        }
        set
        {
            uint t = (ReadUInt16(7) & 0xBFFF) + (uint)(value ? 0x4000 : 0x0);
            BitConverter.GetBytes((ushort)t).CopyTo(data, offset + 7);
        }
    }
    public Worksheet Sheet { get { return sheet; } set { sheet = value; } }
    #region Methods

    internal override object GetValue()
    {
        return null;
    }

    /// <summary>
    /// Copies this token's nine bytes, then overwrites rows and columns with the cached fields
    /// while keeping the flag bytes currently in data.
    /// </summary>
    public override byte[] GetBytes()
    {
        byte[] x = new byte[size];
        Buffer.BlockCopy(data, offset, x, 0, size);
        BitConverter.GetBytes((ushort)firstRow).CopyTo(x, 1);
        BitConverter.GetBytes((ushort)lastRow).CopyTo(x, 3);
        uint t = (ReadUInt16(5) & 0xFF00) + firstColumn;
        BitConverter.GetBytes((ushort)t).CopyTo(x, 5);
        t = (ReadUInt16(7) & 0xFF00) + lastColumn;
        BitConverter.GetBytes((ushort)t).CopyTo(x, 7);
        return x;
    }
    /// <summary>
    /// Leaves out column names when the area spans columns 0–255, and row numbers when it spans
    /// rows 0–65535. Absolute ends get the CellReference.CR prefix, and rows print one-based. For
    /// example, relative rows 4 to 9 over all columns print as 5, CellRange.CB, 10.
    /// </summary>
    public override string ToString()
    {
        StringBuilder s = new StringBuilder();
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
/// <summary>
/// Buffer-parsed variant that adds nothing to Area3DPtg.
/// </summary>
class DefaultArea3DPtg : Area3DPtg
{
    internal DefaultArea3DPtg(byte[] buffer, ushort position) : base(buffer, position) { }
}
