/*
 * Text concatenation operator token, given precedence 3 when it is built rather than parsed.
 */
using System;
using Bytescout.Spreadsheet;

class ConcatPtg : ComparisonToken
{
    internal ConcatPtg(byte[] buffer, ushort position) : base(buffer, position) { }
    internal ConcatPtg() : base(0x08) { Precedence = 3; }
    #region Methods

    /// <summary>
    /// Unwraps value tokens to their values, converts both operands with Convert.ToString, and
    /// places the second operand's text before the first's.
    /// </summary>
    internal override object Evaluate(object first, object second, Cell cell)
    {
        var s = first as ValueRecord;
        object t = (s != null ? s.GetValue() : first);
        var j = second as ValueRecord;
        object k = (j != null ? j.GetValue() : second);
        return System.Convert.ToString(k) + System.Convert.ToString(t);
    }

    public override string ToString()
    {
        return "&";
    }
    #endregion
}
