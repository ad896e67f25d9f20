/// <summary>
/// Record kept with no decoded fields.
/// </summary>
internal class PlaceholderRecord : BiffRecord2
{
	internal PlaceholderRecord(byte[] b, uint pos)
		: base(b, pos)
	{
	}

	internal PlaceholderRecord(byte[] b)
		: this(b, 0)
	{
	}
}
