/*
 * Two-byte boolean constant token whose second byte is nonzero for TRUE, read back as a bool or as
 * TRUE/FALSE text.
 */
using Bytescout.Spreadsheet.Constants;
using Bytescout.Spreadsheet.BaseClasses;

class BoolPtg : ValuePtgBase
{
    internal BoolPtg(byte[] buffer, ushort position) : base(buffer, position) { size = 2; }
    internal BoolPtg(bool value) : base(0x1D)
    {
        size = 2;
        data = new byte[size];
        data[0] = 0x1D;
        data[1] = (byte)(value ? 0x1 : 0x0);
    }
    #region Methods

    internal override object GetValue()
    {
        // Any nonzero byte reads as true, though the value constructor writes only 1.
        return data[offset + 1] > 0;
    }
    public override string ToString()
    {
        if (data[offset + 1] > 0)
            return "TRUE";
        return "FALSE";
    }
    #endregion
}
