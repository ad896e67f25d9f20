/*
 * Builds and reads a record that holds one column of cell values for an inclusive row range. One
 * constructor encodes each cell of a Worksheet through ValueEncoder according to its cell kind.
 * The other concatenates already-encoded chunks from a ChunkList. Both write the row bytes and the
 * column first, then prepend the content length and type code 90, so the header is assembled last.
 * GetCellValue walks the encoded values one by one from Offset + 4, because string entries vary in
 * length and no per-row index is stored.
 */
using System;
using System.Text;
using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.Constants;

internal class CellBlockRecord : FlaggedRecord
{
	internal CellBlockRecord(byte[] data) : this(data, 0)
	{
	}

	internal CellBlockRecord(byte[] data, uint pos) : base(data, pos)
	{
	}

	internal CellBlockRecord( byte rowMin, byte rowMax, ushort col, Worksheet worksheet )
	{
		// Content layout: the last row byte, the first row byte, the two-byte column, then one
		// encoded value per row.
		ByteWriter mem = new ByteWriter();
		mem.Add( rowMax );
		mem.Add( rowMin );

		byte[] temp = BitConverter.GetBytes( col );
		mem.AddRange( temp );

		// Rows are inclusive at both ends, so rowMin 2 and rowMax 4 visit three rows. A cell kind
		// not listed falls to default and adds no bytes for that row.
		for ( int i = rowMin; i <= rowMax; i++ )
		{
			CellType cellType = worksheet[ col, i ].cellKind;

			switch( cellType )
			{
				case CellType.LABEL:
				case CellType.LABELSST:
					mem.AddRange( ValueEncoder.EncodeString( worksheet[ col, i ].stringValue ) );
					break;

				case CellType.BOOLERR:
					// An error string starts with '#', so the first character chooses between the
					// error and boolean encodings. An empty stringValue throws here.
					if ( worksheet[ col, i ].stringValue[0] == '#' )
						mem.AddRange( ValueEncoder.EncodeError( worksheet[ col, i ].stringValue ) );
					else
						mem.AddRange( ValueEncoder.EncodeBoolean( worksheet[ col, i ].stringValue ) );
					break;

				case CellType.BLANK:
					mem.AddRange( ValueEncoder.EncodeBlank() );
					break;

				case CellType.RK:
				case CellType.NUMBER:
					mem.AddRange( ValueEncoder.EncodeDouble( worksheet[ col, i ].NumericValue ) );
					break;

				case CellType.FORMULA:
					// For a formula, the cached value type code picks the encoder: 0 string, 1
					// boolean, 2 error, 3 blank, and any other code a double.
					byte formulaCachedValueType = worksheet[ col, i ].valueTypeCode;

					switch( formulaCachedValueType )
					{
						case 0:
							mem.AddRange( ValueEncoder.EncodeString( worksheet[ col, i ].stringValue ) );
							break;

						case 1:
							mem.AddRange( ValueEncoder.EncodeBoolean( worksheet[ col, i ].stringValue ) );
							break;

						case 2:
							mem.AddRange( ValueEncoder.EncodeError( worksheet[ col, i ].stringValue ) );
							break;

						case 3:
							mem.AddRange( ValueEncoder.EncodeBlank() );
							break;

						default:
							mem.AddRange( ValueEncoder.EncodeDouble( worksheet[ col, i ].NumericValue ) );
							break;
					}

					break;
				
				default:
					break;
			}// switch
		}// for

		// record length
		mem.InsertRange(0, BitConverter.GetBytes((ushort)mem.Length));

		// record type
		mem.InsertRange(0, BitConverter.GetBytes( (ushort)90 ));

		// The length is inserted first and the type code is then put in front of it, giving type,
		// length, content. The length counts content only, because it is taken before either
		// insert.
		this.Data = mem.ToArray();
	}

	internal CellBlockRecord( byte rowMin, byte rowMax, ushort col, ChunkList recordingBuffer )
	{
		ByteWriter mem = new ByteWriter();
		mem.Add( rowMax );
		mem.Add( rowMin );

		byte[] temp = BitConverter.GetBytes( col );
		mem.AddRange( temp );

		// Chunks are appended in list order, and their count is not checked against the row range
		// written above.
		for ( int j = 0; j < recordingBuffer.Count; j++ )
		{
			mem.AddRange( recordingBuffer[j] );
		}

		// record length
		mem.InsertRange(0, BitConverter.GetBytes((ushort)mem.Length));

		// record type
		mem.InsertRange(0, BitConverter.GetBytes( (ushort)90 ));

		this.Data = mem.ToArray();
	}

	public ushort RowFlags
	{ 
		get 
		{
			return this.ReadByte(0);
		}
	}

	public ushort ColumnFlags
	{ 
		get 
		{
			return this.ReadByte(1);
		}
	}

	public ushort Format
	{
		get
		{
			return this.ReadUInt16(2);
		}
	}

	public object GetCellValue( int address )
	{
		// address is a row number, and rows outside the range ColumnFlags..RowFlags return null.
		// count is the row's zero-based position; for example, ColumnFlags 3 and address 5 give
		// count 2.
		if ( address < ColumnFlags )
			return null;

		if ( address > RowFlags )
			return null;

		int count = address - ColumnFlags;
		ushort pos = (ushort )(Offset + 4);

		// Every entry starts with a type byte, and entries are skipped until position count is
		// reached. Fixed-size types advance 9 bytes: the type byte plus 8 value bytes.
		for ( int currIter = 0; currIter <= RowFlags - ColumnFlags; currIter++ )
		{
			byte type = Data[ pos ];
			object val;
			StringRecord asuti;
			ushort ushortLen;

			switch( type )
			{
				case 0:
					pos += 9;
					val = null;
					break;

				case 1:
					val = BitConverter.ToDouble( Data, pos + 1 );
					pos += 9;
					break;

				case 2:
					// With IsEnabled, StringRecord parses the text and pos skips its TotalSize
					// plus the type byte; a TotalSize of 7 advances pos by 8.
					if ( IsEnabled )
					{
						asuti = new StringRecord( Data, pos + 1u );
						val = asuti.Text;
						pos += (ushort)(asuti.TotalSize + 1u);
					}
					else
					{
						// This branch reads the length byte and the text that follows it at
						// pos.
						ushortLen = Data[ pos + 1 ];
						// Encoding.Default is the system's default code page, so the decoded text
						// depends on the machine. A length of 5 advances pos by 7.
						val = Encoding.Default.GetString( Data, pos + 2, ushortLen);
						pos += (ushort)(ushortLen + 2);
					}
					break;

				case 4:
					if ( Data[ pos + 1 ] == 0 )
						val = false;
					else
						val = true;

					pos += 9;
					break;

				case 16:
					val = (FORMULAERROR)Data[ pos + 1 ];
					pos += 9;
					break;

				// An unrecognised type byte is skipped as a 9-byte entry and reads as null.
				default:
					val = null;
					pos += 9;
					break;
			}

			if ( currIter == count )
				return val;
		}

		return null;
	}
}
