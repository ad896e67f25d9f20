/*
 * Reads and writes a name record whose body is a zero word followed by a StringCodec short string.
 */
using System;
using System.Runtime.CompilerServices;

internal class NameRecord : BiffRecord2
{
	internal NameRecord(byte[] data) : this(data, 0u)
	{
	}

	internal NameRecord(byte[] data, uint offset) : base(data, offset)
	{
	}

	public string Name
	{
		get
		{
			return StringCodec.ReadShortString(this.Data, this.Offset + 2);
		}
	}

	public static byte[] CreateNameRecord(string name)
	{
		byte[] encodedName = StringCodec.EncodeShortString(name);
		byte[] record = new byte[6 + encodedName.Length];
		byte[] bytes = BitConverter.GetBytes((ushort)0x100D);
		bytes.CopyTo(record, 0);
		// The body length covers the leading word plus the encoded name, so a 5-byte encoding
		// gives body length 7 and an 11-byte record.
		byte[] bytes2 = BitConverter.GetBytes((ushort)(2 + encodedName.Length));
		bytes2.CopyTo(record, 2);
		byte[] bytes3 = BitConverter.GetBytes((ushort)0);
		bytes3.CopyTo(record, 4);
		Array.Copy(encodedName, 0, record, 6, encodedName.Length);
		return record;
	}
}
