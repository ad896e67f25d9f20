/*
 * Column width, visibility, number format, auto-fit and emptiness checks, and indexed access to
 * its cells.
 */
using Bytescout.Spreadsheet;
namespace Bytescout.Spreadsheet.COM
{
	public interface IColumn
	{
		uint Width { get; set; }

		Cell this[int Index] { get; }

		void AutoFit();

		bool IsFormatted { get; }

		bool IsNotEmptyCells { get; }

		string NumberFormat { get; set; }
		
		bool Hidden { get; set; }
	}
}
