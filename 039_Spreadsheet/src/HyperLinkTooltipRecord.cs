using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

/// <summary>
/// THIS CLASS APPEARS IN THIS DLL ONLY. DO NOT USE IT IN YOUR APPLICATIONS.
/// Record 0x0800 holding the tooltip of a hyperlink.
/// </summary>
class HyperLinkTooltipRecord : RecordBase
{
    internal HyperLinkTooltipRecord(byte[] data) : this(data, 0)
    {
    }

    internal HyperLinkTooltipRecord(byte[] data, uint offset) : base(data, offset)
    {
    }

    internal HyperLinkTooltipRecord(Bytescout.Spreadsheet.HyperLink link)
    {
        ByteList acc = new ByteList();

        acc.AddRange(BitConverter.GetBytes((ushort)0x0800));

        acc.AddRange(link.Range.ToRef8());
        
        acc.AddRange(Encoding.Unicode.GetBytes(link.ScreenTip));
        acc.AddRange(BitConverter.GetBytes((ushort)0));

        // record type and length are put in front
        acc.InsertRange(0, BitConverter.GetBytes((ushort)acc.Count));
        acc.InsertRange(0, BitConverter.GetBytes((ushort)0x0800));

        this.recordData = acc.ToArray();
        this.bodyOffset = 4;
    }

    /// <summary>
    /// First row of the hyperlink range.
    /// </summary>
    public uint FirstRow
    {
        get { return ReadUInt16(2); }
    }

    /// <summary>
    /// Last row of the hyperlink range.
    /// </summary>
    public uint LastRow
    {
        get { return ReadUInt16(4);}
    }

    /// <summary>
    /// First column of the hyperlink range.
    /// </summary>
    public uint FirstColumn
    {
        get { return ReadUInt16(6);}
    }

    /// <summary>
    /// Last column of the hyperlink range.
    /// </summary>
    public uint LastColumn
    {
        get { return ReadUInt16(8);}
    }

    /// <summary>
    /// The null-terminated Unicode tooltip text
    /// </summary>
    public string ScreenTip
    {
        get
        {
            ByteList acc = new ByteList();

            // read until an aligned two-byte zero terminator
            for (int i = 10; (acc.Count % 2 != 0) || (ReadByte(i) != 0) || (ReadByte(i + 1) != 0); i++)
            {
                acc.Add(ReadByte(i));
            }

            return (Encoding.Unicode.GetString(acc.ToArray(), 0, acc.Count));
        }
    }
}
