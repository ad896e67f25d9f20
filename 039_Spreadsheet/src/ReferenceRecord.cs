/*
 * Reads three 16-bit fields of an 8-byte-body record. It builds either a full record from explicit
 * values or a shorthand one that references a single id.
 */
using System;

internal class ReferenceRecord : RecordBase
{
	internal ReferenceRecord(byte[] data)
		: this(data, 0u)
	{
	}

	internal ReferenceRecord(byte[] data, uint offset)
		: base(data, offset)
	{
	}

	public ushort FirstValue => ReadUInt16(0);

	public ushort SecondValue => ReadUInt16(2);

	public ushort ThirdValue => ReadUInt16(4);

	public static byte[] BuildReference(ushort id)
	{
		// Channels become 0xFFFF and the first and last ids are both set to id, so
		// BuildReference(5) stores FFFF, 5, 5, 0.
		return BuildReferenceWithValues(ushort.MaxValue, id, id);
	}

	public static byte[] BuildReferenceWithValues(ushort channels, ushort firstGroupId, ushort lastGroupId)
	{
		int num = 8;
		int num2 = num;
		byte[] array = new byte[num2 + 4];
		BitConverter.GetBytes((ushort)4102).CopyTo(array, 0);
		BitConverter.GetBytes((ushort)num2).CopyTo(array, 2);
		BitConverter.GetBytes(channels).CopyTo(array, 4);
		BitConverter.GetBytes(firstGroupId).CopyTo(array, 6);
		BitConverter.GetBytes(lastGroupId).CopyTo(array, 8);
		// The fourth body word is always written as zero.
		BitConverter.GetBytes((ushort)0).CopyTo(array, 10);
		return array;
	}
}
