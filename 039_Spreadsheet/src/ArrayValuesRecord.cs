/*
 * Builds and reads a record holding a run of cell values for one block: two bound bytes, a 16-bit
 * block number, then one tagged entry per value. One constructor turns worksheet cells into
 * entries through RecordBuilder, another concatenates entries already built, and both prepend the
 * code 0x005A and the body length. ReadCellValue walks the entries in order, because string
 * entries vary in length, until it reaches the requested position.
 */
using System;

using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.Constants;

internal class ArrayValuesRecord : ShowFlagRecord
{
	internal ArrayValuesRecord(byte[] inbuffer) : this(inbuffer, 0) { }

	internal ArrayValuesRecord(byte[] inbuffer, uint startOffset) : base(inbuffer, startOffset) { }

	/// <summary>
	/// Reads cells sheet[blockNumber, i] for i from minRow to maxRow.
	/// </summary>
	internal ArrayValuesRecord(byte minRow, byte maxRow, ushort blockNumber, Worksheet sheet)
	{
		ByteList tmpBuffer = new ByteList();
		// The upper bound is written first, so FirstColumn later returns maxRow and LastColumn
		// returns minRow.
		tmpBuffer.Add(maxRow);
		tmpBuffer.Add(minRow);
		tmpBuffer.AddRange(BitConverter.GetBytes(blockNumber));

		for (int i = minRow; i <= maxRow; i++)
		{
			switch (sheet[(int)blockNumber, i].cellKind)
			{
				case CellType.BLANK:
					tmpBuffer.AddRange(RecordBuilder.BuildBlankRecord());
					break;
				case CellType.NUMBER:
				case CellType.RK:
					tmpBuffer.AddRange(RecordBuilder.BuildNumberRecord(sheet[(int)blockNumber, i].NumericValue));
					break;
				case CellType.LABELSST:
				case CellType.LABEL:
					tmpBuffer.AddRange(RecordBuilder.BuildStringRecord(sheet[(int)blockNumber, i].stringValue));
					break;
				case CellType.BOOLERR:
					// A BOOLERR cell whose text starts with '#' is stored as an error code, and
					// any other text becomes a boolean.
					if (sheet[(int)blockNumber, i].stringValue[0] == '#')
						tmpBuffer.AddRange(RecordBuilder.BuildErrorCodeRecord(sheet[(int)blockNumber, i].stringValue));
					else
						tmpBuffer.AddRange(RecordBuilder.BuildBoolRecord(sheet[(int)blockNumber, i].stringValue));
					break;
				case CellType.FORMULA:
					switch (sheet[(int)blockNumber, i].valueTypeCode)
					{
						case 0: // string
							tmpBuffer.AddRange(RecordBuilder.BuildStringRecord(sheet[(int)blockNumber, i].stringValue));
							break;
						case 1: // boolean
							tmpBuffer.AddRange(RecordBuilder.BuildBoolRecord(sheet[(int)blockNumber, i].stringValue));
							break;
						case 2: // error
							tmpBuffer.AddRange(RecordBuilder.BuildErrorCodeRecord(sheet[(int)blockNumber, i].stringValue));
							break;
						case 3: // blank
								tmpBuffer.AddRange(RecordBuilder.BuildBlankRecord());
							break;
						default: // numeric
							tmpBuffer.AddRange(RecordBuilder.BuildNumberRecord(sheet[(int)blockNumber, i].NumericValue));
							break;
					}
					break;
			}
		}
		// The length is taken before either insertion, so it counts the body only. Inserting it
		// first and the code second leaves the order code, length, body.
		tmpBuffer.InsertRange(0, BitConverter.GetBytes((ushort)tmpBuffer.Count));
		tmpBuffer.InsertRange(0, BitConverter.GetBytes((ushort)0x005A));

		recordData = tmpBuffer.ToArray();
	}

	/// <summary>
	/// Entries are copied as given, and nothing checks that their number matches maxRow - minRow +
	/// 1.
	/// </summary>
	internal ArrayValuesRecord(byte minRow, byte maxRow, ushort blockNumber, ByteArrayList records)
	{
		ByteList tmpBuffer = new ByteList();
		tmpBuffer.Add(maxRow);
		tmpBuffer.Add(minRow);
		tmpBuffer.AddRange(BitConverter.GetBytes(blockNumber));

		for (int i = 0; i < records.Count; i++)
		{
			tmpBuffer.AddRange(records[i]);
		}
		tmpBuffer.InsertRange(0, BitConverter.GetBytes((ushort)tmpBuffer.Count));
		tmpBuffer.InsertRange(0, BitConverter.GetBytes((ushort)0x005A));

		recordData = tmpBuffer.ToArray();
	}

	public ushort FirstColumn
	{
		get { return ReadByte(0); }
	}

	public ushort LastColumn
	{
		get { return ReadByte(1); }
	}

	public ushort RowIndex
	{
		get { return ReadUInt16(2); }
	}

	public object ReadCellValue(int col)
	{
		// LastColumn is the lower bound and FirstColumn the upper one, in the order the
		// constructors write them.
		if (col < LastColumn || col > FirstColumn)
			return null;

		// For bounds 2 to 5 and col 4, i is 2, so the third entry is returned.
		int i = col - LastColumn;

		// Entries start after the two bound bytes and the block number word.
		ushort index = (ushort)(bodyOffset + 4);
		for (int count = 0; count <= FirstColumn - LastColumn; count++)
		{
			object value;
			switch (recordData[index])
			{
				case 0x00: // empty
					// Fixed-size entries take the tag byte plus eight data bytes.
					index += 9;
					value = null;
					break;
				case 0x01: // number
					value = BitConverter.ToDouble(recordData, index + 1);
					index += 9;
					break;
				case 0x02: // string
					// With IsEnabled the string is parsed by ReferenceRecord2 and skipped by its
					// TotalSize plus the tag byte. Otherwise a single length byte comes before
					// text decoded with Encoding.Default.
					if (IsEnabled)
					{
						ReferenceRecord2 str = new ReferenceRecord2(recordData, index + 1u);
						value = str.Text;
						index += (ushort)(str.TotalSize + 1u);
					}
					else
					{
						ushort length = recordData[index + 1];
						value = System.Text.Encoding.Default.GetString(recordData, index + 2, length);
						index += (ushort)(length + 2);
					}
					break;
				case 0x04: // boolean
					if (recordData[index + 1] == 0)
						value = false;
					else
						value = true;
					index += 9;
					break;
				case 0x10: // error
					value = (FORMULAERROR)recordData[index + 1];
					index += 9;
					break;
				default:
					value = null;
					index += 9;
					break;
			}
			if (count == i) return value;
		}
		return null;
	}
}
