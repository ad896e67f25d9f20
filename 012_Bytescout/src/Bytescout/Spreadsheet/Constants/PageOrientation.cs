/*
 * Page orientation, where Landscape is 0 and Portrait is 1.
 */
namespace Bytescout.Spreadsheet.Constants
{
	public enum PageOrientation : byte
	{
    Landscape = 0,
    Portrait = 1
	}
}
