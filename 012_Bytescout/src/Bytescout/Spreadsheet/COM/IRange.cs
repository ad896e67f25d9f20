/*
 * Declares the contract for a rectangular block of cells. Setters write a value, an HTML value, a
 * formula or a formatting attribute onto the block, and getters report the block's bounds as row
 * and column indexes. Most members have only a setter, so this interface cannot read back what was
 * written. The interface itself holds no state.
 */
using Bytescout.Spreadsheet.Generic;
using System.Drawing;

namespace Bytescout.Spreadsheet.COM
{
  public interface IRange
  {
    // InnerData_WriteAccess
    object Value
    {
      set;
    }

    string ValueAsHTML
    {
      set;
    }


    string Formula
    {
      set;
    }

    // end InnerData_WriteAccess

    // Range_ReadAccess
    int TopRowIndex { get;}


    int BottomRowIndex { get; }


    int LeftColumnIndex { get; }


    int RightColumnIndex { get; }


    /// <summary>
    /// CopyInto takes its destination as a row and column pair, and the overload below takes the
    /// same destination as an A1-style reference string.
    /// </summary>
    void CopyInto(int row, int col);


    void CopyInto(string A1Ref);


    bool IsNotEmptyCells { get; }


    // end Range_ReadAccess


    // Range_WriteAccess
    string NumberFormatString { set; }

    Constants.NumberFormatType ValueDataTypeByNumberFormatString { set; }

    /// <summary>
    /// Calculate takes no arguments and returns nothing, so any recomputed results must be read
    /// from the cells afterwards.
    /// </summary>
    void Calculate();
    
    // end Range_WriteAccess



    // CellFormat_Formatting

    System.Drawing.Font Font { set; }

    System.Drawing.Color FontColor { set; }

    Constants.FontEscapementType FontEscapement { set; }

    Constants.FontUnderlineStyle FontUnderline { set; }

    ExtendedFormat CellFormat { set; }

    bool Locked { set; }

    bool HiddenFormula { set; }

    Constants.AlignmentHorizontal AlignmentHorizontal { set; }

    Constants.AlignmentVertical AlignmentVertical { set; }

    bool Wrap { set; }

    bool ShrinkToFit { set; }

    byte Rotation { set; }

    byte Indent { set; }

    Constants.ReadingOrder TextDirection { set; }

    Constants.LineStyle LeftBorderStyle { set; }

    Constants.LineStyle RightBorderStyle { set; }

    Constants.LineStyle TopBorderStyle { set; }

    Constants.LineStyle BottomBorderStyle { set; }

    Constants.LineStyle DiagonalBorderStyle { set; }

    Color LeftBorderColor { set; }

    Color RightBorderColor { set; }

    Color TopBorderColor { set; }

    Color BottomBorderColor { set; }

    Color DiagonalBorderColor { set; }

    bool IsDiagonalDownLine { set; }

    bool IsDiagonalUpLine { set; }

    Constants.PatternStyle FillPattern { set; }

    Color FillPatternBackColor { set; }

    Color FillPatternForeColor { set; }
    // end CellFormat_Formatting
  }
}
