/*
 * Reads fields on demand from a byte buffer at a fixed offset: bit 0 of the first byte, a 16-bit
 * index at +4 and a string at +8.
 */
using System;

internal class RecordHeader
{
	protected byte[] recordData;

	protected int recordOffset;

	internal RecordHeader(byte[] data, int offset)
	{
		recordData = data;
		recordOffset = offset;
	}

	internal bool IsEnabled
	{
		get
		{
			return (recordData[recordOffset] & 1) == 1;
		}
	}

	internal uint Index
	{
		get
		{
			return BitConverter.ToUInt16(recordData, recordOffset + 4);
		}
	}

	internal string Text
	{
		get
		{
			return StringCodec.ReadShortString(recordData, recordOffset + 8);
		}
	}
}
