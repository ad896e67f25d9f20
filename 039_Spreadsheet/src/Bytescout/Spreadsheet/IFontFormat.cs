using System.Drawing;

namespace Bytescout.Spreadsheet
{
    /// <summary>
    /// Common interface for the cell character formatting between adjoining cells with Excel97 
    /// </summary>
    public interface IFontFormat
    {
        /// <summary>
        /// The Font class of this Excel Cell
        /// </summary>
        Font Font { get;set;}

        /// <summary>
        /// Font color
        /// </summary>
        Color FontColor { get;set;}

        /// <summary>
        /// The value that indicates a superscript or subscript 
        /// </summary>
        Constants.FontEscapementType FontEscapement { get;set;}

        /// <summary>
        /// The value that indicates an underline
        /// </summary>
        Constants.FontUnderlineStyle FontUnderline { get;set;}
  }
}
