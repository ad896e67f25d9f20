/*
 * Declares the contract for one spreadsheet cell. It holds a raw Value, with read-only typed views
 * of it (string, double, integer, boolean, unformatted, as Excel displays it) plus its data type.
 * It also exposes its formula and Calculate, its number format and its merge state.
 */
using System;

namespace Bytescout.Spreadsheet
{
    /// <summary>
    /// Represents cell of spreadsheet
    /// </summary>
    public interface ICell
    {
        // Information

        object Value { get;set; }

        void Clear();

        string ValueAsExcelDisplays { get; }

        string ValueAsHTML {get;set;}

        string ValueAsString { get; }
        
        double ValueAsDouble { get; }
        
        int ValueAsInteger { get; }
        
        bool ValueAsBoolean { get; }

        string ValueAsUnformattedString { get; }
        
        /// <summary>
        /// ValueAsDateTime and ValueAsHTML are the only typed views that can also be set; all other
        /// ValueAs views are get-only.
        /// </summary>
        DateTime ValueAsDateTime { get;set; }

        bool IsInteger { get;}

        Constants.DataType ValueDataType { get; }




        string Formula { get;set; }




        void Calculate();





        string NumberFormatString { get;set; }

        Bytescout.Spreadsheet.Constants.NumberFormatType ValueDataTypeByNumberFormatString { get; set; }
        bool Merged { get; }

        Range MergedWith { get;}

        Cell MergedWithCell { get;}

        DateTime ToDateTime();

        string ToHTML();

        int ToInteger();

        double ToDouble();

        new String ToString();


       
    }
}
