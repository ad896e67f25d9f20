/*
 * Less-than operator with comparison precedence 2. It returns true when FormulaBase2.ahkh(first,
 * second, cell) is negative, so equal operands give false.
 */
using Bytescout.Spreadsheet;


internal class LessOperator : FormulaBase2
{
  internal LessOperator(byte[] data, ushort start)
    : base(data, start)
  {
  }

  internal LessOperator()
    : base((byte) 13)
  {
    this.Precedence = (byte) 2;
  }

  internal override object Evaluate(object first, object second, Cell cell)
  {
    return (object) (FormulaBase2.ahkh(first, second, cell) < 0);
  }

  public override string ToString()
  {
    return StringLookup.GetString(15090);
  }
}
