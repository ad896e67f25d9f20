/*
 * Wraps a two-byte record: IsEnabled is true only when the first byte equals 1, and Mode returns
 * the second byte. BuildBooleanRecord emits a matching six-byte record with both content bytes
 * zero.
 */
using System;

internal class BooleanRecord : BiffRecord2
{
	internal BooleanRecord(byte[] data)
		: this(data, 0)
	{
	}

	internal BooleanRecord(byte[] data, uint pos)
		: base(data, pos)
	{
	}

	public bool IsEnabled
	{
		get
		{
			return this.ReadByte(0) == 1;
		}
	}

	public byte Mode
	{
		get
		{
			return this.ReadByte(1);
		}
	}

	public static byte[] BuildBooleanRecord()
	{
		int recordContentSize = 2;
		// The four header bytes come before the content: the type code at 0, then the content
		// length at 2.
		byte[] bytes = new byte[recordContentSize + 4];
		BitConverter.GetBytes((ushort)4191).CopyTo(bytes, 0);
		BitConverter.GetBytes((ushort)recordContentSize).CopyTo(bytes, 2);

		bytes[ 4 ] = 0;
		bytes[ 5 ] = 0;

		return bytes;
	}
}
