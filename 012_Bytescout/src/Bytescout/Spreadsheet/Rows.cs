using System;
#if !COM
using Microsoft.Win32;
using Bytescout.Spreadsheet.Constants;
using Bytescout.Spreadsheet.COM;
using Bytescout.Spreadsheet.BaseClasses;
#else
using Bytescout.Spreadsheet.COM;
using Bytescout.Spreadsheet.Constants;
using Bytescout.Spreadsheet.BaseClasses;
using Microsoft.Win32;
#endif


namespace Bytescout.Spreadsheet
{
	public class Rows : IRows 
	{
		#region Attributes
		private Worksheet parent;
		protected int min = -1;
		protected int max = -1;
		private bool IsFormattedRowsChanged = true;
		internal RowCollection rowStore = new RowCollection();
		#endregion

		internal Rows ( Worksheet parent  ) 
		{
			this.parent = parent;
		}

		
		#region Properties
		/// <summary>
		/// Indexer property..will have syntax Rows[row] which will return the row object represented by
		/// the index row
		/// </summary>
		public Row this[int Index]
		{
			get
			{
				if( Index >= rowStore.Count )
				{
					AppendRows( Index - rowStore.Count + 1 );
					IsFormattedRowsChanged = true;
					parent.usedRangeStale = true;
				}

				rowStore[ Index ].rowKey = (ushort)Index;

				return rowStore[ Index ];
			}
		}
		internal void SetRow(int index, Row row)
		{		  
			unchecked
			{
				if( index >= rowStore.Count )
				{
					AppendRows( index - rowStore.Count + 1 );
					IsFormattedRowsChanged = true;
					parent.usedRangeStale = true;
					rowStore[ index ] = row;
				}
				else
				{
					rowStore[ index ] = row;
				}

				for(int i = 0 ; i < rowStore[ index ].cells.Count ; ++ i)
				{
					rowStore[ index ].cells[ i ].RowIndex = index;
				}
			}

		}

		private void CheckProtectionForInsert()
		{
			if( parent.protectionFlag == 1 &&
				( (ushort)parent.protectionOptions & 64 ) != 64 ) 
				throw new SpreadsheetProtectionException( ErrorMessages.WorksheetProtected );
		}
		private void CheckProtectionForDelete()
		{			
			if( parent.protectionFlag == 1 &&
				( (ushort)parent.protectionOptions & 512 ) != 512 ) 
				throw new SpreadsheetProtectionException( ErrorMessages.WorksheetProtected );

		}

		internal void AppendRows(int count)
		{
			for(int i = 0 ; i < count ; i ++)
			{
				rowStore.Add( new Row( parent , rowStore.Count ) );
			}
		}

		#endregion 		
		#region Methods
				
		/// <summary>
		/// Inserts rows starting at Index
		/// </summary>
		/// <param name="Index">from which row to insert</param>
		/// <param name="RowCount">How many rows...</param>
		public void Insert(int Index , int RowCount )
		{
			CheckProtectionForInsert();			
			
			
			if( Index > rowStore.Count )
				AppendRows( Index - rowStore.Count );

			for(int i = 0 ; i < RowCount ; ++ i)
			{
				rowStore.Insert( Index , new Row( parent , Index + RowCount - 1 - i ) );
			}

			for(int i = 0 ; i < parent.mergeRegions.Count ; i ++)
			{
				CellRangeAddress range = parent.mergeRegions[ i ];
				if( Index > range.LastRow )
					continue;
				if( Index <= range.FirstRow )
				{
					range.FirstRow += RowCount;
					range.LastRow += RowCount;
				}
				else
				{
					range.LastRow += RowCount;
				}
				parent.mergeRegions[ i ] = range;
			}

			for(int i  = Index + RowCount ; i < rowStore.Count ;i++)
			{
				rowStore[ i ].RowIndex	 += RowCount;
				for(int j = 0 ; j < rowStore[ i ].cells.Count ; ++ j)
				{
					rowStore[ i ].cells[ j ].RowIndex += RowCount;
				}
			}

			IsFormattedRowsChanged = true;
			parent.usedRangeStale	= true;
		}
	
		
		/// <summary>
		/// Inserts one row at Index
		/// </summary>
		/// <param name="Index">At which row to insert a new row</param>		
		public void Insert( int Index )
		{
			Insert(Index , 1);
		}
		
		/// <summary>
		/// Deletes the selected rows
		/// </summary>
		/// <param name="First"> Row Index to start from</param>
		/// <param name="Last">To which row to delete...</param>
		public void Delete( int First , int Last )
		{
			CheckProtectionForDelete();
			
			unchecked
			{
				for(int i = Last ; i >= First ; --i )
				{
					if( i < rowStore.Count )
						rowStore.RemoveAt( i );
				}

				int deleted = Last - First + 1;
				for(int i = parent.mergeRegions.Count - 1 ; i >= 0 ; i -- )
				{
					CellRangeAddress range = parent.mergeRegions[ i ];
					if( First > range.LastRow )
						continue;
					if( Last < range.FirstRow )
					{
						range.FirstRow -= deleted;
						range.LastRow -= deleted;
						parent.mergeRegions[ i ] = range;
					}
					else if( First > range.FirstRow )
					{
						if( Last > range.LastRow )
							range.LastRow -= range.LastRow - First + 1;
						else
							range.LastRow -= deleted;
						parent.mergeRegions[ i ] = range;
					}
					else if( Last < range.LastRow )
					{
						range.FirstRow = First;
						range.LastRow -= deleted;
						parent.mergeRegions[ i ] = range;
					}
					else
					{
						parent.mergeRegions.RemoveAt( i );
					}
				}

				for(int i  = First ; i < rowStore.Count ; i ++)
				{
					rowStore[ i ].RowIndex	 -= Last - First + 1;

					for(int j = 0 ; j < rowStore[ i ].cells.Count ; ++ j)
					{
						rowStore[ i ].cells[ j ].RowIndex -= Last - First + 1;
					}
				}

			}
			IsFormattedRowsChanged = true;
			parent.usedRangeStale		= true;
		}	
		
		/// <summary>
		/// Deletes a row at Index
		/// </summary>
		/// <param name="Index">Index of the row to delete</param>
		public void Delete( int Index )
		{
			Delete( Index , Index );
		}												
		
		/// <summary>
		/// copies the cells in the selected rows and pastes them into the rows starting from Dest
		/// </summary>
		/// <param name="First">from Row</param>
		/// <param name="Last">till Row</param>
		/// <param name="Dest">the first row of the destination</param>
		public void CopyAndPaste( int First , int Last , int Dest )
		{
		
		
			unchecked
			{
				int diff = Dest - First;
				
				for(int R = ( Dest > First ? Last - First : 0 ) ; R >= 0 && R <= Last - First; R += ( Dest > First ? -1 : 1 ))
				{
											
					SetRow( Dest + R , rowStore[ First + R ].CloneForSheet(parent) );
							
					for (int C = rowStore[ Dest + R ].ColumnMin; C <= rowStore[ Dest + R ].ColumnMax; ++ C )
					{
						if( C <= -1 )
							continue;

						Cell cell = rowStore[ Dest + R ].cells[ C ];
						if( cell.formulaBytes == null || cell.formulaBytes.Length <= 0 )
							continue;

						byte[] tmp = cell.formulaBytes;
						cell.formulaBytes = FormulaCompiler.OffsetRefTokens( cell.formulaBytes , diff , 0 );
						cell.UpdateFormulaReferences( tmp , cell.formulaBytes );
					}
				}
			}
			IsFormattedRowsChanged = true;
			parent.usedRangeStale = true;
		}
		#endregion
		
		#region FormattedRows

		private void ConstructFormattedRows()
		{						
			min = -1;
			max = -1;
			
			unchecked
			{
				for( int row = 0 ; row < rowStore.Count ; ++ row )
				{
					if( rowStore[ row ].rowFont == parent.parentWorkbook.DefaultFont &&
						rowStore[ row ].rowFormat == parent.parentWorkbook.formats[0] &&
						rowStore[ row ].heightTwips == parent.defaultRowHeight &&
						rowStore[ row ].flags == 256 )
						continue;
					if( min > row || min == -1)
						min = row;
					if (max < row)
						max = row;
				}
			}
			IsFormattedRowsChanged = false;
		}


		/// <summary>
		/// retruns the first row that has some Attributes explicitly set
		/// ( different then the default for the worksheet)
		/// </summary>
		public int FirstFormatedRow
		{
			get
			{
				if(IsFormattedRowsChanged)ConstructFormattedRows();				
				return min;
			}
		}

		/// <summary>
		/// retruns the last row that has some Attributes explicitly set
		/// ( different then the default for the worksheet)
		/// </summary>
		public int LastFormatedRow
		{
			get
			{
				if(IsFormattedRowsChanged)ConstructFormattedRows();				
				return max;
			}
		}
		#endregion

		#region Internal methods
		internal Rows Clone(Worksheet destParent)
		{
			Rows newRows = new Rows(destParent);
			for(int i = 0; i < rowStore.Count; i ++)
			{
				newRows.rowStore.Add(rowStore[i].CloneForSheet(destParent));
			}
			return newRows; 
		}

		private static bool IsWholeRowRange(int firstCol, int lastCol)
		{
			if (firstCol == -1 && (lastCol == -1 || lastCol == 16384))
				return true;
			return firstCol == 16384 && lastCol == 16384;
		}

		internal void SortRange(int sortCol , SortOrder Direction , SortDataOption Cmp , bool withHeader, int firstRow, int firstCol,
			int lastRow, int lastCol)
		{
			if (IsWholeRowRange(firstCol, lastCol))
			{
				RowComparer swaper = new RowComparer(sortCol, Direction, Cmp, withHeader);
				rowStore.Sort(firstRow, lastRow - firstRow + 1, swaper);
				for (int i = firstRow; i <= lastRow; i++)
				{
					this[i].rowKey = (ushort)i;
					for (int j = 0; j < this[i].cells.Count; j++)
					{
						this[i][j].RowIndex = i;
					}
				}
				return;
			}

			CellCollection tmp = new CellCollection();				
			for(int i = firstRow ; i  <= lastRow ; ++i)
			{
				tmp.Add(this[i][sortCol]);
			}

			CellComparer comparer = new CellComparer( Direction , Cmp , withHeader );
			tmp.Sort( comparer );

			for(int j = 0 ; j < tmp.Count ; j ++)
			{
				int sourceRow = tmp[j].RowIndex;
				if( sourceRow != firstRow + j )
				{
					int i = firstRow;
					while (sourceRow != this[i][sortCol].RowIndex)
						i++;

					for(int k  = firstCol ; k <=  lastCol ; ++ k)
					{						
						Cell tmpCell = this[firstRow+j][k];
						this[firstRow+j].SetCell(k , this[i][k] );
						this[i].SetCell(k , tmpCell);						
					}		
				}
			}
            
			for(int row = firstRow ; row <= lastRow ; ++row)
			{		
				for (int col = firstCol; col <= lastCol; ++col)
				{
					this[row   ][col].RowIndex = row;
				}
			}

		}	

		internal void SortRangeByKeys(int firstKeyCol , SortOrder Direction0 , SortDataOption Cmp0 ,
								 int secondCol , SortOrder Direction1 , SortDataOption Cmp1 ,
								 int thirdCol , SortOrder Direction2 , SortDataOption Cmp2 ,
								  bool withHeader  , int firstRow, int firstCol, int lastRow, int lastCol )
		{
            int row, col;
            if (IsWholeRowRange(firstCol, lastCol))
            {
                RowComparer swaper = new RowComparer(firstKeyCol, Direction0, Cmp0, secondCol, Direction1, Cmp1,
                    thirdCol, Direction2, Cmp2, withHeader);
                rowStore.Sort(firstRow, lastRow - firstRow + 1, swaper);
                for (row = firstRow; row <= lastRow; row++)
                {
                    this[row].rowKey = (ushort)row;
                    for (col = 0; col < this[row].cells.Count; col++)
                    {
                        this[row][col].RowIndex = row;
                    }
                }
                return;
            }

            Rows tmp = new Rows(parent);
            tmp.AppendRows(lastRow - firstRow + 1);

            for (row = firstRow; row <= lastRow; row++)
            {

                tmp[row - firstRow].RowIndex = row;

                if (firstKeyCol > -1)
                    tmp[row - firstRow].cells.Add(this[row][firstKeyCol]);
                if (secondCol > -1)
                    tmp[row - firstRow].cells.Add(this[row][secondCol]);
                if (thirdCol > -1)
                    tmp[row - firstRow].cells.Add(this[row][thirdCol]);
            }
            IndexList indexSort = new IndexList();
            if (firstKeyCol > -1)
                indexSort.Add(indexSort.Count);
            if (secondCol > -1)
                indexSort.Add(indexSort.Count);
            if (thirdCol > -1)
                indexSort.Add(indexSort.Count);
            while (indexSort.Count < 3)
            {
                indexSort.Add(-1);
            }

            RowComparer swaper2 = new RowComparer(indexSort[0], Direction0, Cmp0, indexSort[1], Direction1, Cmp1,
                indexSort[2], Direction2, Cmp2, withHeader);

            tmp.rowStore.Sort(0, tmp.rowStore.Count, swaper2);

            for (row = 0; row < tmp.rowStore.Count; row++)
            {
                int temprow = tmp[row].RowIndex;


                if (temprow != firstRow + row)
                {
                    int j;
                    for (j = firstRow; temprow != this[j][firstCol].RowIndex; j++) ;

                    for (col = firstCol; col <= lastCol; col++)
                    {
                        Cell tmpCell = this[firstRow + row][col];
                        this[firstRow + row].SetCell(col, this[j][col]);
                        this[j].SetCell(col, tmpCell);
                    }
                }
            }

            for (row = firstRow; row <= lastRow; row++)
            {
                rowStore[row].RowIndex = row;
                for (col = firstCol; col <= lastCol; col++)
                {
                    this[row][col].RowIndex = row;
                }
            }

        }

		#endregion
    }
}
