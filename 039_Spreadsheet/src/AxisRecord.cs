/*
 * Reads and builds one fixed-size binary record. The getters pull 16-bit fields through the
 * inherited Read helpers. BuildAxis returns a new array: a 4-byte header (a fixed tag, then the
 * body length) followed by the body.
 */
using System;

internal class AxisRecord : RecordBase
{
	internal AxisRecord(byte[] data)
		: this(data, 0u)
	{
	}

	internal AxisRecord(byte[] data, uint offset)
		: base(data, offset)
	{
	}

	public ushort Id => ReadUInt16(0);

	public ushort Version => ReadUInt16(2);

	public short OriginX => ReadInt16(4);

	public short OriginY => ReadInt16(8);

	public short Width => ReadInt16(12);

	public short Height => ReadInt16(16);

	public static byte[] BuildAxis(ushort barSpace, ushort categorySpace, short overlap, short clusterWidth, short gapWidth, short gapDepth)
	{
		int num = 20;
		int num2 = num;
		// The body is 20 bytes, so the array is 24. The six arguments land at array offsets 4, 6,
		// 8, 12, 16 and 20. Bytes 10-11, 14-15, 18-19 and 22-23 stay zero from allocation.
		byte[] array = new byte[num2 + 4];
		BitConverter.GetBytes((ushort)4175).CopyTo(array, 0);
		BitConverter.GetBytes((ushort)num2).CopyTo(array, 2);
		BitConverter.GetBytes(barSpace).CopyTo(array, 4);
		BitConverter.GetBytes(categorySpace).CopyTo(array, 6);
		BitConverter.GetBytes(overlap).CopyTo(array, 8);
		BitConverter.GetBytes(clusterWidth).CopyTo(array, 12);
		BitConverter.GetBytes(gapWidth).CopyTo(array, 16);
		BitConverter.GetBytes(gapDepth).CopyTo(array, 20);
		return array;
	}
}
