/*
 * Binary division node. It resolves both operands, returns the first error value it meets, turns
 * empty strings into zero and divides second by first as doubles.
 */
using System;
using Bytescout.Spreadsheet;


internal class DivideOperator : FormulaBase2
{
  internal DivideOperator(byte[] data, ushort start)
    : base(data, start)
  {
  }

  internal DivideOperator()
    : base((byte) 6)
  {
    this.Precedence = (byte) 5;
  }

  internal override object Evaluate(object first, object second, Cell cell)
  {
    object value1 = this.ResolveOperand(first, cell);
    object value2 = this.ResolveOperand(second, cell);
    if (value1 is Constants.FORMULAERROR)
      return value1;
    if (value2 is Constants.FORMULAERROR)
      return value2;
    if (value1 is string && (string) value1 == "")
      value1 = (object) 0;
    if (value2 is string && (string) value2 == "")
      value2 = (object) 0;
    // With first 4 and second "" the result is 0 / 4 = 0. A zero divisor follows double arithmetic
    // and yields infinity or NaN.
    return (object) (Convert.ToDouble(value2) / Convert.ToDouble(value1));
  }

  public override string ToString()
  {
    return StringLookup.GetString(36955);
  }
}
