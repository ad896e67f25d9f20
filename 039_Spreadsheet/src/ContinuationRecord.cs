/*
 * Grows one record's body by appending the bodies of further records to it, and keeps the combined
 * bytes in its own buffer.
 */
using System;
using System.Collections.Generic;

internal class ContinuationRecord : RecordBase
{
	private bool isDetached;

	internal ContinuationRecord(byte[] data, uint offset) : base(data, offset)
	{
	}

	internal ContinuationRecord(byte[] data) : this(data, 0U)
	{
	}

	public void AppendRecordData(RecordBase record)
	{
		byte[] array;
		List<byte> list;
		// On the first append the body is copied out of the shared buffer and bodyOffset is reset
		// to 0, so later appends extend only this record's bytes; isDetached makes this step
		// one-time.
		if (!this.isDetached)
		{
			byte[] body = new byte[(int)BodyLength];
			Array.Copy(Bytes, bodyOffset, body, 0, (int)BodyLength);
			array = body;
			list = new List<byte>();
			list.AddRange(array);
			recordData = list.ToArray();
			bodyOffset = 0;
			this.isDetached = true;
		}
		array = new byte[(int)record.BodyLength];
		// The appended body is taken from four bytes past the other record's header offset.
		Array.Copy(record.Bytes, record.HeaderOffset + 4, array, 0, (int)record.BodyLength);
		list = new List<byte>();
		list.AddRange(recordData);
		list.AddRange(array);
		recordData = list.ToArray();
	}
}
