using Bytescout.Spreadsheet.Constants;
using Bytescout.Spreadsheet;

using System.Drawing;

namespace Bytescout.Spreadsheet.COM
{
	/// <summary>
	/// Describes interface to communicate between COM and .NET.
	/// </summary>
	public interface IExtFormat
	{
		/// <summary>
		/// Gets or sets the extended format of the cell.
		/// </summary>
		ExtendedFormat CellFormat { get; set; }

		/// <summary>
		/// Gets or sets the cell to locked or unlocked.
		/// </summary>
		bool Locked { get; set; }

		/// <summary>
		/// Gets or sets whether the formula of the cell is hidden.
		/// </summary>
		bool HiddenFormula { get; set; }

		/// <summary>
		/// Gets or sets horizontal alignment of the cell
		/// </summary>
		AlignmentHorizontal AlignmentHorizontal { get; set; }

		/// <summary>
		/// Gets or sets vertical alignment of the cell.
		/// </summary>
		AlignmentVertical AlignmentVertical { get; set; }

		/// <summary>
		/// Gets or sets whether the cell's value should be wrapped.
		/// </summary>
		bool Wrap { get; set; }

		/// <summary>
		/// Gets or sets whether the content of the cell should be shrinked to the size of the cell or not.
		/// </summary>
		bool ShrinkToFit { get; set; }

		/// <summary>
		/// Gets or sets rotation of the text in the cell in degrees.
		/// </summary>
		byte Rotation { get; set; }

		/// <summary>
		/// Gets or sets indent value in characters.
		/// </summary>
		byte Indent { get; set; }

		/// <summary>
		/// Gets or sets Cell's text direction.
		/// </summary>
		ReadingOrder TextDirection { get; set; }

		/// <summary>
		/// Gets or sets Left border style.
		/// </summary>
		LineStyle LeftBorderStyle { get; set; }

		/// <summary>
		/// Gets or sets Right border style.
		/// </summary>
		LineStyle RightBorderStyle { get; set; }

		/// <summary>
		/// Gets or sets Top border style.
		/// </summary>
		LineStyle TopBorderStyle { get; set; }

		/// <summary>
		/// Gets or sets Bottom border style.
		/// </summary>
		LineStyle BottomBorderStyle { get; set; }

		/// <summary>
		/// Gets or sets Diagonal border style.
		/// </summary>
		LineStyle DiagonalBorderStyle { get; set; }

		/// <summary>
		/// Gets or sets Left border color.
		/// </summary>
		Color LeftBorderColor { get; set; }

		/// <summary>
		/// Gets or sets Right border color.
		/// </summary>
		Color RightBorderColor { get; set; }

		/// <summary>
		/// Gets or sets Top border color.
		/// </summary>
		Color TopBorderColor { get; set; }

		/// <summary>
		/// Gets or sets Bottom border color.
		/// </summary>
		Color BottomBorderColor { get; set; }

		/// <summary>
		/// Gets or sets Diagonal border color.
		/// </summary>
		Color DiagonalBorderColor { get; set; }

		/// <summary>
		/// Gets or sets whether diagonal border should be from upper-left to lower-right or not.
		/// </summary>
		bool IsDiagonalDownLine { get; set; }

		/// <summary>
		/// Gets or sets whether diagonal border should be from lower-left to upper-right or not.
		/// </summary>
		bool IsDiagonalUpLine { get; set; }

		/// <summary>
		/// Gets or sets the cell interior fill pattern.
		/// </summary>
		PatternStyle FillPattern { get; set; }

		/// <summary>
		/// Specifies the color of the background in cell shading.
		/// </summary>
		Color FillPatternBackColor { get; set; }

		/// <summary>
		/// Specifies the color of the foreground in cell shading.
		/// </summary>
		Color FillPatternForeColor { get; set; }
	}
}
