/*
 * Builds a formula result from an existing Formula, a versioned source or raw source. The source
 * paths parse into an expression and finish through muk.
 */
using System;


internal class FormulaReference : FormulaBase
{
  public FormulaReference(Formula formula)
    : base((FormulaResult) FormulaFactory.uue(formula))
  {
  }

  public FormulaReference(VersionedSource source)
    : base(FormulaReference.Compute(source))
  {
  }

  public FormulaReference(RawSource source)
    : base(FormulaReference.Compute(source))
  {
  }

  private static FormulaResult Compute(VersionedSource source)
  {
    FormulaResult result;
    try
    {
      ByteReader reader = new ByteReader(FormulaBytes.uul(source));
      // Version 3 sources first try a parse with default options. A null result falls through to
      // the general parse below, which uses the same reader over the source's formula bytes.
      if (source.Version == 3)
      {
        Formula parsed = source.__nd3bff2f46df9d97c71c9e1e2(ParseOptions.Default);
        if (parsed != null)
        {
          Formula formula = (Formula) FormulaFactory.uue(parsed);
          return (FormulaResult) new FormulaBase(formula.mux(), new FormulaContext(reader), source.afdp).muk();
        }
      }
      Expression expression = FormulaParser.uwc(source.__nd3bff2f46df9d97c71c9e1e2());
      result = (FormulaResult) new FormulaBase(expression, new FormulaContext(reader), source.afdp).muk();
    }
    catch (Exception ex)
    {
      // This wrapper keeps the inner exception, whereas the raw-source path below only appends its
      // text to an EvaluationException message.
      throw new FormulaException(StringLookup.GetString(148731), ex);
    }
    return result;
  }

  private static FormulaResult Compute(RawSource source)
  {
    try
    {
      return (FormulaResult) new FormulaBase(FormulaParser.uwc(source)).muk();
    }
    catch (Exception ex)
    {
      throw new EvaluationException(StringLookup.GetString(148772) + (object) ex);
    }
  }
}
