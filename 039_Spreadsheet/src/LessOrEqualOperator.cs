/*
 * Less-or-equal operator with comparison precedence 2. It returns true when
 * FormulaBase2.ahkh(first, second, cell) is zero or negative, so equal operands give true.
 */
using Bytescout.Spreadsheet;


internal class LessOrEqualOperator : FormulaBase2
{
  internal LessOrEqualOperator(byte[] data, ushort start)
    : base(data, start)
  {
  }

  internal LessOrEqualOperator()
    : base((byte) 12)
  {
    this.Precedence = (byte) 2;
  }

  internal override object Evaluate(object first, object second, Cell cell)
  {
    return (object) (FormulaBase2.ahkh(first, second, cell) <= 0);
  }

  public override string ToString()
  {
    return StringLookup.GetString(170233);
  }
}
