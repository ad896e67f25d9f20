/*
 * Joins the text of two operands for the concatenation operator, reading a cell reference's value
 * before converting it.
 */
using System;

internal class TextConcatenation : FormulaBase2 {
    internal TextConcatenation(byte[] data, ushort offset) : base(data, offset) {
    }
    internal TextConcatenation() : base((byte)8) {
        Precedence = 3;
    }
    internal override object Combine(object first, object second, Bytescout.Spreadsheet.Cell cell) {
        object firstValue = first is CellReference ? ((CellReference)first).GetValue() : first;
        object secondValue = second is CellReference ? ((CellReference)second).GetValue() : second;
        // second's text is placed before first's: Combine("b", "a") returns "ab"; a null value
        // converts to an empty string.
        return Convert.ToString(secondValue) + Convert.ToString(firstValue);
    }
    public override string ToString() {
        return StringLookup.GetString(170470);
    }
}
