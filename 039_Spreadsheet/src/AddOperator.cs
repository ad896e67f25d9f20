/*
 * Binary addition node. It resolves both operands, passes an error value straight through, treats
 * empty strings as zero and returns the sum as a double.
 */
using System;
using Bytescout.Spreadsheet;


internal class AddOperator : FormulaBase2
{
  internal AddOperator(byte[] data, ushort start)
    : base(data, start)
  {
  }

  internal AddOperator()
    : base((byte) 3)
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
    return (object) (Convert.ToDouble(value2) + Convert.ToDouble(value1));
  }

  public override string ToString()
  {
    return StringLookup.GetString(5520);
  }
}
