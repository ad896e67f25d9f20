/*
 * Declares a block of cells that can only be written to. Every property is set-only, so a value,
 * formula or format is assigned to the block and cannot be read back through this interface.
 * CopyInto and CopyInto2 are the only methods.
 */
using System.Drawing;

namespace Bytescout.Spreadsheet
{
    /// <summary>
    /// Represents blocked cell of spreadsheet
    /// </summary>
    public interface IRange
    {
        /// <summary>
        /// Value, ValueAsHTML and Formula match ICell members of the same names, which can also be
        /// read there.
        /// </summary>
        object Value { set;}

        string ValueAsHTML {set;}

        string Formula { set;}

        

        /// <summary>
        /// Copy this range into the same sized range with specified left-top position
        /// </summary>
        /// <param name="row"></param>
        /// <param name="col"></param>
        void CopyInto(int row, int col);

        /// <summary>
        /// Takes the target's left-top position as one A1-style reference string, where CopyInto
        /// takes a row and a column.
        /// </summary>
        void CopyInto2(string A1Ref);


        /// <summary>
        /// Number format members match ICell's, which can also be read there.
        /// </summary>
        string NumberFormatString { set;}

        Bytescout.Spreadsheet.Constants.NumberFormatType ValueDataTypeByNumberFormatString { set; }

        
        /// <summary>
        /// These four font members match IFontFormat, which can also be read there.
        /// </summary>
        Font Font { set;}

        Color FontColor { set;}

        Constants.FontEscapementType FontEscapement { set;}

        Constants.FontUnderlineStyle FontUnderline { set;}

        /// <summary>
        /// CellFormat through FillPatternForeColor repeat IExtFormat's members in the same order,
        /// but here they are set-only.
        /// </summary>
        ExtendedFormat CellFormat { set;}

        bool Locked { set;}

        bool HiddenFormula { set;}

        Constants.AlignmentHorizontal AlignmentHorizontal { set;}

        Constants.AlignmentVertical AlignmentVertical { set;}

        bool Wrap { set;}

        bool ShrinkToFit { set;}

        byte Rotation { set;}

        byte Indent { set;}

        Constants.ReadingOrder TextDirection { set;}

        Constants.LineStyle LeftBorderStyle { set; }

        Constants.LineStyle RightBorderStyle { set;}

        Constants.LineStyle TopBorderStyle { set;}

        Constants.LineStyle BottomBorderStyle { set;}

        Constants.LineStyle DiagonalBorderStyle { set;}

        Color LeftBorderColor { set;}

        Color RightBorderColor { set;}

        Color TopBorderColor { set;}

        Color BottomBorderColor { set;}

        Color DiagonalBorderColor { set;}

        bool IsDiagonalDownLine { set;}

        bool IsDiagonalUpLine { set;}

        Constants.PatternStyle FillPattern { set;}

        Color FillPatternBackColor { set;}

        Color FillPatternForeColor { set;}



















    }
}
