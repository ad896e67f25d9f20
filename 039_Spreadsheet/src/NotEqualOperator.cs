/*
 * Not-equal operator with comparison precedence 2, computed by negating the result of a fresh
 * EqualOperator.
 */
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
  /// The negation of EqualOperator, with its case folding, numeric widening and blank rules.
  /// </summary>
  internal override object Evaluate(object first, object second, Cell cell)
  {
    object value1 = first is CellReference ? ((CellReference) first).GetValue() : first;
    object value2 = second is CellReference ? ((CellReference) second).GetValue() : second;
    // References are resolved here, so EqualOperator receives plain values. The cast holds because
    // every return in EqualOperator.Evaluate is a bool.
    return (object) !(bool) new EqualOperator().Evaluate(value1, value2, cell);
  }

  public override string ToString()
  {
    return StringLookup.GetString(170239);
  }
}
