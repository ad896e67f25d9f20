/*
 * Greater-than operator with comparison precedence 2. It returns true when
 * FormulaBase2.ahkh(first, second, cell) is positive, so equal operands give false.
 */
using Bytescout.Spreadsheet;


internal class GreaterOperator : FormulaBase2
{
  internal GreaterOperator(byte[] data, ushort start)
    : base(data, start)
  {
  }

  internal GreaterOperator()
    : base((byte) 9)
  {
    this.Precedence = (byte) 2;
  }

  internal override object Evaluate(object first, object second, Cell cell)
  {
    return (object) (FormulaBase2.ahkh(first, second, cell) > 0);
  }

  public override string ToString()
  {
    return StringLookup.GetString(37803);
  }
}
