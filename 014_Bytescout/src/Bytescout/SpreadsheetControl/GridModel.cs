/*
 * Keeps the pixel geometry of each worksheet in the assigned workbook: the width of each column,
 * the height of each row, and the running offset where each one starts. Setting Workbook rebuilds
 * all four jagged arrays and then raises Changed, so listeners that cache layout can refresh. The
 * properties return the arrays by reference, so a caller that edits them changes the model
 * directly. GetCellBounds reads these tables to turn a cell, or the merged range it belongs to,
 * into a rectangle.
 */
#region Using Directives
using System;
using System.Drawing;
using Bytescout.Spreadsheet;
#endregion

namespace Bytescout.SpreadsheetControl
{
	internal class GridModel : IDisposable
	{
		public event EventHandler Changed;

		/// <summary>
		/// Gets and sets owner spreadsheet
		/// </summary>
		public Bytescout.Spreadsheet.Spreadsheet Workbook
		{
			get 
			{
				return _owner;
			}
			set
			{
				_owner = value;
				// Recalc has to run before RaiseChanged so that handlers see arrays sized for the
				// new workbook.
				Recalc();

				RaiseChanged( EventArgs.Empty );
			}
		}

		/// <summary>
		/// Column offsets
		/// </summary>
		public int [][] ColumnOffsets
		{
			// Returns _ColWidth, which holds cumulative left offsets rather than widths. The
			// widths are in ColumnWidths.
			get {return _ColWidth;}
			set {_ColWidth = value;}
		}

		/// <summary>
		/// Row offsets
		/// </summary>
		public int [][] RowOffsets
		{
			get {return _RowCoords;}
			set {_RowCoords = value;}
		}

		/// <summary>
		/// Column widths
		/// </summary>
		public int [][] ColumnWidths
		{
			// Returns _ColMinWidth, which holds the width of each column.
			get {return _ColMinWidth;}
			set {_ColMinWidth = value;}
		}

		/// <summary>
		/// Row heights
		/// </summary>
		public int [][] RowHeights
		{
			get {return _RowHeight;}
			set {_RowHeight = value;}
		}


		/// <summary>
		/// Sheet count
		/// </summary>
		public int SheetCount
		{
			get
			{
				// With no workbook this reports one sheet, which matches the single empty array
				// per table that the constructor and Recalc create.
				return Workbook == null ? 1 : Workbook.Worksheets.Count;
			}
		}

		public GridModel()
		{
			_RowCoords = new int[][] { new int[0] };
			_ColWidth = new int[][] { new int[0] };
			_ColMinWidth = new int[][] { new int[0] };
			_RowHeight = new int[][] { new int[0] };
		}

		public void Dispose()
		{
			// The model owns the workbook and disposes it along with itself.
			if( Workbook != null )
				Workbook.Dispose();
		}

		protected void RaiseChanged( EventArgs ea )
		{
			if( Changed != null )
				Changed( this, ea );
		}
		
		/// <summary>
		/// Perform general calculations
		/// </summary>
		private void Recalc()
		{
			if( null == Workbook )
			{
				_RowCoords = new int[][]{ new int [0] };
				_ColWidth = new int[][]{ new int [0] };
				_ColMinWidth = new int[][]{ new int [0] };
				_RowHeight = new int[][]{ new int [0] };
			}
			else
			{
				int sheetCount = Workbook.Worksheets.Count;
				_RowCoords = new int[ sheetCount ][];
				_ColWidth = new int[ sheetCount ][];
				_ColMinWidth = new int[ sheetCount ][];
				_RowHeight = new int[ sheetCount ][];
				for( int sheet = 0; sheet < sheetCount; ++sheet )
				{
					Worksheet worksheet = Workbook.Worksheets[ sheet ];
					// Sized two past the last non-empty index, so a sheet whose last used column
					// is 2 gets 4 entries, indexes 0 to 3.
					int cols = worksheet.NotEmptyColumnMax + 2;
					int rows = worksheet.NotEmptyRowMax + 2;

					// column
					_ColWidth[ sheet ] = new int[ cols ];
					_ColMinWidth[ sheet ] = new int[ cols ];
					for( int col = 0; col < cols; ++col )
					{
						_ColMinWidth[ sheet ][ col ] = (int)worksheet.Columns[ col ].Width;
						// Each offset is the sum of the widths before it. For example, widths 10,
						// 20, 30, 40 give offsets 0, 10, 30, 60.
						_ColWidth[ sheet ][ col ] = col == 0 ? 0 : _ColWidth[ sheet ][ col - 1 ] + _ColMinWidth[ sheet ][ col - 1 ];
					}

					// row
					_RowCoords[ sheet ] = new int[ rows ];
					_RowHeight[ sheet ] = new int[ rows ];
					for( int row = 0; row < rows; ++row )
					{
						_RowHeight[ sheet ][ row ] = (int)worksheet.Rows[ row ].Height;
						// Row offsets are built the same way from the row heights.
						_RowCoords[ sheet ][ row ] = row == 0 ? 0 : _RowCoords[ sheet ][ row - 1 ] + _RowHeight[ sheet ][ row - 1 ];
					}
				}
			}
		}

		/// <summary>
		/// Gets number of rows in worksheet
		/// </summary>
		public int GetRowCount( int worksheet )
		{
			// The result is 0 when no workbook is set, because of the empty placeholder array.
			return _RowHeight[ worksheet ].Length;
		}
		/// <summary>
		/// Gets number of columns in worksheet
		/// </summary>
		public int GetColumnCount( int worksheet )
		{
			return _ColMinWidth[ worksheet ].Length;
		}

		/// <summary>
		/// Gets bounds of the cell, taking merged cells into account if requested
		/// </summary>
		public Rectangle GetCellBounds( int sheetIndex, int row, int col, bool mergedCells )
		{
			if( mergedCells )
			{
				// For a merged cell, the rectangle spans from the left column's offset to the
				// right column's offset plus that column's width. With left 1 and right 2, offsets
				// 10 and 30, and widths 20 and 30, this gives x 10 and width 30 - 10 + 30 = 50.
				Range range = Workbook.Worksheets[ sheetIndex ].Cell( row, col ).MergedWith;
				if( range != null )
				{
					return new Rectangle(
						ColumnOffsets[sheetIndex][range.LeftColumnIndex], RowOffsets[sheetIndex][range.TopRowIndex],
						ColumnOffsets[sheetIndex][range.RightColumnIndex] - ColumnOffsets[sheetIndex][range.LeftColumnIndex]+ ColumnWidths[sheetIndex][range.RightColumnIndex],
						RowOffsets[sheetIndex][range.BottomRowIndex] - RowOffsets[sheetIndex][range.TopRowIndex] + RowHeights[sheetIndex][ range.BottomRowIndex ] );
				}
			}

			return new Rectangle( ColumnOffsets[sheetIndex][col], RowOffsets[sheetIndex][row], ColumnWidths[sheetIndex][col], RowHeights[sheetIndex][row] );
		}

		// locals
		private Bytescout.Spreadsheet.Spreadsheet _owner = null;
		private int[][] _RowHeight;
		private int[][] _ColWidth;
		private int[][] _ColMinWidth;
		private int[][] _RowCoords;
	}
}
