/// <summary>
/// Reads a record made of a 16-bit level word followed by a title string. IsEnabled picks how the
/// title is decoded: through a StringRecord at offset + 2, or as a long string at that same
/// position.
/// </summary>
internal class HeaderFooter : FlaggedRecord
{
	internal HeaderFooter(byte[] data) : this(data, 0u)
	{
	}

	internal HeaderFooter(byte[] data, uint offset) : base(data, offset)
	{
	}

	internal ushort Level
	{
		get
		{
			return this.ReadUInt16(0);
		}
	}

	internal string Title
	{
		get
		{
			if (this.IsEnabled)
			{
				return new StringRecord(this.Data, (uint)(this.Offset + 2), true).Text;
			}
			return StringCodec.ReadLongString(this.Data, this.Offset + 2);
		}
	}
}
