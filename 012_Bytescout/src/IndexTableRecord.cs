/// <summary>
/// Maps an index to the 16-bit entry at 4 + 2 × (index − SecondWord), so SecondWord+1 reads offset
/// 6. Offsets reaching the final word return 0, and LastEntry reads that final word.
/// </summary>
internal class IndexTableRecord : WordTripleRecord
{
	internal IndexTableRecord( byte[] buffer, uint length ) : base( buffer, length ) {}
	internal IndexTableRecord( byte[] buffer ) : this( buffer, 0 ) {}

	public ushort GetEntry( ushort index )
	{
		int offset = ( 4 + 2 * ( index - SecondWord ) );

		if( offset >= this.DataSize-2 )
		{
			return 0;
		}

		return this.ReadUInt16( offset );
	}

	public ushort LastEntry { get { return this.ReadUInt16( this.DataSize-2 ); } }
}
