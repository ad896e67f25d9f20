using System;
using Bytescout.Spreadsheet;


internal class NotEqualOperator : FormulaBase2
{
  internal NotEqualOperator(byte[] data, ushort start)
    : base(data, start)
  {
  }

  internal NotEqualOperator()
    : base((byte) 14)
  {
    this.Precedence = (byte) 2;
  }

  /// <summary>
  /// Unlike EqualOperator, this uses plain object.Equals: no case folding, numeric widening or
  /// blank-equals-zero rule.
  /// </summary>
  internal override object Evaluate(object first, object second, Cell cell)
  {
    object value1 = first is CellReference ? ((CellReference) first).GetValue() : first;
    object value2 = second is CellReference ? ((CellReference) second).GetValue() : second;
    return (object) !object.Equals(value2, value1);
  }

  public override string ToString()
  {
    return StringLookup.GetString(170239);
  }
}
