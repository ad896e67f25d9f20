/*
 * Parses a control token whose length depends on the flag byte after its code, and gives raw
 * access to its bytes by index from the token start.
 */
using System;

class AttrPtg : AttrPtgBase
{
    private byte flags;
    internal AttrPtg(byte[] buffer, ushort position) : base(buffer, position)
    {
        flags = buffer[position + 1];
        size = 2;
        if ((flags & 0x1) == 1) size += 2;
        if ((flags & 0x2) == 2) size += 2;
        // Bit 0x4 adds two bytes per unit of the count stored at bytes 2–3, plus four more; for
        // example, a count of 3 gives 2 + 3*2 + 4 = 12 bytes.
        if ((flags & 0x4) == 4) size += (ushort)(ReadUInt16(2) * 2 + 4);
        if ((flags & 0x8) == 0x8) size += 2;
        if ((flags & 0x10) == 0x10) size += 2;
        if ((flags & 0x20) == 0x20) size += 2;
        if ((flags & 0x40) == 0x40) size += 2;
        if ((flags & 0x41) == 0x41) size += 2;
    }
    public byte Flags { get { return flags; } }
    #region Methods

    public byte GetByte(ushort index)
    {
        return data[offset + index];
    }
    public ushort GetUInt16(ushort index)
    {
        return BitConverter.ToUInt16(data, offset + index);
    }
    #endregion
}
