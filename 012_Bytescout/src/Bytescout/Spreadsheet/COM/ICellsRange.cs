/*
 * First and last row and column bounds, with Equals, GetHashCode and ToString redeclared on the
 * interface.
 */
namespace Bytescout.Spreadsheet.COM
{
	public interface ICellsRange
	{
		new bool Equals(object obj);

		int FirstColumn { get; set; }

		int FirstRow { get; set; }

		new int GetHashCode();

		int LastColumn { get; set; }

		int LastRow { get; set; }

		new string ToString();
	}
}
