/// <summary>
/// Holds 6-byte entries from data offset 4, indexed relative to SecondWord. Each entry is a 16-bit
/// index followed by an RK-encoded value decoded by RkValueRecord, so SecondWord+2 reads offsets 16
/// and 18. Offsets that fail the bounds tests return 0.
/// </summary>
internal class RangeTableRecord : WordTripleRecord
{
	internal RangeTableRecord( byte[] buffer, uint length ) : base( buffer, length ) {}
	internal RangeTableRecord( byte[] buffer ) : this( buffer, 0 ) {}

	public ushort GetEntryIndex( ushort index )
	{
		int offset = ( 4 + 6 * ( index - SecondWord ) );

		if( offset >= this.DataSize-2 )
		{
			return 0;
		}

		return this.ReadUInt16( offset );
	}

	public double GetEntryValue( ushort index )
	{
		int offset = ( 6 + 6 * ( index - SecondWord ) );

		if( offset > this.DataSize )
		{
			return 0;
		}

		return RkValueRecord.DecodeRkValue( this.ReadUInt32( offset ) );
	}

	public ushort TrailingCount { get { return this.ReadUInt16( this.DataSize-2 ); } }
}
