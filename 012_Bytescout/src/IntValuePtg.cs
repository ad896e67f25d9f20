/*
 * Three-byte integer constant token whose two bytes after the code hold the number; it can be
 * built from a short or from text.
 */
using System;
using Bytescout.Spreadsheet.Constants;

class IntValuePtg : ValuePtgBase
{
    internal IntValuePtg(byte[] buffer, ushort position) : base(buffer, position) { size = 3; }
    internal IntValuePtg(short value) : base(0x1E)
    {
        size = 3;
        data = new byte[size];
        data[0] = 0x1E;
        BitConverter.GetBytes(value).CopyTo(data, 1);
    }
    internal IntValuePtg(string text) : base(0x1E)
    {
        size = 3;
        data = new byte[size];
        data[0] = 0x1E;
        // short.Parse throws on text that is not a whole number or that falls outside −32768 to
        // 32767.
        short s = short.Parse(text);
        BitConverter.GetBytes(s).CopyTo(data, 1);
    }
    #region Methods

    internal override object GetValue()
    {
        return (int)ReadUInt16(1);
    }
    public override string ToString()
    {
        return ReadUInt16(1).ToString();
    }
    #endregion
}
