/*
 * Wraps a Formula as an expression, either passing an existing one through FormulaFactory.uue or
 * parsing raw source with FormulaParser.uwc.
 */
using System;


internal class FormulaFromStream : ExpressionBase
{
  public FormulaFromStream(Formula formula)
    : base((Formula) FormulaFactory.uue(formula))
  {
  }

  public FormulaFromStream(RawSource source)
    : base(FormulaFromStream.Compute(source))
  {
  }

  private static Formula Compute(RawSource source)
  {
    try
    {
      return (Formula) new ExpressionBase(FormulaParser.uwc(source)).muk();
    }
    catch (Exception ex)
    {
      // Parse failures surface as a FormulaException carrying the inner exception's text.
      throw new FormulaException(StringLookup.GetString(148792) + ex.ToString());
    }
  }
}
