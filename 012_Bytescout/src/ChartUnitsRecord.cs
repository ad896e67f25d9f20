/*
 * Wraps a chart units record and builds a fixed 6-byte one: id 0x1001, payload length 2, and a
 * zero 16-bit value.
 */
using System;

internal class ChartUnitsRecord : BiffRecord2
{
	#region Constructor
	internal ChartUnitsRecord(byte[] data) : this(data, 0)
	{}


	internal ChartUnitsRecord(byte[] data, uint offset) : base(data, offset)
	{}
	#endregion


	public static byte[] SerializeUnits()
	{
		byte[]	data = new byte[6];
		BitConverter.GetBytes((ushort)0x1001).CopyTo(data, 0);
		BitConverter.GetBytes((ushort)0x0002).CopyTo(data, 2);
		BitConverter.GetBytes((ushort)0).CopyTo(data, 4);
		return	data;
	}
}
