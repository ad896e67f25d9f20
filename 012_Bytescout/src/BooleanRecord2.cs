/// <summary>
/// Reads the record's first 16-bit data word as a flag that is true only when it equals exactly 1.
/// </summary>
internal class BooleanRecord2 : BiffRecord2
{
	internal BooleanRecord2( byte[] buffer ) : this( buffer, 0 ) {}
	internal BooleanRecord2( byte[] buffer, uint offset ) : base( buffer, offset ) {}

	public bool IsEnabled
	{
		get
		{
			return this.ReadUInt16( 0 ) == 1;
		}
	}
}
