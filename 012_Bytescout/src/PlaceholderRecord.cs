/// <summary>
/// Declares no fields of its own; its constructors only pass the data and position to the base.
/// </summary>
internal class PlaceholderRecord : BiffRecord2
{
	internal PlaceholderRecord(byte[] data, uint pos)
		: base(data, pos)
	{
	}

	internal PlaceholderRecord(byte[] data)
		: this(data, 0)
	{
	}
}
