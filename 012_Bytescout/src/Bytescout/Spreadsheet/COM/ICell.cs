/*
 * Declares the cell members of the COM-facing namespace: reading and writing a value in several
 * typed and formatted views, formulas and recalculation, number format, address and merge
 * information. ToString is redeclared so it is listed on the interface itself, and the Cell and
 * Range types it returns come from the main spreadsheet namespace.
 */
using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.BaseClasses;
using Bytescout.Spreadsheet.Constants;
using System;

namespace Bytescout.Spreadsheet.COM
{
	public interface ICell
	{
		object Value { get; set; }

		void Clear();

		string ValueAsExcelDisplays { get; }

		string ValueAsHTML { get; set; }

		string ValueAsString { get; }

		double ValueAsDouble { get; }

		int ValueAsInteger { get; }

		bool ValueAsBoolean { get; }

		string ValueAsUnformattedString { get; }

		DateTime ValueAsDateTime { get; set; }

		bool IsInteger { get; }

		DataType ValueDataType { get; }

		bool ContainsArrayFormula { get; }

		string Formula { get; set; }

		void Calculate();

		string NumberFormatString { get; set; }

		NumberFormatType ValueDataTypeByNumberFormatString { get; set; }

		CellAddress GetAddress();

		bool Merged { get; }

		Range MergedWith { get; }

		Cell MergedWithCell { get; }

		DateTime ToDateTime();

		string ToHTML();

		int ToInteger();

		double ToDouble();

		string ToString();
	}
}
