/*
 * Multiplies two formula operands as doubles. Each operand is first resolved against the cell, any
 * formula error is passed through, and an empty string counts as zero.
 */
using System;

/// <summary>
/// Multiplication operator node; the default constructor passes 5 to the base and sets Precedence to 5.
/// </summary>
internal class MultiplyOperator : FormulaBase2
{
    internal MultiplyOperator(byte[] cod, ushort ind) : base(cod, ind)
    {
    }
    internal MultiplyOperator() : base((byte)5)
    {
        Precedence = 5;
    }
    internal override object Evaluate(object param0, object param1, Bytescout.Spreadsheet.Cell param2)
    {
        object obj2 = this.ResolveOperand(param0, param2);
        object obj1 = this.ResolveOperand(param1, param2);
        // The first operand's error is checked first, so it takes priority when both operands are
        // errors.
        if (obj2 is Bytescout.Spreadsheet.Constants.FORMULAERROR)
        {
            return obj2;
        }
        if (obj1 is Bytescout.Spreadsheet.Constants.FORMULAERROR)
        {
            return obj1;
        }
        if (obj2 is string && (string)obj2 == "")
        {
            obj2 = 0;
        }
        if (obj1 is string && (string)obj1 == "")
        {
            obj1 = 0;
        }
        return Convert.ToDouble(obj1) * Convert.ToDouble(obj2);
    }
    public override string ToString()
    {
        return StringLookup.GetString(9039);
    }
}
