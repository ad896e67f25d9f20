/*
 * Represents a rectangular block of cells on one worksheet and applies values, formulas, fonts,
 * formats, borders, merging, copying, recalculation and sorting to it. Each constructor first
 * passes the requested bounds through GetDefinedRange, which may widen them to enclose merged
 * ranges they cut through or may reject them, depending on the workbook's selection method. The
 * resulting inclusive bounds are stored once and then drive every setter, which walks rows from
 * top to bottom and, within each row, columns from left to right. Merge, UnMerge and CopyInto also
 * read and edit the worksheet's shared MergedRanges list, so its contents affect every later Range
 * built on that sheet.
 */
using System;
using System.Text;
using System.Security.Permissions;
using System.Runtime.InteropServices;
using Bytescout.Spreadsheet.Constants;
using Bytescout.Spreadsheet.BaseClasses;
using System.Drawing;

namespace Bytescout.Spreadsheet
{
	/// <summary>
	/// Summary description for Range.
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual)]	
	public class Range : Bytescout.Spreadsheet.COM.IRange
	{
		/// <summary>
		/// The sheet that owns the cells; every read and write in this class goes through it.
		/// </summary>
		private Worksheet worksheet;
		/// <summary>
		/// Inclusive bounds as adjusted by GetDefinedRange, so they can be wider than the bounds
		/// the caller asked for.
		/// </summary>
		private int fromRow;
		private int toRow;
		private int fromCol;
		private int toCol;

		internal Range(int firstRow, int lastRow, int firstCol, int lastCol, Worksheet wsh) :
			this(new CellRangeAddress(firstRow, lastRow, firstCol, lastCol), wsh)
		{
		}

		/// <summary>
		/// The caller's range is checked against merged ranges before being stored, so this
		/// constructor can throw or can produce a larger block than requested.
		/// </summary>
		internal Range(CellRangeAddress range, Worksheet wsh)
		{
			CellRangeAddress OutRange = GetDefinedRange(range, wsh);
			worksheet = wsh;
			fromRow = OutRange.FirstRow;
			toRow = OutRange.LastRow;
			fromCol = OutRange.FirstColumn;
			toCol = OutRange.LastColumn;
		}

		internal Worksheet ParentWorksheet
		{
			get
			{
				return worksheet;
			}
		}

		/// <summary>
		/// Widens a range until it no longer cuts partway through any merged range, or throws,
		/// depending on wsh.workbook.SelectionMethod. For example, if rows 2-4 and column 1 are
		/// requested and rows 3-6, columns 0-2 are merged, the ExcelLike case grows the range to
		/// rows 2-6, columns 0-2 and re-runs the check, because the larger range may now cut
		/// through another merged range.
		/// </summary>
		internal static CellRangeAddress GetDefinedRange(CellRangeAddress range, Worksheet wsh)
		{
			CellRangeAddress NewRange = range;

			for(int i = 0; i < wsh.MergedRanges.Count; i++)
			{
				CellRangeAddress CheckRange = wsh.MergedRanges[i];
				// The columns overlap here; the next test adds that the rows overlap too and that
				// the merged range is not already fully enclosed, since an enclosed merged range
				// needs no change.
				if(range.FirstColumn <= CheckRange.LastColumn && CheckRange.FirstColumn <= range.LastColumn)
				{
					if(!(range.FirstRow > CheckRange.LastRow || 
						CheckRange.FirstRow > range.LastRow || 
						(range.FirstColumn <= CheckRange.FirstColumn && 
						range.LastColumn >= CheckRange.LastColumn &&
						range.FirstRow <= CheckRange.FirstRow && 
						range.LastRow >= CheckRange.LastRow)))
					{
						switch(wsh.workbook.SelectionMethod)
						{
							//Excel has default selection behavior. If a user selects a merged cell and a nonmerged 
							//cell, the merged cell is included in the selection.

							case CellsSelectionMethod.ExcelLikeExtendToMergedCellsIfAny:

								// A copy is built so that the caller's range is not changed; each
								// edge moves outward only where the merged range reaches beyond
								// it.
								CellRangeAddress newRange = new CellRangeAddress(range.FirstRow, range.LastRow, range.FirstColumn, range.LastColumn);
								if(range.FirstRow > CheckRange.FirstRow)
							{
								newRange.FirstRow = CheckRange.FirstRow;
							}
							if(range.LastRow < CheckRange.LastRow)
							{
								newRange.LastRow = CheckRange.LastRow;
							}
							if(range.FirstColumn > CheckRange.FirstColumn)
							{
								newRange.FirstColumn = CheckRange.FirstColumn;
							}
							if(range.LastColumn < CheckRange.LastColumn)
							{
								newRange.LastColumn = CheckRange.LastColumn;
							}
							// The recursion ends when a pass finds no partial overlap, and each
							// pass can only enlarge the range.
							NewRange = GetDefinedRange(newRange, wsh);
							return NewRange;
	
							case CellsSelectionMethod.ErrorOnIntersectionWithMergedCells:
								throw new SpreadsheetException(Bytescout.Spreadsheet.SpreadsheetCreator.GetResourceString("err_Entire_Selection_Must_Be_Named"));

							case CellsSelectionMethod.NoErrorOnIntersectionWithMergedCells:
								// This continue moves on to the next merged range, leaving the
								// selection unchanged for this one.
								continue;
						}
					}
				}
			}

			return NewRange;
			
		}

		/// <summary>
		/// Writes the same value into every cell of the block through SetValue, one row at a time.
		/// </summary>
		public object Value
		{
			set
			{
				for(int i = fromRow; i <= toRow; i ++)
				{
					for(int j = fromCol; j <= toCol; j++)
					{
						worksheet.Cell(i, j).SetValue(value);
					}
				}
			}
		}

		public string ValueAsHTML
		{
			set
			{
				for(int i = fromRow; i <= toRow; i ++)
				{
					for(int j = fromCol; j <= toCol; j++)
					{						
						worksheet.Cell(i, j).ValueAsHTML = value;
					}
				}
			}
		}


		/// <summary>
		/// Every cell receives the identical formula text; nothing here shifts references from cell
		/// to cell.
		/// </summary>
		public string Formula
		{
			set
			{
				for(int i = fromRow; i <= toRow; i ++)
				{
					for(int j = fromCol; j <= toCol; j++)
					{						
							worksheet.Cell(i, j).Formula = value;
					}
				}
			}
		}

		public int TopRowIndex
		{
			get
			{		
				return fromRow;
			}
		}

		public int BottomRowIndex
		{
			get
			{
				return toRow;
			}
		}

		public int LeftColumnIndex
		{
			get
			{
				return fromCol;
			}
		}

		public int RightColumnIndex
		{
			get
			{
				return toCol;
			}
		}

		/// <summary>
		/// Copies the block so that its top-left cell lands at (row, col), then copies any merged
		/// ranges that lie wholly inside the source by the same offset. When the target lies below
		/// or to the right of the source, rows or columns are walked from the far end. For example,
		/// copying rows 0-2 to row 1 handles row 2 first (into row 3), then row 1, then row 0, so
		/// every source row is read before the copy overwrites it.
		/// </summary>
		public void CopyInto(int row, int col)
		{
			// Offsets from source to target; they are also used to shift copied merged ranges and
			// additional cell data.
			int currRow = row - fromRow;
			int currCol = col - fromCol;

			for(int ri = 0; ri <= toRow - fromRow; ri++)
			{
				int i = currRow > 0 ? toRow - fromRow - ri : ri;
				for(int cj = 0; cj <= toCol - fromCol; cj++)
				{
					int j = currCol > 0 ? toCol - fromCol - cj : cj;
					Row rw = worksheet.Rows[row + i];
					int cl = col + j;
					// A copy of the source cell is taken first and then placed into the target
					// row.
					Cell sourceCell = worksheet[fromRow + i, fromCol + j].Copy(worksheet);
					rw.CopyCellAt(cl, sourceCell);
					
					// When the target cell carries additional data after the copy, it is rebuilt
					// from the source cell's data adjusted by the row and column offsets, and the
					// previous bytes are passed to SetAdditionalDataBytes along with the new ones.
					if(worksheet[row + i, col + j].AdditionalDataBytes != null && worksheet[row + i, col + j].AdditionalDataBytes.Length > 0)
					{
						byte[] oldData = worksheet[row + i, col + j].AdditionalDataBytes;
						worksheet[row + i, col + j].AdditionalDataBytes = AdditionalDataChecker.GetAdjustedAdditionalData(worksheet[fromRow + i, fromCol + j].AdditionalDataBytes, currRow, currCol);
						worksheet[row + i, col + j].SetAdditionalDataBytes(oldData, worksheet[row + i, col + j].AdditionalDataBytes);
					}
				}
			}	
	
			for(int i = worksheet.MergedRanges.Count - 1; i >= 0  ; i--) 
			{
				CellRangeAddress CheckRange = worksheet.MergedRanges[i];
				if(!(toCol < CheckRange.FirstColumn ||
					fromCol > CheckRange.LastColumn ||
					toRow < CheckRange.FirstRow ||
					fromRow > CheckRange.LastRow))
				{
					// Only merged ranges wholly inside the source are copied; a merged range that
					// only overlaps the source is left as it is.
					if(fromCol <= CheckRange.FirstColumn && 
						toCol >= CheckRange.LastColumn &&
						fromRow <= CheckRange.FirstRow)
					{
						if(toRow < CheckRange.LastRow)
							continue;
				
						worksheet.MergedRanges.Ac(new CellRangeAddress(CheckRange.FirstRow + currRow, CheckRange.LastRow +  currRow,
							CheckRange.FirstColumn + currCol, CheckRange.LastColumn + currCol));
					}
				}				
			}

			// mark sheet as modified
			worksheet.isModifiedInMemory = true;
	
		}

		/// <summary>
		/// Accepts an A1-style reference as the target and forwards the parsed row and column.
		/// </summary>
		public void CopyInto(string A1Ref)
		{
			CellAddress ca = CellAddress.GetCellAddress(A1Ref);
			this.CopyInto(ca.Row, ca.Column);
		}

		

		internal CellType CellType
		{
			set
			{
				for(int i = fromRow; i <= toRow; i++)
				{
					for(int j = fromCol; j <= toCol; j++)
					{						
						worksheet.Cell(i, j).CellType = value;
					}
				}
			}
		}


		/// <summary>
		/// True if any cell in the block has a value, or a font or format other than the workbook's
		/// default font and first extended format. The sheet-wide non-empty bounds allow a quick
		/// false when the block lies outside them; each row is then clipped to its own
		/// ColumnMin..ColumnMax, so only the overlap is scanned.
		/// </summary>
		public bool IsNotEmptyCells
		{
			get
			{
				if(toRow >= worksheet.NotEmptyRowMin && fromRow <= worksheet.NotEmptyRowMax)
				{
					if(fromCol <= worksheet.NotEmptyColumnMax && toCol >= worksheet.NotEmptyColumnMin)
					{
						for(int i = fromRow; i <= toRow; i ++)
						{
							Row row = worksheet.Rows[i];
							if(toCol < row.ColumnMin || fromCol > row.ColumnMax)
							{
								continue;
							}
							// Clips the scan to the intersection of the block's columns and the
							// row's column range.
							int fc = fromCol > row.ColumnMin ? fromCol : row.ColumnMin;
							int tc = toCol < row.ColumnMax ? toCol : row.ColumnMax;
							for(int j = fc; j <= tc; j++)
							{
								if(row[j].Value != null || row[j].CellFont != worksheet.workbook.DefaultFont || 
									row[j].CellFormat != worksheet.workbook.ExtendedFormats[0])
									return true;
							}
						}
					}
				}
				return false;
			}
		}

		public System.Drawing.Font Font
		{
			set
			{
				for(int i = fromRow; i <= toRow; i ++)
				{
					for(int j = fromCol; j <= toCol; j++)
					{						
						worksheet.Cell(i, j).Font = value;
					}	
				}
			}
		}

		public System.Drawing.Color FontColor
		{
			set
			{
				for(int i = fromRow; i <= toRow; i ++)
				{
					for(int j = fromCol; j <= toCol; j++)
					{						
						worksheet.Cell(i, j).FontColor = value;
					}	
				}
			}
		}

		public byte FontColorIndex
		{
			set
			{
				for(int i = fromRow; i <= toRow; i ++)
				{
					for(int j = fromCol; j <= toCol; j++)
					{						
						worksheet.Cell(i, j).FontColorIndex = value;
					}	
				}
			}
		}

		public FontEscapementType FontEscapement
		{
			set
			{
				for(int i = fromRow; i <= toRow; i ++)
				{
					for(int j = fromCol; j <= toCol; j++)
					{						
						worksheet.Cell(i, j).FontEscapement = value;						
					}	
				}
			}
		}

		public FontUnderlineStyle FontUnderline
		{
			set
			{
				for(int i = fromRow; i <= toRow; i ++)
				{
					for(int j = fromCol; j <= toCol; j++)
					{						
						worksheet.Cell(i, j).FontUnderline = value;
					}	
				}
			}
		}

		/// <summary>
		/// The matching workbook format is fetched once through GetExFormatByInfo, and that same
		/// object is then given to every cell rather than the passed-in value.
		/// </summary>
		public ExtendedFormat CellFormat
		{
			set
			{
				ExtendedFormat ef = worksheet.workbook.ExtendedFormats.GetExFormatByInfo(value);
				for(int i = fromRow; i <= toRow; i ++)
				{
					for(int j = fromCol; j <= toCol; j++)
					{						
						worksheet.Cell(i, j).CellFormat = ef;
					}	
				}			
			}
		}
		

		public bool Locked
		{
			set
			{
				for(int i = fromRow; i <= toRow; i ++)
				{
					for(int j = fromCol; j <= toCol; j++)
					{						
						worksheet.Cell(i, j).Locked = value;
					}	
				}
			}
		}

		public bool HiddenFormula
		{
			set
			{
				for(int i = fromRow; i <= toRow; i ++)
				{
					for(int j = fromCol; j <= toCol; j++)
					{						
						worksheet.Cell(i, j).HiddenFormula = value;
					}	
				}
			}
		}

		public AlignmentHorizontal AlignmentHorizontal
		{
			set
			{
				for(int i = fromRow; i <= toRow; i ++)
				{
					for(int j = fromCol; j <= toCol; j++)
					{						
						worksheet.Cell(i, j).AlignmentHorizontal = value;
					}	
				}
			}
		}

		public AlignmentVertical AlignmentVertical
		{
			set
			{

				for(int i = fromRow; i <= toRow; i ++)
				{
					for(int j = fromCol; j <= toCol; j++)
					{						
						worksheet.Cell(i, j).AlignmentVertical = value;
					}	
				}
			}
		}

		public bool Wrap
		{
			set
			{
				for(int i = fromRow; i <= toRow; i ++)
				{
					for(int j = fromCol; j <= toCol; j++)
					{						
						worksheet.Cell(i, j).Wrap = value;
					}	
				}
			}			
		}

		public bool ShrinkToFit
		{
			set
			{
				for(int i = fromRow; i <= toRow; i ++)
				{
					for(int j = fromCol; j <= toCol; j++)
					{						
						worksheet.Cell(i, j).ShrinkToFit = value;
					}	
				}
			}			
		}

		public byte Rotation
		{
			set
			{
				for(int i = fromRow; i <= toRow; i ++)
				{
					for(int j = fromCol; j <= toCol; j++)
					{						
						worksheet.Cell(i, j).Rotation = value;
					}	
				}				
			}			
		}

		public byte Indent
		{
			set
			{
				for(int i = fromRow; i <= toRow; i ++)
				{
					for(int j = fromCol; j <= toCol; j++)
					{						
						worksheet.Cell(i, j).Indent = value;
					}	
				}				
			}
		}

		public ReadingOrder TextDirection
		{
			set
			{
				for(int i = fromRow; i <= toRow; i ++)
				{
					for(int j = fromCol; j <= toCol; j++)
					{						
						worksheet.Cell(i, j).TextDirection = value;
					}	
				}
			}			
		}

		


		public LineStyle LeftBorderStyle
		{
			set
			{
				for(int i = fromRow; i <= toRow; i ++)
				{
					for(int j = fromCol; j <= toCol; j++)
					{						
						worksheet.Cell(i, j).LeftBorderStyle = value;
					}	
				}			
			}
		}

		public LineStyle RightBorderStyle
		{
			set
			{
				for(int i = fromRow; i <= toRow; i ++)
				{
					for(int j = fromCol; j <= toCol; j++)
					{						
						worksheet.Cell(i, j).RightBorderStyle = value;
					}	
				}
			}
		}

		public LineStyle TopBorderStyle
		{
			set
			{
				for(int i = fromRow; i <= toRow; i ++)
				{
					for(int j = fromCol; j <= toCol; j++)
					{						
						worksheet.Cell(i, j).TopBorderStyle = value;
					}	
				}
			}
		}

		public LineStyle BottomBorderStyle
		{
			set
			{
				for(int i = fromRow; i <= toRow; i ++)
				{
					for(int j = fromCol; j <= toCol; j++)
					{						
						worksheet.Cell(i, j).BottomBorderStyle = value;
					}	
				}
			}
		}

		public LineStyle DiagonalBorderStyle
		{
			set
			{
				for(int i = fromRow; i <= toRow; i ++)
				{
					for(int j = fromCol; j <= toCol; j++)
					{						
						worksheet.Cell(i, j).DiagonalBorderStyle = value;
					}	
				}
			}
		}

		/// <summary>
		/// Sets only the edges shared by neighbouring cells inside the block; the outer edges are
		/// left as they are. In a 2x2 block the top-left cell gets only its right and bottom edges,
		/// and the bottom-right cell gets only its left and top edges.
		/// </summary>
		public LineStyle InnerBorderStyle
		{
			set
			{
				for(int i = fromRow; i <= toRow; i ++)
				{
					for(int j = fromCol; j <= toCol; j++)
					{	
						if(j != fromCol)
						{
							worksheet.Cell(i, j).LeftBorderStyle = value;
						}
						if(j != toCol)
						{
							worksheet.Cell(i, j).RightBorderStyle = value;
						}
						if(i != fromRow)
						{
							worksheet.Cell(i, j).TopBorderStyle = value;
						}
						if(i != toRow)
						{
							worksheet.Cell(i, j).BottomBorderStyle = value;
						}
					}	
				}			
			}
		}

		/// <summary>
		/// Sets only the block's perimeter. In a block one row high the same cells receive both the
		/// top and the bottom style, and in a block one column wide the same cells receive both the
		/// left and the right style.
		/// </summary>
		public LineStyle OuterBorderStyle
		{
			set
			{
				for(int i = fromRow; i <= toRow ; i ++)
				{		
					worksheet.Cell(i, fromCol).LeftBorderStyle = value;
					worksheet.Cell(i, toCol).RightBorderStyle = value;
				}
				for(int i = fromCol; i <= toCol ; i ++)
				{
					worksheet.Cell(fromRow,i).TopBorderStyle = value;
					worksheet.Cell(toRow,i).BottomBorderStyle = value;
				}
				
			}
		}

		public Color LeftBorderColor
		{
			set
			{
				for(int i = fromRow; i <= toRow; i ++)
				{
					for(int j = fromCol; j <= toCol; j++)
					{						
						worksheet.Cell(i, j).LeftBorderColor = value;
					}	
				}
			}
		}

		public Color RightBorderColor
		{
			set
			{
				for(int i = fromRow; i <= toRow; i ++)
				{
					for(int j = fromCol; j <= toCol; j++)
					{						
						worksheet.Cell(i, j).RightBorderColor = value;
					}	
				}
			}
		}

		public Color TopBorderColor
		{
			set
			{
				for(int i = fromRow; i <= toRow; i ++)
				{
					for(int j = fromCol; j <= toCol; j++)
					{						
						worksheet.Cell(i, j).TopBorderColor = value;
					}	
				}
			}
		}

		public Color BottomBorderColor
		{
			set
			{
				for(int i = fromRow; i <= toRow; i ++)
				{
					for(int j = fromCol; j <= toCol; j++)
					{						
						worksheet.Cell(i, j).BottomBorderColor = value;
					}	
				}
			}
		}

		public Color DiagonalBorderColor
		{
			set
			{
				for(int i = fromRow; i <= toRow; i ++)
				{
					for(int j = fromCol; j <= toCol; j++)
					{						
						worksheet.Cell(i, j).DiagonalBorderColor = value;
					}	
				}
			}
		}

		/// <summary>
		/// Same edge choice as InnerBorderStyle, applied to border colors.
		/// </summary>
		public Color InnerBorderColor
		{
			set
			{
				for(int i = fromRow; i <= toRow; i ++)
				{
					for(int j = fromCol; j <= toCol; j++)
					{	
						if(j != fromCol)
						{
							worksheet.Cell(i, j).LeftBorderColor = value;
						}
						if(j != toCol)
						{
							worksheet.Cell(i, j).RightBorderColor = value;
						}
						if(i != fromRow)
						{
							worksheet.Cell(i, j).TopBorderColor = value;
						}
						if(i != toRow)
						{
							worksheet.Cell(i, j).BottomBorderColor = value;
						}
					}	
				}			
			}
		}

		/// <summary>
		/// Same perimeter walk as OuterBorderStyle, applied to border colors.
		/// </summary>
		public Color OuterBorderColor
		{
			set
			{
				for(int i = fromRow; i <= toRow ; i ++)
				{		
					worksheet.Cell(i, fromCol).LeftBorderColor = value;
					worksheet.Cell(i, toCol).RightBorderColor = value;
				}
				for(int i = fromCol; i <= toCol ; i ++)
				{
					worksheet.Cell(fromRow,i).TopBorderColor = value;
					worksheet.Cell(toRow,i).BottomBorderColor = value;
				}				
			}
		}

		public bool IsDiagonalDownLine
		{
			set
			{
				for(int i = fromRow; i <= toRow; i ++)
				{
					for(int j = fromCol; j <= toCol; j++)
					{						
						worksheet.Cell(i, j).IsDiagonalDownLine = value;
					}	
				}
			}
		}

		public bool IsDiagonalUpLine
		{
			set
			{
				for(int i = fromRow; i <= toRow; i ++)
				{
					for(int j = fromCol; j <= toCol; j++)
					{						
						worksheet.Cell(i, j).IsDiagonalUpLine = value;
					}	
				}
			}
		}

		public Bytescout.Spreadsheet.Constants.PatternStyle FillPattern
		{
			set
			{
				for(int i = fromRow; i <= toRow; i ++)
				{
					for(int j = fromCol; j <= toCol; j++)
					{						
						worksheet.Cell(i, j).FillPattern = value;
					}	
				}
			}
		}

		public System.Drawing.Color FillPatternBackColor
		{
			set
			{
				for(int i = fromRow; i <= toRow; i ++)
				{
					for(int j = fromCol; j <= toCol; j++)
					{						
						worksheet.Cell(i, j).FillPatternBackColor = value;
					}	
				}			
			}
		}

		public System.Drawing.Color FillPatternForeColor
		{
			set
			{
				for(int i = fromRow; i <= toRow; i ++)
				{
					for(int j = fromCol; j <= toCol; j++)
					{						
						worksheet.Cell(i, j).FillPatternForeColor =  value;
					}	
				}
			}
		}

		/// <summary>
		/// Turns the block into one merged range. Existing merged ranges that lie wholly inside it
		/// are absorbed, and any merged range that only overlaps it causes an exception before a
		/// cell is changed. The block's content is gathered into its top-left cell, and every other
		/// cell is cleared back to default font and format.
		/// </summary>
		public void Merge()
		{
		
			// Collects, in ascending order, the list indices of merged ranges that lie wholly
			// inside this block.
			AcumInt ai = new AcumInt();
			for(ushort i = 0;  i < worksheet.MergedRanges.Count; i++)
			{
				CellRangeAddress CheckRange = worksheet.MergedRanges[i];
				if(fromCol <= CheckRange.LastColumn && CheckRange.FirstColumn <= toCol)
				{
					if(fromRow <= CheckRange.LastRow && CheckRange.FirstRow <= toRow)
					{
						if(fromCol <= CheckRange.FirstColumn && 
							toCol >= CheckRange.LastColumn &&
							fromRow <= CheckRange.FirstRow && 
							toRow >= CheckRange.LastRow)
						{	
							ai.Add(i);						
						}
						else
						{
							throw new SpreadsheetException(Bytescout.Spreadsheet.SpreadsheetCreator.GetResourceString("err_Entire_Selection_Must_Be_Named"));
						}
					}
				}
			}
			int j, k;
			// When the top-left cell has no record, the first cell with one, scanning row by row,
			// gives its value, font and format to the top-left cell. The break leaves only the
			// column loop; the outer condition re-checks the top-left cell before moving on to the
			// next row.
			for(j = fromRow; worksheet.Cell(fromRow, fromCol).Record == null && j <= toRow; j++)
			{
				for(k = fromCol; k <= toCol; k++)
				{
					if(worksheet.Cell(j, k).Record != null)
					{
						worksheet.Cell(fromRow, fromCol).Value = worksheet.Cell(j, k).Value;
						worksheet.Cell(fromRow, fromCol).CellFont = worksheet.Cell(j, k).CellFont;
						worksheet.Cell(fromRow, fromCol).CellFormat = worksheet.Cell(j, k).CellFormat;
						break;
					}
				}
			}
			// The rest of the top row is cleared from the second column on, so the top-left cell
			// keeps its content.
			for(int i = fromCol + 1; i <= toCol; i++)
			{
				worksheet.Cell(fromRow, i).Clear();
				worksheet.Cell(fromRow, i).CellFont = worksheet.workbook.DefaultFonts[0];
				worksheet.Cell(fromRow, i).CellFormat = worksheet.workbook.ExtendedFormats[0];
			}
			for(int i = fromRow + 1; i <= toRow; i++)
			{
				for(int q = fromCol; q <= toCol; q++)
				{
					worksheet.Cell(i, q).Clear();
					worksheet.Cell(i, q).CellFont = worksheet.workbook.DefaultFonts[0];
					worksheet.Cell(i, q).CellFormat = worksheet.workbook.ExtendedFormats[0];
				}
				
			}
			// When nothing was absorbed, a new merged range is added to the list.
			if(ai.accLength == 0)
			{
				worksheet.MergedRanges.Ac(new CellRangeAddress((ushort)fromRow, 
				(ushort)toRow, (ushort)fromCol, (ushort)toCol));
				return;
			}
			// The first absorbed entry, the lowest index, is reused for the new range, and the
			// others are removed from the highest index down so that removing one does not change
			// the index of any entry still to be removed.
			worksheet.MergedRanges[ai[0]] = new CellRangeAddress((ushort)fromRow, 
				(ushort)toRow, (ushort)fromCol, (ushort)toCol);
			for(int index = ai.accLength - 1; index > 0; index--)
			{
				worksheet.MergedRanges.Dc(ai[index]);
			}
		}

		/// <summary>
		/// Removes every merged range that lies wholly inside the block; a merged range that only
		/// overlaps it causes an exception and nothing is removed. Indices are collected in
		/// ascending order and removed in descending order so that each stored index still points
		/// to the right entry.
		/// </summary>
		public void UnMerge()
		{
			AcumInt ai = new AcumInt();
			for(ushort i = 0;  i < worksheet.MergedRanges.Count; i++)
			{
				CellRangeAddress CheckRange = worksheet.MergedRanges[i];
				if(fromCol <= CheckRange.LastColumn && CheckRange.FirstColumn <= toCol)
				{
					if(fromRow <= CheckRange.LastRow && CheckRange.FirstRow <= toRow)
					{
						if(fromCol <= CheckRange.FirstColumn && 
							toCol >= CheckRange.LastColumn &&
							fromRow <= CheckRange.FirstRow && 
							toRow >= CheckRange.LastRow)
						{		
							ai.Add(i);					
						}
						else
						{
							throw new SpreadsheetException(Bytescout.Spreadsheet.SpreadsheetCreator.GetResourceString("err_Entire_Selection_Must_Be_Named"));
						}
					}
				}
			}
			if(ai.accLength > 0)
			{
				for(int i = ai.accLength - 1; i >= 0; i--)
				{
					worksheet.MergedRanges.Dc(ai[i]);
				}
			}
		}

		public string NumberFormatString
		{
			set
			{
				for(int i = fromRow; i <= toRow ; i ++)
				{
					for(int j = fromCol; j <= toCol ; j ++)
					{
						worksheet.Cell(i, j).NumberFormatString = value;
					}					
				}
			}
		}

		public NumberFormatType ValueDataTypeByNumberFormatString
		{
			set
			{
				for(int i = fromRow; i <= toRow ; i ++)
				{
					for(int j = fromCol; j <= toCol ; j ++)
					{
						worksheet.Cell(i, j).ValueDataTypeByNumberFormatString = value;
					}					
				}
			}
		}

		/// <summary>
		/// Recalculates only formula cells that hold a value; other cells in the block are skipped.
		/// </summary>
		public void Calculate()
		{
			for(int i = fromRow; i <= toRow ; i ++)
			{
				for(int j = fromCol; j <= toCol ; j ++)
				{
					if(worksheet.Cell(i, j).Value != null &&
						worksheet.Cell(i, j).CellType == CellType.Formula)
					{
						worksheet.Cell(i, j).Calculate();
					}								
				}					
			}
		}

		/// <summary>
		/// Builds an absolute reference of the form Sheet!$col$row:$col$row. Stored row indices
		/// start at zero, so one is added for display; row index 0 is written as 1.
		/// </summary>
		internal string GetDataAsB3Spreedsheet()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(worksheet.Name + "!");
			sb.Append("$" + AdditionalDataChecker.GetColumnName((uint)fromCol));
			sb.Append("$" + (fromRow + 1) + ":");
			sb.Append("$" + AdditionalDataChecker.GetColumnName((uint)toCol));
			sb.Append("$" + (toRow + 1));
			
			return sb.ToString();
		}


		/// <summary>
		/// Sorts the block by a single key. For top-to-bottom sorting the key cell's column is
		/// used, and for left-to-right sorting its row is used; an empty key is passed on as -1.
		/// Any other orientation value matches neither case, and nothing is sorted.
		/// </summary>
		public void Sort(string Key, SortOrder Order, bool MatchCase, SortOrientation Orientation,
			SortDataOption DataOption)
		{
			switch(Orientation) 
			{
				case SortOrientation.SortTopToBottom:
				{
					int Col = Key != "" ? CellAddress.GetCellAddress(Key).Column : -1;
					worksheet.Rows.SortRows(Col, Order, DataOption, MatchCase , fromRow, fromCol, toRow, toCol);
					break;
				}
				case SortOrientation.SortLeftToRight:
				{
					int Row = (Key == "") ? -1 : CellAddress.GetCellAddress(Key).Row;
					worksheet.Columns.SortColumns(Row, Order, DataOption, MatchCase , fromRow, fromCol, toRow, toCol);
					break;
				}
			}
		}

		/// <summary>
		/// Three-key form of Sort. Each key is resolved on its own, so any key left empty is passed
		/// on as -1 while the others still use their cell's column or row.
		/// </summary>
		public void Sort(string Key1, SortOrder Order1, 
			string Key2, SortOrder Order2, 
			string Key3, SortOrder Order3, 
			bool MatchCase, SortOrientation Orientation,
			SortDataOption DataOption1,
			SortDataOption DataOption2,
			SortDataOption DataOption3)
		{
			switch(Orientation) 
			{
				case SortOrientation.SortTopToBottom:
				{
					// The column of each non-empty key cell becomes a sort column; Order1 and
					// DataOption1 go with Col1, and so on for the other two keys.
					int Col1 = -1, Col2 = -1, Col3 = -1;
					if(Key1 != "")
						Col1 = CellAddress.GetCellAddress(Key1).Column;
					if(Key2 != "")
						Col2 = CellAddress.GetCellAddress(Key2).Column;
					if(Key3 != "")
						Col3 = CellAddress.GetCellAddress(Key3).Column;
					worksheet.Rows.SortRow(Col1, Order1, DataOption1, 
						Col2, Order2, DataOption2,
						Col3, Order3, DataOption3 ,MatchCase , fromRow, fromCol, toRow, toCol);
					break;
				}
				case SortOrientation.SortLeftToRight:
				{
					// In left-to-right sorting the keys give rows instead, used in the same
					// three-key order.
					int Row1 = -1, Row2 = -1, Row3 = -1;
					if(Key1 != "")
						Row1 = CellAddress.GetCellAddress(Key1).Row;
					if(Key2 != "")
						Row2 = CellAddress.GetCellAddress(Key2).Row;
					if(Key3 != "")
						Row3 = CellAddress.GetCellAddress(Key3).Row;
					worksheet.Columns.SortColumn(Row1, Order1, DataOption1, 
						Row2, Order2, DataOption2,
						Row3, Order3, DataOption3 ,MatchCase , fromRow, fromCol, toRow, toCol);
					break;
				}
			}
		}
		
	}
}
