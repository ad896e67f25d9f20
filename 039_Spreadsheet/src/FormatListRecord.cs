/// <summary>
/// THIS CLASS APPEARS IN THIS DLL ONLY. DO NOT USE IT IN YOUR APPLICATIONS.
/// Record holding a collection of formats.
/// </summary>
class FormatListRecord : ShowFlagRecord
{
    internal FormatListRecord(byte[] data) : this(data, 0)
	{
	}
    internal FormatListRecord(byte[] data, uint offset) : base(data, offset)
    {
    }

	/// <summary>
	/// The stored formats.
	/// </summary>
	public FormatCollection Formats
	{
		get
		{
			short stringLength = ReadInt16(0);

            if ((stringLength != 0) && (this.BodyLength < 100))
            {
                return new FormatCollection();
            }
            else
                return new FormatCollection(ReadBytes(2, this.BodyLength - 2), this.IsEnabled);
		}
	}
	
}
