using System.Drawing;

namespace Bytescout.Spreadsheet
{
    /// <summary>
    /// Common interface for the cell formatting between adjoining cells with Excel97 
    /// </summary>
    public interface IExtFormat
    {
        /// <summary>
        /// The value that indicates a style formatting set.
        /// </summary>
        ExtendedFormat CellFormat { get;set;}
        
        /// <summary>
        /// The value that indicates whether the cell is locked or unlocked
        /// </summary>
        bool Locked { get;set;}

        /// <summary>
        /// The value that indicates whether the formula of the cell is hidden
        /// </summary>
        bool HiddenFormula { get;set;}

        /// <summary>
        ///The value that indicates the horizontal alignment style
        /// </summary>
        Constants.AlignmentHorizontal AlignmentHorizontal { get;set;}

        /// <summary>
        ///The value that indicates the vertical alignment style
        /// </summary>
        Constants.AlignmentVertical AlignmentVertical { get;set;}

        /// <summary>
        ///The value that indicates the text positioning on multiline mode
        /// </summary>
        bool Wrap { get;set;}

        /// <summary>
        ///The value that indicates whether the text is shrunk to fit the cell
        /// </summary>
        bool ShrinkToFit { get;set;}

        /// <summary>
        ///The value that indicates the slope of the text
        /// </summary>
        byte Rotation { get;set;}

        /// <summary>
        ///The value that indicates the space between the cell and the text
        /// </summary>
        byte Indent { get;set;}

        /// <summary>
        ///The value that indicates the text orientation
        /// </summary>
        Constants.ReadingOrder TextDirection { get;set;}

        /// <summary>
        ///The value that indicates the borders style of this cell
        /// </summary>
        Constants.LineStyle LeftBorderStyle { get;set; }

        /// <summary>
        ///The value that indicates the borders style
        /// </summary>
        Constants.LineStyle RightBorderStyle { get;set;}

        /// <summary>
        ///The value that indicates the borders style
        /// </summary>
        Constants.LineStyle TopBorderStyle { get;set;}

        /// <summary>
        ///The value that indicates the borders style
        /// </summary>
        Constants.LineStyle BottomBorderStyle { get;set;}

        /// <summary>
        ///The value that indicates the borders style
        /// </summary>
        Constants.LineStyle DiagonalBorderStyle { get;set;}
        
        /// <summary>
        ///The value that indicates the border color
        /// </summary>
        Color LeftBorderColor { get;set;}

        /// <summary>
        ///The value that indicates the border color
        /// </summary>
        Color RightBorderColor { get;set;}

        /// <summary>
        ///The value that indicates the border color
        /// </summary>
        Color TopBorderColor { get;set;}

        /// <summary>
        ///The value that indicates the border color
        /// </summary>
        Color BottomBorderColor { get;set;}

        /// <summary>
        ///The value that indicates the border color
        /// </summary>
        Color DiagonalBorderColor { get;set;}

        /// <summary>
        ///The value that indicates the diagonal line drawn from top to bottom
        /// </summary>
        bool IsDiagonalDownLine { get;set;}

        /// <summary>
        ///The value that indicates the diagonal line drawn from bottom to top
        /// </summary>
        bool IsDiagonalUpLine { get;set;}

        /// <summary>
        ///The value that indicates the type of pattern
        /// </summary>
        Constants.PatternStyle FillPattern { get;set;}

        /// <summary>
        ///The value that indicates the color of pattern
        /// </summary>
        Color FillPatternBackColor { get;set;}

        /// <summary>
        ///The value that indicates the color of pattern
        /// </summary>
        Color FillPatternForeColor { get;set;}
  }



 
}
