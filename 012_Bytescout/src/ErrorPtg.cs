/*
 * Two-byte error constant token: the second byte is the error code, which GetValue returns as
 * FORMULAERROR and ToString maps to display text.
 */
using Bytescout.Spreadsheet.Constants;
using Bytescout.Spreadsheet.BaseClasses;

class ErrorPtg : ValuePtgBase
{
    internal ErrorPtg(byte[] buffer, ushort position) : base(buffer, position) { size = 2; }
    internal ErrorPtg(byte errorCode) : base(0x1C)
    {
        size = 2;
        data = new byte[size];
        data[0] = 0x1C;
        data[1] = errorCode;
    }
    #region Methods

    internal override object GetValue()
    {
        return (FORMULAERROR)data[offset + 1];
    }
    public override string ToString()
    {
        // Any code outside the seven listed values prints as #null!.
        switch (data[offset + 1])
        {
            case 0: return "#NULL!";
            case 7: return "#DIV/0!";
            case 15: return "#VALUE!";
            case 23: return "#REF!";
            case 29: return "#NAME!";
            case 36: return "#NUM!";
            case 42: return "#N/A";
            default: return "#null!";
        }
    }
    #endregion
}
