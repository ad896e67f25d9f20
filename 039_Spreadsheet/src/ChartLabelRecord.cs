/// <summary>
/// THIS CLASS APPEARS IN THIS DLL ONLY. DO NOT USE IT IN YOUR APPLICATIONS.
/// Record holding a label string.
/// </summary>
class ChartLabelRecord : ShowFlagRecord
{
    internal ChartLabelRecord(byte[] data) : this(data, 0)
    {
    }

    internal ChartLabelRecord(byte[] data, uint offset) : base(data, offset)
    {
    }

    /// <summary>
    /// The label text.
    /// </summary>
    public string Label
    {
        get
        {
            if (this.IsEnabled)
            {
                return StringCodec.ReadOptionalString(recordData, bodyOffset);
            }
            else
                return StringCodec.ReadByteString(recordData, bodyOffset);
        }
    }

}
