/// <summary>
/// THIS CLASS APPEARS IN THIS DLL ONLY. DO NOT USE IT IN YOUR APPLICATIONS.
/// This class contains methods and properties for a record holding a name and a formatted text.
/// </summary>
internal class ChartTitleRecord : RecordBase
{
	private RecordHeader header;
	
	internal ChartTitleRecord(byte[] data) : this(data, 0)
	{			
	}

	internal ChartTitleRecord(byte[] data, uint offset) : base(data, offset)
	{						
		header = new RecordHeader(data, (int)offset);
	}
	
	public ushort NameLength
	{
		get {return ReadUInt16(12);}
	}
	public ushort ValueLength
	{
		get {return ReadUInt16(14);}
	}

    public string Name
    {
        get { return StringCodec.ReadUnicodeChars(recordData, BodyOffset + 16, NameLength); }
    }
	
	public string FormattedText
	{
		get
		{
			bool isWide = (recordData[BodyOffset + 16] & 1) == 1;
			
			int start = isWide ? BodyOffset + 17 + NameLength * 2 : BodyOffset + 17 + NameLength;
			return StringCodec.ReadUnicodeChars(recordData, start, ValueLength);
		}
	}
}
