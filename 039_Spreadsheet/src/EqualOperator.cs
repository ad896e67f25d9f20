/*
 * Equality with spreadsheet-style rules: numbers compare by value, text ignores case, and a blank
 * side equals an empty string or zero. References are read through GetValue before any test.
 */
using System;
using Bytescout.Spreadsheet;


internal class EqualOperator : FormulaBase2
{
  internal EqualOperator(byte[] data, ushort start)
    : base(data, start)
  {
  }

  internal EqualOperator()
    : base((byte) 11)
  {
    this.Precedence = (byte) 2;
  }

  internal override object Evaluate(object first, object second, Cell cell)
  {
    object value1 = first is CellReference ? ((CellReference) first).GetValue() : first;
    object value2 = second is CellReference ? ((CellReference) second).GetValue() : second;
    // Values accepted by ValueHelper.wwj are compared after conversion to double, so their boxed
    // types do not matter.
    if (ValueHelper.wwj(value1) && ValueHelper.wwj(value2))
      return (object) (System.Convert.ToDouble(value2) == System.Convert.ToDouble(value1));
    // Text compares case-insensitively under the current culture.
    if (value1 is string && value2 is string)
      return (object) (string.Compare((string) value1, (string) value2, true) == 0);
    if (value1 == null && value2 == null)
      return (object) true;
    // Remaining non-null pairs, error values included, use Equals on the values themselves.
    if (value1 != null && value2 != null)
      return (object) value1.Equals(value2);
    // Exactly one side is null here. It equals the other side when that is an empty string or
    // converts to zero, so null and "" give true while null and "a" give false.
    if (value1 is string && (string) value1 == string.Empty || value2 is string && (string) value2 == string.Empty)
      return (object) true;
    if (ValueHelper.wwj(value1) && System.Convert.ToDouble(value1) == 0.0)
      return (object) true;
    if (ValueHelper.wwj(value2) && System.Convert.ToDouble(value2) == 0.0)
      return (object) true;
    return (object) false;
  }

  public override string ToString()
  {
    return StringLookup.GetString(158234);
  }
}
