/*
 * Reads a font record's charset byte and name. The IsEnabled flag picks either the Unicode or the
 * ANSI short-string reader for the name.
 */
using System.Text;
using Bytescout.Spreadsheet.Structures;

internal class FontRecord : WordTripleRecord
{
	internal FontRecord(byte[] data) : this(data, 0u)
	{
	}

	private System.Text.Encoding encoding = System.Text.Encoding.Default;

	internal FontRecord(byte[] data, uint offset) : base(data, offset)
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

	public byte Charset
	{
		get
		{
			return base.ReadByte(6);
		}
	}

	public string Name
	{
		get
		{
			if (this.IsEnabled)
			{
				return StringCodec.ReadShortString(this.Data, this.Offset + 6);
			}
			return StringCodec.ReadShortAnsiString(this.Data, this.Offset + 6);
		}
	}
}
