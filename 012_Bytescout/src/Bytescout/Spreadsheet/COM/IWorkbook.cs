/*
 * Exposes workbook-wide state: the worksheet collection, default font, locales, range selection
 * method, defined names, document properties and color palette. It also has an AutoCalculation
 * switch, a Calculate method, and a flag for updating external links while saving.
 */
using System.Globalization;
using Bytescout.Spreadsheet.Generic;
using System.Drawing;
using Bytescout.MSCompoundFile;
using Bytescout.Spreadsheet;

namespace Bytescout.Spreadsheet.COM
{
  public interface IWorkbook
  {
    Bytescout.Spreadsheet.Worksheets Worksheets { get; }

    Bytescout.Spreadsheet.SpreadsheetFont DefaultFont { get; set; }
    
    System.Globalization.CultureInfo Locale { get; set; }
    
    System.Globalization.CultureInfo AddInFunctionsNamesLocale { get; set; }

    CellsSelectionMethod RangeSelectionMethod { get; set;}

    // update links to link sources while saving
    bool ExternalReferenceUpdate { get; set; }

    bool AutoCalculation { get; set; }

    Color[] Colors{ get;}

    void Calculate();

    DocumentSummaryInformation DocumentProperties
    {
      get;
      set;
    }

    DefinedNameList Names
    {
      get;
    }
  }
}
