/*
 * Header-only record with a zero body length; BuildEmptyMarker returns just the 4-byte
 * tag-and-length header.
 */
using System;

internal class EmptyMarkerRecord : RecordBase
{
	internal EmptyMarkerRecord(byte[] data)
		: this(data, 0u)
	{
	}

	internal EmptyMarkerRecord(byte[] data, uint offset)
		: base(data, offset)
	{
	}

	public static byte[] BuildEmptyMarker()
	{
		int num = 0;
		byte[] array = new byte[num + 4];
		BitConverter.GetBytes((ushort)4148).CopyTo(array, 0);
		BitConverter.GetBytes((ushort)num).CopyTo(array, 2);
		return array;
	}
}
