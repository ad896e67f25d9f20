/*
 * Extends NumberRecord with a formula cell's cached result, its flags and its token bytes. Value
 * treats the eight bytes at body offset 6 as a double unless their top 16 bits are all ones; in
 * that case the low byte picks a string, boolean or error result. A string result is not held
 * here. It is read from the record that follows in the same buffer, skipping one CellValueRecord
 * if present.
 */
using System;
using System.Text;

internal class FormulaRecord : NumberRecord
{
    private Encoding formulaEncoding = Encoding.Default;

    internal FormulaRecord(byte[] data) : this(data, 0u)
    {
    }

    internal FormulaRecord(byte[] data, uint offset) : base(data, offset)
    {
    }

    public Encoding FormulaEncoding
    {
        get { return formulaEncoding; }
        set { formulaEncoding = value; }
    }

    public uint Flags
    {
        get { return ReadUInt16(14); }
    }

    // The cached result: a number, or a string, boolean or error when the top two bytes are all set.
    public object Value
    {
        get
        {
            long bits = ReadInt64(6);
            if ((bits & -281474976710656L) == -281474976710656L)
            {
                // In the special case, byte 0 holds the type and byte 2 the data; for example,
                // 0xFFFF000000010001 gives type 1 and data 1, which is true.
                byte resultType = (byte)(bits & 255L);
                byte resultData = (byte)(bits >> 16 & 255L);
                switch (resultType)
                {
                    case 0:
                        // HeaderOffset + TotalLength is the first byte after this record.
                        RecordBase next = RecordBase.CreateRecord(recordData, (uint)(HeaderOffset + TotalLength));
                        if (next is CellValueRecord)
                            next = RecordBase.CreateRecord(recordData, (uint)(next.HeaderOffset + next.TotalLength));
                        // Any record other than a SharedStringRecord at this position yields an
                        // empty string.
                        if (!(next is SharedStringRecord))
                            return string.Empty;
                        SharedStringRecord stringRecord = (SharedStringRecord)next;
                        // The string is decoded with this record's FormulaEncoding, not with the
                        // string record's own setting.
                        stringRecord.StringEncoding = formulaEncoding;
                        return stringRecord.Text;
                    case 1:
                        return resultData != 0;
                    case 2:
                        return (Bytescout.Spreadsheet.Constants.FORMULAERROR)resultData;
                    default:
                        // Unknown result types give null rather than a number.
                        return null;
                }
            }
            return BitConverter.Int64BitsToDouble(bits);
        }
    }

    public ushort ExpressionLength
    {
        get { return ReadUInt16(20); }
    }

    public bool IsShared
    {
        // A shared formula needs both flag bit 3 and byte 22 equal to 1, while IsArray checks only
        // that byte 22 is 2.
        get { return (Flags & 8u) == 8u && ReadByte(22) == 1; }
    }

    public bool IsArray
    {
        get { return ReadByte(22) == 2; }
    }

    public byte[] FormulaTokens
    {
        // The tokens start at 20, so their first two bytes are ExpressionLength.
        get { return ReadBytes(20, BodyLength - 20); }
    }
}
