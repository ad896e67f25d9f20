/*
 * Reads and builds a 20-byte record whose first 16 content bytes the builder leaves zero.
 * ShowValue takes only bit 0 of the word at 16, and Position is the word at 18.
 */
using System;

internal class LabelRecord : BiffRecord2
{
	internal LabelRecord(byte[] data)
		: this(data, 0)
	{
	}

	internal LabelRecord(byte[] data, uint pos)
		: base(data, pos)
	{
	}

	public bool ShowValue
	{
		get
		{
			return (this.ReadUInt16(16) & 1) == 1;
		}
	}

	public ushort Position
	{
		get
		{
			return this.ReadUInt16(18);
		}
	}

	public static byte[] BuildLabelRecord(bool showValue, ushort position)
	{
		int recordContentSize = 2 + 2 + 16;
		byte[] bytes = new byte[recordContentSize + 4];
		BitConverter.GetBytes((ushort)4116).CopyTo(bytes, 0);
		BitConverter.GetBytes((ushort)recordContentSize).CopyTo(bytes, 2);

		// Byte offsets 20 and 22 are content offsets 16 and 18 once the 4-byte header is counted.
		BitConverter.GetBytes((showValue) ? (ushort)1 : (ushort)0).CopyTo(bytes, 20);
		BitConverter.GetBytes(position).CopyTo(bytes, 22);

		return bytes;
	}
}
