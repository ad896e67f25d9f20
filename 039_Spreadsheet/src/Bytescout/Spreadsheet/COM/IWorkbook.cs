/*
 * Declares the workbook-level contract: its sheets, default font, locales, calculation control,
 * color palette, document properties and defined names.
 */
using System.Drawing;
using Bytescout.Spreadsheet.BaseClasses;
using Bytescout.Spreadsheet.Structures;
using Bytescout.Spreadsheet.Charts;
using Bytescout.Spreadsheet.Constants;
using Bytescout.Spreadsheet.Formulas;
using Bytescout.Spreadsheet.Generic;
using Bytescout.Spreadsheet.Implementation.Biff;
using System.Globalization;
using System.Resources;
using InteropExtensions;

namespace Bytescout.Spreadsheet.COM
{
	public interface IWorkbook
	{
		Worksheets Worksheets { get; }
		SpreadsheetFont DefaultFont { get; set;}
		/// <summary>
		/// Locale and AddInFunctionsNamesLocale are separate CultureInfo settings, so the two can
		/// differ.
		/// </summary>
		CultureInfo Locale {get; set;}
		CultureInfo AddInFunctionsNamesLocale {get; set;}
		CellsSelectionMethod RangeSelectionMethod { get; set; }
		bool ExternalReferenceUpdate { get; set;}
		bool AutoCalculation {get; set;}
		/// <summary>
		/// Colors is get-only, so the array property itself cannot be replaced through this
		/// interface.
		/// </summary>
		System.Drawing.Color[] Colors {get;}
		void Calculate();
		MSCompoundFile.DocumentSummaryInformation DocumentProperties
		{
			get;
			set;
		}
		Bytescout.Spreadsheet.Generic.DefinedNameList Names { get; }
	}
}
