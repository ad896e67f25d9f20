using System;
using System.Collections;
using System.Text;
using Bytescout.Spreadsheet.COM;
using Bytescout.Spreadsheet.BaseClasses;
using ParseMode = FormulaCompiler.ParseMode;

namespace Bytescout.Spreadsheet.BaseClasses
{
	/// <summary>
	/// Stores the indexes of the row and column to describe a cell location.
	/// </summary>
	public class CellAddress : ICellAddress
	{
		#region Declarations
		private int row;
		private int column;

		private bool rowRelative;
		private bool colRelative;
		#endregion

		/// <summary>
		/// Initialize a new instance of the CellAddress class 
		/// to an empty cell address (-1, -1).
		/// </summary>
		public CellAddress() : this(-1, -1)
		{}

		/// <summary>
		/// Initialize a new instance of the CellAddress class 
		/// to the given indexes.
		/// </summary>
		/// <param name="Row">The number of rows to offset the A1 cell reference.</param>
		/// <param name="Column">The number of columns to offset the A1 cell reference.</param>
		public CellAddress(int Row, int Column)
		{
			this.row = Row;
			this.column = Column;

			this.rowRelative = true;
			this.colRelative = true;
		}
			
		#region Properties
		/// <summary>
		/// Value of the Row index from the CellAddress.
		/// </summary>
		public int Row
		{
			get {return row;}
			set {row = value;}
		} 

		/// <summary>
		/// Value of the Column index from the CellAddress.
		/// </summary>
		public int Column
		{
			get {return column;}
			set {column = value;}
		} 
	
		/// <summary>
		/// Checks to see if the row is absolute or relative.
		/// </summary>
		public bool RowRelative
		{
			get {return rowRelative;}
			set {rowRelative = value;}
		}
	
		/// <summary>
		/// Checks to see if the column is absolute or relative.
		/// </summary>
		public bool ColumnRelative
		{
			get {return colRelative;}
			set {colRelative = value;}
		}
		#endregion Properties
	
		#region Private
		private static Hashtable hashedA1refs = new Hashtable();

		private const string EStr1 = "\r\nIncorrect Input '";
		private const string EStr2 = "'";
		#endregion 
	
		/// <summary>
		/// Convert A1 style reference to a CellAddress.
		/// </summary>
		/// <param name="A1Ref">A valid A1 style reference.</param>
		/// <returns>The CellAddress.</returns>
		public static CellAddress GetCellAddress(string A1Ref)
		{
			string ModRef = A1Ref.ToUpper();

			if (hashedA1refs.Contains(ModRef))
				return (CellAddress)hashedA1refs[ModRef];

			StringBuilder ColIndex = new StringBuilder();
			StringBuilder RowIndex = new StringBuilder();
			CellAddress ca = new CellAddress();

			ParseMode CurrentState = ParseMode.normState;

			//PARSE THE INPUT
			for (int i = 0;i < ModRef.Length;i++)	
			{
				switch (CurrentState)
				{
					case ParseMode.normState:
						if (ModRef[i] >= 'A' && ModRef[i] <= 'Z')
						{
							ColIndex.Append(ModRef[i]);
							CurrentState = ParseMode.colState;
						}
						else if (ModRef[i] == '$')
						{
							CurrentState = ParseMode.absoluteCol;
						}
						else
						{
							throw new SpreadsheetReferenceException(
								ErrorMessages.LogicError+ EStr1 + A1Ref + EStr2);
						}
						break;
			
					case ParseMode.absoluteCol:
						if (ModRef[i] >= 'A' && ModRef[i] <= 'Z')
						{
							ca.ColumnRelative = false;
							ColIndex.Append(ModRef[i]);
							CurrentState = ParseMode.colState;
						}
						else if (char.IsDigit(ModRef,i))
						{
							ca.RowRelative = false;
							RowIndex.Append(ModRef[i]);
							CurrentState = ParseMode.rowState;
						}
						else
						{
							throw new SpreadsheetReferenceException(
								ErrorMessages.LogicError+ EStr1 + A1Ref + EStr2);
						}
						break;
			
					case ParseMode.absoluteRow:
						if (char.IsDigit(ModRef,i))
						{
							ca.RowRelative = false;
							RowIndex.Append(ModRef[i]);
							CurrentState = ParseMode.rowState;
						}
						else
						{
							throw new SpreadsheetReferenceException(
								ErrorMessages.LogicError+ EStr1 + A1Ref + EStr2);
						}
						break;

					case ParseMode.rowState:
						if (char.IsDigit(ModRef,i))
						{
							RowIndex.Append(ModRef[i]);
						}
						else
						{
							throw new SpreadsheetReferenceException(
								ErrorMessages.LogicError+ EStr1 + A1Ref + EStr2);
						}
						break;
			
					case ParseMode.colState:
						if (ModRef[i] >= 'A' && ModRef[i] <= 'Z')
						{
							ColIndex.Append(ModRef[i]);
						}
						else if (char.IsDigit(ModRef,i))
						{
							RowIndex.Append(ModRef[i]);
							CurrentState = ParseMode.rowState;
						}
						else if (ModRef[i] == '$')
						{
							CurrentState = ParseMode.absoluteRow;
						}
						else
						{
							throw new SpreadsheetReferenceException(
								ErrorMessages.LogicError+ EStr1 + A1Ref + EStr2);
						}
						break;

					default:
						break;
				}
			}//end loop
		
			//Test Exception Conditions
			if (RowIndex.Length < 1 && ColIndex.Length < 1)
				throw new SpreadsheetReferenceException(
					ErrorMessages.LogicError+ EStr1 + A1Ref + EStr2);

			if (RowIndex.Length > 0)
			{
				ca.Row = int.Parse(RowIndex.ToString()) - 1;

				if (ca.Row > 1048576) 
					throw new SpreadsheetReferenceException(
						ErrorMessages.LogicError+ EStr1 + A1Ref + EStr2);
			}

			if (ColIndex.Length > 0)
			{
				ca.Column = CellConversionHelper.FromColumnName(ColIndex.ToString());
				if (ca.Column > 16384)
					throw new SpreadsheetReferenceException(
						ErrorMessages.LogicError+ EStr1 + A1Ref + EStr2);
			}
			hashedA1refs[ModRef] = ca;
			return ca;
		}

		#region Internal
		/// <summary>
		/// Convert R1C1 style reference to a CellAddress.
		/// </summary>
		/// <param name="m">A valid R1C1 style reference.</param>
		/// <returns>The CellAddress.</returns>
		internal static CellAddress ParseR1C1Address(string m)
		{
			string ModRef = m.ToUpper();

			bool colBracket = false;
			bool rowBracket = false;
			StringBuilder RowIndex = new StringBuilder();
			StringBuilder ColIndex = new StringBuilder();
			CellAddress ca = new CellAddress();

			ParseMode CurrentState = ParseMode.normState;

			//PARSE THE INPUT
			for (int i = 0;i < ModRef.Length;i++)	
			{
				switch (CurrentState)
				{
					case ParseMode.normState:
						if (ModRef[i] == 'C')
						{
							CurrentState = ParseMode.rcColState;
						}
						else if (ModRef[i] == 'R')
						{
							CurrentState = ParseMode.rowState;
						}
						else
						{
							throw new SpreadsheetReferenceException(
								ErrorMessages.LogicError+ EStr1 + m + EStr2);
						}
						break;

					case ParseMode.rowState:
						if (char.IsDigit(ModRef,i))
						{
							RowIndex.Append(ModRef[i]);
						}
						else if (ModRef[i] == '[' && RowIndex.Length == 0)
						{
							rowBracket = true;
						}
						else if (ModRef[i] == '-' && RowIndex.Length == 0 && rowBracket)
						{
							RowIndex.Append(ModRef[i]);
						}
						else if (ModRef[i] == ']' && RowIndex.Length > 0 && rowBracket)
						{
							CurrentState = ParseMode.normState;
						}
						else if (ModRef[i] == 'C' && RowIndex.Length > 0)
						{
							CurrentState = ParseMode.rcColState;
						}
						else
						{
							throw new SpreadsheetReferenceException(
								ErrorMessages.LogicError+ EStr1 + m + EStr2);
						}
						break;
			
					case ParseMode.rcColState:
						if (char.IsDigit(ModRef,i))
						{
							ColIndex.Append(ModRef[i]);
						}
						else if (ModRef[i] == '[' && ColIndex.Length == 0)
						{
							colBracket = true;
						}
						else if (ModRef[i] == '-' && ColIndex.Length == 0 && colBracket)
						{
							ColIndex.Append(ModRef[i]);
						}
						else if (ModRef[i] == ']' && ColIndex.Length > 0 && colBracket)
						{
							CurrentState = ParseMode.normState;
						}
						else
						{
							throw new SpreadsheetReferenceException(
								ErrorMessages.LogicError+ EStr1 + m + EStr2);
						}
						break;

					default:
						break;
				}
			}//end loop
		
			//Test Exception Conditions
			if (RowIndex.Length < 1 && ColIndex.Length < 1)
				throw new SpreadsheetReferenceException(
					ErrorMessages.LogicError+ EStr1 + m + EStr2);

			if (RowIndex.Length > 0)
			{
				ca.Row = int.Parse(RowIndex.ToString()) - 1;

				if (ca.Row > 1048576) throw new SpreadsheetReferenceException(
						ErrorMessages.LogicError+ EStr1 + m + EStr2);
			}

			if (ColIndex.Length > 0)
			{
				ca.Column = int.Parse(ColIndex.ToString()) - 1;

				if (ca.Column > 16384) throw new SpreadsheetReferenceException(
						ErrorMessages.LogicError+ EStr1 + m + EStr2);
			}
			return ca;
		}
		#endregion Internal

		/// <summary>
		/// Checks to see if the CellAddress is empty.
		/// </summary>
		/// <returns></returns>
		public bool IsEmpty()
		{
			return (this.row == -1 && this.column == -1);
		}

		/// <summary>
		/// Override of object.ToString that returns a string 
		/// that represents the current CellAddress.
		/// </summary>
		/// <returns>A string that represents the current CellAddress.</returns>
		public override string ToString()
		{
			return CellConversionHelper.ToColumnName(column) + (row + 1).ToString();
		}
	} // end of class CellAddress
} // end of namespace Bytescout.Spreadsheet.BaseClasses
