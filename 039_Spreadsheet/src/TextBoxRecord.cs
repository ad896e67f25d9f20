/// <summary>
/// THIS CLASS APPEARS IN THIS DLL ONLY. DO NOT USE IT IN YOUR APPLICATIONS.
/// Record holding a positioned text.
/// </summary>
class TextBoxRecord : RecordBase
{
	internal TextBoxRecord(byte[] data) : this(data, 0)
	{
	}

	internal TextBoxRecord(byte[] data, uint offset) : base(data, offset)
	{
	}
	
	/// <summary>
	/// True if the first value is 1.
	/// </summary>
	public bool IsVisible
	{
		get {return (ReadUInt16(0) == 1);}
	}

	public ushort Left
	{
		get {return ReadUInt16(2);}
	}

	public ushort Top
	{
		get {return ReadUInt16(4);}
	}

	public string Text
	{
		get
		{
			ReferenceRecord2 reference = new ReferenceRecord2(recordData, (uint)(this.bodyOffset + 4));
			return reference.Text;
		}
	}

}
