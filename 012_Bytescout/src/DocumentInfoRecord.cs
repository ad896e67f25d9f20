/// <summary>
/// Reads a record's sheet index, first row and last row as 16-bit words at data offsets 0, 2 and 4,
/// a 32-bit size at 6, and a short-string caption starting at data offset 8.
/// </summary>
internal class DocumentInfoRecord : BiffRecord2
{
	internal DocumentInfoRecord( byte[] buffer ) : this( buffer, 0 ) {}
	internal DocumentInfoRecord( byte[] buffer, uint offset ) : base( buffer, offset ) {}

	public ushort SheetIndex
	{
        get
        {
            return this.ReadUInt16(0);
        }
	}

	public ushort FirstRow
	{
        get
        {
            return this.ReadUInt16(2);
        }
	}

	public ushort LastRow
	{
        get
        {
            return this.ReadUInt16(4);
        }
	}

	public uint Size
	{
		get
		{
            return this.ReadUInt32( 6 );
		}
	}

    public string Caption
    {
        get
        {
            return StringCodec.ReadShortString( this.Data, base.DataOffset + 8 );
        }
    }
}
