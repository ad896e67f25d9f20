/*
 * Reads a shared string record. Its text is decoded either by a StringRecord at the record offset
 * or by ReadString from data offset 4, depending on IsEnabled. TextEncoding can be set by the
 * reader before Text is read, as FormulaRecord does.
 */
using System.Text;

internal class SharedStringRecord : FlaggedRecord
{
	internal SharedStringRecord(byte[] data) : this(data, 0u)
	{
	}

	private System.Text.Encoding encoding = System.Text.Encoding.Default;

	internal SharedStringRecord(byte[] data, uint offset) : base(data, offset)
	{
	}

	public System.Text.Encoding TextEncoding
	{
		get
		{
			return this.encoding;
		}
		set
		{
			this.encoding = value;
		}
	}

	public ushort Reserved
	{
		get
		{
			return this.ReadUInt16(0);
		}
	}

	public string Text
	{
		get
		{
			return this.IsEnabled ? new StringRecord(this.Data, (uint)this.Offset, true).Text : this.ReadString(4, true);
		}
	}
}
