/// <summary>
/// Exposes the record's title text, read from Offset as a short string when IsEnabled is true and
/// as a long string otherwise.
/// </summary>
internal class TitleRecord : FlaggedRecord
{
	#region Constructor
	internal TitleRecord(byte[] data, uint offset) : base(data, offset)
	{}


	internal TitleRecord(byte[] data) : this(data, 0)
	{}
	#endregion


	public string Title
	{
		get
		{
			if(IsEnabled)
				return	StringCodec.ReadShortString(Data, Offset);
			else
				return	StringCodec.ReadLongString(Data, Offset);
		}
	}
}
