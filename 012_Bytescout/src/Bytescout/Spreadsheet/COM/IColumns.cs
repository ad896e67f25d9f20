namespace Bytescout.Spreadsheet.COM
{
	/// <summary>
	/// Exposes the columns of a worksheet.
	/// </summary>
	public interface IColumns
	{
		/// <summary>
		/// Gets the column at the given index.
		/// </summary>
		Column this[int Index] { get; }

		/// <summary>
		/// Inserts the given number of columns at the given index.
		/// </summary>
		void Insert(int Index, int ColumnCount);

		/// <summary>
		/// Inserts one column at the given index.
		/// </summary>
		void Insert(int Index);

		/// <summary>
		/// Removes a contiguous range of columns.
		/// </summary>
		/// <param name="First">The first column to delete.</param>
		/// <param name="Last">The last column to delete.</param>
		void Delete(int First, int Last);

		/// <summary>
		/// Removes the column at the given index.
		/// </summary>
		/// <param name="Index">The index of the column to delete.</param>
		void Delete(int Index);

		/// <summary>
		/// Copies a contiguous range of columns and pastes it at the given position.
		/// </summary>
		/// <param name="First">The first column to copy.</param>
		/// <param name="Last">The last column to copy.</param>
		/// <param name="Dest">The index of the destination column.</param>
		void CopyAndPaste(int First, int Last, int Dest);

		/// <summary>
		/// Gets the index of the first formatted column.
		/// </summary>
		int FirstFormatedColumn { get; }

		/// <summary>
		/// Gets the index of the last formatted column.
		/// </summary>
		int LastFormatedColumn { get; }
	}
}
