/// <summary>
/// Wraps a record with no accessors beyond those its base class provides.
/// </summary>
internal class ReservedRecord : BiffRecord2
{
	internal ReservedRecord( byte[] buffer ) : this( buffer, 0 ) {}
	internal ReservedRecord( byte[] buffer, uint offset ) : base( buffer, offset ) {}
}
