using System;
using System.Collections.Generic;
using System.Text;
using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.COM;
using System.Runtime.InteropServices;

namespace Bytescout.Spreadsheet.Structures
{
	/// <summary>
	/// Specifies a range of cells with bounds inclusive.
	/// </summary>
	/// <remarks>
	/// It <b>is</b> the range of valid values.
	/// </remarks>
	[
		ClassInterface(ClassInterfaceType.AutoDual)
	]
	public class CellsRange : ICellsRange
	{
		private int firstRow;
		private int lastRow;
		private int firstColumn;
		private int lastColumn;

		/// <summary>
		/// Initializes an instance of CellsRange.
		/// </summary>
		/// <param name="firstRow">Specifies the starting row of the range.</param>
		/// <param name="lastRow">Specifies the ending row of the range.</param>
		/// <param name="firstColumn">Specifies the starting column of the range.</param>
		/// <param name="lastColumn">Specifies the ending column of the range.</param>
		public CellsRange(int firstRow, int lastRow, int firstColumn, int lastColumn)
		{
			FirstRow = firstRow;
			LastRow = lastRow;
			FirstColumn = firstColumn;
			LastColumn = lastColumn;
		}

		/// <summary>
		/// Initializes an instance of CellsRange using A1 reference type, for example A1:B3.
		/// </summary>
		/// <param name="A1Ref"></param>
		public CellsRange(string A1Ref)
		{
			string A1 = A1Ref.ToUpper();
			
			bool isWholeColumn = false;
			bool isWholeRow = false;

			StringBuilder firstRow = new StringBuilder();
			StringBuilder firstColumn = new StringBuilder();

			FirstRow = -1;
			LastRow = -1;
			FirstColumn = -1;
			LastColumn = -1;

			StateAutomatons.State tokenState = StateAutomatons.State.Start;
			for (int i = 0; i < A1.Length; i++)
			{
				//check transition into "middle" of the range
				if (A1[i] == ':')
				{
					if (firstRow.Length > 0)
					{
						this.FirstRow = Int32.Parse(firstRow.ToString()) - 1;
					}
					else
					{
						isWholeRow = true;
					}

					if (firstColumn.Length > 0)
					{
						this.FirstColumn = StateAutomatons.ColumnCharPart(firstColumn.ToString());
					}
					else
					{
						isWholeColumn = true;
					}

					firstRow.Remove(0, firstRow.Length);
					firstColumn.Remove(0, firstColumn.Length);

					tokenState = StateAutomatons.State.Start;

					i++;
				}

				StateAutomatons.State curState = tokenState;
				switch (curState)
				{
					case StateAutomatons.State.Err:
						break;
					case StateAutomatons.State.Start:
						if (A1[i] >= 'A' && A1[i] < '[')
						{
							firstColumn.Append(A1[i]);
							tokenState = StateAutomatons.State.Char1Token;
						}
						else if (Char.IsDigit(A1, i))
						{
							firstRow.Append(A1[i]);
							tokenState = StateAutomatons.State.IntegerToken;
						}
						else
						{
							throw new SpreadsheetReferenceException(Errors.CATUMR + "Reference to a cell '" + A1Ref + "' is incorrect");
						}
						break;
					case StateAutomatons.State.Char1Token:
						if (A1[i] >= 'A' && A1[i] < '[')
						{
							firstColumn.Append(A1[i]);
							tokenState = StateAutomatons.State.Char1Token;
						}
						else if (Char.IsDigit(A1, i))
						{
							firstRow.Append(A1[i]);
							tokenState = StateAutomatons.State.IntegerToken;
						}
						else
						{
							throw new SpreadsheetReferenceException(Errors.CATUMR + "Reference to a cell '" + A1Ref + "' is incorrect");
						}
						break;
					case StateAutomatons.State.IntegerToken:
						if (Char.IsDigit(A1, i))
						{
							firstRow.Append(A1[i]);
						}
						else
						{
							throw new SpreadsheetReferenceException(Errors.CATUMR + "Reference to a cell '" + A1Ref + "' is incorrect");
						}
						break;
				}
			}

			if (firstRow.Length > 0)
			{
				if (isWholeRow)
				{
					throw new SpreadsheetReferenceException(Errors.CATUMR + "Reference to a cell '" + A1Ref + "' is incorrect");	//incorrect: A1:1.
				}
				this.LastRow = Int32.Parse(firstRow.ToString()) - 1;

				if (FirstRow == -1)
				{
					FirstRow = this.LastRow;
				}

				if (isWholeColumn)
				{
					this.LastColumn = (int) SpreadsheetOptions.Excel2007_MaxColumnCountAllowed;
				}
			}

			if (firstColumn.Length > 0)
			{
				if (isWholeColumn)
				{
					throw new SpreadsheetReferenceException(Errors.CATUMR + "Reference to a cell '" + A1Ref + "' is incorrect");	//incorrect: A1:A.
				}
				this.LastColumn = StateAutomatons.ColumnCharPart(firstColumn.ToString());
				if (FirstColumn == -1)
				{
					FirstColumn = LastColumn;
				}
				if (isWholeRow)
				{
					this.LastRow = (int) SpreadsheetOptions.Excel2007_MaxRowCountAllowed;
				}
			}
		}

		internal CellsRange(byte[] buffer, int ind)
		{
			firstRow = BitConverter.ToUInt16(buffer, ind);
			lastRow = BitConverter.ToUInt16(buffer, ind + 2);
			firstColumn = BitConverter.ToUInt16(buffer, ind + 4);
			lastColumn = BitConverter.ToUInt16(buffer, ind + 6);
		}

		/// <summary>
		/// Specifies the zero-based index of the first row to be evaluated for conditional formatting
		/// </summary>
		public int FirstRow
		{
			get
			{
				return firstRow;
			}
			set
			{
				firstRow = value;
			}
		}

		/// <summary>
		/// Specifies the zero-based index of the last row to be evaluated for conditional formatting
		/// </summary>
		public int LastRow
		{
			get
			{
				return lastRow;
			}
			set
			{
				lastRow = value;
			}
		}

		/// <summary>
		/// Specifies the zero-based index of the first column to be evaluated for conditional formatting
		/// </summary>
		public int FirstColumn
		{
			get
			{
				return firstColumn;
			}
			set
			{
				firstColumn = value;
			}
		}

		/// <summary>
		/// Specifies the zero-based index of the last column to be evaluated for conditional formatting
		/// </summary>
		public int LastColumn
		{
			get
			{
				return lastColumn;
			}
			set
			{
				lastColumn = value;
			}
		}

		internal byte[] GetBytes()
		{
			byte[] result = new byte[8];
			BitConverter.GetBytes((UInt16) FirstRow).CopyTo(result, 0);
			BitConverter.GetBytes((UInt16) LastRow).CopyTo(result, 2);
			BitConverter.GetBytes((UInt16) FirstColumn).CopyTo(result, 4);
			BitConverter.GetBytes((UInt16) LastColumn).CopyTo(result, 6);
			return result;
		}

		internal byte[] GetBytesBr()
		{
			byte[] result = new byte[6];
			BitConverter.GetBytes((UInt16) FirstRow).CopyTo(result, 0);
			BitConverter.GetBytes((UInt16) LastRow).CopyTo(result, 2);
			result[4] = (byte) FirstColumn;
			result[5] = (byte) LastColumn;
			return result;
		}

		/// <summary>
		/// Indicates whether the values of two specified <see cref="CellsRange"></see>
		/// objects are equal.
		/// </summary>
		/// <param name="left">A <see cref="CellsRange"></see> to test.</param>
		/// <param name="right">A <see cref="CellsRange"></see> to test.</param>
		/// <returns>
		/// true if left and right have the same value; otherwise, false.
		/// </returns>
		public static bool operator ==(CellsRange left, CellsRange right)
		{
			if (object.ReferenceEquals(left, right))
				return true;

			if (object.ReferenceEquals(left, null))
				return false;

			if (object.ReferenceEquals(right, null))
				return false;

			if ((left.FirstRow == right.FirstRow) && (left.LastRow == right.LastRow) &&
				(left.FirstColumn == right.FirstColumn) && (left.LastColumn == right.LastColumn))
				return true;
			return false;
		}

		/// <summary>
		/// Indicates whether the values of two specified <see cref="CellsRange"></see>
		/// objects are different.
		/// </summary>
		/// <param name="left">A <see cref="CellsRange"></see> to test.</param>
		/// <param name="right">A <see cref="CellsRange"></see> to test.</param>
		/// <returns>
		/// true if left and right have different values; otherwise, false.
		/// </returns>
		public static bool operator !=(CellsRange left, CellsRange right)
		{
			return !(left == right);
		}

		/// <summary>
		/// Returns whether this CellsRange and the specified object are equal.
		/// </summary>
		/// <param name="obj">The object to test against.</param>
		/// <returns>
		/// true if this CellsRange equals the specified object; otherwise, false.
		/// </returns>
		public override bool Equals(object obj)
		{
			if (obj == null)
				return false;

			if (obj is CellsRange)
				return (this == (CellsRange) obj);
			else
				return false;
		}

		/// <summary>
		/// Returns a hash code for this CellsRange.
		/// </summary>
		/// <returns>
		/// A hash code for this object. 
		/// </returns>
		public override int GetHashCode()
		{
			return FirstRow ^ LastRow ^ FirstColumn ^ LastColumn;
		}

		/// <summary>
		/// Returns a string containing a name of CellsRange.
		/// </summary>
		/// <returns>
		/// A string contains a name of CellsRange
		/// </returns>
		public override string ToString()
		{
			StringBuilder name = new StringBuilder();
			name.Append(StateAutomatons.ColumnLetterPart((uint) FirstColumn)).Append((((uint) (FirstRow + 1)).ToString()));
			name.Append(':');
			name.Append(StateAutomatons.ColumnLetterPart((uint) LastColumn)).Append((((uint) (LastRow + 1)).ToString()));
			return name.ToString();
		}

		/// <summary>
		/// Returns expression for valid excel range.
		/// </summary>
		/// <returns>Returns expression for valid excel range.</returns>
		internal string AsR1C1Expression()
		{
			if (FirstRow == LastRow)
			{
				if (FirstColumn == LastColumn)
				{
					StringBuilder rangeName = new StringBuilder();
					rangeName.Append(StateAutomatons.ColumnLetterPart((uint)FirstColumn)).Append(((uint)(FirstRow + 1)).ToString());
					return rangeName.ToString();
				}
			}
            return this.ToString();
        }
	}
}
