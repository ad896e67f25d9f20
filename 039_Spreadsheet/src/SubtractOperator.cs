/*
 * Binary subtraction node. It resolves both operands, returns the first error value it meets,
 * treats empty strings as zero and subtracts first from second as doubles.
 */
using System;
using Bytescout.Spreadsheet;


internal class SubtractOperator : FormulaBase2
{
  internal SubtractOperator(byte[] data, ushort start)
    : base(data, start)
  {
  }

  internal SubtractOperator()
    : base((byte) 4)
  {
    this.Precedence = (byte) 4;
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
    return (object) (Convert.ToDouble(value2) - Convert.ToDouble(value1));
  }

  public override string ToString()
  {
    return StringLookup.GetString(4664);
  }
}
