/// <summary>
/// Reads a defined-name record: flags, shortcut key, name length, formula size and a writable scope
/// index sit at fixed data offsets, and the name starts 14 bytes in. Name returns a built-in name's
/// enum text when flag 0x0020 is set and the length is 1. Otherwise it reads NameLength characters
/// in the encoding chosen by the base IsEnabled flag. RawData skips the name, doubling its length
/// only for enabled records whose byte 14 has bit 0x01. It returns the rest of the data prefixed
/// with the 16-bit formula size, or null when that size is 0 or the span falls out of range.
/// </summary>
internal class DefinedNameRecord : FlaggedRecord
{
	internal DefinedNameRecord( byte[] buffer ) : this( buffer, 0 ) {}
	internal DefinedNameRecord( byte[] buffer, uint offset ) : base( buffer, offset ) {}

	public ushort RecordFlags
	{
		get
		{
			return this.ReadUInt16( 0 );
		}
	}


	public byte ShortcutKey
	{
		get
		{
			return this.ReadByte( 2 );
		}
	}


	public byte NameLength
	{
		get
		{
			return this.ReadByte( 3 );
		}
	}


	public ushort FormulaSize
	{
		get
		{
			return this.ReadUInt16( 4 );
		}
	}


	public ushort ScopeIndex
	{
		get
		{
			return this.ReadUInt16( 8 );
		}
		set
		{
			this.WriteUInt16( value, 8 );
		}
	}

	public string Name
	{
		get
		{
			if((this.RecordFlags & 0x0020) == 32 && this.NameLength == 1 )
			{
				byte chKey = this.ReadByte( 15 );
				return ((Bytescout.Spreadsheet.Constants.BuiltInNames)chKey).ToString();
			}

			if( base.IsEnabled )
			{
				return StringCodec.ReadCharacters( this.Data, base.DataOffset + 14, this.NameLength );
			}

			return StringCodec.ReadAnsiCharacters( this.Data, base.DataOffset + 14, this.NameLength );
		}
	}

	public byte[] RawData
	{
		get
		{
			bool Unicode = ( this.Data[ base.DataOffset + 14 ] & 0x01 ) == 0x01;
			int from = base.DataOffset + 15;

			if( base.IsEnabled )
			{
				if( Unicode )
				{
					from = from + this.NameLength * 2;
				}
				else
				{
					from = from + this.NameLength;
				}
			}
			else
			{
				from = from + this.NameLength;
			}

			if( this.FormulaSize <= 0 )
			{
				return null;
			}

			int length = base.DataSize - ( from - base.DataOffset );

			if( length < 0 || from > this.Data.Length - length )
			{
				return null;
			}

			byte[] n = new byte[length+2];

			System.BitConverter.GetBytes( this.FormulaSize ).CopyTo( n, 0 );

			System.Buffer.BlockCopy( this.Data, from, n, 2, length );

			System.BitConverter.GetBytes( this.FormulaSize ).CopyTo( n, 0 );

			return n;
		}
	}
}
