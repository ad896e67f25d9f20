/// <summary>
/// A string token: a code byte followed by a string record, read from a buffer or encoded from
/// text.
/// </summary>
internal class StringToken : ValuePtgBase
{
	private StringRecord stringRecord;

	internal StringToken(byte[] buffer, ushort position) : base(buffer, position)
	{
		this.stringRecord = new StringRecord(buffer, position + 1u, false);
		// One extra byte counts the leading code byte, so a 10-byte string record makes an 11-byte
		// token.
		base.size = (ushort)(this.stringRecord.TotalSize + 1u);
	}

	internal StringToken(string text) : base(23)
	{
		ByteWriter writer = new ByteWriter();
		writer.Add(23);
		writer.AddRange(StringCodec.EncodeShortString(text));
		base.size = (ushort)writer.Length;
		this.data = writer.ToArray();
	}

	internal override object GetValue()
	{
		return this.stringRecord.Text;
	}

	public override string ToString()
	{
		return StringDecoder.Decode(XorHelper.XorString("\u0891", 61333), 59174) + this.stringRecord.Text + StringDecoder.Decode(XorHelper.XorString("\u0891", 61333), 59174);
	}
}
