/// <summary>
/// Reads a double at data offset 0 and exposes it both raw and converted from inches to points
/// through CellConversionHelper.
/// </summary>
internal class NumericRecord : BiffRecord2
{
	internal NumericRecord( byte[] buffer ) : this( buffer, 0 ) {}
	internal NumericRecord( byte[] buffer, uint offset ) : base( buffer, offset ) {}

	public double RawValue
	{
		get
		{
			return this.ReadDouble( 0 );
		}
	}

	public double Value
	{
		get
		{
			return CellConversionHelper.InchesToPoints( this.RawValue );
		}
	}
}
