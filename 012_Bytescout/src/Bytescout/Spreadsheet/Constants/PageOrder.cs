/*
 * Print order of pages: down then over, or over then down.
 */
namespace Bytescout.Spreadsheet.Constants
{
	public enum PageOrder : byte
	{
    DownThenOver = 0, 
    OverThenDown = 1
	}
}
