/*
 * BuildSpacerRecord returns a fourteen-byte record with type code 4130 and content length 10, and
 * leaves all ten content bytes zero.
 */
using System;

internal class SpacerRecord : BiffRecord2
{
	internal SpacerRecord(byte[] data)
		: this(data, 0)
	{
	}

	internal SpacerRecord(byte[] data, uint pos)
		: base(data, pos)
	{
	}

	public static byte[] BuildSpacerRecord()
	{
		int recordContentSize = 2 + 2 + 2 + 4;
		byte[] bytes = new byte[recordContentSize + 4];
		BitConverter.GetBytes((ushort)4130).CopyTo(bytes, 0);
		BitConverter.GetBytes((ushort)recordContentSize).CopyTo(bytes, 2);

		return bytes;
	}
}
