/*
 * Raises one formula operand to the power of the other. Each operand is resolved against the cell,
 * formula errors are passed through with the first argument's error taking priority, and empty
 * strings count as zero.
 */
using System;

/// <summary>
/// Exponentiation operator node; the default constructor passes 7 to the base and sets Precedence to 6.
/// </summary>
internal class PowerOperator : FormulaBase2
{
    internal PowerOperator(byte[] cod, ushort ind) : base(cod, ind)
    {
    }
    internal PowerOperator() : base((byte)7)
    {
        // Precedence 6 ranks above MultiplyOperator's 5.
        Precedence = 6;
    }
    internal override object Evaluate(object a, object b, Bytescout.Spreadsheet.Cell c)
    {
        object obj2 = this.ResolveOperand(a, c);
        object obj1 = this.ResolveOperand(b, c);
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
        // The second argument b is the base and the first argument a is the exponent. For example,
        // a=2 and b=3 gives 3^2 = 9.
        return Math.Pow(Convert.ToDouble(obj1), Convert.ToDouble(obj2));
    }
    public override string ToString()
    {
        return StringLookup.GetString(170231);
    }
}
