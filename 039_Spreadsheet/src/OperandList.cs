/*
 * Collects the operands of a list operator into one flat ArrayList, so a chain like a,b,c ends up
 * as a single OperandList whose Items hold a, b and c rather than nested lists.
 */
using System.Collections;
using System.Globalization;

internal class OperandList : FormulaBase2 {
    internal OperandList(byte[] data, ushort offset) : base(data, offset) {
        yvv = new ArrayList();
    }
    internal OperandList() : base((byte)16) {
        yvv = new ArrayList();
        Precedence = 9;
    }
    /// <summary>
    /// Appends first, then second; an operand that is itself an OperandList contributes its items
    /// instead of itself, and the method returns this same instance.
    /// </summary>
    internal override object Combine(object first, object second, Bytescout.Spreadsheet.Cell cell) {
        switch (first is OperandList ? 1 : 0)
        {
            case 0:
                yvv.Add(first);
                break;
            default:
                yvv.AddRange(((OperandList)first).yvv);
                break;
        }
        switch (second is OperandList ? 1 : 0)
        {
            case 0:
                yvv.Add(second);
                break;
            default:
                yvv.AddRange(((OperandList)second).yvv);
                break;
        }
        return this;
    }
    public ArrayList Items {
        get {
            return yvv;
        }
    }
    public override string ToString() {
        return StringLookup.GetString(4435);
    }
    public override string ToString(CultureInfo Locale) {
        return Locale.TextInfo.ListSeparator;
    }
}
