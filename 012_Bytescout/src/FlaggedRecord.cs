/// <summary>
/// Extends the base record with an in-memory on/off flag, true by default, that is kept outside the
/// buffer.
/// </summary>
internal class FlaggedRecord : BiffRecord2
{
	private bool isEnabled = true;

	internal FlaggedRecord()
	{
	}

	internal FlaggedRecord(byte[] data)
		: this(data, 0u)
	{
	}

	internal FlaggedRecord(byte[] data, uint offset)
		: base(data, offset)
	{
	}

	public bool IsEnabled
	{
		get
		{
			return isEnabled;
		}
		set
		{
			isEnabled = value;
		}
	}
}
