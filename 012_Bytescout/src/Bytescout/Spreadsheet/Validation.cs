using System; 
using System.Collections.Generic; 
using System.Collections; 
 
namespace Bytescout.Spreadsheet 
{ 
 public partial class Validation 
 { 
  /// <summary>
  /// These are the two cellKind values that the numeric checks accept as a number; any other kind
  /// fails the check.
  /// </summary>
  const ushort NumberRecordType = 515; 
  const ushort RkRecordType = 638; 
  bool ignoreBlank; 
  bool showError; 
  bool showInput; 
  bool inCellDropdown; 
  string errorMessage; 
  string errorTitle; 
  byte[] compiledFormula1; 
  byte[] compiledFormula2; 
  string inputMessage; 
  string inputTitle; 
  Constants.XlDVType type; 
  /// <summary>
  /// The constructor assigns both of these fields, so these initial values are always replaced.
  /// </summary>
  Constants.XlDVAlertStyle alertStyle = Constants.XlDVAlertStyle.Warning; 
  Constants.XlFormatConditionOperator conditionOperator = Constants.XlFormatConditionOperator.Between; 
  Constants.XlIMEMode imeMode; 
  /// <summary>
  /// Equality compares this field by reference only, so two rules with equal but separate range
  /// lists are unequal.
  /// </summary>
  CellRangeList state; 
  Workbook ownerWorkbook; 
  Structures.CellsRange range; 
  Worksheet sheet; 
  internal Validation(Constants.XlDVType type, Constants.XlDVAlertStyle alertStyle, Constants.XlFormatConditionOperator conditionOperator) 
  { 
   this.type = type; 
   this.alertStyle = alertStyle; 
   this.conditionOperator = conditionOperator; 
  } 
  static int HashOf(object value) 
  { 
   return value == null ? 0 : value.GetHashCode(); 
  } 
  /// <summary>
  /// Strings and arrays are XORed, and the four flags are packed into bits 0 to 3. For example,
  /// IgnoreBlank and ShowInput give 1|4 = 5. Type, AlertStyle, Operator and IMEMode are shifted by
  /// 4, 8, 12 and 16 bits and added. Arrays use the default array hash, which matches the reference
  /// comparison in ==.
  /// </summary>
  public override int GetHashCode() 
  { 
   int hash = HashOf(errorMessage) ^ HashOf(errorTitle) ^ HashOf(inputMessage) ^ HashOf(inputTitle) ^ HashOf(compiledFormula1) ^ HashOf(compiledFormula2); 
   int flags = (ignoreBlank ? 1 : 0) | (showError ? 2 : 0) | (showInput ? 4 : 0) | (inCellDropdown ? 8 : 0); 
   hash = hash * 37 + (((int)imeMode << 16) + ((int)conditionOperator << 12) + ((int)alertStyle << 8) + ((int)type << 4) + flags); 
   return hash * 37 + HashOf(state); 
  } 
  /// <summary>
  /// A reference match, including both sides null, returns true. Exactly one null side returns
  /// false. Otherwise every field has to match.
  /// </summary>
  public static bool operator ==(Validation left, Validation right) 
  { 
   bool same = Object.ReferenceEquals(left, right); 
   if (same) 
   { 
    return true; 
   } 
   bool leftIsNull = Object.ReferenceEquals(left, null); 
   bool rightIsNull = Object.ReferenceEquals(right, null); 
   if (leftIsNull || rightIsNull) 
   { 
    return false; 
   } 
   if (left.ignoreBlank != right.ignoreBlank) 
   { 
    return false; 
   } 
   if (left.showError != right.showError) 
   { 
    return false; 
   } 
   if (left.showInput != right.showInput) 
   { 
    return false; 
   } 
   // The string fields compare by value, but the byte[] formulas compare by reference. Two
   // separately compiled copies of the same formula are therefore unequal.
   if (left.inCellDropdown != right.inCellDropdown || left.errorMessage != right.errorMessage || left.compiledFormula1 != right.compiledFormula1 || left.compiledFormula2 != right.compiledFormula2 || left.errorTitle != right.errorTitle || left.inputMessage != right.inputMessage || left.inputTitle != right.inputTitle || left.type != right.type || left.alertStyle != right.alertStyle || left.conditionOperator != right.conditionOperator || left.imeMode != right.imeMode || !Object.ReferenceEquals(left.state, right.state)) 
   { 
    return false; 
   } 
   return true; 
  } 
  public static bool operator !=(Validation left, Validation right) 
  { 
   return !(left == right); 
  } 
  /// <summary>
  /// A null object or one of another type returns false before reaching ==.
  /// </summary>
  public override bool Equals(object obj) 
  { 
   Validation other = obj as Validation; 
   if (Object.ReferenceEquals(other, null)) 
   { 
    return false; 
   } 
   return this == other; 
  } 
  public Constants.XlFormatConditionOperator Operator 
  { 
    get 
    { 
     return conditionOperator; 
    } 
  } 
  public Constants.XlDVAlertStyle AlertStyle 
  { 
    get 
    { 
     return alertStyle; 
    } 
  } 
  internal Workbook OwnerWorkbook 
  { 
    get 
    { 
     return ownerWorkbook; 
    } 
    set 
    { 
     ownerWorkbook = value; 
    } 
  } 
  public Constants.XlIMEMode IMEMode 
  { 
    get 
    { 
     return imeMode; 
    } 
    set 
    { 
     imeMode = value; 
    } 
  } 
  public bool IgnoreBlank 
  { 
    get 
    { 
     return ignoreBlank; 
    } 
    set 
    { 
     ignoreBlank = value; 
    } 
  } 
  public bool InCellDropdown 
  { 
    get 
    { 
     return inCellDropdown; 
    } 
    set 
    { 
     inCellDropdown = value; 
    } 
  } 
  internal byte[] CompiledFormula1 
  { 
    get 
    { 
     return compiledFormula1; 
    } 
    set 
    { 
     compiledFormula1 = value; 
    } 
  } 
  /// <summary>
  /// The formula is compiled with whatever OwnerWorkbook holds at the time of this call.
  /// </summary>
  internal void CompileFormula1(string formula) 
  { 
   compiledFormula1 = FormulaCompiler.CompileFormulaInvariant(formula, ownerWorkbook); 
  } 
  public string Formula1 
  { 
    get 
    { 
     return FormulaCompiler.DecompileSheetFormula(CompiledFormula1, sheet); 
    } 
  } 
  internal byte[] CompiledFormula2 
  { 
    get 
    { 
     return compiledFormula2; 
    } 
    set 
    { 
     compiledFormula2 = value; 
    } 
  } 
  /// <summary>
  /// This works like CompileFormula1 but stores into the second formula slot.
  /// </summary>
  internal void CompileFormula2(string formula) 
  { 
   compiledFormula2 = FormulaCompiler.CompileFormulaInvariant(formula, ownerWorkbook); 
  } 
  public string Formula2 
  { 
    get 
    { 
     return FormulaCompiler.DecompileSheetFormula(CompiledFormula2, sheet); 
    } 
  } 
  public bool ShowError 
  { 
    get 
    { 
     return showError; 
    } 
    set 
    { 
     showError = value; 
    } 
  } 
  public bool ShowInput 
  { 
    get 
    { 
     return showInput; 
    } 
    set 
    { 
     showInput = value; 
    } 
  } 
  public string ErrorMessage 
  { 
    get 
    { 
     return errorMessage; 
    } 
    set 
    { 
     errorMessage = value; 
    } 
  } 
  public string ErrorTitle 
  { 
    get 
    { 
     return errorTitle; 
    } 
    set 
    { 
     errorTitle = value; 
    } 
  } 
  public string InputMessage 
  { 
    get 
    { 
     return inputMessage; 
    } 
    set 
    { 
     inputMessage = value; 
    } 
  } 
  public string InputTitle 
  { 
    get 
    { 
     return inputTitle; 
    } 
    set 
    { 
     inputTitle = value; 
    } 
  } 
  public Constants.XlDVType Type 
  { 
    get 
    { 
     return type; 
    } 
  } 
  internal CellRangeList State 
  { 
    get 
    { 
     return state; 
    } 
    set 
    { 
     state = value; 
    } 
  } 
  internal Structures.CellsRange Range 
  { 
    get 
    { 
     return range; 
    } 
    set 
    { 
     range = value; 
    } 
  } 
  internal Worksheet Sheet 
  { 
    get 
    { 
     return sheet; 
    } 
    set 
    { 
     sheet = value; 
    } 
  } 
  /// <summary>
  /// Date, Decimal and Time all require every cell to be numeric before the operator test.
  /// WholeNumber also rejects any fractional value. InputOnly and any unlisted type always pass.
  /// </summary>
  public bool Value 
  { 
    get 
    { 
     switch (this.Type) 
     { 
      case Constants.XlDVType.Custom: 
       return this.CheckCustomFormula(); 
      case Constants.XlDVType.Date: 
       if (!AllCellsNumeric(this.range, sheet)) 
       { 
        return false; 
       } 
       return this.CheckNumericRule(); 
      case Constants.XlDVType.Decimal: 
       if (!AllCellsNumeric(this.range, sheet)) 
       { 
        return false; 
       } 
       return this.CheckNumericRule(); 
      case Constants.XlDVType.List: 
       return this.ListContainsValue(); 
      case Constants.XlDVType.TextLength: 
       return this.CheckTextLengthRule(); 
      case Constants.XlDVType.Time: 
       if (!AllCellsNumeric(this.range, sheet)) 
       { 
        return false; 
       } 
       return this.CheckNumericRule(); 
      case Constants.XlDVType.WholeNumber: 
       if (!AllCellsWholeNumbers(this.range, sheet)) 
       { 
        return false; 
       } 
       return this.CheckNumericRule(); 
      case Constants.XlDVType.InputOnly: 
      default: 
       return true; 
     } 
    } 
  } 
  /// <summary>
  /// The bounds are inclusive on both ends, and the loop stops at the first cell whose kind is not
  /// one of the two numeric kinds.
  /// </summary>
  internal bool AllCellsNumeric(Structures.CellsRange cells, Worksheet worksheet) 
  { 
   for (int row = cells.FirstRow; row <= cells.LastRow; row++) 
   { 
    for (int column = cells.FirstColumn; column <= cells.LastColumn; column++) 
    { 
     ushort recordType = (ushort)worksheet[row, column].cellKind; 
     if (recordType != NumberRecordType && recordType != RkRecordType) 
     { 
      return false; 
     } 
    } 
   } 
   return true; 
  } 
  /// <summary>
  /// This applies the same kind test as AllCellsNumeric and also fails on the first numeric value
  /// that has a fractional part.
  /// </summary>
  internal bool AllCellsWholeNumbers(Structures.CellsRange cells, Worksheet worksheet) 
  { 
   for (int row = cells.FirstRow; row <= cells.LastRow; row++) 
   { 
    for (int column = cells.FirstColumn; column <= cells.LastColumn; column++) 
    { 
     ushort recordType = (ushort)worksheet[row, column].cellKind; 
     if (recordType != NumberRecordType && recordType != RkRecordType) 
     { 
      return false; 
     } 
     if (CellConversionHelper.HasFractionalPart(worksheet[row, column].NumericValue)) 
     { 
      return false; 
     } 
    } 
   } 
   return true; 
  } 
  /// <summary>
  /// The first formula is evaluated at the range's top-left cell. If the result is an area
  /// reference, the value of every cell in that area becomes an allowed entry.
  /// </summary>
  internal bool ListContainsValue() 
  { 
   object token = FormulaCompiler.EvaluateTokens(this.compiledFormula1, this.sheet[this.range.FirstRow, this.range.FirstColumn]); 
   ArrayList allowedValues = new ArrayList(); 
   // The token's runtime type name is compared with a decoded name. Only on a match is the token
   // cast to Area3DPtg. Otherwise allowedValues stays empty.
   bool isArea = token.GetType().Name == StringDecoder.Decode(XorHelper.XorString("", 61771), 63270); 
   if (isArea) 
   { 
    Area3DPtg area = (Area3DPtg)token; 
    for (int row = (int)area.FirstRow; row <= area.LastRow; row++) 
    { 
     for (int column = (int)area.FirstColumn; column <= area.LastColumn; column++) 
     { 
      allowedValues.Add(this.sheet[row, column].Value); 
     } 
    } 
   } 
   // Each cell in the range must equal some allowed value under CompareObjects. With an empty
   // list, the first cell fails and the method returns false.
   for (int row = this.range.FirstRow; row <= this.range.LastRow; row++) 
   { 
    for (int column = this.range.FirstColumn; column <= this.range.LastColumn; column++) 
    { 
     bool found = false; 
     object value = this.sheet[row, column].Value; 
     for (int index = 0; index < allowedValues.Count; index++) 
     { 
      if (CellConversionHelper.CompareObjects(value, allowedValues[index]) == 0) 
      { 
       found = true; 
       break; 
      } 
     } 
     if (!found) 
     { 
      return false; 
     } 
    } 
   } 
   return true; 
  } 
  /// <summary>
  /// Both bounds are taken from formulas evaluated once at the top-left cell and then applied
  /// unchanged to every cell's NumericValue.
  /// </summary>
  internal bool CheckNumericRule() 
  { 
   double first = System.Convert.ToDouble(FormulaCompiler.EvaluateFormula(compiledFormula1, sheet[range.FirstRow, range.FirstColumn])); 
   double second = double.NaN; 
   // Only the two range operators use a second bound. For every other operator, second stays NaN
   // and CompareValues never reads it.
   if (this.conditionOperator == Constants.XlFormatConditionOperator.Between || this.conditionOperator == Constants.XlFormatConditionOperator.NotBetween) 
   { 
    second = System.Convert.ToDouble(FormulaCompiler.EvaluateFormula(compiledFormula2, sheet[range.FirstRow, range.FirstColumn])); 
   } 
   for (int row = range.FirstRow; row <= range.LastRow; row++) 
   { 
    for (int column = range.FirstColumn; column <= range.LastColumn; column++) 
    { 
     double value = sheet[row, column].NumericValue; 
     if (!CompareValues(value, first, second, this.conditionOperator)) 
     { 
      return false; 
     } 
    } 
   } 
   return true; 
  } 
  /// <summary>
  /// This follows the same bound logic as CheckNumericRule, but it tests the length of each cell's
  /// text form instead of its number.
  /// </summary>
  internal bool CheckTextLengthRule() 
  { 
   double first = System.Convert.ToDouble(FormulaCompiler.EvaluateFormula(compiledFormula1, sheet[range.FirstRow, range.FirstColumn])); 
   double second = double.NaN; 
   if (this.conditionOperator == Constants.XlFormatConditionOperator.Between || this.conditionOperator == Constants.XlFormatConditionOperator.NotBetween) 
   { 
    second = System.Convert.ToDouble(FormulaCompiler.EvaluateFormula(compiledFormula2, sheet[range.FirstRow, range.FirstColumn])); 
   } 
   for (int row = range.FirstRow; row <= range.LastRow; row++) 
   { 
    for (int column = range.FirstColumn; column <= range.LastColumn; column++) 
    { 
     int length = sheet[row, column].ValueAsString.Length; 
     if (!CompareValues(length, first, second, this.conditionOperator)) 
     { 
      return false; 
     } 
    } 
   } 
   return true; 
  } 
  /// <summary>
  /// Between and NotBetween are inclusive at both ends. For example, with first 1 and second 10, a
  /// value of 10 passes Between and fails NotBetween, and a value of 11 fails Between and passes
  /// NotBetween.
  /// </summary>
  internal bool CompareValues(double value, double first, double second, Constants.XlFormatConditionOperator conditionOperator) 
  { 
   switch (conditionOperator) 
   { 
    case Constants.XlFormatConditionOperator.Between: 
     return !(value < first || value > second); 
    case Constants.XlFormatConditionOperator.Equal: 
     return value == first; 
    case Constants.XlFormatConditionOperator.Greater: 
     return !(value <= first); 
    case Constants.XlFormatConditionOperator.GreaterEqual: 
     return !(value < first); 
    case Constants.XlFormatConditionOperator.Less: 
     return !(value >= first); 
    case Constants.XlFormatConditionOperator.LessEqual: 
     return !(value > first); 
    case Constants.XlFormatConditionOperator.NotBetween: 
     return !(value >= first && value <= second); 
    case Constants.XlFormatConditionOperator.NotEqual: 
     return value != first; 
    // An operator that is not listed here accepts every value.
    default: 
     return true; 
   } 
  } 
 } 
} 
