/*
 * A three-byte token read from a buffer: a code byte, then a 16-bit length in bytes 1-2; its value
 * is null and its text empty.
 */
using Bytescout.Spreadsheet.Constants;

internal class LengthPrefixedToken : ValueRecord
{
	internal LengthPrefixedToken(byte[] buffer, ushort position) : base(buffer, position)
	{
		base.size = 3;
	}

	public ushort RecordLength
	{
		get
		{
			return (ushort)this.ReadUInt16(1);
		}
	}

	internal override object GetValue()
	{
		return null;
	}

	public override string ToString()
	{
		return string.Empty;
	}
}
