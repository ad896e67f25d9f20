namespace Bytescout.Spreadsheet
{
 public partial class Validation
 {
  /// <summary>
  /// Custom rule: the formula, evaluated for each cell of the range, must give TRUE or a
  /// non-zero number.
  /// </summary>
  internal bool CheckCustomFormula()
  {
   for (int row = range.FirstRow; row <= range.LastRow; row++)
   {
    for (int column = range.FirstColumn; column <= range.LastColumn; column++)
    {
     object result = FormulaCompiler.EvaluateFormula(compiledFormula1, sheet[row, column]);
     if (result is bool)
     {
      if (!(bool)result)
       return false;
     }
     else if (CellConversionHelper.IsNumeric(result))
     {
      if (System.Convert.ToDouble(result) == 0)
       return false;
     }
     else
     {
      return false;
     }
    }
   }
   return true;
  }
 }
}
