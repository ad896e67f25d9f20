/*
 * Parses a text worksheet range reference into this struct. The struct holds zero-based first and
 * last row and column indices, plus a relative/absolute flag for each of the four bounds.
 * GetCellRangeAddress first runs a character-by-character state machine over A1 text such as "B3",
 * "$A$1:C5", "A:C" or "2:4". Any SpreadsheetReferenceException raised there makes it retry the
 * original text with ParseR1C1Address, which reads forms like "R3C4" or "R[1]C[1]:R5C5". Both
 * parsers collect the current group in two StringBuilders, commit the first group at ':' and the
 * last group after the loop, then copy last bounds into first bounds still at -1.
 */
using System;
using System.Text;

namespace Bytescout.Spreadsheet.BaseClasses
{
	/// <summary>
	/// Worksheet range address
	/// </summary>
	public struct CellRangeAddress
	{
		/// <summary>
		/// First row in range
		/// </summary>
		public int FirstRow;

		/// <summary>
		/// Last row in range
		/// </summary>
		public int LastRow;

		/// <summary>
		/// First column in range
		/// </summary>
		public int FirstColumn;

		/// <summary>
		/// Last column in range
		/// </summary>
		public int LastColumn;

		/// <summary>
		/// Is first row relative
		/// </summary>
		public bool FirstRowRelative;

		/// <summary>
		/// Is last row relative
		/// </summary>
		public bool LastRowRelative;

		/// <summary>
		/// Is first column relative
		/// </summary>
		public bool FirstColumnRelative;

		/// <summary>
		/// Is last column relative
		/// </summary>
		public bool LastColumnRelative;

		/// <summary>
		/// Initiaize new range address object
		/// </summary>
		/// <param name="firstRow"></param>
		/// <param name="lastRow"></param>
		/// <param name="firstColumn"></param>
		/// <param name="lastColumn"></param>
		public CellRangeAddress(int firstRow, int lastRow, int firstColumn, int lastColumn)
		{
			// Bounds are stored as given, with no check of order or range; GetCellRangeAddress
			// passes -1 for each to mean "not read yet".
			FirstRow = firstRow;
			LastRow = lastRow;
			FirstColumn = firstColumn;
			LastColumn = lastColumn;

			// Every bound starts relative; the A1 parser clears a flag only when it meets '$',
			// while the R1C1 parser overwrites flags from its bracket state.
			FirstRowRelative = true;
			LastRowRelative = true;
			FirstColumnRelative = true;
			LastColumnRelative = true;
		}

		/// <summary>
		/// Get range address from A1 notation string
		/// </summary>
		/// <param name="A1Ref">A1 notation range</param>
		/// <returns>
		/// CellRangeAddress object
		/// </returns>
		public static CellRangeAddress GetCellRangeAddress(string A1Ref)
		{
			// Upper-casing lets lowercase letters pass the 'A'..'Z' test below, so "b3" parses
			// like "B3".
			string strA1Ref = A1Ref.ToUpper();
			CellRangeAddress cra;
			try
			{
				// These record that the group before the colon had no row digits ("A:C") or no
				// column letters ("2:4"); the final checks use them to reject mixed forms such as
				// "A:C5".
				bool isFirstColumnParsing = false;
				bool isFirstRowParsing = false;

				StringBuilder sbRowNumber = new StringBuilder();
				StringBuilder sbColNumber = new StringBuilder();


				cra = new CellRangeAddress(-1, -1, -1, -1);
				// Once the colon has been passed, '$' markers clear the Last... flags instead of
				// the First... flags.
				bool isLastGroup = false;

				ByteArrayUtil.ReferenceParseState state = ByteArrayUtil.ReferenceParseState.Start;
				for (int i = 0; i < strA1Ref.Length; i++)
				{
					// The colon commits the first group: row digits become a zero-based index, so
					// "B3:" gives FirstRow 2, and column letters go through
					// CellConversionHelper.FromColumnName.
					if (strA1Ref[i] == ':')
					{
						if (sbRowNumber.Length > 0)
						{
							cra.FirstRow = int.Parse(sbRowNumber.ToString()) - 1;
						}
						else
						{
							isFirstRowParsing = true;
						}
						if (sbColNumber.Length > 0)
						{
							cra.FirstColumn = CellConversionHelper.FromColumnName(sbColNumber.ToString());
						}
						else
						{
							isFirstColumnParsing = true;
						}

						// move next!
						isLastGroup = true;
						sbRowNumber.Remove(0, sbRowNumber.Length);
						sbColNumber.Remove(0, sbColNumber.Length);

						state = ByteArrayUtil.ReferenceParseState.Start;
						// Advancing i here makes the switch below handle the character after the
						// colon in this same iteration, so the colon never reaches the state
						// machine.
						i++;
					}

					switch (state)
					{
							// #### Right after colon
						case ByteArrayUtil.ReferenceParseState.Start:
							// 0x41..0x5A is 'A' to 'Z'; a group may also start with a digit, which
							// allows row-only references like "2:4".
							if (strA1Ref[i] > 0x40 && strA1Ref[i] < 0x5b)
							{
								sbColNumber.Append(strA1Ref[i]);
								state = ByteArrayUtil.ReferenceParseState.InColumnName;
							}
							else if (char.IsDigit(strA1Ref, i))
							{
								sbRowNumber.Append(strA1Ref[i]);
								state = ByteArrayUtil.ReferenceParseState.InRowNumber;
							}
							else if (strA1Ref[i] == '$')
							{
								// A leading '$' is resolved in the next state: before a letter it
								// makes the column absolute, before a digit the row, as in
								// "$2:$4".
								state = ByteArrayUtil.ReferenceParseState.BeforeAbsoluteColumn;
							}
							else
							{
								throw new SpreadsheetReferenceException(ErrorMessages.ReferenceError + "Invalid format of range reference '" + A1Ref + "' - does not match A1 notation!");
							}
							break;

							// #### Inside column name ($A|$A1|A)
						case ByteArrayUtil.ReferenceParseState.InColumnName:
							if (strA1Ref[i] > 0x40 && strA1Ref[i] < 0x5b)
							{
								sbColNumber.Append(strA1Ref[i]);
								state = ByteArrayUtil.ReferenceParseState.InColumnName;
							}
							else if (char.IsDigit(strA1Ref, i))
							{
								sbRowNumber.Append(strA1Ref[i]);
								state = ByteArrayUtil.ReferenceParseState.InRowNumber;
							}
							else if (strA1Ref[i] == '$')
							{
								// A '$' after column letters may only precede row digits, so this
								// state accepts nothing else.
								state = ByteArrayUtil.ReferenceParseState.BeforeAbsoluteRow;
							}
							else
							{
								throw new SpreadsheetReferenceException(ErrorMessages.ReferenceError + "Invalid format of range reference '" + A1Ref + "' - does not match A1 notation!");
							}

							break;

							// #### Right after first dollar ($|$A|$A$1|$AA1)
						case ByteArrayUtil.ReferenceParseState.BeforeAbsoluteColumn:
							if (strA1Ref[i] > 0x40 && strA1Ref[i] < 0x5b)
							{
								if (isLastGroup)
								{
									cra.LastColumnRelative = false;
								}
								else
								{
									cra.FirstColumnRelative = false;
								}
								sbColNumber.Append(strA1Ref[i]);
								state = ByteArrayUtil.ReferenceParseState.InColumnName;
							}
							else if (char.IsDigit(strA1Ref, i))
							{
								if (isLastGroup)
								{
									cra.LastRowRelative = false;
								}
								else
								{
									cra.FirstRowRelative = false;
								}
								sbRowNumber.Append(strA1Ref[i]);
								state = ByteArrayUtil.ReferenceParseState.InRowNumber;
							}
							else
							{
								throw new SpreadsheetReferenceException(ErrorMessages.ReferenceError + "Invalid format of range reference '" + A1Ref + "' - does not match A1 notation!");
							}
							break;

							// #### Right after second dollar ($A$|$A$1)
						case ByteArrayUtil.ReferenceParseState.BeforeAbsoluteRow:
							if (char.IsDigit(strA1Ref, i))
							{
								if (isLastGroup)
								{
									cra.LastRowRelative = false;
								}
								else
								{
									cra.FirstRowRelative = false;
								}
								sbRowNumber.Append(strA1Ref[i]);
								state = ByteArrayUtil.ReferenceParseState.InRowNumber;
							}
							else
							{
								throw new SpreadsheetReferenceException(ErrorMessages.ReferenceError + "Invalid format of range reference '" + A1Ref + "' - does not match A1 notation!");
							}
							break;

							// #### Inside row number (A1|$A$1|1)
						case ByteArrayUtil.ReferenceParseState.InRowNumber:
							// Once row digits start, only digits may follow in the group, so "3B"
							// throws.
							if (char.IsDigit(strA1Ref, i))
							{
								sbRowNumber.Append(strA1Ref[i]);
							}
							else
							{
								throw new SpreadsheetReferenceException(ErrorMessages.ReferenceError + "Invalid format of range reference '" + A1Ref + "' - does not match A1 notation!");
							}
							break;
					}
				}

				// The last group is still in the builders here. With "2:4" the first group had no
				// column, so the range spans columns up to 255; with "A:C" it spans rows up to
				// 0xffff.
				if (sbRowNumber.Length > 0)
				{
					if (isFirstRowParsing)
					{
						throw new SpreadsheetReferenceException(ErrorMessages.ReferenceError + "Invalid format of range reference '" + A1Ref + "' - does not match A1 notation!");
					}
					cra.LastRow = int.Parse(sbRowNumber.ToString()) - 1;
					if (isFirstColumnParsing)
					{
						cra.LastColumn = 255;
					}
				}
				if (sbColNumber.Length > 0)
				{
					if (isFirstColumnParsing)
					{
						throw new SpreadsheetReferenceException(ErrorMessages.ReferenceError + "Invalid format of range reference '" + A1Ref + "' - does not match A1 notation!");
					}
					cra.LastColumn = CellConversionHelper.FromColumnName(sbColNumber.ToString());
					if (isFirstRowParsing)
					{
						cra.LastRow = 0xffff;
					}
				}

				// A single cell or a whole-column range leaves FirstRow at -1. For "B3" FirstRow
				// becomes LastRow, 2; for "A:C" LastRow is 0xffff, so FirstRow becomes 0. The
				// relative flag is taken from the last bound.
				if (cra.FirstRow == -1)
				{
					if (cra.LastRow == 0xffff)
						cra.FirstRow = 0;
					else
						cra.FirstRow = cra.LastRow;
					cra.FirstRowRelative = cra.LastRowRelative;
				}
				// Same rule for columns: "2:4" has LastColumn 255, so FirstColumn becomes 0.
				if (cra.FirstColumn == -1)
				{
					if (cra.LastColumn == 255)
						cra.FirstColumn = 0;
					else
						cra.FirstColumn = cra.LastColumn;
					cra.FirstColumnRelative = cra.LastColumnRelative;
				}
			}
			catch (SpreadsheetReferenceException)
			{
				// Any format error from the A1 pass discards the partial result and reparses the
				// original text as R1C1, which upper-cases it itself; exceptions from that attempt
				// propagate.
				cra = ParseR1C1Address(A1Ref);
			}
			return cra;
		}

		/// <summary>
		/// Get range address from R1C1 notation string
		/// sample 'R1C1' - will get address for the first cell
		/// sample 'R1C1:R10C10' - will get address for the range of first 10 rows and 10 columns
		/// </summary>
		/// <param name="R1C1Ref">R1C1 notation range</param>
		/// <returns>
		/// CellRangeAddress object
		/// </returns>
		internal static CellRangeAddress ParseR1C1Address(string R1C1Ref)
		{
			string s = R1C1Ref.ToUpper();
			CellRangeAddress ret;
			// flrn records whether the current group's column number was bracketed, and rlrn does
			// the same for the row; both are reset at the colon so each group gets its own flags.
			bool flrn = false, rlrn = false;
			bool isFirstColumnParsing = false;
			bool isFirstRowParsing = false;

			StringBuilder sbRowNumber = new StringBuilder();
			StringBuilder sbColNumber = new StringBuilder();

			ret = new CellRangeAddress(-1, -1, -1, -1);
			ByteArrayUtil.ReferenceParseState state = ByteArrayUtil.ReferenceParseState.Start;
			for (int i = 0; i < s.Length; i++)
			{
				// At the colon the first group is committed minus one, so "R3C4:" gives FirstRow 2
				// and FirstColumn 3, and its bracket flags become the relative flags; an absent
				// part sets the matching ...Parsing flag instead.
				if (s[i] == ':')
				{
					if (sbRowNumber.Length > 0)
					{
						ret.FirstRow = int.Parse(sbRowNumber.ToString()) - 1;
						ret.FirstRowRelative = rlrn;
					}
					else
					{
						isFirstRowParsing = true;
					}
					if (sbColNumber.Length > 0)
					{
						ret.FirstColumn = int.Parse(sbColNumber.ToString()) - 1;
						ret.FirstColumnRelative = flrn;
					}
					else
					{
						isFirstColumnParsing = true;
					}
					flrn = false;
					rlrn = false;
					sbRowNumber.Remove(0, sbRowNumber.Length);
					sbColNumber.Remove(0, sbColNumber.Length);
					state = ByteArrayUtil.ReferenceParseState.Start;

					// Skip :
					i++;
				}

				switch (state)
				{
						// #### Right after colon
					case ByteArrayUtil.ReferenceParseState.Start:
						// Each group must start with 'R' or 'C'. After a closing bracket the state
						// returns here, which is how "R[1]C[1]" moves from the row part to the
						// column part.
						if (s[i] == 'C')
							state = ByteArrayUtil.ReferenceParseState.BeforeColumnNumber;
						else if (s[i] == 'R')
							state = ByteArrayUtil.ReferenceParseState.InRowNumber;
						else
							throw new SpreadsheetReferenceException(ErrorMessages.ReferenceError + "Invalid format of range reference '" + R1C1Ref + "' - does not match A1 notation!");
						break;

						// #### Inside row number
					case ByteArrayUtil.ReferenceParseState.InRowNumber:
						// '[' is accepted only before any digit, and '-' only right after '[', so
						// "R[-2]" collects "-2" while "R-2" throws. The 'C' branch needs at least
						// one digit, so a bare "RC" is rejected.
						if (char.IsDigit(s, i))
						{
							sbRowNumber.Append(s[i]);
						}
						else if (s[i] == '[' && sbRowNumber.Length == 0)
						{
							rlrn = true;
						}
						else if (s[i] == '-' && sbRowNumber.Length == 0 && rlrn)
						{
							sbRowNumber.Append(s[i]);
						}
						else if (s[i] == ']' && sbRowNumber.Length > 0 && rlrn)
						{
							state = ByteArrayUtil.ReferenceParseState.Start;
						}
						else if (s[i] == 'C' && sbRowNumber.Length > 0)
						{
							state = ByteArrayUtil.ReferenceParseState.BeforeColumnNumber;
						}
						else
							throw new SpreadsheetReferenceException(ErrorMessages.ReferenceError + "Invalid format of range reference '" + R1C1Ref + "' - does not match A1 notation!");
						break;

						// #### Inside column number
					case ByteArrayUtil.ReferenceParseState.BeforeColumnNumber:
						// This mirrors the row part but has no move to another letter, so an
						// unbracketed column number must end the group at a colon or at the end of
						// the text.
						if (char.IsDigit(s, i))
						{
							sbColNumber.Append(s[i]);
						}
						else if (s[i] == '[' && sbColNumber.Length == 0)
						{
							flrn = true;
						}
						else if (s[i] == '-' && sbColNumber.Length == 0 && flrn)
						{
							sbColNumber.Append(s[i]);
						}
						else if (s[i] == ']' && sbColNumber.Length > 0 && flrn)
						{
							state = ByteArrayUtil.ReferenceParseState.Start;
						}
						else
							throw new SpreadsheetReferenceException(ErrorMessages.ReferenceError + "Invalid format of range reference '" + R1C1Ref + "' - does not match A1 notation!");
						break;
				}
			}

			// The last group is committed with the same minus one. Row-only ranges ("R2:R5") get
			// LastColumn 0x4000, column-only ranges get LastRow 0x100000, and mixing the two kinds
			// throws.
			if (sbRowNumber.Length > 0)
			{
				if (isFirstRowParsing)
				{
					throw new SpreadsheetReferenceException(ErrorMessages.ReferenceError + "Invalid format of range reference '" + R1C1Ref + "' - does not match A1 notation!");
				}
				ret.LastRow = int.Parse(sbRowNumber.ToString()) - 1;
				ret.LastRowRelative = rlrn;
				if (isFirstColumnParsing)
				{
					ret.LastColumn = 0x4000;
				}
			}
			if (sbColNumber.Length > 0)
			{
				if (isFirstColumnParsing)
				{
					throw new SpreadsheetReferenceException(ErrorMessages.ReferenceError + "Invalid format of range reference '" + R1C1Ref + "' - does not match A1 notation!");
				}
				ret.LastColumn = int.Parse(sbColNumber.ToString()) - 1;
				ret.LastColumnRelative = flrn;
				if (isFirstRowParsing)
				{
					ret.LastRow = 0x100000;
				}
			}

			// No reset to 0 happens here. "R2:R5" ends with FirstColumn equal to LastColumn,
			// 0x4000, and a single cell "R3C4" gets first bounds equal to its last, row 2 and
			// column 3.
			if (ret.FirstRow == -1)
			{
				ret.FirstRow = ret.LastRow;
				ret.FirstRowRelative = ret.LastRowRelative;
			}
			if (ret.FirstColumn == -1)
			{
				ret.FirstColumn = ret.LastColumn;
				ret.FirstColumnRelative = ret.LastColumnRelative;
			}

			return ret;
		}
	}
}
