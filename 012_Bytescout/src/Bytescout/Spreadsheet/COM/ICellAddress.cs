/*
 * Row and column of a cell address, each with a relative flag, plus an emptiness test.
 */
namespace Bytescout.Spreadsheet.COM
{
	public interface ICellAddress
	{
		int Column { get; set; }

		bool ColumnRelative { get; set; }

		bool IsEmpty();

		int Row { get; set; }

		bool RowRelative { get; set; }
	}
}
