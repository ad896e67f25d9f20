/*
 * Builds and reads records of type 35 that hold a short encoded name, in one of three layouts
 * named by Kind: HeaderData_, ArrayEntry_ or NameEntry_. Each building constructor writes the
 * payload, prepends its length and the type, and sets Kind. The byte-array constructors leave Kind
 * at its default until a caller sets it. Getters read the flag word at payload offset 0 and,
 * depending on Kind, the name at offset 6 and any bytes after it, decoding Unicode or ANSI
 * according to IsEnabled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.Constants;
using Bytescout.Spreadsheet.Structures;

internal class ObjectRecord : FlaggedRecord
{
    /// <summary>
    /// Layout selector; the Kind-dependent getters return -1, an empty string, 0, false or null for
    /// layouts they don't handle.
    /// </summary>
    OptionFlags PPCNameArrayUseType;

    internal ObjectRecord(Byte[] data)
        : this(data, 0)
    {

    }
    internal ObjectRecord(Byte[] data, UInt32 pos)
       : base(data, pos)
    {
    }

    internal ObjectRecord(string name)
    {
        byte[] s = StringCodec.EncodeShortString(name);

        Data = new Byte[14 + s.Length];

        System.BitConverter.GetBytes((UInt16)35).CopyTo(Data, 0);
        // The payload counts six bytes before the name, the name, and four fixed bytes after it,
        // for 10 + s.Length.
        System.BitConverter.GetBytes(10 + s.Length).CopyTo(Data, 2);


        Array.Copy(s, 0, Data, 10, s.Length);

        Array.Copy(new Byte[] { 0x02, 0x00, 0x1C, 0x17 }, 0, Data, 10 + s.Length, 4);


        PPCNameArrayUseType = OptionFlags.HeaderData_;
    }

    internal ObjectRecord(string name, byte[] ft, int count)
    {
        ByteWriter ret = new ByteWriter();

        byte[] s = StringCodec.EncodeShortString(name);

        // Three 16-bit words precede the name: zero, the slot ObjectIndex reads, and zero.
        ret.AddRange(BitConverter.GetBytes((UInt16)0));

        // A count of -1 or less stores 0; otherwise count + 1 is stored, so a count of 2 stores 3.
        if (count > -1)
            ret.AddRange(BitConverter.GetBytes((UInt16)(count + 1)));
        else
            ret.AddRange(BitConverter.GetBytes((UInt16)0));

        ret.AddRange(BitConverter.GetBytes((UInt16)0));
        ret.AddRange(s);

        // Formula bytes get their own 16-bit length and are added only when non-empty.
        if (ft != null && ft.Length > 0)
        {
            ret.AddRange(BitConverter.GetBytes((UInt16)ft.Length));
            ret.AddRange(ft);
        }

        // The length is measured before any prefix, so it counts only the payload; inserting the
        // type at 0 afterwards puts it first.
        ret.InsertRange(0, BitConverter.GetBytes((UInt16)ret.Length));
        ret.InsertRange(0, BitConverter.GetBytes((UInt16)35));


        Data = ret.ToArray();

        PPCNameArrayUseType = OptionFlags.ArrayEntry_;
    }

    internal ObjectRecord(string name, bool Hidden, bool Function, bool CommandMacros)
    {
        ByteWriter ret = new ByteWriter();

        byte[] s = StringCodec.EncodeShortString(name);

        // Base flags are 0x0010 | 0x7FE0 = 0x7FF0, so Hidden alone gives 0x7FF2.
        UInt16 _tmp = 0x0010;
        _tmp |= 32736;

        if (Hidden) _tmp |= 0x0002;
        if (CommandMacros) _tmp |= 0x0004;
        if (Function) _tmp |= 0x8000;

        ret.AddRange(BitConverter.GetBytes(_tmp));
        ret.AddRange(s);
        ret.InsertRange(0, BitConverter.GetBytes((UInt16)ret.Length));
        ret.InsertRange(0, BitConverter.GetBytes((UInt16)35));


        Data = ret.ToArray();

        PPCNameArrayUseType = OptionFlags.NameEntry_;
    }

    internal ObjectRecord(string name, bool Hidden, bool Function, bool CommandMacros, byte[] AdditionalInformation)
    {
        ByteWriter ret = new ByteWriter();

        byte[] s = StringCodec.EncodeShortString(name);

        // After the three option bits, one extra mask is chosen in order: 0x0200 when extra bytes
        // are given, else 0x01E0 for a function, else 0x0040 for a command macro. Function alone
        // gives 0x0008 | 0x01E0 = 0x01E8.
        UInt16 _tmp = 0x0000;

        if (Hidden) _tmp |= 0x0002;
        if (CommandMacros) _tmp |= 0x0004;
        if (Function) _tmp |= 0x0008;
        if (AdditionalInformation != null && AdditionalInformation.Length > 0) _tmp |= 0x0200;
        else if (Function) _tmp |= 0x01E0;
        else if (CommandMacros) _tmp |= 0x0040;

        ret.AddRange(BitConverter.GetBytes(_tmp));
        // Four zero bytes put the name at payload offset 6, where ObjectName reads it; any
        // additional bytes follow the name with no length prefix.
        ret.AddRange(BitConverter.GetBytes((UInt32)0));
        ret.AddRange(s);

        if (AdditionalInformation != null && AdditionalInformation.Length > 0)
            ret.AddRange(AdditionalInformation);

        ret.InsertRange(0, BitConverter.GetBytes((UInt16)ret.Length));
        ret.InsertRange(0, BitConverter.GetBytes((UInt16)35));


        Data = ret.ToArray();

        PPCNameArrayUseType = OptionFlags.NameEntry_;
    }

    public OptionFlags Kind
    {
        get { return PPCNameArrayUseType; }
        set { PPCNameArrayUseType = value; }
    }

    internal bool IsLockedFlag { get { return (Flags & 1) == 1; } }
    internal bool IsHiddenFlag { get { return (Flags & 2) == 2; } }
    internal bool HasFormulaFlag { get { return (Flags & 4) == 4; } }
    internal bool IsMergedFlag { get { return (Flags & 8) == 8; } }
    internal bool IsSharedFlag { get { return (Flags & 16) == 16; } }
    internal bool IsWideFlag { get { return (Flags & 32768) == 32768; } }

    internal UInt16 Flags { get { return ReadUInt16(0); } }

    /// <summary>
    /// Only ArrayEntry_ records have an index, the second word, which the array constructor writes
    /// as count + 1; other layouts give -1.
    /// </summary>
    public Int32 ObjectIndex
    {
        get
        {
            if (PPCNameArrayUseType == OptionFlags.ArrayEntry_)
                return ReadUInt16(2);

            return -1;
        }
    }

    public String ObjectName
    {
        get
        {
            if (PPCNameArrayUseType == OptionFlags.NameEntry_ || PPCNameArrayUseType == OptionFlags.ArrayEntry_)
            {
                // Bit 0 set means a BuiltInNames value at payload byte 8, returned as its enum
                // name instead of a stored string.
                if ((Flags & 1) == 1)
                    return ((BuiltInNames)ReadByte(8)).ToString();
                else if (IsEnabled)
                    return StringCodec.ReadShortString(Data, DataOffset + 6);
                else
                    return StringCodec.ReadShortAnsiString(Data, DataOffset + 6);
            }
            else if (PPCNameArrayUseType == OptionFlags.HeaderData_)
            {
                if (IsEnabled)
                    return StringCodec.ReadShortString(Data, DataOffset + 6);
                else
                    return StringCodec.ReadShortAnsiString(Data, DataOffset + 6);
            }
            return String.Empty;
        }
    }

    public UInt32 ObjectValue
    {
        get
        {
            // Only NameEntry_ records with bit 4 set carry a value, the 32-bit word at offset 2.
            if ((Flags & 16) == 16 && PPCNameArrayUseType == OptionFlags.NameEntry_)
                return ReadUInt32(2);


            return 0;
        }
    }

    public Byte[] RawPayload
    {
        get
        {
            // Skips the 6-byte prefix and the name, sized by StringRecord.TotalSize or by the
            // length byte plus 1. For example, ANSI length 4 gives 11, so a DataSize of 15 returns
            // 4 bytes; when nothing is left, the result is null.
            if (PPCNameArrayUseType == OptionFlags.ArrayEntry_)
            {
                UInt32 c__ = 6;

                if (IsEnabled)
                {
                    StringRecord n_ = new StringRecord(Data, (uint)(Offset + 6), false);
                    c__ += n_.TotalSize;
                }
                else
                {
                    c__ += (uint)Data[Offset + 6] + 1;
                }

                UInt32 len = DataSize > c__ ? DataSize - c__ : 0;
                if (len > 0)
                {
                    Byte[] ret = new Byte[len];
                    Buffer.BlockCopy(Data, (int)(Offset + c__), ret, 0, (int)len);
                    return ret;
                }
                else return null;
            }
            return null;
        }
    }

    public Boolean HasExtendedData
    {
        get
        {
            if (PPCNameArrayUseType == OptionFlags.NameEntry_)
            {
                // Bit 3 set with bit 4 clear means no extended data, without reading the name.
                if ((Flags & 8) == 8 && (Flags & 16) == 0)
                    return false;

                UInt32 len;
                if (IsEnabled)
                {
                    StringRecord n_ = new StringRecord(Data, (uint)(Offset + 6), false);
                    len = n_.TotalSize;
                }
                else
                {
                    // The ANSI branch takes the length byte's value alone, so length 4 reports
                    // extended data once DataSize exceeds 10.
                    len = Data[Offset + 6];
                }

                return DataSize > len + 6;
            }

            return false;
        }
    }

    public Byte[] ExtendedPayload
    {
        get
        {
            if (PPCNameArrayUseType == OptionFlags.NameEntry_)
            {
                if ((Flags & 8) == 8 && (Flags & 16) == 0)
                    return null;

                uint c__ = 6;

                if (IsEnabled)
                {
                    StringRecord n_ = new StringRecord(Data, (uint)Offset + c__, false);
                    c__ += n_.TotalSize;
                }
                else
                {
                    // As in HasExtendedData, the ANSI branch adds only the length byte's value, so
                    // length 4 copies from Offset + 10.
                    c__ += Data[Offset + c__];
                }

                UInt32 len = DataSize > c__ ? DataSize - c__ : 0;
                if (len > 0)
                {
                    Byte[] ret = new Byte[len];
                    Buffer.BlockCopy(Data, (int)(Offset + c__), ret, 0, (int)len);
                    return ret;
                }
                else return null;
            }

            return null;
        }
    }
}
