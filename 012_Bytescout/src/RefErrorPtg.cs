/*
 * Tokens for references that do not resolve: both return FORMULAERROR.REF and print as Ref, one in
 * a nine-byte form and one in an eleven-byte extern form.
 */
using Bytescout.Spreadsheet.Constants;
using Bytescout.Spreadsheet.BaseClasses;

class RefErrorPtg : ValueRecord
{
    internal RefErrorPtg(byte[] buffer, ushort position) : base(buffer, position) { size = 9; }
    internal RefErrorPtg() : base(0x2B) { size = 9; data = new byte[size]; data[0] = 0x2B; }
    #region Methods

    internal override object GetValue()
    {
        return FORMULAERROR.REF;
    }

    public override string ToString()
    {
        return "Ref";
    }
    #endregion
}
class ExternRefErrorPtg : ValueRecord
{
    internal ExternRefErrorPtg(byte[] buffer, ushort position) : base(buffer, position) { size = 11; }
    /// <summary>
    /// Taken from bytes 1–2 of the eleven-byte extern form.
    /// </summary>
    public ushort ExternIndex { get { return (ushort)ReadUInt16(1); } }
    #region Methods

    internal override object GetValue()
    {
        return FORMULAERROR.REF;
    }

    public override string ToString()
    {
        return "Ref";
    }
    #endregion
}
