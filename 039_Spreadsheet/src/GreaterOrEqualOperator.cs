/*
 * Greater-or-equal operator with comparison precedence 2. It returns true when
 * FormulaBase2.ahkh(first, second, cell) is zero or positive, so equal operands give true.
 */
using Bytescout.Spreadsheet;


internal class GreaterOrEqualOperator : FormulaBase2
{
  internal GreaterOrEqualOperator(byte[] data, ushort start)
    : base(data, start)
  {
  }

  internal GreaterOrEqualOperator()
    : base((byte) 10)
  {
    this.Precedence = (byte) 2;
  }

  internal override object Evaluate(object first, object second, Cell cell)
  {
    return (object) (FormulaBase2.ahkh(first, second, cell) >= 0);
  }

  public override string ToString()
  {
    return StringLookup.GetString(170236);
  }
}
