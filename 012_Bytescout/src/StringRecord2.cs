/// <summary>
/// Reads a character count at data offset 12 and a byte length at 14. SimpleText reads CharCount
/// characters from offset 16. Text checks bit 0x01 of the byte at 16, then skips 17 plus CharCount
/// bytes, with the count doubled when the bit is set. It reads ByteLength characters from there, so
/// 5 wide characters start it at 27.
/// </summary>
internal class StringRecord2 : BiffRecord2
{
	private RecordBuffer stringoffsettransfer;

	internal StringRecord2( byte[] buffer ) : this( buffer, 0 ) {}
	internal StringRecord2( byte[] buffer, uint offset ) : base( buffer, offset ) { stringoffsettransfer = new RecordBuffer( buffer, (int) offset ); }

	public ushort CharCount
	{
		get
		{
			return this.ReadUInt16( 12 );
		}
	}


	public ushort ByteLength
	{
		get
		{
			return this.ReadUInt16( 14 );
		}
	}

	public string SimpleText
	{
		get
		{
			return StringCodec.ReadCharacters( this.Data, base.DataOffset + 16, CharCount );
		}
	}

    public string Text
    {
        get
        {
            bool wide = ( this.Data[base.DataOffset + 16] & 0x01 ) == 0x01;
            int offset = wide ? base.DataOffset + 17 + CharCount * 2 : base.DataOffset + 17 + CharCount;
            return StringCodec.ReadCharacters( this.Data, offset, ByteLength );
        }
    }
}
