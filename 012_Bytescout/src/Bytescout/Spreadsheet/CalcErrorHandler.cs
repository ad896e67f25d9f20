/*
 * Handler signature receiving the cell concerned and ExceptionEventArgs describing a calculation
 * error.
 */
namespace Bytescout.Spreadsheet
{
	public delegate void CalcErrorHandler(Cell sender, ExceptionEventArgs error);
}
