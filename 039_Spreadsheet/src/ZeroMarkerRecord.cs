/*
 * Header-only record with a zero body length; BuildZeroMarker returns just the 4-byte tag and
 * length.
 */
using System;

internal class ZeroMarkerRecord : RecordBase
{
	internal ZeroMarkerRecord(byte[] data)
		: this(data, 0u)
	{
	}

	internal ZeroMarkerRecord(byte[] data, uint offset)
		: base(data, offset)
	{
	}

	public static byte[] BuildZeroMarker()
	{
		int num = 0;
		int num2 = num;
		// With num2 zero the array is exactly the header, 4 bytes long.
		byte[] array = new byte[num2 + 4];
		BitConverter.GetBytes((ushort)4149).CopyTo(array, 0);
		BitConverter.GetBytes((ushort)num2).CopyTo(array, 2);
		return array;
	}
}
